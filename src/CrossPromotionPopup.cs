/*
 * Shows a cross-promotion popup with an image from CrossPromotionManager, and reports show, close
 * and store-click events to FacebookManager and NetworkManager. isTween blocks ShowPopup and Close
 * while a PopupTween animation runs, and the tween callbacks TweenComp and TweenCompClose clear
 * it. Opening turns on the lobby PopupBlocker and sets POPUP_STATE. Closing resets POPUP_STATE to
 * 0 and turns the blocker off only when POPUP_DEFINE reports it is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrossPromotionPopup : PopupSingleton<CrossPromotionPopup> {
    public GameObject Switch;
    public GameObject Main = null;

    public RawImage MainImage = null;

    bool isTween = false;

    protected CrossPromotionPopup () {
    }

    private void InitPopup () {

        MainImage.texture = Singleton<CrossPromotionManager>.Instance.CM_LageIconIcon;
    }

    public void ShowPopup () {
        // Ignoring repeat calls during the animation keeps a double tap from sending the popup and
        // impression events twice.
        if ( isTween ) {
            return;
        }

        Singleton<FacebookManager>.Instance.SendAppEventCrossPromotionDorteRia (CrossPromotionManager.EventKind.Popup);
        Singleton<NetworkManager>.Instance.SendCrossPromotionImpression ("impression");
        Singleton<Lobby>.Instance.PopupBlocker.SetActive (true);
        InitPopup ();

        isTween = true;

        POPUP_DEFINE.POPUP_STATE = 42;
        Switch.SetActive (true);

        GetComponent<PopupTween> ().ShowPopup (TweenComp);
    }

    public void TweenComp () {
        isTween = false;
    }

    public void Close () {
        if ( isTween ) {
            return;
        }

        Singleton<FacebookManager>.Instance.SendAppEventCrossPromotionDorteRia (CrossPromotionManager.EventKind.Close);
        isTween = true;

        // Switch stays active until TweenCompClose runs, so the close animation remains visible
        // while it plays.
        GetComponent<PopupTween> ().ClosePopup (TweenCompClose);
    }

    public void TweenCompClose () {
        isTween = false;

        Switch.SetActive (false);
        POPUP_DEFINE.POPUP_STATE = 0;
        if ( POPUP_DEFINE.IsEmpty () ) {
            Singleton<Lobby>.Instance.PopupBlocker.SetActive (false);
        }
    }

    /// <summary>
    /// A store click sends both tracking calls before opening the URL, because the app may leave
    /// the foreground; then the popup closes.
    /// </summary>
    public void ClickAppStore()
    {
        Singleton<FacebookManager>.Instance.SendAppEventCrossPromotionDorteRia (CrossPromotionManager.EventKind.Hit);
        Singleton<NetworkManager>.Instance.SendCrossPromotionImpression ("hit");
        Application.OpenURL (Singleton<CrossPromotionManager>.Instance.TargetAppUrl);
        // If a tween is still running, Close returns without closing, even though the hit events
        // and the URL have already gone out.
        Close ();
    }
}
