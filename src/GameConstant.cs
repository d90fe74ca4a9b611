using System.Collections.Generic;

/// <summary>
/// Fixed values the game reads: popup states and ids (the numbers of PopupManager.Showpopup),
/// server option ids, item ids, pool and sorting-layer names, app-event step codes and times.
/// </summary>
public static class GameConstant
{
	#region Popup states and ids
	public const int POPUP_STATE_NONE = 0;
	public const int POPUP_STATE_MY_LIFE = 1;
	public const int POPUP_STATE_COIN_SHOP = 3;
	public const int POPUP_STATE_BASIC_POPUP = 4;
	public const int POPUP_STATE_INVITE_POPUP = 5;
	public const int POPUP_STATE_LIFE_SHOP = 7;
	public const int POPUP_STATE_MESSAGE_LIST = 10;
	public const int POPUP_STATE_LIFE_NO_FULL = 23;
	public const int POPUP_STATE_X_PROMOTION = 42;
	public const int POPUP_STATE_AD_REWARD = 43;
	public const int POPUP_STATE_USE_ITEM_START_BOOSTER = 49;
	public const int POPUP_STATE_ASK_PUSH = 70;
	public const int POPUP_STATE_AD_REMOVE = 100;
	public const int POPUP_STATE_LOADING = POPUP_DEFINE.INGAME_LOADING;
	// Session-start view counts are kept by popup id.
	public const int POPUP_LIFE_SEND = 13;
	public const int POPUP_STARTER_PACKAGE = 39;
	#endregion

	#region Server option ids (optionList option_id)
	public const string OPTION_ID_RETRY = "retry";
	public const string OPTION_ID_CONNECTION_TIMEOUT = "connection_timeout";
	public const string OPTION_ID_TIMEOUT = "timeout";
	public const string OPTION_ID_REVIEW_FIRST_LEVEL = "review_first_level";
	public const string OPTION_ID_REVIEW_PLAYCOUNT = "review_playcount";
	public const string OPTION_ID_IS_ON_CROSSPROMOTION = "is_on_crosspromotion";
	public const string OPTION_ID_IS_ON_QUESTTUTORIAL = "is_on_questtutorial";
	public const string OPTION_ID_IS_ON_EMAILPERMISSION = "is_on_emailpermission";
	public const string OPTION_ID_CONTINUE_FAIL_REWARD_COUNT = "continue_fail_reward_count";
	public const string OPTION_ID_LIFE_SHOP_FRAME2 = "life_shop_frame2";
	public const string OPTION_ID_CHALLENGE_LEVEL = "challenge_level";
	#endregion

	#region Items and goods
	public const int UFO_ITEM = 6;
	public const int TURTLE_ITEM = 7;
	public const int ADD_MOVE = 8;
	public const int INFINITY_LIFE_ITEM_ID = 10;
	public const string POOL_GOODS = "PoolManager_Goods";
	public const string GOODS_PREFAB_COIN = "FX_Coin";
	public const int COUNTER_EARN_EFFECT_ONE = 1;
	public const float EARN_GOODS_MOVE_AROUND_SPEED = 0.5f;
	// LifeManager.isFreeLife and the buff flags: 1 while the timed effect runs.
	public const int IS_FREE_LIFE = 1;
	public const int IS_NO_FREE_LIFE = 0;
	// The treasure map's five levels (the five balls of every treasure popup).
	public const int TREASURE_LAST_LEVEL = 5;
	#endregion

	#region Times in seconds
	public const int ONE_MINUTE = 60;
	public const int ONE_HOUR = 3600;
	public const int ONE_DAY = 86400;
	public const int AD_INTERSTITIAL_COUNTRY_REFRESH_5MIN = 5 * ONE_MINUTE;
	public const int CHECK_TREASURE_TIME = ONE_MINUTE;
	public const float SHOW_AD_GAP = 2f;
	#endregion

	#region Ads
	// An available count equal to this is never lowered.
	public const int AD_UNLIMIT_VIEW_COUNT = -1;
	public const int AD_RETRY_COUNT = 3;

	/// <summary>
	/// Ad placements; the numbers are the server's ad_type.
	/// </summary>
	public enum ADType
	{
		NONE = 0,
		R_QUEST_ADD_1 = 1,
		R_LIFE_ADD_1 = 2,
		R_BOOSTER = 3,
		R_COIN_ADD_1 = 4,
		I_PLAY_2 = 6,
		I_QUIT = 7,
		R_QUEST_SKIP = 8,
		R_TREASURE_BOOSTER = 9,
		R_QUEST_REWARD_MULTIPLE = 10,
		R_SLIDE_BOOSTER = 11,
		I_CONTINUE_SUCCESS = 12,
		I_CONTINUE_FAIL = 13,
	}

