using UnityEngine;

/// <summary>
/// Trophy contest invitation (id 48), queued once a day when the player clears the last level of
/// a stage. Its view, UITrophyContest, forwards the close and go buttons here; go opens the
/// trophy ranking.
/// </summary>
public class TrophyContestPopup : PopupSingleton<TrophyContestPopup>
{
	public GameObject Switch;
	public GameObject Main;
	public UITrophyContest uiTrophyContest;

	private bool isTween;
	private bool openRanking;

	protected TrophyContestPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		openRanking = false;
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = 48;
		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
	}

	public void OnGo()
	{
		if (isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		openRanking = true;
		OnClose();
	}

	public void OnClose()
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
		if (openRanking)
		{
			openRanking = false;
			POPUP_DEFINE.Add(12);
		}
		if (POPUP_DEFINE.IsEmpty())
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
	}
}
