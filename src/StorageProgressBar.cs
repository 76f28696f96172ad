/*
 * Progress bar that shows "current/capacity" text and slides an arrow along local x between min
 * and max, either at once or step by step in a coroutine.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StorageProgressBar : MonoBehaviour
{
    [SerializeField] private Text count;
    [SerializeField] private Transform arrow;

    public float min;
    public float max;

    private float mProgress;

    private float progressWidth;


    private void Awake()
    {
        // Span of arrow travel; the progress setter computes it again while it is still zero, such
        // as when progress is set before Awake.
        progressWidth = max - min;
    }

    public float progress
    {
        get { return mProgress; }
        set
        {
            if (progressWidth == 0)
                Awake();
            
            // Clamps to 0..1; progress 0.25 with min -100 and max 100 puts the arrow at x = -50.
            mProgress = value > 1 ? 1 : (value < 0 ? 0 : value);
            if(arrow != null)
                arrow.localPosition = new Vector3(mProgress*progressWidth + min, arrow.localPosition.y);
        }
    }

    public void calcProgress(int current, int capacity)
    {
        // For example 30 of 120 sets progress 0.25 and shows "30/120".
        progress = Mathf.Clamp((float) current/capacity, 0, 1);
        count.text = current + "/" + capacity;
    }

    public IEnumerator CalcCorotuineProgress(int current, int capacity)
    {
        count.text = current + "/" + capacity;
        var target = Mathf.Clamp((float) current/capacity, 0, 1);
        // Each step is a tenth of one capacity unit, e.g. 0.002 for capacity 50, once per 0.01 s;
        // the loop stops on passing the target, so it can end up to one step beyond it.
        var step = 1f/(10*capacity);
        if (progress > target)
        {
            while (progress > target)
            {
                progress -= step;
                yield return new WaitForSeconds(0.01f);
            }

            yield return null;
        }
        else
        {
            while (progress < target)
            {
                progress += step;
                yield return new WaitForSeconds(0.01f);
            }

            yield return null;
        }
    }
    
}
