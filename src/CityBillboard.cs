using System;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;

/// <summary>
/// The billboard of the city on the map (the "Billboard" entity): it bears the city's name, which the
/// player gives through the hint window that a tap on the billboard opens. The name is kept with the
/// profile (PlayerData "city"); until the player names it, the city bears the default name.
/// </summary>
public class CityBillboard : MonoBehaviour, IEntityView
{
	public static CityBillboard Instance;

	/// <summary> Raised with the new name when the player names the city. </summary>
	public static event Action<string> OnNameChanged;

	private const string Key = "city";

	[SerializeField] private string cityName;

	public string CityName => string.IsNullOrEmpty(PlayerData.Get<string>(Key)) ? cityName : PlayerData.Get<string>(Key);

	/// <summary> The city still bears the default name. </summary>
	public static bool IsDefaultName => Instance == null || Instance.CityName == Instance.cityName;

	void Awake()
	{
		Instance = this;
	}

	public void Init(EntityBase _base, EntityData _data)
	{
		ComponentMapObjectData map = _base.GetData<ComponentMapObjectData>();
		if (map != null)
			map.OnSelectSecond += _isMine => { if (_isMine) GUIManager.Instance.OpenWindow<UIHintInterface>(); };
	}

	/// <summary> The player names the city; an empty name is refused. </summary>
	public void SetName(string _name)
	{
		if (string.IsNullOrEmpty(_name) || _name == CityName)
			return;
		PlayerData.Set(Key, _name);
		OnNameChanged.Execute(_name);
	}
}
