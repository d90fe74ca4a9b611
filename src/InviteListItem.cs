/*
 * Shows one friend row. SetItem stores the friend's id, the toggle callback and the row type, then
 * queues the profile picture download. The toggle handler and the send button later work from that
 * stored state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InviteListItem : MonoBehaviour {
	public Text TextName;
	public RawImage ImageProfile;
	public Toggle toggleCheck;

	public GameObject InviteIcon;
	public GameObject HeartIcon;
	public GameObject ButtonObj;

	/// <summary>
	/// Receives userID and the new toggle state.
	/// </summary>
	System.Action<string, bool> eventToogle;
	public string userID;
	int messageType;

	public void SetItem(FB_Friends_Data fbFriensData, Action<string, bool> onValueChanged, bool defaultToggleValue, int type)
	{
		messageType = type;
		// Type 0 hides all three objects and type 1 shows only the heart. Any other type leaves
		// them as they were.
		if (type == 0) {
			ButtonObj.SetActive (false);
			InviteIcon.SetActive (false);
			HeartIcon.SetActive (false);
		} else if (type == 1) {
			ButtonObj.SetActive (false);
			InviteIcon.SetActive (false);
			HeartIcon.SetActive (true);
		}

		TextName.text = fbFriensData.name;
		userID = fbFriensData.id;
		eventToogle = onValueChanged;
		toggleCheck.isOn = defaultToggleValue;

		Singleton<FacebookManager>.Instance.ReserveDownloadProfileImage(userID, fbFriensData.picture.data.url, ImageProfile);
	}

	public void OnValueChanged(bool toggle)
	{
		// While a network request is in progress the change is not passed on to the callback.
		if (Singleton<NetworkManager>.Instance.isNetWorking)
			return;

		if (eventToogle != null)
			eventToogle(userID, toggle);
	}

	public void OnPressSendButton()
	{
		// Only type 0 rows send. The request goes to this one friend, with a localized title and
		// description.
		if (messageType == 0) {
			string[] userTo = new string[1];
			userTo[0] = userID;
			Singleton<FacebookManager>.Instance.CallAPI_AppRequest(userTo, Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Message_Box_Life_Reques_Api_Script"), Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Message_Box_Life_Reques_Api_Script"), GameConstant.FB_SENDTYPE_REQUEST_LIFE);
		}
	}
}
