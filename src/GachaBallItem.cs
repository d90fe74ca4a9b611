/*
 * Shows one gacha reward's icon and amount, with ball halves picked by ballIDX when both images
 * exist.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaBallItem : MonoBehaviour 
{
	public Image ItemImage;
	public Text ItemText;

	public Image UpBallImage;
	public Image DownBallImage;

	public void SetBallItem(int id, int num, int ballIDX)
	{
		ItemImage.sprite = Singleton<ImageManager>.Instance.GetIconImage(id);
		// Below 1800 the raw count is shown, from 1800 to 3599 whole minutes (2700 → "45min"), and
		// from 3600 truncated hours (5400 → "1hr").
		if(num < 1800)
			ItemText.text = "x" + num.ToString();
		else if(num < 3600)
			ItemText.text = (num/ 60).ToString() + "min";
		else
			ItemText.text = (num/ 60/ 60).ToString() + "hr";

		if(UpBallImage != null  && DownBallImage != null )
		{
			UpBallImage.sprite = Singleton<ImageManager>.Instance.GachaBallUpImage[ballIDX];
			DownBallImage.sprite = Singleton<ImageManager>.Instance.GachaBallDownImage[ballIDX];
		}
	}
}
