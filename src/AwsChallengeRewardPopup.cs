using UnityEngine;

/// <summary>
/// Offers the gift card of a reached challenge goal (id 81). Info is the reward the server returned
/// for that goal; accepting opens its notification page and marks the goal as rewarded.
/// </summary>
public class AwsChallengeRewardPopup : PopupSingleton<AwsChallengeRewardPopup>
{
	public GameObject Switch;
	[SerializeField] UIAwsChallengeReward ui;

	// Gift card value of each goal (level 50, level 150, treasure 5), set on the prefab.
	[SerializeField] int[] rewardPrices = new int[3];

	[Header("STRING_ID")]
	[SerializeField] string strID_Desc;

	public NetworkManager.ResultAmazonRewardInfo Info;

	private bool isTween;
	private int moment;

	protected AwsChallengeRewardPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		moment = GetReachedMoment();
		// Without a reward from the server, or with no goal left to reward, there is nothing to offer.
		if (Info == null || moment < 0)
		{
			GameGlobalData.NeedToRewardPopup = false;
			return;
		}

		int[] goals = { GameGlobalData.aws_levelClearGoal_50, GameGlobalData.aws_levelClearGoal_150, GameGlobalData.aws_treasureClearGoal_5 };
		ui.SetRewardInfo(goals[moment], rewardPrices[moment], Singleton<LocaleManager>.Instance.GetStr(strID_Desc));
		ui.uiBtnEarnReward.onClick.RemoveAllListeners();
		ui.uiBtnEarnReward.onClick.AddListener(OnClickEarnReward);

		GameUtils.ShowPopupBlocker(true);
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = 81;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	/// <summary>
	/// Same order as the lobby check: level goals first (new members only), then treasure; -1 when
	/// no reached goal is still unrewarded.
	/// </summary>
	private int GetReachedMoment()
	{
		AWSChallengeInfo info = GameGlobalData.awsChallengeInfo;
		int level = Singleton<NetworkManager>.Instance.userInfo.game_level;
		int tLevel = Singleton<NetworkManager>.Instance.userInfo.game_level_tbox;
		// As in the lobby check, a just-cleared level is not yet counted in the user info.
		if (GameGlobalData.isClearLevel)
			level += 1;
		if (GameGlobalData.isClearLevelTbox)
			tLevel += 1;

		if (info.is_new_member == 1)
		{
			if (info.is_reward_level30.Value != 1 && level > GameGlobalData.aws_levelClearGoal_50)
				return 0;
			if (info.is_reward_level100.Value != 1 && level > GameGlobalData.aws_levelClearGoal_150)
				return 1;
		}
		if (info.is_reward_treasurehunt.Value != 1 && tLevel > GameGlobalData.aws_treasureClearGoal_5)
			return 2;

		return -1;
	}

	private void OnClickEarnReward()
	{
		if (isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		if (!string.IsNullOrEmpty(Info.reward_notification_url))
		{
			Application.OpenURL(Info.reward_notification_url);
		}

		AWSChallengeInfo info = GameGlobalData.awsChallengeInfo;
		if (moment == 0)
			info.is_reward_level30.Value = 1;
		else if (moment == 1)
			info.is_reward_level100.Value = 1;
		else
			info.is_reward_treasurehunt.Value = 1;

		Info = null;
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
		GameGlobalData.NeedToRewardPopup = false;
		POPUP_DEFINE.POPUP_STATE = 0;

		if (POPUP_DEFINE.IsEmpty())
		{
			GameUtils.ShowPopupBlocker(false);
		}
	}
}
