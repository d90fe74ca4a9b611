/*
 * Runs the in-game item shop popup for the item id in CurrentItem, showing three bundles with
 * their prices and counts and handling a purchase. ShowPopup calls InitPopup to pick the item
 * panel, name, sprites and tutorial hint, fills prices from the matching NetworkManager item
 * entry, then plays the open tween. isTween blocks re-entry until a tween callback clears it.
 * BuyItem sends the player to the network popup when offline, or to the coin shop and starter pack
 * check when coins fall short; otherwise it sends an ItemBuy request and locks further buys
 * through isItem. The result comes back through OnItemBuySuccessed or OnItemBuyFailed, which read
 * the buyItemIndex stored by BuyItem.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
public class ItemShopPopup : PopupSingleton<ItemShopPopup>
{
    /// <summary>
    /// Root object turned on in ShowPopup and off in TweenCompClose.
    /// </summary>
    public GameObject Switch;
    public GameObject Main;
    /// <summary>
    /// True while the open or close tween runs; ShowPopup, Close and BuyItem return early while it
    /// is set, and TweenComp or TweenCompClose clears it.
    /// </summary>
    public bool isTween = false;

    public Text ItemNameText;
    /// <summary>
    /// InitPopup reads indexes 0 to 7: ids 2, 3, 4 and 5 use 0 to 3, id 8 uses 4, ids 6 and 7 use 5
    /// and 6, and id 15 uses 7.
    /// </summary>
    public Sprite[] ItemImage;
    public Text Item1CoinText;
    public Text Item2CoinText;
    public Text Item3CoinText;
    public Text Item1CntText;
    public Text Item2CntText;
    public Text Item3CntText;
    public Text Item2SaleText;
    public Text Item3SaleText;
    public Image Item1Image;
    public Image Item2Image;
    public Image Item3Image;
    /// <summary>
    /// Item id that chooses the InitPopup branch and is matched against iid in the item lists; the
    /// handled ids are 2 to 8 and 15, and it must be set before ShowPopup.
    /// </summary>
    public int CurrentItem;
    /// <summary>
    /// One panel per handled item; InitPopup hides all eight and then shows at most one.
    /// </summary>
    public GameObject itemObj1;
    public GameObject itemObj2;
    public GameObject itemObj3;
    public GameObject itemObj4;
    public GameObject itemObj5;
    public GameObject itemObj6;
    public GameObject itemObj7;
    public GameObject itemObj8;

    //Goods
    [Header("EarnItems")]
    public Transform[] fromPositions;
    [HideInInspector]
    public UnityEngine.Vector3 move3Pos;
    [HideInInspector]
    public UnityEngine.Vector3 ufoPos;
    [HideInInspector]
    public UnityEngine.Vector3 turtlePos;
    [HideInInspector]
    public UnityEngine.Vector3 punchGunPos;
    [HideInInspector]
    public UnityEngine.Vector3 sandShovelPos;
    [HideInInspector]
    public UnityEngine.Vector3 crossDartPos;
    [HideInInspector]
    public UnityEngine.Vector3 netGunPos;
    [HideInInspector]
    public UnityEngine.Vector3 scissorsGunPos;

    /// <summary>
    /// Locale string ids passed to LocaleManager.SetString to write the item name into
    /// ItemNameText.
    /// </summary>
    [Header("STRING_ID")]
    [SerializeField]
    private string strID_Move_Name;
    [SerializeField]
    private string strID_UFO_Name;
    [SerializeField]
    private string strID_TURTLE_Name;
    [SerializeField]
    private string strID_PUNCH_Name;
    [SerializeField]
    private string strID_SHOVEL_Name;
    [SerializeField]
    private string strID_DART_Name;
    [SerializeField]
    private string strID_NETGUN_Name;
    [SerializeField]
    private string strID_SCISSORS_Name;

    /// <summary>
    /// InitPopup indexes InGameTutoObjects 0 to 4, so the array needs at least five entries.
    /// </summary>
    public GameObject InGameTutoObject;
    public GameObject[] InGameTutoObjects;

    /// <summary>
    /// Bundle number (1 to 3) chosen in BuyItem; -1 means none, InitPopup resets it, and
    /// OnItemBuySuccessed skips the effect while it is -1.
    /// </summary>
    private int buyItemIndex = -1;
    /// <summary>
    /// Purchase lock: BuyItem clears it after sending a request and only TweenCompClose sets it
    /// back, so each opening allows one request.
    /// </summary>
    private bool isItem = true;
    protected ItemShopPopup() { }

    /// <summary>
    /// Everything is hidden first so that only the panel and tutorial object of the chosen item
    /// remain visible.
    /// </summary>
    void InitPopup()
    {
        buyItemIndex = -1;
        itemObj1.SetActive(false);
        itemObj2.SetActive(false);
        itemObj3.SetActive(false);
        itemObj4.SetActive(false);
        itemObj5.SetActive(false);
        itemObj6.SetActive(false);
        itemObj7.SetActive(false);
        itemObj8.SetActive(false);
        InGameTutoObject.SetActive(false);
        InGameTutoObjects[0].SetActive(false);
        InGameTutoObjects[1].SetActive(false);
        InGameTutoObjects[2].SetActive(false);
        InGameTutoObjects[3].SetActive(false);
        InGameTutoObjects[4].SetActive(false);

        // Each branch sets the name and the same sprite on all three bundle images, then shows one
        // panel.
        if (CurrentItem == 2)
        {
            Singleton<LocaleManager>.Instance.SetString(ItemNameText, strID_PUNCH_Name);
            Item1Image.sprite = ItemImage[0];
            Item2Image.sprite = ItemImage[0];
            Item3Image.sprite = ItemImage[0];
            itemObj1.SetActive(true);
            Item1Image.SetNativeSize();
            Item2Image.SetNativeSize();
            Item3Image.SetNativeSize();
            InGameTutoObject.SetActive(true);
            InGameTutoObjects[0].SetActive(true);
        }
        else if (CurrentItem == 3)
        {
            Singleton<LocaleManager>.Instance.SetString(ItemNameText, strID_SHOVEL_Name);
            Item1Image.sprite = ItemImage[1];
            Item2Image.sprite = ItemImage[1];
            Item3Image.sprite = ItemImage[1];
            itemObj2.SetActive(true);
            Item1Image.SetNativeSize();
            Item2Image.SetNativeSize();
            Item3Image.SetNativeSize();
            InGameTutoObject.SetActive(true);
            InGameTutoObjects[1].SetActive(true);
        }
        else if (CurrentItem == 4)
        {
            Singleton<LocaleManager>.Instance.SetString(ItemNameText, strID_DART_Name);
            Item1Image.sprite = ItemImage[2];
            Item2Image.sprite = ItemImage[2];
            Item3Image.sprite = ItemImage[2];
            itemObj3.SetActive(true);
            Item1Image.SetNativeSize();
            Item2Image.SetNativeSize();
            Item3Image.SetNativeSize();
            InGameTutoObject.SetActive(true);
            InGameTutoObjects[2].SetActive(true);
        }
        else if (CurrentItem == 5)
        {
            Singleton<LocaleManager>.Instance.SetString(ItemNameText, strID_NETGUN_Name);
            Item1Image.sprite = ItemImage[3];
            Item2Image.sprite = ItemImage[3];
            Item3Image.sprite = ItemImage[3];
            itemObj4.SetActive(true);
            Item1Image.SetNativeSize();
            Item2Image.SetNativeSize();
            Item3Image.SetNativeSize();
            InGameTutoObject.SetActive(true);
            InGameTutoObjects[3].SetActive(true);
        }
        else if (CurrentItem == 8)
        {
            Singleton<LocaleManager>.Instance.SetString(ItemNameText, strID_Move_Name);
            Item1Image.sprite = ItemImage[4];
            Item2Image.sprite = ItemImage[4];
            Item3Image.sprite = ItemImage[4];
            itemObj5.SetActive(true);
            Item1Image.SetNativeSize();
            Item2Image.SetNativeSize();
            Item3Image.SetNativeSize();
        }
        else if (CurrentItem == 6)
        {
            Singleton<LocaleManager>.Instance.SetString(ItemNameText, strID_UFO_Name);
            Item1Image.sprite = ItemImage[5];
            Item2Image.sprite = ItemImage[5];
            Item3Image.sprite = ItemImage[5];
            itemObj6.SetActive(true);
        }
        else if (CurrentItem == 7)
        {
            Singleton<LocaleManager>.Instance.SetString(ItemNameText, strID_TURTLE_Name);
            Item1Image.sprite = ItemImage[6];
            Item2Image.sprite = ItemImage[6];
            Item3Image.sprite = ItemImage[6];
            itemObj7.SetActive(true);
        }
        else if (CurrentItem == 15)
        {
            Singleton<LocaleManager>.Instance.SetString(ItemNameText, strID_SCISSORS_Name);
            Item1Image.sprite = ItemImage[7];
            Item2Image.sprite = ItemImage[7];
            Item3Image.sprite = ItemImage[7];
            itemObj8.SetActive(true);
            Item1Image.SetNativeSize();
            Item2Image.SetNativeSize();
            Item3Image.SetNativeSize();
            InGameTutoObject.SetActive(true);
            InGameTutoObjects[4].SetActive(true);
        }

        // Takes the first entry whose iid matches; if none matches, the price, count and sale
        // texts keep what they showed before.
        var itemData = Singleton<NetworkManager>.Instance.itemList.Find(item => item.iid == CurrentItem);
        if (itemData != null)
        {
            Item1CoinText.text = itemData.bundle_1_price.ToString();
            Item2CoinText.text = itemData.bundle_2_price.ToString();
            Item3CoinText.text = itemData.bundle_3_price.ToString();
            // Counts are prefixed, so a bundle_2_cnt of 5 shows "X 5".
            Item1CntText.text = "X " + itemData.bundle_1_cnt.ToString();
            Item2CntText.text = "X " + itemData.bundle_2_cnt.ToString();
            Item3CntText.text = "X " + itemData.bundle_3_cnt.ToString();
            // The sale rate is formatted into a localized template, and the font and line spacing
            // are then updated for the new text.
            Item2SaleText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Discount_Rate_Line"), itemData.bundle_2_sale_rate.ToString());
            Item3SaleText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Discount_Rate_Line"), itemData.bundle_3_sale_rate.ToString());
            Singleton<LocaleManager>.Instance.UpdateFont(Item2SaleText);
            Singleton<LocaleManager>.Instance.UpdateLineSpacing(Item2SaleText, 0.5f, 1);
            Singleton<LocaleManager>.Instance.UpdateFont(Item3SaleText);
            Singleton<LocaleManager>.Instance.UpdateLineSpacing(Item3SaleText, 0.5f, 1);
        }
    }
    /// <summary>
    /// Sets the blocker and the popup state before building the contents; isTween stays true until
    /// the tween calls TweenComp.
    /// </summary>
    public void ShowPopup()
    {
        if (isTween)
            return;

        GameManager.Instance.popUpBlocker.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_EnumDefine.ITEM_SHOP;

        InitPopup();
        isTween = true;
        // The coin UI stays visible while the shop is open, and TweenCompClose reverts both it and
        // the coin button.
        GameManager.Instance.CoinUI.SetActive(true);
        GameManager.Instance.SetCoinButtonOverTheBlocker(4);
        Switch.SetActive(true);

        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }
    public void TweenComp()
    {
        isTween = false;
    }
    /// <summary>
    /// Ignored while a tween runs; isTween stays true until TweenCompClose, which also blocks
    /// BuyItem during the close.
    /// </summary>
    public void Close()
    {
        if (isTween)
            return;
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }
    /// <summary>
    /// Restores isItem so the next opening can buy again; the blocker is hidden only when
    /// POPUP_DEFINE.IsEmpty reports no queued popups.
    /// </summary>
    public void TweenCompClose()
    {
        isTween = false;
        isItem = true;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_EnumDefine.NONE;

        GameManager.Instance.CoinUI.SetActive(false);
        GameManager.Instance.SetCoinButtonNormal();
        if (POPUP_DEFINE.IsEmpty())
        {
            GameManager.Instance.popUpBlocker.SetActive(false);
        }
    }
    /// <summary>
    /// idx is the bundle number; the call is ignored while a request is pending or a tween runs.
    /// </summary>
    public void BuyItem(int idx)
    {
        if (!isItem || isTween)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        // When offline, closes the shop and queues ITEM_SHOP and then NETWORK.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close();
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_EnumDefine.ITEM_SHOP);
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_EnumDefine.NETWORK);
        }
        else
        {
            buyItemIndex = idx;
            // Category for CheckStarterPack: 4 for ids 6 to 8, otherwise 5.
            int cat = 5;
            if (CurrentItem >= 6 && CurrentItem <= 8)
                cat = 4;

            for (int i = 0; i < Singleton<NetworkManager>.Instance.itemList.Count; i++)
            {
                if (Singleton<NetworkManager>.Instance.itemList[i].iid == CurrentItem)
                {
                    int coin = -1;
                    // An idx outside 1 to 3 leaves coin at -1, which skips the balance check, and
                    // the request is still sent with that idx.
                    if (idx == 1)
                        coin = Singleton<NetworkManager>.Instance.itemList[i].bundle_1_price;
                    else if (idx == 2)
                        coin = Singleton<NetworkManager>.Instance.itemList[i].bundle_2_price;
                    else if (idx == 3)
                        coin = Singleton<NetworkManager>.Instance.itemList[i].bundle_3_price;

                    // Example: a price of 300 with 200 coins goes to the coin shop, while 300
                    // coins against 300 goes on to buy.
                    if (coin >= 0 && Singleton<NetworkManager>.Instance.userInfo.coin < coin)
                    {
                        Close();
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_EnumDefine.ITEM_SHOP);

                        Dictionary<string, object> eventPayload = new Dictionary<string, object>
                        {
                            {"FROM_WHERE", "InGame Item Shop Popup"},
                            {"PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level},
                            {"LEVEL", GameGlobalData.NowPlayLevel},
                            {"CURRENT_COINS", Singleton<NetworkManager>.Instance.userInfo.coin},
                            {"CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life},
                            {"TARGET_ITEM", CurrentItem},
                            {"TARGET_PRICE", coin}
                        };
                        // Coin shop location is 1 for ids 6 to 8, otherwise 2.
                        if (CurrentItem >= 6 && CurrentItem <= 8)
                            GameGlobalData.CoinShopLocation = 1;
                        else
                            GameGlobalData.CoinShopLocation = 2;

                        // The same analytics payload goes to both the coin shop and the starter
                        // pack popup.
                        PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(eventPayload);
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_EnumDefine.COIN_SHOP);

                        PopupSingleton<InGameStarterPackPopup>.Instance.setAppEventPayload(eventPayload);
                        Singleton<NetworkManager>.Instance.CheckStarterPack(cat);
                        // Returning here skips ItemBuy, so isItem stays true.
                        return;
                    }
                }
            }
            // Reached when coins suffice or no entry matched CurrentItem; clearing isItem blocks
            // repeat taps until the popup closes.
            isItem = false;
            Singleton<NetworkManager>.Instance.ItemBuy(CurrentItem, idx, "normal");
        }
    }
    /// <summary>
    /// Maps the item id to a goods type and destination; an unhandled id stays NONE, so no effect
    /// plays, but the popup still closes.
    /// </summary>
    public void OnItemBuySuccessed()
    {
        Goods.Type type = Goods.Type.NONE;
        Vector3 toPosition = transform.position;
        switch (CurrentItem)
        {
            case 2: type = Goods.Type.PUNCH_GUN; toPosition = punchGunPos; break;
            case 3: type = Goods.Type.SAND_SHOVEL; toPosition = sandShovelPos; break;
            case 4: type = Goods.Type.CROSS_DART; toPosition = crossDartPos; break;
            case 5: type = Goods.Type.NET_GUN; toPosition = netGunPos; break;
            case 6: type = Goods.Type.UFO; toPosition = ufoPos; break;
            case 7: type = Goods.Type.TURTLE; toPosition = turtlePos; break;
            case 8: type = Goods.Type.MOVE_3; toPosition = move3Pos; break;
            case 15: type = Goods.Type.SCISSORS; toPosition = scissorsGunPos; break;
        }
        if (type != Goods.Type.NONE && buyItemIndex != -1)
        {
            // buyItemIndex minus one selects the count, time and start point, so bundle 2 uses
            // ItemShop[1] and fromPositions[1].
            GoodsEarnManager.Instance.ShowEarnEffect(transform, type, Singleton<LocalDataManager>.Instance.var.ItemShop[buyItemIndex - 1].count,
                Singleton<LocalDataManager>.Instance.var.ItemShopScaleInGame, fromPositions[buyItemIndex - 1].position, toPosition,
                Singleton<LocalDataManager>.Instance.var.ItemShop[buyItemIndex - 1].time, GameConstant.EARN_GOODS_MOVE_AROUND_SPEED,
                Singleton<LocalDataManager>.Instance.var.ItemShopMoveSpeed);
        }

        Close();
    }
    /// <summary>
    /// Acts only when offline; otherwise nothing happens and isItem stays false until the popup
    /// closes.
    /// </summary>
    public void OnItemBuyFailed()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close();
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_EnumDefine.ITEM_SHOP);
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_EnumDefine.NETWORK);
        }
    }
}
