// Stand-in for Unity's engine: Time, advanced by a fixed step per frame.
namespace UnityEngine
{
	public static class Time
	{
		static double s_Time, s_Real;
		static float s_Delta, s_UnscaledDelta, s_TimeScale = 1f;
		static int s_Frame;

		public static float time { get { return (float)s_Time; } }
		internal static double timeAsDouble { get { return s_Time; } }
		public static float deltaTime { get { return s_Delta; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
		/// <summary>
		/// This value advances by the fixed step given to each frame, not by wall-clock time as in
		/// Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)s_Real; } }
		public static int frameCount { get { return s_Frame; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }

		internal static void Advance(float step)
		{
			s_Frame++;
			s_UnscaledDelta = step;
			s_Delta = step * s_TimeScale;
			s_Time += s_Delta;
			s_Real += step;
		}

		internal static void Reset()
		{
			s_Time = s_Real = 0;
			s_Delta = s_UnscaledDelta = 0f;
			s_TimeScale = 1f;
			s_Frame = 0;
		}
	}
}
