using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Start popup of a treasure map level (id 51): the player's current treasure level, with the
/// levels already cleared checked. Play starts that level through the loading popup; in game (after
/// a treasure level) it restarts from there, and closing goes back to the lobby.
/// </summary>
public class TreasureBoxLevelInfoPopup : PopupSingleton<TreasureBoxLevelInfoPopup>
{
	public GameObject Switch;
	public GameObject Main;
	public Text txtLevel;
	// One check per treasure level, in order.
	public GameObject[] clearChecks;

	private bool isTween;
	private bool isPlay;
	private int level;

	public bool IsTweening { get { return isTween; } }

	protected TreasureBoxLevelInfoPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		level = Mathf.Clamp(Singleton<NetworkManager>.Instance.userInfo.game_level_tbox, 1, GameConstant.TREASURE_LAST_LEVEL);
		txtLevel.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Level_Info"), level);
		for (int i = 0; i < clearChecks.Length; i++)
			clearChecks[i].SetActive(i < level - 1);

		isPlay = false;
		GameUtils.ShowPopupBlocker(true);
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP__TREASURE_LEVEL_INFO;
		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
	}

	public void OnClickPlay()
	{
		if (isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		isPlay = true;
		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	/// <summary>
	/// In game, closing leaves the treasure level for the lobby.
	/// </summary>
	public void Close()
	{
		if (isTween)
			return;

		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
		if (!GameUtils.IsLobbyScene())
			PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, true);
	}

	void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;

		if (!isPlay)
		{
			if (POPUP_DEFINE.IsEmpty())
				GameUtils.ShowPopupBlocker(false);
			return;
		}

		isPlay = false;
		GameGlobalData.isTreauseLevel = true;
		GameGlobalData.isChampLeagueLevel = false;
		GameGlobalData.NowPlayTreasureLevel = level;
		GameGlobalData.use3Moves = GameGlobalData.useUFO = GameGlobalData.useTurtles = false;
		if (GameUtils.IsLobbyScene())
			PopupSingleton<LoadingPopup>.Instance.ShowPopup(true, false, false);
		else
			PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(true, true, false);
	}
}
