/*
 * Holds a stack of one item kind: an ItemData reference, which is loaded lazily from ItemDatabase
 * by numeric id, plus a protected Count. Equality and the operators compare only Data, so + and -
 * merge counts of the same kind into the left operand and log an error otherwise. Static helpers
 * scale counts by a fractional boost, either in place or on clones. Two JSON forms are supported:
 * a per-item object with keys n and c, and, for an array, one map from id strings to counts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Items
{
    [System.Serializable]
    public class Item
    {
        [SerializeField, Tooltip("Данные ресурса"), Candlelight.PropertyBackingField("Data")]
        private ItemData data;
        [Tooltip("Количество")]
        public ProtectedValue Count;

        /// <summary>
        /// Id used to resolve Data on demand; -1 means none. The Data setter keeps it in step with
        /// the backing field.
        /// </summary>
        private int dataId = -1;

        public Item()
        {
            Data = null;
            Count = 1;
        }
        public Item(int id) : this(id, 1) { }
        /// <summary>
        /// Only the id is stored here; the database lookup waits until Data is first read.
        /// </summary>
        public Item(int id, int pCount)
        {
            this.dataId = id;
            Count = pCount;
        }
        public Item(Item _item)
        {
            this.Data = _item.Data;
            this.Count = _item.Count;
        }
        public Item(ItemData _data, int _count)
        {
            this.Data = _data;
            this.Count = _count;
        }

        /// <summary>
        /// Reads the same n and c keys that Serialize writes; a missing id gives -1 and a missing
        /// count gives 0.
        /// </summary>
        public Item(JsonObject jData)
        {
            dataId = JSONHelper.Get<int>(jData, "n", -1);
            Count = JSONHelper.Get<int>(jData, "c", 0);
        }

        public static int CoinId => Player.Current.Items.Coins.id;
        public static int GemId => Player.Current.Items.Gems.id;

        public ItemData Data
        {
            // The database is queried only while the backing field is null, so a lookup that
            // yields null is repeated on every later read.
            get => data ?? (data = ItemDatabase.instance[dataId]);
            set
            {
                data = value;
                dataId = (value != null) ? data.id : -1;
            }
        }

        public int id => (Data == null) ? -1 : Data.id;
        public string name => (Data == null) ? "NULL" : Data.name;
        public ItemCategory Category => (Data == null) ? ItemCategory.None : Data.Category;
        public int maxCapacity => Player.Current.Items.Size + 1;
        /// <summary>
        /// Reading Data first fills the backing field, so the field can then be read directly.
        /// </summary>
        public bool IsWeightless => Data != null && data.Weightless;

        /// <summary>
        /// Count takes no part in equality: two stacks of the same kind with different counts are
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null && Data == null) return true;
            var other = obj as Item;
            return other != null && Data == other.Data;
        }

        public static bool operator ==(Item _left, Item _right)
        {
            if (((object)_left == null) || ((object)_right == null))
                return ((object)_left == null) && ((object)_right == null);

            return (_left.Data == _right.Data);
        }

        public static bool operator !=(Item _left, Item _right) => !(_left == _right);

        /// <summary>
        /// Changes and returns the left operand rather than making a new Item; on a kind mismatch
        /// the left item comes back unchanged.
        /// </summary>
        public static Item operator +(Item _left, Item _right)
        {
            if (_left == _right)
            {
                _left.Count = _left.Count + _right.Count;
                return _left;
            }

            Debug.LogError("Can't add " + _right.SaveName + " to " + _left.SaveName);
            return _left;

        }

        public static Item operator -(Item _left, Item _right)
        {
            if (_left == _right)
            {
                _left.Count = _left.Count - _right.Count;
                return _left;
            }

            Debug.LogError("Can't remove " + _right.SaveName + " from " + _left.SaveName);
            return _left;
        }

        /// <summary>
        /// Like the Item overloads, this changes the given item in place and returns it.
        /// </summary>
        public static Item operator +(Item _item, int _value)
        {
            _item.Count = _item.Count + _value;
            return _item;
        }
        public static Item operator -(Item _item, int _value)
        {
            _item.Count = _item.Count - _value;
            return _item;
        }

        public override int GetHashCode() => base.GetHashCode();

        public string SaveName => id.ToString();
        public Item Clone() => new Item(this);

        /// <summary>
        /// The boosted part is truncated toward zero: value 10 with boost 0.25 gives 10 + (int)2.5
        /// = 12. A boost of zero or less leaves the value as it is.
        /// </summary>
        public static int BoostValue(int _value, float _boost) => _boost > 0 ? _value + (int)(_value * _boost) : _value;

        /// <summary>
        /// Cloning happens before the boost check, so with _clone set a copy is returned even when
        /// no boost applies.
        /// </summary>
        public static Item BoostItem(Item _item, float _boost, bool _clone)
        {
            if (_clone) _item = _item.Clone();
            if (_boost <= 0f) return _item;

            _item.Count = BoostValue(_item.Count, _boost);

            return _item;
        }

        public static Item[] BoostItems(Item[] _items, float _boost, bool _clone)
        {
            if (_items == null)
            {
                return null;
            }

            // Without cloning, the given array is boosted in place and returned; with cloning, the
            // copies are made even when the boost is zero or less.
            var arr = (_clone) ? new Item[_items.Length] : _items;
            if (_items.Length == 0 || (_boost <= 0f && !_clone))
            {
                return arr;
            }

            for (int i = 0; i < _items.Length; i++)
            {
                arr[i] = BoostItem(_items[i], _boost, _clone);
            }

            return arr;
        }

        public static List<Item> BoostItems(List<Item> _items, float _boost, bool _clone)
        {
            if (_items == null)
            {
                return null;
            }

            // With cloning, a new list is filled in the same order; otherwise the given list is
            // changed in place. Copies are made even when the boost is zero or less.
            var arr = (_clone) ? new List<Item>() : _items;
            if (_items.Count == 0 || (_boost <= 0f && !_clone))
            {
                return arr;
            }

            for (int i = 0; i < _items.Count; i++)
            {
                if (_clone)
                    arr.Add(BoostItem(_items[i], _boost, _clone));
                else
                    arr[i] = BoostItem(_items[i], _boost, _clone);
            }

            return arr;
        }

        /// <summary>
        /// True only for the count key c.
        /// </summary>
        public static bool IsJsonDataKeyValid(string jData)
        {
            return (jData == "c");
        }

        /// <summary>
        /// id is read through Data, so serializing an item built from an id triggers the database
        /// lookup.
        /// </summary>
        public virtual JsonObject Serialize()
        {
            var jData = new JsonObject();
            {
                jData.Add("n", id);
                jData.Add("c", (int)Count);
            }
            return jData;
        }

        /// <summary>
        /// Builds one object keyed by each item's id string, with its count as the value; when
        /// several items share an id, only the first is kept. A null or empty array gives an empty
        /// string.
        /// </summary>
        public static string SerializeToJsonString(Item[] items)
        {
            if (items == null || items.Length == 0)
            {
                return string.Empty;
            }

            JsonObject jData = new JsonObject();
            for (int i = 0; i < items.Length; i++)
            {
                if (!jData.ContainsKey(items[i].SaveName))
                    jData.Add(items[i].SaveName, items[i].Count);
            }

            return (jData.Count > 0) ? jData.ToString() : string.Empty;
        }
    }
}
