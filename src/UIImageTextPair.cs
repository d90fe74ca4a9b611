/*
 * Sets a sprite and a count label together in one Init call.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIImageTextPair : MonoBehaviour
{
	public Image imgIcon;
	public Text txtCount;

	public void Init(Sprite newSprite, string count)
	{
		imgIcon.sprite = newSprite;
		txtCount.text = count;
	}
}
