using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;

namespace Mimenia.SDK.Road
{
	/// <summary>
	/// The road builder: its current build pack prices one road or footpath tile, and the edits of
	/// the road and the footpath are paid through it.
	/// </summary>
	public class EntityRoadBuilder : EntityBase
	{
		public EntityBuildData Pack => EntityData.GetPack(Player);

		/// <summary>
		/// The current player's road and footpath are paid through this builder from its start.
		/// </summary>
		public override void Start()
		{
			base.Start();
			if (Player.IsCurrent())
				TheRoad.Instance.RoadBuilder = Path.Instance.RoadBuilder = this;
		}

		/// <summary>
		/// Takes the price of cost tiles and returns true. When the player lacks it, false: the
		/// shortage is offered for gems; once bought the price is taken and retry runs, and when it
		/// cannot be paid or is declined, cancel runs.
		/// </summary>
		public bool TakeMoney(int cost, Action retry, Action cancel)
		{
			Item price = new Item(Pack.itemType, cost * Pack.price);
			if (Player.Items.RemoveItem(price, null, StatisticTag.BUILD))
				return true;
			Payment.PurchaseShortage(new List<Item> { price }, StatisticTag.BUILD, () => { if (TakeMoney(cost, retry, cancel)) retry(); }, cancel, cancel);
			return false;
		}
	}
}
