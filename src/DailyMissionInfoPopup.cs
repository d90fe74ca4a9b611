/*
 * Builds the popup from STMManger's WelrolinFeeling on each show: a pooled character effect, gift
 * icons, description, emotion text and a live remaining-time label. ShowPopup stores an optional
 * close callback, and InitPopup spawns the effect and subscribes UpdateRemainTime.
 * OnClosePopupCompleted undoes both steps (it unsubscribes, restores the effect's canvas layer and
 * despawns the effect to its pool) and then runs the callback once. isTween blocks show and close
 * while PopupTween animates. The blocker is not turned on here, but on close it is turned off
 * through GameUtils when POPUP_DEFINE is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

/// <summary>
/// Daily-mission status popup. Its gifts, text and character effect all depend on WelrolinFeeling.
/// </summary>
public class DailyMissionInfoPopup : PopupSingleton<DailyMissionInfoPopup> {
    public GameObject Switch;
    public GameObject Main;
    public PopupTween tween;

    [Header("Variables")]
    [SerializeField] GameObject goGift1;
    [SerializeField] GameObject goGift2;
    [SerializeField] GameObject goGift3;
    [SerializeField] Transform pivotWelrolinFX;
    [SerializeField] Text txtDesc;
    [SerializeField] Text txtRemainTime;
    [SerializeField] Text txtEmotion;

    private Transform fxWelrolin;
    private bool isTween;

    public bool isFirstInform;
    private System.Action OnPopupClosedHandler;
    private STMManger stm;
    private STMManger.WelrolinStatus welrolinStatus;
    private readonly string KEY_DESC_FIRST = "Outgame_Description_Welrolin_ShortTerm_Mission_Explain_1";
    private readonly string KEY_DESC = "Outgame_Description_Welrolin_ShortTerm_Mission_Explain_2";
    private readonly string[] KEY_STATUS = new string[]
    {
        "Outgame_Description_Welrolin_ShortTerm_Mission_Status_1",
        "Outgame_Description_Welrolin_ShortTerm_Mission_Status_2",
        "Outgame_Description_Welrolin_ShortTerm_Mission_Status_3"
    };

    /// <summary>
    /// The prefix is fetched once per show in SetInfo, while the postfix is rebuilt on every
    /// remaining-time change.
    /// </summary>
    private string remainTimePrefix = String.Empty;
    private string remainTimePostfix = string.Empty;

    private List<Canvas> listLayerChangedCanvases = new List<Canvas>();

    protected DailyMissionInfoPopup() { }

    public void ShowPopup(System.Action OnClosed = null)
    {
        if (isTween)
            return;

        stm = Singleton<MetaContentsManager>.Instance.stmManager;

        OnPopupClosedHandler = OnClosed;

        POPUP_DEFINE.POPUP_STATE = 92;
        InitPopup();
        isTween = true;

        Switch.SetActive(true);
        tween.ShowPopup(OnShowPopupCompleted);
    }

    private void InitPopup()
    {
        welrolinStatus = Singleton<MetaContentsManager>.Instance.stmManager.WelrolinFeeling;

        Singleton<LocaleManager>.Instance.UpdateFont(txtEmotion);
        Singleton<LocaleManager>.Instance.UpdateLineSpacing(txtEmotion, 0.5f, 1f);

        // The effect name counts down from the status value: status 1 spawns
        // FX_Lobby_Welrolin03iDle, and status 3 spawns FX_Lobby_Welrolin01iDle.
        fxWelrolin = PoolManager.Pools["PoolManager_Welrolin"].Spawn(string.Format("FX_Lobby_Welrolin0{0}iDle", 4 - (int)welrolinStatus));
        fxWelrolin.SetParent(pivotWelrolinFX);
        fxWelrolin.localScale = Vector3.one;
        fxWelrolin.localPosition = Vector3.zero;

        listLayerChangedCanvases.Clear();

        SetInfo();

        // The layer is changed after SetInfo and set back to LAYER_DEFAULT on close, before the
        // effect returns to the pool.
        GameUtils.ChangeCanvasLayer(fxWelrolin, GameConstant.LAYER_UI_FX);
    }

    private void SetInfo()
    {
        if (isFirstInform)
        {
            // isFirstInform picks the intro description. Both keys fill {0} with the status text
            // indexed by the enum value, so the status must fall within the three KEY_STATUS
            // entries.
            txtDesc.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(KEY_DESC_FIRST), Singleton<LocaleManager>.Instance.GetStr(KEY_STATUS[(int)welrolinStatus]));
        }
        else
        {
            txtDesc.text = string.Format(Singleton<LocaleManager>.Instance.GetStr(KEY_DESC), Singleton<LocaleManager>.Instance.GetStr(KEY_STATUS[(int)welrolinStatus]));
        }
        Singleton<LocaleManager>.Instance.UpdateFont(txtDesc);

        // Gift 1 shows only for ANGRY. Gifts 2 and 3 show for any status whose enum value is at or
        // below HAPPY and LOVE, respectively.
        goGift1.SetActive(welrolinStatus == STMManger.WelrolinStatus.ANGRY);
        goGift2.SetActive(welrolinStatus <= STMManger.WelrolinStatus.HAPPY);
        goGift3.SetActive(welrolinStatus <= STMManger.WelrolinStatus.LOVE);

        remainTimePrefix = Singleton<LocaleManager>.Instance.GetStr("Outgame_Description_Welrolin_DMisson_leftTime");

        // The handler is subscribed on every show and removed in OnClosePopupCompleted. The
        // immediate call fills in the label before the first change arrives.
        stm.OnReaminTimeChange += UpdateRemainTime;
        UpdateRemainTime(stm.RemainTime);
        UpdateEmotionText();
    }

    private void UpdateEmotionText()
    {
        Singleton<LocaleManager>.Instance.SetString(txtEmotion, GameUtils.GetWelrolinFeelingDescKey((int)welrolinStatus));
    }

    private void UpdateRemainTime(int remainSec)
    {
        // A negative count leaves the previous text. At one day or more, only whole days are
        // shown, so two and a half days reads 2 Days; below one day, SecToDHMS formats the time.
        if (remainSec >= 0)
        {
            if (remainSec >= GameConstant.ONE_DAY)
            {
                remainTimePostfix = string.Format("{0} Days", remainSec / GameConstant.ONE_DAY);
            }
            else
            {
                remainTimePostfix = GameUtils.SecToDHMS(remainSec);
            }

            txtRemainTime.text = string.Format("{0} {1}", remainTimePrefix, remainTimePostfix);
        }
    }

    public void OnShowPopupCompleted()
    {
        isTween = false;
    }

    public void ClosePopup()
    {
        if (isTween)
            return;

        isTween = true;

        tween.ClosePopup(OnClosePopupCompleted);
    }

    public void OnClosePopupCompleted()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;

        stm.OnReaminTimeChange -= UpdateRemainTime;

        for (int i = 0; i < listLayerChangedCanvases.Count; i++)
        {
            listLayerChangedCanvases[i].sortingLayerName = GameConstant.LAYER_DEFAULT;
        }
        listLayerChangedCanvases.Clear();

        GameUtils.ChangeCanvasLayer(fxWelrolin, GameConstant.LAYER_DEFAULT);
        // The effect is despawned under the pool's own transform, so it no longer sits under
        // pivotWelrolinFX.
        PoolManager.Pools["PoolManager_Welrolin"].Despawn(fxWelrolin, PoolManager.Pools["PoolManager_Welrolin"].transform);

        if (POPUP_DEFINE.IsEmpty())
            GameUtils.ShowPopupBlocker(false);

        // The callback runs at most once per show, and passing null to ShowPopup skips it.
        if (OnPopupClosedHandler != null)
        {
            OnPopupClosedHandler();
            OnPopupClosedHandler = null;
        }
    }
}
