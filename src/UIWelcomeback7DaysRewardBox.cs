/*
 * One day's box in the seven-day view: box sprite, completed mark, arrow and day label. It also
 * exposes a pivot transform for a completed effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWelcomeback7DaysRewardBox : MonoBehaviour
{
	[SerializeField] private Image imgBox;
	[SerializeField] private GameObject goCompletedIcon;
	[SerializeField] private Transform trFXCompletedPivot;
	[SerializeField] private GameObject goArrow;
	[SerializeField] private Text txtDay;

	public void SetBoxImage(Sprite newImage)
	{
		imgBox.sprite = newImage;
	}

	public void SetActiveCompletedIcon(bool bActive)
	{
		goCompletedIcon.SetActive(bActive);
	}

	/// <summary>
	/// Exposed so callers can place the completed effect at this transform.
	/// </summary>
	public Transform FXCompletedPivot { get { return trFXCompletedPivot; } }

	public void SetActiveArror(bool bActive)
	{
		goArrow.SetActive(bActive);
	}

	public void SetDayText(string txt)
	{
		txtDay.text = txt;
	}
}
