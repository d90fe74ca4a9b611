using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In game, after repeated fails on the last life, offers the three start boosters (UFO, turtle,
/// +3 moves) for coins. The purchase goes through NetworkManager.ItemBuy, whose reply calls
/// OnItemBuySuccessed while this popup's state (49) is set.
/// </summary>
public class InGameItemRecommedPopup : PopupSingleton<InGameItemRecommedPopup>
{
	public GameObject Switch;
	public GameObject Main;
	// One entry per offered item, in the order of itemIDs.
	public Text[] priceTexts;
	public Text[] countTexts;

	private static readonly int[] itemIDs = { 6, 7, 8 };

	private bool isTween;
	private bool isBuying;

	protected InGameItemRecommedPopup() { }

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
		GameManager.Instance.popUpBlocker.SetActive(true);
		GameManager.Instance.CoinUI.SetActive(true);
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = 49;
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
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_EnumDefine.NETWORK);
			return;
		}

		ItemList_Json item = Singleton<NetworkManager>.Instance.itemList.Find(x => x.iid == itemIDs[slot]);
		if (item != null && Singleton<NetworkManager>.Instance.userInfo.coin < item.bundle_1_price)
		{
			Close();
			GameGlobalData.CoinShopLocation = 1;
			POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_EnumDefine.COIN_SHOP);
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
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		GameManager.Instance.CoinUI.SetActive(false);

		if (POPUP_DEFINE.IsEmpty())
		{
			GameManager.Instance.popUpBlocker.SetActive(false);
		}
	}
}
