/*
 * Lands a boatload of tourist mobs, keeps them across saves, and signals when all have gone back
 * aboard. DoSpawn runs a coroutine that either re-creates the tourists read from the profile or
 * spawns up to the ship's capacity at the wharf, capping each kind at its MaxCount. Each created
 * mob is tracked in both the shared existing list and its kind's Existing list, which CleanupMobs
 * empties together. AllOnTheBoat fires when no tourist is left and is wired to the current
 * player's ship sending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Quests;
using Sirenix.OdinInspector;
using UnityEngine;

public class TouristSpawner : MonoBehaviour
{
	[SerializeField]
	private MobKind[] mobs = new MobKind[0];
	[SerializeField]
	private Vector3 wharfPoint;

	public static TouristSpawner Instance;

	private List<EntityBase> existing = new List<EntityBase>();

	private bool isEnabled = true;
	public bool IsEnabled
	{
		get { return isEnabled; }
		set
		{
			// Only a change to false acts: it stops the spawn coroutine and removes every mob,
			// while switching back on spawns nothing.
			if (isEnabled == value) return;
			isEnabled = value;
			if (!isEnabled)
			{
				StopAllCoroutines();
				CleanupMobs();
			}
		}
	}

	private void Awake()
	{
		Instance = this;
		Player.OnBeforeLoad += (_player, _b) =>
		{
			CleanupMobs();
		};
		AllOnTheBoat += Player.Current.Quests.SendShip;
		// The tourists ashore are kept with the profile and land again when it loads.
		PlayerData.SerializationSubscribe<JsonObject>("tourists", _player =>
		{
			JsonObject node = new JsonObject();
			Serialize(ref node);
			return node;
		}, (_player, _data) =>
		{
			// Only the current player's data is restored, and spawning starts only when at least
			// one tourist was saved.
			if (!_player.IsCurrent())
				return;
			Deserialize(_data ?? new JsonObject());
			if (serializedTourists.Count > 0)
				DoSpawn(_player);
		});
	}

	public event Action AllOnTheBoat;

	private void CleanupMobs()
	{
		if (loading != null)
		{
			StopCoroutine(loading);
			loading = null;
		}
		foreach (MobKind kind in mobs) if (kind.Existing != null) kind.Existing.Clear();
		if (existing != null)
		{
			foreach (EntityBase entity in existing)
			{
				entity.Destroy(false);
			}

			existing.Clear();
		}
	}

	[Serializable]
	class MobKind
	{
		[DatabaseEntryFilter("Customer")]
		[Tooltip("Тип моба")]
		public EntityData Entity;
		[NonSerialized]
		public List<EntityBase> Existing;
		[Tooltip("Максимальное число мобов данного типа на карте.")]
		public int MaxCount = 1;
	}

	/// <summary>
	/// Returns null when the kind is null or already has MaxCount live mobs; otherwise the mob is
	/// tracked in both lists before tourist callbacks are attached.
	/// </summary>
	private EntityBase CreateMob(MobKind mobType, Player _player, Vector3 point)
	{
		if (mobType == null) return null;
		if (mobType.Existing != null && mobType.Existing.Count >= mobType.MaxCount) return null;
		EntityBase mob = EntityBase.Create(mobType.Entity, point, null, _player.Entities);
		if (mobType.Existing == null) mobType.Existing = new List<EntityBase>(mobType.MaxCount);
		mobType.Existing.Add(mob);
		existing.Add(mob);
		EntityTourist tourist = mob as EntityTourist;
		if (tourist)
		{
			tourist.OnBack += CheckAllBack;
			tourist.OnSold += (_citizen, _quest) =>
			{
				// Each tourist sale adds one to the current player's ship reward item count.
				++Player.Current.Quests.ShipRewardItem.Count;
			};
		}
		return mob;
	}

	private void CheckAllBack()
	{
		bool allBack = true;
		foreach (EntityBase entity in existing)
		{
			// A mob counts as back when its entity is gone or it has no view object left.
			if (entity != null && entity.ViewObject != null)
			{
				allBack = false;
			}
		}

		if (allBack)
		{
			// Cleanup and the event both need a subscriber; with none, the returned mobs stay
			// tracked.
			if (AllOnTheBoat != null)
			{
				CleanupMobs();
				AllOnTheBoat();
			}
		}
	}

	public void SpawnTourist()
	{
		DoSpawn(Player.Active);
	}

	private void DoSpawn(Player _player)
	{
		if (loading != null)
		{
			StopCoroutine(loading);
		}
		loading = StartCoroutine(MobSpawnRoutine(_player));
	}

	private Coroutine loading;

	IEnumerator MobSpawnRoutine(Player _player)
	{
		// Works on a copy so full kinds can be dropped without changing the serialized array.
		List<MobKind> availableKinds = CopyMobs(_player, mobs);
		yield return new WaitForSeconds(1);

		if (serializedTourists.Count > 0)
		{
			foreach (var savedTourist in serializedTourists)
			{
				// Saved entries match a kind by entity id; unmatched entries are skipped with no
				// delay.
				MobKind mobType = availableKinds.Find(x => x.Entity.id == savedTourist.Key);
				if (mobType != null)
				{
					// Restored tourists appear on the border of a random unlocked area rather than
					// at the wharf.
					Vector3 point = AreaManager.instance.AreasUnlocked.GetRandom().ZoneBorder.GetRandomPoint();
					EntityBase mob = CreateMob(mobType, _player, point);
					if (mob != null)
					{
						// A full kind leaves the pool, e.g. with MaxCount 2 the second mob of that
						// kind removes it.
						if (mobType.Existing.Count >= mobType.MaxCount) availableKinds.Remove(mobType);
						if (mob is EntityTourist) (mob as EntityTourist).ItemCounter = savedTourist.Value;
					}
					yield return new WaitForSeconds(Random.Range(1f, 4f));
				}
			}

			// The saved list is consumed here so a later DoSpawn brings a fresh boatload.
			serializedTourists.Clear();
		}
		else
		{
			for (int i = 0; i < _player.Quests.currentShipCapacity; i++)
			{
				MobKind mobType = availableKinds.GetRandom();

				EntityBase mob = CreateMob(mobType, _player, wharfPoint);

				// Same pool rule as the restore branch, so later random picks go to kinds that
				// still have room.
				if (mob != null && mobType.Existing.Count >= mobType.MaxCount) availableKinds.Remove(mobType);
				yield return new WaitForSeconds(Random.Range(1f, 4f));
			}
		}
		loading = null;
	}

	private static List<MobKind> CopyMobs(Player _player, MobKind[] _list)
	{
		List<MobKind> list = new List<MobKind>(_list.Length);
		foreach (var kind in _list)
		{
			list.Add(kind);
		}

		return list;
	}

	public void SendAllToShip()
	{
		foreach (EntityBase entityBase in existing)
		{
			if (entityBase is EntityTourist)
			{
				(entityBase as EntityTourist).BackToShip();
			}
		}
		// With no mobs on the map nobody will report back, so the event is raised directly.
		if (existing.Count == 0 && AllOnTheBoat != null)
		{
			AllOnTheBoat();
		}
	}

	public void Serialize(ref JsonObject jsonObject)
	{
		JsonArray jsonArray = new JsonArray();

		foreach (EntityBase entityBase in existing)
		{
			EntityTourist entity = entityBase as EntityTourist;
			if (entity == null) continue;
			JsonObject data = new JsonObject();
			// Each tourist is stored as its entity id and item counter.
			data.Add("idt", entity.EntityData.id);
			data.Add("ic", entity.ItemCounter);

			jsonArray.Add(data);
		}

		jsonObject.Add("tourists", jsonArray);
	}

	List<KeyValuePair<int, int>> serializedTourists = new List<KeyValuePair<int, int>>();
	public void Deserialize(JsonObject _data)
	{
		serializedTourists.Clear();
		var arr = JSONHelper.Get<JsonArray>(_data, "tourists", null);
		if (arr != null)
		{
			// Reads back to front, so serializedTourists holds entries in reverse of their saved
			// order; counters of zero or less are dropped.
			for (int i = arr.Count - 1; i >= 0; i--)
			{
				JsonObject data = (JsonObject)arr[i];
				int kindId = JSONHelper.Get(data, "idt", 0);

				int itemCount = JSONHelper.Get(data, "ic", 0);
				if (itemCount > 0) serializedTourists.Add(new KeyValuePair<int, int>(kindId, itemCount));
			}
		}
	}
}
