/*
 * Builds analytics event payloads for the buy-moves, remove-ads, privacy-policy, piggy bank, share
 * and rating popups, and for local pushes and B2G1 errors, then hands each one to SendAppEvent.
 * Each sender creates a fresh dictionary, fills shared player and session fields through
 * AppEventParam.AppEventParameters.SetParam, adds its own keys and sends with a value to sum: 0, a
 * duration in seconds or a parsed price. Game state is read straight from singletons such as
 * MoveManager, LifeManager, NetworkManager, GameGlobalData and AppEventGlobalData at call time, so
 * every payload reflects the moment its method runs. CoinPurchaseEventInfo likewise snapshots
 * player totals when it is constructed.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;
using Firebase.Analytics;

public partial class FacebookManager : Singleton<FacebookManager>
{
    /// <summary>
    /// Static, so a single box is shared through the class rather than held per FacebookManager
    /// instance.
    /// </summary>
    public static AppEventTempBox m_TempBox = new AppEventTempBox();

    static List<string> listSendToJandiAppEvents = new List<string>();
    static string jandiURL = "https://wh.jandi.com/connect-api/webhook/YOUR_WEBHOOK_ID/YOUR_WEBHOOK_TOKEN";

    /// <summary>
    /// Snapshot of the player's coin, life and spending totals together with the details of one
    /// coin purchase.
    /// </summary>
    public class CoinPurchaseEventInfo
    {
        /// <summary>
        /// The constructor assigns every field, so none of these initial values survives
        /// construction.
        /// </summary>
        public int currentCoin = 0;
        public int lifeRemain = 0;
        public int totalSpentDollar = 0;
        public int totalPurchaseCount = 0;
        public int purchaseCoin = 0;
        public string pruchasePriceInDollar = "00.0";
        public int itemPositionInList = 0;
        public bool isOnSale = false;
        public string purchaseStep = "";


        /// <summary>
        /// Reads the NetworkManager and LifeManager singletons at construction time, so build this
        /// object at the purchase step being recorded; later changes to coins or life are not
        /// reflected in it. isSale is false when the caller omits it.
        /// </summary>
        public CoinPurchaseEventInfo(int coin, string priceInDollar, int position, string step, bool isSale = false)
        {
            this.currentCoin = NetworkManager.Instance.userInfo.coin;
            this.lifeRemain = LifeManager.Instance.life;
            this.totalSpentDollar = NetworkManager.Instance.userInfo.pay_price;
            this.totalPurchaseCount = NetworkManager.Instance.userInfo.pay_count;
            this.purchaseCoin = coin;
            this.pruchasePriceInDollar = priceInDollar;
            this.itemPositionInList = position;
            this.purchaseStep = step;
            this.isOnSale = isSale;
        }
    }

    #region APP_EVENT

    /// <summary>
    /// Reports the player closing the buy-moves popup, but only when no moves remain; any nonzero
    /// moveCount returns before anything is built or sent.
    /// </summary>
    public void SendAppEventBuyMovePopupClose()
    {
        if (MoveManager.Instance.moveCount != 0)
        {
            return;
        }

        Dictionary<string, object> paramNames = new Dictionary<string, object>();
        paramNames["COUNT_ALREADY_SPENT_MOVE_PACK"] = GameGlobalData.move5ItemCount;
        // Total in-game item uses across the five quest item counters.
        paramNames["COUNT_ALREADY_SPENT_INAGAME_ITEM"] = GameGlobalData.quest_punchgun_use + GameGlobalData.quest_netgun_use + GameGlobalData.quest_scissors_use + GameGlobalData.quest_crossdart_use +
                GameGlobalData.quest_sandshovel_use;
        // The turtle and UFO counts drop to 0 while the matching buff flag equals 1, so they add
        // nothing to the booster total then. Example: 3-move 2, UFO 1 and turtle 4 with the turtle
        // buff on gives 2 + 1 + 0 = 3.
        int temp_turtle = GameGlobalData.quest_turtle_use;
        if(LifeManager.Instance.isTurtleBuff == 1)
        {
            temp_turtle = 0;
        }

        int temp_ufo = GameGlobalData.quest_ufo_use;
        if (LifeManager.Instance.isUFOBuff == 1)
        {
            temp_ufo = 0;
        }

        paramNames["COUNT_ALREADY_SPENT_BOOSTER"] = GameGlobalData.quest_3move_use + temp_ufo + temp_turtle;


        // Each SetParam call adds the shared field named by its ParamType into this same
        // dictionary, ahead of the popup-specific keys set below.
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_VIP_TIER);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_COIN_BALANCE_BEFORE_EVENT);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_LIFE_REMAINS);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.LEVEL_NUMBER);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.STAGE_NUMBER);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.WHERE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.LEVEL_PLAY_TYPE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.LEVEL_GAME_MODE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.IS_THIS_LEVEL_EVER_CLEARED);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.IS_TIMED_BUFF_APPLIED);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.IS_PARTY_TIME);

        // Only popup type 1 reports "TYPE 1"; every other value, 0 included, reports "TYPE 2".
        paramNames["BUY_MOVE_POPUP_TYPE"]  = AppEventGlobalData.buyMovePopupType == 1 ? "TYPE 1" : "TYPE 2";
        paramNames["IS_COUNT_DOWN_ON"] = AppEventGlobalData.isBuyMoveCountDownOn ? "Yes" : "No";
        // Seconds are rounded up, so 12.2 becomes 13 and 0.1 becomes 1. The same integer is both a
        // parameter and the value to sum of each event sent below.
        int secSpent = Mathf.CeilToInt(AppEventGlobalData.buyMovePopupCloseSec);
        paramNames["SECONDS_TAKEN_TO_QUIT"] = secSpent;


        // Always sent once the method gets past the move check.
        SendAppEvent("BUY_MOVE_POPUP_X_M", secSpent, paramNames);

        
        // The timed event is an extra send that reuses the same dictionary, only for quick closes
        // after rounding: 29.6 rounds to 30 and sends both events, while 30.4 rounds to 31 and
        // sends only the first.
        if(secSpent <= 30)
        {
            SendAppEvent("MOVE_POPUP_X_TIMED_M", secSpent, paramNames);
        }
    }
    #region PUSH

    /// <summary>
    /// Logs one step of a local push notification with its id and message text, sending 0 as the
    /// value to sum.
    /// </summary>
    public void SendAppEventPushNoticeLocal(int step, string id, string msg)
    {
        Dictionary<string, object> paramNames = new Dictionary<string, object>();
        paramNames["PUSH_ID"] = id;
        paramNames["STEP"] = step;
        paramNames["PUSH_MESSAGE"] = msg;

        // Besides the identity fields, this sender adds install age, purchase history and day and
        // time stamps, a wider set than the popup senders use.
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_TOTAL_SPENT_IN_DOLLAR);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_TOTAL_PURCHASE_COUNT);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.TIME_STAMP_DAY);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.TIME_STAMP_TIME_IN_A_DAY);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLATFORM);

        SendAppEvent("PUSH_NOTI_LOCAL_M", 0, paramNames);
    }

    #endregion



    #region B2G1

    /// <summary>
    /// Logs a B2G1 failure, adding the error code and type after the shared player fields; the
    /// value to sum is 0.
    /// </summary>
    public void SendAppEventB2G1Error(int errorCode, int type)
    {
        Dictionary<string, object> paramNames = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_VIP_TIER);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);

        paramNames["ERROR_CODE"] = errorCode;
        paramNames["TYPE"] = type;


        SendAppEvent("B2G1_ERROR", 0, paramNames);
    }
    #endregion


    #region RemoveAD

    /// <summary>
    /// Logs one step of the remove-ads popup funnel, together with the type of the ad shown most
    /// recently.
    /// </summary>
    public void SendAppEventRemoveAdPopup(int step)
    {
        Dictionary<string, object> paramNames = new Dictionary<string, object>();

        // This funnel adds ever-paid, session count and country fields that the other popup
        // senders here do not.
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_VIP_TIER);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.DID_PLAYER_EVER_PAY);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.SESSION_COUNT_PLAY);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.COUNTRY_TYPE);

        // Two-digit steps encode sub-steps: 21 and 22 are click and success for item A, and 31 and
        // 32 are the same for item B. There is no default branch, so any other step value leaves
        // STEP out of the payload instead of sending a placeholder.
        switch (step)
        {
            case 0:
                paramNames["STEP"] = "0. Shown Popup";
                break;

            case 1:
                paramNames["STEP"] = "1.Close Popup";
                break;

            case 21:
                paramNames["STEP"] = "2 - 1.Click Item Type A Buy Button";
                break;

            case 22:
                paramNames["STEP"] = "2 - 2.Success Item Type A";
                break;

            case 31:
                paramNames["STEP"] = "3 - 1.Click Item Type B Buy Button";
                break;

            case 32:
                paramNames["STEP"] = "3 - 2, Success Item Type B";
                break;

            case 4:
                paramNames["STEP"] = "4.Click More Item Button";
                break;

        }

        // Maps GameGlobalData.LastShowAdType to a numbered label. NONE reports "UNKNOWN", and an
        // enum value not listed here leaves AD_TYPE out of the payload.
        switch (GameGlobalData.LastShowAdType)
        {
            case GameConstant.ADType.NONE:
                paramNames["AD_TYPE"] = "UNKNOWN";
                break;
            case GameConstant.ADType.R_QUEST_ADD_1:
                paramNames["AD_TYPE"] = "1: Reward_add quest";
                break;
            case GameConstant.ADType.R_LIFE_ADD_1:
                paramNames["AD_TYPE"] = "2: Reward_life0";
                break;
            case GameConstant.ADType.R_BOOSTER:
                paramNames["AD_TYPE"] = "3: Reward_add special block normal";
                break;
            case GameConstant.ADType.R_COIN_ADD_1:
                paramNames["AD_TYPE"] = "4: Reward_free coin";
                break;
            case GameConstant.ADType.I_PLAY_2:
                paramNames["AD_TYPE"] = "6: Interstitial_play x time";
                break;
            case GameConstant.ADType.I_QUIT:
                paramNames["AD_TYPE"] = "7: Interstitial_exit lobby";
                break;
            case GameConstant.ADType.R_QUEST_SKIP:
                paramNames["AD_TYPE"] = "8: Reward_skip quest";
                break;
            case GameConstant.ADType.R_TREASURE_BOOSTER:
                paramNames["AD_TYPE"] = "9: Reward_add special block treasure";
                break;
            case GameConstant.ADType.R_QUEST_REWARD_MULTIPLE:
                paramNames["AD_TYPE"] = "10: Reward_double medal quest";
                break;
            case GameConstant.ADType.R_SLIDE_BOOSTER:
                paramNames["AD_TYPE"] = "11: Reward_ingame slide booster";
                break;
            case GameConstant.ADType.I_CONTINUE_SUCCESS:
                paramNames["AD_TYPE"] = "12: Interstitial_level success x time";
                break;
            case GameConstant.ADType.I_CONTINUE_FAIL:
                paramNames["AD_TYPE"] = "13: Interstitial_level fail x time";
                break;

        }

        SendAppEvent("PURCHASE_AFTER_CM_M", 0, paramNames);
    }

    #endregion

    /// <summary>
    /// Bundles the arguments of one event; its four fields line up with the name, value to sum,
    /// parameter dictionary and optional bool passed to SendAppEvent.
    /// </summary>
    public class AppEventData
    {
        public string eventName;

        /// <summary>
        /// Nullable, so an event can carry no value to sum at all, which is distinct from 0.
        /// </summary>
        public float? valueToSum;
        public Dictionary<string, object> param;
        public bool isForce;
    }

    

    #region PP
    /// <summary>
    /// Logs the privacy-policy popup funnel. Unlike the remove-ads funnel, a step value with no
    /// case here is still sent, labelled "UNKNOWN".
    /// </summary>
    public void SendAppEventPPFunnel(int step)
    {
        Dictionary<string, object> paramNames = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_VIP_TIER);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.IS_FIRST_TIME_USER);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.DID_PLAYER_EVER_PAY);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLATFORM);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.VERSION_MOBILE_CLIENT);

        switch (step)
        {
            case 1:
                paramNames["STEP"] = "01. Popup opend";
                break;

            case 2:
                paramNames["STEP"] = "02. Okay Clicked";
                break;                

            case 90:
                paramNames["STEP"] = "90. Privacy Policy Clicked";
                break;                

            case 91:
                paramNames["STEP"] = "91. Terms of Service Clicked";
                break;                

            default:
                paramNames["STEP"] = "UNKNOWN";
                break;
        }
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.IS_USER_UNDER_13);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.SYSTEM_LANGUAGE);

        // The only sender in this file that passes a fourth argument, true, to SendAppEvent; every
        // other call uses three arguments.
        SendAppEvent("PP_POPUP_FUNNEL_M_1", 0, paramNames, true);
    }

    #endregion

    #region Piggy
    /// <summary>
    /// The piggy bank senders share one shape: highest level, highest stage and VIP tier, then the
    /// bank type and whether the popup opened on its own. Opening sends 0 as the value to sum.
    /// </summary>
    public void SendAppEventPiggyOpen(int bankType, bool isAuto, bool isFull)
    {
        Dictionary<string, object> paramNames = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_VIP_TIER);

        paramNames["PIGGY_BANK_TYPE"] = bankType;
        paramNames["IS_AUTOMATIC_POPUP"] = isAuto;
        paramNames["IS_PIGGY_FULL"] = isFull;

        SendAppEvent("PIGGY_POPUP_OPEN_M", 0, paramNames);
    }

    /// <summary>
    /// Same payload as the open event, but the time spent in the popup becomes the value to sum.
    /// </summary>
    public void SendAppEventPiggyClose(int bankType, bool isAuto, bool isFull, float elapsedTime)
    {
        Dictionary<string, object> paramNames = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_VIP_TIER);

        paramNames["PIGGY_BANK_TYPE"] = bankType;
        paramNames["IS_AUTOMATIC_POPUP"] = isAuto;
        paramNames["IS_PIGGY_FULL"] = isFull;

        // Elapsed seconds are floored, so 7.9 is reported as 7; the buy-moves popup rounds up
        // instead.
        SendAppEvent("PIGGY_POPUP_CLOSE_M", Mathf.Floor(elapsedTime), paramNames);
    }

    /// <summary>
    /// Uses the same floored duration as the close event, but under the button event name.
    /// </summary>
    public void SendAppEventPiggyButton(int bankType, bool isAuto, bool isFull, float elapsedTime)
    {
        Dictionary<string, object> paramNames = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_VIP_TIER);

        paramNames["PIGGY_BANK_TYPE"] = bankType;
        paramNames["IS_AUTOMATIC_POPUP"] = isAuto;
        paramNames["IS_PIGGY_FULL"] = isFull;

        SendAppEvent("PIGGY_POPUP_BUTTON_M", Mathf.Floor(elapsedTime), paramNames);
    }

    /// <summary>
    /// Reports the coin amount and the price string in place of IS_PIGGY_FULL.
    /// </summary>
    public void SendAppEventPiggyPurchased(int bankType, bool isAuto, int coin, string priceInDollar)
    {
        Dictionary<string, object> paramNames = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_VIP_TIER);

        paramNames["PIGGY_BANK_TYPE"] = bankType;
        paramNames["IS_AUTOMATIC_POPUP"] = isAuto;
        paramNames["HOW_MANY_COINS"] = coin;
        paramNames["PRICE_IN_DOLLAR"] = priceInDollar;

        // priceInDollar must parse as a float under the current culture: "4.99" yields 4.99 as the
        // value to sum, while a string that cannot be parsed makes float.Parse throw before the
        // event is sent.
        SendAppEvent("PIGGY_PURCHASED_M", float.Parse(priceInDollar), paramNames);
    }

    #endregion

    #region Share popup
    /// <summary>
    /// type picks the event name: 0 is open, 1 is close and any other value is share. where 0 means
    /// in-game, and any other value means lobby.
    /// </summary>
    public void SendAppEventSharePopup(int type, float elapsedTime, int where)
    {
        Dictionary<string, object> paramNames = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_VIP_TIER);

        // Always the string "YES", whatever the caller passes; the piggy senders store this same
        // key as a bool instead.
        paramNames["IS_AUTOMATIC_POPUP"] = "YES";

        string evtName;
        switch (type)
        {
            case 0:
                evtName = "SHARE_POPUP_OPEN_M";
                break;

            case 1:
                evtName = "SHARE_POPUP_CLOSE_M";
                break;

            default:
                evtName = "SHARE_POPUP_SHARE_M";
                break;
        }

        if (where == 0)
            paramNames["WHERE"] = "Ingame";
        else
            paramNames["WHERE"] = "Lobby";

        // elapsedTime is sent unrounded, unlike the piggy and buy-moves senders.
        SendAppEvent(evtName, elapsedTime, paramNames);
    }

    #endregion

    #region Rating popup

    /// <summary>
    /// 별점 팝업 오픈
    /// </summary>
    /// <param name="type">0: 상세리뷰, 1: 6월25일 버전, 2: 부정적 답변 </param>
    public void SendAppEventRatePopup(int type)
    {
        Dictionary<string, object> paramNames = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_VIP_TIER);

        // Stored as the raw integer rather than as a label.
        paramNames["POPUP_TYPE"] = type;

        SendAppEvent("RATE_POPUP_M", 0, paramNames);
    }

    /// <summary>
    /// 별점 팝업 Rate 버튼 클릭
    /// </summary>
    /// <param name="type">0: Sure, 1: Rate</param>
    public void SendAppEventRateClick(int type)
    {
        Dictionary<string, object> paramNames = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_VIP_TIER);

        // Only 1 maps to Rate; 0 and any other value report Sure.
        if (type == 1)
            paramNames["WHICH_BUTTON"] = "1.Rate";
        else
            paramNames["WHICH_BUTTON"] = "2.Sure";

        SendAppEvent("RATE_POPUP_RATE_M", 0, paramNames);
    }

    /// <summary>
    /// 별점 팝업 Close 버튼 클릭
    /// </summary>
    public void SendAppEventRateClose(int type)
    {
        Dictionary<string, object> paramNames = new Dictionary<string, object>();
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(paramNames, AppEventParam.ParamType.PLAYER_VIP_TIER);

        // 1 gives "1. Close", 2 gives "2 - 1.Close", and any other value, 0 included, gives "2 -
        // 2.Later".
        if(type == 1)
            paramNames["WHICH_BUTTON"] = "1. Close";
        else if(type == 2)
            paramNames["WHICH_BUTTON"] = "2 - 1.Close";
        else
            paramNames["WHICH_BUTTON"] = "2 - 2.Later";

        SendAppEvent("RATE_POPUP_CLOSE_M", 0, paramNames);
    }

    #endregion
    #endregion
}
