// Stand-in for the Facebook SDK's entry points (Facebook.Unity.FB, AccessToken): signs in the stand-in account of fb-account.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		// The install (data folder) Init ran for: a fresh data folder is a fresh install.
		static string initFolder;

		public static bool IsInitialized => initFolder != null && initFolder == Application.persistentDataPath;
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.ExpirationTime > DateTime.UtcNow;

		/// <summary>
		/// onHideUnity and authResponse are ignored here, while the SDK calls onHideUnity when its
		/// dialogs hide the game and when they show it again.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			Debug.Log("[Facebook stand-in] Init");
			StandIns.Later.Run(() =>
			{
				FacebookAccount.Load();
				AccessToken.Restore();
				initFolder = Application.persistentDataPath;
				onInitComplete?.Invoke();
			});
		}

		public static void ActivateApp()
		{
			if (Ready("ActivateApp"))
				LogAppEvent(AppEventName.ActivatedApp);
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) => LogIn(permissions, callback);
		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) => LogIn(permissions, callback);

		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			if (!Ready("LogIn"))
				return;
			List<string> asked = permissions?.ToList() ?? new List<string>();
			Debug.Log("[Facebook stand-in] LogIn asking " + string.Join(",", asked));
			StandIns.Later.Run(() => callback?.Invoke(FacebookAccount.LogIn(asked)));
		}

		public static void LogOut()
		{
			Debug.Log("[Facebook stand-in] LogOut");
			AccessToken.Store(null);
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			if (!Ready("API"))
				return;
			Debug.Log("[Facebook stand-in] Graph " + method + " " + query);
			StandIns.Later.Run(() => callback?.Invoke(FacebookAccount.Graph(query, method, formData)));
		}

		/// <summary>
		/// filters is dropped here, while the SDK passes it to the request dialog to narrow the
		/// friends it offers.
		/// </summary>
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
			int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
			=> SendRequest(message, null, null, to, excludeIds, maxRecipients, data, title, callback);

		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "",
			FacebookDelegate<IAppRequestResult> callback = null)
			=> SendRequest(message, actionType, objectId, to, null, null, data, title, callback);

		static void SendRequest(string message, OGActionType? actionType, string objectId, IEnumerable<string> to, IEnumerable<string> excludeIds,
			int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			if (!Ready("AppRequest"))
				return;
			List<string> recipients = to?.ToList();
			List<string> excluded = excludeIds?.ToList() ?? new List<string>();
			StandIns.Later.Run(() =>
			{
				Result result = FacebookAccount.AppRequest(recipients, excluded, maxRecipients);
				Debug.LogFormat("[Facebook stand-in] AppRequest {0} {1} \"{2}\" \"{3}\" data \"{4}\" to {5}", actionType, objectId, title, message, data,
					result.Error ?? string.Join(",", result.To));
				callback?.Invoke(result);
			});
		}

		/// <summary>
		/// Events are only logged here, where the SDK sends them to Facebook.
		/// </summary>
		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			Debug.Log("[Facebook stand-in] app event " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "")
				+ (parameters != null ? " " + JsonConvert.SerializeObject(parameters) : ""));
		}

		/// <summary>
		/// A call made before Init has finished logs an error and is dropped, and its callback
		/// never runs; the SDK throws instead when FB is used before Init.
		/// </summary>
		static bool Ready(string call)
		{
			if (!IsInitialized)
				Debug.LogError("[Facebook stand-in] " + call + ": FB.Init() has not been called or has not finished");
			return IsInitialized;
		}
	}

	public class AccessToken
	{
		static AccessToken current;
		static string currentFolder;

		public static AccessToken CurrentAccessToken => currentFolder == Application.persistentDataPath ? current : null;

		public string TokenString { get; }
		public DateTime ExpirationTime { get; }
		public IEnumerable<string> Permissions { get; }
		public string UserId { get; }
		public DateTime? LastRefresh { get; }

		[JsonConstructor]
		public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions, DateTime? lastRefresh)
		{
			TokenString = tokenString; UserId = userId; ExpirationTime = expirationTime; Permissions = permissions.ToList(); LastRefresh = lastRefresh;
		}

		// The session stays signed in across starts, kept beside the game's data as the SDK keeps it on the device.
		static string SessionFile => Path.Combine(Application.persistentDataPath, "fb-session.json");

		internal static void Store(AccessToken token)
		{
			current = token;
			currentFolder = Application.persistentDataPath;
			if (token != null)
				File.WriteAllText(SessionFile, JsonConvert.SerializeObject(token));
			else if (File.Exists(SessionFile))
				File.Delete(SessionFile);
		}

		internal static void Restore()
		{
			current = File.Exists(SessionFile) ? JsonConvert.DeserializeObject<AccessToken>(File.ReadAllText(SessionFile)) : null;
			currentFolder = Application.persistentDataPath;
		}
	}
}
