/*
 * Drives the event mission popup. It builds one slot per unclaimed mission and shows overall
 * progress as claimed against total rewardCount for missions with rewardID 9. It handles Go
 * clicks, per-mission claims and the all-missions bonus claim. Opening runs InitPopup, then the
 * show tween, then the tutorial check and the fill animations; closing unsubscribes from
 * remaining-time updates and destroys the slots. A claim goes to the server first, then plays a
 * coin flight that raises the local coin count one coin at a time. The claiming flag lets only one
 * claim run at a time and keeps the popup open while one does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using EventMission;

public class EventMissionPopup : PopupSingleton<EventMissionPopup> {
    public static bool popupByButton = false;
    public GameObject Switch;
    public GameObject Main;
    public PopupTween tween;
    /// <summary>
    /// Set while the show or close tween plays, and blocks reopening and closing during that time.
    /// </summary>
    private bool isTween = false;
    /// <summary>
    /// True from a claim request until its coin animation ends or the request fails. While set, it
    /// blocks further claims and ClosePopup.
    /// </summary>
    private bool claiming = false;
    private EventMissionManager eventMission;
    // 타이틀
    [Header("타이틀")]
    [SerializeField]
    private UnityEngine.UI.Text txtTitle;     // Title : XX 주말 대 이벤트!
    // 남은 시간
    [Header("남은 시간")]
    [SerializeField]
    private UnityEngine.UI.Text txtRemainTime;    // {0} 남음
    // 전체 진행도
    [Header("전체 진행도")]
    [SerializeField]
    private UISlider sliderProgress;
    [SerializeField]
    private UnityEngine.UI.Text txtProgress;      // {0} / {1}  (3/5)
    [SerializeField]
    private UnityEngine.UI.Text txtTotalBonusCoin;// +{0}     (+200)

    // 미션 리스트
    [Header("미션 리스트")]
    [SerializeField]
    private RectTransform pivotMissionList;
    private List<EventMissionSlot> listSlots = new List<EventMissionSlot>();

    // 슬롯 프리팹
    [Header("슬롯 프리팹")]
    [SerializeField]
    private GameObject prefabSlot;

    // 보너스
    [Header("보너스")]
    [SerializeField]
    private GameObject goBonus;
    [SerializeField]
    private UnityEngine.UI.Text txtBonusProgress; // {0}/{0} (5/5)
    [SerializeField]
    private UnityEngine.UI.Text txtBonusDesc;     // 미션을 모두 완료하여 {0} 코인을 획득합니다.
    [SerializeField]
    private Transform pivotCoin;      // FX 위치 // 보너스 버튼

    // 튜토리얼
    [Header("튜토리얼")]
    [SerializeField]
    private GameObject goTuto1;
    [SerializeField]
    private GameObject goTuto2;

    /// <summary>
    /// Sum of rewardCount over missions with rewardID 9, set in InitPopup and reused by
    /// RefreshProgress.
    /// </summary>
    private int totalClaimableCoin = 0;
    /// <summary>
    /// The part of that sum already claimed. For example, 100 claimed out of 300 fills the bar to a
    /// third.
    /// </summary>
    private int claimedCoin = 0;

    private readonly string KEY_TUTO = "KEY_EVT_MISSION_TUTO";

    /// <summary>
    /// Returns without opening if a tween is running, if the meta manager or its event mission
    /// manager is missing, or if the event is not available.
    /// </summary>
    public void ShowPopup() {
        if (isTween)
            return;
        if (Singleton<MetaContentsManager>.Instance == null || Singleton<MetaContentsManager>.Instance.eventMissionManager == null)
            return;

        eventMission = Singleton<MetaContentsManager>.Instance.eventMissionManager;
        if (!eventMission.IsAvailable())
            return;

        InitPopup();
        isTween = true;
        POPUP_DEFINE.POPUP_STATE = 98;
        GameUtils.ShowPopupBlocker(true);
        Switch.SetActive(true);
        tween.ShowPopup(OnCompleteTweenShowPopup);
    }

    private void OnCompleteTweenShowPopup() {
        bool isFirst = false;
        // IsShowTutorial is true once the per-event key has been saved, so the first tutorial page
        // keeps showing until OnClickTuto2 records it.
        if (!IsShowTutorial()) {
            isFirst = true;
            goTuto1.SetActive(true);
        }

        Singleton<FacebookManager>.Instance.SendAppEventEventMissionPopupOpen(isFirst, popupByButton);

        ShowProgressAnim();
        ShowSlotProgressAnim();
        isTween = false;
    }

    // Init
    private void InitPopup() {
        List<BaseMission> missions = eventMission.MissionList;

        claimedCoin = 0;
        totalClaimableCoin = 0;
        bool isAllComplete = true;

        Debug.LogFormat("[Evt-M] Mission Count : {0}", missions.Count);

        // Claimed missions add to the totals but get no slot. A single unclaimed rewardID 9
        // mission turns isAllComplete false, so when there are none at all the bonus panel shows
        // right away.
        for (int i = 0; i < missions.Count; i++) {
            if (missions[i].rewardID == 9) {
                totalClaimableCoin += missions[i].rewardCount;
                if (missions[i].isClaimed)
                    claimedCoin += missions[i].rewardCount;
                else
                    isAllComplete &= false;
            }

            if (missions[i].isClaimed)
                continue;

            EventMissionSlot slot = UnityEngine.Object.Instantiate(prefabSlot, pivotMissionList).GetComponent<EventMissionSlot>();
            slot.Init(missions[i]);
            slot.NotifierGoClick = OnClickSlotGo;
            slot.NotifierClaimClick = OnClickSlotClaim;
            listSlots.Add(slot);
        }

        pivotMissionList.anchoredPosition = Vector2.zero;

        // Starts empty, and ShowProgressAnim fills it after the show tween completes.
        sliderProgress.Value = 0f;

        txtProgress.text = string.Format("{0}/{1}", claimedCoin, totalClaimableCoin);
        txtTotalBonusCoin.text = string.Format("+{0}", eventMission.BonusCount);

        // Paired with the unsubscribe in ClosePopup.
        eventMission.NotifierRemainTimeChange += OnEventMissionRemainTimeChange;

        if (isAllComplete)
            OnClaimedAll();
    }

    private void ShowProgressAnim() {
        sliderProgress.FillAnimation(0f, (float)claimedCoin / totalClaimableCoin, EventMissionManager.sliderDuration);
    }

    private void ShowSlotProgressAnim() {
        for (int i = 0; i < listSlots.Count; i++) {
            listSlots[i].ShowProgressAnim();
        }
    }

    // 진행도
    private void RefreshProgress() {
        // Recounts claimed rewards after a slot claim. totalClaimableCoin keeps the value
        // InitPopup computed.
        bool isAllComplete = true;
        claimedCoin = 0;
        List<BaseMission> missions = eventMission.MissionList;
        for (int i = 0; i < missions.Count; i++) {
            if (missions[i].rewardID == 9) {
                if (missions[i].isClaimed)
                    claimedCoin += missions[i].rewardCount;
                else
                    isAllComplete &= false;
            }
        }

        txtProgress.text = string.Format("{0}/{1}", claimedCoin, totalClaimableCoin);
        ShowProgressAnim();

        if (isAllComplete)
            OnClaimedAll();
    }

    // 보너스
    private void OnClaimedAll() {
        // Both numbers are the total, for example 300/300.
        txtBonusProgress.text = string.Format("{0}/{0}", totalClaimableCoin);
        Singleton<LocaleManager>.Instance.UpdateFont(txtBonusDesc);
        txtBonusDesc.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Tutorial_Description_Event_2019Valentines_Ending"), totalClaimableCoin);
        goBonus.SetActive(true);
    }

    /// <summary>
    /// Shares the claiming flag with slot claims. On failure the flag is cleared so the player can
    /// retry.
    /// </summary>
    public void OnClickClaimBonus() {
        if (claiming)
            return;

        claiming = true;

        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);

        Singleton<NetworkManager>.Instance.RequestEventMissionBonusClaim(eventMission.EventID,
            (result) => {
                Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

                if (!result) {
                    claiming = false;
                    return;
                }

                Singleton<FacebookManager>.Instance.SendAppEventEventMissionComplted();
                Singleton<FacebookManager>.Instance.SendAppEventCoinEarned(eventMission.BonusCount, "Mission Reward ", true, false);

                ShowCoinEarning(pivotCoin.position, eventMission.BonusCount,
                    () => {
                        // Cleared before ClosePopup, which would otherwise return early and leave
                        // the popup open.
                        claiming = false;
                        eventMission.EventMissionAccomplished();
                        ClosePopup();
                    });
            }
        );
    }

    // RemainTime
    private void OnEventMissionRemainTimeChange(int remainSec) {
        GameUtils.SetDaysHMS(ref txtRemainTime, remainSec);
    }

    // 슬롯클릭
    private void OnClickSlotGo(EventMissionSlot slot) {
        slot.Mission.GoToMission();
        Singleton<FacebookManager>.Instance.SendAppEventEventMissionGoButton(slot.Mission.type);
        ClosePopup();
    }

    /// <summary>
    /// On success, the mission is marked claimed only after the coin animation ends. Its slot then
    /// collapses, and RefreshProgress may reveal the bonus panel.
    /// </summary>
    private void OnClickSlotClaim(EventMissionSlot slot) {
        if (claiming)
            return;

        claiming = true;

        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
        Singleton<NetworkManager>.Instance.RequestEventMissionClaim(slot.Mission.evtID, slot.Mission.id,
            (result) => {
                Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

                if (!result) {
                    claiming = false;
                    return;
                }

                Singleton<FacebookManager>.Instance.SendAppEventEventMissionClaim(slot.Mission.type);
                Singleton<FacebookManager>.Instance.SendAppEventCoinEarned(slot.Mission.rewardCount, "Mission Reward ", true, false);

                ShowCoinEarning(slot.PivotReward, slot.Mission.rewardCount,
                    () => {
                        claiming = false;
                        slot.Mission.isClaimed = true;
                        slot.ChangeToClaimed();
                        RefreshProgress();
                    });
            }
        );
    }

    // COIN FX
    void ShowCoinEarning(Vector3 from, int count, Action OnComplete) {
        // Raises the lobby top UI depth to 6 for the animation and restores it to 1 after the last
        // coin lands.
        Singleton<Lobby>.Instance.SetTopUIDepth(6);

        StartCoroutine(CoinSpawning(from, count, () => {
            Singleton<Lobby>.Instance.SetTopUIDepth(1);
            OnComplete();
        }));
    }

    IEnumerator CoinSpawning(Vector3 from, int count, Action OnComplete) {
        WaitForSeconds wait = new WaitForSeconds(0.02f);

        // Spawns count minus one coins 0.02 s apart, then a last coin that carries the callback;
        // count 5 gives four plain coins and one carrying OnComplete. Every coin takes the same 1
        // s flight, so the last one spawned lands last. A count of 0 or less still spawns one
        // coin.
        for (int i = 0; i < count - 1; i++) {
            DoCoinMovement(from);
            yield return wait;
        }

        DoCoinMovement(from, OnComplete);
    }

    private void DoCoinMovement(Vector3 from, Action OnComplete = null) {
        Transform theTarget = PoolManager.Pools[GameConstant.POOL_GOODS].Spawn(GameConstant.GOODS_PREFAB_COIN);
        theTarget.SetParent(Singleton<Lobby>.Instance.CoinPos);
        theTarget.localScale = Vector3.one;

        // Both the start jitter and the scatter target lie within a circle of radius 60 times the
        // popup's world x scale, for example 30 at scale 0.5.
        float p = 60f;
        float r = p * transform.lossyScale.x;
        from += (Vector3)(UnityEngine.Random.insideUnitCircle * r);
        theTarget.position = from;
        {
            Vector3 DestPosition = from + (Vector3)(UnityEngine.Random.insideUnitCircle * r);
            // Each coin scatters to a random nearby point in 0.5 s, then flies to the lobby coin
            // position in another 0.5 s.
            theTarget.transform.DOMove(DestPosition, 0.5f).SetEase(Ease.InOutQuad)
                .OnComplete(() => {
                    theTarget.transform.DOMove(Singleton<Lobby>.Instance.CoinPos.position, 0.5f).SetEase(Ease.InSine)
                        .OnComplete(() => {
                            // On arrival the coin returns to the pool and the local coin total
                            // rises by one, so a claim of N coins adds N in N steps as they land.
                            PoolManager.Pools[GameConstant.POOL_GOODS].Despawn(theTarget, PoolManager.Pools[GameConstant.POOL_GOODS].transform);
                            AudioManager.PlayEffect(SoundCommon.GET_COIN_UI, false);
                            Singleton<Lobby>.Instance.CoinAlphaInEffect(Singleton<LocalDataManager>.Instance.var.EarnCoinAlpha);
                            Singleton<Lobby>.Instance.CoinAlphaOutEffect();

                            // ++Coin
                            ++Singleton<NetworkManager>.Instance.userInfo.coin;
                            Singleton<Lobby>.Instance.UpdateCoinUI();

                            if (OnComplete != null)
                                OnComplete();
                        });
                });
        }
    }

    /// <summary>
    /// Reports the close as a Go click with the UNKNOWN type.
    /// </summary>
    public void OnClickCloseButton() {
        Singleton<FacebookManager>.Instance.SendAppEventEventMissionGoButton(EventMission.eMissionType.UNKNOWN);
        ClosePopup();
    }

    // Close
    public void ClosePopup() {
        if (isTween)
            return;

        if (claiming)
            return;

        eventMission.NotifierRemainTimeChange -= OnEventMissionRemainTimeChange;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(OnCompleteTweenClosePopup);
    }

    void OnCompleteTweenClosePopup() {
        isTween = false;
        Switch.SetActive(false);
        RemoveSlots();
        // The lobby notice icon is updated from whether any mission is still claimable.
        Singleton<Lobby>.Instance.SetActiveEventMissionNoticeIcon(eventMission.IsClaimableMissionExist());

        POPUP_DEFINE.POPUP_STATE = 0;
        // The blocker stays up while other popups remain queued.
        if (POPUP_DEFINE.IsEmpty())
            GameUtils.ShowPopupBlocker(false);
    }

    private void RemoveSlots() {
        for (int i = 0; i < listSlots.Count; i++) {
            UnityEngine.Object.DestroyImmediate(listSlots[i].gameObject);
        }

        listSlots.Clear();
    }

    // 튜토리얼
    public void OnClickTuto1() {
        goTuto1.SetActive(false);
        goTuto2.SetActive(true);
    }

    public void OnClickTuto2() {
        goTuto2.SetActive(false);
        // Marks this event's tutorial as seen. The key is the prefix joined to the event ID with
        // an underscore, so each event keeps its own record.
        PlayerPrefs.SetInt(string.Format("{0}_{1}", KEY_TUTO, eventMission.EventID), 1);
    }

    private bool IsShowTutorial() {
        int isShowed = PlayerPrefs.GetInt(string.Format("{0}_{1}", KEY_TUTO, eventMission.EventID), 0);
        return (isShowed == 1);
    }

    protected EventMissionPopup() {
    }
}
