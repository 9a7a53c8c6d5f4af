/*
 * Completes a tutorial stage through the GUI manager's call queue, passing whether drag, popups
 * and restrictions are ignored.
 */
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;

public class TutorialConditionNoWindows : TutorialCondition
{
    public const string Name = "Conditions/NoWindowsOpened";
    
    public bool IgnoreDrag = true;
    public bool IgnorePopup = true;
    public bool IgnoreRestrictions = true;

    protected override void Begin()
    {
		GUIManager.Instance.CallInQueue(Complete, IgnoreDrag, IgnorePopup, IgnoreRestrictions);
    }
}
