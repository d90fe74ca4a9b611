using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The treasure map's rewards (id 55). showIndex picks the page: 0 while the map is still being
/// played, 1 once its last level is passed. Each reward slot shows the item and amount that a
/// treasure level gives.
/// </summary>
public class TreasureRewardInfoPopup : PopupSingleton<TreasureRewardInfoPopup>
{
	public GameObject Switch;
	public GameObject Main;
	public GameObject[] pages;
	public List<UIImageTextPair> rewardSlots;
	public int showIndex;

	private bool isTween;

	protected TreasureRewardInfoPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		for (int i = 0; i < pages.Length; i++)
			pages[i].SetActive(i == showIndex);

		List<TreasureRewardsInfo> rewards = Singleton<NetworkManager>.Instance.tBoxRewardList;
		for (int i = 0; i < rewardSlots.Count; i++)
		{
			bool show = rewards != null && i < rewards.Count;
			rewardSlots[i].gameObject.SetActive(show);
			if (show)
				rewardSlots[i].Init(GameUtils.GetItemIcon(rewards[i].reward_1), GameUtils.RewardCountToString(rewards[i].reward_1_num));
		}

		GameUtils.ShowPopupBlocker(true);
		POPUP_DEFINE.POPUP_STATE = 55;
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
			GameUtils.ShowPopupBlocker(false);
	}
}
