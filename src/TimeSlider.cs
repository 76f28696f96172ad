/*
 * Shows remaining time, with the slider filling as the value drops; 30 of a maximum 120 gives
 * (120-30)/120 = 0.75.
 */
using Mimenia.SDK;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

public class TimeSlider : UIValueSlider
{
    protected override void SetValue(int _value)
    {
        slider.value = Mathf.Clamp01((float) (maxValue - _value)/maxValue);
        countText.text = Clocks.SecToTime(_value);
    }
}
