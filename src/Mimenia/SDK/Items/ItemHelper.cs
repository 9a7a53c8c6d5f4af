using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Items
{
    public static class ItemHelper
    {
        /// <summary>
        /// The items for _count units: each count times _count, rounded up; 0.5 coin per action for 5 actions
        /// gives 3 coins. Items that come to nothing are left out.
        /// </summary>
        public static Item[] Convert(ItemFloat[] _items, int _count)
        {
            var result = new List<Item>(_items.Length);
            foreach (ItemFloat item in _items)
            {
                int count = Mathf.CeilToInt(item.Count * _count);
                if (count > 0)
                    result.Add(new Item(item.Data, count));
            }
            return result.ToArray();
        }
    }
}
