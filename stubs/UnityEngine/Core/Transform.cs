// Stand-in for Unity's engine: Transform, RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		internal Transform() { }

		internal virtual Vector3 LocalPos { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

		public Vector3 localPosition { get { return LocalPos; } set { LocalPos = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
		public Vector3 position
		{
			get { return m_Parent == null ? LocalPos : m_Parent.TransformPoint(LocalPos); }
			set { LocalPos = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public bool hasChanged { get; set; }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 l = LocalPos + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return m_Parent == null ? l : m_Parent.TransformPoint(l);
		}
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(m_LocalRotation) * (l - LocalPos), m_LocalScale);
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 TransformVector(Vector3 v) { return TransformPoint(v) - TransformPoint(Vector3.zero); }
		public Vector3 InverseTransformVector(Vector3 v) { return InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero); }
		static Vector3 Div(Vector3 v, Vector3 s) { return new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f); }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo) { position += relativeTo == Space.World ? translation : TransformDirection(translation); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.FromToRotation(Vector3.forward, d);
		}
		public void LookAt(Transform target) { LookAt(target.position); }

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_Parent || m_Destroyed) return;
			for (Transform t = p; t != null; t = t.m_Parent)
				if (t == this) { Debug.LogError("A transform can't be its own ancestor"); return; }
			Vector3 wp = position, ws = lossyScale;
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
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				m_LocalScale = Div(ws, ps);
				position = wp;
			}
			OnParentChanged();
			Engine.LiveChanged(m_GameObject, was);
		}
		internal virtual void OnParentChanged() { }

		internal List<Transform> Siblings { get { return m_Parent != null ? m_Parent.m_Children : Engine.RootTransforms(m_GameObject); } }
		public int GetSiblingIndex() { List<Transform> s = Siblings; return s != null ? s.IndexOf(this) : 0; }
		public void SetSiblingIndex(int index)
		{
			List<Transform> s = Siblings;
			if (s == null) return;
			s.Remove(this);
			s.Insert(Mathf.Clamp(index, 0, s.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.m_Parent) if (t == p) return true;
			return false;
		}
		public void DetachChildren() { foreach (Transform c in m_Children.ToArray()) c.SetParent(null, true); }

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

		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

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
			foreach (Transform c in m_Children) { c.m_Parent = t; t.m_Children.Add(c); }
			m_GameObject.m_Components[m_GameObject.m_Components.IndexOf(this)] = t;
			m_GameObject.m_Transform = t;
			m_Destroyed = true;
		}
	}

	public sealed class RectTransform : Transform
	{
		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
		public enum Axis { Horizontal = 0, Vertical = 1 }

		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchoredPosition;
		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform() { }

		public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
		public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
		public Vector3 anchoredPosition3D
		{
			get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z); }
			set { m_AnchoredPosition = value; m_LocalPosition.z = value.z; }
		}
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
		public Vector2 offsetMin
		{
			get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 d = value - offsetMin;
				m_SizeDelta -= d;
				m_AnchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot);
			}
		}
		public Vector2 offsetMax
		{
			get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 d = value - offsetMax;
				m_SizeDelta += d;
				m_AnchoredPosition += Vector2.Scale(d, m_Pivot);
			}
		}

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

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Vector2 s = m_SizeDelta;
			s[i] = size - ParentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
			m_SizeDelta = s;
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
		}
		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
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
