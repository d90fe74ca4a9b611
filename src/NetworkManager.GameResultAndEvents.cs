/*
 * Sends play results, league, ranking, champ, event-mission, bonus, purchase and Facebook requests
 * to the game server, and stores or passes on what comes back. Most methods build a params object,
 * wrap it with Command and hand it to Send. Send's reply callback gets the parsed reply array, in
 * which entry 0 answers the first command. Batches such as game_result with quest_process, or
 * set_b2g1_bonus with user_info, carry several commands in one request, and each answer is read by
 * its position. Level results are dropped when offline or without an account, but level starts
 * still run their callback so the level can load. Champ maps are cached in a file and tagged in
 * PlayerPrefs with the league range they were fetched for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using UniRx;
using UnityEngine;

public partial class NetworkManager : Singleton<NetworkManager>
{
    #region Game start and result
    public void SendGameStart(int level, List<int> items, Action callback)
    {
        // Only this command name is queued for offline sync in StartGame; the treasure and champ
        // starts are sent only when online.
        StartGame("game_start", level, items, callback);
    }

    public void SendGameStarttBox(int level, List<int> items, Action callback)
    {
        StartGame("game_tbox_start", level, items, callback);
    }

    public void SendChampGameStart(int level, List<int> items, Action callback)
    {
        StartGame("champ_game_start", level, items, callback);
    }

    /// <summary>
    /// items are the three start boosters (0 = none). The callback runs in every case, so the level
    /// loads; offline or without an account a normal start is queued for the next sync.
    /// </summary>
    private void StartGame(string cmd, int level, List<int> items, Action callback)
    {
        // Params are gid plus item_1..item_n in list order. For example, boosters {2, 0, 5} on
        // level 40 give gid 40, item_1 2, item_2 0, item_3 5. An empty list sends gid only.
        JSONObject param = new JSONObject();
        param.AddField("gid", level);
        for (int i = 0; i < items.Count; i++)
            param.AddField("item_" + (i + 1), items[i]);
        // The request is built before the offline check, but it is used only on the online path
        // below.
        JSONObject request = Command(cmd, 0, param);

        // Offline or without an account, no spinner is shown and the callback runs at once, after
        // the plain start has been queued.
        if (IsOffLine || !HasCAUID())
        {
            if (cmd == "game_start")
                Singleton<OfflineDataManager>.Instance.AddOfflineData(EnumOfflineDataType.game_start, param);
            callback();
            return;
        }

        // The second argument also raises the touch blocker, so nothing can be tapped until an
        // answer or an error arrives.
        ShowLoadingAnimation(true, true);
        // Success and failure are handled the same way: hide the spinner and continue. A failed
        // start never stops the level from loading.
        Send(request, json =>
        {
            ShowLoadingAnimation(false);
            callback();
        }, errorCode =>
        {
            ShowLoadingAnimation(false);
            callback();
        }, cmd);
    }

    /// <summary>
    /// These are the fields shared by the normal, treasure and champ result reports. Each caller
    /// appends its own extra fields to the object this returns.
    /// </summary>
    private JSONObject GameResultParams(bool isClear, int score, int level, int moves, int addMoveCnt, int item1, int item2, int item3, int item4, int item5, int continueType)
    {
        JSONObject param = new JSONObject();
        param.AddField("gid", level);
        param.AddField("clear", isClear ? 1 : 0);
        param.AddField("score", score);
        param.AddField("moves", moves);
        param.AddField("add_move_cnt", addMoveCnt);
        param.AddField("item_1", item1);
        param.AddField("item_2", item2);
        param.AddField("item_3", item3);
        param.AddField("item_4", item4);
        param.AddField("item_5", item5);
        param.AddField("continue_type", continueType);
        return param;
    }

    /// <summary>
    /// Reports a normal level with the level's quest counts; the quest_process sent with it brings
    /// the quest state back.
    /// </summary>
    public void GameResult(bool isClear, int score, int level, int moves, int addMoveCnt, int item1, int item2, int item3, int item4, int item5, int continueType, int extra = 0)
    {
        // Runs before the offline check, so the daily-mission and share streaks count a level even
        // when no report is sent.
        CountLevelResult(isClear);
        if (IsOffLine || !HasCAUID())
            return;

        // A level cleared for the first time counts for the event missions and fills the piggy bank.
        if (isClear && level == userInfo.game_level)
        {
            EventMission.Notifier.NewLevelClear();
            Singleton<MetaContentsManager>.Instance.piggyBank.EarnCoins();
        }
        // The quest counts are read from GameManager at send time, so they must already hold this
        // level's values.
        JSONObject param = GameResultParams(isClear, score, level, moves, addMoveCnt, item1, item2, item3, item4, item5, continueType);
        param.AddField("extra", extra);
        param.AddField("quest_cnt_1", Singleton<GameManager>.Instance.quest_cnt_1);
        param.AddField("quest_cnt_2", Singleton<GameManager>.Instance.quest_cnt_2);
        param.AddField("quest_cnt_3", Singleton<GameManager>.Instance.quest_cnt_3);

        // game_result goes as id 0 and quest_process as id 1. The reply array keeps that order,
        // which the callback relies on.
        JSONObject batch = new JSONObject();
        batch.Add(Command("game_result", 0, param));
        batch.Add(Command("quest_process", 1));

        // The failure handler is null, so nothing here reacts to a failed or empty reply.
        Send(batch, json =>
        {
            // The one-try event's step after this result.
            JsonOneClearStatus oneClear = JsonUtility.FromJson<JsonOneClearResult>(json.list[0].ToString()).ev_oneclear_result;
            // The one-try event info is copied only when the reply marks the event as available.
            if (oneClear != null && oneClear.available)
            {
                OneClearInfo_Json info = new OneClearInfo_Json { oneClearStep = oneClear.step, oneClearReainTime = oneClear.oneClearReainTime };
                GameGlobalData.oneClearInfo.UpdateValues(ref info);
            }
            // The quest reply is parsed only when a second entry exists, carries a result and
            // echoes id 1. Otherwise the quest state stays as it was.
            if (json.list.Count > 1 && json.list[1].HasField("result") && json.list[1]["id"].i == 1)
                DataParseForUnity_GameResultForQuest(json.list[1].ToString());
        }, null, "game_result");
    }

    // A normal level's win or loss counts for the daily mission's start and the share streaks; a loss
    // ends the win streak.
    private void CountLevelResult(bool isClear)
    {
        STMManger stm = Singleton<MetaContentsManager>.Instance.stmManager;
        HWShareConditionManager share = Singleton<MetaContentsManager>.Instance.hwShareManager;
        if (isClear)
        {
            // The daily-mission counters move only while its start condition still needs checking.
            // The share counters always move.
            if (stm.IsNeedToCheckCondition())
                stm.IncreaseSuccessCount();
            share.IncreaseNormalSuccessCount();
            return;
        }
        if (stm.IsNeedToCheckCondition())
            stm.IncreaseFailCount();
        share.IncreaseNormalFailCount();
        // A loss resets the normal win streak after adding to the fail count.
        share.NormalSuccess.Reset();
    }

    /// <summary>
    /// Reports a treasure level; its reward info comes back into treasureResult. isSuceesTreasureResult
    /// stays set while the request is out.
    /// </summary>
    public void GameResulttBox(bool isClear, int score, int level, int moves, int addMoveCnt, int item1, int item2, int item3, int item4, int item5, int continueType, bool isTimeOut)
    {
        // Cleared before the offline check, so readers see no treasure reward for an unsent
        // result.
        treasureResult = null;
        if (IsOffLine || !HasCAUID())
            return;

        if (isClear)
            EventMission.Notifier.TreasureClear(level);
        JSONObject param = GameResultParams(isClear, score, level, moves, addMoveCnt, item1, item2, item3, item4, item5, continueType);
        // The treasure box id and the timeout flag are the fields that set this report apart from
        // a normal one.
        param.AddField("tbox_id", tboxID);
        param.AddField("timeout", isTimeOut ? 1 : 0);

        // Set just before the send. It is cleared in the reply callback and in the failure
        // callback, which also covers the -2 that Send gives for an empty reply.
        isSuceesTreasureResult = true;
        Send(Command("game_tbox_result", 0, param), json =>
        {
            isSuceesTreasureResult = false;
            // Without a result field, treasureResult stays null from the reset above.
            if (json.list[0].HasField("result"))
                DataParseForUnity_treasureResult(json.list[0]["result"].ToString());
        }, errorCode => isSuceesTreasureResult = false, "game_tbox_result");
    }

    /// <summary>
    /// Unlike GameResult, this does not touch the streak counters, and it sends no quest counts.
    /// </summary>
    public void SendChampGameResult(bool isClear, int score, int level, int moves, int addMoveCnt, int item1, int item2, int item3, int item4, int item5, int continueType, int extra = 0)
    {
        if (IsOffLine || !HasCAUID())
            return;

        if (isClear)
            EventMission.Notifier.ChampLevelClear();
        JSONObject param = GameResultParams(isClear, score, level, moves, addMoveCnt, item1, item2, item3, item4, item5, continueType);
        param.AddField("extra", extra);
        Send(Command("champ_game_result", 0, param), json =>
        {
            // A cleared crown level moves the league level on; the lobby then plays the crown clear (StageManager).
            if (!isClear || !json.HasSuccess())
                return;
            GameGlobalData.isClearChampLevel = true;
            // The first-level flag is set from whether level 1 was just cleared, before the league
            // level is raised.
            ChampManager.SetUseClearFirstLevel(level == 1);
            ChampManager.IncreaseLeagueLevel();
            // This is evaluated after IncreaseLeagueLevel, so it sees the raised league level.
            ChampManager.SetIsClearLastChampLevel(ChampManager.IsUserClearAllChampLevel());
        }, null, "champ_game_result");
    }

    public void RefreshRankDataTbox(int level, int score)
    {
        RefreshRankDataTbox(level, score, 0);
    }

    public void TestQuestNetwork()
    {
        AskNewQuestForServer();
    }
    #endregion

    #region League
    private bool HasLeagueAccount()
    {
        // A null, "off" or "none" account id means no league account. Unlike HasCAUID, this reads
        // userInfo rather than LocalDataManager.
        return userInfo.ca_uid != null && userInfo.ca_uid != "off" && userInfo.ca_uid != "none";
    }

    /// <summary>
    /// Asks for the end-of-league reward (league_reward); CallforCheckRewardByBestHTTP reads it.
    /// </summary>
    public void CheckLeagueReward()
    {
        if (!HasLeagueAccount())
        {
            // Without an account nothing is sent, and the flags are left as completed: network
            // complete true, reward check false.
            GameGlobalData.isCompleteLeagueNetwork = true;
            GameGlobalData.CheckingLeagueReward = false;
            return;
        }

        // Built by hand rather than through Command, so the device and account fields are always
        // added. It is sent as printed text through the BestHTTP call instead of Send.
        JSONObject param = new JSONObject(JSONObject.Type.OBJECT);
        AddDeviceAndVersionAndCAUID(ref param);
        JSONObject request = new JSONObject(JSONObject.Type.OBJECT);
        request.SetCMD("league_reward");
        request.AddField("params", param);
        CallforCheckRewardByBestHTTP(request.Print());
    }

    /// <summary>
    /// The once-a-day league check at lobby start.
    /// </summary>
    public void CheckLeagueJoinableLogin()
    {
        CheckLeagueJoinable();
    }

    /// <summary>
    /// The join check reads the same league_check reply as LeagueAvailableCheck.
    /// </summary>
    private void CallforLeagueCheckByBestHTTP(string message)
    {
        CallforLeagueAvailableCheckByBestHTTP(message);
        // The join flags are set only after the shared league_check parser has returned.
        GameGlobalData.leagueJoinComplete = true;
        GameGlobalData.isLeagueNetworking = false;
    }

    /// <summary>
    /// Ranking for the league popup; isLeagueNetworking is cleared once the popup shows.
    /// </summary>
    public void RequestLeagueRank()
    {
        RequestLeagueRankDataOnly();
        // The coroutine waits on the Facebook popup, while the rank data request goes out on its
        // own.
        StartCoroutine(KeepWaitFBPopupClosed());
    }
    #endregion

    #region World ranking
    public void GetWorldRankByLevel(Action<string, string, int> OnSuccess, Action OnFailed)
    {
        // The type string picks the board: "level" here, "gold" and "crystal" below.
        GetWorldRank("level", OnSuccess, OnFailed);
    }

    public void GetWorldRankByGoldTrophy(Action<string, string, int> OnSuccess, Action OnFailed)
    {
        GetWorldRank("gold", OnSuccess, OnFailed);
    }

    public void GetWorldRankByCrystalTrophy(Action<string, string, int> OnSuccess, Action OnFailed)
    {
        GetWorldRank("crystal", OnSuccess, OnFailed);
    }

    /// <summary>
    /// OnSuccess gets the raw ranking object ("ca_uid|fb_uid|name": "value"), the raw champ-point
    /// object (ca_uid: "point") and the player's own rank.
    /// </summary>
    private void GetWorldRank(string type, Action<string, string, int> OnSuccess, Action OnFailed)
    {
        JSONObject param = new JSONObject();
        param.AddField("type", type);
        Send(Command("get_world_rank", 0, param), json =>
        {
            JSONObject element = json.list[0];
            if (!json.HasSuccess() || !element.HasField("result"))
            {
                OnFailed();
                return;
            }
            // A reply without champ points passes "{}", and one without my_rank passes 0, so
            // OnSuccess always gets three values.
            OnSuccess(element["result"].ToString(), element.HasField("champ") ? element["champ"].ToString() : "{}",
                element.HasField("my_rank") ? (int)element["my_rank"].i : 0);
        }, errorCode => OnFailed(), "get_world_rank");
    }
    #endregion

    #region Champ league
    /// <summary>
    /// Kept at index gid - 1, so the list can hold null entries for maps not yet fetched.
    /// </summary>
    public List<GameInfo_Json> champMapDatatList = new List<GameInfo_Json>();
    public List<SubGameInfo_Json> champSubMapDataList = new List<SubGameInfo_Json>();

    // The champ maps are kept in a file; these keys hold the level range they were fetched for.
    private const string KEY_CHAMP_MAP_START_LEVEL = "ChampMapStartLevel";
    private const string KEY_CHAMP_MAP_USE_LEVEL = "ChampMapUseLevel";
    private static string ChampMapPath { get { return Application.persistentDataPath + "/ChampMapData.txt"; } }

    public int GetStartLevel()
    {
        // -1 is returned when no range has been saved yet.
        return PlayerPrefs.GetInt(KEY_CHAMP_MAP_START_LEVEL, -1);
    }

    public int GetUseLevel()
    {
        return PlayerPrefs.GetInt(KEY_CHAMP_MAP_USE_LEVEL, -1);
    }

    public void SetLocalChampMapData()
    {
        // Cleared first, so a missing file leaves both lists empty. The saved range keys are not
        // checked here.
        champMapDatatList.Clear();
        champSubMapDataList.Clear();
        if (!File.Exists(ChampMapPath))
            return;

        NewGameLevelDataContainer data = JsonUtility.FromJson<NewGameLevelDataContainer>(File.ReadAllText(ChampMapPath));
        if (data.game != null)
            champMapDatatList.AddRange(data.game);
        if (data.game_sub != null)
            champSubMapDataList.AddRange(data.game_sub);
    }

    /// <summary>
    /// Fetches count champ maps from startLevel (get_champ_map). A map is kept at index gid - 1, and
    /// all maps are saved for the current league range.
    /// </summary>
    public void GetChampMapData(Action<bool> OnComplete, int startLevel, int count)
    {
        JSONObject param = new JSONObject();
        param.AddField("start_level", startLevel);
        param.AddField("count", count);
        Send(Command("get_champ_map", 0, param), json =>
        {
            if (!json.HasSuccess() || !json.list[0].HasField("result"))
            {
                OnComplete(false);
                return;
            }
            // When the saved range differs from the current league's range, the old maps are
            // dropped. When it matches, new maps are merged into those already held.
            if (GetStartLevel() != GameGlobalData.champ_league_start_level || GetUseLevel() != GameGlobalData.champ_league_use_level)
            {
                champMapDatatList.Clear();
                champSubMapDataList.Clear();
            }

            NewGameLevelDataContainer data = JsonUtility.FromJson<NewGameLevelDataContainer>(json.list[0]["result"].ToString());
            // A reply without a game list is treated as empty.
            foreach (GameInfo_Json map in data.game ?? new List<GameInfo_Json>())
            {
                // Pads with nulls up to gid. For example, with 2 maps held and gid 5 arriving,
                // three nulls are added (count 5) and index 4 takes the map.
                while (champMapDatatList.Count < map.gid)
                    champMapDatatList.Add(null);
                champMapDatatList[map.gid - 1] = map;
            }
            // Sub maps are appended in reply order, not placed by gid.
            if (data.game_sub != null)
                champSubMapDataList.AddRange(data.game_sub);

            NewGameLevelDataContainer saved = new NewGameLevelDataContainer();
            saved.game = champMapDatatList;
            saved.game_sub = champSubMapDataList;
            // The merged lists are written first and the range keys updated after them, so the
            // file and the keys describe the same fetch.
            File.WriteAllText(ChampMapPath, JsonUtility.ToJson(saved));
            PlayerPrefs.SetInt(KEY_CHAMP_MAP_START_LEVEL, GameGlobalData.champ_league_start_level);
            PlayerPrefs.SetInt(KEY_CHAMP_MAP_USE_LEVEL, GameGlobalData.champ_league_use_level);
            OnComplete(true);
        }, errorCode => OnComplete(false), "get_champ_map");
    }

    private ChampLeague.ChampManager ChampManager { get { return Singleton<MetaContentsManager>.Instance.champLeagueManager; } }

    /// <summary>
    /// handler gets whether a reward of the last league is waiting; the reward goes to ChampManager.
    /// </summary>
    public void RequestChampCheckReward(Action<bool> handler)
    {
        Send(Command("champ_check_reward", 0), json =>
        {
            // The reward data goes to ChampManager even when no reward is waiting. The handler
            // gets true only for "Y".
            ChampCheckRewardResult result = JsonUtility.FromJson<ChampCheckRewardResult>(json.list[0].ToString());
            ChampManager.SetRewardData(ref result);
            handler(result.reward_available == "Y");
        }, errorCode => handler(false), "champ_check_reward");
    }

    public void RequestChampCheck(Action<bool> handler, Action OnNetFail)
    {
        Send(Command("champ_check", 0), json =>
        {
            // A refused check calls only handler(false). A transport failure calls OnNetFail
            // first, so a caller can tell the two apart by OnNetFail.
            if (!json.HasSuccess())
            {
                handler(false);
                return;
            }
            ChampCheckResult result = JsonUtility.FromJson<ChampCheckResult>(json.list[0].ToString());
            ChampManager.InitializeData(ref result);
            handler(true);
        }, errorCode =>
        {
            if (OnNetFail != null)
                OnNetFail();
            handler(false);
        }, "champ_check");
    }

    public void RequestChampJoin(Action<bool> handler, Action OnFail)
    {
        Send(Command("champ_join", 0), json =>
        {
            // The handler gets the success flag of the join reply. OnFail runs only on transport
            // failure.
            handler(JsonUtility.FromJson<ChampJoinResult>(json.list[0].ToString()).success);
        }, errorCode =>
        {
            if (OnFail != null)
                OnFail();
            handler(false);
        }, "champ_join");
    }

    public void RequestChampRank(Action<bool> handler)
    {
        Send(Command("champ_rank", 0), json =>
        {
            // The result must be a list, because UpdateRank takes it as a list of rank entries.
            if (!json.HasSuccess() || !json.list[0].HasField("result") || json.list[0]["result"].list == null)
            {
                handler(false);
                return;
            }
            List<JSONObject> rankList = json.list[0]["result"].list;
            ChampManager.LeagueData.UpdateRank(ref rankList);
            handler(true);
        }, errorCode => handler(false), "champ_rank");
    }
    #endregion

    #region Event mission
    public void RequestEventMissionInfo(Action<EventMissionInfoResult> OnSuccess, Action OnFail)
    {
        Send(Command("get_event_mission", 0), json =>
        {
            if (!json.HasSuccess() || !json.list[0].HasField("result"))
            {
                // A refused request passes null to OnSuccess. OnFail is kept for transport
                // failures.
                OnSuccess(null);
                return;
            }
            OnSuccess(JsonUtility.FromJson<EventMissionInfoResult>(json.list[0]["result"].ToString()));
        }, errorCode => OnFail(), "get_event_mission");
    }

    public void RequestEventMissionProgress(int evtID, int mid, int count)
    {
        JSONObject param = new JSONObject();
        param.AddField("ev_id", evtID);
        param.AddField("mid", mid);
        param.AddField("count", count);
        // The reply is only logged; no caller hears whether the progress was accepted.
        Send(Command("set_event_mission_progress", 0, param), json =>
        {
            EventMissionProgressResult result = JsonUtility.FromJson<EventMissionProgressResult>(json.list[0].ToString());
            Debug.LogFormat("[EventMission] progress {0}/{1} +{2} : {3} {4}", evtID, mid, count, result.success, result.result);
        }, null, "set_event_mission_progress");
    }

    public void RequestEventMissionClaim(int evtID, int mid, Action<bool> OnResult)
    {
        JSONObject param = new JSONObject();
        param.AddField("ev_id", evtID);
        param.AddField("mid", mid);
        // The claim counts only when the reply reports success; any failure passes false.
        Send(Command("set_event_mission_claim", 0, param), json => OnResult(json.HasSuccess()), errorCode => OnResult(false), "set_event_mission_claim");
    }

    public void RequestEventMissionBonusClaim(int evtID, Action<bool> OnResult)
    {
        JSONObject param = new JSONObject();
        param.AddField("ev_id", evtID);
        Send(Command("set_event_mission_bonus", 0, param), json => OnResult(json.HasSuccess()), errorCode => OnResult(false), "set_event_mission_bonus");
    }
    #endregion

    #region Buy 2 get 1, share reward, GDPR, Amazon challenge
    /// <summary>
    /// OnResult gets the server code: 200 = bonus given, -1 = no answer (try again later). The user
    /// info sent with it brings the bonus coins the server gave.
    /// </summary>
    public void RequestB2G1BonusEarned(Buy2Get1Manager.Type type, int bonusID, Action<int> OnResult)
    {
        JSONObject param = new JSONObject();
        param.AddField("type", (int)type);
        param.AddField("bonus_id", bonusID);
        JSONObject batch = new JSONObject();
        batch.Add(Command("set_b2g1_bonus", 0, param));
        // user_info rides along as id 1. It is applied before OnResult runs, so the handler
        // already sees the bonus coins.
        batch.Add(Command("user_info", 1));
        Send(batch, json =>
        {
            if (json.list.Count > 1 && json.list[1].HasField("result") && json.list[1]["success"].b)
                SetUserInfo(json.list[1]["result"]);
            OnResult(JsonUtility.FromJson<ReqB2G1BonusResult>(json.list[0].ToString()).code);
        }, errorCode => OnResult(-1), "set_b2g1_bonus");
    }

    public void RequestB2G1CooltimeStart()
    {
        // Sent without handlers; the answer is ignored.
        Send(Command("set_b2g1_cooltime", 0), null, null, "set_b2g1_cooltime");
    }

    /// <summary>
    /// Claims the share reward; both callbacks get the server code (or the transport error). The
    /// reward's coins are the player's once the server gives them.
    /// </summary>
    public void ClaimShareReward(Action<int> OnSuccess, Action<int> OnFail)
    {
        Send(Command("set_share_reward", 0), json =>
        {
            JSONObject element = json.list[0];
            // A reply without a code field gives code 0.
            int code = element.HasField("code") ? (int)element["code"].i : 0;
            if (json.HasSuccess())
            {
                // On success, the configured share coin reward is added to the local coin count
                // before OnSuccess runs.
                userInfo.coin += GameGlobalData.share_function_coin_reward;
                OnSuccess(code);
            }
            else
                OnFail(code);
        }, OnFail, "set_share_reward");
    }

    public void UploadGDPRStatus(Dorteria.GDPR.GDPR_STATUS status)
    {
        JSONObject param = new JSONObject();
        // This uses SetCAUID, not Command, so only the account id and the status are sent, with no
        // device or version fields.
        param.SetCAUID();
        param.AddField("status", (int)status);
        JSONObject request = new JSONObject();
        request.SetCMD("set_gdpr");
        request.AddField("params", param);
        // The status is stored locally for any non-empty reply; the reply's success flag is not
        // read.
        Send(request, json => GameGlobalData.uploadGDPR_Status = status, null, "set_gdpr");
    }

    /// <summary>
    /// Asks for the reward of an Amazon challenge moment; emits true when the reward popup has
    /// something to show.
    /// </summary>
    public IObservable<bool> ReqAmazonRewardInfo(AWSChallenge.MOMENT_TYPE moment)
    {
        // A request is sent on each subscription. Either path emits exactly one value and
        // completes. The returned disposable does nothing, so unsubscribing does not stop the
        // request.
        return Observable.Create<bool>(observer =>
        {
            JSONObject param = new JSONObject();
            param.AddField("moment", moment.ToString());
            Send(Command("get_aws_reward", 0, param), json =>
            {
                ResultAmazonRewardInfo info = json.HasSuccess() && json.list[0].HasField("result")
                    ? JsonUtility.FromJson<ResultAmazonRewardInfo>(json.list[0]["result"].ToString()) : null;
                // A reward counts only when it has a notification URL. The popup's Info is set
                // before OnNext, so subscribers find it ready.
                bool exist = info != null && !string.IsNullOrEmpty(info.reward_notification_url);
                if (exist)
                    PopupSingleton<AwsChallengeRewardPopup>.Instance.Info = info;
                observer.OnNext(exist);
                observer.OnCompleted();
            }, errorCode =>
            {
                observer.OnNext(false);
                observer.OnCompleted();
            }, "get_aws_reward");
            return Disposable.Create(() => { });
        });
    }
    #endregion

    #region Coin purchase
    /// <summary>
    /// Sends a paid coin purchase (buy_coin with user_info). On success the stashed receipt is
    /// removed.
    /// </summary>
    public void SendBuyCoin(UnityEngine.Purchasing.PurchaseEventArgs _purchaseEvt, string coinId, int cid, Action OnSuccess, Action OnFail)
    {
        string message = CreateReqBuyCoin(_purchaseEvt, coinId, cid);
        // This calls the proxy directly and checks the reply shape itself: exactly two entries,
        // each with a success field. Anything else is reported as a server error.
        proxy.SendMessage(serverURL, message, retry, connectionTimeout, timeout, (response, cmd, tried) =>
        {
            JSONObject json = new JSONObject(response.DataAsText);
            if (json.list == null || json.list.Count != 2 || !json.list[0].HasField("success") || !json.list[1].HasField("success"))
            {
                Singleton<FacebookManager>.Instance.SendAppEventIAPFail("GameServer error");
                OnFail();
                return;
            }

            // User info is applied whenever its own entry succeeded, even when buy_coin itself
            // failed.
            if (json.list[1]["success"].b)
                SetUserInfo(json.list[1]["result"]);
            if (!json.list[0]["success"].b || !json.list[1]["success"].b)
            {
                Singleton<FacebookManager>.Instance.SendAppEventIAPFail("GameServer fail");
                OnFail();
                return;
            }

            // Purchase analytics are skipped for test purchases and when no purchase info is set.
            // The first-purchase event uses pay_count after SetUserInfo has updated it.
            if (GameGlobalData.coinPurchaseInfo != null && !IsTestPurchase(json.list[0]["result"]))
            {
                if (userInfo.pay_count == 1)
                {
                    Singleton<FacebookManager>.Instance.SendAppEventPlayerFirstPurchase(GameGlobalData.coinPurchaseInfo.purchaseCoin,
                        _purchaseEvt.purchasedProduct.metadata.localizedPrice.ToString(), cid, false, false);
                }
                Singleton<FacebookManager>.Instance.SendAppEventCoinEarned(GameGlobalData.coinPurchaseInfo.purchaseCoin, "Purchased with Real Money", false, true);
            }

            // The stashed receipt is removed only after a full success. It stays stashed on every
            // failure path.
            OnSuccess();
            if (purchaseReceipt != null)
            {
                ReceiptStash.Instance.RemoveReceipt(purchaseReceipt);
                purchaseReceipt = null;
            }
        }, errorCode =>
        {
            Singleton<FacebookManager>.Instance.SendAppEventIAPFail("HTTP Error " + errorCode);
            OnFail();
        }, "8888_COIN_BUY");
    }
    #endregion

    #region Facebook pictures and logs
    /// <summary>
    /// The profile picture of a Facebook user, through the Graph API; null when none came.
    /// </summary>
    public void GetImage(string fb_uid, ResponseImgDelegate callback)
    {
        // With no user id or no Facebook login, the callback gets null at once and no request is
        // made.
        if (string.IsNullOrEmpty(fb_uid) || !FB.IsLoggedIn)
        {
            callback(null);
            return;
        }
        // This asks the Graph API for a 128×128 square picture.
        FB.API("/" + fb_uid + "/picture?type=square&width=128&height=128", HttpMethod.GET, result =>
        {
            // Any error is passed on as a null texture.
            callback(string.IsNullOrEmpty(result.Error) ? result.Texture : null);
        });
    }

    /// <summary>
    /// Logs an event with its URL through the app-event path (whose Jandi part posts only listed
    /// events in dev builds).
    /// </summary>
    public void SendAppEventToJandi(string eventName, string url)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        // The URL rides as the single "URL" parameter, with no value argument.
        param["URL"] = url;
        Singleton<FacebookManager>.Instance.SendAppEvent(eventName, null, param);
    }
    #endregion
}
