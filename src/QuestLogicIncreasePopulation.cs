/*
 * Asks the player to raise population from its value at generation toward the current limit. The
 * objective records the start value and a target that adds a Koef share of the remaining headroom,
 * and saves both to JSON. The quest completes when population reaches the target.
 */
using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using UnityEngine;

[Serializable]
public class QuestLogicIncreasePopulation_Objective : Objective
{
	/// <summary>
	/// Marked NonSerialized, so this value and TargetPopulation are saved and restored through
	/// Serialize and Deserialize under keys s and t instead.
	/// </summary>
	[NonSerialized]
	public int StartPopulation;

	[Tooltip("Процент от текущего значения населения и его максимумом. 1.0 - значит довести население до текущего максимума")]
	[Range(0f, 1f)]
	public float Koef = 0.2f;

	[NonSerialized]
	public int TargetPopulation = 50;

	public override void OnGenerate()
	{
		StartPopulation = Player.Current.Population.Value;
		// Example: population 100, limit 200 and Koef 0.2 give 100 + ceil(20) = 120. At 195 of
		// 200, the target is 195 + ceil(1) = 196.
		TargetPopulation = StartPopulation + Mathf.CeilToInt((Player.Current.Population.Limit - StartPopulation) * Koef);
	}

	public override JsonObject Serialize()
	{
		var jo = base.Serialize();
		jo["t"] = TargetPopulation;
		jo["s"] = StartPopulation;
		return jo;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		StartPopulation = JSONHelper.Get(_data, "s", StartPopulation);
		TargetPopulation = JSONHelper.Get(_data, "t", TargetPopulation);
	}
}
public class QuestLogicIncreasePopulation : QuestLogic<QuestLogicIncreasePopulation_Objective>
{
	public const string Name = "Quests/IncreasePopulation";

	public const string Description = "Поднять население на определенный уровень относительно текущих значений";

	[Tooltip("Награда за квест за каждого нового жителя")]
	public ItemFloat[] RewardPerMan;

	[Tooltip("Если население тербуется поднять ниже, чем на данное значение - квест отменяется")]
	public int AbandonTreshold = 10;

	public override int GetCost()
	{
		return base.Obj.TargetPopulation - base.Obj.StartPopulation;
	}

	public override Item[] GetBonusReward()
	{
		return ItemHelper.Convert(RewardPerMan, GetCost());
	}

	public override bool ShouldAbandon()
	{
		// With the defaults, a required increase of 20 stays active, while an increase of 1 falls
		// below AbandonTreshold 10 and the quest is dropped.
		return base.Obj.TargetPopulation - base.Obj.StartPopulation < AbandonTreshold;
	}

	protected override void OnStart()
	{
		Player.Current.Population.OnValuesChanged += Check;
	}

	protected override void OnOwnerEnd()
	{
		Player.Current.Population.OnValuesChanged -= Check;
	}

	private void Check()
	{
		onProgressUpdate.Execute();
		if (Player.Current.Population.Value >= base.Obj.TargetPopulation)
		{
			Complete();
		}
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		// Progress shows people gained since generation, clamped at zero if population fell,
		// against the required increase.
		return new QuestActions.Objective(this, Language.Get("QuestIncreasePopulation", base.Obj.TargetPopulation.ToString()), Language.Get("QuestIncreasePopulation_hint"), Icons.people.GetSprite(), Mathf.Max(0, Player.Current.Population.Value - base.Obj.StartPopulation), base.Obj.TargetPopulation - base.Obj.StartPopulation);
	}

	public override void Show()
	{
		ShopWindow.Show(EntityCategory.Bonuses);
	}
}
