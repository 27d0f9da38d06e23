// Stand-in for the Facebook Unity SDK's FB class: never initialized; sign-in and Graph calls answer with an error result.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public static class FB
	{
		private const string NotInitialized = "Facebook SDK is not initialized";

		/// <summary>
		/// Fixed at false, where the SDK reports true once FB.Init has finished.
		/// </summary>
		public static bool IsInitialized { get { return false; } }

		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			if (callback != null)
			{
				callback(new ErrorResult(NotInitialized));
			}
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
		{
			if (callback != null)
			{
				callback(new ErrorResult(NotInitialized));
			}
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}
	}
}
