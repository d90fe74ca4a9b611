/*
 * Runs a timed, server-backed three-gift mission as a state machine. Awake registers one State per
 * eState in the FSM and enters UNKNOWN. Each call to Init runs the current state's OnState
 * handler, which is how polling states advance. NOT_INIT fetches the day's data, and
 * OnResultWelrolinHappiness fills data, starts a countdown and picks the next state. READY waits
 * for the success or fail counts, REQUEST_MISSON_START fetches the gift levels, and SHOW_FX waits
 * for OnFXFinished. IN_PROGRESS and GIVE_REWARD open the reward popup once UserLevel reaches a
 * gift level, and when the countdown runs out, TIMEOVER resets and refetches.
 */
using DG.Tweening;
using Firebase.Analytics;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class STMManger : MonoBehaviour
{
    /// <summary>
    /// The values double as FSM state IDs through an int cast. UNKNOWN = -1 is the ID passed to
    /// fsm.Start.
    /// </summary>
    public enum eState
    {
        UNKNOWN = -1,

        NOT_INIT = 0,       // 매일 조이어 상태를 불러옴
        DISABLED,           // 오늘은 상태가 활성화 되어있지 않음
        NOT_A_TARGET,       // 오늘은 상태가 활성화 되어있지만, 유저는 대상 레벨에 미달
        READY,              // 대상 레벨임, 시작 조건을 체크 중
        REQUEST_MISSON_START,// 레벨 성공 및 실패횟수 조건을 체크완료, 미션시작 조이상태를 받음
        SHOW_FX,            // 조이상태 변경 FX가 재생
        IN_PROGRESS,        // FX 종료 후 미션 진행 중, 보상 획득을 체크함
        GIVE_REWARD,        // 보상 팝업을 호출하여 보상받기
        ALL_REWARD_EARNED,  // 3개의 보상을 다 받은 상태

        OFF_LINE,

        TIMEOVER,
    }

    /// <summary>
    /// Minimum UserLevel at which the mission applies, checked by IsPassLevelTest.
    /// </summary>
    public static int StartLevel = 26;
    public static int Show_SuccessCount = 2;                        // FX 발생 조건 성공횟수 2번
    public static int Show_FailCount = 1;                           // FX 발생 조건 실패횟수 1번
    /// <summary>
    /// When GameMaxLevel minus game_level is at most this, no new mission starts. For example, max
    /// 500 and level 460 leaves a gap of 40, so the state becomes DISABLED.
    /// </summary>
    public static int MaxLevelGap = 45;

    /// <summary>
    /// feeling is the number of rewarded gifts cast to this enum: 0 ANGRY, 1 BORING, 2 JOYFUL, 3
    /// HAPPIEST. The later names are aliases that share those values.
    /// </summary>
    public enum WelrolinStatus
    {
        ANGRY,
        BORING,
        JOYFUL,
        HAPPIEST,
        SAD = ANGRY,
        BAD = ANGRY,
        HAPPY = BORING,
        LOVE = JOYFUL,
    }


    /// <summary>
    /// Holds the server-provided gift levels (listGID), the gifts already rewarded, the remaining
    /// seconds and the per-step reward lists.
    /// </summary>
    STMData data = new STMData();
    StateMachine.FSM fsm = new StateMachine.FSM();

    /// <summary>
    /// Counted by callers through the Increase and Reset methods, and read only by the READY check.
    /// Both are zeroed on entering READY and in ResetAll.
    /// </summary>
    int successCount = 0;
    int failCount = 0;

    WelrolinStatus feeling = WelrolinStatus.ANGRY;
    public WelrolinStatus WelrolinFeeling { get { return feeling; } }

    /// <summary>
    /// Invoked on every tick with the new remaining seconds, which can be zero or negative on the
    /// last tick.
    /// </summary>
    public System.Action<int> OnReaminTimeChange;
    public System.Action NotifierTimeOver;

    /// <summary>
    /// Mirrors the last ChangeState target. It is used for logging and by OnGiveRewardResult, while
    /// fsm.CurrentState is the authority elsewhere.
    /// </summary>
    eState currentStateName = eState.UNKNOWN;
    /// <summary>
    /// The state to re-enter when connectivity returns. UNKNOWN means none is remembered.
    /// </summary>
    eState beforeOfflineState = eState.UNKNOWN;

    /// <summary>
    /// Handle from LifeManager.CreateTimer. It is killed before a new timer is created, so only one
    /// timer decrements remainTime.
    /// </summary>
    Coroutine coroutineRemainTimer = null;

    private void Awake()
    {
        InitStates();
    }

    /// <summary>
    /// Every state must be registered before fsm.Start, because FSM.changeState ignores unknown
    /// IDs. Start(-1) bypasses ChangeState, so currentStateName is set by hand here.
    /// </summary>
    private void InitStates()
    {
        InitStateUnknown();
        InitStateNotInit();
        InitStateDisabled();
        InitStateNotTarget();
        InitStateReady();
        InitStateReqMissionStart();
        InitStateShowFX();
        InitStateInProgress();
        InitStateGiveReward();
        InitStateAllRewardEarned();

        InitStateOffline();
        InitStateTimeOver();

        currentStateName = eState.UNKNOWN;
        fsm.Start(-1);
    }

    /// <summary>
    /// UNKNOWN has no enter handler, so nothing is requested until the first Init call runs its
    /// OnState and moves to NOT_INIT.
    /// </summary>
    public void Init()
    {
        Singleton<Lobby>.Instance.SetActiveWelrolinHappinessButton(false);

        Debug.Log("[STM] INIT State : " + fsm.CurrentState.ID);

        fsm.CurrentState.OnState();
    }

    /// <summary>
    /// The gift getters return -1 unless exactly three gift levels are loaded.
    /// </summary>
    public int GetFirstGiftGID()
    {
        if (data.listGID.Count != 3)
            return -1;

        return data.listGID[0];
    }

    public int GetSecondGiftGID()
    {
        if (data.listGID.Count != 3)
            return -1;

        return data.listGID[1];
    }

    public int GetThirdGiftGID()
    {
        if (data.listGID.Count != 3)
            return -1;

        return data.listGID[2];
    }

    /// <summary>
    /// Levels left until the gift, computed as gift level minus game_level. For example, a gift at
    /// 40 with level 35 gives 5. It is negative once passed, and without three gifts the fixed
    /// defaults are returned.
    /// </summary>
    public int RemainLevelToFirstGift()
    {
        if (data.listGID.Count != 3)
            return 2;

        return (data.listGID[0] - Singleton<NetworkManager>.Instance.userInfo.game_level);
    }

    public int RemainLevelToSecondGift()
    {
        if (data.listGID.Count != 3)
            return 7;

        return (data.listGID[1] - Singleton<NetworkManager>.Instance.userInfo.game_level);
    }

    public int RemainLevelToThirdGift()
    {
        if (data.listGID.Count != 3)
            return 14;

        return (data.listGID[2] - Singleton<NetworkManager>.Instance.userInfo.game_level);
    }

    /// <summary>
    /// Index must be 0 to 2. Outside that range, the list access throws when three gifts are
    /// loaded.
    /// </summary>
    public int GetGiftGIDByIndex(int index)
    {
        if (data.listGID.Count != 3)
            return -1;

        return data.listGID[index];
    }

    /// <summary>
    /// Parses a comma list such as "30,35,42" into [30,35,42]. The list is cleared first, so null
    /// or empty input leaves no gifts, which IsMissionInProgress reads as no mission. Each piece
    /// must parse as an int.
    /// </summary>
    private void ParseGIDs(string rawData)
    {
        data.listGID.Clear();

        if(string.IsNullOrEmpty(rawData))
        {
            return;
        }

        string[] gids = rawData.Split(',');

        for(int i = 0; i < gids.Length; i++)
        {
            data.listGID.Add(int.Parse(gids[i]));
        }
    }
    
    /// <summary>
    /// Empty pieces are skipped, so "30," yields [30]. feeling is then recomputed from the new
    /// count.
    /// </summary>
    private void ParseRewardedGIDs(string rawData)
    {
        data.ListRewardedGID.Clear();

        if( string.IsNullOrEmpty(rawData) == false)
        {
            string[] gids = rawData.Split(',');

            for(int i = 0; i < gids.Length; i ++)
            {
                if(string.IsNullOrEmpty(gids[i])==false)
                    data.ListRewardedGID.Add(int.Parse(gids[i]));
            }
        }

        UpdateWelrolinFeeling();
    }

    /// <summary>
    /// For example, two rewarded gifts give (WelrolinStatus)2, which is JOYFUL.
    /// </summary>
    public void UpdateWelrolinFeeling()
    {
        feeling = (WelrolinStatus)data.ListRewardedGID.Count;
    }

    /// <summary>
    /// Marks the gift at index feeling as rewarded and advances feeling by one. It does nothing at
    /// HAPPIEST and needs listGID to have an entry at that index.
    /// </summary>
    public void MakeJoceyHappier()
    {
        if (feeling >= WelrolinStatus.HAPPIEST)
            return;

        data.ListRewardedGID.Add(data.listGID[(int)feeling]);

        feeling += 1;
    }

    public bool IsPassLevelTest()
    {
        return UserLevel >= StartLevel;
    }

    private void Print()
    {

    }

    public bool IsAvailable()
    {
        return (data.remainTime > 0);
    }

    public bool IsRewardedAll()
    {
        return (data.ListRewardedGID.Count == 3);
    }

    /// <summary>
    /// True when any gift level at or below UserLevel is not yet rewarded. For example, gifts
    /// [30,35,42] with [30] rewarded at level 36 returns true because of 35.
    /// </summary>
    public bool IsNeedToReward()
    {
        for(int i = 0; i < data.listGID.Count; i++)
        {
            if (data.listGID[i] <= UserLevel && data.ListRewardedGID.Contains(data.listGID[i]) == false)
                return true;
        }
            
        return false;
    }

    public bool IsMissionInProgress()
    {
        if (data.listGID.Count == 0)
            return false;

        return true;
    }

    /// <summary>
    /// True in UNKNOWN, NOT_INIT, GIVE_REWARD and SHOW_FX, where this machine has not settled.
    /// </summary>
    public bool IsHoldForStartPopupOrdering()
    {
        if (fsm.CurrentState.ID == (int)eState.UNKNOWN)
            return true;

        if (fsm.CurrentState.ID == (int)eState.NOT_INIT)
            return true;

        if (fsm.CurrentState.ID == (int)eState.GIVE_REWARD)
            return true;

        if (fsm.CurrentState.ID == (int)eState.SHOW_FX)
            return true;

        return false;
    }

    public bool IsHoldForEndPopupOrdering()
    {
        if (fsm.CurrentState.ID == (int)eState.REQUEST_MISSON_START)
            return true;

        if (fsm.CurrentState.ID == (int)eState.SHOW_FX)
            return true;

        return false;
    }

    public int RemainTime
    {
        get { return data.remainTime; }
    }

    /// <summary>
    /// Callback for the LifeManager timer. It subtracts the elapsed seconds, notifies listeners and
    /// triggers time-over at zero or below.
    /// </summary>
    private void OnTick(int sec)
    {
        data.remainTime -= sec;

        if (OnReaminTimeChange != null)
            OnReaminTimeChange(data.remainTime);

        if (data.remainTime <= 0)
            OnTimeOver();
    }

    /// <summary>
    /// The timer is stopped first so further ticks cannot repeat the time-over transition.
    /// </summary>
    private void OnTimeOver()
    {
        if (coroutineRemainTimer != null)
            Singleton<LifeManager>.Instance.KillTimer(coroutineRemainTimer);

        if (NotifierTimeOver != null)
            NotifierTimeOver();

        ChangeState(eState.TIMEOVER);
    }

    public bool IsNeedToCheckCondition()
    {
        return (fsm.CurrentState.ID == (int)eState.READY);
    }

    public bool IsDisabled()
    {
        return (fsm.CurrentState.ID == (int)eState.DISABLED);
    }

    public void IncreaseSuccessCount()
    {
        successCount++;
    }

    public void ResetSuccessCount()
    {
        successCount = 0;
    }

    public void IncreaseFailCount()
    {
        failCount++;
    }

    public void ResetFailCount()
    {
        failCount = 0;
    }

    /// <summary>
    /// Fills three slots with the gift levels not yet rewarded and uses -1 for rewarded or missing
    /// ones. For example, gifts [30,35,42] with [30] rewarded give [-1,35,42].
    /// </summary>
    public void GetGiftBoxGids(out int[] gids)
    {
        gids = new int[] { -1, -1, -1 };

        for(int i = 0; i < 3; i ++)
        {
            if(data.listGID.Count >= i+1 && data.ListRewardedGID.Contains(data.listGID[i] )== false)
            {
                gids[i] = data.listGID[i];
            }
        }
    }

    int UserLevel
    {
        get
        {
            // 클리어시 타일 조건이 맞지 않은 상황 대응
            if (GameGlobalData.isClearLevel)
                return Singleton<NetworkManager>.Instance.userInfo.game_level + 1;

            return Singleton<NetworkManager>.Instance.userInfo.game_level;
        }
    }

    /// <summary>
    /// currentStateName is set before the transition because enter handlers such as GiveReward and
    /// CheckReward can call ChangeState again. The nested call must leave the final name in place.
    /// </summary>
    private void ChangeState(eState newState)
    {
        Debug.LogFormat("[STM] Change State {0} -> {1}", currentStateName.ToString(), newState.ToString());

        currentStateName = newState;

        fsm.Transition((int)newState);        
    }

    public bool IsInProgress()
    {
        return (fsm.CurrentState.ID == (int)eState.IN_PROGRESS);
    }

    // ##### UNKNOWN 상태 ######
    private void InitStateUnknown()
    {
        // This state has only an OnState handler, so it is left only when Init runs.
        StateMachine.State stateUnknown = new StateMachine.State((int)eState.UNKNOWN);

        stateUnknown.OnStateHandler = () =>
        {
            ChangeState(eState.NOT_INIT);
        };
        
        fsm.AddState(stateUnknown);
    }

    /// <summary>
    /// Uses the raw game_level, not UserLevel.
    /// </summary>
    private bool IsUserReachLastStage()
    {
        if ((GameGlobalData.GameMaxLevel - Singleton<NetworkManager>.Instance.userInfo.game_level) <= MaxLevelGap)
            return true;

        return false;
    }

    // ##### INIT 상태 ######
    private void InitStateNotInit()
    {
        StateMachine.State stateNotInit = new StateMachine.State((int)eState.NOT_INIT);    

        stateNotInit.OnEnterHandler = () =>
        {
            if(GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            {
                Singleton<Lobby>.Instance.SetActiveWelrolinHappinessButton(false);
            }

            // The response is handled in OnResultWelrolinHappiness, which picks the next state.
            Singleton<NetworkManager>.Instance.ReqWelrolinHappiness(OnResultWelrolinHappiness);
        };

        fsm.AddState(stateNotInit);
    }

    /// <summary>
    /// A null response while unreachable goes to OFF_LINE and remembers NOT_INIT so the fetch is
    /// retried. A null response while reachable, or any code other than 200, goes to DISABLED.
    /// </summary>
    public void OnResultWelrolinHappiness(NetworkManager.RawGetWelrolinHappiness rawData)
    {
        if (rawData == null)
        {
            if( Application.internetReachability == NetworkReachability.NotReachable)
            {
                beforeOfflineState = eState.NOT_INIT;
                ChangeState(eState.OFF_LINE);
            }
            else
            {
                ChangeState(eState.DISABLED);
            }

            return;
        }

        if( rawData.code != 200)
        {
            ChangeState(eState.DISABLED);
            return;
        }
        

        // remainTime is set before the timer starts, so the first tick counts down from the server
        // value.
        data.remainTime = rawData.happinessRemainTime;


        ParseGIDs(rawData.happinessGids);
        ParseRewardedGIDs(rawData.happinessRewardedGids);

        data.listRewardInfo.Clear();

        // A reward id of 0 marks an empty slot and is skipped, so each step gets zero to five
        // pairs. happinessRewardInfo must not be null.
        foreach (var rewardInfo in rawData.happinessRewardInfo)
        {
            STMRewardInfo newInfo = new STMRewardInfo();
            newInfo.step = rewardInfo.step;

            if (rewardInfo.reward_1 != 0)
                newInfo.rewards.Add(new RewardPair(rewardInfo.reward_1, rewardInfo.reward_1_num));

            if (rewardInfo.reward_2 != 0)
                newInfo.rewards.Add(new RewardPair(rewardInfo.reward_2, rewardInfo.reward_2_num));

            if (rewardInfo.reward_3 != 0)
                newInfo.rewards.Add(new RewardPair(rewardInfo.reward_3, rewardInfo.reward_3_num));

            if (rewardInfo.reward_4 != 0)
                newInfo.rewards.Add(new RewardPair(rewardInfo.reward_4, rewardInfo.reward_4_num));

            if (rewardInfo.reward_5 != 0)
                newInfo.rewards.Add(new RewardPair(rewardInfo.reward_5, rewardInfo.reward_5_num));


            data.listRewardInfo.Add(newInfo);
        }

        if (coroutineRemainTimer !=null)
            Singleton<LifeManager>.Instance.KillTimer(coroutineRemainTimer);

        coroutineRemainTimer = Singleton<LifeManager>.Instance.CreateTimer(OnTick);


        // The order matters. The level test comes first, then an empty gift list (no mission
        // started yet: DISABLED near the last stage, READY otherwise), then all rewarded, then a
        // pending gift, and otherwise IN_PROGRESS.
        if ( IsPassLevelTest() == false )
        {
            ChangeState(eState.NOT_A_TARGET);
        }
        else if (data.listGID.Count == 0)
        {
            // 유저가 마지막 스테이지 유저면 진행하지 않음.
            if (IsUserReachLastStage())
            {
                ChangeState(eState.DISABLED);
            }
            else 
                ChangeState(eState.READY);
        }
        else if (IsRewardedAll())
        {
            Debug.Log("ALL_REWARD_EARNED");
            ChangeState(eState.ALL_REWARD_EARNED);
        }            
        else if (IsNeedToReward())
            ChangeState(eState.GIVE_REWARD);
        else
        {
            Debug.Log("IN_PROGRESS");

            ShowOnceADayPopup();

            Singleton<StageManager>.Instance.stageRectOcclusion.InitWelrolinFX();

            ChangeState(eState.IN_PROGRESS);
        }
    }
    /// <summary>
    /// The popup is queued at the front only when the local daily flag reads 0, and the flag is set
    /// so later calls skip it.
    /// </summary>
    void ShowOnceADayPopup()
    {
        if (Singleton<LocalDataManager>.Instance.GetOneDaySTM() == 0)
        {
            Singleton<LocalDataManager>.Instance.SetOneDaySTM();
            POPUP_DEFINE.AddFirst(POPUP_DEFINE.eType.stmOnceADay);
        }
    }

    /// <summary>
    /// Entering DISABLED clears progress and stops the countdown. With no OnState handler, Init
    /// does not move it on.
    /// </summary>
    private void InitStateDisabled()
    {
        StateMachine.State disabled = new StateMachine.State((int)eState.DISABLED);

        disabled.OnEnterHandler = () =>
        {
            ResetAll();

            if (coroutineRemainTimer != null)
                Singleton<LifeManager>.Instance.KillTimer(coroutineRemainTimer);
        };
        

        fsm.AddState(disabled);
    }

    private void RemoveAllBoxes()
    {
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
            Singleton<Lobby>.Instance.RemoveAllGiftBoxes();
    }

    /// <summary>
    /// Polled through Init, it moves to READY once UserLevel reaches StartLevel. The countdown
    /// started by the fetch keeps running meanwhile.
    /// </summary>
    private void InitStateNotTarget()
    {
        StateMachine.State notTarget = new StateMachine.State((int)eState.NOT_A_TARGET);

        notTarget.OnStateHandler = OnStateNotTarget;
        
        fsm.AddState(notTarget);
    }

    private void OnStateNotTarget()
    {
        if( IsPassLevelTest())
        {
            ChangeState(eState.READY);
        }
    }

    /// <summary>
    /// The counters restart on every entry, so results from before READY do not count. OnState
    /// moves on only when the start condition holds.
    /// </summary>
    private void InitStateReady()
    {
        StateMachine.State ready = new StateMachine.State((int)eState.READY);

        ready.OnEnterHandler = () =>
        {
            ResetSuccessCount();
            ResetFailCount();
        };

        ready.OnStateHandler = () =>
        {
            if (isFulfiledMissionStartCondition())
            {
                ChangeState(eState.REQUEST_MISSON_START);
            }
            else
                Debug.Log("[STM] 조건 만족 못함...");
        };

        fsm.AddState(ready);
    }

    /// <summary>
    /// Two successes or one failure are enough. For example, one success and no failures gives
    /// false, while any single failure gives true.
    /// </summary>
    private bool isFulfiledMissionStartCondition()
    {
        if (successCount >= Show_SuccessCount)
            return true;

        if (failCount >= Show_FailCount)
            return true;

        return false;
    }

    /// <summary>
    /// There is no OnState handler, so this state only waits for OnResultMissionStart.
    /// </summary>
    private void InitStateReqMissionStart()
    {
        StateMachine.State reqMissionStart = new StateMachine.State((int)eState.REQUEST_MISSON_START);

        reqMissionStart.OnEnterHandler = () =>
        {
            Singleton<NetworkManager>.Instance.ReqWelrolinHappinessStart(OnResultMissionStart);
        };

        fsm.AddState(reqMissionStart);
    }

    /// <summary>
    /// An empty result while online leaves the state unchanged. While offline, it remembers this
    /// state, so OFF_LINE re-enters it and the enter handler sends the request again.
    /// </summary>
    public void OnResultMissionStart(string gids)
    {
        if( string.IsNullOrEmpty(gids))
        {
            if( Application.internetReachability == NetworkReachability.NotReachable)
            {
                beforeOfflineState = eState.REQUEST_MISSON_START;
                ChangeState(eState.OFF_LINE);
            }

            return;
        }

        // STM start Event
        if (successCount >= Show_SuccessCount)
            Singleton<FacebookManager>.Instance.SendAppEventSTMStart(true);
        else
            Singleton<FacebookManager>.Instance.SendAppEventSTMStart(false);

        // The gift levels must be parsed before IN_PROGRESS spawns boxes and checks rewards.
        ParseGIDs(gids);
        ChangeState(eState.SHOW_FX);
    }	

    /// <summary>
    /// Both handlers play the FX, so an entry outside the lobby or on the treasure map is replayed
    /// by a later Init.
    /// </summary>
    private void InitStateShowFX()
    {
        StateMachine.State showFX = new StateMachine.State((int)eState.SHOW_FX);

        showFX.OnEnterHandler = ShowSTMFX;
        showFX.OnStateHandler = ShowSTMFX;

        fsm.AddState(showFX);
    }

    private void ShowSTMFX()
    {
        if (GameGlobalData.CURRENT_SCENE != GameGlobalData.LOBBY_SCENE)
            return;

        if (GameGlobalData.isTreasureMap)
            return;

        Singleton<Lobby>.Instance.ShowSTMFX();
    }

    /// <summary>
    /// Only valid in SHOW_FX. A call from any other state is logged and ignored.
    /// </summary>
    public void OnFXFinished()
    {
        if (fsm.CurrentState.ID != (int)eState.SHOW_FX)
        {
            Debug.LogError("[ERROR] OnFXFinished at : " + fsm.CurrentState.ID);
            return;
        }

        ChangeState(eState.IN_PROGRESS);        
    }

    private void InitStateInProgress()
    {
        StateMachine.State inProgress = new StateMachine.State((int)eState.IN_PROGRESS);

        inProgress.OnEnterHandler = OnEnterInProgress;
        inProgress.OnStateHandler = OnStateInProgress;

        fsm.AddState(inProgress);
    }

    /// <summary>
    /// Shows the button and idle boxes only in the lobby outside the treasure map. CheckReward may
    /// then move straight to GIVE_REWARD.
    /// </summary>
    private void OnEnterInProgress()
    {
        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            if(GameGlobalData.isTreasureMap == false)
            {
                Singleton<Lobby>.Instance.SetActiveWelrolinHappinessButton(true);
                Singleton<Lobby>.Instance.SpawnGiftIdleBoxes();
            }
        }

        CheckReward();
    }

    

    private void OnStateInProgress()
    {
        if(GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            if (GameGlobalData.isTreasureMap == false)
            {
                Singleton<Lobby>.Instance.SetActiveWelrolinHappinessButton(true);
                Singleton<Lobby>.Instance.SpawnGiftIdleBoxes();
            }
        }

        CheckReward();
    }

    private void CheckReward()
    {
        if (IsNeedToReward())
            ChangeState(eState.GIVE_REWARD);
    }

    private void InitStateGiveReward()
    {
        StateMachine.State giveReward = new StateMachine.State((int)eState.GIVE_REWARD);

        giveReward.OnEnterHandler = GiveReward;
        giveReward.OnStateHandler = GiveReward;

        fsm.AddState(giveReward);
    }

    /// <summary>
    /// The button is shown in every scene. Outside the lobby or on the treasure map it returns and
    /// stays in GIVE_REWARD until a later call. The first pending gift opens the popup and returns
    /// without a transition, because the outcome arrives through OnGiveRewardResult. With nothing
    /// pending, it goes to ALL_REWARD_EARNED or IN_PROGRESS.
    /// </summary>
    void GiveReward()
    {
        Singleton<Lobby>.Instance.SetActiveWelrolinHappinessButton(true);

        if (GameGlobalData.CURRENT_SCENE != GameGlobalData.LOBBY_SCENE)
            return;

        if (GameGlobalData.isTreasureMap)
            return;


        for(int i = 0; i < data.listGID.Count; i++)
        {
            if (UserLevel >= data.listGID[i] && data.ListRewardedGID.Contains( data.listGID[i] ) == false)
            {
                if (GameGlobalData.NowPlayLevelSuccess)
                {
                    // After a won level, the popup waits until the level-ball move ends. The
                    // callback then clears itself so the popup opens once.
                    Singleton<StageManager>.Instance.OnMoveToLevelBallFinished = () =>
                    {
                        PopupSingleton<DailyMissionPopup>.Instance.ShowPopup(true);
                        Singleton<StageManager>.Instance.OnMoveToLevelBallFinished = null;
                    };
                }
                else
                {
                    PopupSingleton<DailyMissionPopup>.Instance.ShowPopup(true);
                }

                return;
            }
        }

        if (IsRewardedAll())
            ChangeState(eState.ALL_REWARD_EARNED);
        else
            ChangeState(eState.IN_PROGRESS);
    }

    /// <summary>
    /// On success, GiveReward runs again to show the next pending gift or leave the state. On
    /// failure, it returns to IN_PROGRESS only if still in GIVE_REWARD.
    /// </summary>
    public void OnGiveRewardResult(bool result)
    {
        if (result)
            GiveReward();
        else
        {
            if (currentStateName == eState.GIVE_REWARD)
                ChangeState(eState.IN_PROGRESS);
        }
    }

    /// <summary>
    /// Index must be within the reward steps loaded by the last fetch.
    /// </summary>
    public STMRewardInfo GetRewardInfo(int index)
    {
        return data.listRewardInfo[index];
    }

    private void InitStateAllRewardEarned()
    {
        StateMachine.State allRewardEarned = new StateMachine.State((int)eState.ALL_REWARD_EARNED);

        allRewardEarned.OnEnterHandler = OnEnterAllRewardEarned;

        fsm.AddState(allRewardEarned);
    }

    /// <summary>
    /// The button stays visible and the boxes are removed. There is no OnState handler, so the
    /// state holds until something else changes it.
    /// </summary>
    private void OnEnterAllRewardEarned()
    {
        Singleton<Lobby>.Instance.SetActiveWelrolinHappinessButton(true);
        RemoveAllBoxes();
    }

    private void InitStateOffline()
    {
        StateMachine.State offline = new StateMachine.State((int)eState.OFF_LINE);

        offline.OnStateHandler = OnStateOffLine;
        
        fsm.AddState(offline);
    }

    /// <summary>
    /// Polled through Init. Once reachable, it re-enters the remembered state, which re-runs its
    /// enter handler, and then clears the memory. It falls back to NOT_INIT if nothing was
    /// remembered.
    /// </summary>
    private void OnStateOffLine()
    {
        if( Application.internetReachability != NetworkReachability.NotReachable)
        {
            if(beforeOfflineState != eState.UNKNOWN)
            {
                ChangeState(beforeOfflineState);
                beforeOfflineState = eState.UNKNOWN;
            }
            else
            {
                Debug.LogError("[STM] 오프라인에서 복구 - 이전 상태 모름 ");
                ChangeState(eState.NOT_INIT);
            }
        }
        
    }

    /// <summary>
    /// Entry resets progress, and the next Init goes to NOT_INIT to fetch a new day's data.
    /// </summary>
    private void InitStateTimeOver()
    {
        StateMachine.State timeover = new StateMachine.State((int)eState.TIMEOVER);
        
        timeover.OnEnterHandler = OnEnterTimeOver;

        timeover.OnStateHandler = () => 
        {             
             ChangeState(eState.NOT_INIT); 
        };

        fsm.AddState(timeover);
    }

    private void OnEnterTimeOver()
    {
        ResetAll();
    }

    /// <summary>
    /// Only the feeling, the counters and the lobby UI are reset here. data is replaced on the next
    /// fetch.
    /// </summary>
    private void ResetAll()
    {
        feeling = WelrolinStatus.ANGRY;
        ResetSuccessCount();
        ResetFailCount();

        if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
        {
            Singleton<Lobby>.Instance.SetActiveWelrolinHappinessButton(false);
            RemoveAllBoxes();

            Singleton<StageManager>.Instance.stageRectOcclusion.InitWelrolinFX();
        }
    }
}

