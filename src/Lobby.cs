/*
 * Drives the lobby scene as a singleton component. Start sets up the top bar, side buttons,
 * treasure-map mode and several subsystem managers, and subscriptions to longer-lived managers add
 * removal steps to OnDestroyActions, which OnDestroy runs. Before the startup sequence is ordered,
 * checks collect popup IDs in listFirstShowPopup; after it, they queue IDs in POPUP_DEFINE.
 * Network-backed startup checks set GameGlobalData completion flags, and Update polls these each
 * frame, then orders the collected IDs once. From then on Update shows the next queued popup
 * whenever none is displayed and waitUpdatePopups is false. StartLevelEndPopupSequence clears that
 * hold after reordering popups from a finished level.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;


using System;

using UniRx;
using EventMission;
using ChampLeague;

/// <summary>
/// Inherits Singleton&lt;Lobby&gt;, so other objects reach this component as Lobby.Instance or
/// Singleton&lt;Lobby&gt;.Instance. Both forms appear below and refer to the same object.
/// </summary>
public class Lobby : Singleton<Lobby>
{
    [HideInInspector] public int reviewRate = -1;
    /// <summary>
    /// Per-popup view counters. DecreseViewCount decrements one entry and writes the whole list to
    /// LocalDataManager as JSON through JsonUtility, so the list must stay serializable by
    /// JsonUtility.
    /// </summary>
    [HideInInspector] public PopupViewCountList listPopupViewCount = new PopupViewCountList();



    /// <summary>
    /// Life counter. Each frame SetTopUI shows either this number or infiniteLifeObj, depending on
    /// whether LifeManager.isFreeLife equals 1.
    /// </summary>
    public Text textLifeCount = default;
    /// <summary>
    /// SetTopUI swaps textLifeTime and textLifeTime_FULL every frame on LifeManager.IsLifeFull.
    /// Both receive the same RefreshLifeTime string; only which object is shown differs.
    /// </summary>
    public Text textLifeTime = default;
    public Text textLifeTime_FULL = default;
    /// <summary>
    /// Coin and honor texts are rewritten from userInfo every frame while userInfo is not null.
    /// </summary>
    public Text textCoin = default;
    public Text textHonor = default;
    public GameObject infiniteLifeObj = default;

    /// <summary>
    /// Hidden near the end of Start. refreshButton shows it again before it sends a game-init
    /// request.
    /// </summary>
    public GameObject LoadingBlocker = default;
    /// <summary>
    /// Hidden by SetActiveGachaTutorial when the gacha tutorial overlay is turned on.
    /// </summary>
    public GameObject PopupBlocker = default;

    /// <summary>
    /// SetTopUIDepth reads a Canvas component from CoinUI and HonorUI with GetComponent, so both
    /// need one for the depth changes to take effect.
    /// </summary>
    public RectTransform CoinUI = default;
    public RectTransform LifeUI = default;
    public RectTransform HonorUI = default;

    /// <summary>
    /// Start shows devObject in dev builds and CheatGameObj in other builds, each only when the
    /// matching cheat flag in GameGlobalData is set. CloseAll and ShowOption also toggle
    /// CheatGameObj.
    /// </summary>
    public GameObject CheatGameObj = default;
    /// <summary>
    /// Start writes the map version into a Text component on this object, so it must carry one.
    /// </summary>
    public GameObject devObject = default;
    /// <summary>
    /// Cheat list panel. ShowCheatList toggles it and refreshes the cheat toggles each time it
    /// opens.
    /// </summary>
    public GameObject CheatListObj = default;

    public RectTransform topUI = default;
    /// <summary>
    /// Hidden on the treasure map by SetUITreasure.
    /// </summary>
    public RectTransform botUI = default;

    /// <summary>
    /// Hidden together with botUI while the treasure map is shown.
    /// </summary>
    public GameObject goRightButtons = default;
    /// <summary>
    /// Switched off once Start has run its setup.
    /// </summary>
    public GameObject LoadingTextAni = default;

    /// <summary>
    /// Start and SetLeagueUI index this array at 0 to 3, one element for each league_type from 1 to
    /// 4. It needs at least four elements, because a shorter array throws IndexOutOfRangeException
    /// there.
    /// </summary>
    public GameObject[] leagueIconGradeObj = default;
    /// <summary>
    /// SetLeagueUI shows, hides or shows it locked every frame. InitLeague and LeagueButton hide it
    /// when the device is offline.
    /// </summary>
    public RectTransform leagueButton = default;
    public RectTransform QuestButton = default;

    /// <summary>
    /// LeagueTimeAndTextShow switches beginnerFrame, contestOverFrame and clockFrame so that
    /// exactly one of them is visible when it runs. SetLeagueButton(false) hides all three.
    /// </summary>
    public GameObject beginnerFrame = default;
    public GameObject contestOverFrame = default;
    public GameObject clockFrame = default;
    /// <summary>
    /// Set true as the last step of Start. CanProceedEndPopupSequence refuses to reorder level-end
    /// popups until then, so a level-end sequence requested earlier waits in a coroutine.
    /// </summary>
    private bool        LobbyStartComplete      = false;
    private Coroutine coroutineAutoLevelPopup = null;
    /// <summary>
    /// Counts outstanding startup requests. CheckWelcomeBackOver7Days adds one before its request,
    /// and its success callback and CheckTbox each subtract one. showAutoLevelPopup waits until the
    /// count is zero or less.
    /// </summary>
    private int         waitForCompleteCount    = 0;
    /// <summary>
    /// Multicast delegate of teardown lambdas. Init and subscription steps in Start append one that
    /// removes their own event handlers, and OnDestroy invokes them all in the order they were
    /// added.
    /// </summary>
    private Action      OnDestroyActions        = null;


    public  Transform PopupTrans;
    /// <summary>
    /// Reset in Awake, so CheckQuestPopup runs its two checks at most once per lobby instance.
    /// </summary>
    private bool    isAlreadyShowQuestPopup = false;
    /// <summary>
    /// Makes leaving the treasure map call InitLeague only on the first exit for this lobby
    /// instance.
    /// </summary>
    private bool    isCheckLeagueForTrasure = false;

    /// <summary>
    /// Set together with repeatStop when SetLeagueUI first sees the league time run out.
    /// LeagueTimeAndTextShow consumes it to show the contest-over frame, then clears it.
    /// </summary>
    public bool contestOverFlag  = false;
    /// <summary>
    /// Keeps the time-out branch of SetLeagueUI from firing every frame. Start and the beginner or
    /// running cases of LeagueTimeAndTextShow reset it to false; the contest-over case leaves it
    /// true.
    /// </summary>
    public bool repeatStop       = false;
    /// <summary>
    /// League countdown text, filled by RemainLeagueTimeCal while remainTime is positive.
    /// </summary>
    public Text timeText         = default;
    /// <summary>
    /// Seconds left in the league: leagueEndTime minus the current UTC timestamp. InitLeague and
    /// each SetLeagueUI frame recompute it when leagueEndTime is non-zero, and LeagueButton reads
    /// it through the singleton. While leagueEndTime is 0 it keeps its last value, which starts at
    /// 0.
    /// </summary>
    public int         remainTime       = 0;

    /// <summary>
    /// Shown with its remaining time while LifeManager.isMedalBuff equals 1, hidden otherwise.
    /// SetTopUI checks this every frame.
    /// </summary>
    public GameObject medalBuffObj     = default;
    public Text       medalBufftimeText = default;

    public Text medalAniText = default;

    /// <summary>
    /// Quest completion badge. Set3QuestsComplete decides its state, and SetQuestButton(false)
    /// hides it on a locked quest button.
    /// </summary>
    public GameObject Complete3QuestsAnimationObj = default;
    /// <summary>
    /// Shown for five seconds by BunnyAniStart; Start hides it.
    /// </summary>
    public GameObject BunnyAniObject = default;
    /// <summary>
    /// Taken from this GameObject or added in Awake. ShowSTMFX clears it and queues its gift-box
    /// steps on it.
    /// </summary>
    private DoSequencer     doSequencer     = null;
    /// <summary>
    /// While true, Update does not take popups from POPUP_DEFINE. Awake sets it when the player has
    /// ever played a level, so popups queued on return wait until StartLevelEndPopupSequence has
    /// reordered them. Entering or leaving the treasure map also clears it.
    /// </summary>
    private bool            waitUpdatePopups = false;

    /// <summary>
    /// DecreseViewCount does nothing while this is false. WaitForAllPopupClose sets it back to
    /// false once the popup queue is empty.
    /// </summary>
    [HideInInspector]
    public bool isSessionStartPopup = false;

    /// <summary>
    /// Popup IDs gathered before the startup popups are ordered. AddFirstShowPopupList adds each ID
    /// at most once. OrderingStartUpPopups pushes an ID into POPUP_DEFINE only if it appears here,
    /// and it follows the order of GameGlobalData.listGameStartUpPopupIDs, not the order of
    /// collection.
    /// </summary>
    private List<int> listFirstShowPopup = new List<int>();

    /// <summary>
    /// Initialized in Start before the treasure or normal map is chosen; OnMapShowButtonClick opens
    /// it.
    /// </summary>
    public MiniMap map = null;

    public RectTransform BgFrameRect = null;
    public RectTransform messageRect = null;
    public RectTransform rankRect    = null;
    public RectTransform optionRect  = null;
    public RectTransform ChampLeagueRect = null;

    [HeaderAttribute("EarnEffect")]
    public Transform        EarnParent      = default;
    public Transform        HeartPos        = default;
    public Transform        CoinPos         = default;
    public Transform        MedalPos    = default;
    public Image            imgHeartAlpha   = default;
    public Image            imgCoinAlpha    = default;
    public Image            imgMedalAlpha = default;
    /// <summary>
    /// Set to true by the reward-check callback in RewardAndComingSoon, whatever the result.
    /// </summary>
    private bool            isRewardEarnedWhenTimeOver      = false;
    /// <summary>
    /// True while a champ league reward check is in flight. RewardAndComingSoon returns early while
    /// it is set and OnClickChampLeagueButton ignores clicks, so only one NetCheckLeagueReward
    /// request from this class runs at a time.
    /// </summary>
    private bool            inProgress_RewardAndComingSoon  = false;  

    /// <summary>
    /// Each overlay has a shown flag and a pending fade-out coroutine. The flag makes fade-in calls
    /// do nothing until the delayed fade-out runs. The coroutine handle lets a new fade-out request
    /// restart the wait.
    /// </summary>
    private bool            showHeartAlpha      = false;
    private Coroutine       coroutineHeartOut   = null;
    private bool            showCoinAlpha       = false;
    private Coroutine       coroutineCoinOut    = null;
    private bool            showMedalAlpha      = false;
    private Coroutine       coroutineMedalOut   = null;

#region 세일 이벤트
    /// <summary>
    /// CheckCoinSaleForLobby hides this first and shows it only while coinSaleInfo has remaining
    /// time. While it is active, SetTopUI formats that time into SaleTimeText every frame.
    /// </summary>
    public  GameObject      SaleTimeObj     = default;
    public  Text            SaleTimeText    = default;
#endregion 세일 이벤트

#region 보물섬
    /// <summary>
    /// ActiveTreasureMap shows exactly one of TreasureMapObject and MainStageObject.
    /// CilckTreasureBoxButton tests TreasureMapObject.activeSelf to decide between entering and
    /// leaving the map, and CheckTbox tests it to skip its popup while the map is open.
    /// </summary>
    public  GameObject TreasureMapObject = default;
    /// <summary>
    /// Hidden by CheckTresureButton once the treasure timer has run out or every treasure level is
    /// done.
    /// </summary>
    public  GameObject TreasureButtonObject = default;
    /// <summary>
    /// RemainTBoxTimeCal rewrites both countdown texts every frame and blanks them while game_level
    /// is below treasure_start_level.
    /// </summary>
    public  Text       TboxTimeText     = default;
    public  Text       TboxUITimeText   = default;
    public  GameObject MainStageObject = default;
    /// <summary>
    /// Treasure-only UI. SetUITreasure shows it exactly when the bottom and right-side lobby UI is
    /// hidden.
    /// </summary>
    public  GameObject tBoxUIObject = default;
    public  GameObject LightEffet = default;
    public  GameObject TreasureLightEffet = default;
    /// <summary>
    /// Mail badge; UpdateMessageCount decides every frame whether it is visible.
    /// </summary>
    public  GameObject messageCountObject = default;

    //무료 버튼 
    public Button     questUnlockObject = default;
    /// <summary>
    /// The quest, league and treasure buttons each have a Button, an overlay showing the unlock
    /// level, and a label built from the Popup_Title_Level_Info locale format. SetQuestButton,
    /// SetLeagueButton and SetTreasureButtonLock switch them.
    /// </summary>
    public Button     legueUnlockObject = default;
    public Button     treasureUnlockObject = default;
    public GameObject questUnlockLVObject = default;
    public GameObject legueUnlockLVObject = default;
    public GameObject treasureUnlockLVObject = default;
    public Image      leagueImage = default;
    public Image      treauseImage = default;
    public Text       questUnlockText = default;
    public Text       legueUnlockText = default;
    public Text       treasureUnlockText = default;
    /// <summary>
    /// Shows the player's league rank as "# N". Hidden while the league button is locked.
    /// </summary>
    public Text       leagueRankingText = default;
    public GameObject questTextObject  = default;

    /// <summary>
    /// Unlocked: the button becomes clickable and the level overlay is replaced by the quest text.
    /// Locked: the overlay label is formatted with level 7, matching IsQuestActive, which unlocks
    /// at game_level 7, or at 6 with the level just cleared. The completion badge is hidden so it
    /// cannot appear on a locked button.
    /// </summary>
    public void SetQuestButton(bool isActive)
    {
        if(isActive)
        {
            questUnlockObject.interactable = true;
            questUnlockLVObject.SetActive(false);
            questTextObject.SetActive(true);
        }
        else
        {
            questUnlockObject.interactable = false;
            questUnlockLVObject.SetActive(true);
            Singleton<LocaleManager>.Instance.UpdateFont(questUnlockText);
            questUnlockText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Level_Info"),"7");   
            questTextObject.SetActive(false);
            
            Complete3QuestsAnimationObj.SetActive(false);
        }
    }
    /// <summary>
    /// The locked state also hides the league timer and all three status frames, dims the icon to
    /// half alpha and labels it with GameGlobalData.leagueStartLevel. Unlocking restores full alpha
    /// and the rank text but leaves the frames to LeagueTimeAndTextShow.
    /// </summary>
    private void SetLeagueButton(bool isActive)
    {
        if(isActive)
        {
            legueUnlockObject.interactable = true;
            legueUnlockLVObject.SetActive(false);
            leagueImage.color = new Color(leagueImage.color.r, leagueImage.color.g, leagueImage.color.b, 1.0f);  
            leagueRankingText.gameObject.SetActive(true);
        }
        else
        {
            timeText.gameObject.SetActive(false);
            clockFrame.SetActive(false);
            beginnerFrame.SetActive(false);
            contestOverFrame.SetActive(false);

            legueUnlockObject.interactable = false;
            legueUnlockLVObject.SetActive(true);
            leagueImage.color = new Color(leagueImage.color.r, leagueImage.color.g, leagueImage.color.b, 0.5f);  
            Singleton<LocaleManager>.Instance.UpdateFont(legueUnlockText);
            legueUnlockText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Level_Info"), GameGlobalData.leagueStartLevel.ToString());
            leagueRankingText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Takes the opposite sense to SetQuestButton and SetLeagueButton: true locks. Locked dims the
    /// icon to alpha 0.5 and labels it with treasure_start_level; unlocked restores alpha 1 and
    /// clickability.
    /// </summary>
    private void SetTreasureButtonLock(bool isLocked)
    {
        if(isLocked)
        {
            treasureUnlockObject.interactable = false;
            treasureUnlockLVObject.SetActive(true);
            treauseImage.color = new Color(leagueImage.color.r, leagueImage.color.g, leagueImage.color.b, 0.5f);  
            Singleton<LocaleManager>.Instance.UpdateFont(treasureUnlockText);
            treasureUnlockText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Level_Info"),GameGlobalData.treasure_start_level.ToString());
        }
        else
        {
            
            treasureUnlockObject.interactable = true;
            treasureUnlockLVObject.SetActive(false);
            treauseImage.color = new Color(leagueImage.color.r, leagueImage.color.g, leagueImage.color.b, 1.0f);  
        }
    }
    /// <summary>
    /// Swaps the two stage roots only. Music, lights and the side UI are changed separately by the
    /// callers.
    /// </summary>
    public void ActiveTreasureMap(bool bActive)
    {
        TreasureMapObject.SetActive(bActive);
        MainStageObject.SetActive(!bActive );
    }

    /// <summary>
    /// Toggles between the normal stage map and the treasure map, using
    /// TreasureMapObject.activeSelf to pick the direction. Entering drops a queued level popup,
    /// switches lights, stage, UI and music, and logs an enter event. Leaving restores the lobby UI
    /// and music, runs InitLeague on the first exit, and asks for fresh treasure info once the
    /// timer has run out. The Escape key and OnTreasureTimeOver also call this to leave the map.
    /// </summary>
    public void CilckTreasureBoxButton()
    {
        // Ignores the click while a treasure level transition or stage picture move is running,
        // and until the startup popups have been ordered.
        if( Singleton<TreasureboxManager>.Instance.isMoveTreasureLevel 
            || Singleton<StageManager>.Instance.isPicMove 
            || !GameGlobalData.isCheckedGameStartUpPopup) return;

        // Lets Update resume showing queued popups after the switch, even if a level-end ordering
        // was still pending.
        this.waitUpdatePopups = false;
        // Shows the loading popup over the transition in both directions.
        PopupSingleton<LoadingPopup>.Instance.ShowPopup(false, true, false);
        if (TreasureMapObject.activeSelf == false)
        {
            // The reward info popup's page is chosen only on the first entry in a session: page 0
            // while game_level_tbox is at most TREASURE_LAST_LEVEL, and page 1 after the last
            // treasure level.
            if ( GameGlobalData.isShowTreasureRewardInfoOpen == false )
            {
                GameGlobalData.isShowTreasureRewardInfoOpen = true;
                if(Singleton<NetworkManager>.Instance.userInfo.game_level_tbox <= GameConstant.TREASURE_LAST_LEVEL)
                {
                    PopupSingleton<TreasureRewardInfoPopup>.Instance.showIndex = 0;    
                }
                else
                {
                    PopupSingleton<TreasureRewardInfoPopup>.Instance.showIndex = 1;    
                }
            }
            // Removes stage effects from the normal map before the treasure stage replaces it.
            Singleton<StageManager>.Instance.stageRectOcclusion.DestoyWelrolinAllFX();
            GameGlobalData.isTreasureMap = true;
            
            // Stops any stored auto level coroutine and drops a queued level popup, which belongs
            // to the normal map.
            if (coroutineAutoLevelPopup != null) StopCoroutine(coroutineAutoLevelPopup);
            if (POPUP_DEFINE.IsContain(POPUP_DEFINE.POPUP__LEVEL))
            { POPUP_DEFINE.Remove(POPUP_DEFINE.POPUP__LEVEL); }

            LightEffet.SetActive(false);
            TreasureLightEffet.SetActive(true);

            // Treasure stages are not champ league levels, so that flag is cleared here.
            GameGlobalData.isChampLeagueLevel = false;


            // Builds the treasure stage. SetUITreasure then hides the bottom and right-side UI and
            // shows the treasure UI.
            Singleton<TreasureboxManager>.Instance.SetTreasureStage();

            SetUITreasure(true);

            // Stops all audio before starting the treasure BGM, so the lobby track does not
            // overlap it.
            AudioManager.StopAll();
            AudioManager.PlayBGM(SoundCommon.LOBBY_BGM_TREASURE, true);

            // Analytics event with the player's level, coins and lives at the moment of entering.
            Singleton<AppEventManager>.Instance.LogFirebaseEvent("TreasureMap_Enter",
                    new Dictionary<string, object>() {
                        {"PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level},
                        {"CURRENT_COINS", Singleton<NetworkManager>.Instance.userInfo.coin},
                        {"CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life},
            }, true);
        }
        else
        {
            // Clears both treasure flags, so the Escape handling in Update and SetLeagueUI treat
            // the lobby as the normal map again.
            GameGlobalData.isTreauseLevel = false;
            GameGlobalData.isTreasureMap = false;

            LightEffet.SetActive(true);
            TreasureLightEffet.SetActive(false);

            SetUITreasure(false);

            // InitLeague returns early for a treasure level. isTreauseLevel was cleared just
            // above, so this first call on the way out gets past that check.
            if(!isCheckLeagueForTrasure)
            {
                isCheckLeagueForTrasure = true;
                InitLeague();
            }
            // Players already in the champ league get their play button back on the normal map.
            if( Singleton<MetaContentsManager>.Instance.champLeagueManager.IsPlayerJoinedLeague())
            {
                Debug.Log("cczcxczcxc");
                Singleton<StageManager>.Instance.ShowPlayButton(true);
            }
            AudioManager.StopAll();
            // lobbyBGMIDX 0 picks the first lobby track and any other value the second; Start uses
            // the same choice.
            if( GameGlobalData.lobbyBGMIDX == 0)
            {
                AudioManager.PlayBGM(SoundCommon.LOBBY_BGM, true);
            }
            else
            {
                AudioManager.PlayBGM(SoundCommon.LOBBY_BGM_2, true);
            }
            
            // A timer at or below zero means the last treasure info has expired, so new info is
            // requested on the way out.
            if(Singleton<NetworkManager>.Instance.tBoxRemainTime <=0 )
            {
                Singleton<NetworkManager>.Instance.RequestTreasureInfo();
            }
            Singleton<AppEventManager>.Instance.LogFirebaseEvent("TreasureMap_Leave",
                    new Dictionary<string, object>() {
                        {"PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level},
                        {"CURRENT_COINS", Singleton<NetworkManager>.Instance.userInfo.coin},
                        {"CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life},
            }, true);
        }
    }
#endregion 보물섬

    /// <summary>
    /// Sorting order of the gacha button's canvas: 10 while the gacha tutorial is shown, 8
    /// otherwise.
    /// </summary>
    public Canvas canvasGachaButton = default;

    /// <summary>
    /// Optional; SetChampButtonAnimatorTrigger does nothing when it is not assigned.
    /// </summary>
    [SerializeField] private Animator animator;
    [SerializeField, Header("--- 만렙 리그 ---")] private UICrownContestBtn uiChampBtn = default;
    /// <summary>
    /// Fetched from MetaContentsManager on first use in InitChampLeague and reused afterwards.
    /// </summary>
    private ChampLeague.ChampManager champManager  = default;

    [Header("가차 변수")]
    public RectTransform gachaRect = default;
    public RectTransform closetRect = default;
    public GameObject GachaCompleteObject = default;
    public GameObject GachaCompleteAni = default;
    public GameObject GachaNormalAni = default;
    public GameObject ClosetCompleteObject = default;
    [SerializeField] private GameObject GachaTutorialObject = default;
    public Canvas CoinCanvas = default;
    /// <summary>
    /// Sibling index of the gacha button, saved before the tutorial moves it above the overlay and
    /// restored when the tutorial is turned off.
    /// </summary>
    private int prevGachaButtonSibilingIndex = 0;


#region 공지
    [SerializeField, Header("Notice")] private UINoticeBtn uiNotice = default;
    public  GameObject  FanPageButtonObject = default;
#endregion 공지

#region 원트라이
    [SerializeField, Header("One Try")] private UIOneTryBtn uiOneTry = default;
    /// <summary>
    /// Manager fetched lazily in InitOptimoveTargeting.
    /// </summary>
    private OptimoveTargeting.Manager optiManager   = null;
#endregion 원트라이



    [SerializeField, Header("피기 뱅크")] private UIPiggyBank    uiPiggyBank         = default;
    /// <summary>
    /// True while coins fly into the piggy bank. UpdatePiggBankUI skips its refresh meanwhile, so
    /// the displayed count does not change mid-animation. The last coin's bounce in CoinFull clears
    /// it.
    /// </summary>
    private bool            showingPiggyCoinEarn    = false;
    private PiggyBankManager piggyBank              = null;
    /// <summary>
    /// Coin count shown on the piggy bank: the previous amount while locally earned coins are still
    /// to be animated, the saved amount otherwise.
    /// </summary>
    private int displayedCoin = 0;



    /// <summary>
    /// Assigned by InitSTM during Start. IsReadyForStartUpPopupSequence dereferences it every frame
    /// from Update, which first runs after Start, and CanProceedEndPopupSequence also dereferences
    /// it.
    /// </summary>
    private STMManger stmManager = null;

    /// <summary>
    /// One slot per daily gift box, index 0 to 2. SpawnBox fills a slot from the stage pool or
    /// reuses it, and DespawnBox returns the box and sets the slot back to null.
    /// </summary>
    private Transform[] aryGiftBoxes = new Transform[3];

    /// <summary>
    /// Runs before Start. Makes sure a DoSequencer exists for ShowSTMFX, marks the lobby as the
    /// current scene, clears per-entry flags and subscribes to locale changes, which OnDestroy
    /// undoes.
    /// </summary>
    private void Awake()
    {
        if (doSequencer == null)
        {
            doSequencer = GetComponent<DoSequencer>();
            if (doSequencer == null)
            {
                doSequencer = gameObject.AddComponent<DoSequencer>();
            }
        }
        // SetTopUI and several shop handlers act only when CURRENT_SCENE is the lobby, so this
        // must be set before the first frame.
        GameGlobalData.CURRENT_SCENE = GameGlobalData.LOBBY_SCENE;
        // Cleared so that a reward check left over from an earlier visit does not block
        // CanProceedEndPopupSequence.
        GameGlobalData.CheckingLeagueReward = false;
        PerformanceChecker.SendAppEvent(PerformanceChecker.EnterBy);
        isAlreadyShowQuestPopup = false;
        Singleton<LocaleManager>.Instance.SubscribeLocaleChange(OnLocaleChange);
        // After the player has played any level, popups stay held until StartLevelEndPopupSequence
        // reorders them.
        if (GameGlobalData.isPlayerEverPlayLevel)
        {
            waitUpdatePopups = true;
        }
    }

    /// <summary>
    /// Refreshes the unlock labels after a language change. Font and text both change, because each
    /// unlock label is a formatted locale string.
    /// </summary>
    private void OnLocaleChange()
    {
        Singleton<LocaleManager>.Instance.UpdateFont(questUnlockText);
        questUnlockText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Level_Info"), "7");
        Singleton<LocaleManager>.Instance.UpdateFont(legueUnlockText);
        legueUnlockText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Level_Info"), GameGlobalData.leagueStartLevel.ToString());
        // TboxTimeText only gets its font here, because RemainTBoxTimeCal rewrites its text every
        // frame.
        Singleton<LocaleManager>.Instance.UpdateFont(TboxTimeText);
        Singleton<LocaleManager>.Instance.UpdateFont(treasureUnlockText);
        treasureUnlockText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Level_Info"), GameGlobalData.treasure_start_level.ToString());
    }

    /// <summary>
    /// Unsubscribes the locale handler, then runs every teardown lambda collected during Start, so
    /// managers that outlive the lobby stop calling into it.
    /// </summary>
    private void OnDestroy()
    {
        // The LocaleManager instance may already be gone when the scene is torn down, hence the
        // null test.
        if (Singleton<LocaleManager>.Instance != null)
        {
            Singleton<LocaleManager>.Instance.UnsubscribeLocaleChange(OnLocaleChange);
        }
        if (OnDestroyActions != null)
        {
            OnDestroyActions();
        }
    }

    /// <summary>
    /// Runs the one-day quest check and the completed-quest check once per lobby instance.
    /// GameStart calls it when moveOnNextLevel is set.
    /// </summary>
    public void CheckQuestPopup()
    {        
        if( isAlreadyShowQuestPopup) return;
        isAlreadyShowQuestPopup = true;

        CheckOneDayQuestPopup();
        CheckCompleteQuestForLobby();
    }

    /// <summary>
    /// Before the startup sequence is ordered, the ID only joins listFirstShowPopup, where
    /// OrderingStartUpPopups decides its slot. Afterwards, isImediatlyShow chooses
    /// POPUP_DEFINE.AddFirst instead of Add.
    /// </summary>
    public void CheckLeaguePopup(int popupID, bool isImediatlyShow = false)
    {
        Debug.Log("popupID" + popupID);
        if(GameGlobalData.isCheckedGameStartUpPopup == false)
        {
            AddFirstShowPopupList(popupID);
        }
        else
        {
            if(isImediatlyShow)
            {
                POPUP_DEFINE.AddFirst(popupID);
            }
            else
            {
                POPUP_DEFINE.Add(popupID);
            }
        }
    }

    public GameObject CrossButtonObj = default;
    public RawImage crossIconImage;

    /// <summary>
    /// Shows the cross-promotion button only when asked to, the device is reachable and the icon
    /// texture is loaded. For example, isActive true while offline still ends with the button
    /// hidden.
    /// </summary>
    private void CheckCrossObj(bool isActive)
    {
        CrossButtonObj.SetActive(isActive);

        if(isActive)
        {
            if(Application.internetReachability == NetworkReachability.NotReachable)
            {
                CrossButtonObj.SetActive(false);
            }
            if(crossIconImage.texture == null)
            {
                CrossButtonObj.SetActive(false);
            }
        }
        
    }

    //보물섬시에 바꿔줘야하는 UI
    //ScrollView는 따로 스크립트로 넘었음. 
    public void SetUITreasure(bool isShowTreasure)
    {
        //하단 UI
        botUI.gameObject.SetActive(!isShowTreasure);
        //우측 UI
        goRightButtons.SetActive(!isShowTreasure);
        //크로스 프로모션 아이콘
        CheckCrossObj(!isShowTreasure);
        //말풍선 UI
        uiPiggyBank.SetActive(!isShowTreasure);
        //보물섬 UI
        tBoxUIObject.SetActive(isShowTreasure);
    }

    /// <summary>
    /// Moves the coin and honor top-bar canvases above or below popups. idx 0 and 5 raise both coin
    /// canvases to 12, 1 lowers them to 9, 3 raises honor to 12, 4 lowers honor to 8, and 6 raises
    /// only CoinCanvas to 13. Any other value, such as 2, changes nothing.
    /// </summary>
    public void SetTopUIDepth(int idx)
    {
        if(idx == 0) //코인샵 띄울 때
        {
            CoinUI.GetComponent<Canvas>().sortingOrder = 12;
            CoinCanvas.sortingOrder = 12;
        }

        if(idx == 1) //코인샵 끌 때
        {
            CoinUI.GetComponent<Canvas>().sortingOrder = 9;
            CoinCanvas.sortingOrder = 9;
        }

        if(idx == 3)
        {
            HonorUI.GetComponent<Canvas>().sortingOrder = 12;
        }
        if(idx == 4)
        {
            HonorUI.GetComponent<Canvas>().sortingOrder = 8;
        }
        if(idx == 5)
        {
            CoinUI.GetComponent<Canvas>().sortingOrder = 12;
            CoinCanvas.sortingOrder = 12;
        }

        if(idx == 6)
        {
            CoinCanvas.sortingOrder = 13;
        }
    }

    /// <summary>
    /// Per-frame driver. The startup check runs first, so popups ordered this frame can be shown in
    /// the same frame. The top bar, league UI and gacha and closet badges are refreshed next, then
    /// the popup queue is serviced and keys are handled.
    /// </summary>
    public void Update()
    {
        CheckStartUpPopupList();
        SetTopUI();
        SetLeagueUI();
        CheckGachaStatus();
        CheckClosetStatus();
 
        // Dispatches at most one popup per frame: only when nothing is displayed, the queue has
        // entries and popups are not being held.
        if ( POPUP_DEFINE.IsDisplayed() == false
            && POPUP_DEFINE.IsEmpty()       == false
            && waitUpdatePopups             == false)
        {
            int popupID = POPUP_DEFINE.GetNextPopup();
            Singleton<PopupManager>.Instance.Showpopup(popupID);            
        }
        else if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP__RANKING
            && POPUP_DEFINE.IsEmpty() == false)
        {
            //또는 랭킹 페이지로 들어가는 경우
            int nextPopup = POPUP_DEFINE.PeekPopup();
            if( nextPopup  == POPUP_DEFINE.POPUP__LEAGUE_PROMOTION)
            {
                nextPopup = POPUP_DEFINE.GetNextPopup();
                PopupSingleton<LeagueInformPopup>.Instance.ShowPopup((int)HEADER_TYPE.HEADER_TYPE__PROMOTION);
            }
            else if( nextPopup == POPUP_DEFINE.POPUP__LEAGUE_DEMOTION)
            {
                nextPopup = POPUP_DEFINE.GetNextPopup();
                PopupSingleton<LeagueInformPopup>.Instance.ShowPopup((int)HEADER_TYPE.HEADER_TYPE__DEMOTION);             
            }
        
        }

        // Debug key G logs the current popup state.
        if( Input.GetKeyDown(KeyCode.G))
        {
            Debug.LogError("now : " + POPUP_DEFINE.GetNowPopupState());
        }

//////////////////////////////////////////////////////////////////////////////////
// 팝업 뒤로가기 추가
/////////////////////////////////////////////////////////////////////////////////

        if (Input.GetKeyDown(KeyCode.Escape))
        {            
            // Escape is ignored while a network request is running.
            if(Singleton<NetworkManager>.Instance.isNetWorking)
            {
                return;
            }
            // Escape closes the popup on screen. With none open, it leaves the treasure map
            // through the same path as its button; on the normal map it opens the quit popup.
            if (POPUP_DEFINE.IsDisplayed())
            {
                int popupID = POPUP_DEFINE.GetNowPopupState();
                Singleton<PopupManager>.Instance.ClosePopup(popupID);                    
            }
            else
            {
                if (GameGlobalData.isTreasureMap)
                {
                    CilckTreasureBoxButton();
                }
                else
                {                    
                    PopupSingleton<QuitPopup>.Instance.ShowPopup();
                }
            }
        }

        // Debug keys A and S reset LocalDataManager's one-day FB and SP data.
        // ShowFBInducementPopup checks the FB one before offering the login popup again.
        if(Input.GetKeyDown(KeyCode.A))
        {
            Debug.Log("run!");
            Singleton<LocalDataManager>.Instance.InitOneDayFBData();
        }
        if(Input.GetKeyDown(KeyCode.S))
        {
            Debug.Log("run!");
            Singleton<LocalDataManager>.Instance.InitOneDaySPData();
        }
    }

    /// <summary>
    /// From game_level 16, queues the rising quest popup for each quest with no progress that has
    /// not been marked shown. Each qualifying quest is marked first, so it triggers at most once.
    /// Several qualifying quests give one entry through AddFirstShowPopupList, which drops
    /// duplicates, but one Add call each after startup ordering.
    /// </summary>
    public void CheckOneDayQuestPopup()
    {
        //기존 레벨업 퀘스트 안내 팝업
        if (Singleton<NetworkManager>.Instance.questInfoList != null)
        {
            for (int i = 0; i < Singleton<NetworkManager>.Instance.questInfoList.Count; i++)
            {
                if (Singleton<NetworkManager>.Instance.questInfoList[i].process_value == 0)
                {
                    if(Singleton<NetworkManager>.Instance.userInfo.game_level >= 16 )
                    { 
                        if (Singleton<LocalDataManager>.Instance.GetQuestShow(Singleton<NetworkManager>.Instance.questInfoList[i].qid) == 0)
                        {
                            Singleton<LocalDataManager>.Instance.SetQuestShow(Singleton<NetworkManager>.Instance.questInfoList[i].qid);
                            if (GameGlobalData.isCheckedGameStartUpPopup == false)
                            {
                                AddFirstShowPopupList(POPUP_DEFINE.POPUP__RISE_QUEST);
                            }
                            else
                            {
                                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__RISE_QUEST);
                            }                      
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Queues the rising quest popup when any quest has reached its goal, or when the extra goal
    /// count has reached 3.
    /// </summary>
    public void CheckCompleteQuestForLobby()
    {
        //완료했는데 보지 못한 퀘스트가 존재하는지 확인
        if( Singleton<NetworkManager>.Instance.questInfoList != null)
        {
            bool flag = false;
            for (int i = 0; i < Singleton<NetworkManager>.Instance.questInfoList.Count; i++)
            {
                // Integer division: with a goal of 5, progress 3 gives 0 and progress 5 or 7 gives
                // 1, so the test means progress at or above the goal.
                if( Singleton<NetworkManager>.Instance.questInfoList[i].process_value/Singleton<NetworkManager>.Instance.questInfoList[i].q_goal_num >= 1)
                {
                    flag = true;
                }

                // The extra-goal test sits inside the loop, so it only runs when the quest list
                // has at least one entry.
                if(Singleton<NetworkManager>.Instance.questExtraInfo != null  )
                {
                    if(Singleton<NetworkManager>.Instance.questExtraInfo.extraGoalProcess >= 3)
                    {
                        flag = true;
                    }
                }
            }

            // Routed like the other startup popups: collected for ordering before the startup
            // sequence, queued directly afterwards.
            if(flag)
            {
                if(GameGlobalData.isCheckedGameStartUpPopup == false)
                {
                    AddFirstShowPopupList(POPUP_DEFINE.POPUP__RISE_QUEST);
                }
                else
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__RISE_QUEST);
                }
            }
        }
    }

    /// <summary>
    /// Queues POPUP__REVIEW after a won level while online. NOT_REACH_LEVEL moves to
    /// NOT_WRITE_REVIEW on the exact review_first_level and queues once. In NOT_WRITE_REVIEW it
    /// queues when review_currentPlayCount reaches review_playcount, for example 10 plays against a
    /// threshold of 10. review_IsReqeust blocks a second request while it stays set.
    /// </summary>
    public void CheckReviewPopup()
    {
        // NowPlayLevel 0 means the lobby was not entered from a level.
        if(GameGlobalData.NowPlayLevel == 0) return;
        if(GameGlobalData.NowPlayLevelSuccess == false) return;

        if(Singleton<InternetReachabilityWatcher>.Instance.State != InternetReachabilityWatcher.eState.ONLINE)
            return;

        if(Singleton<LocalDataManager>.Instance.GetWriteReviewState() != GameConstant.REVIEW_STATE_WRITE_COMPLETE)
        {
            if(Singleton<LocalDataManager>.Instance.GetWriteReviewState() == GameConstant.REVIEW_STATE_NOT_REACH_LEVEL)
            {
                Debug.Log(string.Format("[TP_REVIEW] : GameLevel : {0} vs reviewFirstLevel {1}", Singleton<NetworkManager>.Instance.userInfo.game_level,GameGlobalData.review_first_level));
                // Exact match: a player who moves past review_first_level without passing here
                // never matches it again, which is why Start moves such players to
                // NOT_WRITE_REVIEW.
                if (Singleton<NetworkManager>.Instance.userInfo.game_level == GameGlobalData.review_first_level)
                {
                    Singleton<LocalDataManager>.Instance.SetWriteReviewState(GameConstant.REVIEW_STATE_NOT_WRITE_REVIEW);
                    GameGlobalData.review_IsReqeust = true;
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__REVIEW);
                }
            }
            else if(Singleton<LocalDataManager>.Instance.GetWriteReviewState() == GameConstant.REVIEW_STATE_NOT_WRITE_REVIEW)
            {
                Debug.Log("[TP_REVIEW] : GameGlobalData.review_IsReqeust : " + GameGlobalData.review_IsReqeust);
                if(GameGlobalData.review_IsReqeust == false)
                {
                    Debug.Log(string.Format("[TP_REVIEW] : review_currentPlayCount : {0} vs review_playcount {1}", (GameGlobalData.review_currentPlayCount),GameGlobalData.review_playcount));
                    if ( (GameGlobalData.review_currentPlayCount >= GameGlobalData.review_playcount) && GameGlobalData.NowPlayLevelSuccess )
                    {
                        GameGlobalData.review_IsReqeust = true;
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__REVIEW);
                    }
                }
            }
        }
    }

    

    /// <summary>
    /// Shows the cross-promotion button only when the feature flag is 1, the manager succeeded and
    /// a small icon exists. The icon is copied into crossIconImage before CheckCrossObj(true) runs,
    /// because that method hides the button when there is no texture.
    /// </summary>
    void InitCrossPromotion()
    {
        if(GameGlobalData.isShowCrossPromotion == 1)
        {
            if(Singleton<CrossPromotionManager>.Instance.isCrossPromotionSuceess)
            {
                if(Singleton<CrossPromotionManager>.Instance.CM_SmallIcon == null)
                {
                    CheckCrossObj(false);
                    return;
                }
                else
                {
                    crossIconImage.texture = Singleton<CrossPromotionManager>.Instance.CM_SmallIcon;
                }
                CheckCrossObj(true);
            }
            else
            {
                CheckCrossObj(false);
            }
        }
        else
        {
            CheckCrossObj(false);
        }
    }

    /// <summary>
    /// Starts the league checks for this lobby entry. Each early exit that skips the network sets
    /// isCompleteLeagueNetwork, so IsReadyForStartUpPopupSequence is not held back. The branches
    /// that send requests do not set that flag here. A treasure level returns without touching it.
    /// </summary>
    void InitLeague()
    {
        // A null ca_uid, or the values "off" and "none", mean there is no league account to check.
        if (Singleton<NetworkManager>.Instance.userInfo.ca_uid == null)
        {
            GameGlobalData.isCompleteLeagueNetwork = true;
            return;
        }
        if (Singleton<NetworkManager>.Instance.userInfo.ca_uid == "off" || Singleton<NetworkManager>.Instance.userInfo.ca_uid == "none")
        {
            GameGlobalData.isCompleteLeagueNetwork = true;
            return;
        }
        if(GameGlobalData.isTreauseLevel) return;

        // includeLeague false also counts as done for the startup sequence.
        if (Singleton<NetworkManager>.Instance.includeLeague)
        {            
            if(Singleton<NetworkManager>.Instance.leagueMemberList != null)
            {
                // RiseRankCheck runs only with a non-null, non-empty member list.
                if(Singleton<NetworkManager>.Instance.leagueMemberList.Count != 0)
                {
                    PopupSingleton<LeagueRankingPopup>.Instance.RiseRankCheck();
                }
            }
            

            // After a Facebook logout the cached ranking is stale. renewalRankData asks for a
            // fresh fetch, and the last-fetch time is cleared.
            if(Singleton<NetworkManager>.Instance.fbLogoutFlag)
            {
                Singleton<NetworkManager>.Instance.fbLogoutFlag = false;
                Singleton<NetworkManager>.Instance.renewalRankData = true;
                Singleton<NetworkManager>.Instance.getLeagueDataLastTime = 0;
            }
            if(Singleton<NetworkManager>.Instance.leagueEndTime != 0)
            {
                remainTime = Singleton<NetworkManager>.Instance.leagueEndTime - GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            }  
            // When offline, the league button is hidden and the league step counts as done.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Singleton<NetworkManager>.Instance.showLeagueIcon = false;
                Lobby.Instance.leagueButton.gameObject.SetActive(false);
                GameGlobalData.isCompleteLeagueNetwork = true;
            }
            else
            {
                // The league needs a level of at least 16 and at least leagueStartLevel: with
                // leagueStartLevel 10 the gate is 16, with 20 it is 20.
                if (Singleton<NetworkManager>.Instance.userInfo.game_level >= Mathf.Max(16, GameGlobalData.leagueStartLevel) )
                {                    
                    LeagueTimeAndTextShow();

                    // NowPlayLevel 0 means a fresh lobby entry rather than a return from a level.
                    // The checks below are tried in order, and only the first match runs.
                    if (GameGlobalData.NowPlayLevel == 0)
                    {
                        // 게임 실행 후에는 한차례만 체크
                        if (Singleton<LocalDataManager>.Instance.GetBeginnerEndLevel() != 0 
                            && Singleton<NetworkManager>.Instance.userInfo.league_type == 0
                            && Singleton<NetworkManager>.Instance.userInfo.game_level >= Singleton<LocalDataManager>.Instance.GetBeginnerEndLevel())
                        {
                            // The beginner league has ended. The stored beginner end level is
                            // deleted before the reward request.
                            PlayerPrefs.DeleteKey("BeginnerLeagueEndLevel");
                            Singleton<NetworkManager>.Instance.CheckLeagueReward();
                        }
                        else if (Singleton<NetworkManager>.Instance.leagueEndTime != 0 
                            && remainTime <= 0
                            && Singleton<NetworkManager>.Instance.userInfo.league_type > 0)
                        {
                            // League time is over for a ranked league, so the reward is requested.
                            Singleton<NetworkManager>.Instance.CheckLeagueReward();
                        }
                        else if( Singleton<LocalDataManager>.Instance.GetOneDayLeagueData() == 0)
                        {
                            // First entry of the day. The day flag is set before the join check,
                            // so the check is not repeated today.
                            Singleton<LocalDataManager>.Instance.SetOneDayLeagueData();
                            Singleton<NetworkManager>.Instance.CheckLeagueJoinableLogin();
                        }
                        else
                        {
                            Singleton<NetworkManager>.Instance.LeagueAvailableCheck();                            
                        }
                    }
                    else if (GameGlobalData.NowPlayLevel != Singleton<NetworkManager>.Instance.userInfo.game_level)
                    {
                        // Returning from a level other than game_level only rechecks availability.
                        Singleton<NetworkManager>.Instance.LeagueAvailableCheck();
                    }
                    else
                    {
                        // Returning from the current level without clearing it, in a ranked league
                        // whose time has run out. CheckingLeagueReward holds the level-end popup
                        // ordering while it is true.
                        if(Singleton<NetworkManager>.Instance.userInfo.league_type > 0 && remainTime <= 0 && GameGlobalData.isClearLevel == false)
                        {
                            GameGlobalData.CheckingLeagueReward = true;
                            Singleton<NetworkManager>.Instance.CheckLeagueReward();
                        }
                    }
                }
                else
                {
                    GameGlobalData.isCompleteLeagueNetwork = true;
                } 
            }
        }
        else
        {
            GameGlobalData.isCompleteLeagueNetwork = true;
        }
    }

    /// <summary>
    /// Unlock rule for the quest UI. Once the bunny quest popup has been shown, the UI stays
    /// unlocked. Otherwise game_level 6 with the level just cleared counts as reaching 7, so the
    /// threshold is above 5 when the level was cleared and above 6 when it was not.
    /// </summary>
    public bool IsQuestActive()
    {
        if(GameGlobalData.isShowBunnyQuest)
            return true;
        if( GameGlobalData.isClearLevel )
            return Singleton<NetworkManager>.Instance.userInfo.game_level > 5;
        else
            return Singleton<NetworkManager>.Instance.userInfo.game_level > 6;
    }

    /// <summary>
    /// Refreshes the quest button lock on every call, then runs the bunny quest check at most once
    /// per session. It queues the popup and reports RECEIVE when the quest list has a quest with
    /// q_goal 1 and the player is effectively at level 7. With no quest list, it only reports NOT
    /// RECEIVE at that level.
    /// </summary>
    public void ShowBunnyQuestPopup()
    {
        SetQuestButton(IsQuestActive());
        
        if (GameGlobalData.isShowBunnyQuest ) return;

        Debug.Log(string.Format("[Quest] : NetworkManager.Instance.questInfoList == {0}", Singleton<NetworkManager>.Instance.questInfoList));
        if (Singleton<NetworkManager>.Instance.questInfoList != null)
        {
            if (Singleton<NetworkManager>.Instance.questInfoList.Find(Item => Item.q_goal == 1) != null)
            {
                Debug.Log(string.Format("[Quest] : GameGlobalData.isClearLevel == {0}", GameGlobalData.isClearLevel));
                Debug.Log(string.Format("[Quest] : NetworkManager.Instance.userInfo.game_level == {0}", Singleton<NetworkManager>.Instance.userInfo.game_level));
                if(GameGlobalData.isClearLevel)
                {
                    if ( Singleton<NetworkManager>.Instance.userInfo.game_level == 6 ) //  버니 퀘스트 팝업
                    {                        
                        GameGlobalData.isShowBunnyQuest = true;
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__BUNNY_QUEST);
                        Singleton<FacebookManager>.Instance.SendAppEventBUNNYTUTO("RECEIVE");
                    }
                }
                else if ( Singleton<NetworkManager>.Instance.userInfo.game_level == 7 ) //  버니 퀘스트 팝업
                {                    
                    GameGlobalData.isShowBunnyQuest = true;
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__BUNNY_QUEST);
                    Singleton<FacebookManager>.Instance.SendAppEventBUNNYTUTO("RECEIVE");
                }
            }
            else
            {
                Debug.Log(string.Format("[Quest] : Item.q_goal != 1"));
            }
        }
        else
        {
            if(GameGlobalData.isClearLevel)
            {
                if ( Singleton<NetworkManager>.Instance.userInfo.game_level == 6 ) //  버니 퀘스트 팝업
                {                        
                    Singleton<FacebookManager>.Instance.SendAppEventBUNNYTUTO("NOT RECEIVE");
                }
            }
            else if ( Singleton<NetworkManager>.Instance.userInfo.game_level == 7 ) //  버니 퀘스트 팝업
            {
                Singleton<FacebookManager>.Instance.SendAppEventBUNNYTUTO("NOT RECEIVE");
            }
        }
    }

    /// <summary>
    /// Runs once for each set isShowSuccessLogin flag. It may queue, in this order: the level popup
    /// for the current level when that level is within GameMaxLevel; a popup ID saved before the
    /// login (-1 means none, and it is reset after use); and then the login success popup.
    /// </summary>
    private void ShowFacebookLoginSuccessPopup()
    {
        if (Singleton<NetworkManager>.Instance.isShowSuccessLogin)
        {
            Singleton<NetworkManager>.Instance.isShowSuccessLogin = false;

            if( GameGlobalData.isNeedShowGameLevel)
            {
                GameGlobalData.isNeedShowGameLevel = false;
                if( Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.GameMaxLevel)
                {
                    GameGlobalData.NowPlayLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LEVEL);
                }
            }   

            if(GameGlobalData.showPopup_after_FBLogin != -1)
            {
                POPUP_DEFINE.Add(GameGlobalData.showPopup_after_FBLogin);
                GameGlobalData.showPopup_after_FBLogin = -1;
            }
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__SUCCESS_LOGIN);     
        }
    }

    /// <summary>
    /// Numbers this app run's session within the day. The stored count plus one is used, except on
    /// a new day, where the count restarts at 1; a new day means days since registration differs
    /// from the stored last play day. Example: a stored count of 3 on the same day gives session 4,
    /// and on a new day gives 1. popupSession later gates the send-heart, Facebook and
    /// event-mission popups.
    /// </summary>
    private void InitPopupManagement()
    {
        // 이미 세션 만듬
        if(GameGlobalData.popupSessionChecked) { return; }

        // The flag is global, so later lobby visits in the same run keep the session number
        // computed here.
        GameGlobalData.popupSessionChecked = true;

        // 1-based term
        int daysFromReg = Singleton<LocalDataManager>.Instance.GetRegSinceAgo();
        int daysFromLastPlay = Singleton<LocalDataManager>.Instance.GetLastPlayDay();
        int todayLastSessionNumber = Singleton<LocalDataManager>.Instance.GetTodayLastSessionNumber() + 1;
        GameGlobalData.popupSession = todayLastSessionNumber;

        int daysGapLastPlay = 0;
        if (daysFromReg != daysFromLastPlay)
        {
            // New Session day
            Singleton<LocalDataManager>.Instance.SetLastPlayDay(daysFromReg);
            todayLastSessionNumber = 1;
            GameGlobalData.popupSession = todayLastSessionNumber;
        }                

        Singleton<LocalDataManager>.Instance.SetTodayLastSessionNumber(todayLastSessionNumber);
    }

    /// <summary>
    /// During the session-start popups, decrements one popup's remaining view count and saves the
    /// list. A name not in the list logs an error. A count already at 0 logs a warning and stays 0.
    /// </summary>
    public void DecreseViewCount(int popupName)
    {
        if (isSessionStartPopup == false)
        {
            return;
        }

        if (listPopupViewCount == null)
        {
            Debug.LogError("Popup view count is null");
            return;
        }
        PopupViewCount p = listPopupViewCount.list.Find(x => x.name == popupName);
        if(p==null)
        {
            Debug.LogError(string.Format("There is no PopupName {0} to decrese view count", popupName));
        }
        else
        { 
            if (p.count > 0)
            {
                p.count--;                
                Singleton<LocalDataManager>.Instance.SetPopupViewCountJson(JsonUtility.ToJson(listPopupViewCount));
                String json = JsonUtility.ToJson(listPopupViewCount);
            }
            else
            {
                Debug.LogWarning(string.Format("Popup name {0} is already viewed", popupName));
            }
        }
    }

    /// <summary>
    /// Counts, for each 15-level group up to GameMaxLevel, the levels with star point 3 (gold) and
    /// 4 (diamond). The group index is (gid - 1) / 15, so gid 15 is group 0 and gid 16 is group 1;
    /// with GameMaxLevel 100 there are (99 / 15) + 1 = 7 groups. Null entries and gids above
    /// GameMaxLevel are skipped, which keeps the index inside the arrays.
    /// </summary>
    private void StageProgress()
    {
        //스테이지 그룹
        int stageCount = (GameGlobalData.GameMaxLevel - 1) / 15 + 1;
        int userGroup = ((Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15) + 1;
        int[] gold = new int[stageCount];
        int[] diamond = new int[stageCount];

        //별점
        int count = GameDataManager.GameData.gameLevelRankingList.Count;
        for (int i = 0; i < count; i++)
        {
            GameRankList gameRank = GameDataManager.GameData.gameLevelRankingList[i];
            if (gameRank == null) continue;
            if (gameRank.gid > GameGlobalData.GameMaxLevel) continue;
            int group = (gameRank.gid - 1) / 15;

            int starP = Singleton<GameDataManager>.Instance.GetStarPoint(gameRank.gid);

            if (starP == 3)
            {
                gold[group]++;
            }
            else if (starP == 4)
            {
                diamond[group]++;
            }
        }
    }

    /// <summary>
    /// Waits for outstanding startup requests, then one more second. It stops auto-showing once the
    /// player is at max level or past autoLevelStartPopupLevel, where 0 means no cap. Otherwise it
    /// puts the level popup at index 0 of the queue, unless the popup is already queued or the
    /// treasure map is open.
    /// </summary>
    private IEnumerator showAutoLevelPopup()
    {
        while (waitForCompleteCount > 0) { yield return null; }

        yield return new WaitForSeconds(1.0f);

        if (GameGlobalData.autoLevelStartPopup)
        {
            if (GameUtils.IsUserReachedMaxLevel())
            {
                GameGlobalData.autoLevelStartPopup = false;
            }
            else if(GameGlobalData.autoLevelStartPopupLevel != 0 &&
                    Singleton<NetworkManager>.Instance.userInfo.game_level > GameGlobalData.autoLevelStartPopupLevel)
            {
                GameGlobalData.autoLevelStartPopup = false;
            }
            else
            {
                GameGlobalData.NowPlayLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
                if (POPUP_DEFINE.IsContain(POPUP_DEFINE.POPUP__LEVEL) == false && !GameGlobalData.isTreasureMap)
                {
                    POPUP_DEFINE.Insert(0, POPUP_DEFINE.POPUP__LEVEL);
                }
            }
        }
    }

    /// <summary>
    /// Reconciles three one-time flags between the local store and the server before later steps in
    /// Start read them.
    /// </summary>
    private void SyncLocalFlagData()
    {
        SyncFirstZeroLifeLocalData();
        SyncFirstFailLocalData();
        SyncWelrolinDailyTutorialLocalData();
    }

    /// <summary>
    /// Builds the lobby for this entry, and the order of steps matters. The popup session number is
    /// computed before the checks that read it, and managers are initialized before their buttons
    /// are used. The force-update popup is queued last, and LobbyStartComplete is set only after
    /// everything else has run.
    /// </summary>
    public void Start()
    {
        InitPopupManagement();
        // Starts a fresh collection of startup popup IDs for this lobby entry.
        ClearFirstShowPoupupList();
        // Starts any pending receipt restore; its completion handler decides where the restore
        // popup goes.
        CheckReceipts();

        Singleton<CrossPromotionManager>.Instance.CheckStudioCrossPromotion();

        SyncLocalFlagData();

        //COPPA & GDPR
        //들어왔을때 체크해주고 = 이상
        //최초 1번만 체크하면 됨
        Singleton<CoppaGDPRChecker>.Instance.SyncToServer();
        // Champ map data is fetched only for players past the last normal level.
        GetChampLeagueMapData();
        InitOptimoveTargeting();
        InitChampLeague();
        InitSTM();
        InitPiggyBank();
        InitEventMission();
        // Treasure time-out notifications are handled while the lobby exists; the handler is
        // removed on destroy through OnDestroyActions.
        Singleton<LifeManager>.Instance.OnTreasureFinished += OnTreasureTimeOver;
        OnDestroyActions += () =>
        {
            if(Singleton<LifeManager>.Instance != null)
            {
                Singleton<LifeManager>.Instance.OnTreasureFinished -= OnTreasureTimeOver;
            }            
        };
        Singleton<EventSaleManager>.Instance.StartUp();
        // Sets up the event-sale button after EventSaleManager.StartUp has run.
        CheckEventSale();

        CheckWelcomebackEvent();
        // Starts the welcome-back request, which keeps waitForCompleteCount raised until its
        // success callback.
        CheckWelcomeBackOver7Days();

        GameGlobalData.SetHardLevelLoaderType(HardLevelLoaderType.NONE);

        if(InitialLaunchFunnelManager.isFirstLobby)
        {
            // First-lobby funnel event, sent once per run because of the static flag.
            InitialLaunchFunnelManager.SendAppEvent("08. First Time Player Entered Lobby");
            InitialLaunchFunnelManager.isFirstLobby = false;
        }

        //2023.04.07 코스튬
        if(GameGlobalData.isSuccessCostumeNetwork == false)
        {
            // Costume info is requested on each lobby entry until one request has succeeded.
            Singleton<NetworkManager>.Instance.GetCostumeInfo();
        }

        // 2023.04.21 garch
        if (GameGlobalData.isClearLevel)
        {
            // Gacha status is fetched from gacha_start_level onward, counting a just-cleared level
            // as one higher. With gacha_start_level 20, game_level 19 qualifies if cleared and 20
            // otherwise. Below the threshold the gacha step is marked done, so it cannot hold up
            // the startup sequence.
            if (Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.gacha_start_level - 1)
            {
                if (GameGlobalData.isSuccessGachaNetwork == false)
                {
                    Singleton<NetworkManager>.Instance.GetGatchStatus();
                }
            }
            else
            {
                GameGlobalData.isCompleteGachaNetwork = true;
            }
        }
        else
        {
            if (Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.gacha_start_level)
            {
                if (GameGlobalData.isSuccessGachaNetwork == false)
                {
                    Singleton<NetworkManager>.Instance.GetGatchStatus();
                }
            }
            else
            {
                GameGlobalData.isCompleteGachaNetwork = true;
            }
        }

#region 원트라이
        InitOneClear();
#endregion 원트라이   

#region 공지
        InitNotice();
        CheckFanPage();

#endregion 공지

        // The quit and close interstitial flags are reset on each lobby entry.
        GameGlobalData.ShowQuitInterstitial = false;
        GameGlobalData.ShowCloseInterstitial = false;

        //AppsFlyerCheckcaUIDEvent
        if (Singleton<NetworkManager>.Instance.userInfo.game_level < 5)
        {
            // Players below level 5 send the OFFCAUID app event.
            Singleton<FacebookManager>.Instance.SendAppEventOFFCAUID();
        }

        GameGlobalData.crystalAccess = GameGlobalData.CrystalAccess.NONE;

        // update을 위한 체크
        if (GameGlobalData.updateExist && !GameGlobalData.updatePrepared)
        {
            // When an update is found but not yet prepared, only the version is checked again. The
            // force-update popup is queued at the end of Start once it is prepared.
            Singleton<NetworkManager>.Instance.SendCheckVersionOnly();
        }

        repeatStop = false;

        // Resets the league join state and all grade icons; SetLeagueUI turns on the right icon on
        // the next frame.
        GameGlobalData.leagueJoinComplete = false;
        BunnyAniObject.SetActive(false);
        leagueIconGradeObj[0].SetActive(false);
        leagueIconGradeObj[1].SetActive(false);
        leagueIconGradeObj[2].SetActive(false);
        leagueIconGradeObj[3].SetActive(false);

        InitCrossPromotion();        

        imgCoinAlpha.gameObject.SetActive(false);
        imgHeartAlpha.gameObject.SetActive(false);
        imgMedalAlpha.gameObject.SetActive(false);

        if(Singleton<LocalDataManager>.Instance.GetWriteReviewState() == GameConstant.REVIEW_STATE_NOT_REACH_LEVEL)
        {
            // A player already beyond review_first_level + 1, for example level 32 against a first
            // level of 30, can never hit the exact-level test in CheckReviewPopup, so the state
            // moves straight to NOT_WRITE_REVIEW.
            if( Singleton<NetworkManager>.Instance.userInfo.game_level > GameGlobalData.review_first_level + 1)
            {
                Singleton<LocalDataManager>.Instance.SetWriteReviewState(GameConstant.REVIEW_STATE_NOT_WRITE_REVIEW);
            }
        }

        // The league, one-clear and bunny quest checks run after the UI has been reset above.
        InitLeague();
        CheckOneClearOneDay();
        ShowBunnyQuestPopup();
        LoadingTextAni.SetActive(false);

        // Dev builds show the version label only with isCheat set; other builds show the cheat
        // icon only with isRealServerCheat set.
        if (Singleton<Version_TP>.Instance.isDevVersion)
        {
			// DevObject의 활성화 조건을 게임 수준에서 치팅 수준으로 변경
            if (GameGlobalData.isCheat)
            {
                devObject.SetActive(true);
            }
            else
            {
                devObject.SetActive(false);
            }
			
            devObject.GetComponent<Text>().text = "Dev Version : " + Singleton<NetworkManager>.Instance.mapVersionStr;
        }
        else
        {
            // 게임 수준에서 치팅 아이콘 활성화 하는걸 치팅 수준에서 치팅 아이콘 보이게 변경
            if (GameGlobalData.isRealServerCheat)
            {
                CheatGameObj.SetActive(true);
            }
            else
            {
                CheatGameObj.SetActive(false);
            }
        }

        LoadingBlocker.SetActive(false);
        // Lobby input is limited to a single touch.
        Input.multiTouchEnabled = false; //멀티터치 제한

        // Fills the top bar once before the first Update frame.
        SetTopUI();

        // 보물섬은 제외
        if(  GameGlobalData.popupSession >= 2 &&
            GameGlobalData.popupSession % 2 == 0 &&
            GameGlobalData.NowPlayLevel == 0 &&
            !GameGlobalData.isTreasureMap &&
            Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.send_life_level )
        {
            ShowSendHeartPopup();
        }
        //first facebook login inducement        
        ShowFBInducementPopup();
        // Retention analytics events by days since registration. Day 0 is sent only before the
        // first app event, days 1 and 2 always, plus a login event for Facebook users in their
        // first four days.
        if (!Singleton<FacebookManager>.Instance.isFirstAppEvent && Singleton<NetworkManager>.Instance.userInfo.reg_since_ago == 0)
        {
            Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent("ca_retention_d0");
        }
        if (Singleton<NetworkManager>.Instance.userInfo.reg_since_ago == 1)
        {
            Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent("ca_retention_d1");
        }

        if (Singleton<NetworkManager>.Instance.userInfo.reg_since_ago == 2)
        {
            Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent("ca_retention_d2");
        }

        if (Singleton<FacebookManager>.Instance.isFBLogin && Singleton<NetworkManager>.Instance.userInfo.reg_since_ago < 4)
        {
            Singleton<FacebookManager>.Instance.AppsFlyerRetentionEvent("af_login");
        }

        // The quest badge, POPUP__REVIEW and login-success checks run after the league and quest
        // state above is settled.
        Set3QuestsComplete();
        CheckReviewPopup();

        ShowFacebookLoginSuccessPopup();

        //보물섬
        map.Initialize();
        // A treasure time-out that happened while away cancels treasure mode and resets treasure
        // progress before the map is chosen.
        if(GameGlobalData.needToTreasureTimeOver)
        {
            GameGlobalData.isTreauseLevel = false;
            ResetTreasureInfoAfterTimeOver();
        }

        // The treasure branch sets the same lights, stage, UI and music as entering the map by
        // button, and also shows the treasure map root. The normal branch does the reverse.
        if( GameGlobalData.isTreauseLevel == true)
        {
            AppEventInfo.timeSpent.SetWhere(TimeSpent.WHERE.Lobby);
            GameGlobalData.isTreasureMap = true;
            ActiveTreasureMap(true);

            LightEffet.SetActive(false);
            TreasureLightEffet.SetActive(true);
            Singleton<TreasureboxManager>.Instance.SetTreasureStage();
            SetUITreasure(true);

            AudioManager.PlayBGM(SoundCommon.LOBBY_BGM_TREASURE,true);
        }
        else
        {
            // 보물섬 정보 받아오기
            if(Singleton<NetworkManager>.Instance.tBoxRemainTime <=0 )
            {
                Singleton<NetworkManager>.Instance.RequestTreasureInfo();
            }

            AppEventInfo.timeSpent.SetWhere(TimeSpent.WHERE.Lobby);
            GameGlobalData.isTreasureMap = false;

            if( GameGlobalData.lobbyBGMIDX == 0)
            {
                AudioManager.PlayBGM(SoundCommon.LOBBY_BGM, true);
            }
            else
            {
                AudioManager.PlayBGM(SoundCommon.LOBBY_BGM_2, true);
            }

            ActiveTreasureMap(false);

            LightEffet.SetActive(true);
            TreasureLightEffet.SetActive(false);
            SetUITreasure(false);
            // Quest completion is checked here only when the lobby was not entered just after
            // clearing a level.
            if(GameGlobalData.isClearLevel == false)
            {
                CheckCompleteQuestForLobby();
            }
        }

        // Treasure button visibility is refreshed after the treasure state has been settled above.
        CheckTresureButton();

        

        // Targeting popup once the play count threshold is reached. The count is reset so the
        // popup does not fire again on the next check.
        if (Singleton<MetaContentsManager>.Instance.optimoveManager.IsPlayCountReachToShowPopup())
        {
            Singleton<MetaContentsManager>.Instance.optimoveManager.ResetPlayCount();
            if (GameGlobalData.isCheckedGameStartUpPopup == false)
            {
                AddFirstShowPopupList(POPUP_DEFINE.POPUP__OPTIMOVE_TARGETING_LOBBY);
            }
            else
            {
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__OPTIMOVE_TARGETING_LOBBY);
            }
        }

        if( Singleton<EventSaleManager>.Instance.IsEventOn())
        {
            // While an event sale runs, a finished purchase set with a pending reward shows the
            // completion popup straight away, without the queue. Otherwise the starter pack is
            // offered once per session, and after that whenever the play count reaches its
            // threshold.
            if(Singleton<EventSaleManager>.Instance.IsPurchasedAll() && Singleton<EventSaleManager>.Instance.NeedToReward())
            {
                PopupSingleton<EventSaleCompletePopup>.Instance.ShowPopup();
            }
            //이벤트 스타터팩 팝업 - 세션 당 1번
            else if(!Singleton<EventSaleManager>.Instance.isShowThisSession)
            {
                Singleton<EventSaleManager>.Instance.isShowThisSession = true;
                if (GameGlobalData.isCheckedGameStartUpPopup == false)
                {
                    AddFirstShowPopupList(POPUP_DEFINE.POPUP__EVENT_SALE_STRATERPACK);
                }
                else
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__EVENT_SALE_STRATERPACK);
                }
            }
            else if (Singleton<EventSaleManager>.Instance.IsPlayCountReachToShowPopup())
            {
                Singleton<EventSaleManager>.Instance.ResetPlayCount();
                if (GameGlobalData.isCheckedGameStartUpPopup == false)
                {
                    AddFirstShowPopupList(POPUP_DEFINE.POPUP__EVENT_SALE_STRATERPACK);
                }
                else
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__EVENT_SALE_STRATERPACK);
                }
            }
        }
        else
        {
            // Without an event sale, the regular starter-pack check runs instead.
            ShowStarterPackPopup();
        }

        //Must be fall last order
        if (!GameGlobalData.updateUserCanceled && GameGlobalData.updateExist && GameGlobalData.updatePrepared)
        {
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__FORCE_UPDATE);
        }

        // The challenge button starts hidden.
        goChallengeButton.SetActive(false);

        CheckNotice();

        // b2g1Manager may be null, in which case nothing is restored.
        if( Singleton<MetaContentsManager>.Instance.b2g1Manager != null &&
            Singleton<MetaContentsManager>.Instance.b2g1Manager.RestoreNeed())
        {
            Singleton<MetaContentsManager>.Instance.b2g1Manager.Restore();
        }

        if(Singleton<LocalPushManager>.Instance.IsHasClickedPushInfo())
        {
            Singleton<LocalPushManager>.Instance.SendClickedPushAppEvent();
        }

        // Releases any level-end sequence waiting in WaitForLobbyStartComplete.
        LobbyStartComplete = true;
    }

    
    /// <summary>
    /// Refreshes the treasure button. The effective level adds one after a cleared level: with
    /// treasure_start_level 25, game_level 24 cleared gives 25, so the button is unlocked. The
    /// button is hidden once the timer is at or below zero, or once game_level_tbox is beyond
    /// TREASURE_LAST_LEVEL.
    /// </summary>
    private void CheckTresureButton()
    {
        int PlayerLv = Singleton<NetworkManager>.Instance.userInfo.game_level;
        if (GameGlobalData.isClearLevel)
            PlayerLv += 1;

        bool isLocked       = PlayerLv < GameGlobalData.treasure_start_level;
        bool wasCleared     = Singleton<NetworkManager>.Instance.tBoxRemainTime <= 0;
        bool isNoMoreLevel  = Singleton<NetworkManager>.Instance.userInfo.game_level_tbox > GameConstant.TREASURE_LAST_LEVEL;
        if ( wasCleared || isNoMoreLevel)
        {
            TreasureButtonObject.SetActive(false);
        }        
        else
        {
            TreasureButtonObject.SetActive(true);
            SetTreasureButtonLock(isLocked);
        }


    }
    /// <summary>
    /// Offers the one-clear info popup once per day while the event is available and the device is
    /// online. The day flag is set before the max-level test, so a max-level player uses up the day
    /// without seeing the popup.
    /// </summary>
    private void CheckOneClearOneDay()
    {
        if ( GameGlobalData.oneClearInfo.IsAvailable )
        {
            if(Application.internetReachability == NetworkReachability.NotReachable)
                return;

            if (Singleton<LocalDataManager>.Instance.GetOneDayOneClearShowFlag() == 0)
            {
                Singleton<LocalDataManager>.Instance.SetOneDayOneClearShowFlag();
                if(GameUtils.IsUserReachedMaxLevel() == false)
                {
                    if (GameGlobalData.isCheckedGameStartUpPopup == false)
                    {
                        AddFirstShowPopupList(POPUP_DEFINE.POPUP__ONE_CLEAR_INFO);
                    }
                    else
                    {
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__ONE_CLEAR_INFO);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Offers the treasure open-chance popup once per day when the treasure island is unlocked and
    /// unfinished, has time left, is not already open, and the device is online. The effective
    /// level counts a just-cleared level. Every path ends by decrementing waitForCompleteCount,
    /// even when no popup is queued.
    /// </summary>
    public void CheckTbox()
    {
        CheckOneClearOneDay();
        //보물섬 열렸는지 & 완료했는지
        int PlayerLv = Singleton<NetworkManager>.Instance.userInfo.game_level;
        if (GameGlobalData.isClearLevel)
            PlayerLv += 1;

        if (PlayerLv >= GameGlobalData.treasure_start_level && 
            Singleton<NetworkManager>.Instance.userInfo.game_level_tbox <= GameConstant.TREASURE_LAST_LEVEL &&
            Singleton<NetworkManager>.Instance.tBoxRemainTime > 0 && 
            TreasureMapObject.activeSelf == false 
            && Application.internetReachability != NetworkReachability.NotReachable) //도달했는데 완료가 안한 경우 
        {

            if( Singleton<LocalDataManager>.Instance.GetOneDayTreasureOpenData() == 0)
            {
                Singleton<LocalDataManager>.Instance.SetOneDayTreasureOpenData();
                if (GameGlobalData.isCheckedGameStartUpPopup == false)
                {
                    AddFirstShowPopupList(POPUP_DEFINE.POPUP__TREASURE_OREN_CHANCE_POPUP);
                }
                else
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__TREASURE_OREN_CHANCE_POPUP);
                }
            }
        }

        waitForCompleteCount--;
    }

    /// <summary>
    /// Coin sale indicator and alert. The indicator shows whenever sale time remains. The alert is
    /// queued once per session from sale_popup_enable_level, or one level earlier when the level
    /// was just cleared, and not when that alert is already the current popup.
    /// </summary>
    public void CheckCoinSaleForLobby()
    {
        SaleTimeObj.SetActive(false);
        if( Singleton<NetworkManager>.Instance.coinSaleInfo != null 
          && Singleton<NetworkManager>.Instance.coinSaleInfo.remain_time > 0)
        {
            SaleTimeObj.SetActive(true);
            if(GameGlobalData.isClearLevel)
            {
                if(GameGlobalData.isShowCoinSaleInfo == false
                    && Singleton<NetworkManager>.Instance.userInfo.game_level
                        >= GameGlobalData.sale_popup_enable_level -1)
                {
                    GameGlobalData.isShowCoinSaleInfo = true;
                    if(POPUP_DEFINE.GetNowPopupState() != POPUP_DEFINE.POPUP__LOBBY_COINSALE_ALERT)
                    {
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LOBBY_COINSALE_ALERT);
                    }
                }
            }
            else
            {
                if(GameGlobalData.isShowCoinSaleInfo == false
                    && Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.sale_popup_enable_level)
                {
                    GameGlobalData.isShowCoinSaleInfo = true;
                    if(POPUP_DEFINE.GetNowPopupState() != POPUP_DEFINE.POPUP__LOBBY_COINSALE_ALERT)
                    {
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LOBBY_COINSALE_ALERT);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Polls once per frame, checking only after the first yield, and clears isSessionStartPopup
    /// when the queue is empty.
    /// </summary>
    private IEnumerator WaitForAllPopupClose()
    {
        while (true)
        {
            yield return null;
            if (POPUP_DEFINE.IsEmpty())
            {
                break;
            }
        }
        isSessionStartPopup = false;
    }

    /// <summary>
    /// Only players logged in with Facebook, and outside treasure levels, get the send-heart popup.
    /// </summary>
    private void ShowSendHeartPopup()
    {
        if (Singleton<FacebookManager>.Instance.isFBLogin 
            && !GameGlobalData.isTreauseLevel) //페이스북 연결일 때만 추가
        {
            if (GameGlobalData.isCheckedGameStartUpPopup == false)
            {
                AddFirstShowPopupList(POPUP_DEFINE.POPUP__SEND_HEART_ALERT);
            }
            else
            {
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__SEND_HEART_ALERT);
            }
        }
    }

    /// <summary>
    /// On a fresh lobby entry outside treasure levels, attaches an analytics payload to
    /// StarterPackPopup, then asks NetworkManager to run the one-day starter pack check.
    /// </summary>
    private void ShowStarterPackPopup()
    {        
        if (GameGlobalData.NowPlayLevel == 0 
            && !GameGlobalData.isTreauseLevel ) 
        {
            Dictionary<string, object> payload = new Dictionary<string, object>()
            {
                {"FROM_WHERE", "Lobby Startup"},
                {"PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level},
                {"CURRENT_COINS", Singleton<NetworkManager>.Instance.userInfo.coin},
                {"CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life},                
            };
            PopupSingleton<StarterPackPopup>.Instance.setAppEventPayload(payload);
            //1day 정기구매별 노출 변경
            Singleton<NetworkManager>.Instance.CheckOneDayStarterPack();            
        }


    }

    /// <summary>
    /// Offers Facebook login once per day, in the second session of the day, from game_level 8, to
    /// players over 13 who are not logged in and have not just logged out. The day flag is set
    /// before queuing, and FBLoginAppEventString records where the offer came from.
    /// </summary>
    private void ShowFBInducementPopup()
    {
        if(GameGlobalData.isTreauseLevel == true) return;
        if(Singleton<CoppaGDPRChecker>.Instance.IsOver13 == false) return;

        if (Singleton<FacebookManager>.Instance.isFBLogin == false
            && GameGlobalData.popupSession == 2
            && Singleton<LocalDataManager>.Instance.GetOneDayFBData() == 0
            && Singleton<NetworkManager>.Instance.userInfo.game_level > 7
            && GameGlobalData.isClickLogout == false
            )
        {
            Singleton<LocalDataManager>.Instance.SetOneDayFBData();
            GameGlobalData.FBLoginAppEventString = "After_First";
            if (GameGlobalData.isCheckedGameStartUpPopup == false)
            {
                AddFirstShowPopupList(POPUP_DEFINE.POPUP__FACEBOOK_CONNECTION);
            }
            else
            {
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__FACEBOOK_CONNECTION);
            }
        }
    }

    /// <summary>
    /// Quest badge: starts hidden, then turns on when the extra goal count is at least 3, any quest
    /// has reached its goal, or any quest with no progress is not yet in showedQuestList. Each case
    /// defers to IsQuestActive, so the badge stays hidden while the quest button is locked.
    /// </summary>
    public void Set3QuestsComplete()
    {
        Complete3QuestsAnimationObj.SetActive(false);
        if( Singleton<NetworkManager>.Instance.questExtraInfo != null )
        {
            if( Singleton<NetworkManager>.Instance.questExtraInfo.extraGoalProcess >= 3)
            {
                Complete3QuestsAnimationObj.SetActive(IsQuestActive());
            }
        }
       
        if (Singleton<NetworkManager>.Instance.questInfoList != null)
        {
            if (Singleton<NetworkManager>.Instance.questInfoList.Count > 0)
            {
                bool isShowedFlag = false;
                for (int i = 0; i < Singleton<NetworkManager>.Instance.questInfoList.Count; i++)
                {
                    // showedQuestList holds qids as strings, so the qid is converted before the
                    // lookup.
                    if( Singleton<NetworkManager>.Instance.questInfoList[i].process_value == 0
                    && GameGlobalData.showedQuestList.IndexOf(Singleton<NetworkManager>.Instance.questInfoList[i].qid.ToString()) == -1)
                    {
                        isShowedFlag = true;
                    }
                    if( Singleton<NetworkManager>.Instance.questInfoList[i].process_value >= Singleton<NetworkManager>.Instance.questInfoList[i].q_goal_num )
                    {
                        Complete3QuestsAnimationObj.SetActive(IsQuestActive());
                    }
                }
                if(isShowedFlag)
                {
                    Complete3QuestsAnimationObj.SetActive(IsQuestActive());
                }
            }
        }
    }

    public void BunnyAniMation()
    {
        // Started by name, so it can also be stopped by name with StopCoroutine.
        StartCoroutine("BunnyAniStart");
    }

    IEnumerator BunnyAniStart()
    {
        BunnyAniObject.SetActive(true);        
        
        AudioManager.PlayEffect(SoundCommon.BUNNY_QUEST);
        
        yield return new WaitForSeconds(5.0f);

        BunnyAniObject.SetActive(false);
    }

	public void UpdateCoinUI()
	{
        if(Singleton<NetworkManager>.Instance.userInfo != null)
        {
            textCoin.text = Singleton<NetworkManager>.Instance.userInfo.coin.ToString();
        }
	}

    /// <summary>
    /// Top bar refresh, called every frame from Update and once from Start; it does nothing outside
    /// the lobby scene. Objects are toggled only when their state differs. The treasure countdown
    /// is formatted every frame, whether or not its button is visible.
    /// </summary>
    public void SetTopUI()
    {
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            if(Singleton<LifeManager>.Instance.isFreeLife == 1)
            {
                if(infiniteLifeObj.activeSelf == false)
                {
                    infiniteLifeObj.SetActive(true);
                }
                if(textLifeCount.gameObject.activeSelf == true)
                {
                    textLifeCount.gameObject.SetActive(false);
                }
            }
            else
            {
                if(infiniteLifeObj.activeSelf == true)
                {
                    infiniteLifeObj.SetActive(false);
                }
                if(textLifeCount.gameObject.activeSelf == false)
                {
                    textLifeCount.gameObject.SetActive(true);
                }
                textLifeCount.text = Singleton<LifeManager>.Instance.life.ToString();
            }

            Singleton<LocaleManager>.Instance.UpdateFont(textLifeTime_FULL);
            //시간 출력
            if (Singleton<LifeManager>.Instance.IsLifeFull() )
            {
                textLifeTime.gameObject.SetActive(false);
                textLifeTime_FULL.gameObject.SetActive(true);
                textLifeTime_FULL.text = Singleton<LifeManager>.Instance.RefreshLifeTime();
            }
            else
            {
                textLifeTime.gameObject.SetActive(true);
                textLifeTime_FULL.gameObject.SetActive(false);
                textLifeTime.text = Singleton<LifeManager>.Instance.RefreshLifeTime();
            }


            //graphic
            if(Singleton<NetworkManager>.Instance.userInfo != null)
            {
                UpdateCoinUI();
                textHonor.text = Singleton<NetworkManager>.Instance.userInfo.league_honor_point.ToString();
            }
            UpdateMessageCount();
            //세일 남은시간 세팅
            if(SaleTimeObj.activeSelf)
            {
                RemainSaleTimeCal(Singleton<NetworkManager>.Instance.coinSaleInfo.remain_time);
            }
            //보물섬 남은시간 세팅 - 상시 업데이트가 필요해서 위치 바꿈
            RemainTBoxTimeCal(Singleton<NetworkManager>.Instance.tBoxRemainTime);

            //메달 버프
            if(Singleton<LifeManager>.Instance.isMedalBuff == 1)
            {
                if(medalBuffObj.activeSelf == false)
                {
                    medalBuffObj.SetActive(true);
                }
                medalBufftimeText.text = Singleton<LifeManager>.Instance.RefreshMedalTime();
            }
            else
            {
                if(medalBuffObj.activeSelf)
                {
                    medalBuffObj.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Reads the privacy acceptance flag; an absent key counts as 0, which means not accepted.
    /// </summary>
    public bool IsAcceptedGDPR()
    {
        return PlayerPrefs.GetInt(CoppaGDPRChecker.SavePPKey, 0) == 1;
    }

    public void SaveAceptedPP()
    {
        PlayerPrefs.SetInt(CoppaGDPRChecker.SavePPKey, 1);
    }

    /// <summary>
    /// Rule for the mail badge: it is visible when isShowMesaage is false and either the privacy
    /// terms are not accepted yet, or the message list is non-empty and the player is logged in
    /// with Facebook. It is hidden in every other case, including a null message list.
    /// </summary>
    public void UpdateMessageCount()
    {
        if(IsAcceptedGDPR() == false)
        {
            if(messageCountObject.activeSelf == false)
            {
                if (GameGlobalData.isShowMesaage == false)
                {
                    messageCountObject.SetActive(true);
                }
                else
                {
                    messageCountObject.SetActive(false);
                }
            }
            else
            {
                if (GameGlobalData.isShowMesaage == true)
                {
                    messageCountObject.SetActive(false);
                }
            }
        }
        else if( Singleton<NetworkManager>.Instance.messageList != null )
        {
            if (Singleton<NetworkManager>.Instance.messageList.Count == 0)
            {
                if (messageCountObject.activeSelf == true)
                {
                    messageCountObject.SetActive(false);
                }
            }
            else
            {
                if(messageCountObject.activeSelf == false)
                {
                    if (GameGlobalData.isShowMesaage == false)
                    {
                        messageCountObject.SetActive(true);
                    }
                    else
                    {
                        messageCountObject.SetActive(false);
                    }
                }
                else
                {
                    if (GameGlobalData.isShowMesaage == true)
                    {
                        messageCountObject.SetActive(false);
                    }
                }
                
                //로그아웃 했다면 우체국은 Active상태가 아니지만 
                //로그인 여부를 True, UpdateMessageCount함수를 타며 랭커체크 숫자가 돌아가는 에러가 있어서 강제로 비활성화.
                if( Singleton<FacebookManager>.Instance.isFBLogin == false )
                {
                    if(messageCountObject.activeSelf)
                    {
                        messageCountObject.SetActive(false);
                    }
                }       
            }
        }
        else
        {
            if (messageCountObject.activeSelf == true)
            {
                messageCountObject.SetActive(false);
            }
        }
    }


    /// <summary>
    /// Per-frame league UI. For players with a league type other than 0 it updates the countdown,
    /// and on the first frame the time is over it switches to the contest-over display once. It
    /// flags the ranking for refresh after league_rank_refresh_time seconds, highlights the
    /// player's row while ranking is open, and sets the league icon and grade.
    /// </summary>
    public void SetLeagueUI()
    {
//리그 시간
        if (Singleton<NetworkManager>.Instance.includeLeague && Singleton<NetworkManager>.Instance.userInfo.league_type != 0)
        {
            if(Singleton<NetworkManager>.Instance.leagueEndTime != 0)
            {
                remainTime = Singleton<NetworkManager>.Instance.leagueEndTime - GameUtils.ConvertToTimestamp(DateTime.UtcNow);
            }
            if(remainTime > 0)
            {
                RemainLeagueTimeCal(remainTime);
            }
            else if(remainTime <= 0 && Singleton<NetworkManager>.Instance.userInfo.league_type != -1 && !repeatStop)
            {
                // repeatStop makes this branch run once; LeagueTimeAndTextShow then consumes
                // contestOverFlag.
                repeatStop = true;
                contestOverFlag = true;
                LeagueTimeAndTextShow();
            }
            // Refresh timer example: with league_rank_refresh_time 300 and a last fetch at 1000, a
            // timestamp of 1300 gives 300. That sets renewalRankData and zeroes the last-fetch
            // time, so the timer is not checked again until the next fetch.
            if(Singleton<NetworkManager>.Instance.getLeagueDataLastTime != 0)
            {
                int time = GameUtils.ConvertToTimestamp(DateTime.UtcNow) - Singleton<NetworkManager>.Instance.getLeagueDataLastTime;
                if(!Singleton<NetworkManager>.Instance.renewalRankData)
                {
                    if(time >= GameGlobalData.league_rank_refresh_time)
                    {
                        Singleton<NetworkManager>.Instance.renewalRankData = true;
                        Singleton<NetworkManager>.Instance.getLeagueDataLastTime = 0;
                    }
                }
            }
        }
        if( POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP__RANKING )
        {
            PopupSingleton<LeagueRankingPopup>.Instance.UserRankHighlight();
        }
//리그  아이콘
        if ( Singleton<NetworkManager>.Instance.showLeagueIcon 
            && Singleton<NetworkManager>.Instance.userInfo.game_level >= Mathf.Max(16,GameGlobalData.leagueStartLevel) )                 
        {
            // The icon shows with rank and grade once the league icon is allowed and game_level
            // passes the same gate InitLeague uses.
            leagueButton.gameObject.SetActive(true);

            if(leagueRankingText.gameObject.activeSelf == false)
            {
                leagueRankingText.gameObject.SetActive(true);
            }
            leagueRankingText.text = "# " + Singleton<NetworkManager>.Instance.userInfo.leagueRank.ToString();

            SetLeagueButton(true);

            // league_type 1 to 4 each select one grade icon; any other value, including 0 and -1,
            // shows none.
            if(Singleton<NetworkManager>.Instance.userInfo.league_type == 1)
            {
                leagueIconGradeObj[0].SetActive(true);
                leagueIconGradeObj[1].SetActive(false);
                leagueIconGradeObj[2].SetActive(false);
                leagueIconGradeObj[3].SetActive(false);
            }
            else if(Singleton<NetworkManager>.Instance.userInfo.league_type == 2)
            {
                leagueIconGradeObj[0].SetActive(false);
                leagueIconGradeObj[1].SetActive(true);
                leagueIconGradeObj[2].SetActive(false);
                leagueIconGradeObj[3].SetActive(false);
            }
            else if(Singleton<NetworkManager>.Instance.userInfo.league_type == 3)
            {
                leagueIconGradeObj[0].SetActive(false);
                leagueIconGradeObj[1].SetActive(false);
                leagueIconGradeObj[2].SetActive(true);
                leagueIconGradeObj[3].SetActive(false);
            }
            else if(Singleton<NetworkManager>.Instance.userInfo.league_type == 4)
            {
                leagueIconGradeObj[0].SetActive(false);
                leagueIconGradeObj[1].SetActive(false);
                leagueIconGradeObj[2].SetActive(false);
                leagueIconGradeObj[3].SetActive(true);
            }
            else
            {
                leagueIconGradeObj[0].SetActive(false);
                leagueIconGradeObj[1].SetActive(false);
                leagueIconGradeObj[2].SetActive(false);
                leagueIconGradeObj[3].SetActive(false);
            }
        }
        else
        {
            // Otherwise the button is hidden, except on the normal map below leagueStartLevel,
            // where it shows in its locked state.
            leagueButton.gameObject.SetActive(false);            
            if( GameGlobalData.isTreasureMap == false &&
                 Singleton<NetworkManager>.Instance.userInfo.game_level < GameGlobalData.leagueStartLevel )
            {
                leagueButton.gameObject.SetActive(true);            
                SetLeagueButton(false);
            }

        }
    }

    /// <summary>
    /// Test helper: starts the given level by loading the GamePlay scene directly, with no level
    /// popup.
    /// </summary>
    public void testLevel( int idx)
    {
        GameGlobalData.NowPlayLevel = idx;
        SceneManager.LoadScene("GamePlay");
    }

    /// <summary>
    /// Formats seconds as HH:MM:SS, or as "ND HH:MM:SS" from 24 hours. 3725 gives 01:02:05, and
    /// 90061 gives 25 hours, so 1D 01:01:01. Each part is padded to two digits; days are not
    /// padded.
    /// </summary>
    public void RemainLeagueTimeCal(int time)
    {
        int RemainSec = time % 60;
        string strRemainSec = RemainSec.ToString();

        if (strRemainSec.Length == 1)
        {
            strRemainSec = "0" + strRemainSec;
        }

        time = time / 60;

        int RemainMin = time % 60;
        string strRemainMin = RemainMin.ToString();

        if (strRemainMin.Length == 1)
        {
            strRemainMin = "0" + strRemainMin;
        }

        time = time / 60;

        if (time < 24) //한 시간이라도 안넘어갔을 경우 정렬 (무시기능 발동)
        {
            string strRemainHour = time.ToString();
            if (strRemainHour.Length == 1)
            {
                strRemainHour = "0" + strRemainHour;
            }
            timeText.text = strRemainHour + ":" + strRemainMin + ":" + strRemainSec;
        }
        else
        {
            int remainHour = time % 24;
            string strRemainHour = remainHour.ToString();
            if (strRemainHour.Length == 1)
            {
                strRemainHour = "0" + strRemainHour;
            }
            time = time / 24;
            string strRemainDAY = time.ToString() + "D ";
            timeText.text = strRemainDAY + strRemainHour + ":" + strRemainMin + ":" + strRemainSec;
        }
    }

    /// <summary>
    /// Same format as RemainLeagueTimeCal, but days start at 100 hours. 99 hours stays 99:MM:SS,
    /// while 360000 seconds (100 hours) becomes 4D 04:00:00.
    /// </summary>
    public void RemainSaleTimeCal(int time)
    {
        int RemainSec = time % 60;
        string strRemainSec = RemainSec.ToString();

        if (strRemainSec.Length == 1)
        {
            strRemainSec = "0" + strRemainSec;
        }

        time = time / 60;

        int RemainMin = time % 60;
        string strRemainMin = RemainMin.ToString();

        if (strRemainMin.Length == 1)
        {
            strRemainMin = "0" + strRemainMin;
        }

        time = time / 60;

        if (time < 100) //한 100시간 안넘어갔을 경우 정렬 (무시기능 발동)
        {
            string str = time.ToString();
            if (str.Length == 1)
            {
                str = "0" + str;
            }
            SaleTimeText.text = str + ":" + strRemainMin + ":" + strRemainSec;
        }
        else
        {
            int remainHour = time % 24;
            string strRemainHour = remainHour.ToString();
            if (strRemainHour.Length == 1)
            {
                strRemainHour = "0" + strRemainHour;
            }
            time = time / 24;
            string strRemainDAY = time.ToString() + "D ";
            SaleTimeText.text = strRemainDAY + strRemainHour + ":" + strRemainMin + ":" + strRemainSec;
        }
    }

    /// <summary>
    /// Same format as RemainLeagueTimeCal, written to both treasure countdowns and to
    /// TreasureOpenPopup when it has a time text. Players below treasure_start_level get empty
    /// countdowns. That test uses game_level without the cleared-level adjustment
    /// CheckTresureButton applies.
    /// </summary>
    public void RemainTBoxTimeCal(int time)
    {
        int RemainSec = time % 60;
        string strRemainSec = RemainSec.ToString();

        if (strRemainSec.Length == 1)
        {
            strRemainSec = "0" + strRemainSec;
        }

        time = time / 60;

        int RemainMin = time % 60;
        string strRemainMin = RemainMin.ToString();

        if (strRemainMin.Length == 1)
        {
            strRemainMin = "0" + strRemainMin;
        }

        time = time / 60;

        if (time < 24) //한 시간이라도 안넘어갔을 경우 정렬 (무시기능 발동)
        {
            string strRemainHour = time.ToString();
            if (strRemainHour.Length == 1)
            {
                strRemainHour = "0" + strRemainHour;
            }
            TboxTimeText.text = strRemainHour + ":" + strRemainMin + ":" + strRemainSec;
            TboxUITimeText.text = strRemainHour + ":" + strRemainMin + ":" + strRemainSec;
            if(PopupSingleton<TreasureOpenPopup>.Instance.timeText != null)
            {
                PopupSingleton<TreasureOpenPopup>.Instance.timeText.text = strRemainHour + ":" + strRemainMin + ":" + strRemainSec;
            }
        }
        else
        {
            int remainHour = time % 24;
            string strRemainHour = remainHour.ToString();
            if (strRemainHour.Length == 1)
            {
                strRemainHour = "0" + strRemainHour;
            }
            time = time / 24;
            string strRemainDAY = time.ToString() + "D ";
            TboxTimeText.text = strRemainDAY + strRemainHour + ":" + strRemainMin + ":" + strRemainSec;
            TboxUITimeText.text = strRemainDAY + strRemainHour + ":" + strRemainMin + ":" + strRemainSec;
            if(PopupSingleton<TreasureOpenPopup>.Instance.timeText != null)
            {
                PopupSingleton<TreasureOpenPopup>.Instance.timeText.text = strRemainDAY + strRemainHour + ":" + strRemainMin + ":" + strRemainSec;
            }
        }
        if(Singleton<NetworkManager>.Instance.userInfo.game_level < GameGlobalData.treasure_start_level)
        {
            TboxTimeText.text = string.Empty;
            TboxUITimeText.text = string.Empty;
        }
    }
    /// <summary>
    /// Picks the league status frame. league_type -1 changes nothing, and 0 shows the beginner
    /// frame. After a time-out flagged by SetLeagueUI, it shows the contest-over frame. If a
    /// promotion or demotion popup is open, it confirms that popup and waits for its tween before
    /// closing the ranking and checking rewards; if ranking is open, it closes it and checks at
    /// once. Otherwise the countdown and clock are shown.
    /// </summary>
    public void LeagueTimeAndTextShow()
    {
        if (Singleton<NetworkManager>.Instance.userInfo.league_type == -1) return;

        if(Singleton<NetworkManager>.Instance.userInfo.league_type == 0)
        {
            repeatStop = false;
            timeText.gameObject.SetActive(false);
            clockFrame.SetActive(false);
            beginnerFrame.SetActive(true);
            contestOverFrame.SetActive(false);
        }
        else if(contestOverFlag)
        {
            contestOverFlag = false;
            timeText.gameObject.SetActive(false);
            clockFrame.SetActive(false);
            beginnerFrame.SetActive(false);
            contestOverFrame.SetActive(true);
           
            if(POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP__LEAGUE_DEMOTION || 
                POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP__LEAGUE_PROMOTION)
            {
                // 연맹전 종결 시간이 지난 상태에서 승강전 팝업을 받았을 경우 강제 종료
                PopupSingleton<LeagueInformPopup>.Instance.OKButton();
                StartCoroutine(WaitQuestionPopupClose());
            }
            else if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP__RANKING)
            {
                PopupSingleton<LeagueRankingPopup>.Instance.Close();
                Singleton<NetworkManager>.Instance.CheckLeagueReward();
            }
        }
        else
        {
            repeatStop = false;
            timeText.gameObject.SetActive(true);
            clockFrame.SetActive(true);
            beginnerFrame.SetActive(false);
            contestOverFrame.SetActive(false);
        }
    }
    /// <summary>
    /// Polls every 0.1 seconds until LeagueInformPopup has finished tweening, then closes the
    /// ranking popup and asks for the league reward.
    /// </summary>
    IEnumerator WaitQuestionPopupClose()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            if (!PopupSingleton<LeagueInformPopup>.Instance.isTween)
            {
                break;
            }
        }
        PopupSingleton<LeagueRankingPopup>.Instance.Close();
        Singleton<NetworkManager>.Instance.CheckLeagueReward();
    }

    /// <summary>
    /// Two-way sync of the first-zero-life flag. A server-side true sets the local flag, and a
    /// local true sets the server flag; at most one side is written per call.
    /// </summary>
    private void SyncFirstZeroLifeLocalData()
    {
        if (Singleton<NetworkManager>.Instance.IsEarnFreeLifeForFirstZeroLife() && !Singleton<LocalDataManager>.Instance.GetFirstZeroLifeEarned())
        {
            Singleton<LocalDataManager>.Instance.SetFirstZeroLifeEarned();
            return;
        }
        if (Singleton<LocalDataManager>.Instance.GetFirstZeroLifeEarned() && !Singleton<NetworkManager>.Instance.IsEarnFreeLifeForFirstZeroLife())
        {
            Singleton<NetworkManager>.Instance.SetEarnFreeLifeForFirstZeroLife();
            return;
        }
    }
    /// <summary>
    /// Same two-way sync for the first-fail free move flag, logged first.
    /// </summary>
    private void SyncFirstFailLocalData()
    {
        Debug.LogFormat("[ONCE_MOVE] Local :{0}  Server:{1}", Singleton<LocalDataManager>.Instance.GetFirstFreeMoveEarned(), Singleton<NetworkManager>.Instance.IsEarnFreeMoveForFirstFail());

        if (Singleton<NetworkManager>.Instance.IsEarnFreeMoveForFirstFail() && !Singleton<LocalDataManager>.Instance.GetFirstFreeMoveEarned())
        {
            Singleton<LocalDataManager>.Instance.SetFirstFreeMoveEarned();
            return;
        }
        if (Singleton<LocalDataManager>.Instance.GetFirstFreeMoveEarned() && !Singleton<NetworkManager>.Instance.IsEarnFreeMoveForFirstFail())
        {
            Singleton<NetworkManager>.Instance.SetEarnFreeMoveForFirstFail(null);
            return;
        }
    }

    /// <summary>
    /// Daily tutorial sync. When the server says show and the local value is 0, the local value is
    /// set; when the local value is 1 and the server says show, the server is told.
    /// </summary>
    private void SyncWelrolinDailyTutorialLocalData()
    {
        bool show = Singleton<NetworkManager>.Instance.IsShowWelrolinDailyMissionTutorial();
        Debug.LogFormat("[WELROLIN_DAILY] Local :{0}  Server:{1}", Singleton<LocalDataManager>.Instance.GetDailyTutorial(), show);

        if (show && Singleton<LocalDataManager>.Instance.GetDailyTutorial() == 0)
        {
            Singleton<LocalDataManager>.Instance.SetDailyTutorial();
            return;
        }
        if (Singleton<LocalDataManager>.Instance.GetDailyTutorial() == 1 && show)
        {
            Singleton<NetworkManager>.Instance.SetShowWelrolinDailyMissionTutorial();
            return;
        }
    }

    /// <summary>
    /// Handles LifeManager.OnTreasureFinished. On the normal map it refreshes the treasure button
    /// and resets treasure progress right away. On the treasure map it resets and leaves the map
    /// only when POPUP_STATE is 0; while a popup is up, this event does nothing, and
    /// CilckTreasureBoxButton's own guards can still stop the exit.
    /// </summary>
    private void OnTreasureTimeOver()
    {
        if(GameGlobalData.isTreasureMap == false)
        {
            CheckTresureButton();
            ResetTreasureInfoAfterTimeOver();
        }
        else
        {
            if(POPUP_DEFINE.POPUP_STATE == 0)
            {
                ResetTreasureInfoAfterTimeOver();
                this.CilckTreasureBoxButton();
            }
        }
    }

    /// <summary>
    /// Puts treasure progress back to level 1 and clears the time-out flag, so Start does not
    /// repeat this on the next lobby entry.
    /// </summary>
    private void ResetTreasureInfoAfterTimeOver()
    {
        GameGlobalData.NowPlayTreasureLevel = 0;
        GameGlobalData.isClearLevelTbox = false;
        Singleton<NetworkManager>.Instance.userInfo.game_level_tbox = 1;
        Debug.Log("보물섬 시간 종료 처리 끝 ");
        GameGlobalData.needToTreasureTimeOver = false;
    }
    
    /// <summary>
    /// Called when a treasure period starts while the lobby is open, to refresh the button.
    /// </summary>
    public void OnTreasureStartInRunTime()
    {
        CheckTresureButton();
    }


//============================================================================
//==
//==                      COIN EARNING EFFECT
//==
//============================================================================
    public void HeartAlphaInEffect(float toAlpha)
    {
        // Fades the heart overlay in to toAlpha unless it is already showing; HeartAlphaOutEffect
        // ends it.
        if (showHeartAlpha)
        {
            return;
        }
        showHeartAlpha = true;
        AlphaInEffect(imgHeartAlpha, toAlpha);
    }

    /// <summary>
    /// Restarts the fade-out delay on each call. After EarnAlphaWaitTime seconds the shown flag is
    /// cleared and the overlay fades out. A fade-in requested during the delay is ignored, because
    /// the flag is still set.
    /// </summary>
    public void HeartAlphaOutEffect()
    {
        if (coroutineHeartOut != null)
        {
            StopCoroutine(coroutineHeartOut);
        }
        coroutineHeartOut = StartCoroutine(timer(Singleton<LocalDataManager>.Instance.var.EarnAlphaWaitTime, () =>
        {
            showHeartAlpha = false;
            AlphaOutEffect(imgHeartAlpha);
        }));
    }

    /// <summary>
    /// Coin counterpart of HeartAlphaInEffect.
    /// </summary>
    public void CoinAlphaInEffect(float toAlpha)
    {
        if (showCoinAlpha)
        {
            return;
        }
        showCoinAlpha = true;
        AlphaInEffect(imgCoinAlpha, toAlpha);
    }

    /// <summary>
    /// Coin counterpart of HeartAlphaOutEffect, with its own coroutine handle.
    /// </summary>
    public void CoinAlphaOutEffect()
    {
        if (coroutineCoinOut != null)
        {
            StopCoroutine(coroutineCoinOut);
        }
        coroutineCoinOut = StartCoroutine(timer(Singleton<LocalDataManager>.Instance.var.EarnAlphaWaitTime, () =>
        {
            showCoinAlpha = false;
            AlphaOutEffect(imgCoinAlpha);
        }));
    }

    /// <summary>
    /// Medal counterpart of HeartAlphaInEffect.
    /// </summary>
    public void MedalAlphaInEffect(float toAlpha)
    {
        if (showMedalAlpha)
        {
            return;
        }
        showMedalAlpha = true;
        AlphaInEffect(imgMedalAlpha, toAlpha);
    }

    /// <summary>
    /// Medal counterpart of HeartAlphaOutEffect, with its own coroutine handle.
    /// </summary>
    public void MedalAlphaOutEffect()
    {
        if (coroutineMedalOut != null)
        {
            StopCoroutine(coroutineMedalOut);
        }
        coroutineMedalOut = StartCoroutine(timer(Singleton<LocalDataManager>.Instance.var.EarnAlphaWaitTime, () =>
        {
            showMedalAlpha = false;
            AlphaOutEffect(imgMedalAlpha);
        }));
    }

    /// <summary>
    /// Alpha is forced to 0 before the object is activated, so the fade always starts from
    /// transparent, even if an earlier fade-out was cut short. Durations come from
    /// LocalDataManager.var.
    /// </summary>
    private void AlphaInEffect(Image img, float toAlpha)
    {
        Color c = img.color;
        c.a = 0;
        img.color = c;
        img.gameObject.SetActive(true);
        c.a = toAlpha;
        img.DOColor(c, Singleton<LocalDataManager>.Instance.var.EarnAlphaInTime);
    }

    /// <summary>
    /// Fades alpha to 0 from its current value and deactivates the object when the tween completes.
    /// </summary>
    private void AlphaOutEffect(Image img)
    {
        Color c = img.color;
        c.a = 0;
        img.DOColor(c, Singleton<LocalDataManager>.Instance.var.EarnAlphaOutTime).OnComplete(() => img.gameObject.SetActive(false));
    }

    /// <summary>
    /// Frame-based delay using scaled Time.deltaTime, so it stops advancing while Time.timeScale is
    /// 0. A time of 0 or less runs OnFinish inside StartCoroutine itself, before the first frame.
    /// </summary>
    private IEnumerator timer(float time, Action OnFinish)
    {
        float elapsedTime = 0f;
        while (elapsedTime < time)
        {
            yield return null;
            elapsedTime += Time.deltaTime;
        }
        if (OnFinish != null)
        {
            OnFinish();
        }
    }

    /// <summary>
    /// Reports the 15-level group of the player's level before opening the map; for example, level
    /// 31 is group 3.
    /// </summary>
    public void OnMapShowButtonClick()
    {
        int group = ((Singleton<NetworkManager>.Instance.userInfo.game_level - 1) / 15) + 1;
        Singleton<FacebookManager>.Instance.SendAppEventMiniMap(group.ToString(), string.Empty, string.Empty);

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        
        map.ShowMap(false);
    }

    //
    //
    // POPUP test
    //
    //

    public void SetCoinRVSetting()
    {
        // Test button that sets the coin rewarded-video flag; the next three do the same for life,
        // item and interstitial.
        GameGlobalData.isShowCoinRV = true;
    }
    public void SetLifeRVSetting()
    {
        GameGlobalData.isShowLifeRV = true;
    }
    public void SetItemRVSetting()
    {
        GameGlobalData.isShowItemRV = true;
    }
    public void SetInterstitialSetting()
    {
        GameGlobalData.isShowInterStitial = true;
    }

    /// <summary>
    /// 팬페이지 버튼 테스트
    /// </summary>
    public void ClickResetFanPage()
    {
        // Clears the stored fan page click, so CheckFanPage would offer the button again, and
        // shows the button now.
        PlayerPrefs.SetInt("FanPageClickInfo",0);
        FanPageButtonObject.SetActive(true);
    }
    
    /// <summary>
    /// Debug toggle. Turning it on adds 3600 seconds to TurtleBuffTime, so repeated on/off cycles
    /// stack time; turning it off only clears the flag.
    /// </summary>
    public void ClictWelrolinTurtle()
    {
        if(Singleton<LifeManager>.Instance.isTurtleBuff == 0)
        {
            Singleton<LifeManager>.Instance.InitTurtleTick();
            Singleton<LifeManager>.Instance.isTurtleBuff = 1;
            Singleton<LifeManager>.Instance.TurtleBuffTime += 3600;
        }
        else
        {
            Singleton<LifeManager>.Instance.isTurtleBuff = 0;
        }
        
    }
    
    /// <summary>
    /// Unlike the turtle toggle, turning this on sets UFOBuffTime to 3600 seconds rather than
    /// adding to it.
    /// </summary>
    public void ClictUFO()
    {
        if(Singleton<LifeManager>.Instance.isUFOBuff  == 0)
        {
            Singleton<LifeManager>.Instance.InitUFOTick();
            Singleton<LifeManager>.Instance.isUFOBuff = 1;
            Singleton<LifeManager>.Instance.UFOBuffTime = 3600;
        }
        else
        {
            Singleton<LifeManager>.Instance.isUFOBuff = 0;
        }
        
    }

    public void ClictAdTest1()
    {
        
    }

    public void ClictAdTest2()
    {

    }
    
    public void ClictAdTest3()
    {
       
    }

    public void ClictAdTest4()
    {

    }

    //크로스 프로모션
    public void ClickCrossPromotion()
    {
        // Queues the cross-promotion popup only when the stage and popups are not moving and
        // POPUP_STATE is 0.
        if( Singleton<StageManager>.Instance.isPicMove
            || PopupSingleton<LevelInfoPopup>.Instance.IsTweening
            || PopupSingleton<BunnyQuestPopup>.Instance.isTween )
            return;
        
        if (POPUP_DEFINE.POPUP_STATE == 0)
        {
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__CROSS_PROMO);
        }
    }

    /// <summary>
    /// Test buttons that arm a booster flag in GameGlobalData.
    /// </summary>
    public void ClickTestTNT()
    {
        GameGlobalData.useTNT = true;
    }
    public void ClickTestboomerang()
    {
        GameGlobalData.useBoomerang = true;
    }    
    public void ClickTestRocket()
    {
        GameGlobalData.useRocket = true;
    }

    /// <summary>
    /// Test interstitial with no ad type and an empty placement string.
    /// </summary>
    public void ClickTestAD()
    {
        Singleton<AdManager>.Instance.ShowInterstitial(GameConstant.ADType.NONE, "");
    }
    public void ClickTestVideo()
    {
        Singleton<AdManager>.Instance.ShowRewardVideo(RewardVideoResult);
    }

    /// <summary>
    /// Logs the video result, then asks AdManager whether to offer ad removal, with no callback.
    /// </summary>
    void RewardVideoResult(bool result)
    {
        if (result)
            Debug.Log("success ad");
        else
            Debug.Log("fail ad");
        Singleton<AdManager>.Instance.ShowAdRemovePopupIfNeed(null);

    }
    public void testBuuton()
    {
        Debug.Log("cscdscaa");
    }

    /// <summary>
    /// Debug: spends one life.
    /// </summary>
    public void minusLife()
    {
        Singleton<LifeManager>.Instance.DecreaseLife();
    }

    /// <summary>
    /// Debug: counts a failure. recommed_retry_count feeds the item recommendation test in
    /// GameStart.
    /// </summary>
    public void failneeew()
    {
        GameGlobalData.recommed_retry_count++;
        GameGlobalData.lastFailedCount++;
    }

    /// <summary>
    /// Debug: runs NetworkManager's quest test request.
    /// </summary>
    public void RefreshQuestButton()
    {
        Singleton<NetworkManager>.Instance.TestQuestNetwork();
    }

    public void HeartButtonTest()
    {
        Singleton<LifeManager>.Instance.AddLifeMax();
    }
    /// <summary>
    /// Debug reset: marks the user pure, sends the request and wipes PlayerPrefs at once, before
    /// the response arrives. The response callback quits the app three seconds later.
    /// </summary>
    public void pureButton()
    {
        Singleton<LifeManager>.Instance.isPure = true;
        Singleton<NetworkManager>.Instance.SendMakePureUser(CehcekUser);
        PlayerPrefs.DeleteAll();
    }

    void CehcekUser()
    {
        StartCoroutine("StartQuit");
    }

    IEnumerator StartQuit()
    {
        yield return new WaitForSeconds(3);

        Application.Quit();
    }

    /// <summary>
    /// Panel of popup test buttons, opened by ShowPopupTest and closed by ClosePopupTest.
    /// </summary>
    public GameObject popupTestObj = null;

    /// <summary>
    /// Toggles mirrored from the cheat globals by UpdateCheatToggles whenever the cheat list opens.
    /// </summary>
    [Header("[Cheat]")]
    [SerializeField] private Toggle toggleQuestReward2 = null;
    [SerializeField] private Toggle toggleForcePurchaseFail = null;

    /// <summary>
    /// 치팅리스트 오브젝트 켜고 끔
    /// </summary>
    public void ShowCheatList()
    {
        // Syncs the toggles from GameGlobalData before the list is opened, so they show the
        // current cheat values.
        if (CheatListObj.activeSelf == false)
        {
            UpdateCheatToggles();
            CheatListObj.SetActive(true);
        }
        else
        {
            CheatListObj.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the cheat icon and clears both cheat flags, so Start keeps the dev label and the cheat
    /// icon hidden on later lobby entries.
    /// </summary>
    public void CloseAll()
    {
        CheatGameObj.SetActive(false);
        GameGlobalData.isCheat = false;
        GameGlobalData.isRealServerCheat = false;
    }

    /// <summary>
    /// 기본 새로고침 버튼
    /// </summary>
    /// <param name="idx"></param>
    public void refreshButton(int idx)
    {
        // Shows the loading blocker and resends game init, with the Facebook token when logged in
        // and an empty token otherwise; idx is passed through.
        LoadingBlocker.SetActive(true);

        if (Singleton<FacebookManager>.Instance.isFBLogin == false)
        {
            Singleton<NetworkManager>.Instance.SendGameInit(string.Empty,false, idx);
        }
        else
        {
            Singleton<NetworkManager>.Instance.SendGameInit(Singleton<FacebookManager>.Instance.fbAccessToken, false, idx);
        }
    }

    /// <summary>
    /// 버튼 클릭 시 간단한 팝업 입장 테스트 버튼들을 표시합니다.
    /// </summary>
    public void ShowPopupTest()
    {
        popupTestObj.SetActive(true);

    }

    /// <summary>
    /// 간단한 팝업 버튼 일때 특정 팝업을 연결시킵니다 
    /// </summary>
    /// <param name="idx"></param>
    public void ClickUnlockPopupTest(int idx)
    {
        // idx 1 to 4 arm one weapon tutorial flag and queue the unlock popup; other values do
        // nothing.
        switch (idx)
        {
            case 1:
                GameGlobalData.isPunchGunTutorial = true;
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__UNLOCK);
                break;
            case 2:
                GameGlobalData.isSandShovelGunTutorial = true;
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__UNLOCK);
                break;
            case 3:
                GameGlobalData.isCrossDartTutorial = true;
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__UNLOCK);
                break;
            case 4:
                GameGlobalData.isNetGunTutorial = true;
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__UNLOCK);
                break;
        }
    }

    public void TestClickStarterPack()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__STARTER_PACK);
    }

    public void TestClickConnetionLost()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__CONNECTION_ALERT);
    }

    public void TestClickFacebookLogin()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__FACEBOOK_CONNECTION);
    }

    public void TestClickSuccessLogin()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__SUCCESS_LOGIN);
    }

    /// <summary>
    /// Sets NowPlayLevel before queuing the level popup, as the startup and login paths do.
    /// </summary>
    public void TestClickLevel()
    {
        GameGlobalData.NowPlayLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LEVEL);
    }

    /// <summary>
    /// The item index is stored on the popup before it is queued.
    /// </summary>
    public void TestClickItemShop(int idx)
    {
        PopupSingleton<LobbyItemShopPopup>.Instance.CurrentItem = idx;
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__ITEM_SHOP);
    }

    public void TestClickLeagueStart()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LEAGUE_START);
    }

    public void TestClickLeagueReward()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LEAGUE_JOIN);
    }

    public void TestClickLeagueInfo()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LEAGUE_INFO);
    }

    public void TestClickFreeLife()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__FREE_LIFE);
    }

    public void TestClickMessageAlert()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__MESSAGE_ALERT);
    }

    public void TestClickReview()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__REVIEW);
    }

    public void TestClickResetWelrolin()
    {
    }

    /// <summary>
    /// Marks the loading popup as a test with the given number before showing it.
    /// </summary>
    public void TestClickLoading(int idx)
    {
        PopupSingleton<LoadingPopup>.Instance.isTest = true;
        PopupSingleton<LoadingPopup>.Instance.testnum = idx;
        PopupSingleton<LoadingPopup>.Instance.ShowPopup(false, false, false);
    }

    public void ClosePopupTest()
    {
        popupTestObj.SetActive(false);
    }

    /// <summary>
    /// The reward type is set on the popup before it is queued.
    /// </summary>
    public void TestClickADRewardItem()
    {
        PopupSingleton<AdRewardPopup>.Instance.reward = AdRewardPopup.RewardType.ROCKET;
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__AD_REWARD);
    }

    public void TestClickAdRewardHeart()
    {
        PopupSingleton<AdRewardPopup>.Instance.reward = AdRewardPopup.RewardType.HEART;
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__AD_REWARD);
    }

    public void TestClickAdExhaust()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__AD_EXHAUST);
    }
    public void TestFBAD()
    {
        Singleton<AdManager>.Instance.ShowRewardVideo(RewardVideoResult);
    }
    public void TestInterstitial()
    {
        Singleton<AdManager>.Instance.ShowInterstitial(GameConstant.ADType.NONE, string.Empty);
    }

    #region CHEAT
    /// <summary>
    /// Copies the cheat globals into the toggles. Setting Toggle.isOn to a different value raises
    /// onValueChanged; if the handlers below are wired to these toggles, they write the same values
    /// back.
    /// </summary>
    private void UpdateCheatToggles()
    {
        toggleQuestReward2.isOn         = GameGlobalData.bCheatQuestRewardX2;
        toggleForcePurchaseFail.isOn    = GameGlobalData.bCheatPurchaseFail;
    }

    /// <summary>
    /// Toggle handler for the double quest reward cheat.
    /// </summary>
    public void CheatOnValueChangeQuestX2(bool value)
    {
        GameGlobalData.bCheatQuestRewardX2 = value;
        Debug.Log("[CHEAT] bCheatQuestRewardX2 : " + GameGlobalData.bCheatQuestRewardX2);
    }
    /// <summary>
    /// Toggle handler that forces purchases to fail.
    /// </summary>
    public void CheatOnValueChangePurchaseFail(bool value)
    {
        GameGlobalData.bCheatPurchaseFail = value;
    }

    public void CheatAD_Interstitial()
    {
        Debug.Log("[AD] Test Interstitial");
        Singleton<AdManager>.Instance.ShowInterstitial(GameConstant.ADType.NONE, "");
    }

    /// <summary>
    /// Rewarded video test with a null callback.
    /// </summary>
    public void CheatAD_Reward()
    {
        Debug.Log("[AD] Test Reward");
        Singleton<AdManager>.Instance.ShowRewardVideo(null);
    }
    #endregion
   #region 상단바 이미지 클릭
    /// <summary>
    /// 상단바 하트이미지 클릭시
    /// </summary>
    public void ShowLifeShop()
    {

        // Life shop from the top bar, ignored while the stage or the level or bunny popups are
        // moving. With no popup open it shows the shop directly. Over the level, treasure level or
        // item shop popup it closes that popup, queues it again, then queues the life shop. Over
        // the package shop it closes it without queuing it again.
        if (Singleton<StageManager>.Instance.isPicMove
            || PopupSingleton<LevelInfoPopup>.Instance.IsTweening
            || PopupSingleton<BunnyQuestPopup>.Instance.isTween)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        Singleton<FacebookManager>.Instance.SendAppEventLifeShopTracking(14);
        if (POPUP_DEFINE.POPUP_STATE == 0)
        {
            PopupSingleton<LifeShopPopup>.Instance.ShowPopup();
        }
        else if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP__LEVEL)
        {
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE && PopupSingleton<LevelInfoPopup>.Instance.IsTweening == false)
            {
                PopupSingleton<LevelInfoPopup>.Instance.Close();
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LEVEL);
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LIFE_SHOP);
            }
        }
        else if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP__TREASURE_LEVEL_INFO)
        {
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE
                    && PopupSingleton<TreasureBoxLevelInfoPopup>.Instance.IsTweening == false)
            {
                PopupSingleton<TreasureBoxLevelInfoPopup>.Instance.Close();
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__TREASURE_LEVEL_INFO);
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LIFE_SHOP);
            }
        }
        else if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP__PACKAGE_SHOP)
        {
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE
                && PopupSingleton<PackageCoinShop>.Instance.isTween == false)
            {
                PopupSingleton<PackageCoinShop>.Instance.Close();
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LIFE_SHOP);
            }
        }
        else if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP__ITEM_SHOP)
        {
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE
                && PopupSingleton<LobbyItemShopPopup>.Instance.isTween == false)
            {
                PopupSingleton<LobbyItemShopPopup>.Instance.Close();
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__ITEM_SHOP);
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LIFE_SHOP);
            }
        }
    }


    /// <summary>
    /// 상단바 옵션 이미지 클릭시
    /// </summary>
    public void ShowOption()
    {
        // Same movement guard as the other top-bar buttons.
        if (Singleton<StageManager>.Instance.isPicMove
                || PopupSingleton<LevelInfoPopup>.Instance.IsTweening
                || PopupSingleton<BunnyQuestPopup>.Instance.isTween)
            return;
        // In dev builds, opening options forces the cheat icon on with the list closed, and sets
        // isCheat.
        if (Singleton<Version_TP>.Instance.isDevVersion)
        {
            //치팅창 전환 방지위해 설정화면으로 들어갈경우 강제로 치팅창 On
            if (CheatGameObj.activeSelf == false)
            {
                CheatGameObj.SetActive(true);
                CheatListObj.SetActive(false);
                GameGlobalData.isCheat = true;
            }
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        if (POPUP_DEFINE.POPUP_STATE == 0)
        {
            PopupSingleton<OptionPopup>.Instance.ShowPopup();
        }
    }

    /// <summary>
    /// 상단바 코인 이미지 클릭시
    /// </summary>
    public void ShowCoinShopPopup()
    {
        // Coin shop from the top bar. With no popup it queues the package shop. Over the level,
        // treasure level, item shop or gacha popup it closes that popup, queues it again, then
        // queues the package shop; over the life shop it closes it without queuing it again.
        // Payers (pay_count above 0) get isShowAll, and FROM_WHERE in the payload records the
        // source.
        if (Singleton<StageManager>.Instance.isPicMove
                || PopupSingleton<LevelInfoPopup>.Instance.IsTweening
                || PopupSingleton<BunnyQuestPopup>.Instance.isTween)
            return;
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        GameGlobalData.isCoinShopByUserClick = true;
        // LAST_EXAMINED_LEVEL is read from LevelInfoPopup even when that popup is not open.
        Dictionary<string, object> payload = new Dictionary<string, object>()
        {
            {"PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level},
            {"LAST_EXAMINED_LEVEL", PopupSingleton<LevelInfoPopup>.Instance.GetCurrentLevel()},
            {"CURRENT_COINS", Singleton<NetworkManager>.Instance.userInfo.coin},
            {"CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life},
        };
        GameGlobalData.CoinShopLocation = 0;

        if (POPUP_DEFINE.POPUP_STATE == 0)
        {
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__PACKAGE_SHOP);
            if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
            {
                PopupSingleton<PackageCoinShop>.Instance.isShowAll = true;
            }
            payload["FROM_WHERE"] = "Topbar Click";
            PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(payload);
        }
        else if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP__LEVEL)
        {
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE
                && PopupSingleton<LevelInfoPopup>.Instance.IsTweening == false)
            {
                PopupSingleton<LevelInfoPopup>.Instance.Close();
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LEVEL);
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__PACKAGE_SHOP);
                if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
                {
                    PopupSingleton<PackageCoinShop>.Instance.isShowAll = true;
                }
                payload["FROM_WHERE"] = "Level Info Popup";
                PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(payload);
            }
        }
        else if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP__TREASURE_LEVEL_INFO)
        {
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE
                && PopupSingleton<TreasureBoxLevelInfoPopup>.Instance.IsTweening == false)
            {
                PopupSingleton<TreasureBoxLevelInfoPopup>.Instance.Close();
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__TREASURE_LEVEL_INFO);
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__PACKAGE_SHOP);
                if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
                {
                    PopupSingleton<PackageCoinShop>.Instance.isShowAll = true;
                }
                payload["FROM_WHERE"] = "Treasure Level Info Popup";            
                PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(payload);
            }
        }
        else if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP__LIFE_SHOP)
        {
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE
                && PopupSingleton<LifeShopPopup>.Instance.isTween == false)
            {
                PopupSingleton<LifeShopPopup>.Instance.Close();
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__PACKAGE_SHOP);
                if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
                {
                    PopupSingleton<PackageCoinShop>.Instance.isShowAll = true;
                }
                payload["FROM_WHERE"] = "Life Popup";
                PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(payload);
            }
        }
        else if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP__ITEM_SHOP)
        {
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE
                && PopupSingleton<LobbyItemShopPopup>.Instance.isTween == false)
            {
                PopupSingleton<LobbyItemShopPopup>.Instance.Close();
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__ITEM_SHOP);
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__PACKAGE_SHOP);
                if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
                {
                    PopupSingleton<PackageCoinShop>.Instance.isShowAll = true;
                }
                payload["FROM_WHERE"] = "Lobby Item Shop Popup";
                PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(payload);
            }
        }
        else if (POPUP_DEFINE.POPUP_STATE == POPUP_DEFINE.POPUP__GACHA)
        {
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE
                && PopupSingleton<GachaPopup>.Instance.isTween == false)
            {
                // The gacha analytics event reports whether the free draw is ready, meaning its
                // remaining time is at or below 0.
                if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
                {
                    Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("1-2. Coin Shop", 0f, true);
                }
                else
                {
                    Singleton<FacebookManager>.Instance.SendAppEventGachaPopup("1-2. Coin Shop", 0f, false);
                }
                PopupSingleton<GachaPopup>.Instance.Close();
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__GACHA);
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__PACKAGE_SHOP);
                if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0)
                {
                    PopupSingleton<PackageCoinShop>.Instance.isShowAll = true;
                }
                payload["FROM_WHERE"] = "Gacha Popup";
                PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(payload);
            }
        }
        // POPUP_STATE is read again after the branches; the starter-pack request runs with the
        // same payload only when it is 0 at this point.
        if (POPUP_DEFINE.POPUP_STATE == 0)
        {
            PopupSingleton<StarterPackPopup>.Instance.setAppEventPayload(payload);
            Singleton<NetworkManager>.Instance.CheckStarterPack((int)DownloadType.LOBBY_COIN_SHOP);
        }
    }

    /// <summary>
    /// 상단바 쪽지 이미지 클릭시
    /// </summary>
    public void ShowMessage()
    {
        // The message popup opens only when POPUP_STATE is 0.
        if (Singleton<StageManager>.Instance.isPicMove
                || PopupSingleton<LevelInfoPopup>.Instance.IsTweening
                || PopupSingleton<BunnyQuestPopup>.Instance.isTween)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        if (POPUP_DEFINE.POPUP_STATE == 0)
        {
            PopupSingleton<MessagePopup>.Instance.ShowPopup();
        }
    }

    /// <summary>
    /// 상단바 리그이미지
    /// </summary>
    public void ShowRanking()
    {
        // Same movement guard as the other top-bar buttons.
        if (Singleton<StageManager>.Instance.isPicMove
                || PopupSingleton<LevelInfoPopup>.Instance.IsTweening
                || PopupSingleton<BunnyQuestPopup>.Instance.isTween)
            return;

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        // When offline, or without a league account (CAUID "none"), the connection alert is queued
        // instead of the ranking.
        if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable
            || Singleton<LocalDataManager>.Instance.GetCAUID().Equals("none"))
        {
            if (POPUP_DEFINE.POPUP_STATE == 0)
            {
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__CONNECTION_ALERT);
            }
        }
        else
        {
            if (POPUP_DEFINE.POPUP_STATE == 0)
            {
                Singleton<FacebookManager>.Instance.SendAppEventRankingPopup(0, RankingPopup.tapClickCount, "World_Level");
                PopupSingleton<RankingPopup>.Instance.ShowPopup();
            }
        }
    }
    /// <summary>
    ///상단바 퀘스트 이미지
    /// </summary>
    public void ShowQuest()
    {
        if (Singleton<StageManager>.Instance.isPicMove
                || PopupSingleton<LevelInfoPopup>.Instance.IsTweening
                || PopupSingleton<BunnyQuestPopup>.Instance.isTween)
            return;
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        // The quest popup needs a connection. The quest menu is recorded as the source before the
        // popup opens.
        if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (POPUP_DEFINE.POPUP_STATE == 0)
            {
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__CONNECTION_ALERT);
            }
        }
        else
        {
            if (POPUP_DEFINE.POPUP_STATE == 0)
            {
                Singleton<FacebookManager>.Instance.SendAppEventQuestIconClick();
                GameGlobalData.questProcessBy = eQuestLocation.QUEST_MENU;
                PopupSingleton<QuestPopup>.Instance.ShowPopup();
            }
        }
    }
    /// <summary>
    /// 상단바 -대기 하트?
    /// </summary>
    public void ShowAskLife()
    {
    }

    #endregion
    #region 레벨 이미지 배경 클릭
    /// <summary>
    /// Starts a level from the stage map by queuing its level popup. It does nothing above
    /// GameMaxLevel, while the stage or a level or bunny popup is moving, or while the league popup
    /// waits for a rejoin. moveOnNextLevel also queues the follow-up popups below.
    /// </summary>
    public void GameStart(int level, bool isShowFBLogin = false, bool moveOnNextLevel = false )
    {
        if (level > GameGlobalData.GameMaxLevel
                || Singleton<StageManager>.Instance.isPicMove
                || PopupSingleton<LevelInfoPopup>.Instance.IsTweening
                || PopupSingleton<BunnyQuestPopup>.Instance.isTween)
            return;

        if(PopupSingleton<LeagueInformPopup>.Instance.rejoinWaitStateflag) return;

        HardLevelManager.Instance.IsHardLevel(level);
        Singleton<StageManager>.Instance.moveNextLevelFlag = false;

        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false);
        // NowPlayLevel and NowPlayLevelSuccess are set even when no popup ends up queued below.
        GameGlobalData.NowPlayLevel = level;
        GameGlobalData.NowPlayLevelSuccess = false;

        // Nothing is queued while a popup is displayed or a level popup is already queued.
        if (POPUP_DEFINE.IsDisplayed() == false && POPUP_DEFINE.IsContain(POPUP_DEFINE.POPUP__LEVEL) == false)
        {
            if (moveOnNextLevel == false)
            {
                if (GameGlobalData.NowPlayLevel >= GameGlobalData.start_item_use_level)
                {
                    // The item recommendation follows the level popup when the level is at least
                    // start_item_use_level, retries have reached start_item_use_buy_count, and
                    // exactly one life is left. Example: with thresholds 20 and 3, level 25 with 3
                    // retries and 1 life queues both popups.
                    if (GameGlobalData.recommed_retry_count >= GameGlobalData.start_item_use_buy_count && Singleton<LifeManager>.Instance.life == 1)
                    {
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LEVEL);
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__PLAYER_ITEM_RECOMMEND);
                    }
                    else
                    {
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LEVEL);
                    }
                }
                else
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LEVEL);
                }
            }
            else
            {
                // The level popup comes first, then in order: quest, share, league, POPUP__REVIEW,
                // Facebook login, starter pack, piggy bank and one-clear popups, each only if its
                // own check passes.
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LEVEL);
                //퀘스트 가능할 경우 퀘스트 <- 퀘스트는 로비 진입 시 떠야함
                CheckQuestPopup();
                
                //공유 수락 팝업
                CheckSharePopup();                

                //연맹전 팝업
                if (Singleton<StageManager>.Instance.leaguePopupNum != -1)
                {
                    // leaguePopupNum 0 queues ID 31, 1 queues the league info popup, and 2 queues
                    // the ranking popup plus a rank request. Other values, and -1, queue nothing.
                    switch (Singleton<StageManager>.Instance.leaguePopupNum)
                    {
                        case 0:
                            //# 승급 축하 팡파레 설정
                            POPUP_DEFINE.Add(31);
                            break;
                        case 1:
                            //# 리그전 시작 안내 및 보상잠금해제 팝업
                            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LEAGUE_INFO);
                            break;
                        case 2:
                            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__RANKING);
                            Singleton<NetworkManager>.Instance.RequestLeagueRank();
                            break;
                    }
                }
                //리뷰 팝업
                Singleton<Lobby>.Instance.CheckReviewPopup();

                //FB로그인 유도 팝업 ( 조건 : 로비팝업 완료 -> 클럽센트럴 팝업 -> 페이스북 로그인 팝업 순서 )
                if( Singleton<CoppaGDPRChecker>.Instance.IsOver13 )
                {
                    // Facebook login offer for players over 13, when the caller asks for it, the
                    // first app event was sent and the player is not logged in.
                    if (isShowFBLogin && Singleton<FacebookManager>.Instance.isFirstAppEvent && !Singleton<FacebookManager>.Instance.isFBLogin)
                    {
                        GameGlobalData.FBLoginAppEventString = "Long_Player_First";
                        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__FACEBOOK_CONNECTION);
                    }
                }
                //1day 정기구매별 노출 변경
                Dictionary<string, object> payload = new Dictionary<string, object>()
                {
                    {"FROM_WHERE", "Game Start"},
                    {"PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level},
                    {"LEVEL", GameGlobalData.NowPlayLevel},
                    {"CURRENT_COINS", Singleton<NetworkManager>.Instance.userInfo.coin},
                    {"CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life},
                };
                // The payload describes this game start for the starter pack check.
                PopupSingleton<StarterPackPopup>.Instance.setAppEventPayload(payload);      
                Singleton<NetworkManager>.Instance.CheckOneDayStarterPack();
                //쌓인 코인 팝업 - 조건 : 피기뱅크이미지 존재 + 코인 쌓인 상태 + 거절 상태X 
                if(piggyBank.IsAvailable() && piggyBank.coinEarnedLocal && !piggyBank.IsCoinRefused)
                {
                    // Piggy bank popup when the bank is available, coins were earned locally and
                    // the player has not refused them.
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__PIGGY_BANK);
                }
                // One-clear popup when the event is available and in step-up, and the player is
                // not at max level.
                if(GameGlobalData.oneClearInfo.IsAvailable && GameGlobalData.oneClearInfo.stepUp.isStepUp && !GameUtils.IsUserReachedMaxLevel())
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__ONE_CLEAR_INFO);
                }
            }
        }
    }

    /// <summary>
    /// The share intro is shown once ever: only when the reward can be claimed, the intro was never
    /// shown, and game_level is above share_function_popup_level. The shown flag is stored before
    /// queuing.
    /// </summary>
    public void CheckSharePopup()
    {                
        if(Singleton<LocalDataManager>.Instance.IsAbleToClaimShareReward() == false)
            return;
        if(Singleton<LocalDataManager>.Instance.IsEverShowShareIntroPopup() == true)
            return;

        if(Singleton<NetworkManager>.Instance.userInfo.game_level > GameGlobalData.share_function_popup_level)
        {
            Singleton<LocalDataManager>.Instance.SetEverShowShareIntroPopup();
            
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__SHARE_INTRO);
        }
    }
    
    /// <summary>
    /// League icon click. It returns when there is no league, the ranking popup is tweening, a
    /// league request is running, POPUP_STATE is not 0 or the queue is not empty, or the stage or
    /// level or bunny popups are moving. Offline, it hides the icon and queues a connection alert.
    /// Otherwise it claims an ended beginner or ranked league, refetches a stale or empty ranking,
    /// or opens the cached ranking.
    /// </summary>
    public void LeagueButton()
    {
        if( Singleton<NetworkManager>.Instance.noLeague == true) return;
        if(PopupSingleton<LeagueRankingPopup>.Instance.isTween == true)return;
        if (GameGlobalData.isLeagueNetworking) return;
        if (POPUP_DEFINE.POPUP_STATE != 0) return;
        if( !POPUP_DEFINE.IsEmpty())return;
        if( Singleton<StageManager>.Instance.isPicMove) return;
        if( PopupSingleton<LevelInfoPopup>.Instance.IsTweening) return;
        if( PopupSingleton<BunnyQuestPopup>.Instance.isTween) return;

        if( Application.internetReachability == NetworkReachability.NotReachable
            || Singleton<NetworkManager>.Instance.noLeague )
        {
            Singleton<NetworkManager>.Instance.showLeagueIcon = false;
            Lobby.Instance.leagueButton.gameObject.SetActive(false);
            if (POPUP_DEFINE.POPUP_STATE == 0)
            {
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__CONNECTION_ALERT);
            }  
            return;
        }

        Singleton<FacebookManager>.Instance.SendAppEventLeagueIconClick();
        AppEventInfo.leagueFinished.IncreaseIconClickCount();

        if(Singleton<LocalDataManager>.Instance.GetBeginnerEndLevel() != 0
            && Singleton<NetworkManager>.Instance.userInfo.game_level >= Singleton<LocalDataManager>.Instance.GetBeginnerEndLevel()
            && Singleton<NetworkManager>.Instance.userInfo.league_type == 0)
        {
            PlayerPrefs.DeleteKey("BeginnerLeagueEndLevel");
            Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true);
            Singleton<NetworkManager>.Instance.CheckLeagueReward();
        }
        else if (Singleton<NetworkManager>.Instance.leagueEndTime != 0 && Singleton<Lobby>.Instance.remainTime <= 0
                                                                     && Singleton<NetworkManager>.Instance.userInfo.league_type > 0)
        {
            Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true);
            Singleton<NetworkManager>.Instance.CheckLeagueReward();
        }
        else
        {
            // A fetch is considered only when more than gapTime seconds remain; with remainTime
            // 100 and gapTime 300, the cached list is shown. With enough time, an empty list or
            // renewalRankData triggers a fresh fetch: the list is cleared, isLeagueNetworking
            // blocks further clicks, and the ranking popup is queued before the request.
            if (Singleton<Lobby>.Instance.remainTime > Singleton<NetworkManager>.Instance.gapTime)
            {
                if (Singleton<NetworkManager>.Instance.leagueMemberList.Count == 0 
                    || Singleton<NetworkManager>.Instance.renewalRankData )
                {
                    Singleton<NetworkManager>.Instance.renewalRankData = false;
                    Singleton<NetworkManager>.Instance.leagueMemberList.Clear();
                    Singleton<NetworkManager>.Instance.noLeague = false;
                    Lobby.Instance.leagueButton.gameObject.SetActive(true);
                    Singleton<NetworkManager>.Instance.showLeagueIcon = true;
                    GameGlobalData.isLeagueNetworking = true;
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__RANKING);
                    Singleton<NetworkManager>.Instance.RequestLeagueRank();
                    return;
                }
            }
            
            // Cached path: the rise highlight is turned off and members are spawned from the
            // existing list.
            PopupSingleton<LeagueRankingPopup>.Instance.riseHighlight = false;
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__RANKING);
            PopupSingleton<LeagueRankingPopup>.Instance.MemberSpawn();
        }
    }

#endregion
#region AWS Challenge <-> Life Sync
    /// <summary>
    /// Challenge button and countdown, driven by the reactive values in
    /// GameGlobalData.awsChallengeInfo.
    /// </summary>
    [HeaderAttribute("AWS Challenge")]
    [SerializeField] private GameObject     goChallengeButton       = default;
    [SerializeField] private Text           txtChallengeReaminTime  = default;

    /// <summary>
    /// Waits for both challenge info sources to report initialized. First() makes each source
    /// complete on its first true value, and Observable.WhenAll emits once after both complete, so
    /// the setup runs once.
    /// </summary>
    private void AwsChallengeOnStart()
    {
        goChallengeButton.SetActive(false);

        var OnSettledSetting = GameGlobalData.awsChallengeInfo.initalized
                                                .Where((isInit) => isInit == true)
                                                .First()
                                                .AsObservable();
        
        var OnSettledBaseInfo_remain = GameGlobalData.awsChallengeReamin.initalized
                                                .Where((isInit) => isInit == true)
                                                .First()
                                                .AsObservable();
        
        Observable.WhenAll(OnSettledSetting, OnSettledBaseInfo_remain).Subscribe(_ => 
        { 
            Singleton<LifeManager>.Instance.initAWSChallenge = true;
            SetupShowChallengePopup();
            SetupChallengeButton();
        });
    }

    /// <summary>
    /// The countdown text follows remain_time while it is zero or more, tied to the button's
    /// lifetime through AddTo. The first negative value clears LifeManager.initAWSChallenge and
    /// hides the button, after which that subscription completes.
    /// </summary>
    private void SetupChallengeButton()
    {
        goChallengeButton.SetActive(true);

       GameGlobalData.awsChallengeInfo.remain_time
                   .Where((int sec) => sec >= 0)
                   .Subscribe((int sec)=>
                   {
                       txtChallengeReaminTime.text = GameUtils.SecToDHMS(sec);
                   })
                   .AddTo(goChallengeButton);

       GameGlobalData.awsChallengeInfo.remain_time
                    .Where((int sec) => sec < 0)
                    .First()
                    .Subscribe((int sec)=>
                    {
                        Singleton<LifeManager>.Instance.initAWSChallenge = false;
                        goChallengeButton.SetActive(false);
                    });
    }

    /// <summary>
    /// Queues the challenge popup unless it is already queued.
    /// </summary>
    public void OnAWSChallengeClick()
    {
        if( GameGlobalData.awsChallengeInfo != null
            && POPUP_DEFINE.IsContain(POPUP_DEFINE.POPUP__AWS_CHALLENGE) == false )
        {
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__AWS_CHALLENGE);
        }
    }

    /// <summary>
    /// Announcement popup while the challenge has time left and has not been announced yet.
    /// </summary>
    private void SetupShowChallengePopup()
    {
        if( GameGlobalData.isAlreadyShowAwsChallengeInfo == false
            && GameGlobalData.awsChallengeInfo.remain_time.Value > 0)
        {
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__AWS_ANNOUNCE);
        }
    }

    private bool IsAWSChallengeON()
    {
        return GameGlobalData.awsChallengeInfo.remain_time.Value > 0;
    }

    /// <summary>
    /// Once challenge info is initialized and the challenge is on, asks for at most one pending
    /// reward per call, checked in order. The two level goals apply to new members only and use an
    /// effective level that counts a cleared level. The treasure goal uses the treasure level plus
    /// one when cleared. A goal counts as reached when the level is above it: with a goal value of
    /// 50, effective level 51 qualifies.
    /// </summary>
    private void CheckAWSChallenge()
    {
        GameGlobalData.awsChallengeInfo.initalized
                .Where((bool isInit) => isInit == true)
                .First()
                .Subscribe(_ => 
                {
                    if(IsAWSChallengeON() == false) return;
    
                    if( GameGlobalData.awsChallengeInfo.is_new_member == 1 )
                    {
                        int level = Singleton<NetworkManager>.Instance.userInfo.game_level;
                        if(GameGlobalData.isClearLevel)
                        {
                            level += 1;
                        }
    
                        if( GameGlobalData.awsChallengeInfo.is_reward_level30.Value != 1
                            && level > GameGlobalData.aws_levelClearGoal_50 )
                            {
                                GameGlobalData.NeedToRewardPopup = true;
                                GetChallengeRewardURL(AWSChallenge.MOMENT_TYPE.level50);
                                return;
                            }   
                        
                        if( GameGlobalData.awsChallengeInfo.is_reward_level100.Value != 1
                            && level > GameGlobalData.aws_levelClearGoal_150 )
                            {
                                GameGlobalData.NeedToRewardPopup = true;
                                GetChallengeRewardURL(AWSChallenge.MOMENT_TYPE.level150);
                                return;
                            }   
                    }

                    int t_Level = Singleton<NetworkManager>.Instance.userInfo.game_level_tbox; 
                    if(GameGlobalData.isClearLevelTbox)
                    {
                        t_Level += 1;
                    }
                    if(GameGlobalData.awsChallengeInfo.is_reward_treasurehunt.Value != 1 
                        && t_Level > GameGlobalData.aws_treasureClearGoal_5)
                    {
                        GameGlobalData.NeedToRewardPopup = true;
                        GetChallengeRewardURL(AWSChallenge.MOMENT_TYPE.treasure5);
                        return;
                    }
    
                });
    }
    
    public void awsTest()
    {
        GetChallengeRewardURL(AWSChallenge.MOMENT_TYPE.level150);
    }

    /// <summary>
    /// Skips moments that were already rewarded. Otherwise it requests reward info and queues the
    /// reward popup on success, or clears the popup's Info on failure.
    /// </summary>
    private void GetChallengeRewardURL(AWSChallenge.MOMENT_TYPE moment) 
    {
        if( moment == AWSChallenge.MOMENT_TYPE.level50
            && GameGlobalData.awsChallengeInfo.is_reward_level30.Value == 1)
            {
                return;
            }
        if( moment == AWSChallenge.MOMENT_TYPE.level150
            && GameGlobalData.awsChallengeInfo.is_reward_level100.Value == 1)
            {
                return;
            }

        if(moment == AWSChallenge.MOMENT_TYPE.treasure5
            && GameGlobalData.awsChallengeInfo.is_reward_treasurehunt.Value == 1)
            {
                return;
            }
        
        Singleton<NetworkManager>.Instance.ReqAmazonRewardInfo(moment)
                            .Subscribe((bool result) => 
                            {
                                if(result)
                                {
                                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__AWS_REWARD);
                                }
                                else
                                {
                                    PopupSingleton<AwsChallengeRewardPopup>.Instance.Info = null;
                                }
                            });    
    }
#endregion AWS Challenge 
#region 챔피언 리그

    /// <summary>
    /// Sets up the champ league button for this lobby entry. Without a manager it only marks the
    /// champ step done. With the league off it hides both buttons, re-enables stage scrolling and
    /// marks the step done. Otherwise it rebinds the click handler, then either initializes the
    /// manager or branches on join state, and subscribes joined players to the league time-out.
    /// </summary>
    private void InitChampLeague()
    {
        // 2023.05.02 만렙 리그 
        if(champManager == null)
        {
            champManager = Singleton<MetaContentsManager>.Instance.champLeagueManager;
        }

        if(champManager == null)
        {
            GameGlobalData.isCompleteChampLeagueNetwork = true;
            return;
        }

        if(champManager.IsChampLeagueActivated == false)
        {
            Debug.Log(">> 만렙 리그 비활성화 <<");
            champManager.HideChampButton();
            champManager.HideCrownPlayButton();
            Singleton<StageManager>.Instance.SetStageScrollEnable(true);
            GameGlobalData.isCompleteChampLeagueNetwork = true;
            return;
        }
        // RemoveAllListeners runs first, so repeated lobby entries do not stack click handlers.
        uiChampBtn.ChampLeagueButton.onClick.RemoveAllListeners();
        uiChampBtn.ChampLeagueButton.onClick.AddListener(OnClickChampLeagueButton);
        if(champManager.IsInitialized == false)
        {
            champManager.Initialize();
        }
        else
        {
            // Offline marks the champ step done, but the join-state branches below still run.
            if(NetworkManager.IsOffLine)
            {
                GameGlobalData.isCompleteChampLeagueNetwork = true;
            }
            if(champManager.LeagueData.MyInfo.IsJoinedLeague())
            {
                Debug.Log("1-1 리그 가입 상태");
                AlreadyLeagueJoined();
            }
            else
            {
                Debug.Log("1-2 리그 미 가입 상태");
                // For players not joined: those who cleared every level are join candidates, those
                // in the last stage get the button and a league status check, and the rest only
                // mark the step done.
                if(champManager.IsUserClearAllLevel())
                {
                    Debug.Log("1-2-1 리그 가입 대상 ");
                    Debug.Log("LeagueTargetButNotJoined");
                    champManager.ShowChampButton();
                    LeagueTargetButNotJoined();
                }
                else if(champManager.IsUserInLastStage())
                {
                    Debug.Log("1-2-2 리그 가입 조건 미달");
                    Debug.Log("NotLeagueTargetButInLastStage");
                    champManager.ShowChampButton();
                    NotLeagueTargetButInLastStage();
                }
                else
                {
                    GameGlobalData.isCompleteChampLeagueNetwork = true;
                }
            }
        }
        
        // The time-out handler is removed through OnDestroyActions.
        if( champManager.IsPlayerJoinedLeague() )
        {
            champManager.LeagueData.LeagueInfo.OnLeagueTimeOver += OnLeagueTimeOverInLobby;
            OnDestroyActions += () =>
            {
                if(champManager != null) champManager.LeagueData.LeagueInfo.OnLeagueTimeOver -= OnLeagueTimeOverInLobby;
            };
        }
    }

    /// <summary>
    /// For a joined player: a league that has ended is closed out, and a running one is resumed,
    /// switching to the coming-soon state once every champ level is cleared.
    /// </summary>
    private void AlreadyLeagueJoined()
    {
        if(champManager.IsLeagueOn() == false)
        {
            Debug.Log("1-1-1 리그 종료 됨");
            OnLeagueFinished();
        }
        else
        {
            champManager.OnLeagueAlreadyJoined();

            if(champManager.IsUserClearAllChampLevel())
            {
                OnUserClearAllChampLevel();
            }
        }
    }
    private void OnLeagueTimeOverInLobby()
    {
        Debug.Log("리그 시간 종료 됨 ");

        //보물섬 중에는 시간 넘어가지 않도록 처리
        if(GameGlobalData.isTreasureMap)
        {
            return;
        }

        // Marks the player as no longer joined and turns the crown play button into coming soon
        // before the reward check.
        champManager.LeagueData.MyInfo.SetLeagueJoinStatus(false);
        Singleton<StageManager>.Instance.ChangeCrownPlayButtonToComingSoon();
        
        RewardAndComingSoon();
    }

    /// <summary>
    /// Runs one champ league reward check at a time. On response it marks the champ step done. With
    /// a reward it shows coming soon, then the reward popup; without one, it shows coming soon only
    /// to players who cleared every level. The top ranker portrait is shown in both cases.
    /// </summary>
    private void RewardAndComingSoon()
    {
        Debug.Log("RewardAndComingSoon");
        if(inProgress_RewardAndComingSoon)
        {
            return;
        }
        inProgress_RewardAndComingSoon = true;

        champManager.NetCheckLeagueReward(rewardExist => 
        {
            Debug.Log("NetCheckLeagueReward : " + rewardExist);
            GameGlobalData.isCompleteChampLeagueNetwork = true;
            inProgress_RewardAndComingSoon = false;
            if(rewardExist)
            {
                isRewardEarnedWhenTimeOver = true;
                //최종보스전 보상 체크해서 True라면.. -> 리워드 팝업 띄우기
                champManager.ShowComingSoonPopupForNoMoreLevel();
                champManager.ShowRewardPopup();
            }
            else
            {
                isRewardEarnedWhenTimeOver = true;
                if(champManager.IsUserClearAllLevel())
                {
                    champManager.ShowComingSoonPopupForNoMoreLevel();
                }
            }
            champManager.ShowTopRankerPortrait(champManager.RewardInfo.winnerInfo);
        });
    }

    /// <summary>
    /// Handles a league that ended before the lobby opened. The player becomes not qualified and
    /// not joined, the button shows without the crown play button, the current ranking is kept as
    /// the previous ranking, and the reward check follows.
    /// </summary>
    private void OnLeagueFinished()
    {
        Debug.Log("1-1-1-1 리그 종료 처리 ");
        //로비에 들어왔을 때 시간이 지나있는 경우.
        champManager.playerState = PlayerState.NOT_QUALIFIED;
        champManager.IsJoinedPreviousLeague = true;
        champManager.LeagueData.MyInfo.SetLeagueJoinStatus(false);
        
        champManager.ShowChampButton();
        Singleton<StageManager>.Instance.HideCrownPlayButton();

        champManager.LeagueData.PrevRankingList = champManager.LeagueData.RankingList;
        champManager.ShowTopRankgerPortrait();

        RewardAndComingSoon();
    }

    /// <summary>
    /// Shows the reward popup when a reward exists, and marks the champ step done.
    /// </summary>
    private void OnCompleteNetCheckLeagueReward(bool rewardExist)
    {
        Debug.Log("1-1-1-1-1 리그 보상 체크  : " + rewardExist);
        if(rewardExist)
        { 
            champManager.ShowRewardPopup();
        }
        GameGlobalData.isCompleteChampLeagueNetwork = true;
    }

    /// <summary>
    /// Callback for NotLeagueTargetButInLastStage. Marks the champ step done, and shows the button
    /// when the check succeeded and the player is still in the last stage.
    /// </summary>
    private void OnCompleteNetCheckLeague(bool result)
    {
        Debug.Log("1-1-1-1-1-1-1 리그 상태 확인 완료 ");
        GameGlobalData.isCompleteChampLeagueNetwork = true;
        if(result == true && champManager.IsUserInLastStage())
        {
            champManager.ShowChampButton();
        }
    }

    /// <summary>
    /// If the league is already running there is nothing to check. Otherwise the status check runs
    /// with no failure callback.
    /// </summary>
    private void NotLeagueTargetButInLastStage()
    {
        if(champManager.IsLeagueOn())
        {
            GameGlobalData.isCompleteChampLeagueNetwork = true;
            return;
        }
        champManager.NetCheckLeague(OnCompleteNetCheckLeague, null);
    }

    /// <summary>
    /// For players who cleared every level but have not joined.
    /// </summary>
    private void LeagueTargetButNotJoined()
    {
        Debug.Log("1-2-1-1 리그 상태 확인 ");
        // The failure callback re-enables stage scrolling and marks the league network as complete.
        champManager.NetCheckLeague(OnCompleteNetCheckLeagueForJoin, () =>
        {
            Singleton<StageManager>.Instance.SetStageScrollEnable(true);
            GameGlobalData.isCompleteChampLeagueNetwork = true;
        });
    }

    /// <summary>
    /// Decides by IsLeagueOn, not by result. Not running: scrolling is re-enabled and the crown
    /// hidden, with coming soon shown only right after winning the last normal level. Running but
    /// not joinable: crown hidden, coming soon shown, scrolling re-enabled. Joinable: a join
    /// request follows. The champ step is marked done on return, before any join request completes.
    /// </summary>
    private void OnCompleteNetCheckLeagueForJoin(bool result)
    {
        if(champManager.IsLeagueOn() == false)
        {
            Debug.Log("1-2-1-1-1 리그 진행중 아님 ");
            Singleton<StageManager>.Instance.SetStageScrollEnable(true);
            champManager.HideCrownPlayButton();

            if(GameGlobalData.NowPlayLevelSuccess && GameGlobalData.NowPlayLevel == GameGlobalData.GameMaxLevel)
            {
                champManager.ShowComingSoonPopupForNoMoreLevel();
            }
        }
        else
        {
            Debug.Log("1-2-1-1-2 리그 진행중 ");

            if (champManager.IsLeagueJoinable() == false)
            {
                Debug.Log("1-2-1-1-2-1 리그가 참가 불가 상태 ");
                champManager.HideCrownPlayButton();
                champManager.ShowComingSoonPopupForNoMoreLevel();
                Singleton<StageManager>.Instance.SetStageScrollEnable(true);
            }
            else
            {
                Debug.Log("1-2-1-1-2-2 리그가 참가 가능 상태");
                champManager.NetJoinLeague(OnCompleteNetJoinLeague,() =>
                {
                    Singleton<StageManager>.Instance.SetStageScrollEnable(true);
                });
            }
        }
        GameGlobalData.isCompleteChampLeagueNetwork = true;
    }

    /// <summary>
    /// Scrolling is re-enabled either way. On success the player joins and the champ ranking is
    /// fetched; on failure the crown is hidden, coming soon is shown and the champ step is marked
    /// done.
    /// </summary>
    private void OnCompleteNetJoinLeague(bool result)
    {
        Singleton<StageManager>.Instance.SetStageScrollEnable(true);
        if(result)
        {
            Debug.Log("1-2-1-1-2-2-1 리그 참가 성공 ");
            champManager.OnLeagueJoined(true);
            champManager.NetChampRank(OnCompleteNetChampRank);
        }
        else
        {
            Debug.Log("1-2-1-1-2-2-2 리그 참가 실패 ");
            champManager.HideCrownPlayButton();
            champManager.ShowComingSoonPopupForNoMoreLevel();
            GameGlobalData.isCompleteChampLeagueNetwork = true;
        }
    }

    /// <summary>
    /// On failure, starts pulling the ranking unless a pull is already running. The champ step is
    /// marked done either way.
    /// </summary>
    private void OnCompleteNetChampRank(bool result)
    {
        if(result == false)
        {
            if(champManager.IsPullingRanking == false)
            {
                champManager.PullLeagueRank();
            }
        }
        GameGlobalData.isCompleteChampLeagueNetwork = true;
    }

    public void ShowChampButton(bool bShow)
    {
        uiChampBtn.SetActive(bShow);
    }

    #region OnClickButton
    /// <summary>
    /// Acts only in the last stage. Before every level is cleared it shows the league info; after
    /// that, it queues the join-failed popup unless a reward check is in progress.
    /// </summary>
    private void OnClickChampLeagueButton()
    {
        if(champManager.IsUserInLastStage())
        {
            if(champManager.IsUserClearAllLevel() == false)
            {
                champManager.ShowChampInfoPopup();
            }
            else
            {
                if(inProgress_RewardAndComingSoon == true)
                {
                    return;
                }
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__LEAGUE_JOIN_FALED);
            }
        }
    }
    #endregion OnClickButton

    public void SetChampButtonAnimatorTrigger(string triggerName)
    {
        if(animator == null) return;  
        animator.SetTrigger(triggerName);
    }

    /// <summary>
    /// Fetches champ map data only past the last normal level. With GameMaxLevel 100, level 100
    /// cleared or level 101 qualifies; level 100 not cleared does not.
    /// </summary>
    private void GetChampLeagueMapData()
    {
        if(GameGlobalData.isClearLevel == true)
        {
            if(Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.GameMaxLevel)
            {
                CheckMapData();
            }
        }
        else
        {
            if(Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.GameMaxLevel + 1)
            {
                Debug.Log("GameGlobalData.champ_league_start_level " + GameGlobalData.champ_league_start_level);
                Debug.Log("GameGlobalData.champ_league_use_level " + GameGlobalData.champ_league_use_level);
                CheckMapData();
            }
        }
    }

    /// <summary>
    /// When the server's start and use levels match the config, cached data is loaded and topped up
    /// in chunks of at most 50, but only when the player's league level plus 5 exceeds the cached
    /// count. Example: with use level 120, 50 cached and league level 48, 53 &gt; 50, so 50 more
    /// are fetched from start + 50; with 100 cached and league level above 95, the last 20 are
    /// fetched. If the config differs, data is fetched from the start level, at most 50 entries.
    /// </summary>
    private void CheckMapData()
    {
        if(Singleton<NetworkManager>.Instance.GetStartLevel() == GameGlobalData.champ_league_start_level &&
            Singleton<NetworkManager>.Instance.GetUseLevel() == GameGlobalData.champ_league_use_level)
        {
            Singleton<NetworkManager>.Instance.SetLocalChampMapData();
            if(Singleton<NetworkManager>.Instance.champMapDatatList.Count < GameGlobalData.champ_league_start_level +  GameGlobalData.champ_league_use_level - 1)
            {
                if(Singleton<NetworkManager>.Instance.champMapDatatList.Count < GameGlobalData.champ_league_use_level)
                {
                    //내 레벨보다 5단계 이상일시만.
                    if(Singleton<MetaContentsManager>.Instance.champLeagueManager.GetPlayerLeagueLevel() + 5 > Singleton<NetworkManager>.Instance.champMapDatatList.Count)
                    {
                        if(GameGlobalData.champ_league_use_level - Singleton<NetworkManager>.Instance.champMapDatatList.Count > 50)
                        {
                            Singleton<NetworkManager>.Instance.GetChampMapData(OnCompleteChampMapdate, GameGlobalData.champ_league_start_level + Singleton<NetworkManager>.Instance.champMapDatatList.Count, 50);                   
                        }
                        else
                        {
                            Singleton<NetworkManager>.Instance.GetChampMapData(OnCompleteChampMapdate, GameGlobalData.champ_league_start_level + Singleton<NetworkManager>.Instance.champMapDatatList.Count, GameGlobalData.champ_league_use_level - Singleton<NetworkManager>.Instance.champMapDatatList.Count);                   
                        }
                    }
                }
                else
                {
                    // All use levels are cached but the total is short of start + use - 1, so
                    // levels 1 to start - 1 are fetched under the same league-level test.
                    if(GameGlobalData.champ_league_start_level > 1 &&
                        Singleton<NetworkManager>.Instance.champMapDatatList.Count < GameGlobalData.champ_league_start_level +  GameGlobalData.champ_league_use_level - 1)
                        {
                            if(Singleton<MetaContentsManager>.Instance.champLeagueManager.GetPlayerLeagueLevel() + 5 > Singleton<NetworkManager>.Instance.champMapDatatList.Count)
                            {
                                Singleton<NetworkManager>.Instance.GetChampMapData(OnCompleteChampMapdate, 1, GameGlobalData.champ_league_start_level-1);                   
                            }
                        }
                }
            }
        }   
        else
        {
            //50개씩 채우기.
            if(GameGlobalData.champ_league_use_level > 50)
            {
                Singleton<NetworkManager>.Instance.GetChampMapData(OnCompleteChampMapdate, GameGlobalData.champ_league_start_level, 50);                    
            }
            else
            {
                Singleton<NetworkManager>.Instance.GetChampMapData(OnCompleteChampMapdate, GameGlobalData.champ_league_start_level, GameGlobalData.champ_league_use_level);                    
            }
        }
    }

    /// <summary>
    /// Marks champ map data as received only on success; the log line prints either way.
    /// </summary>
    private void OnCompleteChampMapdate(bool isSuccesss)
    {
        if(isSuccesss)
        {
            GameGlobalData.isGetChampLeagueMapdata = true;             
        }
        Debug.Log("Success get map data");
    }

    /// <summary>
    /// Shows coming soon once after the last champ level is cleared, resetting that flag. The crown
    /// button switches to coming soon every time.
    /// </summary>
    private void OnUserClearAllChampLevel()
    {
        if(champManager.IsClearLastChampLevel)
        {
            champManager.SetIsClearLastChampLevel(false);
            champManager.ShowComingSoonPopupForNoMoreLevel();
        }

        Singleton<StageManager>.Instance.ChangeCrownPlayButtonToComingSoon();
    }

#endregion 챔피언 리그

#region 팬페이지

    /// <summary>
    /// The fan page button shows only when online, from fanPageButtonLevel, and until it has been
    /// clicked once. Each showing logs an event.
    /// </summary>
    private void CheckFanPage()
    {
        FanPageButtonObject.SetActive(false);
        if(Application.internetReachability != NetworkReachability.NotReachable && 
            Singleton<NetworkManager>.Instance.userInfo.game_level >= GameGlobalData.fanPageButtonLevel &&
            Singleton<LocalDataManager>.Instance.GetFanPageClickInfo() == 0)
        {
            Singleton<FacebookManager>.Instance.FanPageAppEvent("0. Lobby Opened Like Button Actived");    
            FanPageButtonObject.SetActive(true);
        }
    }

    /// <summary>
    /// Records the click so the button stays hidden, then opens the page in the browser.
    /// </summary>
    public void OnClickFanPageButton()
    {
        Singleton<FacebookManager>.Instance.FanPageAppEvent("1. Like Button Click");
        Singleton<LocalDataManager>.Instance.SetFanPageClickInfo();
        FanPageButtonObject.SetActive(false);
        Application.OpenURL("https://www.facebook.com/ExampleGameFanPage/");
    }
    #endregion

#region 이벤트 미션
    public void OnClickEventMissionButton()
    {
        ShowEventMissionPopup(true);
    }
    
    [SerializeField, Header("이벤트 미션")] private GameObject goEventMissionButton = default;
    [SerializeField] private GameObject goEventMissionNoticeIcon = default;
    [SerializeField] private Text txtEventMissionRemainTime = default;
    private EventMission.EventMissionManager evtMission = null;

    public void SetActiveEventMissionNoticeIcon(bool bActive)
    {
        goEventMissionNoticeIcon.SetActive(bActive);
    }

    /// <summary>
    /// Event mission setup. The button starts hidden, three notifiers are subscribed and removed on
    /// destroy, and the current state is applied at once so the button matches it. A pending
    /// automatic popup is queued first on the normal map.
    /// </summary>
    private void InitEventMission()
    {
        goEventMissionButton.SetActive(false);

        if(evtMission == null)
        {
            evtMission = Singleton<MetaContentsManager>.Instance.eventMissionManager;
        }
        if(evtMission == null)
        {
            return;
        }

        evtMission.NotifierStateChange += OnEventMissionStateChange;
        evtMission.NotifierRemainTimeChange += OnEventMissionRemainTimeChange;
        evtMission.NotifierMissionComplete += OnMissionComplete;

        OnDestroyActions += () => 
        {
            if(evtMission != null)
            {
                evtMission.NotifierStateChange -= OnEventMissionStateChange;
                evtMission.NotifierRemainTimeChange -= OnEventMissionRemainTimeChange;
                evtMission.NotifierMissionComplete -= OnMissionComplete;
            }            
        };

        //런타임 처리
        OnEventMissionStateChange(evtMission.CurrentState);
        evtMission.DoStateAction();

        //로비 처리
        if (!GameGlobalData.isTreasureMap && evtMission.needToShowPopup)
        {
            evtMission.needToShowPopup = false;
            ShowEventMissionPopup(false);
        }
    }

    private void OnMissionComplete()
    {
        SetActiveEventMissionNoticeIcon(true);
    }

    /// <summary>
    /// In progress or all completed: the button, countdown and claim icon are shown, and in the
    /// first session of the day the popup is queued first. Any other state hides the button.
    /// </summary>
    private void OnEventMissionStateChange(EventMission.EventMissionManager.eState state)
    {
        if(state == EventMission.EventMissionManager.eState.INPROGRESS
            || state == EventMission.EventMissionManager.eState.ALL_MISSION_COMPLTED)
        {
            goEventMissionButton.SetActive(true);
            OnEventMissionRemainTimeChange(evtMission.RemainTime);
            SetActiveEventMissionNoticeIcon(evtMission.IsClaimableMissionExist());

            if (GameGlobalData.popupSession == 1)
            {
                ShowEventMissionPopup();
            }
        }
        else
        {
            goEventMissionButton.SetActive(false);
        }
    }

    /// <summary>
    /// Same format as RemainLeagueTimeCal: 86399 gives 23:59:59 and 86400 gives 1D 00:00:00.
    /// </summary>
    private void OnEventMissionRemainTimeChange(int time)
    {
        int RemainSec = time % 60;
        string strRemainSec = RemainSec.ToString();

        if (strRemainSec.Length == 1)
        {
            strRemainSec = "0" + strRemainSec;
        }

        time = time / 60;

        int RemainMin = time % 60;
        string strRemainMin = RemainMin.ToString();

        if (strRemainMin.Length == 1)
        {
            strRemainMin = "0" + strRemainMin;
        }

        time = time / 60;

        if (time < 24) //한 시간이라도 안넘어갔을 경우 정렬 (무시기능 발동)
        {
            string strRemainHour = time.ToString();
            if (strRemainHour.Length == 1)
            {
                strRemainHour = "0" + strRemainHour;
            }
            txtEventMissionRemainTime.text = strRemainHour + ":" + strRemainMin + ":" + strRemainSec;
        }
        else
        {
            int remainHour = time % 24;
            string strRemainHour = remainHour.ToString();
            if (strRemainHour.Length == 1)
            {
                strRemainHour = "0" + strRemainHour;
            }
            time = time / 24;
            string strRemainDAY = time.ToString() + "D ";
            txtEventMissionRemainTime.text = strRemainDAY + strRemainHour + ":" + strRemainMin + ":" + strRemainSec;
        }
    }

    /// <summary>
    /// Records whether the player opened the popup. Clicks go to the back of the queue; automatic
    /// openings go to the front.
    /// </summary>
    private void ShowEventMissionPopup(bool byButton = false)
    {
        EventMissionPopup.popupByButton = byButton;
        if(byButton)
        {
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__EVENT_MISSION);
        }
        else
        {
            POPUP_DEFINE.AddFirst(POPUP_DEFINE.POPUP__EVENT_MISSION);
        }
    }
#endregion 이벤트 미션
#region 가차 상점

    /// <summary>
    /// Event sale button visibility follows IsEventOn. While the event is on, the button image,
    /// countdown and click handler are attached, and the subscriptions are removed on destroy.
    /// </summary>
    private void CheckEventSale()
    {
        Debug.Log("EventSaleManager.Instance.IsEventOn" + Singleton<EventSaleManager>.Instance.IsEventOn());
        uiSaleBtn.SetActive(Singleton<EventSaleManager>.Instance.IsEventOn());
        if(Singleton<EventSaleManager>.Instance.IsEventOn())
        {
            Singleton<EventSaleManager>.Instance.AssignButtonImage(uiSaleBtn.SetBGImage);
            Singleton<EventSaleManager>.Instance.SubscribeRemainTimeChangeEvent(OnEventSaleRemainTimeChange);
            OnDestroyActions += () =>
            {
                if(Singleton<EventSaleManager>.Instance != null)
                {
                    Singleton<EventSaleManager>.Instance.UnsubscribeRemainTimeChangeEvent(OnEventSaleRemainTimeChange);    
                    Singleton<EventSaleManager>.Instance.CancelAssignButtonImage(uiSaleBtn.SetBGImage);
                }
            };
            uiSaleBtn.Btn.onClick.AddListener(OnClickEventSaleButton);
        }
    }

    /// <summary>
    /// A negative remaining time hides the button; otherwise the button shows days, hours, minutes
    /// and seconds.
    /// </summary>
    private void OnEventSaleRemainTimeChange(int remainTime)
    {
        if(remainTime < 0)
        {
            uiSaleBtn.SetActive(false);
        }
        else
        {
            uiSaleBtn.SetRemainTime(GameUtils.SecToDHMS(remainTime));
        }
    }

    /// <summary>
    /// Records the lobby icon as the source before queuing the starter pack popup.
    /// </summary>
    private void OnClickEventSaleButton()
    {
        if(Singleton<EventSaleManager>.Instance.IsEventOn())
        {
            GameGlobalData.specialPkgWhere = GameGlobalData.eSpecialPkgWhere.LOBBY_ICON;
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__EVENT_SALE_STRATERPACK);
        }
    }

    [SerializeField, Header("이벤트 세일")] public UIEventSaleBtn uiSaleBtn;

    /// <summary>
    /// Gacha tutorial. On: the overlay is shown, the gacha canvas is raised to 10, the popup
    /// blocker is hidden, POPUP_STATE is set to the gacha alert, and the gacha button is moved just
    /// after the overlay so it draws above it. Off: the canvas goes back to 8, the overlay is
    /// hidden and the button returns to its saved index. POPUP_STATE is left for ClickGachButton to
    /// reset.
    /// </summary>
    public void SetActiveGachaTutorial(bool bActive)
    {
        if (bActive)
        {
            GachaTutorialObject.SetActive(bActive);
            canvasGachaButton.sortingOrder = 10;
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
            POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP__GACHA_ALERT;
            prevGachaButtonSibilingIndex = gachaRect.GetSiblingIndex();
            gachaRect.SetSiblingIndex(GachaTutorialObject.transform.GetSiblingIndex() + 1);
        }
        else
        {
            canvasGachaButton.sortingOrder = 8;
            GachaTutorialObject.SetActive(bActive);
            gachaRect.SetSiblingIndex(prevGachaButtonSibilingIndex);
        }
    }

    public bool IsActiveGachaTutorial
    {
        get { return GachaTutorialObject.activeSelf; }
    }

    /// <summary>
    /// The closet badge follows GameGlobalData.isNewCloseGet every frame.
    /// </summary>
    private void CheckClosetStatus()
    {
        if (GameGlobalData.isNewCloseGet)
        {
            if (ClosetCompleteObject.activeSelf == false)
            {
                ClosetCompleteObject.SetActive(true);
            }
        }
        else
        {
            if (ClosetCompleteObject.activeSelf)
            {
                ClosetCompleteObject.SetActive(false);
            }
        }
    }


    /// <summary>
    /// Tutorial players get the gacha alert. Others get the gacha popup when exposure is 1 and a
    /// free draw is ready. isFirstSessionShowGachaPopup is true only when the ID is collected for
    /// startup ordering.
    /// </summary>
    public void CheckGachaTutorial()
    {
        if( Singleton<NetworkManager>.Instance.is_tutorial == 1 )
        {
            if (GameGlobalData.isCheckedGameStartUpPopup == false)
            {
                //GameGlobalData.isCheckedGameStartUpPopup가 False일 경우에는 우선순위로 순서가 들어간다.
                GameGlobalData.isFirstSessionShowGachaPopup = true;
                this.AddFirstShowPopupList(POPUP_DEFINE.POPUP__GACHA_ALERT);
            }
            else
            {
                GameGlobalData.isFirstSessionShowGachaPopup = false;
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__GACHA_ALERT);
            }
        }
        else if (GameGlobalData.gacha_popup_exposure == 1 && Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
        {
            if (GameGlobalData.isCheckedGameStartUpPopup == false)
            {
                //GameGlobalData.isCheckedGameStartUpPopup가 False일 경우에는 우선순위로 순서가 들어간다.
                //가차 보상 팝업은 우선순위로 뜨고, (CheckGachaTutorial) 그 후 무료실행 팝업이 뜬다.
                GameGlobalData.isFirstSessionShowGachaPopup = true;
                AddFirstShowPopupList(POPUP_DEFINE.POPUP__GACHA);
            }
            else
            {
                GameGlobalData.isFirstSessionShowGachaPopup = false;
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__GACHA);
            }            
        }
    }

    /// <summary>
    /// Runs every frame. The gacha button stays hidden until gacha status has been fetched and the
    /// welcome-back response has arrived. Once shown, a ready free draw (time at or below 0) shows
    /// the complete badge and animation; otherwise the normal animation plays.
    /// </summary>
    private void CheckGachaStatus()
    {
        if (GameGlobalData.isSuccessGachaNetwork == false
            || GameGlobalData.isResonseWelcomebackOver7days ==false)
        {
            if (gachaRect.gameObject.activeSelf)
            {
                gachaRect.gameObject.SetActive(false);
            }
        }
        else
        {
            if (gachaRect.gameObject.activeSelf == false)
            {
                gachaRect.gameObject.SetActive(true);
            }

            if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
            {
                if (GachaCompleteObject.activeSelf == false)
                {
                    GachaCompleteObject.SetActive(true);
                }

                if (GachaCompleteAni.activeSelf == false)
                {
                    GachaCompleteAni.SetActive(true);
                }

                if (GachaNormalAni.activeSelf == true)
                {
                    GachaNormalAni.SetActive(false);
                }
            }
            else
            {
                if (GachaCompleteObject.activeSelf == true)
                {
                    GachaCompleteObject.SetActive(false);
                }                

                if (GachaCompleteAni.activeSelf == true)
                {
                    GachaCompleteAni.SetActive(false);
                }

                if (GachaNormalAni.activeSelf == false)
                {
                    GachaNormalAni.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// During the tutorial alert, a click clears POPUP_STATE and puts the gacha popup at the front;
    /// otherwise it is queued normally.
    /// </summary>
    public void ClickGachButton()
    {
        if( POPUP_DEFINE.GetNowPopupState() == POPUP_DEFINE.POPUP__GACHA_ALERT)
        {
            POPUP_DEFINE.POPUP_STATE = 0;
            POPUP_DEFINE.AddFirst(POPUP_DEFINE.POPUP__GACHA);
        }
        else
        {
            GameGlobalData.isFirstSessionShowGachaPopup = false; // 세션 시작 시 체크를 위해
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__GACHA);
        }
    }

    public void ClickCostumeButton()
    {
        POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__CLOSET);
    }
#endregion 가차 상점

#region 웰컴백 이벤트
    /// <summary>
    /// Checked once per session when welcome-back info exists. A valid offer (time left and sid
    /// above 0) queues the welcome message; otherwise the welcome-back step is marked done here.
    /// </summary>
    private void CheckWelcomebackEvent()
    {
        if (Singleton<NetworkManager>.Instance.welcomeback != null
            && GameGlobalData.checkWelcomeback == false)
        {
            GameGlobalData.checkWelcomeback = true;
            if (Singleton<NetworkManager>.Instance.welcomeback.remain_time > 0
                && Singleton<NetworkManager>.Instance.welcomeback.sid > 0)
            {
                if (GameGlobalData.isCheckedGameStartUpPopup == false)
                {
                    this.AddFirstShowPopupList(POPUP_DEFINE.POPUP__WELCO_MSG);
                }
                else
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__WELCO_MSG);
                }
            }
            else
            {
                GameGlobalData.isCompleteWelcomeBackNetwork = true;
            }
        }
    }

    /// <summary>
    /// Requested once per session. The counter is raised before the request so showAutoLevelPopup
    /// waits for it.
    /// </summary>
    private void CheckWelcomeBackOver7Days()
    {
        if (GameGlobalData.isRequestWelcomebackOver7days) return;

        waitForCompleteCount++;
        Singleton<NetworkManager>.Instance.GetWelcomebackOver7daysInfo(OnGetWelcomebackOver7DaysInfo, FailGetWelcombackOver7DaysInfo);
    }

    /// <summary>
    /// Collects the 7-day info or reward popup ID for startup ordering, then sets the response and
    /// completion flags.
    /// </summary>
    private void OnGetWelcomebackOver7DaysInfo()
    {
        waitForCompleteCount--;
        GameGlobalData.isRequestWelcomebackOver7days = true;
        if (Singleton<NetworkManager>.Instance.IsWelcomebackOver7DaysUser())
        {
            if (Singleton<NetworkManager>.Instance.CanReceiveOver7DaysReward() == false)
            {
                AddFirstShowPopupList(POPUP_DEFINE.POPUP__WELCO_7DAYS_INFO);
            }
            else
            {
                // 받을 보상이 있다.
                AddFirstShowPopupList(POPUP_DEFINE.POPUP__WELCO_7DAYS_REWARD);
            }
        }
        GameGlobalData.isResonseWelcomebackOver7days = true;
        GameGlobalData.isCompleteWelcomeBackNetwork = true;
    }

    /// <summary>
    /// Marks the welcome-back step done so startup ordering can continue. The response flag stays
    /// false, which keeps the gacha button hidden through CheckGachaStatus.
    /// </summary>
    private void FailGetWelcombackOver7DaysInfo()
    {
        GameGlobalData.isCompleteWelcomeBackNetwork = true;
    }
#endregion 웰컴백 이벤트

#region NOTICE
    /// <summary>
    /// The notice button starts hidden, and clicks open the notice popup only when POPUP_STATE is
    /// 0. After the first initialized value, the button follows noticeExist.
    /// </summary>
    private void InitNotice()
    {
        uiNotice.gameObject.SetActive(false);
        uiNotice.BtnNotice.OnClickAsObservable()
                    .Subscribe((_) =>
                    {
                        if (POPUP_DEFINE.POPUP_STATE == 0)
                        {
                            PopupSingleton<NoticePopup>.Instance.ShowPopup();
                        }
                    });

        GameGlobalData.noticeInfo.initalized
                    .Where((bool a) => a == true)
                    .First()
                    .Subscribe((_) => 
                    {
                        GameGlobalData.noticeInfo.noticeExist
                                    .Subscribe((bool isExist) => 
                                    {
                                        uiNotice.SetActiveButton(isExist);
                                    });
                    });
    }

    /// <summary>
    /// Queues the notice alarm when a notice exists and one of them is forced.
    /// </summary>
    private void CheckNotice()
    {
        if (GameGlobalData.noticeInfo.noticeExist.Value && GameGlobalData.noticeInfo.IsForceNoticeExist())
        {
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__NOTICE_ALARM);
        }
    }
    #endregion

#region One Clear

    /// <summary>
    /// The one-clear button starts hidden, clicks queue its info popup, and the lock state is
    /// applied at once. After initialization the button shows while the event is on, the finish
    /// event is hooked, and the remaining time and unlock level are bound to the button with AddTo
    /// so the bindings end with the lobby GameObject.
    /// </summary>
    private void InitOneClear()
    {
        uiOneTry.gameObject.SetActive(false);
        uiOneTry.BtnOneClear.OnClickAsObservable()
                        .Subscribe((_) => 
                        {
                            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__ONE_CLEAR_INFO);
                        });

        SetOncClearButtonLock(GameGlobalData.oneClearInfo.IsLocked());

        GameGlobalData.oneClearInfo.initalized
                        .Where((bool a) => a == true)
                        .First()
                        .Subscribe((_) => 
                        {
                            if(uiOneTry != null)
                            {
                                uiOneTry.gameObject.SetActive(GameGlobalData.oneClearInfo.IsEventOn());
                            }

                            if(GameGlobalData.oneClearInfo.IsEventOn())
                            {
                                GameGlobalData.oneClearInfo.OnEventFinish += OnOneClearEventFinished;
                                OnDestroyActions += () =>
                                {
                                    if(GameGlobalData.oneClearInfo != null)
                                    {
                                        GameGlobalData.oneClearInfo.OnEventFinish -= OnOneClearEventFinished;
                                    }
                                };
                            }

                            // Unity's null test on this is true once the component is destroyed,
                            // so no bindings are made after the lobby is gone.
                            if(this != null)
                            {
                                GameGlobalData.oneClearInfo.remainTime
                                            .Subscribe((int sec) => 
                                            {
                                                if(uiOneTry != null)
                                                {
                                                    uiOneTry.SetRemainTime(sec);
                                                }
                                            }).AddTo(this.gameObject);
                                GameGlobalData.oneClearInfo.startLevel
                                            .Subscribe((int lv) =>
                                            {
                                                if(uiOneTry != null)
                                                {
                                                    uiOneTry.SetUnlockLevelText(lv);
                                                }
                                            }).AddTo(this.gameObject);
                            }
                        });
    }
    private void OnOneClearEventFinished()
    {
        if(uiOneTry != null && uiOneTry.gameObject != null)
        {
            uiOneTry.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Locked: not clickable, lock icon and unlock level shown, remaining time hidden, hat at half
    /// alpha. Unlocked is the reverse, with a white hat.
    /// </summary>
    private void SetOncClearButtonLock(bool bLocked)
    {
        uiOneTry.BtnOneClear.interactable = !bLocked;
        uiOneTry.SetActiveLockIcon(bLocked);
        uiOneTry.SetActiveUnlockText(bLocked);
        uiOneTry.SetActiveRemainText(!bLocked);

        if(bLocked)
        {
            uiOneTry.SetHatColor(new Color(1f,1f,1f,0.5f));
        }
        else
        {
            uiOneTry.SetHatColor(Color.white);
        }
    }
#endregion One Clear

#region OptimoveTargeting

    /// <summary>
    /// Shows the targeting popup once at session start. It is skipped when the manager is absent,
    /// the popup was already shown, or it already ran this session.
    /// </summary>
    private void InitOptimoveTargeting()
    {
        if(optiManager == null)
        {
            optiManager = Singleton<MetaContentsManager>.Instance.optimoveManager;
        }
        if(optiManager == null)
        {
            return;
        }
        if(optiManager.IsPopupShowed())
        {
            return;
        }
        if(optiManager.IsPopupShowedOnSessionStart)
        {
            return;
        }
        optiManager.SetPopupShowedOnSessionStart();
        optiManager.ShowPopup();
    }

#endregion OptimoveTargeting

#region 피기 뱅크
    
    /// <summary>
    /// Marks the piggy popup as opened by the player before it is queued.
    /// </summary>
    public void OnClickPiggyBankButton()
    {
        PiggyBankPopup.byUser = true;
        ShowPiggyPopup(false);
    }

    /// <summary>
    /// Coin animation: one coin every 0.1 seconds, PiggInfo.earnCoin coins in total, each ending in
    /// CoinFull.
    /// </summary>
    public void ShowCoinToPiggyBank()
    { 
        showingPiggyCoinEarn = true;
        StartCoroutine(CoinToPiggy());
    }

    private IEnumerator CoinToPiggy()
    {
        WaitForSeconds wait = new WaitForSeconds(0.1f);

        for (int i = 0; i < piggyBank.PiggInfo.earnCoin; ++i)
        {
            ShowPiggyCoinEarning(CoinFull, i);
            yield return wait;
        }
    }

    /// <summary>
    /// Piggy bank setup: subscribes to info updates (removed on destroy), refreshes the UI once and
    /// runs the manager's state action.
    /// </summary>
    private void InitPiggyBank()
    {
        if(piggyBank == null)
        {
            piggyBank = Singleton<MetaContentsManager>.Instance.piggyBank;
        }
        if(piggyBank == null)
        {
            return;
        }
        piggyBank.NotifierInfoUpdated += OnPiggyInfoUpdated;
        OnDestroyActions += () =>
        {
            if(piggyBank != null)
            {
                piggyBank.NotifierInfoUpdated -= OnPiggyInfoUpdated;
            }
        };

        OnPiggyInfoUpdated();
        piggyBank.DoStateAction();
    }
    private void OnPiggyInfoUpdated()
    {
        piggyBank.Log();
        UpdatePiggBankUI();
    }
    /// <summary>
    /// Hidden when the bank is not available, and left unchanged during the coin animation. The
    /// first time after clearing a level the piggy popup is queued once, tracked by a PlayerPrefs
    /// key. The count shows the previous amount while locally earned coins are still to be
    /// animated. The full sprite shows when the displayed amount reaches the maximum.
    /// </summary>
    private void UpdatePiggBankUI()
    {
        if(!piggyBank.IsAvailable())
        {
            uiPiggyBank.SetActive(false);
            return;
        }
        if(showingPiggyCoinEarn)
        {
            return;
        } 
        if(GameGlobalData.isClearLevel && PlayerPrefs.GetInt(PiggyBankManager.KEY_PIGGY_FIRST, 0) == 0)
        {
            PlayerPrefs.SetInt(PiggyBankManager.KEY_PIGGY_FIRST, 1);
            ShowPiggyPopup();
        }
        uiPiggyBank.SetActive(true);
        //IF 이전 코인 있으면 이전 코인이 보여야만함
        if(piggyBank.coinEarnedLocal)
        {
            displayedCoin = piggyBank.PrevCoin;
        }
        else
        {
            displayedCoin = piggyBank.SavedCoin;
        }

        uiPiggyBank.SetPiggyCoin(displayedCoin, piggyBank.MaximumCoin);
        uiPiggyBank.SetPiggy(displayedCoin >= piggyBank.MaximumCoin);
    }

    /// <summary>
    /// Durations, in seconds, of the two legs of a coin's flight.
    /// </summary>
    private float   piggyAroundTime = 0.5f;
    private float   piggyMoveTime   = 0.5f;
    /// <summary>
    /// Spawns a pooled coin scattered around the player's picture, moves it to a random nearby
    /// point, then into the piggy bank pivot, and calls OnArrived. The 60-unit scatter radius is
    /// scaled by this transform's lossyScale.x; at 0.01 it is 0.6 world units.
    /// </summary>
    private void ShowPiggyCoinEarning( Action<Transform, int> OnArrived, int indexCoin)
    {
        GameObject go = PoolManager.Pools[GameConstant.POOL_GOODS].Spawn(GameConstant.GOODS_PREFAB_COIN).gameObject;
        Transform coin = go.transform;
        coin.SetParent(uiPiggyBank.transform);
        coin.localScale = Vector3.one * 0.75f;

        Vector3 targetPos = Singleton<StageManager>.Instance.myPicture.position;
        float RADIUS_GOODS_SCATTER = 60.0f;
        float radious = RADIUS_GOODS_SCATTER * (float)this.transform.lossyScale.x;
        targetPos += (Vector3)(UnityEngine.Random.insideUnitCircle * radious);

        coin.position = targetPos;

        Vector3 aroundPos = targetPos + (Vector3)(UnityEngine.Random.insideUnitCircle * radious);
        coin.DOMove(aroundPos, piggyAroundTime).SetEase(DG.Tweening.Ease.InOutQuad).
            OnComplete(() =>
            {
                coin.DOMove(uiPiggyBank.CoinPivotPosition, piggyMoveTime).SetEase(DG.Tweening.Ease.InSine).
                OnComplete(() =>
                {
                    OnArrived(coin, indexCoin);
                });
            });
    }

    /// <summary>
    /// Bounce of a rejected coin: downward, turned by up to 30 degrees either way, 200 units, over
    /// 0.2 seconds.
    /// </summary>
    private float   reflectAngle    = 30f;
    private float   reflectDistance = 200f;
    private float   reflectTime     = 0.2f;

    /// <summary>
    /// Bounces a coin away and returns it to the pool. The first coin turns on the refuse look. The
    /// coin with index earnCoin - 1 turns it off and clears coinEarnedLocal and
    /// showingPiggyCoinEarn, ending the animation state.
    /// </summary>
    private void CoinFull(Transform item, int indexCoin)
    {
        Vector3 angle = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-reflectAngle, reflectAngle)) * Vector3.down * reflectDistance;

        if(indexCoin == 0)
        {   
            uiPiggyBank.SetRefuseCoin(true);
        }

        AudioManager.PlayEffect(SoundCommon.PIGGY_COIN_REJECT);
        item.DOMove(item.position + angle, reflectTime).SetEase(DG.Tweening.Ease.OutSine).
            OnComplete(() =>
            {
                PoolManager.Pools[GameConstant.POOL_GOODS].Despawn(item, PoolManager.Pools[GameConstant.POOL_GOODS].transform);
                if(indexCoin == (piggyBank.PiggInfo.earnCoin - 1))
                {
                    uiPiggyBank.SetRefuseCoin(false);
                    piggyBank.coinEarnedLocal = false;
                    showingPiggyCoinEarn = false;
                }
            });
    }

    /// <summary>
    /// addFirst puts the piggy popup at the front of the queue; otherwise it goes to the back.
    /// </summary>
    private void ShowPiggyPopup(bool addFirst = false)
    {
        if(addFirst)
        {
            POPUP_DEFINE.AddFirst(POPUP_DEFINE.POPUP__PIGGY_BANK);
        }
        else
        {
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__PIGGY_BANK);
        }
    }

#endregion

#region (Refactor phase 1) 팝업 order 처리 개선 함수들
    //초기화 후, 부트시에만 사용.
    public void ClearFirstShowPoupupList()
    {
        // Called at the start of Start, and by startup ordering on the treasure map.
        listFirstShowPopup.Clear();
    }

    //부트 시 팝업 order에 넣기 위해 ID리스트를 먼저 모은 뒤에 정렬 작업.
    public void AddFirstShowPopupList(int popupID)
    {
        // Duplicates are ignored, so several checks can report the same popup.
        if (listFirstShowPopup.Contains(popupID) == false)
        {
            listFirstShowPopup.Add(popupID);
        }
    }

    /// <summary>
    /// Pushes an ID only if it was collected. This lets OrderingStartUpPopups list fixed groups
    /// without showing popups no check asked for.
    /// </summary>
    private void PushLastPopup(int popupID)
    {
        if (listFirstShowPopup.Contains(popupID))
        {
            POPUP_DEFINE.PushLast(popupID);
        }
    }
#endregion (Refactor phase 1) 팝업 order 처리 개선 함수들

#region (Refactor phase 2) 레벨 종료 / 게임 부팅 팝업 오더링

    /// <summary>
    /// Reorders popups earned by a finished level and releases the popup hold. When the lobby is
    /// not ready yet, a coroutine repeats the readiness test every frame and does both once it
    /// passes.
    /// </summary>
    public void StartLevelEndPopupSequence()
    {
        if(CanProceedEndPopupSequence())
        {
            OrderingLevelEndPopups();
            this.waitUpdatePopups = false;
        }
        else
        {
            StartCoroutine(WaitForLobbyStartComplete(()=>
            {
                OrderingLevelEndPopups();
                this.waitUpdatePopups = false;
            }));
        }
    }

    /// <summary>
    /// Level-end ordering waits for Start to finish, for a running league reward check, for the
    /// stmManager hold and for a quest tutorial game result. When offline, the quest tutorial wait
    /// is dropped instead of blocking.
    /// </summary>
    private bool CanProceedEndPopupSequence()
    {
        if(Singleton<Lobby>.Instance.LobbyStartComplete == false)
        {
            return false;
        }
        if(GameGlobalData.CheckingLeagueReward)
        {
            return false;
        }
        if(stmManager.IsHoldForEndPopupOrdering())
        {
            return false;
        }
        if(GameGlobalData.WaitForGameEndResultForQuestTuto)
        {
            if(Singleton<InternetReachabilityWatcher>.Instance.State != InternetReachabilityWatcher.eState.ONLINE)
            {
                GameGlobalData.WaitForGameEndResultForQuestTuto = false;
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The condition is checked before the first yield, so a lobby that is already ready runs
    /// OnCompleted in the same frame.
    /// </summary>
    private IEnumerator WaitForLobbyStartComplete(Action OnCompleted)
    {
        while(CanProceedEndPopupSequence() == false)
        {
            yield return null;
        }
        OnCompleted();
    }

    /// <summary>
    /// Reorders level-end popups only after a played level, after startup ordering, and on the
    /// normal map. It walks listLevelEndPopupIDs from last to first, calling MoveLast for each. The
    /// POPUP__REVIEW entry first reruns CheckReviewPopup, and the league start entry moves its
    /// whole group of league IDs in a fixed order. The queue is printed before and after.
    /// </summary>
    private void OrderingLevelEndPopups()
    {
        if (GameGlobalData.isPlayerEverPlayLevel == false)
        {
            Debug.Log("[Popup] LevelEnd - Never play levels... ");
            return;
        }
        if (GameGlobalData.isCheckedGameStartUpPopup == false)
        {
            Debug.Log("[Popup] LevelEnd - Not finish StartUp Popups... ");
            return;
        }

        if (GameGlobalData.isTreasureMap) { return; }

        Debug.Log("Before");
        POPUP_DEFINE.Print();
        for (int i = GameGlobalData.listLevelEndPopupIDs.Count - 1; i >= 0; i--)
        {
            int popupId = GameGlobalData.listLevelEndPopupIDs[i];
            switch (popupId)
            {
                case POPUP_DEFINE.POPUP__REVIEW:
                    CheckReviewPopup();
                    POPUP_DEFINE.MoveLast(popupId);
                    break;

                // 리그전 팝업류
                case POPUP_DEFINE.POPUP__LEAGUE_START:
                    POPUP_DEFINE.MoveLast(POPUP_DEFINE.POPUP__RANKING);
                    POPUP_DEFINE.MoveLast(POPUP_DEFINE.POPUP__LEAGUE_INFO);
                    POPUP_DEFINE.MoveLast(29);
                    POPUP_DEFINE.MoveLast(30);
                    POPUP_DEFINE.MoveLast(31);

                    POPUP_DEFINE.MoveLast(POPUP_DEFINE.POPUP__LEAGUE_JOIN);
                    POPUP_DEFINE.MoveLast(POPUP_DEFINE.POPUP__LEAGUE_START);

                    POPUP_DEFINE.MoveLast(POPUP_DEFINE.POPUP__LEAGUE_PROMOTION);
                    POPUP_DEFINE.MoveLast(POPUP_DEFINE.POPUP__LEAGUE_DEMOTION);
                    break;
                default:
                    POPUP_DEFINE.MoveLast(popupId);
                    break;
            }
        }
        Debug.Log("After");
        POPUP_DEFINE.Print();
    }

    /// <summary>
    /// Runs each frame until the startup popups have been ordered. It then unlocks stage picture
    /// moves and scrolling and orders them, once per session.
    /// </summary>
    private void CheckStartUpPopupList()
    {
        if (GameGlobalData.isCheckedGameStartUpPopup == false)
        {
            if (IsReadyForStartUpPopupSequence())
            {
                GameGlobalData.isCheckedGameStartUpPopup = true;
                Singleton<StageManager>.Instance.isPicMove = false;
                Singleton<StageManager>.Instance.stageScroll.enabled = true;

                OrderingStartUpPopups();
            }            
        }
    }

    /// <summary>
    /// Ready when the gacha, league, welcome-back and champ league steps are done and stmManager is
    /// not holding.
    /// </summary>
    private bool IsReadyForStartUpPopupSequence()
    {
        if(GameGlobalData.isCompleteGachaNetwork == false)
        {
            return false;
        }
        if(GameGlobalData.isCompleteLeagueNetwork == false)
        {
            return false;
        }
        if(GameGlobalData.isCompleteWelcomeBackNetwork == false)
        {
            return false;
        }
        if(GameGlobalData.isCompleteChampLeagueNetwork == false)
        {
            return false;
        }
        if(stmManager.IsHoldForStartPopupOrdering())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Pushes collected startup popups in the order of listGameStartUpPopupIDs, walked from last to
    /// first. The level popup is pushed without being collected when game_level is within
    /// GameMaxLevel. The welcome message, league start and 88 entries expand into fixed groups, and
    /// restore also needs restored items. On the treasure map the collected list is cleared and the
    /// level popup skipped, so nothing is pushed.
    /// </summary>
    private void OrderingStartUpPopups()
    {
        if (GameGlobalData.isTreasureMap)
        {
            this.ClearFirstShowPoupupList();
        }

        for (int i = GameGlobalData.listGameStartUpPopupIDs.Count - 1; i >= 0; i--)
        {
            if (GameGlobalData.listGameStartUpPopupIDs[i] == POPUP_DEFINE.POPUP__LEVEL)
            {
                if (Singleton<NetworkManager>.Instance.userInfo.game_level <= GameGlobalData.GameMaxLevel && !GameGlobalData.isTreasureMap)
                {
                    GameGlobalData.NowPlayLevel = Singleton<NetworkManager>.Instance.userInfo.game_level;
                    POPUP_DEFINE.PushLast(POPUP_DEFINE.POPUP__LEVEL);
                }
            }
            // 웰컴 메세지 안에서처리
            else if (GameGlobalData.listGameStartUpPopupIDs[i] == POPUP_DEFINE.POPUP__WELCO_MSG)
            {
                // 보상 있는 웰컨까지.
                PushLastPopup(POPUP_DEFINE.POPUP__WELCO_MSG);

                //7일 복귀형
                PushLastPopup(POPUP_DEFINE.POPUP__WELCO_7DAYS_REWARD);
                PushLastPopup(POPUP_DEFINE.POPUP__WELCO_7DAYS_INFO);
            }
            // 리그전 팝업류
            else if (GameGlobalData.listGameStartUpPopupIDs[i] == POPUP_DEFINE.POPUP__LEAGUE_START)
            {
                PushLastPopup(POPUP_DEFINE.POPUP__RANKING);
                PushLastPopup(POPUP_DEFINE.POPUP__LEAGUE_INFO);
                PushLastPopup(29);
                PushLastPopup(30);
                PushLastPopup(31);

                PushLastPopup(POPUP_DEFINE.POPUP__LEAGUE_JOIN);
                PushLastPopup(POPUP_DEFINE.POPUP__LEAGUE_START);

                PushLastPopup(POPUP_DEFINE.POPUP__LEAGUE_PROMOTION);
                PushLastPopup(POPUP_DEFINE.POPUP__LEAGUE_DEMOTION);
            }
            else if( GameGlobalData.listGameStartUpPopupIDs[i] == 59)
            {
                this.PushLastPopup(59);
            }
            else if(GameGlobalData.listGameStartUpPopupIDs[i] == 88)
            {
                this.PushLastPopup(86);
                this.PushLastPopup(87);
                this.PushLastPopup(88);
            }
            else if(GameGlobalData.listGameStartUpPopupIDs[i] == POPUP_DEFINE.POPUP__RESTORE)
            {
                if(Singleton<ReceiptStash>.Instance.IsExistRestoredItems())
                {
                    this.PushLastPopup(POPUP_DEFINE.POPUP__RESTORE);
                }
            }
            else if(listFirstShowPopup.IndexOf(GameGlobalData.listGameStartUpPopupIDs[i]) != -1 )
            {
                POPUP_DEFINE.PushLast(GameGlobalData.listGameStartUpPopupIDs[i]);
            }
        }
    }

    /// <summary>
    /// Runs only when online and a receipt stash exists. Pending receipts start a restore, and its
    /// completion is awaited. For items already restored, the restore popup goes right after a
    /// queued level popup, or to the back.
    /// </summary>
    private void CheckReceipts()
    {
        if(UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        if(Singleton<ReceiptStash>.Instance == null)
        {
            return;
        }
        if(Singleton<ReceiptStash>.Instance.IsReceiptExist())
        {
            Singleton<ReceiptStash>.Instance.StartRestore();
            Singleton<ReceiptStash>.Instance.notifyRestoreFinished += OnReceiptRestoreComplete;
            OnDestroyActions += () =>
            {
                if(Singleton<ReceiptStash>.Instance != null)
                {
                    Singleton<ReceiptStash>.Instance.notifyRestoreFinished -= OnReceiptRestoreComplete;
                }
            };
        }
        else if(Singleton<ReceiptStash>.Instance.IsExistRestoredItems())
        {
            if (POPUP_DEFINE.IsContain(POPUP_DEFINE.POPUP__LEVEL))
            {
                POPUP_DEFINE.Insert(POPUP_DEFINE.GetIndex(POPUP_DEFINE.POPUP__LEVEL) + 1, POPUP_DEFINE.POPUP__RESTORE);
            }
            else
            {
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__RESTORE);
            }
        }
    }

    /// <summary>
    /// Unsubscribes itself first; the later -= from OnDestroyActions then has no effect. Before
    /// startup ordering the restore popup is collected; afterwards it goes after a queued level
    /// popup, or to the back.
    /// </summary>
    private void OnReceiptRestoreComplete()
    {
        Singleton<ReceiptStash>.Instance.notifyRestoreFinished -= OnReceiptRestoreComplete;
        if (GameGlobalData.isCheckedGameStartUpPopup == false)
        {
            AddFirstShowPopupList(POPUP_DEFINE.POPUP__RESTORE);
        }
        else if (POPUP_DEFINE.IsContain(POPUP_DEFINE.POPUP__LEVEL))
        {
            POPUP_DEFINE.Insert(POPUP_DEFINE.GetIndex(POPUP_DEFINE.POPUP__LEVEL) + 1, POPUP_DEFINE.POPUP__RESTORE);
        }
        else
        {
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__RESTORE);
        }
    }

#endregion    

#region DAILY MISSION
    /// <summary>
    /// Initializes stmManager, subscribes its countdown (removed on destroy) and shows the current
    /// time once.
    /// </summary>
    private void InitSTM()
    {
        if(stmManager == null)
        {
            stmManager = Singleton<MetaContentsManager>.Instance.stmManager;
        }
        Debug.Log("[STM] INIT");
        stmManager.Init();
        stmManager.OnReaminTimeChange += RemainDailyTimeCal;
        RemainDailyTimeCal(stmManager.RemainTime);
        OnDestroyActions += () =>
        {
            if(stmManager != null)
            {
                stmManager.OnReaminTimeChange -= RemainDailyTimeCal;
            }
        };
    }

    /// <summary>
    /// Effective level: game_level plus one after a cleared level.
    /// </summary>
    private int UserLevel
    {
        get
        {
            if (GameGlobalData.isClearLevel)
            {
                return Singleton<NetworkManager>.Instance.userInfo.game_level + 1;
            }
            return Singleton<NetworkManager>.Instance.userInfo.game_level;
        }
    }

    /// <summary>
    /// Shows idle gift boxes for gift levels at or above the effective level and clears slots whose
    /// level has already been passed. Example: effective level 40 with gift levels 35, 42 and 50
    /// clears slot 0 and shows slots 1 and 2. There can be at most three gift levels, the size of
    /// aryGiftBoxes.
    /// </summary>
    public void SpawnGiftIdleBoxes()
    {
        if(stmManager == null)
        {
            return;
        }

        int[] gids;
        stmManager.GetGiftBoxGids(out gids);
        for (int i = 0; i < gids.Length; ++i)
        {
            if (gids[i] >= UserLevel)
            {
                SpawnBox(gids[i], i, true);
            }
            else
            {
                if (aryGiftBoxes[i] != null)
                {
                    DespawnBox(i);
                }
            }
        }
    }

    /// <summary>
    /// Ignores out-of-range indexes and empty slots. Otherwise it deactivates the box, returns it
    /// to the stage pool and clears the slot.
    /// </summary>
    private void DespawnBox(int index)
    {
        if (aryGiftBoxes != null && index < aryGiftBoxes.Length && aryGiftBoxes[index] != null)
        {
            aryGiftBoxes[index].gameObject.SetActive(false);
            PoolManager.Pools["PoolManager_Stage"].Despawn(aryGiftBoxes[index], PoolManager.Pools["PoolManager_Stage"].transform);
            aryGiftBoxes[index] = null;
        }
    }

    /// <summary>
    /// On a stage change, pending gift boxes in the previous stage are removed, and those in the
    /// new stage are shown idle.
    /// </summary>
    private void RefreshBoxes(int prevStageNumber, int CurrenStageNumber)
    {
        if(stmManager == null)
        {
            return;
        }

        int[] gids;
        stmManager.GetGiftBoxGids(out gids);
        for (int i = 0; i < gids.Length; ++i)
        {
            if (gids[i] >= UserLevel)
            {
                if (IsLevelInStage(gids[i], prevStageNumber))
                {
                    Debug.Log("DespawnGift : " + prevStageNumber);
                    DespawnBox(i);
                }
                else if (IsLevelInStage(gids[i], CurrenStageNumber))
                {
                    Debug.Log("SpawnGift : " + CurrenStageNumber);
                    SpawnBox(gids[i], i, true);
                }
            }
        }
    }

    /// <summary>
    /// Stages hold 15 levels each: level 30 is stage 2 and level 31 is stage 3.
    /// </summary>
    private bool IsLevelInStage(int level, int stage)
    {
        int stageNumber = ((level - 1) / 15) + 1;
        return stageNumber == stage;
    }

    /// <summary>
    /// Transparent blocker kept on during the gift-box animation steps.
    /// </summary>
    [SerializeField] GameObject goTransparentBlocker = null;

    /// <summary>
    /// Gift box reveal. Blocks input and jumps home, then for each of three gift levels scrolls to
    /// it, lands a box with sound and waits a second. It unblocks for the daily mission info popup,
    /// blocks again to scroll back to the player's level, unblocks, and finally calls
    /// stmManager.OnFXFinished. Gift levels are read when the steps are built, not when they run.
    /// </summary>
    public void ShowSTMFX()
    {
        try
        {
            doSequencer.Clear();
            doSequencer.Add(new DoInstant(() =>
            {
                goTransparentBlocker.SetActive(true);
            }));
            doSequencer.Add(new DoInstant(Singleton<StageManager>.Instance.JumpToHome));
            doSequencer.Add(new DoDelay(0.5f));

            int firstLevel = stmManager.GetFirstGiftGID();
            doSequencer.Add(new DoWait((OnFinished) =>
            {
                Singleton<StageManager>.Instance.ScrollToLevelBall(firstLevel, OnFinished);
            }));
            doSequencer.Add(new DoInstant(() =>
            {
                AudioManager.PlayEffect(SoundCommon.GIFT_BOX_LAND);
                SpawnBox(firstLevel, 0);
            }));
            doSequencer.Add(new DoDelay(1.0f));

            int secondLevel = stmManager.GetSecondGiftGID();
            doSequencer.Add(new DoWait((OnFinished) =>
            {
                Singleton<StageManager>.Instance.ScrollToLevelBall(secondLevel, OnFinished);
            }));
            doSequencer.Add(new DoInstant(() =>
            {
                AudioManager.PlayEffect(SoundCommon.GIFT_BOX_LAND);
                SpawnBox(secondLevel, 1);
            }));
            doSequencer.Add(new DoDelay(1.0f));

            int thirdLevel = stmManager.GetThirdGiftGID();
            doSequencer.Add(new DoWait((OnFinished) =>
            {
                Singleton<StageManager>.Instance.ScrollToLevelBall(thirdLevel, OnFinished);
            }));
            doSequencer.Add(new DoInstant(() =>
            {
                AudioManager.PlayEffect(SoundCommon.GIFT_BOX_LAND);
                SpawnBox(thirdLevel, 2);
            }));
            doSequencer.Add(new DoDelay(1.0f));

            doSequencer.Add(new DoInstant(() =>
            {
                goTransparentBlocker.SetActive(false);
            }));
            doSequencer.Add(new DoWait(PopupSingleton<DailyMissionInfoPopup>.Instance.ShowPopup));

            doSequencer.Add(new DoInstant(() =>
            {
                goTransparentBlocker.SetActive(true);
            }));
            doSequencer.Add(new DoWait((OnFinished) =>
            {
                Singleton<StageManager>.Instance.ScrollToLevelBall(Singleton<NetworkManager>.Instance.userInfo.game_level, OnFinished);
            }));

            doSequencer.Add(new DoInstant(() =>
            {
                goTransparentBlocker.SetActive(false);
            }));

            doSequencer.StartSequence(stmManager.OnFXFinished);
        }
        catch(Exception e)
        {
            // An exception while building or starting the sequence is logged, and the blocker is
            // hidden so lobby input is not left blocked.
            Debug.LogErrorFormat("[STM] Exception occured while ShowSTMFX {0} {1}", e.Message, e.Source);
            goTransparentBlocker.SetActive(false);
        }
    }

    /// <summary>
    /// Reuses the slot's box or spawns one from the stage pool. It fires the idle or landing
    /// trigger numbered index + 1 (index 0 gives suffix 1), and parents the box at the level ball's
    /// centre at 0.7 scale. index must be 0 to 2.
    /// </summary>
    private void SpawnBox(int level, int index, bool isIdle = false)
    {
        Transform giftBox = null;
        if (this.aryGiftBoxes[index] == null)
        {
            giftBox = PoolManager.Pools["PoolManager_Stage"].Spawn("FX_DailyMissionLobbyBox");
            this.aryGiftBoxes[index] = giftBox;
        }
        else
        {
            giftBox = this.aryGiftBoxes[index];
            giftBox.gameObject.SetActive(true);
        }

        Animator animator = giftBox.GetComponent<Animator>();
        if (isIdle)
        {
            animator.SetTrigger("DailyMissionLobbyBoxIdle" + (index + 1));
        }
        else
        {
            animator.SetTrigger("DailyMissionLobbyBox" + (index + 1));
        }

        Transform target = Singleton<StageManager>.Instance.FindLevelball(level);
        giftBox.SetParent(target);
        giftBox.localPosition = Vector3.zero;
        giftBox.localScale = Vector3.one * 0.7f;
    }

    /// <summary>
    /// Clears all three gift box slots.
    /// </summary>
    public void RemoveAllGiftBoxes()
    { 
        for (int i = 0; i < 3; ++i)
        {
            if (aryGiftBoxes[i] != null)
            {
                DespawnBox(i);
            }
        }
    }
#endregion

#region WELROLIN HAPPINESS
    [Header("조이스 행복도")]
    public GameObject goWelrolinHappinessButton = default;
    public RectTransform welrolinHappinessRect = default;
    public Text  DailyRemainText = default;
    /// <summary>
    /// The daily mission popup opens only when POPUP_STATE is 0.
    /// </summary>
    public void OnClickWelrolinHappinessButton()
    {
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        if (POPUP_DEFINE.POPUP_STATE == 0)
        {
            PopupSingleton<DailyMissionPopup>.Instance.ShowPopup(false);
        }
    }

    public void SetActiveWelrolinHappinessButton(bool bActive)
    {
        goWelrolinHappinessButton.SetActive(bActive);
    }

    /// <summary>
    /// Stage change hook; forwards to RefreshBoxes.
    /// </summary>
    public void OnStageRefresh(int prev, int current)
    {
        RefreshBoxes(prev, current);
    }
    #endregion
#region MY COMMENT

    /// <summary>
    /// Daily mission countdown, called on every time change from stmManager; same format as
    /// RemainLeagueTimeCal.
    /// </summary>
    private void RemainDailyTimeCal(int time)
    {
        int RemainSec = time % 60;
        string strRemainSec = RemainSec.ToString();

        if (strRemainSec.Length == 1)
        {
            strRemainSec = "0" + strRemainSec;
        }

        time = time / 60;

        int RemainMin = time % 60;
        string strRemainMin = RemainMin.ToString();

        if (strRemainMin.Length == 1)
        {
            strRemainMin = "0" + strRemainMin;
        }

        time = time / 60;

        if (time < 24) //한 시간이라도 안넘어갔을 경우 정렬 (무시기능 발동)
        {
            string strRemainHour = time.ToString();
            if (strRemainHour.Length == 1)
            {
                strRemainHour = "0" + strRemainHour;
            }            
            DailyRemainText.text = strRemainHour + ":" + strRemainMin + ":" + strRemainSec;
        }
        else
        {
            int remainHour = time % 24;
            string strRemainHour = remainHour.ToString();
            if (strRemainHour.Length == 1)
            {
                strRemainHour = "0" + strRemainHour;
            }
            time = time / 24;
            string strRemainDAY = time.ToString() + "D ";
            DailyRemainText.text = strRemainDAY + strRemainHour + ":" + strRemainMin + ":" + strRemainSec;
        }
    }
#endregion
}
