/*
 * Shows a ranking popup that lists players by crystal, gold and level value in two scopes: world
 * rankings fetched from the server, and friend rankings built from the friends list NetworkManager
 * holds. Awake builds the friend lists and, when world ranking is enabled, starts the three world
 * requests. ChangeState then binds the three tab views to the friend lists or the world lists,
 * deferring each world binding through a per-type callback until its request succeeds. ShowPopup
 * and OnClose drive a PopupTween and share an isTween flag that blocks re-entry while an animation
 * runs. If the popup finishes opening without all world data, a coroutine re-requests it and, on
 * failure, closes the popup and queues a network-connection popup.
 */
using DG.Tweening;
using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RankingPopup : PopupSingleton<RankingPopup>
{
    /// <summary>
    /// Top-level scope of the popup. NONE is the starting value, so the first ChangeState call
    /// always counts as a main-state change and binds the tab views.
    /// </summary>
    public enum MainState
    {
        NONE = -1,
        WORLD,
        FRIENDS
    }
    public enum SubState
    {
        NONE = -1,
        CRYSTAL,
        GOLD,
        LEVEL,
        GUEST
    }

    /// <summary>
    /// One row of a ranking. value is the ranked quantity, and rank is a 1-based position that
    /// UpdateRank makes equal for ties. champPoint is -1 when there are no champion-league points.
    /// </summary>
    public class RankInfo
    {
        public string ca_uid;
        public string fb_uid;
        public string fname;
        public int value;
        public int life_remain_time;

        public int rank;

        public int champPoint;

        public RankInfo(string _cuid, string _fid, string _name, int _rank, int _value, int _life_remain_time, int _champPoint = -1)
        {
            ca_uid = _cuid;
            fb_uid = _fid;
            fname = _name;
            rank = _rank;
            value = _value;
            life_remain_time = _life_remain_time;
            champPoint = _champPoint;
        }
    }
    
    public GameObject Switch;
    public GameObject Main;
    public UIRanking uiRanking;

    public GameObject GuestLoginObject;

    /// <summary>
    /// World lists are cleared and refilled by ParsingWorldData on each successful response.
    /// </summary>
    public List<RankInfo> listWorldLevel = new List<RankInfo>();
    public List<RankInfo> listWorldGold = new List<RankInfo>();
    public List<RankInfo> listWorldCrystal = new List<RankInfo>();
    
    /// <summary>
    /// Rank the server reports for the current user in each world list; -1 until that response
    /// arrives.
    /// </summary>
    public int myWorldRankLevel = -1;
    public int myWorldRankGold = -1;
    public int myWorldRankCrystal = -1;

    public List<RankInfo> listFriendsLevel = new List<RankInfo>();
    public List<RankInfo> listFriendsGold = new List<RankInfo>();
    public List<RankInfo> listFriendsCrystal = new List<RankInfo>();

    public MainState currentMainState = MainState.NONE;
    public SubState currentSubState = SubState.NONE;

    /// <summary>
    /// True from the start of an open or close tween until its completion callback; ShowPopup and
    /// OnClose return early while it is set.
    /// </summary>
    private bool isTween = false;

    /// <summary>
    /// Set true only by a successful response and reset when a request starts or the wait fails.
    /// </summary>
    private bool worldLevelRankingLoaded = false;
    private bool worldGoldRankingLoaded = false;
    private bool worldCrystalRankingLoaded = false;

    /// <summary>
    /// True while a request of that type is in flight. If a type is neither loaded nor in flight,
    /// its request failed or never started, and the wait coroutine treats that as failure.
    /// </summary>
    private bool networkingWorldCrystal = false;
    private bool networkingWorldGold = false;
    private bool networkingWorldLevel = false;

    /// <summary>
    /// Static, so the count outlives a popup instance; OnClose resets it unless resetCount is
    /// false.
    /// </summary>
    public static int tapClickCount = 0;

    public Button fbButton;

    /// <summary>
    /// Deferred tab bindings set by ChangeState when the world tab is shown before that type's data
    /// arrives. The success handlers invoke them.
    /// </summary>
    private Action OnWorldCrystalLoadComplete;
    private Action OnWorldGoldLoadComplete;
    private Action OnWorldLevelLoadComplete;

    /// <summary>
    /// Non-null while waitForWorldRankingLoaded runs, so OnTweenShowComplete does not start a
    /// second wait.
    /// </summary>
    Coroutine coroutineWaitForLoad;

    [SerializeField]
    UIShareButton shareButtonScript;

    /// <summary>
    /// Reports the share to analytics, then closes the popup only when the share was canceled or no
    /// target was chosen; any other result leaves it open.
    /// </summary>
    private void OnAfterSharingAction(NativeShare.SharingResult result)
    {
        Singleton<FacebookManager>.Instance.SendAppEventRankingPopup((int)MyAppsFlyer.eAppRankingPopup.Sharing, tapClickCount, string.Empty);
        Debug.LogFormat("호출 결과 : {0}", result);

        if (result == NativeShare.SharingResult.Canceled || result == NativeShare.SharingResult.NotChosen)
        {
            OnClose();
        }
    }

    /// <summary>
    /// Friend lists are built before ChangeState so the FRIENDS binding has data, and world
    /// requests start here so they may finish before the popup is shown. The level tab is selected
    /// first.
    /// </summary>
    private void Awake()
    {
        shareButtonScript.SetAfterSharingAction(OnAfterSharingAction);


        LoadFriendsRankings();

        if (GameGlobalData.worldRankingActivated == true)
            LoadWorldRankings();

        uiRanking.Initialize();
        uiRanking.SetActiveWorldFriendsTab(GameGlobalData.worldRankingActivated);
        MainState state = GameGlobalData.worldRankingActivated ? MainState.WORLD : MainState.FRIENDS;

        ChangeState(state, SubState.LEVEL);
    }

    /// <summary>
    /// Ignored while a tween runs. InitPopup subscribes the toggle handlers, and
    /// OnTweenCloseComplete removes them again.
    /// </summary>
    public void ShowPopup()
    {
        if (isTween == true) return;

        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
        InitPopup();

        isTween = true;

        Switch.SetActive(true);

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_STATES.RANKING_POPUP;

        GetComponent<PopupTween>().ShowPopup(OnTweenShowComplete);

        // App_hardware_share : 랭킹 팝업 열림의 경우 조건에 맞추어 계측해주세요.
        if (!Singleton<FacebookManager>.Instance.isFBLogin)
            Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-5. Ranking Popup Opened_Not loged in");
        else
            Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-6. Ranking Popup Opened_Aleady loged in");
    }

    /// <summary>
    /// When any of the three world lists is missing and no wait is running, it shows the loading
    /// animation and starts the wait coroutine. isTween is cleared in every case.
    /// </summary>
    public void OnTweenShowComplete()
    {
        if (!IsWorldRankingLoaded() && coroutineWaitForLoad == null)
        {
            Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);

            coroutineWaitForLoad = StartCoroutine(waitForWorldRankingLoaded(
                OnSuccessed: () =>
                {
                    coroutineWaitForLoad = null;

                    Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
                },
                OnFailed: () =>
                {
                    coroutineWaitForLoad = null;

                    Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);
                    networkingWorldCrystal = false;
                    networkingWorldGold = false;
                    networkingWorldLevel = false;

                    worldCrystalRankingLoaded = false;
                    worldGoldRankingLoaded = false;
                    worldLevelRankingLoaded = false;

                    // invoke close
                    OnClose();

                    // to connection
                    POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_STATES.NETWORK_CONNECTION);
                }));
        }

        isTween = false;
    }

    /// <summary>
    /// True only when all three world lists have loaded.
    /// </summary>
    bool IsWorldRankingLoaded()
    {
        return worldCrystalRankingLoaded && worldGoldRankingLoaded && worldLevelRankingLoaded;
    }


    /// <summary>
    /// Starts only the requests that are neither loaded nor in flight, then polls each frame. The
    /// wait ends on success, on loss of reachability, or when a request fails.
    /// </summary>
    IEnumerator waitForWorldRankingLoaded(Action OnSuccessed, Action OnFailed)
    {
        // A request already in flight, such as one started by Awake, is not sent again; only
        // missing and idle types are requested.
        if (worldCrystalRankingLoaded == false && networkingWorldCrystal == false)
            LoadWorldCrystalRank();
        if (worldGoldRankingLoaded == false && networkingWorldGold == false)
            LoadWorldGoldRank();
        if (worldLevelRankingLoaded == false && networkingWorldLevel == false)
            LoadWorldLevelRank();

        bool connectionLost = false;
        while (!IsWorldRankingLoaded())
        {
            yield return null;
            // The wait also ends while requests are still pending if the device goes offline. A
            // type that is neither loaded nor in flight means its OnFailed handler ran.
            if (Application.internetReachability == NetworkReachability.NotReachable
                || (!worldCrystalRankingLoaded && !networkingWorldCrystal)
                || (!worldGoldRankingLoaded && !networkingWorldGold)
                || (!worldLevelRankingLoaded && !networkingWorldLevel))
            {
                connectionLost = true;
                break;
            }
        }

        if (connectionLost == true)
            OnFailed();
        else
            OnSuccessed();
    }

    /// <summary>
    /// Callers pass false when they close in order to queue the ranking popup again behind a
    /// network popup, so the tap count carries over.
    /// </summary>
    public void OnClose(bool resetCount = true)
    {
        if (isTween) return;

        isTween = true;

        GetComponent<PopupTween>().ClosePopup(OnTweenCloseComplete);

        if (resetCount)
            tapClickCount = 0;

    }

    /// <summary>
    /// Unsubscribing here pairs with the subscription in InitPopup. The lobby blocker stays active
    /// while POPUP_DEFINE is not empty.
    /// </summary>
    public void OnTweenCloseComplete()
    {
        isTween = false;

        uiRanking.notifyMainToggleOn -= OnUIMainToggleChange;
        uiRanking.notifySubToggleOn -= OnUISubToggleChange;

        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_STATES.NONE;

        if (POPUP_DEFINE.IsEmpty())
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
    }

    /// <summary>
    /// The Facebook button is usable only when the age checker reports IsOver13.
    /// </summary>
    private void InitPopup()
    {
        fbButton.interactable = Singleton<CoppaGDPRChecker>.Instance.IsOver13;

        uiRanking.notifyMainToggleOn += OnUIMainToggleChange;
        uiRanking.notifySubToggleOn += OnUISubToggleChange;

    }

    /// <summary>
    /// Keeps the current sub tab when switching scope. The tap event is sent after the state
    /// change, so its category names the new tab.
    /// </summary>
    private void OnUIMainToggleChange(UIRanking.eMainToggle newState)
    {
        switch (newState)
        {
            case UIRanking.eMainToggle.WORLD:
                ChangeState(MainState.WORLD, currentSubState);
                break;
            case UIRanking.eMainToggle.FRIENDS:
                ChangeState(MainState.FRIENDS, currentSubState);
                break;
        }
        SendAppEventTapClick();
    }

    /// <summary>
    /// The count is incremented before sending, so the first tap reports 1. The category is built
    /// from the current states, e.g. WORLD with GOLD gives "World_Gold"; NONE or GUEST add nothing.
    /// </summary>
    private void SendAppEventTapClick()
    {
        tapClickCount++;

        string category = string.Empty;
        switch (currentMainState)
        {
            case MainState.WORLD:
                category = "World_";
                break;
            case MainState.FRIENDS:
                category = "Friends_";
                break;
        }

        switch (currentSubState)
        {
            case SubState.CRYSTAL:
                category += "Crystal";
                break;
            case SubState.GOLD:
                category += "Gold";
                break;
            case SubState.LEVEL:
                category += "Level";
                break;
        }

        Singleton<FacebookManager>.Instance.SendAppEventRankingPopup((int)MyAppsFlyer.eAppRankingPopup.TapClick, tapClickCount, category);
    }

    /// <summary>
    /// LoadFriendsRankings adds every friend to all three friend lists, so the same ca_uid is
    /// updated in each list and its tab's life button is refreshed.
    /// </summary>
    public void OnSendLifeSuccess(string ca_uid, int time)
    {
        Singleton<FacebookManager>.Instance.SendAppEventRankingPopup((int)MyAppsFlyer.eAppRankingPopup.GiveHeart, tapClickCount, string.Empty);
        if (listFriendsCrystal != null)
        {
            var targetInfo = listFriendsCrystal.Find(x => x.ca_uid == ca_uid);
            targetInfo.life_remain_time = 12000;

            uiRanking.viewCrystalTab.UpdateLifeButton(ca_uid);
        }

        if (listFriendsGold != null)
        {
            var targetInfo = listFriendsGold.Find(x => x.ca_uid == ca_uid);
            targetInfo.life_remain_time = 12000;

            uiRanking.viewGoldTab.UpdateLifeButton(ca_uid);
        }

        if (listFriendsLevel != null)
        {
            var targetInfo = listFriendsLevel.Find(x => x.ca_uid == ca_uid);
            targetInfo.life_remain_time = 12000;

            uiRanking.viewLevelTab.UpdateLifeButton(ca_uid);
        }
    }

    /// <summary>
    /// Works in three phases: main toggles and overlay panels, then binding lists to the tab views,
    /// then sub toggles. forceUpdate reruns the first two phases even when the main state is
    /// unchanged.
    /// </summary>
    private void ChangeState(MainState newMainState, SubState newSubState, bool forceUpdate = false)
    {
        bool changeMainState = false;
        
        if (currentMainState != newMainState)
        {
            currentMainState = newMainState;
            uiRanking.SetActiveWorldToggle(currentMainState == MainState.WORLD);
            uiRanking.SetActiveFriendsToggle(currentMainState == MainState.FRIENDS);
            changeMainState = true;
        }
        
        if(forceUpdate || changeMainState == true)
        {
            // FRIENDS while logged in without friends permission shows the permission panel, and
            // FRIENDS while logged out shows the guest panel. Either way all sub toggles are
            // hidden. Otherwise the toggles reflect currentSubState, which phase three may still
            // change.
            if (currentMainState == MainState.FRIENDS && Singleton<FacebookManager>.Instance.isFBLogin && !Singleton<FacebookManager>.Instance.Permission_User_Friends)
            {
                uiRanking.SetActiveGuest(false);
                uiRanking.SetActivePermission(true);

                uiRanking.SetActiveCrystalToggle(false);
                uiRanking.SetActiveGoldToggle(false);
                uiRanking.SetActiveLevelToggle(false);
            }
            else if (currentMainState == MainState.FRIENDS && !Singleton<FacebookManager>.Instance.isFBLogin)
            {
                uiRanking.SetActiveGuest(true);
                uiRanking.SetActivePermission(false);

                uiRanking.SetActiveCrystalToggle(false);
                uiRanking.SetActiveGoldToggle(false);
                uiRanking.SetActiveLevelToggle(false);
            }
            else
            {
                uiRanking.SetActiveGuest(false);
                uiRanking.SetActivePermission(false);

                uiRanking.SetActiveCrystalToggle(currentSubState == SubState.CRYSTAL);
                uiRanking.SetActiveGoldToggle(currentSubState == SubState.GOLD);
                uiRanking.SetActiveLevelToggle(currentSubState == SubState.LEVEL);
            }
        }

        // change state
        if (forceUpdate || changeMainState == true)
        {
            // Dropping the pending world callbacks stops a late world response from rebinding
            // world data over the friend views. Friend lists are bound only when friends
            // permission is granted.
            if (currentMainState == MainState.FRIENDS)
            {
                OnWorldCrystalLoadComplete = null;
                OnWorldGoldLoadComplete = null;
                OnWorldLevelLoadComplete = null;
                if (Singleton<FacebookManager>.Instance.Permission_User_Friends == true)
                {
                    uiRanking.viewCrystalTab.Initialize(listFriendsCrystal, SubState.CRYSTAL);
                    uiRanking.viewGoldTab.Initialize(listFriendsGold, SubState.GOLD);
                    uiRanking.viewLevelTab.Initialize(listFriendsLevel, SubState.LEVEL);
                }
            }
            else
            {
                if (worldCrystalRankingLoaded == true)
                {
                    uiRanking.viewCrystalTab.Initialize(listWorldCrystal, SubState.CRYSTAL);
                }
                else
                {
                    // Runs once from the crystal success handler and then clears itself.
                    // UpdateRank replaces the positional ranks from ParsingWorldData with
                    // tie-aware ranks before binding.
                    OnWorldCrystalLoadComplete = () =>
                    {
                        UpdateRank(ref listWorldCrystal);

                        uiRanking.viewCrystalTab.Initialize(listWorldCrystal, SubState.CRYSTAL);
                        OnWorldCrystalLoadComplete = null;
                    };
                }

                if (worldGoldRankingLoaded == true)
                {
                    uiRanking.viewGoldTab.Initialize(listWorldGold, SubState.GOLD);
                }
                else
                {
                    OnWorldGoldLoadComplete = () =>
                    {
                        UpdateRank(ref listWorldGold);

                        uiRanking.viewGoldTab.Initialize(listWorldGold, SubState.GOLD);
                        OnWorldGoldLoadComplete = null;
                    };
                }

                if (worldLevelRankingLoaded == true)
                {
                    uiRanking.viewLevelTab.Initialize(listWorldLevel, SubState.LEVEL);
                }
                else
                {
                    OnWorldLevelLoadComplete = () =>
                    {
                        UpdateRank(ref listWorldLevel);

                        uiRanking.viewLevelTab.Initialize(listWorldLevel, SubState.LEVEL);
                        OnWorldLevelLoadComplete = null;
                    };
                }
            }
        }

        // sub menu change state
        if (forceUpdate || currentSubState != newSubState)
        {
            if(currentMainState == MainState.FRIENDS)
            {
                if (!Singleton<FacebookManager>.Instance.isFBLogin || !Singleton<FacebookManager>.Instance.Permission_User_Friends)
                    return;
            }

            currentSubState = newSubState;
            uiRanking.SetActiveGuest(false);
            uiRanking.SetActiveCrystalToggle(currentSubState == SubState.CRYSTAL);
            uiRanking.SetActiveGoldToggle(currentSubState == SubState.GOLD);
            uiRanking.SetActiveLevelToggle(currentSubState == SubState.LEVEL);
        }
    }



    /// <summary>
    /// Offline, it closes while keeping the tap count and queues this popup again behind the
    /// network-connection popup. Online, it starts the Facebook login, which may grant friends
    /// permission.
    /// </summary>
    public void OnPermissionOkClick()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            OnClose(false);
            POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_STATES.RANKING_POPUP);
            POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_STATES.NETWORK_CONNECTION);
            return;
        }
        else
        {
            Singleton<FacebookManager>.Instance.CallFBLogin(OnFBLoginFinished);
        }
    }

    /// <summary>
    /// In FRIENDS, a tap is counted only when logged in; in WORLD it always counts.
    /// </summary>
    private void OnUISubToggleChange(UIRanking.eSubToggle newState)
    {
        switch (newState)
        {
            case UIRanking.eSubToggle.CRYSTAL:
                ChangeState(currentMainState, SubState.CRYSTAL);
                break;
            case UIRanking.eSubToggle.GOLD:
                ChangeState(currentMainState, SubState.GOLD);
                break;
            case UIRanking.eSubToggle.LEVEL:
                ChangeState(currentMainState, SubState.LEVEL);
                break;
        }

        if (currentMainState == MainState.FRIENDS)
        {
            if (Singleton<FacebookManager>.Instance.isFBLogin)
                SendAppEventTapClick();
        }
        else
        {
            SendAppEventTapClick();
        }
    }

    #region local ranking

    /// <summary>
    /// Offline it requests nothing; the loaded flags stay false, so the wait coroutine requests
    /// again after the popup opens.
    /// </summary>
    private void LoadWorldRankings()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;

        LoadWorldLevelRank();
        LoadWorldCrystalRank();
        LoadWorldGoldRank();
    }

    /// <summary>
    /// Marks the request as in flight and not loaded before sending. On success it stores my rank,
    /// parses the list, flips the flags and runs any deferred binding. On failure it only clears
    /// the in-flight flag, which the wait coroutine detects; champRawData is not used for crystal.
    /// </summary>
    private void LoadWorldCrystalRank()
    {
        networkingWorldCrystal = true;
        worldCrystalRankingLoaded = false;

        Singleton<NetworkManager>.Instance.GetWorldRankByCrystalTrophy(
            OnSuccess: (rawData, champRawData, myRank) =>
            {
                myWorldRankCrystal = myRank;

                ParsingWorldData(new JSONObject(rawData), ref listWorldCrystal, UIRanking.eSubToggle.CRYSTAL);

                worldCrystalRankingLoaded = true;
                networkingWorldCrystal = false;
                if (OnWorldCrystalLoadComplete != null)
                    OnWorldCrystalLoadComplete();
            },
            OnFailed: () =>
            {
                networkingWorldCrystal = false;
            }
            );
    }

    /// <summary>
    /// Same flow as the crystal request, for the gold list.
    /// </summary>
    private void LoadWorldGoldRank()
    {
        networkingWorldGold = true;
        worldGoldRankingLoaded = false;

        Singleton<NetworkManager>.Instance.GetWorldRankByGoldTrophy(
            OnSuccess: (rawData, champRawData, myRank) =>
            {
                myWorldRankGold = myRank;

                ParsingWorldData(new JSONObject(rawData), ref listWorldGold, UIRanking.eSubToggle.GOLD);

                worldGoldRankingLoaded = true;
                networkingWorldGold = false;
                if (OnWorldGoldLoadComplete != null)
                    OnWorldGoldLoadComplete();
            },
            OnFailed: () =>
            {
                networkingWorldGold = false;
            }
            );
    }

    /// <summary>
    /// Unlike the crystal and gold requests, the champion data is passed on and the list is
    /// re-sorted by champion points before it counts as loaded.
    /// </summary>
    private void LoadWorldLevelRank()
    {
        networkingWorldLevel = true;
        worldLevelRankingLoaded = false;

        Singleton<NetworkManager>.Instance.GetWorldRankByLevel(
            OnSuccess: (rawData, champRawData, myRank) =>
            {
                myWorldRankLevel = myRank;

                ParsingWorldData(new JSONObject(rawData), ref listWorldLevel, UIRanking.eSubToggle.LEVEL, new JSONObject(champRawData));
                SortWorldLevelWithChampRank(ref listWorldLevel);

                worldLevelRankingLoaded = true;
                networkingWorldLevel = false;
                if (OnWorldLevelLoadComplete != null)
                    OnWorldLevelLoadComplete();
            },
            OnFailed: () =>
            {
                networkingWorldLevel = false;
            }
            );
    }

    /// <summary>
    /// Sorts ascending by value, then by champPoint, and reverses to descending. Example: (10, cp
    /// 3), (12, cp -1), (10, cp 5) becomes 12, then 10/cp 5, then 10/cp 3.
    /// </summary>
    void SortWorldLevelWithChampRank(ref List<RankInfo> list)
    {
        list.Sort((a, b) =>
        {
            if (a.value != b.value)
                return a.value.CompareTo(b.value);
            else
                return a.champPoint.CompareTo(b.champPoint);
        });

        list.Reverse();
    }

    #endregion

    #region friends ranking

    /// <summary>
    /// Rebuilds the three lists from NetworkManager's friends list and skips null entries and
    /// friends without fb_uid. Rows start at rank 0 and get real ranks after sorting.
    /// </summary>
    private void LoadFriendsRankings()
    {
        listFriendsCrystal.Clear();
        listFriendsGold.Clear();
        listFriendsLevel.Clear();

        foreach (var targetFriend in Singleton<NetworkManager>.Instance.friendsList)
        {
            if (targetFriend == null) continue;
            if (targetFriend.fb_uid == null) continue;

            listFriendsCrystal.Add(new RankInfo(targetFriend.ca_uid, targetFriend.fb_uid, targetFriend.name, 0, 
                targetFriend.crystal_star_point, targetFriend.life_remain_time));
            listFriendsGold.Add(new RankInfo(targetFriend.ca_uid, targetFriend.fb_uid, targetFriend.name, 0,
                targetFriend.gold_star_point, targetFriend.life_remain_time));
            listFriendsLevel.Add(new RankInfo(targetFriend.ca_uid, targetFriend.fb_uid, targetFriend.name, 0, 
                targetFriend.game_level, targetFriend.life_remain_time));
        }

        listFriendsCrystal.Sort(friendRankComparer);
        listFriendsGold.Sort(friendRankComparer);
        listFriendsLevel.Sort(friendRankComparer);

        UpdateRank(ref listFriendsCrystal);
        UpdateRank(ref listFriendsGold);
        UpdateRank(ref listFriendsLevel);
    }
    
    /// <summary>
    /// Expects the list sorted by value, highest first. Ties share a rank and the next distinct
    /// value takes its position: values 50, 50, 40 give ranks 1, 1, 3. A first row whose value is
    /// int.MaxValue keeps rank 0.
    /// </summary>
    private void UpdateRank(ref List<RankInfo> list)
    {
        int curRank = 0;
        int curValue = int.MaxValue;

        for (int i = 0; i < list.Count; i++)
        {
            if (curValue != list[i].value)
            {
                curRank = i + 1;
                curValue = list[i].value;
            }
            
            list[i].rank = curRank;
        }
    }

    /// <summary>
    /// Negating the comparison sorts by value from highest to lowest.
    /// </summary>
    private int friendRankComparer(RankInfo x, RankInfo y)
    {
        return -x.value.CompareTo(y.value);
    }

    #endregion

    /// <summary>
    /// Reads keys shaped "ca_uid|fb_uid|name" with numeric string values. Keys that do not split
    /// into exactly three parts are skipped, but rank still comes from the JSON position i + 1.
    /// int.Parse throws on a non-numeric value.
    /// </summary>
    private void ParsingWorldData(JSONObject json, ref List<RankInfo> list, UIRanking.eSubToggle rankType, JSONObject jsonChamp = null)
    {
        list.Clear();
        bool findMyData = false;

        Dictionary<string, int> champPointDic = null;

        // Champion points are read only while the league is active and champion data was passed;
        // jsonChamp.keys and its values are indexed in parallel by ca_uid.
        if(Singleton<MetaContentsManager>.Instance.champLeagueManager.IsChampLeagueActivated && jsonChamp != null)
        {
            champPointDic = new Dictionary<string, int>();
            for(int i = 0; i < jsonChamp.list.Count; i++)
            {
                champPointDic[jsonChamp.keys[i]] = int.Parse(jsonChamp[i].str);
            }
        }

        for (int i = 0; i < json.list.Count; i++)
        {
            var key = json.keys[i];
            var keySplit = key.Split('|');
            if (keySplit.Length != 3) continue;
            
            string ca_uid = keySplit[0] ?? string.Empty;
            if (ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid) findMyData = true;

            int champPoint = -1;
            // TryGetValue writes 0 on a miss, so the value is reset to -1 to keep the "no champion
            // points" marker.
            if(champPointDic != null && !champPointDic.TryGetValue(ca_uid, out champPoint))
            {
                champPoint = -1;
            }

            string fb_uid = keySplit[1] ?? string.Empty;
            string name = keySplit[2] ?? string.Empty;

            int rank_value = int.Parse(json[i].str);

            list.Add(new RankInfo(ca_uid, fb_uid, name, i + 1, rank_value, 0, champPoint));
        }

        if (findMyData == false)
        {
            // 내 데이타가 없는 강제로 구성
            var userInfo_Jons = Singleton<NetworkManager>.Instance.userInfo;

            // When the user is absent from the server list, a row with rank 0 and the user's own
            // value for this ranking type is appended at the end.
            int rank_value = 0;
            if (rankType == UIRanking.eSubToggle.LEVEL)
            {
                rank_value = userInfo_Jons.game_level;
            }
            else if (rankType == UIRanking.eSubToggle.GOLD)
            {
                rank_value = userInfo_Jons.gold_star_point;
            }
            else if (rankType == UIRanking.eSubToggle.CRYSTAL)
            {
                rank_value = userInfo_Jons.crystal_star_point;
            }

            int champPoint = -1;
            if (champPointDic != null)
                champPointDic.TryGetValue(userInfo_Jons.ca_uid, out champPoint);

            list.Add(new RankInfo(userInfo_Jons.ca_uid, userInfo_Jons.fb_uid, userInfo_Jons.name, 0, rank_value, 0, champPoint));
        }
    }
    /// <summary>
    /// Plays the click sound, then takes the same offline path as OnPermissionOkClick; online, it
    /// logs a Facebook login event tagged "Ranking" before logging in.
    /// </summary>
    public void OnFBLoginButton()
    {
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            OnClose(false);
            POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_STATES.RANKING_POPUP);
            POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_STATES.NETWORK_CONNECTION);
            return;
        }
        else
        {
            Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN("Ranking", 1);
            Singleton<FacebookManager>.Instance.CallFBLogin(OnFBLoginFinished);
        }
    }

    /// <summary>
    /// On a successful login it records that the ranking popup should be shown after login. On
    /// failure it closes with the count kept and queues this popup behind the network-connection
    /// popup.
    /// </summary>
    private void OnFBLoginFinished()
    {
        if (Singleton<FacebookManager>.Instance.isFBLogin)
        {
            GameGlobalData.showPopup_after_FBLogin = (int)POPUP_DEFINE.POPUP_STATES.RANKING_POPUP;
        }
        else
        {
            OnClose(false);
            POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_STATES.RANKING_POPUP);
            POPUP_DEFINE.Add((int)POPUP_DEFINE.POPUP_STATES.NETWORK_CONNECTION);
        }
    }
}
