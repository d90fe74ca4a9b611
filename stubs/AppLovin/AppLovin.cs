// Stand-in for the AppLovin SDK's Unity API (global namespace): logs the start-up calls the ad mediation makes.
using UnityEngine;

public static class AppLovin
{
	static string sdkKey;

	public static void SetSdkKey(string key)
	{
		sdkKey = key;
		Debug.Log("[AppLovin stand-in] SDK key set");
	}

	public static void InitializeSdk()
	{
		Debug.Log("[AppLovin stand-in] initialized" + (string.IsNullOrEmpty(sdkKey) ? " without an SDK key" : ""));
	}
}
