using System.Collections.Generic;

/// <summary>
/// Rewards of one daily-mission step.
/// </summary>
public class STMRewardInfo
{
	public int step;
	public List<RewardPair> rewards = new List<RewardPair>();
}
