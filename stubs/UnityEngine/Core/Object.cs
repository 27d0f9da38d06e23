// Stand-in for Unity's engine: Object (identity, null-on-destroy, Destroy, Instantiate, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum HideFlags
	{
		None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
		DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
	}

	public class Object
	{
		static int s_NextId;
		internal int m_InstanceID = ++s_NextId;
		internal bool m_Destroyed;
		internal string m_Name = "";

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }
		public HideFlags hideFlags { get; set; }

		internal void NewId() { m_InstanceID = ++s_NextId; }

		public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return Same(this, other as Object);
		}
		public override int GetHashCode() { return m_InstanceID; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		static bool Same(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator ==(Object x, Object y) { return Same(x, y); }
		public static bool operator !=(Object x, Object y) { return !Same(x, y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj) || IsAsset(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (allowDestroyingAssets || !IsAsset(obj)) Engine.DestroyNow(obj);
		}
		static bool IsAsset(Object obj)
		{
			if (!Resources.IsLoaded(obj)) return false;
			Debug.LogError("Destroying assets is not permitted to avoid data loss.");
			return true;
		}

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.FindObjects(type)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.FindObjects(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
	}
}
