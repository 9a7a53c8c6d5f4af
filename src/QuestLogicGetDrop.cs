/*
 * Asks the player to hold a number of one item, sized from how likely the player's own buildings
 * are to drop it. The quest picks an item the player's level allows, and the objective computes
 * the required count from drop chances and stores it in Target. The quest then watches inventory
 * updates until the held amount reaches that count. When the owner quest ends, the listener is
 * removed and the target amount is taken from the inventory.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class QuestLogicGetDrop_Objective : Objective
{
	private Item target;

	[Tooltip("Множитель, из которого высчитывается количество необходимого для сбора дропа.Koef = 23 при шансе дропа 10% будет означать, что игроку нужно собрать 2.3 -> 3 предмета.")]
	public float Koef = 30f;

	/// <summary>
	/// Never returns null: an unset target becomes one unit of the basic currency.
	/// </summary>
	[NotNull]
	public Item Target
	{
		get
		{
			if (target == null)
			{
				target = new Item(ItemDatabase.instance.basicCurrencyId, 1);
			}
			return target;
		}
		set
		{
			target = value;
		}
	}

	public void Generate(ItemData _item)
	{
		if (_item == null)
		{
			return;
		}
		// Combines independent drops: chance is the probability that at least one owned building
		// drops the item, which is 1 minus the product of every building's miss chance. Only
		// entities priced in the basic currency count. Example: one key with Chance 0.1 and 2
		// owned such buildings gives 1 − 0.9² = 0.19, and with Koef 30 the target is ceil(5.7) =
		// 6. With no owned droppers the count is 0, which ShouldAbandon rejects.
		float chance = 0f;
		int basicCurrencyId = ItemDatabase.instance.basicCurrencyId;
		ToolsDropper.ItemKeys dropperInfo = ToolsDropper.GetDropperInfo(_item.id);
		foreach (ToolsDropper.KeyInfo keyInfo in dropperInfo.Info)
		{
			if (EntityHelper.Price(keyInfo.Entity).id != basicCurrencyId)
			{
				continue;
			}
			int entityCount = 0;
			foreach (EntityBase entity in Player.Current.Entities.GetEntities())
			{
				if (entity.EntityData == keyInfo.Entity)
				{
					entityCount++;
				}
			}
			chance = 1f - (1f - chance) * (float)Math.Pow(1f - keyInfo.Chance, entityCount);
		}
		Target = new Item(_item, Mathf.CeilToInt(chance * Koef));
	}

	public override JsonObject Serialize()
	{
		var jo = base.Serialize();
		jo["i"] = Target.Serialize();
		return jo;
	}

	public override void Deserialize(JsonObject _data)
	{
		base.Deserialize(_data);
		Target = new Item(JSONHelper.Get(_data, "i", (JsonObject)null));
	}
}

public class QuestLogicGetDrop : QuestLogic<QuestLogicGetDrop_Objective>
{
	[Serializable]
	public struct ItemLevelInfo
	{
		[Tooltip("Небходимый тип предмета")]
		public ItemData Item;

		[Tooltip("Минимальный уровень, после которого начинают появляться квесты на данный тип предмета")]
		public int MinLevel;

		/// <summary>
		/// An item is offered only once the player's level reaches MinLevel.
		/// </summary>
		public bool CheckCondition()
		{
			return Player.Current.level >= MinLevel;
		}
	}

	public const string Name = "Quests/GetDrop";

	public const string Description = "Получить предмет определенного типа. Количество генерируется относительно шанса случайного дропа с непремиум зданий.";

	[Tooltip("Список возможных предметов для выдачи задания")]
	public ItemLevelInfo[] PossibleItems;

	public ItemFloat[] RewardPerItem;

	public override Item[] GetBonusReward()
	{
		return ItemHelper.Convert(RewardPerItem, (int)base.Obj.Target.Count);
	}

	protected override void OnGenerate()
	{
		List<ItemData> list = new List<ItemData>(PossibleItems.Length);
		ItemLevelInfo[] possibleItems = PossibleItems;
		for (int i = 0; i < possibleItems.Length; i++)
		{
			ItemLevelInfo itemLevelInfo = possibleItems[i];
			if (itemLevelInfo.CheckCondition())
			{
				list.Add(itemLevelInfo.Item);
			}
		}
		base.Obj.Generate(list.GetRandom());
	}

	public override bool ShouldAbandon()
	{
		// Drops the quest when no item was set or when the computed count is zero or less.
		return base.Obj.Target.Data == null || base.Obj.Target.Count <= 0;
	}

	/// <summary>
	/// Completes at once if the player already holds enough; otherwise it waits on inventory
	/// updates.
	/// </summary>
	protected override void OnStart()
	{
		if (CheckCondition())
		{
			Complete();
			return;
		}
		Player.Current.Items.ItemsUpdatedEvent += CheckItem;
	}

	private bool CheckCondition()
	{
		return Player.Current.Items.ItemCount(base.Obj.Target.id) >= base.Obj.Target.Count;
	}

	/// <summary>
	/// Stops listening and removes the target item amount from the inventory.
	/// </summary>
	protected override void OnOwnerEnd()
	{
		Player.Current.Items.ItemsUpdatedEvent -= CheckItem;
		Player.Current.Items.RemoveItem(base.Obj.Target, null);
	}

	/// <summary>
	/// Ignores updates for other item ids; each update of the target refreshes progress and
	/// rechecks the held amount.
	/// </summary>
	private void CheckItem(int _pId, int _pCount, StatisticTag _statisticTag)
	{
		if (_pId != base.Obj.Target.id)
		{
			return;
		}
		onProgressUpdate.Execute();
		if (CheckCondition())
		{
			Complete();
		}
	}

	public override QuestActions.Objective GetObjectivesInfo()
	{
		return new QuestActions.Objective(this, Language.Get("QuestGetDrop") + ": " + base.Obj.Target.name.CapitalLocalize() + " x " + base.Obj.Target.Count, Language.Get("QuestGetDrop_hint"), Player.Current.Items.ItemCount(base.Obj.Target.id), (int)base.Obj.Target.Count);
	}

	/// <summary>
	/// Points at the first dropper type the player owns and shows a hint; if none is owned, it
	/// opens the shop on the first dropper entity.
	/// </summary>
	public override void Show()
	{
		ToolsDropper.ItemKeys dropperInfo = ToolsDropper.GetDropperInfo(base.Obj.Target.id);
		if (dropperInfo.Entities.Length == 0)
		{
			Debug.LogWarning("Not dropper entities found!");
		}
		else
		{
			ToolsDropper.KeyInfo[] info = dropperInfo.Info;
			for (int i = 0; i < info.Length; i++)
			{
				ToolsDropper.KeyInfo keyInfo = info[i];
				List<EntityBase> entities = Player.Current.Entities.GetEntities(keyInfo.Entity);
				if (entities.Count > 0)
				{
					SoaringText.instance.Init(Language.Get("QuestGetDrop_show"));
					ShowObject(entities, _scaleUp: false);
					return;
				}
			}
			string text = Language.Get("QuestGetDrop_buy", new string[1] { dropperInfo.Entities.First().name });
			ShopWindow.instance.Open();
			ShopWindow.instance.changeCategory(dropperInfo.Entities.First());
		}
	}
}
