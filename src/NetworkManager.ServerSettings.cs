/*
 * Holds the server settings, request options and the state fields the rest of NetworkManager fills
 * from replies, together with the request helpers it builds on. ServerSetting is loaded once from
 * a resource, and serverURL copies its address on first read unless set first. Command wraps
 * params with the account fields, and Send posts through the shared ServerProxy, turning an empty
 * reply into failure code -2. Login runs auth and then game_init, which hands the raw reply to
 * GameDataManager and raises the login flags. The version check and the offline-play sync are
 * separate requests with their own replies.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class NetworkManager : Singleton<NetworkManager>
{
    /// <summary>
    /// The game server's address, the page the internet check asks for and the country lookup's address, read from
    /// Resources/Settings/server.json. Current may be replaced before the first request.
    /// </summary>
    [Serializable]
    public class ServerSetting
    {
        public string serverURL;
        public string verifyURL;
        public string ipApiURL;

        static ServerSetting current;
        public static ServerSetting Current
        {
            get
            {
                // Loaded once and then reused. A missing asset gives an empty setting whose fields
                // are null.
                if (current == null)
                {
                    TextAsset asset = Resources.Load<TextAsset>("Settings/server");
                    current = asset != null ? JsonUtility.FromJson<ServerSetting>(asset.text) : new ServerSetting();
                }
                return current;
            }
            // Replacing the setting affects later reads of Current. serverURL keeps the address it
            // copied on first read.
            set { current = value; }
        }
    }

    [Serializable]
    public class ForceUpdateInfo
    {
        /// <summary>
        /// Compared with versionAndroid in SendCheckVersionOnly to decide whether an update exists.
        /// </summary>
        public int version;
        public int force;
        public string title;
        public string message;
        public string link;
    }

    #region Server and request settings
    private string _serverURL;
    public string serverURL
    {
        // Copied on first read and kept afterwards. Setting serverURL overrides the configured
        // address for every request here.
        get { return _serverURL ?? (_serverURL = ServerSetting.Current.serverURL); }
        set { _serverURL = value; }
    }

    // Game-init options (GameDataManager) overwrite these.
    public int retry = 2;
    /// <summary>
    /// Retry count and timeouts in seconds, passed to every proxy.SendMessage call in this class.
    /// </summary>
    public double connectionTimeout = 10.0;
    public double timeout = 20.0;

    /// <summary>
    /// One proxy is shared by every request.
    /// </summary>
    public ServerProxy proxy = new ServerProxy();
    public bool includeLeague = true;

    // The spinner shown while a request is out, and the blocker that stops touches meanwhile.
    public GameObject loadingAnimation;
    /// <summary>
    /// The blocker is shown only when ShowLoadingAnimation is asked not to allow touches.
    /// </summary>
    public GameObject loadingBlocker;
    #endregion

    #region Login state
    public bool InitialVersionCheckSuccessed = false;
    public bool CheckAuthSuccessed = false;
    public bool downloadGameInitCompleted = false;
    /// <summary>
    /// Null until check_version answers with a result.
    /// </summary>
    [NonSerialized] public ForceUpdateInfo forceUpdate = null;
    public string mapVersionStr = string.Empty;
    public bool isShowSuccessLogin = false;
    public bool fbLogoutFlag = false;
    public bool isNetWorking = false;
    #endregion

    #region Statistics of the player (ParseUserInfo)
    public int pay_count = 0;
    public int pay_price = 0;
    public string is_new_player = string.Empty;
    public int days_last_install = 0;
    public int days_purchase_after = 0;
    public int days_last_login = 0;
    public string date_install = string.Empty;
    public string game_success_count = string.Empty;
    public string game_fail_count = string.Empty;
    public string game_again_count = string.Empty;
    public string game_again_success_count = string.Empty;
    public string game_again_fail_count = string.Empty;
    #endregion

    #region Purchases
    private int buyId = 0;
    private int buyBundleId = 0;
    private int diffItemCoin = 0;
    private string itemBuyHash = string.Empty;
    private string heartBuyHash = string.Empty;
    private string tempItemBuy = string.Empty;
    public int popupLocation = 0;
    public int prevCoin = 0;
    public int locationID = 0;
    private Receipt purchaseReceipt = null;
    #endregion

    #region Gacha and costume
    public int freeGachaRemaintime = 0;
    public int salePayGacha = 0;
    public int paidGachaCount = 0;
    public int is_tutorial = 0;
    public int gacha_free_since_ago = 0;
    [NonSerialized] public GachRewardAllList myAllRewardList = null;
    public List<GachRewardList> myGachaRewardList = null;
    // The machines show no preview items until get_spec_gacha answers.
    public GachaList gachaRewardItemList = new GachaList { result = new List<GachaList.GachaItem>() };
    [NonSerialized] public CostumeInfo costuemSpecList = null;
    public string history_claim_str = string.Empty;
    #endregion

    #region League
    public List<UserInfo> leagueMemberList = new List<UserInfo>();
    public int leagueEndTime = 0;
    public int gapTime = 0;
    public int myMaxLeagueType = 0;
    public int getLeagueDataLastTime = 0;
    public bool noLeague = false;
    public bool showLeagueIcon = false;
    public bool renewalRankData = false;
    #endregion

    #region Replies kept for their readers (null until they come: not serialized)
    [NonSerialized] public CoinSaleResult_Json coinSaleResult = null;
    [NonSerialized] public QuestResult_Json gameResultQuest = null;
    [NonSerialized] public ExtraQuestResult_Json extraQuestreward = null;
    [NonSerialized] public TreasureCheckInfo treasureCheckInfo = null;
    [NonSerialized] public TreasureResult_Json treasureResult = null;
    public bool isSuceesTreasureResult = false;
    [NonSerialized] public WelcomebackRewardInfo welcomebackOver7DaysRewardInfo = null;
    /// <summary>
    /// Read through GameDataManager's data on each access, not stored here.
    /// </summary>
    public Network.contents.Respnse_Welcomeback welcomeback { get { return GameDataManager.GameData.welcomeback; } }
    public Dictionary<string, Texture2D> userPictureDictionary = new Dictionary<string, Texture2D>();

    private Action Call_ServerSend_CallBack = null;
    private Action QuestActionDelegate = null;
    private Action OnSuccessWelcomeBack7DayInfo = null;
    private Action OnFailWelcomeBack7DayInfo = null;
    #endregion

    #region Request helpers
    private static bool HasCAUID()
    {
        string caUID = Singleton<LocalDataManager>.Instance.GetCAUID();
        // Only the two markers "none" and "off" mean no account; any other stored value counts as
        // one.
        return caUID != "none" && caUID != "off";
    }

    /// <summary>
    /// Adds the account id, the device id and the app version every command carries.
    /// </summary>
    public void AddDeviceAndVersionAndCAUID(ref JSONObject param)
    {
        param.AddField("ca_uid", Singleton<LocalDataManager>.Instance.GetCAUID());
        // The Unity device identifier and the app version string go with the account id.
        param.AddField("device_id", SystemInfo.deviceUniqueIdentifier);
        param.AddField("app_version", Singleton<Version_TP>.Instance.versionString);
    }

    /// <summary>
    /// A command {cmd, id, params}; params get the standard fields when the player has an account.
    /// </summary>
    public JSONObject Command(string cmd, int id, JSONObject param = null)
    {
        // A missing params object becomes an empty one, so every command carries a params field.
        if (param == null)
            param = new JSONObject();
        // Without an account, the params hold only what the caller added. For example,
        // Command("champ_check", 0) then sends empty params.
        if (HasCAUID())
            AddDeviceAndVersionAndCAUID(ref param);

        JSONObject request = new JSONObject();
        // The id is echoed in the reply, which is how GameResult recognises the quest_process
        // answer (id 1).
        request.SetCMD(cmd, id);
        request.AddField("params", param);
        return request;
    }

    /// <summary>
    /// Sends a command or a batch; onReply gets the parsed reply array, onFail the error code.
    /// </summary>
    private void Send(JSONObject message, Action<JSONObject> onReply, Action<int> onFail, string tag)
    {
        proxy.SendMessage(serverURL, message.ToString(), retry, connectionTimeout, timeout, (response, cmd, tried) =>
        {
            JSONObject json = new JSONObject(response.DataAsText);
            // A null or empty reply list is logged and passed to onFail as -2, and onReply is not
            // called. Other failures reach onFail with the proxy's error code.
            if (json.list == null || json.list.Count == 0)
            {
                SendJsonListError(cmd, tried);
                if (onFail != null)
                    onFail(-2);
                return;
            }
            // onReply may be null for requests whose answer is ignored.
            if (onReply != null)
                onReply(json);
        }, onFail, tag);
    }

    private void SendJsonError(string cmd, int retry)
    {
        // Hides the spinner and sends a network log tagged with the command and the retry count.
        ShowLoadingAnimation(false);
        Debug.Log("[ServerProxy] JsonError_ : " + cmd);
        SendNetworkLog(string.Format("[{0}]_40_JsonError_{1}", cmd, retry), "0");
    }

    public void ShowLoadingAnimation(bool isShow, bool isDontTouch = false)
    {
        // Each object is checked for null, so a scene without a spinner or blocker is fine.
        if (loadingAnimation != null)
            loadingAnimation.SetActive(isShow);
        // The blocker shows only when both flags are true. Hiding always hides both.
        if (loadingBlocker != null)
            loadingBlocker.SetActive(isShow && isDontTouch);
    }
    #endregion

    #region Auth, game init and version
    /// <summary>
    /// auth first, then game_init. The account id in the auth reply is stored before the init is
    /// asked for.
    /// </summary>
    public void RequestAuthAndGameInit(string fbToken, Action onComplete)
    {
        JSONObject param = new JSONObject();
        // Added directly rather than through Command, so auth carries the device and version
        // fields even without an account.
        AddDeviceAndVersionAndCAUID(ref param);
        if (!string.IsNullOrEmpty(fbToken))
        {
            param.AddField("access_token", fbToken);
            // fb_uid is empty when no current Facebook token exists.
            param.AddField("fb_uid", Facebook.Unity.AccessToken.CurrentAccessToken != null ? Facebook.Unity.AccessToken.CurrentAccessToken.UserId : string.Empty);
        }
        JSONObject request = new JSONObject();
        request.SetCMD("auth", 0);
        request.AddField("params", param);

        Send(request, json =>
        {
            // A refused auth stops here with a log, and onComplete is never called. The same holds
            // for a transport failure.
            if (!json.HasSuccess())
            {
                Debug.LogError("[Auth] refused : " + json.ToString());
                return;
            }
            ParseIDs(json);
            RequestGameInit(fbToken, onComplete);
        }, errorCode => Debug.LogError("[Auth] failed : " + errorCode), "auth");
    }

    /// <summary>
    /// Downloads the game init again (dev refresh). isAuth signs in first. The lobby is reloaded
    /// with the new data.
    /// </summary>
    public void SendGameInit(string fbToken, bool isAuth, int idx)
    {
        // The lobby reloads only if it is still the current scene when the init finishes.
        Action reload = () =>
        {
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                SceneManager.LoadScene("Lobby");
        };
        if (isAuth)
            RequestAuthAndGameInit(fbToken, reload);
        else
            RequestGameInit(fbToken, reload);
    }

    private void RequestGameInit(string fbToken, Action onComplete)
    {
        JSONObject param = new JSONObject();
        if (!string.IsNullOrEmpty(fbToken))
            param.AddField("access_token", fbToken);

        // Command runs after auth has stored the ids, so game_init gets the account fields. The
        // proxy is called directly because SetAllGameData takes the raw reply text.
        proxy.SendMessage(serverURL, Command("game_init", 0, param).ToString(), retry, connectionTimeout, timeout, (response, cmd, tried) =>
        {
            if (!new JSONObject(response.DataAsText).HasSuccess())
            {
                SendJsonListError(cmd, tried);
                return;
            }
            // The whole reply text is handed over, and the login flags are raised only after it
            // has been applied.
            GameDataManager.Instance.SetAllGameData(response.DataAsText, false);
            CheckAuthSuccessed = true;
            downloadGameInitCompleted = true;
            // Consent given on the title goes to the server once the player has an account.
            if (GameGlobalData.UploadGDPR)
            {
                // The flag is cleared before the upload, so the status is sent once whether or not
                // the upload succeeds.
                GameGlobalData.UploadGDPR = false;
                UploadGDPRStatus(GameGlobalData.uploadGDPR_Status);
            }
            if (onComplete != null)
                onComplete();
        }, errorCode =>
        {
            Debug.LogError("[GameInit] failed : " + errorCode);
            // On failure in the lobby, its blocker is hidden, and onComplete is not called.
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                Singleton<Lobby>.Instance.LoadingBlocker.SetActive(false);
        }, "game_init");
    }

    /// <summary>
    /// Asks for the newest app version: fills forceUpdate and the update flags the lobby reads.
    /// </summary>
    public void SendCheckVersionOnly()
    {
        JSONObject param = new JSONObject();
        param.AddField("device", Singleton<Version_TP>.Instance.Device_Text);
        param.AddField("app_version", Singleton<Version_TP>.Instance.versionString);
        JSONObject request = new JSONObject();
        request.SetCMD("check_version", 0);
        request.AddField("params", param);

        Send(request, json =>
        {
            if (!json.HasSuccess() || !json.list[0].HasField("result"))
                return;
            forceUpdate = JsonUtility.FromJson<ForceUpdateInfo>(json.list[0]["result"].ToString());
            InitialVersionCheckSuccessed = true;
            // An update exists when the server's version number is greater than versionAndroid.
            // For example, server 120 against local 118 gives true.
            GameGlobalData.updateExist = Singleton<Version_TP>.Instance.versionAndroid < forceUpdate.version;
            // updatePrepared is set whenever a result came back, whether or not an update exists.
            GameGlobalData.updatePrepared = true;
        }, null, "check_version");
    }

    /// <summary>
    /// Sends the queued offline play (game_offline_sync); the queue is cleared once the server
    /// accepts it.
    /// </summary>
    public void SyncLocalData(Action<bool> OnSuccess, Action OnFail)
    {
        // The message is the queued offline data as a whole string, sent without Command.
        proxy.SendMessage(serverURL, Singleton<OfflineDataManager>.Instance.GetOfflineDataToString(), retry, connectionTimeout, timeout,
            (response, cmd, tried) =>
            {
                bool success = new JSONObject(response.DataAsText).HasSuccess();
                // The queue is cleared only on success. On refusal or failure it is kept, so the
                // next sync sends it again.
                if (success)
                    Singleton<OfflineDataManager>.Instance.ClearOfflineData();
                // OnSuccess also reports a refusal, as false. OnFail runs only on transport
                // failure.
                if (OnSuccess != null)
                    OnSuccess(success);
            },
            errorCode =>
            {
                if (OnFail != null)
                    OnFail();
            }, NET_game_offline_sync.cmd);
    }
    #endregion
}
