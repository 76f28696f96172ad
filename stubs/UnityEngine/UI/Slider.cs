// Stand-in for the Unity engine (UnityEngine.UI): Slider keeps a value clamped to its range (0 to 1)
// and follows a pointer dragged across its rectangle, left to right.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IDragHandler
    {
        protected float m_Value;

        public virtual float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }

        bool MayDrag(PointerEventData eventData) => IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;

        void UpdateDrag(PointerEventData eventData)
        {
            var clickRect = transform as RectTransform;
            if (clickRect == null) return;
            var size = clickRect.rect.size;
            if (size.x <= 0f) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(clickRect, eventData.position, null, out var local)) return;
            local -= clickRect.rect.position;
            value = local.x / size.x;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            base.OnPointerDown(eventData);
            UpdateDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            UpdateDrag(eventData);
        }
    }
}
