/*
 * Counts delivery-car quests finished after this quest begins and completes once the count reaches
 * QuestCount, 15 by default. The count is saved under "count" so it survives a reload, and OnStart
 * completes at once if the restored count already meets the target.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine;
using Sirenix.OdinInspector;

public class QuestLogicDeliveryStart : QuestLogic
{
	public const string Name = "Quests/DeliveryQuests";
	public int QuestCount = 15;

	private int doneQuestsCount = 0;

	protected override void OnQuestBegin()
	{
		EntityDelivery.OnCarQuestDone += OnCarQuestDone;
	}

	protected override void OnStart()
	{
		// doneQuestsCount may already meet the target here, e.g. 15 of 15 after Deserialize
		// restores it.
		if (doneQuestsCount >= QuestCount)
		{
			Complete();
		}
	}

	protected override void OnQuestEnd()
	{
		EntityDelivery.OnCarQuestDone -= OnCarQuestDone;
	}

	private void OnCarQuestDone()
	{
		doneQuestsCount++;
		onProgressUpdate.Execute();
		if (doneQuestsCount >= QuestCount)
		{
			Complete();
		}
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, Extensions.Localize("DeliverQuest"), doneQuestsCount, QuestCount);
	}

	public override void Show()
	{
		EntityDelivery _entity = Player.Current.Entities.GetEntity<EntityDelivery>();
		// Without a delivery entity on the map there is nothing to highlight.
		if (_entity != null)
		{
			ShowObject(_entity.ViewGameObject);
		}
	}

	public override JsonObject Serialize()
	{
		JsonObject data = base.Serialize();
		data["count"] = doneQuestsCount;
		return data;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		JSONHelper.Get(_data, "count", ref doneQuestsCount);
	}
}
