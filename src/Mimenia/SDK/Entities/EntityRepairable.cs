using System;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// An entity that stands broken until it is repaired; only a repaired one counts (population,
	/// achievements). The repaired flag is saved with the entity ("rp").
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
