using UnityEngine;

/// <summary>
/// Invites a guest to connect Facebook (id 25). The app events carry the reason the lobby set in
/// FBLoginAppEventString; a successful login brings the success notice (id 22) after the lobby
/// reloads.
/// </summary>
public class FBLoginPopup : PopupSingleton<FBLoginPopup>
{
	public GameObject Switch;
	public GameObject Main;

	private bool isTween;
	private bool isLoginClicked;

	protected FBLoginPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		isLoginClicked = false;
		Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN(GameGlobalData.FBLoginAppEventString, 0);

		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = 25;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
	}

	public void OnClickLogin()
	{
		if (isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		isLoginClicked = true;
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

		if (isLoginClicked)
		{
			isLoginClicked = false;
			// Offline the login cannot start, so the connection notice is shown instead.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				POPUP_DEFINE.Add(4);
			}
			else
			{
				Singleton<FacebookManager>.Instance.SendAppEventFBLOGIN(GameGlobalData.FBLoginAppEventString, 1);
				Singleton<FacebookManager>.Instance.CallFBLogin();
			}
		}

		if (POPUP_DEFINE.IsEmpty())
		{
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
		}
	}
}
