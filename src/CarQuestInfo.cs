using Mimenia.SDK;
using Mimenia.SDK.Items;

/// <summary>
/// An order on the delivery board: the citizen quest it came from (none for a special order), its tasks,
/// its display name and a number that tells orders apart across saves.
/// </summary>
public class CarQuestInfo : OtherQuestInfo
{
	private static int lastNumber;

	public QuestInfo quest;
	public bool IsSpecialQuest;
	public string Name;
	public int Number = ++lastNumber;

	/// <summary> The player holds every item that the order asks for. </summary>
	public bool IsReady()
	{
		foreach (OtherQuestTask task in tasks)
		{
			if (!Player.Current.Items.CanRemoveItem(task.Item))
				return false;
		}
		return true;
	}

	public int GetCoinReward()
	{
		return GetReward(Player.Current.Items.Coins.id);
	}

	public int GetExpReward()
	{
		return GetReward(Player.Current.Items.Experience.id);
	}

	private int GetReward(int _id)
	{
		int sum = 0;
		foreach (OtherQuestTask task in tasks)
		{
			foreach (Item item in task.RewardItems)
			{
				if (item.id == _id)
					sum += (int)item.Count;
			}
		}
		return sum;
	}

	public JsonObject Serialize()
	{
		var result = new JsonObject { { "n", Number }, { "sp", IsSpecialQuest } };
		if (Name != null)
			result.Add("name", Name);
		var list = new JsonArray();
		foreach (OtherQuestTask task in tasks)
			list.Add(task.Serialize());
		result.Add("tasks", list);
		return result;
	}

	/// <summary> The citizen quest is not saved: a loaded order completes none when its reward is taken. </summary>
	public void Deserialize(JsonObject _data, Player _player)
	{
		Number = _data.Get<int>("n");
		if (Number > lastNumber)
			lastNumber = Number;
		IsSpecialQuest = _data.Get<bool>("sp");
		Name = _data.Get<string>("name");
		var list = _data.Get<JsonArray>("tasks", new JsonArray());
		tasks = new OtherQuestTask[list.Count];
		for (int i = 0; i < tasks.Length; i++)
		{
			tasks[i] = new OtherQuestTask(this);
			tasks[i].Deserialize((JsonObject)list[i]);
		}
	}
}
