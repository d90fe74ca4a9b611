/*
 * Follow-up shown after the rating prompt is dismissed. The player can defer, close, or choose to
 * send feedback, which marks the review as written and opens customer support. Each of the three
 * buttons logs analytics and then closes the popup through the guarded tween.
 */
using UnityEngine;
using static GameConstant;

public class ReviewSorryPopup : PopupSingleton<ReviewSorryPopup> {
    [SerializeField] private PopupTween popupTween;

    public GameObject Main;
    public GameObject Switch;

    private bool isTween;
    protected ReviewSorryPopup()
    {
    }

    public void ShowPopup() {
		if (this.isTween) {
			return;
		}
		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE._POPUP_41;

		Singleton<Lobby>.Instance.PopupBlocker.SetActive(true);
		
		this.isTween = true;
		this.Switch.SetActive(true);
		Singleton<FacebookManager>.Instance.SendAppEventReviewPopup("3");
		this.popupTween.ShowPopup(OnShowCompleted);
	}

	private void OnShowCompleted() {
		this.isTween = false;
		Singleton<FacebookManager>.Instance.SendAppEventRatePopup(2);
	}

	/// <summary>
	/// Analytics are sent before ClosePopup's guard is checked, so a tap during a tween is still
	/// logged even though the close is ignored.
	/// </summary>
	public void OnLaterClick() {
		Singleton<FacebookManager>.Instance.SendAppEventRateClose((int)GameConstant.REVIEW_POPUP.EVALUATION_SORRY_POPUP_CLOSE_LATER);
		Singleton<FacebookManager>.Instance.SendAppEventReviewPopup("4");
		ClosePopup();
	}

	public void OnSureClick() {
		Singleton<FacebookManager>.Instance.SendAppEventRateClick(2);
		Singleton<FacebookManager>.Instance.SendAppEventReviewPopup("5");
		Singleton<LocalDataManager>.Instance.SetWriteReviewState(GameConstant.REVIEW_STATE_WRITE_COMPLETE);
		// Support opens before the close tween starts.
		CustomerSupportManager.ShowSupportRequest();
		ClosePopup();
	}

	public void OnCloseClick() {
		Singleton<FacebookManager>.Instance.SendAppEventReviewPopup("4");
		Singleton<FacebookManager>.Instance.SendAppEventRateClose((int)GameConstant.REVIEW_POPUP.EVALUATION_SORRY_POPUP_CLOSE_X);
		ClosePopup();
	}

	private void ClosePopup() {
		if (isTween) {
			return;
		}

		this.isTween = true;
		this.popupTween.ClosePopup(this.OnCloseCompleted);
	}

	private void OnCloseCompleted() {
		this.isTween = false;
		this.Switch.SetActive(false);

		POPUP_DEFINE.POPUP_STATE = POPUP_DEFINE._POPUP_NONE;

		// Another queued popup keeps the lobby blocker up.
		if (POPUP_DEFINE.IsEmpty()) {
			Singleton<Lobby>.Instance.PopupBlocker.SetActive(false);
		}
	}
}
