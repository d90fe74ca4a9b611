// Stand-in for the UTNotifications plugin (local notifications): scheduling and cancelling are logged and kept, as a device that did them;
// a notification whose time has come shows, and the player's tap on it reaches the game.
using System.Collections.Generic;
using System.Linq;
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
		// Scheduled notifications and when they show (Time.realtimeSinceStartup, the clock that runs on while the app is away).
		readonly List<(ReceivedNotification notification, float due)> scheduled = new List<(ReceivedNotification, float)>();

		/// <summary>Seconds until the next scheduled notification shows; -1 when none is scheduled.</summary>
		public float SecondsToNext => scheduled.Count == 0 ? -1 : Mathf.Max(0, scheduled.Min(s => s.due) - Time.realtimeSinceStartup);

		/// <summary>The player taps the first notification that has shown (its time has come): the app hears of it on the next frame.
		/// Null when none has shown.</summary>
		public ReceivedNotification Tap()
		{
			var shown = scheduled.Where(s => s.due <= Time.realtimeSinceStartup).OrderBy(s => s.due).Select(s => s.notification).FirstOrDefault();
			if (shown == null)
				return null;
			scheduled.RemoveAll(s => s.notification == shown);
			Log("tapped #" + shown.id + ": " + shown.title + " / " + shown.text);
			StandIns.Later.Run(() => OnNotificationClicked?.Invoke(shown));
			return shown;
		}

		public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
		{
			initialized = true;
			Debug.Log("[UTNotifications stand-in] initialized");
			return true;
		}

		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
		{
			Log("scheduled #" + id + " in " + triggerInSeconds + " s: " + title + " / " + text);
			Keep(triggerInSeconds, new ReceivedNotification(title, text, id, userData, notificationProfile, badgeNumber));
		}

		public void ScheduleNotificationRepeating(int firstTriggerInSeconds, int intervalSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
		{
			Log("scheduled #" + id + " in " + firstTriggerInSeconds + " s, every " + intervalSeconds + " s: " + title + " / " + text);
			Keep(firstTriggerInSeconds, new ReceivedNotification(title, text, id, userData, notificationProfile, badgeNumber));
		}

		public void CancelAllNotifications()
		{
			Log("all notifications cancelled");
			if (initialized)
				scheduled.Clear();
		}

		// A notification scheduled again under the same id replaces the earlier one, as on the device.
		void Keep(int seconds, ReceivedNotification notification)
		{
			if (!initialized)
				return;
			scheduled.RemoveAll(s => s.notification.id == notification.id);
			scheduled.Add((notification, Time.realtimeSinceStartup + seconds));
		}

		void Log(string what)
		{
			if (initialized)
				Debug.Log("[UTNotifications stand-in] " + what);
			else
				Debug.LogError("[UTNotifications stand-in] not initialized, ignored: " + what);
		}
	}
}
