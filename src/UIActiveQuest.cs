using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list of the active story quests on the main interface: a button for each quest given and not
/// yet done (UiActiveQuestButton), marked new until the player opens it.
/// </summary>
public class UIActiveQuest : MonoBehaviour
{
	public static UIActiveQuest instance;

	[SerializeField] private GUIList buttons;

	private readonly List<QuestActionsOrder> shown = new List<QuestActionsOrder>();
	private readonly HashSet<QuestInfo> news = new HashSet<QuestInfo>();

	private void Awake()
	{
		instance = this;
	}

	/// <summary> The quest is no longer marked new. </summary>
	public void RemoveFromNew(QuestInfo _quest)
	{
		news.Remove(_quest);
	}

	private void Update()
	{
		List<QuestActionsOrder> active = QuestActionsOrder.Existing.FindAll(q => q.Active != null);
		if (active.Count == shown.Count && active.TrueForAll(shown.Contains))
			return;
		// A quest that has just been given is new.
		foreach (QuestActionsOrder quest in active)
		{
			if (!shown.Contains(quest))
				news.Add(quest.OwnerQuest);
		}
		shown.Clear();
		shown.AddRange(active);
		for (int i = 0; i < shown.Count; i++)
			((UiActiveQuestButton)buttons.getElement(i)).Init(shown[i], news.Contains(shown[i].OwnerQuest));
		buttons.Clear(shown.Count);
	}
}
