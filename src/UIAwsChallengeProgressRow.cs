/*
 * Drives one tier row of the challenge progress screen: slider, progress label, reward and
 * sold-out icons, gift-card image and a go button, each set by the caller. SetSoldOut bundles the
 * whole ended state into one call.
 */
using UnityEngine;
using UnityEngine.UI;

// AWS 진행상황 UI Row에 들어가는 가능이 모여있는 곳
public class UIAwsChallengeProgressRow : MonoBehaviour
{
    #region fields
    [SerializeField] private Slider slider;
    [SerializeField] private Text txtProgress;
    [SerializeField] private GameObject goRewardIcon;
    [SerializeField] private GameObject goSoldOutIcon;
    [SerializeField] private Image imgGiftCard;
    [SerializeField] private Button btnGo;
    #endregion

    public Button ButtonGo { get { return btnGo; }}

	public void SetActiveRow(bool bActive)
	{
		this.gameObject.SetActive(bActive);
	}

    /// <summary>
    /// Only sets the slider value; nothing is shown or hidden.
    /// </summary>
    public void SetActiveSliderValue(float value)
    {
        slider.value = value;
    }

    public void SetProgressText(string text)
    {
        txtProgress.text = text;
    }

    public void SetActiveRewardIcon(bool bActive)
    {
        goRewardIcon.SetActive(bActive);
    }

    public void SetActiveSoldOutIcon(bool bActive)
    {
        goSoldOutIcon.SetActive(bActive);
    }

    /// <summary>
    /// Changes only interactability, and the button stays visible.
    /// </summary>
    public void SetActiveGoButton(bool bActive)
    {
        btnGo.interactable = bActive;
    }

    // AWS SALE 종료 체크
    public void SetSoldOut(bool bSoldOut)
    {
        // The text and slider are reset only when ending. Passing false leaves the previous text
        // and value, so the caller restores them.
        if (bSoldOut)
        {
            txtProgress.text = "Challenge ended";
            slider.value = 0;
        }
        SetActiveGoButton(!bSoldOut);
        SetActiveSoldOutIcon(bSoldOut);
        // Ended rows dim the gift card to half alpha, and the tint is reset to white in both
        // cases.
        imgGiftCard.color = new Color(1, 1, 1, bSoldOut ? 0.5f : 1f);
    }
}
