/*
 * Wires citizen quest events to bubbles at load. A quest reminder shows the first task's item
 * icon, and tapping it taps the citizen. A sale hides all bubbles, then shows a smile and passes
 * it straight to Hide. A rejection only hides.
 */
using System;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Quests;
using UnityEngine;
using Random = System.Random;

namespace Mimenia.SDK
{
    public static class CustomerBubbleCreator
    {
        #region Init

        [RuntimeInitializeOnLoadMethod]
        static void Init()
        {
			EntityCitizen.OnQuestRemind += ShowBubble;
			// The hide must come before OnSell, or the new smile would be cleared with the rest.
			EntityCitizen.OnGlobalSold += (_citizen, _info) => {
				HideBubble(_citizen, _info);
				OnSell(_citizen, _info);
			};
            EntityCitizen.OnGlobalRejected += HideBubble;
        }

		static void HideBubble (EntityCitizen _entityCitizen, QuestInfo _questInfo) {
			Bubbles.HideAll(_entityCitizen.BubbleNode, false);
		}

		static void ShowBubble (EntityCitizen _entityCitizen, QuestInfo _questInfo) {
			// A tap on the bubble is a tap on the citizen: it hands the goods in.
			MakeBubble(_questInfo, _entityCitizen.BubbleNode, "questBubble", () => _entityCitizen.OnTap(true));
		}

		static void OnSell(EntityBase _customer, QuestInfo _questInfo)
        {
            var group = Bubbles.ShowCustom(_customer.BubbleNode, new[] {Bubbles.BSmile()});
            Bubbles.Hide(group, 3);
        }

        static BubbleGroup MakeBubble(QuestInfo _info, Transform _bubbleNode, string _name = "", Action _onClick = null)
        {
            // Returns null and shows nothing when there is no quest, no task or no node.
            if (_info == null || _info.tasks.Count == 0 || _bubbleNode == null) return null;
            // Only the first task's item is shown, looked up by its itemID.
            var data = ItemDatabase.instance[_info.tasks.First(null).itemID];

            var icon = (IconBubble)Bubbles.BCustom( data.icon );
            icon.Set(data.icon, _onClick);
            return Bubbles.ShowCustom(_bubbleNode, _name, icon);
        }
        #endregion
    }
}
