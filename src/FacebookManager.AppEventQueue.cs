/*
 * Builds analytics app events for many game moments and routes all of them through SendAppEvent.
 * Each Send method fills a Dictionary<string, object> with parameters, mostly through
 * AppEventParameters.SetParam and partly from values it computes, then passes an event name and a
 * valueToSum. While the Facebook SDK is not initialized, SendAppEvent packs the event into an
 * AppEventData and hands it to PushAppEventQueue. Once the SDK is ready, any pending queue is
 * flushed before the current event is logged through AppEventManager. In dev builds the event is
 * also posted to a Jandi channel. The methods share the queue fields, the isQueueFlushing flag,
 * and the static listSendToJandiAppEvents list and jandiURL that InitSendToJandi prepares.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using System.Linq;
using BestHTTP;
using JsonFx.Json;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using AppEventParam;
using Firebase.Analytics;

/// <summary>
/// Manages Facebook API
/// </summary>
public partial class FacebookManager : Singleton<FacebookManager>
{
    #region app event handling

    /// <summary>
    /// Send app event, or queue it until the Facebook SDK is initialized
    /// </summary>
    public void SendAppEvent(string appEventName, float? valueToSum, Dictionary<string, System.Object> parameters, bool forceSend = false)
    {
        // Nothing is logged on this path and the method returns right after queuing. The queued
        // copy keeps a reference to the caller's dictionary, not a snapshot, and the
        // IS_USER_UNDER_13 rewrite and Jandi mirror below are not applied to it here.
        if (FB.IsInitialized == false)
        {
            AppEventData sendData = new AppEventData();
            sendData.eventName = appEventName;
            sendData.valueToSum = valueToSum;
            sendData.param = parameters;
            // forceSend is only stored on the queued entry. The initialized path below never reads
            // it.
            sendData.isForce = forceSend;

            PushAppEventQueue(sendData);

            return;
        }

        // Pending events are flushed before the current one is logged, so earlier queued events
        // reach analytics first. The isQueueFlushing check keeps a second flush from starting
        // while one is already running.
        if (isQueueFlushing == false && queueAppEvent.Count > 0)
        {
            FlushAppEventQueue();
        }

        //CoppaGDPRChecker에서 AppEvent를 호출하므로 여기서 당장 파라미터 수정을 해준다.
        if (parameters.ContainsKey("IS_USER_UNDER_13"))
        {
            // If the key is present, its value is overwritten with false through SetParam,
            // whatever the caller supplied. Dictionaries without the key are left alone. This
            // changes the caller's own dictionary object.
            AppEventParameters.SetParam(parameters, ParamType.IS_USER_UNDER_13, false);
        }

        // The Facebook log comes first. The Jandi mirror after it returns at once in non-dev
        // builds, so release builds only perform the Facebook log.
        AppEventManager.Instance.LogFacebookEvent(appEventName, valueToSum, parameters, true);
        SendAppEventToJandi(appEventName, valueToSum, parameters);
    }

    /// <summary>
    /// 게임 첫 설치일, 2 days, 7 days, 30 days after install 리텐션 체크하는 메소드
    /// </summary>
    /// <param name="retentionString"></param>
    public void AppsFlyerRetentionEvent(string retentionString)
    {
        // A stored value of 1 means this retention key was already reported, so each
        // retentionString is sent at most once per device's local data.
        if (LocalDataManager.Instance.GetAppsFlyerEventLog(retentionString) == 1)
        {
            return;
        }

        // The log entry is written before the tracker call. If that call does not get through, the
        // event is still marked as sent and is not tried again.
        LocalDataManager.Instance.SetAppsFlyerEventLog(retentionString);
        AppEventManager.Instance.LogAdTrackerEvent(retentionString, null, true, true);
    }

    /// <summary>
    /// Jandi 메시지 전송에 필요한 어플 이벤트 리스트. Jandi 채널 용량 때문에 특정 이벤트만 보내도록 지정한다.
    /// </summary>
    private void InitSendToJandi()
    {
        // The list is emptied on every call and nothing here adds names to it. SendAppEventToJandi
        // therefore posts only for event names that are added after this runs.
        listSendToJandiAppEvents.Clear();

        // In non-dev builds the method stops after clearing, so jandiURL keeps whatever value it
        // already had.
        if ((Version_TP.Instance.isDevVersion == false))
        {
            return;
        }

        // Dev builds point the mirror at the normal channel URL. This must happen before
        // SendAppEventToJandi builds its Uri from jandiURL.
        jandiURL = URL_JANDI_NORMAL;
    }

    /// <summary>
    /// Jandi 채널에 앱 이벤트 전송
    /// </summary>
    private static void SendAppEventToJandi(string eventName, float? valueToSum = null, Dictionary<string, System.Object> dicParam = null)
    {
        // Static, and gated twice: the build must be a dev version and the event name must be in
        // listSendToJandiAppEvents. Otherwise the method does nothing.
        if ((Version_TP.Instance.isDevVersion == false))
        {
            return;
        }

        if (listSendToJandiAppEvents.Contains(eventName))
        {
            // Each mirrored event is sent as a separate POST request. The Accept header asks for
            // the Jandi v2 JSON format, and the body is JSON.
            HTTPRequest webRequest = new HTTPRequest(new Uri(jandiURL), HTTPMethods.Post);
            webRequest.AddHeader("Accept", "application/vnd.tosslab.jandi-v2+json");
            webRequest.AddHeader("Content-Type", "application/json");

            JandiAppEvent jandiData = new JandiAppEvent();
            jandiData.body = eventName;
            jandiData.connectColor = "#FAC11B";
            // connectInfo is an ordered list of label/value pairs. It holds the player UID first,
            // then valueToSum, then every event parameter.
            jandiData.connectInfo = new List<JandiConnectInfo>();

            jandiData.connectInfo.Add(new JandiConnectInfo("CA_UID", AppEventParameters.GetPlayerUID()));
            // valueToSum is sent as text, with the literal "null" when it is absent. For example,
            // 5 with {"LEVEL_NUMBER": 12} gives three entries: CA_UID, _vts "5" and LEVEL_NUMBER
            // "12".
            jandiData.connectInfo.Add(new JandiConnectInfo("_vts", (valueToSum == null ? ("null") : (valueToSum.ToString()))));

            foreach (var key in dicParam.Keys)
            {
                // Each parameter value is turned into text with ToString, so numbers and flags
                // arrive as strings in the message.
                jandiData.connectInfo.Add(new JandiConnectInfo(key, dicParam[key].ToString()));
            }

            string strJsonJandiData = JsonWriter.Serialize(jandiData);

            // The JsonFx output is encoded as UTF-8 bytes for the raw body. Send is called with no
            // callback, so the response and any failure are not observed here.
            var bytes = System.Text.Encoding.UTF8.GetBytes(strJsonJandiData.ToCharArray());
            webRequest.RawData = bytes;
            webRequest.Send();
        }
    }

#endregion

    #region Medal Scene

    /// <summary>
    /// App Event - MEDAL_POINT_EARNED_M
    /// </summary>
    /// <param name="earned"></param>
    public void SendMedalPointEarned(int earned, string location)
    {
        // Collects the player profile, the timestamp, the league and the buff state, plus the
        // medal amount and its source. The earned amount is also used as valueToSum.
        Dictionary<string, System.Object> dicParam = new Dictionary<string, object>();

        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_UID);
        AppEventParameters.SetParam(dicParam, ParamType.DID_PLAYER_EVER_PAY);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_COIN_BALANCE_BEFORE_EVENT);
        // The highest playable level is computed here as the server-side game_level plus one,
        // rather than through SetParam.
        dicParam["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = NetworkManager.Instance.userInfo.game_level + 1;
        AppEventParameters.SetParam(dicParam, ParamType.TIME_STAMP_DAY);
        AppEventParameters.SetParam(dicParam, ParamType.TIME_STAMP_TIME_IN_A_DAY);
        dicParam["MEDAL_POINT_AMOUNT"] = earned;
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_WHICH_LEAGUE);
        AppEventParameters.SetParam(dicParam, ParamType.IS_TBOX_BUFF_ON);
        if (location.Equals("Quest"))
        {
            // The Quest source reports league_honor_point as it stands for the balance before the
            // event.
            dicParam["PLAYER_MEDAL_BALANCE_BEFORE_EVENT"] = NetworkManager.Instance.userInfo.league_honor_point;
        }
        else
        {
            //일일 매칭은 미들 매칭에서 포인트가 추가되었음에도 불구하고 메달이 업데이트되어있지 않기 때문에, 포인트를 직접 계산하여 제공한다.
            //미들 매칭과 일일 매칭에서 포인트가 겹치는 경우는 없다.
            dicParam["PLAYER_MEDAL_BALANCE_BEFORE_EVENT"] = NetworkManager.Instance.userInfo.league_honor_point - earned;
        }
        // location is stored verbatim, so the Quest comparison above is case-sensitive and exact.
        dicParam["EARNED_BY"] = location;

        // The int amount is widened to float so that summing the event value totals the medal
        // points earned.
        float newChampsLeaguePoint = earned;

        SendAppEvent("MEDAL_POINT_EARNED_M", newChampsLeaguePoint, dicParam);

    }


    #endregion

    #region Game Play
    /// <summary>
    /// Send App Event - ITEM_BOOSTER_USED_FOR_CLEAR
    /// </summary>
    public void SendAppeventBoosterUseHistory(int level)
    {
        // The history must hold exactly three counts, in the order PLUS3, UFO, TURTLE. A null
        // array or any other length drops the event silently.
        int[] boosterHistory = LocalDataManager.Instance.GetStartItemUseHistory(level);
        if (boosterHistory == null || boosterHistory.Length != 3)
        {
            return;
        }

        // An all-zero history means no booster was used on this level, so no event is sent.
        bool isZeroData = true;

        for (int i = 0; i < boosterHistory.Length; i++)
        {
            if (boosterHistory[i] != 0)
            {
                isZeroData = false;
                break;
            }
        }
        if (isZeroData == true)
        {
            return;
        }

        Dictionary<string, System.Object> dicParam = new Dictionary<string, object>();


        dicParam["LEVEL_NUMBER"] = level;
        dicParam["PLUS3"] = boosterHistory[0];
        dicParam["UFO"] = boosterHistory[1];
        dicParam["TURTLE"] = boosterHistory[2];
        // SUM is the total of the three counts. For example, [1, 0, 2] gives 3.
        dicParam["SUM"] = boosterHistory[0] + boosterHistory[1] + boosterHistory[2];

        //add new params for checking Booster usage under 'Party day' and 'Hard level'
        AppEventParameters.SetParam(dicParam, ParamType.IS_PARTY_TIME);
        // Hard-level state is sent as 1 or 0 instead of a bool.
        dicParam["IS_HARD_LEVEL"] = HardLevelManager.Instance.IsHardLevel(level) ? 1 : 0;
      
        SendAppEvent("ITEM_BOOSTER_USED_FOR_CLEAR", 0, dicParam);
    }

    /// <summary>
    /// Send App Event - INGAME_ITEM_CONSUMED_M
    /// </summary>
    public void SendAppeventInGameItemUseHistory(int level)
    {
        // The history must hold exactly five counts, in the order PUNCHGUN, SHOVEL, CROSSDART,
        // NETGUN, SCISSORS. Anything else, or all zeros, sends nothing.
        int[] items = LocalDataManager.Instance.GetInGameItemUseHistory(level);

        if (items == null || items.Length != 5)
        {
            return;
        }

        bool isZeroData = true;

        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != 0)
            {
                isZeroData = false;
                break;
            }
        }
        if (isZeroData == true)
        {
            return;
        }

        Dictionary<string, System.Object> dicParam = new Dictionary<string, object>();


        dicParam["LEVEL_NUMBER"] = level;
        // Stages are 15 levels wide, using integer division. Levels 1 to 15 give stage 1, 16 gives
        // 2, 30 gives 2 and 31 gives 3. Level 0 also gives 1, because C# division truncates toward
        // zero.
        dicParam["STAGE_NUMBER"] = ((level - 1) / 15) + 1;
        dicParam["PUNCHGUN"] = items[0];
        dicParam["SHOVEL"] = items[1];
        dicParam["CROSSDART"] = items[2];
        dicParam["NETGUN"] = items[3];
        dicParam["SCISSORS"] = items[4];

        // SUM adds all five item counts. For example, [2, 0, 1, 0, 0] gives 3.
        dicParam["SUM"] = items[0] + items[1] + items[2] + items[3] + items[4];

        //add new params for checking Booster usage under 'Party day' and 'Hard level'
        AppEventParameters.SetParam(dicParam, ParamType.IS_PARTY_TIME);
        dicParam["IS_HARD_LEVEL"] = HardLevelManager.Instance.IsHardLevel(level) ? 1 : 0;
      
        SendAppEvent("INGAME_ITEM_CONSUMED_M", 0, dicParam);
    }
#endregion

    #region League Scene

    /// <summary>
    /// App Event - LEAGUE_ICON_CLICKED_M
    /// </summary>
    public void SendAppEventLeagueIconClick()
    {
        // Only profile parameters are sent here, with value 0, so the event is useful as a count
        // of clicks. The Quest icon event below sends the same parameter set under a different
        // name.
        Dictionary<string, System.Object> dicParam = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(dicParam, ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(dicParam, ParamType.PLAYER_VIP_TIER);
        AppEventParam.AppEventParameters.SetParam(dicParam, ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParam.AppEventParameters.SetParam(dicParam, ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(dicParam, ParamType.PLAYER_WHICH_LEAGUE);
        AppEventParam.AppEventParameters.SetParam(dicParam, ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(dicParam, ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(dicParam, ParamType.PLAYER_DAYS_SINCE_INSTALL);

        SendAppEvent("LEAGUE_ICON_CLICKED_M", 0, dicParam);
    }
#endregion

    #region Quest Scene

    /// <summary>
    /// 퀘스트 버튼 클릭 시
    /// </summary>
    public void SendAppEventQuestIconClick()
    {
        // Mirrors the league icon click: same eight profile parameters, same zero value, different
        // event name.
        Dictionary<string, System.Object> dicParam = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(dicParam, ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(dicParam, ParamType.PLAYER_VIP_TIER);
        AppEventParam.AppEventParameters.SetParam(dicParam, ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParam.AppEventParameters.SetParam(dicParam, ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(dicParam, ParamType.PLAYER_WHICH_LEAGUE);
        AppEventParam.AppEventParameters.SetParam(dicParam, ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(dicParam, ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(dicParam, ParamType.PLAYER_DAYS_SINCE_INSTALL);

        SendAppEvent("QUEST_ICON_CLICKED_M", 0, dicParam);
    }
#endregion

    #region Level Store
    /// <summary>
    /// Send App Event - INGAME_ITEM_PURCHASED_M
    /// </summary>
    public void SendAppeventInGameItemPurchaseHistory(int level)
    {
        // Same shape and guards as the consumption event, but it reads the purchase history.
        // Exactly five counts are needed, and at least one must be non-zero.
        int[] items = LocalDataManager.Instance.GetInGameItemPurchaseHistory(level);
        if (items == null || items.Length != 5)
        {
            return;
        }

        bool isZeroData = true;

        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != 0)
            {
                isZeroData = false;
                break;
            }
        }


        if (isZeroData == true)
        {
            return;
        }

        Dictionary<string, System.Object> dicParam = new Dictionary<string, object>();


        dicParam["LEVEL_NUMBER"] = level;
        // Uses the same 15-levels-per-stage rule as the consumption event, so level 45 reports
        // stage 3.
        dicParam["STAGE_NUMBER"] = ((level - 1) / 15) + 1;
        dicParam["PUNCHGUN"] = items[0];
        dicParam["SHOVEL"] = items[1];
        dicParam["CROSSDART"] = items[2];
        dicParam["NETGUN"] = items[3];
        dicParam["SCISSORS"] = items[4];
        dicParam["SUM"] = items[0] + items[1] + items[2] + items[3] + items[4];

        //add new params for checking Booster usage under 'Party day' and 'Hard level'
        AppEventParameters.SetParam(dicParam, ParamType.IS_PARTY_TIME);
        dicParam["IS_HARD_LEVEL"] = HardLevelManager.Instance.IsHardLevel(level) ? 1 : 0;
      
        SendAppEvent("INGAME_ITEM_PURCHASED_M", 0, dicParam);
    }


#endregion

    #region CHAMP_LEAGUE
    /// <summary>
    ///  App Event - LEAGUE_FINISHED_M
    ///  리그 종료 시
    /// </summary>
    public void SendAppeventLeagueFinished()
    {
        Dictionary<string, System.Object> dicParam = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(dicParam, ParamType.PLAYER_VIP_TIER);

        // The click count is read before the N/A check because it also becomes valueToSum. The N/A
        // branch then resets it to 0.
        int iconClickCount = AppEventInfo.leagueFinished.IconClickCount();

        dicParam["PLAYER_FINISHED_LEAGUE"] = AppEventInfo.leagueFinished.FinishedLeague;
        dicParam["PLAYER_LEAGUE_RANK"] = AppEventInfo.leagueFinished.LeagueRank;

        // Equals compares the stored values with the string "N/A". If either the league or the
        // rank is N/A, the click count is reported as "N/A" and the summed value is 0.
        if (dicParam["PLAYER_FINISHED_LEAGUE"].Equals("N/A") || dicParam["PLAYER_LEAGUE_RANK"].Equals("N/A"))
        {
            dicParam["LEAGUE_ICON_CLICK_COUNT"] = "N/A";
            iconClickCount = 0;
        }
        else
        {
            // With a known league and rank, the same count appears both as the parameter and as
            // valueToSum.
            dicParam["LEAGUE_ICON_CLICK_COUNT"] = iconClickCount;
        }

        dicParam["PLAYER_FINISHED_LEAGUE_MEDAL"] = AppEventInfo.leagueFinished.Medal;

        SendAppEvent("LEAGUE_FINISHED_M", iconClickCount, dicParam);
    }

    #endregion

    #region GDPR/COPPA
    /// <summary>
    /// GDPR에 대한 유저 정보를 보냅니다.
    /// </summary>
    public void SendAppEventGDPR(string country, bool isNew, int actionType)
    {
        Dictionary<string, System.Object> dicParam = new Dictionary<string, object>();

        dicParam["COUNTRY_INFO"] = country;
        // isNew is sent as 1 or 0. actionType is passed through as the raw popup action code.
        dicParam["IS_NEWMEMBER"] = (isNew) ? 1 : 0;
        dicParam["GDPR_POPUP"] = actionType;

        float valueToSum = 0;

        SendAppEvent("GDPR_USER_CHECKED", valueToSum, dicParam);
    }

    /// <summary>
    /// 정책에 대한 유저의 액션(ok, cancel)을 기록
    /// </summary>
    public void SendAppEventPolicyUpdate(string status)
    {
        Dictionary<string, System.Object> dicParam = new Dictionary<string, object>();
        // Unlike most events here, the UID and login type are read directly rather than through
        // SetParam. The login label is "Facebook" when isFBLogin is set and "Guest" otherwise.
        dicParam["PLAYER_UID"] = LocalDataManager.Instance.GetCAUID();
        dicParam["PLAYER_LOGGED_IN_AS"] = (FacebookManager.Instance.isFBLogin) ? "Facebook" : "Guest";

        // The app version is always taken from versionAndroid on every platform.
        int version = Version_TP.Instance.versionAndroid;

        dicParam["PLAYER_APP_VERSION"] = version;
        // The language is the loaded locale code as text, and the country is the locally stored
        // code.
        dicParam["PLAYER_LANGUAGE"] = LocaleManager.Instance.LoadLocaleCode().ToString();
        dicParam["PLAYER_COUNTRY"] = LocalDataManager.Instance.GetCountryCode();

        dicParam["POPUP_INFO"] = status;

        float valueToSum = 0;
        SendAppEvent("GDPR_CONFIRMED_M", valueToSum, dicParam);
    }

    /// <summary>
    /// Coppa 팝업이 오픈되었을 때 유저 정보를 보냅니다.
    /// </summary>
    public void SendAppEventCoppa(int popupState)
    {
        Dictionary<string, System.Object> dicParam = new Dictionary<string, object>();
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_UID);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_APP_VERSION);
        dicParam["PLAYER_LANGUAGE"] = LocaleManager.Instance.LoadLocaleCode().ToString();
        dicParam["PLAYER_COUNTRY"] = LocalDataManager.Instance.GetCountryCode();
        // The age comes from CoppaGDPRChecker at the moment the event is built.
        dicParam["PLAYER_AGE"] = CoppaGDPRChecker.Instance.UserAge;

        // popupState 0 - 팝업 오픈
        if (popupState == 0)
        {
            dicParam["POPUP_INFO"] = "Age Popup Opened";
        }
        // popupState 1 - OK 버튼 클릭
        else if (popupState == 1)
        {
            dicParam["POPUP_INFO"] = "Age Popup OK Button Clicked";
        }

        float valueToSum = 0;
        SendAppEvent("AGE_POPUP_M", valueToSum, dicParam);
    }
#endregion

    #region TIME_SPENT
    /// <summary>
    /// @brief Send App Event - TIME_SPENT_M
    /// </summary>
    /// <param name="where">플레이하던 상황</param>
    /// <param name="sec">플레이 한 시간</param>
    /// <param name="level">플레이했던 레벨 번호</param>
    /// <param name="stage">플레이했던 스테이지 번호</param>
    /// <param name="playType">레이블</param>
    public void SendAppEventTimeSpent(TimeSpent.WHERE where, int sec, string level, string stage, string playType,int isUnlimitLife)
    {
        Dictionary<string, System.Object> dicParam = new Dictionary<string, object>();

        dicParam["TIME_SPENT_IN_SECOND"] = sec;

        // Maps the location enum to a readable label. An enum value not listed here leaves WHERE
        // unset.
        switch (where)
        {
            case TimeSpent.WHERE.Lobby:
                dicParam["WHERE"] = "Lobby";
                break;
            case TimeSpent.WHERE.Ingame_Level:
                dicParam["WHERE"] = "Ingame - Level";
                break;
            case TimeSpent.WHERE.Ingame_TreasureHunt:
                dicParam["WHERE"] = "Ingame - TreasureHunt";
                break;
            case TimeSpent.WHERE.Ingame_ChampsLeague:
                dicParam["WHERE"] = "Ingame - Champs League";
                break;
            case TimeSpent.WHERE.Etc:
                dicParam["WHERE"] = "Etc";
                break;
        }

        // Level, stage and play type are passed through as the caller's strings, with no parsing.
        dicParam["LEVEL_NUMBER"] = level;
        dicParam["STAGE_NUMBER"] = stage;
        dicParam["LEVEL_PLAY_TYPE"] = playType;

        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_UID);
        AppEventParameters.SetParam(dicParam, ParamType.PLATFORM);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_VIP_TIER);
        AppEventParameters.SetParam(dicParam, ParamType.IS_CHAMP_LEAGUE_PLAYER);

        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_DAYS_SINCE_INSTALL);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_DAYS_SINCE_LAST_LOGIN);
        AppEventParameters.SetParam(dicParam, ParamType.CA_UID_LAST_DIGIT);
        // Only exactly 1 means "Yes". Every other value, including 2 or -1, reports "No".
        dicParam["IS_UNLIMITED_LIFE_ON"] = isUnlimitLife==1? "Yes": "No";

        // sec is both a parameter and valueToSum, so summing the event value gives total seconds
        // spent.
        SendAppEvent("TIME_SPENT_M", sec, dicParam);

    }
#endregion

    #region BoxMission
    /// <summary>
    /// STM 시작
    /// </summary>
    /// <param name="startBy"></param>
    public void SendAppEventSTMStart(bool startBy)
    {
        Dictionary<string, System.Object> dicParam = new Dictionary<string, object>();

        // true means the mission started after clearing two levels, and false means it started
        // after failing one.
        if (startBy)
        {
            dicParam["MISSION_START_CONDITION"] = "Cleared 2 Levels";
        }
        else
        {
            dicParam["MISSION_START_CONDITION"] = "Failed 1 Level";
        }

        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_UID);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParameters.SetParam(dicParam, ParamType.PLATFORM);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_VIP_TIER);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_LIFE_REMAINS);


        // The value is 0, so this event only counts starts. All context is carried in the
        // parameters.
        float valueToSum = 0;
        SendAppEvent("BOX_MISSION_STARTED_M", valueToSum, dicParam);

    }

    /// <summary>
    /// 박스 오픈
    /// </summary>
    /// <param name="boxID"></param>
    public void SendAppEventSTMBoxOpen(int boxID)
    {
        Dictionary<string, System.Object> dicParam = new Dictionary<string, object>();

        // Takes a snapshot of lives, active buffs, remaining in-game items and boosters, tier,
        // progress, league, party time and the UTC date at the moment the box opens.
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_LIFE_REMAINS);
        AppEventParameters.SetParam(dicParam, ParamType.BOOSTER_BUFFS_APPLIED);
        AppEventParameters.SetParam(dicParam, ParamType.IS_TURTLE_BUFF_APPLIED);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_INGAME_ITEM_REMAINS_PUNCHGUN);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_INGAME_ITEM_REMAINS_SANDSHOVEL);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_INGAME_ITEM_REMAINS_DART);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_INGAME_ITEM_REMAINS_NETGUN);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_INGAME_ITEM_REMAINS_SCISSORS);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_BOOSTER_REMAINS_3MOVE);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_BOOSTER_REMAINS_UFO);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_BOOSTER_REMAINS_TURTLE);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_VIP_TIER);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_WHICH_LEAGUE);
        AppEventParameters.SetParam(dicParam, ParamType.IS_PARTY_TIME);
        AppEventParameters.SetParam(dicParam, ParamType.EVENT_UTC_DATE);

        // WHICH_BOX holds the raw id. It is the only per-call value besides the snapshot.
        dicParam["WHICH_BOX"] = boxID;

        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_UID);
        AppEventParameters.SetParam(dicParam, ParamType.PLATFORM);

        float valueToSum = 0;
        // BOX_COMPLETED_M is sent for every id. The same dictionary object is then reused for the
        // per-box event, so both events carry identical parameters.
        SendAppEvent("BOX_COMPLETED_M", valueToSum, dicParam);

        // Ids 1 to 3 send a second, box-specific event. For example, boxID 2 sends BOX_COMPLETED_M
        // and SECOND_BOX_COMPLETED_M, while boxID 4 sends only the first.
        if (boxID == 1)
        {
            SendAppEvent("FIRST_BOX_COMPLETED_M", valueToSum, dicParam);
        }
        else if (boxID == 2)
        {
            SendAppEvent("SECOND_BOX_COMPLETED_M", valueToSum, dicParam);
        }
        else if (boxID == 3)
        {
            SendAppEvent("THIRD_BOX_COMPLETED_M", valueToSum, dicParam);
        }
    }


    #endregion

    #region LifeShopTracking
    /// <summary>
    /// 라이프 구매 step
    /// </summary>
    /// <param name="step">1: CLICK_BUY_LIVES_COIN_30, 2: SUCCESS_BUY_LIVES_COIN_30, 3: CLICK_VIEW_CM_LIFE, 4: SUCCESS_VIEW_CM_LIFE</param>
    public void SendAppEventLifeShopTracking(int step)
    {
        Dictionary<string, System.Object> dicParam = new Dictionary<string, object>();

        // The codes 11 to 14 map to the "0-x" labels for store display. Codes 1 to 4 are the buy
        // and view steps, and 50 is closing the store.
        if (step == 11)
        {
            dicParam["STEP"] = "0-1: SHOW_LIFE_STORE_INGAME_ZERO_LIFE";
        }
        else if (step == 12)
        {
            dicParam["STEP"] = "0-2: SHOW_LIFE_STORE_INGAME_SELECT";
        }
        else if (step == 13)
        {
            dicParam["STEP"] = "0-3: SHOW_LIFE_STORE_LOBBY_ZERO_LIFE";
        }
        else if (step == 14)
        {
            dicParam["STEP"] = "0-4: SHOW_LIFE_STORE_LOBBY_SELECT";
        }
        else if (step == 1)
        {
            dicParam["STEP"] = "1: CLICK_BUY_LIVES_COIN_30";
        }
        else if (step == 2)
        {
            dicParam["STEP"] = "2: SUCCESS_BUY_LIVES_COIN_30";
        }
        else if (step == 3)
        {
            dicParam["STEP"] = "3: CLICK_VIEW_CM_LIFE";
        }
        else if (step == 4)
        {
            dicParam["STEP"] = "4: SUCCESS_VIEW_CM_LIFE";
        }
        else if (step == 50)
        {
            dicParam["STEP"] = "50: CLICK_LIFE_STORE_CLOSE";
        }

        // Adds the same eight session and purchase context parameters that the cross-promotion
        // events use.
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE);
        AppEventParameters.SetParam(dicParam, ParamType.DID_PLAYER_EVER_PAY);
        AppEventParameters.SetParam(dicParam, ParamType.IS_FIRST_SESSION);
        AppEventParameters.SetParam(dicParam, ParamType.SESSION_TIME_IN_SECONDS);
        AppEventParameters.SetParam(dicParam, ParamType.SESSION_COUNT_FAIL);
        AppEventParameters.SetParam(dicParam, ParamType.PLACE_LAST_PLAYED);
        AppEventParameters.SetParam(dicParam, ParamType.LEVEL_LAST_PLAYED);
        AppEventParameters.SetParam(dicParam, ParamType.COUNT_FAIL_STREAK);

        float valueToSum = 0;
        SendAppEvent("LIFE_STORE_TRACKING", valueToSum, dicParam);
    }

#endregion

    #region CrossPromotion
    /// <summary>
    /// DorteRia 팝업창 테스트를 위한 AppEvent 입니다.
    /// </summary>
    /// <param name="step">0: 팝업창 출력, 1: 마켓 링크 클릭, 2: 팝업창 닫기</param>
    public void SendAppEventCrossPromotionDorteRia(int step)
    {
        Dictionary<string, System.Object> dicParam = new Dictionary<string, object>();

        // Steps 0, 1 and 2 set the STEP label. Any other value sends the event without STEP.
        if (step == 0)
        {
            dicParam["STEP"] = "0: SHOW_DORTERIA_CROSS_PROMOTION_POPUP";
        }
        else if (step == 1)
        {
            dicParam["STEP"] = "1: CLICK_DORTERIA_CROSS_PROMOTION_MARKET_LINK";
        }
        else if (step == 2)
        {
            dicParam["STEP"] = "2: CLICK_FENRAREL_CROSS_PROMOTION_CLOSE";
        }

        // Adds session and purchase context, the same set as the life store event.
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE);
        AppEventParameters.SetParam(dicParam, ParamType.DID_PLAYER_EVER_PAY);
        AppEventParameters.SetParam(dicParam, ParamType.IS_FIRST_SESSION);
        AppEventParameters.SetParam(dicParam, ParamType.SESSION_TIME_IN_SECONDS);
        AppEventParameters.SetParam(dicParam, ParamType.SESSION_COUNT_FAIL);
        AppEventParameters.SetParam(dicParam, ParamType.PLACE_LAST_PLAYED);
        AppEventParameters.SetParam(dicParam, ParamType.LEVEL_LAST_PLAYED);
        AppEventParameters.SetParam(dicParam, ParamType.COUNT_FAIL_STREAK);

        float valueToSum = 0;
        SendAppEvent("CROSS_PROMOITON_DORTERIA", valueToSum, dicParam);
    }

    /// <summary>
    /// ToyParty 팝업창 테스트를 위한 AppEvent 입니다.
    /// </summary>
    /// <param name="step">0: 팝업창 출력, 1: 마켓 링크 클릭, 2: 팝업창 닫기</param>
    public void SendAppEventCrossPromotionToyParty(int step)
    {
        Dictionary<string, System.Object> dicParam = new Dictionary<string, object>();

        // Steps 0, 1 and 2 are popup shown, market link clicked and popup closed. Other values
        // send the event with no STEP.
        if (step == 0)
        {
            dicParam["STEP"] = "0: SHOW_TOYPARTY_CROSS_PROMOTION_POPUP";
        }
        else if (step == 1)
        {
            dicParam["STEP"] = "1: CLICK_TOYPARTY_CROSS_PROMOTION_MARKET_LINK";
        }
        else if (step == 2)
        {
            dicParam["STEP"] = "2: CLICK_TOYPARTY_CROSS_PROMOTION_CLOSE";
        }

        // Adds the same session and purchase context, so the cross-promotion and life store events
        // can be compared on equal terms.
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE);
        AppEventParameters.SetParam(dicParam, ParamType.DID_PLAYER_EVER_PAY);
        AppEventParameters.SetParam(dicParam, ParamType.IS_FIRST_SESSION);
        AppEventParameters.SetParam(dicParam, ParamType.SESSION_TIME_IN_SECONDS);
        AppEventParameters.SetParam(dicParam, ParamType.SESSION_COUNT_FAIL);
        AppEventParameters.SetParam(dicParam, ParamType.PLACE_LAST_PLAYED);
        AppEventParameters.SetParam(dicParam, ParamType.LEVEL_LAST_PLAYED);
        AppEventParameters.SetParam(dicParam, ParamType.COUNT_FAIL_STREAK);

        float valueToSum = 0;
        SendAppEvent("CROSS_PROMOITON_TOYPARTY", valueToSum, dicParam);
    }
#endregion

#region Interstital AD for all launched countries
    /// <summary>
    /// 전면 광고에 대한 Step별 광고 로그를 남깁니다.
    /// </summary>
    /// <param name="step">1: 광고 노출, 2: 광고 -> 앱스토어 이동, 3: 광고 -> 앱으로 돌아옴</param>
    public void SendAppEventInterstitialStep(GameConstant.ADType type, int step)
    {
        Dictionary<string, System.Object> dicParam = new Dictionary<string, object>();

        // Step 1 is the ad start. Steps 2 and 3 are labelled as the two outcomes, leaving to a
        // link or returning to the game. Other values leave STEP unset.
        if (step == 1)
        {
            dicParam["STEP"] = "1. AD Start";
        }
        else if (step == 2)
        {
            dicParam["STEP"] = "2 - 1.AD to Link";
        }
        else if (step == 3)
        {
            dicParam["STEP"] = "2 - 2.AD to game";
        }

        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_VIP_TIER);
        AppEventParameters.SetParam(dicParam, ParamType.DID_PLAYER_EVER_PAY);
        AppEventParameters.SetParam(dicParam, ParamType.SESSION_COUNT_PLAY);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_DAYS_SINCE_INSTALL);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_UID);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParameters.SetParam(dicParam, ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParameters.SetParam(dicParam, ParamType.PLATFORM);
        AppEventParameters.SetParam(dicParam, ParamType.COUNTRY_TYPE);

        // Four ADType values map to a reason label. Any other type sends the event without
        // INTERSTITAL_AD_TYPE.
        if (type == GameConstant.ADType.I_PLAY_2)
        {
            dicParam["INTERSTITAL_AD_TYPE"] = "Play count";
        } else if (type == GameConstant.ADType.I_CONTINUE_FAIL)
        {
            dicParam["INTERSTITAL_AD_TYPE"] = "Fail Count";
        }
        else if (type == GameConstant.ADType.I_CONTINUE_SUCCESS)
        {
            dicParam["INTERSTITAL_AD_TYPE"] = "Clear Count";
        }
        else if (type == GameConstant.ADType.I_QUIT)
        {
            dicParam["INTERSTITAL_AD_TYPE"] = "Quit";
        }

            // The value is 0, so counts per STEP and ad type are read from the parameters rather
            // than the sum.
            SendAppEvent("INTERSTITAL_AD_STEP_M", 0, dicParam);
    }
#endregion
}
