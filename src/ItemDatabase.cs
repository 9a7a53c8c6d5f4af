using System.Collections.Generic;
using Mimenia.SDK.Items;

/// <summary>
/// All item kinds; names the currencies, the experience and the storage's size steps.
/// </summary>
public class ItemDatabase : Database
{
    public static ItemDatabase instance => DataManager.items;

    [Id(typeof(ItemDatabase))] public int basicCurrencyId;
    [Id(typeof(ItemDatabase))] public int bankCurrencyId;
    [Id(typeof(ItemDatabase))] public int expId;

    /// <summary>
    /// Storage size of a new player, the size each extension adds, and the goods an extension
    /// costs (multiplied by the number of the extension).
    /// </summary>
    public int storageSize = 50;
    public int storageStep = 25;
    public List<Item> storagePrice = new List<Item>();

    public new ItemData this[int id] => base[id] as ItemData;

    public ItemData basicCurrency => this[basicCurrencyId];

    public ItemData bankCurrency => this[bankCurrencyId];

    public override string GetCategory(byte _index)
    {
        return ((ItemCategory)_index).ToString();
    }
}
