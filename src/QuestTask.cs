using Mimenia.SDK.Items;

/// <summary> One task of a generated quest: the goods to hand over. </summary>
public class QuestTask
{
	public Item Item;

	public int itemID { get { return Item.id; } }

	public QuestTask(Item _item)
	{
		Item = _item;
	}
}
