using System;

/// <summary>
/// One item won from a gacha draw.
/// </summary>
[Serializable]
public class GachRewardList
{
	public int mid;
	public int reward_id;
	public int reward_num;
}
