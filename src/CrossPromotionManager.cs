using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cross promotion of other apps: the studio promotion set by game-init options (telviLixCrossPromotion)
/// with its downloaded picture, and the target app of the promotion popup, also from game-init options.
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
	/// Loads the promotion popup's target from the game-init options: its store link
	/// (crosspromotion_url_aos), project code and id, and its small and large icons
	/// (crosspromotion_icon_small, crosspromotion_icon_large) when given. Loaded once.
	/// </summary>
	public void LoadCrossPromotion(Dictionary<string, string> options)
	{
		string url;
		if (isCrossPromotionSuceess || !options.TryGetValue("crosspromotion_url_aos", out url) || string.IsNullOrEmpty(url))
		{
			return;
		}
		TargetAppUrl = url;
		TargetProjectCode = options.ContainsKey("crosspromotion_code") ? options["crosspromotion_code"] : string.Empty;
		TargetProjectID = options.ContainsKey("crosspromotion_id") ? options["crosspromotion_id"] : string.Empty;
		StartCoroutine(LoadCrossPromotionIcons(options.ContainsKey("crosspromotion_icon_small") ? options["crosspromotion_icon_small"] : null,
			options.ContainsKey("crosspromotion_icon_large") ? options["crosspromotion_icon_large"] : null));
	}

	IEnumerator LoadCrossPromotionIcons(string small, string large)
	{
		if (!string.IsNullOrEmpty(small))
		{
			WWW www = new WWW(small);
			yield return www;
			CM_SmallIcon = string.IsNullOrEmpty(www.error) ? www.texture : null;
		}
		if (!string.IsNullOrEmpty(large))
		{
			WWW www = new WWW(large);
			yield return www;
			CM_LageIconIcon = string.IsNullOrEmpty(www.error) ? www.texture : null;
		}
		isCrossPromotionSuceess = true;
	}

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
