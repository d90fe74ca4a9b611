using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lobby shop of one start booster (id 9; CurrentItem is its item id: 8 moves, 6 UFO, 7 turtle),
/// sold in three bundles for coins through NetworkManager.ItemBuy, whose reply calls
/// OnItemBuySuccessed or OnItemBuyFailed. Too few coins opens the coin shop, and the shop is queued
/// to come back after it.
/// </summary>
public class LobbyItemShopPopup : PopupSingleton<LobbyItemShopPopup>
{
	public GameObject Switch;
	public GameObject Main;
	public bool isTween;
	public int CurrentItem = 8;

	public Text ItemNameText;
	// One object per booster, in the order 8, 6, 7.
	public GameObject[] itemObjects;
	// Bundles 1 to 3.
	public Text[] coinTexts;
	public Text[] countTexts;

	private bool isBuying;

	protected LobbyItemShopPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		int[] ids = { 8, 6, 7 };
		for (int i = 0; i < itemObjects.Length; i++)
			itemObjects[i].SetActive(i < ids.Length && ids[i] == CurrentItem);

		ItemList_Json item = Singleton<NetworkManager>.Instance.itemList.Find(x => x.iid == CurrentItem);
		ItemNameText.text = item != null ? Singleton<LocaleManager>.Instance.GetStr(item.name) : string.Empty;
		for (int i = 0; i < coinTexts.Length; i++)
		{
			coinTexts[i].text = item != null ? BundlePrice(item, i + 1).ToString() : string.Empty;
			countTexts[i].text = item != null ? "X " + (i == 0 ? item.bundle_1_cnt : i == 1 ? item.bundle_2_cnt : item.bundle_3_cnt) : string.Empty;
		}

		isBuying = false;
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		Singleton<Lobby>.Instance.SetTopUIDepth(0);
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP__ITEM_SHOP;
		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	static int BundlePrice(ItemList_Json item, int bundle)
	{
		return bundle == 1 ? item.bundle_1_price : bundle == 2 ? item.bundle_2_price : item.bundle_3_price;
	}

	void TweenComp()
	{
		isTween = false;
	}

	/// <summary>
	/// bundle is 1 to 3.
	/// </summary>
	public void BuyItem(int bundle)
	{
		if (isTween || isBuying)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Close();
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__ITEM_SHOP);
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__CONNECTION_ALERT);
			return;
		}

		ItemList_Json item = Singleton<NetworkManager>.Instance.itemList.Find(x => x.iid == CurrentItem);
		if (item != null && Singleton<NetworkManager>.Instance.userInfo.coin < BundlePrice(item, bundle))
		{
			Close();
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__ITEM_SHOP);
			GameGlobalData.CoinShopLocation = 1;
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__PACKAGE_SHOP);
			return;
		}

		isBuying = true;
		Singleton<NetworkManager>.Instance.ItemBuy(CurrentItem, bundle, "normal");
	}

	public void OnItemBuySuccessed()
	{
		isBuying = false;
		Close();
	}

	/// <summary>
	/// A lost connection closes the shop behind the connection notice; other failures leave it open
	/// to try again.
	/// </summary>
	public void OnItemBuyFailed()
	{
		isBuying = false;
		if (Switch.activeSelf && Application.internetReachability == NetworkReachability.NotReachable)
		{
			Close();
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__ITEM_SHOP);
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__CONNECTION_ALERT);
		}
	}

	public void Close()
	{
		if (isTween)
			return;

		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	void TweenCompClose()
	{
		isTween = false;
		isBuying = false;
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		Singleton<Lobby>.Instance.SetTopUIDepth(1);
		if (POPUP_DEFINE.IsEmpty())
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
	}
}
