/*
 * Lists a quest's tasks as rows in the needed-items window and sets the button state from the
 * tasks' items.
 */
using System.Collections.Generic;
using Mimenia.SDK.Items;

public class UINeedQuestItem : UINeedBuyItem
{

    protected List<Item> items;
    protected virtual void SetItems(OtherQuestInfo questInfo)
	{
		if (!IsOpened)
			Open();
		int i = 0;
		itemsList.Clear();

	    items = new List<Item>();
        
		foreach( OtherQuestTask task  in questInfo.tasks)
		{
			LoadItemPrefab li = itemsList.getElement(i++, true) as LoadItemPrefab;
			// Each row's callback rebuilds the whole list for the same quest.
			li.Init(task, () => SetItems(questInfo));

			// A task in state 0 counts as zero of its item; other states count with the task's own
			// item.
			items.Add(task.State == 0 ? new Item(task.Item.id, 0) : task.Item);
		}

		CheckButtonActive(items);
	}

    
}
