using System;
using UnityEngine;

/// <summary>
/// Notice that the league's goal was lowered (before the league start popup, id 33); closing it
/// (also by back, as id 91) runs the callback given to ShowPopup, which opens the start popup.
/// </summary>
public class LeagueNoticePopup : PopupSingleton<LeagueNoticePopup>
{
	public GameObject Switch;
	public GameObject Main;

	private bool isTween;
	private Action onClosed;

	protected LeagueNoticePopup() { }

	public void ShowPopup(Action onClose)
	{
		if (isTween)
			return;

		onClosed = onClose;
		GameGlobalData.league_reduce_target = false;
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = 91;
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
		POPUP_DEFINE.POPUP_STATE = 0;
		Action next = onClosed;
		onClosed = null;
		if (next != null)
			next();
		else if (POPUP_DEFINE.IsEmpty())
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
	}
}
