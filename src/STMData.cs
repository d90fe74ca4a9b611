/*
 * Holds a remaining time, starting at 0, plus a list of ids, a list of rewarded ids and a list of
 * reward info, each created empty.
 */
using System.Collections.Generic;

public class STMData
{
    public int remainTime;
    public List<int> listGID = new List<int>();
    public List<int> ListRewardedGID = new List<int>();
    public List<STMRewardInfo> listRewardInfo = new List<STMRewardInfo>();

    public STMData()
    {
        remainTime = 0;
    }
}
