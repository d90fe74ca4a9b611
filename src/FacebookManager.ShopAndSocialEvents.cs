/*
 * Builds analytics events for shop offers, ads, social actions, trophies and push permission
 * prompts, and queues events for later delivery. Each public method fills a fresh string-keyed
 * dictionary from its arguments and from shared state (NetworkManager user info, GameGlobalData,
 * LocalDataManager, EventSaleManager) and then passes it to SendAppEvent with a value-to-sum of
 * zero. Several payloads share the same fields, such as the ca_uid fallback to "N/A" and the
 * "YES"/"NO" paying flag. Queued events are collected in queueAppEvent and sent by a coroutine,
 * one per second, only while the device is online; isQueueFlushing blocks new additions and a
 * second flush until the list has been cleared.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public partial class FacebookManager : Singleton<FacebookManager>
{
	/// <summary>
	/// Maps popupInfo codes 0–3 and popupLocation codes 0–7 to fixed labels; any other code becomes
	/// "Null". The price argument does not reach the payload.
	/// </summary>
	public void SendAppEventStarterPack(int popupInfo, int popupLocation, float price = 0.0f)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		
		dic["PLAYER_UID"] = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		dic["LEVEL_INFO"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
		
		if(popupInfo == 0) dic["POPUP_INFO"] = "Show_Starter_Popup";
		else if(popupInfo == 1) dic["POPUP_INFO"] = "Exit_Button_Starter_Popup";
		else if(popupInfo == 2) dic["POPUP_INFO"] = "Buy_Button_Starter_Popup";
		else if(popupInfo == 3) dic["POPUP_INFO"] = "Purchased";
		else dic["POPUP_INFO"] = "Null";
		
		if(popupLocation == 0) dic["POPUP_LOCATION"] = "Connect_Game";
		else if(popupLocation == 1) dic["POPUP_LOCATION"] = "Open_Coin_Store_By_Lobby";
		else if(popupLocation == 2) dic["POPUP_LOCATION"] = "Open_Life_Store_By_Lobby";
		else if(popupLocation == 3) dic["POPUP_LOCATION"] = "Life_Store_Try_Level_Start";
		else if(popupLocation == 4) dic["POPUP_LOCATION"] = "Booster_Try_Level_Start";
		else if(popupLocation == 5) dic["POPUP_LOCATION"] = "Bosster_Try_Ingame";
		else if(popupLocation == 6) dic["POPUP_LOCATION"] = "5Moves_Try_Level_Fail_Slide";
		else if(popupLocation == 7) dic["POPUP_LOCATION"] = "Before_Level_Start";
		else dic["POPUP_LOCATION"] = "Null";

		float valueToSum = 0.0f;
		
		// Sent with a sum of zero, like every other event in this class.
		SendAppEvent("STARTER_PACKAGE_M", valueToSum, dic);
	}
	
	/// <summary>
	/// Copies the six argument strings unchanged into the payload; no user id or level is added
	/// here.
	/// </summary>
	public void SendAppEventStartItem(string useC, string buyC, string useCh, string buyCh, string useETC, string buyETC)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		
		dic["INDUCEMENT_USE_CLICKED"] = useC;
		dic["INDUCEMENT_BUY_CLICKED"] = buyC;
		
		dic["INDUCEMENT_USE_CHECKED"] = useCh;
		dic["INDUCEMENT_BUY_CHECKED"] = buyCh; 

		dic["INDUCEMENT_USE_ETC_CHECKED"] = useETC;
		dic["INDUCEMENT_BUY_ETC_CHECKED"] = buyETC; 
	
		float valueToSum = 0.0f;
		SendAppEvent("START_ITEM_USE_INDUCEMENT_M_2", valueToSum, dic);
	}
	
	/// <summary>
	/// Records a completed rewarded ad together with a snapshot of the player's install age,
	/// spending, session count, level, coins and time since the last session.
	/// </summary>
	public void SendAppEventADRewardComplete(string acessStr, string rewardType, int amount, string location = "" )
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();

		dic["PLAYER_UID"] = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		// The check is inclusive, so a player exactly 28 days after install is labelled "More than
		// 28 days since installed".
		if(Singleton<NetworkManager>.Instance.userInfo.reg_since_ago >= 28)
		{
			dic["SHOWN_TO_WHOM"] = "More than 28 days since installed";	
		}
		else
		{
			dic["SHOWN_TO_WHOM"] = "Less than 28 days since installed";	
		}
		
		if(Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
		{
			dic["DID_PLAYER_EVER_PAY"] = "YES";	
		}
		else
		{
			dic["DID_PLAYER_EVER_PAY"] = "NO";
		}
		dic["SESSION_COUNT_PLAY"] = GameGlobalData.sessionPlayCount;
		dic["PLAYER_DAYS_SINCE_INSTALL"] = Singleton<NetworkManager>.Instance.userInfo.reg_since_ago;
		dic["TIME_STAMP_DAY"] = GameUtils.GetAppEventNowDayOfWeek();
		dic["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowTime();
		// Level and stage are derived from NowPlayLevel with integer division over blocks of 15
		// levels: NowPlayLevel 15 gives level 16 and stage 14/15+2 = 2, and NowPlayLevel 16 gives
		// level 17 and stage 15/15+2 = 3.
		dic["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = GameGlobalData.NowPlayLevel+1; 
		dic["PLAYER_STAGE_HIGHEST_PLAYABLE"] = (GameGlobalData.NowPlayLevel-1) / 15 + 2; 
		dic["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin;
		dic["PLAYER_HOURS_SINCE_LAST_SESSION_END"] = GameUtils.GetPlayerHoursSinceLastSession();
		dic["PLAYER_DAYS_SINCE_LAST_SESSION_END"] = GameUtils.GetPlayerDaysSinceLastSession(); 

		dic["ACCESSED_BY"] = acessStr;	
		// If the current scene is neither lobby nor in-game, WHERE is left out of the payload.
		if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
		{
			dic["WHERE"] = "Lobby";	
		}
		else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
		{
			dic["WHERE"] = "In-game";	
		}
		
		if(rewardType == "Coin")
		{
			// The shared builder is reset first because it is reused elsewhere and may still hold
			// old text.
			GameUtils.tempStringBuilder.Length = 0;
			GameUtils.tempStringBuilder.AppendFormat("{0}+{1}", rewardType, amount);
			dic["AD_REWARD_TYPE"] = GameUtils.tempStringBuilder.ToString();
			// The builder is not cleared here, so the specific value extends the general one:
			// rewardType "Coin", amount 50 and location "Lobby" give "Coin+50" and then "Coin+50 :
			// Lobby".
			GameUtils.tempStringBuilder.AppendFormat(" : {0}", location);  
			dic["AD_REWARD_TYPE_SPECIFIC"] = GameUtils.tempStringBuilder.ToString();
		}
		else
		{
			dic["AD_REWARD_TYPE"] = rewardType;	
			// Non-coin rewards get no location; for example, "Life" with amount 1 gives "Life+1".
			dic["AD_REWARD_TYPE_SPECIFIC"] = rewardType + "+" + amount.ToString();  
		}

		if(GameUtils.IsAGroup())
		{
			// The group prefix is joined to the per-level ad view count; a count of 3 in the A
			// group gives "A_3".
			dic["USER_GROUP"] = "A_" + GameGlobalData.outofmoveAD_view_per_level.ToString(); 
		}
		else
		{
			dic["USER_GROUP"] = "B_" + GameGlobalData.outofmoveAD_view_per_level.ToString();
		}

		float valueToSum = 0.0f;
		string platformStr = string.Empty;
				
		// Every build that is not flagged as Amazon is reported as Android.
		if(Singleton<Version_TP>.Instance.isAmazon == true)
		{
			platformStr = "Mobile Amazon";
		}
		else
		{
			platformStr = "Mobile Android";
		}
		dic["PLATFORM"] = platformStr;

		SendAppEvent("REWARD_AD_WATCHING_COMPLETED_M_2", valueToSum, dic);
	}

	public void SendAppEventMiniMap(string playerStage, string action, string moveTo)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		
		dic["PLAYER_UID"] = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		dic["INTO_MINIMAP"] = playerStage;
		
		// The action arrives as a digit string "0"–"3"; any other string, including an empty one,
		// is labelled "Null".
		if(action == "0") dic["CLICK_INFO"] = "Click exit button";
		else if(action == "1") dic["CLICK_INFO"] = "Click empty space";
		else if(action == "2") dic["CLICK_INFO"] = "Click move stage";
		else if(action == "3") dic["CLICK_INFO"] = "Click home button";
		else dic["CLICK_INFO"] = "Null";

		dic["MAP_MOVE"] = moveTo;
		float valueToSum = 0.0f;
		
		SendAppEvent("Minimap_Action_Tracking_M", valueToSum, dic);
	}

	/// <summary>
	/// Reports a localisation key that was looked up but not found, together with the active locale
	/// code.
	/// </summary>
	public void SendAppEventLocaleNotExist(string key)
	{
		var dic = new Dictionary<string, object>();
		dic["LOCALE_CODE"] = Singleton<LocaleManager>.Instance.LocaleCode.ToString();
		dic["KEY"] = key;

		float valueToSum = 0.0f;
		SendAppEvent("LOCALE_KEY_NOT_EXIST", valueToSum, dic);
	}

	public void SendAppEventBUNNYTUTO(string state)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();

		dic["STATE"] = state;

		float valueToSum = 0.0f;

		SendAppEvent("NOT_RECEIVE_BUNNY_TUTO", valueToSum, dic);
	}

	public void SendAppEventFinalFreezing(string state)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();

		dic["STATE"] = state;
		dic["LEVEL"] = GameGlobalData.NowPlayLevel;

		float valueToSum = 0.0f;

		SendAppEvent("FREEZING_FINALE", valueToSum, dic);
	}

	/// <summary>
	/// Reports how long the background fetch of the ca_uid took, with the player's language and
	/// country.
	/// </summary>
	public void SendAppEventBackgoundCAUID(float time)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();

		dic["DURATION"] = time;
		dic["PLAYER_LANGUAGE"] = Singleton<LocaleManager>.Instance.LoadLocaleCode().ToString(); 
		dic["PLAYER_COUNTRY"] = Singleton<LocalDataManager>.Instance.GetCountryCode();

		float valueToSum = 0.0f;

		SendAppEvent("GET_CAUID_BACKGROUND", valueToSum, dic);
	}

	public void SendAppLeagueTimeFailed()
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();

		// The value "N/A" is used when user info or ca_uid is missing or holds one of the
		// placeholder values "none" or "off".
		string ca_uid = "N/A";
		if(Singleton<NetworkManager>.Instance.userInfo != null &&
			Singleton<NetworkManager>.Instance.userInfo.ca_uid != null && 
		   Singleton<NetworkManager>.Instance.userInfo.ca_uid != "none" && 
		   Singleton<NetworkManager>.Instance.userInfo.ca_uid != "off")
		{
			ca_uid = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		}

		dic["PLAYER_UID"] = ca_uid;

		float valueToSum = 0.0f;
		
		SendAppEvent("LEAGUE_TIME_FAILED", valueToSum, dic);
	}


	public void SendAppEventOFFCAUID()
	{
		// The flag is set before the payload is built, so this event is sent at most once for as
		// long as isSendOff stays true.
		if(isSendOff == true)
		{
			return;
		}
		isSendOff = true;

		Dictionary<string, object> dic = new Dictionary<string, object>();

		// A null ca_uid and the placeholders "none" and "off" are all reported as "off"; any other
		// value is reported as "OK" rather than the id itself.
		if(Singleton<NetworkManager>.Instance.userInfo.ca_uid == null)
		{
			dic["CA_UID"] = "off";
		}
		else	
		{
			if(Singleton<NetworkManager>.Instance.userInfo.ca_uid == "none" || 
					Singleton<NetworkManager>.Instance.userInfo.ca_uid == "off")
			{
				dic["CA_UID"] = "off";
			}
			else
			{
				dic["CA_UID"] = "OK";
			}
		}

		float valueToSum = 0.0f;
		
		SendAppEvent("OFF_CA_UID", valueToSum, dic);
	}

	public void SendAppEventCrystalComplete(int currentLevel, int totalBronze, int totalSilver, int totalGold, int totalCrystal, string rewardType,  string rewardSpecific, string accessedBy)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		
		// Two ids are sent: PLAYER_UID comes from local storage, and PLAYER_CAUID is the network
		// value with the usual "N/A" fallback.
		dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
		string ca_uid = "N/A";
		if(Singleton<NetworkManager>.Instance.userInfo != null &&
		   Singleton<NetworkManager>.Instance.userInfo.ca_uid != null && 
		   Singleton<NetworkManager>.Instance.userInfo.ca_uid != "none" && 
		   Singleton<NetworkManager>.Instance.userInfo.ca_uid != "off")
		{
			ca_uid = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		}
		dic["PLAYER_CAUID"] = ca_uid;

		dic["CRYSTAL_TROPHY_LEVEL_INFO"] = currentLevel;
		dic["CRYSTAL_TROPHY_LEVEL_SUM"] = totalCrystal;
		dic["GOLD_TROPHY_LEVEL_SUM"] = totalGold;
		dic["SILVER_TROPHY_LEVEL_SUM"] = totalSilver;
		dic["BRONZE_TROPHY_LEVEL_SUM"] = totalBronze;
		dic["CRYSTAL_TROPHY_REWARD_TYPE"] = rewardType;
		dic["CRYSTAL_TROPHY_TYPE_SPECIFIC"] = rewardSpecific;
		dic["ACCESSED_BY"] = accessedBy;
		dic["DID_PLAYER_EVER_PAY"] = GameUtils.GetAppEventPayCount();
		dic["SESSION_COUNT_PLAY"] = GameGlobalData.sessionPlayCount;
		dic["PLAYER_DAYS_SINCE_INSTALL"] = Singleton<NetworkManager>.Instance.userInfo.reg_since_ago;
		dic["PLAYER_LIFE_BALANCE_BEFORE_EVENT"] = GameUtils.GetAppEventCurrentLife();
		dic["TIME_STAMP_DAY"] = GameUtils.GetAppEventNowDayOfWeek();
		dic["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowTime();
		dic["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = GameUtils.GetAppEventHighestLevel(); 
		dic["PLAYER_STAGE_HIGHEST_PLAYABLE"] = GameUtils.GetAppEventHighestStage(); 
		dic["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin;
		dic["PLAYER_HOURS_SINCE_LAST_SESSION_END"] = GameUtils.GetPlayerHoursSinceLastSession();
		dic["PLAYER_DAYS_SINCE_LAST_SESSION_END"] = GameUtils.GetPlayerDaysSinceLastSession(); 

		float valueToSum = 0.0f;
		
		SendAppEvent("CRYSTAL_TROPHY_COMPLETED_M", valueToSum, dic);
	}

	public void SendAppEventItemSpend(int currentLevel, string when, int itemID)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		
		dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
		string ca_uid = "N/A";
		if(Singleton<NetworkManager>.Instance.userInfo != null &&
		   Singleton<NetworkManager>.Instance.userInfo.ca_uid != null && 
		   Singleton<NetworkManager>.Instance.userInfo.ca_uid != "none" && 
		   Singleton<NetworkManager>.Instance.userInfo.ca_uid != "off")
		{
			ca_uid = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		}
		dic["PLAYER_CAUID"] = ca_uid;
		
		dic["LEVEL_INFO"] = currentLevel;
		dic["WHEN"] = when;
		dic["ITEM_ID"] = itemID;

		float valueToSum = 0.0f;

		SendAppEvent("CRYSTAL_TROPHY_ITEM_SPEND_M", valueToSum, dic);
	}

	/// <summary>
	/// Builds an identity from the login state: "FB-" plus fb_uid when logged in to Facebook,
	/// otherwise "GUEST-" plus a usable ca_uid, and "N/A" when neither applies.
	/// </summary>
	public void SendAppEventInterstitialWatchingComplete(string adType)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		
		dic["DID_PLAYER_EVER_PAY"] = Singleton<NetworkManager>.Instance.userInfo.pay_count <= 0 ? "NO" : "YES" ;
		dic["SESSION_COUNT_PLAY"] = GameGlobalData.sessionPlayCount;
		// Install age here comes from NetworkManager.days_last_install, not from
		// userInfo.reg_since_ago as in the other events.
		dic["PLAYER_DAYS_SINCE_INSTALL"] = Singleton<NetworkManager>.Instance.days_last_install;
		
		string playerUID = "N/A";
		if(Singleton<NetworkManager>.Instance.userInfo != null)
		{
			if(Singleton<FacebookManager>.Instance.isFBLogin)
			{
				// The Facebook branch does not check fb_uid, so a null id still yields the plain
				// prefix "FB-".
				playerUID = "FB-" + Singleton<NetworkManager>.Instance.userInfo.fb_uid;
			}
			else
			{
				if(Singleton<NetworkManager>.Instance.userInfo.ca_uid != null && 
				   Singleton<NetworkManager>.Instance.userInfo.ca_uid != "none" && 
				   Singleton<NetworkManager>.Instance.userInfo.ca_uid != "off")
				{
					playerUID = "GUEST-" + Singleton<NetworkManager>.Instance.userInfo.ca_uid;
				}
			}
		}
		
		dic["PLAYER_UID"] = playerUID;

		dic["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
		// The stage uses 1-based blocks of 15 levels: game_level 30 gives 29/15+1 = 2, and 31
		// gives 3.
		dic["PLAYER_STAGE_HIGHEST_PLAYABLE"] = (Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15 + 1;
		dic["INTERSTITAL_AD_TYPE"] = adType;
		dic["INTERSTITAL_AD_VIEW_TYPE"] = "Video AD";
		
		string platformStr = string.Empty;
		
		if(Singleton<Version_TP>.Instance.isAmazon == true)
		{
			platformStr = "Mobile Amazon";
		}
		else
		{
			platformStr = "Mobile Android";
		}
		
		dic["PLATFORM"] = platformStr;
		
		float valueToSum = 0.0f;
		SendAppEvent("INTERSTITAL_AD_WATCHING_COMPLETED_M", valueToSum, dic);
	}

 	/// <summary>
 	/// Describes a special-pack purchase from global purchase state set before the call, such as
 	/// product type, coin amount, price and where the shop was opened.
 	/// </summary>
 	public void SendAppEventSpecialPackPurchased(int position, int purchaseCount)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();

		dic["TIME_STAMP_DAY"] = DateTime.Now.DayOfWeek.ToString();
		dic["TIME_STAMP_TIME_IN_A_DAY"] = GameUtils.GetAppEventNowLocalTime();
		dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID(); 
		dic["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = Singleton<NetworkManager>.Instance.userInfo.coin; 
		dic["PLAYER_DAYS_SINCE_INSTALL"] = Singleton<NetworkManager>.Instance.userInfo.reg_since_ago; 
		dic["PLAYER_DAYS_SINCE_LAST_LOGIN"] = Singleton<NetworkManager>.Instance.userInfo.last_login_since_ago;
		dic["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level; 
		int stageNum = -1;
		int levelNum = -1;
		// On a treasure level the stage number stays -1 and the treasure level index is sent
		// instead.
		if(GameGlobalData.isTreauseLevel == false)
		{
			stageNum = (GameGlobalData.NowPlayLevel - 1) / 15 + 1;
			levelNum = GameGlobalData.NowPlayLevel;
		}
		else
		{
			levelNum = GameGlobalData.NowPlayTreasureLevel;
		}
		dic["STAGE_NUMBER"] = stageNum;
		dic["LEVEL_NUMBER"] = levelNum;

		int sessionTimerInSeconds =((int)(System.DateTime.Now - GameGlobalData.SessionStartTime).TotalSeconds);
		int sessionTimerModulo10 = 0;
		
		// Rounds the session length to the nearest ten seconds, with 5 rounding up: 125 s gives
		// 130 and 124 s gives 120. A negative span, such as -7 s from a clock change, gives 0.
		if(sessionTimerInSeconds % 10 > 4)
		{
			sessionTimerModulo10 = ((sessionTimerInSeconds/10) + 1) * 10;		
		}
		else
		{
			sessionTimerModulo10 = (sessionTimerInSeconds/10) * 10;
		}

		dic["SESSION_TIME_IN_SECONDS"] = sessionTimerModulo10; 
		dic["SESSION_COUNT_PLAY"] = GameGlobalData.sessionPlayCount;
		dic["SESSION_COUNT_CLEAR"] = GameGlobalData.sessionCleartCount; 
		dic["SESSION_COUNT_FAIL"] = GameGlobalData.sessionFailCount; 

		// If CoinShopLocation matches none of these six shop locations, NEEDED_COINS_FOR_WHAT is
		// left out.
		if(GameGlobalData.CoinShopLocation == (int)GameGlobalData.eCOINS_SHOP_LOCATION.LOBBY)
		{
			dic["NEEDED_COINS_FOR_WHAT"] = "N/A"; 
		}
		else if(GameGlobalData.CoinShopLocation == (int)GameGlobalData.eCOINS_SHOP_LOCATION.START_POPUP)
		{
			dic["NEEDED_COINS_FOR_WHAT"] = "START ITEM"; 
		}
		else if(GameGlobalData.CoinShopLocation == (int)GameGlobalData.eCOINS_SHOP_LOCATION.INGAME_POPUP)
		{
			dic["NEEDED_COINS_FOR_WHAT"] = "INGAME ITEM"; 
		}
		else if(GameGlobalData.CoinShopLocation == (int)GameGlobalData.eCOINS_SHOP_LOCATION.MOVE_POPUP)
		{
			dic["NEEDED_COINS_FOR_WHAT"] = "MOVE ITEM"; 
		}
		else if(GameGlobalData.CoinShopLocation == (int)GameGlobalData.eCOINS_SHOP_LOCATION.LIFE_POPUP)
		{
			dic["NEEDED_COINS_FOR_WHAT"] = "LIFE ITEM"; 
		}
		else if(GameGlobalData.CoinShopLocation == (int)GameGlobalData.eCOINS_SHOP_LOCATION.EVENT_POPUP)
		{
			dic["NEEDED_COINS_FOR_WHAT"] = "EVENT POPUP"; 
		}

		dic["HOW_MANY_COIN"] = GameGlobalData.coinPurchaseInfo.purchaseCoin; 
		dic["PRICE_IN_DOLLAR"] = GameGlobalData.coinPurchaseInfo.pruchasePriceInDollar; 

		// Any product type not listed here, including an unset one, is reported as "Bundle Pack".
		if(GameGlobalData.productType == GameGlobalData.eProductType.STARTER_PACK_1)
			dic["PRODUCT_TYPE"] = "Starter Pack"; 
		else if(GameGlobalData.productType == GameGlobalData.eProductType.REGULAR_COIN_PACK)
			dic["PRODUCT_TYPE"] = "Regular Coin Pack"; 
		else if(GameGlobalData.productType == GameGlobalData.eProductType.LABOR_PACK)
			dic["PRODUCT_TYPE"] = "Larbor Pack"; 
		else if(GameGlobalData.productType == GameGlobalData.eProductType.EXCLUSIVE_PACK)
			dic["PRODUCT_TYPE"] = "Exclusive Pack"; 
		else 
			dic["PRODUCT_TYPE"] = "Bundle Pack"; 

		dic["PRODUCT_SPECIFIC"] = GameGlobalData.productSpecific; 
		dic["PRODUCT_ID_INTERNAL"] = GameGlobalData.productID; 

		// For the start popup, the play count is appended to the enum name; a count of 4 gives
		// "START_POPUP_4".
		if(GameGlobalData.specialPkgWhere == GameGlobalData.eSpecialPkgWhere.START_POPUP_) 
		{
			dic["ACCESSED_FROM_WHERE"] = GameGlobalData.specialPkgWhere.ToString()+Singleton<EventSaleManager>.Instance.totalPlayCount;
		}
		else
		{
			dic["ACCESSED_FROM_WHERE"] = GameGlobalData.specialPkgWhere.ToString(); 	
		}
		
		// The access point is reset after it is read, so a later purchase that does not set it
		// again is reported as LOBBY_START.
		GameGlobalData.specialPkgWhere = GameGlobalData.eSpecialPkgWhere.LOBBY_START; 

		// AddPurchaseOrder is called once for each reported purchase, and the string it returns is
		// sent as POSITION_ORDER.
		string strOrder = Singleton<EventSaleManager>.Instance.AddPurchaseOrder(position);
		dic["POSITION_ORDER"] = strOrder;
		dic["POSITION_IN_THE_LIST"] = position;
		dic["USER_GROUP"] = Singleton<EventSaleManager>.Instance.GetUserGroup();

		// SetParam adds the platform field; PURCHASE_COUNT is written after it.
		AppEventParam.AppEventParameters.SetParam(dic,AppEventParam.ParamType.PLATFORM,false);
		dic["PURCHASE_COUNT"] = purchaseCount;

		SendAppEvent("SPECIAL_PACK_PURCHASED_M", 0.0f, dic);
	}

	public void SendAppEventSpecialPackOpen()
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();

		dic["USER_GROUP"] = Singleton<EventSaleManager>.Instance.GetUserGroup();
		// The user id and platform are filled by the shared parameter helper instead of by hand.
		AppEventParam.AppEventParameters.SetParam(dic,AppEventParam.ParamType.PLAYER_UID,false);
		AppEventParam.AppEventParameters.SetParam(dic,AppEventParam.ParamType.PLATFORM,false);
		
		SendAppEvent("SPECIAL_PACK_POPUP_OPENED_M", 0.0f, dic);
	}

	public void SendAppEventInterstitialConversionRate(int step)
  	{
		Dictionary<string, object> dic = new Dictionary<string, object>();

		string isFirstSession = "NO";
		// A session counts as the first only when popupSession is 1 and the install date is today,
		// that is, when the duration below returns 0.
		if(GameGlobalData.popupSession == 1 && GetDurationAfterAccountCreated() == 0)
		{
			isFirstSession = "YES";
		}

		dic["IS_FIRST_SESSION"] = isFirstSession;
		dic["LEVEL_NUMBER"] = GameGlobalData.NowPlayLevel;
		dic["SESSION_COUNT_PLAY"] = GameGlobalData.sessionPlayCount;
		float valueToSum = 0.0f;

		
		SendAppEvent("INTERSTITAL_AD_CONVERSION_RATE_M", valueToSum, dic);
  	}

	/// <summary>
	/// Returns the number of whole days since first install plus one, or 0 when it cannot be
	/// computed or when the install was on today's date. Installed 2.5 days ago gives 3; installed
	/// at 23:00 yesterday and called at 01:00 gives 1.
	/// </summary>
	public static int GetDurationAfterAccountCreated()
	{
		if(Singleton<LocalDataManager>.Instance != null)
		{
			// An empty stored time means no install time was recorded, and the method returns 0
			// without parsing.
			if(Singleton<LocalDataManager>.Instance.GetFirstInstallTime() != string.Empty)
			{
				// Convert.ToDateTime parses with the current culture and throws FormatException if
				// the stored text is not a date.
				DateTime firstTime = Convert.ToDateTime(Singleton<LocalDataManager>.Instance.GetFirstInstallTime());
				DateTime nowTime = DateTime.Now;

				// An install time in the future, for example after the device clock was moved
				// back, counts as day 0.
				if(firstTime >= nowTime)
				{
					return 0;	
				}

				if(firstTime.Year == nowTime.Year && 
				   firstTime.Month == nowTime.Month && 
				   firstTime.Day == nowTime.Day)
				{
					return 0;
				}

				// Mathf.Max keeps the result at 0 or above.
				return Mathf.Max(0, (int)((DateTime.Now - firstTime).TotalDays + 1));
			}
		}
		return 0;
	}
	
	public void SendAppEvent_AddFriendsInited(string scene)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		
		dic["user_id"] = Singleton<NetworkManager>.Instance.userInfo.ca_uid; 
		dic["scene"] = scene;
		
		SendAppEvent("FB_Add_Friends_Initiated_M", 0.0f, dic);
	}

	/// <summary>
	/// Reports a step in the like-button flow with the player's level, paying flag and session age
	/// in minutes.
	/// </summary>
	public void FanPageAppEvent(string step)
  	{
		Dictionary<string, object> dic = new Dictionary<string, object>();

		dic["STEPS"] = step;
		dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
		dic["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
		dic["DID_PLAYER_EVER_PAY"] = Singleton<NetworkManager>.Instance.userInfo.pay_count <= 0 ? "NO" : "YES" ;
		// The cast applies to TotalSeconds before the division by 60, so minutes are truncated:
		// 125 s gives 2.
		int AppEvent_SessionTimerModulo60 = (int)(DateTime.Now - GameGlobalData.SessionStartTime).TotalSeconds / 60;
		dic["PLAYER_MINUTES_SINCE_SESSION_START"] = AppEvent_SessionTimerModulo60;
 
		SendAppEvent("LIKE_BUTTON_CLICK_M", 0.0f, dic);
  	}

	public void HardwareShareAppEvent(string step)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		
		dic["STEPS"] = step;
		dic["PLAYER_UID"] = Singleton<LocalDataManager>.Instance.GetCAUID();
		dic["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
		dic["DID_PLAYER_EVER_PAY"] = Singleton<NetworkManager>.Instance.userInfo.pay_count <= 0 ? "NO" : "YES" ;
		int AppEvent_SessionTimerModulo60 = (int)(DateTime.Now - GameGlobalData.SessionStartTime).TotalSeconds / 60;
		dic["PLAYER_MINUTES_SINCE_SESSION_START"] = AppEvent_SessionTimerModulo60;
		
		SendAppEvent("HARDWARE_SHARE_M", 0.0f, dic);
	}

	
	public void SendAppEvent_AddFriendsAccepted(string scene)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		
		dic["user_id"] = Singleton<NetworkManager>.Instance.userInfo.ca_uid; 
		dic["scene"] = scene; 
		
		SendAppEvent("FB_Add_Friends_Accepted_M", 0.0f, dic);
	}
	
	public void SendAppEvent_AddFriendsRejected(string scene)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		
		dic["user_id"] = Singleton<NetworkManager>.Instance.userInfo.ca_uid; 
		dic["scene"] = scene; 
		
		SendAppEvent("FB_Add_Friends_Rejected_M", 0.0f, dic);
	}

	/// <summary>
	/// The product id comes from GameGlobalData.productID, so it must be set before a failure is
	/// reported.
	/// </summary>
	public void SendAppEventIAPFail(string reason)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		
		dic["user_id"] = Singleton<NetworkManager>.Instance.userInfo.ca_uid;
		dic["productID"] = GameGlobalData.productID;
		dic["reason"] = reason;
		
		SendAppEvent("IAP_FAILED_M", 0.0f, dic);
	}

	public void SendAppEventIosPush(IosPushManager.AppEvtInfo info)
	{
		Dictionary<string, object> dic = new Dictionary<string, object>();
		
		dic["NID"] = info.nid;
		dic["LEVEL_NUMBER"] = info.levelNumber;
		dic["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = Singleton<NetworkManager>.Instance.userInfo.game_level;
		dic["POPUP_LOCATION"] = info.location;
		dic["IS_ALLOWED"] = info.allowed;
		dic["VIEW_COUNT"] = info.viewCount;

		// Only the exact string "android" is reported as Android; any other device text is
		// reported as Amazon.
		if(Singleton<Version_TP>.Instance.Device_Text == "android") 
		{
			dic["PLATFORM"] = "Mobile Android";
		}
		else
		{
			dic["PLATFORM"] = "Mobile Amazon";	
		}

		dic["PLAYER_DAYS_SINCE_INSTALL"] = Singleton<NetworkManager>.Instance.userInfo.reg_since_ago;

		string isFirstSession = "NO";
		if(GameGlobalData.popupSession == 1 && GetDurationAfterAccountCreated() == 0)
		{
			isFirstSession = "YES";
		}
		
		dic["IS_FIRST_SESSION"] = isFirstSession;

		SendAppEvent("IOS_PUSH_PERMISSION", 0.0f , dic);
	}

	public void SendAppEventIosPushSystem()
	{
	}

	/// <summary>
	/// Additions are dropped with an error while a flush is running, because the flush ends by
	/// clearing the whole list and would discard them unsent.
	/// </summary>
	private void PushAppEventQueue(AppEventData appEvent)
	{
		if(isQueueFlushing == true)
		{
			Debug.LogError("[AppEvent] Add queue while flushing...");
			return;
		}

		queueAppEvent.Add(appEvent);
	}
	/// <summary>
	/// Starts a flush only when there is something queued, the device is online and no flush is
	/// already running.
	/// </summary>
	private void FlushAppEventQueue()
	{
		if(queueAppEvent.Count <= 0)
		{
			return;
		}

		if(Singleton<InternetReachabilityWatcher>.Instance.State != InternetReachabilityWatcher.eState.ONLINE)
		{
			return;	
		}

		if(isQueueFlushing == true)
		{
			return;
		}

		// The flag is set before the coroutine starts and is cleared only when the coroutine
		// finishes, which keeps to one flush at a time.
		isQueueFlushing = true;
		StartCoroutine(flushAppEvent());
	}

	/// <summary>
	/// Sends the queued events in order, waiting one second before each one that is sent, then
	/// clears the list.
	/// </summary>
	IEnumerator flushAppEvent()
	{
		WaitForSeconds waitOneSec = new WaitForSeconds(1.0f);
		
		// Count is re-read on each pass, so the loop covers the whole list as it stands while it
		// runs.
		for(int i=0; i<queueAppEvent.Count; i++)
		{
			// For players in the KID age state, only events marked isForce are sent. The rest are
			// skipped without a wait and are then lost when the list is cleared; three events with
			// the middle one skipped take about two seconds.
			if(Singleton<CoppaGDPRChecker>.Instance.AgeState == CoppaGDPRChecker.eAUTH_AGE_STATE.KID &&
				queueAppEvent[i].isForce == false)
			{
				continue;
			}
			
			yield return waitOneSec;
			// The isForce flag is passed on to SendAppEvent together with the stored name, sum and
			// parameters.
			SendAppEvent(queueAppEvent[i].eventName, queueAppEvent[i].valueToSum, queueAppEvent[i].param, queueAppEvent[i].isForce);
		}

		queueAppEvent.Clear();
		isQueueFlushing = false;
	}

}
