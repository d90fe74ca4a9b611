/*
 * Shows the in-game item bar while an item is in use: it highlights the chosen item and shows
 * owned counts or an add marker for each of five slots. ShowPopup calls InitPopup, which refreshes
 * counts through BotUIInit and shows the panel for the item id. It then replaces the slot of an
 * active tutorial item with a free marker. No tween runs, so ShowPopup and Close complete at once.
 * CancelItem clears the item-use flags held by GlobalDataManager, GameManager, GameGlobalData and
 * InputManager and then closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemUsePopup : Singleton<ItemUsePopup>
{
    public GameObject Switch;
    public GameObject Main;
    /// <summary>
    /// Set and cleared within the same ShowPopup or Close call, so it only guards that call.
    /// </summary>
    private bool isTween = false;

    /// <summary>
    /// Panels for item ids 2, 3, 4, 5 and 15, in that order.
    /// </summary>
    public GameObject itemObj1;
    public GameObject itemObj2;
    public GameObject itemObj3;
    public GameObject itemObj4;
    public GameObject itemObj5;

    /// <summary>
    /// For each slot, the Cnt object shows a positive count and the Add object shows when the count
    /// is zero or less.
    /// </summary>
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

    /// <summary>
    /// Free markers; ShowPopup shows at most one, for the item whose tutorial is active.
    /// </summary>
    public GameObject FreeItem1Object;
    public GameObject FreeItem2Object;
    public GameObject FreeItem3Object;
    public GameObject FreeItem4Object;
    public GameObject FreeItem5Object;

    public RectTransform Item1Pos;
    public RectTransform Item2Pos;
    public RectTransform Item3Pos;
    public RectTransform Item4Pos;
    public RectTransform Item5Pos;

    protected ItemUsePopup() { }

    /// <summary>
    /// Scans the whole owned list; a slot whose id is missing keeps its earlier state, and with
    /// duplicate ids the last match wins.
    /// </summary>
    void BotUIInit()
    {
        for (int i = 0; i < Singleton<NetworkManager>.Instance.userInfo.myItemList.Count; i++)
        {
            if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 2)   //punch gun
            {
                // Example: an item_cnt of 3 shows the count object with "3" and hides add, while 0
                // shows add.
                if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0)
                {
                    Item1CntObject.SetActive(true);
                    Item1AddObject.SetActive(false);
                    Item1Text.text = Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt.ToString();
                }
                else
                {
                    Item1CntObject.SetActive(false);
                    Item1AddObject.SetActive(true);
                }
            }
            if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 3)   //sand shovel
            {
                if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0)
                {
                    Item2CntObject.SetActive(true);
                    Item2AddObject.SetActive(false);
                    Item2Text.text = Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt.ToString();
                }
                else
                {
                    Item2CntObject.SetActive(false);
                    Item2AddObject.SetActive(true);
                }
            }
            if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 4)   //cross dart
            {
                if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0)
                {
                    Item3CntObject.SetActive(true);
                    Item3AddObject.SetActive(false);
                    Item3Text.text = Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt.ToString();
                }
                else
                {
                    Item3CntObject.SetActive(false);
                    Item3AddObject.SetActive(true);
                }
            }
            if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 5)   //net gun
            {
                if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0)
                {
                    Item4CntObject.SetActive(true);
                    Item4AddObject.SetActive(false);
                    Item4Text.text = Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt.ToString();
                }
                else
                {
                    Item4CntObject.SetActive(false);
                    Item4AddObject.SetActive(true);
                }
            }
            if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].iid == 15)  //scissors
            {
                if (Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt > 0)
                {
                    Item5CntObject.SetActive(true);
                    Item5AddObject.SetActive(false);
                    Item5Text.text = Singleton<NetworkManager>.Instance.userInfo.myItemList[i].item_cnt.ToString();
                }
                else
                {
                    Item5CntObject.SetActive(false);
                    Item5AddObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Ignored while InputManager reports an item as active.
    /// </summary>
    public void CancelItem()
    {
        if (InputManager.Instance.isItemActive)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);

        // The tile and shovel reset run only if the shovel flag was set, so this check must come
        // before the flag is cleared below.
        if (GlobalDataManager.Instance.isSapButton)
        {
            GameManager.Instance.InitTile();
            InputManager.Instance.ResetShovelObject();
        }
        GlobalDataManager.Instance.isPunchGunButton = false;
        GlobalDataManager.Instance.isNetButton = false;
        GlobalDataManager.Instance.isDartButton = false;
        GlobalDataManager.Instance.isSapButton = false;
        GlobalDataManager.Instance.isScssorsButton = false;
        // Leaves item use mode and clears the per-turn item flags and touch state.
        GameManager.Instance.SetItemUse(false, -1);
        GameGlobalData.isUseInGameItem = false;
        GameGlobalData.isCheckItemTurn = false;
        InputManager.Instance.isItemTouchDown = false;

        Close();
    }

    /// <summary>
    /// Counts are refreshed for any id, but an unmatched id leaves the panel visibility as it was.
    /// </summary>
    void InitPopup(int itemIdx)
    {
        BotUIInit();
        if (itemIdx == 2)
        {
            itemObj1.SetActive(true);
            itemObj2.SetActive(false);
            itemObj3.SetActive(false);
            itemObj4.SetActive(false);
            itemObj5.SetActive(false);
        }
        else if (itemIdx == 3)
        {
            itemObj1.SetActive(false);
            itemObj2.SetActive(true);
            itemObj3.SetActive(false);
            itemObj4.SetActive(false);
            itemObj5.SetActive(false);
        }
        else if (itemIdx == 4)
        {
            itemObj1.SetActive(false);
            itemObj2.SetActive(false);
            itemObj3.SetActive(true);
            itemObj4.SetActive(false);
            itemObj5.SetActive(false);
        }
        else if (itemIdx == 5)
        {
            itemObj1.SetActive(false);
            itemObj2.SetActive(false);
            itemObj3.SetActive(false);
            itemObj4.SetActive(true);
            itemObj5.SetActive(false);
        }
        else if (itemIdx == 15)
        {
            itemObj1.SetActive(false);
            itemObj2.SetActive(false);
            itemObj3.SetActive(false);
            itemObj4.SetActive(false);
            itemObj5.SetActive(true);
        }
    }
    
    public void ShowPopup(int itemIdx)
    {
        if (isTween)
            return;

        // InitPopup runs first so that the tutorial override below replaces the counts it set.
        InitPopup(itemIdx);
        isTween = true;
        Switch.SetActive(true);

        // All free markers are hidden, then the else-if chain shows at most one, and the first
        // tutorial flag that is true wins.
        FreeItem1Object.SetActive(false);
        FreeItem2Object.SetActive(false);
        FreeItem3Object.SetActive(false);
        FreeItem4Object.SetActive(false);
        FreeItem5Object.SetActive(false);

        if (GameGlobalData.isPunchGunTutorial)
        {
            FreeItem1Object.SetActive(true);
            Item1CntObject.SetActive(false);
            Item1AddObject.SetActive(false);
        }
        else if (GameGlobalData.isSandShovelGunTutorial)
        {
            FreeItem2Object.SetActive(true);
            Item2CntObject.SetActive(false);
            Item2AddObject.SetActive(false);
        }
        else if (GameGlobalData.isCrossDartTutorial)
        {
            FreeItem3Object.SetActive(true);
            Item3CntObject.SetActive(false);
            Item3AddObject.SetActive(false);
        }
        else if (GameGlobalData.isNetGunTutorial)
        {
            FreeItem4Object.SetActive(true);
            Item4CntObject.SetActive(false);
            Item4AddObject.SetActive(false);
        }
        else if (GameGlobalData.isScissorsTutorial)
        {
            FreeItem5Object.SetActive(true);
            Item5CntObject.SetActive(false);
            Item5AddObject.SetActive(false);
        }

         // Finishes at once with no tween, so isTween returns to false before ShowPopup returns.
         TweenComp();
    }
    public void TweenComp()
    {
        isTween = false;
    }
    /// <summary>
    /// TweenCompClose runs right away and clears isTween, then the finger effect is reset.
    /// </summary>
    public void Close()
    {
        if (isTween)
            return;
     
        isTween = true;
        TweenCompClose();
        InputManager.Instance.ResetItemFingerEffect();
    }
    /// <summary>
    /// Hides the root object.
    /// </summary>
    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
    }
}
