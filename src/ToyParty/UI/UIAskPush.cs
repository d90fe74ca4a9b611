/*
 * Holds references to a prompt's three message variants and its yes, later and close buttons.
 * Callers toggle which message shows and attach their own handlers to the exposed buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ToyParty.UI
{
	public class UIAskPush : MonoBehaviour
	{
		[SerializeField] private GameObject goLevelClear;
		[SerializeField] private GameObject goLastLevelClear;
		[SerializeField] private GameObject goNoMoreLife;
		[SerializeField] private Button btnYes;
		[SerializeField] private Button btnLater;
		[SerializeField] private Button btnClose;

		/// <summary>
		/// Each setter toggles only its own object, so to show one message the caller must switch
		/// off the others itself.
		/// </summary>
		public void SetActiveLevelClear(bool bActive)
		{
			goLevelClear.SetActive(bActive);
		}
		public void SetActiveLastLevelClear(bool bActive)
		{
			goLastLevelClear.SetActive(bActive);
		}
		public void SetActiveNoMoreLife(bool bActive)
		{
			goNoMoreLife.SetActive(bActive);
		}
			
		public Button YesButton { get { return btnYes; }}
		public Button LaterButton { get { return btnLater; }}
		public Button CloseButton { get { return btnClose; }}
	}
}
