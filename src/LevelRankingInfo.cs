/*
 * Holds friend ranking lists per level, indexed by level minus one, and serves the local player's
 * entry, star totals and sorted leaderboards. The constructor pads the passed list up to the
 * current level. CheckAndAddRankData inserts a default entry for the player when none exists.
 * SetFriendList fetches a level's ranking from the server when it has no data and the game is
 * online. It then pads the list with generated rankers, parses the scores and sorts them before
 * handing the list to the stored callback. Only one callback is held at a time, so a later
 * SetFriendList replaces a pending one.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class LevelRankingInfo
{
    private List<GameRankList> rankingList;
    private Action<List<GameRank_Json>> onCompleteEvent;
    public LevelRankingInfo(List<GameRankList> list, int nCurrentLevel)
    {
        // The loop runs from the current count and builds one empty entry per missing level up to
        // nCurrentLevel.
        for (int i = list.Count; i < nCurrentLevel; ++i)
        {
            GameRankList newList = new GameRankList();
            // gid is one-based, so index 0 holds level 1. With 2 existing entries and
            // nCurrentLevel 5, entries with gids 3, 4 and 5 are added.
            newList.gid = i + 1;
            newList.ranking = new List<GameRank_Json>(8);
            list.Add(newList);
        }

        if (list == null)
        {
            Debug.LogError("LevelRankingInfo init list is null");
            return;
        }
        else
        {
            rankingList = list;
        }
    }

    public GameRank_Json GetLevelRankingData(int nIdx)
    {
        // Returns null when the index is past the end or the level has no ranking list. Otherwise
        // it returns the entry whose ca_uid matches GameDataManager.MyCAUID, or null if there is
        // none.
        if(rankingList.Count <= nIdx || rankingList[nIdx].ranking == null) 
        {
            return null;
        }

        return rankingList[nIdx].ranking.Find((GameRank_Json item) =>
        {
            return item.ca_uid.Equals(GameDataManager.MyCAUID);
        });
    }

    //★갯수 
    public void GetStarCount(out int bronzeCount, out int silverCount, out int goldCount)
    {
        bronzeCount = 0;
        silverCount = 0;
        goldCount = 0;

        int starPoint;

        foreach (GameRankList rank in rankingList)
        {
            // Only levels up to the player's game_level are counted, and a star point outside 1 to
            // 3 adds nothing.
            if (rank.gid <= GameDataManager.GameData.userInfo.game_level)
            {
                starPoint = Singleton<GameDataManager>.Instance.GetStarPoint(rank.gid);
                              
                if (starPoint == 1) bronzeCount++;
                if (starPoint == 2) silverCount++;
                if (starPoint == 3) goldCount++;
            }
        }
    }


    //데이터 없으면 기본 데이터 생성 
    public GameRank_Json CheckAndAddRankData(int nIdx, int nScore, int nStarPoint)
    {
        GameRank_Json data = GetLevelRankingData(nIdx);

        if (data == null)
        {
            // A new slot is appended only when nIdx is exactly the next free index; the list is
            // not grown any further here.
            if (rankingList.Count == nIdx)
            {
                AddLevelRanking(nIdx);
            }

            UserInfo_Jons userInfo = GameDataManager.GameData.userInfo;
            
            data = new GameRank_Json();
            data.ca_uid = userInfo.ca_uid;
            data.best_score = nScore.ToString();
            data.nBestScore = nScore;
            data.fb_uid = userInfo.fb_uid;
            data.star_point = nStarPoint;
          
            // The player's entry is added to the level's ranking list, which is created when missing.
            if (rankingList[nIdx].ranking == null)
                rankingList[nIdx].ranking = new List<GameRank_Json>();
            rankingList[nIdx].ranking.Add(data);
            
            //별포인트 로컬 데이터 추가 
            Singleton<GameDataManager>.Instance.ADdStarPointToList(nIdx, nStarPoint);
        }

        return data;
    }

    //클리어 했을 때만 호출되는 함수이므로.. 
    public GameRank_Json GetCurrentLevelRankingList()
    {
        // NowPlayLevel is one-based, so playing level 7 reads index 6.
        return GetLevelRankingData(GameGlobalData.NowPlayLevel - 1);
    }

    public GameRank_Json GetLevelRankingList(int nIdx)
    {
        return GetLevelRankingData(nIdx);
    }

    

    void AddLevelRanking(int nIdx)
    {
        rankingList.Add(new GameRankList());
        // Indexing with nIdx right after Add requires that the list held exactly nIdx entries
        // before the call.
        rankingList[nIdx].gid = nIdx + 1;
        rankingList[nIdx].ranking = new List<GameRank_Json>();
        Debug.Log("새로운 레벨 랭킹 추가");
    }

    public void ClearOnCompleteEvent()
    {
        onCompleteEvent = null;
    }


    public void SetFriendList(int level, Action<List<GameRank_Json>> onComplete)
    {
        this.onCompleteEvent = onComplete;

        // Level 1 maps to index 0. Any missing slots up to nIdx are appended first so the indexing
        // below stays in range.
        int nIdx = level - 1 ;

        if(rankingList.Count < nIdx + 1)
        {
            for (int i = rankingList.Count; i <= nIdx; ++i)
                AddLevelRanking(i);
        }

        if (rankingList[nIdx].IsRankingDataExist() == false && NetworkManager.IsOffLine == false)
        {
            // The server reply overwrites the slot and then goes through the same makeup step as
            // the local branch. The callback is cleared after one call, so it fires only once.
            Singleton<NetworkManager>.Instance.proxy.RequestLevelRankingData(level, (result, listFromServer) => {
                rankingList[nIdx].ranking = listFromServer;

                MakeUpFriendList(ref rankingList[nIdx].ranking, level);

                if (onCompleteEvent != null)
                {
                    onCompleteEvent(rankingList[nIdx].ranking);
                    ClearOnCompleteEvent();
                }

            });
        }
        else
        {
            MakeUpFriendList(ref rankingList[nIdx].ranking, level);

            if (onCompleteEvent != null)
            {
                onCompleteEvent(rankingList[nIdx].ranking);
                ClearOnCompleteEvent();
            }
        }

    }

    void MakeUpFriendList( ref List<GameRank_Json> friendList, int level)
    {

        if (friendList == null)
        {
            friendList = new List<GameRank_Json>();
        }

        // A list with fewer than three entries gets five generated rankers, so one real entry
        // becomes six.
        if (friendList.Count < 3)
        {
            AddDummyRankers(ref friendList, level);
        }

        for (int i = 0; i < friendList.Count; ++i)
        {
            // A null or empty best_score keeps the existing nBestScore, while a string that fails
            // to parse sets it to 0.
            if(!string.IsNullOrEmpty(friendList[i].best_score)) {
                int.TryParse(friendList[i].best_score, out friendList[i].nBestScore); 
            }
        }

        // Negating CompareTo sorts by nBestScore from highest to lowest.
        friendList.Sort((GameRank_Json x, GameRank_Json y) => {
            return  -x.nBestScore.CompareTo(y.nBestScore);
        });

    }

    void AddDummyRankers(ref List<GameRank_Json> friendList, int level)
    {
        for (int dummyCount = 0; dummyCount < 5; ++dummyCount)
        {
            friendList.Add(createDummy(dummyCount, level));
        }
    }

    /// <summary>
    /// Scores come from the level's three star thresholds and two midpoints. For thresholds 1000,
    /// 2000 and 3000, the five dummies score 1000, 2000, 3000, 2500 and 1500.
    /// </summary>
    GameRank_Json createDummy(int idx, int level)
    {
        GameRank_Json dummy = new GameRank_Json();

        if (idx == 0)
        {
            dummy.fb_uid = "Oris";
            dummy.nBestScore = Singleton<NetworkManager>.Instance.levelInfoList[level - 1].star_point_1;
        }

        if (idx == 1)
        {
            dummy.fb_uid = "Pete";
            dummy.nBestScore = Singleton<NetworkManager>.Instance.levelInfoList[level - 1].star_point_2;
        }

        if (idx == 2)
        {
            dummy.fb_uid = "Gretel";
            dummy.nBestScore = Singleton<NetworkManager>.Instance.levelInfoList[level - 1].star_point_3;
        }

        if (idx == 3)
        {
            dummy.fb_uid = "Coco";
            dummy.nBestScore = (Singleton<NetworkManager>.Instance.levelInfoList[level - 1].star_point_3 + Singleton<NetworkManager>.Instance.levelInfoList[level - 1].star_point_2) / 2;
        }

        if (idx == 4)
        {
            dummy.fb_uid = "Andrew";
            dummy.nBestScore = (Singleton<NetworkManager>.Instance.levelInfoList[level - 1].star_point_2 + Singleton<NetworkManager>.Instance.levelInfoList[level - 1].star_point_1) / 2;
        }

        dummy.ca_uid = string.Empty;
        dummy.best_score = dummy.nBestScore.ToString();

        return dummy;
    }
	
}
