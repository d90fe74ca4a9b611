using System;

/// <summary>
/// Item granted by claiming a costume: reward_1 is the item id, reward_1_num its amount (seconds for
/// the timed buffs).
/// </summary>
[Serializable]
public class CostumeReward
{
	public int iid;
	public int reward_1;
	public int reward_1_num;
}