	public enum ADActionType
	{
		IMPRESSION,
		START,
		FAILED,
	}

	public enum QuestADType
	{
		Quest_Reward_X2,
	}
	#endregion

	#region App-event step codes
	// SendAppEventLifeShopTracking steps.
	public const int LIFE_NOW_PLAY_LEVEL = 1;
	public const int LIFE_AFTER_PLAY_LEVEL = 2;
	public const int STATUS_OF_AD_LIFE_FREE = 3;
	public const int STATUS_OF_AD_LIFE_SUCCESS = 4;
	public const int CLOSE_ON_LIFE_STORE = 50;
	// GameGlobalData.CoinShopLocation: coins needed for a life.
	public const int COIN_SHOP_IN_LIFE_POPUP = 4;
	// NetworkManager.CheckStarterPack locations.
	public const int STARTER_PACK_LOCATION_SHOP_MY_LIFE_INFO = 2;
	public const int STARTER_PACK_LOCATION_SHOP_ADD_LIFE_INFO = 3;
	// CoinPurchaseEventInfo.purchaseStep.
	public const string PURCHASE_COIN_USER_CLICK = "USER_CLICK";
	public const string PURCHASE_COIN_STORE_SUCCESS = "STORE_SUCCESS";
	public const string PURCHASE_COIN_STORE_FAIL = "STORE_FAIL";
	public const string PURCHASE_COIN_PURCHASE_SUCCESS = "PURCHASE_SUCCESS";
	public const string PURCHASE_COIN_PURCHASE_FAIL = "PURCHASE_FAIL";

	/// <summary>
	/// SendAppEventRateClose types of the review apology popup.
	/// </summary>
	public enum REVIEW_POPUP
	{
		EVALUATION_SORRY_POPUP_CLOSE_X = 2,
		EVALUATION_SORRY_POPUP_CLOSE_LATER = 3,
	}
	#endregion

	#region Review state (LocalDataManager.GetWriteReviewState)
	public const int REVIEW_STATE_NOT_REACH_LEVEL = 0;
	public const int REVIEW_STATE_NOT_WRITE_REVIEW = 1;
	public const int REVIEW_STATE_WRITE_COMPLETE = 2;
	#endregion

	/// <summary>
	/// Why a level was lost, sent as the game result's continue_type (ContinueType numbers).
	/// </summary>
	public enum LevelFailReason
	{
		OUT_OF_MOVE = (int)ContinueType.GAME_FAIL,
		QUIT = (int)ContinueType.QUIT,
	}

	/// <summary>
	/// Server tutorial flag types.
	/// </summary>
	public enum FlagType
	{
		WELROLIN_DAYLY_MISSION_TUTORIAL,
	}

	// Facebook app requests: the life message_form they send (1 sent life, 2 asked for).
	public const int FB_SENDTYPE_SEND_LIFE = 1;
	public const int FB_SENDTYPE_REQUEST_LIFE = 2;

	// LocalDataManager.GetCAUID() before an account exists, and when it is switched off.
	public const string EMPTY_CA_UID = "none";
	public const string OFF_CA_UID = "off";

	public const string LAYER_DEFAULT = "Default";
	public const string LAYER_UI_FX = "UI_FX";

	// Locale key prefixes of the mascot's lines, by STMManger.WelrolinStatus; a number follows.
	public static readonly string[] WELROLIN_MENTS = new string[]
	{
		"Outgame_Description_Welrolin_Ment_Angry_",
		"Outgame_Description_Welrolin_Ment_Boring_",
		"Outgame_Description_Welrolin_Ment_Joyful_",
		"Outgame_Description_Welrolin_Ment_Happiest_",
	};

	// Where the privacy rules apply (EU, EEA and UK), as the country lookup reports codes.
	public static readonly List<string> listEUCountryCode = new List<string>
	{
		"AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV",
		"LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "GB", "IS", "LI", "NO",
	};

	// Lower case: compared with the lowered country code.
	public static readonly List<string> listMainCountries = new List<string> { "us", "ca", "gb", "au" };

	// Opened in the browser only.
	public const string urlPolicy = "https://policy.example/update";
	public const string urlTiltingPP = "https://policy.example/privacy";
	public const string urlTiltinTerms = "https://policy.example/terms";

	// The country lookup's address, from the server setting. Unset, it fails at once and the
	// country stays unknown, as when offline.
	public static string IP_API_URL { get { return NetworkManager.ServerSetting.Current.ipApiURL ?? string.Empty; } }
}
