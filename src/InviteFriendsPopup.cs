using UnityEngine;

/// <summary>
/// Asks the player to invite friends (id 76). Invite opens the friend invitation once the player
/// is logged in to Facebook, and starts the Facebook login otherwise.
/// </summary>
public class InviteFriendsPopup : PopupSingleton<InviteFriendsPopup>
{
	public GameObject Switch;
	public GameObject Main;

	private bool isTween;
	private bool invite;

	protected InviteFriendsPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		invite = false;
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = 76;
		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
	}

	public void OnClickInvite()
	{
		if (isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		invite = true;
		Close();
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
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		if (invite)
		{
			invite = false;
			if (Application.internetReachability == NetworkReachability.NotReachable)
				POPUP_DEFINE.Add(POPUP_DEFINE.POPUP__CONNECTION_ALERT);
			else if (Singleton<FacebookManager>.Instance.isFBLogin)
				POPUP_DEFINE.Add(5);
			else
				Singleton<FacebookManager>.Instance.CallFBLogin();
		}
		if (POPUP_DEFINE.IsEmpty())
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
	}
}
