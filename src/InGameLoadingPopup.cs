/*
 * Shows the in-game loading screen between a level and the next scene, possibly preceded by an
 * interstitial ad. ShowPopup stores its arguments in popupData, sets the background, lets
 * CheckInterstitialOnClose decide whether the close-game ad is due, then either shows one ad or
 * calls implShowPopup directly. After an ad, OnInterstitialClosed reaches implShowPopup through
 * AdManager's ad-remove prompt. implShowPopup picks the loading picture, then sends a game-start
 * request whose callback loads GamePlay, or runs a coroutine back to the Lobby. isTween, set only
 * by Close, makes ShowPopup and Close return while the close tween plays.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class InGameLoadingPopup : PopupSingleton<InGameLoadingPopup>
{

    /// <summary>
    /// Holds the ShowPopup arguments so implShowPopup can still read them when it runs later from
    /// the ad-closed callback.
    /// </summary>
    public class PopupData
    {
        public bool isRestart;
        public bool isTreasure;
        public bool isChampLeague;

        /// <summary>
        /// All flags default to false; with that, implShowPopup ends by returning to the Lobby
        /// unless test mode is on.
        /// </summary>
        public PopupData(bool _isRestart = false, bool _isTreasure = false, bool _isChampLeague = false)
        {
            isRestart = _isRestart;
            isTreasure = _isTreasure;
            isChampLeague = _isChampLeague;
        }
    }

    /// <summary>
    /// Turned on by implShowPopup and off by TweenCompClose or Testdd; Main is the object Close
    /// slides away.
    /// </summary>
    public GameObject Switch;
    public GameObject Main;
    bool isTween;

    public GameObject goBGNormal;
    public GameObject goBGHard;
    public GameObject goBGCrown;

    /// <summary>
    /// Loading pictures for normal play, of which InitPopup and test mode turn on one at a time.
    /// Tip ids map one below themselves, so tid 1 shows roading[0].
    /// </summary>
    public GameObject[] roading;
    /// <summary>
    /// Indexed by the numeric value of GameGlobalData.hardLevelLoaderType.
    /// </summary>
    public GameObject[] hardLevelLoadings;
    public GameObject ChampLoading;
    public GameObject ChampNoInternetLoading;

    bool isNeedNet = false;
    bool isfirst = false;

    /// <summary>
    /// Candidate tip ids gathered by InitPopup; cleared on each call, and a tid may appear more
    /// than once.
    /// </summary>
    List<int> albeList = new List<int>();

    /// <summary>
    /// When isTest is set, implShowPopup shows roading[loadIDx - 1], and the popup hides itself
    /// after four seconds instead of changing scene.
    /// </summary>
    public bool isTest;
    public int loadIDx;

    public RectTransform loadingText;

    /// <summary>
    /// Label of the ad being shown; set in ShowPopup and read by OnInterstitialClosed to pick the
    /// report key.
    /// </summary>
    string interstitialShownScene = string.Empty;

    private PopupData popupData = new PopupData();

    /// <summary>
    /// Turns a comma-separated level list into ints, e.g. "5,12" gives {5, 12}; int.Parse throws
    /// FormatException on an empty or non-numeric piece, so "5,,12" fails the whole call.
    /// </summary>
    private int[] ChecktartGetLevel(string tmpS)
    {
        string[] sps = tmpS.Split(',');
        int[] tmpTargetLevel = new int[sps.Length];
        for (int i = 0; i < sps.Length; ++i)
        {
            tmpTargetLevel[i] = int.Parse(sps[i]);
        }
        return tmpTargetLevel;
    }

    /// <summary>
    /// Hides every loading picture, then turns on one, chosen in this order: treasure mode, champ
    /// league, tips whose target_level lists the current level, tips whose level range holds it,
    /// and finally a random one. Each step that finds a match returns, so later steps run only when
    /// earlier ones find nothing.
    /// </summary>
    void InitPopup(bool isTreasure = false, bool isChampLeague = false)
    {
        int viewIDx = 0; // 0 == Default
        if (albeList == null)
        {
            albeList = new List<int>();
        }
        else
        {
            albeList.Clear();
        }

        for (int i = 0; i < roading.Length; i++)
        {
            roading[i].SetActive(false);
        }

        for (int i = 0; i < hardLevelLoadings.Length; i++)
        {
            hardLevelLoadings[i].SetActive(false);
        }

        ChampLoading.SetActive(false);
        ChampNoInternetLoading.SetActive(false);
        goBGCrown.SetActive(false);

        // 보물모드면 보물 로딩 id만 호출.
        if (isTreasure)
        {
            // Random.Range with ints excludes the upper bound, so this picks roading[0] to
            // roading[5] and needs at least six entries.
            roading[UnityEngine.Random.Range(0, 6)].SetActive(true);
            return;
        }
        // 왕관 리그면 왕관 로딩 id만 호출
        if (isChampLeague)
        {
            // Picks the offline variant when no network is reachable at the moment of showing.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ChampNoInternetLoading.SetActive(true);
            }
            else
            {
                ChampLoading.SetActive(true);
            }
            goBGCrown.SetActive(true);
            return;
        }

        // 최상위 우선권 팁 검사
        for(int i=0; i<NetworkManager.Instance.toolTipList.Count; i++)
        {
            if(NetworkManager.Instance.toolTipList[i].type == 1)
            {
                int[] tlevels = ChecktartGetLevel(NetworkManager.Instance.toolTipList[i].target_level);
                // 여러 타겟 레벨 중 타겟 팝업
                foreach(var scp in tlevels)
                {
                    if(scp == GameGlobalData.NowPlayLevel)
                    {
                        albeList.Add(NetworkManager.Instance.toolTipList[i].tid);
                    }
                }
                
            }
        }
        // One candidate is used as is; several are picked uniformly, duplicates included. Ids from
        // 1 to roading.Length - 1 map to roading[id - 1]: with 6 pictures, tid 3 shows roading[2],
        // while tid 6 or above shows a random picture.
        if(albeList.Count > 0)
        {
            if(albeList.Count == 1)
            {
                viewIDx = albeList[0];
            }
            else
            {
                viewIDx = albeList[UnityEngine.Random.Range(0, albeList.Count)];
            }
            if(viewIDx > roading.Length - 1 )
            {
                roading[UnityEngine.Random.Range(0, roading.Length)].SetActive(true);
            }
            else
            {
                roading[viewIDx-1].SetActive(true);
            }

            return;
        }
        // 렙대 유령
        for (int i = 0; i < NetworkManager.Instance.toolTipList.Count; i++)
        {
            if(NetworkManager.Instance.toolTipList[i].type == 1 // 일반타입
                && NetworkManager.Instance.toolTipList[i].more_level != 0 && NetworkManager.Instance.toolTipList[i].less_level != 0
                 && NetworkManager.Instance.toolTipList[i].more_level <= GameGlobalData.NowPlayLevel
                    && NetworkManager.Instance.toolTipList[i].less_level >= GameGlobalData.NowPlayLevel)
            {
                albeList.Add(NetworkManager.Instance.toolTipList[i].tid);
            }
        }
        if (albeList.Count > 0)
        {
            if (albeList.Count == 1)
            {
                viewIDx = albeList[0];
            }
            else
            {
                viewIDx = albeList[UnityEngine.Random.Range(0, albeList.Count)];
            }
            if (viewIDx > roading.Length - 1)
            {
                roading[UnityEngine.Random.Range(0, roading.Length)].SetActive(true);
            }
            else
            {
                roading[viewIDx - 1].SetActive(true);
            }

            return;
        }
        // No tip matched, so any loading picture may show.
        roading[UnityEngine.Random.Range(0, roading.Length)].SetActive(true);
    }

    /// <summary>
    /// Passed as the callback of every game-start request; clears the popup queue, then loads
    /// GamePlay.
    /// </summary>
    void StartCallback()
    {
        POPUP_DEFINE.Clear();
        SceneManager.LoadScene("GamePlay");

    }

    /// <summary>
    /// Sets only GameGlobalData.ShowCloseInterstitial and shows nothing itself. A pending
    /// isShowInterStitial request wins outright and is consumed. Otherwise each gate in turn
    /// (feature enabled, user info loaded, level unlocked, payer allowed, country known and not
    /// excluded) sets the flag false and returns on failure.
    /// </summary>
    void CheckInterstitialOnClose()
    {
        if (GameGlobalData.isShowInterStitial)
        {
            GameGlobalData.isShowInterStitial = false;
            GameGlobalData.ShowCloseInterstitial = true;
        }
        else
        {
            if (!GameGlobalData.interstitialInfoPlay.enabled)
            {
                Debug.Log("[TP_AD] Interstitial at play is off");
                GameGlobalData.ShowCloseInterstitial = false;
                return;
            }

            if (NetworkManager.Instance.userInfo != null)
            {
                if(NetworkManager.Instance.userInfo.game_level < GameGlobalData.interstitialInfoPlay.unlockLv)
                {
                    Debug.Log("[TP_AD] Interstitial not enough level");
                    GameGlobalData.ShowCloseInterstitial = false;
                    return;
                }
            }
            else
            {
                Debug.Log("[TP_AD] Interstitial user info not loaded");
                GameGlobalData.ShowCloseInterstitial = false;
                return;
            }

            // userInfo is non-null here because the check above returns when it is missing.
            if(NetworkManager.Instance.userInfo.pay_count > 0 && GameGlobalData.interstitialInfoPlay.shown_to_payer == false)
            {
                Debug.Log("[TP_AD] Interstitial is not shown to payer");
                GameGlobalData.ShowCloseInterstitial = false;
                return;
            } 

            string countryCode = LocalDataManager.Instance.GetCountryCode().ToLower();
            if(string.IsNullOrEmpty(countryCode) || GameGlobalData.interstitialInfoPlay.listExecludeCountry.Contains(countryCode))
            {
                Debug.Log("[TP_AD] Interstitial at play is exclude : " + countryCode);
                GameGlobalData.ShowCloseInterstitial = false;
                return;
            }

            // Users whose reg_since_ago is below since use count_before, the rest count_after.
            // E.g. count_before 3 with currentInterstitialPlayCount 3 sets the flag, while a
            // target of -1 never does.
            int target = -1;
            if(NetworkManager.Instance.userInfo.reg_since_ago < GameGlobalData.interstitialInfoPlay.since)
            {
                target = GameGlobalData.interstitialInfoPlay.count_before;
            } 
            else
            {
                target = GameGlobalData.interstitialInfoPlay.count_after;
            }
            
            // When the count is not yet reached, the flag keeps whatever value it had; it is not
            // cleared here.
            if(target != -1 && target <= GameGlobalData.currentInterstitialPlayCount)
            {
                Debug.Log("[TP_AD] >>> TAGET CLOSE INTERSTITIAL");
                GameGlobalData.ShowCloseInterstitial = true;
            }
        }
    }

    public void ShowPopup(bool isRestart = false, bool isTreasure = false, bool isChampLeague = false)
    {
        if (isTween)
            return;

        // The blocker stays on through the ad and the loading; Close, GoToLobby and Testdd are
        // what turn it off.
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.INGAME_LOADING;
        GameManager.Instance.popUpBlocker.SetActive(true);
        popupData.isRestart = isRestart;
        popupData.isTreasure = isTreasure;
        popupData.isChampLeague = isChampLeague;
        
        // Hard mode is any loader type other than NONE; implShowPopup uses the same test to pick
        // the hard loading picture.
        bool isInGameHardMode = (GameGlobalData.hardLevelLoaderType != HardLevelLoaderType.NONE);
        goBGNormal.SetActive(!isInGameHardMode);
        goBGHard.SetActive(isInGameHardMode);

        CheckInterstitialOnClose();
        Debug.Log("[TP_AD] AdManager.Instance.IsInterstitialReady ()" +AdManager.Instance.IsInterstitialReady());
        
        // An ad shows only when one is ready and at least one flag still has quota; otherwise
        // loading starts at once.
        if (AdManager.Instance.IsInterstitialReady())
        {
            if (
                    (GameGlobalData.ShowCloseInterstitial && GameDataManager.GameData.ad_game_play_available_cnt > 0)
                    || (GameGlobalData.ShowQuitInterstitial && GameDataManager.GameData.ad_game_quit_available_cnt > 0)
                    || (GameGlobalData.ShowContinueSuccesInterstitial && GameDataManager.GameData.ad_game_continue_success_available_cnt > 0)
                    || (GameGlobalData.ShowContinueFailInterstitial && GameDataManager.GameData.ad_game_continue_fail_available_cnt > 0)
                )
            {
                var adType = GameConstant.ADType.NONE;
                // Priority order is continue-success, then continue-fail, then quit, then close.
                // Only the first set flag with remaining quota is consumed, and the rest stay set for the next showing.
                if (GameGlobalData.ShowContinueSuccesInterstitial && GameDataManager.GameData.ad_game_continue_success_available_cnt > 0)
                {
                    interstitialShownScene = "continue_success";
                    GameGlobalData.ShowContinueSuccesInterstitial = false;
                    GameGlobalData.success_count_for_ad = 0;   //초기화.
                    // A count equal to AD_UNLIMIT_VIEW_COUNT is never decremented, so that value
                    // stands for no limit; the same rule holds in each branch below.
                    if (GameDataManager.GameData.ad_game_continue_success_available_cnt != GameConstant.AD_UNLIMIT_VIEW_COUNT)
                    {
                        GameDataManager.GameData.ad_game_continue_success_available_cnt--;  //차감.
                    }
                    adType = GameConstant.ADType.I_CONTINUE_SUCCESS;
                }
                else if (GameGlobalData.ShowContinueFailInterstitial && GameDataManager.GameData.ad_game_continue_fail_available_cnt > 0)
                {
                    interstitialShownScene = "continue_fail";
                    GameGlobalData.ShowContinueFailInterstitial = false;
                    GameGlobalData.fail_count_for_ad = 0;   //초기화.
                    if (GameDataManager.GameData.ad_game_continue_fail_available_cnt != GameConstant.AD_UNLIMIT_VIEW_COUNT)
                    {
                        GameDataManager.GameData.ad_game_continue_fail_available_cnt--;  //차감.
                    }
                    adType = GameConstant.ADType.I_CONTINUE_FAIL;
                }
                else if (GameGlobalData.ShowQuitInterstitial && GameDataManager.GameData.ad_game_quit_available_cnt > 0)
                {
                    interstitialShownScene = "quit_game";
                    GameGlobalData.ShowQuitInterstitial = false;

                    if (GameDataManager.GameData.ad_game_quit_available_cnt != GameConstant.AD_UNLIMIT_VIEW_COUNT)
                    {
                        GameDataManager.GameData.ad_game_quit_available_cnt--;  //차감.
                    }
                    adType = GameConstant.ADType.I_QUIT;
                }
                else if (GameGlobalData.ShowCloseInterstitial && GameDataManager.GameData.ad_game_play_available_cnt > 0)
                {
                    interstitialShownScene = "close_game";
                    // The play counter restarts only when the close-game ad is the one consumed.
                    GameGlobalData.currentInterstitialPlayCount = 0;
                    GameGlobalData.ShowCloseInterstitial = false;
                    if (GameDataManager.GameData.ad_game_play_available_cnt != GameConstant.AD_UNLIMIT_VIEW_COUNT)
                    {
                        GameDataManager.GameData.ad_game_play_available_cnt--;  //차감.
                    }
                    adType = GameConstant.ADType.I_PLAY_2;
                }


                // Impression, request and start reports all go out before the ad call, tagged with
                // adType and the label chosen above.
                NetworkManager.Instance.Statistics_WatchingAD(adType, GameConstant.ADActionType.IMPRESSION, GameGlobalData.NowPlayLevel);
                var eventData = new System.Collections.Generic.Dictionary<string, string>();
                eventData.Add("ca_scene", interstitialShownScene);
                AppEventManager.Instance.LogAdTrackerEvent("ca_ad_interstitial_requested", eventData, true, send_ga_ads_tracker: true);
                NetworkManager.Instance.SendOurServerCount(string.Format("AD_INTERSTITIAL_0_REQUEST - {0}", interstitialShownScene), "0");

                NetworkManager.Instance.Statistics_WatchingAD(adType, GameConstant.ADActionType.START, GameGlobalData.NowPlayLevel);

                Debug.Log("[TP_AD] Show Interstitial " + adType);
                // Subscribed just before ShowInterstitial; the handler removes itself on its first
                // call.
                AdManager.Instance.OnInterstitialClosed += OnInterstitialClosed;
                GameGlobalData.LastShowAdType = adType;
                AdManager.Instance.ShowInterstitial(adType, interstitialShownScene);
            }
            else
            {
                implShowPopup();
            }
        }
        else
        {
            implShowPopup();
        }
    }

    /// <summary>
    /// Maps the label to the server's view key, and an unknown label sends nothing. Loading
    /// continues only through ShowAdRemovePopupIfNeed, which receives implShowPopup as its
    /// continuation.
    /// </summary>
    void OnInterstitialClosed()
    {
        AdManager.Instance.OnInterstitialClosed -= OnInterstitialClosed;
        if (interstitialShownScene.Equals("continue_success"))
        {
            NetworkManager.Instance.WatchingInterstitial("game_continue_success_view_ad");
        }
        else if (interstitialShownScene.Equals("continue_fail"))
        {
            NetworkManager.Instance.WatchingInterstitial("game_continue_fail_view_ad");
        }
        else if (interstitialShownScene.Equals("quit_game"))
        {
            NetworkManager.Instance.WatchingInterstitial("game_quit_view_ad");
        }
        else if (interstitialShownScene.Equals("close_game"))
        {
            NetworkManager.Instance.WatchingInterstitial("game_play_view_ad");
        }
        AdManager.Instance.ShowAdRemovePopupIfNeed(implShowPopup);
    }

    /// <summary>
    /// Runs once the ad step is over. Test mode shows roading[loadIDx - 1] regardless of flags,
    /// champ league uses InitPopup's crown branch, hard mode turns on the hardLevelLoadings entry
    /// whose index equals the loader type, and anything else goes through InitPopup.
    /// </summary>
    void implShowPopup()
    {
        if (popupData == null)
        {
            popupData = new PopupData();
        }

        if (isTest)
        {
            for (int i = 0; i < roading.Length; i++)
            {
                roading[i].SetActive(false);
            }

            roading[loadIDx - 1].SetActive(true);
        }
        else if (popupData.isChampLeague)
        {
            InitPopup(popupData.isTreasure, popupData.isChampLeague);
        }
        else
        {
            if (GameGlobalData.hardLevelLoaderType != HardLevelLoaderType.NONE)
            {
                for (int i = 0; i < roading.Length; i++)
                {
                    roading[i].SetActive(false);
                }

                for (int i = 0; i < hardLevelLoadings.Length; i++)
                {
                    hardLevelLoadings[i].SetActive(i == (int)GameGlobalData.hardLevelLoaderType);
                }

                GameGlobalData.SetHardLevelLoaderType(HardLevelLoaderType.FAILED);
            }
            else
            {
                InitPopup(popupData.isTreasure);
            }
        }

        Switch.SetActive(true);

        // A restart sends a start request and loads GamePlay from its callback; otherwise the
        // popup leads back to the Lobby, or hides itself in test mode.
        if (popupData.isRestart)
        {
            // Slots are fixed: 0 for MOVEPLUSPLUS, 1 for UFO, 2 for TURTLES, with 0 meaning not
            // used. Local item counts drop before the request is sent.
            List<int> useItems = new List<int>();
            useItems.Add(0);
            useItems.Add(0);
            useItems.Add(0);

            if (GameGlobalData.use3Moves)
            {
                useItems[0] = (int)ITEM_DEFINE.MOVEPLUSPLUS;
                MyItem_Json itemUse = NetworkManager.Instance.userInfo.myItemList.Find((MyItem_Json Item) => Item.iid == (int)ITEM_DEFINE.MOVEPLUSPLUS);
                itemUse.item_cnt--;
            }
            if (GameGlobalData.useUFO)
            {
                // An active UFO buff means the item is not spent, so its slot stays 0; the turtle
                // check below works the same way.
                if (LifeManager.Instance.isUFOBuff == 0)
                {
                    useItems[1] = (int)ITEM_DEFINE.UFO;
                    MyItem_Json itemUse = NetworkManager.Instance.userInfo.myItemList.Find((MyItem_Json Item) => Item.iid == (int)ITEM_DEFINE.UFO);
                    itemUse.item_cnt--;
                }
            }
            if (GameGlobalData.useTurtles)
            {
                if (LifeManager.Instance.isTurtleBuff == 0)
                {
                    useItems[2] = (int)ITEM_DEFINE.TURTLES;
                    MyItem_Json itemUse = NetworkManager.Instance.userInfo.myItemList.Find((MyItem_Json Item) => Item.iid == (int)ITEM_DEFINE.TURTLES);
                    itemUse.item_cnt--;
                }
            }

            // Treasure wins over champ league when both flags are set, and sends the treasure
            // level instead of NowPlayLevel.
            if (popupData.isTreasure)
            {
                NetworkManager.Instance.SendGameStarttBox(GameGlobalData.NowPlayTreasureLevel, useItems, StartCallback);
            }
            else if (popupData.isChampLeague)
            {
                NetworkManager.Instance.SendChampGameStart(GameGlobalData.NowPlayLevel, useItems, StartCallback);
            }
            else
            {
                NetworkManager.Instance.SendGameStart(GameGlobalData.NowPlayLevel, useItems, StartCallback);
            }
        }
        else
        {
            if (isTest)
            {
                StartCoroutine(Testdd());
            } else
            {
                StartCoroutine(GoToLobby());
            }
        }
    }

    /// <summary>
    /// Test-mode exit: stays in the current scene, waits four seconds, hides the popup, resets the
    /// in-game item button flags and clears isTest so the next showing is normal.
    /// </summary>
    IEnumerator Testdd()
    {
        GoodsEarnManager.Instance.CancelEarnEffect();
        POPUP_DEFINE.Clear();
        yield return new WaitForSeconds(4.0f);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.LOBBY;
        isTween = false;
        Switch.SetActive(false);
        GameManager.Instance.popUpBlocker.SetActive(false);

        GlobalDataManager.Instance.isDartButton = false;
        GlobalDataManager.Instance.isSapButton = false;
        GlobalDataManager.Instance.isPunchGunButton = false;
        GlobalDataManager.Instance.isNetButton = false;

        GameGlobalData.isUseInGameItem = false;

        isTest = false;
    }

    /// <summary>
    /// Clears the popup queue and earn effect, waits 0.2 seconds, resets the item button flags,
    /// then loads Lobby.
    /// </summary>
    IEnumerator GoToLobby()
    {
        GoodsEarnManager.Instance.CancelEarnEffect();
        POPUP_DEFINE.Clear();
        yield return new WaitForSeconds(0.2f);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.LOBBY;
        GameManager.Instance.popUpBlocker.SetActive(false);

        GlobalDataManager.Instance.isDartButton = false;
        GlobalDataManager.Instance.isSapButton = false;
        GlobalDataManager.Instance.isPunchGunButton = false;
        GlobalDataManager.Instance.isNetButton = false;

        GameGlobalData.isUseInGameItem = false;

        SceneManager.LoadScene("Lobby");

    }

    /// <summary>
    /// Same reset as GoToLobby, but loads GamePlay after 0.4 seconds without touching the blocker
    /// or the popup state.
    /// </summary>
    IEnumerator GoToGame()
    {
        POPUP_DEFINE.Clear();

        GlobalDataManager.Instance.isDartButton = false;
        GlobalDataManager.Instance.isSapButton = false;
        GlobalDataManager.Instance.isPunchGunButton = false;
        GlobalDataManager.Instance.isNetButton = false;

        GameGlobalData.isUseInGameItem = false;

        yield return new WaitForSeconds(0.4f);
        SceneManager.LoadScene("GamePlay");
    }

    public void TweenComp()
    {
        isTween = false;
    }

    /// <summary>
    /// Drops the blocker at once, then slides Main to local y 900 over half a second; isTween
    /// blocks repeat calls until TweenCompClose hides Switch.
    /// </summary>
    public void Close()
    {
        if (isTween)
            return;

        GameManager.Instance.popUpBlocker.SetActive(false);
        isTween = true;
        Main.transform.DOLocalMoveY(900, 0.5f).OnComplete(TweenCompClose);
    }

    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
    }

}
