/*
 * Scales the button's transform around a remembered base scale. Pointer down shrinks it, Pump
 * swells it along a half sine over PumpTime, and pointer up, the end of a pump or disabling
 * restores the base. Keep and Restore share the scaled flag, so the base is read only while no
 * effect is applied.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Mimenia.SDK.GUI
{
    /// <summary>
    /// Livens a button up: it shrinks a little while pressed, and Pump makes it swell once to draw
    /// the eye. Switched off, it does neither.
    /// </summary>
    public class EnhancedButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public float PressedScale = 0.9f;
        public float PumpScale = 1.25f;
        public float PumpTime = 0.5f;

        private Vector3 baseScale = Vector3.one;
        private bool scaled;
        private float pumpStart = -1f;

        public void Pump()
        {
            if (!isActiveAndEnabled) return;
            Keep();
            pumpStart = Time.time;
        }

        public void OnPointerDown(PointerEventData _eventData)
        {
            if (!enabled) return;
            Keep();
            pumpStart = -1f;
            transform.localScale = baseScale * PressedScale;
        }

        public void OnPointerUp(PointerEventData _eventData)
        {
            Restore();
        }

        private void Update()
        {
            if (pumpStart < 0f) return;
            float t = (Time.time - pumpStart) / PumpTime;
            if (t >= 1f)
            {
                Restore();
                return;
            }
            // The sine rises from 0 to 1 at the midpoint and falls back, so with PumpScale 1.25
            // the scale peaks at 1.25 times the base halfway through PumpTime.
            transform.localScale = baseScale * (1f + (PumpScale - 1f) * Mathf.Sin(t * Mathf.PI));
        }

        private void OnDisable()
        {
            Restore();
        }

        private void Keep()
        {
            // Once an effect is active the base is not read again, so pressing during a pump does
            // not take the swollen scale as the new base.
            if (scaled) return;
            baseScale = transform.localScale;
            scaled = true;
        }

        private void Restore()
        {
            pumpStart = -1f;
            if (!scaled) return;
            transform.localScale = baseScale;
            scaled = false;
        }
    }
}
