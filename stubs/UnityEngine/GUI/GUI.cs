// Stand-in for Unity's engine: immediate-mode GUI, GL, Cursor and Handheld; nothing is drawn or felt on a headless host.
namespace UnityEngine
{
	public sealed class GUILayoutOption { }

	// No events reach an immediate-mode GUI here: buttons are never clicked and toggles keep their value.
	public static class GUILayout
	{
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
	}

	public static class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = string.Empty;
	}

	public static class GL
	{
		public const int QUADS = 7;
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void TexCoord2(float x, float y) { }
		public static void MultiTexCoord2(int unit, float x, float y) { }
		public static void Vertex3(float x, float y, float z) { }
	}

	public enum CursorMode { Auto = 0, ForceSoftware = 1 }
	public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
	}

	public static class Handheld
	{
		public static void Vibrate() { }
	}
}
