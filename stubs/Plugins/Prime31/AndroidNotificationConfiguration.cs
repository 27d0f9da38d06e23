// Stand-in for Prime31's AndroidNotificationConfiguration: one local notification.
using System;

namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title;
		public string subtitle;
		public string tickerText;
		public string extraData;
		/// <summary>
		/// Not part of Prime31's class; scheduling sets it to the due time in UTC.
		/// </summary>
		internal DateTime fireTime;

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
			this.tickerText = tickerText;
		}
	}
}
