/*
 * A ResourceIndicator that shows a value against the player's population and tints its label
 * during pulses.
 */
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Utils;

public class WorkPeopleIndicator : ResourceIndicator
{

    protected override void SetValue(int value) 
    {
        // E.g. 3 with a population of 5 shows "3/5".
        label.text = value + "/" + Player.Current.Population.Value;
    }

    public override void Pulse() 
    {
        label.color = ItemPrefab.BadColor;
        base.Pulse ();
    }
    
    public override void ColorTweenerOnFinished()
    {
        // Restores the label to white when the colour tween ends.
        label.color = Color.white;
        base.ColorTweenerOnFinished ();
    }
    
    public override void FinalPulse()
    {
        label.color = ItemPrefab.BadColor;
        FinalPulse( 0.3f );
    }
}
