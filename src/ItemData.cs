using Mimenia.SDK;
using Mimenia.SDK.Items;

/// <summary>
/// A kind of item: currency, tool, resource or product, with its price, its weight in the
/// storage and the recipe that makes it.
/// </summary>
public class ItemData : DatabaseEntry
{
    public ItemCategory Category;

    /// <summary>
    /// Weightless items (currencies, experience) take no room in the storage.
    /// </summary>
    public bool Weightless;

    public int BasicPrice;

    /// <summary>
    /// Experience given per unit produced.
    /// </summary>
    public float ExpOnUse;

    public int TagMask;

    public ItemCraftData Recipe;

    public override string GetCategoryKey()
    {
        return Category.ToString();
    }

    public override byte GetCategoryID()
    {
        return (byte)Category;
    }

    public override void SetCategory(byte _categoryID)
    {
        Category = (ItemCategory)_categoryID;
    }
}
