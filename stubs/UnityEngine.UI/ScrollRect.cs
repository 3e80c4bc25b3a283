// Stand-in for Unity UI (UnityEngine.UI.ScrollRect): content position, normalized position, inertia and elastic/clamped limits; no dragging input.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

        public class ScrollRectEvent : UnityEvent<Vector2> { }

        RectTransform m_Content;
        RectTransform m_Viewport;
        Vector2 m_Velocity;
        Rect m_ContentBounds;
        Rect m_ViewBounds;
        Rect m_PrevContentBounds;
        Rect m_PrevViewBounds;
        Vector2 m_PrevPosition;

        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public float elasticity = 0.1f;
        public bool inertia = true;
        public float decelerationRate = 0.135f;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }

        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }

        protected RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        public virtual void StopMovement() { m_Velocity = Vector2.zero; }

        // Content corners in the viewport's space; the content is taken as unrotated.
        protected void UpdateBounds()
        {
            m_ViewBounds = viewRect.rect;
            if (m_Content == null)
            {
                m_ContentBounds = new Rect();
                return;
            }
            Rect r = m_Content.rect;
            Vector3 s = m_Content.localScale;
            Vector2 pivotPos = viewRect.InverseTransformPoint(m_Content.position);
            // Unity also pads content bounds that are smaller than the view out to the view's size
            // around the content pivot; this stub keeps the raw bounds, so CalculateOffset pulls a
            // smaller content's left and top edges flush with the view.
            m_ContentBounds = new Rect(pivotPos.x + r.x * s.x, pivotPos.y + r.y * s.y, r.width * s.x, r.height * s.y);
        }

        float GetNormalizedPosition(int axis)
        {
            UpdateBounds();
            float contentSize = m_ContentBounds.size[axis], viewSize = m_ViewBounds.size[axis];
            float contentMin = m_ContentBounds.min[axis], viewMin = m_ViewBounds.min[axis];
            // Unity also takes this branch when the two sizes are only approximately equal; here a
            // content barely larger than the view divides by a tiny difference.
            if (contentSize <= viewSize)
                return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
                return;
            UpdateBounds();
            float hiddenLength = m_ContentBounds.size[axis] - m_ViewBounds.size[axis];
            float contentBoundsMinPosition = m_ViewBounds.min[axis] - value * hiddenLength;
            Vector2 anchoredPosition = m_Content.anchoredPosition;
            float newAnchoredPosition = anchoredPosition[axis] + contentBoundsMinPosition - m_ContentBounds.min[axis];
            if (Mathf.Abs(anchoredPosition[axis] - newAnchoredPosition) > 0.01f)
            {
                anchoredPosition[axis] = newAnchoredPosition;
                m_Content.anchoredPosition = anchoredPosition;
                m_Velocity[axis] = 0f;
                UpdateBounds();
            }
        }

        // How far the content must move (by delta) to stay within the view on each scrolled axis.
        Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (movementType == MovementType.Unrestricted)
                return offset;
            for (int axis = 0; axis < 2; axis++)
            {
                if (!(axis == 0 ? horizontal : vertical))
                    continue;
                float min = m_ContentBounds.min[axis] + delta[axis];
                float max = m_ContentBounds.max[axis] + delta[axis];
                float viewMin = m_ViewBounds.min[axis], viewMax = m_ViewBounds.max[axis];
                float maxOffset = viewMax - max, minOffset = viewMin - min;
                if (axis == 0)
                {
                    if (minOffset < -0.001f) offset.x = minOffset;
                    else if (maxOffset > 0.001f) offset.x = maxOffset;
                }
                else
                {
                    if (maxOffset > 0.001f) offset.y = maxOffset;
                    else if (minOffset < -0.001f) offset.y = minOffset;
                }
            }
            return offset;
        }

        /// <summary>
        /// Unity's LateUpdate also updates any scrollbars and tracks drag velocity; this stub has
        /// neither.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (m_Content == null)
                return;
            UpdateBounds();
            float deltaTime = Time.unscaledDeltaTime;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (deltaTime > 0f && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                Vector2 position = m_Content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    float speed = m_Velocity[axis];
                    float off = offset[axis];
                    float current = position[axis];
                    if (movementType == MovementType.Elastic && off != 0f)
                    {
                        current = Mathf.SmoothDamp(current, current + off, ref speed, elasticity, Mathf.Infinity, deltaTime);
                        if (Mathf.Abs(speed) < 1f)
                            speed = 0f;
                    }
                    else if (inertia)
                    {
                        speed *= Mathf.Pow(decelerationRate, deltaTime);
                        if (Mathf.Abs(speed) < 1f)
                            speed = 0f;
                        current += speed * deltaTime;
                    }
                    else
                    {
                        speed = 0f;
                    }
                    position[axis] = current;
                    m_Velocity[axis] = speed;
                }
                if (movementType == MovementType.Clamped)
                    position += CalculateOffset(position - m_Content.anchoredPosition);
                if (!horizontal) position.x = m_Content.anchoredPosition.x;
                if (!vertical) position.y = m_Content.anchoredPosition.y;
                m_Content.anchoredPosition = position;
                UpdateBounds();
            }
            if (m_ViewBounds != m_PrevViewBounds || m_ContentBounds != m_PrevContentBounds || m_Content.anchoredPosition != m_PrevPosition)
            {
                onValueChanged.Invoke(normalizedPosition);
                m_PrevViewBounds = m_ViewBounds;
                m_PrevContentBounds = m_ContentBounds;
                m_PrevPosition = m_Content.anchoredPosition;
            }
        }
    }
}
