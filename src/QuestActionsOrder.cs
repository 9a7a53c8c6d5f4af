using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using UnityEngine;

/// <summary>
/// A story quest: its acts (QuestActions) are played one after another. The quest is given once the player
/// reaches OwnerQuest.Level; when the active act is complete, TakeReward gives its steps' bonus rewards (and
/// the quest's rewards after the last act) and starts the next act. CBQuestManager saves where it stands.
/// </summary>
public class QuestActionsOrder : MonoBehaviour
{
	public static readonly List<QuestActionsOrder> Existing = new List<QuestActionsOrder>();

	public QuestInfo OwnerQuest = new QuestInfo();
	public List<QuestActions> Acts = new List<QuestActions>();

	/// <summary> -1 before the quest is given; Acts.Count once it is done. </summary>
	private int activeIndex = -1;

	public QuestActions Active => Acts.IsInRange(activeIndex) ? Acts[activeIndex] : null;

	public bool IsGiven => activeIndex >= 0;

	private void OnEnable()
	{
		Existing.Add(this);
	}

	private void OnDisable()
	{
		Existing.Remove(this);
	}

	/// <summary> Gives the quest: its first act begins, unless it cannot be done now (then it is tried again later). </summary>
	public void Begin()
	{
		Link();
		if (!IsGiven && Acts.Count > 0 && Acts[0].Generate())
		{
			BeginAct(0);
		}
	}

	private void Link()
	{
		foreach (QuestActions act in Acts)
		{
			act.OwnerQuest = OwnerQuest;
			act.Orders = this;
		}
	}

	private void BeginAct(int _index)
	{
		activeIndex = _index;
		Link();
		for (int i = 0; i < _index && i < Acts.Count; i++)
		{
			Acts[i].SetDone();
		}
		if (Active != null)
		{
			Active.Begin();
		}
	}

	/// <summary> Gives the reward of the completed active act and moves on; false while it is not complete. </summary>
	public bool TakeReward()
	{
		QuestActions act = Active;
		if (act == null || !act.IsComplete)
		{
			return false;
		}
		List<Item> reward = new List<Item>();
		foreach (QuestLogic logic in act.Stages.FindAll(s => s is QuestLogic))
		{
			reward.AddRange(logic.GetBonusReward());
		}
		if (activeIndex == Acts.Count - 1)
		{
			foreach (QuestReward item in OwnerQuest.rewards)
			{
				if (item.type == QuestRewardType.Items)
				{
					reward.Add(new Item(item.itemID, (int)item.itemCount));
				}
			}
		}
		Player.Current.Items.AddItems(reward, null, StatisticTag.QUEST);
		act.Stop(true);
		// An act that cannot be done now is passed over.
		int next = activeIndex + 1;
		while (Acts.IsInRange(next) && !Acts[next].Generate())
		{
			next++;
		}
		BeginAct(next);
		return true;
	}

	/// <summary> Stops the active act without finishing it (the player goes away or loads again). </summary>
	public void Stop()
	{
		if (Active != null)
		{
			Active.Stop(false);
		}
	}

	public JsonObject Serialize()
	{
		JsonArray steps = new JsonArray(Active != null ? Active.Stages.Count : 0);
		if (Active != null)
		{
			foreach (var stage in Active.Stages)
			{
				QuestLogic logic = stage as QuestLogic;
				steps.Add(logic != null ? logic.Serialize() : new JsonObject());
			}
		}
		return new JsonObject { { "a", activeIndex }, { "s", steps } };
	}

	/// <summary> Restores the quest where it stood and plays its active act again. </summary>
	public void Deserialize(JsonObject _data)
	{
		Stop();
		activeIndex = -1;
		if (_data == null)
		{
			return;
		}
		int index = _data.Get("a", -1);
		if (index < 0)
		{
			return;
		}
		if (Acts.IsInRange(index))
		{
			JsonArray steps = _data.Get("s", new JsonArray());
			for (int i = 0; i < Acts[index].Stages.Count && i < steps.Count; i++)
			{
				QuestLogic logic = Acts[index].Stages[i] as QuestLogic;
				if (logic != null)
				{
					logic.Deserialize(steps[i] as JsonObject);
				}
			}
		}
		BeginAct(index);
	}
}
