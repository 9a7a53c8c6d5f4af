/*
 * Hides both the speech bubble under this root and the tutorial window, then completes.
 */
using Mimenia.SDK.Tutorial;
using System;

public class TutorialStageDialogClose : TutorialAction
{
    public const string Name = "Windows/DialogClose";

    public const string Description = "Скрывает окно диалогов.";

    [NonSerialized()]
    public bool Weak;

    protected override void Begin()
    {
        BubbleDialog.Hide(Root);
        // Weak is not serialized, so it stays false here unless set in code.
        UITutorialInterface.Hide(this.Weak);
        Complete();
    }
}
