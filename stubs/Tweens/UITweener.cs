// Stand-in for NGUI's tweener base (UITweener) and EventDelegate: a factor moved from 0 to 1 (or back) by Update over
// `duration` after `delay`, eased by `method`, repeated by `style`, with finish callbacks; subclasses apply the factor.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();
    readonly Callback callback;
    public EventDelegate(Callback call) { callback = call; }
    public bool Execute() { if (callback == null) return false; callback(); return true; }
}

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
    public enum Style { Once, Loop, PingPong }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float duration = 1f;
    public float delay;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float factor, direction = 1f, startAt;
    bool started, finishing;

    public float tweenFactor { get => factor; set => factor = Mathf.Clamp01(value); }
    public float amountPerDelta => (duration > 0f ? 1f / duration : 1000f) * direction;

    protected abstract void OnUpdate(float factor, bool isFinished);

    // Gets or adds the tweener, and plays it once forward from the start.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.duration = duration; comp.style = Style.Once; comp.direction = 1f; comp.factor = 0f; comp.started = false;
        comp.enabled = true;
        return comp;
    }

    void Update()
    {
        // The tween counts from the start of the frame in which it first runs, plus its delay.
        if (!started) { started = true; startAt = Time.time - Time.deltaTime + delay; }
        if (Time.time < startAt) return;
        factor += amountPerDelta * Mathf.Min(Time.deltaTime, Time.time - startAt);
        if (style == Style.Once)
        {
            if (direction > 0f ? factor >= 1f : factor <= 0f) { Finish(); return; }
        }
        else if (style == Style.Loop) { if (factor > 1f || factor < 0f) factor -= Mathf.Floor(factor); }
        else if (factor > 1f) { factor = 2f - factor; direction = -direction; }
        else if (factor < 0f) { factor = -factor; direction = -direction; }
        Sample(factor, false);
    }

    // Ends at the end of the current direction, stops, then runs the callbacks (not again from inside one of them).
    void Finish()
    {
        factor = direction > 0f ? 1f : 0f;
        Sample(factor, true);
        enabled = false;
        if (finishing || onFinished == null || onFinished.Count == 0) return;
        finishing = true;
        try { foreach (var d in onFinished.ToArray()) d?.Execute(); }
        finally { finishing = false; }
    }

    public void Sample(float factor, bool isFinished) => OnUpdate(Ease(method, Mathf.Clamp01(factor)), isFinished);

    public void ResetToBeginning()
    {
        started = false;
        factor = direction < 0f ? 1f : 0f;
        Sample(factor, false);
    }

    // Plays from the current factor; one already at that end (and not delayed) finishes at once.
    public void Play(bool forward)
    {
        direction = forward ? 1f : -1f;
        if (!enabled) { started = false; enabled = true; }
        if (style == Style.Once && delay <= 0f && (forward ? factor >= 1f : factor <= 0f)) Finish();
    }
    public void PlayForward() => Play(true);
    public void PlayReverse() => Play(false);

    static float Ease(Method m, float v)
    {
        switch (m)
        {
            case Method.EaseIn: return 1f - Mathf.Cos(v * Mathf.PI * 0.5f);
            case Method.EaseOut: return Mathf.Sin(v * Mathf.PI * 0.5f);
            case Method.EaseInOut: return 0.5f - 0.5f * Mathf.Cos(v * Mathf.PI);
            case Method.BounceIn: return Bounce(v);
            case Method.BounceOut: return 1f - Bounce(1f - v);
            default: return v;
        }
    }

    // Rises to 1 and bounces on it, smaller each time, settling at 1 when v reaches 1.
    static float Bounce(float v)
    {
        const float k = 7.5625f, d = 2.75f;
        if (v < 1f / d) return k * v * v;
        if (v < 2f / d) { v -= 1.5f / d; return k * v * v + 0.75f; }
        if (v < 2.5f / d) { v -= 2.25f / d; return k * v * v + 0.9375f; }
        v -= 2.625f / d; return k * v * v + 0.984375f;
    }
}
