// Stand-in for Prime31's EtceteraAndroidManager: the notification-received event.
using System;

namespace Prime31
{
	public static class EtceteraAndroidManager
	{
		public static event Action<string> notificationReceivedEvent;

		internal static void notificationReceived(string extraData)
		{
			if (notificationReceivedEvent != null)
			{
				notificationReceivedEvent(extraData);
			}
		}
	}
}
