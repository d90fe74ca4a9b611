// Stand-in for the MoPub SDK's Android API: initialises, every requested ad loads, and a shown ad plays to the end on later frames.
using System.Collections.Generic;
using UnityEngine;

public class MoPubAndroid : MoPubBase
{
	static readonly HashSet<string> loadedInterstitials = new HashSet<string>();
	static readonly HashSet<string> loadedRewardedVideos = new HashSet<string>();

	public static class PartnerApi
	{
		/// <summary>
		/// Consent is only logged here; nothing is stored or sent on.
		/// </summary>
		public static void GrantConsent() => Debug.Log("[MoPub stand-in] consent granted");
		public static void RevokeConsent() => Debug.Log("[MoPub stand-in] consent revoked");
	}

	public static void InitializeSdk(SdkConfiguration configuration)
	{
		Debug.Log("[MoPub stand-in] InitializeSdk " + configuration.AdUnitId + " (" + (configuration.MediatedNetworks?.Length ?? 0) + " mediated networks)");
		StandIns.Later.Run(() => MoPubManager.SdkInitialized(configuration.AdUnitId));
	}

	public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds) => Debug.Log("[MoPub stand-in] interstitial plugins loaded for " + string.Join(",", adUnitIds));
	public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds) => Debug.Log("[MoPub stand-in] rewarded video plugins loaded for " + string.Join(",", adUnitIds));

	public static void RequestInterstitialAd(string adUnitId, string keywords = "", string userDataKeywords = "")
	{
		Debug.Log("[MoPub stand-in] RequestInterstitialAd " + adUnitId);
		// Every request loads on the next frame, with no network asked, so a load never fails.
		StandIns.Later.Run(() =>
		{
			loadedInterstitials.Add(adUnitId);
			MoPubManager.InterstitialLoaded(adUnitId);
		});
	}

	public static void ShowInterstitialAd(string adUnitId)
	{
		if (!loadedInterstitials.Remove(adUnitId))
		{
			Debug.Log("[MoPub stand-in] ShowInterstitialAd " + adUnitId + ": no interstitial loaded");
			return;
		}
		Debug.Log("[MoPub stand-in] ShowInterstitialAd " + adUnitId);
		StandIns.Later.Run(() => MoPubManager.InterstitialShown(adUnitId), () => MoPubManager.InterstitialDismissed(adUnitId));
	}

	public static void RequestRewardedVideo(string adUnitId, List<object> mediationSettings = null, string keywords = null, string userDataKeywords = null,
		double latitude = 99999.0, double longitude = 99999.0, string customerId = null)
	{
		Debug.Log("[MoPub stand-in] RequestRewardedVideo " + adUnitId);
		StandIns.Later.Run(() =>
		{
			loadedRewardedVideos.Add(adUnitId);
			MoPubManager.RewardedVideoLoaded(adUnitId);
		});
	}

	public static void ShowRewardedVideo(string adUnitId, string customData = null)
	{
		if (!loadedRewardedVideos.Remove(adUnitId))
		{
			Debug.Log("[MoPub stand-in] ShowRewardedVideo " + adUnitId + ": no video loaded");
			StandIns.Later.Run(() => MoPubManager.RewardedVideoFailedToPlay(adUnitId, "No rewarded video is loaded"));
			return;
		}
		Debug.Log("[MoPub stand-in] ShowRewardedVideo " + adUnitId + ": plays to the end");
		// The reward is reported with an empty label and an amount of 0, not the reward the ad
		// unit grants in the SDK.
		StandIns.Later.Run(() => MoPubManager.RewardedVideoShown(adUnitId),
			() => MoPubManager.RewardedVideoReceivedReward(adUnitId, "", 0f),
			() => MoPubManager.RewardedVideoClosed(adUnitId));
	}
}
