/*
 * Completes a quest when the festival is repaired. It listens for the manager's repair event, and
 * on start it completes at once if the player's quest state already marks the festival repaired.
 */
using Mimenia.SDK;

public class QuestLogicFestRepair : QuestLogic {
	
	public const string Name = "Quests/FestivalRepair";

	protected override void OnQuestBegin() {
		base.OnQuestBegin();
		CBQuestManager.OnFestivalRepaired += OnRepair;
	}

	protected override void OnStart() {
		if (Player.Current.Quests.FestivalIsRepaired) {
			Complete();
		}
	}

	void OnRepair() {
		onProgressUpdate.Execute();
		Complete();
	}

	protected override void OnEnd() {
		CBQuestManager.OnFestivalRepaired -= OnRepair;
	}

	public override QuestActions.Objective GetObjectivesInfo() {
		return new QuestActions.Objective(this, "QuestFestRepair".Localize(), Player.Current.Quests.FestivalIsRepaired);
	}

	public override void Show() {
		ShowObject(Festival.Instance.gameObject);
	}
}
