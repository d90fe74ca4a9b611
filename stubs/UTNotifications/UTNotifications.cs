// Stand-in for the UTNotifications plugin (local notifications): scheduling and cancelling are logged, as a device that did them.
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
	public class ReceivedNotification
	{
		public readonly string title, text, notificationProfile;
		public readonly int id, badgeNumber;
		public readonly IDictionary<string, string> userData;

		public ReceivedNotification(string title, string text, int id, IDictionary<string, string> userData, string notificationProfile, int badgeNumber)
		{
			this.title = title; this.text = text; this.id = id; this.userData = userData; this.notificationProfile = notificationProfile; this.badgeNumber = badgeNumber;
		}
	}

	public sealed class Manager
	{
		public delegate void OnNotificationClickHandler(ReceivedNotification notification);

		public static Manager Instance { get; } = new Manager();
		/// <summary>Raised when the player opens the app from a notification.</summary>
		public event OnNotificationClickHandler OnNotificationClicked;
		bool initialized;

		public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
		{
			initialized = true;
			Debug.Log("[UTNotifications stand-in] initialized");
			return true;
		}

		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1) =>
			Log("scheduled #" + id + " in " + triggerInSeconds + " s: " + title + " / " + text);

		public void ScheduleNotificationRepeating(int firstTriggerInSeconds, int intervalSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1) =>
			Log("scheduled #" + id + " in " + firstTriggerInSeconds + " s, every " + intervalSeconds + " s: " + title + " / " + text);

		public void CancelAllNotifications() => Log("all notifications cancelled");

		void Log(string what)
		{
			if (initialized)
				Debug.Log("[UTNotifications stand-in] " + what);
			else
				Debug.LogError("[UTNotifications stand-in] not initialized, ignored: " + what);
		}
	}
}
