/*
 * Resource indicator showing a value against the player's population. It turns the label the bad
 * colour during pulses and back to white when the colour tween finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using Mimenia.SDK;



public class WorkPeopleIndicator : ResourceIndicator {

    
    protected override void SetValue( int value )
    {
        // A value of 12 with population 20 shows "12/20".
        label.text = value + "/" + Player.Current.Population.Value;
        
    }

    public override void Pulse ()
    {
        label.color = ItemPrefab.BadColor;
        base.Pulse();
    }

    public override void ColorTweenerOnFinished ()
    {
        label.color = Color.white;
        base.ColorTweenerOnFinished();
    }

    public override void FinalPulse ()
    {
        label.color = ItemPrefab.BadColor;
        // Uses the base overload with a fixed 0.3.
        FinalPulse(0.3f);
    }
}
