/*
 * Shows the continue prompt when a level runs out of moves: the player can buy more moves with
 * coins, take a free move, or decline. ShowPopup fills the goal icons and their check or fail
 * marks from GoalManager, raises the input blocker and starts the open tween. Its completion,
 * TweenComp, picks the free or paid button, sends app events, may start a countdown and pops in a
 * talk bubble. isTween is set before each open or close tween and cleared in that tween's
 * completion; ShowPopup, Close, ContinueButton and ClickFreeMoveButton return early while it is
 * set. Closing ends in one of three completions: TweenCompClose offers a treasure or quest
 * continue or reports the failure, TweenCompClose1 adds moves, and TweenCompClose2 only hides the
 * popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ComtinuePopup : PopupSingleton<ComtinuePopup>
{
    [HeaderAttribute("HardLevel")]
    [SerializeField] GameObject goTalkBubble;
    [SerializeField] Text txtTalkBubble;
    [SerializeField] GameObject goBGHardLevel;

    [HeaderAttribute("CrownLevel")]
    [SerializeField] GameObject goTalkBubbleCrown;
    [SerializeField] Text txtTalkBubbleCrown;
    [SerializeField] GameObject goBGCrownLevel;

    /// <summary>
    /// Countdown root and label; SetActiveCountDownUI also copies the root's visibility into
    /// AppEventGlobalData.isBuyMoveCountDownOn.
    /// </summary>
    [SerializeField] GameObject goCountdown;
    [SerializeField] Text txtCountdown;

    [HeaderAttribute("etc")]
    public Text coinText;
    /// <summary>
    /// Switch is activated in ShowPopup and deactivated in each of the three close completions.
    /// </summary>
    public GameObject Switch, Main;
    /// <summary>
    /// NormalButton buys moves with coins through ContinueButton; FreeButton calls
    /// ClickFreeMoveButton.
    /// </summary>
    public GameObject NormalButton, FreeButton;
    public Text FreeCoinText;
    /// <summary>
    /// Guard against overlapping open and close tweens and against button taps during them.
    /// </summary>
    public bool isTween;

    /// <summary>
    /// Collect_N holds N goal slots; initPopup shows at most one of the four groups.
    /// </summary>
    public GameObject Collect_1, Collect_2, Collect_3, Collect_4;
    public GameObject ScoreObj;
    /// <summary>
    /// colN_k is slot k of group N and shows the icon of GoalManager's matching image.
    /// </summary>
    public Image col1, col2_1, col2_2, col3_1, col3_2, col3_3, col4_1, col4_2, col4_3, col4_4;
    /// <summary>
    /// checkN_k shows when GoalManager.colCount[k-1] is 0 and failN_k shows otherwise, so exactly
    /// one mark is visible in each shown slot.
    /// </summary>
    public GameObject check1, check2_1, check2_2, check3_1, check3_2, check3_3, check4_1, check4_2, check4_3, check4_4;
    public GameObject fail1, fail2_1, fail2_2, fail3_1, fail3_2, fail3_3, fail4_1, fail4_2, fail4_3, fail4_4;

    Transform coinUIParent = null;
    /// <summary>
    /// Handle of the running Countdown coroutine so Close can stop it; null when none is running.
    /// </summary>
    Coroutine coroutineCountdown = null;
    int continueCount;

    /// <summary>
    /// Protected, so code outside the class hierarchy cannot create the popup with new.
    /// </summary>
    protected ComtinuePopup() { }
    /// <summary>
    /// Hides all goal groups and ScoreObj, then shows the group whose size matches the goal count
    /// of the current mode. In collect mode the size is collectList.Count, in pogo stick mode it is
    /// one, and in tile mode it is derived from collectList and the paper counts. The countdown UI
    /// is hidden last.
    /// </summary>
    void initPopup() {
        Collect_1.SetActive(false);
        Collect_2.SetActive(false);
        Collect_3.SetActive(false);
        Collect_4.SetActive(false);
        ScoreObj.SetActive(false);
        if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_COLLECT)
        {
            // Group N is used for N collect goals; a count outside 1 to 4 leaves every group
            // hidden.
            if (GameGlobalData.collectList.Count == 1)
            {
                Collect_1.SetActive(true);
                col1.sprite = GoalManager.Instance.col1.sprite;
                // A remaining count of zero means the goal was met, so its check mark is shown;
                // any other value shows the fail mark.
                if (GoalManager.Instance.colCount[0] == 0)
                {
                    check1.SetActive(true);
                    fail1.SetActive(false);
                }
                else
                {
                    check1.SetActive(false);
                    fail1.SetActive(true);
                }
            }
            else if (GameGlobalData.collectList.Count == 2)
            {
                Collect_2.SetActive(true);
                col2_1.sprite = GoalManager.Instance.col2_1.sprite;
                col2_2.sprite = GoalManager.Instance.col2_2.sprite;
                if (GoalManager.Instance.colCount[0] == 0)
                {
                    check2_1.SetActive(true);
                    fail2_1.SetActive(false);
                }
                else
                {
                    check2_1.SetActive(false);
                    fail2_1.SetActive(true);
                }
                if (GoalManager.Instance.colCount[1] == 0)
                {
                    check2_2.SetActive(true);
                    fail2_2.SetActive(false);
                }
                else
                {
                    check2_2.SetActive(false);
                    fail2_2.SetActive(true);
                }
            }
            else if (GameGlobalData.collectList.Count == 3)
            {
                Collect_3.SetActive(true);
                col3_1.sprite = GoalManager.Instance.col3_1.sprite;
                col3_2.sprite = GoalManager.Instance.col3_2.sprite;
                col3_3.sprite = GoalManager.Instance.col3_3.sprite;
                if (GoalManager.Instance.colCount[0] == 0)
                {
                    check3_1.SetActive(true);
                    fail3_1.SetActive(false);
                }
                else
                {
                    check3_1.SetActive(false);
                    fail3_1.SetActive(true);
                }
                if (GoalManager.Instance.colCount[1] == 0)
                {
                    check3_2.SetActive(true);
                    fail3_2.SetActive(false);
                }
                else
                {
                    check3_2.SetActive(false);
                    fail3_2.SetActive(true);
                }
                if (GoalManager.Instance.colCount[2] == 0)
                {
                    check3_3.SetActive(true);
                    fail3_3.SetActive(false);
                }
                else
                {
                    check3_3.SetActive(false);
                    fail3_3.SetActive(true);
                }
            }
            else if (GameGlobalData.collectList.Count == 4)
            {
                Collect_4.SetActive(true);
                col4_1.sprite = GoalManager.Instance.col4_1.sprite;
                col4_2.sprite = GoalManager.Instance.col4_2.sprite;
                col4_3.sprite = GoalManager.Instance.col4_3.sprite;
                col4_4.sprite = GoalManager.Instance.col4_4.sprite;
                if (GoalManager.Instance.colCount[0] == 0)
                {
                    check4_1.SetActive(true);
                    fail4_1.SetActive(false);
                }
                else
                {
                    check4_1.SetActive(false);
                    fail4_1.SetActive(true);
                }
                if (GoalManager.Instance.colCount[1] == 0)
                {
                    check4_2.SetActive(true);
                    fail4_2.SetActive(false);
                }
                else
                {
                    check4_2.SetActive(false);
                    fail4_2.SetActive(true);
                }
                if (GoalManager.Instance.colCount[2] == 0)
                {
                    check4_3.SetActive(true);
                    fail4_3.SetActive(false);
                }
                else
                {
                    check4_3.SetActive(false);
                    fail4_3.SetActive(true);
                }
                if (GoalManager.Instance.colCount[3] == 0)
                {
                    check4_4.SetActive(true);
                    fail4_4.SetActive(false);
                }
                else
                {
                    check4_4.SetActive(false);
                    fail4_4.SetActive(true);
                }
            }
        }
        else if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_POGOSTIC)
        {
            // Pogo stick mode uses a single slot regardless of collectList.
            Collect_1.SetActive(true);
            col1.sprite = GoalManager.Instance.col1.sprite;
            if (GoalManager.Instance.colCount[0] == 0)
            {
                check1.SetActive(true);
                fail1.SetActive(false);
            }
            else
            {
                check1.SetActive(false);
                fail1.SetActive(true);
            }
        }
        else if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE)
        {
            // Tile mode uses collectList.Count plus one slots, plus one more when whitePaperCount
            // and colorPaperCount are both above zero. For example, two collect goals with both
            // counts positive use Collect_4, and two collect goals without use Collect_3.
            if(GameGlobalData.collectList == null || GameGlobalData.collectList.Count == 0)
            {
                // The null test comes first, so a null collectList is treated the same as an empty
                // one and takes this branch.
                if (GoalManager.Instance.whitePaperCount > 0 && GoalManager.Instance.colorPaperCount > 0)
                {
                    Collect_2.SetActive(true);
                    col2_1.sprite = GoalManager.Instance.col2_1.sprite;
                    col2_2.sprite = GoalManager.Instance.col2_2.sprite;
                    if (GoalManager.Instance.colCount[0] == 0)
                    {
                        check2_1.SetActive(true);
                        fail2_1.SetActive(false);
                    }
                    else
                    {
                        check2_1.SetActive(false);
                        fail2_1.SetActive(true);
                    }
                    if (GoalManager.Instance.colCount[1] == 0)
                    {
                        check2_2.SetActive(true);
                        fail2_2.SetActive(false);
                    }
                    else
                    {
                        check2_2.SetActive(false);
                        fail2_2.SetActive(true);
                    }
                }
                else
                {
                    Collect_1.SetActive(true);
                    col1.sprite = GoalManager.Instance.col1.sprite;
                    if (GoalManager.Instance.colCount[0] == 0)
                    {
                        check1.SetActive(true);
                        fail1.SetActive(false);
                    }
                    else
                    {
                        check1.SetActive(false);
                        fail1.SetActive(true);
                    }
                }
            }
            else if(GameGlobalData.collectList.Count == 1)
            {
                if (GoalManager.Instance.whitePaperCount > 0 && GoalManager.Instance.colorPaperCount > 0)
                {
                    Collect_3.SetActive(true);
                    col3_1.sprite = GoalManager.Instance.col3_1.sprite;
                    col3_2.sprite = GoalManager.Instance.col3_2.sprite;
                    col3_3.sprite = GoalManager.Instance.col3_3.sprite;
                    if (GoalManager.Instance.colCount[0] == 0)
                    {
                        check3_1.SetActive(true);
                        fail3_1.SetActive(false);
                    }
                    else
                    {
                        check3_1.SetActive(false);
                        fail3_1.SetActive(true);
                    }
                    if (GoalManager.Instance.colCount[1] == 0)
                    {
                        check3_2.SetActive(true);
                        fail3_2.SetActive(false);
                    }
                    else
                    {
                        check3_2.SetActive(false);
                        fail3_2.SetActive(true);
                    }
                    if (GoalManager.Instance.colCount[2] == 0)
                    {
                        check3_3.SetActive(true);
                        fail3_3.SetActive(false);
                    }
                    else
                    {
                        check3_3.SetActive(false);
                        fail3_3.SetActive(true);
                    }
                }
                else
                {
                    Collect_2.SetActive(true);
                    col2_1.sprite = GoalManager.Instance.col2_1.sprite;
                    col2_2.sprite = GoalManager.Instance.col2_2.sprite;
                    if (GoalManager.Instance.colCount[0] == 0)
                    {
                        check2_1.SetActive(true);
                        fail2_1.SetActive(false);
                    }
                    else
                    {
                        check2_1.SetActive(false);
                        fail2_1.SetActive(true);
                    }
                    if (GoalManager.Instance.colCount[1] == 0)
                    {
                        check2_2.SetActive(true);
                        fail2_2.SetActive(false);
                    }
                    else
                    {
                        check2_2.SetActive(false);
                        fail2_2.SetActive(true);
                    }
                }
            }
            else if(GameGlobalData.collectList.Count == 2)
            {
                if (GoalManager.Instance.whitePaperCount > 0 && GoalManager.Instance.colorPaperCount > 0)
                {
                    Collect_4.SetActive(true);
                    col4_1.sprite = GoalManager.Instance.col4_1.sprite;
                    col4_2.sprite = GoalManager.Instance.col4_2.sprite;
                    col4_3.sprite = GoalManager.Instance.col4_3.sprite;
                    col4_4.sprite = GoalManager.Instance.col4_4.sprite;
                    if (GoalManager.Instance.colCount[0] == 0)
                    {
                        check4_1.SetActive(true);
                        fail4_1.SetActive(false);
                    }
                    else
                    {
                        check4_1.SetActive(false);
                        fail4_1.SetActive(true);
                    }
                    if (GoalManager.Instance.colCount[1] == 0)
                    {
                        check4_2.SetActive(true);
                        fail4_2.SetActive(false);
                    }
                    else
                    {
                        check4_2.SetActive(false);
                        fail4_2.SetActive(true);
                    }
                    if (GoalManager.Instance.colCount[2] == 0)
                    {
                        check4_3.SetActive(true);
                        fail4_3.SetActive(false);
                    }
                    else
                    {
                        check4_3.SetActive(false);
                        fail4_3.SetActive(true);
                    }
                    if (GoalManager.Instance.colCount[3] == 0)
                    {
                        check4_4.SetActive(true);
                        fail4_4.SetActive(false);
                    }
                    else
                    {
                        check4_4.SetActive(false);
                        fail4_4.SetActive(true);
                    }
                }
                else
                {
                    Collect_3.SetActive(true);
                    col3_1.sprite = GoalManager.Instance.col3_1.sprite;
                    col3_2.sprite = GoalManager.Instance.col3_2.sprite;
                    col3_3.sprite = GoalManager.Instance.col3_3.sprite;
                    if (GoalManager.Instance.colCount[0] == 0)
                    {
                        check3_1.SetActive(true);
                        fail3_1.SetActive(false);
                    }
                    else
                    {
                        check3_1.SetActive(false);
                        fail3_1.SetActive(true);
                    }
                    if (GoalManager.Instance.colCount[1] == 0)
                    {
                        check3_2.SetActive(true);
                        fail3_2.SetActive(false);
                    }
                    else
                    {
                        check3_2.SetActive(false);
                        fail3_2.SetActive(true);
                    }
                    if (GoalManager.Instance.colCount[2] == 0)
                    {
                        check3_3.SetActive(true);
                        fail3_3.SetActive(false);
                    }
                    else
                    {
                        check3_3.SetActive(false);
                        fail3_3.SetActive(true);
                    }
                }
            }
            else if (GameGlobalData.collectList.Count == 3)
            {
                // Three collect goals use Collect_4 whatever the paper counts are, since four is
                // the largest group.
                Collect_4.SetActive(true);
                col4_1.sprite = GoalManager.Instance.col4_1.sprite;
                col4_2.sprite = GoalManager.Instance.col4_2.sprite;
                col4_3.sprite = GoalManager.Instance.col4_3.sprite;
                col4_4.sprite = GoalManager.Instance.col4_4.sprite;
                if (GoalManager.Instance.colCount[0] == 0)
                {
                    check4_1.SetActive(true);
                    fail4_1.SetActive(false);
                }
                else
                {
                    check4_1.SetActive(false);
                    fail4_1.SetActive(true);
                }
                if (GoalManager.Instance.colCount[1] == 0)
                {
                    check4_2.SetActive(true);
                    fail4_2.SetActive(false);
                }
                else
                {
                    check4_2.SetActive(false);
                    fail4_2.SetActive(true);
                }
                if (GoalManager.Instance.colCount[2] == 0)
                {
                    check4_3.SetActive(true);
                    fail4_3.SetActive(false);
                }
                else
                {
                    check4_3.SetActive(false);
                    fail4_3.SetActive(true);
                }
                if (GoalManager.Instance.colCount[3] == 0)
                {
                    check4_4.SetActive(true);
                    fail4_4.SetActive(false);
                }
                else
                {
                    check4_4.SetActive(false);
                    fail4_4.SetActive(true);
                }
            }
        }

        // The countdown starts hidden each time the popup opens; TweenComp may start it through
        // StartCountDown.
        this.SetActiveCountDownUI(false);
    }
    /// <summary>
    /// Ignored while a tween runs. Otherwise raises the blocker, hides the coin UI, writes the
    /// price into both labels, sets the provisional buttons and the popup state, and starts the
    /// open tween with TweenComp as its completion.
    /// </summary>
    public void ShowPopup() {
        if (this.isTween == true) return;
        if (Version_TP.Instance.isDevVersion) Debug.LogError(">>>> ContinuePopup::ShowPopup");
        GameManager.Instance.popUpBlocker.SetActive(true);
        GameManager.Instance.CoinUI.SetActive(false);
        // Every item with iid 1 overwrites the labels, so the last match wins; with no match the
        // labels keep their previous text.
        for (int i = 0; i < NetworkManager.Instance.itemList.Count; i++) {
            if (NetworkManager.Instance.itemList[i].iid == 1) {
                this.coinText.text = NetworkManager.Instance.itemList[i].bundle_1_price.ToString();
                this.FreeCoinText.text = NetworkManager.Instance.itemList[i].bundle_1_price.ToString();
            }
        }
        // During the open tween the free button stays hidden. NormalButton is shown only for a
        // player above free_move_level for whom IsEarnFreeMoveForFirstFail is true; TweenComp sets
        // the final state.
        if (NetworkManager.Instance.userInfo.game_level <= GameGlobalData.free_move_level) {
            this.FreeButton.SetActive(false);
            this.NormalButton.SetActive(false);
        } else if (NetworkManager.Instance.IsEarnFreeMoveForFirstFail() == false) {
            this.FreeButton.SetActive(false);
            this.NormalButton.SetActive(false);
        } else {
            this.FreeButton.SetActive(false);
            this.NormalButton.SetActive(true);
        }
        this.initPopup();
        // Set before the tween starts, so the popup's buttons do nothing until TweenComp clears
        // the flag.
        this.isTween = true;
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP.CONTINUE;

        // Both bubbles start hidden here and are popped in by TweenComp after the tween.
        goTalkBubble.SetActive(false);
        goTalkBubbleCrown.SetActive(false);
        // On champion league levels the crown background replaces the hard level one; the crown
        // background is switched off on every other level.
        if (GameGlobalData.isChampLeagueLevel)
        {
            goBGHardLevel.SetActive(false);
            goBGCrownLevel.SetActive(true);
        }
        else
        {
            goBGCrownLevel.SetActive(false);
            // Outside champion league levels, the hard level background shows only when
            // hardLevelLoaderType is not NONE.
            goBGHardLevel.SetActive(GameGlobalData.hardLevelLoaderType != HardLevelLoaderType.NONE);
        }
        this.Switch.SetActive(true);
        this.GetComponent<PopupTween>().ShowPopup(() => {
            this.TweenComp();
        });
    }
    /// <summary>
    /// Runs when the open tween ends. It clears isTween, shows the coin HUD, starts the app event
    /// timer that SendBuyMovePopupCloseAppEvent later destroys, sets the buttons and shows any talk
    /// bubble.
    /// </summary>
    public void TweenComp() {
        this.isTween = false;
        GameManager.Instance.ShowCoinUI(true, true);
        //fb 타이머 추가
        LifeManager.Instance.CreateAppEventTimer();
        // At or below free_move_level the free button is shown. Above it, the free button is shown
        // only while IsEarnFreeMoveForFirstFail returns false, and otherwise the paid button and
        // countdown are used. With free_move_level 10, level 8 gets the free move, and level 12
        // gets it only while that call is false.
        if (NetworkManager.Instance.userInfo.game_level <= GameGlobalData.free_move_level) {
            if (Version_TP.Instance.isDevVersion) Debug.LogError(">>>> ContinuePopup::FreeButton Active level Under");
            this.FreeButton.SetActive(true);
            this.NormalButton.SetActive(false);

            FacebookManager.Instance.SendAppEventFreeMove(eventBtnID: false, dailyFirst: true);
            this.ShowCoinUI();
        } else {
            ShowCoinUI();
            if (NetworkManager.Instance.IsEarnFreeMoveForFirstFail() == false) {
                if (Version_TP.Instance.isDevVersion) Debug.LogError(">>>> ContinuePopup::FreeButton Active - once");
                this.FreeButton.SetActive(true);
                this.NormalButton.SetActive(false);
                FacebookManager.Instance.SendAppEventFreeMove(eventBtnID: false, dailyFirst: false);
            } else {
                this.FreeButton.SetActive(false);
                this.NormalButton.SetActive(true);

                // 무브팝업 카운트다운
                StartCountDown();
            }
        }

        // SendAppEvent 호출 감소(다른 로직에서 BuyMove 쪽으로 팝업을 띄움)
        if (AppEventGlobalData.needToSendAppEventBuyMovePopup)
        {
            // The flag is reset before the event is sent, so the next open sends the event again
            // only if the flag has been set again in the meantime.
            AppEventGlobalData.needToSendAppEventBuyMovePopup = false;
            FacebookManager.Instance.SendAppEventBuyMovePopup();
        }

        if(GameGlobalData.hardLevelLoaderType != HardLevelLoaderType.NONE && !GameGlobalData.isChampLeagueLevel)
        {
            // Integer Random.Range excludes its upper bound, so randomNum is 0, 1 or 2 and the key
            // ends in 1, 2 or 3.
            int randomNum = Random.Range(0, 3);
            string hardBalloonTxtKey = string.Format("Popup_Description_Fail_Hard_Level_Balloon_{0}", randomNum+1);
            // UpdateFont is applied to the label before its localized text is set.
            LocaleManager.Instance.UpdateFont(txtTalkBubble);
            txtTalkBubble.text = LocaleManager.Instance.GetStr(hardBalloonTxtKey);
            // Scale starts at zero and tweens to 1 in 0.2 seconds after a 0.5 second delay;
            // OutBack overshoots slightly before settling.
            goTalkBubble.transform.localScale = Vector3.zero;
            goTalkBubble.SetActive(true);
            goTalkBubble.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
        }

        if(GameGlobalData.isChampLeagueLevel)
        {
            // The crown bubble appears only when champLeagueExceptPoint is exactly 2; otherwise it
            // stays hidden as ShowPopup left it.
            if(GameGlobalData.champLeagueExceptPoint == 2)
            {
                string txtKey = "Slide_Description_CrownLeague_FirstTry_Fail_Info";
                LocaleManager.Instance.UpdateFont(txtTalkBubbleCrown);
                txtTalkBubbleCrown.text = LocaleManager.Instance.GetStr(txtKey);
                goTalkBubbleCrown.transform.localScale = Vector3.zero;
                goTalkBubbleCrown.SetActive(true);
                goTalkBubbleCrown.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.5f);
            }
        }
    }
    /// <summary>
    /// Declines the continue. It is ignored while tweening. Otherwise it stops any countdown, sends
    /// the close app events, and plays the close tween, whose completion is TweenCompClose.
    /// </summary>
    public void Close() {
        if (this.isTween == true) return;
        // The handle is set to null after stopping, so a later Close does not stop the same
        // coroutine again.
        if (coroutineCountdown != null)
        {
            StopCoroutine(coroutineCountdown);
            coroutineCountdown = null;
        }
        this.isTween = true;
        SendBuyMovePopupCloseAppEvent();
        this.GetComponent<PopupTween>().ClosePopup(() => {
            this.TweenCompClose();
        });
    }

    /// <summary>
    /// When the out of move ad popup is shown the fail result is only sent from its onFail; the
    /// other callback does nothing, so that path leaves the level unresolved here.
    /// </summary>
    private void gotoFail()
    {
        if (MetaContentsManager.IsOutOfMoveAdTarget())
        {
            PopupSingleton<OutOfMoveAdPopup>.Instance.ShowPopup(
                        onContinue: () =>
                        {
                            return;
                        },
                        onFail: () =>
                        {
                            this.OnFailProcess();
                        }
                    );
        }
        else
        {
            // Without the ad popup the failure is processed immediately.
            Debug.Log("[OUTAD] ContinuePopup fail");
            this.OnFailProcess();
        }
    }

    /// <summary>
    /// Plays the slide fail effect and reports a lost level with ContinueType.GAME_FAIL, sending
    /// score, moves, added moves and the five item counters. Treasure levels are tested first and
    /// use GameResulttBox with NowPlayTreasureLevel. Champion league levels use
    /// SendChampGameResult, and other levels use GameResult, both with NowPlayLevel.
    /// </summary>
    private void OnFailProcess()
    {
        Singleton<SlideManager>.Instance.ShowFailEffect();

        if(GameGlobalData.isTreauseLevel) {
            NetworkManager.Instance.GameResulttBox(
                false,
                ScoreManager.Instance.currentScore,
                GameGlobalData.NowPlayTreasureLevel,
                MoveManager.Instance.moveCount,
                GameManager.Instance.addMoveCnt,
                GameManager.Instance.item1Cnt,
                GameManager.Instance.item2Cnt,
                GameManager.Instance.item3Cnt,
                GameManager.Instance.item4Cnt,
                GameManager.Instance.item5Cnt,
                (int)ContinueType.GAME_FAIL,
                false
            );
        }
        else if(GameGlobalData.isChampLeagueLevel) {
            NetworkManager.Instance.SendChampGameResult(
                false,
                ScoreManager.Instance.currentScore,
                GameGlobalData.NowPlayLevel,
                MoveManager.Instance.moveCount,
                GameManager.Instance.addMoveCnt,
                GameManager.Instance.item1Cnt,
                GameManager.Instance.item2Cnt,
                GameManager.Instance.item3Cnt,
                GameManager.Instance.item4Cnt,
                GameManager.Instance.item5Cnt,
                (int)ContinueType.GAME_FAIL,
                0
            );
        }
        else
        {
            NetworkManager.Instance.GameResult(
                false,
                ScoreManager.Instance.currentScore,
                GameGlobalData.NowPlayLevel,
                MoveManager.Instance.moveCount,
                GameManager.Instance.addMoveCnt,
                GameManager.Instance.item1Cnt,
                GameManager.Instance.item2Cnt,
                GameManager.Instance.item3Cnt,
                GameManager.Instance.item4Cnt,
                GameManager.Instance.item5Cnt,
                (int)ContinueType.GAME_FAIL,
                0
            );
        }
    }

    /// <summary>
    /// Runs after Close. It hides the HUD and blocker, sets the state to PAUSE and buyMovePopupType
    /// to 2, then chooses the next step. Treasure levels above treasure level 1 add
    /// TreasureContinuePopup with the score keep type. Otherwise, players at level 16 or above for
    /// whom IsNeedToShowOneClearContinuePopup is true get QuestContinuePopup. Anything else goes to
    /// gotoFail; for example, treasure level 1 falls through to the quest check.
    /// </summary>
    public void TweenCompClose() {
        this.isTween = false;
        HideCoinUI();
        this.Switch.SetActive(false);
        GameManager.Instance.popUpBlocker.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP.PAUSE;
        AppEventGlobalData.buyMovePopupType = 2;

        //트래져 컨티뉴
        if(GameGlobalData.isTreauseLevel && GameGlobalData.NowPlayTreasureLevel >1)
        {
            PopupSingleton<TreasureContinuePopup>.Instance.index = (int)TREASURE_POPUP_TYPE.TREAUSRE_SCORE_KEEP;
            FacebookManager.Instance.SendAppEventBuyMovePopup();
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP.TREASURE_CONTINUE);
        }
        //퀘스트 컨티뉴
        else if (NetworkManager.Instance.userInfo.game_level >= 16 &&
            GameUtils.IsNeedToShowOneClearContinuePopup())
        {
            PopupSingleton<QuestContinuePopup>.Instance.SetQuestContinueType(ContinueType.GAME_FAIL);
            FacebookManager.Instance.SendAppEventBuyMovePopup();
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP.QUEST_CONTINUE);
        }
        else
        {
            // 팝업실패 처리
            gotoFail();
        }
    }
    /// <summary>
    /// Buys a continue with coins. When offline it closes through Close2 and adds CONTINUE and then
    /// NETWORK_RETRY to POPUP_DEFINE. When coins are short it sends the player to the shop.
    /// Otherwise it buys item 1 and leaves the popup open with isTween set, so the buttons stay
    /// inert until a close path clears the flag.
    /// </summary>
    public void ContinueButton() {
        if (this.isTween == true) return;
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK, false);
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            this.Close2();
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP.CONTINUE);
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP.NETWORK_RETRY);
        } else {
            // The first item with iid 1 whose price exceeds the balance sends the player to the
            // shop and returns before any purchase. For example, 90 coins against a price of 100
            // opens the shop, while 100 coins goes on to buy.
            for (int i = 0; i < NetworkManager.Instance.itemList.Count; i++) {
                // 베스트 가격 가져오기
                if (NetworkManager.Instance.itemList[i].iid == 1 &&
                    NetworkManager.Instance.userInfo.coin < NetworkManager.Instance.itemList[i].bundle_1_price) {
                    this.Close2();
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP.CONTINUE);
                    GameGlobalData.CoinShopLocation = 3; // 인게임 내 0코인보유시
                                                         // 관련 정보 전달
                    var parameters = new Dictionary<string, object>
                    {
                        { "FROM_WHERE", "Continue Popup" },
                        { "PLAYER_LEVEL", NetworkManager.Instance.userInfo.game_level },
                        { "LEVEL", GameGlobalData.NowPlayLevel }, // Log에서 레벨 표시가 game_level로 되어있음
                        { "CURRENT_COINS", NetworkManager.Instance.userInfo.coin },
                        { "CURRENT_LIVES", NetworkManager.Instance.userInfo.life }
                    };
                    // The level type checks treasure, then champion league, then challenge, and
                    // defaults to Normal; only treasure levels add TREASURE_LEVEL.
                    string levelType = "Normal";
                    if (GameGlobalData.isTreauseLevel)
                    {
                        levelType = "Treasure";
                        parameters.Add("TREASURE_LEVEL", GameGlobalData.NowPlayTreasureLevel);
                    }
                    else if (GameGlobalData.isChampLeagueLevel)
                    {
                        levelType = "ChampLeague";
                    }
                    else if (GameGlobalData.isChallenge)
                    {
                        levelType = "Challenge";
                    }
                    parameters.Add("LEVEL_TYPE", levelType);

                    // The same dictionary object is handed to both PackageCoinShop and
                    // InGameStarterPackPopup.
                    PopupSingleton<PackageCoinShop>.Instance.setAppEventPayload(parameters);

                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP.PACKAGECOIN);
                    PopupSingleton<InGameStarterPackPopup>.Instance.setAppEventPayload(parameters);
                    NetworkManager.Instance.CheckStarterPack(6); // type : 6 인게임 '00코인'보유시
                    return;
                }
            }

            // addMoveCnt is incremented before ItemBuy and is later sent as the addMoveCnt
            // argument of the game result calls.
            GameManager.Instance.addMoveCnt++;
            this.isTween = true;
            // Records the purchase time, which pairs with buyMovePopupCloseSec set when the popup
            // is declined.
            AppEventGlobalData.buyMovePopupBuySec = AppEventGlobalData.elapsedTime;
            NetworkManager.Instance.ItemBuy(1, 1, "normal");

            // When QuestContinuePopup.isContinueButtonClick is true, the flag is cleared and one
            // quest slide B event with Success_Use_Coin is sent.
            if(PopupSingleton<QuestContinuePopup>.Instance.isContinueButtonClick)
            {
                PopupSingleton<QuestContinuePopup>.Instance.isContinueButtonClick = false;
                // SendAppEvent B
                continueCount++;
                FacebookManager.Instance.SendAppEventQuestProcessSlide_B(CLICK_INFO.Success_Use_Coin);
            }
        }
    }

    /// <summary>
    /// Takes the free move. It plays the close tween ending in TweenCompClose1, restores the paid
    /// button, and sends the free move event for whichever free case applies. In the first-fail
    /// case it also calls SetEarnFreeMoveForFirstFail, whose callback hides the loading animation.
    /// </summary>
    public void ClickFreeMoveButton() {
        if (this.isTween == true) return;
        this.isTween = true;
        this.GetComponent<PopupTween>().ClosePopup(() => {
            this.TweenCompClose1();
        });
        this.FreeButton.SetActive(false);
        this.NormalButton.SetActive(true);
        if (NetworkManager.Instance.userInfo.game_level <= GameGlobalData.free_move_level)
        {
            FacebookManager.Instance.SendAppEventFreeMove(eventBtnID: true, dailyFirst: true);
        } else if (NetworkManager.Instance.IsEarnFreeMoveForFirstFail() == false) {
            FacebookManager.Instance.SendAppEventFreeMove(eventBtnID: true, dailyFirst: false);
            NetworkManager.Instance.SetEarnFreeMoveForFirstFail(() => {
                NetworkManager.Instance.ShowLoadingAnimation(false, false);
            });
        }
    }

    /// <summary>
    /// Unlike Close, this does not check isTween, so it still closes after ContinueButton has left
    /// isTween set following ItemBuy.
    /// </summary>
    public void CloseAfterBuyMove() {
        this.isTween = true;
        this.GetComponent<PopupTween>().ClosePopup(() => {
            this.TweenCompClose1();
        });
    }

    /// <summary>
    /// Shared completion of the free and paid move closes. It clears the HUD, state and blocker,
    /// then calls Add5MoveCountUsingCoin on both paths.
    /// </summary>
    public void TweenCompClose1() {
        this.isTween = false;
        HideCoinUI();
        this.Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP.PAUSE;
        GameManager.Instance.popUpBlocker.SetActive(false);
        MoveManager.Instance.Add5MoveCountUsingCoin();
    }
    /// <summary>
    /// Closes without failing the level or adding moves, and does not check isTween. ContinueButton
    /// calls it before adding other popups to POPUP_DEFINE.
    /// </summary>
    public void Close2() {
        this.isTween = true;
        this.GetComponent<PopupTween>().ClosePopup(() => {
            this.TweenCompClose2();
        });
    }
    /// <summary>
    /// The coin UI is kept while RECOVER_REWARD is pending. The blocker is lifted only when
    /// POPUP_DEFINE is empty, so popups that ContinueButton adds right after calling Close2
    /// normally keep it up.
    /// </summary>
    public void TweenCompClose2() {
        this.isTween = false;
        this.Switch.SetActive(false);
        if (!POPUP_DEFINE.IsContain(POPUP_DEFINE.POPUP.RECOVER_REWARD)) {
            HideCoinUI();
        }
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP.PAUSE;
        if (POPUP_DEFINE.IsEmpty()) {
            GameManager.Instance.popUpBlocker.SetActive(false);
        }
    }

    /// <summary>
    /// Click categories for the quest slide app event; this class sends only Success_Use_Coin.
    /// </summary>
    public enum CLICK_INFO { Show_Slide, Click_Exit_Button, Click_Continue_Button, Success_Use_Coin, ETC };
    // FB AppEvent 정보 전송
    void SendBuyMovePopupCloseAppEvent()
    {
        // Close time is recorded here; ContinueButton records the buy time in buyMovePopupBuySec.
        AppEventGlobalData.buyMovePopupCloseSec = AppEventGlobalData.elapsedTime;
        LifeManager.Instance.DestroyAppEventTimer(); // 얼마나 체류했는지 체크
        FacebookManager.Instance.SendAppEventBuyMovePopupClose();
        // Without this the flag would stay true after Close, which stops the countdown coroutine
        // but does not call SetActiveCountDownUI.
        AppEventGlobalData.isBuyMoveCountDownOn = false;
    }

    #region 무브팝업 카운트다운
    /// <summary>
    /// Starts the countdown only on levels that are not treasure, hard or champion league levels.
    /// continueCountdown must be above zero and NowPlayLevel must fall in the inclusive range from
    /// continueCountdownFromLv to continueCountdownToLv. With a range of 20 to 50, level 50 starts
    /// it and level 51 does not; a range whose start exceeds its end never starts it.
    /// </summary>
    private void StartCountDown()
    {
        if (GameGlobalData.isTreauseLevel) return;
        if (HardLevelManager.Instance.IsHardLevel(GameGlobalData.NowPlayLevel)) return;
        if (GameGlobalData.isChampLeagueLevel) return;

        // countdown 조건 확인
        if (GameGlobalData.continueCountdown <= 0) return;
        if (GameGlobalData.continueCountdownFromLv > GameGlobalData.continueCountdownToLv) return;
        if (GameGlobalData.NowPlayLevel < GameGlobalData.continueCountdownFromLv) return;
        if (GameGlobalData.continueCountdownToLv < GameGlobalData.NowPlayLevel) return;

        coroutineCountdown = StartCoroutine(Countdown());
    }
    /// <summary>
    /// Counts down from continueCountdown seconds using accumulated frame time. Whole seconds are
    /// subtracted and the fraction is carried, so a 2.3 second frame removes 2 and keeps 0.3. After
    /// the loop the label is forced to 0, so a long frame that drives remainSec below zero never
    /// shows a negative number.
    /// </summary>
    IEnumerator Countdown()
    {
        int remainSec = GameGlobalData.continueCountdown;
        float elapsedTime = 0.0f;
        SetActiveCountDownUI(true);
        UpdateCountDownUI(remainSec);
        
        while (remainSec > 0) {
            // Waits one frame; Time.deltaTime is scaled by Time.timeScale, so a timeScale of 0
            // pauses the countdown.
            yield return null;

            elapsedTime += Time.deltaTime;
            if (elapsedTime >= 1.0f)
            {
                remainSec -= (int)(Mathf.Floor(elapsedTime));
                elapsedTime %= 1.0f;
                UpdateCountDownUI(remainSec);
            }
        }

        remainSec = 0;
        UpdateCountDownUI(remainSec);
    }
    private void SetActiveCountDownUI(bool bActive)
    {
        // The app event flag always matches whether the countdown root is shown.
        AppEventGlobalData.isBuyMoveCountDownOn = bActive;
        goCountdown.SetActive(bActive);
    }
    private void UpdateCountDownUI(int sec)
    {
        txtCountdown.text = sec.ToString();
    }
    #endregion

    /// <summary>
    /// Passes 4 to SetCoinButtonOverTheBlocker; HideCoinUI undoes this with SetCoinButtonNormal.
    /// </summary>
    private void ShowCoinUI()
    {
        GameManager.Instance.SetCoinButtonOverTheBlocker(4);
    }

    /// <summary>
    /// Also hides CoinUI itself, matching the state ShowPopup sets before the open tween.
    /// </summary>
    private void HideCoinUI()
    {
        GameManager.Instance.SetCoinButtonNormal();
        GameManager.Instance.CoinUI.SetActive(false);
    }
}
