using UnityEngine;

/// <summary>
/// Tells the player no reward video is available right now. Opened by id 44 or by the start booster
/// screen when its video fails to load; the onClose handler runs once the popup has closed.
/// </summary>
public class AdExhaustedPopup : PopupSingleton<AdExhaustedPopup>
{
	public GameObject Switch;
	public GameObject Main;

	private bool isTween;
	private System.Action onCloseHandler;

	protected AdExhaustedPopup() { }

	public void ShowPopup(System.Action onClose)
	{
		if (isTween)
			return;

		onCloseHandler = onClose;
		GameUtils.ShowPopupBlocker(true);
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = 44;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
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

		if (POPUP_DEFINE.IsEmpty())
		{
			GameUtils.ShowPopupBlocker(false);
		}

		// Cleared before it runs, so a handler that reopens the popup keeps its own new handler.
		System.Action handler = onCloseHandler;
		onCloseHandler = null;
		if (handler != null)
			handler();
	}
}
