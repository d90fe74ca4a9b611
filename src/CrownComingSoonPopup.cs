/*
 * Shows and hides a static coming-soon popup through PopupTween, and isTween blocks ShowPopup and
 * Close until the running animation's callback clears it. Opening turns on the lobby PopupBlocker
 * and sets POPUP_STATE. TweenCompClose resets POPUP_STATE to 0 and releases the blocker only when
 * POPUP_DEFINE is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrownComingSoonPopup : PopupSingleton<CrownComingSoonPopup>
{
	public GameObject Switch;
	public GameObject Main = null;

	private bool isTween = false;

	protected CrownComingSoonPopup() { }

	private void InitPopup()
	{

	}

	public void ShowPopup()
	{
		if(isTween)	return;
		Debug.Log("[Ppopup] CrownComingSoonPopup::ShowPopup");
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = 86;
		InitPopup();
		isTween = true;

		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	public void TweenComp()
	{
		isTween = false;
	}

	public void Close()
	{
		if(isTween)	return;
		isTween = true;

		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	public void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		if(POPUP_DEFINE.IsEmpty())
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
	}
}
