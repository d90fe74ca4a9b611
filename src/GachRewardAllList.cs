using System;
using System.Collections.Generic;

/// <summary>
/// Reply element of set_gacha: timer, sale and paid-count state plus the items won.
/// </summary>
[Serializable]
public class GachRewardAllList
{
	public int gacha_remain_time;
	public int sale_pay_gacha;
	public int paid_gacha_count;
	public List<GachRewardList> reward;
}
