/*
 * Opening turns on the lobby blocker, records the popup as the shown one and tweens it in. Closing
 * tweens it out, clears that record and drops the blocker only if POPUP_DEFINE.IsEmpty().
 */
using UnityEngine;

/// <summary>
/// Tells the player the treasure map's time is over (id 58); OK closes it.
/// </summary>
public class TreasureEndPopup : PopupSingleton<TreasureEndPopup>
{
	public GameObject Switch;
	public GameObject Main;

	private bool isTween;

	protected TreasureEndPopup() { }

	public void ShowPopup()
	{
		// Calls made during either the show or the close tween are ignored. The tween callbacks
		// clear isTween.
		if (isTween)
			return;

		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = 58;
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
		if (POPUP_DEFINE.IsEmpty())
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
	}
}
