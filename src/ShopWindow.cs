using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using UnityEngine;

/// <summary>
/// The shop, opened on one category: a cell per building of it with the building's price.
/// </summary>
public class ShopWindow : WindowBase
{
	public static ShopWindow instance;

	[SerializeField]
	private GUIList list;

	[SerializeField]
	private Sprite[] priceSprites = new Sprite[2];

	public EntityCategory Category { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		instance = this;
	}

	public static void Show(EntityCategory _category)
	{
		instance.changeCategory(_category);
		instance.Open();
	}

	/// <summary>
	/// Opens the shop on the entity's category.
	/// </summary>
	public static void Show(EntityData _entity)
	{
		Show(_entity.Category);
	}

	public void changeCategory(EntityData _entity)
	{
		changeCategory(_entity.Category);
	}

	private void changeCategory(EntityCategory _category)
	{
		instance.Category = _category;
		List<DatabaseEntry> entries = EntityDatabase.instance.GetByCategory(_category);
		instance.list.Clear();
		for (int i = 0; i < entries.Count; i++)
		{
			((ItemPrefab)instance.list.getElement(i)).Init(((EntityData)entries[i]).GetPrice());
		}
	}

	public static Sprite GetPriceSprite(SpritesEnum _sprite)
	{
		return instance.priceSprites[(int)_sprite];
	}
}
