using UnityEngine;

/// <summary>
/// The billboard of the city on the map (the "Billboard" entity): it bears the city's name.
/// </summary>
public class CityBillboard : MonoBehaviour
{
	public static CityBillboard Instance;

	[SerializeField] private string cityName;

	public string CityName => cityName;

	void Awake()
	{
		Instance = this;
	}
}
