// Stand-in for Unity UI layout (UnityEngine.UI.LayoutGroup and its kinds, LayoutElement, ContentSizeFitter; UnityEngine.RectOffset): places children from their sizes, no text measuring.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

        public int horizontal { get { return left + right; } }

        public int vertical { get { return top + bottom; } }
    }
}

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        public TextAnchor childAlignment = TextAnchor.UpperLeft;

        string m_LastLayout;

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // Preferred size of the group's own rect, from its children.
        public abstract Vector2 preferredSize { get; }

        // Lays the children out inside the group's rect.
        public abstract void Arrange();

        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                for (int i = 0; i < transform.childCount; i++)
                {
                    RectTransform rt = transform.GetChild(i) as RectTransform;
                    if (rt == null || !rt.gameObject.activeInHierarchy)
                        continue;
                    LayoutElement le = rt.GetComponent<LayoutElement>();
                    if (le != null && le.enabled && le.ignoreLayout)
                        continue;
                    list.Add(rt);
                }
                return list;
            }
        }

        protected float AlignmentOnAxis(int axis) { return axis == 0 ? ((int)childAlignment % 3) * 0.5f : ((int)childAlignment / 3) * 0.5f; }

        // Preferred size of a child as Unity's LayoutUtility reports it: 0 for a rect with no layout element.
        internal static float PreferredSize(RectTransform rt, int axis)
        {
            // The first source found wins, in this order; Unity instead takes the largest value
            // among the components of highest priority and never returns less than the minimum
            // size.
            LayoutElement le = rt.GetComponent<LayoutElement>();
            if (le != null && le.enabled && (axis == 0 ? le.preferredWidth : le.preferredHeight) >= 0f)
                return axis == 0 ? le.preferredWidth : le.preferredHeight;
            LayoutGroup g = rt.GetComponent<LayoutGroup>();
            if (g != null && g.enabled)
                return g.preferredSize[axis];
            Text t = rt.GetComponent<Text>();
            if (t != null && t.enabled)
                return axis == 0 ? t.preferredWidth : t.preferredHeight;
            Image img = rt.GetComponent<Image>();
            if (img != null && img.enabled && img.overrideSprite != null)
                return axis == 0 ? img.overrideSprite.rect.width : img.overrideSprite.rect.height;
            return 0f;
        }

        // Anchors the child to the group's top-left corner and places it at pos (from the top-left) with the given size.
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.up;
            Vector2 sd = rect.sizeDelta;
            Vector2 ap = rect.anchoredPosition;
            if (axis == 0)
            {
                sd.x = size;
                ap.x = pos + size * rect.pivot.x;
            }
            else
            {
                sd.y = size;
                ap.y = -pos - size * (1f - rect.pivot.y);
            }
            rect.sizeDelta = sd;
            rect.anchoredPosition = ap;
        }

        protected override void OnEnable() { Arrange(); }

        // Lays out again when the children or the rect size changed, as Unity does when it marks the layout dirty.
        protected virtual void LateUpdate()
        {
            var children = rectChildren;
            string layout = rectTransform.rect.size.ToString() + children.Count;
            foreach (RectTransform c in children)
                layout += c.GetInstanceID() + c.sizeDelta.ToString();
            if (layout != m_LastLayout)
            {
                Arrange();
                m_LastLayout = layout;
            }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true;
        public bool childForceExpandHeight = true;
        public bool childControlWidth = true;
        public bool childControlHeight = true;

        protected abstract bool isVertical { get; }

        float ChildSize(RectTransform c, int axis)
        {
            bool control = axis == 0 ? childControlWidth : childControlHeight;
            return control ? PreferredSize(c, axis) : c.sizeDelta[axis];
        }

        public override Vector2 preferredSize
        {
            get
            {
                int main = isVertical ? 1 : 0;
                var children = rectChildren;
                float along = 0f, across = 0f;
                foreach (RectTransform c in children)
                {
                    along += ChildSize(c, main);
                    across = Mathf.Max(across, ChildSize(c, 1 - main));
                }
                along += spacing * Mathf.Max(0, children.Count - 1);
                return isVertical
                    ? new Vector2(across + padding.horizontal, along + padding.vertical)
                    : new Vector2(along + padding.horizontal, across + padding.vertical);
            }
        }

        public override void Arrange()
        {
            if (rectTransform == null)
                return;
            int main = isVertical ? 1 : 0, cross = 1 - main;
            var children = rectChildren;
            Vector2 size = rectTransform.rect.size;
            float padStartMain = main == 0 ? padding.left : padding.top;
            float padStartCross = cross == 0 ? padding.left : padding.top;
            float innerMain = size[main] - (main == 0 ? padding.horizontal : padding.vertical);
            float innerCross = size[cross] - (cross == 0 ? padding.horizontal : padding.vertical);
            bool controlMain = main == 0 ? childControlWidth : childControlHeight;
            bool expandMain = main == 0 ? childForceExpandWidth : childForceExpandHeight;
            bool controlCross = cross == 0 ? childControlWidth : childControlHeight;
            bool expandCross = cross == 0 ? childForceExpandWidth : childForceExpandHeight;

            float total = spacing * Mathf.Max(0, children.Count - 1);
            foreach (RectTransform c in children)
                total += ChildSize(c, main);
            // Spare space is shared evenly among the children, with no flexible weights; when they
            // don't fit, Unity shrinks them toward their minimum sizes, but here they keep their
            // sizes and overflow.
            float extra = expandMain && children.Count > 0 ? Mathf.Max(0f, innerMain - total) / children.Count : 0f;
            float pos = padStartMain + (extra > 0f ? 0f : (innerMain - total) * AlignmentOnAxis(main));
            foreach (RectTransform c in children)
            {
                float childSize = ChildSize(c, main);
                float slot = childSize + extra;
                if (controlMain)
                    SetChildAlongAxis(c, main, pos, slot);
                else
                    SetChildAlongAxis(c, main, pos + (slot - childSize) * AlignmentOnAxis(main), childSize);
                pos += slot + spacing;

                float crossSize = controlCross ? (expandCross ? innerCross : Mathf.Min(innerCross, ChildSize(c, cross))) : ChildSize(c, cross);
                SetChildAlongAxis(c, cross, padStartCross + (innerCross - crossSize) * AlignmentOnAxis(cross), crossSize);
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override bool isVertical { get { return false; } }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }

        public FitMode horizontalFit;
        public FitMode verticalFit;

        public virtual void SetLayout()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null)
                return;
            // MinSize is fitted to the preferred size here, where Unity uses the minimum size.
            if (horizontalFit != FitMode.Unconstrained)
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, LayoutGroup.PreferredSize(rt, 0));
            if (verticalFit != FitMode.Unconstrained)
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, LayoutGroup.PreferredSize(rt, 1));
        }

        protected override void OnEnable() { SetLayout(); }

        protected virtual void LateUpdate() { SetLayout(); }
    }
}
