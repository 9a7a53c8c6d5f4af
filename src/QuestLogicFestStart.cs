/*
 * Completes a quest once the festival starts and records that in WasStarted. The flag is saved
 * under key p, so after loading, OnStart can complete a quest whose start event already fired.
 */
using Mimenia.SDK;

public class QuestLogicFestStart : QuestLogic {

	public const string Name = "Quests/FestivalStart";

	bool WasStarted;

	protected override void OnQuestBegin() {
		CBQuestManager.OnFestivalStart += OnFestStart;
	}

	protected override void OnStart() {
		if (WasStarted) Complete();
	}

	/// <summary>
	/// Sets the flag before completing, so the objective info and the saved state report the quest
	/// as done.
	/// </summary>
	void OnFestStart() {
		WasStarted = true;
		onProgressUpdate.Execute();
		Complete();
	}

	protected override void OnEnd() {
		CBQuestManager.OnFestivalStart -= OnFestStart;
	}

	public override QuestActions.Objective GetObjectivesInfo() {
		return new QuestActions.Objective(this, "QuestFestStart".Localize(), WasStarted);
	}

	public override void Show() {
		ShowObject(Festival.Instance.gameObject);
	}

	public override JsonObject Serialize() {
		var jo = base.Serialize();
		jo["p"] = WasStarted;
		return jo;
	}

	public override void Deserialize(JsonObject _data) {
		base.Deserialize(_data);
		JSONHelper.Get(_data, "p", ref WasStarted);
	}
}
