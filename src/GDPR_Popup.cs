using UnityEngine;

/// <summary>
/// Privacy consent at the title for players in GDPR countries. It cannot be dismissed: the OK
/// button appears only once the player ticks the consent toggle, and only that OK records consent
/// (CoppaGDPRChecker.SaveAcceptPP) and lets the start continue through onFinished.
/// </summary>
public class GDPR_Popup : PopupSingleton<GDPR_Popup>
{
	public GameObject Switch;
	[SerializeField] UIGDPRPopup ui;

	private bool isTween;
	private System.Action onFinishedHandler;

	protected GDPR_Popup() { }

	public void ShowPopup(System.Action onFinished)
	{
		if (isTween)
			return;

		onFinishedHandler = onFinished;

		ui.ToggleAccept.onValueChanged.RemoveAllListeners();
		ui.ToggleAccept.isOn = false;
		ui.SetActiveBtnOK(false);
		ui.ToggleAccept.onValueChanged.AddListener(ui.SetActiveBtnOK);

		// The text beside the toggle flips it as well.
		ui.BtnAccept.onClick.RemoveAllListeners();
		ui.BtnAccept.onClick.AddListener(() => ui.ToggleAccept.isOn = !ui.ToggleAccept.isOn);
		ui.BtnOK_On.onClick.RemoveAllListeners();
		ui.BtnOK_On.onClick.AddListener(OnClickOK);
		ui.BtnPolicy.onClick.RemoveAllListeners();
		ui.BtnPolicy.onClick.AddListener(() => Application.OpenURL(GameConstant.urlPolicy));

		Dorteria.GDPR.GDPR_Json data = Singleton<CoppaGDPRChecker>.Instance.gdprData;
		if (data != null && data.gdpr_dorteria != null)
		{
			ui.SetDesc(data.gdpr_dorteria.text_1, data.gdpr_dorteria.text_2);
		}
		ui.SetOrderInLayer(GameUtils.GetBlockerOrderInLayer() + 1);

		GameUtils.ShowPopupBlocker(true);
		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
	}

	private void OnClickOK()
	{
		if (isTween || !ui.ToggleAccept.isOn)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		Singleton<CoppaGDPRChecker>.Instance.SaveAcceptPP();

		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);
		GameUtils.ShowPopupBlocker(false);

		System.Action handler = onFinishedHandler;
		onFinishedHandler = null;
		if (handler != null)
			handler();
	}
}
