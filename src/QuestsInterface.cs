using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window of one story quest: its title, the steps of its active act with their progress and a
/// hint button each (QuestLogic.Show points the player to where the step is done), the reward, and
/// the button that takes it once the act is complete.
/// </summary>
public class QuestsInterface : WindowBase
{
	[SerializeField] private Text title;
	[SerializeField] private GUIList objectives;
	[SerializeField] private GUIList rewards;
	[SerializeField] private Button takeButton;

	private QuestActionsOrder quest;

	public QuestActionsOrder Quest => quest;

	/// <summary>
	/// Shows the quest in the window; with _open the window opens, otherwise an open window only
	/// shows it afresh.
	/// </summary>
	public static void Show(QuestActionsOrder _quest, bool _open)
	{
		QuestsInterface window = GUIManager.Instance.GetWindow<QuestsInterface>();
		window.quest = _quest;
		if (_open && !window.IsOpened)
			window.Open();
		else if (window.IsOpened)
			window.Refresh();
	}

	public override void OnOpen()
	{
		CBQuestManager.OnQuestUpdateProgress += OnProgress;
		takeButton.onClick.RemoveAllListeners();
		takeButton.onClick.AddListener(TakeReward);
		Refresh();
	}

	public override void OnClose()
	{
		CBQuestManager.OnQuestUpdateProgress -= OnProgress;
	}

	private void OnProgress(QuestActions _act, QuestLogic _logic)
	{
		if (quest != null && quest.Active == _act)
			Refresh();
	}

	private void Refresh()
	{
		QuestActions act = quest != null ? quest.Active : null;
		title.text = quest != null ? Language.Get("quest_" + quest.OwnerQuest.id) : string.Empty;
		List<QuestActions.Objective> steps = act != null ? act.GetObjectives() : new List<QuestActions.Objective>();
		for (int i = 0; i < steps.Count; i++)
			((QuestObjectiveItem)objectives.getElement(i)).Init(steps[i], Close);
		objectives.Clear(steps.Count);
		List<Item> reward = Reward(act);
		for (int i = 0; i < reward.Count; i++)
			((ItemPrefab)rewards.getElement(i)).Init(reward[i].id, ((int)reward[i].Count).ToString());
		rewards.Clear(reward.Count);
		takeButton.gameObject.SetActive(act != null && act.IsComplete);
	}

	/// <summary> What TakeReward gives for the act: its steps' bonus rewards, and the quest's own after its last act. </summary>
	private List<Item> Reward(QuestActions _act)
	{
		List<Item> reward = new List<Item>();
		if (_act == null)
			return reward;
		foreach (Mimenia.SDK.Tutorial.TutorialStage stage in _act.Stages)
		{
			if (stage is QuestLogic logic)
				reward.AddRange(logic.GetBonusReward());
		}
		if (quest.Acts.IndexOf(_act) == quest.Acts.Count - 1)
		{
			foreach (QuestReward item in quest.OwnerQuest.rewards)
			{
				if (item.type == QuestRewardType.Items)
					reward.Add(new Item(item.itemID, (int)item.itemCount));
			}
		}
		return reward;
	}

	private void TakeReward()
	{
		if (quest != null && quest.TakeReward())
			Close();
	}
}
