/*
 * A UITweener that scales a transform through a chain of keyframe scales. OnUpdate maps the tween
 * factor onto Stages and interpolates between neighbouring stages; Begin builds Stages and sets
 * Loop style, and Stop switches to Once so the current run ends without repeating.
 */
using UnityEngine;

/// <summary>
/// Tween the object's local scale.
/// </summary>
public class TweenScaleDisney : UITweener
{
    public Vector3[] Stages;

    Transform mTrans;

    public Transform cachedTransform { get { return mTrans ?? (mTrans = transform); } }

    /// <summary>
    /// Tween's current value.
    /// </summary>
    public Vector3 value { get { return cachedTransform.localScale; } set { cachedTransform.localScale = value; } }

    /// <summary>
    /// Tween the value.
    /// </summary>
    protected override void OnUpdate(float factor, bool isFinished)
    {
        factor = Mathf.Clamp01(factor);
        // E.g. 3 stages and factor 0.75: 0.75*2 = 1.5 gives i = 1, j = 2 and local factor 0.5,
        // halfway between Stages[1] and Stages[2]; at factor 1, j is clamped to the last stage.
        int i = Mathf.FloorToInt(factor * (Stages.Length - 1));
        int j = System.Math.Min(i + 1, Stages.Length - 1);
        factor = factor * (Stages.Length - 1) % 1f;

        value = Vector3.Scale(Vector3.Lerp(Stages[i], Stages[j], factor), cachedTransform.localScale.Sign());
    }

    /// <summary>
    /// Start the tweening operation.
    /// </summary>
    static public void Begin(GameObject go, float duration, Vector3 baseScale, params Vector3[] scale)
    {
        // With no scales, no tween is started.
        if (scale.Length == 0)
        {
            return;
        }
        TweenScaleDisney comp = Begin<TweenScaleDisney>(go, duration);
        comp.Stages = new Vector3[scale.Length];
        // Each stage is the input scale multiplied component-wise by baseScale.
        comp.Stages[0] = Vector3.Scale(scale[0], baseScale);
        for (int i = scale.Length - 1; i >= 1; --i )
        {
            comp.Stages[i] = Vector3.Scale(scale[i], baseScale);
        }
        comp.style = Style.Loop;
        // A zero or negative duration jumps straight to the end state and disables the component.
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
    }

    static public void Stop(GameObject go)
    {
        TweenScaleDisney comp = go.GetComponent<TweenScaleDisney>();
        if (comp != null)
        {
            comp.style = Style.Once;
        }
    }
}
