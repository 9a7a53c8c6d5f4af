/*
 * Shows one sprite per slot for the player's current quests: complete art, ready art or active
 * art, and no sprite for slots with nothing to show. On enable it finds the quest manager of the
 * configured type among the current player's children. It then hooks that manager's update event
 * and the player's item-changed event, and draws once. On disable it unhooks both, and until then
 * any quest or item change redraws every slot.
 */
using Mimenia.SDK;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using UnityEngine;

public class DeskController : MonoBehaviour
{
    [TypeSerialisedFilter(typeof(QuestManagerBasic), false)] public TypeSerialized ManagerType;

	public Sprite IconActive;
	public Sprite IconReady;
	public Sprite IconComplete;
    public SpriteRenderer[] Icons;

    private QuestManagerBasic QuestManager;

	void Refresh() {
		for(int i = 0; i < Icons.Length; i++)
        {
            // Slot i shows the quest at index i, and a null quest clears that slot.
            QuestInfo quest = QuestManager.ActiveQuests.Get(i);
            // A slot keeps an icon only while quests are not hidden and its quest is active or
            // complete with at least one task.
            if(!QuestManager.hideQuests && quest != null && (quest.state == QuestState.Active || quest.state == QuestState.Complete) && quest.tasks.Count > 0)
            {
                if(quest.state == QuestState.Complete)
                    Icons[i].sprite = IconComplete;
                else
                    Icons[i].sprite = quest.ready ? IconReady : IconActive;
            }
            else
                Icons[i].sprite = null;
		}
	}

	void OnEnable() {
        // The Player's managers stand on its folders (its children).
        QuestManager = (QuestManagerBasic)Player.Current.GetComponentsInChildren(ManagerType, true)[0];
        QuestManager.OnUpdate += Refresh;
        QuestManager.Player.Items.ItemsUpdatedEvent += OnItems;
		Refresh();
	}

	void OnDisable() {
		// Unhooks from the manager found in OnEnable, so the handlers do not stay attached after
		// this object is disabled.
		QuestManager.OnUpdate -= Refresh;
        QuestManager.Player.Items.ItemsUpdatedEvent -= OnItems;
    }

    /// <summary>
    /// The item id, count and tag are ignored; any item change redraws all slots.
    /// </summary>
    void OnItems(int _pId, int _pCount, Mimenia.SDK.Plugins.StatisticTag _statisticTag)
    {
        Refresh();
    }
}
