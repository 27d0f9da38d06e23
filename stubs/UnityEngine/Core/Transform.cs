// Stand-in for Unity's engine: Transform, RectTransform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		static long s_Stamp;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;
		long m_Changed = ++s_Stamp, m_Reset;

		internal Transform() { }

		internal virtual Vector3 LocalPos { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		internal void Touch() { m_Changed = ++s_Stamp; }

		public Vector3 localPosition { get { return LocalPos; } set { LocalPos = value; Touch(); } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; Touch(); } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; Touch(); } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 position
		{
			get { return m_Parent == null ? LocalPos : m_Parent.TransformPoint(LocalPos); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Local scales are multiplied up the parent chain and rotation is ignored. Under a rotated
		/// parent with unequal axis scales the result differs from Unity's lossyScale. SetParent
		/// with worldPositionStays then keeps the world scale only approximately.
		/// </summary>
		Vector3 LossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.LossyScale, m_LocalScale); } }

		// True after a change to this transform or a parent since it was last set to false.
		public bool hasChanged
		{
			get
			{
				for (Transform t = this; t != null; t = t.m_Parent) if (t.m_Changed > m_Reset) return true;
				return false;
			}
			set { if (value) Touch(); else m_Reset = ++s_Stamp; }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 l = LocalPos + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return m_Parent == null ? l : m_Parent.TransformPoint(l);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(m_LocalRotation) * (l - LocalPos), m_LocalScale);
		}
		static Vector3 Div(Vector3 v, Vector3 s) { return new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f); }

		public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }
		public void Rotate(Vector3 eulers) { localRotation = m_LocalRotation * Quaternion.Euler(eulers); }

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		/// <summary>
		/// An index outside 0 to childCount - 1 throws the list's ArgumentOutOfRangeException.
		/// Unity throws a UnityException saying the transform child is out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return m_Children[index]; }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_Parent || m_Destroyed) return;
			for (Transform t = p; t != null; t = t.m_Parent)
				if (t == this) { Debug.LogError("A transform can't be its own ancestor"); return; }
			Vector3 wp = position, ws = LossyScale;
			Quaternion wr = rotation;
			bool was = m_GameObject.IsLive;
			Engine.SceneData scene = root.m_GameObject.m_Scene;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			else Engine.RemoveRoot(m_GameObject);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			else Engine.AddRoot(m_GameObject, scene);
			if (worldPositionStays)
			{
				rotation = wr;
				m_LocalScale = Div(ws, p == null ? Vector3.one : p.LossyScale);
				position = wp;
			}
			Touch();
			Engine.LiveChanged(m_GameObject, was);
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.m_Children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }

		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (Transform c in m_Children.ToArray())
				foreach (Transform d in c.SelfAndDescendants()) yield return d;
		}

		internal virtual void CopyFrom(Transform o)
		{
			m_LocalPosition = o.m_LocalPosition;
			m_LocalRotation = o.m_LocalRotation;
			m_LocalScale = o.m_LocalScale;
		}

		// Puts t in this transform's place (AddComponent<RectTransform> on a plain GameObject).
		internal void ReplaceWith(Transform t)
		{
			t.CopyFrom(this);
			t.m_GameObject = m_GameObject;
			t.m_Parent = m_Parent;
			if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = t;
			else if (m_GameObject.m_Scene != null) m_GameObject.m_Scene.roots[m_GameObject.m_Scene.roots.IndexOf(this)] = t;
			foreach (Transform c in m_Children) { c.m_Parent = t; t.m_Children.Add(c); }
			m_GameObject.m_Components[m_GameObject.m_Components.IndexOf(this)] = t;
			m_GameObject.m_Transform = t;
			m_Destroyed = true;
		}
	}

	public sealed class RectTransform : Transform
	{
		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchoredPosition;
		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform() { }

		public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; Touch(); } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; Touch(); } }
		public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; Touch(); } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; Touch(); } }

		RectTransform ParentRect { get { return m_Parent as RectTransform; } }
		Vector2 ParentSize { get { RectTransform p = ParentRect; return p != null ? p.rect.size : Vector2.zero; } }

		public Rect rect
		{
			get
			{
				Vector2 size = Vector2.Scale(ParentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
				return new Rect(-Vector2.Scale(m_Pivot, size), size);
			}
		}

		Vector2 AnchorReference
		{
			get
			{
				RectTransform p = ParentRect;
				if (p == null) return Vector2.zero;
				Rect r = p.rect;
				return r.min + Vector2.Scale(r.size, m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot));
			}
		}

		internal override Vector3 LocalPos
		{
			get { Vector2 a = AnchorReference + m_AnchoredPosition; return new Vector3(a.x, a.y, m_LocalPosition.z); }
			set { m_AnchoredPosition = (Vector2)value - AnchorReference; m_LocalPosition.z = value.z; }
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchor = end ? 1f : 0f;
			m_AnchorMin[axis] = anchor;
			m_AnchorMax[axis] = anchor;
			m_SizeDelta[axis] = size;
			m_AnchoredPosition[axis] = end ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
			Touch();
		}

		internal override void CopyFrom(Transform o)
		{
			base.CopyFrom(o);
			if (o is RectTransform r)
			{
				m_AnchorMin = r.m_AnchorMin; m_AnchorMax = r.m_AnchorMax; m_AnchoredPosition = r.m_AnchoredPosition;
				m_SizeDelta = r.m_SizeDelta; m_Pivot = r.m_Pivot;
			}
			else m_AnchoredPosition = o.m_LocalPosition;
		}
	}
}
