/*
 * Displays one event mission in the popup list. Init stores the mission, and Refresh fills in the
 * text, icon, reward count and the Go or Claim button. The progress bar stays empty until
 * ShowProgressAnim animates it. Button clicks go out through NotifierGoClick and
 * NotifierClaimClick, which the popup assigns. ChangeToClaimed switches to the completed view and
 * collapses the slot's height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EventMission;

public class EventMissionSlot : MonoBehaviour {
    [SerializeField]
    private GameObject goCompleted;
    [SerializeField]
    private GameObject goInProgress;

    [SerializeField]
    private UnityEngine.UI.Text txtMission;
    [SerializeField]
    private UnityEngine.UI.Text txtProgress;      // {0}/{1}
    [SerializeField]
    private UISlider sliderProgress;
    [SerializeField]
    private GameObject goSliderFullFX;

    [SerializeField]
    private UnityEngine.UI.Image imgMissionIcon;  // 미션 아이콘
    [SerializeField]
    private UnityEngine.UI.Image imgRewardIcon;  // 보상 아이콘
    [SerializeField]
    private UnityEngine.UI.Text txtRewardCount;   // 보상(1)

    [SerializeField]
    private GameObject goBtnGo;
    [SerializeField]
    private GameObject goBtnClaim;

    [SerializeField]
    private LayoutElement layoutElement;

    private BaseMission missionInfo;

    public BaseMission Mission { get { return missionInfo; } }
    /// <summary>
    /// World position of the reward icon, which the popup uses as the starting point of the coin
    /// flight.
    /// </summary>
    public Vector3 PivotReward { get { return imgRewardIcon.transform.position; } }

    public Action<EventMissionSlot> NotifierGoClick;
    public Action<EventMissionSlot> NotifierClaimClick;

    public void Init(BaseMission info) {
        missionInfo = info;
        Refresh();
    }

    public void Refresh() {
        if (missionInfo == null)
            return;

        goCompleted.SetActive(missionInfo.isClaimed);
        goInProgress.SetActive(!missionInfo.isClaimed);

        // A claimed mission shows only the completed view and keeps its earlier texts.
        if (missionInfo.isClaimed)
            return;

        Singleton<LocaleManager>.Instance.UpdateFont(txtMission);
        // Types not listed here keep whatever text the label already had.
        switch (missionInfo.type) {
            case eMissionType.CLEAR_NEW_LEVEL:
                txtMission.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Event_2019Valentines_Mission_Level"), missionInfo.GoalCount);
                break;
            case eMissionType.COLLECT_MEDAL:
                txtMission.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Event_2019Valentines_Mission_Medal"), missionInfo.GoalCount);
                break;
            case eMissionType.REQUEST_LIFE:
                txtMission.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Event_2019Valentines_Mission_Lives"), missionInfo.GoalCount);
                break;
            case eMissionType.CLEAR_TREASURE:
                // Uses the raw goal because ClearTreasureLevelMission reports GoalCount as 1.
                txtMission.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Event_2019Valentines_Mission_Tbox"), missionInfo.RealGoalCount);
                break;
            case eMissionType.USE_SHARE:
                txtMission.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Event_2019Valentines_Mission_Share"), missionInfo.GoalCount);
                break;
            case eMissionType.EARN_CRYSTAL_TROPHY:
                txtMission.text = string.Format(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Q_Goal_50"), missionInfo.GoalCount);
                break;
        }

        txtProgress.text = string.Format("{0}/{1}", missionInfo.CurrentCount, missionInfo.GoalCount);
        sliderProgress.Value = 0f;

        // Icons are indexed by the numeric mission type.
        imgMissionIcon.sprite = Singleton<ImageManager>.Instance.EventMissionIcons[(int)missionInfo.type];
        txtRewardCount.text = missionInfo.rewardCount.ToString();

        // A cleared but unclaimed mission offers Claim; any other mission offers Go.
        goBtnGo.SetActive(!missionInfo.isCleared);
        goBtnClaim.SetActive(missionInfo.isCleared);
    }

    public void ChangeToClaimed() {
        goCompleted.SetActive(missionInfo.isClaimed);
        goInProgress.SetActive(!missionInfo.isClaimed);
        StartCoroutine(shrinking());
    }

    /// <summary>
    /// Lerps preferredHeight from its current value to 0 over shrinkingDuration so the layout
    /// closes the gap. For example, a height of 120 over 0.3 s reads about 60 after 0.15 s.
    /// </summary>
    IEnumerator shrinking(Action OnComplete = null) {
        float duration = EventMissionManager.shrinkingDuration;
        float elapsed = 0;
        float value = 0;
        float height = layoutElement.preferredHeight;

        while (elapsed < duration) {
            value = Mathf.Lerp(height, 0, (elapsed / duration));
            elapsed += Time.deltaTime;
            layoutElement.preferredHeight = value;
            yield return null;
        }

        // The loop ends before the lerp reaches its end, so the height is set to exactly 0 here.
        layoutElement.preferredHeight = 0;

        if (OnComplete != null)
            OnComplete();
    }

    public void ShowProgressAnim() {
        if (missionInfo.isClaimed)
            return;

        // The fill fraction is CurrentCount over GoalCount, so 3 of 5 gives 0.6. A treasure
        // mission gives 0 or 1.
        sliderProgress.FillAnimation(0f, (float)missionInfo.CurrentCount / missionInfo.GoalCount, EventMissionManager.sliderDuration);
        // The full-bar effect appears only for cleared missions.
        goSliderFullFX.SetActive(missionInfo.isCleared);
    }

    /// <summary>
    /// Does nothing if the popup has not assigned a handler.
    /// </summary>
    public void OnClickGo() {
        if (NotifierGoClick != null)
            NotifierGoClick(this);
    }

    public void OnClickClaim() {
        if (NotifierClaimClick != null)
            NotifierClaimClick(this);
    }
}
