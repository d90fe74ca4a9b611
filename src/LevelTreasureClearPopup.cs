/*
 * Shows the treasure-level clear result: InitPopup sets the level label, counts the score up,
 * refreshes the rank data and fills five progress slots, and at the last treasure level plays a
 * completion effect and advances game_level_tbox. Closing at treasure level 5 or 10 logs a reward
 * event and opens TreasureRewardPopup instead. Other closes run the close tween and then may show
 * a share popup before the in-game loading popup. isTween and the network's isSuceesTreasureResult
 * flag both block closing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using System;

public class LevelTreasureClearPopup : PopupSingleton<LevelTreasureClearPopup>
{
    public GameObject Switch;
    public GameObject Main;

    private bool isTween;
    public Text levelText;
    public Text socreText;

    [Header("STRING_ID")]
    [SerializeField]
    private string strID_Level;
    public GameObject clear5ObjectEffect;
    public GameObject clear5ObjectIdle;

    public GameObject[] ClearBallObject;
    public GameObject[] NoneClearBallObject;
    public GameObject[] ClearCheckObject;
    public GameObject[] TreasureIconObj;

    /// <summary>
    /// Slots before the current level get a check and a clear ball, the current slot only a clear
    /// ball, later slots an empty ball; for level 3, slots 0 and 1 are checked, slot 2 has a ball
    /// and slots 3 and 4 are empty. All four arrays need at least five elements.
    /// </summary>
    void SetCheckUI(int level)
    {
        for (int i = 0; i < 5; i++)
        {
            ClearBallObject[i].SetActive(false);
            NoneClearBallObject[i].SetActive(false);
            ClearCheckObject[i].SetActive(false);
            TreasureIconObj[i].SetActive(false);
        }
        for (int i = 0; i < 5; i++)
        {
            if (i <= level - 2)
            {
                ClearCheckObject[i].SetActive(true);
                ClearBallObject[i].SetActive(true);
            }
            if (i == level - 1)
            {
                ClearBallObject[i].SetActive(true);
            }
            if (i > level - 1)
            {
                NoneClearBallObject[i].SetActive(true);
            }
        }
    }

    IEnumerator ShowScore()
    {
        // Forty steps of 0.05 seconds take 2 seconds; step i shows currentScore / 40 * (i + 1), so
        // a score of 1000 reads 25, 50, ... and ends at exactly 1000.
        for (int i = 0; i < 40; i++)
        {
            yield return new WaitForSeconds(0.05f);

            socreText.text = GameUtils.SetCommaText((int)((Singleton<ScoreManager>.Instance.currentScore / 40.0f) * (i + 1)));
        }

        yield return new WaitForSeconds(0.6f);
    }

    private void InitPopup()
    {
        // Nothing is set up unless a treasure level is being played.
        if (GameGlobalData.isTreauseLevel)
        {
            clear5ObjectEffect.SetActive(false);
            Singleton<LocaleManager>.Instance.UpdateFont(levelText);
            levelText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(strID_Level), GameGlobalData.NowPlayTreasureLevel);

            // Shows the full score at once until the first step of ShowScore replaces it.
            socreText.text = Singleton<ScoreManager>.Instance.currentScore.ToString();
            StartCoroutine("ShowScore");

            Singleton<NetworkManager>.Instance.RefreshRankDataTbox(GameGlobalData.NowPlayTreasureLevel, Singleton<ScoreManager>.Instance.currentScore);
            SetCheckUI(GameGlobalData.NowPlayTreasureLevel);

            // Advancing game_level_tbox keeps this branch from matching again on a later showing;
            // the idle object is swapped for the effect 1.5 seconds after the popup opens.
            if (Singleton<NetworkManager>.Instance.userInfo.game_level_tbox == GameConstant.TREASURE_LAST_LEVEL)
            {
                Observable.Timer(TimeSpan.FromSeconds(1.5)).Subscribe(_ =>
                {
                    clear5ObjectIdle.SetActive(false);
                    clear5ObjectEffect.SetActive(true);
                }).AddTo(gameObject);
                Singleton<NetworkManager>.Instance.userInfo.game_level_tbox++;
            }

        }

    }

    public void ShowPopup()
    {
        if (isTween == true)
            return;

        // Clearing the level the fail streak belongs to resets the streak; -1 marks no failed
        // level.
        if (GameGlobalData.lastFailedLevel_Treasure == GameGlobalData.NowPlayTreasureLevel)
        {
            GameGlobalData.lastFailedCount_Treasure = 0;
            GameGlobalData.lastFailedLevel_Treasure = -1;
        }

        Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_LIST.LevelTreasureClear;
        InitPopup();

        isTween = true;
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    public void TweenComp()
    {
        isTween = false;
        // The current slot's treasure icon appears only after the open tween, so
        // NowPlayTreasureLevel must be at least 1 and within TreasureIconObj.
        TreasureIconObj[GameGlobalData.NowPlayTreasureLevel - 1].SetActive(true);
        AudioManager.PlayEffect(SoundCommon.TR_CLEARCHECK);
    }

    public void Close()
    {
        if (isTween == true || Singleton<NetworkManager>.Instance.isSuceesTreasureResult == true)
            return;
        // At levels 5 and 10 this popup stays open and TreasureRewardPopup takes over; the event
        // name is silver for 5 and gold for 10.
        if (GameGlobalData.NowPlayTreasureLevel == 5 || GameGlobalData.NowPlayTreasureLevel == 10)
        {

            {
                string eventName = GameGlobalData.NowPlayTreasureLevel == 5 ? "Treasure_Reward_Silver" : "Treasure_Reward_Gold";
                var eventParam = new Dictionary<string, object>();
                eventParam.Add("PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level);
                eventParam.Add("CURRENT_COINS", Singleton<NetworkManager>.Instance.userInfo.coin);
                eventParam.Add("CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life);
                Singleton<AppEventManager>.Instance.LogFirebaseEvent(eventName, eventParam);
            }

            if (Singleton<NetworkManager>.Instance.treasureResult != null && Singleton<NetworkManager>.Instance.treasureResult.rewardInfo.Count > 0)
            {
                TreasureRewardPopup.Instance.ShowPopup();
            }
            else
            {
                TreasureRewardPopup.Instance.ShowPopup();
            }
        }
        else
        {
            isTween = true;
            GetComponent<PopupTween>().ClosePopup(TweenCompClose);
        }
    }

    public void Close1()
    {
        if (isTween == true || Singleton<NetworkManager>.Instance.isSuceesTreasureResult == true)
            return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_LIST.NONE;

        // The blocker stays up while other popups are waiting in POPUP_DEFINE.
        if (POPUP_DEFINE.IsEmpty())
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        }
        Singleton<GameManager>.Instance.HonorUI.SetActive(false);

        CheckSuccessShare(false, true);
    }

    /// <summary>
    /// Chooses at most one share type: continuous success when the success count is a multiple,
    /// otherwise continuous fail when the fail count is greater, which also resets that counter. A
    /// no-more-move clear replaces success or none but never fail. Every path ends by showing the
    /// loading popup once, directly or from the share popup's callback.
    /// </summary>
    private void CheckSuccessShare(bool isRestart = false, bool isTreasure = false)
    {
        if (MetaContentsManager.Instance.hwShareManager.IsActivated == false)
        {
            InGameLoadingPopup.Instance.ShowPopup(isRestart, isTreasure);
            return;
        }
        SuccessSharePopup.ShareType type = SuccessSharePopup.ShareType.NONE;
        int playCount = 0;

        if (MetaContentsManager.Instance.hwShareManager.TreasureSuccess.IsMultipleOf())
        {
            playCount = MetaContentsManager.Instance.hwShareManager.TreasureSuccess.Count;
            type = SuccessSharePopup.ShareType.CONTINUOUS_SUCCESS;
        }
        else if (MetaContentsManager.Instance.hwShareManager.TreasureFail.IsGreater())
        {
            playCount = MetaContentsManager.Instance.hwShareManager.TreasureFail.Count;
            MetaContentsManager.Instance.hwShareManager.TreasureFail.Reset();
            type = SuccessSharePopup.ShareType.CONTINUOUS_FAIL;
        }

        if (MetaContentsManager.Instance.hwShareManager.IsNoMoreMoveClear && type != SuccessSharePopup.ShareType.CONTINUOUS_FAIL)
        {
            // When neither counter matched, playCount stays 0 for this type.
            type = SuccessSharePopup.ShareType.NO_MORE_MOVE;
        }

        if (type != SuccessSharePopup.ShareType.NONE)
        {
            SuccessSharePopup.Instance.ShowPopup(type, playCount, () =>
            {
                InGameLoadingPopup.Instance.ShowPopup(isRestart, isTreasure);
            });
        }
        else
        {
            InGameLoadingPopup.Instance.ShowPopup(isRestart, isTreasure);
        }
    }

}
