/*
 * Popup holding continue and close buttons, a remaining-time label, and image-text pairs and
 * reward boxes addressed by index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIWelcomeback7DaysPopup : MonoBehaviour
{
	[SerializeField] private Button btnContinue;
	[SerializeField] private Button btnClose;
	[SerializeField] private Text txtRemainTime;
	[SerializeField] private List<UIImageTextPair> listImgTxtPair;
	[SerializeField] private List<UIWelcomeback7DaysRewardBox> listRewardBox;


	public Button BtnContinue { get { return btnContinue; } }
	public Button BtnClose { get { return btnClose; } }
	public void SetReaminTime(string text)
	{
		txtRemainTime.text = text;
	}

	/// <summary>
	/// There is no bounds check, so an index outside listRewardBox throws.
	/// </summary>
	public UIWelcomeback7DaysRewardBox GetBox(int index)
	{
		return listRewardBox[index];
	}

	/// <summary>
	/// Indexes past the list and null entries are skipped silently, but a negative index still
	/// throws.
	/// </summary>
	public void InitImageText(int index, Sprite sprite, string txt)
	{
		if (index < listImgTxtPair.Count && listImgTxtPair[index] != null)
		{
			listImgTxtPair[index].Init(sprite, txt);
		}
	}

	/// <summary>
	/// Uses the same bounds and null rule as InitImageText.
	/// </summary>
	public void SetActiveImageTextPair(int index, bool bActive)
	{
		if (index < listImgTxtPair.Count && listImgTxtPair[index] != null)
		{
			listImgTxtPair[index].gameObject.SetActive(bActive);
		}
	}

	public void SetActive(bool bActive)
	{
		this.gameObject.SetActive(bActive);
	}

}
