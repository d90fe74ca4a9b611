using UnityEngine;

/// <summary>
/// In-game notice that the connection is lost, shown by the start booster screen; the onClose
/// handler (skipping the booster) runs once it has closed.
/// </summary>
public class InGameConnectionLostPopup : PopupSingleton<InGameConnectionLostPopup>
{
	public GameObject Switch;
	public GameObject Main;

	private bool isTween;
	private System.Action onCloseHandler;

	protected InGameConnectionLostPopup() { }

	public void ShowPopup(System.Action onClose)
	{
		if (isTween)
			return;

		onCloseHandler = onClose;
		GameUtils.ShowPopupBlocker(true);
		isTween = true;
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

		if (POPUP_DEFINE.IsEmpty())
		{
			GameUtils.ShowPopupBlocker(false);
		}

		System.Action handler = onCloseHandler;
		onCloseHandler = null;
		if (handler != null)
			handler();
	}
}
