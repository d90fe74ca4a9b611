/*
 * Shows and hides its Switch object through PopupTween, with isTween making show and close calls
 * do nothing while a tween runs. Unlike the other popups it never sets POPUP_STATE.
 */
using UnityEngine;
using UnityEngine.UI;

public class SendMovePopup : PopupSingleton<SendMovePopup> {
    public GameObject Switch = null;
    public GameObject Main = null;
    private bool isTween = false;
    
    protected SendMovePopup() { }

    private void InitPopup () {

    }

    public void ShowPopup() {
        if (isTween) { return; }

        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);

        InitPopup();

        isTween = true;
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    public void TweenComp() {
        isTween = false;
    }

    public void Close() {
        if (isTween) { return; }

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    public void TweenCompClose() {
        isTween = false;
        Switch.SetActive(false);
        // The lobby blocker is hidden only when POPUP_DEFINE reports empty.
        if (POPUP_DEFINE.IsEmpty()) { Singleton<Lobby>.Instance.PopupBlocker.SetActive(false); }
    }
}
