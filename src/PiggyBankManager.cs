/*
 * Tracks the player's piggy bank coins with a small state machine, keeps a PiggyBankInfo copy in
 * PlayerPrefs as JSON, and syncs that copy from the server. Awake registers one state per eState
 * and starts the machine at UNKNOWN, whose enter handler loads the saved info. Callers then move
 * the machine on by calling DoStateAction, which runs the current state's per-tick handler.
 * NOT_INIT, INVALID_ID and INPROGRESS request server info, and OnRequestComplete copies the reply
 * over the local info, saves it, and picks INPROGRESS or INVALID_ID. EarnCoins adds coins locally
 * only in INPROGRESS, and Reset clears the info and goes back to NOT_INIT.
 */
using System;
using UnityEngine;

public class PiggyBankManager : MonoBehaviour
{
    /// <summary>
    /// Has no initializer, so it holds 0, and any info whose id is 0 counts as having no bank,
    /// including info cleared by Reset.
    /// </summary>
    public static readonly int PIGGY_BANK_INVALID_ID;
    public static readonly String KEY_PIGGY_FIRST = "piggy_bank_first";

    /// <summary>
    /// The bank shows only once the player's level, plus one if the level was just cleared, is
    /// strictly above this value.
    /// </summary>
    public static int StartLevel = 15;
    /// <summary>
    /// When false, UNKNOWN moves to DEACTIVATED, which has no handlers, so the machine stays there.
    /// </summary>
    public static bool IsOn = true;

    /// <summary>
    /// Fired by NotifyInfoUpdated, and also invoked directly by PiggyBankPopup after its coin
    /// animation.
    /// </summary>
    public Action NotifierInfoUpdated;

    /// <summary>
    /// The values double as the integer ids of the fsm states, so ChangeState casts them to int for
    /// Transition.
    /// </summary>
    public enum eState
    {
        UNKNOWN = -1,
        DEACTIVATED = 0,
        NOT_ENOUGH_LV,
        NOT_INIT,
        INVALID_ID,
        INPROGRESS
    }

    /// <summary>
    /// The popup maps a bank id to a value by subtracting 1, so id 1 gives tp_piggy_199, and it
    /// uses the value's name as the store product id.
    /// </summary>
    public enum BUNDLE_ID
    {
        NONE = -1,
        tp_piggy_199 = 0,
        tp_piggy_399 = 1,
        tp_piggy_999 = 2,
        BUNDLE_ID_END,
    }

    /// <summary>
    /// ChangeState updates this before calling Transition, and IsAvailable reads it.
    /// </summary>
    public eState currentStateName = eState.UNKNOWN;
    public eState prevState         = eState.UNKNOWN;
    /// <summary>
    /// Set by EarnCoins when coins were added on this device but not yet shown. The popup animates
    /// from PrevCoin while it is set and clears it when the animation ends or the popup closes.
    /// </summary>
    public bool      coinEarnedLocal = false;

    public PiggyBankInfo PiggInfo
    {
        get
        {
            return _piggyInfo;
        }
    }

    public bool IsCoinRefused
    {
        get
        {
            return isCoinRefused;
        }
    }

    /// <summary>
    /// Only Reset clears this flag again.
    /// </summary>
    public void SetCoinRefused()
    {
        isCoinRefused = true;
    }

    /// <summary>
    /// Reads 0 while no info is loaded or the id is the invalid id, so callers never see a max for
    /// a bank that doesn't exist.
    /// </summary>
    public int MaximumCoin
    {
        get
        {
            if(_piggyInfo == null || _piggyInfo.id == PIGGY_BANK_INVALID_ID)
            {
                return 0;
            }
            return _piggyInfo.maxCoin;
        }
    }

    public int SavedCoin
    {
        get
        {
            if(_piggyInfo == null || _piggyInfo.id == PIGGY_BANK_INVALID_ID)
            {
                return 0;
            }
            return _piggyInfo.savedCoin;
        }
    }

    /// <summary>
    /// Holds the saved count from before the last EarnCoins, or the synced count after
    /// NotifyInfoUpdated when no local earn is pending. The popup starts its counter here.
    /// </summary>
    public int PrevCoin
    {
        get
        {
            return _prevCoin;
        }
    }
    #region Unity callbacks
    private void Awake()
    {
        InitStates();
    }
    #endregion

