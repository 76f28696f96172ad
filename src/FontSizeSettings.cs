/*
 * Keeps a list of allowed sizes for each font and snaps a Text's size to the nearest allowed one.
 * The first enabled component, also in edit mode, becomes the shared Instance and clears it when
 * disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[ExecuteInEditMode]
public class FontSizeSettings : MonoBehaviour
{
    [Serializable]
    public class Setting
    {
        public Font Font;
        public int[] AllowedSizes;
    }

    public static FontSizeSettings Instance { get; private set; }
    public Setting[] Settings = new Setting[0];

    public Setting GetSettings(Font _font)
    {
        // Returns null when no setting names this font, and Normalize then leaves the Text
        // unchanged.
        return Array.Find(Settings, t => t.Font == _font);
    }

    public void Normalize(Text _text)
    {
        Setting data = GetSettings(_text.font);
        if (data == null)
            return;

        int bestValue = _text.fontSize;
        int bestDistance = int.MaxValue;
        foreach (int t in data.AllowedSizes)
        {
            int distance = Math.Abs(t - _text.fontSize);
            // With ">=", the first of two equally close sizes wins. Allowed {10, 14} with size 12
            // gives 10, and an empty list keeps the size but still turns best fit off.
            if (distance >= bestDistance)
                continue;

            bestDistance = distance;
            bestValue = t;
        }
        _text.fontSize = bestValue;
        _text.resizeTextForBestFit = false;
    }

    #region MonoBehaviour overrides

    void OnEnable()
    {
        if (Instance == null)
            Instance = this;
    }

    void OnDisable()
    {
        if (Instance == this)
            Instance = null;
    }

    #endregion
}
