/*
 * Builds the game's in-memory data from a JSON text, hands parts of it to other managers and
 * global settings, and writes it back to files under the persistent data path. Awake sets the file
 * paths. SetOfflineGameData reads the saved compressed init file, or the bundled first-init
 * resource when that file is absent, and passes the text to SetAllGameData. SetAllGameData parses
 * the container, starts the dependent managers, then fills OptionList and lets PostParseOptionList
 * copy each option into globals, with defaults for some. Level data is merged from a bundled set,
 * a cached update file and newly received levels, and user data is saved on focus loss or quit
 * outside the main scene.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/**************************************************************************************
 네트워크로 받아온 json text를 json to object
 네트워크 데이터 없이 local 에서 management 해야하는 data 를 담는 로컬 오브젝트

 생성된 오브젝트를 static 하게 캐시함
 데이터 담당 객
***************************************************************************************/

public class GameDataManager : Singleton<GameDataManager>
{
	/// <summary>
	/// Absolute file paths that Awake fills in; they hold no value before Awake runs, so every file
	/// method here depends on Awake having run first.
	/// </summary>
	private string PATH_PREVIOUS_GAME_INIT;
	private string PATH_UPDATED_LEVEL_DATA;
	private string PATH_UPDATED_LEVEL_DATA_COUNT;

	/// <summary>
	/// Parsed user data, assigned only by SetAllGameData; it stays null until then, which is what
	/// IsDataInitialized and SaveTextFileFromJsonData test.
	/// </summary>
	private UserGameDataContainer gameDataContainer;   //  유저 gameData
	/// <summary>
	/// Level list that UpdateNewLevelData appends to; in this class it is assigned only through the
	/// LevelData setter.
	/// </summary>
	private GameLevelDataContainer gameLevelInfo;      //  level info
	/// <summary>
	/// Built by SetAllGameData from the ranking list and the user's game_level, and consulted first
	/// by GetStarPoint.
	/// </summary>
	private LevelRankingInfo levelRnakingManager;

	/// <summary>
	/// Option id to raw string value, cleared and refilled by SetAllGameData from
	/// gameDataContainer.optionList; PostParseOptionList reads it and SetOffLineMaxLevel overwrites
	/// the MAX_LEVEL entry.
	/// </summary>
	public Dictionary<string, string> OptionList = new Dictionary<string, string>();

	/// <summary>
	/// Placeholder until SetAllGameData copies the user's ca_uid; MyCAUID logs a message while it
	/// is still "none", "off" or null.
	/// </summary>
	private string myCAUID = "none";

	/// <summary>
	/// Returns null when no instance exists instead of throwing, so callers can test for a missing
	/// manager.
	/// </summary>
	public static UserGameDataContainer GameData
	{
		get {
				if (Instance != null)
			{
				return Instance.gameDataContainer;
			}
			else
			{
				return null;
			}
		}
	}

	/// <summary>
	/// The getter returns null when there is no instance; the setter replaces the whole container
	/// that UpdateNewLevelData later appends new levels to.
	/// </summary>
	public static GameLevelDataContainer LevelData
	{
		get
		{
			if (Instance != null)
			{
				return Instance.gameLevelInfo;
			}
			else
			{
				return null;
			}
		}
		set { Instance.gameLevelInfo = value; }
	}

	/// <summary>
	/// Returns whatever the last SetAllGameData call built; before that call it is null.
	/// </summary>
	public static LevelRankingInfo LevelRnakingManager { get { return Instance.levelRnakingManager; }}

	    /// <summary>
	    /// True only after both halves are present: the user container from SetAllGameData and the
	    /// level container set through LevelData.
	    /// </summary>
	    public static bool IsDataInitialized()
    {
        return Instance.gameDataContainer != null && Instance.gameLevelInfo != null;
    }

	private void Awake()
	{
		// Keeps the manager alive across scene loads so the parsed data, OptionList and file paths
		// survive scene changes.
		DontDestroyOnLoad(Instance);

		
		// Compressed user data written by SaveToTextFile and read back by
		// LoadSavedGameInitFileData; its presence decides whether the bundled first-init text is
		// used.
		PATH_PREVIOUS_GAME_INIT = Application.persistentDataPath + "/gameinit.z";
		// The level file and its count file are always written together by
		// SaveUpdatedLevelDataToFile; the count file alone decides whether the level file is read.
		PATH_UPDATED_LEVEL_DATA = Application.persistentDataPath + "/GameLevelData.txt";
		PATH_UPDATED_LEVEL_DATA_COUNT = Application.persistentDataPath + "/GameLevelData_Count.txt";

	}

	public static string MyCAUID
	{
		get
		{
            // Only logs; the value is returned either way, so callers still receive "none", "off"
            // or null.
            if(Instance.myCAUID == null || Instance.myCAUID == "none" || Instance.myCAUID == "off")
            {
                Debug.Log("CAUID is not initialized");
            }
            return Instance.myCAUID;
		}
	}

    /// <summary>
    /// Starts the game from local data alone: load text, parse everything, reset popup state, then
    /// mark the init download as finished. SetAllGameData must come first because the later steps
    /// assume the data is already in place.
    /// </summary>
    public void SetOfflineGameData()
    {
        // Returns the saved user file when it exists, otherwise the bundled first-init text.
        string data = LoadTextFileFromLocalCache();

        SetAllGameData(data, true);

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_STATES.NONE;
        POPUP_DEFINE.Clear();

        // Sets the same completion flag that NetworkManager exposes, even though the data came
        // from local files.
        NetworkManager.Instance.downloadGameInitCompleted = true;

        // SetAllGameData already calls this once; it runs again here after the popup state is
        // reset.
        AppEventManager.Instance.SetUserPaymentProperty();
    }

    public void SetGameLevelDataFromFile()
  {
      // Logs real time since startup so the start of level loading can be timed.
      Debug.Log("Start SetGameLevelDataFromFile start" + Time.realtimeSinceStartup);

      string resourcePath;
      // Dev builds read the resource with the _TS suffix, other builds the plain one; the count
      // resource in LoadFirstInitDataCount uses the same choice, so the two stay paired.
      if (!Version_TP.Instance.isDevVersion)
          resourcePath = "InitData/GameLevelData";
      else
          resourcePath = "InitData/GameLevelData_TS";
          
      TextAsset levelData = (TextAsset)Resources.Load(resourcePath);
      // Resources.Load returns null for a missing resource; the method logs and returns without
      // starting any load.
      if (levelData == null)
      {
          Debug.LogErrorFormat("Failed to load {0} file", resourcePath);
          return;
      }
          
      // Passes the raw bytes to ZipUtil for asynchronous loading, so this method returns before
      // the level data is available.
      ZipUtil.Instance.AsyncLoadFileData(levelData.bytes);
  }

