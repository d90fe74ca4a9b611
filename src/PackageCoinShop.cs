/*
 * Builds and runs the coin shop popup, which lists package and coin items from NetworkManager
 * data. ShowPopup sets up blockers and analytics for the lobby or in-game scene. InitPopup then
 * fills Content either with a short tier list plus a more button, or with the full list, and the
 * more button swaps the first for the second. Closing destroys the built rows and decides whether
 * to hand off to a Buy2Get1 popup or a coin-shop ad popup before restoring the scene UI. isTween
 * guards open and close, and appEventPayload travels with each Firebase event until Close clears
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PackageCoinShop : PopupSingleton<PackageCoinShop>
{
    public GameObject Switch;
    public bool isTween = false;
    Dictionary<string, object> appEventPayload;

    /// <summary>
    /// A null argument is ignored, so it cannot clear a payload already set; only Close clears it.
    /// </summary>
    public void setAppEventPayload(Dictionary<string, object> p)
    {
        if(p != null)
        {
            appEventPayload = p;
        }
    }

    public GameObject PrefabItemsPackageItem;
    public GameObject PrefabItemsCoinItem;
    public GameObject PrefabItemsMoreButton;
    public GameObject Content;
    /// <summary>
    /// One-shot request: InitPopup honours it on the next open and then resets it to false.
    /// </summary>
    public bool isShowAll;

    public List<GameObject> listObj = new List<GameObject>();
    /// <summary>
    /// True only when the full list is reached through the more button, which then marks
    /// GameGlobalData.didCLickMoreButton. InitPopup resets it to false.
    /// </summary>
    private bool isAbleClickMorebutton;
    /// <summary>
    /// Caller's close callback. It is handed to a follow-up popup if one is added, or otherwise
    /// invoked at the end of TweenCompClose.
    /// </summary>
    private System.Action OnCloseHandler;
    private Buy2Get1Manager b2g1Manager;

    /// <summary>
    /// Local Y for the package FX, indexed 0 to 4 by both list builders, so any index must stay
    /// below 5.
    /// </summary>
    private float[] fxY = { 113.1f, 120.0f, 107.6f, 107.6f, 105.3f };

    protected PackageCoinShop() { }

    private void InitPopup()
    {
        isAbleClickMorebutton = false;
        GameGlobalData.isShowAllPackageItem = false;

        if (!isShowAll)
        {
            ShowTierPackageItem();
        }
        else
        {
            GameGlobalData.isShowAllPackageItem = true;
            ShowAllPackageItem();
            isShowAll = false;
        }
    }
    private void ShowAllPackageItem()
    {
        if (isAbleClickMorebutton)
            GameGlobalData.didCLickMoreButton = true;

        // Old rows are destroyed first. Destroy is deferred to the end of the frame, so they still
        // exist while the new rows are added.
        foreach (Transform child in Content.transform)
        {
            Destroy(child.gameObject);
        }
        //package
        for (int i = 0; i < 5; i++)
        {
            GameObject item = Instantiate(PrefabItemsPackageItem);
            item.transform.SetParent(Content.transform, false);
            // Rows step down by 335: Y is 849, 514, 179, -156 and -491 for i = 0 to 4.
            item.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 849 + (-335 * i));
            // Row i pairs FX_CoinPackage(5 - i) with the package whose pid is 16 - i. For example,
            // i = 0 gives FX_CoinPackage5 with pid 16, and i = 4 gives FX_CoinPackage1 with pid
            // 12.
            Transform fx = PathologicalGames.PoolManager.Pools["PoolManager_Goods"].Spawn("FX_CoinPackage" + (5 - i));
            fx.SetParent(item.transform);
            fx.localPosition = new Vector3(126.52f, fxY[i], -30f);
            // In the in-game scene the FX and its direct children are forced to unit scale; deeper
            // descendants keep theirs.
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
            {
                fx.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                foreach (Transform fxChild in fx)
                {
                    fxChild.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                }
            }
            // Find returns null when no package has that pid. Only the first row passes 2 as the
            // second argument; the rest pass 0.
            if (i == 0)
                item.GetComponent<PackageItem>().SetItem(Singleton<NetworkManager>.Instance.packageList.Find(Item => Item.pid == 16 - i), 2, i + 1);
            else
                item.GetComponent<PackageItem>().SetItem(Singleton<NetworkManager>.Instance.packageList.Find(Item => Item.pid == 16 - i), 0, i + 1);
        }
        //coin
        for (int i = 0; i < 6; i++)
        {
            GameObject item = Instantiate(PrefabItemsCoinItem);
            item.transform.SetParent(Content.transform, false);
            // Six coin rows at Y -833 down to -1343 in steps of 102, for cid 1 to 6 with indices 6
            // to 11.
            item.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -833 + (-102 * i));
            item.GetComponent<CoinItem>().SetItem(Singleton<NetworkManager>.Instance.coinList.Find(Item => Item.cid == 1 + i), i + 6);
        }

        // Content is moved to Y -614 and sized 470 by 2300 for the full list; the tier view sets
        // it back to Y 0 and height 1.
        Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(4.31f, -614.0f);
        Content.GetComponent<RectTransform>().sizeDelta = new Vector2(470, 2300);
    }

    private void ShowTierPackageItem()
    {
        foreach (Transform child in Content.transform)
        {
            Destroy(child.gameObject);
        }
        //package
        for (int i = 0; i < 2; i++)
        {
            GameObject item = Instantiate(PrefabItemsPackageItem);
            item.transform.SetParent(Content.transform, false);
            item.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 230 + (-335 * i));
            // The FX number comes from pid. For example, pid 14 gives fxNumber 2, which spawns
            // FX_CoinPackage3 and uses fxY[2]. pid must be 12 to 16 to stay inside fxY, and
            // shopPackageList needs at least two entries.
            int fxNumber = Singleton<NetworkManager>.Instance.shopListInfo.shopPackageList[i].pid - 12;
            Transform fx = PathologicalGames.PoolManager.Pools["PoolManager_Goods"].Spawn("FX_CoinPackage" + (fxNumber + 1));
            fx.SetParent(item.transform);
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
            {
                fx.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                foreach (Transform fxChild in fx)
                {
                    fxChild.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                }
            }
            fx.localPosition = new Vector3(126.52f, fxY[fxNumber], -30f);

            // The first tier row passes 1 as the second argument, where the full list passes 2.
            if (i == 0)
                item.GetComponent<PackageItem>().SetItem(Singleton<NetworkManager>.Instance.shopListInfo.shopPackageList[i], 1, i + 1);
            else
                item.GetComponent<PackageItem>().SetItem(Singleton<NetworkManager>.Instance.shopListInfo.shopPackageList[i], 0, i + 1);
        }

        //coin
        for (int i = 0; i < 3; i++)
        {
            GameObject item = Instantiate(PrefabItemsCoinItem);
            item.transform.SetParent(Content.transform, false);
            // Three coin rows at Y -446, -548 and -650 with indices 3 to 5, so shopCoinList needs
            // at least three entries.
            item.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -446 + (-102 * i));
            item.GetComponent<CoinItem>().SetItem(Singleton<NetworkManager>.Instance.shopListInfo.shopCoinList[i], i + 3);
        }

        //more button
        GameObject moreItem = Instantiate(PrefabItemsMoreButton);
        moreItem.transform.SetParent(Content.transform, false);
        moreItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -492);
        moreItem.GetComponent<Button>().onClick.RemoveAllListeners();
        // Rebuilds Content in place as the full list; the popup stays open and isShowAll is not
        // touched.
        moreItem.GetComponent<Button>().onClick.AddListener(() =>
        {
            isAbleClickMorebutton = true;
            ShowAllPackageItem();
        });

        Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(4.31f, 0);
        Content.GetComponent<RectTransform>().sizeDelta = new Vector2(470, 1);
    }

    public void ShowPopup(System.Action OnClose = null)
    {

        if (isTween)
        {
            return;
        }

        // A null OnClose replaces any earlier handler.
        OnCloseHandler = OnClose;

        // Overwritten only when available, so otherwise a manager cached on an earlier open is
        // kept.
        if (MetaContentsManager.Instance != null && MetaContentsManager.Instance.b2g1Manager != null)
        {
            b2g1Manager = MetaContentsManager.Instance.b2g1Manager;
        }

        GameGlobalData.didCLickMoreButton = false;
        POPUP_DEFINE.POPUP_STATE = (int)POPUP_DEFINE.eState.SHOP_COIN;
        Switch.SetActive(true);

        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            Lobby.Instance.PopupBlocker.SetActive(true);
            Lobby.Instance.SetTopUIDepth(0);

            // 패키지 상점
            Singleton<AppEventManager>.Instance.LogFirebaseEvent("OPEN_COIN_SHOP", appEventPayload, true);
        }
        else
        {
            GameManager.Instance.popUpBlocker.SetActive(true);
            GameManager.Instance.CoinUI.SetActive(true);
            GameManager.Instance.SetCoinButtonOverTheBlocker(SortingLayerDefine.COIN_SHOP_BTN);

            // 인게임 패키지 상점
            Singleton<AppEventManager>.Instance.LogFirebaseEvent("OPEN_COIN_SHOP_INGAME", appEventPayload, true);
        }
        // Raised before InitPopup and the open tween. TweenComp clears it and then sends the
        // open-store log.
        isTween = true;
        InitPopup();
        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    private void TweenComp()
    {
        isTween = false;

        SendAFLog_OpenCoinStore();
    }

    private void SendAFLog_OpenCoinStore()
    {
        // DID_USER_OPEN_IT reads isCoinShopByUserClick and then resets it, so a later open counts
        // as user-initiated only if the flag is set again first.
        Dictionary<string, string> eventValue = new Dictionary<string, string>();

        //플랫폼
        eventValue.Add("PLATFORM", AppEventParam.AppEventParameters.GetPlatformName());
        //유저에 의해 오픈이 되었는지
        eventValue.Add("DID_USER_OPEN_IT", GameGlobalData.isCoinShopByUserClick ? "Yes" : "No");
        //초기화
        GameGlobalData.isCoinShopByUserClick = false;

        //이벤트 전송
        Singleton<AppEventManager>.Instance.LogAppsFlyer("AF_OPEN_COIN_STORE_M", eventValue, false);
    }

    public void Close()
    {
        if (isTween)
            return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
        // Logged before the payload is cleared, so the close event carries the same payload as the
        // open event unless setAppEventPayload replaced it in between.
        Singleton<AppEventManager>.Instance.LogFirebaseEvent("CLOSE_COIN_SHOP", appEventPayload, true);
        appEventPayload = null;
    }

    public void TweenCompClose()
    {
        POPUP_DEFINE.POPUP_STATE = (int)POPUP_DEFINE.eState.NONE;
        isTween = false;

        foreach (Transform child in Content.transform)
        {
            Destroy(child.gameObject);
        }

        Switch.SetActive(false);

        // Buy2Get1 takes priority over the coin-shop ad. Whichever is chosen takes over
        // OnCloseHandler and the local copy is nulled, so the call at the end runs only when
        // neither follow-up was added.
        if (b2g1Manager != null && b2g1Manager.NeedToShowPopup())
        {
            Buy2Get1Popup.Instance.OnClosePackagePopupHandler = OnCloseHandler;
            OnCloseHandler = null;
            POPUP_DEFINE.Add((int)POPUP_DEFINE.eState.BUY2GET1_POPUP);
        }
        else if (IsADAvailable() && !LifeManager.Instance.isCoinADWaiting)
        {
            CoinShopADPopup.Instance.OnClosePackagePopupHandler = OnCloseHandler;
            OnCloseHandler = null;
            POPUP_DEFINE.Add((int)POPUP_DEFINE.eState.COINSHOP_AD);
        }

        // Blockers are turned off only when POPUP_DEFINE.IsEmpty() is true, checked after any
        // follow-up state was added above.
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            if (POPUP_DEFINE.IsEmpty())
            {
                Lobby.Instance.PopupBlocker.SetActive(false);
            }
            Lobby.Instance.SetTopUIDepth(1);
        }
        else
        {
            GameManager.Instance.CoinUI.SetActive(false);
            GameManager.Instance.SetCoinButtonNormal();
            if (POPUP_DEFINE.IsEmpty())
            {
                GameManager.Instance.popUpBlocker.SetActive(false);
            }
        }

        if (OnCloseHandler != null)
        {
            OnCloseHandler();
        }
    }

    private bool IsADAvailable()
    {
        // Every check must pass: not ad-blocked, no payments, ad coin count above 0, account age
        // and game level strictly above their thresholds, and a reward video ready. For example,
        // with AD_For_Coin_UnlockLV at 10, level 11 qualifies and level 10 does not.
        if (AdManager.Instance.IsAdBlocked())
            return false;

        if (Singleton<NetworkManager>.Instance.userInfo.pay_count != 0)
            return false;

        if (GameDataManager.GameData.ad_coin_available_cnt <= 0)
            return false;

        if (Singleton<NetworkManager>.Instance.userInfo.reg_since_ago <= GameGlobalData.AD_For_Coin_SinceAgo)
            return false;

        if (Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.AD_For_Coin_UnlockLV)
            return false;

        if (!AdManager.Instance.IsRewardVideoReady())
            return false;

        return true;
    }
}
