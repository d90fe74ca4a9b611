using UnityEngine;

/// <summary>
/// Board input for the in-game items: whether an item's effect is playing, whether the finger is
/// down while aiming, and the aiming marks it leaves.
/// </summary>
public class InputManager : Singleton<InputManager>
{
	protected InputManager() { }

	public bool isItemActive;
	public bool isItemTouchDown;

	public GameObject itemFingerEffect;
	public GameObject shovelObject;

	public void ResetItemFingerEffect()
	{
		if (itemFingerEffect != null)
		{
			itemFingerEffect.SetActive(false);
		}
	}

	public void ResetShovelObject()
	{
		if (shovelObject != null)
		{
			shovelObject.SetActive(false);
		}
	}
}
