// Stand-in for Unity's engine: Resources, read from Application.dataPath + "/Resources".
// A ScriptableObject or prefab is a JSON file "<path>.asset.json"; any other file "<path>.<ext>" is a TextAsset.
//   ScriptableObject: { "$type": "Brimedor.SceneState", "scene": "Assets/Scenes/Village.unity", "addToStack": true }
//   Prefab: { "$type": "GameObject", "name": "Troll", "active": true,
//     "components": [ { "$type": "Transform", "localPosition": [0, 1, 0] }, { "$type": "Unit", "speed": 2, "body": "./Body" } ],
//     "children": [ { "name": "Body", "components": [] } ] }
// Keys are serialized field names (or settable properties); vectors and colours are [x, y, ...] or { "x": ... }.
// A field that holds another asset is written as its Resources path; "./A/B" (or ".") names an object inside the prefab.
// Art that has no file (textures, sprites, materials, ...) loads as a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		const string AssetExt = ".asset.json";
		static readonly Dictionary<string, List<Object>> s_Cache = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);

		static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			path = path.Replace('\\', '/').Trim('/');
			Type type = systemTypeInstance;
			if (s_Cache.TryGetValue(path, out List<Object> cached))
				foreach (Object o in cached)
				{
					Object r = Match(o, type);
					if (r != null) return r;
				}
			Object loaded = LoadFile(path, type);
			// Unity's Resources.Load returns null when nothing is at the path. Here an art type
			// such as a texture or material still gives a blank object, named after the last part
			// of the path and cached like a loaded asset.
			if (loaded == null && IsArt(type)) loaded = Placeholder(type, Path.GetFileName(path));
			if (loaded == null) return null;
			Remember(path, loaded);
			return Match(loaded, type);
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in LoadAll(path, typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = path.Replace('\\', '/').Trim('/');
			List<Object> list = new List<Object>();
			string dir = Path.Combine(Root, path);
			if (Directory.Exists(dir))
			{
				List<string> names = new List<string>();
				foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
				{
					if (f.EndsWith(".meta")) continue;
					string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
					rel = rel.EndsWith(AssetExt) ? rel.Substring(0, rel.Length - AssetExt.Length) : rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
					if (!names.Contains(rel)) names.Add(rel);
				}
				names.Sort(StringComparer.Ordinal);
				foreach (string n in names)
				{
					Object o = LoadExisting(n, systemTypeInstance);
					if (o != null && !list.Contains(o)) list.Add(o);
				}
			}
			else
			{
				Object o = LoadExisting(path, systemTypeInstance);
				if (o != null) list.Add(o);
			}
			return list.ToArray();
		}

		static Object LoadExisting(string path, Type type)
		{
			return FindFile(path) != null ? Load(path, type) : null;
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest request = null;
			request = new ResourceRequest(() => request.m_Asset = Load(path, type));
			return request;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			if (assetToUnload is GameObject || assetToUnload is Component)
			{
				Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components / AssetBundles or GameManagers");
				return;
			}
			// Unity unloads the asset from memory. Here only the cache entries are dropped. The
			// next Load of that path builds a new object from the file, and the old object is left
			// as it was.
			Forget(assetToUnload);
		}

		// Every loaded asset is still referenced from the cache, so nothing is unused.
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(null); }

		internal static bool IsLoaded(Object o)
		{
			GameObject go = o as GameObject ?? (o as Component)?.m_GameObject;
			if (go != null) o = go.Root;
			foreach (List<Object> l in s_Cache.Values) if (l.Contains(o)) return true;
			return false;
		}

		internal static void Forget(Object o)
		{
			foreach (List<Object> l in s_Cache.Values) l.Remove(o);
		}

		internal static void Reset() { s_Cache.Clear(); }

		static void Remember(string path, Object o)
		{
			if (!s_Cache.TryGetValue(path, out List<Object> l)) s_Cache[path] = l = new List<Object>();
			if (!l.Contains(o)) l.Add(o);
		}

		static Object Match(Object o, Type type)
		{
			if (o == null) return null;
			if (type.IsInstanceOfType(o)) return o;
			if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		static bool IsArt(Type t)
		{
			return typeof(Object).IsAssignableFrom(t) && t != typeof(Object) && !t.IsAbstract && t != typeof(GameObject) && t != typeof(TextAsset)
				&& !typeof(Component).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t);
		}

		internal static Object Placeholder(Type t, string name)
		{
			Object o = null;
			foreach (ConstructorInfo c in t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				ParameterInfo[] ps = c.GetParameters();
				if (!Array.TrueForAll(ps, p => p.ParameterType == typeof(int))) continue;
				object[] args = new object[ps.Length];
				for (int i = 0; i < args.Length; i++) args[i] = 1;
				o = (Object)c.Invoke(args);
				if (ps.Length == 0) break;
			}
			if (o == null) o = (Object)Serializer.New(t);
			o.m_Name = name;
			return o;
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(Root, path);
			string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			string found = null;
			foreach (string f in Directory.GetFiles(dir))
			{
				string n = Path.GetFileName(f);
				if (n.EndsWith(".meta") || Directory.Exists(f)) continue;
				string s = n.EndsWith(AssetExt, StringComparison.OrdinalIgnoreCase) ? n.Substring(0, n.Length - AssetExt.Length) : Path.GetFileNameWithoutExtension(n);
				if (s == stem) return f;
				if (found == null && string.Equals(s, stem, StringComparison.OrdinalIgnoreCase)) found = f;
			}
			return found;
		}

		static Object LoadFile(string path, Type type)
		{
			string file = FindFile(path);
			if (file == null) return null;
			string name = Path.GetFileName(path);
			if (!file.EndsWith(AssetExt, StringComparison.OrdinalIgnoreCase))
			{
				// An art type such as a texture still comes back as a blank placeholder even when
				// a file such as an image exists, and the file's bytes are never read. Unity would
				// return the imported asset instead.
				if (IsArt(type)) return Placeholder(type, name);
				return new TextAsset(File.ReadAllBytes(file)) { m_Name = name };
			}
			JObject json = JObject.Parse(File.ReadAllText(file));
			Type t = AssetJson.ResolveType((string)json["$type"]);
			if (t == null) { Debug.LogError("Resources: unknown $type in " + file); return null; }
			if (t == typeof(GameObject))
			{
				if (!type.IsAssignableFrom(typeof(GameObject)) && !typeof(Component).IsAssignableFrom(type)) return null;
				return AssetJson.Prefab(json, name, o => Remember(path, o));
			}
			if (!type.IsAssignableFrom(t)) return null;
			Object asset = (Object)Serializer.New(t);
			asset.m_Name = (string)json["name"] ?? name;
			Remember(path, asset);
			AssetJson.Fill(asset, json, null);
			if (asset is ScriptableObject so) ScriptableObject.Awake(so);
			return asset;
		}
	}

	public class TextAsset : Object
	{
		byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public byte[] bytes { get { return m_Bytes; } }
		public string text
		{
			get
			{
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}

	// Reads the JSON asset form described at the top of this file.
	internal static class AssetJson
	{
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

		internal static Type ResolveType(string name)
		{
			if (name == null) return null;
			if (s_Types.TryGetValue(name, out Type t)) return t;
			t = typeof(Object).Assembly.GetType("UnityEngine." + name) ?? Engine.FindType(name);
			s_Types[name] = t;
			return t;
		}

		internal static GameObject Prefab(JObject json, string name, Action<Object> remember)
		{
			Dictionary<JObject, Object> built = new Dictionary<JObject, Object>();
			GameObject root;
			Engine.s_CreatingAsset++;
			try
			{
				root = Build(json, null, name, built);
				remember(root);
				foreach (KeyValuePair<JObject, Object> kv in built)
					if (kv.Value is Component c) Fill(c, kv.Key, root);
			}
			finally { Engine.s_CreatingAsset--; }
			return root;
		}

		static GameObject Build(JObject json, Transform parent, string defaultName, Dictionary<JObject, Object> built)
		{
			List<JObject> comps = new List<JObject>();
			if (json["components"] is JArray a) foreach (JToken c in a) comps.Add((JObject)c);
			bool rect = comps.Exists(cj => ResolveType((string)cj["$type"]) == typeof(RectTransform));
			GameObject go = new GameObject((string)json["name"] ?? defaultName, rect ? new[] { typeof(RectTransform) } : null);
			go.m_ActiveSelf = (bool?)json["active"] ?? true;
			go.tag = (string)json["tag"] ?? "Untagged";
			go.layer = (int?)json["layer"] ?? 0;
			if (parent != null) { go.m_Transform.m_Parent = parent; parent.m_Children.Add(go.m_Transform); }
			built[json] = go;
			foreach (JObject cj in comps)
			{
				Type ct = ResolveType((string)cj["$type"]);
				if (ct == null || !typeof(Component).IsAssignableFrom(ct)) { Debug.LogError("Resources: the script " + cj["$type"] + " on " + go.name + " is missing"); continue; }
				Component c = typeof(Transform).IsAssignableFrom(ct) ? go.m_Transform
					: go.m_Components.Find(x => x.GetType() == ct && !built.ContainsValue(x)) ?? Engine.NewComponent(go, ct);
				built[cj] = c;
			}
			foreach (Component c in go.m_Components)
				if (!(c is Transform) && !built.ContainsValue(c)) Serializer.Normalize(c, 0);
			if (json["children"] is JArray kids)
				foreach (JToken k in kids) Build((JObject)k, go.m_Transform, "GameObject", built);
			return go;
		}

		internal static void Fill(object target, JObject json, GameObject root)
		{
			Type type = target.GetType();
			List<FieldInfo> fields = Serializer.Fields(type);
			if (!(target is Transform)) Serializer.Normalize(target, 0);
			foreach (JProperty p in json.Properties())
			{
				if (p.Name.StartsWith("$") || (target is Object && p.Name == "name")) continue;
				FieldInfo f = fields.Find(x => x.Name == p.Name) ?? fields.Find(x => Array.Exists((Serialization.FormerlySerializedAsAttribute[])x.GetCustomAttributes(typeof(Serialization.FormerlySerializedAsAttribute), false), a => a.oldName == p.Name));
				if (f != null) { f.SetValue(target, Read(p.Value, f.FieldType, root)); continue; }
				PropertyInfo pi = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
				if (pi != null && pi.CanWrite) { pi.SetValue(target, Read(p.Value, pi.PropertyType, root)); continue; }
				Debug.LogWarning("Resources: " + type.Name + " has no serialized field " + p.Name);
			}
		}

		static object Read(JToken tok, Type t, GameObject root)
		{
			if (typeof(Object).IsAssignableFrom(t))
			{
				string path = tok.Type == JTokenType.String ? (string)tok : null;
				if (path == null) return null;
				if (path == "." || path.StartsWith("./")) return Local(root, path, t);
				return Resources.Load(path, t);
			}
			if (tok.Type == JTokenType.Null) return Serializer.Copy(null, t, null, 0);
			if (t.IsEnum) return tok.Type == JTokenType.String ? Enum.Parse(t, (string)tok) : Enum.ToObject(t, (long)tok);
			if (t.IsPrimitive || t == typeof(string)) return tok.ToObject(t);
			Type e = Serializer.ElementType(t);
			if (e != null)
			{
				JArray a = (JArray)tok;
				IList list = t.IsArray ? Array.CreateInstance(e, a.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < a.Count; i++)
				{
					object v = Read(a[i], e, root);
					if (t.IsArray) list[i] = v; else list.Add(v);
				}
				return list;
			}
			object r = Serializer.Copy(null, t, null, 1);
			if (tok is JArray arr)
			{
				List<FieldInfo> fs = Serializer.Fields(t);
				for (int i = 0; i < arr.Count && i < fs.Count; i++) fs[i].SetValue(r, Read(arr[i], fs[i].FieldType, root));
				return r;
			}
			Fill(r, (JObject)tok, root);
			return r;
		}

		static Object Local(GameObject root, string path, Type t)
		{
			Transform tr = path == "." ? root.m_Transform : root.m_Transform.Find(path.Substring(2));
			if (tr == null) { Debug.LogWarning("Resources: no object " + path + " in prefab " + root.name); return null; }
			if (t.IsAssignableFrom(typeof(GameObject))) return tr.m_GameObject;
			return tr.m_GameObject.GetComponent(t);
		}
	}
}
