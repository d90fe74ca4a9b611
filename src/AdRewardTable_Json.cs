using System;

/// <summary>
/// Rewarded-ad booster table from game init: type 0 = continue after fail, 1 = in-game booster.
/// reward_ids and reward_rates are comma-separated and pair up by position, e.g. "0,1,2" and
/// "50,30,20".
/// </summary>
[Serializable]
public class AdRewardTable_Json
{
	public int type;
	public string reward_ids;
	public string reward_rates;
}
