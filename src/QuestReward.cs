using System;

public enum QuestRewardType
{
	Items
}

/// <summary> One reward of a quest: itemCount of the item itemID. </summary>
[Serializable]
public class QuestReward
{
	public QuestRewardType type = QuestRewardType.Items;
	public int itemID;
	public long itemCount;
}
