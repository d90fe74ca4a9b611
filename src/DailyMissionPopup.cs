/*
 * Runs a daily mission popup that shows the current WelrolinFeeling of the shared STMManger as
 * three gauge segments, complete icons, an idle FX and a remaining-time countdown. ShowPopup
 * resets state, InitPopup fills the view and subscribes to time changes, and then the show tween
 * plays. In reward mode, the end of that tween starts a server request. On success, a DoSequencer
 * chain plays the gauge FX, raises the feeling through stm, swaps the idle FX and waits on the
 * reward box. The chain then repeats while stm still needs a reward. isTween keeps show and close
 * from overlapping, and closing unsubscribes, despawns pooled FX and reports setResult back to
 * stm.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DailyMissionPopup : PopupSingleton<DailyMissionPopup>
{
    // Variables
    public GameObject Switch;
    public GameObject Main;
    /// <summary>
    /// Animates the show and close of this popup; Switch is the root that is turned on before the
    /// show and off after the close.
    /// </summary>
    public PopupTween tween;

    [Header("Variables")]
    [SerializeField] private GameObject goCloseBtn;
    [SerializeField] private GameObject goGiftBtn;
    [SerializeField] private Text txtDesc;
    [SerializeField] private Text txtRemainTime;
    [SerializeField] private Transform pivotWelrolinFX;
    [SerializeField] private Animator fxAnimator;
    [SerializeField] private DoSequencer sequencer;

    [Header("Gift1")]
    [SerializeField] private Transform pivotComplete1;
    [SerializeField] private GameObject goComplete1;
    [SerializeField] private GameObject goGage1;

    [Header("Gift2")]
    [SerializeField] private Transform pivotComplete2;
    [SerializeField] private GameObject goComplete2;
    [SerializeField] private GameObject goGage2;

    [Header("Gift3")]
    [SerializeField] private Transform pivotComplete3;
    [SerializeField] private GameObject goComplete3;
    [SerializeField] private GameObject goGage3;

    [Header("Reward")]
    [SerializeField] private GameObject goReward;
    [SerializeField] private Text txtRewardDesc;
    [SerializeField] private GameObject goBtnRewardOpen;
    [SerializeField] private GameObject goBtnRewardContinue;
    [SerializeField] private Animator animatorRewardFX;
    [SerializeField] private List<UIImageTextPair> listRewardImgTxt;

    [Header("정보 팝업")]
    [SerializeField] private GameObject goInfoPopup;

    [Header("로딩")]
    [SerializeField] private Transform trPivotLoadingFX;
    [SerializeField] private GameObject goLoadingBlocker;

    [Header("네트워크 끊김")]
    [SerializeField] private GameObject goConnectionLost;

    /// <summary>
    /// The idle FX for the current feeling. It is despawned and respawned during the gift sequence
    /// and despawned again on close.
    /// </summary>
    private Transform fxWelrolin;
    private Transform fxWelrolinFadeIn;
    private Transform fxMark;
    /// <summary>
    /// The prefix is read from locale in InitPopup. The postfix is rebuilt on every time change,
    /// and UpdateRemainTime joins the two.
    /// </summary>
    private string remainTimePrefix = string.Empty;
    private string remainTimePostfix = string.Empty;
    /// <summary>
    /// True from the start of a show or close tween until its completion callback. ShowPopup and
    /// ClosePopup return early while it is set.
    /// </summary>
    private bool isTween;

    private STMManger stm;

    /// <summary>
    /// Holds the result of the last server reward request. It is reset to false on every show and
    /// passed to stm on close, so a popup opened without a reward reports false.
    /// </summary>
    private bool setResult;
    private bool isReward;
    /// <summary>
    /// Set by ShowLoadingPopup and read by HideLoadingPopup, so the two must be called in pairs.
    /// </summary>
    private Transform fxLoading;

    // Functions
    protected DailyMissionPopup() { }

    // 팝업create
    public void ShowPopup(bool reward)
    {
        if (isTween)
            return;

        isReward = reward;
        setResult = false;

        SetActiveConnectionLostPopup(false);
        goInfoPopup.SetActive(false);
        goLoadingBlocker.SetActive(false);

        // The lobby blocker is turned on here. It is turned off again on close only when
        // POPUP_DEFINE.IsEmpty.
        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);

        POPUP_DEFINE.POPUP_STATE = 93;

        // stm must be assigned before InitPopup, because every update method reads the feeling
        // from it.
        stm = Singleton<MetaContentsManager>.Instance.stmManager;

        InitPopup();

        // isTween is set before the tween starts and cleared in OnShowPopupCompleted.
        isTween = true;
        Switch.SetActive(true);
        tween.ShowPopup(new System.Action(OnShowPopupCompleted));
    }

    public void OnShowPopupCompleted()
    {
        isTween = false;
        // The reward request starts only after the show tween has finished, and only in reward
        // mode.
        if (isReward)
            SetRewardToServer();
    }

    private void SetRewardToServer()
    {
        ShowLoadingPopup();
        Singleton<NetworkManager>.Instance.ReqSetWelrolinHappiness(OnSetWelrolinHappinessResult);
    }

    private void OnSetWelrolinHappinessResult(bool result)
    {
        HideLoadingPopup();
        // On failure, setResult stays false and the connection-lost panel shows; its close button
        // then closes the whole popup.
        setResult = result;
        // 보상지급 성공
        if (result)
        {
            ShowGiftEarned();
        }else{
            SetActiveConnectionLostPopup(true);
        }
    }

    private void InitPopup()
    {
        // In reward mode, close and gift buttons stay hidden until OnGiftEarnedFinished turns them
        // on, so the sequence cannot be left midway.
        SetActiveButtons(!isReward);

        SpawnWelrolinFX();
        UpdateDesc();
        UpdateGage();

        UpdateCompleteIcon();

        remainTimePrefix = Singleton<LocaleManager>.Instance.GetStr("Outgame_Description_Welrolin_DMisson_leftTime");

        // The matching removal is in OnClosePopupCompleted; without it, each reopen would add
        // another handler to the event.
        stm.OnReaminTimeChange += UpdateRemainTime;
        // Called once right away so the text is filled before the first change event arrives.
        UpdateRemainTime(stm.RemainTime);

        // The gauge animator stays hidden until ShowGageFX turns it on.
        fxAnimator.gameObject.SetActive(false);
    }

    private void UpdateDesc()
    {
        Singleton<LocaleManager>.Instance.UpdateFont(txtDesc);

        if (stm.WelrolinFeeling == STMManger.WelrolinStatus.HAPPIEST)
        {
            txtDesc.text = Singleton<LocaleManager>.Instance.GetStr("Outgame_Description_Welrolin_ShortTerm_Mission_Explain_4");
        }
        else
        {
            txtDesc.text = Singleton<LocaleManager>.Instance.GetStr("Outgame_Description_Welrolin_ShortTerm_Mission_Explain_3");
        }
    }

    private void UpdateGage()
    {
        // Each segment turns on once the feeling is above its threshold. UpdateCompleteIcon uses
        // the same three thresholds, so gauges and icons stay in step.
        goGage1.SetActive(stm.WelrolinFeeling > STMManger.WelrolinStatus.SAD);
        goGage2.SetActive(stm.WelrolinFeeling > STMManger.WelrolinStatus.BORING);
        goGage3.SetActive(stm.WelrolinFeeling > STMManger.WelrolinStatus.JOYFUL);
    }

    private void UpdateCompleteIcon()
    {
        goComplete1.SetActive(stm.WelrolinFeeling > STMManger.WelrolinStatus.SAD);
        goComplete2.SetActive(stm.WelrolinFeeling > STMManger.WelrolinStatus.BORING);
        goComplete3.SetActive(stm.WelrolinFeeling > STMManger.WelrolinStatus.JOYFUL);
    }

    private void UpdateRemainTime(int remainSec)
    {
        // A negative value is ignored and the previous text is kept.
        if (remainSec < 0)
            return;

        // 1일 이상이면 n일 표시
        if (remainSec >= GameConstant.ONE_DAY)
        {
            // The value is cut to whole days, so 1.5 days of seconds shows "1 Days".
            remainTimePostfix = string.Format("{0} Days", (int)(remainSec / GameConstant.ONE_DAY));
        }
        // 하루 미만이면 시:분:초 표기
        else
        {
            remainTimePostfix = GameUtils.SecToDHMS(remainSec);
        }

        txtRemainTime.text = string.Format("{0} {1}", remainTimePrefix, remainTimePostfix);
    }

    private void ShowGiftEarned()
    {
        // Clear drops the steps of an earlier pass, because this method runs again for each extra
        // reward.
        sequencer.Clear();

        // 1) 게이지 증가
        sequencer.Add(new DoInstant(() =>
        {
            // This runs before MakeJoceyHappier, so the trigger picks the gauge about to fill; a
            // SAD feeling fires Gage_Reward1.
            ShowGageFX();
            AudioManager.PlayEffect(SoundCommon.WELROLIN_GAGE_CHANGE);
        }));
        sequencer.Add(new DoDelay(0.6f));

        // 2) 조이 감정 증가 , 보상 정보 갱신
        sequencer.Add(new DoInstant(MakeJoceyHappier));

        // 2-1 체크 표시
        sequencer.Add(new DoInstant(SpawnCompleteMark));

        // 3) 게이지 FX 감추기
        sequencer.Add(new DoInstant(HideGageFX));
        sequencer.Add(new DoDelay(0.5f));

        // 4) 조이 FX 교체
        sequencer.Add(new DoInstant(() => {
                // The fade-in FX for the new feeling is spawned before the old idle FX is
                // despawned, so the pivot is never empty.
                ShowFadeInFX();
                AudioManager.PlayEffect(SoundCommon.WELROLIN_FEELING_CHANGE);
            })
        );
        sequencer.Add(new DoInstant(() =>
        {
            DespawnFX(fxWelrolin);
        }));
        sequencer.Add(new DoDelay(1f));

        sequencer.Add(new DoInstant(() =>
        {
            // Spawns the idle FX for the raised feeling and has stageRectOcclusion refresh its own
            // copy.
            SpawnWelrolinFX();
            Singleton<StageManager>.Instance.stageRectOcclusion.InitWelrolinFX();
        }));
        sequencer.Add(new DoInstant(() =>
        {
            DespawnFX(fxWelrolinFadeIn);
        }));

        // 5) 보상 팝업 show
        sequencer.Add(new DoDelay(0.5f));
        // DoWait hands a continuation to ShowRewardPopoup. The sequence resumes only when
        // OnClickRewardContinue invokes it.
        sequencer.Add(new DoWait(ShowRewardPopoup));

        // 마지막) sequencer 끝
        sequencer.StartSequence(OnGiftEarnedFinished);
    }

    private void OnGiftEarnedFinished()
    {
        // 보상을 한 번에 여러개(3개이상) 받을 수 있는 케이스가 있을 수 있음.
        // 만약 > 3개(한번에 3개이상 얻음)이면 잔여 횟수만큼 보상팝업 show
        if (stm.IsNeedToReward())
        {
            // Goes back through the server request and, on success, through ShowGiftEarned, so
            // rewards are handled one per pass.
            SetRewardToServer();
        }
        else
        {
            SetActiveButtons(true);
            // Refreshes the text, which switches to the HAPPIEST wording once that feeling is
            // reached.
            UpdateDesc();
        }
    }

    private void SetActiveButtons(bool bActive)
    {
        goCloseBtn.SetActive(bActive);
        goGiftBtn.SetActive(bActive);
    }

    private void SpawnCompleteMark()
    {
        fxMark = PathologicalGames.PoolManager.Pools["PoolManager_Stage"].Spawn(string.Format("FX_Icon_Complete"));
        // The mark goes under the pivot of the feeling just reached: BORING under 1, JOYFUL under
        // 2, HAPPIEST under 3.
        if (stm.WelrolinFeeling == STMManger.WelrolinStatus.BORING)
        {
            fxMark.SetParent(pivotComplete1);
        }
        else if (stm.WelrolinFeeling == STMManger.WelrolinStatus.JOYFUL)
        {
            fxMark.SetParent(pivotComplete2);
        }
        else if (stm.WelrolinFeeling == STMManger.WelrolinStatus.HAPPIEST)
        {
            fxMark.SetParent(pivotComplete3);
        }

        // Scale and position are reset after reparenting so the pooled instance sits exactly on
        // the pivot.
        fxMark.localScale = Vector3.one;
        fxMark.localPosition = Vector3.zero;
    }

    private void ShowGageFX()
    {
        fxAnimator.gameObject.SetActive(true);
        if(stm.WelrolinFeeling == STMManger.WelrolinStatus.SAD)
        {
            fxAnimator.SetTrigger("Gage_Reward1");
        }
        else if (stm.WelrolinFeeling == STMManger.WelrolinStatus.BORING)
        {
            fxAnimator.SetTrigger("Gage_Reward2");
        }
        else if (stm.WelrolinFeeling == STMManger.WelrolinStatus.JOYFUL)
        {
            fxAnimator.SetTrigger("Gage_Reward3");
        }
    }

    private void HideGageFX()
    {
        // Gauges are recomputed from the raised feeling before the FX that covered them is hidden.
        UpdateGage();
        fxAnimator.gameObject.SetActive(false);
    }

    private void MakeJoceyHappier()
    {
        stm.MakeJoceyHappier();
    }

    private void SpawnWelrolinFX()
    {
        // The idle name counts down as the feeling rises, following the enum's integer values, for
        // example a feeling of 1 gives "FX_Lobby_Welrolin03iDle".
        fxWelrolin = PathologicalGames.PoolManager.Pools["PoolManager_Welrolin"].Spawn(string.Format("FX_Lobby_Welrolin0{0}iDle", 4 - (int)stm.WelrolinFeeling));

        // The FX is moved to the UI FX layer so it draws with the popup. DespawnFX moves it back
        // to the default layer before it returns to the pool.
        fxWelrolin.SetParent(pivotWelrolinFX);
        fxWelrolin.localScale = Vector3.one;
        fxWelrolin.localPosition = Vector3.zero;
        GameUtils.ChangeCanvasLayer(fxWelrolin, GameConstant.LAYER_UI_FX);
    }

    private void ShowFadeInFX()
    {
        // Uses the same 4 minus feeling index as the idle name, without the suffix; a feeling of 2
        // gives "FX_Lobby_Welrolin02".
        string fxPath = string.Format("FX_Lobby_Welrolin0{0}", 4 - (int)stm.WelrolinFeeling);
        fxWelrolinFadeIn = PathologicalGames.PoolManager.Pools["PoolManager_Welrolin"].Spawn(fxPath);
        fxWelrolinFadeIn.SetParent(pivotWelrolinFX);
        fxWelrolinFadeIn.localScale = Vector3.one;
        fxWelrolinFadeIn.localPosition = Vector3.zero;
        GameUtils.ChangeCanvasLayer(fxWelrolinFadeIn, GameConstant.LAYER_UI_FX);

        var animTransform = fxWelrolinFadeIn.GetComponent<Animator>();
        // Plays the Animator state named like the prefab on layer 0, starting 3 seconds into it.
        animTransform.PlayInFixedTime(fxPath, 0, 3f);
    }

    public void ClosePopup()
    {
        if (isTween)
            return;

        isTween = true;
        tween.ClosePopup(new System.Action(OnClosePopupCompleted));
    }

    public void OnClosePopupCompleted()
    {
        isTween = false;
        // The root is hidden only after the close tween has finished.
        Switch.SetActive(false);

        POPUP_DEFINE.POPUP_STATE = 0;

        // Removes the handler that InitPopup added, so a closed popup no longer rewrites the time
        // text.
        stm.OnReaminTimeChange -= UpdateRemainTime;

        DespawnFX(fxWelrolin);

        // fxMark is only spawned in reward mode, so it can be null here; the field is cleared
        // after despawn.
        if (fxMark != null)
        {
            PathologicalGames.PoolManager.Pools["PoolManager_Stage"].Despawn(
                fxMark,
                PathologicalGames.PoolManager.Pools["PoolManager_Stage"].transform
            );
            fxMark = null;
        }

        if (POPUP_DEFINE.IsEmpty())
        {
            GameUtils.ShowPopupBlocker(false);
        }

        // Tells stm whether the last server request in this session succeeded.
        Singleton<MetaContentsManager>.Instance.stmManager.OnGiveRewardResult(setResult);
    }

    private void DespawnFX(Transform fx)
    {
        // The layer is restored first, so a reused pooled instance does not keep the UI FX layer.
        GameUtils.ChangeCanvasLayer(fx, GameConstant.LAYER_DEFAULT);
        PathologicalGames.PoolManager.Pools["PoolManager_Welrolin"].Despawn(
            fx,
            PathologicalGames.PoolManager.Pools["PoolManager_Welrolin"].transform
        );
    }

    private void ShowLoadingPopup()
    {
        // The blocker stops input while the request is pending. The loading FX is scaled by 80
        // under its pivot.
        goLoadingBlocker.SetActive(true);
        fxLoading = PathologicalGames.PoolManager.Pools["NetWorkPool"].Spawn("FX_Loading", trPivotLoadingFX);
        fxLoading.localScale = Vector3.one * 80f;
        fxLoading.localPosition = Vector3.zero;

        // The MeshRenderer may sit on the root or on a child. If neither has one, the sorting
        // layer is left unchanged.
        var mr = fxLoading.GetComponent<MeshRenderer>();
        if (mr == null)
        {
            mr = fxLoading.GetComponentInChildren<MeshRenderer>();
        }

        if (mr != null)
        {
            mr.sortingLayerName = GameConstant.LAYER_UI_FX;
        }
    }

    private void HideLoadingPopup()
    {
        goLoadingBlocker.SetActive(false);
        // Mirrors ShowLoadingPopup by restoring the default sorting layer before the FX goes back
        // to NetWorkPool.
        var mr = fxLoading.GetComponent<MeshRenderer>();
        if (mr == null)
        {
            mr = fxLoading.GetComponentInChildren<MeshRenderer>();
        }

        if (mr != null)
        {
            mr.sortingLayerName = GameConstant.LAYER_DEFAULT;
        }

        PathologicalGames.PoolManager.Pools["NetWorkPool"].Despawn(fxLoading, PathologicalGames.PoolManager.Pools["NetWorkPool"].transform);
    }

    public void OnClickInfo()
    {
        goInfoPopup.SetActive(true);
    }

    public void OnClickInfoClose()
    {
        goInfoPopup.SetActive(false);
    }

    public void OnClickPresent()
    {
        // The entry is added before the close tween runs, so the IsEmpty check in
        // OnClosePopupCompleted already sees it.
        POPUP_DEFINE.Add(1);
        ClosePopup();
    }

    public void OnClickClose()
    {
        ClosePopup();
    }

    private STMRewardInfo rewardInfo = null;
    private System.Action OnRewardPopupClose = null;

    private void ShowRewardPopoup(System.Action OnClose)
    {
        goBtnRewardContinue.SetActive(false);
        goBtnRewardOpen.SetActive(true);

        // Kept until OnClickRewardContinue, which calls it once to let the sequence go on.
        OnRewardPopupClose = OnClose;

        txtRewardDesc.text = Singleton<LocaleManager>.Instance.GetStr("Outgame_Description_Welrolin_ShortTerm_Mission_Get_Box_1");

        Singleton<LocaleManager>.Instance.UpdateFont(txtRewardDesc);

        // The feeling is read after MakeJoceyHappier, so a feeling value of 1 asks for reward step
        // 0.
        int step = (int)stm.WelrolinFeeling - 1;

        rewardInfo = stm.GetRewardInfo(step);

        int i = 0;

        // One slot is filled per reward entry. The shared index i lets the second loop hide every
        // slot after them.
        for (i = 0; i < rewardInfo.rewards.Count; i++)
        {
            listRewardImgTxt[i].gameObject.SetActive(true);
            // Reward id 9 takes its image from PackageItemImage; every other id uses
            // GameUtils.GetItemIcon.
            if (rewardInfo.rewards[i].id == 9)
            {
                listRewardImgTxt[i].Init(
                    Singleton<ImageManager>.Instance.PackageItemImage[8],
                    GameUtils.RewardCountToString(rewardInfo.rewards[i].count)
                );
            }
            else
            {
                listRewardImgTxt[i].Init(
                    GameUtils.GetItemIcon(rewardInfo.rewards[i].id),
                    GameUtils.RewardCountToString(rewardInfo.rewards[i].count)
                );
            }
        }

        for (; i < listRewardImgTxt.Count; i++)
        {
            listRewardImgTxt[i].gameObject.SetActive(false);
        }

        goReward.SetActive(true);
        animatorRewardFX.gameObject.SetActive(true);
        // The trigger name carries the feeling value; a value of 2 gives "DailyGift2".
        animatorRewardFX.SetTrigger(string.Format("DailyGift{0}", (int)stm.WelrolinFeeling));
    }

    public void OnClickRewardOpen()
    {
        // Both buttons stay hidden until the 2.5 second delay shows Continue, so Open cannot be
        // pressed twice.
        goBtnRewardContinue.SetActive(false);
        goBtnRewardOpen.SetActive(false);

        animatorRewardFX.SetTrigger("Open");

        if (rewardInfo != null)
        {
            Singleton<FacebookManager>.Instance.SendAppEventSTMBoxOpen(rewardInfo.step);
        }

        // Items are granted at once, before the open sound and the text change that follow on
        // timers.
        GiveReward();

        StartCoroutine(Delay(0.5f, () => { AudioManager.PlayEffect(SoundCommon.GIFT_BOX_OPEN); }));

        StartCoroutine(Delay(2.5f, () => {
            txtRewardDesc.text = Singleton<LocaleManager>.Instance.GetStr("Outgame_Description_Amazon_Challenges_Congre");
            goBtnRewardContinue.SetActive(true);
        }));
    }

    private void GiveReward()
    {
        if (rewardInfo == null)
            return;

        for (int i = 0; i < rewardInfo.rewards.Count; i++)
        {
            GameUtils.EarnItemByIID(rewardInfo.rewards[i].id, rewardInfo.rewards[i].count);
        }
    }

    private IEnumerator Delay(float sec, System.Action OnFinish)
    {
        // Waits on scaled game time, because WaitForSeconds follows Time.timeScale.
        yield return new WaitForSeconds(sec);

        OnFinish.Invoke();
    }

    public void OnClickRewardContinue()
    {
        animatorRewardFX.gameObject.SetActive(false);
        goReward.SetActive(false);

        // The callback is cleared after use, so a second press does not resume the sequence twice.
        if (OnRewardPopupClose != null)
        {
            OnRewardPopupClose.Invoke();
            OnRewardPopupClose = null;
        }
    }

    private void SetActiveConnectionLostPopup(bool bActive)
    {
        goConnectionLost.SetActive(bActive);
    }

    public void OnClickConnectionLostClose()
    {
        SetActiveConnectionLostPopup(false);
        // Closing after a failed request leaves setResult false, and that value is reported to
        // stm.
        ClosePopup();
    }
}
