using System;
using System.Collections.Generic;

/// <summary>
/// Result of a treasure level: the rewards it gave.
/// </summary>
[Serializable]
public class TreasureResult_Json
{
	public List<TreasureRewardsInfo> rewardInfo;
}
