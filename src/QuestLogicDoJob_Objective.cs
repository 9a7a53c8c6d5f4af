using System;
using Mimenia.SDK.Entities;
using UnityEngine;

/// <summary>
/// Target of QuestLogicDoJob: how many jobs (MinCount..MaxCount, picked when the quest is given) on which
/// building type (EntityType; none when the quest counts a whole category), and how many are done.
/// </summary>
[Serializable]
public class QuestLogicDoJob_Objective : Objective
{
	[Tooltip("Fewest jobs a quest asks for")]
	public int MinCount = 3;

	[Tooltip("Most jobs a quest asks for")]
	public int MaxCount = 5;

	[NonSerialized]
	public int Progress;

	[NonSerialized]
	public int Count;

	[NonSerialized]
	public EntityData EntityType;

	public void Generate(EntityCategory _category)
	{
		EntityType = null;
		Progress = 0;
		Count = UnityEngine.Random.Range(MinCount, MaxCount + 1);
	}

	/// <summary>
	/// With no building type to ask for, the count is 0 and the quest is abandoned.
	/// </summary>
	public void Generate(EntityData _entity)
	{
		EntityType = _entity;
		Progress = 0;
		Count = _entity != null ? UnityEngine.Random.Range(MinCount, MaxCount + 1) : 0;
	}

	public override JsonObject Serialize()
	{
		var jo = base.Serialize();
		jo["p"] = Progress;
		jo["c"] = Count;
		jo["e"] = EntityType != null ? EntityType.id : -1;
		return jo;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		Progress = JSONHelper.Get(_data, "p", 0);
		Count = JSONHelper.Get(_data, "c", 0);
		int id = JSONHelper.Get(_data, "e", -1);
		EntityType = id >= 0 ? EntityDatabase.instance[id] : null;
	}
}
