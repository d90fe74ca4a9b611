using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Announces a running coin sale (id 50, queued once a session by the lobby). Texts come from the
/// server's sale info; the button closes it and opens the coin shop.
/// </summary>
public class CoinSaleInfoPopup : PopupSingleton<CoinSaleInfoPopup>
{
	public GameObject Switch;
	public GameObject Main;
	public Text txtTitle;
	public Text txtContent;
	public Text txtValue;
	public Text txtButton;

	private bool isTween;
	private bool openShop;

	protected CoinSaleInfoPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		CoinSaleInfo_Json info = Singleton<NetworkManager>.Instance.coinSaleInfo;
		// The sale may have ended between queueing and opening.
		if (info == null || info.remain_time <= 0)
			return;

		txtTitle.text = info.subject_text;
		txtContent.text = info.content_text;
		txtValue.text = info.content_value;
		txtButton.text = info.btn_text;

		openShop = false;
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = 50;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
	}

	public void OnClickShop()
	{
		if (isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		openShop = true;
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

		if (openShop)
		{
			openShop = false;
			GameGlobalData.isCoinShopByUserClick = true;
			POPUP_DEFINE.Add(3);
		}

		if (POPUP_DEFINE.IsEmpty())
		{
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
		}
	}
}
