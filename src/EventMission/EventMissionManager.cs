/*
 * Tracks one timed event-mission campaign through a state machine, and holds the campaign's data
 * in an EventInfo. Awake registers the states and starts in UNKNOWN. Each DoStateAction call runs
 * the current state's per-call handler, which moves UNKNOWN to DEACTIVATED or NOT_INIT; entering
 * NOT_INIT requests the mission data from the server. The response selects DISABLED, TIME_OVER,
 * ALL_MISSION_COMPLTED, NOT_ENOUGH_LV or INPROGRESS. A LifeManager timer counts remainTime down.
 * Every state change goes through ChangeState, which notifies NotifierStateChange.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace EventMission
{
    /// <summary>
    /// Holds the data for the current event. An eventID and remainTime of -1 mark it as empty.
    /// </summary>
    public class EventInfo
    {
        public int eventID;
        public int remainTime;
        public int rewardID;
        public int rewardCount;
        public string keyDesc;
        public List<BaseMission> listMissions = new List<BaseMission>();

        public EventInfo()
        {
            this.Clear();
        }

        public void Clear()
        {
            this.eventID = -1;
            this.remainTime = -1;
            this.rewardID = 0;
            this.rewardCount = 0;
            this.keyDesc = string.Empty;

            // Each mission is unsubscribed from its progress before the list is emptied, so
            // discarded missions stop receiving progress.
            for (int i = 0; i < this.listMissions.Count; i++)
            {
                this.listMissions[i].UnsubscribeProgress();
            }
            this.listMissions.Clear();
        }
    }

    public class EventMissionManager : MonoBehaviour
    {
        /// <summary>
        /// These values are also the integer ids of the states registered with the FSM.
        /// </summary>
        public enum eState
        {
            UNKNOWN = -1,
            DEACTIVATED = 0,        // 시스템 사용불가
            NOT_INIT = 1,           // 초기화 필요
            DISABLED = 2,           // 이벤트 미션 정보 받아오기 실패
            NOT_ENOUGH_LV = 3,      // 레벨미달
            INPROGRESS = 4,         // 이벤트 미션 수행중
            ALL_MISSION_COMPLTED = 5,    // 모든 미션 완료
            TIME_OVER = 6,          // 시간 만료
        }

        /// <summary>
        /// The user's level, raised by one after a level clear, must be strictly greater than this
        /// for missions to start.
        /// </summary>
        public static int StartLevel = 45;
        /// <summary>
        /// When false, the UNKNOWN state moves to DEACTIVATED and no server request is made.
        /// </summary>
        public static bool IsOn = true;
        public static float sliderDuration = 0.5f;
        public static float shrinkingDuration = 0.5f;

        private StateMachine.FSM fsm = new StateMachine.FSM();
        [SerializeField] eState currentState = eState.UNKNOWN;
        [SerializeField] eState prevState = eState.UNKNOWN;
        private EventInfo evtInfo = new EventInfo();
        private Coroutine coroutineRemainTimer = null;

        private bool[] arySubscribeState = new bool[6];
        public Action<int> NotifierRemainTimeChange = null;
        public Action<eState> NotifierStateChange = null;
        public Action NotifierMissionComplete = null;
        /// <summary>
        /// Set whenever a mission completes and never reset in this class.
        /// </summary>
        public bool needToShowPopup = false;

        public int EventID { get { return evtInfo.eventID; } }
        public int BonusCount { get { return evtInfo.rewardCount; } }
        public int RemainTime { get { return evtInfo.remainTime; } }
        public List<BaseMission> MissionList { get { return evtInfo.listMissions; } }
        public eState CurrentState { get { return currentState; } }

        private void Awake()
        {
            this.Initialize();
        }

        /// <summary>
        /// UNKNOWN and NOT_ENOUGH_LV register only per-call handlers, so leaving either state
        /// depends on this method being called.
        /// </summary>
        public void DoStateAction()
        {
            if (this.fsm == null)
            {
                return;
            }
            this.fsm.CurrentState.OnState();
        }

        /// <summary>
        /// True only while missions are running or all of them are done.
        /// </summary>
        public bool IsAvailable()
        {
            if (this.currentState == eState.INPROGRESS || this.currentState == eState.ALL_MISSION_COMPLTED)
            {
                return true;
            }
            return false;
        }

        // popup close 시 호출해줍니다.
        public void EventMissionAccomplished()
        {
            this.ChangeState(eState.DISABLED);
        }

        /// <summary>
        /// True if any mission is cleared but its reward is not yet claimed.
        /// </summary>
        public bool IsClaimableMissionExist()
        {
            for (int i = 0; i < this.evtInfo.listMissions.Count; i++)
            {
                if (this.evtInfo.listMissions[i].isCleared &&
                    this.evtInfo.listMissions[i].isClaimed == false)
                {
                    return true;
                }
            }

            return false;
        }
    
        private void Initialize()
        {
            this.InitStates();
        }

        /// <summary>
        /// Replaces the icon at the SHARE slot of the shared icon array with the iOS share image.
        /// </summary>
        private void ChangeShareIcon()
        {
            ImageManager.Instance.EventMissionIcons[(int)NetworkManager.eMissionType.SHARE] = ImageManager.Instance.EventMissionShareIOS;
        }

        private void ClearInfo()
        {
            this.evtInfo.Clear();
        }
    
        /// <summary>
        /// UNKNOWN and NOT_ENOUGH_LV get per-call handlers; every other state gets an enter
        /// handler.
        /// </summary>
        private void InitStates()
        {
            this.fsm.AddState(new StateMachine.State((int)eState.UNKNOWN) { OnStateHandler = this.OnStateUnknown });
            this.fsm.AddState(new StateMachine.State((int)eState.DEACTIVATED) { OnEnterHandler = this.OnEnterDeactivated });
            this.fsm.AddState(new StateMachine.State((int)eState.NOT_INIT) { OnEnterHandler = this.OnEnterNotInit });
            this.fsm.AddState(new StateMachine.State((int)eState.DISABLED) { OnEnterHandler = this.OnEnterDisabled });
            this.fsm.AddState(new StateMachine.State((int)eState.NOT_ENOUGH_LV) { OnStateHandler = this.CheckLevel });
            this.fsm.AddState(new StateMachine.State((int)eState.INPROGRESS) { OnEnterHandler = this.OnEnterInProgress });
            this.fsm.AddState(new StateMachine.State((int)eState.ALL_MISSION_COMPLTED) { OnEnterHandler = this.OnEnterAllMissionCompleted });
            this.fsm.AddState(new StateMachine.State((int)eState.TIME_OVER) { OnEnterHandler = this.OnEnterTimeOver });

            this.currentState = eState.UNKNOWN;
            this.fsm.Start((int)eState.UNKNOWN);
        }
    
        /// <summary>
        /// Requesting the current state does nothing: the state is not re-entered and no
        /// notification is sent. The log line is written before this check.
        /// </summary>
        private void ChangeState(eState newState)
        {
Debug.LogFormat("[EventMission] {0} -> {1}", this.currentState.ToString(), newState.ToString());
            if (this.currentState == newState)
            {
                return;
            }

            this.prevState = this.currentState;
            this.currentState = newState;
            this.fsm.Transition((int)newState);
            if (this.NotifierStateChange != null)
            {
                this.NotifierStateChange(this.currentState);
            }
        }
    
        /// <summary>
        /// Any existing timer is killed first, so only one timer calls OnTick.
        /// </summary>
        private void SubscribeTick()
        {
            this.UnsubscribeTick();
            this.coroutineRemainTimer = LifeManager.Instance.CreateTimer(this.OnTick);
        }
    
        private void UnsubscribeTick()
        {
            if (this.coroutineRemainTimer != null)
            {
                LifeManager.Instance.KillTimer(this.coroutineRemainTimer);
            }
        }
    
        /// <summary>
        /// Subtracts the elapsed seconds and reports the new value. At 0 or below it moves to
        /// TIME_OVER; further ticks hit the same-state guard in ChangeState.
        /// </summary>
        private void OnTick(int sec)
        {
            this.evtInfo.remainTime -= sec;
            if (this.NotifierRemainTimeChange != null)
            {
                this.NotifierRemainTimeChange(this.evtInfo.remainTime);
            }

            if (this.evtInfo.remainTime <= 0)
            {
                this.ChangeState(eState.TIME_OVER);
            }
        }

        /// <summary>
        /// Example: level 45 with isClearLevel set counts as 46 &gt; 45, which is true. Without the
        /// flag it is 45 &gt; 45, which is false.
        /// </summary>
        private bool IsUserGreaterThanStartLevel()
        {
            int level = NetworkManager.Instance.userInfo.game_level;
            if (GameGlobalData.isClearLevel)
            {
                level++;
            }

Debug.LogFormat("[EventMission] user:{0} vs Option:{1}", level, EventMissionManager.StartLevel);
            return (level > EventMissionManager.StartLevel);
        }
    
        private BaseMission CreateMission(NetworkManager.MissionInfoResult rawInfo)
        {
            // Only types 0–5, one per eMissionType case below, are accepted. Bad entries return
            // null and are skipped by the caller.
            if (rawInfo.type < 0 || 6 <= rawInfo.type)
            {
                Debug.LogErrorFormat("[ERROR] mission {0}'s type [{1}] is invalid", rawInfo.mid, rawInfo.type);
                return null;
            }
        
            if (rawInfo.goalCount <= 0)
            {
                Debug.LogErrorFormat("[ERROR] mission {0}'s goal is invalid", rawInfo.mid, rawInfo.goalCount);
                return null;
            }

            switch((NetworkManager.eMissionType)rawInfo.type)
            {
                case NetworkManager.eMissionType.CLEAR_LEVEL:           return new ClearNewLevelMission(rawInfo);
                case NetworkManager.eMissionType.COLLECT_MEDAL:         return new CollectMedalMission(rawInfo);
                case NetworkManager.eMissionType.REQUEST_LIFE:          return new RequestLifeMission(rawInfo);
                case NetworkManager.eMissionType.CLEAR_TREASURE_LEVEL:  return new ClearTreasureLevelMission(rawInfo);
                case NetworkManager.eMissionType.SHARE:                 return new UseShareMission(rawInfo);
                case NetworkManager.eMissionType.EARN_CRYSTAL_TROPHY:   return new EarnCrystalTrophyMission(rawInfo);
            }

            return null;
        }
    
        private void OnLevelClear() { Debug.Log("[Mission] LevelClear!"); }
        private void OnLifeRequest() { Debug.Log("[Mission] Life Request!"); }
        private void OnTreasureClear() { Debug.Log("[Mission] Treasure Clear"); }
        private void OnUseShare() { Debug.Log("[Mission] Use Share"); }
        private void OnEarnMedal(int count) { Debug.Log("[Mission] Earn Medals " + count); }
    
        private void OnStateUnknown()
        {
            if (IsOn == false)
            {
                this.ChangeState(eState.DEACTIVATED);
            }
            else
            {
                this.ChangeState(eState.NOT_INIT);
            }
        }
    
        private void OnEnterDeactivated()
        {
            this.UnsubscribeTick();
            this.ClearInfo();
        }

        private void OnEnterNotInit()
        {
            NetworkManager.Instance.RequestEventMissionInfo(OnRequestSuccess, OnRequestFail);
        }

        /// <summary>
        /// Checks are made in order: a null response or no missions gives DISABLED; no remaining
        /// time gives TIME_OVER. Event data is copied only after both checks pass.
        /// </summary>
        private void OnRequestSuccess(NetworkManager.EventMissionInfoResult result)
        {
            if (result == null)
            {
                this.ChangeState(eState.DISABLED);
                return;
            }

            if (result.missions.Count == 0)
            {
                this.ChangeState(EventMission.EventMissionManager.eState.DISABLED);
                return;
            }

            if (result.remain_time <= 0)
            {
                this.ChangeState(EventMission.EventMissionManager.eState.TIME_OVER);
                return;
            }

            this.evtInfo.eventID = result.ev_id;
            this.evtInfo.remainTime = result.remain_time;
            this.evtInfo.rewardID = result.completeRewardID;
            this.evtInfo.rewardCount = result.completeRewardCount;
            this.evtInfo.keyDesc = result.key_desc;

            // Set when any built mission is still unclaimed. If none is, the event counts as fully
            // completed.
            bool hasNotClearMission = false;
            for (int i = 0; i < result.missions.Count; i++)
            {
                BaseMission mission = CreateMission(result.missions[i]);
                if (mission == null)
                {
                    continue;
                }
                if (mission.isClaimed == false)
                {
                    hasNotClearMission = true;
                }
                this.evtInfo.listMissions.Add(mission);
            }

            // If every server mission was rejected by CreateMission, the event is disabled.
            if (this.evtInfo.listMissions.Count == 0)
            {
                this.ChangeState(eState.DISABLED);
                return;
            }

            // The timer starts before the state is chosen, so NOT_ENOUGH_LV and
            // ALL_MISSION_COMPLTED also count down.
            this.SubscribeTick();
            // Priority: all missions claimed comes first, then the level check, then progress.
            if (!hasNotClearMission)
            {
                this.ChangeState(eState.ALL_MISSION_COMPLTED);
            }
            else if (this.IsUserGreaterThanStartLevel() == false)
            {
                this.ChangeState(eState.NOT_ENOUGH_LV);
            }
            else
            {
                this.ChangeState(eState.INPROGRESS);
            }
        }
    
        private void OnRequestFail()
        {
            this.ChangeState(eState.DISABLED);
        }
    
        private void OnEnterDisabled()
        {
            this.UnsubscribeTick();
            this.ClearInfo();
        }
    
        /// <summary>
        /// Per-call handler: stays in NOT_ENOUGH_LV until a DoStateAction call finds the level high
        /// enough.
        /// </summary>
        private void CheckLevel()
        {
            if (this.IsUserGreaterThanStartLevel())
            {
                this.ChangeState(eState.INPROGRESS);
            }
        }
    
        /// <summary>
        /// Only uncleared missions are subscribed, and each one reports back through
        /// OnMissionComplete.
        /// </summary>
        private void OnEnterInProgress()
        {
            for (int i = 0; i < this.evtInfo.listMissions.Count; i++)
            {
                BaseMission mission = this.evtInfo.listMissions[i];
                if (mission.isCleared)
                {
                    continue;
                }
                mission.SubscribeProgress();
                mission.CompleteNotifier = this.OnMissionComplete;
            }
        }

        /// <summary>
        /// Listeners are notified for every completion. The state moves to ALL_MISSION_COMPLTED
        /// only once every mission in the list is cleared.
        /// </summary>
        private void OnMissionComplete(BaseMission completedMission)
        {
            this.needToShowPopup = true;

            bool cleared = true;
            for (int i = 0; i < this.evtInfo.listMissions.Count; i++)
            {
                if (this.evtInfo.listMissions[i].isCleared == false)
                {
                    cleared = false;
                    break;
                }
            }

            if (this.NotifierMissionComplete != null)
            {
                this.NotifierMissionComplete();
            }

            if (cleared)
            {
                ChangeState(eState.ALL_MISSION_COMPLTED);
            }
        }
    
        private void OnEnterAllMissionCompleted()
        {
        }
    
        /// <summary>
        /// Clears the event data, which unsubscribes the missions.
        /// </summary>
        private void OnEnterTimeOver()
        {
            this.ClearInfo();
        }
    }

    /// <summary>
    /// Each static hook starts as a no-op method, so it can be invoked without a null check until
    /// other code assigns a handler.
    /// </summary>
    public class Notifier
    {
        public static Action NewLevelClear = _OnLevelClear;
        public static Action ChampLevelClear = _OnChampLevelClear;
        public static Action LifeRequest = _OnLifeRequest;
        public static Action<int> TreasureClear = _OnTreasureClear;
        public static Action UseShare = _OnUseShare;
        public static Action<int> EarnMedal = _OnEarnMedal;
        public static Action EarnCrystalTrophy = _OnEarnTrophy;

        private static void _OnLevelClear() { }
        private static void _OnChampLevelClear() { }
        private static void _OnLifeRequest() { }
        private static void _OnTreasureClear(int level) { }
        private static void _OnUseShare() { }
        private static void _OnEarnMedal(int count) { }
        private static void _OnEarnTrophy() { }
    }
}
