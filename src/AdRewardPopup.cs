using UnityEngine;

/// <summary>
/// Shows what a finished reward video gave. The reward is granted by the caller before id 43 is
/// queued; reward picks which reward object is shown.
/// </summary>
public class AdRewardPopup : PopupSingleton<AdRewardPopup>
{
	public enum RewardType
	{
		HEART = 0,
		ROCKET,
	}

	public GameObject Switch;
	public GameObject Main;
	// One object per RewardType, in enum order.
	public GameObject[] rewardObjects;

	public RewardType reward = RewardType.HEART;

	private bool isTween;

	protected AdRewardPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		for (int i = 0; i < rewardObjects.Length; i++)
		{
			rewardObjects[i].SetActive(i == (int)reward);
		}

		GameUtils.ShowPopupBlocker(true);
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = 43;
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
		{
			GameUtils.ShowPopupBlocker(false);
		}
	}
}
