/*
 * Plain holder for a season reward as ChampManager.SetRewardData fills it: the player's rank and
 * points, two reward item ids with their amounts, and the season winner, which may be null.
 */
using UnityEngine;

namespace ChampLeague
{
    [System.Serializable]
    public class RewardInfo
    {
        public int rank;
        public int score;

        public int reward_1_iid;
        public int reward_1_value;
        public int reward_2_iid;
        public int reward_2_value;

        public RankInfo winnerInfo = null;
    }
}
