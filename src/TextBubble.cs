/*
 * Bubble with one UI Text, set either verbatim or as a rounded percentage.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextBubble : Bubble
{
    [SerializeField]
    private Text textMesh;

    public void Set( float bonus )
    {
        // Example: bonus 2.0 shows "+200%".
        int percent = Mathf.RoundToInt(bonus * 100);
        textMesh.text = "+" + percent + "%";
    }

    public void Set(string text)
    {
        textMesh.text = text;
    }
}
