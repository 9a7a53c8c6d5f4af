/*
 * Tracks a garbage-clearing objective: from quest begin it listens for every garbage removal,
 * bumps the objective's progress, reports it, and completes when progress reaches the objective's
 * garbage count. Both the cost and the bonus reward scale with that count.
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using UnityEngine;
using Sirenix.OdinInspector;

public class QuestLogicClearGarbage : QuestLogic<QuestLogicClearGarbage_Objective>
{
	public const string Name = "Quests/ClearGarbage";
	public const string Description = "Очистить определенный процент мусора на карте";

	public ItemFloat[] RewardPerClick;

	protected override void OnQuestBegin()
	{
		base.OnQuestBegin();
		EntityGarbage.OnRemoved += OnRemoved;
	}

	public override bool ShouldAbandon()
	{
		// Fewer than three garbage pieces makes the objective not worth offering, so the quest is
		// dropped.
		return Obj.GarbageCount < 3;
	}

	protected override void OnStart()
	{
		// Progress may already meet the target when the quest starts, so it finishes without
		// waiting for another removal.
		if (Obj.Progress >= Obj.GarbageCount)
		{
			Complete();
		}
	}

	protected override void OnEnd()
	{
		EntityGarbage.OnRemoved -= OnRemoved;
	}

	private void OnRemoved(EntityGarbage _entityGarbage)
	{
		Obj.Progress++;
		onProgressUpdate.Execute();
		if (Obj.Progress >= Obj.GarbageCount)
		{
			Complete();
		}
	}

	/// <summary>
	/// Cost is two per garbage piece, e.g. 6 pieces give 6 × 2 = 12, and that same number
	/// multiplies the per-click reward.
	/// </summary>
	public override int GetCost() { return Obj.GarbageCount * 2; }
	public override Item[] GetBonusReward() { return ItemHelper.Convert(RewardPerClick, GetCost()); }

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(
			this,
			Language.Get("QuestClearGarbage") + " x " + Obj.GarbageCount,
			Language.Get("QuestClearGarbage_hint"),
			Extensions.GetSprite(Icons.basket),
			Obj.Progress,
			Obj.GarbageCount
		);
	}

	public override void Show()
	{
		ShowObject(Player.Current.Entities.GetEntities((e) => e is EntityGarbage && e.GetData<ComponentMapObjectData>().IsClickable), false);
	}
}
