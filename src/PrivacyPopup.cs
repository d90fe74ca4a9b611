/*
 * Shows a consent popup that collects an age from a slider and an agreement, plus a read-more
 * panel that displays either the privacy pages or the terms page. ShowPopup stores the close
 * callback, resets the panel and every button listener through InitPopup, then activates Switch.
 * OnClickAgreed hides Switch, saves the acceptance and the chosen age through CoppaGDPRChecker,
 * sends a funnel event and invokes the stored callback. The read-more handlers share readMoreType,
 * which decides which page objects ShowReadMore turns on and whether OnClickNext may swap between
 * the two privacy pages.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PrivacyPopup : PopupSingleton<PrivacyPopup>
{
	/// <summary>
	/// Switch is turned on by ShowPopup and off on agreement; Main is the consent page, hidden
	/// while the read-more panel is open and shown again on close.
	/// </summary>
	public GameObject Switch;
	public GameObject Main;

	private bool isTween = false;

	[Header("개인정보 팝업")]
	public Slider sliderAge;
	public Text txtAge;
	public Button btnAgreed;
	public Button btnPriacy; 
	public Button btnTerms;

	[Header("자세히 팝업")]
	public GameObject goReadMore;
	public GameObject goTxtPP;
	public GameObject goTxtTerms;

	public Button btnClose;

	public GameObject goPPUpdate;
	public GameObject goPPTilting;
	public GameObject goTermsOfService;
	public RectTransform rtPPTilting;
	public RectTransform rtTerms;
	public Button btnPrev;
	public Button btnNext;

	[Header("Policy Links")]
	[SerializeField] Button btnLinkPPUpdate;
	[SerializeField] Button btnLinkPrivacy;
	[SerializeField] Button btnLinkTerms;

	private enum ReadMoreType
	{
		None = -1,
		PrivacyPolicy,
		TermsOfService,
	}

	private readonly string TITLE_TERMS_OF_SERVICE = "Terms of service";
	private readonly string TITLE_PRIVACY_POLICY = "Privacy Policy";
	private readonly int DEFAULT_AGE = 30;

	/// <summary>
	/// Stays None until the privacy or terms button is clicked, and is always set before
	/// ShowReadMore, which reads it to choose pages.
	/// </summary>
	private ReadMoreType readMoreType = ReadMoreType.None;
	/// <summary>
	/// OnClickAgreed invokes this directly, so ShowPopup must be given a non-null action before the
	/// agree button can be used.
	/// </summary>
	private Action callbackOnPopupClosed;

	protected PrivacyPopup() { }
	public void ShowPopup(Action OnClosedPopup)
	{
		Singleton<FacebookManager>.Instance.SendAppEventPPFunnel(1);

		callbackOnPopupClosed = OnClosedPopup;
		InitPopup();

		Switch.SetActive(true);
	}

	private void InitPopup()
	{
		goReadMore.SetActive(false);

		// Each listener list is cleared before adding, so calling ShowPopup again does not stack
		// duplicate handlers.
		sliderAge.onValueChanged.RemoveAllListeners();
		sliderAge.onValueChanged.AddListener(OnSliderChange);
		// Assigning a value the slider already holds raises no onValueChanged, so the label is
		// also refreshed by the direct call below.
		sliderAge.value = DEFAULT_AGE;
		OnSliderChange(DEFAULT_AGE);

		btnAgreed.onClick.RemoveAllListeners();
		btnAgreed.onClick.AddListener(OnClickAgreed);

		btnPriacy.onClick.RemoveAllListeners();
		btnPriacy.onClick.AddListener(OnClickPP);

		btnTerms.onClick.RemoveAllListeners();
		btnTerms.onClick.AddListener(OnClickTerms);

		btnNext.onClick.RemoveAllListeners();
		btnNext.onClick.AddListener(OnClickNext);

		btnPrev.onClick.RemoveAllListeners();
		// btnPrev runs the same toggle as btnNext; with only two privacy pages, swapping in either
		// direction lands on the other page.
		btnPrev.onClick.AddListener(OnClickNext);

		btnClose.onClick.RemoveAllListeners();
		btnClose.onClick.AddListener(OnClickCloseReadMore);

		// Policy Links
		{
			btnLinkPPUpdate.onClick.RemoveAllListeners();
			btnLinkPPUpdate.onClick.AddListener(() => { Application.OpenURL(GameConstant.urlPolicy); });

			btnLinkPrivacy.onClick.RemoveAllListeners();
			btnLinkPrivacy.onClick.AddListener(() => { Application.OpenURL(GameConstant.urlTiltingPP); });

			btnLinkTerms.onClick.RemoveAllListeners();
			btnLinkTerms.onClick.AddListener(() => { Application.OpenURL(GameConstant.urlTiltinTerms); });
		}
	}

	private void OnClickAgreed()
	{
		Switch.gameObject.SetActive(false);

		Singleton<CoppaGDPRChecker>.Instance.SaveAcceptPP();
		// The slider value is cast to int before saving, and both saves happen before the funnel
		// event and the callback.
		Singleton<CoppaGDPRChecker>.Instance.SaveCoppaYearMonthByAge((int)sliderAge.value);

		Singleton<FacebookManager>.Instance.SendAppEventPPFunnel(2);
		callbackOnPopupClosed();
	}

	private void OnSliderChange(float value)
	{
		// Reads sliderAge.value rather than the parameter; InitPopup's direct call comes after the
		// value is assigned, so the label still shows it.
		txtAge.text = sliderAge.value.ToString();
	}

	private void OnClickPP()
	{
		Singleton<FacebookManager>.Instance.SendAppEventPPFunnel(90);
		readMoreType = ReadMoreType.PrivacyPolicy;
		ShowReadMore();
	}

	private void OnClickTerms()
	{
		Singleton<FacebookManager>.Instance.SendAppEventPPFunnel(91);
		readMoreType = ReadMoreType.TermsOfService;
		ShowReadMore();
	}

	private void ShowReadMore()
	{
		// Privacy opens on goPPUpdate with goPPTilting hidden, and terms shows only
		// goTermsOfService; both scroll contents are reset to their start by zeroing
		// anchoredPosition.
		goPPUpdate.SetActive(readMoreType == ReadMoreType.PrivacyPolicy);
		goPPTilting.SetActive(false);

		goTermsOfService.SetActive(readMoreType == ReadMoreType.TermsOfService);

		goTxtPP.SetActive(readMoreType == ReadMoreType.PrivacyPolicy);
		goTxtTerms.SetActive(readMoreType == ReadMoreType.TermsOfService);

		rtPPTilting.anchoredPosition = Vector2.zero;
		rtTerms.anchoredPosition = Vector2.zero;

		goReadMore.SetActive(true);
		Main.SetActive(false);
	}

	private void OnClickCloseReadMore()
	{
		goReadMore.SetActive(false);
		Main.SetActive(true);
	}

	private void OnClickNext()
	{
		// Terms has a single page, so paging does nothing there; for privacy the two pages swap,
		// and goPPTilting is scrolled back to its start each time it is shown.
		if (readMoreType == ReadMoreType.TermsOfService)
		{
			return;
		}

		if (goPPUpdate.activeSelf)
		{
			goPPUpdate.SetActive(false);
			goPPTilting.SetActive(true);

			rtPPTilting.anchoredPosition = Vector2.zero;
		}
		else
		{
			goPPUpdate.SetActive(true);
			goPPTilting.SetActive(false);
		}
	}
}
