using System.Collections;
using UnityEngine;

/// <summary>
/// Cross promotion of other apps: the studio promotion set by game-init options (telviLixCrossPromotion)
/// with its downloaded picture, and the target app of the promotion popup.
/// </summary>
public class CrossPromotionManager : Singleton<CrossPromotionManager>
{
	protected CrossPromotionManager() { }

	// Steps of the promotion popup's app event.
	public static class EventKind
	{
		public const int Popup = 0;
		public const int Hit = 1;
		public const int Close = 2;
	}

	// The promotion popup's target app and icons; set once its promotion data has loaded.
	[HideInInspector] public bool isCrossPromotionSuceess;
	[HideInInspector] public string TargetAppUrl = string.Empty;
	[HideInInspector] public string TargetProjectCode = string.Empty;
	[HideInInspector] public string TargetProjectID = string.Empty;
	[HideInInspector] public Texture CM_SmallIcon;
	[HideInInspector] public Texture CM_LageIconIcon;

	public StudioCrossPromotionInfo telviLixCrossPromotion = new StudioCrossPromotionInfo();
	[HideInInspector] public Texture2D texStudioCrossPromotionImage;

	private bool isLoadingStudioImage;

	/// <summary>
	/// Downloads the studio promotion's picture once, when the promotion is on.
	/// </summary>
	public void CheckStudioCrossPromotion()
	{
		if (!telviLixCrossPromotion.enabled || string.IsNullOrEmpty(telviLixCrossPromotion.urlImage)
			|| texStudioCrossPromotionImage != null || isLoadingStudioImage)
		{
			return;
		}
		StartCoroutine(LoadStudioImage(telviLixCrossPromotion.urlImage));
	}

	IEnumerator LoadStudioImage(string url)
	{
		isLoadingStudioImage = true;
		WWW www = new WWW(url);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			texStudioCrossPromotionImage = www.texture;
		}
		isLoadingStudioImage = false;
	}

	/// <summary>
	/// The store link for this build's store, or null when there is none.
	/// </summary>
	public string GetStudioPromotionURL()
	{
		string url = Singleton<Version_TP>.Instance.isAmazon ? telviLixCrossPromotion.urlAWS : telviLixCrossPromotion.urlAOS;
		return string.IsNullOrEmpty(url) ? null : url;
	}
}
