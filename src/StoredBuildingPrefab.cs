using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A cell of the storage: a stored building's icon; a tap on it takes the building out.
/// </summary>
public class StoredBuildingPrefab : GUIItem
{
	[SerializeField] private Button button;
	[SerializeField] private Image image;

	private Action onTap;

	private void Awake()
	{
		button.onClick.AddListener(() => onTap());
	}

	public void Init(EntityData _entity, Action _onTap)
	{
		image.sprite = _entity.icon;
		onTap = _onTap;
	}
}
