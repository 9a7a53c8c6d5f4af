using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine;

/// <summary>
/// Target of QuestLogicClearGarbage: Percent of the garbage lying on the map when the quest is given
/// (GarbageCount, rounded up), and how much of it is cleared.
/// </summary>
[Serializable]
public class QuestLogicClearGarbage_Objective : Objective
{
	[Tooltip("Part of the map's garbage to clear, 0..1")]
	public float Percent = 0.5f;

	[NonSerialized]
	public int GarbageCount;

	[NonSerialized]
	public int Progress;

	public override void OnGenerate()
	{
		Progress = 0;
		GarbageCount = Mathf.CeilToInt(Player.Current.Entities.GetEntities(e => e is EntityGarbage).Count * Percent);
	}

	public override JsonObject Serialize()
	{
		JsonObject data = base.Serialize();
		data["c"] = GarbageCount;
		data["p"] = Progress;
		return data;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		GarbageCount = JSONHelper.Get(_data, "c", 0);
		Progress = JSONHelper.Get(_data, "p", 0);
	}
}
