/*
 * Holds the player's item counts in a dictionary keyed by id, where GetStack creates entries
 * lazily. Additions are checked against Size, counting only items that have weight. Every add or
 * remove goes through Change. Change raises the count events at once, then handles the display
 * effect: it fires it, skips it for Quiet, or queues it in the innermost open delay scope so it
 * can be replayed later with EffectDelayExecute. Serialize and Deserialize write and read the
 * sizes and counts as JSON.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.Plugins;
using UnityEngine;

namespace Mimenia.SDK.Items
{
    /// <summary>
    /// _count is the signed change: a gain is positive and a removal negative.
    /// </summary>
    public delegate void PlayerItemsHandler(int _id, int _count, StatisticTag _tag);

    /// <summary>
    /// The player's items: counts by item id and the storage that holds the goods. Weightless items
    /// (currencies, experience) take no room. Every change raises the update events with the change
    /// in count, and an effect (what the GUI shows) that may be held back and played later.
    /// </summary>
    public partial class PlayerItems : PlayerStored
    {
        public const string NameShort = "it";
        public const string NameFull = "Items";

        /// <summary>
        /// Entries are never removed and stay at 0 when emptied, so "key present" means "held at
        /// some time". Change uses this for IsFirstTime. Reading Coins, Gems or Experience also
        /// creates an entry, so a first gain after such a read is not reported as first.
        /// </summary>
        private readonly Dictionary<int, Item> storage = new Dictionary<int, Item>();

        /// <summary>
        /// One collector per open EffectDelayBegin. Play always adds to the top one, so scopes
        /// nest.
        /// </summary>
        private readonly Stack<EffectStack> delayed = new Stack<EffectStack>();

        /// <summary>
        /// Set while PlayerExperience.check runs, so any experience added during that call does not
        /// start a second check.
        /// </summary>
        private bool levelChecking;

        /// <summary>
        /// Capacity in weight units. Deserialize sets it to storageSize or the saved value, and
        /// TryUpgrade raises it by storageStep.
        /// </summary>
        public int Size { get; private set; }

        public event PlayerItemsHandler ItemsUpdatedEvent;

        public static event Action<Player, int, int, StatisticTag> ItemsUpdatedEventGlobal;

        /// <summary>
        /// Raised when the effect of a change plays: player, id, change, object it comes from, display, first item of its kind.
        /// </summary>
        public static event Action<Player, int, int, GameObject, DisplayType, bool> ItemUpdatedEventEndGlobal;

        public class ItemUpdate
        {
            public int ID;
            public int Count;
            public GameObject Object;
            public DisplayType Type;
            public bool IsFirstTime;
        }

        public class EffectStack
        {
            public readonly List<ItemUpdate> Stack = new List<ItemUpdate>();
        }

        public Item Coins => GetStack(ItemDatabase.instance.basicCurrencyId);
        public Item Gems => GetStack(ItemDatabase.instance.bankCurrencyId);
        public Item Experience => GetStack(ItemDatabase.instance.expId);

        public int NextSize => Size + ItemDatabase.instance.storageStep;

        private Item GetStack(int _id)
        {
            Item item;
            if (!storage.TryGetValue(_id, out item))
                storage.Add(_id, item = new Item(ItemDatabase.instance[_id], 0));
            return item;
        }

        public int ItemCount(int _id)
        {
            Item item;
            // Unlike GetStack, this lookup never adds an entry.
            return storage.TryGetValue(_id, out item) ? (int)item.Count : 0;
        }

        /// <summary>
        /// One piece of the item with that name (CanRemoveItem of it: the player holds one), or null when no item has it.
        /// </summary>
        public Item GetItem(string _name)
        {
            DatabaseEntry data = ItemDatabase.instance.entries.Find(e => e.name == _name);
            return data != null ? new Item(data.id, 1) : null;
        }

        /// <summary>
        /// Goods held, the weightless items left out.
        /// </summary>
        public int StorageItemsCount()
        {
            int count = 0;
            foreach (Item item in storage.Values)
                if (!item.IsWeightless)
                    count += item.Count;
            return count;
        }

        private int Weight(int _id, int _count)
        {
            ItemData data = ItemDatabase.instance[_id];
            // An id with no database entry weighs 0, so adding it is never blocked by capacity.
            return data == null || data.Weightless ? 0 : _count;
        }

        private bool Fits(int _weight, ProcessMethod _method)
        {
            // Weightless items, and counts of zero or less, always fit.
            if (_weight <= 0) return true;
            switch (_method)
            {
                case ProcessMethod.Reject:
                    // Everything must fit: with Size 10 and 8 held, adding 3 gives 11, which is
                    // more than 10, so it is rejected.
                    return StorageItemsCount() + _weight <= Size;
                case ProcessMethod.SkipNotAllow:
                    // Allowed while any room is left: with 8 of 10 held, adding 5 passes and
                    // AddItem trims it to 2. With 10 of 10 held, it fails.
                    return StorageItemsCount() < Size;
                default:
                    // Quiet, Instant and any method other than these two skip the capacity check
                    // entirely.
                    return true;
            }
        }

        public bool CanAddItem(int _id, int _count, ProcessMethod _method = ProcessMethod.Reject)
        {
            return Fits(Weight(_id, _count), _method);
        }

        public bool CanAddItems(IEnumerable<Item> _items, ProcessMethod _method = ProcessMethod.Reject)
        {
            int weight = 0;
            foreach (Item item in _items)
                weight += Weight(item.id, item.Count);
            return Fits(weight, _method);
        }

        public bool CanRemoveItem(int _id, int _count)
        {
            // A count of zero or less is always removable.
            return ItemCount(_id) >= _count;
        }

        public bool CanRemoveItem(Item _item)
        {
            return CanRemoveItem(_item.id, _item.Count);
        }

        public bool AddItem(int _id, int _count, GameObject _object = null, StatisticTag _tag = StatisticTag.UNDEFINED,
            ProcessMethod _method = ProcessMethod.Reject, DisplayType _type = DisplayType.Normal)
        {
            if (!CanAddItem(_id, _count, _method)) return false;
            // SkipNotAllow keeps what fits and drops the rest.
            if (_method == ProcessMethod.SkipNotAllow && Weight(_id, _count) > 0)
                _count = Math.Min(_count, Size - StorageItemsCount());

            Change(_id, _count, _object, _tag, _method, _type);

            // Only experience gained by the current player starts a level check. The level is
            // compared before and after, so LevelUpEvent fires once per check however many levels
            // were gained.
            if (_id == ItemDatabase.instance.expId && !levelChecking && ReferenceEquals(Player, Player.Current))
            {
                int level = Player.level;
                levelChecking = true;
                PlayerExperience.check();
                levelChecking = false;
                if (Player.level != level && PlayerExperience.LevelUpEvent != null)
                    PlayerExperience.LevelUpEvent();
            }
            return true;
        }

        public bool AddItem(Item _item, GameObject _object = null, StatisticTag _tag = StatisticTag.UNDEFINED,
            ProcessMethod _method = ProcessMethod.Reject, DisplayType _type = DisplayType.Normal)
        {
            return AddItem(_item.id, _item.Count, _object, _tag, _method, _type);
        }

        /// <summary>
        /// With Reject, nothing is added unless all of them fit.
        /// </summary>
        public bool AddItems(IEnumerable<Item> _items, GameObject _object = null, StatisticTag tag = StatisticTag.UNDEFINED,
            ProcessMethod _method = ProcessMethod.Reject, DisplayType _type = DisplayType.Normal)
        {
            // Only Reject checks the whole batch up front. With other methods, items are added one
            // by one, so earlier items stay added even when a later one fails. With SkipNotAllow,
            // each item is trimmed to the room its predecessors left.
            if (_method == ProcessMethod.Reject && !CanAddItems(_items, _method)) return false;
            bool all = true;
            foreach (Item item in _items)
                all &= AddItem(item.id, item.Count, _object, tag, _method, _type);
            return all;
        }

        public bool RemoveItem(int _id, int _count, GameObject _object = null, StatisticTag _tag = StatisticTag.UNDEFINED)
        {
            if (!CanRemoveItem(_id, _count)) return false;
            // A removal is always displayed as a Normal effect through the delay path. The negated
            // count reaches the events as, for example, -5.
            Change(_id, -_count, _object, _tag, ProcessMethod.Reject, DisplayType.Normal);
            return true;
        }

        public bool RemoveItem(Item _item, int _count, GameObject _object = null, StatisticTag _tag = StatisticTag.UNDEFINED)
        {
            return RemoveItem(_item.id, _count, _object, _tag);
        }

        public bool RemoveItem(Item _item, GameObject _object = null, StatisticTag _tag = StatisticTag.UNDEFINED)
        {
            return RemoveItem(_item.id, _item.Count, _object, _tag);
        }

        /// <summary>
        /// The part of each item that the player lacks.
        /// </summary>
        public Item[] NotEnought(List<Item> _items)
        {
            var result = new List<Item>();
            foreach (Item item in _items)
            {
                // Needing 5 and holding 2 gives a lack of 3. Items already held in full are left
                // out.
                int lack = item.Count - ItemCount(item.id);
                if (lack > 0) result.Add(new Item(item.Data, lack));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Adds copies to the list, summing an item into the entry of its kind that is already there.
        /// </summary>
        public static void AddItemsToListWithoutDuplicates(Item _item, List<Item> _list)
        {
            // Matching uses Item's == operator. When a match is found its Count is raised in
            // place, so the entry already in the list changes.
            Item same = _list.Find(i => i == _item);
            if (same != null) same.Count = same.Count + _item.Count;
            else _list.Add(_item.Clone());
        }

        public static void AddItemsToListWithoutDuplicates(IEnumerable<Item> _items, List<Item> _list)
        {
            foreach (Item item in _items)
                AddItemsToListWithoutDuplicates(item, _list);
        }

        /// <summary>
        /// Goods that the next storage extension costs: the base price times the extension's number.
        /// </summary>
        public List<Item> UpgradePrice()
        {
            ItemDatabase db = ItemDatabase.instance;
            // Integer arithmetic: with storageSize 20, storageStep 10 and Size 40, number is (40 -
            // 20) / 10 + 1 = 3, so every base price is tripled.
            int number = (Size - db.storageSize) / db.storageStep + 1;
            var price = new List<Item>();
            foreach (Item item in db.storagePrice)
                price.Add(new Item(item.Data, item.Count * number));
            return price;
        }

        /// <summary>
        /// Pays the extension's price and extends the storage; false when some goods are lacking.
        /// </summary>
        public bool TryUpgrade()
        {
            List<Item> price = UpgradePrice();
            // Every price item is checked before anything is removed, so a lacking item leaves the
            // storage untouched.
            foreach (Item item in price)
                if (!CanRemoveItem(item))
                    return false;
            foreach (Item item in price)
                RemoveItem(item, null, StatisticTag.STORAGE);
            // NextSize is read after the goods are paid, from the Size still in force.
            Size = NextSize;
            return true;
        }

        public void EffectDelayBegin()
        {
            // Each Begin should be paired with an End. The effects collected in between are
            // returned by End and are not played until passed to EffectDelayExecute.
            delayed.Push(new EffectStack());
        }

        public EffectStack EffectDelayEnd()
        {
            // Ending with no open scope gives an empty stack instead of throwing.
            return delayed.Count > 0 ? delayed.Pop() : new EffectStack();
        }

        public void EffectDelayExecute(EffectStack _stack)
        {
            // Play is used again here, so if another delay scope is still open, the replayed
            // effects move into it instead of firing.
            foreach (ItemUpdate update in _stack.Stack)
                Play(update);
        }

        private void Play(ItemUpdate _update)
        {
            if (delayed.Count > 0)
                delayed.Peek().Stack.Add(_update);
            else if (ItemUpdatedEventEndGlobal != null)
                ItemUpdatedEventEndGlobal(Player, _update.ID, _update.Count, _update.Object, _update.Type, _update.IsFirstTime);
        }

        private void Change(int _id, int _count, GameObject _object, StatisticTag _tag, ProcessMethod _method, DisplayType _type)
        {
            // This must be read before GetStack, which adds the key.
            bool first = !storage.ContainsKey(_id);
            Item item = GetStack(_id);
            item.Count = item.Count + _count;

            // The count events fire for every method, Quiet included, before the effect is
            // handled.
            if (ItemsUpdatedEvent != null) ItemsUpdatedEvent(_id, _count, _tag);
            if (ItemsUpdatedEventGlobal != null) ItemsUpdatedEventGlobal(Player, _id, _count, _tag);

            if (_method == ProcessMethod.Quiet) return;
            var update = new ItemUpdate { ID = _id, Count = _count, Object = _object, Type = _type, IsFirstTime = first };
            // Instant fires the end event directly, even inside an open delay scope.
            if (_method == ProcessMethod.Instant && ItemUpdatedEventEndGlobal != null)
                ItemUpdatedEventEndGlobal(Player, _id, _count, _object, _type, first);
            else
                Play(update);
        }

        public override JsonObject Serialize()
        {
            var counts = new JsonObject();
            // An item had once is kept at 0, so that its next gain is not its first.
            foreach (var pair in storage)
                counts.Add(pair.Key.ToString(), (int)pair.Value.Count);
            // The JSON shape is "size" holding Size and "items" mapping each id, as a string, to
            // its count.
            return new JsonObject { { "size", Size }, { "items", counts } };
        }

        public override void Deserialize(JsonObject _data)
        {
            // Resets before reading, so a null object or a missing "items" leaves an empty storage
            // at the default or saved size. Keys are read with int.Parse, which throws on a
            // non-numeric key.
            storage.Clear();
            Size = ItemDatabase.instance.storageSize;
            if (_data == null) return;
            Size = _data.Get("size", Size);
            var counts = _data.Get<JsonObject>("items", null);
            if (counts == null) return;
            foreach (var pair in counts)
                GetStack(int.Parse(pair.Key)).Count = counts.Get(pair.Key, 0);
        }
    }
}
