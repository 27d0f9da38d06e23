using UnityEngine;

/// <summary>
/// Android only: uses Java classes through JNI, so calling it on other platforms is expected to
/// fail.
/// </summary>
public static class HockeyAppUtil {
	private static void ShowFeedbackAndroid() {
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		// Get previously fetched activity from UnityPlayer.
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		

		AndroidJavaClass hockeyPlugin = new AndroidJavaClass("net.hockeyapp.unity.HockeyUnityPlugin");
		// The plugin is called with a fixed app ID string, not the appID field of
		// HockeyAppWindows.
		hockeyPlugin.CallStatic("startFeedbackForm", new object[] { "your-hockey-app-id", currentActivity });
	}

	/**
	 * Show the builtin feedback dialog in HockeyApp
	 */
	public static void ShowFeedback() {
		ShowFeedbackAndroid();
	}
}
