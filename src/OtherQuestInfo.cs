using System.Collections.Generic;
using Mimenia.SDK.Items;

/// <summary> A car, train or festival quest: the tasks (items to deliver, with their rewards) it is made of. </summary>
public class OtherQuestInfo
{
	public OtherQuestTask[] tasks = new OtherQuestTask[0];

	/// <summary> The items that the tasks ask for, all together. </summary>
	public IList<Item> NeededItemQuest()
	{
		var items = new List<Item>();
		foreach (OtherQuestTask task in tasks)
			items.Add(task.Item);
		return items;
	}
}
