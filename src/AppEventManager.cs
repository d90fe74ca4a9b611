/*
 * Hands each call to the SDK entry points, and its flags decide which other sinks also get a copy.
 * String-valued ad-tracker maps are widened by ToObjects before they take the Facebook or Firebase
 * paths. AppsFlyer events logged before SetUserProperty wait in a list in call order until it
 * flushes them, while the flagged copies of the same call go out at once. Every Firebase event
 * name passes through FirebaseName first.
 */
using System.Collections.Generic;
using Appboy;
using Facebook.Unity;
using Firebase.Analytics;
using UnityEngine;

/// <summary>
/// Hands analytics events and user properties to the SDKs: Facebook app events, Firebase Analytics,
/// the AppsFlyer ad tracker and Braze. A flag on each call also mirrors the event to another log.
/// Ad-tracker events wait until the player's id is known (SetUserProperty), since the tracker
/// attributes them to it; the Force variant sends at once.
/// </summary>
public class AppEventManager : Singleton<AppEventManager>
{
	protected AppEventManager() { }

	private bool isUserIdSet;
	/// <summary>
	/// Filled only while isUserIdSet is false and emptied by SetUserProperty; each map is stored by
	/// reference, not copied.
	/// </summary>
	private List<KeyValuePair<string, Dictionary<string, string>>> waitingAdTrackerEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

	public void LogFacebookEvent(string eventName, float? valueToSum, Dictionary<string, object> parameters, bool send_firebase)
	{
		FB.LogAppEvent(eventName, valueToSum, parameters);
		if (send_firebase)
		{
			LogFirebaseEvent(eventName, parameters);
		}
	}

	public void LogFirebaseEvent(string eventName, Dictionary<string, object> parameters, bool send_facebook = false)
	{
		List<Parameter> list = new List<Parameter>();
		if (parameters != null)
		{
			foreach (KeyValuePair<string, object> p in parameters)
			{
				// Ints, longs and bools become long parameters (true is 1, false is 0), floats and
				// doubles become double parameters, and anything else is sent as its text, with
				// null as an empty string.
				if (p.Value is int || p.Value is long || p.Value is bool)
					list.Add(new Parameter(p.Key, System.Convert.ToInt64(p.Value)));
				else if (p.Value is float || p.Value is double)
					list.Add(new Parameter(p.Key, System.Convert.ToDouble(p.Value)));
				else
					list.Add(new Parameter(p.Key, p.Value == null ? string.Empty : p.Value.ToString()));
			}
		}
		// Only the Firebase copy gets the cleaned name; the Facebook call below keeps the raw
		// eventName.
		FirebaseAnalytics.LogEvent(FirebaseName(eventName), list.ToArray());

		if (send_facebook)
		{
			FB.LogAppEvent(eventName, null, parameters);
		}
	}

	public void LogAppsFlyer(string eventName, Dictionary<string, string> eventValues, bool send_firebase)
	{
		AppsFlyer.trackRichEvent(eventName, eventValues);
		if (send_firebase)
		{
			LogFirebaseEvent(eventName, ToObjects(eventValues));
		}
	}

	public void LogAdTrackerEvent(string eventName, Dictionary<string, string> eventValues, bool send_facebook, bool send_ga_ads_tracker)
	{
		// Only the AppsFlyer send waits; the Facebook and Firebase copies below go out even before
		// the id is known.
		if (isUserIdSet == false)
		{
			waitingAdTrackerEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));
		}
		else
		{
			AppsFlyer.trackRichEvent(eventName, eventValues);
		}

		if (send_facebook)
		{
			FB.LogAppEvent(eventName, null, ToObjects(eventValues));
		}
		if (send_ga_ads_tracker)
		{
			LogFirebaseEvent(eventName, ToObjects(eventValues));
		}
	}

	public void LogAdTrackerEventForce(string eventName, Dictionary<string, string> eventValues, bool send_facebook, bool send_ga_ads_tracker)
	{
		AppsFlyer.trackRichEvent(eventName, eventValues);
		if (send_facebook)
		{
			FB.LogAppEvent(eventName, null, ToObjects(eventValues));
		}
		if (send_ga_ads_tracker)
		{
			LogFirebaseEvent(eventName, ToObjects(eventValues));
		}
	}

	public void LogPurchaseToBraze(string productId, string currencyCode, decimal price, Dictionary<string, object> properties)
	{
		AppboyBinding.LogPurchase(productId, currencyCode, price, 1, properties);
	}

	/// <summary>
	/// The player's id became known: it goes to Firebase, and the waiting ad-tracker events are sent.
	/// </summary>
	public void SetUserProperty()
	{
		FirebaseAnalytics.SetUserId(GameGlobalData.ca_uid);
		FirebaseAnalytics.SetUserProperty("ca_uid", GameGlobalData.ca_uid);

		// After this every LogAdTrackerEvent sends at once; a second call finds the list empty and
		// only sets the user id again.
		isUserIdSet = true;
		foreach (KeyValuePair<string, Dictionary<string, string>> e in waitingAdTrackerEvents)
		{
			AppsFlyer.trackRichEvent(e.Key, e.Value);
		}
		waitingAdTrackerEvents.Clear();
	}

	public void SetUserPaymentProperty()
	{
		// Without a loaded user record the payment properties are left as they were.
		if (Singleton<NetworkManager>.Instance == null || Singleton<NetworkManager>.Instance.userInfo == null)
		{
			return;
		}
		FirebaseAnalytics.SetUserProperty("pay_count", Singleton<NetworkManager>.Instance.userInfo.pay_count.ToString());
		FirebaseAnalytics.SetUserProperty("is_payer", Singleton<NetworkManager>.Instance.userInfo.pay_count > 0 ? "yes" : "no");
	}

	public void SetUserCountryProperty(string countryCode)
	{
		FirebaseAnalytics.SetUserProperty("country", countryCode);
	}

	// Firebase event names are letters, digits and underscores, at most 40 long.
	private static string FirebaseName(string eventName)
	{
		// Any Unicode letter or digit is kept and everything else becomes '_', e.g. "level
		// complete!" gives "level_complete_"; a 45-character name keeps its first 40 characters.
		char[] chars = eventName.ToCharArray();
		for (int i = 0; i < chars.Length; i++)
		{
			if (!char.IsLetterOrDigit(chars[i]))
				chars[i] = '_';
		}
		string name = new string(chars);
		return name.Length > 40 ? name.Substring(0, 40) : name;
	}

	private static Dictionary<string, object> ToObjects(Dictionary<string, string> values)
	{
		Dictionary<string, object> result = new Dictionary<string, object>();
		// A null map gives an empty dictionary, so the Facebook and Firebase paths get no
		// parameters rather than null.
		if (values != null)
		{
			foreach (KeyValuePair<string, string> p in values)
				result[p.Key] = p.Value;
		}
		return result;
	}
}
