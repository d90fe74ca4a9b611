using System;
using System.Collections.Generic;
using UniRx;

/// <summary>
/// One-clear (one-try) event: a hat step (0..3) earned by clearing levels in one try, its step
/// rewards, the seconds left of the event and the level it unlocks at. The countdown runs on
/// LifeManager's tick from the first UpdateValues on; OnEventFinish fires when it reaches 0.
/// </summary>
public class OneClearBoosterInfo : BaseInfo
{
	public ReactiveProperty<int> step = new ReactiveProperty<int>(0);
	public ReactiveProperty<int> remainTime = new ReactiveProperty<int>(0);
	public ReactiveProperty<int> startLevel = new ReactiveProperty<int>(0);
	public List<OneClearBoosterRewardInfo> rewardInfo = new List<OneClearBoosterRewardInfo>();
	public StepUpInfo stepUp = new StepUpInfo();
	/// <summary>
	/// Step the player had when the last level was failed, for the hat-fall effect; 0 = none.
	/// </summary>
	public int boosterFailedStep = 0;
	public Action OnEventFinish;

	public bool IsAvailable
	{
		get { return IsEventOn() && !IsLocked(); }
	}

	public bool IsEventOn()
	{
		return initalized.Value && remainTime.Value > 0;
	}

	public bool IsLocked()
	{
		return Singleton<NetworkManager>.Instance.userInfo == null
			|| Singleton<NetworkManager>.Instance.userInfo.game_level < startLevel.Value;
	}

	/// <summary>
	/// Whether the level being played counts for the event.
	/// </summary>
	public bool IsVaildLevel()
	{
		return GameGlobalData.NowPlayLevel >= startLevel.Value;
	}

	/// <summary>
	/// reward_ids and reward_values are comma-separated and pair up by position.
	/// </summary>
	public void UpdateRewards(ref List<OneClearStepReward_Json> listJson)
	{
		rewardInfo.Clear();
		if (listJson == null)
		{
			return;
		}

		foreach (OneClearStepReward_Json json in listJson)
		{
			OneClearBoosterRewardInfo info = new OneClearBoosterRewardInfo();
			info.step = json.step;
			ParseInts(json.reward_ids, info.listID);
			ParseInts(json.reward_values, info.listCount);
			rewardInfo.Add(info);
		}
	}

	/// <summary>
	/// A step higher than the one held before raises the step-up flags for the lobby and the info
	/// popup; they are lowered by whoever shows them.
	/// </summary>
	public void UpdateValues(ref OneClearInfo_Json json)
	{
		int prevStep = step.Value;
		step.Value = json != null ? json.oneClearStep : 0;
		remainTime.Value = json != null ? json.oneClearReainTime : 0;

		if (initalized.Value && step.Value > prevStep)
		{
			stepUp.Toggle(true);
		}

		if (!initalized.Value)
		{
			Singleton<LifeManager>.Instance.OnTicking += OnTick;
			initalized.Value = true;
		}
	}

	void OnTick(int sec)
	{
		if (remainTime.Value <= 0)
		{
			return;
		}

		remainTime.Value = Math.Max(0, remainTime.Value - sec);
		if (remainTime.Value == 0)
		{
			step.Value = 0;
			if (OnEventFinish != null)
			{
				OnEventFinish();
			}
		}
	}

	static void ParseInts(string text, List<int> list)
	{
		list.Clear();
		foreach (string part in (text ?? string.Empty).Split(','))
		{
			int value;
			if (int.TryParse(part, out value))
			{
				list.Add(value);
			}
		}
	}
}
