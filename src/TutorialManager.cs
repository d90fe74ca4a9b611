/*
 * Runs the in-game tutorial one step at a time from the entries in NetworkManager's tutorialList
 * that have location 0. CheckInGameTutotrial and its sub-level variant collect the current level's
 * entries into nowTutorialList, then call ShowTutorial with currentOrderId. ShowTutorial parses
 * the step's coordinate strings, highlights board blocks and tiles, places pooled arrow and finger
 * icons, and sets up item hints; the play_* steps open TutorialPlayPopup instead. CLoseNextStep,
 * CloseTutorial and SkipButton share one teardown sequence, which depends on the coordiPos,
 * IconMove and IconFinger left by the last ShowTutorial, so those fields must live until teardown.
 * currentOrderId only moves forward, by one per successful ShowTutorial, and once isSkip is set
 * both check methods stop working.
 */
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : Singleton<TutorialManager>
{
    /// <summary>
    /// Root of the tutorial overlay. CloseTutorial tests whether it is active to decide if a board
    /// step is currently showing.
    /// </summary>
    public GameObject Switch;
    /// <summary>
    /// ShowTutorial moves the dialogue window and the skip button together, based on text_location.
    /// </summary>
    public RectTransform desWindow;
    public RectTransform SkipBtn;

    public Text characterName;
    public Text desText;
    public Image characterImage;

    /// <summary>
    /// Locale string IDs for the two speaker names. Even character_index values use strID_Bunny and
    /// odd values use strID_Teddy.
    /// </summary>
    [Header("STRING_ID")]
    [SerializeField] string strID_Bunny;
    [SerializeField] string strID_Teddy;

    /// <summary>
    /// Entries of tutorialList for the requested level, rebuilt on every check call. ShowTutorial
    /// looks steps up in it by their order field.
    /// </summary>
    List<TutorialInfo_Json> nowTutorialList;
    /// <summary>
    /// The step on screen now. The teardown paths pass it to FacebookAppEvent to report it as
    /// finished.
    /// </summary>
    TutorialInfo_Json currentTutorial;
    /// <summary>
    /// Board cells highlighted by the current step, parsed from its coordination string. Every
    /// teardown path walks this list to reset those blocks and tiles.
    /// </summary>
    List<DataPos> coordiPos;
    /// <summary>
    /// Only the first two cells are used; the finger animates from movePos[0] to movePos[1]. The
    /// field is public and is cleared in place before being replaced, so anyone holding the old
    /// list instance sees it emptied.
    /// </summary>
    public List<DataPos> movePos;
    /// <summary>
    /// Only startPos[0] is used, as the anchor cell for the arrow icon.
    /// </summary>
    List<DataPos> startPos;

    public GameObject NextButtonObj;
    public GameObject NextButtonImage;
    /// <summary>
    /// True when the step's is_action is 1. Such a step hides the next button and waits for a move
    /// on the board instead.
    /// </summary>
    public bool isSwapAction;

    /// <summary>
    /// Order number of the next step to show. It starts at 1, and ShowTutorial increments it only
    /// after a step is fully set up.
    /// </summary>
    int currentOrderId = 1;
    /// <summary>
    /// Once true, both check methods return false at once. Only SkipButton sets it, and nothing in
    /// this class sets it back to false.
    /// </summary>
    bool isSkip = false;

    /// <summary>
    /// Pooled transforms spawned from PoolManager_GameUI in ShowTutorial. Each teardown path
    /// despawns them again.
    /// </summary>
    Transform IconMove;
    Transform IconArrow;
    Transform IconFinger;
	/// <summary>
	/// End points of the looping finger tween. They are computed once per step so FingerMove1 can
	/// restart from the same spot on every cycle.
	/// </summary>
	Vector3 fingerMove1;
	Vector3 fingerMove2;

    /// <summary>
    /// ShowTutorial indexes this with each pair of character_index values swapped: 0 uses sprite 1,
    /// 1 uses 0, 2 uses 3, 3 uses 2, 4 uses 5 and 5 uses 4. It therefore needs at least six
    /// sprites.
    /// </summary>
    public Sprite[] charImage;
    /// <summary>
    /// Recorded from the step's gid and item_index when an item tutorial step starts.
    /// </summary>
    public int itemTutorialLevel = 0;
    public int itemTutoIndex = 0;
    /// <summary>
    /// Active only while a board-highlight step is showing.
    /// </summary>
    public GameObject Blocker;

    /// <summary>
    /// Cell parsed from boomerang_coord. If the string does not split into exactly two parts, this
    /// keeps its old value even though isBoomerang is still set to true.
    /// </summary>
    public DataPos bmData;
    public bool isBoomerang;

    /// <summary>
    /// '_' separates x from y inside a cell and '^' separates cells, so "3_4^5_6" is two cells. '^'
    /// also splits a popup text key into title and description.
    /// </summary>
    readonly char[] SEPARATOR_WITH_DROPBLOCKS = new char[] { '_' };
    readonly char[] SEPARATOR_OF_DROPBLOCKTYPE = new char[] { '^' };

    /// <summary>
    /// Protected, so outside code cannot construct the class with new; only the class itself or
    /// derived types can.
    /// </summary>
    protected TutorialManager()
    {
        
    }

    /// <summary>
    /// Only raises the global tutorial flags, when some location-0 entry has a gid exactly equal to
    /// level. It builds no list and leaves currentOrderId as it is. If tutorialList is null, the
    /// flags are left unchanged.
    /// </summary>
    public void firstCheckTutorial(int level)
    {
        if (Singleton<NetworkManager>.Instance.tutorialList == null)
            return;

        for (int i = 0; i < Singleton<NetworkManager>.Instance.tutorialList.Count; i++)
        {
            if (Singleton<NetworkManager>.Instance.tutorialList[i].location == 0)
            {
                if (Singleton<NetworkManager>.Instance.tutorialList[i].gid == level)
                {
                    GameGlobalData.isTutorial = true;
                    GameGlobalData.isTutorialFinished = false;
                    // One match is enough; further matching entries would set the same flags.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Sub-level entries pack two numbers into gid: gid / 100000 is the level and gid % 10 is the
    /// sub index. For example, gid 200001 matches level 2, subIdx 1. Unlike firstCheckTutorial,
    /// this also rewinds currentOrderId to 1 so the sub level starts again from its first step.
    /// </summary>
    public void firstCheckTutorialSubLevel(int level, int subIdx)
    {
        if (Singleton<NetworkManager>.Instance.tutorialList == null)
            return;

        for (int i = 0; i < Singleton<NetworkManager>.Instance.tutorialList.Count; i++)
        {
            if (Singleton<NetworkManager>.Instance.tutorialList[i].location == 0)
            {
                if (Singleton<NetworkManager>.Instance.tutorialList[i].gid / 100000 == level &&
                    Singleton<NetworkManager>.Instance.tutorialList[i].gid % 10 == subIdx)
                {
                    GameGlobalData.isTutorial = true;
                    GameGlobalData.isTutorialFinished = false;
                    currentOrderId = 1;
                    break;
                }
            }
        }
    }
    
    /// <summary>
    /// Works like CheckInGameTutotrial but matches entries with the packed-gid rule of
    /// firstCheckTutorialSubLevel, and it has no challenge-mode exit. It returns true only when
    /// ShowTutorial found and set up the step whose order is currentOrderId.
    /// </summary>
    public bool CheckInGameTutotrialSubLevel(int level, int subIdx)
    {
        if (isSkip) return false;

        bool result = false;

        // One list is reused and cleared on each call, so the order lookup in ShowTutorial only
        // sees entries of the requested level.
        if (nowTutorialList == null)
        {
            nowTutorialList = new List<TutorialInfo_Json>();
        }
        else
        {
            nowTutorialList.Clear();
        }

        for (int i = 0; i < Singleton<NetworkManager>.Instance.tutorialList.Count; i++)
        {
            if (Singleton<NetworkManager>.Instance.tutorialList[i].location == 0)
            {
                if (Singleton<NetworkManager>.Instance.tutorialList[i].gid / 100000 == level &&
                    Singleton<NetworkManager>.Instance.tutorialList[i].gid % 10 == subIdx)
                {
                    nowTutorialList.Add(Singleton<NetworkManager>.Instance.tutorialList[i]);
                }
            }
        }

        // An empty list means the level has no tutorial. Nothing is shown or torn down, and the
        // method returns false.
        if (nowTutorialList.Count > 0)
        {
            // False means either no step has this order, because the level's steps are used up, or
            // an item step skipped itself. The block below then undoes the highlights, icons and
            // overlay left by the previous step.
            result = ShowTutorial(currentOrderId);
            if (!result)
            {
                if (coordiPos != null)
                {
                    for (int i = 0; i < coordiPos.Count; i++)
                    {
                        HexaObject hexo = CreateManager.Instance.SelectBlockData(coordiPos[i].x, coordiPos[i].y);
                        TileObject tileObj = CreateManager.Instance.SelectTileData(coordiPos[i].x, coordiPos[i].y);
                        if (hexo != null)
                        {
                            hexo.SetTutorialBlockInit();
                        }
                        if (tileObj != null)
                        {
                            tileObj.initTutorialTile();
                        }
                    }
                }
                UIManager.Instance.InitDepth();

                // Each icon is despawned only if the pool reports it as spawned, which keeps the
                // same transform from being despawned twice.
                if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconMove))
                {
                    PoolManager.Pools["PoolManager_GameUI"].Despawn(IconMove);
                }
                if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconFinger))
                {
                    // DOKill stops the endless finger loop before the transform goes back to the
                    // pool. Both the move tween and the fade tween are targeted at IconFinger, so
                    // both stop.
                    IconFinger.DOKill();
                    PoolManager.Pools["PoolManager_GameUI"].Despawn(IconFinger);
                    IconFinger = null;
                }
                Switch.SetActive(false);
            }
        }

        return result;
    }

    /// <summary>
    /// Collects location-0 entries whose gid equals level exactly and shows step currentOrderId. A
    /// skipped tutorial or a challenge stage returns false without touching the board.
    /// </summary>
    public bool CheckInGameTutotrial(int level)
    {
        // Checked first, so after SkipButton the tutorial stays off even on levels that have one.
        if (isSkip)     return false;
		
        //도전스테이지 튜토리얼 비활성화
        if (GameGlobalData.isChallenge == true) { return false; }

        bool result = false;

        if (nowTutorialList == null)
        {
            nowTutorialList = new List<TutorialInfo_Json>();
        }
        else
        {
            nowTutorialList.Clear();
        }

        for (int i = 0; i < Singleton<NetworkManager>.Instance.tutorialList.Count; i++)
        {
            if (Singleton<NetworkManager>.Instance.tutorialList[i].location == 0)
            {
                if (Singleton<NetworkManager>.Instance.tutorialList[i].gid == level)
                {
                    nowTutorialList.Add(Singleton<NetworkManager>.Instance.tutorialList[i]);
                }
            }
        }

        if (nowTutorialList.Count > 0)
        {
            // The teardown below is the same as in the sub-level variant and runs only when no
            // step was shown.
            result = ShowTutorial(currentOrderId);
            if (!result)
            {
                if (coordiPos != null)
                {
                    for (int i = 0; i < coordiPos.Count; i++)
                    {						
                        HexaObject hexo = CreateManager.Instance.SelectBlockData(coordiPos[i].x, coordiPos[i].y);
                        TileObject tileObj = CreateManager.Instance.SelectTileData(coordiPos[i].x, coordiPos[i].y);
                        if (hexo != null)
                        {
                            hexo.SetTutorialBlockInit();
                        }
                        if (tileObj != null)
                        {
                            tileObj.initTutorialTile();
                        }
                    }
                }
				
                UIManager.Instance.InitDepth();

                if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconMove))
                {
                    PoolManager.Pools["PoolManager_GameUI"].Despawn(IconMove);
                }
                if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconFinger))
                {					
                    IconFinger.DOKill();
                    PoolManager.Pools["PoolManager_GameUI"].Despawn(IconFinger);
                    
                    IconFinger = null;					
                }
	
                Switch.SetActive(false);
            }
        }

        return result;
    }

    /// <summary>
    /// Sets up the step whose order equals orderId. If no such step exists, it returns false with
    /// nothing changed. Otherwise it raises the tutorial flags, configures the overlay, highlights,
    /// icons and item hints, advances currentOrderId and returns true. The item branch can still
    /// return false after calling SkipButton.
    /// </summary>
    public bool ShowTutorial(int orderId)
    {
        // Find returns the first match, so if two entries share an order value only the first is
        // ever shown.
        currentTutorial = nowTutorialList.Find(Item => Item.order == orderId);
        if (currentTutorial == null)    return false;

        // Raised here so that a step reached through CLoseNextStep turns isTutorial back on after
        // that method cleared it.
        GameGlobalData.isTutorial = true;
        GameGlobalData.isTutorialFinished = false;

        // Turned on for every step that is found; the play_* branches switch it off again right
        // away.
        Switch.SetActive(true);

        // Cleared before the branches, so a play_* step leaves coordiPos empty and no cells are
        // highlighted for it further down.
        if (coordiPos != null) coordiPos.Clear();
        if (movePos != null) movePos.Clear();
        if (startPos != null) startPos.Clear();

        // Off by default; only the board-highlight branch turns it back on.
        Blocker.SetActive(false);

        // 블럭잡는 튜토리얼
        if (currentTutorial.coordination == "play_jack")
        {
            // Each of the three play_* steps hides the overlay and opens TutorialPlayPopup
            // instead, with tutoIDX set to 1, 2 or 3. Their text_key holds a title and a
            // description separated by '^'.
            Switch.SetActive(false);

            PopupSingleton<TutorialPlayPopup>.Instance.tutoIDX = 1;
            List<string> strBlocker = ParsePlayTutoText(currentTutorial.text_key);
            // The popup texts are set only if text_key yields at least two parts, and parts after
            // the second are ignored. With fewer parts, the popup keeps the texts it had before.
            if (strBlocker.Count > 1)
            {
                Singleton<LocaleManager>.Instance.SetString(PopupSingleton<TutorialPlayPopup>.Instance.titleText, strBlocker[0]);
                Singleton<LocaleManager>.Instance.SetString(PopupSingleton<TutorialPlayPopup>.Instance.descriptionText, strBlocker[1]);
            }
            PopupSingleton<TutorialPlayPopup>.Instance.ShowPopup();
        }
        // 타일 클릭 튜토리얼
        else if (currentTutorial.coordination == "play_tile")
        {
            Switch.SetActive(false);

            PopupSingleton<TutorialPlayPopup>.Instance.tutoIDX = 2;
            List<string> strTile = ParsePlayTutoText(currentTutorial.text_key);
            if (strTile.Count > 1)
            {
                Singleton<LocaleManager>.Instance.SetString(PopupSingleton<TutorialPlayPopup>.Instance.titleText, strTile[0]);
                Singleton<LocaleManager>.Instance.SetString(PopupSingleton<TutorialPlayPopup>.Instance.descriptionText, strTile[1]);
            }
            PopupSingleton<TutorialPlayPopup>.Instance.ShowPopup();
        }
        //상단 스핀
        else if (currentTutorial.coordination == "play_topspin")
        {
            Switch.SetActive(false);

            PopupSingleton<TutorialPlayPopup>.Instance.tutoIDX = 3;
            List<string> strTile = ParsePlayTutoText(currentTutorial.text_key);
            if (strTile.Count > 1)
            {
                Singleton<LocaleManager>.Instance.SetString(PopupSingleton<TutorialPlayPopup>.Instance.titleText, strTile[0]);
                Singleton<LocaleManager>.Instance.SetString(PopupSingleton<TutorialPlayPopup>.Instance.descriptionText, strTile[1]);
            }
            PopupSingleton<TutorialPlayPopup>.Instance.ShowPopup();
        }
        else
        {
            // Any other coordination value is a '^'-separated list of x_y cells to highlight, with
            // Blocker switched on.
            Blocker.SetActive(true);
            coordiPos = ParseBlockPosition(currentTutorial.coordination);
        }

        // A null or empty boomerang_coord turns boomerang mode off for this step.
        if (currentTutorial.boomerang_coord != null && currentTutorial.boomerang_coord != string.Empty)
        {
            isBoomerang = true;
            string[] tempCoord = currentTutorial.boomerang_coord.Split(SEPARATOR_WITH_DROPBLOCKS, System.StringSplitOptions.RemoveEmptyEntries);
            // Only an exact x_y pair updates bmData. int.Parse throws if either part is not a
            // number.
            if (tempCoord.Length == 2)
            {
                DataPos tempData = new DataPos();
                tempData.x = int.Parse(tempCoord[0]);
                tempData.y = int.Parse(tempCoord[1]);
                bmData = tempData;
            }
        }
        else
        {
            isBoomerang = false;
        }

        // These are parsed for every step, popup steps included. An empty string gives an empty
        // list, but a null string would throw inside ParseBlockPosition.
        movePos = ParseBlockPosition(currentTutorial.move_position);
		startPos = ParseBlockPosition(currentTutorial.start_block_point);

        // Each pair of indices shares a speaker name and swaps the sprite order, as described at
        // charImage. Values above 5 leave the previous name and sprite in place.
        if (currentTutorial.character_index == 0)
        {
            Singleton<LocaleManager>.Instance.SetString(characterName, strID_Bunny);
            characterImage.sprite = charImage[1];
            characterImage.SetNativeSize();
        }
        else if (currentTutorial.character_index == 1)
        {
            Singleton<LocaleManager>.Instance.SetString(characterName, strID_Teddy);
            characterImage.sprite = charImage[0];
            characterImage.SetNativeSize();
        }
        else if (currentTutorial.character_index == 2)
        {
            Singleton<LocaleManager>.Instance.SetString(characterName, strID_Bunny);
            characterImage.sprite = charImage[3];
            characterImage.SetNativeSize();
        }
        else if (currentTutorial.character_index == 3)
        {
            Singleton<LocaleManager>.Instance.SetString(characterName, strID_Teddy);
            characterImage.sprite = charImage[2];
            characterImage.SetNativeSize();
        }
        else if (currentTutorial.character_index == 4)
        {
            Singleton<LocaleManager>.Instance.SetString(characterName, strID_Bunny);
            characterImage.sprite = charImage[5];
            characterImage.SetNativeSize();
        }
        else if (currentTutorial.character_index == 5)
        {
            Singleton<LocaleManager>.Instance.SetString(characterName, strID_Teddy);
            characterImage.sprite = charImage[4];
            characterImage.SetNativeSize();
        }

        // Keys that contain '^' are popup title/description pairs, so they are not written to
        // desText, which then keeps its previous text.
        if (!(currentTutorial.text_key.Contains("^")))
        {
            Singleton<LocaleManager>.Instance.SetString(desText, currentTutorial.text_key);
        }

        // Only "0" and "1" move the window and the skip button; any other value keeps the last
        // layout.
        if (currentTutorial.text_location == "0")
        {
            desWindow.anchoredPosition = new Vector2(0, 428);
            SkipBtn.anchoredPosition = new Vector2(-229, 290);
        }
        else if (currentTutorial.text_location == "1")
        {
            desWindow.anchoredPosition = new Vector2(0, -544);
            SkipBtn.anchoredPosition = new Vector2(-229, 412);
        }

        // is_action 0 is a read-and-tap step: the next button shows at once, but its image only
        // appears after 1.5 seconds, through a one-shot UniRx timer. is_action 1 hides the button
        // and sets isSwapAction. Other values change neither.
        if (currentTutorial.is_action == 0)
        {
            NextButtonObj.SetActive(true);
            NextButtonImage.SetActive(false);

            // Only when gid 8 is shown while playing level 8 is the button's y forced to -80.
            if (GameGlobalData.NowPlayLevel == 8 && currentTutorial.gid == 8)
            {
                RectTransform rect = NextButtonObj.GetComponent<RectTransform>();
                if (rect != null)
                {
                    Vector2 temp = rect.anchoredPosition;
                    temp.y = -80;
                    rect.anchoredPosition = temp;
                }
            }
            Observable.Timer(System.TimeSpan.FromSeconds(1.5)).Subscribe(_ =>
            {
                NextButtonImage.SetActive(true);
            });
            isSwapAction = false;
        }
        else if (currentTutorial.is_action == 1)
        {
            NextButtonObj.SetActive(false);
            isSwapAction = true;
        }

        // Highlights the block in every listed cell, and also the tile when tile_mode is 1.
        // Teardown resets both blocks and tiles whatever tile_mode was.
        if (coordiPos != null)
        {
            for (int i = 0; i < coordiPos.Count; i++)
            {
                HexaObject hexo = CreateManager.Instance.SelectBlockData(coordiPos[i].x, coordiPos[i].y);
                if (hexo != null)
                {
                    hexo.SetTutorialBlock();
                }

                if (currentTutorial.tile_mode == 1)
                {
                    TileObject tileObj = CreateManager.Instance.SelectTileData(coordiPos[i].x, coordiPos[i].y);
                    if (tileObj != null)
                    {
                        tileObj.SetTutorialTile();
                    }
                }
            }
        }
        
        // 아이콘 온
        if (currentTutorial.arrow_index > 0)
        {
            // The arrow needs startPos[0]. With an empty startPos, no arrow is spawned even when
            // arrow_index is set.
            if (startPos.Count > 0)
            {
                // Indices 1 to 12 use the Icon_Move1 prefab and 13 or above use Icon_Arrow. Only
                // indices 1 to 13 get a position and rotation below.
                if (currentTutorial.arrow_index < 13)
                {
                    IconMove = PoolManager.Pools["PoolManager_GameUI"].Spawn("Icon_Move1");
                }
                else
                {
                    IconMove = PoolManager.Pools["PoolManager_GameUI"].Spawn("Icon_Arrow");
                    IconMove.Rotate(new Vector3(0, 0, 0));
                }

                // Indices 1 to 6 offset the icon from startPos[0] and turn it in-plane by 0, -60,
                // -120, 180, 120 and 60 degrees, six directions 60 degrees apart. Indices 7 to 12
                // repeat that angle pattern with an extra 180-degree turn about Y, which mirrors
                // the sprite.
                if (currentTutorial.arrow_index == 1)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, -0.474f, 0);
                    IconMove.Rotate(new Vector3(0, 0, 0));
                }
                if (currentTutorial.arrow_index == 2)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, -0.25f, 0.433f);
                    IconMove.Rotate(new Vector3(0, 0, -60));
                }
                if (currentTutorial.arrow_index == 3)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, 0.268f, 0.464f);
                    IconMove.Rotate(new Vector3(0, 0, -120));
                }
                if (currentTutorial.arrow_index == 4)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, 0.503f, 0);
                    IconMove.Rotate(new Vector3(0, 0, 180));
                }
                if (currentTutorial.arrow_index == 5)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, 0.264f, -0.457f);
                    IconMove.Rotate(new Vector3(0, 0, 120));
                }
                if (currentTutorial.arrow_index == 6)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, -0.253f, -0.438f);
                    IconMove.Rotate(new Vector3(0, 0, 60));
                }
                if (currentTutorial.arrow_index == 7)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, 0.474f, 0);
                    IconMove.Rotate(new Vector3(0, 180, 0));
                }
                if (currentTutorial.arrow_index == 8)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, 0.264f, 0.456f);
                    IconMove.Rotate(new Vector3(0, 180, -60));
                }
                if (currentTutorial.arrow_index == 9)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, -0.292f, 0.505f);
                    IconMove.Rotate(new Vector3(0, 180, -120));
                }
                if (currentTutorial.arrow_index == 10)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, -0.524f, 0);
                    IconMove.Rotate(new Vector3(0, 180, 180));
                }
                if (currentTutorial.arrow_index == 11)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, -0.243f, -0.422f);
                    IconMove.Rotate(new Vector3(0, 180, 120));
                }
                if (currentTutorial.arrow_index == 12)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, 0.256f, -0.443f);
                    IconMove.Rotate(new Vector3(0, 180, 60));
                }
                // Index 13 sits almost on the cell itself, with no rotation.
                if (currentTutorial.arrow_index == 13)
                {
                    IconMove.localPosition = ObjectUtils.Instance.GetPosFXTuto(startPos[0].x, startPos[0].y, -0.02f, 0);
                    IconMove.Rotate(new Vector3(0, 0, 0));
                }
            }
						
            // The finger needs at least two cells; only movePos[0] and movePos[1] are used.
            if (movePos.Count > 1)
            {
                IconFinger = PoolManager.Pools["PoolManager_GameUI"].Spawn("Icon_Finger");

                IconFinger.localPosition = ObjectUtils.Instance.GetPosFXTutoFinger(movePos[0].x, movePos[0].y, -0.3f);
                
				// Stored so that every loop cycle restarts from the same two points without
				// calling GetPosFXTutoFinger again.
				fingerMove1 = ObjectUtils.Instance.GetPosFXTutoFinger(movePos[0].x, movePos[0].y, -0.3f);
                fingerMove2 = ObjectUtils.Instance.GetPosFXTutoFinger(movePos[1].x, movePos[1].y, -0.3f);
                // Starts the endless move-and-fade loop, which runs until a teardown path calls
                // IconFinger.DOKill.
                FingerMove1();
            }
        }

        // 아이템 튜토리얼
        if (currentTutorial.item_index > 0)
        {
            //사용한 아이템인지 체크
            for (int i = 0; i < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; i++)
            {
                // If the player holds the tutorial's item with a count of zero or less, the whole
                // tutorial is skipped through SkipButton, which also sets isSkip, and this call
                // returns false. Not finding the item in the list at all does not trigger the
                // skip.
                if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == currentTutorial.item_index)
                {
                    if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt <= 0)
                    {
                        SkipButton();
                        return false;
                    }
                }
            }
            
            //아이템을 저장하지 않고 앱을 종료하고 다시 들어왔을 경우
            if (currentTutorial.gid != Singleton<NetworkManager>.Instance.userInfo.game_level)
            {
                // The step's gid must equal the user's saved game_level; otherwise the tutorial is
                // skipped in the same way.
                SkipButton();
                return false;
            }

            // Every item step spawns Icon_Arrow. An item_index other than 2, 3, 4, 5 or 15 leaves
            // the arrow where the pool spawned it and sets no item flag.
            IconMove = PoolManager.Pools["PoolManager_GameUI"].Spawn("Icon_Arrow");
            IconMove.Rotate(new Vector3(0, 0, 0));

            string funnelNo = string.Empty;
            // The funnel number is the level plus 3, zero-padded to two digits: level 2 gives "05"
            // and level 8 gives "11".
            if (GameGlobalData.NowPlayLevel + 3 < 10)
            {
                funnelNo = "0" + (GameGlobalData.NowPlayLevel + 3).ToString();
            }
            else
            {
                funnelNo = (GameGlobalData.NowPlayLevel + 3).ToString();
            }
            
            // Each item branch sends the start event, records the level and item, raises the UI
            // depth to its own value, places the arrow 1.25 units above that item's animation
            // object, sets only the matching GameGlobalData item flag, and calls InitFreeCheck.
            if (currentTutorial.item_index == 2)
            {
                Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel(funnelNo + "-1. Tutorial: Level " + GameGlobalData.NowPlayLevel.ToString() + "-1 Start", InitialLaunchFunnelParameter.Null, 0);
                itemTutorialLevel = currentTutorial.gid;
                itemTutoIndex = currentTutorial.item_index;

                UIManager.Instance.SetDepth(2);
                IconMove.transform.position = UIManager.Instance.animPunchGun.transform.position + new Vector3(0, 1.25f, -20);
                GameGlobalData.isPunchGunTutorial = true;
                GameGlobalData.isSandShovelGunTutorial = false;
                GameGlobalData.isCrossDartTutorial = false;
                GameGlobalData.isNetGunTutorial = false;

                UIManager.Instance.InitFreeCheck();
            }
            else if (currentTutorial.item_index == 3)
            {
                Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel(funnelNo + "-1. Tutorial: Level " + GameGlobalData.NowPlayLevel.ToString() + "-1 Start", InitialLaunchFunnelParameter.Null, 0);
                itemTutorialLevel = currentTutorial.gid;
                itemTutoIndex = currentTutorial.item_index;

                UIManager.Instance.SetDepth(3);
                IconMove.localPosition = UIManager.Instance.animShovel.transform.localPosition + new Vector3(0, 1.25f, -20);
                GameGlobalData.isPunchGunTutorial = false;
                GameGlobalData.isSandShovelGunTutorial = true;
                GameGlobalData.isCrossDartTutorial = false;
                GameGlobalData.isNetGunTutorial = false;
                GameGlobalData.isScissorsTutorial = false;

                UIManager.Instance.InitFreeCheck();
            }
            else if (currentTutorial.item_index == 4)
            {
                Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel(funnelNo + "-1. Tutorial: Level " + GameGlobalData.NowPlayLevel.ToString() + "-1 Start", InitialLaunchFunnelParameter.Null, 0);
                itemTutorialLevel = currentTutorial.gid;
                itemTutoIndex = currentTutorial.item_index;

                UIManager.Instance.SetDepth(4);
                IconMove.localPosition = UIManager.Instance.animDartGun.transform.localPosition + new Vector3(0, 1.25f, -20);
                GameGlobalData.isPunchGunTutorial = false;
                GameGlobalData.isSandShovelGunTutorial = false;
                GameGlobalData.isCrossDartTutorial = true;
                GameGlobalData.isNetGunTutorial = false;
                GameGlobalData.isScissorsTutorial = false;

                UIManager.Instance.InitFreeCheck();
            }
            else if (currentTutorial.item_index == 5)
            {
                Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel(funnelNo + "-1. Tutorial: Level " + GameGlobalData.NowPlayLevel.ToString() + "-1 Start", InitialLaunchFunnelParameter.Null, 0);
                itemTutorialLevel = currentTutorial.gid;
                itemTutoIndex = currentTutorial.item_index;

                UIManager.Instance.SetDepth(5);
                IconMove.localPosition = UIManager.Instance.animNetGunGun.transform.localPosition + new Vector3(0, 1.25f, -20);
                GameGlobalData.isPunchGunTutorial = false;
                GameGlobalData.isSandShovelGunTutorial = false;
                GameGlobalData.isCrossDartTutorial = false;
                GameGlobalData.isNetGunTutorial = true;
                GameGlobalData.isScissorsTutorial = false;

                UIManager.Instance.InitFreeCheck();
            }
            //가위
            else if (currentTutorial.item_index == 15)
            {
                Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel(funnelNo + "-1. Tutorial: Level " + GameGlobalData.NowPlayLevel.ToString() + "-1 Start", InitialLaunchFunnelParameter.Null, 0);
                itemTutorialLevel = currentTutorial.gid;
                itemTutoIndex = currentTutorial.item_index;

                UIManager.Instance.SetDepth(9);
                IconMove.localPosition = UIManager.Instance.animScissorsGun.transform.localPosition + new Vector3(0, 1.25f, -20);
                GameGlobalData.isPunchGunTutorial = false;
                GameGlobalData.isSandShovelGunTutorial = false;
                GameGlobalData.isCrossDartTutorial = false;
                GameGlobalData.isNetGunTutorial = false;
                GameGlobalData.isScissorsTutorial = true;

                UIManager.Instance.InitFreeCheck();
            }
        }

        // Played once per successfully set-up step; the early false returns above play no sound.
        AudioManager.PlayEffect(SoundCommon.TUTORIAL, false);

        // Advanced only after a successful setup, so the early false returns above leave
        // currentOrderId unchanged.
        currentOrderId += 1;

        return true;
    }

    /// <summary>
    /// Reports a finished step. oid is currentOrderId, which ShowTutorial has already moved past
    /// the step shown, so oid - 1 is the finished step's order.
    /// </summary>
    void FacebookAppEvent(TutorialInfo_Json tuto, int oid)
    {
        // The fixed milestone events below fire only while isFirstAppEvent is set, and only for
        // the listed level, gid and order combinations. The generic funnel event after this block
        // is sent on every call.
        if (Singleton<FacebookManager>.Instance.isFirstAppEvent)
        {
            /// <summary>[4-2]. 튜토리얼 1스테이지내 튜토리얼 확인(1-1, 1-2, 1-3) 완료시 딱 1번만 전송</summary>
            if (GameGlobalData.NowPlayLevel == 1 && tuto.gid == 1)
            {
                InitialLaunchFunnelManager.SendAppEvent("04-2. Level 1 : Tutorial Finished");
            }
            /// 5스테이지(Page 9) Funnel BEGIN ///
            ///<summary>[5-2] : 튜토리얼 스타트를 눌렀을 때 딱 1번만 전송</summary>
            ///<summary>[5-3] : 조각모으기 플레이 시작했을 때 딱 1번만 전송</summary>            
            else if (GameGlobalData.NowPlayLevel == 2)
            {
                //Level 2 : 76 튜토리얼 완료 (만약 튜토리얼은 패스하고 일반스테이지나 이벤트모드 넘어간 경우는 다음 튜토리얼 스테이지로 넘어갔을 때에 전송되도록 합니다.)
                if(tuto.gid == 2)
                {
                    InitialLaunchFunnelManager.SendAppEvent("05-2. Level 2 : Tutorial Finished");
                }
                // 조각모으기 - 이벤트모드 Play Button Clicked 
                else if (tuto.gid == 200001)
                {
                    InitialLaunchFunnelManager.SendAppEvent("05-3. Level 2 : Paper Tiles Play Button Clicked");
                }
            }
            /// 5스테이지(Page 9) Funnel END ///
            ///<summary>[6-2]. 튜토리얼 세번째 스테이지 진행이 완료되었을 때 확인 필요(최초 비콘구간 진입할 때만 전송)</summary>
            else if (GameGlobalData.NowPlayLevel == 3 && tuto.gid == 3)
            {
                if (tuto.order == 1)
                {
                    InitialLaunchFunnelManager.SendAppEvent("06-2. Level 3 : First Tutorial Finished");
                }
                else if (tuto.order == 2)
                {
                    InitialLaunchFunnelManager.SendAppEvent("06-3. Level 3 : Second Tutorial Finished");
                }
            }
            ///<summary>[7-2]. 튜토리얼 네번째 스테이지 진행이 완료되었을 때 확인 필요(최초 비콘구간 진입할 때만 전송)</summary>
            else if (GameGlobalData.NowPlayLevel == 4 && tuto.gid == 4)
            {
                if (tuto.order == 1)
                {
                    InitialLaunchFunnelManager.SendAppEvent("07-2. Level 4 : First Tutorial Finished");
                }
                else if (tuto.order == 2)
                {
                    InitialLaunchFunnelManager.SendAppEvent("07-3. Level 4 : Second Tutorial Finished");
                }
            }
            ///<summary>[9-2]. 튜토리얼 다섯번째 스테이지 진행이 완료되었을 때 확인 필요(최초 비콘구간 진입할 때만 전송)</summary>
            else if (GameGlobalData.NowPlayLevel == 5 && tuto.gid == 5)
            {
                if (tuto.order == 1)
                {
                    InitialLaunchFunnelManager.SendAppEvent("09-2. Level 5 : First tutorial Finished");
                }
                else if (tuto.order == 2)
                {
                    InitialLaunchFunnelManager.SendAppEvent("09-3. Level 5 : Second Tutorial Finished");
                }
            }
            ///<summary>[13-2]. 튜토리얼 여덟번째 스테이지 진행이 완료되었을 때 확인 필요(최초 비콘구간 진입할 때만 전송)</summary>
            else if (GameGlobalData.NowPlayLevel == 8 && tuto.gid == 8)
            {
                if (tuto.order == 1)
                {
                    InitialLaunchFunnelManager.SendAppEvent("13-2. Level 8 : First Tutorial Finished");
                }
                else if (tuto.order == 2)
                {
                    InitialLaunchFunnelManager.SendAppEvent("13-3. Level 8 : Second Tutorial Finished");
                }
                else if (tuto.order == 5)
                {
                    InitialLaunchFunnelManager.SendAppEvent("13-4. Level 8 : Last Tutorial Finished");
                }
            }
            ///<summary>[17-2]. 튜토리얼 열두번째 스테이지 진행이 완료되었을 때 확인 필요(최초 비콘구간 진입할 때만 전송)</summary>
            else if (GameGlobalData.NowPlayLevel == 12 && tuto.gid == 12)
            {
                if (tuto.order == 1)
                {
                    InitialLaunchFunnelManager.SendAppEvent("17-2. Level 12 : Wood Block Tutorial 1");
                }
                else if (tuto.order == 2)
                {
                    InitialLaunchFunnelManager.SendAppEvent("17-3. Level 12 : Wood Block Tutorial 2");
                }
            }
        }

        string funnelNo = string.Empty;
        if (GameGlobalData.NowPlayLevel + 3 < 10)
        {
            funnelNo = "0" + (GameGlobalData.NowPlayLevel + 3).ToString();
        }
        else
        {
            funnelNo = (GameGlobalData.NowPlayLevel + 3).ToString();
        }

        // Sub-level gids are reported as level-(sub+1)-order. For example, gid 200001 with oid 3
        // sends "Level 2-2-2 Finished", and a plain gid 5 with oid 2 sends "Level 5-1-1 Finished".
        if (tuto.gid > 100000)
        {
            Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel(funnelNo + "-1. Tutorial : Level " + (tuto.gid / 100000).ToString() + "-" + (tuto.gid % 10 + 1).ToString() + "-" + (oid - 1).ToString() + " Finished", InitialLaunchFunnelParameter.Null, 0);
        }
        else
        {
            Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel(funnelNo + "-1. Tutorial : Level " + tuto.gid.ToString() + "-1-" + (oid - 1).ToString() + " Finished", InitialLaunchFunnelParameter.Null, 0);
        }
    }
    
    /// <summary>
    /// First half of the finger loop: snap back to fingerMove1 at full opacity, slide to
    /// fingerMove2 over one second, then hand over to FingerMove2.
    /// </summary>
    void FingerMove1()
    {
        IconFinger.localPosition = fingerMove1;
        IconFinger.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
        IconFinger.DOLocalMove(fingerMove2, 1f).OnComplete(FingerMove2);
    }

    /// <summary>
    /// Second half of the loop: fade the finger out over 0.3 seconds, then restart FingerMove1.
    /// SetTarget(IconFinger) ties this tween, which would otherwise be targeted at the
    /// SpriteRenderer, to the transform, so IconFinger.DOKill also stops it.
    /// </summary>
    void FingerMove2()
    {
        IconFinger.GetComponent<SpriteRenderer>().DOFade(0, 0.3f).SetTarget(IconFinger).OnComplete(FingerMove1);
    }
    
    /// <summary>
    /// Finishes the current step and moves straight on to the next. It reports the step, undoes
    /// highlights and icons, hides the overlay and clears isTutorial, then calls ShowTutorial with
    /// the already advanced currentOrderId. If there is no next step, the tutorial stays off and
    /// isTutorialFinished is not touched here.
    /// </summary>
    public void CLoseNextStep()
    {
        FacebookAppEvent(currentTutorial, currentOrderId);

        if (coordiPos != null)
        {
            for (int i = 0; i < coordiPos.Count; i++)
            {
                HexaObject hexo = CreateManager.Instance.SelectBlockData(coordiPos[i].x, coordiPos[i].y);
                TileObject tileObj = CreateManager.Instance.SelectTileData(coordiPos[i].x, coordiPos[i].y);
                if (hexo != null)
                {
                    hexo.SetTutorialBlockInit();
                }
                if (tileObj != null)
                {
                    tileObj.initTutorialTile();
                }
            }
        }
        UIManager.Instance.InitDepth();

        if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconMove))
        {
            PoolManager.Pools["PoolManager_GameUI"].Despawn(IconMove);
        }
        if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconFinger))
        {
            IconFinger.DOKill();
            PoolManager.Pools["PoolManager_GameUI"].Despawn(IconFinger);
            IconFinger = null;
        }
	
        Switch.SetActive(false);

        // Cleared before ShowTutorial, so it ends up true only if a next step was actually shown.
        GameGlobalData.isTutorial = false;

        ShowTutorial(currentOrderId);
    }

    /// <summary>
    /// Ends the current step without advancing to the next one.
    /// </summary>
    public void CloseTutorial()
    {
        // With the overlay hidden this returns at once and sends no funnel event. That covers
        // repeat calls and the play_* popup steps.
        if (! Switch.activeSelf)    return;

        FacebookAppEvent(currentTutorial, currentOrderId);

        if (coordiPos != null)
        {
            for (int i = 0; i < coordiPos.Count; i++)
            {
                HexaObject hexo = CreateManager.Instance.SelectBlockData(coordiPos[i].x, coordiPos[i].y);
                TileObject tileObj = CreateManager.Instance.SelectTileData(coordiPos[i].x, coordiPos[i].y);
                if (hexo != null)
                {
                    hexo.SetTutorialBlockInit();
                }
                if (tileObj != null)
                {
                    tileObj.initTutorialTile();
                }
            }
        }
        UIManager.Instance.InitDepth();

        if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconMove))
        {
            PoolManager.Pools["PoolManager_GameUI"].Despawn(IconMove);
        }
        if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconFinger))
        {
            IconFinger.DOKill();
            PoolManager.Pools["PoolManager_GameUI"].Despawn(IconFinger);
            IconFinger = null;
        }

        Switch.SetActive(false);

        GameGlobalData.isTutorial = false;
    }

    /// <summary>
    /// Same teardown as CloseTutorial, but it sends no funnel event and sets isSkip, after which
    /// both check methods return false. Unlike CloseTutorial, it runs even when the overlay is
    /// already hidden.
    /// </summary>
    public void SkipButton()
    {
        isSkip = true;
        
        if (coordiPos != null)
        {
            for (int i = 0; i < coordiPos.Count; i++)
            {
                HexaObject hexo = CreateManager.Instance.SelectBlockData(coordiPos[i].x, coordiPos[i].y);
                TileObject tileObj = CreateManager.Instance.SelectTileData(coordiPos[i].x, coordiPos[i].y);
                if (hexo != null)
                {
                    hexo.SetTutorialBlockInit();
                }
                if (tileObj != null)
                {
                    tileObj.initTutorialTile();
                }
            }
        }
        UIManager.Instance.InitDepth();

        if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconMove))
        {
            PoolManager.Pools["PoolManager_GameUI"].Despawn(IconMove);
        }
        if (PoolManager.Pools["PoolManager_GameUI"].IsSpawned(IconFinger))
        {
            IconFinger.DOKill();
            PoolManager.Pools["PoolManager_GameUI"].Despawn(IconFinger);
            IconFinger = null;
        }

        Switch.SetActive(false);

        GameGlobalData.isTutorial = false;
    }

    /// <summary>
    /// Turns "x_y^x_y" into cells: "3_4^5_6" gives (3,4) and (5,6). Empty entries are dropped, and
    /// entries that do not split into exactly two parts, such as "7" or "1_2_3", are skipped
    /// silently. int.Parse throws on parts that are not numbers, and an empty string yields an
    /// empty list.
    /// </summary>
    List<DataPos> ParseBlockPosition(string data)
    {
        List<DataPos> posList = new List<DataPos>();

        string[] blockPosData = data.Split(SEPARATOR_OF_DROPBLOCKTYPE, System.StringSplitOptions.RemoveEmptyEntries);

        foreach (var PosData in blockPosData)
        {
            string[] singlePosData = PosData.Split(SEPARATOR_WITH_DROPBLOCKS, System.StringSplitOptions.RemoveEmptyEntries);

            if (singlePosData.Length == 2)
            {
                DataPos pos = new DataPos();
                pos.x = int.Parse(singlePosData[0]);
                pos.y = int.Parse(singlePosData[1]);
                posList.Add(pos);
            }
        }
        return posList;
    }

    /// <summary>
    /// Splits a text key on '^' and drops empty parts, so "title^desc" gives two locale keys but
    /// "^desc" gives only one. With only one part, the callers leave the popup texts unchanged.
    /// </summary>
    List<string> ParsePlayTutoText(string data)
    {
        List<string> movePosList = new List<string>();

        string[] fingerMoveData = data.Split(SEPARATOR_OF_DROPBLOCKTYPE, System.StringSplitOptions.RemoveEmptyEntries);
        
        for(int i =0; i < fingerMoveData.Length;i++)
        {
            movePosList.Add(fingerMoveData[i]);
        }
        
        return movePosList;
    }
}
