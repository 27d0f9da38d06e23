// Stand-in for Unity's engine: the object registry, scenes and the player loop behind the public API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal sealed class SceneData
		{
			public int handle;
			public string name = "", path = "";
			public int buildIndex = -1;
			public bool isLoaded = true;
			public readonly List<Transform> roots = new List<Transform>();
		}

		sealed class Invocation { public MonoBehaviour target; public string method; public float time; }

		static int s_NextScene;
		internal static readonly List<SceneData> s_Scenes = new List<SceneData>();
		internal static SceneData s_Active, s_Loading, s_DontDestroy;
		internal static int s_CreatingAsset;
		static readonly List<MonoBehaviour> s_Live = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_Destroy = new List<KeyValuePair<Object, float>>();
		static readonly List<Invocation> s_Invokes = new List<Invocation>();
		internal static readonly List<AsyncOperation> s_Ops = new List<AsyncOperation>();
		/// <summary>
		/// Fixed at 0.02 seconds here, while Unity reads it from Time.fixedDeltaTime, which
		/// defaults to 0.02 and can be changed.
		/// </summary>
		const double FixedStep = 0.02;
		static double s_FixedTime;
		internal static readonly List<WeakReference<ScriptableObject>> s_ScriptableObjects = new List<WeakReference<ScriptableObject>>();

		static Engine() { Init(); }

		static void Init()
		{
			s_Active = NewScene("Boot", "Boot", 0);
			s_Scenes.Add(s_Active);
		}

		internal static SceneData NewScene(string name, string path, int buildIndex)
		{
			return new SceneData { handle = ++s_NextScene, name = name, path = path, buildIndex = buildIndex };
		}


		internal static SceneData SceneByHandle(int handle)
		{
			if (s_DontDestroy != null && s_DontDestroy.handle == handle) return s_DontDestroy;
			foreach (SceneData s in s_Scenes) if (s.handle == handle) return s;
			return null;
		}

		// ---- hierarchy ----
		internal static void PlaceNew(GameObject go)
		{
			if (s_CreatingAsset == 0) AddRoot(go, s_Loading ?? s_Active);
		}
		internal static void AddRoot(GameObject go, SceneData scene)
		{
			go.m_Scene = scene;
			if (scene != null) scene.roots.Add(go.m_Transform);
		}
		internal static void RemoveRoot(GameObject go)
		{
			if (go.m_Scene != null) go.m_Scene.roots.Remove(go.m_Transform);
			go.m_Scene = null;
		}
		internal static IEnumerable<GameObject> SceneRoots()
		{
			List<Transform> all = new List<Transform>();
			foreach (SceneData s in s_Scenes) all.AddRange(s.roots);
			if (s_DontDestroy != null) all.AddRange(s_DontDestroy.roots);
			foreach (Transform t in all) if (!t.m_Destroyed) yield return t.m_GameObject;
		}

		internal static T[] Collect<T>(GameObject go, bool children, bool includeInactive, bool self)
		{
			List<T> list = new List<T>();
			foreach (Component c in Collect(go, typeof(T), children, includeInactive, self)) list.Add((T)(object)c);
			return list.ToArray();
		}
		internal static List<Component> Collect(GameObject go, Type type, bool children, bool includeInactive, bool self)
		{
			List<Component> list = new List<Component>();
			IEnumerable<Transform> ts = children ? go.m_Transform.SelfAndDescendants() : new[] { go.m_Transform };
			foreach (Transform t in ts)
			{
				if (!self && !includeInactive && !t.m_GameObject.activeInHierarchy) continue;
				foreach (Component c in t.m_GameObject.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list;
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject root in SceneRoots())
				foreach (Transform t in root.m_Transform.SelfAndDescendants())
				{
					GameObject go = t.m_GameObject;
					if (!go.activeInHierarchy || go.m_Destroyed) continue;
					if (type.IsInstanceOfType(go)) yield return go;
					foreach (Component c in go.m_Components.ToArray())
						if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
				}
			if (!type.IsAssignableFrom(typeof(ScriptableObject)) && !typeof(ScriptableObject).IsAssignableFrom(type)) yield break;
			s_ScriptableObjects.RemoveAll(w => !w.TryGetTarget(out ScriptableObject so) || so.m_Destroyed);
			foreach (WeakReference<ScriptableObject> w in s_ScriptableObjects.ToArray())
				if (w.TryGetTarget(out ScriptableObject so) && type.IsInstanceOfType(so)) yield return so;
		}

		// ---- components and messages ----
		internal static Component NewComponent(GameObject go, Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && go.GetComponent(t) == null) go.AddComponent(t);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			return c;
		}

		internal static void AwakeIfLive(Component c)
		{
			if (c is MonoBehaviour mb && c.m_GameObject.IsLive) AwakeEnable(mb);
		}

		static void AwakeEnable(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				s_Live.Add(mb);
				Messages.Call(mb, "Awake");
			}
			if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.IsLive)
			{
				mb.m_EnableCalled = true;
				Messages.Call(mb, "OnEnable");
				if (!mb.m_Started && !mb.m_StartQueued) { mb.m_StartQueued = true; s_StartQueue.Add(mb); }
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_EnableCalled) return;
			mb.m_EnableCalled = false;
			Messages.Call(mb, "OnDisable");
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || !mb.m_Awoken || !mb.m_GameObject.IsLive) return;
			if (mb.m_Enabled) AwakeEnable(mb);
			else Disable(mb);
		}

		internal static void LiveChanged(GameObject go, bool was)
		{
			bool now = go.IsLive;
			if (was == now) return;
			foreach (Transform t in go.m_Transform.SelfAndDescendants())
			{
				if (now && !t.m_GameObject.IsLive) continue;
				foreach (Component c in t.m_GameObject.m_Components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
					if (now) { if (t.m_GameObject.IsLive) AwakeEnable(mb); }
					else
					{
						Disable(mb);
						mb.StopAllCoroutines();
					}
				}
			}
		}

		// ---- destruction ----
		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_Destroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go) DestroyGameObject(go);
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb) Teardown(mb);
				c.m_GameObject.m_Components.Remove(c);
				c.m_Destroyed = true;
			}
			else
			{
				if (obj is ScriptableObject)
				{
					Messages.Call(obj, "OnDisable");
					Messages.Call(obj, "OnDestroy");
				}
				obj.m_Destroyed = true;
				Resources.Forget(obj);
			}
		}

		static void Teardown(MonoBehaviour mb)
		{
			Disable(mb);
			mb.StopAllCoroutines();
			CancelInvoke(mb, null);
			if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
		}

		static void DestroyGameObject(GameObject go)
		{
			List<Transform> all = new List<Transform>(go.m_Transform.SelfAndDescendants());
			foreach (Transform t in all)
				foreach (Component c in t.m_GameObject.m_Components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_Destroyed) Disable(mb);
			foreach (Transform t in all)
				foreach (Component c in t.m_GameObject.m_Components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_Destroyed) Teardown(mb);
			Transform tr = go.m_Transform;
			if (tr.m_Parent != null) { tr.m_Parent.m_Children.Remove(tr); tr.m_Parent = null; }
			else RemoveRoot(go);
			foreach (Transform t in all)
			{
				foreach (Component c in t.m_GameObject.m_Components) c.m_Destroyed = true;
				t.m_GameObject.m_Destroyed = true;
			}
			Resources.Forget(go);
		}

		static void ProcessDestroys()
		{
			for (int guard = 0; guard < 100; guard++)
			{
				List<KeyValuePair<Object, float>> due = s_Destroy.FindAll(d => d.Value <= Time.time);
				if (due.Count == 0) return;
				s_Destroy.RemoveAll(d => d.Value <= Time.time);
				foreach (KeyValuePair<Object, float> d in due) DestroyNow(d.Key);
			}
		}

		// ---- invoke ----
		internal static void AddInvoke(MonoBehaviour mb, string method, float time)
		{
			s_Invokes.Add(new Invocation { target = mb, method = method, time = Time.time + time });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			s_Invokes.RemoveAll(i => i.target == (object)mb && (method == null || i.method == method));
		}
		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			return s_Invokes.Exists(i => i.target == (object)mb && i.method == method);
		}
		static void ProcessInvokes()
		{
			foreach (Invocation i in s_Invokes.ToArray())
			{
				if (i.target.m_Destroyed) { s_Invokes.Remove(i); continue; }
				if (i.time > Time.time || !s_Invokes.Contains(i)) continue;
				s_Invokes.Remove(i);
				if (i.target.m_GameObject.IsLive) Messages.Invoke(i.target, i.method, null);
			}
		}

		// ---- frame ----
		internal static void RunFrame()
		{
			Time.Advance(EngineHost.FrameTime);
			foreach (AsyncOperation op in s_Ops.ToArray()) op.Tick();
			RunStarts();
			for (; s_FixedTime + FixedStep <= Time.timeAsDouble; s_FixedTime += FixedStep)
				foreach (MonoBehaviour mb in s_Live.ToArray())
					if (mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed) Messages.Call(mb, "FixedUpdate");
			foreach (MonoBehaviour mb in s_Live.ToArray())
				if (mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed) Messages.Call(mb, "Update");
			ProcessInvokes();
			Coroutine.RunPass(false);
			foreach (MonoBehaviour mb in s_Live.ToArray())
				if (mb.m_Started && mb.m_EnableCalled && !mb.m_Destroyed) Messages.Call(mb, "LateUpdate");
			Coroutine.RunPass(true);
			ProcessDestroys();
			s_Live.RemoveAll(mb => mb.m_Destroyed);
		}

		static void RunStarts()
		{
			while (s_StartQueue.Count > 0)
			{
				MonoBehaviour[] batch = s_StartQueue.ToArray();
				s_StartQueue.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					mb.m_StartQueued = false;
					if (mb.m_Started || mb.m_Destroyed || !mb.m_EnableCalled) continue;
					mb.m_Started = true;
					if (Messages.Call(mb, "Start") is IEnumerator e && mb.m_GameObject.IsLive) mb.StartCoroutine(e);
				}
			}
		}

		internal static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour mb in s_Live.ToArray())
				if (!mb.m_Destroyed) Messages.Send(mb, message, arg);
		}

		internal static void Reset()
		{
			foreach (GameObject root in new List<GameObject>(SceneRoots())) DestroyNow(root);
			s_Scenes.Clear();
			s_DontDestroy = null;
			s_Loading = null;
			s_Live.Clear();
			s_StartQueue.Clear();
			s_Coroutines.Clear();
			s_Destroy.Clear();
			s_Invokes.Clear();
			s_Ops.Clear();
			s_ScriptableObjects.Clear();
			s_CreatingAsset = 0;
			s_FixedTime = 0;
			Init();
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types) if (t != null && t.Name == name) return t;
			}
			return null;
		}
	}

	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

		// The most derived method of that name, any visibility; argc -1: one parameter if there is one, else none.
		internal static MethodInfo Find(Type type, string name, int argc)
		{
			var key = (type, name, argc);
			if (s_Cache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n > 1 || (argc >= 0 && n != argc)) continue;
					if (found == null || n == 1) found = m;
				}
			s_Cache[key] = found;
			return found;
		}

		internal static object Call(Object target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, 0);
			return m == null ? null : Run(target, m, null);
		}

		internal static object Invoke(Object target, string name, object arg)
		{
			MethodInfo m = Find(target.GetType(), name, -1);
			if (m == null) { Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called."); return null; }
			return Run(target, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
		}

		internal static bool Send(GameObject go, string name, object arg)
		{
			bool any = false;
			foreach (Component c in go.m_Components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_Destroyed) any |= Send(mb, name, arg);
			return any;
		}

		internal static bool Send(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Find(mb.GetType(), name, -1);
			if (m == null) return false;
			Run(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
			return true;
		}

		static object Run(Object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
			catch (ArgumentException e) { Debug.LogException(e, target); }
			return null;
		}
	}
}
