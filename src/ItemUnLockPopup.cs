using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player an in-game item has unlocked (id 6), queued in the lobby after the level whose
/// tutorial introduced it. The item is the first of GameGlobalData's item-tutorial flags that is
/// set (punch gun, sand shovel, cross dart, net gun, scissors); closing lowers that flag.
/// </summary>
public class ItemUnLockPopup : PopupSingleton<ItemUnLockPopup>
{
	public GameObject Switch;
	public GameObject Main;
	// One page per item, in the order of the flags above.
	public GameObject[] itemPages;
	public Image imgItem;

	private static readonly int[] itemIDs = { 2, 3, 4, 5, 15 };

	private bool isTween;
	private int current = -1;

	protected ItemUnLockPopup() { }

	static bool[] Flags()
	{
		return new[] { GameGlobalData.isPunchGunTutorial, GameGlobalData.isSandShovelGunTutorial, GameGlobalData.isCrossDartTutorial, GameGlobalData.isNetGunTutorial, GameGlobalData.isScissorsTutorial };
	}

	public void ShowPopup()
	{
		if (isTween)
			return;

		current = System.Array.IndexOf(Flags(), true);
		if (current < 0)
			return;

		for (int i = 0; i < itemPages.Length; i++)
			itemPages[i].SetActive(i == current);
		imgItem.sprite = GameUtils.GetItemIcon(itemIDs[current]);

		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP__UNLOCK;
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
		if (current == 0) GameGlobalData.isPunchGunTutorial = false;
		else if (current == 1) GameGlobalData.isSandShovelGunTutorial = false;
		else if (current == 2) GameGlobalData.isCrossDartTutorial = false;
		else if (current == 3) GameGlobalData.isNetGunTutorial = false;
		else if (current == 4) GameGlobalData.isScissorsTutorial = false;
		current = -1;
		POPUP_DEFINE.POPUP_STATE = 0;
		if (POPUP_DEFINE.IsEmpty())
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
	}
}
