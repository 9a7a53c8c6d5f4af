/*
 * Closes or opens GUI windows as tutorial steps, and each step completes right after acting.
 */
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;

public class TutorialActionUIClose : TutorialAction
{
    public const string Name = "Windows/CloseWindow";

    public WindowBase Target;

    protected override void Begin()
    {
        // With no target window set, GUIManager closes all windows instead.
        if (this.Target == null)
            GUIManager.Instance.CloseAllWindows(true);
        else if(Target.IsOpened)
            this.Target.Close();

        this.Complete();
    }
}

public class TutorialActionUIOpen : TutorialAction
{
    public const string Name = "Windows/OpenWindow";

    [TypeSerialisedFilter(typeof(WindowBase), false)]
    public TypeSerialized Target;

    public bool OpenForTarget;

    protected override void Begin()
    {
        if (this.Target != null)
        {
            var window = GUIManager.Instance.GetWindow(this.Target);
            // OpenForTarget passes the owner's first target to the window.
            if (this.OpenForTarget)
                window.Open(this.Owner.Targets.First());
            else
                window.Open();
        }
        // Completes even when no window type is set.
        this.Complete();
    }
}
