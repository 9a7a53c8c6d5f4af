using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// The railway the train runs on: stands broken until repaired, opens at its entity's level, and
	/// keeps the train's send count and whether the first (order-free) train is still due.
	/// Saved keys: "f" first train due, "s" send count.
	/// </summary>
	public class EntityRailway : EntityRepairable
	{
		public event Action OnRepaired;

		[SerializeField] long cooldown = 3600;
		[SerializeField] float expKoef = 1f;
		public Item[] FirstReward = new Item[0];

		public bool IsFirst = true;
		public int SendCount;

		/// <summary>Seconds the train stays away after it is sent.</summary>
		public long Cooldown => cooldown;
		public float ExpKoef => expKoef;

		public bool IsAvailible => IsRepaired && GetUnlockLevel() <= Player.level;

		public int GetUnlockLevel()
		{
			return EntityData != null ? EntityData.GetMinLevel() : 0;
		}

		protected override void Init()
		{
			base.Init();
			OnEntityRepaired += Railway_OnEntityRepaired;
			var map = GetData<ComponentMapObjectData>();
			if (map != null)
				map.OnSelectFirst += OnTap;
		}

		/// <summary>A tap opens the train's window (repair, or where the train is).</summary>
		bool OnTap(bool _isMine)
		{
			if (_isMine)
				GUI.GUIManager.Instance.GetWindow<UITrainInterface>().Open(this);
			return _isMine;
		}

		void Railway_OnEntityRepaired(EntityBase _entity)
		{
			if (_entity == this)
				OnRepaired.Execute();
		}

		public override JsonObject Serialize()
		{
			var node = base.Serialize();
			node["f"] = IsFirst;
			node["s"] = SendCount;
			return node;
		}

		public override void Deserialize(JsonObject _data)
		{
			base.Deserialize(_data);
			IsFirst = _data.Get("f", true);
			SendCount = _data.Get("s", 0);
		}

		/// <summary>
		/// One wagon's order: the train quest it carries and whether its goods were loaded.
		/// </summary>
		public class Request
		{
			public QuestInfo BaseQuest;
			public bool IsComplete;

			public Request() { }

			public Request(QuestInfo _quest)
			{
				BaseQuest = _quest;
			}

			public Request(JsonObject _data)
			{
				IsComplete = _data.Get("c", false);
				var quest = _data.Get<JsonObject>("q", null);
				if (quest == null)
					return;
				BaseQuest = new QuestInfo { id = quest.Get<string>("i", null), complex = (QuestComplexity)quest.Get("x", 0) };
				foreach (object item in quest.Get<JsonArray>("t", new JsonArray()))
					BaseQuest.tasks.Add(new QuestTask(new Item((JsonObject)item)));
				foreach (object item in quest.Get<JsonArray>("r", new JsonArray()))
					BaseQuest.rewards.Add(new QuestReward { itemID = ((JsonObject)item).Get("id", 0), itemCount = ((JsonObject)item).Get("n", 0L) });
			}

			public IEnumerable<Item> Rewards => BaseQuest != null ? _QuestHelper.ToItems(BaseQuest.rewards) : new Item[0];

			public JsonObject Serialize()
			{
				var node = new JsonObject { { "c", IsComplete } };
				if (BaseQuest == null)
					return node;
				var tasks = new JsonArray(BaseQuest.tasks.Count);
				foreach (QuestTask task in BaseQuest.tasks)
					tasks.Add(task.Item.Serialize());
				var rewards = new JsonArray(BaseQuest.rewards.Count);
				foreach (QuestReward reward in BaseQuest.rewards)
					rewards.Add(new JsonObject { { "id", reward.itemID }, { "n", reward.itemCount } });
				node["q"] = new JsonObject { { "i", BaseQuest.id }, { "x", (int)BaseQuest.complex }, { "t", tasks }, { "r", rewards } };
				return node;
			}
		}
	}
}
