using UnityEngine;

/// <summary>
/// Explains the free or the coin capsule draw, over the gacha popup; the gacha popup keeps the
/// popup state and blocker while it is open.
/// </summary>
public class GachaInfoPopup : PopupSingleton<GachaInfoPopup>
{
	public enum TYPE
	{
		FREE = 0,
		COIN,
	}

	public GameObject Switch;
	public GameObject Main;
	public GameObject freeInfoObject;
	public GameObject coinInfoObject;

	private bool isTween;

	protected GachaInfoPopup() { }

	public void ShowPopup(TYPE type)
	{
		if (isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		freeInfoObject.SetActive(type == TYPE.FREE);
		coinInfoObject.SetActive(type == TYPE.COIN);

		isTween = true;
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
	}
}
