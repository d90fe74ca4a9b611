/*
 * Fills a gacha result card with the costume icon, grade and count, then animates a progress gauge
 * from the count before this draw to the count after it. SetCard reactivates the card root itself,
 * and reskins the ball halves only when both images are assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GachaBallCard : MonoBehaviour 
{
	public GameObject CardRoot;

	public Image CostumeImage;
	public Image GradeImage;
	public Text CostumeText;

	public Text GuageText;
	public Slider GuageSlider;

	public Image UpBallImage;
	public Image DownBallImage;

	public void SetActiveCard(bool bActive)
	{
		CardRoot.SetActive(bActive);
	}

	public void SetCard(int id, int itemCount, string grade, int nowCount, int maxCount, int ballIDX, bool isOpenAni = false, int dupleCardCount = 0)
	{
		if (CardRoot.activeSelf == false)
			SetActiveCard (true);
		
        CostumeImage.sprite = Singleton<ImageManager>.Instance.GetIconImage(id);
		GradeImage.sprite = Singleton<ImageManager>.Instance.GetGradeImage(grade);
		CostumeText.text = "x" + itemCount.ToString ();

		// Example: nowCount 7, itemCount 2, dupleCardCount 1, maxCount 10 gives a target of 6/10 =
		// 0.6, a start of (7-3)/10 = 0.4 and the label "6/10".
		float tempSlider = (float)(nowCount - dupleCardCount) / (float)maxCount;
		float tempPreSlider = (float)(nowCount - (itemCount + dupleCardCount))/ (float)maxCount;
		// At or past full, the label reads max/max and the target is held at 1.
		if (tempSlider >= 1.0f) 
		{
			GuageText.text = maxCount.ToString() + "/" + maxCount.ToString();
			tempSlider = 1.0f;
		}
		else		
			GuageText.text =  (nowCount - dupleCardCount).ToString () + "/" + maxCount.ToString ();

		// DOKill stops a gauge tween left from an earlier SetCard so it cannot fight the new start
		// value.
		GuageSlider.DOKill ();
		GuageSlider.value = tempPreSlider;

		// With isOpenAni the gauge stays at the start value and no tween runs.
		if (!isOpenAni)
			GuageSlider.DOValue (tempSlider, 1.0f);
		
		if (UpBallImage != null  && DownBallImage != null ) {
			UpBallImage.sprite = Singleton<ImageManager>.Instance.GachaBallUpImage [ballIDX];
			DownBallImage.sprite = Singleton<ImageManager>.Instance.GachaBallDownImage [ballIDX];
		}
	}
}
