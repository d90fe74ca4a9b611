/*
 * Drives the in-game bottom item bar for five items: slot counts, lock badges, tutorial "free"
 * markers, draw order, the recommendation animation, the skip button, and the pause and tutorial
 * buttons. BotUIInit and InitFreeCheck read the owned-item list, the item catalogue and the user
 * level from NetworkManager. UseItem and TryUseItem turn a slot click into item use, a tutorial
 * step or the shop popup. They set shared GlobalDataManager and GameGlobalData flags on the way.
 * InitPositions hands the slot positions to ItemShopPopup and resets the animation and skip state.
 * The animation selection helpers are used only by ShowItemRecommandAni.
 */
using UnityEngine;
using UnityEngine.UI;

using Firebase.Analytics;

using UnityEngine.SceneManagement;

using DG.Tweening;


public class UIManager : Singleton<UIManager>
{
    /// <summary>
    /// Values are the iid numbers used in the owned-item list and the item catalogue. Slots 1 to 5
    /// in the fields below follow the enum order: PunchGun, Shovel, Dart, NetGun, Scissors.
    /// </summary>
    public enum InGameItemID
    {
        PunchGun = 2,
        Shovel = 3,
        Dart = 4,
        NetGun = 5,
        Scissors = 15,
    }

    public GameObject object1;
    public GameObject object5;
    public GameObject Item1CntObject;
    public GameObject Item2CntObject;
    public GameObject Item3CntObject;
    public GameObject Item4CntObject;
    public GameObject Item5CntObject;
    public GameObject Item1AddObject;
    public GameObject Item2AddObject;
    public GameObject Item3AddObject;
    public GameObject Item4AddObject;
    public GameObject Item5AddObject;
    public Text Item1Text;
    public Text Item2Text;
    public Text Item3Text;
    public Text Item4Text;
    public Text Item5Text;
    public RectTransform Item1Rect;
    public RectTransform Item2Rect;
    public RectTransform Item3Rect;
    public RectTransform Item4Rect;
    public RectTransform Item5Rect;

    public GameObject FreeItem1Object;
    public GameObject FreeItem2Object;
    public GameObject FreeItem3Object;
    public GameObject FreeItem4Object;
    public GameObject FreeItem5Object;

    public Transform punchGunPos;
    public Transform sandShovelPos;
    public Transform crossDartPos;
    public Transform netGunPos;
    public Transform scissorsPos;

    public Animator animPunchGun;
    public Animator animShovel;
    public Animator animDartGun;
    public Animator animNetGunGun;
    public Animator animScissorsGun;

    public GameObject SkipObject;
    public RectTransform BotUIRect;
    public bool isSkip = false;

    protected UIManager() { }

    public Button[] ItemButton;
    public GameObject[] UnlockObject;
    public GameObject[] UnlockImageObject;
    public GameObject[] ItemObject;
    public Text[] unlockText;
    public GameObject TutoButtonAin;

    /// <summary>
    /// Resting y of every item icon, which StopAnimator puts back after an animation moves it. The
    /// 74 default is replaced in Awake by the punch gun icon's actual y, so all five icons are
    /// assumed to share one baseline.
    /// </summary>
    private float itemUIAnchoredPositionY = 74f;

    public bool isShowAni = false;

    /// <summary>
    /// Holds the animator chosen by the latest ShowItemRecommandAni call; it stays null when no
    /// candidate was found.
    /// </summary>
    private Animator animCurrentRecommandItem;

    private void Awake()
    {
        if (animPunchGun != null)
        {
            itemUIAnchoredPositionY = animPunchGun.GetComponent<RectTransform>().anchoredPosition.y;
        }
    }

