/*
 * Builds the parameter sets of the game's analytics events and hands each to SendAppEvent along
 * with an event name and a value to sum. Each event starts from PlayerParams, which fills a new
 * dictionary with the chosen player parameter types through AppEventParameters.SetParam. The event
 * then adds its own keys, writing flags as "YES" or "NO" strings and enums by their names. Some
 * events read shared state instead of their arguments: the coin balance from NetworkManager's
 * userInfo, the purchase info and product id from GameGlobalData, and the current scene for the
 * share popup. The purchase event needs coinPurchaseInfo to be recorded before it is called, and
 * the launch funnel is sent only while isFirstAppEvent is true.
 */
using System.Collections.Generic;
using AppEventParam;
using UnityEngine;

public partial class FacebookManager : Singleton<FacebookManager>
{
    /// <summary>
    /// A parameter set filled with the given player parameters.
    /// </summary>
    Dictionary<string, object> PlayerParams(params ParamType[] types)
    {
        // Each call gets a new dictionary, so no two events share or leak parameters; with no
        // types given, the set stays empty.
        Dictionary<string, object> dic = new Dictionary<string, object>();
        for (int i = 0; i < types.Length; i++)
            AppEventParameters.SetParam(dic, types[i], false);
        return dic;
    }

    /// <summary>
    /// This default set (uid, platform, highest playable level and stage) is used by the events
    /// that pass no types of their own.
    /// </summary>
    Dictionary<string, object> PlayerParams()
    {
        return PlayerParams(ParamType.PLAYER_UID, ParamType.PLATFORM, ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE, ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
    }

    #region Coins
    public void SendAppEventCoinEarned(int coin, string earnedBy, bool isReward = false, bool isPurchase = false)
    {
        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.PLATFORM, ParamType.PLAYER_VIP_TIER, ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE, ParamType.WHERE);
        // These keys are assigned after the player parameters, so a key of the same name would
        // overwrite a value SetParam put there.
        dic["EARNED_BY"] = earnedBy;
        dic["HOW_MANY_COIN"] = coin;
        dic["IS_REWARD"] = isReward ? "YES" : "NO";
        dic["IS_PURCHASE"] = isPurchase ? "YES" : "NO";
        // This is the balance userInfo holds when the call is made. It is the after-event balance
        // only if the caller applied the coin change first.
        dic["PLAYER_COIN_BALANCE_AFTER_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin;
        // The coin count is sent both as a parameter and as the event's value to sum.
        SendAppEvent("COIN_EARNED_M", coin, dic);
    }

    public void SendAppEventConsumeCoin(int coin, string category, string specific, COIN_CONSUME_SUBCATEGORY subCategory)
    {
        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.PLATFORM, ParamType.PLAYER_VIP_TIER, ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE, ParamType.WHERE, ParamType.LEVEL_NUMBER);
        dic["COIN_CONSUME_CATEGORY"] = category;
        dic["COIN_CONSUME_SPECIFIC"] = specific;
        // Sent as the enum member's name rather than its number.
        dic["COIN_CONSUME_SUBCATEGORY"] = subCategory.ToString();
        dic["HOW_MANY_COIN"] = coin;
        dic["PLAYER_COIN_BALANCE_AFTER_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin;
        SendAppEvent("COIN_CONSUMED_M", coin, dic);
    }

    /// <summary>
    /// A coin or package purchase, from the purchase info recorded when it started.
    /// </summary>
    public void SendAppEventPlayerCoinPurchase(bool isStartPack = false)
    {
        // With no purchase recorded, the method returns without sending anything.
        if (GameGlobalData.coinPurchaseInfo == null)
            return;

        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.PLATFORM, ParamType.PLAYER_VIP_TIER, ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE, ParamType.WHERE);
        CoinPurchaseEventInfo info = GameGlobalData.coinPurchaseInfo;
        // Unlike the earned and consumed events, which read the live balance, this one uses the
        // balance recorded in the purchase info.
        dic["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = info.currentCoin;
        dic["PLAYER_LIFE_REMAINS"] = info.lifeRemain;
        dic["PLAYER_TOTAL_PURCHASE_COUNT"] = info.totalPurchaseCount;
        dic["HOW_MANY_COIN"] = info.purchaseCoin;
        // The field is used under the name it has in CoinPurchaseEventInfo.
        dic["PRICE_IN_DOLLAR"] = info.pruchasePriceInDollar;
        dic["POSITION_IN_THE_LIST"] = info.itemPositionInList;
        dic["IS_ON_SALE_PRODUCT"] = info.isOnSale ? "YES" : "NO";
        dic["PURCHASE_STEP"] = info.purchaseStep;
        // The product id comes from GameGlobalData, not from the purchase info.
        dic["PRODUCT_ID_INTERNAL"] = GameGlobalData.productID;
        dic["IS_STARTER_PACK"] = isStartPack ? "YES" : "NO";
        SendAppEvent("PLAYER_COIN_PURCHASE_M", info.purchaseCoin, dic);
    }

    public void SendAppEventSerVerCall(string step, float valueToSum)
    {
        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.PLATFORM);
        dic["STEP"] = step;
        // The value to sum is passed through unchanged; STEP is the only key this event adds.
        SendAppEvent("SERVER_CALL_M", valueToSum, dic);
    }
    #endregion

