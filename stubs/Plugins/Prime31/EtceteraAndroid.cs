// Stand-in for Prime31's Etcetera Android plugin: local notifications kept in memory by id; no review dialog or SMS composer on this host.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		private static readonly Dictionary<int, AndroidNotificationConfiguration> notifications = new Dictionary<int, AndroidNotificationConfiguration>();
		private static int lastRequestCode;

		public static IReadOnlyDictionary<int, AndroidNotificationConfiguration> scheduledNotifications { get { return notifications; } }

		public static int scheduleNotification(AndroidNotificationConfiguration configuration)
		{
			configuration.fireTime = DateTime.UtcNow.AddSeconds(configuration.secondsFromNow);
			notifications[++lastRequestCode] = configuration;
			return lastRequestCode;
		}

		public static void cancelNotification(int requestCode)
		{
			notifications.Remove(requestCode);
		}

		public static void cancelAllNotifications()
		{
			notifications.Clear();
		}

		/// <summary>
		/// Delivers the notifications that are due, raising the received event with their extra data.
		/// </summary>
		public static void checkForNotifications()
		{
			foreach (var pair in new List<KeyValuePair<int, AndroidNotificationConfiguration>>(notifications))
			{
				if (pair.Value.fireTime <= DateTime.UtcNow)
				{
					notifications.Remove(pair.Key);
					EtceteraAndroidManager.notificationReceived(pair.Value.extraData);
				}
			}
		}

		public static void askForReviewNow(string title, string message, bool useAlertDialog)
		{
			Debug.Log("Review prompt: " + title + " - " + message);
		}

		public static bool isSMSComposerAvailable()
		{
			return false;
		}

		public static void showSMSComposer(string body)
		{
			Debug.LogWarning("SMS composer unavailable: " + body);
		}
	}
}
