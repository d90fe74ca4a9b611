/*
 * Opening clears old rows, starts the show tween and asks FacebookManager for friends; the rows
 * are built only when that reply comes back. The selected map, keyed by friend id, is what Invite
 * reads, while the rows only mirror it. isTween turns away every open, invite and close while a
 * tween runs.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Facebook friend invitation (id 5, from the level popup's friends button once logged in): the
/// player's friends as checkable rows, all checked at first. Invite sends a Facebook app request to
/// the checked friends (at most 50) and reports it to the game server, then closes.
/// </summary>
public class InvitePopup : PopupSingleton<InvitePopup>
{
	public GameObject Switch;
	public GameObject Main;
	public GameObject prefabItem;
	public Transform content;
	public Toggle toggleCheckAll;
	public Button buttonInvite;

	private bool isTween;
	private Dictionary<string, bool> selected = new Dictionary<string, bool>();
	private List<InviteListItem> items = new List<InviteListItem>();

	protected InvitePopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		ClearList();
		toggleCheckAll.isOn = true;
		buttonInvite.interactable = true;
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = 5;
		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
		// The reply can arrive after the popup has closed, so LoadFriends checks that it is still
		// shown.
		Singleton<FacebookManager>.Instance.CallAPI_game_friends(LoadFriends);
	}

	void LoadFriends(FB_Friends friends)
	{
		// this == null catches a destroyed popup, and an inactive Switch means it closed before
		// the reply came.
		if (this == null || !Switch.activeSelf || friends == null || friends.data == null)
			return;

		ClearList();
		// With 80 friends, only the first 50 get a row and an entry in selected.
		for (int i = 0; i < friends.data.Length && i < 50; i++)
		{
			InviteListItem item = Instantiate(prefabItem, content, false).GetComponent<InviteListItem>();
			item.gameObject.SetActive(true);
			selected[friends.data[i].id] = toggleCheckAll.isOn;
			item.SetItem(friends.data[i], OnToggleChanged, toggleCheckAll.isOn, 0);
			items.Add(item);
		}
	}

	public void OnToggleChanged(string userID, bool isOn)
	{
		selected[userID] = isOn;
		// Invite stays enabled only while at least one friend is checked.
		buttonInvite.interactable = selected.ContainsValue(true);
	}

	public void OnToggleSelectAll()
	{
		foreach (InviteListItem item in items)
			item.toggleCheck.isOn = toggleCheckAll.isOn;
		// The keys are copied first because assigning through the indexer while walking Keys would
		// break the loop.
		foreach (string id in new List<string>(selected.Keys))
			selected[id] = toggleCheckAll.isOn;
		buttonInvite.interactable = toggleCheckAll.isOn;
	}

	public void OnPressButtonInvite()
	{
		if (isTween || Singleton<NetworkManager>.Instance.isNetWorking)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		List<string> to = new List<string>();
		foreach (KeyValuePair<string, bool> pair in selected)
			if (pair.Value)
				to.Add(pair.Key);
		if (to.Count == 0)
			return;
		if (!FB.IsLoggedIn)
		{
			Close();
			return;
		}

		// The shared busy flag is held until the reply comes, so a second tap cannot send another
		// request.
		Singleton<NetworkManager>.Instance.isNetWorking = true;
		FB.AppRequest(Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Invite_Api_Script"), to, null, null, null, "invite",
			Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Invite_Api_Script"), result =>
		{
			Singleton<NetworkManager>.Instance.isNetWorking = false;
			// The server hears only of a request that was sent and not cancelled, but the popup
			// closes either way.
			if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
				Singleton<NetworkManager>.Instance.FaceBookInviteAppRequestServer(result.RawResult);
			Close();
		});
	}

	void TweenComp()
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

	void TweenCompClose()
	{
		isTween = false;
		ClearList();
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		if (POPUP_DEFINE.IsEmpty())
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
	}

	void ClearList()
	{
		foreach (InviteListItem item in items)
			Destroy(item.gameObject);
		items.Clear();
		selected.Clear();
	}
}
