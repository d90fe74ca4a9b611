/*
 * Registers a fixed list of consumable products with Unity IAP on Awake, then serves price lookups
 * and purchases once the store controller arrives in OnInitialized. Every purchase goes through
 * PurchaseItem, which stores one success and one failure delegate in shared fields before asking
 * the store. ProcessPurchase and OnPurchaseFailed later call whichever delegates were stored last,
 * so a second purchase started before the first ends replaces the first one's handlers. Coin and
 * package purchases add a server stage: after the store succeeds, the purchase is sent to the game
 * server, and the caller's own success or fail action runs only after that reply or after the
 * failure popup closes.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;

public partial class InAppManager : Singleton<InAppManager>, IStoreListener
{
	public System.Action<PurchaseEventArgs> OnPurchased;
	public System.Action<Product, PurchaseFailureReason> purchaseFailedHandler;

	/// <summary>
	/// The constructor is protected, so outside code cannot create this class with new.
	/// </summary>
	protected InAppManager() {}

	/// <summary>
	/// Stays null until OnInitialized runs; the lookup methods below check it and return a fallback
	/// value until then.
	/// </summary>
	private IStoreController m_Controller;
	private IAppleExtensions m_AppleExtensions;
    /// <summary>
    /// Set true only in OnInitialized and false in OnInitializeFailed; it does not change during a
    /// purchase.
    /// </summary>
    public bool IsReady = false;

    /// <summary>
    /// Starts store setup at once; the result arrives later through OnInitialized or
    /// OnInitializeFailed.
    /// </summary>
    public void Awake() {
        IniyIAP();
    }

    public void IniyIAP() {
        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);

        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
        // Each ID registered here is the key that PurchaseItem looks up later; every product is
        // Consumable, so it can be bought again and again.
        builder.AddProduct("tp_coin_60", ProductType.Consumable);
        builder.AddProduct("tp_coin_110", ProductType.Consumable);
        builder.AddProduct("tp_coin_230", ProductType.Consumable);
        builder.AddProduct("tp_coin_500", ProductType.Consumable);
        builder.AddProduct("tp_coin_1100", ProductType.Consumable);
        builder.AddProduct("tp_coin_1650", ProductType.Consumable);
        builder.AddProduct("tp_coin_60_sale", ProductType.Consumable);
        builder.AddProduct("tp_coin_110_sale", ProductType.Consumable);
        builder.AddProduct("tp_coin_230_sale", ProductType.Consumable);
        builder.AddProduct("tp_coin_500_sale", ProductType.Consumable);
        builder.AddProduct("tp_coin_1100_sale", ProductType.Consumable);
        builder.AddProduct("tp_starter_pack", ProductType.Consumable);
        builder.AddProduct("tp_bunny_pack_299", ProductType.Consumable);
        builder.AddProduct("tp_bunny_pack_499", ProductType.Consumable);
        builder.AddProduct("tp_bunny_pack_999", ProductType.Consumable);
        builder.AddProduct("tp_bunny_pack_1999", ProductType.Consumable);
        builder.AddProduct("tp_bunny_pack_3999", ProductType.Consumable);
        builder.AddProduct("tp_teddy_pack_499", ProductType.Consumable);
        builder.AddProduct("tp_teddy_pack_999", ProductType.Consumable);
        builder.AddProduct("tp_teddy_pack_1999", ProductType.Consumable);
        builder.AddProduct("tp_teddy_pack_3999", ProductType.Consumable);
        builder.AddProduct("tp_teddy_pack_5999", ProductType.Consumable);
        builder.AddProduct("toy_bundle_pack", ProductType.Consumable);
        builder.AddProduct("super_bundle_pack", ProductType.Consumable);
        builder.AddProduct("mega_bundle_pack", ProductType.Consumable);
        builder.AddProduct("giant_bundle_pack", ProductType.Consumable);
        builder.AddProduct("legendary_bundle_pack", ProductType.Consumable);
        // Index 0 to 11 is cast to EventSaleManager.BUNDLE_ID and the enum name becomes the
        // product ID; an index with no matching enum member would turn into its digits as text,
        // such as "11".
        for (int index = 0; index < 12; index++)
        {
            builder.AddProduct(((EventSaleManager.BUNDLE_ID)index).ToString(), ProductType.Consumable);
        }
        // Same scheme for PiggyBankManager.BUNDLE_ID with indexes 0 to 2.
        for (int index = 0; index < 3; index++)
        {
            builder.AddProduct(((PiggyBankManager.BUNDLE_ID)index).ToString(), ProductType.Consumable);
        }

        // Passes this object as the listener, so the store calls the IStoreListener methods of
        // this class.
        UnityPurchasing.Initialize(this, builder);
	}

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_Controller = controller;
        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();

        // iOS-specific handler.
        m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

		IsReady = true;
	}


	/// <summary>
	/// Returns null before initialization; the lookup is by store-specific ID, while PurchaseItem
	/// looks up by product ID.
	/// </summary>
	public Product GetProduct(string idString) {

		if  (m_Controller == null) {
			return null;
        }
		
        return m_Controller.products.WithStoreSpecificID(idString);
	}
    /// <summary>
    /// Returns the price text as the store formats it for the player's locale, or "none" before
    /// initialization.
    /// </summary>
    public string GetProductMoneyString(string idString)
    {
        if (m_Controller == null)
        {
            return "none";
        }
        return m_Controller.products.WithStoreSpecificID(idString).metadata.localizedPriceString;
    }

    /// <summary>
    /// Returns 0 before initialization, so a zero price can also mean the store is not ready yet.
    /// </summary>
    public decimal GetProductPrice(string idString)
    {
        if (m_Controller == null)
        {
            return 0;
        }
        return m_Controller.products.WithStoreSpecificID(idString).metadata.localizedPrice;

    }

    /// <summary>
    /// Returns an empty string before initialization.
    /// </summary>
    public string GetProductCurrencyCode(string idString)
    {
        if (m_Controller == null)
        {
            return string.Empty;
        }
        return m_Controller.products.WithStoreSpecificID(idString).metadata.isoCurrencyCode;

    }

    /// <summary>
    /// Hands the purchase to the delegate stored by PurchaseItem; with no delegate it only hides
    /// the loading animation. Returning Complete tells the store the transaction is finished as
    /// soon as this returns, before any server call started by the delegate has replied.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        if(OnPurchased != null){
			OnPurchased(e);
        }else{
            Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        }
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Marks and clears the global coin purchase record, logs the reason to the server and hides
    /// the loading animation. It then forwards to the stored failure handler; the IAP_FAIL event is
    /// sent only when such a handler exists.
    /// </summary>
    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        Debug.Log("Purchase failed: " + item.definition.id);
        Debug.Log(r);
        if (GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_STORE_FAIL;
            GameGlobalData.coinPurchaseInfo = null;
        }
        Singleton<NetworkManager>.Instance.SendNetworkLog("9_99_InAppFail : " + r, "0");
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

        if (purchaseFailedHandler != null)
        {
            Singleton<FacebookManager>.Instance.SendAppEventPurchaseStep(IAP_PURCHASE_STEP.IAP_FAIL);
            
            purchaseFailedHandler(item, r);
        }
    }

	//백그라운드 초기화 실패시 호출되는 콜백
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Billing failed to initialize!");

		// Reasons not listed here get only the general log line above.
		switch (error)
		{
            case InitializationFailureReason.PurchasingUnavailable:
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                Debug.Log("No products available for purchase!");
                break;
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");

                break;
		}

		IsReady = false;
	}
		
    private void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored.");
    }

    /// <summary>
    /// Registered in OnInitialized; it only logs the product ID.
    /// </summary>
    private void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }
		
	//Public interface
    public void PurchaseItem(string id,  System.Action<PurchaseEventArgs> _onPurchased, System.Action<UnityEngine.Purchasing.Product, UnityEngine.Purchasing.PurchaseFailureReason> _onFailed = null)
    {
        // Both fields are overwritten on every call; passing no failure delegate clears any
        // earlier one.
        OnPurchased = _onPurchased;
        purchaseFailedHandler = _onFailed;
        Singleton<FacebookManager>.Instance.SendAppEventPurchaseStep(IAP_PURCHASE_STEP.IAP_REQUEST);
        
        // m_Controller is null before OnInitialized, so this must only be called once the store is
        // ready.
        m_Controller.InitiatePurchase(m_Controller.products.WithID(id));
    }

    /// <summary>
    /// The caller's outer actions for the current coin or package purchase; each new
    /// PurchaseCoinItem or PurchasePackageItem call replaces them.
    /// </summary>
    System.Action PurchaseSuccessCallback = null;
    System.Action PurchaseFailCallback = null;
    public void PurchaseCoinItem(int cid, System.Action OnSuccess, System.Action OnFail)
    {
        GameUtils.SetCoinPurchaseInfo(cid);
        // The ID is read from GameGlobalData after SetCoinPurchaseInfo runs; if it is empty,
        // OnFail runs at once and the store and stored actions are left untouched.
        if (string.IsNullOrEmpty(GameGlobalData.productID))
        {
            Debug.LogErrorFormat("[IAP] 구입 하려는 cid:[{0}] 에 해당하는 Product ID가 없습니다", cid);
            OnFail();
            return;
        }

        PurchaseSuccessCallback = OnSuccess;
        PurchaseFailCallback = OnFail;

        // The loading animation shown here is hidden on each exit path: OnCoinIAPFailed,
        // OnCoinServerSuccess or OnCoinServerFail.
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
        PurchaseItem(GameGlobalData.productID, OnCoinIAPSuccessed, OnCoinIAPFailed);
    }

    private void OnCoinIAPSuccessed(PurchaseEventArgs e)
    {
        // Keeps the largest cid ever bought: with 3 stored, buying 5 stores 5, while buying 2
        // leaves 3.
        if (GameGlobalData.purchaseCID > Singleton<LocalDataManager>.Instance.GetPurchaseReportCoin())
        {
            Singleton<LocalDataManager>.Instance.SetPurchaseReportCoin(GameGlobalData.purchaseCID);
        }
        if (GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_STORE_SUCCESS;
        }
        GameGlobalData.positionList = 99;

        // The flow ends in OnCoinServerSuccess or OnCoinServerFail, depending on the server reply.
        Singleton<NetworkManager>.Instance.SendBuyCoin(e, GameGlobalData.productID, GameGlobalData.purchaseCID, OnCoinServerSuccess, OnCoinServerFail);
            
    }

    /// <summary>
    /// The caller's OnFail is not called here; it is set as the popup's close callback, so it runs
    /// when the player closes the popup.
    /// </summary>
    private void OnCoinIAPFailed(Product item, PurchaseFailureReason r)
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        Singleton<FacebookManager>.Instance.SendAppEventIAPFail(r.ToString());

        GameUtils.SetCoinPurchaseFailed(GameGlobalData.productID);

        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.IAP);
        PopupSingleton<IAPFailPopup>.Instance.OnCloseCallback = PurchaseFailCallback;
    }

    private void OnCoinServerSuccess()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        // Runs the OnSuccess passed to the latest PurchaseCoinItem or PurchasePackageItem call.
        PurchaseSuccessCallback();
    }

    private void OnCoinServerFail()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        // Uses the GameServer popup type, so the player sees that the store step worked and the
        // server step did not.
        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.GameServer);
        PopupSingleton<IAPFailPopup>.Instance.OnCloseCallback = PurchaseFailCallback;
    }

    public void PurchasePackageItem(int pid, System.Action OnSuccess, System.Action OnFail)
    {
        // Mirrors PurchaseCoinItem, with pid and purchasePID in place of cid and purchaseCID.
        GameUtils.SetPackagePurchaseInfo(pid);
        if (string.IsNullOrEmpty(GameGlobalData.productID))
        {
            Debug.LogErrorFormat("[IAP] 구입 하려는 pid:[{0}] 에 해당하는 Product ID가 없습니다", pid);
            OnFail();
            return;
        }

        PurchaseSuccessCallback = OnSuccess;
        PurchaseFailCallback = OnFail;

        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
        PurchaseItem(GameGlobalData.productID, OnPackageIAPSuccessed, OnPackageIAPFailed);
    }

    private void OnPackageIAPSuccessed(PurchaseEventArgs e)
    {
        // Compares purchasePID against the same stored value that the coin path reads and writes,
        // keeping the larger one.
        if (GameGlobalData.purchasePID > Singleton<LocalDataManager>.Instance.GetPurchaseReportCoin())
        {
            Singleton<LocalDataManager>.Instance.SetPurchaseReportCoin(GameGlobalData.purchasePID);
        }
        if (GameGlobalData.coinPurchaseInfo != null)
        {
            GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_STORE_SUCCESS;
        }
        GameGlobalData.positionList = 99;
        
        Singleton<NetworkManager>.Instance.SendBuyPacakge(e, GameGlobalData.productID, GameGlobalData.purchasePID, OnPackageServerSuccess, OnPackageServerFail);

    }

    private void OnPackageIAPFailed(Product item, PurchaseFailureReason r)
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        Singleton<FacebookManager>.Instance.SendAppEventIAPFail(r.ToString());

        // Unlike the coin path, this passes both the package ID and the product ID.
        GameUtils.SetPackagePurchaseFailed(GameGlobalData.purchasePID, GameGlobalData.productID);

        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.IAP);
        PopupSingleton<IAPFailPopup>.Instance.OnCloseCallback = PurchaseFailCallback;
    }

    private void OnPackageServerSuccess()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        PurchaseSuccessCallback();
    }

    private void OnPackageServerFail()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
        PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.GameServer);
        PopupSingleton<IAPFailPopup>.Instance.OnCloseCallback = PurchaseFailCallback;
    }
}
