using System;
using Mimenia.SDK;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A task cell of a festival or train quest: the task's item with have/need. Its button loads the task once the player
/// holds the goods; a loaded task shows as such and its button is off.
/// </summary>
public class LoadItemPrefab : ItemPrefab
{
	[SerializeField] protected Button loadButton;

	private OtherQuestTask task;
	private Action refresh;

	public virtual void Init(OtherQuestTask _task, Action _refresh)
	{
		task = _task;
		refresh = _refresh;
		Init(_task.Item);
		loadButton.onClick.RemoveListener(Load);
		loadButton.onClick.AddListener(Load);
		LoadedItem = _task.State != OtherQuestState.active;
	}

	public virtual bool LoadedItem
	{
		set { loadButton.interactable = !value; }
	}

	private void Load()
	{
		if (task.State != OtherQuestState.active || !Player.Current.Items.CanRemoveItem(task.Item))
			return;
		task.SetQuestTaskSBLoad();
		refresh();
	}
}
