/*
 * Shows a goal's icon with exactly one of its two completion markers active.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGoalIcon : MonoBehaviour
{
	[SerializeField] private Image imgIcon;
	[SerializeField] private GameObject goComplete;
	[SerializeField] private GameObject goNotComplete;

	public void Init(Sprite icon, bool isComplete)
	{
		imgIcon.sprite = icon;
		goComplete.SetActive(isComplete);
		goNotComplete.SetActive(!isComplete);
	}
}
