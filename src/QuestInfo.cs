using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary> A quest as the player sees it: its id, the level it is given at, its icon and its rewards. </summary>
[Serializable]
public class QuestInfo
{
	public string id;
	public int Level;
	public Sprite icon;
	public List<QuestReward> rewards = new List<QuestReward>();
	/// <summary> The goods asked, one task each (generated quests). </summary>
	public List<QuestTask> tasks = new List<QuestTask>();
	public QuestComplexity complex;
	/// <summary> Active from its giving; Complete once handed in. </summary>
	public QuestState state;

	/// <summary> The current player holds every good asked, so the quest can be handed in. </summary>
	public bool ready
	{
		get { return tasks.TrueForAll(t => Mimenia.SDK.Player.Current.Items.CanRemoveItem(t.Item)); }
	}
}

/// <summary> Where a given quest stands. </summary>
public enum QuestState
{
	Active,
	Complete
}
