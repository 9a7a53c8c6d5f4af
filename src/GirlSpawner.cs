using System;
using System.Collections;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Road;
using Mimenia.SDK.Tools;
using UnityEngine;

public class GirlSpawner : MonoBehaviour
{
	[DatabaseEntryFilter("Customer")]
	public EntityData EntityGirl;
	
	[DatabaseEntryFilter("Customer")]
	public EntityData EntityCat;
	
	public static GirlSpawner Instance;
	
	private bool catRunAway = false;
	
	private Coroutine spawnRoutine;
	
	private long timeToRun = 0;

	protected void Awake()
	{
		Instance = this;
		Player.OnAfterLoaded += OnAfterLoaded;
		// Whether her cat ran away, and when, is kept with the profile.
		PlayerData.SerializationSubscribe<JsonObject>("girl", _player =>
		{
			JsonObject node = new JsonObject();
			Serialize(ref node);
			return node;
		}, (_player, _data) => Deserialize(_data ?? new JsonObject()));
	}

	// Spawns after every load of the active current player, unless the girl quest tutorial is
	// still running.
	private void OnAfterLoaded(Player player, bool isFirstLoad)
	{
		if (!IsTutorial() && Player.Active.IsCurrent())
			DoSpawn();
	}

	/// <summary>
	/// A spawner that is gone (its scene unloaded) answers no more loads, and leaves the "girl" data to the next one.
	/// </summary>
	private void OnDestroy()
	{
		Player.OnAfterLoaded -= OnAfterLoaded;
		PlayerData.SerializationUnsubscribe("girl");
	}

	public bool IsTutorial()
	{
		QuestActionsOrder quest = QuestActionsOrder.Existing.Find(x => x.OwnerQuest.id == "Girl");
		// Tutorial while the "Girl" story quest exists, is incomplete (not given, or given and not past its
		// last act), and the player level has not passed its level.
		return quest != null && !(quest.IsGiven && quest.Active == null) && Player.Current.level <= quest.OwnerQuest.Level;
	}

	private void DoSpawn()
	{
		// One girl to a town: a reload keeps hers (citizens stay through loads).
		if (Player.Current.Entities.GetEntity<EntityGirl>() != null)
			return;
		// A restarted spawn replaces any pending one, so repeated loads never queue two girls.
		if (spawnRoutine != null)
			StopCoroutine(spawnRoutine);
		spawnRoutine = StartCoroutine(Spawn());
	}
	
	private IEnumerator Spawn()
	{
		yield return new WaitForSeconds(1f);
		
		var pointsTotal = Path.Instance.Points.Count + TheRoad.Instance.Points.Count;
		Vector3 point;
		if (pointsTotal > 0)
		{
			// Path points weigh twice as much as road points; 10 path and 20 road points give 10 /
			// (10 + 10) = 0.5.
			var chanceToPath = Path.Instance.Points.Count / (Path.Instance.Points.Count + TheRoad.Instance.Points.Count * 0.5f);
			if (UnityEngine.Random.value < chanceToPath)
				point = Path.Instance.Points.Values.ToArray().GetRandom().PointToWorld3D;
			else
			{
				point = AreaManager.instance.AreasUnlocked.GetRandom().ZoneBorder.GetRandomPoint(true);
				var road = TheRoad.GetNearestRoad(point);
				if (road != null)
				{
					// Only road nodes tagged 2 are candidates; with none, the zone border point
					// stays.
					var node = road.GetPointNodes().FindAll(t => t.Tag == 2).GetRandom();
					point = node != null ? (Vector3) node.position : point;
				}
			}
		}
		else
		{
			point = AreaManager.instance.AreasUnlocked.GetRandom().ZoneBorder.GetRandomPoint(true);
		}
		var mobGirl = EntityBase.Create(EntityGirl, point);
		mobGirl.ViewObjectCreate();
		// A saved run deadline still in the future resumes the chase with that deadline.
		if (!catRunAway && timeToRun > Clocks.time)
		{
			var cat = SpawnCat();
			cat.StartRunTimer();
			cat.TimeToRun = timeToRun;
			cat.StateChange(EntityState.RUN);
			mobGirl.StateChange(EntityState.WAIT);
		}
		else
		{
			// When the "cat" item cannot be removed, the cat is spawned idle beside the girl.
			if (!Player.Current.Items.CanRemoveItem(Player.Current.Items.GetItem("cat")))
			{
				var cat = SpawnCat();
				cat.StateChange(EntityState.BROKEN);
			}
			mobGirl.StateChange(EntityState.BROKEN);
		}
	}
	
	public EntityCat SpawnCat()
	{
		var girl = Player.Current.Entities.GetEntity<EntityGirl>();
		// Needs a girl entity to exist already; the cat appears offset half a unit from her.
		var cat = EntityBase.Create(EntityCat, girl.ViewObjectPosition + new Vector3(0.5f, 0, -0.5f));
		cat.ViewObjectCreate();
		return (EntityCat) cat;
	}

	public void Serialize(ref JsonObject jsonObject)
	{
		var entityGirl = Player.Current.Entities.GetEntity<EntityGirl>();
		if (entityGirl != null)
		{
			// "catrun" records whether the girl is BROKEN; "runtime" is saved only when a cat
			// exists.
			jsonObject.Add("catrun", entityGirl.CurrentEntityState == EntityState.BROKEN);
			var entityCat = Player.Current.Entities.GetEntity<EntityCat>();
			if (entityCat != null)
			{
				jsonObject.Add("runtime", entityCat.TimeToRun);
			}
		}
	}
	
	public void Deserialize(JsonObject _data)
	{
		catRunAway = _data.Get("catrun", false);
		// Missing keys fall back to false and 0, which makes the spawn take the no-chase branch.
		timeToRun = _data.Get("runtime", 0L);
	}
}
