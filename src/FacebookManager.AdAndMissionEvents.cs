/*
 * Builds Facebook analytics events for interstitial ads, purchase steps, the event-mission popup,
 * life requests, the ranking popup, daily costume ownership and the buy-move popup. Each method
 * starts a fresh dictionary and fills shared player attributes through
 * AppEventParam.AppEventParameters.SetParam. It then adds fields derived from its arguments or
 * from state read at call time in NetworkManager, MetaContentsManager, LifeManager, GameGlobalData
 * and AppEventGlobalData. Finally it passes the event name, a numeric value and the dictionary to
 * SendAppEvent. No state is kept between calls, so each event reflects only what those managers
 * and globals hold when it is sent.
 */
using System.Collections.Generic;
using Facebook.Unity;
using static GameDataManager;

public partial class FacebookManager : Singleton<FacebookManager>
{
    #region AFE Logic
    /// <summary>
    /// Sends INTERSTITAL_AD_STARTED_M, tagging which interstitial trigger fired along with the
    /// player's tier, pay history, session count, install age, progress, platform and country.
    /// </summary>
    public void SendAppEventInterstitialStarted(GameConstant.ADType type)
    {
        // Each call gets its own dictionary, so keys set by one event never reach another.
        var logDic = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_VIP_TIER);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.DID_PLAYER_EVER_PAY);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.SESSION_COUNT_PLAY);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.COUNTRY_TYPE);

        // Only these four ad types get an INTERSTITAL_AD_TYPE entry. Any other type sends the
        // event without that key rather than with a placeholder.
        if (type == GameConstant.ADType.I_PLAY_2)
        {
            logDic["INTERSTITAL_AD_TYPE"] = "Play count";
        }
        else if (type == GameConstant.ADType.I_CONTINUE_FAIL)
        {
            logDic["INTERSTITAL_AD_TYPE"] = "Fail Count";
        }
        else if (type == GameConstant.ADType.I_CONTINUE_SUCCESS)
        {
            logDic["INTERSTITAL_AD_TYPE"] = "Clear Count";
        }
        else if (type == GameConstant.ADType.I_QUIT)
        {
            logDic["INTERSTITAL_AD_TYPE"] = "Quit";
        }
        // The numeric value is fixed at 0; everything this event reports travels in the
        // dictionary.
        SendAppEvent("INTERSTITAL_AD_STARTED_M", 0, logDic, false);
    }
    /// <summary>
    /// Sends PURCHASE_STEP_M for one stage of a purchase or restore flow. receiptID and
    /// restoreError are optional so that callers only pass them at the stages where they exist.
    /// </summary>
    public void SendAppEventPurchaseStep(IAP_PURCHASE_STEP step, int receiptID = -1, string restoreError = "")
    {
        var logDic = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_VIP_TIER);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLATFORM);
        // STEP labels carry a stage prefix (0 for the button, 1 for the store request, 2 for the
        // purchase result, 3 for restore), so sorting by label keeps the flow order. A step value
        // not listed here leaves STEP out of the event.
        switch (step)
        {
            case IAP_PURCHASE_STEP.UI_CLICK:
                logDic["STEP"] = "0: BUY_BUTTON CLICK";
                break;
            case IAP_PURCHASE_STEP.IAP_REQUEST:
                logDic["STEP"] = "1 - 0: IAP_REQUEST";
                break;
            case IAP_PURCHASE_STEP.IAP_SUCCES:
                logDic["STEP"] = "1 - 1: IAP_SUCCESS";
                break;
            case IAP_PURCHASE_STEP.IAP_FAIL:
                logDic["STEP"] = "1 - 2: IAP_FAILED";
                break;
            case IAP_PURCHASE_STEP.PURCHASE_SUCCESS:
                logDic["STEP"] = "2 - 1: PURCHASE_SUCCESS";
                break;
            case IAP_PURCHASE_STEP.PURCHASE_FAIL:
                logDic["STEP"] = "2 - 2: PURCHASE_FAILED";
                break;
            case IAP_PURCHASE_STEP.RESTORE_REQUEST:
                logDic["STEP"] = "3 - 1: RESTORE_REQUEST";
                break;
            case IAP_PURCHASE_STEP.RESTORE_SUCCES:
                logDic["STEP"] = "3 - 2: RESTORE_SUCCESS";
                break;
            case IAP_PURCHASE_STEP.RESTORE_FAIL:
                logDic["STEP"] = "3 - 3: RESTORE_FAILED";
                break;
        }
        // -1 is the default and marks "no receipt". It is sent as the string "N/A", while a real
        // receipt is sent as an int, so this key can hold either type. For example, the default
        // call gives "N/A" and receiptID 42 gives 42.
        if (receiptID == -1)
        {
            logDic["RECEIPT_ID"] = "N/A";
        }
        else
        {
            logDic["RECEIPT_ID"] = receiptID;
        }
        // The product ID is read from the shared GameGlobalData.productID at send time, so it
        // reports whatever product was last stored there, not a value passed in.
        logDic["PRODUCT_ID_INTERNAL"] = GameGlobalData.productID;

        // Both null and an empty string become "N/A", so this key is never empty.
        if (string.IsNullOrEmpty(restoreError))
        {
            logDic["RESTORE_ERROR"] = "N/A";
        }
        else
        {
            logDic["RESTORE_ERROR"] = restoreError;
        }
        SendAppEvent("PURCHASE_STEP_M", 0, logDic, false);
    }
    /// <summary>
    /// Sends VDAY_POPUP_OPENED_M when the event-mission popup opens, recording whether this is the
    /// first opening and whether the player reached it through the icon.
    /// </summary>
    public void SendAppEventEventMissionPopupOpen(bool firstTime, bool clickIcon)
    {
        var logDic = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_VIP_TIER);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_COIN_BALANCE_BEFORE_EVENT);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_NUMBER_OF_GAME_FRIENDS);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_WHICH_LEAGUE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);

        // Booleans are sent as the strings "YES"/"NO" rather than true/false.
        logDic["IS_FIRST_TIME"] = firstTime == true ? "YES" : "NO";
        logDic["DID_USER_CLICK_ICON"] = clickIcon == true ? "YES" : "NO";


        // The event value is the current friend count, falling back to 0 when the friend list has
        // not been loaded. NetworkManager's Instance itself is dereferenced without a check, so it
        // must exist.
        float friendCounts = 0f;
        if (Singleton<NetworkManager>.Instance.friendsList != null)
        {
            friendCounts = Singleton<NetworkManager>.Instance.friendsList.Count;
        }
        SendAppEvent("VDAY_POPUP_OPENED_M", friendCounts, logDic, false);
    }
    /// <summary>
    /// Sends VDAY_GO_BUTTON_M when the go button of a mission is pressed. It reports which mission
    /// it was, its place among the missions still open, and how many are open.
    /// </summary>
    public void SendAppEventEventMissionGoButton(EventMission.eMissionType missionType)
    {
        var logDic = new Dictionary<string, object>();
        string missionTypeStr = string.Empty;
        // Mission labels are numbered to match the list layout. UNKNOWN and any unlisted type fall
        // into the default "0. Close", which also covers the close action.
        switch (missionType)
        {
            case EventMission.eMissionType.CLEAR_NEW_LEVEL:
                missionTypeStr = "1.Level";
                break;
            case EventMission.eMissionType.COLLECT_MEDAL:
                missionTypeStr = "2.Medal";
                break;
            case EventMission.eMissionType.REQUEST_LIFE:
                missionTypeStr = "3 - 1.Message Box";
                break;
            case EventMission.eMissionType.EARN_CRYSTAL_TROPHY:
                missionTypeStr = "3 - 2.Crystal";
                break;
            case EventMission.eMissionType.USE_SHARE:
                missionTypeStr = "4.Share";
                break;
            default:
                missionTypeStr = "0. Close";
                break;
        }
        logDic["WHICH_MISSION"] = missionTypeStr;
        // If the mission manager or its list is unavailable, the position stays an empty string
        // and the remaining count stays 0.
        string order = string.Empty;
        int numRemaining = 0;
        if (Singleton<MetaContentsManager>.Instance != null
            && Singleton<MetaContentsManager>.Instance.eventMissionManager != null)
        {
            var missionList = Singleton<MetaContentsManager>.Instance.eventMissionManager.MissionList;
            if (missionList != null)
            {
                int finalOrder = 1;
                bool isMissionFound = false;
                // finalOrder starts at 1 and grows for each open mission seen before the matching
                // type. For example, with [open A, open B, open target, cleared D], A and B raise
                // it to 3, the target is found before its own check so it adds nothing, and D is
                // skipped. That gives position "3" and 3 remaining. When no mission matches, the
                // position becomes 1 plus every open mission.
                for (int i = 0; i < missionList.Count; ++i)
                {
                    if (missionList[i].type == missionType)
                    {
                        isMissionFound = true;
                    }
                    // A mission counts as still open only when it is neither cleared nor claimed.
                    // numRemaining counts every open mission, including those after the match.
                    if (missionList[i].isCleared == false && missionList[i].isClaimed == false)
                    {
                        ++numRemaining;
                        if (!isMissionFound)
                        {
                            ++finalOrder;
                        }
                    }
                }
                order = finalOrder.ToString();
            }
        }
        // UNKNOWN overrides any computed position with "N/A", because it stands for closing the
        // popup rather than choosing a mission.
        if (missionType == EventMission.eMissionType.UNKNOWN)
        {
            order = "N/A";
        }
        logDic["POSITION_IN_THE_LIST"] = order;
        logDic["NUMBER_OF_MISSIONS_LEFT"] = numRemaining;

        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_VIP_TIER);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_COIN_BALANCE_BEFORE_EVENT);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_NUMBER_OF_GAME_FRIENDS);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_WHICH_LEAGUE);

        // Same friend-count fallback as the popup-open event: 0 when the list is null.
        float friendCounts = 0f;
        if (Singleton<NetworkManager>.Instance.friendsList != null)
        {
            friendCounts = Singleton<NetworkManager>.Instance.friendsList.Count;
        }

        SendAppEvent("VDAY_GO_BUTTON_M", friendCounts, logDic, false);
    }
    /// <summary>
    /// Sends LIFE_REQUEST_SENT_M. The number of friends asked is sent both as a parameter and as
    /// the event's numeric value.
    /// </summary>
    public void SendAppEventLifeReqeust(int noOfFriendsRequested)
    {
        var logDic = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_VIP_TIER);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_NUMBER_OF_GAME_FRIENDS);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_WHICH_LEAGUE);

        logDic["NO_OF_FRIENDS_REQUESTED"] = noOfFriendsRequested;
        SendAppEvent("LIFE_REQUEST_SENT_M", noOfFriendsRequested, logDic, false);
    }
    /// <summary>
    /// Sends VDAY_REWARD_CLAIMED_M when a mission reward is claimed, with the mission label, the
    /// reward amount and how many missions have been claimed.
    /// </summary>
    public void SendAppEventEventMissionClaim(EventMission.eMissionType missionType)
    {
        var logDic = new Dictionary<string, object>();
        string missionTypeStr = string.Empty;
        switch (missionType)
        {
            case EventMission.eMissionType.CLEAR_NEW_LEVEL:
                missionTypeStr = "1.Level";
                break;
            case EventMission.eMissionType.COLLECT_MEDAL:
                missionTypeStr = "2.Medal";
                break;
            case EventMission.eMissionType.REQUEST_LIFE:
                missionTypeStr = "3 - 1.Message Box";
                break;
            case EventMission.eMissionType.EARN_CRYSTAL_TROPHY:
                missionTypeStr = "3 - 2.Crystal";
                break;
            case EventMission.eMissionType.USE_SHARE:
                missionTypeStr = "4.Share";
                break;
            default:
                missionTypeStr = "0. Close";
                break;
        }
        logDic["WHICH_MISSION"] = missionTypeStr;

        int rewardCount = 0;
        int numComplete = 0;
        if (Singleton<MetaContentsManager>.Instance != null
            && Singleton<MetaContentsManager>.Instance.eventMissionManager != null)
        {
            var missionList = Singleton<MetaContentsManager>.Instance.eventMissionManager.MissionList;
            if (missionList != null)
            {
                // rewardCount takes the reward of the last mission whose type matches, and stays 0
                // if none does. numComplete counts every claimed mission in the list, whatever its
                // type. It therefore includes this claim only if the mission was already marked
                // claimed before this call.
                for (int i = 0; i < missionList.Count; ++i)
                {
                    if (missionList[i].type == missionType)
                    {
                        rewardCount = missionList[i].rewardCount;
                    }
                    if (missionList[i].isClaimed)
                    {
                        ++numComplete;
                    }
                }
            }
        }
        logDic["COUNT_MISSION_COMPLETED"] = numComplete;
        logDic["HOW_MANY_COINS"] = rewardCount;

        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_VIP_TIER);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_COIN_BALANCE_BEFORE_EVENT);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_NUMBER_OF_GAME_FRIENDS);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_WHICH_LEAGUE);


        // The reward amount doubles as the event value, so an unmatched type sends 0.
        SendAppEvent("VDAY_REWARD_CLAIMED_M", rewardCount, logDic, false);
    }
    /// <summary>
    /// Sends VDAY_COMPLETED_ALL_M with only the shared player attributes and a value of 0. The
    /// caller decides when all missions count as done.
    /// </summary>
    public void SendAppEventEventMissionComplted()
    {
        var logDic = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_VIP_TIER);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_COIN_BALANCE_BEFORE_EVENT);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_NUMBER_OF_GAME_FRIENDS);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_WHICH_LEAGUE);

        SendAppEvent("VDAY_COMPLETED_ALL_M", 0, logDic, false);
    }
    /// <summary>
    /// Sends POPUP_RANKING_M for one action in the ranking popup. step selects the action, and
    /// count and scene describe the click only for the opening steps.
    /// </summary>
    public void SendAppEventRankingPopup(int step, int count, string scene = "")
    {
        var logDic = new Dictionary<string, object>();
        // Steps 0 to 5 map to labelled actions. Any other number sends the event without a STEP
        // key.
        switch (step)
        {
            case 0:
                logDic["STEP"] = "0. Ranking_Button_Click";
                break;
            case 1:
                logDic["STEP"] = "1.Tap_Button_Click";
                break;
            case 2:
                logDic["STEP"] = "2.Share_Button_Click";
                break;
            case 3:
                logDic["STEP"] = "3.Life_Send_Button_Click";
                break;
            case 4:
                logDic["STEP"] = "4.Life_Send_Success";
                break;
            case 5:
                logDic["STEP"] = "5.Close_Button_Click";
                break;
                
        }

        // Click count and scene are recorded only for steps 0 and 1. Other steps omit these keys,
        // so the count and scene arguments are ignored there.
        if (step == 0 || step == 1)
        {
            logDic["CLICK_COUNT"] = count;
            logDic["CLICK_SCENE_INFO"] = scene;
        }

        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_VIP_TIER);
        // userInfo, champLeagueManager and its LeagueData are dereferenced without null checks, so
        // they must be loaded before this is called.
        logDic["LEVEL_INFO"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
        logDic["CHAPIONS_LEAGUE_INFO"] = Singleton<MetaContentsManager>.Instance.champLeagueManager.GetPlayerLeagueLevel();
        logDic["CROWN_EARNED"] = Singleton<MetaContentsManager>.Instance.champLeagueManager.LeagueData.MyLeaguePoint();
        // The crystal figure is the stored crystal_star_point plus one. For example, a stored 4 is
        // reported as CRYSTAL_EARNED 5.
        int baseCrystal = Singleton<NetworkManager>.Instance.userInfo.crystal_star_point + 1;
        int left = 0, mid = 0, right = 0;
        // GetStarCount fills three counts, but only the third (right) is reported, as GOLD_EARNED.
        // left and mid are discarded.
        GameDataManager.LevelRnakingManager.GetStarCount(out left, out mid, out right);
        logDic["GOLD_EARNED"] = right;
        logDic["CRYSTAL_EARNED"] = baseCrystal;
        logDic["FACEBOOK_LOGIN"] = Singleton<FacebookManager>.Instance.isFBLogin == true ? "YES" : "NO";

        SendAppEvent("POPUP_RANKING_M", 0, logDic, false);
    }
    /// <summary>
    /// Sends DAILY_PLAYER_STATUS_COSTUME_M, summarising which costumes the player fully owns. It
    /// sends nothing when costume data is unavailable.
    /// </summary>
    public void SendAppEventDailyCostumeStatus()
    {
        CostumeInfo costumeInfo = null;
        // If the costume data cannot be fetched the method returns before building anything, so no
        // event is sent.
        if (Singleton<NetworkManager>.Instance.TryToGetCostumeData(ref costumeInfo) == false)
        {
            return;
        }
        var logDic = new Dictionary<string, object>();
        List<int> acquiredCostumeIID = new List<int>();
        for (int i = 0; i < costumeInfo.specCostume.Count; ++i)
        {
            CostuemSpec spec = costumeInfo.specCostume[i];
            if (spec == null) continue;

            // Specs with iid 30 are skipped, so they never count toward owned costumes.
            if (spec.iid == 30)
            {
                continue;
            }

            // Find returns the first owned entry with the same iid, or null when the player has
            // none of that costume. In that case the spec is skipped.
            MyCostuemInfo info = costumeInfo.myCostumeList.Find((MyCostuemInfo mine) =>
            {
                return mine.iid == spec.iid;
            });
            if (info == null) continue;
            // A costume counts as owned once the player's card count reaches the spec's
            // requirement. For example, item_cnt 12 against require_card 10 qualifies, but 9 does
            // not.
            if (info.item_cnt >= spec.require_card)
            {
                acquiredCostumeIID.Add(spec.iid);
            }
        }
        logDic["DOES_PLAYER_HAVE_COSTUME"] = acquiredCostumeIID.Count > 0 ? "YES" : "NO";
        logDic["HOW_MANY_COSTUMES"] = acquiredCostumeIID.Count;

        bool isHaveAlice = false, isHaveWilly = false, isHaveDuck = false, isHaveElvis = false, isHavePilot = false;
        // With no owned costumes, the list is sent as "-1" instead of an empty string.
        if (acquiredCostumeIID.Count == 0)
        {
            logDic["COSTUMES_OWNED"] = "-1";
        }
        else
        {
            string listStr = string.Empty;
            for (int i = 0; i < acquiredCostumeIID.Count; ++i)
            {
                // A separator goes before every entry after the first. An owned iid outside 31–35
                // is still counted in HOW_MANY_COSTUMES but adds no name and sets no flag.
                if (i != 0) listStr += ", ";
                switch (acquiredCostumeIID[i])
                {
                    case 31:
                        listStr += "Alice";
                        isHaveAlice = true;
                        break;
                    case 32:
                        listStr += "Willy";
                        isHaveWilly = true;
                        break;
                    case 33:
                        listStr += "Duck";
                        isHaveDuck = true;
                        break;
                    case 34:
                        listStr += "Evlis";
                        isHaveElvis = true;
                        break;
                    case 35:
                        listStr += "Pilot";
                        isHavePilot = true;
                        break;
                }
            }
            logDic["COSTUMES_OWNED"] = listStr;
        }
        logDic["DOES_PLAYER_HAVE_ALICE"] = isHaveAlice == true ? "YES" : "NO";
        logDic["DOES_PLAYER_HAVE_WILLY"] = isHaveWilly == true ? "YES" : "NO";
        logDic["DOES_PLAYER_HAVE_DUCK"] = isHaveDuck == true ? "YES" : "NO";
        logDic["DOES_PLAYER_HAVE_ELVIS"] = isHaveElvis == true ? "YES" : "NO";
        logDic["DOES_PLAYER_HAVE_PILOT"] = isHavePilot == true ? "YES" : "NO";

        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_VIP_TIER);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_TOTAL_SPENT_IN_DOLLAR);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_TOTAL_PURCHASE_COUNT);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_LOGIN);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.DID_PLAYER_EVER_PAY);

        SendAppEvent("DAILY_PLAYER_STATUS_COSTUME_M", 0, logDic, false);
    }
    #endregion
    #region Buy Move Popup
    /// <summary>
    /// Sends BUY_MOVE_POPUP_M when the buy-move popup is shown. It carries level and stage context,
    /// party-time state, move packs used and remaining lives.
    /// </summary>
    public void SendAppEventBuyMovePopup()
    {
        var logDic = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_VIP_TIER);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.LEVEL_NUMBER);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.STAGE_NUMBER);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.WHERE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.IS_PARTY_TIME);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.NUMBER_OF_MOVE_PACK_USED);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LIFE_REMAINS);

        // Popup type 1 is reported as "TYPE 1" and every other value as "TYPE 2". The countdown
        // flag uses "Yes"/"No" casing here, unlike the "YES"/"NO" of other events.
        logDic["BUY_MOVE_POPUP_TYPE"] = (AppEventGlobalData.buyMovePopupType == 1) ? "TYPE 1" : "TYPE 2";
        logDic["IS_COUNT_DOWN_ON"] = (AppEventGlobalData.isBuyMoveCountDownOn == true) ? "Yes" : "No";

        SendAppEvent("BUY_MOVE_POPUP_M", 0, logDic, false);
    }
    /// <summary>
    /// Sends BUY_MOVE_POPUP_BUY_M when moves are bought from the popup. It also sends
    /// MOVE_POPUP_BUY_TIMED_M when the purchase came within 30 seconds.
    /// </summary>
    public void SendAppEventBuyMovePopupBuy()
    {
        var logDic = new Dictionary<string, object>();
        var itemList = Singleton<NetworkManager>.Instance.itemList;
        // The coin price comes from the item list entry with iid 1. That entry is dereferenced
        // directly, so the item list must contain it.
        ItemList_Json info = itemList.Find((ItemList_Json x) => { return x.iid == 1; });
        logDic["ITEM_PRICE_IN_COIN"] = info.bundle_1_price;
        logDic["PURCHASE_COUNT_INCLUDING_THIS"] = GameGlobalData.move5ItemCount;
        // Item usage is the sum of the five in-game item quest counters, read from GameGlobalData
        // at send time.
        logDic["COUNT_ALREADY_SPENT_INAGAME_ITEM"] = GameGlobalData.quest_punchgun_use + GameGlobalData.quest_netgun_use
            + GameGlobalData.quest_scissors_use + GameGlobalData.quest_crossdart_use + GameGlobalData.quest_sandshovel_use;
        int turtleCount = GameGlobalData.quest_turtle_use;
        // A turtle or UFO count is zeroed when the matching buff flag in LifeManager equals 1, so
        // that booster is left out of the booster total. For example, 2 turtle uses with
        // isTurtleBuff == 1 add 0.
        if (Singleton<LifeManager>.Instance.isTurtleBuff == 1) turtleCount = 0;
        int ufoCount = GameGlobalData.quest_ufo_use;
        if (Singleton<LifeManager>.Instance.isUFOBuff == 1) ufoCount = 0;

        logDic["COUNT_ALREADY_SPENT_BOOSTER"] = GameGlobalData.quest_3move_use + ufoCount + turtleCount;

        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_VIP_TIER);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_COIN_BALANCE_BEFORE_EVENT);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_LIFE_REMAINS);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.LEVEL_NUMBER);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.STAGE_NUMBER);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.WHERE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.LEVEL_PLAY_TYPE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.LEVEL_GAME_MODE);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.IS_THIS_LEVEL_EVER_CLEARED);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.IS_TIMED_BUFF_APPLIED);
        AppEventParam.AppEventParameters.SetParam(logDic, AppEventParam.ParamType.IS_PARTY_TIME);

        logDic["BUY_MOVE_POPUP_TYPE"] = (AppEventGlobalData.buyMovePopupType == 1) ? "TYPE 1" : "TYPE 2";
        logDic["IS_COUNT_DOWN_ON"] = (AppEventGlobalData.isBuyMoveCountDownOn == true) ? "Yes" : "No";
        // Seconds are rounded up, so any fraction counts as a full second. For example, 12.2
        // becomes 13, and 30.4 becomes 31, which misses the timed event.
        int secTaken = UnityEngine.Mathf.CeilToInt(AppEventGlobalData.buyMovePopupBuySec);
        logDic["SECONDS_TAKEN_TO_BUY"] = secTaken;
        SendAppEvent("BUY_MOVE_POPUP_BUY_M", secTaken, logDic, false);
        // The timed event reuses the same dictionary and value, so it carries exactly the fields
        // of the buy event just sent.
        if (secTaken <= 30)
        {
            SendAppEvent("MOVE_POPUP_BUY_TIMED_M", secTaken, logDic, false);
        }
    }
    #endregion
}
