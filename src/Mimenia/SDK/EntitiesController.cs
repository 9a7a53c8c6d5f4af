using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// The town's entities of one player. Entities register here when created (EntityBase.Create) and are handed
	/// out by id, data, name, category and type. Saved as the entities' own JSON ("e") and the JSON of the
	/// entities put away in storage ("s"). The map's default entities (DefaultEntities, ids with the default bit)
	/// are created on every load, and the saved JSON of a default entity is applied onto it; those that the
	/// player took off the map (sold or stored) are saved by id ("r") and stay away.
	/// </summary>
	public class EntitiesController : PlayerStored
	{
		public const string NameShort = "en";
		public const string NameFull = "Entities";

		[Serializable]
		public class EntityDefault
		{
			public ushort ID;
			[Id(typeof(EntityDatabase))]
			public int Entity;
			public Vector3 Position;
			public bool Flipped;
			[TextArea]
			public string Json;
		}

		/// <summary>
		/// True while saved entities are being created.
		/// </summary>
		public static bool Loading { get; private set; }

		public List<EntityDefault> DefaultEntities = new List<EntityDefault>();

		private readonly Dictionary<ushort, EntityBase> entities = new Dictionary<ushort, EntityBase>();
		private readonly List<EntityBase> toStart = new List<EntityBase>();
		private JsonArray storage = new JsonArray();
		private readonly List<ushort> removedDefaults = new List<ushort>();
		private ushort lastID;

		public Transform Transform
		{
			get { return transform; }
		}

		private static EntityDefault GetDefault(ushort _id)
		{
			return Player.Current == null ? null : Player.Current.Entities.DefaultEntities.Find(_d => _d.ID == _id);
		}

		public static string GetSerializedJSON(ushort _id)
		{
			EntityDefault entityDefault = GetDefault(_id);
			return entityDefault != null ? entityDefault.Json : null;
		}

		public static bool GetOriginalFlipped(ushort _id)
		{
			EntityDefault entityDefault = GetDefault(_id);
			return entityDefault != null && entityDefault.Flipped;
		}

		public static Vector3? GetDefaultPosition(ushort _id)
		{
			EntityDefault entityDefault = GetDefault(_id);
			return entityDefault != null ? entityDefault.Position : (Vector3?)null;
		}

		/// <summary>
		/// Registers the entity under its id; an entity without one (0) gets the next free player id.
		/// </summary>
		public void AddEntity(EntityBase _entity)
		{
			if (_entity.ID == 0)
			{
				do
				{
					lastID = (ushort)(lastID % 0x7fff + 1);
				}
				while (entities.ContainsKey(lastID));
				_entity.ID = lastID;
			}
			entities[_entity.ID] = _entity;
		}

		public void RemoveEntity(EntityBase _entity, bool _isClearing)
		{
			EntityBase registered;
			if (entities.TryGetValue(_entity.ID, out registered) && ReferenceEquals(registered, _entity))
			{
				entities.Remove(_entity.ID);
				if (_entity.IsDefault && !_isClearing && !Loading)
					removedDefaults.Add(_entity.ID);
			}
			toStart.Remove(_entity);
		}

		/// <summary>
		/// The entity starts on the next frame, as a component would.
		/// </summary>
		public void RegisterStart(EntityBase _entity)
		{
			toStart.Add(_entity);
		}

		private void Update()
		{
			while (toStart.Count > 0 && !Loading)
			{
				EntityBase entity = toStart[0];
				toStart.RemoveAt(0);
				entity.Start();
				if (entity.ViewObject == null && entity.EntityData.prefab != null)
				{
					entity.ViewObjectCreate();
				}
			}
		}

		public EntityBase GetEntityByID(ushort _id)
		{
			EntityBase entity;
			return entities.TryGetValue(_id, out entity) ? entity : null;
		}

		public EntityBase GetEntity(Func<EntityBase, bool> _match)
		{
			foreach (EntityBase entity in entities.Values)
			{
				if (_match(entity))
				{
					return entity;
				}
			}
			return null;
		}

		public EntityBase GetEntity(EntityData _data)
		{
			return GetEntity(_e => _e.EntityData == _data);
		}

		public EntityBase GetEntity(string _name)
		{
			return GetEntity(_e => _e.EntityData.name == _name);
		}

		public T GetEntity<T>() where T : EntityBase
		{
			return (T)GetEntity(_e => _e is T);
		}

		public List<EntityBase> GetEntities(Func<EntityBase, bool> _match)
		{
			List<EntityBase> result = new List<EntityBase>();
			foreach (EntityBase entity in entities.Values)
			{
				if (_match(entity))
				{
					result.Add(entity);
				}
			}
			return result;
		}

		public List<EntityBase> GetEntities()
		{
			return new List<EntityBase>(entities.Values);
		}

		public List<EntityBase> GetEntities(EntityData _data)
		{
			return GetEntities(_e => _e.EntityData == _data);
		}

		public List<EntityBase> GetEntities(EntityCategory _category)
		{
			return GetEntities(_e => _e.EntityData.Category == _category);
		}

		public List<T> GetEntities<T>() where T : EntityBase
		{
			List<T> result = new List<T>();
			foreach (EntityBase entity in entities.Values)
			{
				if (entity is T)
				{
					result.Add((T)entity);
				}
			}
			return result;
		}

		/// <summary>
		/// Takes the entity off the map into the player's storage, where its JSON is kept.
		/// </summary>
		public void AddEntityInStorage(EntityBase _entity)
		{
			JsonObject data = _entity.Serialize();
			// A default entity is saved without its data's id; a stored one needs it to come back.
			data["sId"] = _entity.EntityData.id;
			storage.Add(data);
			_entity.Destroy();
		}

		/// <summary>
		/// The data of the entities in storage, in the order that they were put there.
		/// </summary>
		public List<EntityData> GetStored()
		{
			List<EntityData> result = new List<EntityData>(storage.Count);
			foreach (object data in storage)
			{
				result.Add(EntityDatabase.instance[((JsonObject)data).Get("sId", -1)]);
			}
			return result;
		}

		/// <summary>
		/// Takes the entity at _index out of storage onto the map at _position, under a new id.
		/// </summary>
		public EntityBase TakeFromStorage(int _index, Vector3 _position)
		{
			JsonObject data = (JsonObject)storage[_index];
			storage.RemoveAt(_index);
			data.Remove("eId");
			data["x"] = _position.x;
			data["z"] = _position.z;
			return EntityBase.Create(data, this);
		}

		/// <summary>
		/// The player gets the price and the entity leaves the map.
		/// </summary>
		public void SaleEntity(EntityBase _entity, Mimenia.SDK.Items.Item _price)
		{
			Player.Items.AddItem(_price, _entity.ViewGameObject);
			_entity.Destroy();
		}

		/// <summary>
		/// The town's views (under this folder) show and answer taps again.
		/// </summary>
		public override void OnActivated()
		{
			gameObject.SetActive(true);
		}

		/// <summary>
		/// While another player's town is visited, this one's views are hidden.
		/// </summary>
		public override void OnDeactivated()
		{
			gameObject.SetActive(false);
		}

		public override JsonObject Serialize()
		{
			JsonArray saved = new JsonArray(entities.Count);
			foreach (EntityBase entity in entities.Values)
			{
				if (entity.IsTemporary)
				{
					continue;
				}
				entity.BeforeSerialize();
				JsonObject data = entity.Serialize();
				if (data != null)
				{
					saved.Add(data);
				}
			}
			JsonArray removed = new JsonArray(removedDefaults.Count);
			foreach (ushort id in removedDefaults)
				removed.Add(id);
			return new JsonObject { { "e", saved }, { "s", storage }, { "r", removed } };
		}

		/// <summary>
		/// The entities of the previous load go first, without taking their part from the population.
		/// </summary>
		public override void BeforeDeserialize(JsonObject _data)
		{
			foreach (EntityBase entity in GetEntities(_e => !_e.IsTemporary))
			{
				entity.Destroy(true);
			}
			lastID = 0;
			removedDefaults.Clear();
		}

		public override void Deserialize(JsonObject _data)
		{
			Loading = true;
			try
			{
				JsonArray removed = _data != null ? _data.Get<JsonArray>("r", null) : null;
				foreach (object id in removed ?? new JsonArray())
					removedDefaults.Add(Convert.ToUInt16(id));
				foreach (EntityDefault entityDefault in DefaultEntities)
				{
					if (removedDefaults.Contains(entityDefault.ID))
						continue;
					EntityBase entity = EntityBase.Create(EntityDatabase.instance[entityDefault.Entity], entityDefault.Position, entityDefault.ID, this);
					if (entity != null)
					{
						entity.Defaults = entityDefault;
					}
				}
				JsonArray saved = _data != null ? _data.Get<JsonArray>("e", null) : null;
				if (saved != null)
				{
					List<EntityBase> loaded = new List<EntityBase>(saved.Count);
					foreach (object data in saved)
					{
						loaded.Add(EntityBase.Create((JsonObject)data, this));
					}
					// Every saved entity exists before any of them finishes its load, so they can find each other.
					for (int i = 0; i < loaded.Count; i++)
					{
						if (loaded[i] != null)
						{
							loaded[i].AfterDeserialize((JsonObject)saved[i]);
						}
					}
				}
				storage = (_data != null ? _data.Get<JsonArray>("s", null) : null) ?? new JsonArray();
			}
			finally
			{
				Loading = false;
			}
		}
	}
}
