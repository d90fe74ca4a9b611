/*
 * Shows the lobby message box popup and its privacy-policy notice. ShowPopup opens it with a
 * tween, then takes one of three paths. A guest sees a login prompt. A logged-in user without the
 * friends permission sees a permission panel. Anyone else gets the message list from
 * NetworkManager. The list is shown through a recycling scroll view that holds at most 20 item
 * objects. Removing a message slides its row out, then rebuilds the list. The isTween flag blocks
 * a second open or close while a tween runs. The GDPR subscriptions are rebuilt on each open and
 * held in gdprDisposables.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using Com.LuisPedroFonseca.ProCamera2D.TopDownShooter;
using Dorteria.GDPR;
using Dorteria.UnityEngine.UI.Ext;
using DG.Tweening;
using PathologicalGames;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using VoxelBusters.SocailFeaturesLibrary;

public class MessagePopup : PopupSingleton<MessagePopup>, IEventDynamicScrollRect
{
    public GameObject Switch;

    public GameObject Main;
    /// <summary>
    /// True from the start of a show or close tween until its completion callback; ShowPopup and
    /// Close both return early while it is set.
    /// </summary>
    private bool isTween = false;
    public GameObject PrefabItemsMessages;
    public DynamicScrollRectVertical dynamicScrollRect;
    public float ItemHeightSize;
    public float ItemHeightSpacing;
    public GameObject NoMessageText;
    public GameObject GuestLoginObject;
    /// <summary>
    /// Item objects built for the scroll rect; it gets the same list and recycles these objects as
    /// rows scroll.
    /// </summary>
    public List<GameObject> listObj = new List<GameObject>();

    public Button fbButton;

    [Header("FB Permission")]
    public GameObject goPermission;
    [SerializeField]
    private UIShareButton shareButtonScript;


    protected MessagePopup()
    {
    }

    #region GDPR
    [Header("GDPR")]
    [SerializeField] private GameObject goTopGDPRNotice;
    [SerializeField] private Button btnReadMore;
    [SerializeField] private GameObject goGDPRInfo;
    [SerializeField] private Button btnPolicyLink;
    [SerializeField] private Button btnGDPRClose;
    /// <summary>
    /// Owns every GDPR and test-button subscription so that InitGDPR can drop the previous open's
    /// subscriptions before adding new ones.
    /// </summary>
    private CompositeDisposable gdprDisposables = new CompositeDisposable();

    private static readonly string APPEVT_POPUP_OPEN = "Privacy Policy Update Popup Opened";
    private static readonly string APPEVT_POPUP_URL_LINK = "Privacy Policy Update Popup URL Clicked";
    private static readonly string APPEVT_POPUP_CLOSE = "Privacy Policy Update Popup URL Closed";
    #endregion

    #region TEST
    [Header("TEST")]
    [SerializeField] private GameObject goTestRoot;
    [SerializeField] private Button btnDelete;
    [SerializeField] private Text txtStatus;
    #endregion

    private void InitPopup()
    {
        // Login stays disabled unless the age check reports the user is over 13.
        fbButton.interactable = Singleton<CoppaGDPRChecker>.Instance.IsOver13;
        InitGDPR();
    }

    private void Awake()
    {
        // Registered once per object rather than per open, so a share result closes the popup
        // however many times it was shown.
        shareButtonScript.SetAfterSharingAction(OnAfterSharingAction);
    }

    void OnAfterSharingAction(NativeShare.SharingResult result)
    {
        Debug.LogFormat("호출 결과 : {0}", result);

        //Cancel 및 이미지 선택을 했다는것은 메뉴가 닫혔거나 혹은 사용자가 고의적으로 닫았다는 것이므로
        //닫아 준다.
        if(result == NativeShare.SharingResult.Canceled || result == NativeShare.SharingResult.Selected)
        {
            Close();
        }
    }

    void LoadMessageList()
    {
        // Old rows are removed before new ones are built; otherwise objects from an earlier load
        // would stay under the content transform.
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        // At most 20 objects are created however many messages exist; e.g. with 55 messages, 20
        // objects cycle through all 55 rows.
        for (int i = 0; i < Mathf.Min(20, Singleton<NetworkManager>.Instance.messageList.Count); i++)
        {
            GameObject obj = Instantiate<GameObject>(PrefabItemsMessages);
            obj.transform.SetParent(dynamicScrollRect.content.transform, false);
            obj.GetComponent<MessageItem>().SetItem(Singleton<NetworkManager>.Instance.messageList[i]);
            listObj.Add(obj);
        }
        // The full message count is passed as the row total, so the scroll range covers every
        // message while only listObj's objects are drawn.
        dynamicScrollRect.Init(this, 0, listObj, 0, Singleton<NetworkManager>.Instance.messageList.Count, ItemHeightSize, ItemHeightSpacing, 1, 0f, 0f, ItemHeightSize);
    }
    #region IEventDynamicScrollRect 구현부
    //IEventDynamicScrollRect//
    //재사용 오브젝트가 리턴될때 오브젝트 갱신//
    public GameObject GetReplaceObject(GameObject replaceObj, int index)
    {
        MessageItem menu = replaceObj.GetComponent<MessageItem>();
        // Rebinds a recycled row to the message at its new index; index counts into
        // NetworkManager.messageList, so that list must not shrink without a rebuild.
        menu.SetItem(Singleton<NetworkManager>.Instance.messageList[index]);

        return replaceObj;
    }
    #endregion


    public void ShowPopup()
    {
        if (isTween == true)
            return;

        // The lobby blocker goes up before the tween so touches behind the popup are caught during
        // the animation.
        Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.MAILLIST;

        InitPopup();
        isTween = true;
        Switch.SetActive(true);
        GetComponent<PopupTween>().ShowPopup(TweenComp);
        NoMessageText.SetActive(false);

        if (Singleton<FacebookManager>.Instance.isFBLogin == false)
        {
            // Clearing the shared message list here means a guest never sees messages left from an
            // earlier session.
            ClearAllMessageObjects();
            GuestLoginObject.SetActive(true);
            goPermission.SetActive(false);

            Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN("Message_Box", 0);

            Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-3. Message Box Popup Opened_Not loged in");
        }
        else
        {
            Singleton<FacebookManager>.Instance.HardwareShareAppEvent("0-4. Message Box Popup Opened_Aleady loged in");

            GuestLoginObject.SetActive(false);
            //권한 체크부터!!
            if (Singleton<FacebookManager>.Instance.Permission_User_Friends)
            {
                // The messages are requested only once the friends permission is known.
                GameGlobalData.isShowMesaage = true;
                GetMessageFromServer();
            }
            else
            {
                // Without the permission, the fetch waits until OnPermissionOkClick gets the
                // permission granted.
                goPermission.SetActive(true);
            }
        }
    }

    private void ClearAllMessageObjects()
    {
        // This also empties NetworkManager's shared list, not just this popup's rows.
        Singleton<NetworkManager>.Instance.messageList.Clear();
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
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
        // The flag is cleared first so the popup can be reopened at once.
        isTween = false;
        Switch.SetActive(false);
        POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.NONE;

        // Another queued popup may still need the blocker, so it is hidden only when POPUP_DEFINE
        // reports nothing left.
        if (POPUP_DEFINE.IsEmpty() == true)
        {
            Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
        }
    }

    public void Callback(MessageItem msg)
    {
        // Finds the row object showing msg and slides it 1000 units left in half a second; the
        // data change waits for the slide to finish.
        listObj.Find(Item => Item.GetComponent<MessageItem>() == msg).transform.DOLocalMoveX(-1000, 0.5f).OnComplete(() =>
        {
            // The whole list is rebuilt rather than patched, because the recycled rows map indexes
            // straight into messageList.
            Singleton<NetworkManager>.Instance.messageList.Remove(msg.message);
            dynamicScrollRect.RemoveAllListObjects();
            listObj.Clear();

            // Removing the last message closes the popup instead of showing an empty list.
            if (Singleton<NetworkManager>.Instance.messageList.Count <= 0)
            {
                Close();
                return;
            }
            for (int i = 0; i < Mathf.Min(20, Singleton<NetworkManager>.Instance.messageList.Count); i++)
            {
                GameObject obj = Instantiate<GameObject>(PrefabItemsMessages);
                obj.transform.SetParent(dynamicScrollRect.content.transform, false);
                obj.GetComponent<MessageItem>().SetItem(Singleton<NetworkManager>.Instance.messageList[i]);
                listObj.Add(obj);
            }
            dynamicScrollRect.Init(this, 0, listObj, 0, Singleton<NetworkManager>.Instance.messageList.Count, ItemHeightSize, ItemHeightSpacing, 1, 0f, 0f, ItemHeightSize);
        });
    }
    public void ShowAlertMessage()
    {
        Close();
        // Close runs first, then MAILLIST and NOTICE_ASK are queued in that order.
        POPUP_DEFINE.Add(POPUP_DEFINE.MAILLIST);
        POPUP_DEFINE.Add(POPUP_DEFINE.NOTICE_ASK);
    }
    public void FBLoginButton()
    {
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        // When offline, the popup closes and MAILLIST and NOTICE are queued instead of starting a
        // login.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Close();
            POPUP_DEFINE.Add(POPUP_DEFINE.MAILLIST);
            POPUP_DEFINE.Add(POPUP_DEFINE.NOTICE);
        }
        else
        {
            Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN("Message_Box", 1);

            Singleton<FacebookManager>.Instance.CallFBLogin(null);
        }
    }



    private void GetMessageFromServer()
    {
        // The permission panel is hidden first, since this also runs after OnPermissionOkClick
        // gets the permission.
        goPermission.SetActive(false);

        Singleton<NetworkManager>.Instance.ShowLoadingAnimation(true, isDontTouch: false);

        Singleton<NetworkManager>.Instance.GetMessageList(this.gameObject, delegate (GameObject caller) {

            Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false, isDontTouch: false);
            // The empty-state text is chosen only after the reply fills messageList;
            // LoadMessageList then builds zero rows when it is empty.
            if (Singleton<NetworkManager>.Instance.messageList.Count > 0)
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
        // The fetch starts only when the result is true; a refusal leaves the permission panel up.
        Singleton<FacebookManager>.Instance.FBLogInWithFriendsPermissions("MessagePopup").Subscribe(earned =>
        {
            if(earned)
            {
                GetMessageFromServer();
            }
        });
    }

    #region GDPR

    void InitGDPR()
    {
        // Clear disposes the previous open's button subscriptions, so handlers do not stack across
        // opens.
        gdprDisposables.Clear();
        #region TEST
        goTestRoot.SetActive(Singleton<Version_TP>.Instance.isDevVersion);
        if (Singleton<Version_TP>.Instance.isDevVersion)
        {
            TEST_UpdateStatus();
            // The subscriptions of the last InitGDPR call are disposed first, so one click runs
            // the handler once.
            btnDelete.OnClickAsObservable().Subscribe(_ =>
            {
                TEST_RemoveAcceptedPPKey();
                TEST_UpdateStatus();
            }).AddTo(gdprDisposables);
        }
        #endregion

        // The notice is skipped when the user already accepted or when the checker does not treat
        // the country as a target.
        if (Singleton<Lobby>.Instance.IsAcceptedGDPR() || Singleton<CoppaGDPRChecker>.Instance.IsCoppaTargetCountry() == false)
        {
            SetActiveGDPRTopNotice(false);
            SetActiveGDPRInfo(false);
            return;
        }
        SetActiveGDPRTopNotice(true);
        SetActiveGDPRInfo(false);

        // First makes the acceptance run at most once per open. The one click hides the notice,
        // shows the details, saves acceptance, uploads it when online, and logs the open event.
        btnReadMore.OnClickAsObservable().First().Subscribe(_ =>
        {
            SetActiveGDPRTopNotice(false);
            SetActiveGDPRInfo(true);

            Singleton<Lobby>.Instance.SaveAceptedPP();
            #region TEST
            TEST_UpdateStatus();
            #endregion

            // The upload is skipped offline; acceptance is still saved locally by SaveAceptedPP.
            if (Application.internetReachability != NetworkReachability.NotReachable)
                Singleton<NetworkManager>.Instance.UploadGDPRStatus(GDPR_STATUS.ACCEPTED);

            Singleton<FacebookManager>.Instance.SendAppEventPolicyUpdate(APPEVT_POPUP_OPEN);
        }).AddTo(gdprDisposables);

        // Unlike the other two buttons, this has no First, so every click opens the policy page
        // and logs an event.
        btnPolicyLink.OnClickAsObservable().Subscribe(_ =>
        {
            Application.OpenURL(GameConstant.urlPolicy);
            Singleton<FacebookManager>.Instance.SendAppEventPolicyUpdate(APPEVT_POPUP_URL_LINK);
        }).AddTo(gdprDisposables);

        btnGDPRClose.OnClickAsObservable().First().Subscribe(_ =>
        {
            Singleton<FacebookManager>.Instance.SendAppEventPolicyUpdate(APPEVT_POPUP_CLOSE);
            SetActiveGDPRInfo(false);
        }).AddTo(gdprDisposables);
    }
    public void SetActiveGDPRTopNotice(bool bActive) { goTopGDPRNotice.SetActive(bActive); }
    public void SetActiveGDPRInfo(bool bActive) { goGDPRInfo.SetActive(bActive); }
    #endregion
    #region TEST

    /// <summary>
    /// Deleting the saved key makes IsAcceptedGDPR report false again, so the next open shows the
    /// notice.
    /// </summary>
    void TEST_RemoveAcceptedPPKey() { PlayerPrefs.DeleteKey(CoppaGDPRChecker.SavePPKey); }

    void TEST_UpdateStatus() { txtStatus.text = Singleton<Lobby>.Instance.IsAcceptedGDPR() ? "Accepted" : "Not Accept"; }
    #endregion
}
