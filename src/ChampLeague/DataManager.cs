/*
 * Holds the champ league data that ChampManager shares: league timing, the player's join state and
 * level, the current and previous-season rankings, and the player's rank history. UpdateRank
 * rebuilds the current ranking from JSON rows, sorts it by RankInfo's ordering and works out the
 * player's rank, then raises OnPlayerRankChange and OnRankingUpdated for listeners. The top-ranker
 * and league-point helpers read the sorted list, so they reflect the last UpdateRank or
 * SortRanking.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChampLeague
{
    public class DataManager
    {
        /// <summary>
        /// The rank given to a player who has no entry in the ranking list.
        /// </summary>
        static readonly int LOWEST_RANK = 20;
        static readonly int INVAILD_VALUE = -1;
        LeagueInfo info = new LeagueInfo();
        MyLeagueInfo myInfo = new MyLeagueInfo();

        List<RankInfo> listRanking = new List<RankInfo>();
        public List<RankInfo> PrevRankingList = new List<RankInfo>();
        /// <summary>
        /// Exposed through RewardTable; nothing in this class fills it.
        /// </summary>
        List<LeagueRewardInfo_Json> listLeagueRewardTable = new List<LeagueRewardInfo_Json>();

        int playerRank = LOWEST_RANK;
        /// <summary>
        /// Stays -1 until the first rank improvement is seen; after that it holds the rank from
        /// before the latest improvement.
        /// </summary>
        int previousPlayerRank = INVAILD_VALUE;
        /// <summary>
        /// Set only by the second and later improvements, and cleared only by ClearRankUp.
        /// </summary>
        bool isRankUp = false;

        public System.Action<int> OnPlayerRankChange = null;
        public System.Action OnRankingUpdated = null;

        public DataManager()
        { }

        public LeagueInfo LeagueInfo
        {
            get => info;
        }

        public MyLeagueInfo MyInfo
        {
            get => myInfo;
        }

        public List<RankInfo> RankingList
        {
            get => listRanking;
        }

        public List<LeagueRewardInfo_Json> RewardTable
        {
            get => listLeagueRewardTable;
        }

        public int PlayerRank
        {
            get => playerRank;
        }

        public int PreviousPlayerRank
        {
            get => previousPlayerRank;
        }

        public bool IsRankUp
        {
            get => isRankUp;
        }

        public void ClearRankUp()
        {
            isRankUp = false;
        }

        public void UpdateRank(ref List<JSONObject> rankList)
        {
            Debug.LogFormat("[RANK] UpdateRank");
            listRanking.Clear();

            // The old rank is captured before the rebuild; the player drops back to LOWEST_RANK
            // unless found in the new list.
            int prevRank = playerRank;
            playerRank = LOWEST_RANK;

            for (int i = 0; i < rankList.Count; i++)
            {
                RankInfo info = JsonUtility.FromJson<RankInfo>(rankList[i].ToString());
                // Rows that give null are skipped, so positions and ranks count only the rows that
                // parsed.
                if (info == null) continue;

                listRanking.Add(info);
            }

            SortRanking();

            // FindIndex gives -1 when the player is absent; playerRank then stays at the lowest rank.
            int playerIndex = listRanking.FindIndex(info => info.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid);
            if (playerIndex >= 0) playerRank = playerIndex + 1;

            if (prevRank != playerRank && OnPlayerRankChange != null)
            {
                Debug.LogFormat("[RANK] OnPlayerRankChange : {0} => {1}", prevRank, playerRank);
                OnPlayerRankChange(playerRank);
            }

            // Rank numbers shrink as the player climbs. Example: a first update from 20 to 5 only
            // records 20 as the previous rank; a later update from 5 to 3 stores 5 and sets
            // isRankUp.
            if (prevRank > playerRank)
            {
                if (previousPlayerRank == INVAILD_VALUE)
                {
                    previousPlayerRank = prevRank;
                }
                else
                {
                    Debug.LogFormat("[RANK] Player Rankup : {0} => {1}", prevRank, playerRank);
                    previousPlayerRank = prevRank;
                    isRankUp = true;
                }
            }

            if (OnRankingUpdated != null)
            {
                Debug.LogFormat("[RANK] OnRankingUpdated");

                OnRankingUpdated();
            }
        }

        public string TopRankerFBUID
        {
            get
            {
                if (listRanking.Count == 0) return string.Empty;

                return listRanking[0].fb_uid;
            }
        }

        public string TopRankerName
        {
            get
            {
                if (listRanking.Count == 0) return string.Empty;

                RankInfo ranker = listRanking[0];

                if (string.IsNullOrEmpty(ranker.fb_uid))
                {
                    return string.Format("toy{0}", ranker.ca_uid);
                }

                return ranker.fname;
            }
        }

        public void AddMyLeaugePoint(int point)
        {
            RankInfo rankInfo = listRanking.Find(rank => rank.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid);

            if (rankInfo != null)
            {
                // Adds to the local entry without re-sorting, so the order and PlayerRank change
                // only on the next SortRanking or UpdateRank.
                rankInfo.league_point += point;
            }
            else
            {
                Debug.Log("[Champleague] Add my leaguePoint failed - can't find my rank info");
            }
        }

        public int MyLeaguePoint()
        {
            RankInfo rankInfo = listRanking.Find(rank => rank.ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid);

            // Returns 0 when the player has no entry.
            if (rankInfo == null) return 0;

            return rankInfo.league_point;
        }

        public void SortRanking()
        {
            listRanking.Sort();
        }

        //====================================================
        // Log
        public void LogRanking()
        {
            if (!Singleton<Version_TP>.Instance.isDevVersion) return;

            for (int i = 0; i < listRanking.Count; i++)
            {
                Debug.LogFormat("[ChampRanking] rank:{0}  ca_uid:{1} league_point:{2}", i + 1, listRanking[i].ca_uid, listRanking[i].league_point);
            }
        }
    }
}
