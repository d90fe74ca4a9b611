/*
 * Offers a player who ran out of moves a rewarded video that grants three more moves, and shows
 * one icon per remaining level goal. ShowPopup stores two callbacks. It then animates the popup
 * in, or closes at once if ads are blocked or goal setup throws. When the close tween completes,
 * it calls the success callback only if a video reward arrived, and the fail callback otherwise.
 * isTween gates each open, close and ad tap so only one transition runs at a time, and isShowAd
 * stops a second video request while one is pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class OutOfMoveAdPopup : PopupSingleton<OutOfMoveAdPopup>
{
    public GameObject Switch;
    public GameObject Main;
    public PopupTween tween;
    [SerializeField]
    private List<UIGoalIcon> listGoalIcons;

    /// <summary>
    /// True from the start of a show or close tween until its completion callback; ShowPopup,
    /// ClosePopup and OnClickAD return early while it is set.
    /// </summary>
    private bool isTween;
    private Action OnSuccessWatchAD;
    private Action OnFailWatchAD;

    /// <summary>
    /// Set only by a successful reward in RewardVideoResult and reset on each ShowPopup;
    /// OnCompleteTweenClosePopup reads it to pick which callback runs.
    /// </summary>
    private bool isWatchAddSuccess;
    /// <summary>
    /// Set when a video is requested and cleared when its result arrives, so repeated taps cannot
    /// request a second video.
    /// </summary>
    private bool isShowAd;

    protected OutOfMoveAdPopup()
    { }

    public void ShowPopup(Action onContinue, Action onFail)
    {
        if (isTween)
        {
            return;
        }

        // Cleared before the early-close paths below, so a blocked or failed setup ends in the
        // fail callback.
        this.isWatchAddSuccess = false;
        this.OnSuccessWatchAD = onContinue;
        this.OnFailWatchAD = onFail;

        // With ads blocked no video can be offered, so the popup closes through the normal close
        // tween, whose completion then runs OnFailWatchAD.
        if (Singleton<AdManager>.Instance.IsAdBlocked())
        {
            this.OnClickClose();
            return;
        }

        // Goal setup reads several global lists. Any exception, such as a null collectList in
        // collect mode, is logged and turned into an immediate close that runs the fail callback.
        try
        {
            this.InitPopup();
        }
        catch (Exception exc)
        {
            Debug.LogErrorFormat("[OutOfMoveAd] Exception occured at InitPopup  {0} {1} {2}", exc.Message, exc.Source, exc.StackTrace);
            this.OnClickClose();
            return;
        }

        this.isTween = true;
        POPUP_DEFINE.POPUP_STATE = 96;
        GameUtils.ShowPopupBlocker(true);
        this.Switch.SetActive(true);
        this.tween.ShowPopup(this.OnCompleteTweenShowPopup);
    }

    private void OnCompleteTweenShowPopup()
    {
        isTween = false;
    }
    
    private void InitPopup()
    {
        if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_COLLECT)
        {
            this.SetupCollectMode();
        }
        else if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_POGOSTIC)
        {
            this.SetupPogosticMode();
        }
        else if (GameGlobalData.GAME_MODE == GameGlobalData.GAME_TILE)
        {
            this.SetupTileMode();
        }
    }

    /// <summary>
    /// Maps the number of goal types and a 0-based slot to the matching GoalManager column sprite:
    /// goalCount 3 with index 1 gives col3_2. Counts outside 1–4, or an index at or past goalCount,
    /// return null.
    /// </summary>
    private Sprite GetGoalSprite(int goalCount, int index)
    {
        if (goalCount == 1)
        {
            if (index == 0)
            {
                return Singleton<GoalManager>.Instance.col1.sprite;
            }
        }
        else if (goalCount == 2)
        {
            if (index == 0)
            {
                return Singleton<GoalManager>.Instance.col2_1.sprite;
            }
            if (index == 1)
            {
                return Singleton<GoalManager>.Instance.col2_2.sprite;
            }
        }
        else if (goalCount == 3)
        {
            if (index == 0)
            {
                return Singleton<GoalManager>.Instance.col3_1.sprite;
            }
            if (index == 1)
            {
                return Singleton<GoalManager>.Instance.col3_2.sprite;
            }
            if (index == 2)
            {
                return Singleton<GoalManager>.Instance.col3_3.sprite;
            }
        }
        else if (goalCount == 4)
        {
            if (index == 0)
            {
                return Singleton<GoalManager>.Instance.col4_1.sprite;
            }
            if (index == 1)
            {
                return Singleton<GoalManager>.Instance.col4_2.sprite;
            }
            if (index == 2)
            {
                return Singleton<GoalManager>.Instance.col4_3.sprite;
            }
            if (index == 3)
            {
                return Singleton<GoalManager>.Instance.col4_4.sprite;
            }
        }
        return null;
    }

    /// <summary>
    /// Shows and initializes the first goalTypeCount icons and hides the rest. listGoalIcons and
    /// GoalManager.colCount must each hold at least goalTypeCount entries, or the indexing throws
    /// and ShowPopup's catch turns the failure into a close.
    /// </summary>
    private void SetupGoalUI(int goalTypeCount)
    {
        int index = 0;
        for (index = 0; index < goalTypeCount; index++)
        {
            this.listGoalIcons[index].gameObject.SetActive(true);
            // The second argument is true when colCount at this slot is zero.
            this.listGoalIcons[index].Init(this.GetGoalSprite(goalTypeCount, index),
                Singleton<GoalManager>.Instance.colCount[index] == 0);
        }
        // Continues from where the first loop stopped, so index already equals goalTypeCount here.
        for (; index < this.listGoalIcons.Count; index++)
        {
            this.listGoalIcons[index].gameObject.SetActive(false);
        }
    }

    private void SetupCollectMode()
    {
        this.SetupGoalUI(GameGlobalData.collectList.Count);
    }

    private void SetupPogosticMode()
    {
        this.SetupGoalUI(1);
    }

    /// <summary>
    /// The icon count is the number of collect goals plus one, plus one more when both white and
    /// color paper counts are positive: one collect goal with both papers gives 3. A null list
    /// counts as zero, three collect goals always give 4, and more than three leaves the icons as
    /// they were.
    /// </summary>
    private void SetupTileMode()
    {
        if (GameGlobalData.collectList == null || GameGlobalData.collectList.Count == 0)
        {
            if (Singleton<GoalManager>.Instance.whitePaperCount > 0
                && Singleton<GoalManager>.Instance.colorPaperCount > 0)
            {
                this.SetupGoalUI(2);
            }
            else
            {
                this.SetupGoalUI(1);
            }
        }
        else if (GameGlobalData.collectList.Count == 1)
        {
            if (Singleton<GoalManager>.Instance.whitePaperCount > 0
                && Singleton<GoalManager>.Instance.colorPaperCount > 0)
            {
                this.SetupGoalUI(3);
            }
            else
            {
                this.SetupGoalUI(2);
            }
        }
        else if (GameGlobalData.collectList.Count == 2)
        {
            if (Singleton<GoalManager>.Instance.whitePaperCount > 0
                && Singleton<GoalManager>.Instance.colorPaperCount > 0)
            {
                this.SetupGoalUI(4);
            }
            else
            {
                this.SetupGoalUI(3);
            }
        }
        else if (GameGlobalData.collectList.Count == 3)
        {
            this.SetupGoalUI(4);
        }
    }

    private void ClosePopup()
    {
        if (isTween)
        {
            return;
        }

        this.isTween = true;
        // The close animation comes from the PopupTween component on this object, not from the
        // tween field used to show the popup.
        GetComponent<PopupTween>().ClosePopup(OnCompleteTweenClosePopup);
    }

    private void OnCompleteTweenClosePopup()
    {
        this.isTween = false;
        this.Switch.SetActive(false);
        // The blocker is hidden only when no other popup is queued; otherwise the next popup keeps
        // it up.
        POPUP_DEFINE.POPUP_STATE = 0;
        if (POPUP_DEFINE.IsEmpty())
        {
            GameUtils.ShowPopupBlocker(false);
        }

        // The callbacks run after the popup is hidden and its state cleared, so they can open
        // another popup.
        if (this.isWatchAddSuccess)
        {
            if (this.OnSuccessWatchAD != null)
            {
                this.OnSuccessWatchAD();
            }
        }
        else
        {
            if (this.OnFailWatchAD != null)
            {
                this.OnFailWatchAD();
            }
        }
    }

    public void OnClickClose()
    {
        ClosePopup();
    }

    public void OnClickAD()
    {
        if (isTween)
        {
            return;
        }

        if (this.isShowAd)
        {
            return;
        }

        // If the video is not ready, the tap does nothing and the popup stays open.
        if (!Singleton<AdManager>.Instance.IsRewardVideoReady())
        {
            return;
        }

        this.isShowAd = true;
        Singleton<AdManager>.Instance.ShowRewardVideo(this.RewardVideoResult);
    }

    /// <summary>
    /// A failed or skipped video clears isShowAd but keeps the popup open, so the player can retry
    /// or close.
    /// </summary>
    private void RewardVideoResult(bool result)
    {
        this.isShowAd = false;
        if (result)
        {
            Singleton<FacebookManager>.Instance.SendAppEventADRewardComplete("3move from ingame", "Move", 3, string.Empty);
            // The per-level allowance of these ad offers is reduced before the moves are granted.
            GameGlobalData.AvailableOutOfMoveADPerLevelCount--;
            this.isWatchAddSuccess = true;
            Singleton<MoveManager>.Instance.Add3MoveCountWatchAD();
            // Closing with isWatchAddSuccess set makes the close completion call OnSuccessWatchAD.
            this.ClosePopup();
        }
    }
}