    /// <summary>
    /// Moves the parent of one slot to the end of its siblings, so that slot draws above the
    /// others. Values 2 to 5 raise slots 1 to 4, 9 raises slot 5, and any other value changes
    /// nothing.
    /// </summary>
    public void SetDepth(int idx)
    {
        if (idx == 2)
        {
            Item1Rect.parent.SetAsLastSibling();
        }
        else if (idx == 3)
        {
            Item2Rect.parent.SetAsLastSibling();
        }
        else if (idx == 4)
        {
            Item3Rect.parent.SetAsLastSibling();
        }
        else if (idx == 5)
        {
            Item4Rect.parent.SetAsLastSibling();
        }
        else if (idx == 9)
        {
            Item5Rect.parent.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Each SetAsFirstSibling call puts its parent in front of the one moved before it. Going from
    /// slot 5 down to slot 1 therefore leaves slots 1, 2, 3, 4, 5 in order at the front, undoing
    /// earlier SetDepth calls.
    /// </summary>
    public void InitDepth()
    {
        Item5Rect.parent.SetAsFirstSibling();
        Item4Rect.parent.SetAsFirstSibling();
        Item3Rect.parent.SetAsFirstSibling();
        Item2Rect.parent.SetAsFirstSibling();
        Item1Rect.parent.SetAsFirstSibling();

    }

    /// <summary>
    /// Hides all five free badges, then shows one only during a tutorial, for the item the tutorial
    /// is teaching, and only if that item is in the owned list. Outside a tutorial every badge
    /// stays hidden.
    /// </summary>
    public void InitFreeCheck()
    {
        FreeItem1Object.SetActive(false);
        FreeItem2Object.SetActive(false);
        FreeItem3Object.SetActive(false);
        FreeItem4Object.SetActive(false);
        FreeItem5Object.SetActive(false);

        for (int i = 0; i < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; i++)
        {
            if (GameGlobalData.isTutorial && Singleton<TutorialManager>.Instance.itemTutoIndex == Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid)
            {
                if (Singleton<TutorialManager>.Instance.itemTutoIndex == (int)UIManager.InGameItemID.PunchGun)
                {
                    FreeItem1Object.SetActive(true);
                }
                else if (Singleton<TutorialManager>.Instance.itemTutoIndex == (int)UIManager.InGameItemID.Shovel)
                {
                    FreeItem2Object.SetActive(true);
                }
                else if (Singleton<TutorialManager>.Instance.itemTutoIndex == (int)UIManager.InGameItemID.Dart)
                {
                    FreeItem3Object.SetActive(true);
                }
                else if (Singleton<TutorialManager>.Instance.itemTutoIndex == (int)UIManager.InGameItemID.NetGun)
                {
                    FreeItem4Object.SetActive(true);
                }
                else if (Singleton<TutorialManager>.Instance.itemTutoIndex == (int)UIManager.InGameItemID.Scissors)
                {
                    FreeItem5Object.SetActive(true);
                }
            }

        }
    }

    /// <summary>
    /// The shop popup receives world positions, presumably to animate toward the slots. The call
    /// also clears any recommendation animation and the skip state, so it suits the start of a
    /// round.
    /// </summary>
    public void InitPositions()
    {
        ItemShopPopup.Instance.punchGunPos = punchGunPos.position;
        ItemShopPopup.Instance.sandShovelPos = sandShovelPos.position;
        ItemShopPopup.Instance.crossDartPos = crossDartPos.position;
        ItemShopPopup.Instance.netGunPos = netGunPos.position;
        ItemShopPopup.Instance.scissorsGunPos = scissorsPos.position;
        StopPunchGunAnimation();
        SkipObject.SetActive(false);
        isSkip = false;
    }

    /// <summary>
    /// Runs in two passes. The first pass sets the count badge or add button for every owned item.
    /// The second pass overrides slots whose catalogue unlock level is above the user's game level,
    /// and it skips any locked item the user does not own. For example, at level 8 an item
    /// unlocking at 10 gets the lock UI.
    /// </summary>
    public void BotUIInit()
    {
        var myItemList = NetworkManager.Instance.userInfo.myItemList;

        for (int i = 0; i < myItemList.Count; i++)
        {
            int iid = myItemList[i].iid;
            int count = myItemList[i].item_cnt;

            if (iid == (int)UIManager.InGameItemID.PunchGun)
            {
                SetItemCountUI(Item1CntObject, Item1AddObject, Item1Text, count);
            }
            else if (iid == (int)UIManager.InGameItemID.Shovel)
            {
                SetItemCountUI(Item2CntObject, Item2AddObject, Item2Text, count);
            }
            else if (iid == (int)UIManager.InGameItemID.Dart)
            {
                SetItemCountUI(Item3CntObject, Item3AddObject, Item3Text, count);
            }
            else if (iid == (int)UIManager.InGameItemID.NetGun)
            {
                SetItemCountUI(Item4CntObject, Item4AddObject, Item4Text, count);
            }
            else if (iid == (int)UIManager.InGameItemID.Scissors)
            {
                SetItemCountUI(Item5CntObject, Item5AddObject, Item5Text, count);
            }
        }

        // The fifth-item row is shown only on maps that have tiles.
        object5.SetActive(CreateManager.Instance.isHaveTile);

        var itemList = NetworkManager.Instance.itemList;

        for (int i = 0; i < itemList.Count; i++)
        {
            int unlockLevel = itemList[i].unlock_level;
            if (NetworkManager.Instance.userInfo.game_level >= unlockLevel)
            {
                continue;
            }

            int iid = itemList[i].iid;
            var myItem = myItemList.Find(item => item.iid == iid);
            if (myItem == null)
            {
                continue;
            }

            if (iid == (int)UIManager.InGameItemID.PunchGun)
            {
                SetItemLockedUI(0, unlockLevel, myItem.item_cnt, Item1CntObject, Item1AddObject, Item1Text);
            }
            else if (iid == (int)UIManager.InGameItemID.Shovel)
            {
                SetItemLockedUI(1, unlockLevel, myItem.item_cnt, Item2CntObject, Item2AddObject, Item2Text);
            }
            else if (iid == (int)UIManager.InGameItemID.Dart)
            {
                SetItemLockedUI(2, unlockLevel, myItem.item_cnt, Item3CntObject, Item3AddObject, Item3Text);
            }
            else if (iid == (int)UIManager.InGameItemID.NetGun)
            {
                SetItemLockedUI(3, unlockLevel, myItem.item_cnt, Item4CntObject, Item4AddObject, Item4Text);
            }
            else if (iid == (int)UIManager.InGameItemID.Scissors)
            {
                SetItemLockedUI(4, unlockLevel, myItem.item_cnt, Item5CntObject, Item5AddObject, Item5Text);
            }
        }
    }

    /// <summary>
    /// A positive count shows the badge with the number. Zero or a negative count hides the badge
    /// and shows the add button instead, for example count 0 leads to the add button.
    /// </summary>
    private void SetItemCountUI(GameObject cntObject, GameObject addObject, Text countText, int count)
    {
        if (count > 0)
        {
            cntObject.SetActive(true);
            addObject.SetActive(false);
            countText.text = count.ToString();
        }
        else
        {
            cntObject.SetActive(false);
            addObject.SetActive(true);
        }
    }

    /// <summary>
    /// The slot value is an index from 0 to 4 into the four parallel arrays. The count badge is
    /// hidden and reappears only above 3, showing count minus 3. For example, a count of 5 displays
    /// "2" and a count of 3 hides the badge. Disabling the button makes the locked slot ignore
    /// clicks.
    /// </summary>
    private void SetItemLockedUI(int slot, int unlockLevel, int count, GameObject cntObject, GameObject addObject, Text countText)
    {
        ItemObject[slot].SetActive(false);
        UnlockImageObject[slot].SetActive(true);
        UnlockObject[slot].SetActive(true);
        unlockText[slot].text = "Lv " + unlockLevel.ToString();
        cntObject.SetActive(false);
        addObject.SetActive(false);

        if (count > 3)
        {
            cntObject.SetActive(true);
            countText.text = (count - 3).ToString();
        }

        ItemButton[slot].enabled = false;
    }

    /// <summary>
    /// Clicks are ignored while a turn is being checked, while an item is already in use, or when
    /// the timeline is not waiting for input. Each item's GlobalDataManager flag becomes true after
    /// a successful use. It is then passed back in, so later clicks on that item skip the use
    /// branch of TryUseItem.
    /// </summary>
    public void UseItem(int idx)
    {
        if (GameGlobalData.isCheckingTurn || GameGlobalData.isUseInGameItem || Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value != TimelineManager.EventType.ReadyInput)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);

        // A click ends the recommendation animation so the icon returns to its resting pose.
        if (isShowAni)
        {
            StopPunchGunAnimation();
            isShowAni = false;
        }

        var globalData = Singleton<GlobalDataManager>.Instance;

        if (idx == (int)UIManager.InGameItemID.PunchGun)
        {
            if (TryUseItem(idx, globalData.isPunchGunButton))
            {
                globalData.isPunchGunButton = true;
            }
        }
        else if (idx == (int)UIManager.InGameItemID.Shovel)
        {
            if (TryUseItem(idx, globalData.isSapButton))
            {
                globalData.isSapButton = true;
            }
        }
        else if (idx == (int)UIManager.InGameItemID.Dart)
        {
            if (TryUseItem(idx, globalData.isDartButton))
            {
                globalData.isDartButton = true;
            }
        }
        else if (idx == (int)UIManager.InGameItemID.NetGun)
        {
            if (TryUseItem(idx, globalData.isNetButton))
            {
                globalData.isNetButton = true;
            }
        }
        else if (idx == (int)UIManager.InGameItemID.Scissors)
        {
            if (TryUseItem(idx, globalData.isScssorsButton))
            {
                globalData.isScssorsButton = true;
            }
        }
    }

    /// <summary>
    /// Scans owned entries matching the iid. During a tutorial, only the tutorial's own item
    /// advances the tutorial, regardless of count. Otherwise an entry with stock starts item use:
    /// the hint stops, GameManager is told which item is in use, and the use popup opens. An entry
    /// with zero count opens the shop with that item selected and leaves the result false. The
    /// isUsed check stops a second matching entry from starting use twice.
    /// </summary>
    private bool TryUseItem(int iid, bool isButtonUsed)
    {
        bool isUsed = false;
        var myItemList = NetworkManager.Instance.userInfo.myItemList;

        for (int i = 0; i < myItemList.Count; i++)
        {
            if (myItemList[i].iid != iid)
            {
                continue;
            }

            if (GameGlobalData.isTutorial)
            {
                if (Singleton<TutorialManager>.Instance.itemTutoIndex == myItemList[i].iid)
                {
                    Singleton<TutorialManager>.Instance.CLoseNextStep();
                    isUsed = true;
                    GameGlobalData.isUseInGameItem = true;
                }
            }
            else if (myItemList[i].item_cnt > 0)
            {
                if (!isButtonUsed && !isUsed)
                {
                    HintManager.Instance.StopHint();
                    Singleton<GameManager>.Instance.SetItemUse(true, iid);
                    Singleton<ItemUsePopup>.Instance.ShowPopup(iid);
                    isUsed = true;
                    GameGlobalData.isUseInGameItem = true;
                }
            }
            else
            {
                ItemShopPopup.Instance.CurrentItem = iid;
                ItemShopPopup.Instance.ShowPopup();
            }
        }

        return isUsed;
    }

    /// <summary>
    /// When map-tool data is set, pausing returns to the map tool scene before any turn or timeline
    /// guard is checked.
    /// </summary>
    public void PauseButton()
    {
        if (GameGlobalData.mapToolData != string.Empty)
        {
            SceneManager.LoadScene("MapToolScene3");
            return;
        }

        if (GameGlobalData.isCheckingTurn || GameGlobalData.isUseInGameItem || Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value != TimelineManager.EventType.ReadyInput)
        {
            return;
        }

        // In development builds the first pause also turns on the cheat flag and the dev object; later pauses skip this.
        if (Singleton<Version_TP>.Instance.isDevVersion && !GameGlobalData.isCheat)
        {
            GameGlobalData.isCheat = true;
            Singleton<GamePlay>.Instance.devObject.SetActive(true);
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
        InGameOptionPopup.Instance.ShowPopup();
    }

    /// <summary>
    /// Enabling the chosen animator is what starts the recommendation. isShowAni lets the next
    /// UseItem call stop it.
    /// </summary>
    public void ShowItemRecommandAni()
    {
        animCurrentRecommandItem = SelectUnlockAndExistItemAnimator();
        if (animCurrentRecommandItem == null)
        {
            return;
        }

        isShowAni = true;
        animCurrentRecommandItem.enabled = true;
    }



/// <summary>
/// Recommendation priority. Tile maps try Scissors first, and non-tile maps never consider Scissors
/// at all.
/// </summary>
private readonly UIManager.InGameItemID[] arrayItemOrder_TileMap = new UIManager.InGameItemID[] { UIManager.InGameItemID.Scissors, UIManager.InGameItemID.PunchGun ,UIManager.InGameItemID.Shovel, UIManager.InGameItemID.Dart, UIManager.InGameItemID.NetGun};

private readonly UIManager.InGameItemID[] arrayItemOrder_NonTileMap = new UIManager.InGameItemID[] { UIManager.InGameItemID.PunchGun ,UIManager.InGameItemID.Shovel, UIManager.InGameItemID.Dart, UIManager.InGameItemID.NetGun};

/// <summary>
/// Any value outside the five known items returns null.
/// </summary>
private Animator GetItemAnimator(UIManager.InGameItemID type)
{
    if (type == UIManager.InGameItemID.PunchGun)
    {
        return animPunchGun;
    }
    else if (type == UIManager.InGameItemID.Shovel)
    {
        return animShovel;
    }
    else if (type == UIManager.InGameItemID.Dart)
    {
        return animDartGun;
    }
    else if (type == UIManager.InGameItemID.NetGun)
    {
        return animNetGunGun;
    }
    else if (type == UIManager.InGameItemID.Scissors)
    {
        return animScissorsGun;
    }

    return null;
}

/// <summary>
/// The first pass picks the first item in priority order that is unlocked and in stock. The second
/// pass falls back to the first unlocked item even with no stock. Null means every candidate is
/// locked. For example, on a non-tile map with 0 punch guns and 2 shovels, both unlocked, the
/// shovel is chosen.
/// </summary>
private Animator SelectUnlockAndExistItemAnimator()
{
    UIManager.InGameItemID[] defaultItemOrderArray = null;

    if (CreateManager.Instance.isHaveTile)
    {
        defaultItemOrderArray = arrayItemOrder_TileMap;
    }
    else
    {
        defaultItemOrderArray = arrayItemOrder_NonTileMap;
    }

    for (int i = 0; i < defaultItemOrderArray.Length; i++)
    {
        if (CheckItemAvaiablityByIID((int)defaultItemOrderArray[i]))
        {
            return GetItemAnimator(defaultItemOrderArray[i]);
        }
    }

    for (int i = 0; i < defaultItemOrderArray.Length; i++)
    {
        if (CheckItemLocked((int)defaultItemOrderArray[i]) == false)
        {
            return GetItemAnimator(defaultItemOrderArray[i]);
        }
    }

    return null;
}

/// <summary>
/// An iid missing from the catalogue counts as unlocked. For example, at user level 10 an item with
/// unlock level 12 is locked, and one with level 10 is not.
/// </summary>
private bool CheckItemLocked(int iid)
{
    var itemData = NetworkManager.Instance.itemList.Find(info => info.iid == iid);
    if (itemData == null)
    {
        return false;
    }
    var userLv = NetworkManager.Instance.userInfo.game_level;

    return userLv < itemData.unlock_level;         
}

/// <summary>
/// An item absent from the owned list counts as zero.
/// </summary>
private int GetItemCount(int iid)
{
    var myItem = NetworkManager.Instance.userInfo.myItemList.Find(item => item.iid == iid);
    if (myItem == null)
    {
        return 0;
    }
    return myItem.item_cnt;
}

private bool CheckItemAvaiablityByIID(int iid)
{
    if (CheckItemLocked(iid))
    {
        return false;
    }

    return (GetItemCount(iid) > 0);
}

/// <summary>
/// Resets all five item animators, not only the punch gun's.
/// </summary>
public void StopPunchGunAnimation()
{
    StopAnimator(animPunchGun);
    StopAnimator(animShovel);
    StopAnimator(animDartGun);
    StopAnimator(animNetGunGun);
    StopAnimator(animScissorsGun);
}

/// <summary>
/// Disabling an Animator leaves its last pose applied, so the y position and rotation are reset by
/// hand. The x position is left as the animation set it.
/// </summary>
private void StopAnimator(Animator anim)
{
    anim.enabled = false;
    var tr = anim.GetComponent<RectTransform>();
    var pos = tr.anchoredPosition;
    pos.y = itemUIAnchoredPositionY;
    tr.anchoredPosition = pos;
    tr.rotation = Quaternion.identity;
}

/// <summary>
/// Does nothing once skip has been pressed. The button starts at y -1500 and tweens to -595 over
/// one second. Meanwhile the bottom bar slides down to -1500 over half a second.
/// </summary>
public void ShowSkipButton()
{
    if (isSkip)
    {
        return;
    }

    SkipObject.SetActive(true);
    SkipObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(SkipObject.GetComponent<RectTransform>().anchoredPosition.x, -1500);
    SkipObject.GetComponent<RectTransform>().DOLocalMoveY(-595, 1f);
    BotUIRect.DOLocalMoveY(-1500, 0.5f);
}

public void HideSkipButton()
{
    SkipObject.SetActive(false);
}

/// <summary>
/// Sets the global time scale to 5, so the game runs five times faster. isSkip blocks repeat clicks
/// and later ShowSkipButton calls until InitPositions clears it.
/// </summary>
public void ClickSkipButton()
{
    if (isSkip)
    {
        return;
    }
    isSkip = true;
    Time.timeScale = 5f;
    SkipObject.SetActive(false);
}

/// <summary>
/// Uses the same turn, item-use and timeline guard as UseItem. isShowButton is set before ShowPopup
/// so the popup opens with its button enabled.
/// </summary>
public void ClickObstacleTutorialButton()
{
    if (GameGlobalData.isCheckingTurn || GameGlobalData.isUseInGameItem || Singleton<TimelineManager>.Instance.currentEventTypeRxProp.Value != TimelineManager.EventType.ReadyInput)
    {
        return;
    }

    HintManager.Instance.StopHint();
    TutorialPlayPopup.Instance.isShowButton = true;
    TutorialPlayPopup.Instance.ShowPopup();
}

}
