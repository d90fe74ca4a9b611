/*
 * Drives the in-game starter pack popup: InitPopup fills its texts from NetworkManager's package
 * info and the store's price strings, ShowPopup and Close play the open and close tweens, and
 * BuyButton starts the store purchase. isTween makes ShowPopup, Close and BuyButton return early
 * while a tween runs, and the tween callbacks clear it. A store success grants unlimited life time
 * through LifeManager, stores tracking data and reports the purchase to NetworkManager, whose
 * success callback closes the popup. Store or server failures hide the loading animation and show
 * IAPFailPopup with the matching fail type. A payload set beforehand goes with the open and close
 * events and is dropped on close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class InGameStarterPackPopup : PopupSingleton<InGameStarterPackPopup>
{
    #region public member variables

    public GameObject Switch;
    public GameObject Main;

    public Text coinText;
    public Text freeLifeText;
    public Text bundleText1;
    public Text bundleText2;
    public Text bundleText3;

    public Text priceBeforeText;
    public Text priceAfterText;
    public Text saleRateText;

    #endregion

    #region private member variables

   
    /// <summary>
    /// Public despite its region; true from the start of an open or close tween until that tween's
    /// completion callback runs.
    /// </summary>
    public bool isTween = false;

    private string packageId;
    private int pid;

    /// <summary>
    /// Extra data for the Firebase open and close events; Close clears it, so a later open logs
    /// without it unless it is set again.
    /// </summary>
    private Dictionary<string, object> appEventPayload = null;
    #endregion

    /// <summary>
    /// Null is ignored, so passing null never clears a payload that is already set.
    /// </summary>
    public void setAppEventPayload(Dictionary<string, object> p)
    {
        if (p != null)
        {
            appEventPayload = p;
        }
    }

    #region public methods

    /** Init Popup Datas */
    public void InitPopup()
    {
        var starterPack = Singleton<NetworkManager>.Instance.GetStarterPackageInfo();

        int starterPackTime = starterPack.unlimit_life_time;
        // The time is treated as seconds and integer division truncates, e.g. 5400 gives 1, and
        // anything under 3600 shows "0 Hour".
        int starterPackHour = starterPackTime / 60 / 60;
        freeLifeText.text = starterPackHour.ToString() + " Hour";
        coinText.text = "x" + starterPack.coin.ToString();
        bundleText1.text = "x" + starterPack.bundle_1_cnt.ToString();
        bundleText2.text = "x" + starterPack.bundle_2_cnt.ToString();
        bundleText3.text = "x" + starterPack.bundle_3_cnt.ToString();

        var beforeText = Singleton<InAppManager>.Instance.GetProductMoneyString("tp_coin_230");
        // Inserts a space after the first character, e.g. "$19.99" becomes "$ 19.99"; the length
        // check below counts that space.
        beforeText = beforeText.Insert(1, " ");
        // Longer strings get the smaller font, e.g. "$ 19.99" (7 characters) keeps 36 while "$
        // 199.99" drops to 32.
        if (beforeText.Length <= 7)
        {
            priceBeforeText.fontSize = 36;
        }
        else
        {
            priceBeforeText.fontSize = 32;
        }

        priceBeforeText.text = beforeText;

        var afterText = Singleton<InAppManager>.Instance.GetProductMoneyString("tp_starter_pack");
        afterText = afterText.Insert(1, " ");
        // The sale price has a tighter limit of 6, e.g. "$ 1.99" keeps 50 and "$ 19.99" drops to
        // 40.
        if (afterText.Length <= 6)
        {
            priceAfterText.fontSize = 50;
        }
        else
        {
            priceAfterText.fontSize = 40;
        }

        priceAfterText.text = afterText;

        saleRateText.text = starterPack.discountrate_tag.ToString() + "%";
    }

    public void ShowPopup()
    {
        if (isTween)
            return;

        // Starts store initialization only when the store is not ready and the device has a
        // network connection; the same check runs again after InitPopup.
        if (!Singleton<InAppManager>.Instance.IsReady && UnityEngine.Application.internetReachability != NetworkReachability.NotReachable)
        {
            Singleton<InAppManager>.Instance.IniyIAP();
        }

        // The first argument is the event step: 0 on open, 1 on a clicked close, 2 on buy click,
        // and 3 on store success with the price.
        Singleton<FacebookManager>.Instance.SendAppEventStarterPack(0,
                                                                Singleton<NetworkManager>.Instance.popupLocation,
                                                                0);
        // The blocker and POPUP_STATE mark this popup as open; TweenCompClose resets them.
        Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_TYPE.INGAME_STARTERPACK;

        InitPopup();

        if (!Singleton<InAppManager>.Instance.IsReady && UnityEngine.Application.internetReachability != NetworkReachability.NotReachable)
        {
            Singleton<InAppManager>.Instance.IniyIAP();
        }

        // Set before the tween starts so input is ignored until TweenComp runs as its callback.
        isTween = true;
        Switch.SetActive(true);

        GetComponent<PopupTween>().ShowPopup(TweenComp);
        Singleton<AppEventManager>.Instance.LogFirebaseEvent("OPEN_STARTERPACK_INGAME", appEventPayload, true);
    }

    public void TweenComp()
    {
        isTween = false;
    }

    /** Close Popup */
    public void Close(bool isClick = false)
    {
        if (isTween)
            return;

        // Only a close with isClick set sends the close event; OnSendBuyPackageSuccess closes
        // without it.
        if (isClick)
        {
            Singleton<FacebookManager>.Instance.SendAppEventStarterPack(1,
                                                                    Singleton<NetworkManager>.Instance.popupLocation,
                                                                    0);
        }
        
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
        Singleton<AppEventManager>.Instance.LogFirebaseEvent("CLOSE_STARTERPACK_INGAME", appEventPayload, true);
        // Cleared after the close event is logged, so it is not sent again on the next open.
        appEventPayload = null;
    }

    public void TweenCompClose()
    {
        // Runs when the close tween ends; the state is set to EMPTY before IsEmpty is checked, so
        // the blocker hides unless POPUP_DEFINE still reports another popup.
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_TYPE.EMPTY;
        isTween = false;
        Switch.SetActive(false);
        if (POPUP_DEFINE.IsEmpty())
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        }
    }

    /** Traditional Purchase */
    public void BuyButton()
    {
        if (isTween)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);

        // The loading animation stays up until one of the store or server callbacks hides it.
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
        Singleton<FacebookManager>.Instance.SendAppEventStarterPack(2,
                                                               Singleton<NetworkManager>.Instance.popupLocation,
                                                               0);

        // The product id and the packageId and pid fields are set first because OnIAPSuccessed and
        // the server report read them.
        GameGlobalData.productID = "tp_starter_pack";

        packageId = "tp_starter_pack";
        pid = 1;
        Singleton<FacebookManager>.Instance.SendAppEventPurchaseStep(IAP_PURCHASE_STEP.UI_CLICK, -1, string.Empty);
        // The result arrives later through OnIAPSuccessed or OnIAPFailed.
        Singleton<InAppManager>.Instance.PurchaseItem("tp_starter_pack", this.OnIAPSuccessed, this.OnIAPFailed);
    }

    private void OnIAPSuccessed(PurchaseEventArgs e)
    {
        var starterPackInfo = Singleton<NetworkManager>.Instance.GetStarterPackageInfo();
        GameGlobalData.productType = GameGlobalData.eProductType.STARTER_PACK_1;
        GameGlobalData.productSpecific = "tp_starter_pack";
        // The package price is scaled by 0.01, e.g. 499 gives 4.99.
        Singleton<FacebookManager>.Instance.SendAppEventStarterPack(3,
                                                                Singleton<NetworkManager>.Instance.popupLocation,
                                                                starterPackInfo.price * 0.01f);

        //Handling LifeInfo
        if (Singleton<LifeManager>.Instance.isFreeLife == 1)
        {
            // Free life is already on, so the pack time is added to lastLifeTick.
            Singleton<LifeManager>.Instance.lastLifeTick += starterPackInfo.unlimit_life_time;
        }
        else
        {
            // Otherwise the life tick is reset, free life turned on and the pack time added to
            // freeFeedTime.
            Singleton<LifeManager>.Instance.InitLifeTick();
            Singleton<LifeManager>.Instance.isFreeLife = 1;
            Singleton<LifeManager>.Instance.freeFeedTime += starterPackInfo.unlimit_life_time;
        }

        Singleton<LocalDataManager>.Instance.SetPurchaseReportPackage(pid);

        // For Tracking
        SetPurchaseCoinInfo();

        // On server success the popup closes; on failure it stays open behind the GameServer fail
        // popup.
        Singleton<NetworkManager>.Instance.SendBuyPacakge(e, packageId, pid, OnSendBuyPackageSuccess, OnSendBuyPackageFail);
    }

    private void OnIAPFailed(Product item, PurchaseFailureReason r)
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        Singleton<FacebookManager>.Instance.SendAppEventIAPFail(r.ToString());
        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.IAP);
    }

    private void OnSendBuyPackageSuccess()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        Singleton<FacebookManager>.Instance.SendAppEventPlayerCoinPurchase(true);

        // No isClick, so no close event is sent; if a tween is still running this call returns
        // without closing.
        Close();
    }

    private void OnSendBuyPackageFail()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.GameServer);
    }


    private void SetPurchaseCoinInfo()
    {
        // Cleared first so a missing package info leaves no value from an earlier purchase.
        GameGlobalData.coinPurchaseInfo = null;
        var starterPackInfo = Singleton<NetworkManager>.Instance.GetStarterPackageInfo();
        if(starterPackInfo == null)
        {
            return;
        }

        // Scaled by 0.01 and formatted with "#.##", e.g. 499 gives "4.99" and 500 gives "5".
        var price = (Convert.ToDouble(starterPackInfo.price) * 0.01).ToString("#.##");
        GameGlobalData.coinPurchaseInfo = new FacebookManager.CoinPurchaseEventInfo(starterPackInfo.coin,
                                                                                    price,
                                                                                    1,
                                                                                    GameConstant.PURCHASE_COIN_USER_CLICK,
                                                                                    false);
    }
    #endregion
}
