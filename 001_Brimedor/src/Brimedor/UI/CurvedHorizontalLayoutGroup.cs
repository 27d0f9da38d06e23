/*
 * Lays children out in a row that bends along a curve. Sizing and placement follow the horizontal
 * layout rules, with isVertical always passed as false, so axis 0 stacks children and axis 1 fits
 * each child across the row. On axis 1 each child is also shifted by the curve, sampled at its
 * horizontal distance from the group's origin divided by the group width and scaled by multiplier.
 * Because Unity's layout pass sets horizontal positions before vertical ones, the x value read for
 * the curve is already current. ExecuteInEditMode makes the layout update in the editor too.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.UI
{
    [ExecuteInEditMode]
    public class CurvedHorizontalLayoutGroup : LayoutGroup
    {
        /// <summary>
        /// Sampled with a child's absolute local x divided by the group width; a child at x = 0
        /// samples 0.
        /// </summary>
        [SerializeField]
        AnimationCurve curve;

        /// <summary>
        /// Converts curve output to a position offset; the result is negated, so positive curve
        /// values move children down.
        /// </summary>
        [SerializeField]
        float multiplier;

        #region from Horizontal Layout Group

        [SerializeField]
        protected float m_Spacing = 0f;

        [SerializeField]
        protected bool m_ChildForceExpandWidth = true;

        [SerializeField]
        protected bool m_ChildForceExpandHeight = true;

        public float spacing
        {
            get { return m_Spacing; }
            set { SetProperty(ref m_Spacing, value); }
        }

        public bool childForceExpandWidth
        {
            get { return m_ChildForceExpandWidth; }
            set { SetProperty(ref m_ChildForceExpandWidth, value); }
        }

        public bool childForceExpandHeight
        {
            get { return m_ChildForceExpandHeight; }
            set { SetProperty(ref m_ChildForceExpandHeight, value); }
        }

        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            float combinedPadding = (axis == 0 ? padding.horizontal : padding.vertical);

            float totalMin = combinedPadding;
            float totalPreferred = combinedPadding;
            float totalFlexible = 0;

            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform child = rectChildren[i];
                float min = LayoutUtility.GetMinSize(child, axis);
                float preferred = LayoutUtility.GetPreferredSize(child, axis);

                float flexible = LayoutUtility.GetFlexibleSize(child, axis);

                // Force expand gives every child a flexibility of at least 1, so each one shares
                // leftover space.
                if (axis == 0 ? childForceExpandWidth : childForceExpandHeight)
                    flexible = Mathf.Max(flexible, 1);

                // True on the cross axis; there the totals are the largest child plus padding
                // rather than a sum.
                if (isVertical ^ (axis == 1))
                {
                    totalMin = Mathf.Max(min + combinedPadding, totalMin);
                    totalPreferred = Mathf.Max(preferred + combinedPadding, totalPreferred);
                    totalFlexible = Mathf.Max(flexible, totalFlexible);
                    continue;
                }
                // Example: padding 20, three children preferring 100 each, spacing 10 gives 20 +
                // 330, then 340 after the trailing spacing is removed below.
                totalMin += (min + spacing);
                totalPreferred += (preferred + spacing);
                totalFlexible += flexible;
            }

            if (!(isVertical ^ (axis == 1)) && this.rectChildren.Count > 0)
            {
                // Removes the spacing added after the last child; skipped when there are no
                // children.
                totalMin -= spacing;
                totalPreferred -= spacing;
            }
            // Keeps preferred at least as large as min for the layout system.
            totalPreferred = Mathf.Max(totalMin, totalPreferred);
            SetLayoutInputForAxis(totalMin, totalPreferred, totalFlexible, axis);
        }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            float size = rectTransform.rect.size[axis];

            bool alongOtherAxis = (isVertical ^ (axis == 1));
            if (alongOtherAxis)
            {
                float innerSize = size - (axis == 0 ? padding.horizontal : padding.vertical);
                for (int i = 0; i < rectChildren.Count; i++)
                {
                    RectTransform child = rectChildren[i];
                    float min = LayoutUtility.GetMinSize(child, axis);
                    float preferred = LayoutUtility.GetPreferredSize(child, axis);
                    float flexible = LayoutUtility.GetFlexibleSize(child, axis);
                    if (axis == 0 ? childForceExpandWidth : childForceExpandHeight)
                    {
                        flexible = Mathf.Max(flexible, 1);
                    }

                    // Clamps the available inner size between min and a cap: the full size for
                    // flexible children, otherwise preferred. Example: inner 80, min 20, preferred
                    // 50 gives 50 when flexible is 0 and 80 when it is above 0.
                    float requiredSpace = Mathf.Clamp(innerSize, min, flexible > 0 ? size : preferred);


                    // The curve offset is added to the aligned start, so the bend is layered on
                    // top of the normal child alignment.
                    float startOffset = GetStartOffset(axis, requiredSpace);

                    // THIS IS THE CODE THAT WAS ADDED
                    startOffset += CalculateVerticalOffset(child, 0);
                    // END OF ADDED CODE

                    SetChildAlongAxis(child, axis, startOffset, requiredSpace);
                }
            }
            else
            {
                float pos = (axis == 0 ? padding.left : padding.top);
                // With nothing flexible and content narrower than the group, the row is placed by
                // child alignment instead of starting at the left padding.
                if (GetTotalFlexibleSize(axis) == 0 && GetTotalPreferredSize(axis) < size)
                {
                    pos = GetStartOffset(axis, GetTotalPreferredSize(axis) - (axis == 0 ? padding.horizontal : padding.vertical));
                }

                float minMaxLerp = 0;
                if (GetTotalMinSize(axis) != GetTotalPreferredSize(axis))
                {
                    // Example: total min 100, total preferred 200, size 150 gives 0.5, so each
                    // child sits halfway between its min and preferred size.
                    minMaxLerp = Mathf.Clamp01((size - GetTotalMinSize(axis)) / (GetTotalPreferredSize(axis) - GetTotalMinSize(axis)));
                }

                float itemFlexibleMultiplier = 0;
                if (size > GetTotalPreferredSize(axis) && GetTotalFlexibleSize(axis) > 0)
                {
                    // Space left after preferred sizes, per flexibility unit: size 300, preferred
                    // 200, total flexible 2 gives 50 per unit.
                    itemFlexibleMultiplier = (size - GetTotalPreferredSize(axis)) / GetTotalFlexibleSize(axis);
                }

                for (int i = 0; i < rectChildren.Count; i++)
                {
                    RectTransform child = rectChildren[i];
                    float min = LayoutUtility.GetMinSize(child, axis);
                    float preferred = LayoutUtility.GetPreferredSize(child, axis);
                    float flexible = LayoutUtility.GetFlexibleSize(child, axis);
                    if (axis == 0 ? childForceExpandWidth : childForceExpandHeight)
                    {
                        flexible = Mathf.Max(flexible, 1);
                    }

                    float itemSize = Mathf.Lerp(min, preferred, minMaxLerp);
                    itemSize += flexible * itemFlexibleMultiplier;

                    SetChildAlongAxis(child, axis, pos, itemSize);
                    // Advances by the child's size plus spacing, so children never overlap along
                    // the row.
                    pos += itemSize + spacing;
                }
            }
        }

        /// <summary>
        /// Example: width 400 and child x −100 gives 0.25; curve(0.25) = 0.5 and multiplier 20 give
        /// −10.
        /// </summary>
        float CalculateVerticalOffset(RectTransform child, int axis)
        {
            float width = rectTransform.rect.width;

            // The length at which the item is now
            // It is not perfect because assumes that the anchor is in the middle
            // pivot has no influence
            float childOffset = Mathf.Abs(child.localPosition.x);

            float curveIndex = childOffset/ width;
            float positionY = (curve.Evaluate(curveIndex) * multiplier) * -1;

            return positionY;
        }

        public override void CalculateLayoutInputHorizontal()
        {
            // The base call collects rectChildren; the vertical pass reuses that list without
            // calling base again.
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0,false);
        }

        public override void CalculateLayoutInputVertical()
        {
            CalcAlongAxis(1,false);
        }

        public override void SetLayoutHorizontal()
        {
            SetChildrenAlongAxis(0,false);
         }

        public override void SetLayoutVertical()
        {
            SetChildrenAlongAxis(1,false);
        }

        #endregion
    }
}
