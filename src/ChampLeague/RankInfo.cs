/*
 * One ranking row, also used for season winners and previous-season entries, ordered so that
 * List.Sort puts the highest league points first.
 */
using System;
using UnityEngine;

namespace ChampLeague
{
    [Serializable]
    public class RankInfo : IComparable<RankInfo>
    {
        public int mem_seq;
        public string ca_uid;
        public string fb_uid;
        public string fname;
        public int league_level;
        public int league_point;

        /// <summary>
        /// A null other compares as smaller, so null entries sort to the front.
        /// </summary>
        public int CompareTo(RankInfo rankInfo)
        {
            if (rankInfo == null) return 1;
            //점수가 같으면 멤버 시퀀스로 비교
            if (this.league_point == rankInfo.league_point)
                return this.mem_seq.CompareTo(rankInfo.mem_seq);

            // Negated so that higher points come first: 500 against 300 gives -1; on a tie at 400,
            // mem_seq decides, so 7 comes before 12.
            return -this.league_point.CompareTo(rankInfo.league_point);
        }
    }
}
