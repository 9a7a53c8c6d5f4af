/*
 * Tutorial condition that is met when the festival ends. If ExecuteIfAlreadyEnded is set and no
 * festival is active, it is met at once without waiting.
 */
using Mimenia.SDK;
using Mimenia.SDK.Tutorial;

public class TutorialConditionFestivalEnd : TutorialCondition {
	
	public const string Name = "Conditions/FestivalEnd";

	public bool ExecuteIfAlreadyEnded;
	
	protected override void Begin() {
		if (ExecuteIfAlreadyEnded && !Player.Current.Quests.IsFestivalActive()) {
			Complete();
			return;
		}
		CBQuestManager.OnFestivalEnd += OnFest;
	}

	protected override void End() {
		CBQuestManager.OnFestivalEnd -= OnFest;
	}

	void OnFest() {
		Complete();
	}
}
