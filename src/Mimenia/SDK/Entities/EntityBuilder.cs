using System;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// A building site: stands on the map for the entity it builds (Entity, which is also its data), saved
	/// as "bId". Bought from the shop, it is first placed (temporary, not saved); Confirm pays the entity's
	/// price and the site builds for the entity's build time ("t": when it is done), then gives way to the entity and pays
	/// its build reward in experience. Cancel takes a placed site away, paying nothing.
	/// </summary>
	public class EntityBuilder : EntityBase
	{
		public static event Action<EntityBuilder, bool> OnGlobalConfirm;

		public static event Action<EntityBase, bool> OnGlobalBuilt;

		public EntityData Entity;

		/// <summary>
		/// When the building is done (Clocks time); 0 while the site is only placed.
		/// </summary>
		public long EndTime;

		private Item price;
		private int buildTime;

		/// <summary>
		/// A site for _entity at _position, placed and not yet bought; its price and build time are those
		/// of the entity before the site stands.
		/// </summary>
		public static EntityBuilder Place(EntityData _entity, Vector3 _position)
		{
			Item price = _entity.GetPrice();
			int time = _entity.GetBuildTime();
			var builder = (EntityBuilder)Create(_entity, _position, null, null, typeof(EntityBuilder));
			builder.Entity = _entity;
			builder.IsTemporary = true;
			builder.price = price;
			builder.buildTime = time;
			return builder;
		}

		/// <summary>
		/// A placed site follows the pointer until it is put down (Confirm) or taken back (Cancel).
		/// </summary>
		protected override void OnViewEnable()
		{
			var mapObject = GetViewComponent<MapObject>();
			if (IsTemporary && mapObject != null)
				mapObject.StartDrag(Confirm, Cancel);
		}

		/// <summary>
		/// Pays the entity's price (the need-item window offers what is short); paid, the site starts
		/// building, or builds at once when the entity takes no time. Not paid, the site goes away.
		/// </summary>
		public void Confirm()
		{
			Payment.Pay(price, StatisticTag.BUILD, () =>
			{
				IsTemporary = false;
				EndTime = Clocks.time + buildTime;
				OnGlobalConfirm.Execute(this, true);
				if (EndTime <= Clocks.time)
					Built();
				else
					Clocks.Subscribe(this, EndTime, Built);
			}, Cancel, ViewGameObject);
		}

		/// <summary>
		/// A site that is only placed goes away; nothing was paid.
		/// </summary>
		public void Cancel()
		{
			if (IsTemporary)
				Destroy();
		}

		public override void Start()
		{
			if (!IsTemporary && EndTime > 0)
				Clocks.Subscribe(this, EndTime, Built);
		}

		/// <summary>
		/// The site gives way to the entity, under the same id and at the same place, and its build
		/// reward is paid.
		/// </summary>
		private void Built()
		{
			Player player = Player;
			EntitiesController controller = Controller;
			EntityData entity = Entity;
			Vector3 position = controller.Transform.localToWorldMatrix.MultiplyVector(ViewObjectPosition);
			ushort id = ID;
			Destroy();
			int reward = entity.GetBuildReward(player);
			EntityBase built = Create(entity, position, id, controller);
			if (reward > 0)
				player.Items.AddItem(ItemDatabase.instance.expId, reward, built.ViewGameObject, StatisticTag.BUILD);
			built.OnBuilt();
			OnGlobalBuilt.Execute(built, true);
		}

		public override void Destroy(bool _isClearing = false, bool _removeViewObject = true)
		{
			Clocks.Unsubscribe(this);
			base.Destroy(_isClearing, _removeViewObject);
		}

		public override JsonObject Serialize()
		{
			var node = base.Serialize();
			if (Entity != null)
				node.Add("bId", Entity.id);
			node.Add("t", EndTime);
			return node;
		}

		public override void Deserialize(JsonObject _data)
		{
			base.Deserialize(_data);
			int id = JSONHelper.Get(_data, "bId", -1);
			Entity = id < 0 ? null : EntityDatabase.instance[id];
			EndTime = JSONHelper.Get(_data, "t", 0L);
		}
	}
}
