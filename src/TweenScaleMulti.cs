/*
 * Same keyframe scale tween as TweenScaleDisney, but Begin leaves the tween's style as it is and
 * returns the component, or null when no scales are given.
 */
using UnityEngine;

/// <summary>
/// Tween the object's local scale.
/// </summary>
public class TweenScaleMulti : UITweener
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
        // With one stage, i and j are both 0 and the scale stays fixed; e.g. 2 stages and factor
        // 0.4 give i = 0, j = 1, local factor 0.4.
        int i = Mathf.FloorToInt(factor * (Stages.Length - 1));
        int j = System.Math.Min(i + 1, Stages.Length - 1);
        factor = factor * (Stages.Length - 1) % 1f;

        value = Vector3.Scale(Vector3.Lerp(Stages[i], Stages[j], factor), cachedTransform.localScale.Sign());
    }

    /// <summary>
    /// Start the tweening operation.
    /// </summary>
    static public TweenScaleMulti Begin(GameObject go, float duration, Vector3 baseScale, params Vector3[] scale)
    {
        if (scale.Length == 0)
        {
            // Callers must handle null when no scales are passed.
            return null;
        }
        TweenScaleMulti comp = Begin<TweenScaleMulti>(go, duration);
        comp.Stages = new Vector3[scale.Length];
        // Stages are the inputs scaled component-wise by baseScale.
        comp.Stages[0] = Vector3.Scale(scale[0], baseScale);
        for (int i = scale.Length - 1; i >= 1; --i)
        {
            comp.Stages[i] = Vector3.Scale(scale[i], baseScale);
        }
        // A non-positive duration samples the final state once and disables the tween.
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        // Returned so the caller can configure the tween further.
        return comp;
    }
}
