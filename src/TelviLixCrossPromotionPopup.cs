/*
 * Shows a cross-promotion popup whose image and store link come from CrossPromotionManager. It
 * sends a FacebookManager app event with code 0 on open, 1 on store click and 2 on close.
 * ShowPopup exits early unless every condition holds, and isTween blocks Close and reopening while
 * the open or close tween runs.
 */
using UnityEngine;

public class TelviLixCrossPromotionPopup : PopupSingleton<TelviLixCrossPromotionPopup>
{
    public GameObject Switch;
    public GameObject Main;
    public UnityEngine.UI.RawImage MainImage;
    bool isTween = false;
    private string url;

    protected TelviLixCrossPromotionPopup() { }

    private void InitPopup()
    {
        MainImage.texture = Singleton<CrossPromotionManager>.Instance.texStudioCrossPromotionImage;
    }

    public void ShowPopup()
    {
        if (isTween)
        {
            return;
        }

        // Skipped with no message unless the promotion is enabled, the image and URL are non-null,
        // NetworkManager and userInfo exist, and game_level is at least the configured level. An
        // empty URL string still passes.
        if (!Singleton<CrossPromotionManager>.Instance.telviLixCrossPromotion.enabled)
            return;

        if (Singleton<CrossPromotionManager>.Instance.texStudioCrossPromotionImage == null)
            return;

        if (Singleton<CrossPromotionManager>.Instance.GetStudioPromotionURL() == null)
            return;

        if (Singleton<NetworkManager>.Instance == null)
            return;

        if (Singleton<NetworkManager>.Instance.userInfo == null)
            return;

        if (Singleton<NetworkManager>.Instance.userInfo.game_level < Singleton<CrossPromotionManager>.Instance.telviLixCrossPromotion.level)
            return;

        Singleton<FacebookManager>.Instance.SendAppEventCrossPromotionToyParty(0);
        GameUtils.ShowPopupBlocker(true);
        InitPopup();
        isTween = true;
        POPUP_DEFINE.POPUP_STATE = (int)POPUP_DEFINE.eState.CROSS_PROMOTION_TOYPARTY;

        Switch.SetActive(true);

        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    public void TweenComp()
    {
        isTween = false;
    }

    public void Close()
    {
        if (isTween)
        {
            return;
        }

        Singleton<FacebookManager>.Instance.SendAppEventCrossPromotionToyParty(2);

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = (int)POPUP_DEFINE.eState.NONE;
        if (POPUP_DEFINE.IsEmpty())
        {
            GameUtils.ShowPopupBlocker(false);
        }
    }

    public void ClickAppStore()
    {
        // Has no isTween check. When offline, ERROR_NETWORK is added and Close is called, which
        // does nothing while a tween runs. When online, the store URL opens and the popup stays
        // open.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            POPUP_DEFINE.Add((int)POPUP_DEFINE.eState.ERROR_NETWORK);
            Close();
            return;
        }
        else
        {
            Singleton<FacebookManager>.Instance.SendAppEventCrossPromotionToyParty(1);
            Application.OpenURL(Singleton<CrossPromotionManager>.Instance.GetStudioPromotionURL());
        }
    }
}
