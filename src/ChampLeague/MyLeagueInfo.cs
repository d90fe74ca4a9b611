/*
 * Holds the player's own league state: whether they joined and which league level they are on.
 * Initialize sets both from a league check reply, SetLeagueJoinStatus and IncreaseLeagueLevel
 * change them locally, and LogStatus prints them against ChampManager's maximum level in dev
 * builds.
 */
using UnityEngine;

namespace ChampLeague
{
    [System.Serializable]
    public class MyLeagueInfo
    {
        int league_level;
        bool joined;
        public MyLeagueInfo()
        {
            league_level = 1;
            joined = false;
        }

        public void Initialize(ref NetworkManager.ChampCheckResult rawData)
        {
            // A null or empty league id means not joined, and the level falls back to 1 whatever
            // the reply says.
            if(string.IsNullOrEmpty(rawData.join_league_id))
            {
                joined = false;
                league_level = 1; //미참가시는 1
            }
            else
            {
                joined = true;
                // int.Parse throws if league_level is null or not a number, so a joined reply must
                // carry a numeric level.
                league_level = int.Parse(rawData.league_level);
            }
        }

        public bool IsJoinedLeague()
        {
            return joined;
        }

        public void SetLeagueJoinStatus(bool status)
        {
            joined = status;
        }

        public int LeagueLevel
        {
            get => league_level;
        }

        public void IncreaseLeagueLevel()
        {
            league_level++;
        }

        public void LogStatus()
        {
            if (!Singleton<Version_TP>.Instance.isDevVersion) return;

            Debug.LogFormat("[MyLeagueInfo] player Joined:{0} Level[{1}/{2}]", joined, league_level, Singleton<MetaContentsManager>.Instance.champLeagueManager.MaxChampLeagueLevel);
        }


    }
}