    /// <summary>
    /// INPROGRESS is reached only from UNKNOWN with a valid loaded id, or from a server reply with
    /// a valid id.
    /// </summary>
    public bool IsAvailable()
    {
        if(currentStateName == eState.INPROGRESS)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike MaximumCoin this ignores the id, so cleared info with both counts at 0 reads as full.
    /// </summary>
    public bool IsFull()
    {
        if(_piggyInfo == null)
        {
            return false;
        }
        return _piggyInfo.savedCoin >= _piggyInfo.maxCoin;
    }

    /// <summary>
    /// Does nothing unless the state is INPROGRESS, then adds one earnCoin step and clamps the
    /// total at maxCoin. For example, saved 95, earn 10 and max 100 gives 105, which is clamped to
    /// 100, with PrevCoin at 95. The result is saved at once, and coinEarnedLocal tells the popup
    /// to animate the gain.
    /// </summary>
    public void EarnCoins()
    {
        if(_piggyInfo == null)
        {
            return;
        }
        if(!IsAvailable())
        {
            return;
        }

        _prevCoin = _piggyInfo.savedCoin;
        _piggyInfo.savedCoin += _piggyInfo.earnCoin;
        
        if(_piggyInfo.savedCoin >= _piggyInfo.maxCoin)
        {
            _piggyInfo.savedCoin = _piggyInfo.maxCoin;
        }
        SaveToDevice();
        coinEarnedLocal = true;
    }

    /// <summary>
    /// Clears the info in place, or creates it, then saves it and enters NOT_INIT so the server is
    /// asked for the next bank. ChangeState skips the transition if the machine is already in
    /// NOT_INIT.
    /// </summary>
    public void Reset()
    {
        if(_piggyInfo == null)
        {
            _piggyInfo = new PiggyBankInfo();
        }
        else
        {
            _piggyInfo.id = 0;
            _piggyInfo.earnCoin = 0;
            _piggyInfo.maxCoin = 0;
            _piggyInfo.savedCoin  = 0;
        }
        isCoinRefused = false;
        SaveToDevice();
        ChangeState(eState.NOT_INIT);
    }

    public void Log()
    {
        if(_piggyInfo == null)
        {
            Debug.Log("_piggyInfo is null");
            return;
        }
        _piggyInfo.Log();
    }

    //피기뱅크 보여줄 시점은 시작레벨+1 이다.
    private bool IsUserGreaterThanStartLevel()
    {
        // A level that was just cleared counts as one higher. For example, level 15 cleared with
        // StartLevel 15 gives 16 > 15, so the result is true.
        int user = Singleton<NetworkManager>.Instance.userInfo.game_level;
        if(GameGlobalData.isClearLevel)
        {
            user += 1;
        }
        Debug.LogFormat("[Piggy] user:{0} vs Option:{1}", user, StartLevel);
        return user > StartLevel;
    }

    /// <summary>
    /// Leaves PrevCoin alone while a local earn is still waiting to be animated, so the popup keeps
    /// its start value.
    /// </summary>
    private void NotifyInfoUpdated()
    {
        if(!coinEarnedLocal)
        {
            _prevCoin = _piggyInfo.savedCoin;
        }
        if(NotifierInfoUpdated != null)
        {
            NotifierInfoUpdated();
        }
    }
    #region 디바이스 저장
    /// <summary>
    /// Writes the whole info as JSON, and LoadFromDevice reads it back in UNKNOWN. _piggyInfo must
    /// be set before this is called, because it is logged afterward.
    /// </summary>
    private void SaveToDevice()
    {
        string jsonData = JsonUtility.ToJson(_piggyInfo);
        PlayerPrefs.SetString(KEY_PIGGY_INFO, jsonData);
        Debug.Log("[Piggy] Save to Device");
        _piggyInfo.Log();
    }
    #endregion

    #region 상태머신
    private readonly string KEY_PIGGY_INFO = "piggyBank_Info";

    private StateMachine.FSM fsm = new StateMachine.FSM();
    private PiggyBankInfo _piggyInfo;
    private bool isCoinRefused;
    private int _prevCoin;
    #region 초기화
    /// <summary>
    /// Every state must be added before fsm.Start, and -1 is UNKNOWN's id.
    /// </summary>
    private void InitStates()
    {
        InitStateUnknown();
        InitStateDeactivated();
        InitStateNotEnoughLv();
        InitStateNotInit();
        InitStateInvalidID();
        InitStateInProgress();


        currentStateName = eState.UNKNOWN;
        fsm.Start(-1);
    }

    /// <summary>
    /// Returns early when the requested state is already current, so Transition is not called
    /// again; prevState keeps the state being left.
    /// </summary>
    private void ChangeState(eState newState)
    {
        Debug.LogFormat("[Piggy] {0} -> {1}", currentStateName.ToString(), newState.ToString());
        if(currentStateName == newState)
        {
            return;
        }
        prevState = currentStateName;
        currentStateName = newState;
        fsm.Transition((int)newState);
    }

    /// <summary>
    /// Most states decide their next step in their per-tick handler, so callers must keep calling
    /// this for the machine to progress.
    /// </summary>
    public void DoStateAction()
    {
        if(fsm == null)
        {
            return;
        }
        fsm.CurrentState.OnState();
    }

    private void InitStateUnknown()
    {
        StateMachine.State state        = new StateMachine.State((int)eState.UNKNOWN);
        state.OnEnterHandler            = OnEnterUnknown;
        state.OnStateHandler            = OnStateUnknown;
        fsm.AddState(state);
    }
    private void OnEnterUnknown()
    {
        LoadFromDevice();
    }

    /// <summary>
    /// The checks run in order: switch off, then level too low, then missing info or invalid id,
    /// both of which lead to NOT_INIT, and otherwise INPROGRESS with the loaded info.
    /// </summary>
    private void OnStateUnknown()
    {
        if(IsOn == false)
        {
            ChangeState(eState.DEACTIVATED);
        }
        else if(IsUserGreaterThanStartLevel() == false)
        {
            ChangeState(eState.NOT_ENOUGH_LV);
        }
        else if(_piggyInfo == null)
        {
            ChangeState(eState.NOT_INIT);
        }
        else if(_piggyInfo.id == PIGGY_BANK_INVALID_ID)
        {
            ChangeState(eState.NOT_INIT);
        }
        else
        {
            ChangeState(eState.INPROGRESS);
        }
    }

    /// <summary>
    /// Leaves _piggyInfo unchanged when nothing is saved, so it stays null on a first run and
    /// UNKNOWN then picks NOT_INIT.
    /// </summary>
    private void LoadFromDevice()
    {
        String jsonData = PlayerPrefs.GetString(KEY_PIGGY_INFO, string.Empty);
        if(string.IsNullOrEmpty(jsonData))
        {
            return;
        }
        _piggyInfo = JsonUtility.FromJson<PiggyBankInfo>(jsonData);
        Debug.Log("[Piggy] LoadFromDevice");
        _piggyInfo.Log();
    }

    private void InitStateDeactivated()
    {
        StateMachine.State state        = new StateMachine.State((int)eState.DEACTIVATED);
        fsm.AddState(state);
    }

    private void InitStateNotEnoughLv()
    {
        StateMachine.State state        = new StateMachine.State((int)eState.NOT_ENOUGH_LV);
        state.OnStateHandler            = CheckLevel;
        fsm.AddState(state);
    }

    /// <summary>
    /// Goes to NOT_INIT rather than back through UNKNOWN, so the on switch and the saved id are not
    /// checked again.
    /// </summary>
    private void CheckLevel()
    {
        if(IsUserGreaterThanStartLevel())
        {
            ChangeState(eState.NOT_INIT);
        }
    }

    private void InitStateNotInit()
    {
        StateMachine.State state        = new StateMachine.State((int)eState.NOT_INIT);
        state.OnEnterHandler            = OnEnterNotInit;
        fsm.AddState(state);
    }
    
    /// <summary>
    /// Being offline is treated like a failed request, so NOT_INIT is never left waiting without a
    /// request in flight.
    /// </summary>
    private void OnEnterNotInit()
    {
        if(Singleton<InternetReachabilityWatcher>.Instance.State == InternetReachabilityWatcher.eState.ONLINE)
        {
            Singleton<NetworkManager>.Instance.RequestPiggyBankInfo(OnRequestComplete, OnRequestFailAtNotInit);
        }
        else
        {
            OnRequestFailAtNotInit();
        }
    }

    /// <summary>
    /// Creates and saves empty info only if none exists, so any loaded bank is kept. It then enters
    /// INVALID_ID, which retries the request on every tick while online.
    /// </summary>
    private void OnRequestFailAtNotInit()
    {
        if(_piggyInfo == null)
        {
            _piggyInfo = new PiggyBankInfo();
            SaveToDevice();
        }
        ChangeState(eState.INVALID_ID);
    }

    /// <summary>
    /// Overwrites all four local fields with the server's values, so the server's saved count
    /// replaces any local earns. A non-200 code is only logged, and the fields are still used.
    /// </summary>
    private void OnRequestComplete(NetworkManager.PiggyBankInfoResult result)
    {
        if(_piggyInfo == null)
        {
            _piggyInfo = new PiggyBankInfo();
        }

        if(Singleton<Version_TP>.Instance.isDevVersion)
        {
            Debug.LogFormat("[Piggy] Sync [id:{0}, earn:{1} max:{2} current:{3}] => [id:{4}, earn:{5} max:{6} current:{7}]",
            _piggyInfo.id,         _piggyInfo.earnCoin,         _piggyInfo.maxCoin,         _piggyInfo.savedCoin,
            result.piggyNum,       result.piggyEachCoin,       result.piggyNeedCoin,       result.piggySavedCoin);
        }

        _piggyInfo.id        = result.piggyNum;
        _piggyInfo.earnCoin  = result.piggyEachCoin;
        _piggyInfo.maxCoin   = result.piggyNeedCoin;
        _piggyInfo.savedCoin = result.piggySavedCoin;

        if(result.code != 200)
        {
            Debug.Log("[PiggyBank] Code : " + result.code);
        }
        Debug.Log("[Piggy] Sync ");
        _piggyInfo.Log();


        // Saved before the state change, so the stored JSON matches the reply whichever state
        // follows.
        SaveToDevice();

        // INPROGRESS is set before the notification so listeners that check IsAvailable already
        // see true. When the machine is already in INPROGRESS, the transition is skipped but
        // listeners are still notified.
        if(_piggyInfo.id == PIGGY_BANK_INVALID_ID)
        {
            ChangeState(eState.INVALID_ID);
            return;
        }
        else
        {
            ChangeState(eState.INPROGRESS);
            NotifyInfoUpdated();
        }
    }

    private void InitStateInvalidID()
    {
        StateMachine.State state        = new StateMachine.State((int)eState.INVALID_ID);
        state.OnEnterHandler            = OnEnterInvalidID;
        state.OnStateHandler            = OnStateInvalidID;
        fsm.AddState(state);
    }

    /// <summary>
    /// Listeners hear about the invalid id, and PrevCoin is synced, as soon as this state is
    /// entered.
    /// </summary>
    private void OnEnterInvalidID()
    {
        NotifyInfoUpdated();
    }

    /// <summary>
    /// Retries on every tick while online with no failure callback, and a valid reply moves the
    /// machine to INPROGRESS.
    /// </summary>
    private void OnStateInvalidID()
    {
        if(Singleton<InternetReachabilityWatcher>.Instance.State == InternetReachabilityWatcher.eState.ONLINE)
        {
            Singleton<NetworkManager>.Instance.RequestPiggyBankInfo(OnRequestComplete, null);
        }
    }

    private void InitStateInProgress()
    {
        StateMachine.State state    = new StateMachine.State((int)eState.INPROGRESS);
        state.OnEnterHandler        = OnEnterInProgress;
        state.OnStateHandler        = OnStateInProgress;
        fsm.AddState(state);
    }

    /// <summary>
    /// Entering the state and every tick both request a fresh sync while online, and each reply
    /// goes through OnRequestComplete, which can switch to INVALID_ID.
    /// </summary>
    private void OnEnterInProgress()
    {
        if(Singleton<InternetReachabilityWatcher>.Instance.State == InternetReachabilityWatcher.eState.ONLINE)
        {
            Singleton<NetworkManager>.Instance.RequestPiggyBankInfo(OnRequestComplete, null);
        }
    }

    private void OnStateInProgress()
    {
        if(Singleton<InternetReachabilityWatcher>.Instance.State == InternetReachabilityWatcher.eState.ONLINE)
        {
            Singleton<NetworkManager>.Instance.RequestPiggyBankInfo(OnRequestComplete, null);
        }
    }
    #endregion 상태머신
    #endregion 디바이스 저장
}