namespace StateMachine
{
    /// <summary>
    /// A state is an ID plus optional enter, exit and per-update callbacks. The callbacks are
    /// write-only, and each unset one is skipped.
    /// </summary>
    public class State
    {
        Action actionOnEnter;
        Action actionOnExit;
        Action actionOnState;

        int id = -1;

        public State(int stateID)
        {
            id = stateID;
        }

        public Action OnEnterHandler
        {
            set { this.actionOnEnter = value; }
        }

        public Action OnExitHandler
        {
            set { this.actionOnExit = value; }
        }

        public Action OnStateHandler
        {
            set { this.actionOnState = value; }     
        }

        public int ID { get { return id; } }

        public void OnEnter()
        {
            if (actionOnEnter != null)
                actionOnEnter();
        }

        public void OnState()
        {
            if (actionOnState != null)
                actionOnState();
        }

        public void OnExit()
        {
            if (actionOnExit != null)
                actionOnExit();
        }



    }



    /// <summary>
    /// Holds states by ID. Adding a state with an existing ID replaces the earlier one.
    /// </summary>
    public class FSM
    {
        public string chrName = string.Empty;

        Dictionary<int, State> dicStates = new Dictionary<int, State>();

        private State currentState = null;
        private State prevState = null;

        public FSM()
        {

        }

        public void AddState(State newState)
        {
            dicStates[newState.ID] = newState;
        }

        public void Start(int stateID)
        {
            changeState(stateID);
        }

        /// <summary>
        /// For an unknown ID, it logs an error and keeps the current state without calling its exit
        /// handler. Transitioning to the current ID runs its exit and enter again.
        /// </summary>
        private void changeState(int stateID)
        {
            if (!dicStates.ContainsKey(stateID))
            {
                Debug.LogError(string.Format("[FSM] : 상태 [ID:{0}]이 존재 하지 않습니다. ", stateID));
                return;
            }

            if (currentState != null)
            {
                currentState.OnExit();
            }

            currentState = dicStates[stateID];
            currentState.OnEnter();
        }

        public State CurrentState
        {
            get { return currentState; }
        }

        public void Transition(int nextStateID)
        {
            changeState(nextStateID);
        }
    }
}
