/*
 * Confirmation shown when a level is failed, restarted or quit, letting the player pay coins for
 * five more moves, keep playing, or give up. ShowPopup raises the blocker and coin UI, fills the
 * price and one-clear booster rewards through initPopup, animates in and logs an analytics event.
 * If initPopup finds nothing to show, the popup closes straight into the give-up path instead.
 * Each exit goes through a close tween whose completion runs CloseFinal and then one follow-up:
 * the out-of-move ad popup or fail handling, five coin-bought moves, the next popup for the
 * continue type, or nothing. isTween makes most entry points ignore taps during an animation.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class QuestContinuePopup : PopupSingleton<QuestContinuePopup>
{
    public GameObject Switch;
    public GameObject Main;
    /// <summary>
    /// Public, and set across the show, close and purchase flows; while it is true, ShowPopup,
    /// ContinueGamePlay, Close, Close2 and ContinueButton return early.
    /// </summary>
    public bool isTween;
    public GameObject goContinueCoin;
    public GameObject goKeepButton;
    public Text txtContinueCoin;
    /// <summary>
    /// Set through SetQuestContinueType before ShowPopup; it decides which button is shown and
    /// which follow-up runs after a close.
    /// </summary>
    private ContinueType continueType;

    /// <summary>
    /// The price text uses this value only when the item list has no entry with iid 1.
    /// </summary>
    private readonly int DEFAULT_PLUS_MOVE_5_COIN = 30;

    [Header("OneClearBooster")]
    public GameObject[] aryBoosterStep;
    public UIOneClearRewardItem[] aryRewardItems;

    /// <summary>
    /// Set by ContinueButton and reset on each ShowPopup.
    /// </summary>
    public bool isContinueButtonClick;

    protected QuestContinuePopup()
    {
    }

    public void SetQuestContinueType(ContinueType type)
    {
        this.continueType = type;
    }

    /// <summary>
    /// Returns false after starting a close when the one-clear continue view should not be shown,
    /// so ShowPopup stops instead of animating in.
    /// </summary>
    private bool initPopup()
    {
        Singleton<FacebookManager>.Instance.SendAppEventQuestProcessSlide_B(ComtinuePopup.CLICK_INFO.Show_Slide);
        ItemList_Json itemList_Json = Singleton<NetworkManager>.Instance.itemList.Find((ItemList_Json value) => value.iid == 1);
        if (itemList_Json != null)
        {
            this.txtContinueCoin.text = itemList_Json.bundle_1_price.ToString();
        }
        else
        {
            this.txtContinueCoin.text = this.DEFAULT_PLUS_MOVE_5_COIN.ToString();
        }
        if (GameUtils.IsNeedToShowOneClearContinuePopup())
        {
            // Exactly one step graphic is shown for steps 1–3, at index step − 1: step 2 lights
            // index 1. Step 0 or a step above 3 hides all of them, and aryBoosterStep needs at
            // least three entries.
            for (int i = 0; i < 3; i++)
            {
                this.aryBoosterStep[i].SetActive(i == (GameGlobalData.oneClearInfo.step.Value - 1));
            }

            // FirstOrDefault gives null when no reward entry matches the step, and every reward
            // slot is then hidden.
            OneClearBoosterRewardInfo rewardInfo = GameGlobalData.oneClearInfo.rewardInfo.FirstOrDefault(
                info => info.step == GameGlobalData.oneClearInfo.step.Value);
            // A slot is shown only when the reward entry has an id at that index and both id and
            // count are nonzero. listCount needs an entry for each index read from listID.
            for (int i = 0; i < 3; ++i)
            {
                if (rewardInfo != null && i < rewardInfo.listID.Count)
                {
                    int rewardId = rewardInfo.listID[i];
                    int rewardCount = rewardInfo.listCount[i];
                    if (rewardId != 0 && rewardCount != 0)
                    {
                        this.aryRewardItems[i].gameObject.SetActive(true);
                        this.aryRewardItems[i].SetActiveGlow(false);
                        this.aryRewardItems[i].SetIcon(rewardId);
                        this.aryRewardItems[i].SetCount(rewardCount);
                        continue;
                    }
                }

                this.aryRewardItems[i].gameObject.SetActive(false);
            }
        }
        else
        {
            // Cleared so that Close's isTween guard lets this close proceed; the close completion
            // then runs the give-up path.
            this.isTween = false;
            this.Close();
            return false;
        }

        return true;
    }

    /// <summary>
    /// On the coin purchase path, being offline or short of coins closes the popup without the
    /// give-up handling and queues other popups. Otherwise input is locked and a buy request for
    /// item 1 is sent.
    /// </summary>
    public void ContinueGamePlay()
    {
        if (this.isTween)
        {
            return;
        }
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
        Singleton<FacebookManager>.Instance.SendAppEventQuestProcessSlide_B(ComtinuePopup.CLICK_INFO.Click_Continue_Button);

        // With no network, Close2 closes the popup and both popup ids are queued, in this order,
        // for POPUP_DEFINE to show next.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close2();

            POPUP_DEFINE.Add(POPUP_DEFINE._POPUP_37);
            POPUP_DEFINE.Add(POPUP_DEFINE._POPUP_4);

            return;
        }

        // Only the entry with iid 1 is checked; if no such entry exists, the purchase request
        // below is sent anyway.
        for (int i = 0; i < Singleton<NetworkManager>.Instance.itemList.Count; i++)
        {
            if (Singleton<NetworkManager>.Instance.itemList[i].iid == 1 && Singleton<NetworkManager>.Instance.userInfo.coin < Singleton<NetworkManager>.Instance.itemList[i].bundle_1_price)
            {
                Close2();

                POPUP_DEFINE.Add(POPUP_DEFINE._POPUP_37);

                // This payload is handed to the coin shop before the shop is queued, so its
                // analytics record where the player came from.
                Dictionary<string, object> dictPayload = new Dictionary<string, object>
                {
                    { "FROM_WHERE", "Quest Continue Popup" },
                    { "PLAYER_LEVEL", Singleton<NetworkManager>.Instance.userInfo.game_level },
                    { "LEVEL", GameGlobalData.NowPlayLevel },
                    { "CURRENT_COINS", Singleton<NetworkManager>.Instance.userInfo.coin },
                    { "CURRENT_LIVES", Singleton<NetworkManager>.Instance.userInfo.life }
                };

                string strLevelType = "Normal";
                if (GameGlobalData.isTreauseLevel)
                {
                    strLevelType = "Treasure";
                    dictPayload.Add("TREASURE_LEVEL", GameGlobalData.NowPlayTreasureLevel);
                }
                else if (GameGlobalData.isChallenge)
                {
                    strLevelType = "Challenge";
                }
                dictPayload.Add("LEVEL_TYPE", strLevelType);

                PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(dictPayload);

                POPUP_DEFINE.Add(POPUP_DEFINE._POPUP_3);

                return;
            }
        }

        // isTween stays set while the purchase is pending. CloseAfterBuyMove has no isTween guard,
        // so it can still close the popup.
        this.isTween = true;
        AppEventGlobalData.buyMovePopupBuySec = AppEventGlobalData.elapsedTime;
        Singleton<NetworkManager>.Instance.ItemBuy(1, 1, "normal");
    }

    /// <summary>
    /// Returns 0 when questInfoList is null.
    /// </summary>
    private int CountNowPlayQuest()
    {
        if (Singleton<NetworkManager>.Instance.questInfoList == null)
        {
            return 0;
        }
        return Singleton<NetworkManager>.Instance.questInfoList.Count;
    }

    public void ShowPopup()
    {
        if (this.isTween)
        {
            return;
        }

        // The blocker and coin UI go up before initPopup runs, so its early-close path still ends
        // in CloseFinal, which takes them down.
        Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
        Singleton<GameManager>.Instance.CoinUI.SetActive(true);
        Singleton<GameManager>.Instance.SetCoinButtonOverTheBlocker(POPUP_DEFINE._POPUP_4);

        this.isContinueButtonClick = false;

        if (!this.initPopup())
        {
            return;
        }

        // GAME_FAIL shows the coin continue option; RESTART and QUIT show the keep-playing button
        // instead.
        this.goContinueCoin.SetActive(this.continueType == ContinueType.GAME_FAIL);
        this.goKeepButton.SetActive(this.continueType != ContinueType.GAME_FAIL);

        this.isTween = true;
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE._POPUP_37;
        this.Switch.SetActive(true);
        base.GetComponent<PopupTween>().ShowPopup(this.TweenComp);

        // Treasure takes precedence over challenge in both LEVEL_PLAY_TYPE and LEVEL_TYPE, so a
        // level flagged as both is reported as treasure.
        Dictionary<string, object> dictPayload = new Dictionary<string, object>
        {
            { "PLAYER_LEVEL" , Singleton<NetworkManager>.Instance.userInfo.game_level },
            { "LEVEL" , GameGlobalData.NowPlayLevel },
            { "CURRENT_COINS" , Singleton<NetworkManager>.Instance.userInfo.coin },
            { "CURRENT_LIVES" , Singleton<NetworkManager>.Instance.userInfo.life },
            { "LEVEL_PLAY_TYPE" , (GameGlobalData.isTreauseLevel) ? "Treasure Level" : (GameGlobalData.isChallenge) ? "Crystal Level" : "Normal" },
            { "MOVE_HANDLE" , GameGlobalData.gameLevelMoveHandle },
            { "LEVEL_OBJECTIVE_LEFT" , Singleton<GoalManager>.Instance.GetLeftObjectCount(GameGlobalData.GAME_MODE) },
            { "LEVEL_OBJECTIVE_LEFT_PROGRESS" , Singleton<GoalManager>.Instance.GetProgressRatioPercentile(GameGlobalData.GAME_MODE, GameGlobalData.collectList) }
        };

        string strLevelType = "Normal";
        if (GameGlobalData.isTreauseLevel)
        {
            strLevelType = "Treasure";
            dictPayload.Add("TREASURE_LEVEL", GameGlobalData.NowPlayTreasureLevel);
        }
        else if (GameGlobalData.isChallenge)
        {
            strLevelType = "Challenge";
        }
        dictPayload.Add("LEVEL_TYPE", strLevelType);

        Singleton<AppEventManager>.Instance.LogFirebaseEvent("OutOfMoves_Reconfirm", dictPayload, true);
    }

    /// <summary>
    /// The app-event timer started here is destroyed in SendBuyMovePopupCloseAppEvent, which only
    /// Close calls; Close2, ContinueButton and CloseAfterBuyMove do not call it.
    /// </summary>
    public void TweenComp()
    {
        this.isTween = false;
        Singleton<LifeManager>.Instance.CreateAppEventTimer();
    }

    public void Close()
    {
        if (this.isTween)
        {
            return;
        }
        this.isTween = true;

        SendBuyMovePopupCloseAppEvent();

        base.GetComponent<PopupTween>().ClosePopup(this.TweenCompClose);
    }

    /// <summary>
    /// This is the give-up close. When the player is targeted for the out-of-move ad, that popup
    /// takes over with OnFailProcess as its fail callback. Its success callback is empty because a
    /// rewarded video adds the moves itself. Otherwise the give-up handling runs at once.
    /// </summary>
    private void TweenCompClose()
    {
        this.isTween = false;
        this.CloseFinal();

        if (MetaContentsManager.IsOutOfMoveAdTarget())
        {
            PopupSingleton<OutOfMoveAdPopup>
                .Instance.ShowPopup(()=>{ }, this.OnFailProcess);
        }
        else
        {
            Debug.Log("[OUTAD] QuestContinue fail - " + this.continueType.ToString());
            this.OnFailProcess();
        }
    }

    /// <summary>
    /// Booster state is reset before the result is sent. GAME_FAIL plays the fail effect and
    /// reports an out-of-move loss. RESTART and QUIT both report a quit; RESTART then queues
    /// another popup, and QUIT opens the loading popup with a third argument that follows
    /// isChampLeagueLevel.
    /// </summary>
    void OnFailProcess()
    {
        Singleton<FacebookManager>.Instance.SendAppEventQuestProcessSlide_B(ComtinuePopup.CLICK_INFO.Click_Exit_Button);
        ResetOneClearBooster();

        if (this.continueType == ContinueType.GAME_FAIL)
        {
            Singleton<SlideManager>.Instance.ShowFailEffect();
            SendLevelFailResult((int)GameConstant.LevelFailReason.OUT_OF_MOVE);
        }
        else if (this.continueType == ContinueType.RESTART)
        {
            SendLevelFailResult((int)GameConstant.LevelFailReason.QUIT);
            POPUP_DEFINE.Add(POPUP_DEFINE._POPUP_1);
        }
        else if (this.continueType == ContinueType.QUIT)
        {
            SendLevelFailResult((int)GameConstant.LevelFailReason.QUIT);

            if (GameGlobalData.isChampLeagueLevel)
            {
                PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, false, true);
            }
            else
            {
                PopupSingleton<InGameLoadingPopup>.Instance.ShowPopup(false, false, false);
            }
        }
    }

    /// <summary>
    /// One-clear state changes only when the booster is available, the level qualifies, it is not a
    /// treasure level and a step is active. RESTART or QUIT sets both step and boosterFailedStep to
    /// 0. GAME_FAIL keeps the step and copies it into boosterFailedStep, so step 2 leaves both at
    /// 2.
    /// </summary>
    private void ResetOneClearBooster()
    {
        if (GameGlobalData.oneClearInfo.IsAvailable &&
            GameGlobalData.oneClearInfo.IsVaildLevel() &&
            !GameGlobalData.isTreauseLevel &&
            GameGlobalData.oneClearInfo.step.Value > 0)
        {
            if (this.continueType == ContinueType.RESTART || this.continueType == ContinueType.QUIT)
            {
                GameGlobalData.oneClearInfo.boosterFailedStep = 0;
                GameGlobalData.oneClearInfo.step.Value = 0;
            }
            else
            {
                GameGlobalData.oneClearInfo.boosterFailedStep =
                    GameGlobalData.oneClearInfo.step.Value;
            }
        }
    }

    /// <summary>
    /// Sends the same loss report to either the champ league endpoint or the normal one, chosen by
    /// isChampLeagueLevel; the last argument is always 0.
    /// </summary>
    private void SendLevelFailResult(int reason)
    {
        if (GameGlobalData.isChampLeagueLevel)
        {
            Singleton<NetworkManager>.Instance.SendChampGameResult(
                false,
                Singleton<ScoreManager>.Instance.currentScore,
                GameGlobalData.NowPlayLevel,
                Singleton<MoveManager>.Instance.moveCount,
                Singleton<GameManager>.Instance.addMoveCnt,
                Singleton<GameManager>.Instance.item1Cnt,
                Singleton<GameManager>.Instance.item2Cnt,
                Singleton<GameManager>.Instance.item3Cnt,
                Singleton<GameManager>.Instance.item4Cnt,
                Singleton<GameManager>.Instance.item5Cnt,
                reason,
                0);
        }
        else
        {
            Singleton<NetworkManager>.Instance.GameResult(
                false,
                Singleton<ScoreManager>.Instance.currentScore,
                GameGlobalData.NowPlayLevel,
                Singleton<MoveManager>.Instance.moveCount,
                Singleton<GameManager>.Instance.addMoveCnt,
                Singleton<GameManager>.Instance.item1Cnt,
                Singleton<GameManager>.Instance.item2Cnt,
                Singleton<GameManager>.Instance.item3Cnt,
                Singleton<GameManager>.Instance.item4Cnt,
                Singleton<GameManager>.Instance.item5Cnt,
                reason,
                0);
        }
    }

    /// <summary>
    /// Has no isTween guard, so it runs even while the purchase started in ContinueGamePlay has
    /// left isTween set; its completion grants the five moves.
    /// </summary>
    public void CloseAfterBuyMove()
    {
        this.isTween = true;
        base.GetComponent<PopupTween>().ClosePopup(this.TweenCompClose3);
    }

    public void TweenCompClose3()
    {
        this.isTween = false;
        this.CloseFinal();

        Singleton<FacebookManager>.Instance.SendAppEventQuestProcessSlide_B(ComtinuePopup.CLICK_INFO.Success_Use_Coin);

        Singleton<MoveManager>.Instance.Add5MoveCountUsingCoin();
    }

    /// <summary>
    /// A quiet close used when the player is sent to another popup: it runs neither the give-up
    /// handling nor the close analytics.
    /// </summary>
    public void Close2()
    {
        if (this.isTween)
        {
            return;
        }
        this.isTween = true;
        base.GetComponent<PopupTween>().ClosePopup(this.TweenCompClose2);
    }

    public void TweenCompClose2()
    {
        this.isTween = false;
        this.CloseFinal();
    }

    /// <summary>
    /// Closes the popup and hands over to the next popup for the current continue type, instead of
    /// giving up.
    /// </summary>
    public void ContinueButton()
    {
        if (this.isTween)
        {
            return;
        }

        this.isContinueButtonClick = true;

        Singleton<FacebookManager>.Instance.SendAppEventQuestProcessSlide_B(ComtinuePopup.CLICK_INFO.Click_Continue_Button);

        this.isTween = true;
        base.GetComponent<PopupTween>().ClosePopup(this.TweenCompClose1);
    }

    public void TweenCompClose1()
    {
        this.isTween = false;
        this.CloseFinal();

        // Any other continue type opens nothing after the close.
        if (this.continueType == ContinueType.GAME_FAIL)
        {
            PopupSingleton<ComtinuePopup>.Instance.ShowPopup();
        }
        else if (this.continueType == ContinueType.RESTART || this.continueType == ContinueType.QUIT)
        {
            PopupSingleton<InGameOptionPopup>.Instance.ShowPopup();
        }
    }

    /// <summary>
    /// Clears the popup state and hides the blocker and coin UI unconditionally, without first
    /// checking POPUP_DEFINE.IsEmpty.
    /// </summary>
    private void CloseFinal()
    {
        this.Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE._POPUP_NONE;
        Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        Singleton<GameManager>.Instance.CoinUI.SetActive(false);
        Singleton<GameManager>.Instance.SetCoinButtonNormal();
    }

    /// <summary>
    /// Records the close time for analytics and stops the timer started in TweenComp.
    /// </summary>
    private void SendBuyMovePopupCloseAppEvent()
    {
        AppEventGlobalData.buyMovePopupCloseSec = AppEventGlobalData.elapsedTime;

        Singleton<LifeManager>.Instance.DestroyAppEventTimer();
        Singleton<FacebookManager>.Instance.SendAppEventBuyMovePopupClose();
    }
}