    #region Items, lives and moves
    public void SendAppEventItemSpend(string item)
    {
        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.LEVEL_NUMBER, ParamType.WHERE);
        dic["ITEM_ID"] = item;
        // Events with nothing to add up pass 0f as their value.
        SendAppEvent("ITEM_SPEND_M", 0f, dic);
    }

    public void SendAppEventFirstZeroLife()
    {
        SendAppEvent("FIRST_ZERO_LIFE_M", 0f, PlayerParams());
    }

    /// <summary>
    /// type 0 = free life ended in the lobby, 1 = in game.
    /// </summary>
    public void SendAppEventFreeLife(int type, string step, string level)
    {
        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.PLATFORM);
        // WHERE is written here directly instead of through ParamType.WHERE. Type 0 gives "Lobby",
        // and every other number, not only 1, gives "In-game".
        dic["WHERE"] = type == 0 ? "Lobby" : "In-game";
        dic["STEP"] = step;
        // The level is sent as the string the caller passes in.
        dic["LEVEL_NUMBER"] = level;
        SendAppEvent("FREE_LIFE_M", 0f, dic);
    }

    public void SendAppEventFreeMove(bool eventBtnID, bool dailyFirst)
    {
        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.LEVEL_NUMBER);
        // True gives "Free Move Button" and false gives "Free Move Shown".
        dic["CLICK_INFO"] = eventBtnID ? "Free Move Button" : "Free Move Shown";
        dic["DAILY_FIRST"] = dailyFirst ? "YES" : "NO";
        SendAppEvent("FREE_MOVE_M", 0f, dic);
    }

    public void SendAppEventLevelStart(List<CollectObject> goals)
    {
        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.PLATFORM, ParamType.LEVEL_NUMBER, ParamType.STAGE_NUMBER, ParamType.LEVEL_PLAY_TYPE, ParamType.LEVEL_GAME_MODE);
        // A null goal list is counted as zero goals.
        dic["NUMBER_OF_GOALS"] = goals != null ? goals.Count : 0;
        SendAppEvent("LEVEL_STARTED_M", 0f, dic);
    }

    public void SendAppEventFinaleTime(int seconds)
    {
        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.LEVEL_NUMBER);
        dic["FINALE_TIME_IN_SECONDS"] = seconds;
        // The finale length goes both into the parameters and into the value to sum.
        SendAppEvent("FINALE_TIME_M", seconds, dic);
    }

    public void SendAppEventSKIP(bool isSkip, int seconds)
    {
        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.LEVEL_NUMBER);
        dic["IS_SKIPPED"] = isSkip ? "YES" : "NO";
        dic["FINALE_TIME_IN_SECONDS"] = seconds;
        SendAppEvent("FINALE_SKIP_M", seconds, dic);
    }

    public void SendAppEventFailSkip(string step)
    {
        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.LEVEL_NUMBER);
        dic["STEP"] = step;
        SendAppEvent("FAIL_ANIMATION_SKIP_M", 0f, dic);
    }
    #endregion

    #region Quests
    public void SendAppEventQuestInfo(string qid, int order, int goal, int processValue, int goalNum, int rewardNum, int reward, bool isNew, bool isClear)
    {
        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        dic["QUEST_ID"] = qid;
        dic["QUEST_ORDER"] = order;
        dic["QUEST_GOAL"] = goal;
        // The process and reward are joined into one string each. For example, processValue 3 and
        // goalNum 10 give "3/10", and reward 5 with rewardNum 100 gives "5+100".
        dic["QUEST_PROCESS"] = processValue + "/" + goalNum;
        dic["QUEST_REWARD"] = reward + "+" + rewardNum;
        dic["IS_NEW"] = isNew ? "YES" : "NO";
        dic["IS_CLEAR"] = isClear ? "YES" : "NO";
        SendAppEvent("QUEST_INFO_M", 0f, dic);
    }

    public void SendAppEventQuestClearLevelSuccess(string qid, int order)
    {
        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.LEVEL_NUMBER);
        dic["QUEST_ID"] = qid;
        dic["QUEST_ORDER"] = order;
        SendAppEvent("QUEST_LEVEL_SUCCESS_M", 0f, dic);
    }

    public void SendAppEventQuestAdStarted(GameConstant.QuestADType type, string qid, int questType, int goal)
    {
        SendQuestAd("QUEST_AD_STARTED_M", type, qid, questType, goal);
    }

    public void SendAppEventQuestAdFinished(GameConstant.QuestADType type, string qid, int questType, int goal)
    {
        SendQuestAd("QUEST_AD_FINISHED_M", type, qid, questType, goal);
    }

    /// <summary>
    /// Shared by the ad-started and ad-finished events, which differ only in eventName.
    /// </summary>
    void SendQuestAd(string eventName, GameConstant.QuestADType type, string qid, int questType, int goal)
    {
        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.PLATFORM, ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        dic["AD_TYPE"] = type.ToString();
        dic["QUEST_ID"] = qid;
        dic["QUEST_TYPE"] = questType;
        dic["QUEST_GOAL"] = goal;
        SendAppEvent(eventName, 0f, dic);
    }

    public void SendAppEventQuestProcessSlide_B(ComtinuePopup.CLICK_INFO info)
    {
        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.LEVEL_NUMBER);
        // Sent as the enum member's name.
        dic["CLICK_INFO"] = info.ToString();
        SendAppEvent("QUEST_PROCESS_SLIDE_B_M", 0f, dic);
    }
    #endregion

    #region Gacha and costumes
    public void SendAppEventGachaPopup(string step, float valueToSum, bool isFreeAvailable)
    {
        Dictionary<string, object> dic = PlayerParams();
        dic["STEP"] = step;
        dic["IS_FREE_GACHA_AVAILABLE"] = isFreeAvailable ? "YES" : "NO";
        SendAppEvent("GACHA_POPUP_M", valueToSum, dic);
    }

    public void SendAppEventGachaReward(int coin, string where, List<GachRewardList> rewards)
    {
        // The player set and the REWARDS string come from GachaRewardParams; WHERE and the coin
        // count are added on top.
        Dictionary<string, object> dic = GachaRewardParams(rewards);
        dic["WHERE"] = where;
        dic["HOW_MANY_COIN"] = coin;
        // The coins spent are also the event's value to sum.
        SendAppEvent("GACHA_REWARD_M", coin, dic);
    }

    public void SendAppEventGachaRewardFree(List<GachRewardList> rewards)
    {
        SendAppEvent("GACHA_REWARD_FREE_M", 0f, GachaRewardParams(rewards));
    }

    /// <summary>
    /// Each reward becomes "id+count", and the entries are joined with commas. For example, rewards
    /// (4, 2) and (7, 1) give "4+2,7+1". A null or empty list gives an empty string.
    /// </summary>
    Dictionary<string, object> GachaRewardParams(List<GachRewardList> rewards)
    {
        Dictionary<string, object> dic = PlayerParams();
        List<string> items = new List<string>();
        if (rewards != null)
            foreach (GachRewardList reward in rewards)
                items.Add(reward.reward_id + "+" + reward.reward_num);
        dic["REWARDS"] = string.Join(",", items);
        return dic;
    }

    public void SendAppEventCostumeEffect(int costumeId)
    {
        Dictionary<string, object> dic = PlayerParams();
        dic["COSTUME_ID"] = costumeId;
        SendAppEvent("COSTUME_EFFECT_M", 0f, dic);
    }

    public void SendAppEventCostumeFirstMax(int costumeId, CostumeInfo costumeInfo)
    {
        Dictionary<string, object> dic = PlayerParams();
        dic["COSTUME_ID"] = costumeId;
        // When costumeInfo is null, the grade is sent as an empty string.
        dic["COSTUME_GRADE"] = costumeInfo != null ? costumeInfo.GetGradeString(costumeId) : string.Empty;
        SendAppEvent("COSTUME_FIRST_MAX_M", 0f, dic);
    }
    #endregion

    #region Popups, log-in and funnels
    /// <summary>
    /// type: 0 = asked, 1 = Facebook chosen, 2 = guest chosen.
    /// </summary>
    public void SendAppEventFBLOGIN(string where, int type = 0)
    {
        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.PLATFORM, ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        dic["WHERE"] = where;
        // Unlike the other click infos, this one is sent as the raw number.
        dic["CLICK_INFO"] = type;
        SendAppEvent("FB_LOGIN_M", 0f, dic);
    }

    public void SendAppEventInitialLaunchFunnel(string step, InitialLaunchFunnelParameter parameter = InitialLaunchFunnelParameter.Null, int value = 0)
    {
        // Every funnel step is dropped unless isFirstAppEvent is true.
        if (!isFirstAppEvent)
            return;

        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.TIME_ELAPSED_SINCE_LAUNCH_IN_SECONDS);
        dic["STEP"] = step;
        // Null is sent as "N/A"; any other value is sent as its enum name.
        dic["PARAMETER"] = parameter == InitialLaunchFunnelParameter.Null ? "N/A" : parameter.ToString();
        // The caller's value, 0 by default, is the value to sum.
        SendAppEvent("INITIAL_LAUNCH_FUNNEL_M_7", value, dic);
    }

    public void SendAppEventOptionPopup(string state)
    {
        Dictionary<string, object> dic = PlayerParams();
        dic["STATE"] = state;
        SendAppEvent("OPTION_POPUP_M", 0f, dic);
    }

    public void SendAppEventReviewPopup(string step)
    {
        Dictionary<string, object> dic = PlayerParams();
        dic["STEP"] = step;
        SendAppEvent("REVIEW_POPUP_M", 0f, dic);
    }

    public void SendAppEventUpdatePopup(string type, string action)
    {
        // This is the only event that adds the player's app version.
        Dictionary<string, object> dic = PlayerParams(ParamType.PLAYER_UID, ParamType.PLATFORM, ParamType.PLAYER_APP_VERSION);
        dic["POPUP_TYPE"] = type;
        dic["ACTION"] = action;
        SendAppEvent("UPDATE_POPUP_M", 0f, dic);
    }

    public void SendAppEventShareButton(string step)
    {
        Dictionary<string, object> dic = PlayerParams();
        dic["STEP"] = step;
        SendAppEvent("SHARE_BUTTON_M", 0f, dic);
    }

    public void SendAppEventSharePopup(SharePopupResult result, float elapsedTime)
    {
        // Forwards the enum's numeric value to the int overload.
        SendAppEventSharePopup((int)result, elapsedTime);
    }

    /// <summary>
    /// The share popup of the current scene: 0 = open, 1 = close, 2 = share.
    /// </summary>
    public void SendAppEventSharePopup(int type, float elapsedTime = 0f)
    {
        // The third argument is 0 when the current scene is the in-game scene and 1 in any other
        // scene.
        SendAppEventSharePopup(type, elapsedTime, GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE ? 0 : 1);
    }
    #endregion
}
