using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The plain coin shop (id 3 while showNewCoinShop is 0): the six coin packs and, for players who
/// may watch it, the free-coin video. LifeManager switches the video buttons and fills
/// FreeCoinTime while the cooldown runs; the video itself is offered by CoinShopADPopup.
/// </summary>
public class CoinShopPopup : PopupSingleton<CoinShopPopup>
{
	public GameObject Switch;
	public GameObject Main;
	public CoinItem[] coinItems;

	[Header("Free Coin")]
	public GameObject FreeCoinAdObj;
	public GameObject GetAdBtnObj;
	public GameObject NoAdBtnObj;
	public Text FreeCoinTime;

	private bool isTween;
	private bool openFreeCoin;

	protected CoinShopPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		for (int i = 0; i < coinItems.Length; i++)
		{
			int cid = i + 1;
			coinItems[i].SetItem(Singleton<NetworkManager>.Instance.coinList.Find(item => item.cid == cid), i);
		}

		NetworkManager network = Singleton<NetworkManager>.Instance;
		FreeCoinAdObj.SetActive(!Singleton<AdManager>.Instance.IsAdBlocked()
			&& network.userInfo.pay_count == 0
			&& GameDataManager.GameData.ad_coin_available_cnt > 0
			&& network.userInfo.reg_since_ago > GameGlobalData.AD_For_Coin_SinceAgo
			&& network.userInfo.game_level > GameGlobalData.AD_For_Coin_UnlockLV);
		GetAdBtnObj.SetActive(!Singleton<LifeManager>.Instance.isCoinADWaiting);
		NoAdBtnObj.SetActive(Singleton<LifeManager>.Instance.isCoinADWaiting);
		FreeCoinTime.text = string.Empty;

		openFreeCoin = false;
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		Singleton<Lobby>.Instance.SetTopUIDepth(0);
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = 3;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
	}

	public void OnClickFreeCoin()
	{
		if (isTween || Singleton<LifeManager>.Instance.isCoinADWaiting)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		openFreeCoin = true;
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

		// As in PackageCoinShop, the buy-2-get-1 offer after a purchase comes before the free-coin video.
		Buy2Get1Manager b2g1 = Singleton<MetaContentsManager>.Instance.b2g1Manager;
		if (b2g1 != null && b2g1.NeedToShowPopup())
			POPUP_DEFINE.Add(99);
		else if (openFreeCoin)
			POPUP_DEFINE.Add(63);
		openFreeCoin = false;

		if (POPUP_DEFINE.IsEmpty())
		{
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
		}
		Singleton<Lobby>.Instance.SetTopUIDepth(1);
	}
}
