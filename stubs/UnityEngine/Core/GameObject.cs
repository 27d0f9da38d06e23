// Stand-in for Unity's engine: GameObject.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal Engine.SceneData m_Scene;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			m_Name = name;
			bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
			m_Transform = rect ? new RectTransform() : new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.PlaceNew(this);
			if (components != null)
				foreach (Type t in components)
					if (t != typeof(RectTransform)) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		/// <summary>
		/// Any int is stored as the layer in this stub, unlike Unity, which accepts only 0 to 31
		/// and logs an error for other values.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
		/// not defined in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		internal GameObject Root { get { return m_Transform.root.m_GameObject; } }
		internal bool InScene { get { return Root.m_Scene != null; } }
		internal bool IsLive { get { return !m_Destroyed && activeInHierarchy && InScene; } }

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			bool was = IsLive;
			m_ActiveSelf = value;
			Engine.LiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
			{
				if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform)) m_Transform.ReplaceWith(new RectTransform());
				return m_Transform;
			}
			Component c = Engine.NewComponent(this, componentType);
			// As Unity's serializer: a new component's serialized strings, lists and classes are not null.
			Serializer.Normalize(c, 0);
			Engine.AwakeIfLive(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return Engine.Collect<T>(this, false, false, true); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> l = Engine.Collect(this, type, true, includeInactive, false);
			return l.Count > 0 ? l[0] : null;
		}
		public T[] GetComponentsInChildren<T>() { return Engine.Collect<T>(this, true, false, false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Engine.Collect<T>(this, true, includeInactive, false); }
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
				if (t.m_GameObject.activeInHierarchy)
				{
					T c = t.m_GameObject.GetComponent<T>();
					if (c != null) return c;
				}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (Transform t in m_Transform.SelfAndDescendants())
				if (t.m_GameObject.activeInHierarchy) any |= Messages.Send(t.m_GameObject, methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string p = rooted ? name.Substring(1) : name;
			int slash = p.IndexOf('/');
			string first = slash < 0 ? p : p.Substring(0, slash);
			foreach (GameObject root in Engine.SceneRoots())
				foreach (Transform t in root.m_Transform.SelfAndDescendants())
				{
					if (rooted && t != root.m_Transform) break;
					if (t.name != first || !t.m_GameObject.activeInHierarchy) continue;
					Transform f = slash < 0 ? t : t.Find(p.Substring(slash + 1));
					if (f != null && f.m_GameObject.activeInHierarchy) return f.m_GameObject;
				}
			return null;
		}
	}
}
