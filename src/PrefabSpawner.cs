using UnityEngine;
using Sirenix.OdinInspector;


/// <summary>
/// Spawns a prefab in awake as a child of this object at the local Position
/// and spawns only 1 instance of the prefab
/// </summary>
public class PrefabSpawner : MonoBehaviour
{
	public GameObject Prefab;
	public Vector3 Position = Vector3.zero;
	public bool KeepPrefabRotation = true;

	GameObject instance;

	/// <summary>
	/// Runs once per component; instance guards against a second spawn.
	/// </summary>
	void Awake()
	{
		if (instance != null) return;

		var goInstance = Instantiate(Prefab);
		var t = goInstance.transform;
		// worldPositionStays is true, but position and scale are then overwritten in local space.
		t.SetParent(transform, true);
		t.localPosition = Position;
		// Scale is forced to one regardless of the prefab's own scale.
		t.localScale = Vector3.one;
		if (!KeepPrefabRotation) 
		{
			t.localRotation = Quaternion.identity;
		}
		
		// Activates the copy even if the prefab asset is saved inactive.
		goInstance.gameObject.SetActive(true);
		instance = goInstance;
	}
}
