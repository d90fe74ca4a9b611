/*
 * Shows the in-game message box. ShowPopup resets the GDPR notice, then, depending on login and
 * friend-permission state, shows a guest login prompt or a permission prompt, or fetches messages.
 * A fetch fills a scroll list that instantiates at most 20 items and rebinds them by index through
 * GetReplaceObject. Callback removes one message with a slide-out and rebuilds the list, closing
 * when none remain. isTween is set while the open or close tween plays and blocks ShowPopup and
 * Close.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using Dorteria.UnityEngine.UI.Ext;
using UnityEngine.UI;
using System;
using UniRx;
using UniRx.Triggers;

public class InGameMessagePopup : PopupSingleton<InGameMessagePopup>, IEventDynamicScrollRect
{
    public GameObject Switch;
    public GameObject Main;
    bool isTween;

	public GameObject PrefabItemsMessages;
	public DynamicScrollRectVertical dynamicScrollRect;
	public Button buttonInvite;

	public Toggle toggleCheckAll;
	public float ItemHeightSize;
	public float ItemHeightSpacing;
	public GameObject NoMessageText;

    public List<GameObject> listObj = new List<GameObject>();

    public GameObject GuestLoginObject;
    public Button fbButton;

    

    [Header("FB Permission")]
    public GameObject goPermission;

    [SerializeField]
    UIShareButton shareButtonScript;

    [Header("GDPR")]
    [SerializeField]
    GameObject goTopGDPRNotice;
    [SerializeField]
    Button btnReadMore;
    [SerializeField]
    GameObject goGDPRInfo;

    [SerializeField]
    Button btnPolicyLink;
    [SerializeField]
    Button btnGDPRClose;

    /// <summary>
    /// Holds every button subscription made by InitGDPR; Clear disposes them at the next opening so
    /// handlers don't pile up.
    /// </summary>
    CompositeDisposable gdprDisposables = new CompositeDisposable();

    [Header("TEST")]
    [SerializeField]
    GameObject goTestRoot;
    [SerializeField]
    Button btnDelete;
    [SerializeField]
    Text txtStatus;

    /// <summary>
    /// Event names sent when the GDPR notice opens, when its link is clicked and when it closes.
    /// </summary>
    static readonly string APPEVT_POPUP_OPEN = "Privacy Policy Update Popup Opened";
    static readonly string APPEVT_POPUP_URL_LINK = "Privacy Policy Update Popup URL Clicked";
    static readonly string APPEVT_POPUP_CLOSE = "Privacy Policy Update Popup URL Closed";

    /// <summary>
    /// Any sharing result, success or not, closes the popup.
    /// </summary>
    private void Awake()
    {
        shareButtonScript.SetAfterSharingAction(OnAfterSharingAction);
    }

    private void OnAfterSharingAction(NativeShare.SharingResult result)
    {
        Debug.LogFormat("호출 결과 : {0}", result);
        Close();
    }

    void InitPopup()
	{
        InitGDPR();
        // The login button is usable only when the age check reports over 13.
        fbButton.interactable = Singleton<CoppaGDPRChecker>.Instance.IsOver13;
    }

    /// <summary>
    /// Creates at most 20 item objects however long messageList is, and gives the scroll rect the
    /// full count; with 45 messages, 20 objects serve indices 0 to 44 through GetReplaceObject.
    /// </summary>
    void LoadMessageList()
    {
        dynamicScrollRect.RemoveAllListObjects();

        listObj.Clear();
        for (int i = 0; i < Mathf.Min(20, NetworkManager.Instance.messageList.Count); i++)
        {
            GameObject go = Instantiate(PrefabItemsMessages);
            go.transform.SetParent(dynamicScrollRect.content.transform, false);
            go.GetComponent<MessageItem>().SetItem(NetworkManager.Instance.messageList[i]);

            listObj.Add(go);
        }

        dynamicScrollRect.Init(this, 0, listObj, 0, NetworkManager.Instance.messageList.Count, ItemHeightSize, ItemHeightSpacing, 1, 0f, 0f, ItemHeightSize, false);
    }

    /// <summary>
    /// Called by the scroll rect to reuse an object for another row; index must lie within
    /// messageList.
    /// </summary>
    public GameObject GetReplaceObject(GameObject replaceObj, int index)
    {
        MessageItem item = replaceObj.GetComponent<MessageItem>();
        item.SetItem(NetworkManager.Instance.messageList[index]);

        return replaceObj;
    }

    public void ShowPopup()
    {

        if (isTween)
            return;

        GameManager.Instance.popUpBlocker.SetActive(true);

        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.INGAME_MESSAGE;

        InitPopup();
        // isTween stays set until PopupTween calls TweenComp, so a Close during the opening tween
        // is ignored.
        isTween = true;
        Switch.SetActive(true);

        GetComponent<PopupTween>().ShowPopup(TweenComp);

        NoMessageText.SetActive(false);

        // Guests get the login prompt, logged-in users without friend permission get the
        // permission prompt, and only with permission is the list fetched.
        if (!FacebookManager.Instance.isFBLogin)
        {
			GuestLoginObject.SetActive (true);
            goPermission.SetActive(false);
            FacebookManager.Instance.SendAppEventFBLOGIN("Message_Box", 0);
           
        }
        else
        {
            GuestLoginObject.SetActive(false);
            if (FacebookManager.Instance.Permission_User_Friends)
            {
                GameGlobalData.isShowMesaage = true;
                GetMessageFromServer();
            }
            else
            {
                goPermission.SetActive(true);
            }
        }
    }

    public void TweenComp()
    {
        isTween = false;
    }

    public void Close()
    {
        if (isTween)
            return;

        isTween = true;
        GetComponent<PopupTween>().ClosePopup(TweenCompClose);
    }

    public void TweenCompClose()
    {
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.LOBBY;
        // The blocker comes down only if no other popup state is queued.
        if( POPUP_DEFINE.IsEmpty() == true)
            GameManager.Instance.popUpBlocker.SetActive(false);
    }

    public void Callback(MessageItem msg)
    {
        // Slides the tapped item to x -1000 over 0.5 seconds; only after that does it drop the
        // message and rebuild every object from the start of the list.
        listObj.Find((GameObject Item) => Item.GetComponent<MessageItem>() == msg).transform.DOLocalMoveX(-1000, 0.5f).OnComplete(() => { 
			NetworkManager.Instance.messageList.Remove(msg.message);

            dynamicScrollRect.RemoveAllListObjects();

            listObj.Clear();
            // Emptying the list closes the popup instead of leaving an empty scroll rect.
            if (NetworkManager.Instance.messageList.Count <= 0)
            {
                Close();
                return;
            }

            for (int i = 0; i < Mathf.Min(20, NetworkManager.Instance.messageList.Count); i++)
            {
                GameObject go = Instantiate(PrefabItemsMessages);
                go.transform.SetParent(dynamicScrollRect.content.transform, false);
                go.GetComponent<MessageItem>().SetItem(NetworkManager.Instance.messageList[i]);

                listObj.Add(go);
            }

            dynamicScrollRect.Init(this, 0, listObj, 0, NetworkManager.Instance.messageList.Count, ItemHeightSize, ItemHeightSpacing, 1, 0f, 0f, ItemHeightSize, false);

        });
    }

    public void ShowAlertMessage()
    {
        Close();
        POPUP_DEFINE.Add(POPUP_DEFINE.INGAME_MESSAGE);
        POPUP_DEFINE.Add(23);
    }

    public void FBLoginButton()
    {
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        // When offline, the popup closes and queues its own state plus entry 4 instead of trying
        // to log in.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close();
            POPUP_DEFINE.Add(POPUP_DEFINE.INGAME_MESSAGE);
            POPUP_DEFINE.Add(4);
        }
        else
        {
            FacebookManager.Instance.SendAppEventFBLOGIN("Message_Box", 1);
            FacebookManager.Instance.CallFBLogin(null);
        }
    }

    void GetMessageFromServer()
    {
        goPermission.SetActive(false);
        // The loading animation stays on until the server callback, which sets NoMessageText by
        // count and then builds the list, even when it is empty.
        NetworkManager.Instance.ShowLoadingAnimation(true);
        NetworkManager.Instance.GetMessageList(this.gameObject, (GameObject caller) => {
            NetworkManager.Instance.ShowLoadingAnimation(false);
            if (NetworkManager.Instance.messageList.Count > 0)
            {
                NoMessageText.SetActive(false);
            }
            else
            {
                NoMessageText.SetActive(true);
            }
            LoadMessageList();
        });
    }
    
    public void OnPermissionOkClick()
    {
        // Fetches only when the permission request reports it was granted; a refusal leaves the
        // permission prompt showing.
        FacebookManager.Instance.FBLogInWithFriendsPermissions("MessagePopup")
            .Subscribe(earned =>
            {
                if (earned)
                {
                    GetMessageFromServer();
                }
            });
    }    

    /// <summary>
    /// Runs on every opening. The notice shows only in COPPA-target countries where acceptance is
    /// not yet stored.
    /// </summary>
    private void InitGDPR()
    {
        gdprDisposables.Clear();
        this.goTestRoot.SetActive(Version_TP.Instance.isDevVersion);
        if (Version_TP.Instance.isDevVersion)
        {
            TEST_UpdateStatus();
            // InitGDPR runs on every ShowPopup; the subscriptions of the last opening are
            // disposed first, so each button has one.
            this.btnDelete.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    TEST_RemoveAcceptedPPKey();
                    TEST_UpdateStatus();
                }).AddTo(gdprDisposables);
        }

        if (IsAcceptedGDPR() || !Singleton<CoppaGDPRChecker>.Instance.IsCoppaTargetCountry())
        {
            SetActiveGDPRTopNotice(false);
            SetActiveGDPRInfo(false);
        }
        else
        {
            // Only the top notice shows at first; Read More swaps it for the info panel.
            SetActiveGDPRTopNotice(true);
            SetActiveGDPRInfo(false);

            // First() limits this subscription to a single click.
            this.btnReadMore.OnClickAsObservable()
                .First()
                .Subscribe(_ =>
                {
                    SetActiveGDPRTopNotice(false);
                    SetActiveGDPRInfo(true);
                    // Acceptance is saved locally even offline, but the server upload is then
                    // skipped and not retried here.
                    SaveAceptedPP();
                    TEST_UpdateStatus();

                    if (Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        NetworkManager.Instance.UploadGDPRStatus(Dorteria.GDPR.GDPR_STATUS.ACCEPTED);
                    }

                    FacebookManager.Instance.SendAppEventPolicyUpdate(APPEVT_POPUP_OPEN);
                }).AddTo(gdprDisposables);
            // With no First() here, each click opens the policy link again.
            this.btnPolicyLink.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    UnityEngine.Application.OpenURL(GameConstant.urlPolicy);
                    FacebookManager.Instance.SendAppEventPolicyUpdate(APPEVT_POPUP_URL_LINK);
                }).AddTo(gdprDisposables);
            this.btnGDPRClose.OnClickAsObservable()
                .First()
                .Subscribe(_ =>
                {
                    FacebookManager.Instance.SendAppEventPolicyUpdate(APPEVT_POPUP_CLOSE);
                    SetActiveGDPRInfo(false);
                }).AddTo(gdprDisposables);
        }
    }

    public void SetActiveGDPRTopNotice(bool bActive)
    {
        goTopGDPRNotice.SetActive(bActive);
    }

    public void SetActiveGDPRInfo(bool bActive)
    {
        goGDPRInfo.SetActive(bActive);
    }

    public bool IsAcceptedGDPR()
    {
        // A missing key reads as 0, so nothing stored means not accepted; only the value 1 counts.
        return (UnityEngine.PlayerPrefs.GetInt(CoppaGDPRChecker.SavePPKey, 0) == 1);
    }

    void SaveAceptedPP()
    {
        UnityEngine.PlayerPrefs.SetInt(CoppaGDPRChecker.SavePPKey, 1);
    }    

    void TEST_RemoveAcceptedPPKey()
    {
        // Deleting the key brings the notice back at the next opening in a COPPA-target country.
        UnityEngine.PlayerPrefs.DeleteKey(CoppaGDPRChecker.SavePPKey);
    }

    void TEST_UpdateStatus()
    {
        this.txtStatus.text = IsAcceptedGDPR() ? "Accepted" : "Not Accept";
    }
}
