/*
 * Shows the offer popup for the recorded coin or package purchase, lets the player buy that item
 * again, and grants the linked bonus. ShowPopup closes at once when the manager is missing,
 * inactive or in cooldown, when there is no history, or when the item data can't be found.
 * Otherwise it starts the cooldown and plays the open tween. A purchase goes through the store
 * purchase, then the game server's buy request, then the bonus request. The bonus result drives
 * the coin effects and a timed close. Both the early exits and the tweened close end in
 * TweenCompClose, which clears the purchase history and restores the scene UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ez;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using DG.Tweening;

public class Buy2Get1Popup : PopupSingleton<Buy2Get1Popup>
{
    [Header("팝업 기본")]
    public GameObject Switch;
    public GameObject Main;
    public PopupTween tween;
    /// <summary>
    /// True while the open or close tween runs, and blocks ShowPopup and ClosePopup from starting
    /// again.
    /// </summary>
    bool isTween;

    [Header("공통 UI")]
    public Text txtPrice;

    [Header("패키지 구입 UI")]
    public GameObject goPackageFrame;
    public Image imgBuyPackage;
    public Text txtBuyPackageName;
    public Text txtBuyPackageCoinCount;
    public List<UIImageTextPair> listBuyPackageItems;
    public Image imgFreePackage;
    public Text txtFreePackageName;
    public Text txtFreePackageCoinCount;
    public List<UIImageTextPair> listFreePackageItems;

    [Header("코인 구입 UI")]
    public GameObject goCoinFrame;
    public Text txtBuyCoinCount;
    public Text txtFreeCoinCount;
 
    /// <summary>
    /// Assigned in ShowPopup; TweenCompClose null-checks it because an early exit can run before
    /// assignment.
    /// </summary>
    Buy2Get1Manager g2b1Manager;
    public System.Action OnClosePackagePopupHandler;
    /// <summary>
    /// This is the manager's own PurchaseHistory object, so the reset in TweenCompClose empties
    /// what this field points to as well.
    /// </summary>
    Buy2Get1Manager.PurchaseHistory history;
    bool purchaseInProgress = false;
    /// <summary>
    /// Store product ID resolved by InitCoinFrame or InitPackageFrame. It is used both for the
    /// store purchase and for the server buy report.
    /// </summary>
    string productID = string.Empty;

    protected Buy2Get1Popup() { }

    /// <summary>
    /// Returns without doing anything during a tween. Each other failed precondition still runs
    /// TweenCompClose so that the history is cleared and the UI state is reset.
    /// </summary>
    public void ShowPopup()
    {
        if (isTween)
        {
            return;
        }

        if(Singleton<MetaContentsManager>.Instance == null ||
            Singleton<MetaContentsManager>.Instance.b2g1Manager == null)
        {
            TweenCompClose();

            return;
        }

        g2b1Manager = Singleton<MetaContentsManager>.Instance.b2g1Manager;
   
        if( !g2b1Manager.IsActivated() )
        {
            TweenCompClose();
            return;
        }

        if( g2b1Manager.IsInCoolTime() )
        {
            TweenCompClose();
            return;
        }

        history = g2b1Manager.GetPurchaseHistory();
        if( history == null || history.type == Buy2Get1Manager.Type.NONE )
        {
            TweenCompClose();
            return;
        }

        if( !InitPopup() )
        {
            TweenCompClose();
            return;
        }

        isTween = true;
        // Given a non-zero value here; TweenCompClose sets it back to 0.
        POPUP_DEFINE.POPUP_STATE = 99;
        purchaseInProgress = false;


        GameUtils.ShowPopupBlocker(true);
        Switch.SetActive(true);

        // The cooldown starts when the popup is shown, so dismissing it without buying still
        // suppresses the offer for the full cooldown.
        g2b1Manager.StartCoolTime();

        tween.ShowPopup(OnCompleteTweenShowPopup);
    }

    void OnCompleteTweenShowPopup()
    {
        isTween = false;
    }

    /// <summary>
    /// Any type other than COIN takes the package path.
    /// </summary>
    bool InitPopup()
    {
        goCoinFrame.SetActive( history.type == Buy2Get1Manager.Type.COIN );
        goPackageFrame.SetActive(history.type == Buy2Get1Manager.Type.PACKAGE );

        if( history.type == Buy2Get1Manager.Type.COIN )
        {
            return InitCoinFrame();
        }

        return InitPackageFrame();
    }

    /// <summary>
    /// Fails if the purchased coin entry, the bonus coin entry or the store product ID is missing.
    /// The text fields are filled only after all three are found.
    /// </summary>
    bool InitCoinFrame()
    {
        CoinList_Json purchaseInfo = Singleton<NetworkManager>.Instance.coinList.Find( info => info.cid == history.id);
        if( purchaseInfo == null)
        {
            Debug.LogErrorFormat("[B2G1] 구입한 코인 ID {0}의 정보가 없습니다.", history.id);
            return false;
        }

        CoinList_Json bonusInfo = Singleton<NetworkManager>.Instance.coinList.Find(info => info.cid == history.bonusID);
        if (bonusInfo == null)
        {
            Debug.LogErrorFormat("[B2G1] 보너스 코인 ID {0}의 정보가 없습니다.", history.bonusID);
            return false;
        }

        productID = GameUtils.GetCoinStoreProductID(history.id);
        if (string.IsNullOrEmpty(productID))
        {
            Debug.LogErrorFormat("[B2G1] 구입한 코인 ID {0} Product ID가 없습니다", history.id);
            return false;
        }

        txtBuyCoinCount.text = string.Format("x{0}", purchaseInfo.coin);
        txtFreeCoinCount.text = string.Format("x{0}", bonusInfo.coin);

        // The price shown is the store price of the purchased item; the bonus has no price
        // display.
        txtPrice.text = Singleton<InAppManager>.Instance.GetProductMoneyString(GameUtils.GetCoinStoreProductID(purchaseInfo.cid));

  
        return true;
    }

    /// <summary>
    /// Same checks as the coin frame, but it looks things up in the package list and fills the
    /// image, the localized name, the coin count and the item slots for both packages.
    /// </summary>
    bool InitPackageFrame()
    {
        PackageList_Json purchaseInfo = Singleton<NetworkManager>.Instance.packageList.Find(info => info.pid == history.id);
        if( purchaseInfo == null)
        {
            Debug.LogErrorFormat("[B2G1] 구입한 패키지 ID {0}의 정보가 없습니다.", history.id);
            return false;
        }

        PackageList_Json bonusInfo = Singleton<NetworkManager>.Instance.packageList.Find(info => info.pid == history.bonusID);
        if (bonusInfo == null)
        {
            Debug.LogErrorFormat("[B2G1] 보너스 패키지 ID {0}의 정보가 없습니다.", history.bonusID);
            return false;
        }


        productID = GameUtils.GetPackageStoreProductID(history.id);
        if (string.IsNullOrEmpty(productID))
        {
            Debug.LogErrorFormat("[B2G1] 구입한 패키지 ID {0} Product ID가 없습니다", history.id);
            return false;
        }


        imgBuyPackage.sprite = GameUtils.GetPackageImage(purchaseInfo.pid);
        Singleton<LocaleManager>.Instance.SetString(txtBuyPackageName, GameUtils.GetPackageNameStringKey(purchaseInfo.pid) );
        txtBuyPackageCoinCount.text = string.Format("x{0}", purchaseInfo.coin);
        GameUtils.SetPackageItems(ref listBuyPackageItems, ref purchaseInfo);


        imgFreePackage.sprite = GameUtils.GetPackageImage(bonusInfo.pid);
        Singleton<LocaleManager>.Instance.SetString(txtFreePackageName, GameUtils.GetPackageNameStringKey(bonusInfo.pid));
        txtFreePackageCoinCount.text = string.Format("x{0}", bonusInfo.coin);
        GameUtils.SetPackageItems(ref listFreePackageItems, ref bonusInfo);

        txtPrice.text = Singleton<InAppManager>.Instance.GetProductMoneyString(GameUtils.GetPackageStoreProductID(purchaseInfo.pid));

        return true;
    }


    #region 구입
    /// <summary>
    /// Chooses the coin or package flow from the history type. Both flows use the productID
    /// prepared by InitPopup.
    /// </summary>
    public void OnClickBuy()
    {
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        purchaseInProgress = true;

        if ( history.type == Buy2Get1Manager.Type.COIN)
        {
            PurchaseCoin();
        }
        else
        {
            PurchasePackage();
        }
    }

    #region 코인구입
    /// <summary>
    /// The loading animation stays up until OnIAPFailed, OnPurchaseFail or OnRequestBonusResult
    /// hides it.
    /// </summary>
    void PurchaseCoin()
    {
        GameUtils.SetCoinPurchaseInfo(history.id);
        
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
        Singleton<InAppManager>.Instance.PurchaseItem(productID, OnCoinIAPSuccessed, OnIAPFailed);
    }

    /// <summary>
    /// The report value keeps the largest purchased ID: a stored 3 and a purchase ID of 5 store 5.
    /// </summary>
    private void OnCoinIAPSuccessed(PurchaseEventArgs e)
    {
        GameGlobalData.productType = GameGlobalData.eProductType.COIN_PACK;
        GameGlobalData.productSpecific = productID;

        if (history.id > Singleton<LocalDataManager>.Instance.GetPurchaseReportCoin())
        {
            Singleton<LocalDataManager>.Instance.SetPurchaseReportCoin(history.id);
        }

        if (GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_STORE_SUCCESS;
        }

        GameGlobalData.positionList = 99;
        Singleton<NetworkManager>.Instance.SendBuyCoin(e, productID, history.id, OnPurchaseSuccess, OnPurchaseFail);
    }

    /// <summary>
    /// Hides the loading animation, records the failure for the current type and shows the store
    /// failure popup. The offer popup itself stays open.
    /// </summary>
    void OnIAPFailed(Product item, PurchaseFailureReason r)
    {
        purchaseInProgress = false;
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

        Singleton<FacebookManager>.Instance.SendAppEventIAPFail(r.ToString());

        if (history.type == Buy2Get1Manager.Type.COIN)
        {
            GameUtils.SetCoinPurchaseFailed(GameGlobalData.productID);
        }
        else if (history.type == Buy2Get1Manager.Type.PACKAGE)
        {
            GameUtils.SetPackagePurchaseFailed(history.id, GameGlobalData.productID);
        }

        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.IAP);
    }
    #endregion

    #region 패키지 구입
    void PurchasePackage()
    {
        GameUtils.SetPackagePurchaseInfo(history.id, false);

        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
        Singleton<InAppManager>.Instance.PurchaseItem(productID, OnPackageIAPSuccessed, OnIAPFailed);
    }

    /// <summary>
    /// Package IDs 12 to 16 each select a bundle product type. Any other ID leaves
    /// GameGlobalData.productType unchanged.
    /// </summary>
    private void OnPackageIAPSuccessed(PurchaseEventArgs e)
    {
        if (history.id == 12)
        {
            GameGlobalData.productType = GameGlobalData.eProductType.TOY_BUNDLE;
        }
        else if (history.id == 13)
        {
            GameGlobalData.productType = GameGlobalData.eProductType.SUPER_BUNDLE;
        }
        else if (history.id == 14)
        {
            GameGlobalData.productType = GameGlobalData.eProductType.MEGA_BUNDLE;
        }
        else if (history.id == 15)
        {
            GameGlobalData.productType = GameGlobalData.eProductType.GIANT_BUNDLE;
        }
        else if (history.id == 16)
        {
            GameGlobalData.productType = GameGlobalData.eProductType.LEGENDARY_BUNDLE;
        }

        GameGlobalData.productSpecific = productID;

        if (history.id > Singleton<LocalDataManager>.Instance.GetPurchaseReportCoin())
        {
            Singleton<LocalDataManager>.Instance.SetPurchaseReportCoin(history.id);
        }

        if (GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_STORE_SUCCESS;
        }

        GameGlobalData.positionList = 99;
        Singleton<NetworkManager>.Instance.SendBuyPacakge(e, productID, history.id, OnPurchaseSuccess, OnPurchaseFail);
    }
    #endregion

    #region 구입 성공시
    /// <summary>
    /// The bonus is requested only after the game server accepts the purchase.
    /// </summary>
    void OnPurchaseSuccess()
    {
        Singleton<NetworkManager>.Instance.RequestB2G1BonusEarned(history.type, history.bonusID, OnRequestBonusResult );
    }
    /// <summary>
    /// Code 200 and code -1 both play the reward effects. Code -1 also saves a restore record, so
    /// the manager can resend the bonus later. Any other code reports an error and plays no
    /// effects, so the popup closes after 0.2 seconds.
    /// </summary>
    void OnRequestBonusResult(int code)
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

        float goldFXTime = 0f;
        float goldMTTime = 0f;

        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            Singleton<Lobby>.Instance.SetTopUIDepth(0);
        }
        else
        {
            Singleton<GameManager>.Instance.CoinUI.SetActive(true);
        }

        if ( code == 200 || code == -1)
        {
            if( code == -1)
            {
                Singleton<FacebookManager>.Instance.SendAppEventB2G1Error(code, 0);

                g2b1Manager.SetBonusRestore(history.type, history.bonusID);
            }


            if( history.type == Buy2Get1Manager.Type.COIN )
            {
                CoinList_Json purchaseInfo = Singleton<NetworkManager>.Instance.coinList.Find(info => info.cid == history.id);
                if( purchaseInfo != null)
                {
                    goldFXTime = GameUtils.ShowCoinEarnFX(purchaseInfo.coin, txtBuyCoinCount.transform.position);
                }

                CoinList_Json bonusInfo = Singleton<NetworkManager>.Instance.coinList.Find(info => info.cid == history.bonusID);
                if (bonusInfo != null)
                {
                    goldMTTime = GameUtils.ShowCoinEarnFX(bonusInfo.coin, txtFreeCoinCount.transform.position);
                }
            }
            else
            {
                PackageList_Json purchaseInfo = Singleton<NetworkManager>.Instance.packageList.Find(info => info.pid == history.id);
                if (purchaseInfo != null)
                {
                    goldFXTime = GameUtils.ShowCoinEarnFX(purchaseInfo.coin, txtBuyPackageCoinCount.transform.position);

                    // Infinite life is granted only when it is the first bundle slot of the
                    // package.
                    if( purchaseInfo.bundle_1_id == GameConstant.INFINITY_LIFE_ITEM_ID)
                    {
                        GameUtils.SetInfinityLife(purchaseInfo.bundle_1_cnt);
                    }
                }

                PackageList_Json bonusInfo = Singleton<NetworkManager>.Instance.packageList.Find(info => info.pid == history.bonusID);
                if (bonusInfo != null)
                {
                    goldMTTime = GameUtils.ShowCoinEarnFX(bonusInfo.coin, txtFreePackageCoinCount.transform.position);

                    if (bonusInfo.bundle_1_id == GameConstant.INFINITY_LIFE_ITEM_ID)
                    {
                        GameUtils.SetInfinityLife(bonusInfo.bundle_1_cnt);
                    }
                }
            }
        }
        else
        {
            Singleton<FacebookManager>.Instance.SendAppEventB2G1Error(code, 0);
        }

        // Waits for the longer of the two effects plus 0.2 seconds: effects of 1.5 and 2.0 seconds
        // give a 2.2 second delay.
        float closeTime = Mathf.Max(goldFXTime, goldMTTime) + 0.2f;

        StartCoroutine(CloseTimer(closeTime) );
    }

    IEnumerator CloseTimer( float sec )
    {
        yield return new WaitForSeconds(sec);

        ClosePopup();
    }

    /// <summary>
    /// The server rejected the purchase, so no bonus is requested and the popup stays open after
    /// the failure popup.
    /// </summary>
    void OnPurchaseFail()
    {
        purchaseInProgress = false;

        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.GameServer);
    }
    #endregion
    #endregion


    #region 종료
    public void OnClickClose()
    {
        ClosePopup();
    }

    /// <summary>
    /// Ignored while a tween runs. Otherwise it plays the close tween of the PopupTween on this
    /// GameObject and finishes in TweenCompClose.
    /// </summary>
    void ClosePopup()
    {
        if (isTween)
        {
            return;
        }

        isTween = true;

        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    /// <summary>
    /// Runs both after the close tween and directly from the early exits of ShowPopup. It resets
    /// the history, reverses the scene UI changes and clears the popup state.
    /// </summary>
    void TweenCompClose()
    {
        // 구입이력 초기화
        if (g2b1Manager != null)
            g2b1Manager.ResetPurchaseHistory();

        if( GameGlobalData.CURRENT_SCENE ==GameGlobalData.LOBBY_SCENE)
        {
            Singleton<Lobby>.Instance.SetTopUIDepth(1);
        }
        else
        {
            Singleton<GameManager>.Instance.CoinUI.SetActive(false);
        }


        POPUP_DEFINE.POPUP_STATE = 0;
        isTween = false;
        Switch.SetActive(false);

        // The shared blocker is hidden only when no other popup remains open.
        if (POPUP_DEFINE.IsEmpty())
        {
            GameUtils.ShowPopupBlocker(false);
        }

        // Invoked on every close, including early exits where the popup was never shown.
        if (OnClosePackagePopupHandler != null)
        {
            OnClosePackagePopupHandler();
        }

    }
    #endregion
}
