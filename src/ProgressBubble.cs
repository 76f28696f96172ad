/*
 * Bubble that shows progress as an Image fill amount, which Unity clamps to 0–1. curPorgress reads
 * and writes that fill directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBubble : Bubble
{
    [SerializeField]
    private Image progress;

    public void Set( float progress, Sprite icon )
    {
        this.progress.fillAmount = progress;
    }

    public float curPorgress
    {
        get { return progress.fillAmount; }
        set { progress.fillAmount = value; }
    }
}
