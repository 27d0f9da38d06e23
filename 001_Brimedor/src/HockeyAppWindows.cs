/*
 * Service singleton holding crash-upload URL parts, a 199800-character limit, a log folder name
 * and app identifiers; Unity's OnApplicationPause message routes into the crash-sending method.
 */
using UnityEngine;

public class HockeyAppWindows : ServiceSingleton<HockeyAppWindows> {
	protected const string HOCKEYAPP_BASEURL = "https://rink.hockeyapp.net/api/2/apps/";
	protected const string HOCKEYAPP_CRASHESPATH = "/crashes/upload";
	protected const int MAX_CHARS = 199800;
	protected const string LOG_FILE_DIR = "/logs/";

	public string appID = "your-hockey-app-id";
	public string secret = "your-app-secret";

	protected override void InitializeService() {
	}

	private void SendCrashesIfAvailable() {
	}

	public void OnApplicationPause() {
		SendCrashesIfAvailable();
	}

	private void DoneSendingCrashes() {
	}

	public void ShowFeedback() {
	}
}
