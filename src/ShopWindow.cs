using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Road;
using UnityEngine;

/// <summary>
/// The shop, opened on one category: a cell per building of it and of its sub-categories with the building's
/// price; a tap on a cell buys the building, which is then placed on the map (the road builder's starts the road). The main interface's shop button opens it
/// on its categories (ShopCategory), which the tile's next and previous buttons go through.
/// </summary>
public class ShopWindow : WindowBase
{
	public static ShopWindow instance;

	[SerializeField]
	private GUIList list;

	[SerializeField]
	private Sprite[] priceSprites = new Sprite[2];

	[SerializeField]
	private ShopCategory[] categories = new ShopCategory[0];

	[SerializeField]
	private ShopSubCategoryItem categoryItem;

	private int categoryIndex;

	public EntityCategory Category { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		instance = this;
		if (ShopButton.Instance != null)
			ShopButton.Instance.Button.onClick.AddListener(() => ShowCategory(categoryIndex));
	}

	/// <summary>
	/// Opens the shop on its category at _index, counted round.
	/// </summary>
	private void ShowCategory(int _index)
	{
		categoryIndex = (_index % categories.Length + categories.Length) % categories.Length;
		ShopCategory shown = categories[categoryIndex];
		categoryItem.Init(shown.icon, () => ShowCategory(categoryIndex + 1), () => ShowCategory(categoryIndex - 1));
		var entries = new List<DatabaseEntry>();
		foreach (EntityCategory category in shown.Category)
			entries.AddRange(EntityDatabase.instance.GetByCategory(category));
		foreach (ShopSubCategory sub in shown.SubCategories)
			foreach (int id in sub.entetys)
				entries.Add(EntityDatabase.instance[id]);
		Fill(entries);
		Open();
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
		instance.Fill(EntityDatabase.instance.GetByCategory(_category));
	}

	private void Fill(List<DatabaseEntry> _entries)
	{
		list.Clear();
		for (int i = 0; i < _entries.Count; i++)
		{
			((ShopItemPrefab)list.getElement(i)).Init((EntityData)_entries[i], Buy);
		}
	}

	/// <summary>
	/// Buys the building when the player may (else says why): the shop closes and the building's site
	/// is placed on the map where the screen's centre looks.
	/// </summary>
	private void Buy(EntityData _entity)
	{
		EntityData.CanBuyInfo canBuy = _entity.CanBuy();
		if (canBuy.Type != EntityData.CanBuyResult.Success)
		{
			SoaringText.instance.Init((canBuy.Type & EntityData.CanBuyResult.FailInsufficientLevel) != 0
				? Language.Get("Level_needed").Replace("{0}", _entity.GetMinLevel().ToString())
				: Language.Get(canBuy.Message));
			return;
		}
		Close();
		// The road builder lays no building: the next tap on open ground starts the road there.
		if (_entity.GetBehaviour() == typeof(EntityRoadBuilder))
		{
			TheRoad.Instance.AddOnTap = true;
			return;
		}
		EntityBuilder.Place(_entity, GameCamera.instance.ScreenPointToNavCoord(new Vector2(Screen.width, Screen.height) * 0.5f));
	}

	public static Sprite GetPriceSprite(SpritesEnum _sprite)
	{
		return instance.priceSprites[(int)_sprite];
	}
}
