using UnityEngine;

/// <summary>
/// Introduces quests once, when the player first reaches the quest level (id 38). Closing it plays
/// the lobby's bunny animation next to the quest button.
/// </summary>
public class BunnyQuestPopup : PopupSingleton<BunnyQuestPopup>
{
	public GameObject Switch;
	public GameObject Main;

	public bool isTween = false;

	protected BunnyQuestPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		isTween = true;
		POPUP_DEFINE.POPUP_STATE = 38;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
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
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;

		if (POPUP_DEFINE.IsEmpty())
		{
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
		}

		Singleton<Lobby>.Instance.BunnyAniMation();
	}
}
