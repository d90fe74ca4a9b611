/*
 * Shows a three-page privacy agreement popup whose pages are cycled by left and right buttons. The
 * play button is enabled only while the agree toggle is on, and three buttons open policy URLs.
 * ShowPopup stores the agreement callback, resets the popup and sends a funnel event whose number
 * depends on CoppaGDPRChecker.ageSkip. Pressing play saves acceptance through
 * CoppaGDPRChecker.SaveAcceptPP, sends a second funnel event, hides the popup and then invokes the
 * stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class COPPAPopup : PopupSingleton<COPPAPopup>
{
    public GameObject Switch;
    public GameObject Main;

    public Button btnLeft;
    public Button btnRight;
    public Toggle toggleAgree;
    public Button btnPlay;
    public GameObject goBtnPlayDisabled;

    /// <summary>
    /// UpdateView treats index 1 as the policy page and index 2 as the terms page, and the
    /// wrap-around in OnClickLeft and OnClickRight relies on this array's length.
    /// </summary>
    public GameObject[] goViews = new GameObject[3]; 
     
    private bool isTween = false;

    [Header("Policy Links")]
    [SerializeField]
    private Button btnPPUpdate = null;
    [SerializeField]
    private Button btnPrivacy = null;
    [SerializeField]
    private Button btnTerms = null;

    public RectTransform rtPolicy;
    public RectTransform rtTerms;

    private int currentViewIndex = 0;

    protected COPPAPopup() { }

    private Action callbackAgreed;
    public  void ShowPopup(Action OnAgreed)
    {
        callbackAgreed = OnAgreed;

        InitPopup();
        
        if (CoppaGDPRChecker.ageSkip == false)
        { Singleton<FacebookManager>.Instance.SendAppEventPPFunnel(1); }
        else { Singleton<FacebookManager>.Instance.SendAppEventPPFunnel(5); }

        Switch.SetActive(true);
    }

    void InitPopup()
    {
        // Hides the page left open by the previous showing before the index returns to 0, so only
        // one page is ever active.
        goViews[currentViewIndex].SetActive(false);
        currentViewIndex = 0;
        SetPlayButtonActive(false);

        // Clearing before adding keeps repeated ShowPopup calls from attaching the same handler
        // more than once.
        btnLeft.onClick.RemoveAllListeners();
        btnLeft.onClick.AddListener(OnClickLeft);

        btnRight.onClick.RemoveAllListeners();
        btnRight.onClick.AddListener(OnClickRight);

        toggleAgree.isOn = false;
        toggleAgree.onValueChanged.RemoveAllListeners();
        toggleAgree.onValueChanged.AddListener(OnToggleClicked);

        btnPlay.onClick.RemoveAllListeners();
        btnPlay.onClick.AddListener(OnClickPlay);

        btnPPUpdate.onClick.RemoveAllListeners();
        btnPPUpdate.onClick.AddListener(() =>
        {
            Application.OpenURL(GameConstant.urlPolicy);
        });

        btnPrivacy.onClick.RemoveAllListeners();
        btnPrivacy.onClick.AddListener(() =>
        {
            Application.OpenURL(GameConstant.urlTiltingPP);
        });

        btnTerms.onClick.RemoveAllListeners();
        btnTerms.onClick.AddListener(() =>
        {
            Application.OpenURL(GameConstant.urlTiltinTerms);
        });
        

        UpdateView();        
    }

    void OnClickLeft()
    {
        goViews[currentViewIndex].SetActive(false);
        currentViewIndex--;
		// Wraps from the first page to the last: with three pages, index 0 becomes 2.
		if(currentViewIndex<0)
		{
			currentViewIndex = goViews.Length-1;
		}
        UpdateView();
    }

    void OnClickRight()
    {
		goViews[currentViewIndex].SetActive(false);
       
        currentViewIndex++;
		// Wraps past the last page back to the first: with three pages, index 2 becomes 0.
		if(goViews.Length-1 < currentViewIndex)
		{
			currentViewIndex = 0;
		}

        UpdateView();
    }

    void OnToggleClicked(bool value)
    {
        SetPlayButtonActive(value);
    }

    void OnClickPlay()
    {
        // Acceptance is saved before the popup hides and the callback runs, so the callback
        // already sees it saved.
        Singleton<CoppaGDPRChecker>.Instance.SaveAcceptPP();


        if (CoppaGDPRChecker.ageSkip == false)
        { Singleton<FacebookManager>.Instance.SendAppEventPPFunnel(2); }
        else { Singleton<FacebookManager>.Instance.SendAppEventPPFunnel(6); }

        this.gameObject.SetActive(false);

        callbackAgreed();
    }

    void SetPlayButtonActive(bool bActive)
    {
        // Shows either the working play button or its disabled placeholder, never both at once.
        btnPlay.gameObject.SetActive(bActive);
        goBtnPlayDisabled.gameObject.SetActive(!bActive);
    }

    void UpdateView()
    {
        // Returns the policy or terms content to its anchored origin each time that page is shown.
        if (currentViewIndex == 1)
            rtPolicy.anchoredPosition = Vector2.zero;
        else if (currentViewIndex == 2)
            rtTerms.anchoredPosition = Vector2.zero;

        goViews[currentViewIndex].SetActive(true);
    }
}
