/*
 * Tracks network reachability with a four-state machine and reports each change through
 * StateNotifier. UNKNOWN resolves at once to OFFLINE or ONLINE from
 * Application.internetReachability. OFFLINE and ONLINE each poll in a coroutine every
 * reachabilityCheckDuration seconds. A return from OFFLINE passes through ONLINE_PENDING, which
 * requests VERIFY_URL before settling on ONLINE or falling back to OFFLINE.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InternetReachabilityWatcher : Singleton<InternetReachabilityWatcher>
{
    public enum eState
    {
        UNKNOWN = -1,
        OFFLINE,
        ONLINE_PENDING,
        ONLINE
    }

    /// <summary>
    /// A static initializer, so the URL is read from the server settings once, when the class is
    /// first used.
    /// </summary>
    private static readonly string VERIFY_URL = NetworkManager.ServerSetting.Current.verifyURL;

    private StateMachine.FSM fsm = new StateMachine.FSM();
    private eState currentState = eState.UNKNOWN;
    /// <summary>
    /// Built once in Awake and reused by both polling loops, so a duration changed later has no
    /// effect.
    /// </summary>
    private WaitForSeconds waitForNetworkReachabilityCheckDuration;

    public System.Action<eState> StateNotifier;

    [SerializeField]
    private float reachabilityCheckDuration = 0.5f;
    [SerializeField]
    private int RecheckMaximumCount = 2;



    protected InternetReachabilityWatcher()
    {
        
    }

    private void Awake()
    {
        waitForNetworkReachabilityCheckDuration = new WaitForSeconds(reachabilityCheckDuration);

        // All states are added before fsm.Start so every state ID exists when the machine starts.
        InitStates();

        currentState = eState.UNKNOWN;
        fsm.Start((int)currentState);
    }

    private void InitStates()
    {
        InitState_UNKNOWN();
        InitState_OFFLINE();
        InitState_ONLINE_PENDING();
        InitState_ONLINE();
    }

    public eState State
    {
        get { return currentState; }
    }

    /// <summary>
    /// currentState is updated before the transition, so enter handlers and later reads of State
    /// see the new value; listeners are told afterwards.
    /// </summary>
    private void ChangeState(eState newState)
    {
        Debug.LogFormat("[IRWatcher] Change State {0} -> {1}", currentState.ToString(), newState.ToString());
        currentState = newState;
        fsm.Transition((int)newState);

        if (StateNotifier != null)
            StateNotifier(currentState);
    }

    private void InitState_UNKNOWN()
    {
        var state = new StateMachine.State((int)eState.UNKNOWN);

        state.OnEnterHandler = () =>
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ChangeState(eState.OFFLINE);
            }
            else
            {
                // UNKNOWN goes straight to ONLINE without the VERIFY_URL check that a return from
                // OFFLINE gets.
                ChangeState(eState.ONLINE);
            }
        };

        fsm.AddState(state);
    }

    private void InitState_OFFLINE()
    {
        var state = new StateMachine.State((int)eState.OFFLINE);

        state.OnEnterHandler = () =>
        {
            StartCoroutine(WaitingForNetworkIsUp());
        };

        fsm.AddState(state);
    }

    private IEnumerator WaitingForNetworkIsUp()
    {
        while (true)
        {
            // The wait comes before the check, so a change is seen at least one duration later,
            // 0.5 s by default.
            yield return waitForNetworkReachabilityCheckDuration;
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                ChangeState(eState.ONLINE_PENDING);
                yield break;
            }
        }
    }

    private void InitState_ONLINE_PENDING()
    {
        var state = new StateMachine.State((int)eState.ONLINE_PENDING);

        state.OnEnterHandler = () =>
        {
            StartCoroutine(VerifyNetworkReachability());
        };

        fsm.AddState(state);
    }

    private IEnumerator VerifyNetworkReachability()
    {
        // With RecheckMaximumCount at 2, at most two requests are made. If both fail, OFFLINE
        // polling starts again and, while the device still reports reachability, re-enters
        // ONLINE_PENDING after 0.5 s, repeating the check.
        for (int i = 0; i < RecheckMaximumCount; i++)
        {
            var www = new WWW(VERIFY_URL);
            yield return www;
            // A request counts as success only when it has no error and an empty body.
            if (www.error == null && string.IsNullOrEmpty(www.text))
            {
                ChangeState(eState.ONLINE);
                yield break;
            }
        }

        ChangeState(eState.OFFLINE);
    }

    private void InitState_ONLINE()
    {
        var state = new StateMachine.State((int)eState.ONLINE);

        state.OnEnterHandler = () =>
        {
            StartCoroutine(WaitingForNetworkIsDown());
        };

        fsm.AddState(state);
    }

    private IEnumerator WaitingForNetworkIsDown()
    {
        while (true)
        {
            yield return waitForNetworkReachabilityCheckDuration;
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ChangeState(eState.OFFLINE);
                yield break;
            }
        }
    }
    
}
