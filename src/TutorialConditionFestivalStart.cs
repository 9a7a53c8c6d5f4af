/*
 * Tutorial condition that is met when the festival starts. If ExecuteIfAlreadyStarted is set and a
 * festival is already active, it is met immediately instead of waiting for the event.
 */
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;

public class TutorialConditionFestivalStart : TutorialCondition {

	public const string Name = "Conditions/FestivalStart";

	public bool ExecuteIfAlreadyStarted;
	
	protected override void Begin() {
		if (ExecuteIfAlreadyStarted && Player.Current.Quests.IsFestivalActive()) {
			Complete();
			return;
		}
		CBQuestManager.OnFestivalStart += OnFest;
	}

	protected override void End() {
		CBQuestManager.OnFestivalStart -= OnFest;
	}

	void OnFest() {
		Complete();
	}
}
