using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In game, after clearing a treasure level that gives a reward (the 5th and 10th): shows what the
/// level gave, from the game result (paid on closing) or else from the map's reward table. Closing it
/// goes back to the lobby, as closing the clear popup would.
/// </summary>
public class TreasureRewardPopup : PopupSingleton<TreasureRewardPopup>
{
	public GameObject Switch;
	public GameObject Main;
	public List<UIImageTextPair> rewardSlots;

	private bool isTween;
	// What the server gave, the player's once the popup closes.
	private List<TreasureRewardsInfo> given;

	protected TreasureRewardPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		List<TreasureRewardsInfo> rewards = new List<TreasureRewardsInfo>();
		TreasureResult_Json result = Singleton<NetworkManager>.Instance.treasureResult;
		if (result != null && result.rewardInfo != null && result.rewardInfo.Count > 0)
		{
			rewards.AddRange(result.rewardInfo);
			given = result.rewardInfo;
		}
		else if (Singleton<NetworkManager>.Instance.tBoxRewardList != null)
			rewards.AddRange(Singleton<NetworkManager>.Instance.tBoxRewardList.FindAll(r => r.gid == GameGlobalData.NowPlayTreasureLevel));

		for (int i = 0; i < rewardSlots.Count; i++)
		{
			bool show = i < rewards.Count;
			rewardSlots[i].gameObject.SetActive(show);
			if (show)
				rewardSlots[i].Init(GameUtils.GetItemIcon(rewards[i].reward_1), GameUtils.RewardCountToString(rewards[i].reward_1_num));
		}

		GameUtils.ShowPopupBlocker(true);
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

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);
		// Coins (9) go to the coin count, the rest to the items.
		foreach (TreasureRewardsInfo reward in given ?? new List<TreasureRewardsInfo>())
		{
			if (reward.reward_1 == 9)
				Singleton<NetworkManager>.Instance.userInfo.coin += reward.reward_1_num;
			else
				GameUtils.EarnItemByIID(reward.reward_1, reward.reward_1_num);
		}
		given = null;
		PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, true);
	}
}
