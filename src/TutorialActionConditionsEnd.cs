/*
 * Marks the owning tutorial weak whenever Tutorials begins it and clears the flag when this action
 * runs. Through the Tutorial setter, only a playthrough that reaches this action keeps its play
 * count; the action then completes at once.
 */
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialActionConditionsEnd : TutorialAction
{
    public const string Name = "Misc/ConditionsEnd";

    private void OnEnable() {
        Tutorials.OnBegin += OnBegin;
    }

    private void OnDisable() {
        Tutorials.OnBegin -= OnBegin;
    }

    private void OnBegin(Tutorial _tutorial, int _i) {
        if (ReferenceEquals(_tutorial, Root)) 
            _tutorial.IsWeak = true;
    }

    protected override void Begin() {
        Tutorial tutorial = Root as Tutorial;
        if (tutorial != null)
            tutorial.IsWeak = false;

        Complete();
    }
}
