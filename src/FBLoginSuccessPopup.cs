/*
 * Shows and closes the Facebook-connected notice, setting POPUP_STATE to 22 while it is open.
 * isTween makes Show and Close calls do nothing while a tween runs.
 */
using UnityEngine;

/// <summary>
/// Confirms the Facebook connection (id 22), queued by the lobby after the login reload.
/// </summary>
public class FBLoginSuccessPopup : PopupSingleton<FBLoginSuccessPopup>
{
	public GameObject Switch;
	public GameObject Main;

	private bool isTween;

	protected FBLoginSuccessPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = 22;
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

		// The lobby's blocker stays on while POPUP_DEFINE still holds a queued popup.
		if (POPUP_DEFINE.IsEmpty())
		{
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
		}
	}
}
