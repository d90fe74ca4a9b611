/*
 * Offers to double a quest's first reward in exchange for watching a rewarded video. ShowPopup
 * stores the quest, fills in the original and doubled counts and plays the open tween.
 * ShowAdButton starts the video, and a completed RewardVideoResult sets isShowR and calls Close.
 * When the close tween ends, TweenCompClose passes isShowR to QuestPopup.GetMedal, so that flag
 * decides the payout. isTween makes ShowPopup and Close return early while either tween runs.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QeustMoreRewardPopup : PopupSingleton<QeustMoreRewardPopup>
{
    public GameObject Switch;
    public GameObject Main;
    public GameObject BlockerObject;
    /// <summary>
    /// True from the start of a tween until its completion callback runs.
    /// </summary>
    bool isTween = false;
    public Text originMedalText;
    public Text afterMedalText;
    /// <summary>
    /// Reset on each ShowPopup and set only by a completed video, so closing without watching gives
    /// the normal reward.
    /// </summary>
    bool isShowR = false;
    QuestInfo_Json boostQuestInfo;
    /// <summary>
    /// Stops repeated ad-button presses for two seconds after a video starts; TweenComple clears
    /// it.
    /// </summary>
    bool isShowAd = false;

    protected QeustMoreRewardPopup()
    {
    }

    public void ShowPopup(QuestInfo_Json questInfo)
    {
        if (isTween == true)
            return;

        boostQuestInfo = questInfo;
        isShowR = false;

        BlockerObject.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 64;
        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);

        originMedalText.text = boostQuestInfo.q_reward_1_num.ToString();
        // Example: a reward of 15 shows 15 before and 30 after.
        afterMedalText.text = (boostQuestInfo.q_reward_1_num * 2).ToString();

        isTween = true;
        Switch.SetActive(true);

        Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_QUEST_REWARD_MULTIPLE, GameConstant.ADActionType.IMPRESSION, Singleton<NetworkManager>.Instance.userInfo.game_level);

        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    public void TweenComp()
    {
        // The blocker is only active between the end of the open tween and the start of the close.
        BlockerObject.SetActive(true);
        isTween = false;
    }

    public void Close()
    {
        if (isTween == true)
            return;

        BlockerObject.SetActive(false);
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    public void TweenCompClose()
    {
        // Cleared before GetMedal runs, so a video callback that arrives afterwards skips the
        // quest-specific logging.
        boostQuestInfo = null;
        isTween = false;
        Switch.SetActive(false);

        POPUP_DEFINE.POPUP_STATE = 36;
        // Example: after a completed video this calls GetMedal(true); closing without one calls
        // GetMedal(false).
        if (isShowR == true)
            PopupSingleton<QuestPopup>.Instance.GetMedal(true);
        else
            PopupSingleton<QuestPopup>.Instance.GetMedal(false);
    }

    public void ShowAdButton()
    {
        if (isShowAd == true)
            return;

        // If no video is ready, the press does nothing and isShowAd stays false.
        if (Singleton<AdManager>.Instance.IsRewardVideoReady())
        {
            Dictionary<string, string> adLogDic = new Dictionary<string, string>();
            adLogDic.Add("ca_scene", "Quest Multiple Reward");

            Singleton<AppEventManager>.Instance.LogAdTrackerEvent("ca_ad_rv_initiated", adLogDic, true, true);

            Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_QUEST_REWARD_MULTIPLE, GameConstant.ADActionType.START, Singleton<NetworkManager>.Instance.userInfo.game_level);

            if (boostQuestInfo != null)
            {
                Singleton<FacebookManager>.Instance.SendAppEventQuestAdStarted(GameConstant.QuestADType.Quest_Reward_X2, boostQuestInfo.qid, boostQuestInfo.q_type, boostQuestInfo.q_goal);
                Singleton<NetworkManager>.Instance.SetAdLog(GameConstant.ADType.R_QUEST_REWARD_MULTIPLE, true, boostQuestInfo.qid, boostQuestInfo.q_type.ToString(), string.Empty);
            }

            isShowAd = true;
            GameGlobalData.LastShowAdType = GameConstant.ADType.R_QUEST_REWARD_MULTIPLE;

            Singleton<AdManager>.Instance.ShowRewardVideo(this.RewardVideoResult);
            // Clears isShowAd two seconds after the video starts, whatever its outcome.
            StartCoroutine("TweenComple");
        }
    }

    IEnumerator TweenComple()
    {
        yield return new WaitForSeconds(2);
        isShowAd = false;
    }

    void RewardVideoResult(bool result)
    {
        // Lobby music is restarted on both success and failure, using whichever of the two tracks
        // lobbyBGMIDX selects.
        if (GameGlobalData.lobbyBGMIDX == 0)
            AudioManager.PlayBGM(SoundCommon.LOBBY_BGM, true);
        else
            AudioManager.PlayBGM(SoundCommon.LOBBY_BGM_2, true);
        
        if (result == true)
        {
            Dictionary<string, string> adLogDic = new Dictionary<string, string>();
            adLogDic.Add("ca_scene", "Quest Multiple Reward");
            Singleton<AppEventManager>.Instance.LogAdTrackerEvent("ca_ad_rv_completed", adLogDic, true, true);

            // Sets the available doubling count to zero once a video completes.
            GameDataManager.GameData.ad_honor_double_available_cnt = 0;

            if (boostQuestInfo != null)
            {
                Singleton<FacebookManager>.Instance.SendAppEventQuestAdFinished(GameConstant.QuestADType.Quest_Reward_X2, boostQuestInfo.qid, boostQuestInfo.q_type, boostQuestInfo.q_goal);
                Singleton<NetworkManager>.Instance.SetAdLog(GameConstant.ADType.R_QUEST_REWARD_MULTIPLE, false, boostQuestInfo.qid, boostQuestInfo.q_type.ToString(), string.Empty);
            }

            isShowR = true;

            if (Singleton<AdManager>.Instance.NeedToShowAdRemovePopup() == true)
                POPUP_DEFINE.Add(100);

            // If a tween is still running, Close returns early: isShowR stays set but the popup
            // remains open.
            Close();            
        }
        else
        {
            Singleton<NetworkManager>.Instance.Statistics_WatchingAD(GameConstant.ADType.R_QUEST_REWARD_MULTIPLE, GameConstant.ADActionType.FAILED, Singleton<NetworkManager>.Instance.userInfo.game_level);

            if (Singleton<AdManager>.Instance.NeedToShowAdRemovePopup() == true)
                POPUP_DEFINE.Add(100);
        }
    }
}
