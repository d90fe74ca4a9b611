/*
 * Shows the champion league's remaining time and, on close, moves the player to the next league
 * step. InitPopup fills in the time once and subscribes SetReaminTime to the league's time-change
 * event; TweenCompClose unsubscribes it, so each show should be paired with a completed close.
 * champManager is set only in InitPopup, so OnClickContinue and TweenCompClose depend on ShowPopup
 * having run first.
 */
using UnityEngine;
using UnityEngine.UI;
using ChampLeague;

public class CrownInfoPopup : PopupSingleton<CrownInfoPopup>
{
	public GameObject Switch;
	public GameObject Main = null;

	private bool isTween = false;
	[SerializeField] Text txtRemainTime;

	private ChampManager champManager;

	protected CrownInfoPopup() { }

	private void InitPopup()
	{
		champManager = Singleton<MetaContentsManager>.Instance.champLeagueManager;
		SetReaminTime(champManager.LeagueData.LeagueInfo.RemainTime);
		champManager.LeagueData.LeagueInfo.OnReaminTimeChange += SetReaminTime;
	}

	public void SetReaminTime(int sec)
	{
		if (txtRemainTime == null) return;
		// A positive count is shown through SecToDHMS. Zero or a negative value updates the font
		// for the current locale and shows the localized league-over text instead.
		if (sec > 0)
		{
			txtRemainTime.text = GameUtils.SecToDHMS(sec);
		}
		else
		{
			Singleton<LocaleManager>.Instance.UpdateFont(txtRemainTime);
			txtRemainTime.text = Singleton<LocaleManager>.Instance.GetStr("Popup_Title_League_Over");
		}
	}

	public void ShowPopup()
	{
		if(isTween) return;
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = 87;
		InitPopup();
		isTween = true;

		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	public void TweenComp()
	{
		isTween = false;
	}

	public void OnClickContinue()
	{
		// Only a player who is outside the league and has not cleared every level gets
		// NowPlayLevel set to the normal game level and 1 added to POPUP_DEFINE.
		if (!champManager.IsPlayerJoinedLeague() && !champManager.IsUserClearAllLevel())
		{
			GameGlobalData.NowPlayLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
			GameGlobalData.isChampLeagueLevel = false;
			POPUP_DEFINE.Add(1);
		}

		Close();
	}

	public void Close()
	{
		if(isTween)	return;
		isTween = true;

		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	public void TweenCompClose()
	{
		champManager.LeagueData.LeagueInfo.OnReaminTimeChange -= SetReaminTime;
		isTween = false;
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		if(POPUP_DEFINE.IsEmpty())
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
		// JoinLeagueNow is reset before OnInfoPopupCloseAfterJoin runs, so the after-join step
		// fires once. Otherwise, a player who has joined gets the join effect.
		if (champManager.JoinLeagueNow)
		{
			champManager.JoinLeagueNow = false;
			champManager.OnInfoPopupCloseAfterJoin();
		}
		else if (champManager.IsPlayerJoinedLeague())
		{
			champManager.ShowJoinFX();
		}
	}
}
