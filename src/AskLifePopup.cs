/*
 * ShowPopup resets the list and turns the ask button off. It then shows the permission prompt or
 * fetches the friends list at once. OnPermissionOkClick logs in with the friends permission and
 * fetches the list when permission is granted. LoadFriends fills the ids and turns the button on.
 * OnPressButtonAsk sends the request and closes in its callback. isTween makes show, ask and close
 * do nothing while a tween runs.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks Facebook friends for lives (id 15, queued by the life shops). The friends who play the game
/// are loaded on open; the ask button sends one life request to at most 50 of them.
/// </summary>
public class AskLifePopup : PopupSingleton<AskLifePopup>
{
	public GameObject Switch;
	public GameObject Main;
	public Button buttonAsk;
	public Text txtFriendCount;

	[Header("FB Permission")]
	public GameObject goPermission;

	private bool isTween;
	private List<string> friendIDs = new List<string>();

	protected AskLifePopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		// The list, count and button are reset on every open, so ids from an earlier open cannot
		// be sent before the new reply arrives.
		friendIDs.Clear();
		txtFriendCount.text = "0";
		buttonAsk.interactable = false;

		GameUtils.ShowPopupBlocker(true);
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = 15;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);

		goPermission.SetActive(!Singleton<FacebookManager>.Instance.Permission_User_Friends);
		if (Singleton<FacebookManager>.Instance.Permission_User_Friends)
		{
			Singleton<FacebookManager>.Instance.CallAPI_game_friends(LoadFriends);
		}
	}

	void TweenComp()
	{
		isTween = false;
	}

	public void OnPermissionOkClick()
	{
		Singleton<FacebookManager>.Instance.FBLogInWithFriendsPermissions("AskLifePopup").Subscribe(earned =>
		{
			if (earned)
			{
				goPermission.SetActive(false);
				Singleton<FacebookManager>.Instance.CallAPI_game_friends(LoadFriends);
			}
		});
	}

	private void LoadFriends(FB_Friends friendsList)
	{
		// The reply can arrive after the popup was destroyed or closed.
		if (this == null || !Switch.activeSelf || friendsList == null || friendsList.data == null)
			return;

		friendIDs.Clear();
		// With 80 friends returned, only the first 50 are kept and the count shows "50".
		for (int i = 0; i < friendsList.data.Length && friendIDs.Count < 50; i++)
		{
			friendIDs.Add(friendsList.data[i].id);
		}
		txtFriendCount.text = friendIDs.Count.ToString();
		buttonAsk.interactable = friendIDs.Count > 0;
	}

	public void OnPressButtonAsk()
	{
		// The tap does nothing mid-tween, with no friends loaded, or while a network call is in
		// progress.
		if (isTween || friendIDs.Count == 0 || Singleton<NetworkManager>.Instance.isNetWorking)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		// The popup closes in the request's callback, whatever the result.
		Singleton<FacebookManager>.Instance.CallAPI_AppRequest(friendIDs.ToArray(), Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Message_Box_Life_Reques_Api_Script"), Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Message_Box_Life_Reques_Api_Script"), GameConstant.FB_SENDTYPE_REQUEST_LIFE, result => Close());
	}

	public void Close()
	{
		if (isTween)
			return;

		Singleton<NetworkManager>.Instance.ShowLoadingAnimation(false);
		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);
		friendIDs.Clear();
		POPUP_DEFINE.POPUP_STATE = 0;

		// The blocker stays up while POPUP_DEFINE still reports another popup.
		if (POPUP_DEFINE.IsEmpty())
		{
			GameUtils.ShowPopupBlocker(false);
		}
	}
}
