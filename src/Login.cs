/*
 * Drives the title scene from startup to the first scene load. It waits for the tilting flag,
 * obtains or fills in privacy and age consent, shows the logo, runs the GDPR check, then either
 * shows the login buttons on first run or continues straight to loading. Every loading path ends
 * in CoWaitingForMoveToLobby, which polls until game data is initialized, switching to offline
 * data after LoginTimeout without auth, and then GoToMain loads GamePlay for a level-1 user or
 * Lobby otherwise. LoadScene holds each scene switch until LocaleManager has loaded. Update routes
 * the Escape key to the open popup or to the quit prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UniRx;

public class Login : Singleton<Login>
{
	/// <summary>
	/// Seconds CoWaitingForMoveToLobby waits for auth before using offline data; for example, a
	/// wait started at realtime 5.0 switches on the first poll after 25.0.
	/// </summary>
	private const float LoginTimeout = 20f;

	/// <summary>
	/// LogInConnectionLostPopup clears this when its close tween finishes.
	/// </summary>
	public bool checkNetwork;

	public GameObject devObject;
	public GameObject LoginButton;
	public GameObject GuestButton;
	public GameObject LoadingAnimation;
	public GameObject Blocker;

    public RectTransform PopupTrans;

    [Header("로고")]
    public RectTransform rtPivotTop;
    public Animator animatorLogo = null;
    readonly float TITLE_SCROLL_DOWN_LOGO_DELAY = 1.54f;
    /// <summary>
    /// Delay before the logo's Show trigger fires, measured from StartNoScrollTitle.
    /// </summary>
    readonly float TITLE_STOP_LOGO_DELAY = 0.10f;


	[SerializeField] Text txtPlay;
	[SerializeField] Text txtGuest;
	[SerializeField] string koPlay;
	[SerializeField] string koGuest;

    /// <summary>
    /// Age saved through SaveCoppaYearMonthByAge when consent is filled in without asking the user
    /// for an age.
    /// </summary>
    readonly int COPPA_DUMMY_AGE = 0;

    [SerializeField] GameObject prefabPrivacyPopup;

    /// <summary>
    /// Realtime at which the current wait loop began; each start of CoWaitingForMoveToLobby resets
    /// it.
    /// </summary>
    private float fStartWaitTime;

    protected Login() {}

    // Deffered Deep Link handler.
    // Called once per session after installation.
    private void DeepLinkCallback(IAppLinkResult result)
    {
        // Only a non-empty URL is forwarded as an AppLink event.
        if (!string.IsNullOrEmpty(result.Url))
        {
            Singleton<NetworkManager>.Instance.SendAppEventToJandi("AppLink", result.Url.ToString());
        }
    }

    void Start()
	{
		// Level data is loaded from file before any consent or login step runs.
		GameDataManager.Instance.SetGameLevelDataFromFile();

        if(Singleton<Version_TP>.Instance.isDevVersion)
        {
            devObject.SetActive(true);
        }
        else
        {
            devObject.SetActive(false);
        }

        // -1 means the tilting value is not known yet; any other value continues at once.
        if(CoppaGDPRChecker.tiltingPP == -1)
        {
            StartCoroutine(WaitTilting(2f));
        }
        else
        {
            StartTiltingPP();
        }
    }

    /// <summary>
    /// Polls once per frame; if the value is still -1 after timeOut seconds (2 from Start), it is
    /// forced to 1, which sends StartTiltingPP down the consent-check path.
    /// </summary>
    IEnumerator WaitTilting(float timeOut)
    {
        float elapsedTime = 0;
        while(CoppaGDPRChecker.tiltingPP == -1)
        {
            yield return null;
            elapsedTime += Time.deltaTime;

            if(elapsedTime > timeOut)
            {
                CoppaGDPRChecker.tiltingPP = 1;
                break;
            }
        }

        StartTiltingPP();
    }

    void StartTiltingPP()
    {
        // 0 skips consent handling and goes straight to the title; any other value hides the logo
        // and checks locally stored consent first.
        if(CoppaGDPRChecker.tiltingPP == 0)
        {
            LoginSceneActions();
        }
        else
        {
            animatorLogo.gameObject.SetActive(false);

            // 최초동의 (PP, Age) 여부 체크
            CoppaGDPRChecker.ppSkip = Singleton<CoppaGDPRChecker>.Instance.CheckAcceptPP_Local();
            // ageSkip is true when the device already holds an age, meaning GetCoppaAgeFromDevice
            // did not return -1.
            CoppaGDPRChecker.ageSkip = (Singleton<CoppaGDPRChecker>.Instance.GetCoppaAgeFromDevice() != -1);

            // 생일체크 숨기때문에 생일체크 + PP동의 -> PP동의 여부로 연령체크 시간까지 갱신
            if (CoppaGDPRChecker.ppSkip && !CoppaGDPRChecker.ageSkip)
            {
                Singleton<CoppaGDPRChecker>.Instance.SaveCoppaYearMonthByAge(this.COPPA_DUMMY_AGE);
                CoppaGDPRChecker.ageSkip = true;
            }

            // After these two fills, holding either record makes both flags true, so the agreement
            // popup is only needed when neither record exists.
            if (CoppaGDPRChecker.ageSkip && !CoppaGDPRChecker.ppSkip)
            {
                Singleton<CoppaGDPRChecker>.Instance.SaveAcceptPP();
                CoppaGDPRChecker.ppSkip = true;
            }

            if (CoppaGDPRChecker.ppSkip && CoppaGDPRChecker.ageSkip)
            {
                LoginSceneActions();
            }
            else
            {
                GetAgreement();
            }
        }
    }

    private void GetAgreement()
    {
        // Values above 1 skip the popup; FailSafe saves consent and the dummy age directly.
        if(CoppaGDPRChecker.tiltingPP > 1)
        {
            FailSafe();
            return;
        }

        GameObject ppInstance = Instantiate(prefabPrivacyPopup, PopupTrans);
        // A failed instantiate also falls back to FailSafe, while a popup lacking PrivacyPopup
        // continues to the title without saving anything.
        if(ppInstance == null)
        {
            FailSafe();
            return;
        }

        RectTransform ppRT = ppInstance.GetComponent<RectTransform>();
        ppRT.anchoredPosition = Vector2.zero;
        ppInstance.transform.localScale = Vector3.one;

        PrivacyPopup pp = ppInstance.GetComponent<PrivacyPopup>();
        if (pp == null)
        {
            LoginSceneActions();
            return;
        }
        // The title flow resumes only from the popup's completion callback.
        pp.ShowPopup(() => {
            LoginSceneActions();
        });
    }
    private void FailSafe()
    {
        Singleton<CoppaGDPRChecker>.Instance.SaveAcceptPP();
        Singleton<CoppaGDPRChecker>.Instance.SaveCoppaYearMonthByAge(this.COPPA_DUMMY_AGE);
        LoginSceneActions();
    }
    private void LoginSceneActions()
    {
        animatorLogo.gameObject.SetActive(true);

        // Marks the main scene so popups such as ForceUpdatePopup raise this scene's Blocker.
        GameGlobalData.CURRENT_SCENE = GameGlobalData.MAIN_SCENE;

        // BGM 상태 셋팅
        if (Singleton<LocalDataManager>.Instance.GetBgmData() == 0)
        {
            // A stored 0 means the setting is on; the effect and hint settings below follow the
            // same rule.
            GameGlobalData.isBGM = true;
        }
        else
        {
            GameGlobalData.isBGM = false;
        }
        // Effetco 상태 셋팅
        if (Singleton<LocalDataManager>.Instance.GetEffectData() == 0)
        {
            GameGlobalData.isEffect = true;
        }
        else
        {
            GameGlobalData.isEffect = false;
        }
        // Hint 상태 셋팅
        if (Singleton<LocalDataManager>.Instance.GetHintData() == 0)
        {
            GameGlobalData.isHint = true;
        }
        else
        {
            GameGlobalData.isHint = false;
        }

        GameGlobalData.AppLaunchTime = DateTime.Now;  // app launch time check!!
        GameGlobalData.localpush4HourFlag = true;  // local push 4hour flag

        // 로그인 버튼과 비상버튼은 보이지 않게.
        LoginButton.SetActive(false);
        GuestButton.SetActive(false);
        // 로딩 애니메이션 보여지게.
        LoadingAnimation.SetActive(true);

        // 로비 BGM랜덤으로 선택해서 재생합니다.
        GameGlobalData.lobbyBGMIDX = UnityEngine.Random.Range(0, 2);  // 0 또는 1 을 선택하라고 하면 됨.

        // The integer Random.Range excludes its upper bound, so the index is 0 or 1, and each
        // picks one of the two lobby tracks.
        if (GameGlobalData.lobbyBGMIDX == 0)
        {
            AudioManager.PlayBGM(SoundCommon.LOBBY_BGM, true);  // ver001
        }
        else
        {
            AudioManager.PlayBGM(SoundCommon.LOBBY_BGM_2, true);  // ver002
        }

        this.StartNoScrollTitle();
    } // end

    /// <summary>
    /// The logo trigger and the GDPR check run as separate coroutines, firing 0.10 s and 0.15 s
    /// after this call.
    /// </summary>
    void StartNoScrollTitle()
    {
        PerformanceChecker.SendAppEvent("03. Title Screen Shown");
        StartCoroutine(NoScrollDown());
        StartCoroutine(ShowLogo(TITLE_STOP_LOGO_DELAY));
    }

    IEnumerator ShowLogo(float sec)
    {
        yield return new WaitForSeconds(sec);

        animatorLogo.SetTrigger("Show");
    }

    IEnumerator NoScrollDown()
    {
        yield return new WaitForSeconds(0.15f);

        // The rest of the title flow runs only when CheckCoppaGDPR calls OnGDPRAccepted.
        Singleton<CoppaGDPRChecker>.Instance.CheckCoppaGDPR(OnGDPRAccepted);
    }

    void OnGDPRAccepted()
    {
        // AdManager Init
        Singleton<AdManager>.Instance.SetGDPRAgreement();
        // The ad manager receives the consent state before it is initialized.
        Singleton<AdManager>.Instance.Initialize();

        // A non-zero first-title flag means the title was passed before, so the buttons stay
        // hidden and loading continues; on first run the buttons appear and moveToLobby returns
        // early, leaving the next step to a button press.
        if (Singleton<LocalDataManager>.Instance.GetFirstTitleShow() != 0)
        {
            // 패스
            this.SetActiveButton(false);
        }
        else
        {
            PerformanceChecker.SendAppEvent("10. FB Login / Guest Button Appeared");

            // 속도 빠른 단말때문에...
            this.SetActiveButton(true);
        }

        // The launch-funnel event is sent once, because the flag is cleared first.
        if (Singleton<FacebookManager>.Instance.isLaunchFunnel)
        {
            Singleton<FacebookManager>.Instance.isLaunchFunnel = false;
            InitialLaunchFunnelManager.SendAppEvent("01. Title Screen is Disaplyed");
        }

        //강제 업데이트 체크
        if (Singleton<NetworkManager>.Instance.InitialVersionCheckSuccessed
            && Singleton<NetworkManager>.Instance.forceUpdate != null
            && Singleton<Version_TP>.Instance.versionAndroid < Singleton<NetworkManager>.Instance.forceUpdate.version)
        {
            // The prompt appears only when the version check succeeded and the Android version is
            // below the server's; moveToLobby then runs only after the popup closes.
            ForceUpdatePopup.Instance.ShowPopup(moveToLobby);
        }
        else
        {
            moveToLobby();
        }
    }

    /// <summary>
    /// Uses unscaled realtime, so the timeout keeps counting while the time scale is 0.
    /// </summary>
    bool CheckStopWaitGameInit()
    {
		// LOCALE 다운로드 실패 시 무한 대기 방지
        if (Time.realtimeSinceStartup - fStartWaitTime > LoginTimeout)
        {
            return true;
        }

        return false;
    }

    IEnumerator CoWaitingForMoveToLobby()
    {
        fStartWaitTime = Time.realtimeSinceStartup;

        while (true)
        {
            // Once timed out without auth, offline data is set again on each poll until
            // IsDataInitialized reports true.
            if (Singleton<NetworkManager>.Instance.CheckAuthSuccessed == false && CheckStopWaitGameInit())
            {
                Debug.Log("Time out!! Star with offline data");
                GameDataManager.Instance.SetOfflineGameData();
            }

            // Polls every 0.1 s; GoToMain is started once and the loop ends.
            if (GameDataManager.IsDataInitialized())
            {
                StartCoroutine(GoToMain());
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    void moveToLobby()
    {
        // On first run the title waits for the FB or Guest button instead.
        if(Singleton<LocalDataManager>.Instance.GetFirstTitleShow() == 0)
        {
            // 첫 진입은 이곳을 지나지 않아야 함
            return;
        }

        PerformanceChecker.SendAppEvent("20. Loading Started by default");
        PerformanceChecker.SetEnterBy(PerformanceChecker.LobbyEnterBy.PREVIOUS_HISTORY);

        StartCoroutine(CoWaitingForMoveToLobby());
    }

    public void LoginWithFB()
    {

        // Offline users get the connection-lost popup, and the buttons stay as they were.
        if(NetworkManager.IsOffLine)
        {
            LogInConnectionLostPopup.Instance.ShowPopup();
            return;
        }
        PerformanceChecker.SendAppEvent("11-1. FB Login Button Clicked");
        PerformanceChecker.SetEnterBy(PerformanceChecker.LobbyEnterBy.LOGIN_BUTTON);

        InitialLaunchFunnelManager.SetParameter("Facebook");
        InitialLaunchFunnelManager.SendAppEvent("02. Game Start Button Clicked");

        // Hiding the buttons shows the loading animation, which also keeps Escape from opening the
        // quit prompt during login.
        this.SetActiveButton(false);

        Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN("Title", 1);

        Singleton<FacebookManager>.Instance.CallFBLoginByTitle(FBCallBack);
    }

    void FBCallBack()
    {
        // 강제적으로 딜레이 생성
        Observable.Timer(TimeSpan.FromSeconds(0.3f))
         .Subscribe(_ =>
         {
             PerformanceChecker.SendAppEvent("12-1. Loading Started as FB User");
             this.gotoLogin_FB();
         })
         ;
    } // end

    public void gotoLogin_FB()
    {
        // 로딩 애니메이션 보여지게.
        LoadingAnimation.SetActive(true);

        // The wait loop starts before the auth init data is requested, so the LoginTimeout clock
        // begins here.
        StartCoroutine(CoWaitingForMoveToLobby());

		// Auto Purchase UserId 정의
		Singleton<NetworkManager>.Instance.proxy.SetGameInitDataAfterSendAuth(null);
    } // end void

    // Guest 로그인
    public void LoginWithGuest()
    {
        PerformanceChecker.SendAppEvent("11-2. Guest Button Clicked");
        PerformanceChecker.SetEnterBy(PerformanceChecker.LobbyEnterBy.GUEST_BUTTON);

        InitialLaunchFunnelManager.SetParameter("Guest");
        InitialLaunchFunnelManager.SendAppEvent("02. Game Start Button Clicked");

        this.SetActiveButton(false);

        Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN("Title", 2);

        Observable.Timer(TimeSpan.FromSeconds(0.3f))
        .Subscribe(_ =>
        {
            PerformanceChecker.SendAppEvent("12-2. Loading Started as Guest");
            this.gotoLogin2();
        })
        ;
    }

    /// <summary>
    /// Same steps as gotoLogin_FB, reached from the guest button.
    /// </summary>
    void gotoLogin2()
    {
        // 로딩 애니메이션 보여지게.
        LoadingAnimation.SetActive(true);
        StartCoroutine(CoWaitingForMoveToLobby());

        // Auto PurchaseUserId 정의
        Singleton<NetworkManager>.Instance.proxy.SetGameInitDataAfterSendAuth(null);
    } // end void gotoLogin2()

    public void ResetPlayerPrefs()
    {

    }

    void StartCallback()
    {
        LoadScene("GamePlay");
    }

    /// <summary>
    /// Runs once game data is ready and picks the first scene to load.
    /// </summary>
    IEnumerator GoToMain()
    {
        Singleton<FacebookManager>.Instance.SendAppEventInitialLaunchFunnel("03. Loading Resources Finished");

        // New To old 에서 캐쉬 데이터 갱신
        if (GameDataManager.GameData.newLevelsInfo != null)
        {
            // Cached level data is refreshed only when newLevelsInfo is present.
            GameDataManager.Instance.CompareAndUpdateCachedLevelDataFile(GameDataManager.GameData.newLevelsInfo);
        }

        // 오프라인일때 FB로그인 실패 표시
        if (NetworkManager.IsOffLine)
        {
            // FB login is marked off whenever the device is offline at this point.
            Singleton<FacebookManager>.Instance.isFBLogin = false;
        }

        Singleton<LifeManager>.Instance.StartLifeManager();

		// Waits one frame before choosing the scene.
		yield return null;

		// Both branches choose the same way: a level-1 user starts level 1 and loads GamePlay only
		// in SendGameStart's callback, others load Lobby; the first-play flag is set only in the
		// first branch.
		if (Singleton<LocalDataManager>.Instance.GetFirstPlayData() == 0)
		{
			if (Singleton<NetworkManager>.Instance.userInfo != null && Singleton<NetworkManager>.Instance.userInfo.game_level == 1)
			{
				Singleton<LocalDataManager>.Instance.SetFirstPlayData();

				GameGlobalData.NowPlayLevel = 1;

                List<int> itemList = new List<int>();
                itemList.Add(0);
                itemList.Add(0);
                itemList.Add(0);

				Singleton<NetworkManager>.Instance.SendGameStart(GameGlobalData.NowPlayLevel, itemList, () => {

					LoadScene("GamePlay");
				});
			}
			else
			{
				LoadScene("Lobby");
			}
		}
		else
		{
            if (Singleton<NetworkManager>.Instance.userInfo != null
                && Singleton<NetworkManager>.Instance.userInfo.game_level == 1)
            {
                GameGlobalData.NowPlayLevel = 1;

                List<int> itemList = new List<int>();
                itemList.Add(0);
                itemList.Add(0);
                itemList.Add(0);

                Singleton<NetworkManager>.Instance.SendGameStart(GameGlobalData.NowPlayLevel, itemList, () => {

                    LoadScene("GamePlay");
                });
            }
            else
            {
                LoadScene("Lobby");
            }
		}
    }

    /// <summary>
    /// Starts from offline data at once, without waiting for auth.
    /// </summary>
    void gotoLogin()
    {
        StartWithPreviousGameInitData();
    }

    public void SetActiveButton(bool isActive)
	{
		if (isActive == true)
		{
			LoadingAnimation.SetActive(false);
			// The FB login button shows only when the checker reports the user as over 13; the
			// guest button always shows.
			LoginButton.SetActive(Singleton<CoppaGDPRChecker>.Instance.IsOver13);
			GuestButton.SetActive(true);
		}
		else
		{
			LoadingAnimation.SetActive(true);
			LoginButton.SetActive(false);
			GuestButton.SetActive(false);
		}
	} // end void SetActiveButton

	public void LoadScene(string sceneName)
    {
        // The popup state is emptied before both the immediate and the deferred load.
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.EMPTY_POPUP;

        if (Singleton<LocaleManager>.Instance.Loaded)
        {
            SceneManager.LoadScene(sceneName);
        }
        else
        {
            // 오프라인이고, 초기화 시도 전이다.
            if (NetworkManager.IsOffLine && !Singleton<LocaleManager>.Instance.InProgress && !Singleton<LocaleManager>.Instance.Loaded)
            {
                Debug.Log("Locale Offline Init");
                // Locale init is started here only when offline and not already running or loaded.
                Singleton<LocaleManager>.Instance.Initialize();
            }

            // 아직 Locale을 불러오지 못했다.
            StartCoroutine(waitForLocale(() => SceneManager.LoadScene(sceneName)));
        }
    }

    /// <summary>
    /// Waits frame by frame for the locale; if the initial version check is reported failed, it
    /// calls Initialize once, leaves the first loop and waits in a second loop without further
    /// checks, then runs the callback.
    /// </summary>
    IEnumerator waitForLocale(Action OnLoadComplete)
    {
       	Debug.Log("[TP_LOCALE] : wait for load");
        bool bLost = false;
        
        while (!Singleton<LocaleManager>.Instance.Loaded)
        {
            // Network가 유실되었을 경우, Locale Load를 중단한다.
           if (Singleton<NetworkManager>.Instance.InitialVersionCheckSuccessed == false)
           {
                Debug.Log("[TP_LOCALE] : network lost when wait for load...");
                bLost = true;

                Singleton<LocaleManager>.Instance.Initialize();
               	break;
           }
                        
    		yield return null;
        }

        if (bLost)
        {
            while (!Singleton<LocaleManager>.Instance.Loaded)
            {
                yield return null;
            }
        }

        OnLoadComplete();
    }

    public void StartWithPreviousGameInitData()
    {
        GameDataManager.Instance.SetOfflineGameData();
        StartCoroutine(GoToMain());
    }

    /// <summary>
    /// Escape closes the displayed popup if one is shown; the update popup closes only when its
    /// close control is visible, which is not the case for a forced update.
    /// </summary>
    private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (POPUP_DEFINE.IsDisplayed())
			{
                int nPopupState = POPUP_DEFINE.GetNowPopupState();

                if (nPopupState == POPUP_DEFINE.QUIT_POPUP)
                {
                    QuitPopup.Instance.Close();
                }
                else if (nPopupState == POPUP_DEFINE.UPDATE_POPUP)
                {
                    if (ForceUpdatePopup.Instance.CloseObject.activeSelf == true)
                    {
                        ForceUpdatePopup.Instance.Close();
                    }
                }
                else if (nPopupState == POPUP_DEFINE.LOGIN_FAIL_POPUP)
                {
                    LogInConnectionLostPopup.Instance.Close();
                }

                // While any popup is displayed, Escape never opens the quit prompt, even for a
                // popup not handled above.
                return;
			}

			if (LoadingAnimation.activeSelf == true)
			{
				return;
			}

			// The quit prompt opens only when loading is hidden and the FB login button is
			// visible.
			if (LoginButton.activeSelf == false)
			{
				return;
			}
            QuitPopup.Instance.ShowPopup();
		}
	} // end void
} // end class
