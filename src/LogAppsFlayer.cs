/*
 * Sends ad click and ad view events, tagged with the ad type name, through
 * AppEventManager.LogAppsFlyer.
 */
using System.Collections.Generic;

public class LogAppsFlayer
{
	public enum AdType
	{
		Interstitial,
		Reward
	}

	public static void AdClick(AdType type)
	{
		var dic = new Dictionary<string, string>
		{
			{ "af_adrev_ad_type", type.ToString() }
		};
		Singleton<AppEventManager>.Instance.LogAppsFlyer("af_ad_click", dic, false);
	}

	public static void AdView(AdType type)
	{
		// Views are dropped when the age checker is missing or reports the user is not over 13;
		// AdClick has no such check.
		if (Singleton<CoppaGDPRChecker>.Instance == null || Singleton<CoppaGDPRChecker>.Instance.IsOver13 == false)
		{
			return;
		}

		var dic = new Dictionary<string, string>
		{
			{ "af_adrev_ad_type", type.ToString() }
		};
		Singleton<AppEventManager>.Instance.LogAppsFlyer("af_ad_view", dic, false);
	}
}
