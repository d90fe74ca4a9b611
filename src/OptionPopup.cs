/*
 * Runs the lobby options popup. It opens and closes through PopupTween, mirrors the BGM, effect
 * and hint flags from GameGlobalData into paired on/off objects, and writes each change back
 * through LocalDataManager. The isTween flag is shared by every handler. It is set when an open,
 * close or locale change starts and cleared by the matching callback, and while it is set each
 * button handler returns at once. ShowPopup must run before the buttons are used, because
 * InitPopup, called from it, syncs the indicators, Facebook state and language list with current
 * data. Closing resets POPUP_DEFINE.POPUP_STATE and hides the lobby blocker only when POPUP_DEFINE
 * reports no pending popups.
 */
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class OptionPopup : PopupSingleton<OptionPopup>
{
    /// <summary>
    /// Root object shown on open and hidden only in TweenCompClose, so the popup stays visible
    /// while it animates out.
    /// </summary>
    public GameObject Switch;
    public GameObject Main;
    /// <summary>
    /// Also stops a second ShowPopup from restarting the popup while it is still opening.
    /// </summary>
    bool isTween = false;

    /// <summary>
    /// Each On/Off pair is kept mutually exclusive. When the matching GameGlobalData flag is true,
    /// the On object is hidden and the Off object shown; when it is false, the reverse.
    /// </summary>
    public GameObject SoundOnObject;
    public GameObject SoundOffObject;
    public GameObject EffectOnObject;
    public GameObject EffectOffObject;
    public GameObject HintOnObject;
    public GameObject HintOffObject;
    
    public Text VersionText;
    public Text CA_UidText;
    public Text FB_UidText;
    public Text FaceBookText;

    public GameObject presentObj;
    public Button fbButton;

    [Header("LanguagePopup")]
    public GameObject languagePopup;
    
    [Header("STRING_ID")]
    [SerializeField] string strID_FBLogin;
    [SerializeField] string strID_FBLogout;

    /// <summary>
    /// These five lists are indexed in parallel by position in langCodes. ToggleLanguageButton
    /// reads index i of each, so every other list needs at least langCodes.Count entries or the
    /// loop throws ArgumentOutOfRangeException.
    /// </summary>
    public List<Toggle> langToggles = new List<Toggle>();
    public List<LocaleManager.LOCALE_CODE> langCodes = new List<LocaleManager.LOCALE_CODE>();
    public List<GameObject> listLocks = new List<GameObject>();
    public List<GameObject> listCheck = new List<GameObject>();
    public List<Image> listLanguageBG = new List<Image>();

    public GameObject txtComingSoon;

    public GameObject GoogleLoginObj;
    public GameObject GoogleLogOutObj;

    [SerializeField] UIShareButton shareButtonScript;
    public GameObject TestButton;
    int testTouchCount;
    /// <summary>
    /// Compared by exact string equality against the user's ca_uid; a match makes the test button
    /// visible.
    /// </summary>
    private string[] TelviLixUID = { "1315330", "50009", "50012", "881591", "1106990", "52526", "1315618", "1173801", "1314841", "1315128", "1554123" };

    protected OptionPopup() { }
    ///UID 메뉴
    private void InitTestButton()
    {
        // testTouchCount is reset on every ShowPopup for matching users, so the tap count starts
        // from zero each time the popup opens.
        if (isTelvilixMember(Singleton<NetworkManager>.Instance.userInfo.ca_uid))
        {
            testTouchCount = 0;
            TestButton.SetActive(true);
        }
        else
        {
            TestButton.SetActive(false);
        }
    }
    ///UID 체크
    private bool isTelvilixMember(string uid)
    {
        // Linear scan; a null uid matches no entry, since string == compares values and no entry
        // is null.
        for (int i = 0; i < TelviLixUID.Length; i++)
        {
            if (TelviLixUID[i] == uid)
                return true;
        }
        return false;
    }
    public void ClickTestTouch()
    {
        testTouchCount++;
        // Fires on the fifth tap. Taps one to four raise the count to 4, and the fifth makes it 5,
        // which passes the check and resets it to 0 before toggling.
        if (testTouchCount > 4)
        {
            testTouchCount = 0;
            // Toggles on CheatGameObj's active state. When it is hidden, a new GameObject carrying
            // SRDebuggerInit is parented under GameStart and the cheat object and
            // isRealServerCheat are switched on. When it is shown, both are switched off.
            if (!Lobby.Instance.CheatGameObj.activeSelf)
            {
                GameObject bugObj = new GameObject("SRDebugger.Init");
                bugObj.transform.parent = GameStart.Instance.gameObject.transform;
                bugObj.AddComponent<SRDebugger.SRDebuggerInit>();
                Lobby.Instance.CheatGameObj.SetActive(true);
                GameGlobalData.isRealServerCheat = true;
            }
            else
            {
                Lobby.Instance.CheatGameObj.SetActive(false);
                GameGlobalData.isRealServerCheat = false;
            }
        }
    }

    private void Awake()
    {
        // Registered once, in Awake, rather than on each ShowPopup.
        shareButtonScript.SetAfterSharingAction(OnAfterSharingAction);
    }

    private void OnAfterSharingAction(NativeShare.SharingResult result)
    {
        Debug.LogFormat("호출 결과 : {0}", result);
        // Shared or Canceled closes the popup and any other result leaves it open; Close itself
        // does nothing while a tween is running.
        if(result == NativeShare.SharingResult.Shared || result == NativeShare.SharingResult.Canceled)
        {
          Close();
        }
    }

    private void InitPopup()
    {
        // The Facebook button stays disabled unless CoppaGDPRChecker reports IsOver13.
        fbButton.interactable = Singleton<CoppaGDPRChecker>.Instance.IsOver13;
        
        languagePopup.SetActive(false);
        // Rebuilds the language list so it reflects the current LocaleCode each time the popup
        // opens.
        ToggleLanguageButton();
        InitTestButton();

        if (GameGlobalData.isBGM)
        {
            SoundOnObject.SetActive(false); SoundOffObject.SetActive(true);
        }
        else
        {
            SoundOnObject.SetActive(true); SoundOffObject.SetActive(false);
        }

        if (GameGlobalData.isEffect)
        {
            EffectOnObject.SetActive(false); EffectOffObject.SetActive(true);
        }
        else
        {
            EffectOnObject.SetActive(true); EffectOffObject.SetActive(false);
        }

        if (GameGlobalData.isHint)
        {
            HintOnObject.SetActive(false); HintOffObject.SetActive(true);
        }
        else
        {
            HintOnObject.SetActive(true); HintOffObject.SetActive(false);
        }

        // While logged out of Facebook, presentObj is shown and a login app event with 0 is sent
        // on every open; pressing the login button sends the same event with 1.
        if (!Singleton<FacebookManager>.Instance.isFBLogin)
        {
            presentObj.SetActive(true);
            Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN("Lobby_Option", 0);
        }
        else
        {
            presentObj.SetActive(false);
        }

        VersionText.text = Singleton<Version_TP>.Instance.versionString;
        CA_UidText.text = "CA UID : " + LocalDataManager.Instance.GetCAUID();
        
        // The FB UID line is filled only when fb_uid is non-null and the Facebook session is
        // logged in. Both other cases blank it.
        if (Singleton<NetworkManager>.Instance.userInfo.fb_uid != null)
        {
            FB_UidText.text = "FB UID : " + Singleton<NetworkManager>.Instance.userInfo.fb_uid;
            if (!Singleton<FacebookManager>.Instance.isFBLogin)
            {
                FB_UidText.text = string.Empty;
            }
        }
        else
        {
            FB_UidText.text = string.Empty;
        }

        // Both Google account objects are always hidden here.
        GoogleLoginObj.SetActive(false);
        GoogleLogOutObj.SetActive(false);
    }

    public void ShowPopup()
    {
        if (isTween)
        {
            return;
        }

        Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-1. Lobby Option Popup Opened");
        Lobby.Instance.SetTopUIDepth(1);
        POPUP_DEFINE.POPUP_STATE = (int)POPUP_DEFINE.eState.OPTION;
        Lobby.Instance.PopupBlocker.SetActive(true);
        InitPopup();
        // Raised before PopupTween.ShowPopup; TweenComp, passed as the completion callback, lowers
        // it, so the buttons stay inactive until the open animation ends.
        isTween = true;
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);

        // Reports the hint setting at open time: isHint false gives KEEP-OFF, true gives KEEP-ON.
        var eventName = GameGlobalData.isHint == false ? "KEEP-OFF" : "KEEP-ON";

        Singleton<FacebookManager>.Instance.SendAppEventOptionPopup(eventName);

        UpdateLocaleText();
    }

    void UpdateLocaleText()
    {
        // Picks the string ID by Facebook state: logged out shows strID_FBLogin, logged in shows
        // strID_FBLogout. A missing FaceBookText is skipped.
        if (!Singleton<FacebookManager>.Instance.isFBLogin)
        {
            if (FaceBookText != null)
                Singleton<LocaleManager>.Instance.SetString(FaceBookText, strID_FBLogin);
        } else
        {
            if (FaceBookText != null)
                Singleton<LocaleManager>.Instance.SetString(FaceBookText, strID_FBLogout);
        }
    }

    public void TweenComp()
    {
        isTween = false;
    }

    public void Close()
    {
        if (isTween)
        {
            return;
        }

        // TweenCompClose, not this method, clears isTween and hides Switch, so the popup stays
        // blocked until the close animation finishes.
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = (int)POPUP_DEFINE.eState.NONE;
        if (POPUP_DEFINE.IsEmpty())
        {
            Lobby.Instance.PopupBlocker.SetActive(false);
        }
    }

    public void SoundOffButton()
    {
        if (isTween)
        {
            return;
        }

        // Sets isBGM true, stores 0 with SetBgmData and restarts the lobby track chosen by
        // lobbyBGMIDX: 0 picks LOBBY_BGM, and any other value picks LOBBY_BGM_2.
        SoundOnObject.SetActive(false); SoundOffObject.SetActive(true);
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        GameGlobalData.isBGM = true;
        LocalDataManager.Instance.SetBgmData(0);
        
        if (GameGlobalData.lobbyBGMIDX == 0)
            AudioManager.PlayBGM(SoundCommon.LOBBY_BGM, true);
        else
            AudioManager.PlayBGM(SoundCommon.LOBBY_BGM_2, true);
    }

    public void SoundOnButton()
    {
        if (isTween)
        {
            return;
        }

        // Sets isBGM false, stores 1 and stops all audio. Stored values are 0 for on and 1 for
        // off, the same scheme the effect and hint handlers use.
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        SoundOnObject.SetActive(true); SoundOffObject.SetActive(false);
        GameGlobalData.isBGM = false;
        LocalDataManager.Instance.SetBgmData(1);
        
        AudioManager.StopAll();
    }

    public void EffectOffButton()
    {
        if (isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        EffectOnObject.SetActive(false); EffectOffObject.SetActive(true);
        GameGlobalData.isEffect = true;
        LocalDataManager.Instance.SetEffectData(0);
    }

    public void EffectOnButton()
    {
        if (isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        EffectOnObject.SetActive(true); EffectOffObject.SetActive(false);
        GameGlobalData.isEffect = false;
        LocalDataManager.Instance.SetEffectData(1);
    }

    public void HintOffButton()
    {
        if (isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        HintOnObject.SetActive(false); HintOffObject.SetActive(true);
        GameGlobalData.isHint = true;
        // Hint changes also send ON or OFF as an option-popup app event, unlike the sound and
        // effect handlers.
        Singleton<FacebookManager>.Instance.SendAppEventOptionPopup("ON");
        LocalDataManager.Instance.SetHintData(0);
    }

    public void HintOnButton()
    {
        if (isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        HintOnObject.SetActive(true); HintOffObject.SetActive(false);
        GameGlobalData.isHint = false;
        Singleton<FacebookManager>.Instance.SendAppEventOptionPopup("OFF");
        LocalDataManager.Instance.SetHintData(1);
    }

    public void FacebookButton()
    {
        if (isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        // When offline, Close starts the close tween; the isTween check above ensures it is not
        // skipped. Then OPTION and ERROR_NETWORK are added to POPUP_DEFINE, in that order.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close();
            POPUP_DEFINE.Add((int)POPUP_DEFINE.eState.OPTION);
            POPUP_DEFINE.Add((int)POPUP_DEFINE.eState.ERROR_NETWORK);
        }
        else
        {
            if (!Singleton<FacebookManager>.Instance.isFBLogin)
            {
                Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN("Lobby_Option", 1);
                Singleton<FacebookManager>.Instance.CallFBLogin(null);
            }
            else
            {
                //로그 아웃으로 전환
                Singleton<NetworkManager>.Instance.fbLogoutFlag = true;
                // fbLogoutFlag is set on NetworkManager before CallFBLogout runs. Then the loading
                // animation is hidden and the popup closed.
                Singleton<FacebookManager>.Instance.CallFBLogout();

                Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
                Close();
            }
        }
    }

    public void HelpMessageButton()
    {
        if (isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        // Same offline handling as FacebookButton.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close();
            POPUP_DEFINE.Add((int)POPUP_DEFINE.eState.OPTION);
            POPUP_DEFINE.Add((int)POPUP_DEFINE.eState.ERROR_NETWORK);
        }
        else
        {
            CustomerSupportManager.ShowSupportRequest();
        }
    }

    public void FAQMessageButton()
    {
        if (isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        // Same offline handling as FacebookButton.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close();
            POPUP_DEFINE.Add((int)POPUP_DEFINE.eState.OPTION);
            POPUP_DEFINE.Add((int)POPUP_DEFINE.eState.ERROR_NETWORK);
        }
        else
        {
            CustomerSupportManager.ShowHelpCenter();
        }
    }

    public void CreditButton()
    {
        if (isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
    }

    public void OnLanguageButtonClick()
    {
        if (isTween)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        languagePopup.SetActive(true);
    }

    public void OnLanguagePopupClose()
    {
        if (isTween)
        {
            return;
        }

        // Hides only the language sub-popup. OnLangChange calls it after clearing isTween, so the
        // guard does not block it there.
        languagePopup.SetActive(false);
    }

    public void OnLanguageSelect(int idx)
    {
        if (isTween)
        {
            return;
        }

        // isTween acts as a busy flag here. It blocks every other handler until OnLangChange
        // clears it, and the loading animation is shown meanwhile.
        isTween = true;

        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
            
        // idx indexes langCodes directly, so it must be in 0..Count-1.
        LocaleManager.LOCALE_CODE toLocale = langCodes[idx];

        ToggleLanguageButton();
        // Subscribed before ChangeLocale is requested and unsubscribed inside OnLangChange, so
        // each selection gets one completion callback and handlers do not pile up.
        Singleton<LocaleManager>.Instance.SubscribeLocaleChange(OnLangChange);
        Singleton<LocaleManager>.Instance.ChangeLocale(toLocale, false);
    }
    void OnLangChange()
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

        isTween = false;

        Singleton<LocaleManager>.Instance.UnsubscribeLocaleChange(OnLangChange);

        // Runs after the change, so the checked toggle and white background follow the new
        // LocaleCode.
        ToggleLanguageButton();
        UpdateLocaleText();
        OnLanguagePopupClose();
    }
    void ToggleLanguageButton()
    {
        // Every entry is unlocked, checked and interactable. Only isOn and the background color
        // vary: white for the current locale, gray for the rest.
        txtComingSoon.SetActive(false);

        for (int i = 0; i < langCodes.Count; ++i)
        {
            listLocks[i].SetActive(false);
            listCheck[i].SetActive(true);
            langToggles[i].interactable = true;
            if (langCodes[i] == Singleton<LocaleManager>.Instance.LocaleCode)
            {
                langToggles[i].isOn = true;
                listLanguageBG[i].color = Color.white;
            }
            else
            {
                langToggles[i].isOn = false;
                listLanguageBG[i].color = Color.gray;
            }
        }
    }
}
