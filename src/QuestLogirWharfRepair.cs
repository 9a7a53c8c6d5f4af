/*
 * Completes when the ship at the wharf is repaired. It listens for the manager's ship repair
 * event, and on start it completes at once if the player's quest state already marks the ship
 * repaired.
 */
using Mimenia.SDK;

public class QuestLogirWharfRepair : QuestLogic {
	
	public const string Name = "Quests/WharfRepair";

	protected override void OnQuestBegin() {
		base.OnQuestBegin();
		CBQuestManager.OnShipRepaired += OnRepair;
	}

	protected override void OnStart() {
		if (Player.Current.Quests.ShipIsRepaired) {
			Complete();
		}
	}

	void OnRepair() {
		onProgressUpdate.Execute();
		Complete();
	}

	protected override void OnEnd() {
		CBQuestManager.OnShipRepaired -= OnRepair;
	}

	public override QuestActions.Objective GetObjectivesInfo() {
		return new QuestActions.Objective(this, "QuestWharfRepair".Localize(), Player.Current.Quests.ShipIsRepaired);
	}

	public override void Show() {
		ShowObject(Player.Current.Entities.GetEntity("Wharf"), _scaleUp: false);
	}
}
