/*
 * Box view with a pivot transform for effects and two buttons, tap-to-open and claim. Each button
 * is shown or hidden on its own, and callers wire them.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWelcomeback7DaysBox : MonoBehaviour 
{
	[SerializeField] private Transform fxPiviot;
	[SerializeField] private Button btnTapToOpen;
	[SerializeField] private Button btnClaim;

	public void SetActive(bool bActive)
	{
		this.gameObject.SetActive(bActive);
	}

	public Transform FxPivot { get { return fxPiviot; } }

	public Button BtnTapToOpen { get { return btnTapToOpen; } }
	/// <summary>
	/// Hides the whole button object, not just its interactability, and the claim toggle below does
	/// the same.
	/// </summary>
	public void SetActiveBtnTapToOpen(bool bActive)
	{
		btnTapToOpen.gameObject.SetActive(bActive);
	}

	public Button BtnClaim { get { return btnClaim; } }
	public void SetActiveBtnClaim(bool bActive)
	{
		btnClaim.gameObject.SetActive(bActive);
	}
}
