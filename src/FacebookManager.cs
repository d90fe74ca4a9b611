/*
 * Builds analytics events for the game's Facebook app events. Each public method fills a fresh
 * string-keyed dictionary with values read from shared singletons and static data: player records
 * from NetworkManager, lives and buffs from LifeManager, session counters from GameGlobalData, the
 * device string from Version_TP, and the login flag isFBLogin. Some fields are added through
 * AppEventParam.AppEventParameters.SetParam and the rest are written directly. Each method ends by
 * calling SendAppEvent with an event name, a float value and the dictionary. The methods do not
 * call each other and keep no state between calls, so each one reports whatever the singletons
 * hold at the moment it runs.
 */
using System.Collections.Generic;
using Facebook.Unity;
using System;

public partial class FacebookManager : Singleton<FacebookManager>
{
    // ---------------------------------- Public Functions. 
    public void SendAppEventItemUSED(string itemString, int item_id)
    {
        // Reports an in-game item use. The value sent with the event is the item's single-bundle
        // coin price, taken from the same catalogue entry that fills ITEM_PRICE_IN_COIN.
        Dictionary<string, object> param = new Dictionary<string, object>();
        param["ITEM_TYPE"] = itemString;
        param["PLAYER_UID"] = LocalDataManager.Instance.GetCAUID();
        // The catalogue lookup assumes an entry with this iid exists. List.Find returns the type's
        // default when nothing matches, and idx is then read for the price both here and at the
        // end of the method.
        ItemList_Json idx = NetworkManager.Instance.itemList.Find((x) => x.iid == item_id);
        param["ITEM_PRICE_IN_COIN"] = idx.bundle_1_price;
        // Only the three device strings shown here set PLATFORM. For any other Device_Text value,
        // the key is left out of the dictionary.
        if (Version_TP.Instance.Device_Text == "iOS")
        {
            param["PLATFORM"] = "Mobile iOS";
        }
        else if (Version_TP.Instance.Device_Text == "android")
        {
            param["PLATFORM"] = "Mobile android";
        }
        else if (Version_TP.Instance.Device_Text == "aws")
        {
            param["PLATFORM"] = "Mobile Amazon";
        }

        // The server grade is treated as "no VIP" when it is null, empty, or the literal text
        // "null". Otherwise the grade is prefixed, so a grade of "3" becomes "VIP 3".
        if (NetworkManager.Instance.userInfo.vip_grade == null || NetworkManager.Instance.userInfo.vip_grade == string.Empty || NetworkManager.Instance.userInfo.vip_grade == "null")
        {
            param["PLAYER_VIP_TIER"] = "Non-payer";
        }
        else
        {
            param["PLAYER_VIP_TIER"] = "VIP " + NetworkManager.Instance.userInfo.vip_grade;
        }

        if (isFBLogin == true)
        {
            param["PLAYER_LOGGED_IN_AS"] = "Facebook";
        }
        else
        {
            param["PLAYER_LOGGED_IN_AS"] = "Guest";
        }

        // These four context fields come from the shared helper, called with false as its last
        // argument. SendAppEventBoosterUSED makes the same four calls with true.
        AppEventParam.AppEventParameters.SetParam(param,  AppEventParam.ParamType.WHERE, false);
        AppEventParam.AppEventParameters.SetParam(param,  AppEventParam.ParamType.LEVEL_PLAY_TYPE, false);
        AppEventParam.AppEventParameters.SetParam(param,  AppEventParam.ParamType.LEVEL_NUMBER, false);
        AppEventParam.AppEventParameters.SetParam(param,  AppEventParam.ParamType.STAGE_NUMBER, false);

        param["IS_PARTY_TIME"] = GameGlobalData.oneClearInfo.step.Value;
        // Reports the player's current count of this item minus one. For example, with item_cnt 4
        // the event carries 3. The lookup assumes the player's item list holds an entry for
        // item_id.
        param["NUMBER_OF_THIS_ITEM_AFTER_USED"] = NetworkManager.Instance.userInfo.myItemList.Find((MyItem_Json x) => x.iid == item_id).item_cnt - 1;
        // Total uses so far of the five in-game items, summed from the per-item quest counters in
        // GameGlobalData.
        param["NUMBER_OF_ITEMS_ALREADY_USED"] = GameGlobalData.quest_punchgun_use + GameGlobalData.quest_netgun_use + GameGlobalData.quest_scissors_use + GameGlobalData.quest_crossdart_use + GameGlobalData.quest_sandshovel_use;

        // The buff flag is YES when either timed buff flag equals 1, and NO for any other value.
        if (LifeManager.Instance.isTurtleBuff == 1 || LifeManager.Instance.isUFOBuff == 1)
        {
            param["IS_TIMED_BUFF_APPLIED"] = "YES";
        }
        else
        {
            param["IS_TIMED_BUFF_APPLIED"] = "NO";
        }

        // When free life is active (isFreeLife non-zero), the string "100" is sent instead of the
        // integer life count. The type of this field therefore differs between the two cases.
        if (LifeManager.Instance.isFreeLife == 0)
        {
            param["PLAYER_LIFE_REMAINS"] = LifeManager.Instance.life;
        }
        else
        {
            param["PLAYER_LIFE_REMAINS"] = "100";
        }
        param["NUMBER_OF_MOVES_GIVEN"] = GameManager.Instance.givenMoveCount;
        param["NUMBER_OF_MOVES_LEFT"] = MoveManager.Instance.moveCount;
        float val = idx.bundle_1_price;
        SendAppEvent("ITEM_INGAME_USED_M", val, param);
    }

