using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A cell of the shop: the building's icon and its price ("have/need"); a tap on it buys the building.
/// </summary>
public class ShopItemPrefab : ItemPrefab
{
	[SerializeField] private Button button;
	[SerializeField] private Image entityImage;

	private EntityData entity;
	private Action<EntityData> onBuy;

	private void Awake()
	{
		button.onClick.AddListener(() => onBuy(entity));
	}

	public void Init(EntityData _entity, Action<EntityData> _onBuy)
	{
		Init(_entity.GetPrice());
		entityImage.sprite = _entity.icon;
		entity = _entity;
		onBuy = _onBuy;
	}
}
