/// <summary>
/// Clears the current player's completion flag for each premade quest in Data, then finishes the
/// action at once.
/// </summary>
public class TutorialActionResetPremades : Mimenia.SDK.Tutorial.TutorialAction
{
    public const string Name = "Misc/ResetPremades";

    public TaskData Data;

    protected override void Begin()
    {
        foreach (var premade in Data.PremadeQuests)
        {
            Mimenia.SDK.Player.Current.CitizenQuests.ResetCompletionFlag(premade.ComplexID);
        }

        // Runs inside Begin, so the action ends without waiting.
        Complete();
    }
}
