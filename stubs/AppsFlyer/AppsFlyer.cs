// Stand-in for the AppsFlyer SDK: the old global-namespace AppsFlyer API (calls are logged) and the AppsFlyerSDK namespace the game imports.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
	public static void setCustomerUserID(string id) => Debug.Log("[AppsFlyer stand-in] customer user id " + id);

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) =>
		Debug.Log("[AppsFlyer stand-in] event " + eventName + " " + string.Join(", ", (eventValues ?? new Dictionary<string, string>()).Select(p => p.Key + "=" + p.Value)));
}

namespace AppsFlyerSDK
{
	internal static class AppsFlyerSdkNamespace { }
}