    /// <summary>
    /// Count of levels bundled with the build, read from a text resource. A missing resource or
    /// non-numeric text makes this throw instead of returning 0.
    /// </summary>
    public int LoadFirstInitDataCount()
    {
       TextAsset LevelDataCount = null;
        if (!Version_TP.Instance.isDevVersion)
            LevelDataCount = (TextAsset)Resources.Load("InitData/GameLevelData_Count");
        else
            LevelDataCount = (TextAsset)Resources.Load("InitData/GameLevelData_Count_TS");

        return int.Parse(LevelDataCount.text);
    }

    /// <summary>
    /// Count of levels stored in the update cache; 0 when the count file does not exist, which
    /// CompareAndUpdateCachedLevelDataFile treats as no cache.
    /// </summary>
    private int LoadCachedLevelDataCount()
    {
        int count = 0;

        if (File.Exists(PATH_UPDATED_LEVEL_DATA_COUNT))
        {
            string jsonData = File.ReadAllText(PATH_UPDATED_LEVEL_DATA_COUNT);
            count = int.Parse(jsonData);
        }

        return count;
    }

    /// <summary>
    /// Total known levels: bundled plus cached; for example 300 bundled and 20 cached give 320.
    /// </summary>
    public int GetCachedLevelDataCount()
    {
        return LoadFirstInitDataCount() + LoadCachedLevelDataCount();
    }

    /// <summary>
    /// The count file records only game.Count, so game_sub entries never affect the count check
    /// that decides whether the cache is read.
    /// </summary>
    private void SaveUpdatedLevelDataToFile(NewGameLevelDataContainer dataToSave)
    {
        string jsonToSave = JsonUtility.ToJson(dataToSave);
        File.WriteAllText(PATH_UPDATED_LEVEL_DATA, jsonToSave);
        File.WriteAllText(PATH_UPDATED_LEVEL_DATA_COUNT, dataToSave.game.Count.ToString());
    }

    /// <summary>
    /// Merges newly received levels into the cached update file and then into the live level list.
    /// The cache is read only when its count file says more than 0; otherwise an empty container
    /// with empty lists is used. Sub-game entries are always appended, game entries only when
    /// present. The merged container, not only the new part, is then passed to UpdateNewLevelData.
    /// </summary>
    public void CompareAndUpdateCachedLevelDataFile(NewGameLevelDataContainer newUpdatedLevelData)
    {
        NewGameLevelDataContainer levelData;

        // The count file, not the level file, is the test for a usable cache, so a level file
        // without a count file is ignored.
        if(LoadCachedLevelDataCount() > 0){
            string jsonData = File.ReadAllText(PATH_UPDATED_LEVEL_DATA);
            levelData = JsonUtility.FromJson<NewGameLevelDataContainer>(jsonData);
        }
        else
        {
            levelData = new NewGameLevelDataContainer();
            levelData.game = new List<GameInfo_Json>();
            levelData.game_sub = new List<SubGameInfo_Json>();
        }

        if(newUpdatedLevelData.game_sub != null)
            levelData.game_sub.AddRange(newUpdatedLevelData.game_sub);

        // When game is null or empty the merged data is not written here, so any game_sub entries
        // added above are not saved by this step.
        if(newUpdatedLevelData.game != null && newUpdatedLevelData.game.Count > 0)
        {
            levelData.game.AddRange(newUpdatedLevelData.game);
            SaveUpdatedLevelDataToFile(levelData);
        }

        // Example: bundled levels end at gid 300, the cache holds 301–320 and 321–330 arrive; the
        // merged list starts at 301, which follows 300, so UpdateNewLevelData appends 301–330 in
        // one go.
        UpdateNewLevelData(levelData);

        // Clears the user container's pending new-level data once it has been applied.
        gameDataContainer.newLevelsInfo.ClearAllData();
    }

    /// <summary>
    /// Appends a level container to gameLevelInfo, but only if its first gid follows the last
    /// loaded gid; otherwise it resets the max level and rewrites the cache.
    /// </summary>
    private void UpdateNewLevelData(NewGameLevelDataContainer newLevelInfo)
    {
        // With no game entries only the sub-game list grows, and nothing is saved.
        if (newLevelInfo.game.Count <= 0)
        {
            gameLevelInfo.subGameList.AddRange(newLevelInfo.game_sub);
            return;
        }

        int newLevelStartGid = newLevelInfo.game[0].gid;
        // Uses the last entry of gameRankList; an empty rank list makes this index throw.
        int currentLevelLastGid = gameLevelInfo.gameRankList[gameLevelInfo.gameRankList.Count - 1].gid;

        // 로드된 레벨과 서버 데이터를 붙일 때 연결되는 레벨을 검사해서 연결된 경우에 이어붙인다
        if (newLevelStartGid == currentLevelLastGid + 1)
        {
            gameLevelInfo.gameRankList.AddRange(newLevelInfo.game);
        }
        // 연결되지 않은 경우에는 기존 레벨에서 마지막 레벨을 다시 세팅하고
        // 새로받은 데이터를 캐시파일에 갱신한 후 레벨을 추가시킨다.
        else
        {
            // The max level is pinned to the last level already loaded before the incoming data is
            // cleared.
            SetOffLineMaxLevel(currentLevelLastGid);
            // Whatever ClearAllData leaves in newLevelInfo is what gets saved and appended next,
            // and the count file then records that game.Count.
            newLevelInfo.ClearAllData();
            SaveUpdatedLevelDataToFile(newLevelInfo);
            gameLevelInfo.gameRankList.AddRange(newLevelInfo.game);
        }

        // Sub-games are appended in both the connected and unconnected cases.
        gameLevelInfo.subGameList.AddRange(newLevelInfo.game_sub);
    }

    /// <summary>
    /// Sets the max level in every place that keeps it: the globals, the container's MAX_LEVEL
    /// option entry and the OptionList dictionary. The stage is derived with 15 levels per stage:
    /// maxLevel 300 gives (299)/15+1 = 20, maxLevel 15 gives 1 and 16 gives 2.
    /// </summary>
    private void SetOffLineMaxLevel(int maxLevel)
    {
        GameGlobalData.GameMaxLevel = maxLevel;
        GameGlobalData.GameMaxStage = (GameGlobalData.GameMaxLevel - 1) / 15 + 1;

        // 오프라인 상태에서 MAX_LEVEL을 서버에서 갱신해줌
        OptionInfo_List curMaxLevelInfo = gameDataContainer.optionList.Find(option => option.option_id == "MAX_LEVEL");
        // Updating the container entry means the value is written out with the user data the next
        // time it is saved.
        if (curMaxLevelInfo != null)
        {
            curMaxLevelInfo.option_value = maxLevel.ToString();
        }

        // The indexer adds the key when absent and replaces it when present, so this never throws
        // on a duplicate.
        OptionList["MAX_LEVEL"] = maxLevel.ToString();
    }

