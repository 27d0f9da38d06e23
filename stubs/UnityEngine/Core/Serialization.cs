// Stand-in for Unity's engine: which fields Unity serializes, and the copy that Instantiate makes of them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serializer
	{
		static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();
		static readonly Assembly s_Engine = typeof(Object).Assembly;
		static readonly HashSet<Type> s_Bases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(RectTransform), typeof(GameObject), typeof(object), typeof(ValueType) };

		// Public or [SerializeField] fields of serializable types; engine-side objects keep all their state fields.
		internal static List<FieldInfo> Fields(Type type)
		{
			if (s_Fields.TryGetValue(type, out List<FieldInfo> list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && !s_Bases.Contains(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !IsSerializable(f.FieldType)) continue;
					bool engineState = t.Assembly == s_Engine && typeof(Object).IsAssignableFrom(t);
					if (f.IsPublic || engineState || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
				}
			s_Fields[type] = list;
			return list;
		}

		internal static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition) return false;
			Type e = ElementType(t);
			if (e != null) return ElementType(e) == null && IsSerializable(e);
			if (t.Assembly == typeof(object).Assembly) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
			return null;
		}

		internal static object New(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
				f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
		}

		// As Unity's serializer: strings, lists and serializable classes are never null after a copy.
		internal static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(t))
			{
				Object o = v as Object;
				return o != null && map != null && map.TryGetValue(o, out Object m) ? m : o;
			}
			if (t == typeof(string)) return v ?? "";
			if (t.IsPrimitive || t.IsEnum) return v;
			Type e = ElementType(t);
			if (e != null)
			{
				IList src = v as IList;
				int n = src != null ? src.Count : 0;
				IList dst = t.IsArray ? Array.CreateInstance(e, n) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < n; i++)
				{
					object c = Copy(src[i], e, map, depth + 1);
					if (t.IsArray) dst[i] = c; else dst.Add(c);
				}
				return dst;
			}
			if (t.Assembly == s_Engine && t.IsValueType) return v ?? Activator.CreateInstance(t);
			// Unity's serializer stops at a nesting depth of 10 and logs a warning. Here, once the
			// depth count passes 7, a class value comes out null with no message; each nested
			// class or list adds one to the count.
			if (depth > 7) return null;
			object r = New(t);
			if (v != null) CopyFields(v, r, map, depth + 1);
			else Normalize(r, depth + 1);
			return r;
		}

		internal static void Normalize(object obj, int depth)
		{
			foreach (FieldInfo f in Fields(obj.GetType()))
				if (f.GetValue(obj) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
					f.SetValue(obj, Copy(null, f.FieldType, null, depth));
		}

		// Copy of an engine-side asset (material, texture, ...): its fields, with collections duplicated.
		internal static void CopyState(object src, object dst)
		{
			for (Type t = src.GetType(); t != null && !s_Bases.Contains(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly) continue;
					object v = f.GetValue(src);
					if (v is ICollection && !(v is Array) && v.GetType().GetConstructor(new[] { v.GetType() }) != null)
						v = Activator.CreateInstance(v.GetType(), v);
					else if (v is Array a) v = a.Clone();
					f.SetValue(dst, v);
				}
		}
	}

	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
			if (src == null) return CloneAsset(original);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy;
			Engine.s_CreatingAsset++;
			try { copy = CloneTree(src, map); }
			finally { Engine.s_CreatingAsset--; }
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component && !(kv.Key is Transform)) Serializer.CopyFields(kv.Key, kv.Value, map, 0);
			copy.m_Name = src.name + "(Clone)";
			Transform t = copy.m_Transform, st = src.m_Transform;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			else Engine.AddRoot(copy, Engine.s_Loading ?? Engine.s_Active);
			if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
			else if (parent == null || worldStays) { t.rotation = st.rotation; t.position = st.position; }
			Engine.LiveChanged(copy, false);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, src.m_Transform is RectTransform ? new[] { typeof(RectTransform) } : null);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			go.hideFlags = src.hideFlags;
			go.m_Transform.CopyFrom(src.m_Transform);
			map[src] = go;
			map[src.m_Transform] = go.m_Transform;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_GameObject = go;
				if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
				go.m_Components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.m_Transform.m_Children)
			{
				GameObject cg = CloneTree(child.m_GameObject, map);
				cg.m_Transform.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(cg.m_Transform);
			}
			return go;
		}

		static Object CloneAsset(Object original)
		{
			Object copy = (Object)Serializer.New(original.GetType());
			if (original is ScriptableObject) Serializer.CopyFields(original, copy, null, 0);
			else Serializer.CopyState(original, copy);
			copy.m_Destroyed = false;
			copy.NewId();
			copy.m_Name = original.name + "(Clone)";
			if (copy is ScriptableObject so) ScriptableObject.Awake(so);
			return copy;
		}
	}
}
