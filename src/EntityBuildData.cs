/*
 * Holds one purchase tier of an entity: the level it unlocks at, a per-tier count cap, a price in
 * a currency item, build time, build experience and a parent requirement. If no currency item is
 * set, the first currency entry in the item database is stored on first read and kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Items;

[Serializable]
public class EntityBuildData
{

    public int level = 1;
    public int maxSelfCount = -1;
    [SerializeField, DatabaseEntryFilter("currency")] private ItemData _itemType;
    public List<Item> FinalizePrice;
    public int price;
    public int expOnBuild;
    public int time;
    public EntityData Parent;
    public int minParentCount;
    public int PopulationRequired;

    public ItemData itemType
    {
        get
        {
            if (_itemType == null)
            {
                List<DatabaseEntry> currencies = ItemDatabase.instance.GetByCategory((byte) ItemCategory.Currency);
                if (currencies.Count > 0) _itemType = (ItemData) currencies[0];
            }

            return _itemType;
        }
        set { _itemType = value; }
    }

    public Item Item => new Item(itemType, price);

    public EntityBuildData Clone()
    {
        // MemberwiseClone makes a shallow copy, so the clone shares the FinalizePrice list and
        // Parent reference with this pack.
        return (EntityBuildData)MemberwiseClone();
    }
}
