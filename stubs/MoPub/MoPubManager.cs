// Stand-in for the MoPub SDK's event hub (MoPubManager): the events the ad stand-in raises.
using System;

/// <summary>
/// The SDK's MoPubManager is a MonoBehaviour that native code messages with JSON text; this static
/// class is called directly by the Android class with typed arguments.
/// </summary>
public static class MoPubManager
{
	public static event Action<string> OnSdkInitializedEvent;
	public static event Action<string> OnInterstitialLoadedEvent, OnInterstitialShownEvent, OnInterstitialDismissedEvent, OnInterstitialClickedEvent;
	public static event Action<string> OnRewardedVideoLoadedEvent, OnRewardedVideoShownEvent, OnRewardedVideoClickedEvent, OnRewardedVideoClosedEvent;
	public static event Action<string, string> OnRewardedVideoFailedEvent, OnRewardedVideoFailedToPlayEvent;
	public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;

	internal static void SdkInitialized(string adUnitId) => OnSdkInitializedEvent?.Invoke(adUnitId);
	internal static void InterstitialLoaded(string adUnitId) => OnInterstitialLoadedEvent?.Invoke(adUnitId);
	internal static void InterstitialShown(string adUnitId) => OnInterstitialShownEvent?.Invoke(adUnitId);
	internal static void InterstitialDismissed(string adUnitId) => OnInterstitialDismissedEvent?.Invoke(adUnitId);
	internal static void RewardedVideoLoaded(string adUnitId) => OnRewardedVideoLoadedEvent?.Invoke(adUnitId);
	internal static void RewardedVideoShown(string adUnitId) => OnRewardedVideoShownEvent?.Invoke(adUnitId);
	internal static void RewardedVideoReceivedReward(string adUnitId, string label, float amount) => OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, label, amount);
	internal static void RewardedVideoClosed(string adUnitId) => OnRewardedVideoClosedEvent?.Invoke(adUnitId);
	internal static void RewardedVideoFailedToPlay(string adUnitId, string message) => OnRewardedVideoFailedToPlayEvent?.Invoke(adUnitId, message);
}