    public void SendAppEventChampLeagueJoined()
    {
        // Reports joining the champion league with an event value of 0. Most player-profile fields
        // come from SetParam. The block below adds remaining counts for fixed item ids.
        Dictionary<string, object> param = new Dictionary<string, object>();
        float val = 0f;

        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_UID, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLATFORM, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_VIP_TIER, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_COIN_BALANCE_BEFORE_EVENT, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_TOTAL_SPENT_IN_DOLLAR, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_TOTAL_PURCHASE_COUNT, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_AVERAGE_PRICE_PER_PURCHASE, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_LOGIN, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE, false);

        // Each line looks up the owned count for one hard-coded iid: 8, 6, 7, 2, 3, 4, 5 and 15.
        // Each lookup assumes the player's item list contains that iid, because item_cnt is read
        // straight from the Find result.
        param["PLAYER_BOOSTER_REMAINS_3MOVE"] = NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 8).item_cnt;
        param["PLAYER_BOOSTER_REMAINS_UFO"] = NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 6).item_cnt;
        param["PLAYER_BOOSTER_REMAINS_TURTLE"] = NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 7).item_cnt;
        param["PLAYER_INGAME_ITEM_REMAINS_PUNCHGUN"] = NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 2).item_cnt;
        param["PLAYER_INGAME_ITEM_REMAINS_SANDSHOVEL"] = NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 3).item_cnt;
        param["PLAYER_INGAME_ITEM_REMAINS_DART"] = NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 4).item_cnt;
        param["PLAYER_INGAME_ITEM_REMAINS_NETGUN"] = NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 5).item_cnt;
        param["PLAYER_INGAME_ITEM_REMAINS_SCISSORS"] = NetworkManager.Instance.userInfo.myItemList.Find(Item => Item.iid == 15).item_cnt;

        SendAppEvent("CHAMP_LEAGUE_JOINED_M", val, param);
    }

    public void SendAppEventBoosterUSED(string itemString, int item_id)
    {
        // Reports a booster use. It follows the same steps as SendAppEventItemUSED, with the
        // differences noted below. The event value is again the booster's bundle_1_price.
        Dictionary<string, object> param = new Dictionary<string, object>();
        param["ITEM_TYPE"] = itemString;
        param["PLAYER_UID"] = LocalDataManager.Instance.GetCAUID();
        ItemList_Json idx = NetworkManager.Instance.itemList.Find((x) => x.iid == item_id);
        param["ITEM_PRICE_IN_COIN"] = idx.bundle_1_price;
        if (Version_TP.Instance.Device_Text == "iOS")
        {
            param["PLATFORM"] = "Mobile iOS";
        }
        else if (Version_TP.Instance.Device_Text == "android")
        {
            param["PLATFORM"] = "Mobile android";
        }
        else if (Version_TP.Instance.Device_Text == "aws")
        {
            param["PLATFORM"] = "Mobile Amazon";
        }

        if (NetworkManager.Instance.userInfo.vip_grade == null || NetworkManager.Instance.userInfo.vip_grade == string.Empty || NetworkManager.Instance.userInfo.vip_grade == "null")
        {
            param["PLAYER_VIP_TIER"] = "Non-payer";
        }
        else
        {
            param["PLAYER_VIP_TIER"] = "VIP " + NetworkManager.Instance.userInfo.vip_grade;
        }

        if (isFBLogin == true)
        {
            param["PLAYER_LOGGED_IN_AS"] = "Facebook";
        }
        else
        {
            param["PLAYER_LOGGED_IN_AS"] = "Guest";
        }

        // Same four context fields as the in-game item event, but with true as the helper's last
        // argument.
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.WHERE, true);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.LEVEL_PLAY_TYPE, true);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.LEVEL_NUMBER, true);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.STAGE_NUMBER, true);

        param["IS_PARTY_TIME"] = GameGlobalData.oneClearInfo.step.Value;
        // Unlike the in-game item event, item_cnt is reported as read, with nothing subtracted.
        param["NUMBER_OF_THIS_ITEM_AFTER_USED"] = NetworkManager.Instance.userInfo.myItemList.Find((MyItem_Json x) => x.iid == item_id).item_cnt;

        if (LifeManager.Instance.isTurtleBuff == 1 || LifeManager.Instance.isUFOBuff == 1)
        {
            param["IS_TIMED_BUFF_APPLIED"] = "YES";
        }
        else
        {
            param["IS_TIMED_BUFF_APPLIED"] = "NO";
        }

        if (LifeManager.Instance.isFreeLife == 0)
        {
            param["PLAYER_LIFE_REMAINS"] = LifeManager.Instance.life;
        }
        else
        {
            param["PLAYER_LIFE_REMAINS"] = "100";
        }

        float val = idx.bundle_1_price;
        SendAppEvent("BOOSTER_USED_M", val, param);
    }

    public void SendAppEventMovePurchase()
    {
        // Reports buying a move pack, the catalogue item with iid 1. Its bundle_1_price is used
        // for the price field, the event value, and the reconstructed coin balance further down.
        Dictionary<string, object> param = new Dictionary<string, object>();
        ItemList_Json idx = NetworkManager.Instance.itemList.Find((x) => x.iid == 1);
        param["ITEM_PRICE_IN_COIN"] = idx.bundle_1_price;
        param["PURCHASE_COUNT_INCLUDING_THIS"] = GameGlobalData.move5ItemCount;
        // Same five-counter sum of in-game item uses as in SendAppEventItemUSED.
        param["COUNT_ALREADY_SPENT_INAGAME_ITEM"] = GameGlobalData.quest_punchgun_use + GameGlobalData.quest_netgun_use + GameGlobalData.quest_scissors_use + GameGlobalData.quest_crossdart_use + GameGlobalData.quest_sandshovel_use;
        // A booster's use count is left out of the total while that booster's timed buff is
        // active. For example, with 3move 2, ufo 1, turtle 3 and the turtle buff on, the result is
        // 2 + 1 + 0 = 3.
        int turtleCnt = GameGlobalData.quest_turtle_use;
        if (LifeManager.Instance.isTurtleBuff == 1)
        {
            turtleCnt = 0;
        }
        int ufoCnt = GameGlobalData.quest_ufo_use;
        if (LifeManager.Instance.isUFOBuff == 1)
        {
            ufoCnt = 0;
        }
        param["COUNT_ALREADY_SPENT_BOOSTER"] = GameGlobalData.quest_3move_use + ufoCnt + turtleCnt;

        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_UID, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLATFORM, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_VIP_TIER, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.WHERE, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.LEVEL_PLAY_TYPE, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.LEVEL_NUMBER, false);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.STAGE_NUMBER, false);

        param["IS_PARTY_TIME"] = GameGlobalData.oneClearInfo.step.Value;
        if (LifeManager.Instance.isFreeLife == 0)
        {
            param["PLAYER_LIFE_REMAINS"] = LifeManager.Instance.life;
        }
        else
        {
            param["PLAYER_LIFE_REMAINS"] = "100";
        }
        // Adds the pack price back to the current coin total to give the balance before the event.
        // For example, 250 coins now plus a price of 100 reports 350.
        param["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = NetworkManager.Instance.userInfo.coin + idx.bundle_1_price;
        param["PLAYER_DAYS_SINCE_LAST_PURCHASE"] = NetworkManager.Instance.userInfo.last_pay_since_ago;
        if (LifeManager.Instance.isTurtleBuff == 1 || LifeManager.Instance.isUFOBuff == 1)
        {
            param["IS_TIMED_BUFF_APPLIED"] = "YES";
        }
        else
        {
            param["IS_TIMED_BUFF_APPLIED"] = "NO";
        }

        // Level 0 counts as never cleared. So does a level equal to the highest playable level.
        // Any other level counts as cleared, e.g. replaying level 10 while game_level is 25 gives
        // YES.
        if (GameGlobalData.NowPlayLevel == 0)
        {
            param["IS_THIS_LEVEL_EVER_CLEARED"] = "NO";
        }
        else
        {
            if (GameGlobalData.NowPlayLevel == NetworkManager.Instance.userInfo.game_level)
            {
                param["IS_THIS_LEVEL_EVER_CLEARED"] = "NO";
            }
            else
            {
                param["IS_THIS_LEVEL_EVER_CLEARED"] = "YES";
            }
        }
        float val = idx.bundle_1_price;
        SendAppEvent("MOVE_PACK_PURCHASED_M", val, param);
    }

    public void SendAppEventItemBuy(string itemString)
    {
        // Reports an item bought during a trophy challenge with an event value of 0. WHEN depends
        // only on GameGlobalData.isChallenge.
        Dictionary<string, object> param = new Dictionary<string, object>();
        param["PLAYER_UID"] = LocalDataManager.Instance.GetCAUID();
        param["LEVEL_INFO"] = GameGlobalData.NowPlayLevel;
        if (GameGlobalData.isChallenge)
        {
            param["WHEN"] = "Crystal trophy challenge";
        }
        else
        {
            param["WHEN"] = "Gold trophy challenge";
        }
        param["ITEM_ID"] = itemString;
        float val = 0f;
        SendAppEvent("CRYSTAL_TROPHY_ITEM_BUY_M", val, param);
    }

    public void SendAppEventPlayerSessionState()
    {
        // Reports the start of a daily session with an event value of 0. It fills every field
        // directly and does not use the SetParam helper.
        Dictionary<string, object> param = new Dictionary<string, object>();

        param["PLAYER_UID"] = LocalDataManager.Instance.GetCAUID();
        // Only two platform labels are produced here. The "android" string maps to "Mobile
        // Android", and every other value takes the second branch. Both branches report
        // versionAndroid.
        if (Version_TP.Instance.Device_Text == "android")
        {
            param["PLATFORM"] = "Mobile Android";
            param["PLAYER_APP_VERSION"] = Version_TP.Instance.versionAndroid;
        }
        else
        {
            param["PLATFORM"] = "Mobile Amazon";
            param["PLAYER_APP_VERSION"] = Version_TP.Instance.versionAndroid;
        }
        param["DEVICE_MODEL"] = UnityEngine.SystemInfo.deviceModel;
        // Height comes before width, so a portrait phone of 1080 by 1920 pixels reports "1920 x
        // 1080".
        param["SCREEN_RESOLUTION"] = UnityEngine.Screen.height.ToString() + " x " + UnityEngine.Screen.width.ToString();

        if (isFBLogin == true)
        {
            param["PLAYER_LOGGED_IN_AS"] = "Facebook";
        }
        else
        {
            param["PLAYER_LOGGED_IN_AS"] = "Guest";
        }

        param["PLAYER_LANGUAGE"] = LocaleManager.Instance.LoadLocaleCode().ToString();
        param["PLAYER_COUNTRY"] = LocalDataManager.Instance.GetCountryCode();
        // pay_price is divided by 100 as a float, so 499 becomes 4.99.
        param["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = NetworkManager.Instance.userInfo.pay_price / 100f;
        param["PLAYER_TOTAL_PURCHASE_COUNT"] = NetworkManager.Instance.userInfo.pay_count;
        param["PLAYER_DAYS_SINCE_INSTALL"] = NetworkManager.Instance.userInfo.reg_since_ago;
        param["PLAYER_DAYS_SINCE_LAST_PURCHASE"] = NetworkManager.Instance.userInfo.last_pay_since_ago;
        param["PLAYER_DAYS_SINCE_LAST_LOGIN"] = NetworkManager.Instance.userInfo.last_login_since_ago;
        param["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = NetworkManager.Instance.userInfo.game_level;
        // Integer division groups levels into stages of 15. Levels 1–15 give stage 1, 16–30 give
        // stage 2, and level 31 gives stage 3. Level 0 also gives stage 1, because -1 / 15
        // truncates to 0.
        param["PLAYER_STAGE_HIGHEST_PLAYABLE"] = ((NetworkManager.Instance.userInfo.game_level - 1) / 15) + 1;

        // This check reads NetworkManager.Instance.pay_count, while PLAYER_TOTAL_PURCHASE_COUNT
        // above reads userInfo.pay_count.
        if (NetworkManager.Instance.pay_count > 0)
        {
            param["DID_PLAYER_EVER_PAY"] = "YES";
        }
        else
        {
            param["DID_PLAYER_EVER_PAY"] = "NO";
        }

        // DayOfWeek.ToString() gives the English day name of the local clock, such as "Monday".
        param["TIME_STAMP_DAY"] = System.DateTime.Now.DayOfWeek.ToString();
        param["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowLocalTime();
        float val = 0f;
        SendAppEvent("DAILY_PLAYER_SESSION_START_M", val, param);
    }

    public void SendAppEventPlayerFirstPurchase(int coin, string dolorStr, int location, bool isSale, bool isStartPack = false)
    {
        // With no purchase info recorded, the method returns early and no event is sent.
        // PRICE_IN_DOLLAR below reads from this object.
        if (GameGlobalData.coinPurchaseInfo == null)
        {
            return;
        }
        Dictionary<string, object> param = new Dictionary<string, object>();

        param["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowLocalTime();
        // Subtracts the purchased coins from the current balance to get the balance before the
        // event. For example, 1500 now after buying 1000 reports 500.
        param["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = NetworkManager.Instance.userInfo.coin - coin;
        if (LifeManager.Instance.isFreeLife == 0)
        {
            param["PLAYER_LIFE_REMAINS"] = LifeManager.Instance.life;
        }
        else
        {
            param["PLAYER_LIFE_REMAINS"] = "100";
        }
        param["PLAYER_DAYS_SINCE_INSTALL"] = NetworkManager.Instance.userInfo.reg_since_ago;
        param["PLAYER_DAYS_SINCE_LAST_LOGIN"] = NetworkManager.Instance.userInfo.last_login_since_ago;
        param["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = NetworkManager.Instance.userInfo.game_level;
        param["PLAYER_STAGE_HIGHEST_PLAYABLE"] = ((NetworkManager.Instance.userInfo.game_level - 1) / 15) + 1;
        param["HOW_MANY_COIN"] = coin;
        param["PRICE_IN_DOLLAR"] = GameGlobalData.coinPurchaseInfo.pruchasePriceInDollar;
        // Maps the shop entry point to a label. Location 0 depends on isStartPack, and locations
        // 1–6 each have a fixed label. Any other value leaves NEEDED_COINS_FOR_WHAT out of the
        // dictionary.
        if (GameGlobalData.CoinShopLocation == 0)
        {
            if (isStartPack)
            {
                param["NEEDED_COINS_FOR_WHAT"] = "Automatic Popup";
            }
            else
            {
                param["NEEDED_COINS_FOR_WHAT"] = "N/A";
            }
            
        }
        else if (GameGlobalData.CoinShopLocation == 1)
        {
            param["NEEDED_COINS_FOR_WHAT"] = "Booster";
        }
        else if (GameGlobalData.CoinShopLocation == 2)
        {
            param["NEEDED_COINS_FOR_WHAT"] = "Ingame Item";
        }
        else if (GameGlobalData.CoinShopLocation == 3)
        {
            param["NEEDED_COINS_FOR_WHAT"] = "Move+";
        }
        else if (GameGlobalData.CoinShopLocation == 4)
        {
            param["NEEDED_COINS_FOR_WHAT"] = "Life";
        }
        else if(GameGlobalData.CoinShopLocation == 5)
        {
            param["NEEDED_COINS_FOR_WHAT"] = "Automatic Popup";
        }
        else if(GameGlobalData.CoinShopLocation == 6)
        {
            param["NEEDED_COINS_FOR_WHAT"] = "Premium Gacha";
        }
        AppEventParam.AppEventParameters.SetParam(param,  AppEventParam.ParamType.WHERE, false);
        AppEventParam.AppEventParameters.SetParam(param,  AppEventParam.ParamType.LEVEL_PLAY_TYPE, false);
        AppEventParam.AppEventParameters.SetParam(param,  AppEventParam.ParamType.LEVEL_NUMBER, false);
        AppEventParam.AppEventParameters.SetParam(param,  AppEventParam.ParamType.STAGE_NUMBER, false);

        param["POSITION_IN_THE_LIST"] = GameGlobalData.positionList;
        // Known product types get their own label. Any type not listed here falls through to
        // "Bundle Pack".
        if (GameGlobalData.productType == GameGlobalData.eProductType.STARTER_PACK_1)
        {
            param["PRODUCT_TYPE"] = "Starter Pack";
        }
        else if (GameGlobalData.productType == GameGlobalData.eProductType.DEFAULT)
        {
            param["PRODUCT_TYPE"] = "Regular Coin Pack";
        }
        else if (GameGlobalData.productType == GameGlobalData.eProductType.LABOR_PACK)
        {
            param["PRODUCT_TYPE"] = "Larbor Pack";
        }
        else if (GameGlobalData.productType == GameGlobalData.eProductType.EXCLUSIVE_PACK)
        {
            param["PRODUCT_TYPE"] = "Exclusive Pack";
        }
        else if (GameGlobalData.productType == GameGlobalData.eProductType.PIGGY_BANK)
        {
            param["PRODUCT_TYPE"] = "Piggy_Bank";
        }
        else
        {
            param["PRODUCT_TYPE"] = "Bundle Pack";
        }

        if (isSale == true)
        {
            param["IS_ON_SALE_PRODUCT"] = "YES";
        }
        else
        {
            param["IS_ON_SALE_PRODUCT"] = "NO";
        }
        // Taken directly from GameGlobalData.sessionFailCount.
        param["SESSION_COUNT_FAIL"] = GameGlobalData.sessionFailCount;

        if (Version_TP.Instance.Device_Text == "iOS")
        {
            param["PLATFORM"] = "Mobile iOS";
        }
        else if (Version_TP.Instance.Device_Text == "android")
        {
            param["PLATFORM"] = "Mobile android";
        }
        else if (Version_TP.Instance.Device_Text == "aws")
        {
            param["PLATFORM"] = "Mobile Amazon";
        }

        // The click flag is decided in priority order. A starter pack gives N/A. A recorded click
        // on the more button gives YES. If all package items were already shown, the result is
        // N/A. Otherwise it is NO.
        if (isStartPack)
        {
            param["DID_CLICK_MORE_PRODUCT"] = "N/A";
        }
        else
        {
            if (GameGlobalData.didCLickMoreButton == true)
            {
                param["DID_CLICK_MORE_PRODUCT"] = "YES";
            }
            else
            {
                if (GameGlobalData.isShowAllPackageItem == true)
                {
                    param["DID_CLICK_MORE_PRODUCT"] = "N/A";
                }
                else
                {
                    param["DID_CLICK_MORE_PRODUCT"] = "NO";
                }
            }
        }

        param["PLAYER_UID"] = LocalDataManager.Instance.GetCAUID();
        // The event value for this purchase is the player's reg_since_ago count converted to
        // float, not the purchase price or coin amount.
        float val = NetworkManager.Instance.userInfo.reg_since_ago;
        SendAppEvent("FIRST_TIME_PURCHASED_M_1", val, param);
    }

}
