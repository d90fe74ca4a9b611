/*
 * Shows a share prompt after certain game outcomes and lets the player close it or share a bundled
 * picture through the native share sheet. The image and message are picked by ShareType. ShowPopup
 * logs an analytics event, registers the popup state, fills the UI and plays the open tween. When
 * that tween finishes, a timer starts counting how long the popup stays open, and that time is
 * reported with the close or share event. Both exit paths end in Close, whose tween callback stops
 * the timer, resets the popup state and runs the caller's callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SuccessSharePopup : PopupSingleton<SuccessSharePopup>
{
    [SerializeField] private UIShareSuccessPopup ui;
    [SerializeField] private PopupTween tween;

    /// <summary>
    /// True while the open or close tween plays; ShowPopup and Close return early while it is set,
    /// so requests made mid-animation are dropped.
    /// </summary>
    private bool isTween = false;

    public enum ShareType
    {
        NONE = -1,
        CONTINUOUS_SUCCESS = 0,
        CONTINUOUS_FAIL,
        NO_MORE_MOVE
    }

    private System.Action OnClosePopup;
    /// <summary>
    /// Both arrays are indexed by (int)ShareType, so their order must match CONTINUOUS_SUCCESS,
    /// CONTINUOUS_FAIL and NO_MORE_MOVE (0, 1, 2).
    /// </summary>
    private static string[] imgNames = new string[] { "img_ShareSuccess_1", "img_ShareSuccess_2", "img_ShareSuccess_3" };
    private static string[] keyValues = new string[] 
    { 
        "Popup_Description_Hardware_Share_Message_Successive_Success", 
        "Popup_Description_Hardware_Share_Message_Success_After_Failure",
        "Popup_Description_Hardware_Share_Message_Success_Last_Move"
    };

    protected SuccessSharePopup()
    {
    }

    public void ShowPopup( ShareType type, int achiveCount, System.Action OnClosePopupHandler )
    {
        if (isTween)
        {
            return;
        }

        // NONE is -1 and would index outside imgNames and keyValues, so it is logged and treated
        // as CONTINUOUS_SUCCESS.
        if ( type == ShareType.NONE )
        {
            Debug.LogError("Unknown Share type...");
            type = ShareType.CONTINUOUS_SUCCESS;
        }

        switch (type)
        {
            case ShareType.CONTINUOUS_SUCCESS:
                { Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-7. Successive Success Popup Opened"); break; }
            case ShareType.CONTINUOUS_FAIL:
                { Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-8. Continuous Failure Popup Opened"); break; }
            case ShareType.NO_MORE_MOVE:
                { Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-9. Move Zero Success Popup Opened"); break; }
        }

        // Replaces any earlier handler, so only the latest caller's callback runs on close.
        OnClosePopup = OnClosePopupHandler;
        
        GameUtils.ShowPopupBlocker( true );
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_TYPE.SHARE_SUCCESS_POPUP;

        InitPopup( type, achiveCount );

        this.isTween = true;
        this.gameObject.SetActive( true );
        tween.ShowPopup( OnShowPopupTweenCompleted );
    }

    public void OnShowPopupTweenCompleted()
    {
        this.isTween = false;

        Singleton<FacebookManager>.Instance.SendAppEventSharePopup(FacebookManager.SharePopupResult.OPEN, 0f);
        // The handle is kept so OnClosePopupTweenCompleted can stop this endless loop.
        coroutineTimer = StartCoroutine(Timer());
    }

    private Coroutine coroutineTimer;
    private float elapsedTime;
    /// <summary>
    /// Adds each frame's time until stopped; elapsedTime is reset only here, so it measures seconds
    /// since the open tween finished, e.g. three frames of 0.016 s give 0.048.
    /// </summary>
    private IEnumerator Timer()
    {
        elapsedTime = 0f;
        while (true)
        {
            yield return null;
            elapsedTime += Time.deltaTime;
        }
    }

    private void InitPopup( ShareType type, int achiveCount )
    {
        StartCoroutine( ImageLoad( type ) );
        // The localized text is used as a format string, with achiveCount filling its placeholder.
        ui.SetDesc( string.Format( Singleton<LocaleManager>.Instance.GetStr( keyValues[ (int)type] ), achiveCount) );

        // Listeners are cleared first so reopening the popup does not stack duplicate handlers.
        ui.CloseButton.onClick.RemoveAllListeners();
        ui.CloseButton.onClick.AddListener( OnCloseClick );

        ui.ShareButton.onClick.RemoveAllListeners();
        ui.ShareButton.onClick.AddListener( OnShareClick );
    }

    private IEnumerator ImageLoad( ShareType type )
    {
        ResourceRequest resource = Resources.LoadAsync<Texture2D>( "Images/HWShare/" + imgNames[ (int)type ] );

        while ( !resource.isDone )
        {
            yield return null;
        }

        ui.SetImage( resource.asset as Texture2D );
    }

    private void OnCloseClick()
    {
        Singleton<FacebookManager>.Instance.SendAppEventSharePopup(FacebookManager.SharePopupResult.CLOSE_BUTTON, elapsedTime);
        Singleton<FacebookManager>.Instance.HardwareShareAppEvent("3. Close Button Click");
        Close();
    }

    private void OnShareClick()
    {
        // Offline, the internet-check popup is queued and the share is reported as NetworkFail,
        // which closes this popup.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            POPUP_DEFINE.Add(POPUP_DEFINE.POPUP_TYPE.INTERNET_CHECK_POPUP);
            OnShareCompleted(NativeShare.SharingResult.NetworkFail);
        }
        else
        {
            Singleton<FacebookManager>.Instance.SendAppEventSharePopup(FacebookManager.SharePopupResult.SHARE_BUTTON, elapsedTime);
            Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, true);
            StartCoroutine(loadImageAndShare());
        }        
    }

    /// <summary>
    /// Reads ShareImage1.jpg from the app package's assets through a jar:file URL, the form Android
    /// uses for files packed inside the APK.
    /// </summary>
    private IEnumerator loadImageAndShare()
    {
        string path = string.Empty;
        path = "jar:file://" + Application.dataPath + "!/assets";

        string fullPath = System.IO.Path.Combine(path, "ShareImage1.jpg");

        Debug.Log(">>> fullPath : " + fullPath);

        using (WWW www = new WWW(fullPath))
        {
            yield return null;

            while (!www.isDone)
            {
                yield return null;
            }
            // A load error or missing texture reports ImageLoadError, which hides the loading
            // animation but leaves the popup open.
            if (www.error != null)
            {
                OnShareCompleted(NativeShare.SharingResult.ImageLoadError);
                yield break;
            }

            if (www.texture == null)
            {
                OnShareCompleted(NativeShare.SharingResult.ImageLoadError);
                yield break;
            }

            Singleton<FacebookManager>.Instance.HardwareShareAppEvent("1. Share Button Click");
            Singleton<NativeShareManager>.Instance.ShareTexture(OnShareCompleted, www.texture, "Common_Title_Share_Function_Normal_01", "Common_Description_Share_Function_Normal_01");
        }
    }   

    /// <summary>
    /// Always hides the loading animation first; Delegate, Success and NetworkFail close the popup,
    /// and any other result leaves it open with both buttons still active.
    /// </summary>
    private void OnShareCompleted( NativeShare.SharingResult result )
    {
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, false);

        Debug.LogFormat("호출 결과 : {0}", result);

        if ( result == NativeShare.SharingResult.Delegate || result == NativeShare.SharingResult.Success )
        {
            Singleton<FacebookManager>.Instance.HardwareShareAppEvent("4. Share Completed");
            Debug.Log("공유 성공");
            Close();
        }
        else if( result == NativeShare.SharingResult.NetworkFail )
        {
            Debug.Log("네트워크 연결 실패 ");
            Close();
        }
    }

    public void Close()
    {
        if (isTween)
        {
            return;
        }

        isTween = true;
        tween.ClosePopup( OnClosePopupTweenCompleted );
    }

    /// <summary>
    /// State is reset before the close callback runs, so a callback that opens another popup keeps
    /// its state; the blocker is hidden only when POPUP_DEFINE reports nothing else pending.
    /// </summary>
    public void OnClosePopupTweenCompleted()
    {
        this.isTween = false;

		if (coroutineTimer != null) StopCoroutine(coroutineTimer);

        this.gameObject.SetActive( false );

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_TYPE.NONE;

        if( POPUP_DEFINE.IsEmpty() )
        {
            GameUtils.ShowPopupBlocker( false );
        }

        if( OnClosePopup != null ) 
        { 
            OnClosePopup(); 
        }
    }
}
