using UnityEngine;

/// <summary>
/// Gives a refill of lives the first time the player runs out (id 26, lobby). The gift is taken
/// once per account: claiming marks it on the server and on the device.
/// </summary>
public class FreeLifePopup : PopupSingleton<FreeLifePopup>
{
	public GameObject Switch;
	public GameObject Main;

	private bool isTween;

	protected FreeLifePopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		// Already taken: nothing to give.
		if (Singleton<NetworkManager>.Instance.IsEarnFreeLifeForFirstZeroLife())
			return;

		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = 26;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
	}

	public void OnClickClaim()
	{
		if (isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		InGameFreeLifePopup.ClaimFreeLife(0);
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

		if (POPUP_DEFINE.IsEmpty())
		{
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
		}
	}
}
