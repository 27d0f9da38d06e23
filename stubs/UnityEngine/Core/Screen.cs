// Stand-in for Unity's engine: Screen, Input (no device: nothing is pressed), SystemInfo.
namespace UnityEngine
{
	/// <summary>
	/// The size is fixed at 1920 by 1080, while Unity reports the real window size.
	/// </summary>
	public static class Screen
	{
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Headless"; } }
		public static bool supportsVibration { get { return false; } }
	}
}
