using System;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// An entity that stands broken until it is repaired; only a repaired one counts (population,
	/// achievements). The repaired flag is saved with the entity ("rp"). A repair that takes time runs as a job of the
	/// entity's job queue (a pet's taming).
	/// </summary>
	public class EntityRepairable : EntityBase
	{
		public static event Action<EntityBase> OnEntityRepaired;

		public event Action OnBoxOpen;

		public virtual event Action OnFinalClick;

		protected bool isRepaired;

		public bool IsRepaired
		{
			get { return isRepaired; }
			set
			{
				bool repairedNow = value && !isRepaired;
				isRepaired = value;
				if (repairedNow)
					OnEntityRepaired.Execute(this);
			}
		}

		/// <summary>
		/// The repair's job queue: the repair runs as its job, and what the job drops is claimed at the end.
		/// </summary>
		protected ComponentJobQueueData Job;

		/// <summary>
		/// The repair: what it costs (Components), how long it takes, from which level, and what it drops.
		/// </summary>
		protected ItemCraftData RepairInfo;

		protected ComponentMapObjectData Map;

		/// <summary>
		/// The zone that the entity stands in.
		/// </summary>
		protected Area Area;

		/// <summary>
		/// The repair has started and is not claimed yet: its job runs, or its drop waits.
		/// </summary>
		public bool IsRepairing
		{
			get { return Job != null && (Job.GotJob() || Job.GotDrop()); }
		}

		/// <summary>
		/// Pays the repair's cost and starts its job. With _buyShortage, goods that the player lacks are offered for
		/// gems first (the repair starts once they are bought); without it, a shortage refuses the repair.
		/// </summary>
		public bool TryRepair(bool _buyShortage)
		{
			if (RepairInfo == null || Job == null || IsRepairing || isRepaired)
				return false;

			if (_buyShortage)
			{
				Payment.Pay(RepairInfo.Components, Plugins.StatisticTag.BUILDING, () => Job.AddJob(RepairInfo));
				return true;
			}

			foreach (var item in RepairInfo.Components)
				if (!Player.Items.CanRemoveItem(item))
					return false;
			foreach (var item in RepairInfo.Components)
				Player.Items.RemoveItem(item, ViewGameObject, Plugins.StatisticTag.BUILDING);
			Job.AddJob(RepairInfo);
			return true;
		}

		public override JsonObject Serialize()
		{
			var node = base.Serialize();
			if (isRepaired)
				node.Add("rp", true);
			return node;
		}

		public override void Deserialize(JsonObject _data)
		{
			base.Deserialize(_data);
			// Through the property, so a building loaded as repaired is counted like one repaired now.
			IsRepaired = JSONHelper.Get(_data, "rp", false);
		}
	}
}
