/*
 * Button bubble that shows one sprite in a world SpriteRenderer, a UI Image or both, and stores
 * the given action as its inherited click handler.
 */
using System;
using UnityEngine;

public class IconBubble : BubbleButton
{
    [SerializeField]
    private SpriteRenderer icon;
    [SerializeField]
    private UnityEngine.UI.Image iconGui;

    public void Set( Sprite _icon, Action _onConfirm )
    {
        if (icon != null)
        {
            icon.sprite = _icon;
        }
        if (iconGui != null)
        {
            iconGui.sprite = _icon;
        }
        onClick = _onConfirm;
    }

    public void Confirm()
    {
        OnTap();
    }

    /// <summary>
    /// Turns the bubble by minus the angle and the icon by plus it, so the icon cancels the slot
    /// tilt. Nothing is set when the icon sits on the bubble's own transform.
    /// </summary>
    public override void SetRotation(float _angleDegrees)
    {
        Transform _bubbleTransform = transform;
        Transform _iconTransform = icon != null ? icon.transform : iconGui.transform;
        if (_bubbleTransform != _iconTransform)
        {
            _bubbleTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, -_angleDegrees);
            _iconTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, _angleDegrees);
        }
    }
}
