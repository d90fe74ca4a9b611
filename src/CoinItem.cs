/*
 * Fills a coin pack's texts from the server list and runs its purchase in two stages.
 * ClickBuyButton stores purchase info through GameUtils and starts the store purchase.
 * OnIAPSuccessed marks that stage and sends the receipt to the game server. OnSendBuyCoinSuccess
 * hides the loading animation, sends the purchase event, plays the coin effect and records
 * buy-2-get-1 history. Either failure hides the loading animation, marks the product failed and
 * opens the fail popup, with IAP or GameServer as the cause. SetItem must run first, since
 * coinInfo, productID and listIndex come from it.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// One coin pack in the coin shops. The buy button runs the store purchase, then the server
/// confirmation; positionList is the slot reported with the purchase.
/// </summary>
public class CoinItem : MonoBehaviour
{
	public Text CoinCountText;
	public Text ItemPriceText;
	public GameObject SaleTagObject;
	public Text SaleRateText;
	public Transform effectStartPos;

	private CoinList_Json coinInfo;
	private string productID;
	private int listIndex;

	public void SetItem(CoinList_Json item, int positionList)
	{
		coinInfo = item;
		listIndex = positionList;
		// A pack the server does not list is hidden.
		gameObject.SetActive(item != null);
		if (item == null)
			return;

		// The store product is looked up from cid, so the price text comes from the store, not the
		// server list.
		productID = GameUtils.GetCoinStoreProductID(item.cid);
		CoinCountText.text = GameUtils.GetCurrencyNumberString(item.coin);
		ItemPriceText.text = Singleton<InAppManager>.Instance.GetProductMoneyString(productID);
		SaleTagObject.SetActive(item.sale_rate > 0);
		SaleRateText.text = item.sale_rate + "%";
	}

	public void ClickBuyButton()
	{
		// Also ignored while NetworkManager reports a request in progress, so a second tap does
		// not start another purchase.
		if (coinInfo == null || Singleton<NetworkManager>.Instance.isNetWorking)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		GameUtils.SetCoinPurchaseInfo(coinInfo.cid, false);
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
		Singleton<FacebookManager>.Instance.SendAppEventPurchaseStep(IAP_PURCHASE_STEP.UI_CLICK, -1, string.Empty);
		Singleton<InAppManager>.Instance.PurchaseItem(productID, OnIAPSuccessed, OnIAPFailed);
	}

	private void OnIAPSuccessed(PurchaseEventArgs e)
	{
		// The stored value only rises: with 3 stored, buying cid 2 leaves 3.
		if (coinInfo.cid > Singleton<LocalDataManager>.Instance.GetPurchaseReportCoin())
			Singleton<LocalDataManager>.Instance.SetPurchaseReportCoin(coinInfo.cid);

		if (GameGlobalData.coinPurchaseInfo != null)
			GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_STORE_SUCCESS;

		// The slot passed to SetItem is published just before the server call.
		GameGlobalData.positionList = listIndex;
		// Coins are credited only once the game server accepts the receipt.
		Singleton<NetworkManager>.Instance.SendBuyCoin(e, productID, coinInfo.cid, OnSendBuyCoinSuccess, OnSendBuyCoinFail);
	}

	private void OnIAPFailed(Product item, PurchaseFailureReason r)
	{
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
		Singleton<FacebookManager>.Instance.SendAppEventIAPFail(r.ToString());
		GameUtils.SetCoinPurchaseFailed(productID);
		PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.IAP);
	}

	private void OnSendBuyCoinSuccess()
	{
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
		// coinPurchaseInfo is cleared after the event is sent, so the event goes out once per
		// purchase.
		if (GameGlobalData.coinPurchaseInfo != null)
		{
			GameGlobalData.coinPurchaseInfo.purchaseStep = GameConstant.PURCHASE_COIN_PURCHASE_SUCCESS;
			Singleton<FacebookManager>.Instance.SendAppEventPlayerCoinPurchase(false);
			GameGlobalData.coinPurchaseInfo = null;
		}

		GameUtils.ShowCoinEarnFX(coinInfo.coin, effectStartPos.position);

		Buy2Get1Manager b2g1 = Singleton<MetaContentsManager>.Instance.b2g1Manager;
		// History is recorded with cid and price only while the event is active.
		if (b2g1 != null && b2g1.IsActivated())
			b2g1.SetPurchaseHistory(Buy2Get1Manager.Type.COIN, coinInfo.cid, coinInfo.price);
	}

	private void OnSendBuyCoinFail()
	{
		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
		GameUtils.SetCoinPurchaseFailed(productID);
		PopupSingleton<IAPFailPopup>.Instance.ShowPopup(IAPFailPopup.FailType.GameServer);
	}
}
