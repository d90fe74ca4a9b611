using System;
using System.Collections.Generic;

/// <summary>
/// Reply element of get_tbox_info: the treasure map levels, rewards, time left and map id.
/// </summary>
[Serializable]
public class TreasureCheckInfo
{
	public List<tBoxGameInfo_Json> tboxGameRankList;
	public List<tBoxSubGameInfo_Json> subTboxGameList;
	public int tboxRemainTime;
	public List<TreasureRewardsInfo> tboxRewardList;
	public int tboxID;
}
