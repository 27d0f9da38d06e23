// Stand-in for Unity's engine: scenes. Scenes are not written: loading one makes an empty scene and calls EngineHost.SceneLoadHook.
using System.IO;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		readonly int m_Handle;
		internal Scene(int handle) { m_Handle = handle; }
		Engine.SceneData Data { get { return Engine.SceneByHandle(m_Handle); } }

		public bool isLoaded { get { Engine.SceneData d = Data; return d != null && d.isLoaded; } }
		public string name { get { return Data?.name; } }
		public string path { get { return Data?.path; } }

		public override bool Equals(object other) { return other is Scene s && s.m_Handle == m_Handle; }
		public override int GetHashCode() { return m_Handle; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(Engine.s_Active != null ? Engine.s_Active.handle : 0); }

		public static Scene GetSceneByName(string name)
		{
			foreach (Engine.SceneData s in Engine.s_Scenes) if (s.name == name) return new Scene(s.handle);
			return default(Scene);
		}

		// Without build settings, a path also matches a scene loaded by its file name alone.
		public static Scene GetSceneByPath(string scenePath)
		{
			string n = Path.GetFileNameWithoutExtension(scenePath);
			foreach (Engine.SceneData s in Engine.s_Scenes)
				if (s.path == scenePath || (s.path == s.name && s.name == n)) return new Scene(s.handle);
			return default(Scene);
		}

		/// <summary>
		/// Unity completes LoadScene in the next frame and fills the scene from build settings.
		/// Here old scenes are unloaded and an empty scene is made at once. That scene is named by
		/// the index as text, so index 2 gives the name and path "2".
		/// </summary>
		public static void LoadScene(int sceneBuildIndex) { Load(null, sceneBuildIndex, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return new AsyncOperation(() => Load(sceneName, -1, mode)); }


		static void Load(string nameOrPath, int buildIndex, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (Engine.SceneData old in Engine.s_Scenes.ToArray()) Unload(old);
			string name = nameOrPath != null ? Path.GetFileNameWithoutExtension(nameOrPath) : buildIndex.ToString();
			Engine.SceneData s = Engine.NewScene(name, nameOrPath ?? name, buildIndex);
			Engine.s_Scenes.Add(s);
			if (Engine.s_Active == null) Engine.s_Active = s;
			Engine.SceneData previous = Engine.s_Loading;
			Engine.s_Loading = s;
			try { EngineHost.SceneLoadHook?.Invoke(new Scene(s.handle)); }
			finally { Engine.s_Loading = previous; }
		}

		static void Unload(Engine.SceneData s)
		{
			foreach (Transform t in s.roots.ToArray()) Engine.DestroyNow(t.m_GameObject);
			s.isLoaded = false;
			Engine.s_Scenes.Remove(s);
			if (Engine.s_Active == s) Engine.s_Active = Engine.s_Scenes.Count > 0 ? Engine.s_Scenes[0] : null;
		}
	}
}
