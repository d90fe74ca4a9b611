/*
 * Shows the time-limited sale popup and runs the purchases made from it. ShowPopup subscribes the
 * UI to the EventSaleManager's background, title and remaining-time events, and only
 * TweenCompClose removes them, so every close must go through Close and its tween. Each slot index
 * i shows packages[i]. A buy goes from Buy to the game server, for a free package, or to the store
 * and then the game server, for a paid one, and ends in OnPurchased or OnServerFail. isTween makes
 * showing, closing and buying do nothing while a tween runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The time-limited sale (id 83): up to three packages, each free, coins only or a bundle. A bought
/// package gets its complete mark; once all are bought the reward is owed and the completion popup
/// (id 84) is queued as this one closes.
/// </summary>
public class EventSalePopup : PopupSingleton<EventSalePopup>
{
	public GameObject Switch;
	[SerializeField] UIEventSalePopup ui;

	static readonly int popupID = 83;
	bool isTween = false;
	/// <summary>
	/// Set in OnPurchased when the last package is bought; read and cleared in TweenCompClose.
	/// </summary>
	bool isPurchasedAll = false;
	List<PackageList_Json> packages = new List<PackageList_Json>();

	protected EventSalePopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		isTween = true;
		// Reset so that popup 84 is queued only for a purchase that completes while this showing
		// is open.
		isPurchasedAll = false;
		POPUP_DEFINE.POPUP_STATE = popupID;
		GameUtils.ShowPopupBlocker(true);

		InitPopup();

		Switch.SetActive(true);
		Singleton<FacebookManager>.Instance.SendAppEventSpecialPackOpen();
		ui.Tween.ShowPopup(() => { isTween = false; });
	}

	void InitPopup()
	{
		EventSaleManager manager = Singleton<EventSaleManager>.Instance;
		manager.AssignBGImage(ui.SetBGImage);
		manager.AssignTitleImage(ui.SetTitleImage);
		// This subscription is undone in TweenCompClose; a negative remaining time closes the
		// popup.
		manager.SubscribeRemainTimeChangeEvent(OnRemainTimeChange);

		// Clearing the listeners first keeps repeated showings from stacking Close handlers.
		ui.CloseButton.onClick.RemoveAllListeners();
		ui.CloseButton.onClick.AddListener(Close);

		// Every slot is hidden first; only the slots with a package are shown again.
		ui.ShowBG();
		// When no package list is available, the popup still opens with every slot hidden.
		if (!manager.TryToGetEventSalePackageList(ref packages))
			return;

		for (int i = 0; i < packages.Count; i++)
		{
			Transform pivot = ui.PivotSlot(i);
			// If the UI has fewer slots than there are packages, the remaining packages are not
			// shown.
			if (pivot == null)
				break;

			pivot.gameObject.SetActive(true);
			bool purchased = IsPurchased(packages[i].pid);
			ui.SetActiveComplteMark(i, purchased);
			// A package that is already bought keeps its slot visible but cannot be pressed.
			SetupSlot(pivot, packages[i], i).interactable = !purchased;
		}
	}

	/// <summary>
	/// Fills the slot's view for the package kind and wires its buy button, which is returned.
	/// </summary>
	UnityEngine.UI.Button SetupSlot(Transform pivot, PackageList_Json package, int index)
	{
		UnityEngine.UI.Button button;
		string lifeHour = GameUtils.SecToHour(package.unlimit_life_time);

		// A price of 0 selects the free view, whose medal count comes from bundle_1_cnt.
		if (package.price == 0)
		{
			UIEventSaleFreePackage view = pivot.GetComponentInChildren<UIEventSaleFreePackage>();
			view.SetMedalCount(GameUtils.RewardCountToString(package.bundle_1_cnt));
			view.SetUnlimitLifeHour(lifeHour);
			button = view.BuyButton;
		}
		else
		{
			string price = Singleton<InAppManager>.Instance.GetProductMoneyString(Singleton<EventSaleManager>.Instance.GetIAPBundleIDByPid(package.pid));
			UIEventSalePackageBase view;
			if (package.bundle_1_id == 0)
			{
				UIEventSaleCoinPackage coinView = pivot.GetComponentInChildren<UIEventSaleCoinPackage>();
				// With price 499 and discountrate_tag 50, the original price below is 4.99 * 100 /
				// 50, shown as "$9.98". A tag of 0, or of 100 or more, shows no original price.
				coinView.SetSalePrice(price);
				// Prices are in cents; the original price is the sale price before the discount.
				coinView.SetOriginalPrice(package.discountrate_tag > 0 && package.discountrate_tag < 100
					? string.Format("${0:0.00}", package.price * 0.01f * 100 / (100 - package.discountrate_tag)) : string.Empty);
				coinView.SetUnlimitLifeHour(lifeHour);
				view = coinView;
			}
			else
			{
				UIEventSaleBundlePackage bundleView = pivot.GetComponentInChildren<UIEventSaleBundlePackage>();
				bundleView.SetPrice(price);
				// The shop's package pictures cover pids 12..16; other bundles keep the prefab's own icon.
				if (package.pid >= 12 && package.pid <= 16)
					bundleView.SetPackageIcon(GameUtils.GetPackageImage(package.pid));
				// Eight rows of item id and count; an id of 0 marks an empty row.
				int[,] bundles = {
					{ package.bundle_1_id, package.bundle_1_cnt }, { package.bundle_2_id, package.bundle_2_cnt },
					{ package.bundle_3_id, package.bundle_3_cnt }, { package.bundle_4_id, package.bundle_4_cnt },
					{ package.bundle_5_id, package.bundle_5_cnt }, { package.bundle_6_id, package.bundle_6_cnt },
					{ package.bundle_7_id, package.bundle_7_cnt }, { package.bundle_8_id, package.bundle_8_cnt } };
				for (int i = 0; i < 8; i++)
				{
					// All eight rows are set each time, so an empty row hides any item left from
					// an earlier fill of this slot.
					bundleView.SetActiveItem(i, bundles[i, 0] != 0);
					if (bundles[i, 0] != 0)
						bundleView.SetItemImageText(i, GameUtils.GetItemIcon(bundles[i, 0]), GameUtils.RewardCountToString(bundles[i, 1]));
				}
				view = bundleView;
			}
			view.SetCoinCount(package.coin);
			view.SetActiveSaleTag(package.discountrate_tag > 0);
			view.SetSaleRate(package.discountrate_tag + "%");
			button = view.BuyButton;
		}

		// OnPurchased calls SetupSlot again for the same slot; removing the listeners first leaves
		// a single Buy handler.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(() => Buy(index));
		return button;
	}

	bool IsPurchased(int pid)
	{
		List<EventSalePurchasedInfo> purchased = null;
		// If the manager has no purchased list, the && stops before Exists is called on the null
		// list.
		return Singleton<EventSaleManager>.Instance.TryToGetPurchasedInfo(ref purchased) && purchased.Exists(info => info.pay_id == pid);
	}

	void Buy(int index)
	{
		// The isNetWorking check ignores clicks while a network request is running.
		if (isTween || Singleton<NetworkManager>.Instance.isNetWorking)
			return;

		PackageList_Json package = packages[index];
		if (IsPurchased(package.pid))
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		// The loading animation is hidden again in OnPurchased, in OnServerFail or in the
		// store-failure callback.
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);

		if (package.price == 0)
		{
			Singleton<NetworkManager>.Instance.SendBuyFreePacakge(package.pid, () => OnPurchased(index), OnServerFail);
			return;
		}

		string productID = Singleton<EventSaleManager>.Instance.GetIAPBundleIDByPid(package.pid);
		GameGlobalData.productType = GameGlobalData.eProductType.EXCLUSIVE_PACK;
		GameGlobalData.productID = productID;
		GameGlobalData.productSpecific = productID;
		GameGlobalData.purchasePID = package.pid;
		// The price is in cents: 499 becomes 4.99 and is formatted as "4.99", and 1000 becomes
		// "10".
		GameGlobalData.coinPurchaseInfo = new FacebookManager.CoinPurchaseEventInfo(package.coin, (package.price * 0.01).ToString("#.##"), package.pid, GameConstant.PURCHASE_COIN_USER_CLICK, true);

		Singleton<FacebookManager>.Instance.SendAppEventPurchaseStep(IAP_PURCHASE_STEP.UI_CLICK, -1, string.Empty);
		Singleton<InAppManager>.Instance.PurchaseItem(productID,
			(PurchaseEventArgs e) =>
			{
				GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_STORE_SUCCESS;
				// The package is credited only once the game server accepts the receipt.
				Singleton<NetworkManager>.Instance.SendBuyPacakge(e, productID, package.pid, () => OnPurchased(index), OnServerFail);
			},
			(Product item, PurchaseFailureReason r) =>
			{
				Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
				Singleton<FacebookManager>.Instance.SendAppEventIAPFail(r.ToString());
				// Cleared on failure so that OnPurchased and later purchases do not report a
				// purchase that failed.
				GameGlobalData.coinPurchaseInfo = null;
				PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.IAP);
			});
	}

	void OnPurchased(int index)
	{
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
		PackageList_Json package = packages[index];
		EventSaleManager manager = Singleton<EventSaleManager>.Instance;

		manager.RegistPurchasedItem(package.pid);
		List<EventSalePurchasedInfo> purchased = null;
		manager.TryToGetPurchasedInfo(ref purchased);
		// A paid pack (a free one has no purchase info) is reported with its coins and price.
		if (GameGlobalData.coinPurchaseInfo != null)
		{
			GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_SUCCESS;
			Singleton<FacebookManager>.Instance.SendAppEventPlayerCoinPurchase(false);
			Singleton<FacebookManager>.Instance.SendAppEventSpecialPackPurchased(index, purchased.Count);
			GameGlobalData.coinPurchaseInfo = null;
		}

		ui.SetActiveComplteMark(index, true);
		Transform pivot = ui.PivotSlot(index);
		// SetupSlot refills the slot's view, and its returned button is disabled so the package
		// cannot be bought again.
		SetupSlot(pivot, package, index).interactable = false;

		if (package.coin > 0)
			GameUtils.ShowCoinEarnFX(package.coin, pivot.position);
		if (package.unlimit_life_time > 0)
			GameUtils.SetInfinityLife(package.unlimit_life_time);

		if (manager.IsPurchasedAll())
		{
			// The reward is owed until the completion popup hands it out.
			isPurchasedAll = true;
			// Close starts the closing tween; TweenCompClose then sees isPurchasedAll and queues
			// popup 84.
			manager.SaveNeedToReward();
			manager.SetPurchaseComplete();
			Close();
		}
	}

	void OnServerFail()
	{
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
		// Cleared so that a later free purchase does not report this failed paid one.
		GameGlobalData.coinPurchaseInfo = null;
		PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.GameServer);
	}

	void OnRemainTimeChange(int remainTime)
	{
		// A negative remaining time means the sale has ended.
		if (remainTime < 0)
		{
			Close();
			return;
		}
		ui.SetReaminTime(GameUtils.SecToDHMS(remainTime));
	}

	public void Close()
	{
		if (isTween)
			return;

		isTween = true;
		ui.Tween.ClosePopup(TweenCompClose);
	}

	void TweenCompClose()
	{
		isTween = false;

		EventSaleManager manager = Singleton<EventSaleManager>.Instance;
		// These undo the subscriptions made in InitPopup; without them the manager would keep
		// calling into a closed popup.
		manager.UnsubscribeRemainTimeChangeEvent(OnRemainTimeChange);
		manager.CancelAssignBGImage(ui.SetBGImage);
		manager.CancelAssignTitleImage(ui.SetTitleImage);

		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;

		if (isPurchasedAll)
		{
			isPurchasedAll = false;
			// Queued before the IsEmpty check below, so the blocker stays on for the completion
			// popup.
			POPUP_DEFINE.Add(84);
		}

		if (POPUP_DEFINE.IsEmpty())
		{
			// The blocker is removed only when no popup is waiting in POPUP_DEFINE.
			GameUtils.ShowPopupBlocker(false);
		}
	}
}
