using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Once-a-day notice that the treasure map is open (id 52). The lobby writes the time left into
/// timeText while it shows; Go closes it and enters the treasure map.
/// </summary>
public class TreasureOpenPopup : PopupSingleton<TreasureOpenPopup>
{
	public GameObject Switch;
	public GameObject Main;
	public Text timeText;

	private bool isTween;
	private bool goToMap;

	protected TreasureOpenPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		goToMap = false;
		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP__TREASURE_OREN_CHANCE_POPUP;
		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
	}

	public void OnClickGo()
	{
		if (isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		goToMap = true;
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
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);

		if (goToMap && !GameGlobalData.isTreasureMap)
			Singleton<Lobby>.Instance.CilckTreasureBoxButton();
		goToMap = false;
	}
}