    /// <summary>
    /// Bundled init text used on a first run, before any user data file has been saved.
    /// </summary>
    private string LoadFirstInitData()
    {
        TextAsset HardLevelData = (TextAsset)Resources.Load("InitData/HexaGameInit_first");
        return HardLevelData.text;
    }

    private string LoadSavedGameInitFileData()
    {
        // The saved file is compressed; it is inflated and then decoded as UTF-8 to get the JSON
        // text.
        byte[] unzippedData = ZipUtil.DecompressBytesFromFile(PATH_PREVIOUS_GAME_INIT);
        string unzippedJsonString = System.Text.Encoding.UTF8.GetString(unzippedData);
        return unzippedJsonString;
    }

    private string LoadTextFileFromLocalCache()
    {
        string data = string.Empty;
        // The saved file wins whenever it exists, so once user data has been written the bundled
        // text is no longer read.
        if (File.Exists(PATH_PREVIOUS_GAME_INIT))
        {
            data = LoadSavedGameInitFileData();
        }
        else
        {
            data = LoadFirstInitData();
        }
        return data;
    }

    private void OnApplicationFocus(bool focusStatus)
    {
        // focusStatus false means the app lost focus; data is saved then, except while the main
        // scene is current, which matches the check on quit.
        if(!focusStatus && GameGlobalData.CURRENT_SCENE != GameGlobalData.MAIN_SCENE)
        {
            GameDataManager.Instance.SaveTextFileFromJsonData();
        }
    }

    public override void OnApplicationQuit()
    {
        // The base quit handling runs first, and the save follows it.
        base.OnApplicationQuit();
        
        if(GameGlobalData.CURRENT_SCENE != GameGlobalData.MAIN_SCENE)
        {
            SaveTextFileFromJsonData();
        }
    }

    public void SaveTextFileFromJsonData()
    {
        // Saving is skipped with an error log before SetAllGameData has produced a container.
        if(gameDataContainer == null)
        {
            Debug.LogError("failed to SaveTextFileFromJsonData. gameDataContainer is null");
            return;
        }

        gameDataContainer.SaveToTextFile(PATH_PREVIOUS_GAME_INIT);
    }

    /// <summary>
    /// Parses the init JSON and starts every dependent manager from it. The order matters: the
    /// container is assigned first because every later step reads it, OptionList is rebuilt before
    /// PostParseOptionList reads it, and ad_coin_feed_time is copied only after PostParseOptionList
    /// has set it.
    /// </summary>
    public void SetAllGameData(string data, bool isOffline)
    {
        Debug.LogFormat("Start SetAllGameData : {0}", Time.realtimeSinceStartup);
		// The text is parsed as an array and only the first element's result is used; an empty
		// array makes the index throw.
		NewItems[] itemArray = JsonHelper.FromJson<NewItems>(data);
        gameDataContainer = itemArray[0].result;
        myCAUID = gameDataContainer.userInfo.ca_uid;

        // The ranking manager is built from the ranking list together with the user's current
        // game_level.
        levelRnakingManager = new LevelRankingInfo(gameDataContainer.gameLevelRankingList, gameDataContainer.userInfo.game_level);

        Singleton<EventSaleManager>.Instance.Initialize(gameDataContainer.ev_labor_expose_info, gameDataContainer.ev_labor_purchase_list, gameDataContainer.ev_labor_expose_list);
        Singleton<MetaContentsManager>.Instance.optimoveManager.Initialize(gameDataContainer.ev_optimove_expose_info, gameDataContainer.ev_optimove_expose_list);
        Singleton<MetaContentsManager>.Instance.b2g1Manager.Initialize(gameDataContainer.payExtraInfo);
        gameDataContainer.ParseFlag();

        // 한번에 클리어하기 초기화
        GameGlobalData.oneClearInfo.UpdateRewards(ref gameDataContainer.oneClearRewardInfo);
        // Passing the container fields by ref lets each call replace the field itself, not only
        // change its contents.
        GameGlobalData.oneClearInfo.UpdateValues(ref gameDataContainer.oneClearInfo);
        GameGlobalData.noticeInfo.UpdateInfo(ref gameDataContainer.notice);

        Singleton<HardLevelManager>.Instance.Initialize
        (
            gameDataContainer.hardLevelList
        );

        // Ad settings are read before the options are parsed; they depend only on the AD list and
        // on NetworkManager.adList.
        InitADInfo(gameDataContainer.ADList);

        // The dictionary is cleared so a second call starts fresh; Add throws if optionList holds
        // the same option_id twice.
        OptionList.Clear();
        List<OptionInfo_List> optionInfoList = gameDataContainer.optionList;
        for (int iOptionCount = 0; iOptionCount < optionInfoList.Count; iOptionCount++)
        {
            OptionList.Add(optionInfoList[iOptionCount].option_id, optionInfoList[iOptionCount].option_value);
        }

		// Gives userInfo a reference to the container's item list.
		gameDataContainer.userInfo.myItemList = gameDataContainer.myItemList;

		// The container finishes its own setup before the options are copied into the globals.
		gameDataContainer.UpdateAfterInitialization();
		PostParseOptionList();

        // This must stay after PostParseOptionList; moved above it, LifeManager would receive the
        // previous or default feed time.
        Singleton<LifeManager>.Instance.adCoinFeedTime = GameGlobalData.ad_coin_feed_time;

        Singleton<AppEventManager>.Instance.SetUserPaymentProperty();

        List<LeagueRewardInfo_Json> rewardTable = Singleton<MetaContentsManager>.Instance.champLeagueManager.LeagueData.RewardTable;
        // The table is cleared first so repeated calls do not accumulate reward rows.
        rewardTable.Clear();
        for (int iIndex = 0; iIndex<gameDataContainer.leagueRewardInfo.Count; iIndex++)
        {
            // 리그 타입이 99면 한리그 리그로 다룬다
            if (gameDataContainer.leagueRewardInfo[iIndex].league_type == 99)
            {
                rewardTable.Add(gameDataContainer.leagueRewardInfo[iIndex]);
            }
        }

        // Reads NetworkManager's reward table, not the parsed container; when there is no type 0
        // entry the continue-fail table keeps its earlier state.
        AdRewardTable_Json continueFailTable = NetworkManager.Instance.adRewardTable.Find(table => table.type == 0);
        if (continueFailTable != null)
        {
            GameGlobalData.adRewardTableForContinueFail.Initialize(continueFailTable);
        }

        // The booster manager limits come from the ad_type 11 entry when one exists; the remaining
        // count below is set in both cases.
        var adList = gameDataContainer.ADList.Find(info => info.ad_type == 11);
        if (adList != null)
        {
            Singleton<MetaContentsManager>.Instance.ingameAdBoosterManager.Initialize
                (adList.view_limit, adList.play_count, adList.unlock_level);
        }

        Singleton<MetaContentsManager>.Instance.ingameAdBoosterManager.SetReaminAdCount(gameDataContainer.ad_game_booster_available_cnt);
        // The league manager is reset after its reward table and activation option have been set.
        Singleton<MetaContentsManager>.Instance.champLeagueManager.Reset();

        Debug.LogFormat("Start SetAllGameData End: {0}", Time.realtimeSinceStartup);
    }

