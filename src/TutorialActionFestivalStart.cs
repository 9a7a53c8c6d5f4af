/*
 * Starts the festival through the player's quest state and completes immediately.
 */
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;

public class TutorialActionFestivalStart : TutorialAction
{
	public const string Name = "CB/FestivalStart";

	protected override void Begin() {
		Player.Current.Quests.StartFestival();
		Complete();
	}
}
