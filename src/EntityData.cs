/*
 * Describes a buildable entity and picks which of its shop packs applies to a player; price, build
 * time, reward, limits and parent needs are all read from that pack. GetPackLast walks from the
 * end and takes the last pack whose level the player has reached. GetPack walks from the start,
 * skips packs whose count cap is used up, stops at the first level the player cannot reach and
 * falls back to GetPackLast. CanBuy combines both lookups into a flag set of failure reasons and
 * lets OnCanBuy subscribers veto it with a message.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;

[Serializable]
public class EntityData : DatabaseEntry
{
    [SerializeField] private EntityCategory category;
    public Sprite IconGUI = null;

    public TypeSerialized IndividualBehaviour;

    public int levelCount;

    public GameObject prefab = null;

    /// <summary>
    /// Both lookups depend on array order by level: GetPack breaks at the first pack above the
    /// player's level, and GetPackLast returns the highest-index reachable pack.
    /// </summary>
    public EntityBuildData[] shopPacks = { new EntityBuildData() };

    public EntityCategory Category {
        get => category;
        set
        {
            // Returning early on an equal value keeps SettingsFree and SetChanged from running
            // when nothing changed.
            if (category == value) return;
            SettingsFree();
            category = value;
            SetChanged();
        }
    }

    public Type GetBehaviour()
    {
        var categorySettings = EntityDatabase.instance.categorySettings.Find(_c => _c.category == category);

        // A per-entity behaviour wins over the category's CustomBehaviour, which in turn wins over
        // the database default.
        if (IndividualBehaviour != null) return IndividualBehaviour;

        return categorySettings.CustomBehaviour == null ? EntityDatabase.instance.DefaultBehaviour: categorySettings.CustomBehaviour;
    }

    public int GetMaximum(Player _player = null)
    {
        EntityBuildData pack = GetPackLast(_player);
        // Uses the last reachable pack rather than the current one; with no reachable pack the
        // maximum is 0.
        return pack != null ? pack.maxSelfCount : 0;
    }
    public int GetMinLevel()
    {
        // -1 marks "none found yet", so an empty shopPacks array returns -1.
        int minLevel = -1;
        foreach (var pack in shopPacks)
        {
            if (minLevel > pack.level || minLevel < 0) minLevel = pack.level;
        }
        return minLevel;
    }
    public Item GetPrice(Player _player = null)
    {
        EntityBuildData pack = GetPack(_player);
        return pack != null ? new Item(pack.itemType, pack.price) : new Item(ItemDatabase.instance.basicCurrency, 0);
    }
    public Item GetSellPrice(Player _player = null)
    {
        if (_player == null) _player = Player.Current;
        // Passing the owned count minus one selects the pack that applied when the last copy was
        // bought. For example, if pack 0 has cap 1 and one copy is owned, count 0 keeps pack 0
        // instead of skipping it.
        EntityBuildData pack = GetPack(_player.level, _player.Entities.GetEntities(this).Count - 1, _player.Population.Value);
        return pack != null ? new Item(pack.itemType, pack.price) : new Item(ItemDatabase.instance.basicCurrency, 0);
    }
    public int GetBuildTime(Player _player = null)
    {
        EntityBuildData pack = GetPack(_player);
        return pack != null ? pack.time : 0;
    }
    public int GetBuildReward(Player _player = null)
    {
        EntityBuildData pack = GetPack(_player);
        return pack != null ? pack.expOnBuild : 0;
    }
    public EntityData GetParent(Player _player = null)
    {
        EntityBuildData pack = GetPack(_player);
        return pack != null ? pack.Parent : null;
    }
    public int GetParentsRequired(Player _player = null)
    {
        EntityBuildData pack = GetPack(_player);
        return pack != null ? pack.minParentCount : 0;
    }

    public delegate void CanBuyDelegate(EntityData _entity, ref bool _canBuy, ref string _message);

    public static event CanBuyDelegate OnCanBuy;

    [Flags]
    public enum CanBuyResult: byte
    {
        /// <summary>
        /// Failures are bit flags, so several can be set at once; Success is 0 and means no bit is
        /// set.
        /// </summary>
        Success = 0,
        FailNotBuyable = 1,
        FailInsufficientLevel = 2,
        FailLimitReached = 4,
        FailNeedParent = 8,
        FailPoplulationLimit = 16,
        FailCustom = 32
    }

    public struct CanBuyInfo
    {
        public CanBuyResult Type;
        public string Message;

        public CanBuyInfo(CanBuyResult _type, string _msg)
        {
            Type = _type;
            Message = _msg;
        }

        public CanBuyInfo(CanBuyResult _type)
        {
            Type = _type;
            // For a combined flags value, ToString yields the names joined by commas, such as
            // "FailLimitReached, FailNeedParent".
            Message = _type.ToString();
        }

        public static implicit operator CanBuyInfo(CanBuyResult _result)
        {
            return new CanBuyInfo(_result);
        }

        public static implicit operator CanBuyResult(CanBuyInfo _result)
        {
            return _result.Type;
        }
    }
    public CanBuyInfo CanBuy(Player _player = null)
    {
        // With no packs, nothing else is checked.
        if (shopPacks.Length == 0) return CanBuyResult.FailNotBuyable;
        if (_player == null) _player = Player.Current;
        CanBuyResult result = CanBuyResult.Success;
        EntityBuildData pack = GetPackLast(ref result, _player);
        // A null pack means GetPackLast has already added FailInsufficientLevel to result.
        if (pack == null) return result;
        EntityBuildData currentPack = GetPack(_player);

        // The population check uses the current pack from GetPack, while the count cap below uses
        // the last reachable pack.
        if (currentPack != null && _player.Population.Value < currentPack.PopulationRequired) result |= CanBuyResult.FailPoplulationLimit;

        // A cap of 0 or less is not enforced here.
        if (pack.maxSelfCount > 0 && _player.Entities.GetEntities(this).Count >= pack.maxSelfCount)
            result |= CanBuyResult.FailLimitReached;

        if (OnCanBuy != null)
        {
            bool canBuy = true;
            // If a handler leaves the message unchanged, the veto message is the flag's name.
            string message = CanBuyResult.FailCustom.ToString();
            // If canBuy ends false, the result carries the handler's message and the parent check below
            // is skipped.
            OnCanBuy(this, ref canBuy, ref message);
            if(!canBuy) return new CanBuyInfo(result | CanBuyResult.FailCustom, message);
        }

        // When the last reachable pack has no parent, the parent requirement is not checked at
        // all.
        if (pack.Parent == null) return result;

        // The parent test counts owned entities of the current pack's Parent against its
        // minParentCount; a null current pack always adds FailNeedParent.
        return currentPack != null && _player.Entities.GetEntities(currentPack.Parent).Count >= currentPack.minParentCount ? result : result | CanBuyResult.FailNeedParent;
    }

    [CanBeNull]
    public EntityBuildData GetPackLast(Player _player = null)
    {
        if (_player == null) _player = Player.Current;
        return GetPackLast(_player.level, _player.Population.Value);
    }

    [CanBeNull]
    public EntityBuildData GetPackLast(int _level, int _population)
    {
        CanBuyResult ignored = CanBuyResult.Success;
        return GetPackLast(ref ignored, _level, _population);
    }

    [CanBeNull]
    public EntityBuildData GetPackLast(ref CanBuyResult _result, Player _player = null)
    {
        if(_player == null) _player = Player.Current;
        return GetPackLast(ref _result, _player.level, _player.Population.Value);
    }

    [CanBeNull]
    public EntityBuildData GetPackLast(ref CanBuyResult _result, int _level, int _population)
    {
        EntityBuildData pack = null;
        // With pack levels 1, 5 and 10 and a player at level 7, the walk skips index 2 and returns
        // the level-5 pack; _population is not read.
        for (int i = shopPacks.Length - 1; i >= 0; --i)
        {
            pack = shopPacks[i];
            if (_level >= pack.level) return pack;
            
        }

        // Case: EntityData has not available pack
        _result |= CanBuyResult.FailInsufficientLevel;
        return null;
    }

    
    [CanBeNull]
    public EntityBuildData GetPack(Player _player = null)
    {
        if (_player == null) _player = Player.Current;
        return GetPack(_player.level, _player.Entities.GetEntities(this).Count, _player.Population.Value);
    }
    
    [CanBeNull]
    public EntityBuildData GetPack(int _level, int _count, int _population)
    {
        // Example: levels [1,1,3], caps [2,4,-1], PopulationRequired 0, player level 2, count 2,
        // population 5. Index 0 is skipped because its cap is reached, and index 1 is returned.
        for (int i = 0; i < shopPacks.Length; ++i)
        {
            EntityBuildData pack = shopPacks[i];
            if (_level < pack.level) break;

            // A negative cap means no limit, so such a pack is never skipped here.
            if (_count >= pack.maxSelfCount && pack.maxSelfCount >= 0) continue;

            // A pack is returned only when population is strictly greater than its
            // PopulationRequired; otherwise the walk moves on to the next pack.
            if (pack.PopulationRequired < _population) return pack;
        }

        // This is reached when every reachable pack was skipped or the loop hit a higher level.
        return GetPackLast(_level, _population);
    }

    public void SetChangedCategory()
    {
        // Marks every entry that shares this entity's category as changed, including this one.
        foreach (var e in EntityDatabase.instance.GetByCategory(Category))
        {
            e.SetChanged();
        }
    }

    public override List<ScriptableObject> ComponentList()
    {
        return EntityConnections.CategoryComponentList(Category);
    }

    public override DatabaseEntry Duplicate(int _id)
    {
        DatabaseEntry result = base.Duplicate(_id);
        ((EntityData)result).Category = Category;
        return result;
    }

    public override string GetCategoryKey()
    {
        return Category.ToString();
    }

    /// <summary>
    /// GetCategoryID and SetCategory cast the enum to and from a byte, so category values must fit
    /// in a byte.
    /// </summary>
    public override byte GetCategoryID()
    {
        return (byte) Category;
    }

    public override void SetCategory(byte _categoryID)
    {
        Category = (EntityCategory) _categoryID;
    }
}