    /// <summary>
    /// Levels are numbered from 1: the ranking data is looked up at nLevel-1, and when it has no
    /// entry starPointList is used instead. With 3 stored points, nLevel 5 returns -1 and nLevel 3
    /// returns element 2.
    /// </summary>
    public int GetStarPoint(int nLevel)
    {
        GameRank_Json levelInfo = levelRnakingManager.GetLevelRankingData(nLevel - 1);
        if (levelInfo != null)
        {
            return levelInfo.star_point;
        }

        if (gameDataContainer.starPointList.Count < nLevel)
        {
            return -1;
        }

        return gameDataContainer.starPointList[nLevel-1];       
    }

    /// <summary>
    /// Overwrites the point at nIdx when that index exists, otherwise appends at the end whatever
    /// nIdx was; with 3 entries and nIdx 5 the value lands at index 3.
    /// </summary>
    public void ADdStarPointToList(int nIdx, int nStartPoint)
    {
        if (gameDataContainer.starPointList.Count > nIdx)
        {
            gameDataContainer.starPointList[nIdx] = nStartPoint;
            return;
        }

        gameDataContainer.starPointList.Add(nStartPoint);
    }

    /// <summary>
    /// Each interstitial group is applied only when exactly two entries of its ad_type exist; with
    /// any other count that group's globals keep their earlier values. The coin-ad settings come
    /// from NetworkManager.adList, not from the parameter.
    /// </summary>
    private void InitADInfo(List<ADList_Json> paramADList)
    {
        List<ADList_Json> interstitial_play = paramADList.FindAll(item => item.ad_type == 6);
        if (interstitial_play != null && interstitial_play.Count == 2)
        {
            GameGlobalData.interstitialInfoPlay.Init(interstitial_play);
            Debug.Log("[TP_AD] PLAY INFO");
            GameGlobalData.interstitialInfoPlay.Print();
        }

        List<ADList_Json> interstitial_quit = paramADList.FindAll(item => item.ad_type == 7);
        if (interstitial_quit != null && interstitial_quit.Count == 2)
        {
            GameGlobalData.interstitialInfoQuit.Init(interstitial_quit);
            Debug.Log("[TP_AD] QUIT INFO");
            GameGlobalData.interstitialInfoQuit.Print();
        }

        List<ADList_Json> interstitial_s = paramADList.FindAll(item => item.ad_type == 12);
        if (interstitial_s != null && interstitial_s.Count == 2)
        {
            GameGlobalData.interstitialInfoContinueSuccess.Init(interstitial_s);
            Debug.Log("[TP_AD] SUCCESS INFO");
            GameGlobalData.interstitialInfoContinueSuccess.Print();
        }

        List<ADList_Json> interstitial_f = paramADList.FindAll(item => item.ad_type == 13);
        if (interstitial_f != null && interstitial_f.Count == 2)
        {
            GameGlobalData.interstitialInfoContinueFail.Init(interstitial_f);
            Debug.Log("[TP_AD] FAIL INFO");
            GameGlobalData.interstitialInfoContinueFail.Print();
        }

        List<ADList_Json> fail_booster_ad = paramADList.FindAll(item => item.ad_type == 3);
        if (fail_booster_ad != null && fail_booster_ad.Count == 2)
        {
            GameGlobalData.ad_failBoost_unlockLevel = fail_booster_ad[0].unlock_level;
            // Only the first entry of the pair is read; play_count 1 sets the flag, any other
            // value clears it.
            GameGlobalData.ad_failBoost_unlimit = (fail_booster_ad[0].play_count == 1) ? true : false;
        }

        // 상점 비디오 광고 코인 보상
        if (NetworkManager.Instance.adList != null)
        {
            // When adList has no ad_type 4 entry the coin-ad globals are left unchanged.
            ADList_Json commonAD = NetworkManager.Instance.adList.Find(Item => Item.ad_type == 4);

            if (commonAD != null)
            {
                GameGlobalData.AD_For_Coin_SinceAgo = commonAD.reg_since_ago;
                GameGlobalData.AD_For_Coin_UnlockLV = commonAD.unlock_level;
            }
        }
    }

