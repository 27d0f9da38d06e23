// Stand-in for Unity's engine: Application.
namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public static class Application
	{
		public static string dataPath { get { return EngineHost.DataPath; } }
		public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		internal static bool s_Quitting;

		/// <summary>
		/// Sends OnApplicationQuit to each live script, only once; unlike Unity's Quit, the process
		/// keeps running.
		/// </summary>
		public static void Quit()
		{
			if (s_Quitting) return;
			s_Quitting = true;
			Engine.SendToAll("OnApplicationQuit", null);
		}

		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}
}
