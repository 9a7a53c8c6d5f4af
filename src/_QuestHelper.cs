using System.Collections.Generic;
using Mimenia.SDK.Items;

public static class _QuestHelper
{
	/// <summary> The item rewards of a quest as items. </summary>
	public static Item[] ToItems(List<QuestReward> _rewards)
	{
		var items = new List<Item>();
		foreach (QuestReward reward in _rewards)
		{
			if (reward.type == QuestRewardType.Items)
				items.Add(new Item(reward.itemID, (int)reward.itemCount));
		}
		return items.ToArray();
	}
}
