using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using JsonFx.Json;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class FacebookManager : Singleton<FacebookManager>
{
    public enum SharePopupResult { OPEN = 0, CLOSE_BUTTON = 1, SHARE_BUTTON = 2 }

    // No Jandi webhook is set, so nothing is posted there.
    const string URL_JANDI_NORMAL = "";
    const string KEY_FIRST_APP_EVENT = "FirstAppEvent";
    static readonly List<string> LOGIN_PERMISSIONS = new List<string> { "public_profile", "user_friends" };

    public bool isFBLogin = false;
    public string fbAccessToken = string.Empty;
    // True in the first session after install: the launch-funnel events are sent only then.
    public bool isFirstAppEvent = false;
    public bool isLaunchFunnel = true;

    bool isQueueFlushing = false;
    bool isSendOff = false;
    List<AppEventData> queueAppEvent = new List<AppEventData>();

    public bool Permission_User_Friends
    {
        get { return FB.IsLoggedIn && AccessToken.CurrentAccessToken.Permissions.Contains("user_friends"); }
    }

    void Awake()
    {
        isFirstAppEvent = PlayerPrefs.GetInt(KEY_FIRST_APP_EVENT, 1) == 1;
        PlayerPrefs.SetInt(KEY_FIRST_APP_EVENT, 0);

        FB.Init(() =>
        {
            FB.ActivateApp();
            InitSendToJandi();
            UpdateLoginState();
            FlushAppEventQueue();
        });
    }

    void UpdateLoginState()
    {
        isFBLogin = FB.IsLoggedIn;
        fbAccessToken = isFBLogin ? AccessToken.CurrentAccessToken.TokenString : string.Empty;
    }

    void LogIn(List<string> permissions, Action<bool> onResult)
    {
        if (!FB.IsInitialized)
        {
            onResult(false);
            return;
        }
        FB.LogInWithReadPermissions(permissions, result =>
        {
            UpdateLoginState();
            onResult(isFBLogin && string.IsNullOrEmpty(result.Error) && !result.Cancelled);
        });
    }

    /// <summary>
    /// Facebook log-in from the title; the callback runs either way and the title then signs in.
    /// </summary>
    public void CallFBLoginByTitle(Action callback)
    {
        LogIn(LOGIN_PERMISSIONS, success =>
        {
            if (callback != null)
                callback();
        });
    }

    /// <summary>
    /// Facebook log-in during play: on success the game signs in again as the Facebook user, loads
    /// that user's game data, and the lobby restarts with the success notice.
    /// </summary>
    public void CallFBLogin(Action onFinished = null)
    {
        LogIn(LOGIN_PERMISSIONS, success =>
        {
            if (onFinished != null)
                onFinished();
            if (!success)
                return;

            Singleton<NetworkManager>.Instance.isShowSuccessLogin = true;
            Singleton<NetworkManager>.Instance.proxy.SetGameInitDataAfterSendAuth(() =>
            {
                if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                {
                    // The popup the log-in came from goes with the old lobby: none is open in the new one.
                    POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.NONE;
                    SceneManager.LoadScene("Lobby");
                }
            });
        });
    }

    public void CallFBLogout()
    {
        FB.LogOut();
        UpdateLoginState();
    }

    /// <summary>
    /// Asks for the friends permission; emits whether it is granted.
    /// </summary>
    public IObservable<bool> FBLogInWithFriendsPermissions(string from)
    {
        return Observable.Create<bool>(observer =>
        {
            Debug.Log("[FB] friends permission asked from " + from);
            LogIn(new List<string> { "user_friends" }, success =>
            {
                observer.OnNext(success && Permission_User_Friends);
                observer.OnCompleted();
            });
            return Disposable.Create(() => { });
        });
    }

    /// <summary>
    /// The player's friends who play the game; null when the request fails.
    /// </summary>
    public void CallAPI_game_friends(Action<FB_Friends> callback)
    {
        if (!FB.IsLoggedIn)
        {
            callback(null);
            return;
        }
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true);
        FB.API("/me/friends?fields=id,name,first_name,picture", HttpMethod.GET, result =>
        {
            Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false);
            callback(string.IsNullOrEmpty(result.Error) ? JsonReader.Deserialize<FB_Friends>(result.RawResult) : null);
        });
    }

    /// <summary>
    /// Sends a Facebook app request (a life, or asking for one) and tells the game server about it;
    /// the callback gets whether it was sent.
    /// </summary>
    public void CallAPI_AppRequest(string[] to, string title, string message, int sendType, Action<bool> callback = null)
    {
        if (!FB.IsLoggedIn)
        {
            if (callback != null)
                callback(false);
            return;
        }
        NetworkManager network = Singleton<NetworkManager>.Instance;
        network.isNetWorking = true;
        network.ShowLoadingAnimation(true);
        FB.AppRequest(message, to, null, null, null, sendType.ToString(), title, result =>
        {
            network.isNetWorking = false;
            network.ShowLoadingAnimation(false);
            bool sent = string.IsNullOrEmpty(result.Error) && !result.Cancelled;
            if (sent)
                network.FaceBookAppRequestServer(result.RawResult, sendType, 0);
            // Asking friends for lives counts for the event missions.
            if (sent && sendType == GameConstant.FB_SENDTYPE_REQUEST_LIFE)
                EventMission.Notifier.LifeRequest();
            if (callback != null)
                callback(sent);
        });
    }

    public void SendHeartAppRequest(string fb_uid)
    {
        CallAPI_AppRequest(string.IsNullOrEmpty(fb_uid) ? null : new[] { fb_uid },
            Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Life_Send_Api_Script"),
            Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Message_Box_Life_Send_Api_Script"), GameConstant.FB_SENDTYPE_SEND_LIFE);
    }

    public void RequestHeartAppRequest(string fb_uid)
    {
        CallAPI_AppRequest(string.IsNullOrEmpty(fb_uid) ? null : new[] { fb_uid },
            Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Message_Box_Life_Reques_Api_Script"),
            Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Message_Box_Life_Reques_Api_Script"), GameConstant.FB_SENDTYPE_REQUEST_LIFE);
    }

    /// <summary>
    /// Puts a friend's profile picture on image, from the picture cache or else through the Graph
    /// API (by id, so the picture URL is not fetched directly).
    /// </summary>
    public void ReserveDownloadProfileImage(string userID, string url, RawImage image)
    {
        Dictionary<string, Texture2D> pictures = Singleton<NetworkManager>.Instance.userPictureDictionary;
        if (pictures.ContainsKey(userID))
        {
            image.texture = pictures[userID];
            return;
        }
        Singleton<NetworkManager>.Instance.GetImage(userID, texture =>
        {
            if (texture == null || image == null)
                return;
            image.texture = texture;
            if (!pictures.ContainsKey(userID))
                pictures.Add(userID, texture);
        });
    }
}
