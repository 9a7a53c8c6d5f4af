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
}
