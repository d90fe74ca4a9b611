/*
 * Opens and closes a connection popup through PopupTween animations, and ignores show or close
 * requests while an animation is running. Opening activates the lobby blocker and sets the popup
 * state. When the close animation finishes, it resets that state, hides the blocker if
 * POPUP_DEFINE reports no other popups, and runs a one-shot close callback.
 */
using UnityEngine;
using System;

public class ConnetionPopup : PopupSingleton<ConnetionPopup>
{
    public GameObject Switch;
    public GameObject Main;
    bool isTween = false;

    Action OnCloseCallback = null;

    protected ConnetionPopup() { }

    private void InitPopup()
    {
        
    }

    public void ShowPopup()
    {
        if (isTween == true)
            return;

        Lobby.Instance.PopupBlocker.SetActive(true);
        InitPopup();
        isTween = true;
        POPUP_DEFINE.POPUP_STATE = 4;
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }

    public void ShowPopup(Action OnClose)
    {
        // This is stored before the tween guard, so a call made during an animation still replaces
        // the pending callback even though the popup does not reopen.
        OnCloseCallback = OnClose;
        ShowPopup();
    }

    public void TweenComp()
    {
        isTween = false;
    }

    public void Close()
    {
        if (isTween == true)
            return;
        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;
        // The blocker stays active while other popups remain open.
        if (POPUP_DEFINE.IsEmpty())
            Lobby.Instance.PopupBlocker.SetActive(false);

        if(OnCloseCallback != null)
        {
            OnCloseCallback();
            OnCloseCallback = null;
        }
    }
}
