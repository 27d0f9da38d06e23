// Stand-in for Unity's engine: UnityEngine.UI layout (LayoutGroup, LayoutElement, LayoutUtility) and RectOffset.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	[Serializable]
	public class RectOffset
	{
		[SerializeField] int m_Left, m_Right, m_Top, m_Bottom;

		public RectOffset() { }
		public int left { get { return m_Left; } set { m_Left = value; } }
		public int top { get { return m_Top; } set { m_Top = value; } }
		public int horizontal { get { return m_Left + m_Right; } }
		public int vertical { get { return m_Top + m_Bottom; } }
	}
}

namespace UnityEngine.UI
{
	public interface ILayoutElement
	{
		void CalculateLayoutInputHorizontal();
		void CalculateLayoutInputVertical();
		float minWidth { get; }
		float preferredWidth { get; }
		float flexibleWidth { get; }
		float minHeight { get; }
		float preferredHeight { get; }
		float flexibleHeight { get; }
		int layoutPriority { get; }
	}

	public class LayoutElement : UIBehaviour, ILayoutElement
	{
		[SerializeField] bool m_IgnoreLayout;
		[SerializeField] float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1, m_FlexibleWidth = -1, m_FlexibleHeight = -1;
		[SerializeField] int m_LayoutPriority = 1;

		public bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
		public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
		public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
		public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
		public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
		public float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
		public float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
		public int layoutPriority { get { return m_LayoutPriority; } set { m_LayoutPriority = value; } }
		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
	}

	public static class LayoutUtility
	{
		public static float GetMinSize(RectTransform rect, int axis) { return GetProperty(rect, axis == 0 ? e => e.minWidth : e => e.minHeight); }
		public static float GetPreferredSize(RectTransform rect, int axis)
		{
			return Mathf.Max(GetMinSize(rect, axis), GetProperty(rect, axis == 0 ? e => e.preferredWidth : e => e.preferredHeight));
		}
		public static float GetFlexibleSize(RectTransform rect, int axis) { return GetProperty(rect, axis == 0 ? e => e.flexibleWidth : e => e.flexibleHeight); }

		// The enabled element of highest priority with a value (>= 0) decides; ties take the largest value.
		static float GetProperty(RectTransform rect, Func<ILayoutElement, float> property)
		{
			if (rect == null)
				return 0;
			float result = 0;
			int maxPriority = int.MinValue;
			foreach (var component in rect.GetComponents<Component>())
			{
				var element = component as ILayoutElement;
				if (element == null || (component is Behaviour && !((Behaviour)component).isActiveAndEnabled) || element.layoutPriority < maxPriority)
					continue;
				float value = property(element);
				if (value < 0)
					continue;
				if (element.layoutPriority > maxPriority) { result = value; maxPriority = element.layoutPriority; }
				else if (value > result) result = value;
			}
			return result;
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour, ILayoutElement
	{
		[SerializeField] protected RectOffset m_Padding = new RectOffset();
		[SerializeField] protected TextAnchor m_ChildAlignment;
		readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
		Vector2 m_TotalMinSize, m_TotalPreferredSize, m_TotalFlexibleSize;

		public RectOffset padding { get { return m_Padding; } set { SetProperty(ref m_Padding, value); } }
		public TextAnchor childAlignment { get { return m_ChildAlignment; } set { SetProperty(ref m_ChildAlignment, value); } }
		protected RectTransform rectTransform { get { return transform as RectTransform; } }
		protected List<RectTransform> rectChildren { get { return m_RectChildren; } }

		public virtual float minWidth { get { return GetTotalMinSize(0); } }
		public virtual float preferredWidth { get { return GetTotalPreferredSize(0); } }
		public virtual float flexibleWidth { get { return GetTotalFlexibleSize(0); } }
		public virtual float minHeight { get { return GetTotalMinSize(1); } }
		public virtual float preferredHeight { get { return GetTotalPreferredSize(1); } }
		public virtual float flexibleHeight { get { return GetTotalFlexibleSize(1); } }
		public virtual int layoutPriority { get { return 0; } }

		// Collects the active children that take part in the layout.
		public virtual void CalculateLayoutInputHorizontal()
		{
			m_RectChildren.Clear();
			var rt = rectTransform;
			for (int i = 0; i < rt.childCount; i++)
			{
				var child = rt.GetChild(i) as RectTransform;
				if (child == null || !child.gameObject.activeInHierarchy)
					continue;
				var element = child.GetComponent<LayoutElement>();
				if (element == null || !element.isActiveAndEnabled || !element.ignoreLayout)
					m_RectChildren.Add(child);
			}
		}
		public abstract void CalculateLayoutInputVertical();
		public abstract void SetLayoutHorizontal();
		public abstract void SetLayoutVertical();

		protected float GetTotalMinSize(int axis) { return axis == 0 ? m_TotalMinSize.x : m_TotalMinSize.y; }
		protected float GetTotalPreferredSize(int axis) { return axis == 0 ? m_TotalPreferredSize.x : m_TotalPreferredSize.y; }
		protected float GetTotalFlexibleSize(int axis) { return axis == 0 ? m_TotalFlexibleSize.x : m_TotalFlexibleSize.y; }

		protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
		{
			float required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
			float available = axis == 0 ? rectTransform.rect.width : rectTransform.rect.height;
			float alignment = (axis == 0 ? (int)childAlignment % 3 : (int)childAlignment / 3) * 0.5f;
			return (axis == 0 ? padding.left : padding.top) + (available - required) * alignment;
		}

		protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
		{
			if (axis == 0) { m_TotalMinSize.x = totalMin; m_TotalPreferredSize.x = totalPreferred; m_TotalFlexibleSize.x = totalFlexible; }
			else { m_TotalMinSize.y = totalMin; m_TotalPreferredSize.y = totalPreferred; m_TotalFlexibleSize.y = totalFlexible; }
		}

		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
		{
			if (rect != null)
				rect.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
		}

		protected void SetProperty<T>(ref T currentValue, T newValue)
		{
			if (EqualityComparer<T>.Default.Equals(currentValue, newValue))
				return;
			currentValue = newValue;
			SetDirty();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}

		// No canvas update comes later, so the layout runs at once.
		protected void SetDirty()
		{
			// Only this group is laid out, with its children's sizes as they stand; Unity's
			// rebuilder works from the layout root, children's inputs first.
			if (!IsActive())
				return;
			CalculateLayoutInputHorizontal();
			SetLayoutHorizontal();
			CalculateLayoutInputVertical();
			SetLayoutVertical();
		}
	}
}
