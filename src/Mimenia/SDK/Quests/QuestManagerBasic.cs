using System;
using System.Collections.Generic;
using Mimenia.SDK.Items;
using UnityEngine;

namespace Mimenia.SDK.Quests
{
	/// <summary>
	/// Base of the player's quest managers (citizen and train quests): the premade quests (TaskData.PremadeQuests,
	/// by ComplexID) already done, which are not given again until their flag is reset.
	/// </summary>
	public abstract class QuestManagerBasic : PlayerStored
	{
		/// <summary>
		/// Raised with the type of every quest action done (achievements count them).
		/// </summary>
		public static Action<QuestType> OnCompleteQuestType;

		protected readonly HashSet<string> completedPremades = new HashSet<string>();

		/// <summary> The quests given and not yet handed in or dropped, in the order given. </summary>
		public readonly List<QuestInfo> ActiveQuests = new List<QuestInfo>();

		/// <summary> The quests are not shown (as on a quest desk) while set. </summary>
		public bool hideQuests;

		/// <summary> Raised when a quest is given, handed in or dropped. </summary>
		public event Action OnUpdate;

		/// <summary> Drops the quest from the active ones. </summary>
		protected void Remove(QuestInfo _quest)
		{
			if (ActiveQuests.Remove(_quest))
				OnUpdate.Execute();
		}

		private QuestInfo Give(QuestInfo _quest)
		{
			ActiveQuests.Add(_quest);
			OnUpdate.Execute();
			return _quest;
		}

		/// <summary>
		/// The generator's first premade quest not done yet; otherwise MinTasks..MaxTasks of its goods (each asked once, 1..Count
		/// of it), rewarded with coins and experience by the goods' BasicPrice times CoinsKoef and ExpKoef.
		/// </summary>
		public QuestInfo GenerateQuest(TaskData _generator)
		{
			var quest = new QuestInfo { id = _generator.id.ToString() };
			foreach (TaskData.PremadeQuest premade in _generator.PremadeQuests)
			{
				if (completedPremades.Contains(premade.ComplexID))
					continue;
				quest.id = premade.ComplexID;
				quest.complex = QuestComplexity.Premade;
				foreach (Item item in premade.Tasks)
					quest.tasks.Add(new QuestTask(new Item(item)));
				foreach (Item item in premade.Reward)
					quest.rewards.Add(new QuestReward { itemID = item.id, itemCount = item.Count });
				return Give(quest);
			}
			var goods = new List<Item>(_generator.Requests);
			int count = Mathf.Min(Random.Range(_generator.MinTasks, _generator.MaxTasks + 1), goods.Count);
			long price = 0;
			for (int i = 0; i < count; i++)
			{
				int index = Random.Range(0, goods.Count);
				var item = new Item(goods[index].id, Random.Range(1, goods[index].Count + 1));
				goods.RemoveAt(index);
				quest.tasks.Add(new QuestTask(item));
				price += item.Data.BasicPrice * item.Count;
			}
			quest.rewards.Add(new QuestReward { itemID = ItemDatabase.instance.basicCurrencyId, itemCount = (long)(price * _generator.CoinsKoef) });
			quest.rewards.Add(new QuestReward { itemID = ItemDatabase.instance.expId, itemCount = (long)(price * _generator.ExpKoef) });
			return Give(quest);
		}

		/// <summary> Takes the asked goods from the player; false (and nothing taken) if one is short. </summary>
		public bool complete(QuestInfo _quest)
		{
			foreach (QuestTask task in _quest.tasks)
			{
				if (!Player.Items.CanRemoveItem(task.Item))
					return false;
			}
			foreach (QuestTask task in _quest.tasks)
				Player.Items.RemoveItem(task.Item);
			if (_quest.complex == QuestComplexity.Premade)
				completedPremades.Add(_quest.id);
			_quest.state = QuestState.Complete;
			Remove(_quest);
			return true;
		}

		public override JsonObject Serialize()
		{
			JsonArray done = new JsonArray(completedPremades.Count);
			foreach (string id in completedPremades)
			{
				done.Add(id);
			}
			return new JsonObject { { "p", done } };
		}

		public override void Deserialize(JsonObject _data)
		{
			completedPremades.Clear();
			if (_data == null)
			{
				return;
			}
			foreach (object id in _data.Get<JsonArray>("p", new JsonArray()))
			{
				completedPremades.Add((string)id);
			}
		}
	}
}
