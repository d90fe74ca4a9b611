using UnityEngine;

/// <summary>
/// The old in-game coin shop. Nothing opens it any more; PopupManager still closes it for id 3, so
/// closing does nothing unless it is showing.
/// </summary>
public class InGameCoinShopPopup : PopupSingleton<InGameCoinShopPopup>
{
	public GameObject Switch;
	public GameObject Main;

	private bool isTween;

	protected InGameCoinShopPopup() { }

	public void Close()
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
		POPUP_DEFINE.POPUP_STATE = 0;

		if (POPUP_DEFINE.IsEmpty())
		{
			GameUtils.ShowPopupBlocker(false);
		}
	}
}