    /// <summary>
    /// Copies options into globals in three styles. Keys with an else branch get a default when
    /// missing. Keys read with TryParse keep their value when missing and get the listed fallback
    /// when the text is not a number. Keys read with int.Parse and no else keep their value when
    /// missing, but non-numeric text throws and skips every option after it.
    /// </summary>
    public void PostParseOptionList()
    {
        if (OptionList.ContainsKey("one_clear_start_level"))
        {
            GameGlobalData.oneClearInfo.startLevel.Value = int.Parse(OptionList["one_clear_start_level"]);
        }

        if (OptionList.ContainsKey("MAX_LEVEL"))
        {
            // The same number goes to the container and the global max level, and the stage
            // follows with 15 levels per stage.
            gameDataContainer.MaxLevelData = GameGlobalData.GameMaxLevel = int.Parse(OptionList["MAX_LEVEL"]);
            GameGlobalData.GameMaxStage = (GameGlobalData.GameMaxLevel - 1) / 15 + 1;
        }
        else
        {
            // With no MAX_LEVEL option the max is 60, which gives stage (59)/15+1 = 4.
            GameGlobalData.GameMaxLevel = 60;
            GameGlobalData.GameMaxStage = (GameGlobalData.GameMaxLevel - 1) / 15 + 1;
        }

        if (OptionList.ContainsKey("quest_low_level_limit"))
        {
            GameGlobalData.quest_low_level_limit = int.Parse(OptionList["quest_low_level_limit"]);
        }
        else
        {
            GameGlobalData.quest_low_level_limit = 30;
        }

        if (OptionList.ContainsKey("ad_coin_reward"))
        {
            GameGlobalData.ad_coin_reward = int.Parse(OptionList["ad_coin_reward"]);
        }
        else
        {
            GameGlobalData.ad_coin_reward = 1;
        }

        if (OptionList.ContainsKey("quest_min_level"))
        {
            GameGlobalData.quest_min_level = int.Parse(OptionList["quest_min_level"]);
        }
        else
        {
            GameGlobalData.quest_min_level = 7;
        }

        if (OptionList.ContainsKey("quest_max_level"))
        {
            GameGlobalData.quest_max_level = int.Parse(OptionList["quest_max_level"]);
        }
        else
        {
            GameGlobalData.quest_max_level = 225;
        }

        if (OptionList.ContainsKey("league_rank_refresh_time"))
        {
            GameGlobalData.league_rank_refresh_time = int.Parse(OptionList["league_rank_refresh_time"]);
        }
        else
        {
            GameGlobalData.league_rank_refresh_time = 180;
        }

        if (OptionList.ContainsKey("start_game_connection_time"))
        {
            GameGlobalData.start_game_connection_time = int.Parse(OptionList["start_game_connection_time"]);
        }
        else
        {
            GameGlobalData.start_game_connection_time = 3;
        }

        if (OptionList.ContainsKey("ad_coin_feed_time"))
        {
            GameGlobalData.ad_coin_feed_time = int.Parse(OptionList["ad_coin_feed_time"]);
        }
        else
        {
            GameGlobalData.ad_coin_feed_time = 14400;
        }

        if (OptionList.ContainsKey("ad_interstitial_country_se"))
        {
            // TryParse writes 0 to the out field on failure, so the fallback assignment is what
            // actually replaces that 0.
            if (!int.TryParse(OptionList["ad_interstitial_country_se"], out GameGlobalData.ad_interstitial_country_sec))
            {
                GameGlobalData.ad_interstitial_country_sec = GameConstant.AD_INTERSTITIAL_COUNTRY_REFRESH_5MIN;
            }
        }

        if (OptionList.ContainsKey(GameConstant.OPTION_ID_REVIEW_FIRST_LEVEL))
        {
            GameGlobalData.review_first_level = int.Parse(OptionList[GameConstant.OPTION_ID_REVIEW_FIRST_LEVEL]);
        }

        if (OptionList.ContainsKey(GameConstant.OPTION_ID_REVIEW_PLAYCOUNT))
        {
            GameGlobalData.review_playcount = int.Parse(OptionList[GameConstant.OPTION_ID_REVIEW_PLAYCOUNT]);
        }

        if (OptionList.ContainsKey(GameConstant.OPTION_ID_IS_ON_CROSSPROMOTION))
        {
            GameGlobalData.isShowCrossPromotion = int.Parse(OptionList[GameConstant.OPTION_ID_IS_ON_CROSSPROMOTION]);
            // The cross-promotion manager is handed the whole dictionary, not just this one value.
            CrossPromotionManager.Instance.LoadCrossPromotion(OptionList);
        }
 
        if (OptionList.ContainsKey(GameConstant.OPTION_ID_IS_ON_QUESTTUTORIAL))
        {
            GameGlobalData.isOnQuestTutorial = int.Parse(OptionList[GameConstant.OPTION_ID_IS_ON_QUESTTUTORIAL]);
        }

        if (OptionList.ContainsKey(GameConstant.OPTION_ID_CONTINUE_FAIL_REWARD_COUNT))
        {
            GameGlobalData.continueFailRewardCount = int.Parse(OptionList[GameConstant.OPTION_ID_CONTINUE_FAIL_REWARD_COUNT]);
        }      
        
        if(OptionList.ContainsKey(GameConstant.OPTION_ID_LIFE_SHOP_FRAME2))
        {
            GameGlobalData.useLifeShopFrame2 = (int.Parse(OptionList[GameConstant.OPTION_ID_LIFE_SHOP_FRAME2]) == 0) ? false : true;
        }

        if(OptionList.ContainsKey(GameConstant.OPTION_ID_CHALLENGE_LEVEL))
        {
            GameGlobalData.challengeLevel = int.Parse(OptionList[GameConstant.OPTION_ID_CHALLENGE_LEVEL]);
        }

        if(OptionList.ContainsKey("randombox_default"))
        {
            GameGlobalData.randombox_default_string = OptionList["randombox_default"];
        }

        if(OptionList.ContainsKey("treasure_start_level"))
        {
            GameGlobalData.treasure_start_level = int.Parse(OptionList["treasure_start_level"]);
        }

        if(OptionList.ContainsKey("treasure_check_time"))
        {
            GameGlobalData.treasure_check_time = int.Parse(OptionList["treasure_check_time"]);
        }

        // League levels are read only when NetworkManager includes the league; otherwise both
        // globals keep their values even if the options are present.
        if (NetworkManager.Instance.includeLeague)
        {
            if(OptionList.ContainsKey("league_start_level"))
            {
                GameGlobalData.leagueStartLevel = int.Parse(OptionList["league_start_level"]);
            }
            else
            {
                GameGlobalData.leagueStartLevel = 16;
            }

            if(OptionList.ContainsKey("beginner_end_level"))
            {
                GameGlobalData.beginnerEndLevel = int.Parse(OptionList["beginner_end_level"]);
            }
            else
            {
                GameGlobalData.beginnerEndLevel = 30;
            }
        }

        // Server 접속 관련
        if (OptionList.ContainsKey(GameConstant.OPTION_ID_RETRY))
        {
            // A missing option leaves NetworkManager's retry count unchanged.
            NetworkManager.Instance.retry = int.Parse(OptionList[GameConstant.OPTION_ID_RETRY]);
        }

        if (OptionList.ContainsKey(GameConstant.OPTION_ID_CONNECTION_TIMEOUT))
        {
            NetworkManager.Instance.connectionTimeout = double.Parse(OptionList[GameConstant.OPTION_ID_CONNECTION_TIMEOUT]);
            // The value is also stored through LocalDataManager so a later run without this option
            // falls back to it; the stored copy is cast to int, so 7.9 is kept as 7.9 here but
            // stored as 7.
            LocalDataManager.Instance.SetConnectionTimeout((int)NetworkManager.Instance.connectionTimeout);
        }
        else
        {
            // A missing option takes the last stored value instead of a fixed default.
            NetworkManager.Instance.connectionTimeout = LocalDataManager.Instance.GetConnectionTimeout();
        }

        if (OptionList.ContainsKey(GameConstant.OPTION_ID_TIMEOUT))
        {
            NetworkManager.Instance.timeout = double.Parse(OptionList[GameConstant.OPTION_ID_TIMEOUT]);
            // Same store and fallback pattern as the connection timeout, with the same truncation
            // to int.
            LocalDataManager.Instance.SetTimeout((int)NetworkManager.Instance.timeout);
        }
        else
        {
            NetworkManager.Instance.timeout = LocalDataManager.Instance.GetTimeout();
        }

        if (OptionList.ContainsKey("invite_level"))
        {
            GameGlobalData.invite_level = int.Parse(OptionList["invite_level"]);
        }

        if (OptionList.ContainsKey("life_send_level"))
        {
            GameGlobalData.send_life_level = int.Parse(OptionList["life_send_level"]);
        }

        if (OptionList.ContainsKey("localpush_life"))
        {
            GameGlobalData.localpush_life = int.Parse(OptionList["localpush_life"]);
        }

        if (OptionList.ContainsKey("localpush_exit"))
        {
            GameGlobalData.localpush_exit = int.Parse(OptionList["localpush_exit"]);
        }

        if (OptionList.ContainsKey("localpush_league"))
        {
            GameGlobalData.localpush_league = int.Parse(OptionList["localpush_league"]);
        }
        if (OptionList.ContainsKey("invite_button_enable"))
        {
            GameGlobalData.invite_button_enable = int.Parse(OptionList["invite_button_enable"]);
        }

        if (OptionList.ContainsKey(GameConstant.OPTION_ID_IS_ON_EMAILPERMISSION))
        {
            // Only the exact string "1" turns this on; "0", "true" or any other value turns it
            // off.
            if (OptionList[GameConstant.OPTION_ID_IS_ON_EMAILPERMISSION] == "1")
                GameGlobalData.isOnEmailPermission = true;
            else
                GameGlobalData.isOnEmailPermission = false;
        }
        
        int tempStartLevel = 16;
        if (OptionList.ContainsKey("evt_special_pkg_start"))
        {
            tempStartLevel = int.Parse(OptionList["evt_special_pkg_start"]);
        }

        int tempChangeGap = 3;
        if (OptionList.ContainsKey("evt_special_pkg_count"))
        {
            tempChangeGap = int.Parse(OptionList["evt_special_pkg_count"]);
        }

        int tempDefaultOrder = 1;
        if (OptionList.ContainsKey("evt_special_pkg_first"))
        {
            tempDefaultOrder = int.Parse(OptionList["evt_special_pkg_first"]);
        }

        int tempCoinDefaultOrder = 1;
        if (OptionList.ContainsKey("evt_special_pkg_coin"))
        {
            tempCoinDefaultOrder = int.Parse(OptionList["evt_special_pkg_coin"]);
        }

        // 코인 상점 형태 변경
        if (OptionList.ContainsKey("new_coin_shop"))
        {
            GameGlobalData.showNewCoinShop = int.Parse(OptionList["new_coin_shop"]);
        }

        if (OptionList.ContainsKey("autoLevelPopupLevel"))
        {
            GameGlobalData.autoLevelStartPopupLevel = int.Parse(OptionList["autoLevelPopupLevel"]);
        }

        if (OptionList.ContainsKey("gacha_start_level"))
        {
            GameGlobalData.gacha_start_level = int.Parse(OptionList["gacha_start_level"]);
        }

        if (OptionList.ContainsKey("fb_fanpage_button_level"))
        {
            GameGlobalData.fanPageButtonLevel = int.Parse(OptionList["fb_fanpage_button_level"]);
        }

        if (OptionList.ContainsKey("share_function_popup_level"))
        {
            GameGlobalData.share_function_popup_level = int.Parse(OptionList["share_function_popup_level"]);
        }

        if (OptionList.ContainsKey("share_function_coin_reward"))
        {
            GameGlobalData.share_function_coin_reward = int.Parse(OptionList["share_function_coin_reward"]);
        }

        if (OptionList.ContainsKey("gacha_popup_exposure"))
        {
            GameGlobalData.gacha_popup_exposure = int.Parse(OptionList["gacha_popup_exposure"]);
        }

        if (OptionList.ContainsKey("common_sale_img_url"))
        {
            Singleton<EventSaleManager>.Instance.Url = OptionList["common_sale_img_url"];
        }

        if (OptionList.ContainsKey("common_sale_img_title_name"))
        {
            Singleton<EventSaleManager>.Instance.TitleImageName = OptionList["common_sale_img_title_name"];
        }

        if (OptionList.ContainsKey("common_sale_img_bg_name"))
        {
            Singleton<EventSaleManager>.Instance.BGImageName = OptionList["common_sale_img_bg_name"];
        }

        if (OptionList.ContainsKey("common_sale_img_btn_name"))
        {
            Singleton<EventSaleManager>.Instance.ButtonImageName = OptionList["common_sale_img_btn_name"];
        }
	
        if (OptionList.ContainsKey("popup_order_num"))
        {
            // A value such as "3_1_5" adds 3, 1 and 5 in that order, after whatever the list
            // already holds; an empty value splits into one empty piece, which int.Parse rejects.
            string[] popupId = OptionList["popup_order_num"].Split('_');
            for (int i = 0; i < popupId.Length; i++)
            {
                GameGlobalData.listGameStartUpPopupIDs.Add(int.Parse(popupId[i]));
            }
        }

        if (OptionList.ContainsKey("end_popup_order_num"))
        {
            // Same splitting and appending as the start-up popup list, into the level-end list.
            string[] endPopupId = OptionList["end_popup_order_num"].Split('_');
            for (int i = 0; i < endPopupId.Length; i++)
            {
                GameGlobalData.listLevelEndPopupIDs.Add(int.Parse(endPopupId[i]));
            }
        }
	
		        if (OptionList.ContainsKey("champ_league_check_lv_gap"))
        {
            GameGlobalData.champLeagueLevelGap = int.Parse(OptionList["champ_league_check_lv_gap"]);
        }

        if (OptionList.ContainsKey("champ_league_start_level"))
        {
            GameGlobalData.champ_league_start_level = int.Parse(OptionList["champ_league_start_level"]);
        }

        if (OptionList.ContainsKey("champ_league_use_level"))
        {
            GameGlobalData.champ_league_use_level = int.Parse(OptionList["champ_league_use_level"]);
        }

        if (OptionList.ContainsKey("champ_league_on"))
        {
            // Only an exact "Y" activates the league; any other value deactivates it.
            Singleton<MetaContentsManager>.Instance.champLeagueManager.SetChampLeagueActivate(OptionList["champ_league_on"] == "Y");
        }

        if (OptionList.ContainsKey("hw_share_image_on"))
        {
            // Activation requires the parsed value to be exactly 1.
            Singleton<MetaContentsManager>.Instance.hwShareManager.SetActivated(int.Parse(OptionList["hw_share_image_on"]) == 1);
        }

        if (OptionList.ContainsKey("hw_share_success"))
        {
            Singleton<MetaContentsManager>.Instance.hwShareManager.ChangeSuccessConditionCount(int.Parse(OptionList["hw_share_success"]));
        }

        if (OptionList.ContainsKey("hw_share_fail"))
        {
            Singleton<MetaContentsManager>.Instance.hwShareManager.ChangeFailConditionCount(int.Parse(OptionList["hw_share_fail"]));
        }

        if (OptionList.ContainsKey("game_booster_require_coin"))
        {
            Singleton<MetaContentsManager>.Instance.ingameAdBoosterManager.InitCoin(int.Parse(OptionList["game_booster_require_coin"]));
        }

        if (OptionList.ContainsKey("goalhint_wait_time"))
        {
            GameGlobalData.GOALHINT_WAIT_TIME = int.Parse(OptionList["goalhint_wait_time"]);
        }

        if (OptionList.ContainsKey("goalhint_move_cnt"))
        {
            GameGlobalData.GOALHINT_MOVE_COUNT = int.Parse(OptionList["goalhint_move_cnt"]);
        }

        if (OptionList.ContainsKey("goalhint_tile_cnt"))
        {
            GameGlobalData.GOALHINT_TILE_COUNT = int.Parse(OptionList["goalhint_tile_cnt"]);
        }

        if (OptionList.ContainsKey("goalhint_others_cnt"))
        {
            GameGlobalData.GOALHINT_OTHERS_COUNT = int.Parse(OptionList["goalhint_others_cnt"]);
        }

        if (OptionList.ContainsKey("stm_start_level"))
        {
            STMManger.StartLevel = int.Parse(OptionList["stm_start_level"]);
        }

        if (OptionList.ContainsKey("stm_show_success"))
        {
            STMManger.Show_SuccessCount = int.Parse(OptionList["stm_show_success"]);
        }

        if (OptionList.ContainsKey("stm_show_fail"))
        {
            STMManger.Show_FailCount = int.Parse(OptionList["stm_show_fail"]);
        }

        if (OptionList.ContainsKey("stm_max_gap"))
        {
            STMManger.MaxLevelGap = int.Parse(OptionList["stm_max_gap"]);
        }

        if (OptionList.ContainsKey("stm_use_localpush"))
        {
            // Only 1 enables the push; any other number disables it.
            GameGlobalData.stm_use_localpush = (int.Parse(OptionList["stm_use_localpush"]) == 1) ? true : false;
        }

        if (OptionList.ContainsKey("coin_gacha_free_available"))
        {
            // An unparsable value falls back to 5; a missing key leaves the current value.
            if (!int.TryParse(OptionList["coin_gacha_free_available"], out GameGlobalData.coin_gacha_free_available))
            {
                GameGlobalData.coin_gacha_free_available = 5;
            }
        }

        if (OptionList.ContainsKey("coin_gacha_price"))
        {
            if (!int.TryParse(OptionList["coin_gacha_price"], out GameGlobalData.coin_gacha_price))
            {
                GameGlobalData.coin_gacha_price = 59;
            }
        }

        if (OptionList.ContainsKey("from_free_to_coin_rate"))
        {
            if (!int.TryParse(OptionList["from_free_to_coin_rate"], out GameGlobalData.from_free_to_coin_rate))
            {
                GameGlobalData.from_free_to_coin_rate = 50;
            }
        }

        if (OptionList.ContainsKey("from_free_to_coin_price"))
        {
            if (!int.TryParse(OptionList["from_free_to_coin_price"], out GameGlobalData.from_free_to_coin_price))
            {
                GameGlobalData.from_free_to_coin_price = 30;
            }
        }

        if(OptionList.ContainsKey("pc_crosspromotion_show"))
        {
            int active = int.Parse(OptionList["pc_crosspromotion_show"]);
            // 1 enables the component; any other number disables it.
            CrossPromotionManager.Instance.telviLixCrossPromotion.enabled = (active == 1) ? true : false;
        }

        if (OptionList.ContainsKey("pc_crosspromotion_url_aos") && !string.IsNullOrEmpty(OptionList["pc_crosspromotion_url_aos"]))
        {
            // The shared StringBuilder is reset by setting Length to 0 before each URL is built,
            // so earlier contents never leak into the result.
            GameUtils.tempStringBuilder.Length = 0;

            // The option URL is stored with a fixed query parameter appended; an empty value is
            // skipped by the check above.
            GameUtils.tempStringBuilder.AppendFormat("{0}&c=toyparty", OptionList["pc_crosspromotion_url_aos"]);

            CrossPromotionManager.Instance.telviLixCrossPromotion.urlAOS = GameUtils.tempStringBuilder.ToString();
        }

        if(OptionList.ContainsKey("pc_corsspromotion_url_aws") && !string.IsNullOrEmpty(OptionList["pc_corsspromotion_url_aws"]))
        {
            GameUtils.tempStringBuilder.Length = 0;

            GameUtils.tempStringBuilder.AppendFormat("{0}&c=toyparty", OptionList["pc_corsspromotion_url_aws"]);

            CrossPromotionManager.Instance.telviLixCrossPromotion.urlAWS = GameUtils.tempStringBuilder.ToString();
        }

        if (OptionList.ContainsKey("pc_crosspromotion_url_ios") && !string.IsNullOrEmpty(OptionList["pc_crosspromotion_url_ios"]))
        {
            GameUtils.tempStringBuilder.Length = 0;

            GameUtils.tempStringBuilder.AppendFormat("{0}&c=toyparty", OptionList["pc_crosspromotion_url_ios"]);

            CrossPromotionManager.Instance.telviLixCrossPromotion.urlIOS = GameUtils.tempStringBuilder.ToString();
        }

        if (OptionList.ContainsKey("pc_crosspromotion_img"))
        {
            CrossPromotionManager.Instance.telviLixCrossPromotion.urlImage = OptionList["pc_crosspromotion_img"];
        }

        if(OptionList.ContainsKey("pc_crosspromotion_level"))
        {
            int level = 50;
            // A failed TryParse sets level to 0, so it is set back to 50 here.
            if (!int.TryParse(OptionList["pc_crosspromotion_level"], out level))
                level = 50;

            CrossPromotionManager.Instance.telviLixCrossPromotion.level = level;
        }

        if (OptionList.ContainsKey("outofmoveAD_reg_since_ago"))
        {
            if (!int.TryParse(OptionList["outofmoveAD_reg_since_ago"], out GameGlobalData.outofmoveAD_reg_since_ago))
            {
                GameGlobalData.outofmoveAD_reg_since_ago = 100;
            }        
        }

        if (OptionList.ContainsKey("outofmoveAD_view_per_level"))
        {
            if (!int.TryParse(OptionList["outofmoveAD_view_per_level"], out GameGlobalData.outofmoveAD_view_per_level))
            {
                GameGlobalData.outofmoveAD_view_per_level = 2;
            }
        }

        if (OptionList.ContainsKey("use_iap_restore"))
        {
            if (!int.TryParse(OptionList["use_iap_restore"], out GameGlobalData.use_iap_restore))
                GameGlobalData.use_iap_restore = 1;
        }

        if (OptionList.ContainsKey("piggy_on"))
        {
            int value = 1;
            // A number sets the flag to value == 1, and text that does not parse turns the feature
            // on.
            if (int.TryParse(OptionList["piggy_on"], out value))
            {
                PiggyBankManager.IsOn = (value == 1);
            }
            else
            {
                PiggyBankManager.IsOn = true;
            }
            
        }

        if (OptionList.ContainsKey("piggy_start_level"))
        {
            // An unparsable start level falls back to 15.
            if (!int.TryParse(OptionList["piggy_start_level"], out PiggyBankManager.StartLevel))
                PiggyBankManager.StartLevel = 15;
        }

        if (OptionList.ContainsKey("event_mission_on"))
        {
            int value = 1;
            // Same rule as piggy_on: a number sets the flag to value == 1, and text that does not
            // parse turns the feature on.
            if (int.TryParse(OptionList["event_mission_on"], out value))
            {
                EventMission.EventMissionManager.IsOn = (value == 1);
            }
            else
            {
                EventMission.EventMissionManager.IsOn = true;
            }
        }

        if (OptionList.ContainsKey("event_mission_start_level"))
        {
            // An unparsable start level falls back to 45.
            if(!int.TryParse(OptionList["event_mission_start_level"], out EventMission.EventMissionManager.StartLevel))
                EventMission.EventMissionManager.StartLevel = 45;
        }

        if(OptionList.ContainsKey("first_levelinfo_tuto"))
        {
            int value = 1;

            // A number sets the flag to value == 1, and text that does not parse enables the
            // tutorial.
            if(int.TryParse(OptionList["first_levelinfo_tuto"], out value))
            {
                GameGlobalData.useFirstLevelInfoTuto = (value == 1);
            }
            else
            {
                GameGlobalData.useFirstLevelInfoTuto = true;
            }
        }

        if (OptionList.ContainsKey("continue_countdown"))
        {
            // An unparsable countdown falls back to 0; the level range below falls back to 200 and
            // 300.
            if(!int.TryParse(OptionList["continue_countdown"], out GameGlobalData.continueCountdown))  
            {
                GameGlobalData.continueCountdown = 0;
            }
        }

        if (OptionList.ContainsKey("continue_countdown_lv_from"))
        {
            if(!int.TryParse(OptionList["continue_countdown_lv_from"], out GameGlobalData.continueCountdownFromLv))
            {
                GameGlobalData.continueCountdownFromLv = 200;
            }            

        }

        if (OptionList.ContainsKey("continue_countdown_lv_to"))
        {
            if(!int.TryParse(OptionList["continue_countdown_lv_to"], out GameGlobalData.continueCountdownToLv))
            {
                GameGlobalData.continueCountdownToLv = 300;
            }            
        }

        if (OptionList.ContainsKey("buy2get1_coin"))
        {
            // Each buy-two-get-one option is applied only when both the meta manager and its
            // b2g1Manager exist; otherwise the option is ignored.
            if(Singleton<MetaContentsManager>.Instance != null && Singleton<MetaContentsManager>.Instance.b2g1Manager != null)
                Singleton<MetaContentsManager>.Instance.b2g1Manager.InitCoinBonus(OptionList["buy2get1_coin"]);
        }
        if (OptionList.ContainsKey("buy2get1_package"))
        {
            if(Singleton<MetaContentsManager>.Instance != null && Singleton<MetaContentsManager>.Instance.b2g1Manager != null)
                Singleton<MetaContentsManager>.Instance.b2g1Manager.InitPackageBonus(OptionList["buy2get1_package"]);
        }
        if (OptionList.ContainsKey("buy2get1_cooltime"))
        {
            if(Singleton<MetaContentsManager>.Instance != null && Singleton<MetaContentsManager>.Instance.b2g1Manager != null)
            {
                // An unparsable cool time falls back to twice GameConstant.ONE_DAY.
                if(!int.TryParse(OptionList["buy2get1_cooltime"], out Buy2Get1Manager.CoolTime))
                {
                    Buy2Get1Manager.CoolTime = GameConstant.ONE_DAY * 2;
                }
            }
        }

        if (OptionList.ContainsKey("booster_inducement_level"))
        {
            // An unparsable level falls back to 40 and the count below to 2.
            if(!int.TryParse(OptionList["booster_inducement_level"], out GameGlobalData.boosterInducementLevel))
            {
                GameGlobalData.boosterInducementLevel = 40;
            }
        }
        if (OptionList.ContainsKey("booster_inducement_count"))
        {
            if(!int.TryParse(OptionList["booster_inducement_count"], out GameGlobalData.boosterInducementStartCount))
            {
                GameGlobalData.boosterInducementStartCount = 2;
            }
        }

        if(OptionList.ContainsKey("remove_ad_pid"))
        {
            // An unparsable id falls back to the constant RemoveAdInfo provides for it;
            // remove_ad_cid below follows the same rule.
            if(!int.TryParse(OptionList["remove_ad_pid"], out RemoveAdInfo.pid))
            {
                RemoveAdInfo.pid = RemoveAdInfo.DEFAULT_PID;
            }
        }

        if(OptionList.ContainsKey("remove_ad_cid"))
        {
            if(!int.TryParse(OptionList["remove_ad_cid"], out RemoveAdInfo.cid))
            {
                RemoveAdInfo.cid = RemoveAdInfo.DEFAULT_CID;
            }
        }

        if(OptionList.ContainsKey("sublevel_target"))
        {
            // An unparsable target falls back to 1; a missing key leaves the current value.
            if(!int.TryParse(OptionList["sublevel_target"], out GameGlobalData.sublevelTarget))
            {
                GameGlobalData.sublevelTarget = 1;
            }
        }
        
    }
}
