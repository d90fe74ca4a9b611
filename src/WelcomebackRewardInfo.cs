using System;
using System.Collections.Generic;

/// <summary>
/// Result of get_dormant_info: the current comeback day, whether its reward can be claimed (1), the
/// seconds until the next day, and the rewards per day.
/// </summary>
[Serializable]
public class WelcomebackRewardInfo
{
	public int days_num;
	public int can_receive;
	public int remain_time;
	public List<RewardInfo> rewardInfo;
}
