/*
 * Builds and animates the lobby stage map, a scrolling column of pooled Stage pages with 15 levels
 * each (stage = (level - 1) / 15 + 1). Start caches the user's stage range and builds the pages
 * with SetStageAll, then runs whichever post-game sequence the GameGlobalData flags ask for: the
 * level-clear advance (MoveNextLevel), the champ league crown sequence, or the crystal ball
 * effect. FindLevelball, FindStage and GetCrownLeagueStage search the live children of
 * stageScroll.content, so they find nothing until SetStageAll has spawned pages. The extra page
 * numbered VisibleMaxStage is the champ league page that the crown and play-button methods act on.
 * The timed sequences chain UniRx timers at growing offsets and hold isPicMove and a disabled
 * scroll until their last step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ChampLeague;
using Dorteria.UnityEngine.UI.Ext;
using DG.Tweening;
using PathologicalGames;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Implements IEventDynamicScrollRect so the dynamic scroll rect can hand back a page it recycles
/// through GetReplaceObject.
/// </summary>
public class StageManager : Singleton<StageManager>, IEventDynamicScrollRect
{
    /// <summary>
    /// Indexed as starPoint + 2 when a cleared ball is restyled, so star points 1 to 4 use entries
    /// 3 to 6; the crystal effect uses entry 6, the same as four stars.
    /// </summary>
    public List<Sprite> levelballSpriteList = new List<Sprite>();
    public List<Vector2> levelballPositionList = new List<Vector2>();
    /// <summary>
    /// One-based stage of the level being shown; CalculateMaxLevelAndMaxStage recomputes it and
    /// caps it at GameMaxStage + 1.
    /// </summary>
    public int UserCurrentStage = 1;
    /// <summary>
    /// Highest reached stage, derived from game_level in Start; for example level 31 gives (31 - 1)
    /// / 15 + 1 = 3.
    /// </summary>
    private int UserMaxStage = 1;
    public DynamicScrollRect stageScroll;
    public StageRectOcclusion stageRectOcclusion;
    public Transform myPicture;
    /// <summary>
    /// Collects every friend and NPC picture spawned by SpawnFriendPicture and SpawnNPCPicture.
    /// </summary>
    private List<Transform> friendPicture = new List<Transform>();
    /// <summary>
    /// Disposed, when set, before the map is rebuilt and when this object is destroyed.
    /// </summary>
    private IDisposable disposable;
    /// <summary>
    /// True while the crystal effect or the level-advance sequence runs; each one clears it in its
    /// final timer.
    /// </summary>
    public bool isPicMove;
    public bool moveNextLevelFlag;
    private ChampManager champManager;
    private bool IsShowCloudOpen = false;
    public Action OnMoveToLevelBallFinished;
    public int leaguePopupNum = -1;

    /// <summary>
    /// Holds the costume id cached by CheckMyCostumeType, which IsDifferCheckMyCostumeType compares
    /// against.
    /// </summary>
    public int MyCostumeType = 30; // 초기화

    /// <summary>
    /// Level handed to stageRectOcclusion.Init; set together with UserCurrentStage in
    /// CalculateMaxLevelAndMaxStage.
    /// </summary>
    private int offsetLevel;

    protected StageManager()
    {
    }

    /// <summary>
    /// Caches the current costume id; when the network manager has no costume data, the id comes
    /// from a newly constructed CostumeInfo.
    /// </summary>
    public void CheckMyCostumeType()
    {
        CostumeInfo costumeInfo = null;
        if (Singleton<NetworkManager>.Instance.TryToGetCostumeData(ref costumeInfo))
        {
            MyCostumeType = costumeInfo.GetCurrentCostumeIID();
        }
        else
        {
            costumeInfo = new CostumeInfo();
            MyCostumeType = costumeInfo.GetCurrentCostumeIID();
        }
    }


    /// <summary>
    /// Returns true only when network costume data exists, its id is nonzero and it differs from
    /// MyCostumeType; missing data leaves temp at 0 and yields false. The cached value is not
    /// updated here.
    /// </summary>
    public bool IsDifferCheckMyCostumeType() // 코스튬 변경이 없는지 체크
    {
        bool check = false;

        CostumeInfo costumeInfo = null;
        int temp = 0;
        if (Singleton<NetworkManager>.Instance.TryToGetCostumeData(ref costumeInfo))
        {
            temp = costumeInfo.GetCurrentCostumeIID();
        }

        if (temp != 0 && temp != MyCostumeType)
        {
            check = true;
        }


        return check;
    }

    private void Awake()
    {
        // Cached in Awake so Start can use it and OnDestroy can unsubscribe; OnDestroy checks it
        // for null.
        champManager = Singleton<MetaContentsManager>.Instance.champLeagueManager;
    }

    private void Start()
    {
        if (Singleton<NetworkManager>.Instance.userInfo != null)
        {
            // Without userInfo, UserMaxStage keeps its default of 1 and the map is not built
            // below.
            UserMaxStage = (Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15 + 1;
        }

        CheckMyCostumeType();


        // Reset on every Start; MoveNextLevel sets it again when an advance runs.
        moveNextLevelFlag = false;
        
        if (Singleton<NetworkManager>.Instance.userInfo != null)
        {
            SetStageAll();
        }
        else
        {
            Debug.Log("game_init doesn't call");
        }

        // MoveNextLevel ends by calling StartLevelEndPopupSequence itself, which is why that call
        // further down is skipped when isClearLevel is set.
        if (GameGlobalData.isClearLevel)
        {
            MoveNextLevel();
        }

        if (GameGlobalData.isClearChampLevel)
        {
            // The flag is cleared before the league check so the crown sequence or the button
            // hiding happens only once per clear.
            GameGlobalData.isClearChampLevel = false;
            if (champManager.IsLeagueOn() && champManager.IsPlayerJoinedLeague())
            {
                StartCoroutine(CheckForClearChampLevel());
            }
            else
            {
                HideCrownPlayButton();
            }
        }

        if (GameGlobalData.isLastStageLevelClear)
        {
            // The popup is queued at most once per distinct day value: the stored day is updated
            // before queuing, so a second return on the same value adds nothing.
            var now = Singleton<LocalDataManager>.Instance.GetRegSinceAgo();
            var last = Singleton<LocalDataManager>.Instance.GetLastPlayDay();
            if (now != last)
            {
                Singleton<LocalDataManager>.Instance.SetLastPlayDay(now);
                POPUP_DEFINE.Add(48);
            }
        }

        if (GameGlobalData.showCrystalEarn)
        {
            GameGlobalData.showCrystalEarn = false;
            ShowCrystalTrophyEranFX();
        }

        // Keeps the crown page's top-ranker profile current; removed again in OnDestroy.
        champManager.LeagueData.OnRankingUpdated += OnChampLeageuRankingUpdated;
        
        if (!GameGlobalData.isClearLevel)
        {
            Singleton<Lobby>.Instance.StartLevelEndPopupSequence();
        }
    }

    /// <summary>
    /// Champ league clear sequence: shows the one-clear hat on the avatar, waits 1s, plays the
    /// Crown1 or Crown2 button animation (with its Up variant on a rank rise) and the crown sounds,
    /// waits 1.5s, then shows the first-clear tutorial popup before ShowChampLevelInfo, or goes
    /// straight to ShowChampLevelInfo while champ levels remain. The league is checked again after
    /// each wait because it can end while the sequence runs.
    /// </summary>
    private IEnumerator CheckForClearChampLevel()
    {
        var profile = myPicture.GetComponent<UserPicture>();

        Debug.Log(">> CheckForClearChampLevel");

        
        if (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.step.Value > 0)
        {
            Debug.Log("[OneClear] ChampLeage Show");
            
            float delayTime = 0;
            

            // With a pending step-up the hat effect plays for 2.9s before the static hat is shown;
            // otherwise the timer fires at 0s and shows the static hat at once.
            if (GameGlobalData.oneClearInfo.stepUp.showLobbyProfileStepUp)
            {
                delayTime = 2.9f;
                GameGlobalData.oneClearInfo.stepUp.showLobbyProfileStepUp = false;
                profile.SetActiveHitImagePivot(false);
                profile.SetActiveHitFXPivot(true);
                profile.SetActiveHatFX(GameGlobalData.oneClearInfo.step.Value);
            }

            Observable.Timer(TimeSpan.FromSeconds(delayTime)).Subscribe(_ =>
            {
                profile.SetActiveHitImagePivot(true);
                profile.SetActiveHatImage(GameGlobalData.oneClearInfo.step.Value);
                profile.SetActiveHitFXPivot(false);
            });
        }

        yield return new WaitForSeconds(1f);
        if (!champManager.IsLeagueOn())
        {
            yield break;
        }

        // A champLeagueExceptPoint of 2 picks the Crown2 triggers; any other value picks Crown1.
        if (GameGlobalData.champLeagueExceptPoint == 2)
        {
            Singleton<Lobby>.Instance.SetChampButtonAnimatorTrigger("Crown2");
            if (champManager.LeagueData.IsRankUp)
            {
                Singleton<Lobby>.Instance.SetChampButtonAnimatorTrigger("Crown2Up");
            }    
        }
        else
        {
            Singleton<Lobby>.Instance.SetChampButtonAnimatorTrigger("Crown1");
            if (champManager.LeagueData.IsRankUp)
            {
                Singleton<Lobby>.Instance.SetChampButtonAnimatorTrigger("Crown1Up");
            }    
        }
        StartCoroutine(PlayCrownSound());
        
        yield return new WaitForSeconds(1.5f);
        if (!champManager.IsLeagueOn())
        {
            yield break;
        }

        if (champManager.IsUserClearFirstLevel)
        {
            champManager.SetUseClearFirstLevel(false);
            champManager.ShowLeagueRankAndTutorialPopup( () => 
            {
                StartCoroutine(ShowChampLevelInfo());
            });
        }
        else if (!champManager.IsUserClearAllChampLevel())
        {
            StartCoroutine(ShowChampLevelInfo());
        }
    }

    /// <summary>
    /// Plays the appear sound, then the collect sound 0.985s later.
    /// </summary>
    IEnumerator PlayCrownSound()
    {
        AudioManager.PlayEffect(SoundCommon.CHAMP_LEAGUE_CROWN_APPEAR);
        yield return new WaitForSeconds(0.985f);
        AudioManager.PlayEffect(SoundCommon.CHAMP_LEAGUE_CROWN_COLLECT);
    }

    /// <summary>
    /// Animates the crown play button, waits 1s, then sets NowPlayLevel to the league level and
    /// queues a popup; if the league ended during the wait, the button is switched to coming soon
    /// and nothing is queued.
    /// </summary>
    private IEnumerator ShowChampLevelInfo()
    {
        if (!champManager.IsLeagueOn())
        {
            yield break;
        }
        
        ShowPlayButtonLevelUp();
        yield return new WaitForSeconds(1f);

        if (!champManager.IsLeagueOn())
        {
            ChangeCrownPlayButtonToComingSoon();
            yield break;
        }
        GameGlobalData.NowPlayLevel = champManager.GetPlayerLeagueLevel();
        POPUP_DEFINE.Add(1);
    }

    private IEnumerator checkAnd()
    {
        while (true)
        {
            Debug.Log("stage scroll init " + stageScroll.content.anchoredPosition.y);
            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Replays the crystal clear effect on the ball of showCrystalLevel: at 0.5s the crystal effect
    /// is spawned on the ball, and at 0.5 + 0.667 = 1.167s it is despawned, scrolling is re-enabled
    /// and the ball is restyled with sprite entry 6. Levels below 0 or above GameMaxLevel return
    /// before anything changes.
    /// </summary>
    private void ShowCrystalTrophyEranFX()
    {
        if(GameGlobalData.showCrystalLevel < 0 || GameGlobalData.showCrystalLevel > GameGlobalData.GameMaxLevel)
            return;
        
        // The scroll is frozen so the ball stays under its effect until the second timer.
        isPicMove = true;
        stageScroll.enabled = false;

        var currentLevelball = FindLevelball(GameGlobalData.showCrystalLevel);
        var isHardLevel = Singleton<HardLevelManager>.Instance.IsHardLevel(GameGlobalData.showCrystalLevel);
        var ball = currentLevelball.GetComponent<LevelBall>();
        var textBetterOutline = ball.outline;
        Transform levelFX = null;
        
        ball.SetActiveLevelBallImage(false);
        textBetterOutline.gameObject.SetActive(false);

       

        Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
        {
            AudioManager.PlayEffect(SoundCommon.Icon_Move_Crystal);

            levelFX = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_LevelBallClearCS");
            levelFX.SetParent(currentLevelball);
            levelFX.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 26);
            levelFX.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        });

        Observable.Timer(TimeSpan.FromSeconds(0.5f + 0.667f)).Subscribe(_ =>
        {
            // The spawn check lets the despawn pass over a levelFX that was never spawned or is
            // already back in the pool.
            if (PoolManager.Pools["PoolManager_Stage"].IsSpawned(levelFX))
            {
                PoolManager.Pools["PoolManager_Stage"].Despawn(levelFX);
            }

            stageScroll.enabled = true;

            ball.SetActiveLevelBallImage(true);
            ball.SetActiveHardLevelBottom(isHardLevel);
            textBetterOutline.gameObject.SetActive(true);
            ball.SetLevelBallImage(levelballSpriteList[6], new Vector2(0f, 6.1f));


            // textParent is read before ball.OnDespawn, and the text is reparented to it
            // afterwards, so the label ends under the same parent it had before that call.
            var textParent = ball.txt.transform.parent;
            ball.OnDespawn();
            textBetterOutline.enabled = true;
            // Fixed label placement used for a cleared ball; MoveNextLevel applies the same
            // values.
            textBetterOutline.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -15.2f);
            textBetterOutline.GetComponent<RectTransform>().offsetMax = new Vector2(
                textBetterOutline.GetComponent<RectTransform>().offsetMax.x,
                17.2f
            );
            ball.txt.rectTransform.SetParent(textParent);
            isPicMove = false;
        });
    }

    /// <summary>
    /// Disposes the subscription and detaches the ranking handler added in Start.
    /// </summary>
    public void OnDestroy()
    {
        if (disposable != null)
        {
            disposable.Dispose();
        }

        if (champManager != null)
        {
            champManager.LeagueData.OnRankingUpdated -= OnChampLeageuRankingUpdated;
        }
    }

    /// <summary>
    /// Rebuilds the map: despawns every current page, works out the visible stage range, spawns
    /// StageRectOcclusion.MaxContentSize pages starting at visibleMinStageTemp, then initializes
    /// the occlusion helper and the scroll rect. A stage argument other than -1 forces that stage
    /// and also becomes UserCurrentStage.
    /// </summary>
    public void SetStageAll(int stage = -1)
    {
        if (disposable != null)
        {
            disposable.Dispose();
        }

        CalculateMaxLevelAndMaxStage();

        var tempStage = UserCurrentStage;
        // When returning without a clear, the map opens on the last played stage if one was
        // recorded.
        if (!GameGlobalData.isClearLevel && GameGlobalData.lastPlayedStage != -1)
        {
            tempStage = GameGlobalData.lastPlayedStage;
        }

        if (stage != -1)
        {
            UserCurrentStage = stage;
            tempStage = stage;
        }

        // Children are copied to a list first because despawning moves each page under the pool
        // transform, which would shift the indices of a live childCount loop.
        var s = new List<Transform>();
        for (var i = 0; i < stageScroll.content.childCount; i++)
        {
            s.Add(stageScroll.content.GetChild(i));
        }

        for (var i = 0; i < s.Count; i++)
        {
            DespawnStage(s[i].transform);
        }

        Transform st = null;
        var itemHeight = 2048f;

        var objList = new List<GameObject>();

        // Reached stage plus the look-ahead count, capped at GameMaxStage, then one more for the
        // champ league page, which GetCrownLeagueStage finds by this number.
        GameGlobalData.VisibleMaxStage = UserMaxStage + GameGlobalData.VISIBLE_NEXT_STAGE_COUNT;
        if (GameGlobalData.VisibleMaxStage > GameGlobalData.GameMaxStage)
        {
            GameGlobalData.VisibleMaxStage = GameGlobalData.GameMaxStage;
        }
        GameGlobalData.VisibleMaxStage++;

        // MaxContentSize is static and this only ever lowers it, so a smaller value carries over
        // to later rebuilds.
        StageRectOcclusion.MaxContentSize = Mathf.Min(StageRectOcclusion.MaxContentSize, GameGlobalData.VisibleMaxStage);
        var visibleMinStageTemp = tempStage;
        // Keeps the last spawned page from passing VisibleMaxStage; for example VisibleMaxStage 6,
        // MaxContentSize 3 and tempStage 5 give 5 + 3 - 1 = 7 > 6, so the first page becomes 6 - 3
        // + 1 = 4 and pages 4, 5, 6 are spawned.
        if(visibleMinStageTemp + StageRectOcclusion.MaxContentSize - 1 > GameGlobalData.VisibleMaxStage)
        {
            visibleMinStageTemp = GameGlobalData.VisibleMaxStage - StageRectOcclusion.MaxContentSize + 1;
        }


        for (var i = 0; i < StageRectOcclusion.MaxContentSize; i++)
        {
            st = PoolManager.Pools["PoolManager_Stage"].Spawn("Stage");
            // The page height comes from the spawned prefab's LayoutElement; the 2048 default is
            // used only if no page is spawned.
            itemHeight = st.GetComponent<LayoutElement>().minHeight;
            st.GetComponent<Stage>().currentStageNumber = visibleMinStageTemp + i;
            st.GetComponent<Stage>().Refresh();
            st.SetParent(stageScroll.content, false);
            st.localScale = Vector3.one;
            objList.Add(st.gameObject);
        }

        stageRectOcclusion.Init(offsetLevel);
        // The scroll rect takes zero-based indices: the start position tempStage - 1, the first
        // spawned page visibleMinStageTemp - 1, and VisibleMaxStage as the item total.
        stageScroll.Init(this, tempStage - 1, objList, visibleMinStageTemp - 1, GameGlobalData.VisibleMaxStage,
            itemHeight, 0f, 1, 0, 0, 0);
        // Shrinks the content height by 512 - 150 = 362 units after Init has sized it.
        stageScroll.content.sizeDelta = new Vector2(stageScroll.content.sizeDelta.x, stageScroll.content.sizeDelta.y - 512 + 150);
    }

    /// <summary>
    /// Runs the cloud-out animation on every page, inactive ones included, at most once per
    /// StageManager instance.
    /// </summary>
    public void ShowCloudOpenFX()
    {
        if (IsShowCloudOpen)
            return;
        IsShowCloudOpen = true;
        Debug.Log("show cloud ani");
        var stages = stageScroll.content.GetComponentsInChildren<Stage>(true);
        foreach (var stage in stages)
        {
            stage.ShowCloudOutAnitmaion();
        }
    }

    /// <summary>
    /// Ignored while the league is off; otherwise pushes the current top ranker onto the crown
    /// page.
    /// </summary>
    private void OnChampLeageuRankingUpdated()
    {
        if (!champManager.IsLeagueOn())
        {
            return;
        }
        var manager = champManager.LeagueData;
        SetTopChampUser(manager.TopRankerFBUID, manager.TopRankerName);
    }

    /// <summary>
    /// Returns the page numbered VisibleMaxStage, searching inactive pages too, or null when that
    /// page is not among the spawned ones.
    /// </summary>
    private Stage GetCrownLeagueStage()
    {
        var stages = stageScroll.content.GetComponentsInChildren<Stage>(true);
        for (var i = 0; i < stages.Length; i++)
        {
            if (stages[i].currentStageNumber == GameGlobalData.VisibleMaxStage)
            {
                return stages[i];
            }
        }

        return null;
    }

    /// <summary>
    /// This and the crown-button methods below forward to the crown page and do nothing when it is
    /// not spawned.
    /// </summary>
    public void MakeCloudFX()
    {
        var stage = GetCrownLeagueStage();
        if (stage)
        {
            stage.MakeCloudFX();
        }
    }

    public void ShowPlayButton(bool isIdle = false)
    {
        Debug.Log(">>> ShowPlayButton");
        var stage = GetCrownLeagueStage();
        if (stage)
        {
            stage.ShowPlayButtonIdle(isIdle);
        }
    }

    public void HideCrownPlayButton()
    {
        Debug.Log("<<< HidePlayButton");

        var stage = GetCrownLeagueStage();

        if (stage)
        {
            stage.SetActiveCrownPlayButton(false);
        }
    }

    public void ChangeCrownPlayButtonToComingSoon()
    {
        var stage = GetCrownLeagueStage();
        if (stage)
        {
            stage.ChangeCrownPlayButtonToComingSoon();
        }
    }

    public void ShowPlayButtonLevelUp()
    {
        Debug.Log("<<< ShowPlayButtonLevelUp");
        var stage = GetCrownLeagueStage();
        if (stage)
        {
            stage.ShowPlayButtonLevelUp();
        }
    }

    public void ShowPlayButtonLevelStart()
    {
        var stage = GetCrownLeagueStage();
        if (stage)
        {
            stage.ShowPlayButtonLevelStart();
        }
    }

    public void SetTopChampUser(string topFBUID, string name)
    {
        var stage = GetCrownLeagueStage();
        if (stage)
        {
            stage.SetTopRankerProfile(topFBUID, name);
        }
    }

    public void SetChampLeagueButtonText()
    {
        var stage = GetCrownLeagueStage();
        if (stage)
        {
            stage.UpdateChampPlayButtonText();
        }
    }

    /// <summary>
    /// Respawns the player's avatar on the ball of the current game level, 60 units above it, and
    /// registers it on the Stage two parents up. If that ball is not on an active page, the method
    /// returns after the old avatar has been despawned.
    /// </summary>
    public void LoadUserPictures(int sta = 0)
    {
        if (myPicture != null && PoolManager.Pools["PoolManager_Stage"].IsSpawned(myPicture))
        {
            PoolManager.Pools["PoolManager_Stage"].Despawn(myPicture, PoolManager.Pools["PoolManager_Stage"].transform);
        }

        Transform currentLevelBallTransform = null;
        currentLevelBallTransform = FindLevelball(Singleton<NetworkManager>.Instance.userInfo.game_level);
        if (currentLevelBallTransform == null)
        {
            return;
        }
        myPicture = SpawnUserPicture(Singleton<NetworkManager>.Instance.userInfo.fb_uid);

        myPicture.SetParent(currentLevelBallTransform.parent, false);
        myPicture.localPosition = currentLevelBallTransform.localPosition + new Vector3(0f, 60f, 0f);
        myPicture.SetAsLastSibling();
        myPicture.parent.parent.GetComponent<Stage>().myPicture = myPicture;
    }

    /// <summary>
    /// Spawns an avatar picture; the hat setup runs only on the pooled instance's first use. With a
    /// pending step-up the hat shows step - 1, so the later step-up effect in
    /// CheckForClearChampLevel or MoveNextLevel can raise it to step.
    /// </summary>
    public Transform SpawnUserPicture(string fb_uid)
    {
        var de = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_PictureB");

        var userPicture = de.GetComponent<UserPicture>();
        if (userPicture.isFirstInit)
        {
            userPicture.SetActiveHitImagePivot(false);
            userPicture.SetActiveHitFXPivot(false);
            if (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.step.Value > 0)
            {
                userPicture.SetActiveHitImagePivot(true);
                if (GameGlobalData.oneClearInfo.stepUp.showLobbyProfileStepUp)
                {
                    userPicture.SetActiveHatImage(GameGlobalData.oneClearInfo.step.Value - 1);
                }
                else
                {
                    userPicture.SetActiveHatImage(GameGlobalData.oneClearInfo.step.Value);
                }
            }
            userPicture.isFirstInit = false;
        }

        // The user image is loaded only for a non-empty uid; otherwise the picture keeps whatever
        // image it already had.
        if (fb_uid != String.Empty && fb_uid != null)
        {
            userPicture.uidString = fb_uid;
            userPicture.SetUserImage();
        }
        return de;
    }

    /// <summary>
    /// A picture without a uid sits at the parent's origin. Otherwise it is offset diagonally by 7
    /// units per child past the fourth, counted after parenting: a parent that had 4 children now
    /// has 5, giving (7, 7).
    /// </summary>
    public void SpawnFriendPicture(string fb_uid, Transform parents)
    {
        var de = PoolManager.Pools["PoolManager_Stage"].Spawn("FriendPicture");
        if (fb_uid == string.Empty || fb_uid == null)
        {
            de.SetParent(parents, false);
            de.localPosition = Vector3.zero;
            de.SetAsLastSibling();
            friendPicture.Add(de);
            return;
        }
        de.GetComponent<FriendsPicture>().uidString = fb_uid;
        de.GetComponent<FriendsPicture>().SetUserImage();
        de.SetParent(parents, false);
        de.localPosition =
            new Vector3(7 * (parents.childCount - 4), 7 * (parents.childCount - 4), 0f);
        de.SetAsLastSibling();
        friendPicture.Add(de);
    }

    /// <summary>
    /// NPC pictures always sit at the parent's origin.
    /// </summary>
    public void SpawnNPCPicture(int idx, Transform parents)
    {
        var de = PoolManager.Pools["PoolManager_Stage"].Spawn("FriendPicture");
        de.GetComponent<FriendsPicture>().SetNPCImage(idx);
        de.SetParent(parents, false);
        de.localPosition = new Vector3(0f, 0f, 0f);
        de.SetAsLastSibling();
        friendPicture.Add(de);
    }

    public void JumpToHome()
    {
        // Any running lerp is stopped first so the jump to the player's stage is not overridden by
        // it.
        stageRectOcclusion.StopLerp();
        JumpToStage(GameUtils.LevelToStage(Singleton<NetworkManager>.Instance.userInfo.game_level), true);
    }

    public void JumpToStage(int stage, bool isHome)
    {
        stageRectOcclusion.JumpToStage(stage, isHome);
    }

    public void SetStageScrollEnable(bool enabled)
    {
        stageScroll.enabled = enabled;
    }

    /// <summary>
    /// OnComplete fires after a fixed 1.2s, not when the scroll actually ends.
    /// </summary>
    public void ScrollToStage(int stage, Action OnComplete = null)
    {
        SetStageScrollEnable(true);
        stageRectOcclusion.ScrollToStage(stage);
        if (OnComplete != null)
        {
            StartCoroutine(timer(1.2f, OnComplete));
        }
    }

    IEnumerator timer(float sec, Action OnComplete)
    {
        yield return new WaitForSeconds(sec);
        OnComplete();
    }

    /// <summary>
    /// Level-clear advance sequence run from Start. Timers chain at 0.5s (clear effect, sound,
    /// optional scroll to the next stage), 1.167s (ball restyle), 1.5s (optional piggy bank, which
    /// delays the rest by 1.5s), then avatar move, level increment (+0.5s), stage refresh (+0.5s),
    /// optional hat step-up (+0.4s, then +1.5s), and a final step that restores input and starts
    /// the next game. myPicture must already be spawned.
    /// </summary>
    public void MoveNextLevel()
    {
        moveNextLevelFlag = true;
        var myPlayerProfile = myPicture.GetComponent<UserPicture>();
        
       
        isPicMove = true;
        CalculateMaxLevelAndMaxStage();
        var moveToNextStage = false;

        // A level that is a multiple of 15 is the last ball of its stage, so the next level opens
        // on the next stage; for example clearing 30 leads to 31 on stage 3.
        if (Singleton<NetworkManager>.Instance.userInfo.game_level != 1 && Singleton<NetworkManager>.Instance.userInfo.game_level % 15 == 0)
        {
            moveToNextStage = true;
        }
        
        bool playerReadyForChampLeague = false;
        // When the final level is cleared and the player has not joined the champ league, the
        // stage scroll and the Welrolin FX are skipped.
        if (
            GameGlobalData.NowPlayLevel == GameGlobalData.GameMaxLevel && 
            GameGlobalData.isClearLevel && 
            !champManager.IsPlayerJoinedLeague() &&
            !NetworkManager.IsOffLine
        ) {
            playerReadyForChampLeague = true;
        }

        // Read before the timers increment game_level, so this is the ball of the level just
        // cleared.
        var currentLevelball = FindLevelball(Singleton<NetworkManager>.Instance.userInfo.game_level);
        var isHardLevel = Singleton<HardLevelManager>.Instance.IsHardLevel(Singleton<NetworkManager>.Instance.userInfo.game_level);
        var ball = currentLevelball.GetComponent<LevelBall>();
        var textBetterOutline = ball.outline;

        // Each tutorial flag that is set queues the same popup, so several set flags queue it
        // several times.
        if (GameGlobalData.isPunchGunTutorial)
        {
            POPUP_DEFINE.Add(6); //튜토리얼 펀치 스킬 팝업 열기
        }

        if (GameGlobalData.isSandShovelGunTutorial)
        {
            POPUP_DEFINE.Add(6); //튜토리얼 샌드 스킬 팝업 열기
        }

        if (GameGlobalData.isCrossDartTutorial)
        {
            POPUP_DEFINE.Add(6); //튜토리얼 크로스 스킬 팝업 열기
        }

        if (GameGlobalData.isNetGunTutorial)
        {
            POPUP_DEFINE.Add(6); //튜토리얼 넷 스킬 팝업 열기
        }

        if (GameGlobalData.isScissorsTutorial)
        {
            POPUP_DEFINE.Add(6); //튜토리얼 가위 스킬 팝업 열기
        }

        Transform levelFX = null;
        Transform levelOpenFX = null;
        // Star points of the cleared level; 0 skips the effect and the restyle, 1 to 4 choose the
        // effect and sprite, and 4 also picks the crystal sound.
        var starPoint = Singleton<GameDataManager>.Instance.GetStarPoint(GameGlobalData.NowPlayLevel);
        Transform nextLevleByMove = null;

        stageScroll.enabled = false;
        ball.SetActiveLevelBallImage(false);
        textBetterOutline.gameObject.SetActive(false);
        // The avatar is hidden until its move step; when advancing to a new stage it is not shown
        // again in this sequence.
        myPicture.gameObject.SetActive(false);

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Singleton<NetworkManager>.Instance.showLeagueIcon = false;
            Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(false);
        }
        else
        {
            if (Singleton<NetworkManager>.Instance.leagueEndTime != 0)
            {
                // Remaining seconds are the league end timestamp minus the current UTC timestamp,
                // both converted with GameUtils.
                Singleton<Lobby>.Instance.remainTime = Singleton<NetworkManager>.Instance.leagueEndTime - GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            }
            // League checks start when the next level reaches max(16, leagueStartLevel). The
            // branches are tried in order: beginner league end, expired league with a type above
            // 0, first check of the day, and otherwise an availability check.
            if (Singleton<NetworkManager>.Instance.includeLeague && Singleton<NetworkManager>.Instance.userInfo.game_level + 1 >= Mathf.Max(16, GameGlobalData.leagueStartLevel))
            {
                if (Singleton<LocalDataManager>.Instance.GetBeginnerEndLevel() != 0 && Singleton<NetworkManager>.Instance.userInfo.game_level + 1 >= Singleton<LocalDataManager>.Instance.GetBeginnerEndLevel()
                    && Singleton<NetworkManager>.Instance.userInfo.league_type == 0)
                {
                    PlayerPrefs.DeleteKey("BeginnerLeagueEndLevel");
                    Singleton<NetworkManager>.Instance.CheckLeagueReward();
                }
                else if (Singleton<NetworkManager>.Instance.leagueEndTime != 0 &&
                    Singleton<Lobby>.Instance.remainTime <= 0 && Singleton<NetworkManager>.Instance.userInfo.league_type > 0)
                {
                    Singleton<NetworkManager>.Instance.CheckLeagueReward();
                }
                else if (Singleton<LocalDataManager>.Instance.GetOneDayLeagueData() == 0)
                {
                    Singleton<LocalDataManager>.Instance.SetOneDayLeagueData();
                    Singleton<NetworkManager>.Instance.CheckLeagueJoinableLogin();
                }
                else
                {
                    Singleton<NetworkManager>.Instance.LeagueAvailableCheck();
                }
            }
        }

        var time = 0.5f;
        Observable.Timer(TimeSpan.FromSeconds(time)).Subscribe(_ =>
        {
            if (starPoint == 4)
            {
                AudioManager.PlayEffect(SoundCommon.Icon_Move_Crystal);
            }
            else
            {
                AudioManager.PlayEffect(SoundCommon.Icon_Move);
            }

            if (starPoint > 0)
            {
                //레벨볼 FX 이펙트
                if (starPoint == 1)
                {
                    levelFX = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_LevelBallClearBR");
                }
                else if (starPoint == 2)
                {
                    levelFX = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_LevelBallClearSV");
                }
                else if (starPoint == 3)
                {
                    levelFX = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_LevelBallClearGD");
                }
                else if (starPoint == 4)
                {
                    levelFX = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_LevelBallClearCS");
                }

                levelFX.SetParent(currentLevelball);
                levelFX.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 26f);
                levelFX.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                levelFX.GetComponent<Canvas>().overrideSorting = true;
            }

            if (GameGlobalData.teddyLeagueClearPoint > 0)
            {
                Singleton<Lobby>.Instance.leagueButton.GetComponent<Animator>().SetTrigger("Medal");
                Singleton<Lobby>.Instance.medalAniText.text = "+" + GameGlobalData.teddyLeagueClearPoint.ToString();
            }

            // Scrolling to the next stage runs alongside the effect, but not when the player is
            // about to enter the champ league.
            if (moveToNextStage && !playerReadyForChampLeague)
            {
                ScrollToStage(UserCurrentStage + 1);
            }
        });

        // Offsets are cumulative: 0.5 + 0.667 = 1.167s.
        time += 0.667f;
        Observable.Timer(TimeSpan.FromSeconds(time)).Subscribe(_ =>
        {
            if (PoolManager.Pools["PoolManager_Stage"].IsSpawned(levelFX))
            {
                PoolManager.Pools["PoolManager_Stage"].Despawn(levelFX);
            }

            if (starPoint > 0)
            {
                //레벨볼 별표 이미지 교체
                ball.SetActiveLevelBallImage(true);
                textBetterOutline.gameObject.SetActive(true);
                ball.SetActiveHardLevelBottom(isHardLevel);
                // Star points 1 to 4 map to sprite entries 3 to 6.
                ball.SetLevelBallImage(levelballSpriteList[starPoint + 2], new Vector2(0f, 6.1f));

                var textParent = ball.txt.transform.parent;
                ball.OnDespawn();
                textBetterOutline.enabled = true;
                textBetterOutline.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -15.2f);
                textBetterOutline.GetComponent<RectTransform>().offsetMax = new Vector2(
                    textBetterOutline.GetComponent<RectTransform>().offsetMax.x,
                    17.2f
                );
                ball.txt.rectTransform.SetParent(textParent);
            }
        });

        time += 0.333f;
        if (Singleton<MetaContentsManager>.Instance.piggyBank.IsAvailable())
        {
            if (Singleton<MetaContentsManager>.Instance.piggyBank.coinEarnedLocal)
            {
                if (Singleton<MetaContentsManager>.Instance.piggyBank.IsCoinRefused)
                {
                    // Coin-to-piggy animation at 1.5s; the following steps move to 3.0s to leave
                    // it room.
                    Observable.Timer(TimeSpan.FromSeconds(time)).Subscribe(_ =>
                    {
                        if (!moveToNextStage)
                        {
                            myPicture.gameObject.SetActive(true);
                        }
                        Singleton<Lobby>.Instance.ShowCoinToPiggyBank();
                    });

                    time += 1.5f;
                }
            }
        }

        Observable.Timer(TimeSpan.FromSeconds(time)).Subscribe(_ =>
        {
            if (!moveToNextStage)
            {
                myPicture.gameObject.SetActive(true);
                // Target is the next ball, 54 units above it, reached over 1s; only when staying
                // on the same stage.
                nextLevleByMove = FindLevelball(Singleton<NetworkManager>.Instance.userInfo.game_level + 1);
                myPicture.DOLocalMove(
                    new Vector3(nextLevleByMove.localPosition.x, nextLevleByMove.localPosition.y + 54,
                        nextLevleByMove.localPosition.z), 1);
            }
        });

        time += 0.5f;
        Transform nextLevle = null;
        Observable.Timer(TimeSpan.FromSeconds(time)).Subscribe(_ =>
        {
            // The level is incremented and persisted only here, after the move has begun, then
            // UserCurrentStage is recomputed from it; for example 30 becomes 31 and gives stage 3.
            Singleton<NetworkManager>.Instance.userInfo.game_level++;
            Singleton<LocalDataManager>.Instance.SetGameLevel(Singleton<NetworkManager>.Instance.userInfo.game_level);

            nextLevle = FindLevelball(Singleton<NetworkManager>.Instance.userInfo.game_level);

            levelOpenFX = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_LevelBallOpen");
            levelOpenFX.SetParent(nextLevle);
            levelOpenFX.localPosition = new Vector3(0f, 0f, 0f);
            levelOpenFX.localScale = new Vector3(100f, 100f, 100f);
            UserCurrentStage = (Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15 + 1;
        });

        time += 0.5f;

        // Clearing isClearLevel and isLastStageLevelClear here stops a later Start from running
        // the advance and the daily popup again.
        Observable.Timer(TimeSpan.FromSeconds(time)).Subscribe(_ =>
        {
            var stage = FindStage(UserCurrentStage);
            GameGlobalData.isClearLevel = false;
            GameGlobalData.isLastStageLevelClear = false;
            if (stage != null)
            {
                stage.Refresh();

                if (moveToNextStage && !playerReadyForChampLeague)
                {
                    stage.ShowWelrolinFX();
                }
            }


            if (PoolManager.Pools["PoolManager_Stage"].IsSpawned(levelOpenFX))
            {
                PoolManager.Pools["PoolManager_Stage"].Despawn(levelOpenFX);
            }
        });
        
        
        time += 0.4f;

        // 1클 Lobby 스텝업 연출
        if (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.step.Value > 0 && GameGlobalData.oneClearInfo.stepUp.showLobbyProfileStepUp)
        {
            // Cleared up front so the step-up effect is scheduled only once.
            GameGlobalData.oneClearInfo.stepUp.showLobbyProfileStepUp = false;


            Observable.Timer(TimeSpan.FromSeconds(time)).Subscribe(_ =>
            {
               
                myPlayerProfile.SetActiveHitImagePivot(false);
                myPlayerProfile.SetActiveHitFXPivot(true);
                myPlayerProfile.SetActiveHatFX(GameGlobalData.oneClearInfo.step.Value);
            });
            time += 1.5f;
        }

        // Final step: shows the static hat, releases isPicMove and, if staying on the stage,
        // re-enables scrolling before starting the next game.
        Observable.Timer(TimeSpan.FromSeconds(time)).Subscribe(_ =>
        {
            // 아이템뽁아낸 히트 분수 + 아이템 남아있음에 따라서 표시
            if (GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.step.Value > 0)
            {
                myPlayerProfile.SetActiveHitImagePivot(true);
                myPlayerProfile.SetActiveHatImage(GameGlobalData.oneClearInfo.step.Value);
                myPlayerProfile.SetActiveHitFXPivot(false);
            }
            
            isPicMove = false;
            if (!moveToNextStage)
            {
                stageScroll.enabled = true;
            }

            Debug.LogWarningFormat("MoveNextLevel : showInfo {0}    Reward {1}", GameGlobalData.isAlreadyShowAwsChallengeInfo, GameGlobalData.NeedToRewardPopup);
            //  맵 진행중 리워드 수령해야하면 해당 팝업 보여줌
            if (GameGlobalData.awsChallengeInfo.remain_time.Value > 0 && GameGlobalData.NeedToRewardPopup)
            {
                return;
            }
            
            //  최초 시동작시 맵 화면에서 진행 안되면 실행안됨
            if (GameGlobalData.awsChallengeInfo.remain_time.Value > 0 && !GameGlobalData.isAlreadyShowAwsChallengeInfo)
            {
                return;
            }

            // The first time the level passes firstSessionLoginLevel, the stored flag is set and
            // GameStart is called with its second argument true; every later call passes false.
            if (Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.firstSessionLoginLevel + 1 &&
                Singleton<LocalDataManager>.Instance.GetFirstSessionLogin() == 0)
            {
                Singleton<LocalDataManager>.Instance.SetFirstSessionLogin(1);
                Singleton<Lobby>.Instance.GameStart(Singleton<NetworkManager>.Instance.userInfo.game_level, true, true);
            }
            else
            {
                Singleton<Lobby>.Instance.GameStart(Singleton<NetworkManager>.Instance.userInfo.game_level, false, true);
            }

            if (OnMoveToLevelBallFinished != null)
            {
                OnMoveToLevelBallFinished();
            }
            Singleton<Lobby>.Instance.StartLevelEndPopupSequence();
        });
    }

    /// <summary>
    /// Picks the level the map centres on: the current game level when NowPlayLevel is 0 or a champ
    /// league level was played, otherwise NowPlayLevel. The stage is then capped at GameMaxStage +
    /// 1, which includes the champ league page.
    /// </summary>
    private void CalculateMaxLevelAndMaxStage()
    {
        if (GameGlobalData.NowPlayLevel == 0)
        {
            UserCurrentStage = (Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15 + 1;
            offsetLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
        }
        else if (GameGlobalData.isChampLeagueLevel)
        {
            UserCurrentStage = (Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15 + 1;
            offsetLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
        }
        else
        {
            UserCurrentStage = (GameGlobalData.NowPlayLevel - 1) / 15 + 1;
            offsetLevel = GameGlobalData.NowPlayLevel;
        }

        if (UserCurrentStage > (GameGlobalData.GameMaxStage + 1))
        {
            UserCurrentStage = GameGlobalData.GameMaxStage + 1;
        }
    }

    /// <summary>
    /// Finds the ball of a level on an active page, or null. The index is level % 15 - 1, and
    /// multiples of 15 map to the stage's last ball; for example 17 gives stage 2, index 1, and 30
    /// gives stage 2, last ball. Any exception in the lookup is swallowed and yields null.
    /// </summary>
    public Transform FindLevelball(int level)
    {
        Transform findTransform = null;
        var stages = stageScroll.content.GetComponentsInChildren<Stage>(false);

        var findStage = (level - 1) / 15 + 1;
        var ballIndex = 0;

        try
        {
            for (var i = 0; i < stages.Length; i++)
            {
                if (stages[i].currentStageNumber.Equals(findStage))
                {
                    ballIndex = level % 15 - 1;
                    if (level % 15 == 0)
                    {
                        ballIndex = stages[i].levelBallList.Count - 1;
                    }

                    findTransform = stages[i].levelBallList[ballIndex];
                }
            }
        }
        catch (Exception)
        {
        }

        return findTransform;
    }

    /// <summary>
    /// Searches inactive pages too and returns the last page with that number, or null.
    /// </summary>
    public Stage FindStage(int stage)
    {
        Stage findStage = null;
        var stages = stageScroll.content.GetComponentsInChildren<Stage>(true);
        for (var i = 0; i < stages.Length; i++)
        {
            if (stages[i].currentStageNumber.Equals(stage))
            {
                findStage = stages[i];
            }
        }

        return findStage;
    }

    /// <summary>
    /// Returns the page's level-ball children to the pool before the page itself, each under the
    /// pool transform; the children are copied first because each despawn moves one out of
    /// LevelBalls.
    /// </summary>
    public void DespawnStage(Transform stageTransform)
    {
        var LevelBalls = stageTransform.Find("LevelBalls");

        var s = new List<Transform>();
        for (var i = 0; i < LevelBalls.childCount; i++)
        {
            s.Add(LevelBalls.GetChild(i));
        }

        for (var i = 0; i < s.Count; i++)
        {
            if (PoolManager.Pools["PoolManager_Stage"].IsSpawned(s[i]))
            {
                PoolManager.Pools["PoolManager_Stage"].Despawn(s[i], PoolManager.Pools["PoolManager_Stage"].transform);
            }
        }

        if (PoolManager.Pools["PoolManager_Stage"].IsSpawned(stageTransform))
        {
            PoolManager.Pools["PoolManager_Stage"].Despawn(stageTransform, PoolManager.Pools["PoolManager_Stage"].transform);
        }
    }


    /// <summary>
    /// Recycling callback from the scroll rect: the zero-based index becomes stage index + 1, the
    /// page is refreshed, and Lobby is told the old and new stage numbers when it exists.
    /// </summary>
    public GameObject GetReplaceObject(GameObject replaceObj, int index)
    {
        var stage = replaceObj.GetComponent<Stage>();
        var prevStageNumber = stage.currentStageNumber;
        stage.currentStageNumber = index + 1;
        stage.Refresh();

        if(Singleton<Lobby>.Instance != null)
            Singleton<Lobby>.Instance.OnStageRefresh(prevStageNumber, stage.currentStageNumber);

        return replaceObj;
    }

    /// <summary>
    /// Delegates to the occlusion helper, which is responsible for calling OnFinished.
    /// </summary>
    public void ScrollToLevelBall(int level, Action OnFinished)
    {
        stageRectOcclusion.moveToLevelBall(level, OnFinished);
    }
}
