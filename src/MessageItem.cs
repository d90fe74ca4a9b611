/*
 * Drives one row of a message list. SetItem turns a MessageInfo_Json into the row's text, arrows,
 * action button and sender picture. The picture comes from NetworkManager's shared
 * userPictureDictionary, or is fetched and then cached there. A press either starts a request,
 * after which GetLifeByMessageForNetwork reports the message, or reports nothing when offline. The
 * network reply, or an online close press, hands the row back to MessagePopup in the lobby or
 * InGameMessagePopup in game. bPressed lets each row take one press per SetItem call.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageItem : MonoBehaviour
{
	[Header("MESSAGE_BASIC")]
	public GameObject MessageItemBasic;
	public Text BasicTitle;
	public Text BasicDescription;
	public RawImage ImageProfile;
	/// <summary>
	/// Mode picked from the message: 0 means send a life back, 1 means claim a life. SetItem sets
	/// it to -1 when message_type is not 1 or message_form is neither 1 nor 2.
	/// </summary>
	private int messageType;
	public GameObject BasicBtnReceive;
	public GameObject BasicBtnClose;
	public GameObject BasicSendArrow;
	public GameObject BasicReceiveArrow;
	/// <summary>
	/// The message last given to SetItem. Its mid is sent to the network, and the picture callback
	/// compares its fb_uid to see whether the row still shows that sender.
	/// </summary>
	public MessageInfo_Json message;
	[Header("STRING_ID")]
	[SerializeField]
	private string strID_LifeReceive;
	[SerializeField]
	private string strID_LifeRequest;
	/// <summary>
	/// Set by either button and cleared only in SetItem, so a reused row becomes pressable again.
	/// </summary>
	private bool bPressed;

	public void SetItem(MessageInfo_Json msg)
	{
		bPressed = false;
		messageType = -1;
		// Shown first so the previous sender's picture does not stay on a reused row while a new
		// one loads.
		ImageProfile.texture = Singleton<ImageManager>.Instance.textureDefaultPic;
		message = msg;
		// Example: message_type 1 with message_form 2 gives mode 0, the request text and the send
		// arrow. Types 2 and 3 only activate the row and leave the mode at -1.
		if (msg.message_type == 1)
		{
			MessageItemBasic.SetActive(true);
			if (msg.message_form == 1)
			{
				messageType = 1;
			}
			if (msg.message_form == 2)
			{
				messageType = 0;
			}
		}
		else if (msg.message_type == 2)
		{
			MessageItemBasic.SetActive(true);
		}
		else if (msg.message_type == 3)
		{
			MessageItemBasic.SetActive(true);
		}
		// With any other messageType value, the row shows the name only and offers no action.
		if (messageType == 0)
		{
			BasicTitle.text = msg.fname;
			Singleton<LocaleManager>.Instance.SetString(BasicDescription, strID_LifeRequest);
			BasicBtnReceive.SetActive(true);
			BasicSendArrow.SetActive(true);
			BasicReceiveArrow.SetActive(false);
		}
		else if (messageType == 1)
		{
			BasicTitle.text = msg.fname;
			Singleton<LocaleManager>.Instance.SetString(BasicDescription, strID_LifeReceive);
			BasicBtnReceive.SetActive(true);
			BasicSendArrow.SetActive(false);
			BasicReceiveArrow.SetActive(true);
		}
		else
		{
			BasicTitle.text = msg.fname;
			BasicDescription.text = string.Empty;
			BasicBtnReceive.SetActive(false);
			BasicSendArrow.SetActive(false);
			BasicReceiveArrow.SetActive(false);
		}
		// With no fb_uid, defaultPortrait is used if it exists; otherwise the texture set at the
		// top stays.
		if (msg.fb_uid != null)
		{
			if (Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(msg.fb_uid))
			{
				ImageProfile.texture = Singleton<NetworkManager>.Instance.userPictureDictionary[msg.fb_uid];
			}
			else
			{
				// The callback may arrive after this row has been given another message, so the
				// picture is shown only if the row still belongs to the same uid.
				string uid = msg.fb_uid;
				Singleton<NetworkManager>.Instance.GetImage(uid, texture =>
				{
					if (message != null && message.fb_uid == uid)
					{
						SetPhoto(texture);
					}
					else if (!Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(uid))
					{
						Singleton<NetworkManager>.Instance.userPictureDictionary.Add(uid, texture);
					}
				});
			}
		}
		else if (Singleton<ImageManager>.Instance.defaultPortrait != null)
		{
			ImageProfile.texture = Singleton<ImageManager>.Instance.defaultPortrait.texture;
		}
	}

	/// <summary>
	/// Relies on message.fb_uid still being the uid the caller just checked.
	/// </summary>
	private void SetPhoto(Texture2D texture)
	{
		ImageProfile.texture = texture;
		if (!Singleton<NetworkManager>.Instance.userPictureDictionary.ContainsKey(message.fb_uid))
		{
			Singleton<NetworkManager>.Instance.userPictureDictionary.Add(message.fb_uid, texture);
		}
	}

	/// <summary>
	/// bPressed is set before the reachability check, so an offline press also locks the row.
	/// </summary>
	public void OnPressMessageButton()
	{
		if (bPressed)
		{
			return;
		}
		bPressed = true;
		// Offline: the open popup closes and ids 10 and 4 go to POPUP_DEFINE;
		// PopupManager.Showpopup maps these to MessagePopup and ConnetionPopup. No request is
		// made.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
			{
				PopupSingleton<MessagePopup>.Instance.Close();
				POPUP_DEFINE.Add(10);
				POPUP_DEFINE.Add(4);
			}
			else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
			{
				PopupSingleton<InGameMessagePopup>.Instance.Close();
				POPUP_DEFINE.Add(10);
				POPUP_DEFINE.Add(4);
			}
			return;
		}
		string[] fbUidList = new string[1] { message.fb_uid };
		// Mode 0 reports the message only from CallBackFacebook, once the app request answers.
		if (messageType == 0)
		{
			Singleton<FacebookManager>.Instance.CallAPI_AppRequest(fbUidList, Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Message_Box_Life_Send_Api_Script"), Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Message_Box_Life_Send_Api_Script"), GameConstant.FB_SENDTYPE_SEND_LIFE, CallBackFacebook);
		}
		else if (messageType == 1)
		{
			// Example: with life 5, or isFreeLife 1, nothing is claimed and an alert shows.
			// bPressed stays true, so the row ignores presses until SetItem runs again.
			if (Singleton<LifeManager>.Instance.life >= 5 || Singleton<LifeManager>.Instance.isFreeLife == 1)
			{
				if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
				{
					PopupSingleton<MessagePopup>.Instance.ShowAlertMessage();
				}
				else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
				{
					PopupSingleton<InGameMessagePopup>.Instance.ShowAlertMessage();
				}
				return;
			}
			// The life is added locally first. The app request gets no callback, and the network
			// report is issued right after it without waiting.
			Singleton<LifeManager>.Instance.AddLife1();
			Singleton<FacebookManager>.Instance.CallAPI_AppRequest(fbUidList, Singleton<LocaleManager>.Instance.GetStr("Popup_Title_Message_Box_Life_Respond_Api_Script"), Singleton<LocaleManager>.Instance.GetStr("Popup_Description_Message_Box_Life_Respond_Api_Script"), GameConstant.FB_SENDTYPE_SEND_LIFE, null);
			Singleton<NetworkManager>.Instance.GetLifeByMessageForNetwork(message.mid, CallBackMessage);
		}
	}

	/// <summary>
	/// The report runs whatever bResult is.
	/// </summary>
	private void CallBackFacebook(bool bResult)
	{
		Singleton<NetworkManager>.Instance.GetLifeByMessageForNetwork(message.mid, CallBackMessage);
	}

	/// <summary>
	/// In any other scene nothing is handed back.
	/// </summary>
	private void CallBackMessage()
	{
		if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
		{
			PopupSingleton<MessagePopup>.Instance.Callback(this);
		}
		else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
		{
			PopupSingleton<InGameMessagePopup>.Instance.Callback(this);
		}
	}

	/// <summary>
	/// Online, close goes straight to the popup Callback with no network call; offline it behaves
	/// like the message button.
	/// </summary>
	public void OnPressCloseButton()
	{
		if (!bPressed)
		{
			bPressed = true;
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
				{
					PopupSingleton<MessagePopup>.Instance.Close();
					POPUP_DEFINE.Add(10);
					POPUP_DEFINE.Add(4);
				}
				else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
				{
					PopupSingleton<InGameMessagePopup>.Instance.Close();
					POPUP_DEFINE.Add(10);
					POPUP_DEFINE.Add(4);
				}
			}
			else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.LOBBY_SCENE)
			{
				PopupSingleton<MessagePopup>.Instance.Callback(this);
			}
			else if (GameGlobalData.CURRENT_SCENE == GameGlobalData.INGAME_SCENE)
			{
				PopupSingleton<InGameMessagePopup>.Instance.Callback(this);
			}
		}
	}
}
