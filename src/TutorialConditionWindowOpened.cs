/*
 * Completes a tutorial stage when a window is open. With no Target, any window that opens counts;
 * otherwise a window of Target's type counts. Begin checks the Target instance, then an opened
 * window of the same type, before subscribing to window openings.
 */
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;

public class TutorialConditionWindowOpened : TutorialCondition
{
    public const string Name = "Conditions/WindowOpen";
    public WindowBase Target;

    protected override void Begin() {
        if (Target == null) {
            GUIManager.OnWindowOpened += Check;
            return;
        }

        if (Target.IsOpened && !Target.isClosing) {
            Complete();
            return;
        }

        WindowBase windowBase = GUIManager.GetOpened(Target.GetType());
        if (windowBase != null && windowBase.IsOpened && !windowBase.isClosing) {
            Complete();
        } else {
            GUIManager.OnWindowOpened += Check;
        }
    }

    protected override void End() {
        GUIManager.OnWindowOpened -= Check;
    }

    private void Check(WindowBase _windowBase) {
        // Matches by runtime type, so any instance of Target's window class completes the stage.
        if (Target == null || _windowBase.GetType() == Target.GetType())
            Complete();
    }
}
