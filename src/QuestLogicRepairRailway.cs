/*
 * Completes when the player's railway entity is repaired. OnBegin finds the entity and subscribes
 * to its repair event, OnStart rechecks it, and OnEnd unsubscribes. A missing or already repaired
 * railway completes the quest at once without subscribing.
 */
using Mimenia.SDK;

public class QuestLogicRepairRailway : QuestLogic {

	public const string Name = "Quests/RailwayRepair";

	private EntityRailway entityRailway;

    protected override void OnBegin() {
		// Completing with no railway prevents a quest that could never finish. In that case
		// entityRailway stays null, which OnEnd and GetObjectivesInfo allow for.
		entityRailway = Player.Current.Entities.GetEntity<EntityRailway>();
		if (entityRailway == null) {
			UnityEngine.Debug.LogError("Railway is not found");
			Complete();
			return;
		}
		// Completing here avoids waiting on a repair event for a repair that already happened.
		if (entityRailway.IsRepaired) {
			Complete();
			return;
		}
		entityRailway.OnRepaired += OnRepaired;
    }

    protected override void OnStart()
	{
		if (entityRailway != null && entityRailway.IsRepaired) {
			Complete();
		}
	}

    void OnRepaired() {
		onProgressUpdate.Execute();
		Complete();
	}

	protected override void OnEnd()
	{
		if (entityRailway != null)
			entityRailway.OnRepaired -= OnRepaired;
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, "QuestRailwayRepair".Localize(), entityRailway != null && entityRailway.IsRepaired);
	}

	public override void Show() {
		ShowObject(Player.Current.Entities.GetEntity("Railway"), _scaleUp: false);
	}
}
