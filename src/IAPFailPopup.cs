using UnityEngine;

/// <summary>
/// Tells the player a purchase failed, at the store (IAP) or at the game server (GameServer). It
/// opens over the shop that started the purchase and gives that shop's popup state back on close.
/// OnCloseCallback, set by the caller after ShowPopup, runs once the popup has closed.
/// </summary>
public class IAPFailPopup : PopupSingleton<IAPFailPopup>
{
	public enum FailType
	{
		IAP = 0,
		GameServer,
	}

	public GameObject Switch;
	[SerializeField] UIIAPFailPopup ui;

	[Header("STRING_ID")]
	[SerializeField] string strID_IAP;
	[SerializeField] string strID_GameServer;

	public System.Action OnCloseCallback;

	private bool isTween;
	private int prevPopupState;

	protected IAPFailPopup() { }

	public void ShowPopup(FailType type)
	{
		if (isTween)
			return;

		Singleton<LocaleManager>.Instance.SetString(ui.Desc, type == FailType.IAP ? strID_IAP : strID_GameServer);
		// A second failure while open only changes the message.
		if (Switch.activeSelf)
			return;

		OnCloseCallback = null;
		ui.BtnOK.onClick.RemoveAllListeners();
		ui.BtnOK.onClick.AddListener(OnClose);
		ui.BtnClose.onClick.RemoveAllListeners();
		ui.BtnClose.onClick.AddListener(OnClose);

		prevPopupState = POPUP_DEFINE.POPUP_STATE;
		GameUtils.ShowPopupBlocker(true);
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = 69;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
	}

	public void OnClose()
	{
		if (isTween || !Switch.activeSelf)
			return;

		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = prevPopupState;

		// The blocker stays up for the shop underneath.
		if (prevPopupState == 0 && POPUP_DEFINE.IsEmpty())
		{
			GameUtils.ShowPopupBlocker(false);
		}

		System.Action handler = OnCloseCallback;
		OnCloseCallback = null;
		if (handler != null)
			handler();
	}
}
