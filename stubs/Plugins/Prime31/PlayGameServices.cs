// Stand-in for Prime31's Play Game Services plugin: sign-in always fails, so there is no local player.
namespace Prime31
{
	public static class PlayGameServices
	{
		private const string NotSignedIn = "Play Game Services not available: not signed in";

		public static void attemptSilentAuthentication()
		{
			GPGManager.authenticationFailed(NotSignedIn);
		}

		public static void authenticate()
		{
			GPGManager.authenticationFailed(NotSignedIn);
		}

		public static void signOut()
		{
		}

		public static GPGPlayerInfo getLocalPlayerInfo()
		{
			return null;
		}

		public static void incrementEvent(string eventId, int steps)
		{
		}
	}
}
