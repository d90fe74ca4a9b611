/*
 * Runs the level-failed popup: InitPopup picks the medal or no-medal layout, plays the one-clear
 * hat-fall effect once, and for eligible league players adds the stage's honor medals to the
 * league member list while holding them back from the user's own total. ShowMedalAni returns the
 * held points after a short delay. If the popup closes first, BaseClosePopupCompleted returns
 * whatever is still held. ShowPopup and the close paths share isTween, so input is ignored while
 * an open or close tween runs. Close hands off to the in-game loading popup, while RetryButton
 * closes and queues the follow-up popups (item recommendation, free life or life shop).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class LevelFailPopup : PopupSingleton<LevelFailPopup>
{
    public GameObject Switch;
    public GameObject Main;

    /// <summary>
    /// True from the start of an open or close tween until its completion callback; every public
    /// entry point returns early while it is set.
    /// </summary>
    private bool isTween;
    public Text levelText;
    public GameObject noMedalFrame;
    public GameObject medalFrame;
    public Text medalNumText;
    public Text medalBuffNumText;

    public GameObject MedalAni_A;
    public GameObject MedalAni_B;
    public GameObject ItemBuff;
    public GameObject MedalTagObject;
    /// <summary>
    /// Set once the honor points of this failure have been added; later InitPopup calls skip the
    /// addition while it stays true, and this class never clears it.
    /// </summary>
    public bool medalSumComp;

    [Header("EarnEffect")]
    public Transform effectStartPos;

    [SerializeField]
    private float hatOffSoundDelay = 0.8f;

    public ScrollFriendRankView friendRankView;

    /// <summary>
    /// Medals earned by this failure that the member list already shows but
    /// userInfo.league_honor_point does not yet include; 0 once they are returned.
    /// </summary>
    private int tempHonorPoint;
    /// <summary>
    /// Buff bonus held back the same way: 1 when the buff is on and the base award is positive,
    /// otherwise 0.
    /// </summary>
    private int tempHonorBuffPoint;

    [Header("STRING_ID")]
    [SerializeField]
    private string strID_Level;

    /// <summary>
    /// Makes the failure streak count at most once per instance even if ShowPopup runs again for
    /// the same level; this class never resets it.
    /// </summary>
    private bool counted;

    // One Clear Status
    [Header("OneClearBooster")]
    [SerializeField]
    private GameObject goPivotHatFX;

    [SerializeField]
    private GameObject[] aryHatFX;

    [SerializeField]
    private GameObject goPivotHatMedal;
    [SerializeField]
    private Animator animatorMedalRetryBtn;

    [SerializeField]
    private GameObject goPivotHatNoMedal;
    [SerializeField]
    private Animator animatorNoMedalRetryBtn;

    /// <summary>
    /// Disabling the animator stops the pulse, and the scale reset keeps the button from staying at
    /// whatever size the animation left it.
    /// </summary>
    private void StopPlayButtonAnimMedal()
    {
        animatorMedalRetryBtn.enabled = false;
        animatorMedalRetryBtn.transform.localScale = Vector3.one;
    }

    private void PlayPlayButtonAnimMedal()
    {
        animatorMedalRetryBtn.enabled = true;
        // Restarts the pulse state on layer 0 from normalized time 0, so a replay always begins
        // from the start.
        animatorMedalRetryBtn.Play("FX_ButtonScale_Start", 0, 0f);
    }

    private void StopPlayButtonAnimNoMedal()
    {
        animatorNoMedalRetryBtn.enabled = false;
        animatorNoMedalRetryBtn.transform.localScale = Vector3.one;
    }

    private void PlayPlayButtonAnimNoMedal()
    {
        animatorNoMedalRetryBtn.enabled = true;
        animatorNoMedalRetryBtn.Play("FX_ButtonScale_Start", 0, 0f);
    }

    private void SetActiveHatRoot(bool bActive)
    {
        goPivotHatFX.SetActive(bActive);
    }

    /// <summary>
    /// Enables only the element at index step - 1; for example step 2 shows aryHatFX[1]. A step of
    /// 0, or one larger than the array, leaves every element off.
    /// </summary>
    private void SetActiveHatFallFX(int step)
    {
        for (int i = 0; i < aryHatFX.Length; ++i)
        {
            aryHatFX[i].SetActive(i == (step - 1));
        }
    }

    private void ShowHatFallMedal()
    {
        StopPlayButtonAnimMedal();
        // Reparents the shared hat pivot under the medal layout's anchor so the same effect
        // objects serve both layouts.
        goPivotHatFX.transform.parent = goPivotHatMedal.transform;
        goPivotHatFX.transform.localPosition = Vector3.zero;
        SetActiveHatRoot(true);
        SetActiveHatFallFX(GameGlobalData.oneClearInfo.boosterFailedStep);

        // The timers are tied to this GameObject with AddTo, so they are disposed if it is
        // destroyed before they fire.
        Observable.Timer(TimeSpan.FromSeconds(hatOffSoundDelay)).Subscribe(_ => {
            AudioManager.PlayEffect(SoundCommon.ONE_CLEAR_HAT_OFF);
        }).AddTo(gameObject);

        Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ =>
        {
            PlayPlayButtonAnimMedal();
        }).AddTo(gameObject);
        

        // Clearing the step means the hat fall plays only for the first popup after a booster
        // failure.
        GameGlobalData.oneClearInfo.boosterFailedStep = 0;
    }

    private void ShowHatFallNoMedal()
    {
        StopPlayButtonAnimNoMedal();
        goPivotHatFX.transform.parent = goPivotHatNoMedal.transform;
        goPivotHatFX.transform.localPosition = Vector3.zero;
        SetActiveHatRoot(true);
        SetActiveHatFallFX(GameGlobalData.oneClearInfo.boosterFailedStep);

        Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ =>
        {
            PlayPlayButtonAnimNoMedal();
        }).AddTo(gameObject);

        GameGlobalData.oneClearInfo.boosterFailedStep = 0;
    }

    private void InitPopup()
    {
        // Hides leftovers from a previous showing before a layout is chosen.
        MedalAni_A.SetActive(false);
        MedalAni_B.SetActive(false);

        MedalTagObject.SetActive(false);

        SetActiveHatRoot(false);

        // Champion league levels never award medals here: they show the no-medal layout, the hat
        // fall if pending, and the level label, then return before the buff and league logic.
        if (GameGlobalData.isChampLeagueLevel)
        {

            medalFrame.SetActive(false);
            noMedalFrame.SetActive(true);

            if (GameGlobalData.oneClearInfo.IsVaildLevel() && GameGlobalData.oneClearInfo.boosterFailedStep != 0)
            {
                ShowHatFallNoMedal();
            }

            Singleton<LocaleManager>.Instance.UpdateFont(levelText);
            levelText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(strID_Level), GameGlobalData.NowPlayLevel.ToString());

            return;
        }

        if (Singleton<LifeManager>.Instance.isMedalBuff == 1)
        {
            ItemBuff.SetActive(true);
        }
        else
        {
            ItemBuff.SetActive(false);
        }

        // Medals are only possible from game level max(16, leagueStartLevel) upward, when noLeague
        // is false, the one-clear level is valid and an honor entry of clear type STRING exists;
        // every other branch falls back to the no-medal layout.
        if (Singleton<NetworkManager>.Instance.userInfo.game_level >= Mathf.Max(16, GameGlobalData.leagueStartLevel))
        {
            if (Singleton<NetworkManager>.Instance.noLeague == false)
            {
                if (GameGlobalData.oneClearInfo.IsVaildLevel() == true)
                {
                    if (Singleton<NetworkManager>.Instance.leagueHonorPointInfo.Find(Item => Item.clear_type == (int)HW_Define.CLEAR_DECISION.STRING) != null)
                    {
                        medalFrame.SetActive(true);
                        noMedalFrame.SetActive(false);

                        if (GameGlobalData.oneClearInfo.boosterFailedStep != 0)
                        {
                            ShowHatFallMedal();
                        }
                        // Looks the STRING entry up again to read its honor_point; the identical
                        // Find above already found it.
                        int temp = Singleton<NetworkManager>.Instance.leagueHonorPointInfo.Find(Item => Item.clear_type == (int)HW_Define.CLEAR_DECISION.STRING).honor_point;

                        medalNumText.text = temp.ToString();
                        // The buff adds exactly one medal, and only when the base award is
                        // positive.
                        if (temp > 0)
                        {
                            if (Singleton<LifeManager>.Instance.isMedalBuff == 1)
                            {
                                tempHonorBuffPoint = 1;
                            }
                            else
                            {
                                tempHonorBuffPoint = 0;
                            }
                        }
                        else
                        {
                            tempHonorBuffPoint = 0;
                        }

                        if (medalSumComp == false)
                        {
                            if (Singleton<NetworkManager>.Instance.leagueMemberList != null && Singleton<NetworkManager>.Instance.leagueMemberList.Count > 0)
                            {
                                // With a rank in 1..Count the entry is indexed directly at
                                // leagueRank - 1; a rank of 0 or less falls back to a search by
                                // ca_uid, and a rank beyond the list (or no list) updates only
                                // userInfo.
                                if (Singleton<NetworkManager>.Instance.userInfo.leagueRank <= Singleton<NetworkManager>.Instance.leagueMemberList.Count)
                                {
                                    if (Singleton<NetworkManager>.Instance.userInfo.leagueRank > 0)
                                    {
                                        // Each chained assignment adds to
                                        // userInfo.league_honor_point and writes the new total
                                        // into the member entry; for example 100 points, temp 5
                                        // and buff 1 leave the entry at 106.
                                        Singleton<NetworkManager>.Instance.leagueMemberList[Singleton<NetworkManager>.Instance.userInfo.leagueRank - 1].honor_point = Singleton<NetworkManager>.Instance.userInfo.league_honor_point += temp;
                                        Singleton<NetworkManager>.Instance.leagueMemberList[Singleton<NetworkManager>.Instance.userInfo.leagueRank - 1].honor_point = Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
                                    }
                                    else
                                    {
                                        for (int i = 0; i < Singleton<NetworkManager>.Instance.leagueMemberList.Count; ++i)
                                        {
                                            if (Singleton<NetworkManager>.Instance.leagueMemberList[i].ca_uid == Singleton<NetworkManager>.Instance.userInfo.ca_uid)
                                            {
                                                // Copies the rank found in the list into userInfo so
                                                // later lookups can index directly.
                                                Singleton<NetworkManager>.Instance.userInfo.leagueRank = Singleton<NetworkManager>.Instance.leagueMemberList[i].leagueRank;

                                                Singleton<NetworkManager>.Instance.leagueMemberList[i].honor_point = Singleton<NetworkManager>.Instance.userInfo.league_honor_point += temp;
                                                Singleton<NetworkManager>.Instance.leagueMemberList[i].honor_point = Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
                                                break;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    Singleton<NetworkManager>.Instance.userInfo.league_honor_point += temp;
                                    Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
                                }
                            }
                            else
                            {
                                Singleton<NetworkManager>.Instance.userInfo.league_honor_point += temp;
                                Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
                            }

                            tempHonorPoint = temp;

                            // Takes the award back out of userInfo so its total stays at the old
                            // value (100 in the example above) until ShowMedalAni or
                            // BaseClosePopupCompleted adds tempHonorPoint and tempHonorBuffPoint
                            // back.
                            Singleton<NetworkManager>.Instance.userInfo.league_honor_point -= temp;
                            Singleton<NetworkManager>.Instance.userInfo.league_honor_point -= tempHonorBuffPoint;

                            if (tempHonorPoint > 0)
                            {
                                Singleton<GameManager>.Instance.HonorUI.SetActive(true);
                                // Mission and analytics events receive the base award plus buff,
                                // e.g. 6 for temp 5 and buff 1.
                                EventMission.Notifier.EarnMedal.Invoke(temp + tempHonorBuffPoint);
                                FacebookManager.Instance.SendMedalPointEarned(temp + tempHonorBuffPoint , "Other Reward");

                                StartCoroutine("ShowMedalAni");

                                // One flying medal per ten earned, rounded down and at least one:
                                // 25 medals give 2, 5 medals give 1.
                                int jellyAniCount = (int)(tempHonorPoint * 0.1f);
                                if (jellyAniCount <= 0)
                                {
                                    jellyAniCount = 1;
                                }
                                // The emission time is derived from that count and passed on, so
                                // the effect's duration matches the number of medals.
                                float effectTime = Singleton<GoodsEarnManager>.Instance.GetTotalEmmisionTime(jellyAniCount);

                                Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(Singleton<GamePlay>.Instance.MedalPos, Goods.Type.MEDAL, jellyAniCount, Singleton<LocalDataManager>.Instance.var.EarnMedalScaleInGame, effectStartPos.position, Singleton<GamePlay>.Instance.MedalPos.position, effectTime, Singleton<LocalDataManager>.Instance.var.EarnAroundTime, Singleton<LocalDataManager>.Instance.var.EarnMoveToTime);
                            }

                            medalSumComp = true;
                        }
                    }
                    else
                    {
                        medalFrame.SetActive(false);
                        noMedalFrame.SetActive(true);

                        if (GameGlobalData.oneClearInfo.boosterFailedStep != 0)
                        {
                            ShowHatFallNoMedal();
                        }
                    }
                }
                else
                {
                    medalFrame.SetActive(false);
                    noMedalFrame.SetActive(true);

                    if (GameGlobalData.oneClearInfo.boosterFailedStep != 0)
                    {
                        ShowHatFallNoMedal();
                    }
                }
            }
            else
            {
                medalFrame.SetActive(false);
                noMedalFrame.SetActive(true);

                if (GameGlobalData.oneClearInfo.boosterFailedStep != 0)
                {
                    ShowHatFallNoMedal();
                }
            }
        }
        else
        {
            medalFrame.SetActive(false);
            noMedalFrame.SetActive(true);

            if (GameGlobalData.oneClearInfo.boosterFailedStep != 0)
            {
                ShowHatFallNoMedal();
            }
        }

        // Reads the field rather than temp, so a reopen after medalSumComp was set shows the tag
        // only if points are still held.
        if (tempHonorPoint > 0)
        {
            if (Singleton<LifeManager>.Instance.isMedalBuff == 1)
            {
                if (tempHonorBuffPoint > 0)
                {
                    MedalTagObject.SetActive(true);
                    // Shows the bonus as "(+1)" beside the medal count.
                    medalBuffNumText.text = "(+" + tempHonorBuffPoint.ToString() + ")";
                }
                else
                {
                    medalBuffNumText.text = string.Empty;
                }
            }
            else
            {
                medalBuffNumText.text = string.Empty;
            }
        }
        else
        {
            medalBuffNumText.text = string.Empty;
        }

        Singleton<LocaleManager>.Instance.UpdateFont(levelText);
        levelText.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(strID_Level), GameGlobalData.NowPlayLevel.ToString());


        if (!GameGlobalData.isChampLeagueLevel)
        {
            var rankData = GameDataManager.LevelRnakingManager.GetCurrentLevelRankingList();
        }
    }

    /// <summary>
    /// Waits 1.334 seconds in total so the earn effect can run before the held points are returned.
    /// </summary>
    IEnumerator ShowMedalAni()
    {
        yield return new WaitForSeconds(0.667f);

        yield return new WaitForSeconds(0.667f);

        // If the popup was already closed, BaseClosePopupCompleted has returned the points, so
        // they are not added here a second time.
        if (Switch.activeSelf == true)
        {
            Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorPoint;
            Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
            tempHonorPoint = 0;
            tempHonorBuffPoint = 0;

            yield return new WaitForSeconds(1.0f);

            // Hides the honor UI one second after the return.
            Singleton<GameManager>.Instance.HonorUI.SetActive(false);
        }
    }

    public void ShowPopup()
    {
        if (isTween == true)
        {
            return;
        }
        // Counts every showing of this popup; RetryButton compares it with
        // start_item_use_buy_count.
        GameGlobalData.recommed_retry_count++;

        Singleton<GameManager>.Instance.popUpBlocker.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_LIST.LevelFail;
        InitPopup();

        if (friendRankView)
        {
            friendRankView.gameObject.SetActive(!GameGlobalData.isChampLeagueLevel);

            if (!GameGlobalData.isChampLeagueLevel)
            {
                friendRankView.SetLevel(GameGlobalData.NowPlayLevel);
            }
        }

        isTween = true;

        // Failing the same level again increments lastFailedCount (once per instance, see
        // counted), while failing another level restarts the streak at 1 for that level.
        if (GameGlobalData.lastFailedLevel == GameGlobalData.NowPlayLevel)
        {
            if (!counted)
            {
                GameGlobalData.lastFailedCount++;
                counted = true;
            }
        }
        else
        {
            GameGlobalData.lastFailedLevel = GameGlobalData.NowPlayLevel;
            GameGlobalData.lastFailedCount = 1;
        }

        Switch.SetActive(true);
        // TweenComp is passed as the callback and clears isTween, letting input through again.
        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    public void TweenComp()
    {
        isTween = false;
    }

    public void Close()
    {
        if (isTween == true)
            return;

        // Stops any medal earn effect still flying before the popup closes.
        Singleton<GoodsEarnManager>.Instance.CancelEarnEffect();
        // The ad counter and flag are updated before the close tween starts.
        CheckInterstitialContinueFail();

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    /// <summary>
    /// Adds back whatever temp points ShowMedalAni has not yet returned; they are 0 if it already
    /// did. The temp fields are cleared here.
    /// </summary>
    void BaseClosePopupCompleted()
    {
        Singleton<GameManager>.Instance.HonorUI.SetActive(false);
        isTween = false;
        Switch.SetActive(false);
        Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorPoint;
        Singleton<NetworkManager>.Instance.userInfo.league_honor_point += tempHonorBuffPoint;
        tempHonorPoint = 0;
        tempHonorBuffPoint = 0;

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_LIST.NONE;

        if(friendRankView != null)
            friendRankView.OnClose();
    }

    /// <summary>
    /// Completion of the plain close: after the shared cleanup it marks the failure and goes
    /// straight to the loading popup with the blocker released.
    /// </summary>
    public void TweenCompClose()
    {
        BaseClosePopupCompleted();
        GameGlobalData.InGameLevelFail = true;
        Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);

        InGameLoadingPopup.Instance.ShowPopup(false, false, GameGlobalData.isChampLeagueLevel);
    }

    /// <summary>
    /// Counts this failure toward the ad and sets ShowContinueFailInterstitial only when every
    /// condition passes; the flag is cleared first so a return at any check leaves it false.
    /// </summary>
    private void CheckInterstitialContinueFail()
    {
        GameGlobalData.fail_count_for_ad++;
        GameGlobalData.ShowContinueFailInterstitial = false;
        if (GameGlobalData.interstitialInfoContinueFail.enabled == false)
        {
            Debug.Log("[TP_AD] Interstitial continue fail off");
            return;
        }

        // Each check returns early: disabled config, level below unlockLv, a paying user when
        // shown_to_payer is false, or an empty or excluded country code (compared in lowercase).
        if (Singleton<NetworkManager>.Instance.userInfo != null && Singleton<NetworkManager>.Instance.userInfo.game_level < GameGlobalData.interstitialInfoContinueFail.unlockLv)
        {
            Debug.Log("[TP_AD] Interstitial not enough level");
            return;
        }
        if (Singleton<NetworkManager>.Instance.userInfo.pay_count > 0 && GameGlobalData.interstitialInfoContinueFail.shown_to_payer == false)
        {
            Debug.Log("[TP_AD] Interstitial is not shown to payer");
            return;
        }
        string cc = Singleton<LocalDataManager>.Instance.GetCountryCode().ToLower();
        if (string.IsNullOrEmpty(cc) || GameGlobalData.interstitialInfoContinueFail.listExecludeCountry.Contains(cc))
        { // 노출 대상 국가가 아님
            Debug.Log(string.Format("[TP_AD] Interstitial continue fail is exclude : {0}", cc));
            return;
        }

        int cnt = -1;
        // Registration age picks the threshold: below since uses count_before, otherwise
        // count_after; -1 never shows the ad. For example a threshold of 3 sets the flag on the
        // third counted failure and every one after.
        if (Singleton<NetworkManager>.Instance.userInfo.reg_since_ago < GameGlobalData.interstitialInfoContinueFail.since)
        {
            cnt = GameGlobalData.interstitialInfoContinueFail.count_before;
        }
        else
        {
            cnt = GameGlobalData.interstitialInfoContinueFail.count_after;
        }

        if (cnt != -1)
        {
            if (cnt <= GameGlobalData.fail_count_for_ad)
            {
                Debug.Log("[TP_AD] >>> TAGET FAIL INTERSTITIAL");
                GameGlobalData.ShowContinueFailInterstitial = true;
            }
        }
    }

    public void RetryButton()
    {
        if (isTween == true)
        {
            return;
        }

        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);

        CheckInterstitialContinueFail();

        // Close1 leaves the blocker in place when popups are listed in POPUP_DEFINE, unlike Close,
        // which always opens the loading popup.
        Close1();

        GameGlobalData.crystalAccess = GameGlobalData.CrystalAccess.RETRY_FROM_FAIL;

        // With a life or a free life, the start item recommendation is queued; on champion league
        // levels or from start_item_use_level upward it is followed by the item purchase
        // recommendation when the retry count has reached start_item_use_buy_count and exactly one
        // life remains.
        if (Singleton<LifeManager>.Instance.life > 0 || Singleton<LifeManager>.Instance.isFreeLife == 1)
        {
            if(GameGlobalData.isChampLeagueLevel)
            {
                if (GameGlobalData.recommed_retry_count >= GameGlobalData.start_item_use_buy_count && Singleton<LifeManager>.Instance.life == 1)
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LIST.StartRecommedItem);

                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LIST.RecommedItem);
                }
                else
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LIST.StartRecommedItem);
                }
            }
            else if (GameGlobalData.NowPlayLevel >= GameGlobalData.start_item_use_level)
            {
                if (GameGlobalData.recommed_retry_count >= GameGlobalData.start_item_use_buy_count && Singleton<LifeManager>.Instance.life == 1)
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LIST.StartRecommedItem);

                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LIST.RecommedItem);
                }
                else
                {
                    POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LIST.StartRecommedItem);
                }
            }
            else
            {
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LIST.StartRecommedItem);
            }
        }
        else
        {
            // Without lives: if IsEarnFreeLifeForFirstZeroLife returns false, the free-life popup
            // follows the start item recommendation; otherwise this fail popup is queued again
            // ahead of the life shop.
            if(Singleton<NetworkManager>.Instance.IsEarnFreeLifeForFirstZeroLife() == false)
            {
                InGameFreeLifePopup.Instance.lifeLocation = 2;
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LIST.StartRecommedItem);
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LIST.InGamFreeLife);
            }
            else
            {
                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LIST.LevelFail);

                GameGlobalData.lifeshopBecauseNoLife = true;
                FacebookManager.Instance.SendAppEventLifeShopTracking((int)FacebookManager.LifeshopTracker.NO_LIFE_RETRY);

                POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_LIST.LifeShop);
            }

            // Sent in both no-life branches.
            FacebookManager.Instance.SendAppEventFirstZeroLife();
        }
    }

    public void Close1()
    {
        if (isTween == true)
            return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose1);
    }

    /// <summary>
    /// Completion of Close1: shared cleanup, then the blocker is released only when no popup is
    /// waiting in POPUP_DEFINE.
    /// </summary>
    public void TweenCompClose1()
    {
        BaseClosePopupCompleted();

        if(POPUP_DEFINE.IsEmpty())
        {
            Singleton<GameManager>.Instance.popUpBlocker.SetActive(false);
        }
    }
}
