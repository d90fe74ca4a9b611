// Stand-in for the Firebase Unity SDK: the namespaces the game imports, and Analytics' event log (events are logged).
using System.Linq;
using UnityEngine;

namespace Firebase
{
	internal static class FirebaseNamespace { }
}

namespace Firebase.Messaging
{
	internal static class FirebaseMessagingNamespace { }
}

namespace Firebase.Analytics
{
	public class Parameter
	{
		internal readonly string name;
		internal readonly object value;
		public Parameter(string parameterName, string parameterValue) { name = parameterName; value = parameterValue; }
		public Parameter(string parameterName, long parameterValue) { name = parameterName; value = parameterValue; }
		public Parameter(string parameterName, double parameterValue) { name = parameterName; value = parameterValue; }
	}

	/// <summary>
	/// Each call in this stub only writes a line to the Unity console, whereas Firebase Analytics
	/// records the events, user properties and user id for its reports.
	/// </summary>
	public static class FirebaseAnalytics
	{
		public static void LogEvent(string name) => LogEvent(name, new Parameter[0]);
		public static void LogEvent(string name, string parameterName, string parameterValue) => LogEvent(name, new Parameter(parameterName, parameterValue));
		public static void LogEvent(string name, params Parameter[] parameters) =>
			Debug.Log("[Firebase stand-in] event " + name + " " + string.Join(", ", parameters.Select(p => p.name + "=" + p.value)));
		public static void SetUserProperty(string name, string property) => Debug.Log("[Firebase stand-in] user property " + name + "=" + property);
		public static void SetUserId(string userId) => Debug.Log("[Firebase stand-in] user id " + userId);
	}
}
