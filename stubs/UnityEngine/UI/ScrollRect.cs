// Stand-in for the Unity engine (UnityEngine.UI): ScrollRect moves its content with drags and scrolls, keeps inertia and
// the normalized position, and calls onValueChanged (from LateUpdate, as Unity does) when the content moved.
// Plain model: the content hangs from the top-left of the view, so it may move left by the width it is wider than the view
// and up by the height it is taller.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        RectTransform m_Content;
        bool m_ContentAssigned;
        RectTransform m_Viewport;
        bool m_Horizontal = true;
        bool m_Vertical = true;
        bool m_Inertia = true;
        float m_DecelerationRate = 0.135f;
        ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 m_Velocity;
        Vector2 m_StoredNormalized = new Vector2(0f, 1f);
        bool m_Dragging;
        Vector2 m_PointerStart;
        Vector2 m_ContentStart;
        Vector2 m_PrevPosition;
        Vector2 m_PrevContentSize;
        Vector2 m_PrevViewSize;

        // The content a prefab would have: made as a child "Content" the first time it is asked for, if nobody set one.
        public RectTransform content
        {
            get
            {
                // Unity's ScrollRect returns null when no content is set. This one builds the
                // child instead, unless the setter was used, even with null.
                if (!m_ContentAssigned && m_Content == null && gameObject != null)
                {
                    var go = new GameObject("Content");
                    go.transform.SetParent(transform, false);
                    var rt = (RectTransform)go.transform;
                    rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0f, 1f);
                    m_Content = rt;
                }
                return m_Content;
            }
            set { m_Content = value; m_ContentAssigned = true; }
        }

        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public bool inertia { get => m_Inertia; set => m_Inertia = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        Vector2 HiddenSize()
        {
            var c = content;
            var v = viewRect;
            if (c == null || v == null) return Vector2.zero;
            return c.rect.size - v.rect.size;
        }

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }

        public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }

        float GetNormalizedPosition(int axis)
        {
            float hidden = HiddenSize()[axis];
            // When the content fits in the view, this returns the last value set, where Unity
            // returns 0 or 1 depending on where the content sits.
            if (hidden <= 0f || content == null) return m_StoredNormalized[axis];
            float pos = content.anchoredPosition[axis];
            return axis == 0 ? -pos / hidden : 1f - pos / hidden;
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            m_StoredNormalized[axis] = value;
            float hidden = HiddenSize()[axis];
            if (hidden <= 0f || content == null) return;
            var pos = content.anchoredPosition;
            // Unity also zeroes the velocity on this axis, while here inertia keeps running.
            pos[axis] = axis == 0 ? -value * hidden : (1f - value) * hidden;
            content.anchoredPosition = pos;
        }

        Vector2 Clamp(Vector2 pos)
        {
            var hidden = HiddenSize();
            pos.x = Mathf.Clamp(pos.x, Mathf.Min(-hidden.x, 0f), 0f);
            pos.y = Mathf.Clamp(pos.y, 0f, Mathf.Max(hidden.y, 0f));
            return pos;
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            var c = content;
            if (c == null) return;
            var old = c.anchoredPosition;
            if (!m_Horizontal) position.x = old.x;
            if (!m_Vertical) position.y = old.y;
            if (position != old) c.anchoredPosition = position;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            // Raw screen pixels are used. Unity converts the pointer into the view's local space,
            // so on a scaled canvas the distances differ.
            m_PointerStart = eventData.position;
            m_ContentStart = content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            // Nothing limits the drag here, so content can pass its range. Unity's elastic or
            // clamped modes act during the drag.
            SetContentAnchoredPosition(m_ContentStart + (eventData.position - m_PointerStart));
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
            // Snaps back into range at once, where Unity's default elastic mode eases back over
            // frames.
            if (content != null) SetContentAnchoredPosition(Clamp(content.anchoredPosition));
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdatePrevData();
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        void UpdatePrevData()
        {
            var c = content;
            var v = viewRect;
            m_PrevPosition = c != null ? c.anchoredPosition : Vector2.zero;
            m_PrevContentSize = c != null ? c.rect.size : Vector2.zero;
            m_PrevViewSize = v != null ? v.rect.size : Vector2.zero;
        }

        protected virtual void LateUpdate()
        {
            var c = content;
            if (c == null) return;
            float dt = Time.unscaledDeltaTime;
            if (!m_Dragging && m_Velocity != Vector2.zero)
            {
                if (m_Inertia && dt > 0f)
                {
                    m_Velocity *= Mathf.Pow(m_DecelerationRate, dt);
                    if (m_Velocity.magnitude < 1f) m_Velocity = Vector2.zero;
                    SetContentAnchoredPosition(Clamp(c.anchoredPosition + m_Velocity * dt));
                }
                else m_Velocity = Vector2.zero;
            }
            if (m_Dragging && m_Inertia && dt > 0f)
            {
                var newVelocity = (c.anchoredPosition - m_PrevPosition) / dt;
                m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, dt * 10f);
            }
            var v = viewRect;
            if (c.anchoredPosition != m_PrevPosition || c.rect.size != m_PrevContentSize || (v != null && v.rect.size != m_PrevViewSize))
            {
                UpdatePrevData();
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }
    }
}
