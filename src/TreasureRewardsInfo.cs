using System;

/// <summary>
/// A treasure-map reward: reward_1 is the item id, reward_1_num its amount, gid the treasure level
/// that gives it.
/// </summary>
[Serializable]
public class TreasureRewardsInfo
{
	public int gid;
	public int reward_1;
	public int reward_1_num;
}
