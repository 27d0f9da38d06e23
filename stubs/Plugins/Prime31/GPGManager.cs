// Stand-in for Prime31's GPGManager: the Play Game Services sign-in events.
using System;

namespace Prime31
{
	public static class GPGManager
	{
		public static event Action<string> authenticationSucceededEvent;
		public static event Action<string> authenticationFailedEvent;
		public static event Action userSignedOutEvent;

		internal static void authenticationFailed(string error)
		{
			if (authenticationFailedEvent != null)
			{
				authenticationFailedEvent(error);
			}
		}
	}
}
