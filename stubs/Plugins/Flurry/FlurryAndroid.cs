// Stand-in for the Flurry Android bridge: accepts the calls and drops them.
using System.Collections.Generic;

public static class FlurryAndroid
{
	public static void onStartSession(string apiKey, bool initializeInAppPurchases, bool enableTestAds)
	{
	}

	public static void onEndSession()
	{
	}

	public static void logEvent(string eventName)
	{
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
	}

	public static void onError(string errorId, string message, string errorClass)
	{
	}

	public static void setUserID(string userId)
	{
	}

	public static void setAge(int age)
	{
	}
}
