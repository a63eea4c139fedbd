// Stand-in for UnityEngine.UI.ScrollRect and LayoutElement: Unity's normalized-position maths on the RectTransforms, no dragging or inertia (plain C#, no Unity).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [NonSerialized] Vector2 m_Velocity;
        [NonSerialized] Vector2 m_PrevPosition;
        [NonSerialized] Bounds m_PrevViewBounds, m_PrevContentBounds;

        protected ScrollRect() { }

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        /// <summary>Kept only: nothing integrates it here.</summary>
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        /// <summary>Invoked with normalizedPosition in LateUpdate when the content moved or the bounds changed.</summary>
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        /// <summary>0 = content's left edge at the view's, 1 = right edges together.</summary>
        public float horizontalNormalizedPosition { get { return GetNormalizedPosition(0); } set { SetNormalizedPosition(value, 0); } }
        /// <summary>0 = content's bottom edge at the view's, 1 = top edges together.</summary>
        public float verticalNormalizedPosition { get { return GetNormalizedPosition(1); } set { SetNormalizedPosition(value, 1); } }

        public virtual void StopMovement() { m_Velocity = Vector2.zero; }

        protected RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        protected override void OnEnable() { base.OnEnable(); UpdatePrevData(); }
        protected override void OnDisable() { m_Velocity = Vector2.zero; base.OnDisable(); }

        /// <summary>
        /// Content left beyond the view stays put. Unity's LateUpdate also clamps it or springs it
        /// back according to the movement type, Elastic by default, which this stub lacks.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            GetBounds(out Bounds view, out Bounds contentBounds);
            if (view != m_PrevViewBounds || contentBounds != m_PrevContentBounds || m_Content.anchoredPosition != m_PrevPosition)
            {
                m_OnValueChanged.Invoke(normalizedPosition);
                UpdatePrevData();
            }
        }

        void UpdatePrevData()
        {
            GetBounds(out m_PrevViewBounds, out m_PrevContentBounds);
            m_PrevPosition = m_Content == null ? Vector2.zero : m_Content.anchoredPosition;
        }

        // The view's rect and the content's corners, in the view's local space; content smaller than the
        // view is widened to it around the content's pivot (Unity's AdjustBounds).
        void GetBounds(out Bounds view, out Bounds contentBounds)
        {
            RectTransform vr = viewRect;
            Rect r = vr.rect;
            view = new Bounds(r.center, r.size);
            contentBounds = new Bounds();
            if (m_Content == null) return;
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector3 min = vr.InverseTransformPoint(corners[0]), max = min;
            for (int i = 1; i < 4; i++)
            {
                Vector3 p = vr.InverseTransformPoint(corners[i]);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            contentBounds.SetMinMax(min, max);
            Vector3 size = contentBounds.size, center = contentBounds.center, excess = view.size - size;
            Vector2 pivot = m_Content.pivot;
            if (excess.x > 0) { center.x -= excess.x * (pivot.x - 0.5f); size.x = view.size.x; }
            if (excess.y > 0) { center.y -= excess.y * (pivot.y - 0.5f); size.y = view.size.y; }
            contentBounds.size = size;
            contentBounds.center = center;
        }

        float GetNormalizedPosition(int axis)
        {
            GetBounds(out Bounds view, out Bounds c);
            if (c.size[axis] <= view.size[axis] || Mathf.Approximately(c.size[axis], view.size[axis]))
                return view.min[axis] > c.min[axis] ? 1f : 0f;
            return (view.min[axis] - c.min[axis]) / (c.size[axis] - view.size[axis]);
        }

        /// <summary>
        /// Unity first forces any pending layout rebuild so the content size is current. Here the
        /// bounds come from the RectTransforms as they stand.
        /// </summary>
        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            GetBounds(out Bounds view, out Bounds c);
            float hidden = c.size[axis] - view.size[axis];
            float contentMin = view.min[axis] - value * hidden;
            Vector2 pos = m_Content.anchoredPosition;
            float newPos = pos[axis] + contentMin - c.min[axis];
            if (Mathf.Abs(pos[axis] - newPos) > 0.01f)
            {
                pos[axis] = newPos;
                m_Content.anchoredPosition = pos;
                m_Velocity[axis] = 0f;
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1, m_FlexibleWidth = -1, m_FlexibleHeight = -1;

        protected LayoutElement() { }
        /// <summary>
        /// These values are only stored, and nothing here lays anything out with them; Unity's
        /// setters also mark the layout for a rebuild.
        /// </summary>
        public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        /// <summary>The sizes are -1 when unset.</summary>
        public virtual float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public virtual float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
        public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
        public virtual float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
    }
}
