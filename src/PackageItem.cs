/*
 * Shows a coin package in the store and carries out its purchase. SetItem stores the store product
 * id, the package pid (in coinID) and the list position, so it must run before ClickBuyButton. A
 * purchase goes to the store first; OnCoinIAPSuccessed then forwards the receipt to the game
 * server, whose reply lands in OnSendBuyCoinSuccess or OnSendBuyCoinFail. Progress is written to
 * GameGlobalData along the way. The loading animation shown on click stays up until a failure or
 * the server reply hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Purchasing;

public class PackageItem : MonoBehaviour {
	public Text ItemNameText;
	public GameObject[] ItemObject;
	public Text[] ItemText;
	public Image[] ItemImage;
	public Text ItemPriceText;
	public Text CoinCountText;
	public Image PackageImage;
	public Transform effectStartPos;

	public GameObject TagObject;
	public Text txtPopular;
	public Text txtBestValue;

	private string packageProductID;
	/// <summary>
	/// Holds the package pid, not a coin amount.
	/// </summary>
	private int coinID;
	private int listIndex = 0;

	public void SetItem (PackageList_Json item, int tagIdx, int positionList) 
	{
		// Saved here and published to GameGlobalData.positionList once the store purchase
		// succeeds.
		listIndex = positionList;

		Singleton<LocaleManager>.Instance.SetString(ItemNameText, GameUtils.GetPackageNameStringKey(item.pid));

		CoinCountText.text = item.coin.ToString();

		packageProductID = GameUtils.GetPackageStoreProductID(item.pid);
		coinID = item.pid;

		// Package art is indexed from pid 12, so pid 12 → CoinPackageImage[0] and pid 16 → [4].
		// Pids below 12 have no slot.
		PackageImage.sprite = Singleton<ImageManager>.Instance.CoinPackageImage [item.pid - 12];
		ItemPriceText.text = Singleton<InAppManager>.Instance.GetProductMoneyString (packageProductID);
		// A tagIdx of 0 hides the tag and 1 shows "most popular" on CoinTagImage[0]. Every other
		// value shows "best value" on CoinTagImage[1].
		if (tagIdx == 0)
			TagObject.SetActive (false);
		else {
			TagObject.SetActive (true);
			txtPopular.gameObject.SetActive (tagIdx == 1);
			txtBestValue.gameObject.SetActive (tagIdx != 1);
			if (tagIdx == 1) {
				TagObject.GetComponent<Image> ().sprite = Singleton<ImageManager>.Instance.CoinTagImage [0];

				txtPopular.text = Singleton<LocaleManager>.Instance.GetStr ("Popup_Description_Promotion_Ment_Most_Popular");
				Singleton<LocaleManager>.Instance.UpdateFont (txtPopular);
				Singleton<LocaleManager>.Instance.UpdateLineSpacing (txtPopular, 0.5f, 1.0f);
			} else {
				TagObject.GetComponent<Image> ().sprite = Singleton<ImageManager>.Instance.CoinTagImage [1];

				txtBestValue.text = Singleton<LocaleManager>.Instance.GetStr ("Popup_Description_Promotion_Ment_Best_Value");
				Singleton<LocaleManager>.Instance.UpdateFont (txtBestValue);
				Singleton<LocaleManager>.Instance.UpdateLineSpacing (txtBestValue, 0.5f, 1.0f);
			}
		}

		// Slot 1 holding item id 10 shows its count as whole hours, so 7200 → "2hr" and 5400 →
		// "1hr".
		if (item.bundle_1_id == 10) {
			ItemImage [0].sprite = getIconImage (item.bundle_1_id);
			ItemText [0].text = (item.bundle_1_cnt / 3600).ToString () + "hr";
		} else {
			ItemImage [0].sprite = getIconImage (item.bundle_1_id);
			ItemText [0].text = "x" + item.bundle_1_cnt.ToString ();
		}

		// Slots 2 to 8 are always filled and then hidden when their id is 0, for which
		// getIconImage returns null.
		ItemImage [1].sprite = getIconImage (item.bundle_2_id);
		ItemText [1].text = "x" + item.bundle_2_cnt.ToString ();
		if (item.bundle_2_id == 0)
			ItemObject [1].SetActive (false);

		ItemImage [2].sprite = getIconImage (item.bundle_3_id);
		ItemText [2].text = "x" + item.bundle_3_cnt.ToString ();
		if (item.bundle_3_id == 0)
			ItemObject [2].SetActive (false);

		ItemImage [3].sprite = getIconImage (item.bundle_4_id);
		ItemText [3].text = "x" + item.bundle_4_cnt.ToString ();
		if (item.bundle_4_id == 0)
			ItemObject [3].SetActive (false);

		ItemImage [4].sprite = getIconImage (item.bundle_5_id);
		ItemText [4].text = "x" + item.bundle_5_cnt.ToString ();
		if (item.bundle_5_id == 0)
			ItemObject [4].SetActive (false);

		ItemImage [5].sprite = getIconImage (item.bundle_6_id);
		ItemText [5].text = "x" + item.bundle_6_cnt.ToString ();
		if (item.bundle_6_id == 0)
			ItemObject [5].SetActive (false);

		ItemImage [6].sprite = getIconImage (item.bundle_7_id);
		ItemText [6].text = "x" + item.bundle_7_cnt.ToString ();
		if (item.bundle_7_id == 0)
			ItemObject [6].SetActive (false);

		ItemImage [7].sprite = getIconImage (item.bundle_8_id);
		ItemText [7].text = "x" + item.bundle_8_cnt.ToString ();
		if (item.bundle_8_id == 0)
			ItemObject [7].SetActive (false);
	}

	/// <summary>
	/// Maps a reward id to a TreasureRewardIconImage entry. Ids 1 to 9, 11 and 13 use id-1, 10 uses
	/// index 10 and 15 uses index 11. Any other id, including 0, gives null.
	/// </summary>
	private Sprite getIconImage(int idx)
	{
		Sprite tempSprite = null;

		if (idx == 1) {
			tempSprite = Singleton<ImageManager>.Instance.TreasureRewardIconImage [(idx - 1)];
		}else if (idx == 1) {
			tempSprite = Singleton<ImageManager>.Instance.TreasureRewardIconImage [(idx - 1)];
		}else if( idx == 2) {
			tempSprite = Singleton<ImageManager>.Instance.TreasureRewardIconImage [(idx - 1)];
		}else if (idx == 3) {
			tempSprite = Singleton<ImageManager>.Instance.TreasureRewardIconImage [(idx - 1)];
		}else if (idx == 4) {
			tempSprite = Singleton<ImageManager>.Instance.TreasureRewardIconImage [(idx - 1)];
		}else if (idx == 5) {
			tempSprite = Singleton<ImageManager>.Instance.TreasureRewardIconImage [(idx - 1)];
		}else if (idx == 6) {
			tempSprite = Singleton<ImageManager>.Instance.TreasureRewardIconImage [(idx - 1)];
		}else if (idx == 7) {
			tempSprite = Singleton<ImageManager>.Instance.TreasureRewardIconImage [(idx - 1)];
		}else if (idx == 8) {
			tempSprite = Singleton<ImageManager>.Instance.TreasureRewardIconImage [(idx - 1)];
		}else if (idx == 9) {
			tempSprite = Singleton<ImageManager>.Instance.TreasureRewardIconImage [(idx - 1)];
		}else if (idx == 10) {
			tempSprite = Singleton<ImageManager>.Instance.TreasureRewardIconImage [(idx)];
		}else if (idx == 11) {
			tempSprite = Singleton<ImageManager>.Instance.TreasureRewardIconImage [(idx - 1)];
		}else if (idx == 13) {
			tempSprite = Singleton<ImageManager>.Instance.TreasureRewardIconImage [(idx - 1)];
		}else if (idx == 15) {
			tempSprite = Singleton<ImageManager>.Instance.TreasureRewardIconImage [11];
		}
		return tempSprite;
	}

	/// <summary>
	/// Clicks the buy button.
	/// </summary>
	public void ClickBuyButton() 
	{
		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

		// Purchase info is recorded under the pid before the loading animation and the store
		// purchase start.
		GameUtils.SetPackagePurchaseInfo(coinID);

		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);

		Singleton<FacebookManager>.Instance.SendAppEventPurchaseStep(IAP_PURCHASE_STEP.UI_CLICK);

		// The store's answer comes back through OnCoinIAPSuccessed or OnCoinIAPFailed.
		Singleton<InAppManager>.Instance.PurchaseItem(packageProductID, OnCoinIAPSuccessed, OnCoinIAPFailed);
		
	}
		
	/// <summary>
	/// The store has succeeded but the server has not yet confirmed, so the loading animation stays
	/// up. Pids 12 to 16 map to the five bundle types; any other pid leaves productType as it was.
	/// </summary>
	private void OnCoinIAPSuccessed(PurchaseEventArgs e)
	{
		if (coinID == 12)
			GameGlobalData.productType = GameGlobalData.eProductType.TOY_BUNDLE;
		else if (coinID == 13)
			GameGlobalData.productType = GameGlobalData.eProductType.SUPER_BUNDLE;
		else if (coinID == 14)
			GameGlobalData.productType = GameGlobalData.eProductType.MEGA_BUNDLE;
		else if (coinID == 15)
			GameGlobalData.productType = GameGlobalData.eProductType.GIANT_BUNDLE;
		else if (coinID == 16)
			GameGlobalData.productType = GameGlobalData.eProductType.LEGENDARY_BUNDLE;

		GameGlobalData.productSpecific = packageProductID;

		// The report value only rises, keeping the highest pid bought so far.
		if (coinID > Singleton<LocalDataManager>.Instance.GetPurchaseReportCoin())	
			Singleton<LocalDataManager>.Instance.SetPurchaseReportCoin(coinID);

		if (GameGlobalData.coinPurchaseInfo != null)
			GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_STORE_SUCCESS;

		GameGlobalData.positionList = listIndex;

		// The receipt goes to the server, and its reply selects OnSendBuyCoinSuccess or
		// OnSendBuyCoinFail.
		Singleton<NetworkManager>.Instance.SendBuyPacakge (e, packageProductID, coinID, OnSendBuyCoinSuccess, OnSendBuyCoinFail);
	}

	/// <summary>
	/// On a store failure this hides the loading animation, reports the reason, marks the package
	/// as failed and shows the store-side fail popup.
	/// </summary>
	private void OnCoinIAPFailed(UnityEngine.Purchasing.Product item, PurchaseFailureReason r)
	{
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
		Singleton<FacebookManager>.Instance.SendAppEventIAPFail(r.ToString());

		GameUtils.SetPackagePurchaseFailed(coinID, packageProductID);

		PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.IAP);
	}

	private void OnSendBuyCoinSuccess()
	{
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

		// This bookkeeping runs once per recorded purchase, because coinPurchaseInfo is cleared at
		// the end and a later reply would skip it.
		if (GameGlobalData.coinPurchaseInfo != null)
		{
			if (coinID == 12)
				GameGlobalData.productType = GameGlobalData.eProductType.TOY_BUNDLE;
			else if (coinID == 13)
				GameGlobalData.productType = GameGlobalData.eProductType.SUPER_BUNDLE;
			else if (coinID == 14)
				GameGlobalData.productType = GameGlobalData.eProductType.MEGA_BUNDLE;
			else if (coinID == 15)
				GameGlobalData.productType = GameGlobalData.eProductType.GIANT_BUNDLE;
			else if (coinID == 16)
				GameGlobalData.productType = GameGlobalData.eProductType.LEGENDARY_BUNDLE;

			GameGlobalData.productSpecific = packageProductID;
			
			GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_SUCCESS;
			Singleton<FacebookManager>.Instance.SendAppEventPlayerCoinPurchase(false);

			GameGlobalData.coinPurchaseInfo = null;
		}

		// Rewards appear only for pids 12 to 16 found in packageList. A missing entry returns
		// before the coin effect or infinite life.
		if (12 <= coinID && coinID <= 16)
		{
			PackageList_Json info = Singleton<NetworkManager>.Instance.packageList.Find(p => p.pid == coinID);
			if (info == null)
			    return;

			GameUtils.ShowCoinEarnFX(info.coin, effectStartPos.position);

			// Infinite life is granted only when slot 1 holds that item, using slot 1's count.
			if (info.bundle_1_id == GameConstant.INFINITY_LIFE_ITEM_ID)
				GameUtils.SetInfinityLife(info.bundle_1_cnt);

			// The purchase is recorded in b2g1Manager only when it exists and reports itself
			// activated.
			if(Singleton<MetaContentsManager>.Instance.b2g1Manager != null && Singleton<MetaContentsManager>.Instance.b2g1Manager.IsActivated())
			{
				Singleton<MetaContentsManager>.Instance.b2g1Manager.SetPurchaseHistory(Buy2Get1Manager.Type.PACKAGE,info.pid, info.price);
			}
		}
	}

	/// <summary>
	/// A server failure differs from a store failure only in its popup type, GameServer, and in
	/// sending no failure event.
	/// </summary>
	private void OnSendBuyCoinFail()
	{
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

		GameUtils.SetPackagePurchaseFailed(coinID, packageProductID);

		PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.GameServer);
	}
}
