using UnityEngine;

/// <summary>
/// The festival place on the map, where the festival quests point the camera.
/// </summary>
public class Festival : MonoBehaviour
{
	public static Festival Instance;

	private void Awake()
	{
		Instance = this;
	}
}
