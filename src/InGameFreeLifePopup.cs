using UnityEngine;

/// <summary>
/// In-game version of the first-zero-life gift, queued by the fail popup when the last life is
/// gone. lifeLocation is where it was offered (0 lobby, otherwise in game) for the app event.
/// </summary>
public class InGameFreeLifePopup : PopupSingleton<InGameFreeLifePopup>
{
	public GameObject Switch;
	public GameObject Main;

	public int lifeLocation = 0;

	private bool isTween;

	protected InGameFreeLifePopup() { }

	/// <summary>
	/// Refills the lives and marks the once-per-account gift as taken, on the device and the server.
	/// </summary>
	public static void ClaimFreeLife(int location)
	{
		if (Singleton<NetworkManager>.Instance.IsEarnFreeLifeForFirstZeroLife())
			return;

		Singleton<NetworkManager>.Instance.SetEarnFreeLifeForFirstZeroLife();
		Singleton<LifeManager>.Instance.AddLifeMax();
		Singleton<FacebookManager>.Instance.SendAppEventFreeLife(location, "FIRST_ZERO_LIFE", GameGlobalData.NowPlayLevel.ToString());
	}

	public void ShowPopup()
	{
		if (isTween)
			return;

		GameUtils.ShowPopupBlocker(true);
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_LIST.InGamFreeLife;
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
		ClaimFreeLife(lifeLocation);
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
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP_LIST.NONE;

		if (POPUP_DEFINE.IsEmpty())
		{
			GameUtils.ShowPopupBlocker(false);
		}
	}
}
