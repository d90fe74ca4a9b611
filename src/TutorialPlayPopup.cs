using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-game tutorial card. tutoIDX picks the page: 1 jack, 2 tile and 3 top-spin are steps of the
/// level tutorial (their title and description are set by TutorialManager, and closing moves the
/// tutorial to its next step); 4 shield, 5 color paper and 6 both are the treasure level obstacle
/// tutorials, shown once by themselves and again from the obstacle button (isShowButton).
/// </summary>
public class TutorialPlayPopup : PopupSingleton<TutorialPlayPopup>
{
	public GameObject Switch;
	public GameObject Main;
	public Text titleText;
	public Text descriptionText;
	// Page of tutoIDX n is tutoPages[n - 1].
	public GameObject[] tutoPages;

	public int tutoIDX;
	public bool isShowButton;

	private bool isTween;

	protected TutorialPlayPopup() { }

	public void ShowPopup()
	{
		if (isTween)
			return;

		for (int i = 0; i < tutoPages.Length; i++)
			tutoPages[i].SetActive(i == tutoIDX - 1);
		titleText.gameObject.SetActive(tutoIDX <= 3);
		descriptionText.gameObject.SetActive(tutoIDX <= 3);

		GameUtils.ShowPopupBlocker(true);
		isTween = true;
		Switch.SetActive(true);
		GetComponent<PopupTween>().ShowPopup(TweenComp);
	}

	void TweenComp()
	{
		isTween = false;
	}

	public void Close()
	{
		if (isTween)
			return;

		AudioManager.PlayEffect(SoundCommon.BUTTON_CLICK);
		isTween = true;
		GetComponent<PopupTween>().ClosePopup(TweenCompClose);
	}

	void TweenCompClose()
	{
		isTween = false;
		Switch.SetActive(false);
		if (POPUP_DEFINE.IsEmpty())
			GameUtils.ShowPopupBlocker(false);

		if (tutoIDX >= 4)
		{
			// Seen once; from now on it opens only from the obstacle button.
			PlayerPrefs.SetInt(tutoIDX == 4 ? "ShowSheildTutorial" : tutoIDX == 5 ? "ShowColorPaperTutorial" : "ShowSheildColorPaperTutorial", 1);
			Singleton<GamePlay>.Instance.ObstacleTutorialButtonObject.SetActive(true);
		}
		else if (!isShowButton)
		{
			Singleton<TutorialManager>.Instance.CLoseNextStep();
		}
		isShowButton = false;
	}
}
