/*
 * Lobby rating prompt. The player picks a star count, then either opens the store page, which
 * marks the review as written, or dismisses the prompt, which queues the sorry popup. Each open
 * and close runs through popupTween with isTween as the guard. After closing, the lobby blocker is
 * lowered only when no other popup is queued.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using static GameConstant;
using UnityEngine;
public class ReviewPopup : PopupSingleton<ReviewPopup> {
    [SerializeField] private PopupTween popupTween;

    public GameObject Main;
    public GameObject Switch;

    public Button buttonRate;
    public GameObject finger;
	private bool isTween;
	/// <summary>
	/// Holds the 1-based star count set by OnStarClick; stays -1 until a star is tapped.
	/// </summary>
	private int rate = -1;

	public List<GameObject> listStarts = new List<GameObject>();

    protected ReviewPopup()
    {
    }

	private void Initialize() {
	}

	public void ShowPopup() {
		if (this.isTween) {
			return;
		}

		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE._POPUP_40;

		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		Singleton<FacebookManager>.Instance.SendAppEventReviewPopup("0");

		this.Initialize();
		this.isTween = true;
		this.Switch.SetActive(true);
		this.popupTween.ShowPopup(OnShowCompleted);
	}

	private void OnShowCompleted() {
		this.isTween = false;

		Singleton<FacebookManager>.Instance.SendAppEventRatePopup(1);
	}

	/// <summary>
	/// index is 0-based: index 2 sets rate to 3, shows the first three stars and hides the rest.
	/// The first tap also hides the finger hint and reveals the rate button.
	/// </summary>
	public void OnStarClick(int index) {
		this.finger.SetActive(false);
		this.buttonRate.gameObject.SetActive(true);
		this.rate = index + 1;
		for (int i = 0; i < this.listStarts.Count; i++) {
			this.listStarts[i].SetActive((i <= index));
		}
	}

	public void OnRateItClick() {
		if (isTween) {
			return;
		}

		// Blocks a second tap; OpenAppStore clears the flag again before closing, so ClosePoup's
		// guard lets the close through.
		this.isTween = true;

		Singleton<FacebookManager>.Instance.SendAppEventRateClick(1);

		OpenAppStore();
	}

	/// <summary>
	/// Queues the sorry popup, then closes. isTween is cleared first, so the close goes ahead even
	/// while a show tween is still running.
	/// </summary>
	private void OpenSorryPopup() {
		this.isTween = false;
		POPUP_DEFINE.Add(POPUP_DEFINE._POPUP_41);
		ClosePoup();
	}

	private void OpenAppStore() {
		this.isTween = false;

		Singleton<FacebookManager>.Instance.SendAppEventReviewPopup("2");
		Singleton<LocalDataManager>.Instance.SetWriteReviewState(GameConstant.REVIEW_STATE_WRITE_COMPLETE);

		// Picks one of two store links according to Version_TP's isAmazon flag.
		if (Singleton<Version_TP>.Instance.isAmazon)
        {
			Application.OpenURL("amzn://apps/android?p=com.dorteria.toyparty");
		}
		else
        {
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.dorteria.toyparty");
		}

		ClosePoup();
	}

	public void OnCloseClick() {
		Singleton<Lobby>.Instance.reviewRate = 0;
		Singleton<FacebookManager>.Instance.SendAppEventReviewPopup("1");
		Singleton<FacebookManager>.Instance.SendAppEventRateClose(1);

		OpenSorryPopup();
	}

	private void ClosePoup() {
		if (isTween) {
			return;
		}

		this.isTween = true;
		this.popupTween.ClosePopup(OnCloseCompleted);
	}

	private void OnCloseCompleted() {
		this.isTween = false;
		this.Switch.SetActive(false);

		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE._POPUP_NONE;

		// A queued popup, such as the sorry popup, keeps the blocker up.
		if (POPUP_DEFINE.IsEmpty()) {
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
		}
	}
}
