using System;

/// <summary>
/// Rewards of one day of the 7-day comeback event: reward_N is an item id (0 = none), reward_N_num
/// its amount.
/// </summary>
[Serializable]
public class RewardInfo
{
	public int days;
	public int reward_1;
	public int reward_1_num;
	public int reward_2;
	public int reward_2_num;
	public int reward_3;
	public int reward_3_num;
	public int reward_4;
	public int reward_4_num;
	public int reward_5;
	public int reward_5_num;
	public int reward_6;
	public int reward_6_num;
	public int reward_7;
	public int reward_7_num;
}
