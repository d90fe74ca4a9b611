/*
 * Shows a sale-completion popup whose UI is created from a prefab at open time. When OK is
 * pressed, it marks the sale reward complete and asks the server for a free premium gacha, then
 * hands off to GachaPopup on success or closes on failure.
 */
using UnityEngine;
using UniRx;

public class EventSaleCompletePopup : PopupSingleton<EventSaleCompletePopup>
{
    [SerializeField] GameObject Switch;
    UIEventSaleCompletePopup ui;
    static readonly string prepabPopup = "EventSaleCompletePopup";

    static int popupID = 84;
    bool isTween = false;

    protected EventSaleCompletePopup() { }

    public void ShowPopup()
    {
        if (isTween)
            return;

        // isTween stays true until the show tween callback clears it, so a second ShowPopup in
        // between returns early.
        isTween = true;

        POPUP_DEFINE.POPUP_STATE = popupID;

        GameUtils.ShowPopupBlocker(true);

        InitPopup();

        Switch.SetActive(true);

        ui.Tween.ShowPopup(() => {
            isTween = false;
        });
    }

    void InitPopup()
    {
        ui = GameUtils.CreateUI<UIEventSaleCompletePopup>(prepabPopup);
        if (ui == null)
        {
            Debug.LogError("[EventSaleCompletePopup] Create popup failed");
            Close();
            return;
        }
        ui.transform.SetParent(Switch.transform);
        ui.transform.localPosition = Vector3.zero;

        // Because of First(), the OK handler runs at most once for each created UI.
        ui.OkButton.OnClickAsObservable().First().Subscribe(_ =>
        {
            Singleton<EventSaleManager>.Instance.RewardComplete();
            FreePremiumGachaForReward();
        });

    }

    public void Close()
    {
        if (isTween)
            return;

        isTween = true;

        ui.Tween.ClosePopup(()=> TweenCompClose());
    }

    void TweenCompClose()
    {
        isTween = false;

        Switch.SetActive(false);

        if (POPUP_DEFINE.IsEmpty())
        {
            GameUtils.ShowPopupBlocker(false);
        }

        POPUP_DEFINE.POPUP_STATE = 0;
    }

    public void FreePremiumGachaForReward()
    {
        Singleton<NetworkManager>.Instance.SetGatchStatus(GachaType.REWARD_FREE_PREMIUM, 0, OnSuccessGacha, OnFailGacha);
    }

    private void OnSuccessGacha()
    {
        // The root is hidden directly here without the close tween, so TweenCompClose and its
        // POPUP_STATE reset do not run on this path.
        Switch.SetActive(false);

        PopupSingleton<GachaPopup>.Instance.ShowPopup();
        PopupSingleton<GachaPopup>.Instance.InitFreePremiumGachaPage();
    }

    private void OnFailGacha()
    {
        Close();
    }
}
