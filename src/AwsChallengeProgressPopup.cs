using System;
using UniRx;
using UnityEngine;

/// <summary>
/// Progress of the gift-card challenge (id 80, from the lobby challenge button): cleared levels
/// against the two level goals (new members only) and cleared treasure levels against the treasure
/// goal. A row's Go button closes the popup and takes the player to that goal's map.
/// </summary>
public class AwsChallengeProgressPopup : PopupSingleton<AwsChallengeProgressPopup>
{
	public GameObject Switch;
	[SerializeField] UIAwsChallengeProgress ui;

	private bool isTween;
	private IDisposable remainTimeSubscription;
	private Action onClosedAction;

	protected AwsChallengeProgressPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		AWSChallengeInfo info = GameGlobalData.awsChallengeInfo;
		AWSChallengeRemainInfo remain = GameGlobalData.awsChallengeReamin;
		UserInfo_Jons user = Singleton<NetworkManager>.Instance.userInfo;
		bool isNewMember = info.is_new_member == 1;

		// game_level is the next level to play, so the cleared count is one less.
		SetRow(ui.rowLv30, isNewMember, user.game_level - 1, GameGlobalData.aws_levelClearGoal_50, info.is_reward_level30.Value, remain.level30_remain.Value, false);
		SetRow(ui.rowLv100, isNewMember, user.game_level - 1, GameGlobalData.aws_levelClearGoal_150, info.is_reward_level100.Value, remain.level100_remain.Value, false);
		SetRow(ui.rowTreasure, true, user.game_level_tbox - 1, GameGlobalData.aws_treasureClearGoal_5, info.is_reward_treasurehunt.Value, remain.treasurehunt_remain.Value, true);

		ui.uiBtnOK.onClick.RemoveAllListeners();
		ui.uiBtnOK.onClick.AddListener(Close);

		remainTimeSubscription = info.remain_time.Subscribe(sec => ui.SetRemainTime(GameUtils.SecToDHMS(Mathf.Max(0, sec))));

		onClosedAction = null;
		GameUtils.ShowPopupBlocker(true);
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = 80;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	private void SetRow(UIAwsChallengeProgressRow row, bool isActive, int cleared, int goal, int rewarded, int remainCount, bool isTreasure)
	{
		row.SetActiveRow(isActive);
		if (!isActive)
			return;

		cleared = Mathf.Clamp(cleared, 0, goal);
		row.SetActiveSliderValue((float)cleared / goal);
		row.SetProgressText(string.Format("{0}/{1}", cleared, goal));
		row.SetActiveRewardIcon(rewarded == 1);
		row.SetSoldOut(rewarded != 1 && remainCount <= 0);
		if (rewarded == 1)
			row.SetActiveGoButton(false);

		row.ButtonGo.onClick.RemoveAllListeners();
		row.ButtonGo.onClick.AddListener(() => OnClickGo(isTreasure));
	}

	private void OnClickGo(bool isTreasure)
	{
		if (isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		// Runs after the close, so the lobby sees no popup open when it queues the next one.
		onClosedAction = () =>
		{
			if (isTreasure != GameGlobalData.isTreasureMap)
			{
				Singleton<Lobby>.Instance.CilckTreasureBoxButton();
			}
			else if (!isTreasure)
			{
				Singleton<Lobby>.Instance.GameStart(Mathf.Min(Singleton<NetworkManager>.Instance.userInfo.game_level, GameGlobalData.GameMaxLevel));
			}
		};
		Close();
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

		if (remainTimeSubscription != null)
		{
			remainTimeSubscription.Dispose();
			remainTimeSubscription = null;
		}

		if (POPUP_DEFINE.IsEmpty())
		{
			GameUtils.ShowPopupBlocker(false);
		}

		Action action = onClosedAction;
		onClosedAction = null;
		if (action != null)
			action();
	}
}
