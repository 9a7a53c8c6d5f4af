// Stand-in for Path-o-logical Games' PoolManager (PoolManager, SpawnPool, PrefabPool; global namespace as src uses them): named
// pools of reusable instances. Spawning reuses a despawned instance of the prefab or makes a new one and sends it
// "OnSpawned(pool)"; despawning sends "OnDespawned", moves it under the given parent and deactivates it.
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager
{
	public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
}

public class SpawnPoolsDict
{
	readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

	public bool TryGetValue(string poolName, out SpawnPool spawnPool)
	{
		if (pools.TryGetValue(poolName, out spawnPool) && spawnPool != null) return true;
		pools.Remove(poolName);
		spawnPool = null;
		return false;
	}

	public SpawnPool Create(string poolName)
	{
		SpawnPool pool = new GameObject(poolName + "Pool").AddComponent<SpawnPool>();
		pool.poolName = poolName;
		pools[poolName] = pool;
		return pool;
	}
}

public class SpawnPool : MonoBehaviour
{
	public string poolName = "";
	public bool dontReparent;
	public Dictionary<string, PrefabPool> prefabPools = new Dictionary<string, PrefabPool>();

	public void CreatePrefabPool(PrefabPool prefabPool)
	{
		prefabPool.spawnPool = this;
		prefabPools[prefabPool.prefab.name] = prefabPool;
		prefabPool.PreloadInstances();
	}

	public void Despawn(Transform instance, Transform parent)
	{
		foreach (PrefabPool prefabPool in prefabPools.Values)
		{
			if (!prefabPool.spawned.Remove(instance)) continue;
			instance.gameObject.BroadcastMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
			instance.SetParent(parent);
			instance.gameObject.SetActive(false);
			prefabPool.despawned.Add(instance);
			return;
		}
		Debug.LogWarning("SpawnPool " + poolName + ": " + instance.name + " was not spawned by this pool; destroying it.");
		Destroy(instance.gameObject);
	}
}

public class PrefabPool
{
	public Transform prefab;
	public int preloadAmount = 1;

	internal SpawnPool spawnPool;
	internal readonly List<Transform> spawned = new List<Transform>();
	internal readonly List<Transform> despawned = new List<Transform>();

	public PrefabPool(Transform prefab) { this.prefab = prefab; }

	internal void PreloadInstances()
	{
		while (spawned.Count + despawned.Count < preloadAmount)
		{
			Transform instance = NewInstance(Vector3.zero, Quaternion.identity);
			instance.gameObject.SetActive(false);
			despawned.Add(instance);
		}
	}

	Transform NewInstance(Vector3 pos, Quaternion rot)
	{
		Transform instance = Object.Instantiate(prefab, pos, rot);
		instance.name = prefab.name + (spawned.Count + despawned.Count + 1).ToString("#000");
		if (!spawnPool.dontReparent) instance.SetParent(spawnPool.transform);
		return instance;
	}

	public Transform SpawnInstance(Vector3 pos, Quaternion rot)
	{
		Transform instance;
		if (despawned.Count > 0)
		{
			instance = despawned[0];
			despawned.RemoveAt(0);
			instance.position = pos;
			instance.rotation = rot;
			if (!spawnPool.dontReparent) instance.SetParent(spawnPool.transform);
		}
		else instance = NewInstance(pos, rot);

		spawned.Add(instance);
		instance.gameObject.SetActive(true);
		instance.gameObject.BroadcastMessage("OnSpawned", spawnPool, SendMessageOptions.DontRequireReceiver);
		return instance;
	}
}
