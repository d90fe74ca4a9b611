/*
 * Shows a popup with one reward claim button. ShowPopup subscribes to the button's first click and
 * tweens the popup in. Claiming sends the reward request and plays the coin effect. After
 * closeDelay seconds it adds the coins to the local user info and closes. The isTween flag blocks
 * overlapping opens, closes and claims.
 */
using System;
using UniRx;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MothersDayWelcomePopup : PopupSingleton<MothersDayWelcomePopup>
{
    [SerializeField]
    GameObject Switch;

    [SerializeField]
    PopupTween tween;

    [SerializeField]
    UIWelcomebackPopup ui;

    bool isTween;

    [SerializeField]
    float closeDelay = 2f;

    protected MothersDayWelcomePopup() { }

    public void ShowPopup()
    {
        if (isTween == true)
            return;
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.MOTHERS_DAY_WELCOME_POPUP;
        InitPopup();

        Switch.SetActive(true);
        GameUtils.ShowPopupBlocker(true);

        isTween = true;
        tween.ShowPopup(OnShowTweenCompleted);
    }

    void InitPopup()
    {
        // First limits this subscription to one click, and ShowPopup makes a new one each time the
        // popup opens.
        ui.BtnClaim.OnClickAsObservable().First().Subscribe(_ =>
        {
            OnClickClaim();
        });
    }

    void OnClickClaim()
    {
        // Ignored while the show tween is still running or a claim is already under way.
        if (isTween == true)
            return;

        isTween = true;

        Singleton<NetworkManager>.Instance.ReqSetWelcomebackReward().Subscribe(a =>
        {
            Debug.Log(a);
        });

        Singleton<GoodsEarnManager>.Instance.ShowEarnEffect(
            this.transform,
            Goods.Type.COIN,
            Singleton<NetworkManager>.Instance.welcomeback.reward_1_num,
            1,
            ui.RewardPosition,
            Singleton<Lobby>.Instance.CoinPos.position,
            0.1f,
            Singleton<LocalDataManager>.Instance.var.EarnAroundTime,
            Singleton<LocalDataManager>.Instance.var.EarnMoveToTime);

        Observable.Timer(TimeSpan.FromSeconds(closeDelay)).Subscribe(_ =>
        {
            // Coins are added locally only after the delay, alongside the earn effect, not when
            // the request replies.
            Singleton<NetworkManager>.Instance.userInfo.coin += Singleton<NetworkManager>.Instance.welcomeback.reward_1_num;
            // The flag is reset before Close, since Close returns at once while it is set.
            isTween = false;
            Close();
        });
    }

    private void OnShowTweenCompleted()
    {
        isTween = false;
    }

    public void Close()
    {
        if (isTween == true)
            return;
        isTween = true;
        tween.ClosePopup(OnCloseTweenCompleted);
    }

    private void OnCloseTweenCompleted()
    {
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.NONE;
        isTween = false;
        Switch.SetActive(false);

        // The blocker is hidden only when no other popup is queued in POPUP_DEFINE.
        if (POPUP_DEFINE.IsEmpty() == true)
        {
            GameUtils.ShowPopupBlocker(false);
        }
    }
}
