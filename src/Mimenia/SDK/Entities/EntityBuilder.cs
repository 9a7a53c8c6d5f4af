using System;

namespace Mimenia.SDK.Entities
{
	/// <summary>
	/// A building site: stands on the map for the entity it builds (Entity), saved as "bId".
	/// </summary>
	public class EntityBuilder : EntityBase
	{
		public static event Action<EntityBuilder, bool> OnGlobalConfirm;

		public static event Action<EntityBase, bool> OnGlobalBuilt;

		public EntityData Entity;

		public override JsonObject Serialize()
		{
			var node = base.Serialize();
			if (Entity != null)
				node.Add("bId", Entity.id);
			return node;
		}

		public override void Deserialize(JsonObject _data)
		{
			base.Deserialize(_data);
			int id = JSONHelper.Get(_data, "bId", -1);
			Entity = id < 0 ? null : EntityDatabase.instance[id];
		}
	}
}
