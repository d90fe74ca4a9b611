/*
 * Introduces the share feature and measures how long the popup stays open. Awake links the share
 * button's after-sharing callback to Close and fills the localized description. When the show
 * tween ends, a timer coroutine starts, and its elapsed seconds are sent with the close and share
 * events. The close tween's completion stops the timer and resets popup state. LoginButton closes
 * the popup and queues a network popup when offline; otherwise it starts the login.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ShareIntroPopup : PopupSingleton<ShareIntroPopup> {
    public GameObject Switch = null;
    public GameObject Main = null;
    private bool isTween = false;
    
    private Coroutine coroutineTimer = null;
    private float elapsedTime = 0;
    
    [SerializeField] private UIShareButton shareButtonScript = null;
    [SerializeField] private Text txtDesc = null;
    
    protected ShareIntroPopup() { }

    private void Awake() {
        shareButtonScript.SetAfterSharingAction(OnAfterSharingAction);
        
        Singleton<LocaleManager>.Instance.UpdateFont(txtDesc);
        txtDesc.text = Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Share_Function_Introduce");
        Singleton<LocaleManager>.Instance.UpdateLineSpacing(txtDesc, 0.75f);
    }

    /// <summary>
    /// Every sharing result, whatever it is, closes the popup.
    /// </summary>
    private void OnAfterSharingAction(NativeShare.SharingResult result) {
        Debug.LogFormat("호출 결과 : {0}", result);
        Close();
    }
    
    public void ShowPopup() {
        if (isTween) { return; }

        Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-0. Share Introduce Popup Opened");

        GameUtils.ShowPopupBlocker(true);
        isTween = true;
        Switch.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = 77;

        GetComponent<PopupTween>().ShowPopup(TweenComp);
    }
    
    public void TweenComp() {
        Singleton<FacebookManager>.Instance.SendAppEventSharePopup(0);
        
        coroutineTimer = StartCoroutine(Timer());
        isTween = false;
    }

    private IEnumerator Timer() {
        // Reset each time the timer starts, then increased by each frame's delta until the
        // coroutine is stopped. It therefore holds seconds since the show tween ended.
        elapsedTime = 0;
        while (true) {
            yield return null;
            elapsedTime += Time.deltaTime;
        }
    }
    
    public void OnClickClose() {
        Singleton<FacebookManager>.Instance.SendAppEventSharePopup(1, elapsedTime);
        Close();
    }

    public void OnClickShare() {
        // Only the event is sent here. UIShareButton performs the share, and its result closes the
        // popup through OnAfterSharingAction.
        Singleton<FacebookManager>.Instance.SendAppEventSharePopup(2, elapsedTime);
    }

    public void Close() {
        if (isTween) { return; }

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    public void TweenCompClose() {
        isTween = false;
        // Null if the show tween never finished, since only TweenComp starts the timer.
        if (coroutineTimer != null) {
            StopCoroutine(coroutineTimer);
        }
        
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = 0;

        if (POPUP_DEFINE.IsEmpty()) { GameUtils.ShowPopupBlocker(false); }
    }

    public void LoginButton() {
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            // Offline: the popup closes first, then the network popup is added to POPUP_DEFINE.
            Close();
            POPUP_DEFINE.Add(POPUP_DEFINE.DEFINE.NETWORK_STRONG);
            return;
        }

        Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN(GameGlobalData.FBLoginAppEventString);
        Singleton<FacebookManager>.Instance.CallFBLogin();
    }
}
