/*
 * Shows the end-of-league result. InitPopup picks a localized tier name from nextTier, and a
 * message, sound and analytics event from upOrDown. ShowPopup then opens the popup through
 * PopupTween and spawns a pooled rank effect once the open tween ends. The caller must set the
 * tier, direction, level and reward fields before ShowPopup, because InitPopup reads them all at
 * once. ShowPopup, Close and OKButton share isTween so that none of them runs while a tween is in
 * progress. The event builders read the rank from LeagueRewardPopup.userRanking and raise
 * per-tier-pair counters kept by LocalDataManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

#region Base Result Popup
public class LeagueResultPopup : PopupSingleton<LeagueResultPopup>
{
    public GameObject Switch;
    public GameObject Main;

    public Text informText;

    public Transform popupTransform;
    public Text popupNameText;

    #region Instance Scene Variable
    /// <summary>
    /// Tier index 0 to 4 before the result. It keys the rank-change counters, the device save in
    /// InitPopup and the effect name in SpawnDirection, while the tier name shown in the text comes
    /// from nextTier.
    /// </summary>
    public int curreuntTier = 0;
    public int nextTier = 0;
    /// <summary>
    /// -1, 0 or 1 chooses the demotion, stay or promotion branch in InitPopup and SpawnDirection.
    /// Any other value leaves the message empty, plays no sound and sends no event.
    /// </summary>
    public int upOrDown = 0;
    public int at_level = 0;            //멤버가 등록된 시점의 레벨 번호
    /// <summary>
    /// Sent unchanged as DAYS_SPENT_GETTING_REWARD in each of the three result events.
    /// </summary>
    public int league_day_spent = 0;
    #endregion

    /// <summary>
    /// The three earned fields are read only by the analytics builders here. earnedItemID 0 means
    /// no item, and earnedCoinCount is subtracted from the current coin balance to report the
    /// balance before the event.
    /// </summary>
    public int earnedCoinCount = 0;
    public int earnedItemID = 0;
    public int earnedItemCount = 0;

    protected LeagueResultPopup() { }
    /// <summary>
    /// True from the start of an open or close tween until its callback runs. ShowPopup, Close and
    /// OKButton return early while it is set.
    /// </summary>
    public bool isTween = false;

    public void InitPopup()
    {
        string myTier = string.Empty;
        // A nextTier outside 0 to 4 leaves myTier empty, so the formatted message carries no tier
        // name.
        switch (nextTier)
        {
            case 0:
                myTier = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Beginner");
                break;
            case 1:
                myTier = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Bronze");
                break;
            case 2:
                myTier = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Silver");
                break;
            case 3:
                myTier = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Gold");
                break;
            case 4:
                myTier = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Sapphire");
                break;
            default:
                break;
        }

        // Saved with curreuntTier, not nextTier, plus the rank from GetLeagueRank, which is 0
        // outside the lobby scene.
        AppEventInfo.leagueFinished.SaveToDevice(curreuntTier, GetLeagueRank(), Singleton<NetworkManager>.Instance.userInfo.league_honor_point);

        string result = string.Empty;
        switch (upOrDown)
        {
            case -1:
                AudioManager.PlayEffect(SoundCommon.LEAGUE_DEMOTION, false);
                result = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Down"), myTier);
                RankDownAppEvent();
                break;
            case 0:
                AudioManager.PlayEffect(SoundCommon.LEAGUE_STAY, false);
                result = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Stay"), myTier);
                RankStayAppEvent();
                break;
            case 1:
                AudioManager.PlayEffect(SoundCommon.LEAGUE_PROMOTION, false);
                result = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_League_Tier_Up"), myTier);
                RankUpAppEvent();
                break;
        }

        Singleton<LocaleManager>.Instance.UpdateFont(informText);
        informText.text = result;

        // Depth and blocker are set on every open. TweenCompClose hides the blocker again only
        // when POPUP_DEFINE reports empty.
        Singleton<Lobby>.Instance.SetTopUIDepth(1);
        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
    }

    /// <summary>
    /// The rank comes from the LeagueRewardPopup singleton, so its userRanking must be set before
    /// this popup initializes. Outside the lobby scene this returns 0 without touching that popup.
    /// </summary>
    private int GetLeagueRank()
    {
        if(GameGlobalData.CURRENT_SCENE != GameGlobalData.LOBBY_SCENE)
        {
            return 0;
        }

        return PopupSingleton<LeagueRewardPopup>.Instance.userRanking;
    }

    /// <summary>
    /// Reads the stored count for this curreuntTier-to-nextTier pair, adds one and saves it back,
    /// so every call changes stored data: a stored 2 returns and saves 3. RankUpAppEvent calls it
    /// once, so the count grows each time InitPopup takes the promotion branch.
    /// </summary>
    private int GetRankUpCount()
    {
        int upCount = Singleton<LocalDataManager>.Instance.LoadLeagueRankUp(curreuntTier, nextTier) + 1;
        Singleton<LocalDataManager>.Instance.SaveLeagueRankUp(curreuntTier, nextTier, upCount);
        return upCount;
    }

    /// <summary>
    /// Same load, add one and save pattern as GetRankUpCount, on the stay counter for the same tier
    /// pair.
    /// </summary>
    private int GetRankStayCount()
    {
        int stayCount = Singleton<LocalDataManager>.Instance.LoadLeagueRankStay(curreuntTier, nextTier) + 1;
        Singleton<LocalDataManager>.Instance.SaveLeagueRankStay(curreuntTier, nextTier, stayCount);
        return stayCount;
    }

    /// <summary>
    /// Same load, add one and save pattern as GetRankUpCount, on the down counter for the same tier
    /// pair.
    /// </summary>
    private int GetRankDownCount()
    {
        int downCount = Singleton<LocalDataManager>.Instance.LoadLeagueRankDown(curreuntTier, nextTier) + 1;
        Singleton<LocalDataManager>.Instance.SaveLeagueRankDown(curreuntTier, nextTier, downCount);
        return downCount;
    }


    /// <summary>
    /// Classifies the reward for analytics. earnedItemID 0 gives Coin Only even when
    /// earnedCoinCount is also 0. An ID missing from NetworkManager.itemList, or an item_type other
    /// than 1 or 2, falls through to ETC.
    /// </summary>
    string GetRewardType()
    {
        if (earnedItemID == 0)
        {
            return "Coin Only";
        }

        ItemList_Json item = Singleton<NetworkManager>.Instance.itemList.Find(Item => Item.iid == earnedItemID);
        if(item != null)
        {
            if (item.item_type == 1)
            {
                return "Coin and Start Item";
            }
            else if (item.item_type == 2)
            {
                return "Coin and Ingame Item";
            }
        }
        return "ETC";
    }

    /// <summary>
    /// Builds the text in the shared GameUtils.tempStringBuilder, so it clears Length first and
    /// converts to a string before returning. With 500 coins and item 3 times 2 it gives Coin +500
    /// Type 3 +2; with earnedItemID 0 it stops after Coin +500.
    /// </summary>
    string GetRewardTypeSpecific()
    {
        GameUtils.tempStringBuilder.Length = 0;
        GameUtils.tempStringBuilder.AppendFormat("Coin +{0}", earnedCoinCount);
       
        if (earnedItemID == 0)
        {
            return GameUtils.tempStringBuilder.ToString();
        }

        GameUtils.tempStringBuilder.AppendFormat(" Type {0} +{1}", earnedItemID, earnedItemCount);

        return GameUtils.tempStringBuilder.ToString();
    }

    /// <summary>
    /// When there is no item it returns None without touching the shared builder. Otherwise it
    /// clears the builder and produces the same Type part as GetRewardTypeSpecific, for example
    /// Type 3 +2.
    /// </summary>
    string GetRewardItemSpecific()
    {
        if (earnedItemID == 0)
        {
            return "None";
        }

        GameUtils.tempStringBuilder.Length = 0;
        GameUtils.tempStringBuilder.AppendFormat("Type {0} +{1}", earnedItemID, earnedItemCount);

        return GameUtils.tempStringBuilder.ToString();
    }

    /// <summary>
    /// Builds the promotion event. The common player fields come from AppEventParameters.SetParam,
    /// and the rest are computed from this popup's fields. The event value is league_honor_point
    /// converted to float.
    /// </summary>
    void RankUpAppEvent()
    {
        Dictionary<string, object> eventParam = new Dictionary<string, object>();
        float eventValue = Singleton<NetworkManager>.Instance.userInfo.league_honor_point;

        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.DID_PLAYER_EVER_PAY);
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        // Current coin minus the reward: with 1200 coins and earnedCoinCount 200 it reports 1000.
        eventParam["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin - earnedCoinCount;
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.TIME_STAMP_DAY);
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.TIME_STAMP_TIME_IN_A_DAY);
        eventParam["PLAYER_UP_LEAGUE"] = nextTier;
        // Levels played since registering for the league: game_level 57 with at_level 50 gives 7.
        eventParam["LEAGUE_LEVEL_PROGRESSION"] = Singleton<NetworkManager>.Instance.userInfo.game_level - at_level;
        // Calling GetRankUpCount here also saves the raised counter, so building the event changes
        // stored data.
        eventParam["PLAYER_LEAGUE_UP_COUNT"] = GetRankUpCount();
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.PLAYER_TOTAL_MEDAL_POINT);
        eventParam["PLAYER_RANKING_IN_LEAGUE"] = GetLeagueRank();
        eventParam["REWARD_TYPE"] = GetRewardType();
        eventParam["REWARD_TYPE_SPECIFIC"] = GetRewardTypeSpecific();
        eventParam["REWARD_COIN_SPECIFIC"] = earnedCoinCount;
        eventParam["REWARD_ITEM_SPECIFIC"] = GetRewardItemSpecific();
        eventParam["DAYS_SPENT_GETTING_REWARD"] = league_day_spent;

        Singleton<FacebookManager>.Instance.SendAppEvent("LEAGUE_RESULT_UP_M", eventValue, eventParam);
    }

    /// <summary>
    /// Same payload as RankUpAppEvent, but with STAY keys and the stay counter, sent under its own
    /// event name.
    /// </summary>
    void RankStayAppEvent()
    {
        Dictionary<string, object> eventParam = new Dictionary<string, object>();
        float eventValue = Singleton<NetworkManager>.Instance.userInfo.league_honor_point;

        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.DID_PLAYER_EVER_PAY);
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        eventParam["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin - earnedCoinCount;
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.TIME_STAMP_DAY);
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.TIME_STAMP_TIME_IN_A_DAY);
        eventParam["PLAYER_STAY_LEAGUE"] = nextTier;
        eventParam["PLAYER_LEAGUE_STAY_COUNT"] = GetRankStayCount();
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.PLAYER_TOTAL_MEDAL_POINT);
        eventParam["PLAYER_RANKING_IN_LEAGUE"] = GetLeagueRank();
        eventParam["REWARD_TYPE"] = GetRewardType();
        eventParam["REWARD_TYPE_SPECIFIC"] = GetRewardTypeSpecific();
        eventParam["REWARD_COIN_SPECIFIC"] = earnedCoinCount;
        eventParam["REWARD_ITEM_SPECIFIC"] = GetRewardItemSpecific();
        eventParam["LEAGUE_LEVEL_PROGRESSION"] = Singleton<NetworkManager>.Instance.userInfo.game_level - at_level;
        eventParam["DAYS_SPENT_GETTING_REWARD"] = league_day_spent;

        Singleton<FacebookManager>.Instance.SendAppEvent("LEAGUE_RESULT_STAY_M", eventValue, eventParam);
    }

    /// <summary>
    /// Demotion counterpart of RankStayAppEvent, using the down counter and DOWN keys.
    /// </summary>
    void RankDownAppEvent()
    {
        Dictionary<string, object> eventParam = new Dictionary<string, object>();
        float eventValue = Singleton<NetworkManager>.Instance.userInfo.league_honor_point;

        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.DID_PLAYER_EVER_PAY);
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        eventParam["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin - earnedCoinCount;
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.TIME_STAMP_DAY);
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.TIME_STAMP_TIME_IN_A_DAY);
        eventParam["PLAYER_DOWN_LEAGUE"] = nextTier;
        eventParam["PLAYER_LEAGUE_DOWN_COUNT"] = GetRankDownCount();
        AppEventParam.AppEventParameters.SetParam(eventParam, AppEventParam.ParamType.PLAYER_TOTAL_MEDAL_POINT);
        eventParam["PLAYER_RANKING_IN_LEAGUE"] = GetLeagueRank();
        eventParam["REWARD_TYPE"] = GetRewardType();
        eventParam["REWARD_TYPE_SPECIFIC"] = GetRewardTypeSpecific();
        eventParam["REWARD_COIN_SPECIFIC"] = earnedCoinCount;
        eventParam["REWARD_ITEM_SPECIFIC"] = GetRewardItemSpecific();
        eventParam["LEAGUE_LEVEL_PROGRESSION"] = Singleton<NetworkManager>.Instance.userInfo.game_level - at_level;
        eventParam["DAYS_SPENT_GETTING_REWARD"] = league_day_spent;

        Singleton<FacebookManager>.Instance.SendAppEvent("LEAGUE_RESULT_DOWN_M", eventValue, eventParam);
    }


    /// <summary>
    /// Pooled effect instance created by SpawnDirection, kept so that TweenCompClose can return it
    /// to the pool.
    /// </summary>
    private Transform spawn;

    /// <summary>
    /// Sets POPUP_STATE to 32, the same number LeagueRewardPopup.ClaimButton passes to
    /// POPUP_DEFINE.Add. It then fills the popup before showing it. The effect is spawned later, in
    /// TweenComp, after the open tween finishes.
    /// </summary>
    public void ShowPopup()
    {
        if (isTween)
            return;

        POPUP_DEFINE.POPUP_STATE = 32;
        InitPopup();

        isTween = true;
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    public void TweenComp()
    {
        isTween = false;

        SpawnDirection();
    }

    public void Close()
    {
        if (isTween)
            return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    /// <summary>
    /// Resets the popup state and the tween flag, and keeps the lobby blocker on while POPUP_DEFINE
    /// still has entries. It then hides the popup and despawns the effect, but only if the pool
    /// still reports the effect as spawned.
    /// </summary>
    public void TweenCompClose()
    {

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.NONE;
        isTween = false;
        Singleton<Lobby>.Instance.SetTopUIDepth(1);
        if (POPUP_DEFINE.IsEmpty())
        {
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
        }
        Switch.SetActive(false);

        if (PathologicalGames.PoolManager.Pools["PoolManager_Stage"].IsSpawned(spawn))
        {
            PathologicalGames.PoolManager.Pools["PoolManager_Stage"].Despawn(spawn);
        }
    }

    /// <summary>
    /// When offline, it hides the league icon and button, closes, and adds 4 to POPUP_DEFINE. When
    /// online, it adds 33 and closes.
    /// </summary>
    public void OKButton()
    {
        if (isTween)
            return;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Singleton<NetworkManager>.Instance.showLeagueIcon = false;
            Singleton<Lobby>.Instance.leagueButton.gameObject.SetActive(false);
            Close();
            POPUP_DEFINE.Add(4);
            return;
        }

		// Connection Success
        POPUP_DEFINE.Add(33);
        Close();
    }

    /// <summary>
    /// Builds the pooled prefab name from the direction and then the tier: upOrDown 1 with
    /// curreuntTier 2 gives FX_RankUpSilver. A value with no match adds nothing, so upOrDown 1 with
    /// tier 7 asks the pool for FX_RankUp.
    /// </summary>
    public void SpawnDirection()
    {
        string parentName = "FX_Rank";

        switch (upOrDown)
        {
            case -1:
                parentName += "Down";
                break;
            case 0:
                parentName += "Same";
                break;
            case 1:
                parentName += "Up";
                break;
        }

        switch (curreuntTier)
        {
            case 0:
                parentName += "Beginner";
                break;
            case 1:
                parentName += "Bronze";
                break;
            case 2:
                parentName += "Silver";
                break;
            case 3:
                parentName += "Gold";
                break;
            case 4:
                parentName += "Sapphire";
                break;
        }

        spawn = PathologicalGames.PoolManager.Pools["PoolManager_Stage"].Spawn(parentName);
        spawn.SetParent(popupTransform);
        // SetParent keeps the world transform by default, which changes the local scale under the
        // popup, so the scale is reset to 1 before the effect is positioned.
        spawn.localScale = new Vector3(1, 1, 1);
        spawn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 101);
        // As the last sibling, the effect draws over the other children of popupTransform.
        spawn.SetAsLastSibling();
    }
}
#endregion
