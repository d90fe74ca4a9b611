/*
 * Share-result popup that sets localized description text and a preview texture. It exposes close
 * and share buttons for the caller's handlers.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShareSuccessPopup: MonoBehaviour
{
	[SerializeField] private Text txtDesc;
	[SerializeField] private RawImage img;
	[SerializeField] private Button btnClose;
	[SerializeField] private Button btnShare;

	public void SetDesc(string desc)
	{
		// The font is updated before the text is set and the line spacing after, with 0.75 and 1.0
		// passed to LocaleManager.
		Singleton<LocaleManager>.Instance.UpdateFont(txtDesc);
		txtDesc.text = desc;
		Singleton<LocaleManager>.Instance.UpdateLineSpacing(txtDesc, 0.75f, 1.0f);
	}
		
	public void SetImage(Texture2D newTexture)
	{
		img.texture = newTexture;
	}

	public Button CloseButton { get { return btnClose; } }
	public Button ShareButton { get { return btnShare; } }
}
