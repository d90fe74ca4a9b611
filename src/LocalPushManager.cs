/*
 * Schedules device notifications through the UTNotifications manager when the app loses focus or
 * quits, then cancels them when focus returns and reports which ones would already have fired.
 * SetLocalNoti reads life, retention, quest, league, gacha and short-term-mission state from other
 * singletons and calls ShowLocalNotification for each case that applies. Each successful schedule
 * is recorded in listSetPushes with its delay in seconds. On refocus, the time away is compared
 * with those delays to send analytics events. A tapped notification is held until user info exists
 * and is then reported. Initialize must run first, or scheduling and cancelling only log and
 * return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Facebook.Unity;
using UTNotifications;
using DG.Tweening;

/// <summary>
/// Start, OnApplicationFocus, OnApplicationQuit and StartCoroutine are Unity MonoBehaviour members
/// reached through the Singleton base; the protected constructor keeps instances coming from that
/// base rather than from new.
/// </summary>
public class LocalPushManager : Singleton<LocalPushManager>
{
    /// <summary>
    /// Value of realtimeSinceStartup at the last focus loss; refocus subtracts it to get the
    /// seconds spent away. Before any focus loss it is 0, so the first refocus measures from app
    /// start.
    /// </summary>
    float pausedTime = 0f;
    /// <summary>
    /// Written by SetNoticeForSTM just before a box push is scheduled and read by GetPushMessage to
    /// fill {0}, so it must be set before ShowLocalNotification runs for STM_BOX1 to STM_BOX3.
    /// </summary>
    int stmRemainLevel = 0;
    /// <summary>
    /// Set only at the end of Initialize; ShowLocalNotification and AllCancelNoti do nothing while
    /// it is false.
    /// </summary>
    public bool isInitialized;
    private bool isVip;

    /// <summary>
    /// The integer value of each member is passed as the notification id and read back from a
    /// clicked notification, so reordering members changes how ids already scheduled on a device
    /// are read. Counting from UNKNOWN = 0, the valid ids run from 1 (LIFE_LEFT_FULL) to 19
    /// (STM_NEW_MISSION).
    /// </summary>
    public enum PushType
    {
        /// <summary>
        /// 0번은 Unknown
        /// </summary>
        UNKNOWN,
        /// <summary>
        /// 5개 다 차오름
        /// </summary>
        LIFE_LEFT_FULL,//하트 5개 모두 충전 완료시
        /// <summary>
        /// 24시간 접속안함
        /// </summary>
        RETENTION_24HOUR,
        /// <summary>
        /// 48시간 접속안함
        /// </summary>
        RETENTION_48HOUR,
        /// <summary>
        /// 72시간 접속안함
        /// </summary>
        RETENTION_72HOUR,//3일 종료 시
        /// <summary>
        /// 목숨 1개 충전함
        /// </summary>
        LIFE_LEFT_1,
        /// <summary>
        /// General test
        /// </summary>
        TEST,
        /// <summary>
        /// 첫설치 후 4시간 후점
        /// </summary>
        FirstLaunchAfter4H,
        /// <summary>
        /// 퀘스트보상전 리텐션
        /// </summary>
        QUEST_BEFORE_REWARD,
        /// <summary>
        /// 리그 시작
        /// </summary>
        LEAGUE_START,
        /// <summary>
        /// 리그1시간전
        /// </summary>
        LEAGUE_BEFORE_END,
        /// <summary>
        /// 리그종료
        /// </summary>
        LEAGUE_END,
        /// <summary>
        /// VIP 프로모션 리텐션
        /// </summary>
        VIP_48HOUR,
        /// <summary>
        /// Remind to use free gacha powerball
        /// </summary>
        FORGET_GACHA,
        /// <summary>
        /// Remind to use free gacha powerball that became available
        /// </summary>
        CHARGE_GACHA,
        /// <summary>
        /// First gift box in a day
        /// </summary>
        STM_BOX1,
        /// <summary>
        /// Second gift box in a day
        /// </summary>
        STM_BOX2,
        /// <summary>
        /// Third and last gift box in a day
        /// </summary>
        STM_BOX3,
        /// <summary>
        /// STM ends in under 1 hour
        /// </summary>
        STM_UNDER_1H,
        /// <summary>
        /// Next day of available STM
        /// </summary>
        STM_NEW_MISSION,

        /// <summary>
        /// Sentinel upper bound used by the id range checks and by the SetTestPushes loop; new
        /// types must go above it to be accepted.
        /// </summary>
        END_OF_TYPE
    }

    /// <summary>
    /// Records one scheduled push and its delay in seconds, counted from the moment of scheduling
    /// (focus loss or quit), so it can later be compared with the time spent away.
    /// </summary>
    public class PushTimePair
    {
        public PushType type;
        public int sec;       

        public PushTimePair(PushType _type, int _sec)
        {
            this.type = _type;
            this.sec = _sec;
        }
    }

    protected LocalPushManager() { }

    /// <summary>
    /// Cleared at the start of SetLocalNoti, appended by every successful ShowLocalNotification,
    /// and copied then cleared by CheckPossibleShowedPush on refocus.
    /// </summary>
    private List<PushTimePair> listSetPushes = new List<PushTimePair>();

    /// <summary>
    /// Locale keys for the short-term-mission title and messages; each lookup first checks
    /// ContainLocalPushKey and falls back to an English literal if the key is missing.
    /// </summary>
    readonly string KEY_STM_TITLE 		  = "Push_Title_Welrolin_ShortTerm_Mission_1";
    readonly string KEY_STM_BOX1 		  = "Push_Description_Welrolin_ShortTerm_Mission_Box_1";
    readonly string KEY_STM_BOX2 		  = "Push_Description_Welrolin_ShortTerm_Mission_Box_2";
    readonly string KEY_STM_BOX3 		  = "Push_Description_Welrolin_ShortTerm_Mission_Box_3";
    readonly string KEY_STM_UNDER_1_HOUR  = "Push_Description_Welrolin_ShortTerm_Mission_Time_Close";
    readonly string KEY_STM_NEW_MISSION   = "Push_Description_Welrolin_ShortTerm_Mission_New_Mission";

    private void Start()
    {
        // Scheduling attempted before Start has run is rejected by the isInitialized check.
        Initialize();
    }

    public void Initialize()
    {
        InitAOS();

        Debug.Log("[TP_PUSH] Initialize");
        // Set after InitAOS returns, so if plugin setup throws, the flag stays false and every
        // later schedule or cancel becomes a logged no-op.
        isInitialized = true;
    }

    private void InitAOS()
    {
        UTNotifications.Manager.Instance.OnNotificationClicked += OnNotificationClicked;
        UTNotifications.Manager.Instance.Initialize(true, 0);
    }

    ReceivedNotification clickedPushInfo = null;

    /// <summary>
    /// Keeps the notification so it can be reported later. If user info is already loaded it is
    /// reported at once; otherwise it stays pending, and IsHasClickedPushInfo lets other code see
    /// that and call SendClickedPushAppEvent once login data exists.
    /// </summary>
    private void OnNotificationClicked(ReceivedNotification notification)
    {
        Debug.LogFormat("[TP PUSH] LocalClick Title {0}  Text {1}  id {2}  userData{3}", notification.title, notification.text, notification.id, notification.userData);    

        clickedPushInfo = notification;

        if (Singleton<NetworkManager>.Instance.userInfo != null)
            SendClickedPushAppEvent();
    }

    /// <summary>
    /// True while a tapped notification has not yet been reported by SendClickedPushAppEvent.
    /// </summary>
    public bool IsHasClickedPushInfo()
    {
        return !(clickedPushInfo == null);
    }

    /// <summary>
    /// Sends two events for one tap: the detailed PUSH_NOTI_LOCAL_OPENED_M event, and a push-notice
    /// event whose first argument is 1, where 0 is used for pushes inferred from time away. If user
    /// info is missing here, the detailed event is skipped but the notice is still sent. The
    /// pending click is then cleared, so each tap is reported once.
    /// </summary>
    public void SendClickedPushAppEvent()
    {
        if (clickedPushInfo == null)
            return;

        SendLocalPushAppEvent(clickedPushInfo.id, clickedPushInfo.text);

        PushType PType = PushType.UNKNOWN;

        // Maps the raw id back to a type. For example, id 5 gives LIFE_LEFT_1, while id 0, a
        // negative id or any id of 20 or more gives UNKNOWN.
        if (0 < clickedPushInfo.id && clickedPushInfo.id < (int)PushType.END_OF_TYPE)
            PType = (PushType)clickedPushInfo.id;

        Singleton<FacebookManager>.Instance.SendAppEventPushNoticeLocal(1, PType.ToString(), clickedPushInfo.text);
        clickedPushInfo = null;
    }

    /// <summary>
    /// Builds the parameter dictionary for the opened-notification event. It uses the same
    /// id-to-type mapping as SendClickedPushAppEvent, then adds player-context entries selected by
    /// each ParamType.
    /// </summary>
    void SendLocalPushAppEvent(int id, string msg)
    {
        // userInfo is dereferenced below for pay_price, so the whole event is dropped when it is
        // not loaded.
        if (Singleton<NetworkManager>.Instance.userInfo == null)
            return;

        Dictionary<string, System.Object> param = new Dictionary<string, System.Object>();
        PushType PType = PushType.UNKNOWN;

        if (0 < id && id < (int)PushType.END_OF_TYPE)
            PType = (PushType)id;

        string IDStr = PType.ToString();

        param["PUSH_ID"] = IDStr;
        param["PUSH_MESSAGE"] = msg;
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_LEVEL_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_STAGE_HIGHEST_PLAYABLE);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.DID_PLAYER_EVER_PAY);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_DAYS_SINCE_INSTALL);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_DAYS_SINCE_LAST_PURCHASE);
        param["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = Singleton<NetworkManager>.Instance.userInfo.pay_price;
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_TOTAL_PURCHASE_COUNT);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.TIME_STAMP_DAY);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.TIME_STAMP_TIME_IN_A_DAY);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_UID);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLAYER_LOGGED_IN_AS);
        AppEventParam.AppEventParameters.SetParam(param, AppEventParam.ParamType.PLATFORM);

        Singleton<FacebookManager>.Instance.SendAppEvent("PUSH_NOTI_LOCAL_OPENED_M", 0, param);
    }

    /// <summary>
    /// Focus loss reschedules everything from the current game state and may pause gameplay. Focus
    /// gain measures the time away, reports pushes that would have fired, cancels pending ones and
    /// refreshes the short-term-mission marks.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if (!focusStatus)
        {
            Debug.Log("[TP_PUSH] OnApplicationFocus " + focusStatus);

            // Captured before scheduling so the elapsed time computed on return lines up with the
            // delays recorded in listSetPushes.
            pausedTime = Time.realtimeSinceStartup;

            // Cancelling first means only the pushes computed from the current state stay
            // scheduled, and SetLocalNoti also rebuilds listSetPushes from scratch.
            AllCancelNoti();
            SetLocalNoti();            

            // Opens the in-game options popup only during active play, with no other popup open
            // and no in-game item in use, so the player returns to a paused board.
            if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE             
                && POPUP_DEFINE.GetNowPopupState() == POPUP_DEFINE.POPUP_STATES.NONE
                && GameGlobalData.INGAME_STATE == GameGlobalData.GAME_PLAY
                && !GameGlobalData.isUseInGameItem 
                && PopupSingleton<InGameOptionPopup>.Instance != null)
            {                
                PopupSingleton<InGameOptionPopup>.Instance.ShowPopupImmediate();            
            }
        }
        else
        {
            // Example: focus lost at 100 s of real time and regained at 30100 s gives 30000 s,
            // which is over the 21600 s (six hour) threshold, so sale data is re-requested in the
            // lobby or in-game scene.
            float elapsedTime = Time.realtimeSinceStartup - pausedTime;

            if (elapsedTime > 21600f)
            {
                if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE || GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
                {
                    GameGlobalData.isShowCoinSaleInfo = false;
                    Singleton<NetworkManager>.Instance.CheckSaleData();
                }
            }

            // Works only from listSetPushes, so it must run before the next SetLocalNoti clears
            // that list. AllCancelNoti then removes pushes still pending so they do not show while
            // the player is in the app.
            CheckPossibleShowedPush(elapsedTime);
            AllCancelNoti();

            CheckNoticeForSTMShowed();
        }
    }

    /// <summary>
    /// Does nothing for a negative elapsed time or when nothing was scheduled. Clearing right after
    /// StartCoroutine is safe because Unity runs the coroutine up to its first yield immediately,
    /// so the copy at its start is taken before the list is emptied.
    /// </summary>
    private void CheckPossibleShowedPush(float elapsedTime)
    {
        if (elapsedTime < 0f)
            return;

        if (listSetPushes.Count <= 0)
            return;

        StartCoroutine(SendLocalPushAppEvent(elapsedTime));

        listSetPushes.Clear();
    }

    /// <summary>
    /// Reports each recorded push whose delay is strictly less than the time away, yielding one
    /// frame per entry. For example, after 90000 s away, a RETENTION_24HOUR push (86400 s) and a
    /// LIFE_LEFT_FULL push (2700 s) are reported but RETENTION_48HOUR (172800 s) is not. The text
    /// is rebuilt now from current state, not copied from the scheduled notification.
    /// </summary>
    private IEnumerator SendLocalPushAppEvent(float elapsedTime)
    {
        List<PushTimePair> listShowedPush = new List<PushTimePair>(listSetPushes);

        foreach (PushTimePair push in listShowedPush)
        {
            if (push.sec < elapsedTime)
            {
                Debug.LogFormat("[TP_PUSH] Appevent {0} ", push.type.ToString());
                Singleton<FacebookManager>.Instance.SendAppEventPushNoticeLocal(0,
                                                                                push.type.ToString(),
                                                                                GetPushMessage(push.type));
            }

            yield return null;
        }
    }

    /// <summary>
    /// Quitting reschedules the same way focus loss does, so notifications reflect the state at
    /// exit.
    /// </summary>
    public override void OnApplicationQuit()
    {
        base.OnApplicationQuit();

        AllCancelNoti();
        SetLocalNoti();
    }

    /// <summary>
    /// Schedules every type from 1 to 19 at 5 s steps, so LIFE_LEFT_FULL fires at 5 s,
    /// RETENTION_24HOUR at 10 s and STM_NEW_MISSION at 95 s. Each one also goes into listSetPushes.
    /// </summary>
    private void SetTestPushes()
    {
        int Delay = 5;
        int SumDelay = Delay;
        PushType pushType = PushType.UNKNOWN;

        for (int i = 1; i < (int)PushType.END_OF_TYPE; i++)
        {
            pushType = (PushType)i;

            Debug.LogFormat("[TP_PUSH] TEST {0} after {1}sec..", pushType.ToString(), SumDelay);
            ShowLocalNotification(pushType, SumDelay);

            SumDelay += Delay;
        }
    }

    /// <summary>
    /// Rebuilds the full set of scheduled notifications from current state. Each block checks its
    /// own source singleton for null and its GameGlobalData switch, so a missing system only skips
    /// its own pushes.
    /// </summary>
    void SetLocalNoti()
    {
        listSetPushes.Clear();

        if (Singleton<LifeManager>.Instance != null)
        {
            if (Singleton<LifeManager>.Instance.life < 5)
            {
                if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE || GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                {
                    // restTime is taken as the seconds until the next life, and each further life
                    // adds 1200 s. For example, life 2 with restTime 300 gives (4 − 2) × 1200 +
                    // 300 = 2700 s; with life 4 only restTime remains.
                    int RecoveryTime = (4 - Singleton<LifeManager>.Instance.life) * 1200 + (int)Singleton<LifeManager>.Instance.restTime;

                    if (GameGlobalData.localpush_life == 1)
                        ShowLocalNotification(PushType.LIFE_LEFT_FULL, RecoveryTime);
                }
            }

            // At zero lives a second push is set for the next single life, in addition to the
            // full-life push from the block above.
            if (Singleton<LifeManager>.Instance.life == 0)
            {
                if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE || GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
                {
                    if (GameGlobalData.localpush_life == 1)
                        ShowLocalNotification(PushType.LIFE_LEFT_1, (int)Singleton<LifeManager>.Instance.restTime);
                }
            }
        }

        if (GameGlobalData.localpush_exit == 1)
        {
            // Delays are 86400, 172800 and 259200 seconds, which are 24, 48 and 72 hours. VIP
            // users get the VIP text at 48 hours instead of the normal text, scheduled as
            // repeating with the same 172800 s interval.
            ShowLocalNotification(PushType.RETENTION_24HOUR, 86400); 

            if (Singleton<NetworkManager>.Instance != null &&
                Singleton<NetworkManager>.Instance.userInfo != null &&
                Singleton<NetworkManager>.Instance.userInfo.IsVIP())
            {
                // vip의 경우 푸시 멘트 변경
                 ShowLocalNotification(PushType.VIP_48HOUR, 172800, true);
            }
            else
            {
                ShowLocalNotification(PushType.RETENTION_48HOUR, 172800);    
            }
            
            ShowLocalNotification(PushType.RETENTION_72HOUR, 259200);
        }        

        //FirstLaunchAfter4H 리텐션
        if (GameGlobalData.localpush4HourFlag && Singleton<LocalDataManager>.Instance != null)
        {
            // Runs only while GetFirst4Hours reports 0. The target time is computed once from
            // AppLaunchTime plus four ONE_HOUR and stored as a DateTime.ToBinary string, so later
            // backgrounds reuse the same target instead of pushing it back.
            if (Singleton<LocalDataManager>.Instance.GetFirst4Hours() == 0)
            {
                string time = Singleton<LocalDataManager>.Instance.GetDT4HourAfterInstall();

                if (string.IsNullOrEmpty(time))
                {
                    time = GameGlobalData.AppLaunchTime.AddSeconds((GameConstant.ONE_HOUR * 4)).ToBinary().ToString();
                    Singleton<LocalDataManager>.Instance.SetDT4HourAfterInstall(time);
                }

                // long.Parse throws FormatException if the stored value is not a number.
                long tempdate = long.Parse(time);
                System.DateTime calcTime = System.DateTime.FromBinary(tempdate);

                // Once the target has passed, the flag is set so this block is skipped from then
                // on, and no push is scheduled this time.
                if (System.DateTime.Now > calcTime)
                {
                    Singleton<LocalDataManager>.Instance.SetFirst4Hours();
                }
                else
                {
                    // Example: a target of 14:00 with a local time of 12:30 gives 5400 s.
                    // Mathf.Max keeps the value non-negative if the clock crosses the target
                    // between the two reads.
                    int Sec = Mathf.Max(0, (int)(calcTime - System.DateTime.Now).TotalSeconds);                    

                    if (GameGlobalData.localpush_exit == 1)
                        ShowLocalNotification(PushType.FirstLaunchAfter4H, Sec);
                }
            }
        }

        if (Singleton<NetworkManager>.Instance != null)
        {
            if (Singleton<NetworkManager>.Instance.questInfoList != null)
            {
                bool ItemSomethingHave = false;
                // A quest counts as ready when process_value divided by q_goal_num is at least 1;
                // any single ready quest, or an extra goal progress of 3 or more, sets the flag.
                for (int i = 0; i < Singleton<NetworkManager>.Instance.questInfoList.Count; i++)
                {
                    if (Singleton<NetworkManager>.Instance.questInfoList[i].process_value / Singleton<NetworkManager>.Instance.questInfoList[i].q_goal_num >= 1)
                    {
                        ItemSomethingHave = true;
                    }
                }

                if (Singleton<NetworkManager>.Instance.questExtraInfo != null &&
                    Singleton<NetworkManager>.Instance.questExtraInfo.extraGoalProcess >= 3)
                {
                    ItemSomethingHave = true;
                }

                // The quest reminder fires 180 s after backgrounding and is gated by
                // localpush_league, not by a quest-specific switch.
                if (ItemSomethingHave && GameGlobalData.localpush_league == 1)
                    ShowLocalNotification(PushType.QUEST_BEFORE_REWARD, 180);
            }

            if (Singleton<NetworkManager>.Instance.userInfo != null &&
                Singleton<NetworkManager>.Instance.userInfo.league_type >= (int)LEAGUE_TYPE.BABY)
            {
                // leagueEndTime is compared with ConvertToTimestamp(UtcNow), and the difference is
                // used directly as seconds. For example, 10000 s left schedules LEAGUE_END at
                // 10000 s and LEAGUE_BEFORE_END at 10000 − 7200 = 2800 s; with 5000 s left only
                // LEAGUE_END is set.
                if (Singleton<NetworkManager>.Instance.leagueEndTime > 0)
                {
                    if (GameGlobalData.localpush_league == 1)
                        ShowLocalNotification(PushType.LEAGUE_END, (Singleton<NetworkManager>.Instance.leagueEndTime - GameUtils.ConvertToTimestamp(System.DateTime.UtcNow)));
                    
                    if ((Singleton<NetworkManager>.Instance.leagueEndTime - GameUtils.ConvertToTimestamp(System.DateTime.UtcNow) - (60 * 60 * 2)) > 0 && GameGlobalData.localpush_league == 1)
                        ShowLocalNotification(PushType.LEAGUE_BEFORE_END, (Singleton<NetworkManager>.Instance.leagueEndTime - GameUtils.ConvertToTimestamp(System.DateTime.UtcNow) - (60 * 60 * 2)));                    
                }
            }

            if (GameGlobalData.isSuccessGachaNetwork)
            {
                // If the free gacha is already available (remaining time ≤ 0), a reminder fires
                // after 60 s; otherwise a push fires when the recharge completes.
                if (Singleton<NetworkManager>.Instance.freeGachaRemaintime <= 0)
                    ShowLocalNotification(PushType.FORGET_GACHA, 60);
                else
                    ShowLocalNotification(PushType.CHARGE_GACHA, Singleton<NetworkManager>.Instance.freeGachaRemaintime);
            }

        }

        // Runs last, and its pushes are added to listSetPushes like the others.
        SetNoticeForSTM();
    }

    /// <summary>
    /// Walks the three daily gift slots in order, and the first slot with a stored 0 ends the walk,
    /// so later slots are not checked. A slot whose stored value is less than 5 below
    /// GameUtils.POSIX() is removed, which is the same 5 s used as the box push delay.
    /// </summary>
    void CheckNoticeForSTMShowed()
    {
        for (int i = 0; i < 3; i++)
        {
            if (Singleton<LocalDataManager>.Instance != null)
            {
                int time = Singleton<LocalDataManager>.Instance.GetOneDaySTMPush(i);

                if (time == 0)
                    return;

                int currTime = GameUtils.POSIX();

                if (currTime - time < 5)
                    Singleton<LocalDataManager>.Instance.RemoveOneDaySTMPush(i);
            }
        }
    }

    /// <summary>
    /// Any failed guard (switch off, no STM manager, STM disabled, no user info) leaves STM pushes
    /// unscheduled; the guard order makes the later reads of stmManager and userInfo non-null.
    /// </summary>
    void SetNoticeForSTM()
    {
        if (GameGlobalData.stm_use_localpush == false)
        {
            return;
        }
        
        if (Singleton<MetaContentsManager>.Instance == null || Singleton<MetaContentsManager>.Instance.stmManager == null)
        {
            return;
        }
        
        if (Singleton<MetaContentsManager>.Instance.stmManager.IsDisabled())
        {
            return;
        }
        
        if (Singleton<NetworkManager>.Instance == null || Singleton<NetworkManager>.Instance.userInfo == null)
        {
            return;
        }

        var stmManger = Singleton<MetaContentsManager>.Instance.stmManager;

        if (stmManger.IsInProgress())
        {
            if (Singleton<LocalDataManager>.Instance != null)
            {
                // The current feeling picks one gift slot: BAD → slot 0 / first gift, BORING →
                // slot 1 / second, JOYFUL → slot 2 / third. stmRemainLevel is refreshed even when
                // the slot's push was already used.
                if (stmManger.WelrolinFeeling == STMManger.WelrolinStatus.BAD)
                {
                    this.stmRemainLevel = stmManger.RemainLevelToFirstGift();

                    // A slot's box push is scheduled 5 s out only while its stored mark is 0, and
                    // the mark is set right away, so it is not scheduled again until the mark is
                    // removed.
                    if (Singleton<LocalDataManager>.Instance.GetOneDaySTMPush(0) == 0)
                    { 
                        ShowLocalNotification(PushType.STM_BOX1, 5);
                        Singleton<LocalDataManager>.Instance.SetOneDaySTMPush(0);
                    }
                }
                else if (stmManger.WelrolinFeeling == STMManger.WelrolinStatus.BORING)
                {
                    this.stmRemainLevel = stmManger.RemainLevelToSecondGift();

                    if (Singleton<LocalDataManager>.Instance.GetOneDaySTMPush(1) == 0)
                    {
                        ShowLocalNotification(PushType.STM_BOX2, 5);
                        Singleton<LocalDataManager>.Instance.SetOneDaySTMPush(1);
                    }
                }
                else if (stmManger.WelrolinFeeling == STMManger.WelrolinStatus.JOYFUL)
                {
					this.stmRemainLevel = stmManger.RemainLevelToThirdGift();
                    
                    if (Singleton<LocalDataManager>.Instance.GetOneDaySTMPush(2) == 0)
                    {
                        ShowLocalNotification(PushType.STM_BOX3, 5);
                        Singleton<LocalDataManager>.Instance.SetOneDaySTMPush(2);
                    }
                }
            }

            // Fires when one hour is left; for example, RemainTime = ONE_HOUR + 600 schedules it
            // 600 s out. With ONE_HOUR or less remaining, nothing is set.
            if (stmManger.RemainTime > 0)
            {
                if (stmManger.RemainTime > GameConstant.ONE_HOUR)
                {
                    ShowLocalNotification(PushType.STM_UNDER_1H, 
                                          stmManger.RemainTime - GameConstant.ONE_HOUR);
                }
            }
        }

        // Checked whether or not a mission is in progress; schedules the new-mission push 10 s
        // after the remaining time runs out.
        if (stmManger.IsPassLevelTest())
        {
            if (stmManger.RemainTime > 0)
                ShowLocalNotification(PushType.STM_NEW_MISSION, 
                                      stmManger.RemainTime + 10);
        }
    }

    #region LocalPush

    /// <summary>
    /// The message is built at scheduling time, so values such as stmRemainLevel are fixed into the
    /// notification now. Types whose message is empty (UNKNOWN, END_OF_TYPE) are neither scheduled
    /// nor recorded.
    /// </summary>
    public void ShowLocalNotification(PushType pushType, int second, bool isRepeat = false)
    {
        if (isInitialized == false)
        {
            Debug.Log("[TP_PUSH] ShowLocalNotification - Not initialized");
            return;
        }

        string pushMessage = GetPushMessage(pushType);

        if (Singleton<Version_TP>.Instance.isDevVersion)
        {
            Debug.LogFormat("[TP_PUSH]  {0} : {1}", pushMessage, second);
        }

        if (string.IsNullOrEmpty(pushMessage))
        {
            Debug.Log("[TP_PUSH] ShowLocalNotification - Empty message " + pushType.ToString());
            return;
        }

        TimeSpan delay = new System.TimeSpan(0, 0, second);

        // Default title for every type not overridden below; gacha and STM types try a locale key
        // first and fall back to an English title.
        string title = "Toy Party";

        if (pushType == PushType.FORGET_GACHA)
        {
            if (Singleton<LocaleManager>.Instance != null && Singleton<LocaleManager>.Instance.ContainLocalPushKey("Push_Title_Free_Gacha_Forget"))
            {
                title = Singleton<LocaleManager>.Instance.GetStr("Push_Title_Free_Gacha_Forget");
            }
            else
            {
                title = "Don't forget the Capsule Gacha!";
            }
        }
        else if (pushType == PushType.CHARGE_GACHA)
        {
            if (Singleton<LocaleManager>.Instance != null && Singleton<LocaleManager>.Instance.ContainLocalPushKey("Push_Title_Free_Gacha_Recharge_Complete"))
            {
                title = Singleton<LocaleManager>.Instance.GetStr("Push_Title_Free_Gacha_Recharge_Complete");
            }
            else
            {
                title = "Free Capsule Gacha chance now available!";
            }
        }
        else if (pushType == PushType.STM_BOX1 || 
                 pushType == PushType.STM_BOX2 ||
                 pushType == PushType.STM_BOX3 ||
                 pushType == PushType.STM_UNDER_1H ||
                 pushType == PushType.STM_NEW_MISSION)
        {
            if (Singleton<LocaleManager>.Instance != null && 
                Singleton<LocaleManager>.Instance.ContainLocalPushKey(KEY_STM_TITLE))
            {
                title = Singleton<LocaleManager>.Instance.GetStr(KEY_STM_TITLE);
            }
            else
            {
                title = "A Gift Box mission!";
            }
        }

        if (isRepeat)
        {
            // For repeating pushes the first trigger and the repeat interval are both `second`, so
            // a VIP push at 172800 s repeats every 48 hours. The type's integer value is the id
            // that OnNotificationClicked later reads back.
            UTNotifications.Manager.Instance.ScheduleNotificationRepeating(second, second, title, pushMessage, (int)pushType);
        }
        else
        {
            UTNotifications.Manager.Instance.ScheduleNotification(second, title, pushMessage, (int)pushType);
        }

        // Recorded only after scheduling, with the delay as given, so the refocus check compares
        // against the same number of seconds.
        listSetPushes.Add(new PushTimePair(pushType, second));
    }

    /// <summary>
    /// Set push message when schedule 
    /// </summary>
    private string GetPushMessage(PushType pushType)
    {
        // GameUtils.tempStringBuilder is shared, so it is emptied before use; each branch that
        // formats into it returns ToString() before any other use. Localized templates get heart
        // characters or values as format arguments, and a missing locale manager or key returns an
        // English literal.
        GameUtils.tempStringBuilder.Length = 0;

        switch (pushType)
        {
            case PushType.LIFE_LEFT_FULL:
                if (Singleton<LocaleManager>.Instance != null &&
                    Singleton<LocaleManager>.Instance.ContainLocalPushKey("Push_Description_Local_Life_Full"))
                {
                    // The full-life template gets a five-heart string as {0}; the other retention
                    // and life templates below get one heart for {0} and {1}.
                    GameUtils.tempStringBuilder.AppendFormat(Singleton<LocaleManager>.Instance.GetStr("Push_Description_Local_Life_Full"), "❤❤❤❤❤");
                    return GameUtils.tempStringBuilder.ToString();
                }
                else
                {
                    return "You've got a full life! It's time to start the Toy Party!️";
                }                

            case PushType.RETENTION_24HOUR:
                if (Singleton<LocaleManager>.Instance != null &&
                    Singleton<LocaleManager>.Instance.ContainLocalPushKey("Push_Description_Local_End_24Hour"))
                {
                   GameUtils.tempStringBuilder.AppendFormat(Singleton<LocaleManager>.Instance.GetStr("Push_Description_Local_End_24Hour"), "❤", "❤");
                    return GameUtils.tempStringBuilder.ToString();
                }
                else
                {
                    return "Teddy and Bunny are waiting for you! Hurry back and play with them!️";
                }                

            case PushType.RETENTION_48HOUR:
                if (Singleton<LocaleManager>.Instance != null &&
                    Singleton<LocaleManager>.Instance.ContainLocalPushKey("Push_Description_Local_End_48Hour"))
                {
                    GameUtils.tempStringBuilder.AppendFormat(Singleton<LocaleManager>.Instance.GetStr("Push_Description_Local_End_48Hour"), "❤", "❤");
                    return GameUtils.tempStringBuilder.ToString();
                }
                else
                {
                    return "Bunny can't remember the last time he saw you! Hurry back and play with him!";
                }                

            case PushType.RETENTION_72HOUR:
                if (Singleton<LocaleManager>.Instance != null &&
                    Singleton<LocaleManager>.Instance.ContainLocalPushKey("Push_Description_Local_End_72Hour"))
                {
                    GameUtils.tempStringBuilder.AppendFormat(Singleton<LocaleManager>.Instance.GetStr("Push_Description_Local_End_72Hour"), "❤", "❤");
                    return GameUtils.tempStringBuilder.ToString();
                }
                else
                {
                    return "Teddy misses you! Hurry back and play with him!";
                }                

            case PushType.LIFE_LEFT_1:
                if (Singleton<LocaleManager>.Instance != null &&
                    Singleton<LocaleManager>.Instance.ContainLocalPushKey("Push_Description_Local_Life_One"))
                {
                    GameUtils.tempStringBuilder.AppendFormat(Singleton<LocaleManager>.Instance.GetStr("Push_Description_Local_Life_One"), "❤", "❤");
                    return GameUtils.tempStringBuilder.ToString();
                }
                else
                {
                    return "You just got one life! Let's hurry back and play!";
                }                

            case PushType.TEST:
                // Fixed text used only by the test type, with no locale lookup.
                return "오레오 제가 안먹었어!!❤❤✨";

            case PushType.FirstLaunchAfter4H:
                if (Singleton<LocaleManager>.Instance != null &&
                    Singleton<LocaleManager>.Instance.ContainLocalPushKey("Push_Description_Local_End_4Hour"))
                {
                    GameUtils.tempStringBuilder.AppendFormat(Singleton<LocaleManager>.Instance.GetStr("Push_Description_Local_End_4Hour"), "❤", "❤");
                    return GameUtils.tempStringBuilder.ToString();
                }
                else
                {
                    return "Need some fun? :D Let's go Toy Party!";
                }                

            case PushType.QUEST_BEFORE_REWARD:
                if (Singleton<LocaleManager>.Instance != null &&
                    Singleton<LocaleManager>.Instance.ContainLocalPushKey("Push_Description_Local_Quest_Reward"))
                {
                    GameUtils.tempStringBuilder.AppendFormat(Singleton<LocaleManager>.Instance.GetStr("Push_Description_Local_Quest_Reward"), "❤");
                    return GameUtils.tempStringBuilder.ToString();
                }
                else
                {
                    return "You forgot to get your Quest Reward! Come claim it now!";
                }                

            // League texts are returned straight from the locale with no format arguments.
            case PushType.LEAGUE_START:
                if (Singleton<LocaleManager>.Instance != null &&
                    Singleton<LocaleManager>.Instance.ContainLocalPushKey("Push_Description_League_Started"))
                {
                    return Singleton<LocaleManager>.Instance.GetStr("Push_Description_League_Started");
                }
                else
                {
                    return "Contest started! Participate in the Medal Collection Contest!";
                }                

            case PushType.LEAGUE_BEFORE_END:
                if (Singleton<LocaleManager>.Instance != null &&
                    Singleton<LocaleManager>.Instance.ContainLocalPushKey("Push_Description_League_Inducement"))
                {
                    return Singleton<LocaleManager>.Instance.GetStr("Push_Description_League_Inducement");
                }
                else
                {
                    return "Contest ends soon! Come collect more medals!";
                }                

            case PushType.LEAGUE_END:
                if (Singleton<LocaleManager>.Instance != null &&
                    Singleton<LocaleManager>.Instance.ContainLocalPushKey("Push_Description_League_Ended"))
                {
                    return Singleton<LocaleManager>.Instance.GetStr("Push_Description_League_Ended");
                }
                else
                {
                    return "Contest ended! Check your rankings and rewards!";
                }                

            // Picks one of five variants: Random.Range with int bounds excludes the upper bound,
            // so randomIndex is 1 to 5. With a non-empty fname the Facebook-variant key is
            // formatted with that name; otherwise the guest variant is used as is. A missing key
            // in either case falls through to the English line.
            case PushType.VIP_48HOUR:
                if (Singleton<LocaleManager>.Instance != null)
                {
                    int randomIndex = UnityEngine.Random.Range(1, 6);
                    string pushKey = string.Empty;
                    
                    // userInfo is read without a null check; SetLocalNoti only schedules this type
                    // when userInfo is non-null.
                    if (!string.IsNullOrEmpty(Singleton<NetworkManager>.Instance.userInfo.fname))
                    {
                        GameUtils.tempStringBuilder.AppendFormat("Push_Description_VIP_Local_Facebook_{0}", randomIndex);
                        pushKey = GameUtils.tempStringBuilder.ToString();
                        
                        if (Singleton<LocaleManager>.Instance.ContainLocalPushKey(pushKey))
                        {
                            // The builder still holds the key text at this point, so it is emptied
                            // before the localized message is formatted into it.
                            GameUtils.tempStringBuilder.Length = 0;
                            GameUtils.tempStringBuilder.AppendFormat(Singleton<LocaleManager>.Instance.GetStr(pushKey), 
                                                       Singleton<NetworkManager>.Instance.userInfo.fname);

                            return GameUtils.tempStringBuilder.ToString();
                        }
                    }
                    else
                    {
                        GameUtils.tempStringBuilder.AppendFormat("Push_Description_VIP_Local_Guest_{0}", randomIndex);
                        pushKey = GameUtils.tempStringBuilder.ToString();
                        
                        if (Singleton<LocaleManager>.Instance.ContainLocalPushKey(pushKey))
                        {
                            return Singleton<LocaleManager>.Instance.GetStr(pushKey);
                        }
                    }
                }

                return "Welrolin is throwing a tantrum because she misses you! Could you come play?";
            
            case PushType.FORGET_GACHA:
                if (Singleton<LocaleManager>.Instance != null && Singleton<LocaleManager>.Instance.ContainLocalPushKey("Push_Description_Free_Gacha_Forget"))
                {
                    return Singleton<LocaleManager>.Instance.GetStr("Push_Description_Free_Gacha_Forget");
                }
                else
                {
                    return "You forgot your free Capsule Gacha chance. Get a free reward now!";
                }

            case PushType.CHARGE_GACHA:
                if (Singleton<LocaleManager>.Instance != null && Singleton<LocaleManager>.Instance.ContainLocalPushKey("Push_Description_Free_Gacha_Recharge_Complete"))
                {
                    return Singleton<LocaleManager>.Instance.GetStr("Push_Description_Free_Gacha_Recharge_Complete");
                }
                else
                {
                    return "Play the Capsule Gacha for free now! A free reward is waiting for you!";
                }

            // Both paths format stmRemainLevel into {0} and share one return. For example, with 3
            // levels left and no locale key, the text reads "Clear just 3 levels and get a Gift
            // Box!".
            case PushType.STM_BOX1:
                if (Singleton<LocaleManager>.Instance != null && 
                    Singleton<LocaleManager>.Instance.ContainLocalPushKey(KEY_STM_BOX1))
                {
                    GameUtils.tempStringBuilder.AppendFormat(Singleton<LocaleManager>.Instance.GetStr(KEY_STM_BOX1), 
                                             stmRemainLevel);
                }
                else 
                {
                    GameUtils.tempStringBuilder.AppendFormat("Clear just {0} levels and get a Gift Box!", stmRemainLevel);
                }

                return GameUtils.tempStringBuilder.ToString();
                
            case PushType.STM_BOX2:
                if (Singleton<LocaleManager>.Instance != null && 
                    Singleton<LocaleManager>.Instance.ContainLocalPushKey(KEY_STM_BOX2))
                {
                    GameUtils.tempStringBuilder.AppendFormat(Singleton<LocaleManager>.Instance.GetStr(KEY_STM_BOX2), 
                                             stmRemainLevel);
                }
                else 
                {
                    GameUtils.tempStringBuilder.AppendFormat("You're so close! Clear {0} levels and get a Gift Box!", 
                                             stmRemainLevel);
                }

                return GameUtils.tempStringBuilder.ToString();
                
            case PushType.STM_BOX3:
                if (Singleton<LocaleManager>.Instance != null && 
                    Singleton<LocaleManager>.Instance.ContainLocalPushKey(KEY_STM_BOX3))
                {
                    GameUtils.tempStringBuilder.AppendFormat(Singleton<LocaleManager>.Instance.GetStr(KEY_STM_BOX3), 
                                             stmRemainLevel);
                }
                else 
                {
                    GameUtils.tempStringBuilder.AppendFormat("We've saved the best Gift Box for you! Clear {0} levels!", 
                                             stmRemainLevel);
                }
                
                return GameUtils.tempStringBuilder.ToString();
                
            case PushType.STM_UNDER_1H:
                if (Singleton<LocaleManager>.Instance != null && 
                    Singleton<LocaleManager>.Instance.ContainLocalPushKey(KEY_STM_UNDER_1_HOUR))
                {
                    return Singleton<LocaleManager>.Instance.GetStr(KEY_STM_UNDER_1_HOUR);
                }
                else 
                {
                    return "You only have 1 hour left to get your Gift Box. Join Toy Party now!";
                }
                
            case PushType.STM_NEW_MISSION:
                if (Singleton<LocaleManager>.Instance != null && 
                    Singleton<LocaleManager>.Instance.ContainLocalPushKey(KEY_STM_NEW_MISSION))
                {
                    return Singleton<LocaleManager>.Instance.GetStr(KEY_STM_NEW_MISSION);
                }
                else 
                {
                    return "New Gift Boxes have arrived! Join Toy Party now!";
                }

            // UNKNOWN and END_OF_TYPE land here, and the empty result makes ShowLocalNotification
            // skip them.
            default:
                return string.Empty;
        }        
    }

    /// <summary>
    /// 모든 로컬 푸시 취소함.
    /// </summary>
    private void AllCancelNoti()
    {
        // Before Initialize has run, nothing is cancelled, so both the focus handlers and the quit
        // handler skip cancellation at that stage.
        if (isInitialized == false)
        {
            Debug.Log("AllCancelNoti in not initialized");
            return;
        }

        UTNotifications.Manager.Instance.CancelAllNotifications();
    }
    #endregion
}
