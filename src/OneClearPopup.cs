using System.Collections;
using UnityEngine;

/// <summary>
/// One-clear event info (id 67), drawn by UIOneClearPopup: the three hat steps with their rewards,
/// the player's step on the gauge and the time left. After a step-up the gauge fills to the new
/// step and that step lights up.
/// </summary>
public class OneClearPopup : PopupSingleton<OneClearPopup>
{
	public GameObject Switch;
	public GameObject Main;
	public UIOneClearPopup uiPopup;
	public float gaugeTime = 1.0f;

	private bool isTween;

	protected OneClearPopup() { }

	void Awake()
	{
		uiPopup.BtnOK.onClick.AddListener(Close);
		uiPopup.BtnClose.onClick.AddListener(Close);
	}

	public void ShowPopup()
	{
		if (isTween)
			return;

		OneClearBoosterInfo info = GameGlobalData.oneClearInfo;
		uiPopup.Initialize();
		uiPopup.SetRemainTime(info.remainTime.Value);
		int step = Mathf.Clamp(info.step.Value, 0, 3);
		bool stepUp = info.stepUp.showPopupStepUp && step > 0;
		info.stepUp.isStepUp = false;
		info.stepUp.showPopupStepUp = false;
		uiPopup.SetSliderValue((stepUp ? step - 1 : step) / 3f);

		GameUtils.ShowPopupBlocker(true);
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE.POPUP__ONE_CLEAR_INFO;
		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(() =>
		{
			isTween = false;
			if (stepUp)
				StartCoroutine(FillGauge(step));
			else if (step > 0)
				uiPopup.ActiveStayFX(step);
		});
	}

	IEnumerator FillGauge(int step)
	{
		for (float t = 0; t < gaugeTime; t += Time.deltaTime)
		{
			uiPopup.SetSliderValue((step - 1 + uiPopup.CurveSilder.Evaluate(t / gaugeTime)) / 3f);
			yield return null;
		}
		uiPopup.SetSliderValue(step / 3f);
		uiPopup.ActiveStepUpFX(step);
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
		StopAllCoroutines();
		Switch.SetActive(false);
		POPUP_DEFINE.POPUP_STATE = 0;
		if (POPUP_DEFINE.IsEmpty())
			GameUtils.ShowPopupBlocker(false);
	}
}
