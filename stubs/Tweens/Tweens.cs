// Stand-in for NGUI's TweenScale, TweenAlpha and TweenColor: from/to values applied to the object by UITweener's factor.
using System;
using UnityEngine;
using UnityEngine.UI;

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    public Vector3 value { get => transform.localScale; set => transform.localScale = value; }
    protected override void OnUpdate(float factor, bool isFinished) => value = Vector3.LerpUnclamped(from, to, factor);
}

// Fades a CanvasGroup on the object if there is one, else a Graphic's colour alpha, else only keeps the value.
public class TweenAlpha : UITweener
{
    public float from = 0f, to = 1f;
    float kept = 1f;

    public float value
    {
        get
        {
            var group = GetComponent<CanvasGroup>();
            if (group != null) return group.alpha;
            var graphic = GetComponent<Graphic>();
            return graphic != null ? graphic.color.a : kept;
        }
        set
        {
            kept = value;
            var group = GetComponent<CanvasGroup>();
            if (group != null) { group.alpha = value; return; }
            var graphic = GetComponent<Graphic>();
            if (graphic != null) { var c = graphic.color; c.a = value; graphic.color = c; }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) => value = from + (to - from) * factor;
}

// Colours a Graphic on the object, else a SpriteRenderer, else only keeps the value.
public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;
    Color kept = Color.white;

    public Color value
    {
        get
        {
            var graphic = GetComponent<Graphic>();
            if (graphic != null) return graphic.color;
            var sprite = GetComponent<SpriteRenderer>();
            return sprite != null ? sprite.color : kept;
        }
        set
        {
            kept = value;
            var graphic = GetComponent<Graphic>();
            if (graphic != null) { graphic.color = value; return; }
            var sprite = GetComponent<SpriteRenderer>();
            if (sprite != null) sprite.color = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) => value = Color.LerpUnclamped(from, to, factor);

    // Tweens from the current colour to the given one; no duration sets it at once.
    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        var comp = Begin<TweenColor>(go, duration);
        comp.from = comp.value;
        comp.to = color;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
}
