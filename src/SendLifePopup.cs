/*
 * Lets the player pick friends from the list FacebookManager returns and send them app requests.
 * ShowPopup resets the lists and scroll position. It then either requests the friend list, when
 * friends permission is held, or shows a permission panel whose OK button asks for it. Loading the
 * list stores a selection flag per friend id, shuffles the friends and creates at most 20 row
 * objects. DynamicScrollRectVertical recycles those rows through GetReplaceObject as the list
 * scrolls. The dictionary holds the selection for every friend, and the toggle handlers keep it,
 * the check-all toggle and the invite button in step.
 */
using System.Collections.Generic;
using Dorteria.UnityEngine.UI.Ext;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class SendLifePopup : PopupSingleton<SendLifePopup>, IEventDynamicScrollRect {
    public GameObject Switch = null;
    public GameObject Main = null;
    private bool isTween = false;
    public GameObject PrefabItemsSendLife = null;
    public DynamicScrollRectVertical dynamicScrollRect = null;
    public Button buttonInvite = null;
    public Toggle toggleCheckAll = null;
    /// <summary>
    /// Passed to dynamicScrollRect.Init as the row height and the gap between rows.
    /// </summary>
    public float ItemHeightSize = 0;
    public float ItemHeightSpacing = 0;
    public RectTransform contents = null;
    /// <summary>
    /// Stays false until the friend list has loaded. Before then, toggle changes skip the scan of
    /// row toggles and select-all does nothing.
    /// </summary>
    private bool isReadyFriendList = false;

    [Header("FB Permission")]
    public GameObject goPermission=null;

    // 리스트 뷰 만들기
    private List<FB_Friends_Data> invitableFriends = new List<FB_Friends_Data>();
    /// <summary>
    /// A scratch list, rebuilt on each invite press, of the ids to send.
    /// </summary>
    private List<string> invitableFriendsUID = new List<string>();
    /// <summary>
    /// Friend id mapped to its selected state, covering all friends, not only the rows that exist.
    /// </summary>
    private Dictionary<string, bool> toggleInvitableFriends = new Dictionary<string, bool>();
    public List<GameObject> listObj = new List<GameObject>();

    protected SendLifePopup () { }

    private void InitPopup () {

    }

    public void ShowPopup () {
        if (isTween) { return; }

        isTween = true;
        // Scrolls back to the top before the old rows are removed, so a reopened list starts at
        // its first row.
        contents.anchoredPosition = new Vector2 ( 0.0f, 0.0f );

        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();

        toggleCheckAll.isOn = true;
        buttonInvite.interactable = true;

        Singleton<Lobby>.Instance.PopupBlocker.SetActive ( true );

        InitPopup();

        POPUP_DEFINE.POPUP_STATE = 13;

        Switch.SetActive ( true );
        GetComponent<PopupTween>().ShowPopup ( TweenComp );

        // Reset after the show starts and set again only by LoadInviteFriensList.
        isReadyFriendList = false;
        //검수용
        if ( Singleton<FacebookManager>.Instance.Permission_User_Friends == true ) { goPermission.SetActive ( false ); buttonInvite.gameObject.SetActive ( true ); toggleCheckAll.gameObject.SetActive ( true ); Singleton<FacebookManager>.Instance.CallAPI_game_friends ( LoadInviteFriensList ); } else { goPermission.SetActive ( true ); buttonInvite.gameObject.SetActive ( false ); toggleCheckAll.gameObject.SetActive ( false ); }

        // DecreseViewCount is called only when the current scene is the lobby.
        if ( GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE ) { Singleton<Lobby>.Instance.DecreseViewCount ( GameConstant.POPUP_LIFE_SEND ); }
    }

    public void OnPermissionOkClick () {
        // UniRx subscription. Only a true result swaps the permission panel for the invite
        // controls and loads the list; false leaves the panel showing.
        Singleton<FacebookManager>.Instance.FBLogInWithFriendsPermissions ( "SendLifePopup" ).Subscribe ( earned => {         //friends permmision

            if ( earned == true ) {
                goPermission.SetActive ( false );
                buttonInvite.gameObject.SetActive ( true );
                toggleCheckAll.gameObject.SetActive ( true );
                Singleton<FacebookManager>.Instance.CallAPI_game_friends ( LoadInviteFriensList );
            }

        } );
    }

    public void TweenComp () {
        isTween = false;
    }

    public void Close () {
        if ( isTween == true ) return;

        // Stops any loading animation, since a friend-list request may still be running when the
        // popup closes.
        Singleton<NetworkManager>.Instance.ShowLoadingAnimation ( false );

        isTween = true;
        GetComponent<PopupTween>().ClosePopup ( TweenCompClose );
    }

    public void TweenCompClose () {
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();

        isTween = false;
        Switch.SetActive ( false );

        POPUP_DEFINE.POPUP_STATE = 0;

        if ( POPUP_DEFINE.IsEmpty() == true ) { Singleton<Lobby>.Instance.PopupBlocker.SetActive ( false ); }
    }

    /// <summary>
    /// Clears the same state as TweenCompClose, so the list is also emptied when the object is
    /// disabled without the close tween.
    /// </summary>
    private void OnDisable() {
        dynamicScrollRect.RemoveAllListObjects();
        listObj.Clear();
        invitableFriends.Clear();
        toggleInvitableFriends.Clear();
    }

    #region 리스트 뷰 만들기
    /// <summary>
    /// friends permissiion 
    /// </summary>
    private void LoadInviteFriensList ( FB_Friends friendsList ) {
        if ( friendsList == null ) return;
        if ( friendsList.data == null ) return;
        if ( friendsList.data.Length == 0 ) return;
        // Unity's overloaded == is true for a destroyed MonoBehaviour, so a callback that arrives
        // after the popup is gone stops here.
        if ( this == null ) return;
        for ( int i = 0; i < friendsList.data.Length; i++ ) {
            invitableFriends.Add ( friendsList.data[i] );
            // Each flag starts as the check-all value, which ShowPopup sets on, so every friend
            // starts out selected.
            toggleInvitableFriends.Add ( invitableFriends[i].id, toggleCheckAll.isOn );
        }
        // Shuffling after the dictionary is built is harmless because flags are keyed by id. Only
        // the row order changes.
        GameUtils.Shuffle<FB_Friends_Data> ( invitableFriends );
        // At most 20 row objects are created. With 35 friends there are 20 objects, but Init
        // receives a total of 35, so the scroll rect recycles the rows to cover all of them.
        for ( int i = 0; i < Mathf.Min(20, invitableFriends.Count); i++ ) {
            var obj = GameObject.Instantiate(PrefabItemsSendLife);
            obj.transform.SetParent ( dynamicScrollRect.content.transform, false );
            if ( toggleInvitableFriends.ContainsKey ( invitableFriends[i].id ) ) { obj.GetComponent<SendLifeItem> ().SetItem ( invitableFriends[i], OnToggleChanged, toggleInvitableFriends[invitableFriends[i].id], 0); listObj.Add ( obj ); }
        }

        dynamicScrollRect.Init ( this, 0, listObj, 0, invitableFriends.Count, ItemHeightSize, ItemHeightSpacing, 1, 0, 0f, ItemHeightSize );

        isReadyFriendList = true;
    }

    /// <summary>
    /// The scroll rect calls this with a recycled row and the friend index it must now show. The
    /// flag from the dictionary is applied, so selections survive recycling.
    /// </summary>
    public GameObject GetReplaceObject ( GameObject replaceObj, int index ) {
        var item = replaceObj.GetComponent<SendLifeItem>();
        item.SetItem ( invitableFriends[index], OnToggleChanged, toggleInvitableFriends[invitableFriends[index].id], 0);

        if ( toggleInvitableFriends.ContainsKey ( item.userID ) ) { item.toggleCheck.isOn = toggleInvitableFriends[item.userID]; }

        return replaceObj;
    }

    #region Toggle Method
    ////Toggle
    // 기존의 각각 toggle값을 넘겨주는 방식 보다 가능한 데이터를 가지고 와서 toggle 하는 방식으로 변경
    public void OnToggleChanged(string userID, bool toggle) {
        if (toggleInvitableFriends.ContainsKey(userID)) {
            toggleInvitableFriends[userID] = toggle;
        }

        // Unchecking a row turns check-all off. The invite button is disabled when no Toggle under
        // the scroll rect (inactive ones included) is still on.
        if (toggle == false) {
            toggleCheckAll.isOn = false;

            if ( isReadyFriendList == true ) {
                bool remainSelected = false;
                Toggle[] toggles = dynamicScrollRect.GetComponentsInChildren<Toggle>(true);
                foreach ( Toggle toggleOne in toggles ) { if ( toggleOne.isOn == true ) remainSelected = true; }

                if ( remainSelected == false ) { buttonInvite.interactable = false; }
            }
        }

        // Checking a row enables invite. Check-all turns on only if every Toggle under the scroll
        // rect is on.
        if (toggle == true) {
            buttonInvite.interactable = true;

            if ( isReadyFriendList == true ) {
                bool remainUnselected = false;
                Toggle[] toggles = dynamicScrollRect.GetComponentsInChildren<Toggle>(true);
                foreach ( Toggle toggleOne in toggles ) { if ( toggleOne.isOn == false ) remainUnselected = true; }

                if ( remainUnselected == false ) { toggleCheckAll.isOn = true; }
            }
        }
    }

    /// <summary>
    /// Ignored while tweening or while the network is busy. Otherwise it writes the check-all value
    /// into every dictionary entry and every Toggle under the scroll rect, then sets the invite
    /// button to match.
    /// </summary>
    public void OnToggleSelectAll() {
        if (isTween || Singleton<NetworkManager>.Instance.isNetWorking) {
            return;
        }

        if (isReadyFriendList == true) {
            List<string> keySet = new List<string>(toggleInvitableFriends.Keys);
            foreach (string item in keySet) {
                toggleInvitableFriends[item] = toggleCheckAll.isOn;
            }

            Toggle[] toggles = dynamicScrollRect.GetComponentsInChildren<Toggle>(true);
            foreach (Toggle toggle in toggles) { toggle.isOn = toggleCheckAll.isOn; }

            buttonInvite.interactable = toggleCheckAll.isOn;
        }
    }
    #endregion

    #region Button Action Method
    public void OnPressButtonInvite() {
        if (isTween || Singleton<NetworkManager>.Instance.isNetWorking) {
            return;
        }
        AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
        invitableFriendsUID.Clear();
        // Takes selected ids in dictionary enumeration order, not the shuffled row order, and
        // stops at 50. With 70 selected, only 50 are sent.
        foreach (string userID in toggleInvitableFriends.Keys) {
            if (toggleInvitableFriends[userID] == true) {
                if (invitableFriendsUID.Count < 50) {
                    invitableFriendsUID.Add(userID);
                } else { break; }
            }
        }

        // With nothing selected, no request is sent and the popup stays open.
        if (invitableFriendsUID.Count == 0) return;

        string[] userIDs = new string[invitableFriendsUID.Count];
        for (int i = 0; i < invitableFriendsUID.Count; i++) {
            userIDs[i] = invitableFriendsUID[i];
        }

        Singleton<FacebookManager>.Instance.CallAPI_AppRequest(userIDs, Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Life_Send_Api_Script"), Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Message_Box_Life_Send_Api_Script"), GameConstant.FB_SENDTYPE_SEND_LIFE, this.CallBackAppRequest);
    }
    #endregion

    /// <summary>
    /// Closes whatever bResult is.
    /// </summary>
    private void CallBackAppRequest(bool bResult) {
        Close();
    }
    #endregion
}
