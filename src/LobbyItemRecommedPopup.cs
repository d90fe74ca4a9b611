using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lobby offer of the three start boosters (id 49), queued with the level popup when the player
/// keeps failing on the last life. A booster is bought for coins through NetworkManager.ItemBuy,
/// whose reply calls OnItemBuySuccessed while this popup is shown; then the level popup follows.
/// </summary>
public class LobbyItemRecommedPopup : PopupSingleton<LobbyItemRecommedPopup>
{
	public GameObject Switch;
	public GameObject Main;
	// One entry per offered item, in the order of itemIDs.
	public Text[] priceTexts;
	public Text[] countTexts;

	private static readonly int[] itemIDs = { 6, 7, 8 };

	private bool isTween;
	private bool isBuying;

	protected LobbyItemRecommedPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		for (int i = 0; i < itemIDs.Length; i++)
		{
			ItemList_Json item = Singleton<NetworkManager>.Instance.itemList.Find(x => x.iid == itemIDs[i]);
			priceTexts[i].text = item == null ? string.Empty : item.bundle_1_price.ToString();
			countTexts[i].text = item == null ? string.Empty : "x" + item.bundle_1_cnt;
		}

		isBuying = false;
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		Singleton<Lobby>.Instance.SetTopUIDepth(0);
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP__PLAYER_ITEM_RECOMMEND;
		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
	}

	/// <summary>
	/// slot indexes itemIDs. Too few coins closes the offer and opens the coin shop instead.
	/// </summary>
	public void BuyItem(int slot)
	{
		if (isTween || isBuying)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Close();
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__CONNECTION_ALERT);
			return;
		}

		ItemList_Json item = Singleton<NetworkManager>.Instance.itemList.Find(x => x.iid == itemIDs[slot]);
		if (item != null && Singleton<NetworkManager>.Instance.userInfo.coin < item.bundle_1_price)
		{
			Close();
			GameGlobalData.CoinShopLocation = 1;
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__PACKAGE_SHOP);
			return;
		}

		isBuying = true;
		Singleton<NetworkManager>.Instance.ItemBuy(itemIDs[slot], 1, "normal");
	}

	public void OnItemBuySuccessed()
	{
		isBuying = false;
		Close();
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
