/*
 * Keeps the game's shared runtime state as static fields of the partial class GameGlobalData:
 * level progress, quest counters, server-tunable thresholds, ad, shop and purchase context, and
 * tutorial and popup flags. Any code can read or write these fields at any time, and a value lasts
 * for the rest of the run until something reassigns it. Small holder classes sit beside it.
 * NoticeInfo filters server notices and counts their remaining time down on LifeManager ticks. The
 * challenge classes copy network results into ReactiveProperty values that observers react to.
 * IosPushSettings stores each push's progress in PlayerPrefs and drops finished entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine.UI;
using UnityEngine.Purchasing.Security;

public partial class GameGlobalData
{
    /// <summary>
    /// These fields have no initializer, so dropAbleColor, randomColorList and collectList are null
    /// and the int fields are zero until other code assigns them.
    /// </summary>
    public static List<List<int>> dropAbleColor;
    public static List<HexaObjectDefine.ColorType> randomColorList;
    public static List<CollectObject> collectList;
    public static int star_point_1;
    public static int star_point_2;
    public static int star_point_3;
    public static int GameMaxLevel;
    public static int GameMaxStage;
    public static int VisibleMaxStage;
    public static int leagueStartLevel;
    public static int beginnerEndLevel;
    /// <summary>
    /// Until assigned, these DateTime fields hold default(DateTime), which is DateTime.MinValue, so
    /// a time span measured from one of them before it is set comes out huge.
    /// </summary>
    public static DateTime AppLaunchTime;
    public static DateTime GameStartTime;
    public static DateTime SessionStartTime;

    //Level 설정

    // Auto Level Start Popup
    public static bool autoLevelStartPopup = true; //MSG_PMSG_PCS_3026_02
    public static int autoLevelStartPopupLevel = 0; //campaign_schedule에서 데이터 율
    public static bool isClearLevel = false; //클리어 했는지 확인 함. 우측의 자동 레벨 시작 창을 사용주기 위함
    public static bool isClearLevelTbox = false; //티볼리 박스 조건 맞는지 확인. iicn가 0 이면 있다고 판단
    public static bool isLastStageLevelClear = false; //마지막 라운드 무조건 클리어 하도록 만들었으니 마지막 라운드는 따로관리 2016-9-12
    public static bool isLastStageLevelTboxClear = false; //마지막 라운드 티볼이 있는지
    /// <summary>
    /// Starts at -1 so it can be told apart from any non-negative stage that was actually stored.
    /// </summary>
    public static int lastPlayedStage = -1;
    public static bool isFinale = false; //피날레가 시작됐는지 확인.

    public static bool isUseInGameItem = false; //인게임 아이템 퀘스트 연출에 사용.

    public static int pocketBallCount = 0; //포켓볼 잔고 갯수.

    /// <summary>
    /// These UI targets stay null until other code registers a RectTransform, so a reader that runs
    /// earlier gets null.
    /// </summary>
    public static RectTransform PocketBallDestinationPosition = null;
    public static RectTransform TopSpinDestinationPosition = null;
    public static RectTransform PierrotDestinationPosition = null;
    public static RectTransform PogoDestinationPosition = null;

    //Sound 설정
    public static bool isEffect = true;
    public static bool isBGM = true;
    public static bool isHint = true; //힌트 ON/OFF
    /// <summary>
    /// Backing field for isTutorial. Writing it directly skips the log line in the property setter.
    /// </summary>
    private static bool _isTutorial = false;

    public static bool isTutorialFinished = true;

    //gun tutorial
    public static bool isPunchGunTutorial = false;
    public static bool isSandShovelGunTutorial = false;
    public static bool isCrossDartTutorial = false;
    public static bool isNetGunTutorial = false;
    public static bool isScissorsTutorial = false;

    //게임 오버용 miss count
    public static int missCount = 0;
    /// <summary>
    /// Seven separate miss counters, missCount through missCount6, all start at zero. Nothing in
    /// this class resets them, so any reset has to happen where they are used.
    /// </summary>
    public static int missCount1 = 0;
    public static int missCount2 = 0;
    public static int missCount3 = 0;
    public static int missCount4 = 0;
    public static int missCount5 = 0;
    public static int missCount6 = 0;
    public static int missMatchHintCount = 0;
    public static int remainMoveCount = 0;

    public static int useDefaultProfile = 0;

    public static bool InGameLevelFail = false;

    public static bool FBFailIsShow = false;

    //Global Data
    public static string FBLoginAppEventString = string.Empty;
    public static int errorJandiSend = 1;
    public static int firstSessionLoginLevel = 15;

    public static int freeLifeLevel = 10;

    public static bool isNeedShowGameLevel = false;
    public static bool localpush4HourFlag = false;

    public static bool isClickLogout = false; //로그아웃 버튼 클릭 여부

    public static bool isSendGameInit = false;
    public static bool isSendGameInitParsing = false;
    
    //2015 퀘스트 초기값

    //퀘스트 잔고 채우기
    //필요 정보 - 마지막 퀘스트 시작시 수치, 현재 수치
    //현재 수치는 여러 클래스에서 조정 필요하지만, 그 중 하나라도 서버에 이미 정보를 보냈음. 거기 끼워넣으면 됨.
    //전송 시점 Force quit, box reward 획득.

    public static bool isComplete3Quests = false;
    public static bool isQuestClearLevelPlus = false;

    /// <summary>
    /// Quest counters are plain static ints that start at zero. They carry over from level to level
    /// until other code sets them back.
    /// </summary>
    public static int quest_red_block_remove = 0;
    public static int quest_orange_block_remove = 0;
    public static int quest_yellow_block_remove = 0;
    public static int quest_green_block_remove = 0;
    public static int quest_blue_block_remove = 0;
    public static int quest_purple_block_remove = 0;
    // 부스터 생성
    public static int quest_rocket_create = 0;
    public static int quest_boomerang_create = 0;
    public static int quest_tnt_create = 0;
    public static int quest_turtle_create = 0;
    public static int quest_ufo_create = 0;
    // 조합으로 부스터 생성
    public static int quest_rocket_rocket_create = 0;
    public static int quest_rocket_boomerang_create = 0;
    public static int quest_rocket_tnt_create = 0;
    public static int quest_rocket_turtle_create = 0;
    public static int quest_rocket_ufo_create = 0;
    public static int quest_boomerang_boomerang_create = 0;
    public static int quest_boomerang_tnt_create = 0;
    public static int quest_boomerang_turtle_create = 0;
    public static int quest_boomerang_ufo_create = 0;
    public static int quest_tnt_tnt_create = 0;
    public static int quest_tnt_turtle_create = 0;
    public static int quest_tnt_ufo_create = 0;
    public static int quest_turtle_turtle_create = 0;
    public static int quest_turtle_ufo_create = 0;
    public static int quest_ufo_ufo_create = 0;

    public static int quest_topspin_remove = 0;
    public static int quest_jack_remove = 0;
    public static int quest_pocketball_remove = 0;
    public static int quest_ballpool_remove = 0;
    public static int quest_paperflight_remove = 0;
    public static int quest_colorpaperflight_remove = 0;
    public static int quest_tick_remove = 0;
    public static int quest_legoblock_remove = 0;
    public static int quest_pack_remove = 0;
    public static int quest_bear_remove = 0;

    //필살기 사용


    public static int quest_3move_use = 0;
    public static int quest_ufo_use = 0;
    public static int quest_turtle_use = 0;
    public static int quest_punchgun_use = 0;
    public static int quest_sandshovel_use = 0;
    public static int quest_crossdart_use = 0;
    public static int quest_netgun_use = 0;
    public static int quest_scissors_use = 0;





    //남은 횟수 초과(%)
    public static int quest_over_mypoint = 0;
    public static int quest_over_friends_point = 0;


    public static int quest_random_remove = 0;
    public static int quest_shiled_remove = 0;
    //트로피 보유 개수
    public static int quest_gold_trophy = 0;
    public static int quest_cristal_trophy = 0;


    public static int quest_bubble_remove = 0;
    public static int quest_bunny_remove = 0;
    public static int quest_jandi_remove = 0;

    public static int quest_rocket_remove = 0;
    public static int quest_boomerang_remove = 0;
    public static int quest_tnt_remove = 0;
    public static int quest_turtle_remove = 0;
    public static int quest_ufo_remove = 0;
    public static int quest_pink_block_remove = 0;

    /// <summary>
    /// Starts as an empty List, so it allows duplicate entries and never returns null to readers
    /// unless it is reassigned.
    /// </summary>
    public static List<string> showedQuestList = new List<string>();

    //Sever Control value
    public static int quest_low_level_limit = 0;
    /// <summary>
    /// These are the defaults code sees before any other assignment replaces them.
    /// </summary>
    public static int quest_min_level = 7;
    public static int quest_max_level = 225;

    //Sever Control value - 리그 서버로 통신하는 시간 설정
    public static int league_rank_refresh_time = 180;
    public static int start_game_connection_time = 3;
    public static int isShowCrossPromotion = 0; //크로스 프로모션 활성화
    public static int isOnQuestTutorial = 0;
    public static int continueFailRewardCount = 3; //실패 보상 진행 : 0 진행 안함.
    public static bool useLifeShopFrame2 = false;
    public static bool worldRankingActivated = false; // 월드 랭킹 표시 여부

    //2016-11-10 크리스탈 챌린지
    public static int challengeLevel = 31;
    public static bool isChallenge = false;
    public static bool showCrystalEarn = false; //크리스탈이 들어온다고 보여준 플래그
    public static int showCrystalLevel = -1; //크리스탈이 들어온다고 저장했다고 보여준 레벨.

    //2016-12-12 move item count
    public static int move5ItemCount = 0;

    /// <summary>
    /// A plain setter for hardLevelLoaderType. That field is also public, so code can bypass this
    /// method and assign it directly.
    /// </summary>
    public static void SetHardLevelLoaderType(HardLevelLoaderType type)
    {
        hardLevelLoaderType = type;
    }

    /// <summary>
    /// Every assignment logs the new value through Debug.Log, even when the value does not change.
    /// Reads simply return the backing field.
    /// </summary>
    public static bool isTutorial
    {
        get
        {
            return _isTutorial;
        }
        set
        {
            _isTutorial = value;
            Debug.Log(">>> isTutorial SET : "+ _isTutorial);
        }
    }

    public static int CoinShopLocation = 0;

    /// <summary>
    /// GAME_MODE holds the current mode, and the next four ints are the values it is compared
    /// against (0 to 3). Its starting value of -1 matches none of them. These are mutable statics,
    /// not constants.
    /// </summary>
    public static int GAME_MODE = -1;
    public static int GAME_SCORE = 0;
    public static int GAME_COLLECT = 1;
    public static int GAME_TILE = 2;
    public static int GAME_POGOSTIC = 3;


    //GA log Type
    public static int CURRENT_SCENE = 0;
    /// <summary>
    /// CURRENT_SCENE starts at 0, which matches none of the scene values 1 to 3 until a scene is
    /// assigned.
    /// </summary>
    public static int LOBBY_SCENE = 1;
    public static int INGAME_SCENE = 2;
    public static int MAIN_SCENE = 3;

    /// <summary>
    /// INGAME_STATE starts at 0, below every named state (1 to 4), so before a game starts it
    /// equals none of them.
    /// </summary>
    public static int INGAME_STATE = 0;
    public static int GAME_START = 1;
    public static int GAME_PLAY = 2;
    public static int FINALE = 3;
    public static int GAME_FAIL = 4;

    public static int NowPlayLevel = 0;
    public static bool NowPlayLevelSuccess = false;
    /// <summary>
    /// LastPlayLevel at -1 and LastPlayType at PlayType.NONE both mean no play has been recorded in
    /// this run.
    /// </summary>
    public static int LastPlayLevel = -1;
    public static PlayType LastPlayType = PlayType.NONE;

    public static int continuous_fail_count = 0; //현재 도전 2016-06-08 timeline logger 관련해서 즉시 알수 있도록 수정함.

    //로그 기록
    public static int NUMBER_OF_MOVES_USED = 0;
    public static int NUMBER_OF_SHUFFLES = 0;

    public static Vector3 GameBlcokScale = new Vector3(1f, 1f, 1f);
    public static string mapToolData = string.Empty;
    public static int mapToolLevel = 0;

    /// <summary>
    /// Stays "OFFLINE" until a GDPR locale is assigned. The upload status starts at NOT_ACCPETED
    /// and IsGDPRAccepted starts false.
    /// </summary>
    public static string gdprLocale = "OFFLINE";
    public static bool gdprNRU = false;
    public static HardLevelLoaderType hardLevelLoaderType = HardLevelLoaderType.NONE;
    public static bool IsGDPRAccepted = false;
    public static bool UploadGDPR = false;
    public static Dorteria.GDPR.GDPR_STATUS uploadGDPR_Status = Dorteria.GDPR.GDPR_STATUS.NOT_ACCPETED;

    public static bool updateExist = false;
    public static bool updatePrepared = false;
    public static bool updateUserCanceled = false;

    public static bool isDropStart = false;
    public static float dropAccelate = 18f;
    public static float dropMaxVelocity = 10f;
    public static float dropFirstVelocity = 2f;

    /// <summary>
    /// Start-of-level booster selections. All are off until the player picks them.
    /// </summary>
    public static bool use3Moves = false;
    public static bool useUFO = false;
    public static bool useTurtles = false;
    public static bool useBoomerang = false;
    public static bool useRocket = false;
    public static bool useTNT = false;

    public static bool leagueJoinComplete = false;
    public static bool isLeagueNetworking = false;

    //Network

    public static double NET_RETRY_INTERVAL = 5.0;

    //PayPal 
    public static eProductType productType = eProductType.ETC;
    /// <summary>
    /// Purchase context for the current transaction. The IDs start at -1 and productType starts at
    /// ETC until a purchase flow fills them in.
    /// </summary>
    public static string productTypeSpecific = string.Empty;
    public static int purchaseCID = -1;
    public static int purchasePID = -1;
    public static string productSpecific = string.Empty; //아이템ID
    public static string productID = string.Empty;

    public static int positionList = 0;
    public static bool didCLickMoreButton = false;
    public static bool isShowAllPackageItem = false; // PigGyBank일때는 전체 아이템 보여줌.
    
    // InventoryBox 토글을 id에 따라 자동으로 on open 시키기 위함 ex: 프로모션 모후에 튜토리얼.
    public static bool isCoinShopByUserClick = false;

    public static eSpecialPkgWhere specialPkgWhere = eSpecialPkgWhere.LOBBY_START;


    /// <summary>
    /// Underlying values run from UNKNOWN = -1 and COIN_PACK = 0 up to ETC = 13. REGULAR_COIN_PACK
    /// and DEFAULT are aliases of COIN_PACK with value 0, so Enum.ToString on that value may return
    /// any of the three names.
    /// </summary>
    public enum eProductType
    {
        UNKNOWN = -1,
        COIN_PACK = 0, //캐쉬
        COIN_PACK_SALE, //
        STARTER_PACK_1, //스타터
        BUNNY_PACK, //프로모션
        TEDDY_PACK, //프로모션
        TOY_BUNDLE, // tp market 번들
        SUPER_BUNDLE, // tp market 번들
        MEGA_BUNDLE, // tp market 번들
        GIANT_BUNDLE, // tp market 번들
        LEGENDARY_BUNDLE, // tp market 번들
        LABOR_PACK, // 퀘스트 보상
        EXCLUSIVE_PACK, //모바일 이벤트
        PIGGY_BANK, //모바일 이벤트
        ETC, // 기타 = 라이브에서 오는거 없음??
        REGULAR_COIN_PACK = COIN_PACK,
        DEFAULT = COIN_PACK,
    };

    public enum eSpecialPkgWhere
    {
        /// <summary>
        /// Implicit numbering gives LOBBY_START 0, LOBBY_ICON 1, START_POPUP_ 2 and COIN_STORE 3.
        /// </summary>
        LOBBY_START = 0,
        LOBBY_ICON,
        START_POPUP_,
        COIN_STORE,
    }

    public static bool isShowWelrolinFX = false;
    public static bool isCheckItemTurn = false;

    //Gemstone 
    public enum CrystalAccess
    {
        /// <summary>
        /// NONE is -1, and the entries after LOBBY = 0 count up, so ETC is 6.
        /// </summary>
        NONE = -1,
        LOBBY = 0,
        QUEST,
        CHALLENGE,
        CONTEST,
        RETRY_FROM_FAIL,
        RETRY_OPTION,
        ETC,
    }
    /// <summary>
    /// The backing field is public too, so writing _crystalAccess and writing crystalAccess have
    /// the same effect. The property adds no checks or notifications.
    /// </summary>
    public static CrystalAccess _crystalAccess = CrystalAccess.NONE;
    public static CrystalAccess crystalAccess
    {
        set
        {
            _crystalAccess = value;

        }
        get
        {
            return _crystalAccess;
        }
    }
    public static int crystalMiniMapStage = -1;

    public static int sessionPlayCount = 0;
    public static int sessionCleartCount = 0;
    public static int sessionFailCount = 0;
    public static int review_first_level = 999;
    public static int review_playcount = 3;
    public static bool review_IsReqeust = false;
    public static int review_currentPlayCount = 0;

    public static int lastFailedLevel = 0;
    public static int lastFailedCount = 0;
    /// <summary>
    /// A single shared dictionary instance that stays the same object for the whole run. The
    /// treasure-island version below is a separate dictionary, so entries in one never show up in
    /// the other.
    /// </summary>
    public static Dictionary<int, int> dicFailedBoosterID = new Dictionary<int, int>();
    public static int lastFailedLevel_Treasure = 0; //보물섬 실패한 레벨
    public static int lastFailedCount_Treasure = 0; //보물섬 실패카운트
    public static Dictionary<int, int> dicFailedBoosterID_Treasure = new Dictionary<int, int>();

    public static bool isOnEmailPermission = false;

    /// <summary>
    /// Starts as GameConstant.EMPTY_CA_UID until SetCAUID replaces it.
    /// </summary>
    public static string ca_uid = GameConstant.EMPTY_CA_UID;

    /// <summary>
    /// Stores the id first and then calls AppEventManager.SetUserProperty, so anything that call
    /// reads from ca_uid already sees the new id.
    /// </summary>
    public static void SetCAUID(string _id)
    {
        ca_uid = _id;
        Singleton<AppEventManager>.Instance.SetUserProperty();
    }

    //2016-07-21 변경...
    public static string randombox_default_string = string.Empty;

    public static bool isCheckQuestPopup = false;
    public static bool isShareSucceeded = false;

    //팝업 세션 카운트 관련
    public static bool popupSessionChecked = false;
    public static int popupSession = 1;
    public static int invite_level = 21;
    public static int send_life_level = 21;

    //2016-07-12
    public static int default_hint_level = 30;
    public static int default_hint_time_ago = 3;
    public static int default_hint_time_after = 5;
    public static int recommed_retry_count = 0;

    //2016-08-16 start item 처리
    public static int start_item_use_level = 41;
    public static int start_item_buy_level = 41;
    public static int start_item_use_buy_count = 3;
    public static string start_item_use_buy_no_level = string.Empty;

    public static bool is_use_move_item = false;
    public static bool is_use_ufo_item = false;
    public static bool is_use_turtle_item = false;
    public static bool is_use_item_buy = false;
    public static int startItemUseCount = 0;
    public static int startBoosterCount = 0;

    public static int ad_coin_reward = 1;
    public static int ad_coin_feed_time = 14400;

    public static int showPopup_after_FBLogin = -1;
    public static bool isShowBunnyQuest = false;

    public static int questProcessBy = 0; //서버에서 시간 기준 퀘스트 갱신이 어떤 식으로 될지 결정 (0:Server, 1:Client)

    //2016-08-31
    public static bool isShowCoinSaleInfo = false;
    public static Texture2D receiveSaleImage = null; // 한번 받아온 세일이미지는 다운로드없이 사용
    public static int sale_popup_enable_level = 31;

    public static int Ingame_Item_inducement_level = 25;

	public static string bunny_move_probability = "1:50_2:50";

    //treasure island
    public static int NowPlayTreasureLevel = 0;
    public static bool isTreauseLevel = false;
    public static bool isShowTreasureOpen = false;
    public static bool isShowTreasureRewardInfoOpen = false;
    public static bool isTreasureMap = false;
    public static bool needToTreasureTimeOver = false;
    public static int ad_failBoost_unlockLevel = 18;
    public static bool ad_failBoost_unlimit = true;

    // ad쪽에 interstitial 권유 팝업 호출 여부
    public static bool ShowCloseInterstitial = false;
    public static bool ShowQuitInterstitial = false;
    public static bool ShowContinueSuccesInterstitial = false;
    public static bool ShowContinueFailInterstitial = false;
    public static int currentInterstitialPlayCount = 0;
    /// <summary>
    /// Each ad context (play, quit, continue success, continue fail) has its own InterstitialInfo
    /// instance built with its own constructor arguments, so changing one context's settings leaves
    /// the others unchanged.
    /// </summary>
    public static InterstitialInfo interstitialInfoPlay = new InterstitialInfo(false,15,1,5,3,false);
    public static InterstitialInfo interstitialInfoQuit = new InterstitialInfo(false,15,1,0,0,false);
    public static InterstitialInfo interstitialInfoContinueSuccess = new InterstitialInfo(false,6,1,0,0,false);
    public static InterstitialInfo interstitialInfoContinueFail = new InterstitialInfo(false,6,1,0,0,false);
    public static int ad_interstitial_country_sec = GameConstant.AD_INTERSTITIAL_COUNTRY_REFRESH_5MIN;

	public static int treasure_start_level = 46;
	public static int treasure_check_time = GameConstant.CHECK_TREASURE_TIME;
  

    private static GameConstant.ADType lastShowAdType = GameConstant.ADType.NONE;

    /// <summary>
    /// Wraps the private lastShowAdType field with no extra logic. It starts at ADType.NONE.
    /// </summary>
    public static GameConstant.ADType LastShowAdType
    {
        get
        {
            return lastShowAdType;
        }
        set
        {
            lastShowAdType = value;
        }
    }

    // RankingScene Onoff & user exist
    // view서에서 이쪽으로 쏴줌
    public static Subject<int> onRankingUpdated = new Subject<int>(); 
    /// <summary>
    /// Returns the same onRankingUpdated subject typed as IObservable&lt;int&gt;. Every value
    /// pushed with onRankingUpdated.OnNext reaches each subscriber obtained here, and subscribers
    /// added later miss earlier values.
    /// </summary>
    public static IObservable<int> OnRankingLoadAsObservable()
    {
        return onRankingUpdated;
    }

	public static int QuitIdx = 0; //tlog
	public static int gameLevelMoveHandle = 0;

    public static FacebookManager.CoinPurchaseEventInfo coinPurchaseInfo = null;
	public static int lobbyBGMIDX = 0;
    public static int AD_For_Coin_SinceAgo = 5;
	public static int AD_For_Coin_UnlockLV = 31;
	public static bool isShowCoinRV = false;
	public static bool isShowLifeRV = false;
	public static bool isShowItemRV = false;
	public static bool isShowInterStitial = false;
    //인센티브 광고, 인터스티셜 광고에서 표시할 메세지가 있는가?
    public static bool isShowMesaage = false;
    public static bool isCheckingTurn = false;                    
    //무한 프리 무브 관련..=> 레벨 업 되면 이 변수 초기화는 잊지 않아야..
    public static int free_move_level = 45;

    /// <summary>
    /// Both arrays have four slots. The counts start at zero and the keys start as empty strings.
    /// </summary>
    public static int[] welrolinFeelingDescCount = new int[4];
    public static string[] welrolinFeelingDescKey = new string[4] { string.Empty, string.Empty, string.Empty, string.Empty };
    public static List<int> listUnhappyDesc = new List<int>();
    public static List<int> listBoredDesc = new List<int>();
    public static List<int> listPleasureDesc = new List<int>();
    public static List<int> listHappyDesc = new List<int>();

    //로컬 푸시 언제 표시? 디폴트 1
    public static int localpush_life = 1;
    public static int localpush_exit = 1;
    public static int localpush_league = 1;

    //profiles - invite button
    //2016-11-09 invite_invitation 커멘드로 대체됨.
    public static int invite_button_enable = 1;

    // fever time
    public static int trophy_fx_skip_limit_level = 100;

    // 새로운 코인 상점 ui 보여줄 것인가?
    // 0 = old, 1 = 프레임 1, 2 = 프레임 2
    public static int showNewCoinShop = 0;

    //color paper frame able level
    public static int obstacle_colorpaper_able_level = 136;
    public static int obstacle_shield_able_level = 166;

    //team cheat 활성화 여부 - build setting scene 불러 오는 부분 비활성화도 시켜줌.
    public static bool isCheat = true;
    public static bool isRealServerCheat = false;

    public static int iid_FIRST_FREE_LIFE = 7;

    public static bool   league_reduce_target = false;

    public static AdRewardTable adRewardTableForContinueFail = new AdRewardTable();

    public static int VISIBLE_NEXT_STAGE_COUNT = 4;
	public static int GOALHINT_WAIT_TIME = 7;
	public static int GOALHINT_MOVE_COUNT = 5;
	public static int GOALHINT_TILE_COUNT = 5;
    public static int GOALHINT_OTHERS_COUNT = 10;
    
    public static bool CheckingLeagueReward = false;
    //퀘스트 튜토리얼을 위해 게임이 끝나 결과 정보를 받을 때 까지 기다림.
    public static bool WaitForGameEndResultForQuestTuto = false;

    public static bool stm_use_localpush = true;

    //라이프 상점이 강제로 오픈된 것인가?
    public static bool lifeshopBecauseNoLife = false;

    public static int outofmoveAD_reg_since_ago = 100;
    public static int outofmoveAD_view_per_level = 2;

    //실제로 보여질 횟수 - serverplaycount 가 늘어날 때 마다 카운팅되어서 차감되는 형태로.
    public static int AvailableOutOfMoveADPerLevelCount = 2; 
    /// <summary>
    /// Its starting value of 2 equals the default of outofmoveAD_view_per_level.
    /// </summary>
    public static int success_count_for_ad = 0;
    public static int fail_count_for_ad = 0;

    public static int use_iap_restore = 1;
    public static bool bCheatQuestRewardX2 = false;
    public static bool bCheatPurchaseFail = false;

    //2016-12-26
    public static int skip_finale_level = 3;

	public static bool isFirstLobbyLevelInfo = false;
	public static bool useFirstLevelInfoTuto = true;

	public static int continueCountdown = 0;
	public static int continueCountdownFromLv = 200;
	public static int continueCountdownToLv = 300;
	public static bool showLobbyInThisSession = false;
	public static int currentLevelInfoCount = 0;
	public static int boosterInducementStartCount = 2;
	public static int boosterInducementLevel = 40;
    public static int sublevelTarget = 1;

    //2017-02-13
    public static int[] aryItemUseHistory = new int[9];

    /// <summary>
    /// Sets each of the nine slots to zero in place. The array object stays the same, so code
    /// holding a reference to it sees the cleared counts.
    /// </summary>
    public static void ClearItemUseHistory()
    {
        for (int i = 0; i < aryItemUseHistory.Length; i++)
        {
            aryItemUseHistory[i] = 0;
        }
    }

    /// <summary>
    /// The enum value is used directly as an array index, so any ITEM_USE_HISTORY_TYPE outside 0 to
    /// 8 throws IndexOutOfRangeException.
    /// </summary>
    public static void AddItemUseHistory(ITEM_USE_HISTORY_TYPE type)
    {
        aryItemUseHistory[(int)type]++;
    }

    /// <summary>
    /// Sums each slot's count times a fixed weight for that index. For example, counts of 2 in slot
    /// 0, 1 in slot 2 and 3 in slot 8 give 2*30 + 1*40 + 3*15 = 145. An empty history gives 0.
    /// </summary>
    public static int CalcItemHistoryPrice()
    {
        int price = 0;
        price += aryItemUseHistory[0] * 30;
        price += aryItemUseHistory[1] * 25;
        price += aryItemUseHistory[2] * 40;
        price += aryItemUseHistory[3] * 50;
        price += aryItemUseHistory[4] * 50;
        price += aryItemUseHistory[5] * 35;
        price += aryItemUseHistory[6] * 20;
        price += aryItemUseHistory[7] * 20;
        price += aryItemUseHistory[8] * 15;
        return price;
    }

    /// <summary>
    /// Returns the raw count for one slot and has the same 0 to 8 index range as AddItemUseHistory.
    /// </summary>
    public static int GetItemUseCount(ITEM_USE_HISTORY_TYPE type)
    {
        return aryItemUseHistory[(int)type];
    }

    /// <summary>
    /// e challeng 612 관련 정보
    /// </summary>
    public static bool isAlreadyShowAwsChallengeInfo = false; //한 세션에서 아마존 첼린ㄱ 시작 했었는지.
    /// <summary>
    /// These two holders are created once, and UpdateValue on each is what fills them.
    /// </summary>
    public static AWSChallengeInfo awsChallengeInfo = new AWSChallengeInfo();
    public static AWSChallengeRemainInfo awsChallengeReamin = new AWSChallengeRemainInfo();
    public static bool NeedToRewardPopup = false; //챌린지 완료시 리워드 팝업 보여줘야 할건지.
    /// <summary>
    /// Readonly goals: set by static initialization and never reassigned afterwards.
    /// </summary>
    public static readonly int aws_levelClearGoal_50 = 50;
    public static readonly int aws_levelClearGoal_150 = 150;
    public static readonly int aws_treasureClearGoal_5 = 5;

    /// <summary>
    /// in case continue count has at 3 times over, then lobby is open coinshop at first.
    /// If Ad reward will show vial ad after steak continue.
    /// </summary>
    public static ShowBeforeCoinshop showBeforeCoinshop = new ShowBeforeCoinshop();

    //기프트 상자 가챠
    public static bool isSuccessGachaNetwork = false;
    public static bool isSuccessCostumeNetwork = false;
    public static bool isNewCloseGet = false;

    //기프트 가챠
    public static int coinGacha = 42;
    public static int freeToCoinGacha = 21;
    public static int gacha_start_level = 41;
    public static bool isShowCostumeTutorial = false;
    public static int gacha_popup_exposure = 0;
    public static bool isFirstSessionShowGachaPopup = false;
    public static int coin_gacha_free_available = 5;
    public static int coin_gacha_price = 59;
    public static int from_free_to_coin_rate = 50;
    public static int from_free_to_coin_price = 30;

    //게임스타트 미션용 데이터
    public static bool isCompleteLeagueNetwork = false;
    public static bool isCompleteGachaNetwork = false;
    public static bool isCompleteCostumeNetwork = false;
    public static bool isCompleteWelcomeBackNetwork = false;
    public static bool isCompleteChampLeagueNetwork = false;
    public static bool isGetChampLeagueMapdata = false;               
    public static bool isCheckedGameStartUpPopup = false;
    public static bool isFirstSession = false;
    public static List<int> listGameStartUpPopupIDs = new List<int>();

    //레벨종료팝업용 데이터
    public static bool isPlayerEverPlayLevel = false; //리그 종료 팝업에서 필요
    public static List<int> listLevelEndPopupIDs = new List<int>();

    // 챔리그
    public static bool isChampLeagueLevel = false; //챔리그일 때 true
    public static int champLeagueExceptPoint = 1; 
    public static bool isClearChampLevel = false;
    public static int champLeagueLevelGap = 60;
    public static int champ_league_start_level = 1;
    public static int champ_league_use_level = 100;
    public static bool isAllClearChampLevel = false;
    public static int teddyLeagueClearPoint = 0;

    //공지사항
    public static NoticeInfo noticeInfo = new NoticeInfo();

    //fan page 버튼
    public static int fanPageButtonLevel = 35;

    //페이스북 스텝업 용 데이터
    public static int share_function_popup_level = 35;
    public static int share_function_coin_reward = 30;

    // for welcomeback
    public static bool isRequestWelcomebackOver7days = false;
    public static bool isResonseWelcomebackOver7days = false;
    public static bool showWelcomebackCompleteFX = false;
    public static bool checkWelcomeback = false;

    // booster time
    public static OneClearBoosterInfo oneClearInfo = new OneClearBoosterInfo();
}

/// <summary>
/// Holds the notices that are currently active and publishes whether any exist through noticeExist.
/// Each notice's remaining time is counted down on LifeManager ticks until none are left.
/// </summary>
public class NoticeInfo : BaseInfo
{

    public List<NoticeInfo_Json> listNoticeInfos = new List<NoticeInfo_Json>();
    public ReactiveProperty<bool> noticeExist = new ReactiveProperty<bool>(false);

    /// <summary>
    /// Rebuilds the list from scratch, so entries from an earlier call are dropped even if they are
    /// missing from the new data. An empty or fully filtered input leaves noticeExist false.
    /// </summary>
    public void UpdateInfo(ref List<NoticeInfo_Json> listJson)
    {
        listNoticeInfos.Clear();
        foreach(var info in listJson)
        {
            // Keeps only entries that are active and have time left. An entry with remain_time 0
            // or below is never added.
            if(info.is_activate == 0 || info.remain_time <= 0)
            {
                continue;
            }

            listNoticeInfos.Add(info);
        }

        noticeExist.Value = listNoticeInfos.Count > 0;

        // initalized guards the subscription so that repeated UpdateInfo calls do not attach
        // OnTick to OnTicking more than once.
        if(!initalized.Value)
        {
            Singleton<LifeManager>.Instance.OnTicking += OnTick;
            initalized.Value = true;
        }
    }

    /// <summary>
    /// Returns true as soon as it finds an entry with is_force == 1. An empty list returns false.
    /// </summary>
    public bool IsForceNoticeExist()
    {
        foreach(var info in listNoticeInfos)
        {
            if(info.is_force == 1)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Called by LifeManager's OnTicking event with the number of seconds elapsed. It subtracts
    /// that amount from every notice and drops the ones that reach zero or below.
    /// </summary>
    void OnTick(int sec)
    {
        // Iterating backwards keeps RemoveAt from shifting an unvisited entry into the current
        // index. A forward loop would skip the element right after each removal.
        for (int i = listNoticeInfos.Count - 1; i >= 0; i--)
        {
            var info = listNoticeInfos[i];
            info.remain_time -= sec;

            if (info.remain_time <= 0)
            {
                listNoticeInfos.RemoveAt(i);
            }
        }

        // Once the list is empty, the handler sets noticeExist to false and unsubscribes itself,
        // so ticks stop doing any work. initalized stays true.
        if (listNoticeInfos.Count == 0)
        {
            noticeExist.Value = false;
            Singleton<LifeManager>.Instance.OnTicking -= OnTick;
        }

    }
}

//for chealend 612 - 2017.11.07

public class AWSChallengeInfo
{
    /// <summary>
    /// Mirrors the challenge-info network result. The values observers need to watch are
    /// ReactiveProperty fields, and the rest are plain fields.
    /// </summary>
    public int is_new_member;
    public string start_date;
    public string end_date;
    public ReactiveProperty<int> remain_time = new ReactiveProperty<int>(); // challege end remain time
    public ReactiveProperty<int> is_reward_treasurehunt = new ReactiveProperty<int>();//campaign_treasurehunt
    public ReactiveProperty<int> is_reward_level100 = new ReactiveProperty<int>(); // level (aws_levelClearGoal-50)
    public ReactiveProperty<int> is_reward_level30 = new ReactiveProperty<int>(); // level (aws_levelClearGoal-150)
    public int id;
    public ReactiveProperty<bool> initalized = new ReactiveProperty<bool>(false);

    /// <summary>
    /// Copies every field of the result, replacing whatever was there before. Each ReactiveProperty
    /// notifies its subscribers only when its value actually changes.
    /// </summary>
    public void UpdateValue(ref NetworkManager.ResultAmazonChallengeInfo result)
    {
        is_new_member = result.is_new_member;
        start_date = result.start_date;
        end_date = result.end_date;
        remain_time.Value = result.remain_time;
        is_reward_treasurehunt.Value = result.is_reward_treasurehunt;
        is_reward_level100.Value = result.is_reward_level100;
        is_reward_level30.Value = result.is_reward_level30;
        id = result.id;
        // initalized is set last, so subscribers to it find all the other values already updated
        // when they fire.
        initalized.Value = true;
    }

}

/// <summary>
/// Holds the remaining counts for each challenge goal as ReactiveProperty values, so UI can
/// subscribe to them.
/// </summary>
public class AWSChallengeRemainInfo
{
    public ReactiveProperty<int> treasurehunt_remain = new ReactiveProperty<int>();
    public ReactiveProperty<int> level100_remain = new ReactiveProperty<int>();
    public ReactiveProperty<int> level30_remain = new ReactiveProperty<int>();
    public ReactiveProperty<bool> initalized = new ReactiveProperty<bool>(false);

    /// <summary>
    /// Copies the three remaining counts and only then sets initalized, so observers of initalized
    /// read the new counts.
    /// </summary>
    public void UpdateValue(ref NetworkManager.ResultAmazonProductRemainInfo result)
    {
        treasurehunt_remain.Value = result.treasurehunt_remain;
        level100_remain.Value = result.level100_remain;
        level30_remain.Value = result.level30_remain;
        initalized.Value = true;
    }
}

/// <summary>
/// Shared base for info holders. Its initalized flag starts false and subclasses set it true once
/// their data has been applied.
/// </summary>
public class BaseInfo
{ 
    public ReactiveProperty<bool> initalized = new ReactiveProperty<bool>(false);
}

/// <summary>
/// One push rule. The fields from nid to end_con describe the rule, and started_level and showCount
/// are this device's progress, which Save and Load persist.
/// </summary>
[Serializable]
public class IosPushSettingInfo
{
    /// <summary>
    /// The type field is a plain int, so comparing it with these names needs a cast such as
    /// (int)Type.NO_MORE_LIFE, which is 3.
    /// </summary>
    public enum Type
    {
         LOADING = 0,
         LEVEL_CLEAR,
         EARLY_LEVEL_CLEAR,
         NO_MORE_LIFE,
         LAST_LEVEL_CLEAR
    }

    public int nid;
    public int is_activated;
    public int type;
    public int min_level;
    public int repeat_con;
    public int interval_con;
    public int end_con;

    public int started_level;
    public int showCount;

    /// <summary>
    /// The PlayerPrefs key combines nid and type. For example, nid 3 with type 1 gives "PUSH_3_1",
    /// so rules that share both values share one stored entry.
    /// </summary>
    public string GetKey()
    {
        return string.Format("PUSH_{0}_{1}", nid, type);
    }

    /// <summary>
    /// Packs the progress as "started_level_showCount". For example, 12 and 2 give "12_2", which
    /// UpdateValue parses back.
    /// </summary>
    public string GetValue()
    {
        return string.Format("{0}_{1}", started_level, showCount);
    }

    /// <summary>
    /// Writes only the progress string. The rule fields are not stored.
    /// </summary>
    public void Save()
    {
        PlayerPrefs.SetString(GetKey(), GetValue());
    }

    /// <summary>
    /// Reads the progress stored under GetKey. A missing key yields an empty string, which leaves
    /// started_level and showCount unchanged.
    /// </summary>
    public void Load()
    {
        UpdateValue(PlayerPrefs.GetString(GetKey(), string.Empty));
    }

    /// <summary>
    /// A null or empty value returns early, keeping the current progress.
    /// </summary>
    public void UpdateValue(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return;
        }

        // Expects at least two underscore-separated integers. A value with no underscore throws
        // IndexOutOfRangeException, a non-numeric part throws FormatException, and any parts after
        // the second are ignored.
        var split = value.Split('_');
        
        started_level = int.Parse(split[0]);
        showCount = int.Parse(split[1]);
    }
}

/// <summary>
/// The list of push rules, with bulk save and load.
/// </summary>
public class IosPushSettings
{
    public bool success;
    public List<IosPushSettingInfo> result = new List<IosPushSettingInfo>();

    /// <summary>
    /// Saves progress only for rules with is_activated == 1. Inactive rules keep whatever is
    /// already stored.
    /// </summary>
    public void SaveAll()
    {
        for (int i = 0; i < result.Count; i++)
        {
            if(result[i].is_activated == 1)
            {
                result[i].Save();
            }
        }
    }
    
    /// <summary>
    /// Removes inactive rules first, so they are neither loaded nor kept. It then loads each rule's
    /// progress and drops every rule whose showCount has reached end_con. For example, end_con 3
    /// with showCount 3 is removed, and a rule with end_con 0 is removed even if it was never
    /// shown.
    /// </summary>
    public void LoadAll()
    {
        //비활성화된 푸시 날림.
        result.RemoveAll(info=>info.is_activated == 0);

        for (int i = 0; i < result.Count; i++)
        {
            result[i].Load();
        }

        //이미 끝난 애들 날림.
        result.RemoveAll(info => info.showCount >= info.end_con);

        // Only development builds log each remaining rule's fields.
        if (Singleton<Version_TP>.Instance.isDevVersion)
        {
            for (int i = 0; i < result.Count; i++)
            {
                Debug.LogFormat("ID {0}  type {1} min{2}  stated{3} showed {4} endCount {5}", result[i].nid, result[i].type,
                    result[i].min_level, result[i].started_level,result[i].showCount,result[i].end_con);
            }
        }
    }    
    

}

//티볼리 보상 도전 시간 정보
public class OneClearBoosterRewardInfo
{
    /// <summary>
    /// Both lists start empty. Nothing here keeps listID and listCount at the same length.
    /// </summary>
    public int step;
    public List<int> listID = new List<int>();
    public List<int> listCount = new List<int>();
}


/// <summary>
/// Three step-up flags that are normally switched together through Toggle.
/// </summary>
public class StepUpInfo
{
    public bool isStepUp;

    //로비 step up 치료
    //2017-03-10 로비 쪽을 steup 활성화 안되도록 해서 더이상 활성화 시킬 필요 없음
    public bool showLobbyProfileStepUp;

    //인게임에서 퀘튜 완료하고 로비 갈 때 스텝업 팝업 활성화 되도록
    public bool showPopupStepUp;

    /// <summary>
    /// Starts with every flag false.
    /// </summary>
    public StepUpInfo()
    {
        Toggle(false);
    }

    /// <summary>
    /// Sets all three flags to the same value, so there is no way here to turn on just one of them.
    /// </summary>
    public void Toggle(bool bValue)
    {
        isStepUp = bValue;
        showLobbyProfileStepUp = bValue;
        showPopupStepUp = bValue;
    }
}
