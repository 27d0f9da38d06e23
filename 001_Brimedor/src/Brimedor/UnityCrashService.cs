/*
 * Starts crash reporting with the serialized app id and the client version; the user id is sent
 * only when a version string exists, otherwise an empty string.
 */
using UnityEngine;
using UnityEngine.CrashLog;

namespace Brimedor
{
	public class UnityCrashService : ServiceSingleton<UnityCrashService>
	{
		[SerializeField]
		private string unityAppId = "YOUR_UNITY_CRASH_APP_ID";

		public void UpdateUser(string id)
		{
			var version = Singleton<ClientVersion>.HasInstance() ? ClientVersion.CurrentString : null;
			var userId = !string.IsNullOrEmpty(version) ? id : string.Empty;
            CrashReporting.Init(unityAppId, version, userId);
        }
	}
}
