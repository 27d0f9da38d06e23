// Stand-in for Unity's engine: the host's entry (the player's part: paths, init methods, frames, scene hook).
using System;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static string DataPath { get; set; } = System.IO.Directory.GetCurrentDirectory();
		public static string PersistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "UnityPersistent");
		/// <summary>
		/// Each frame advances time by this fixed amount, unlike Unity, where it follows real
		/// elapsed time.
		/// </summary>
		public static float FrameTime { get; set; } = 1f / 30f;
		public static Action<Scene> SceneLoadHook { get; set; }

		public static void RunInitializeOnLoadMethods(params Assembly[] assemblies)
		{
			foreach (RuntimeInitializeLoadType phase in new[] { RuntimeInitializeLoadType.BeforeSceneLoad, RuntimeInitializeLoadType.AfterSceneLoad })
				foreach (Assembly a in assemblies)
					foreach (Type t in Types(a))
						foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							RuntimeInitializeOnLoadMethodAttribute attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
							if (attr == null || attr.loadType != phase || m.GetParameters().Length != 0 || m.ContainsGenericParameters) continue;
							try { m.Invoke(null, null); }
							catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
						}
		}

		static Type[] Types(Assembly a)
		{
			try { return a.GetTypes(); }
			catch (ReflectionTypeLoadException e) { return Array.FindAll(e.Types, t => t != null); }
		}

		public static void RunFrame() { Engine.RunFrame(); }

		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				Engine.RunFrame();
			}
			return done();
		}

		public static void Reset()
		{
			Engine.Reset();
			Time.Reset();
			Resources.Reset();
			PlayerPrefs.Reset();
			Random.InitState(0);
			Application.s_Quitting = false;
		}
	}
}
