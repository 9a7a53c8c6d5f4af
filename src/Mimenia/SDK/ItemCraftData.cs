/*
 * Serializable recipe: output item and count, craft time, component items and required level. When
 * useDefault is set, Refresh runs before Unity serializes the object and overwrites these values
 * from the recipe stored on the output item's ItemData.
 */
#region

using System.Collections.Generic;
using Mimenia.SDK.Items;
using UnityEngine;
using Item = Mimenia.SDK.Items.Item;

#endregion

namespace Mimenia.SDK
{
   [System.Serializable]
   public class ItemCraftData : ISerializationCallbackReceiver
   {
      public Item Item = new Item(0, 1);
      public int Time;
      public List<Item> Components = new List<Item>();
      public int Level = 1;

      /// <summary>
      ///   Флаг, указывающий, использовать ли информацию из StaticData. Если имеются локальные отличия, сбросится в false
      /// </summary>
      [SerializeField] private bool useDefault;

      public ItemCraftData() { }

      public ItemCraftData(ItemCraftData _data)
      {
         CopyFrom(_data);
      }

      public ItemCraftData(ItemData _item)
      {
         CopyFrom(_item);
      }

      public bool UseDefault
      {
         get => useDefault;
         set
         {
            // Turning useDefault off copies the defaults once more, so local edits start from
            // them.
            if (useDefault && !value) CopyFrom(this.Item);
            useDefault = value;
         }
      }

      public void CopyFrom(Item _data)
      {
         if (_data != null)
            CopyFrom(_data.Data);
      }

      public void CopyFrom(ItemData _data)
      {
         if (_data != null && _data.Recipe != null)
            CopyFrom(_data.Recipe);
      }

      public void CopyFrom(ItemCraftData _data)
      {
         // Copying from itself is skipped, which covers an item whose stored recipe is this
         // object.
         if (_data == this) return;
         Item = new Item(_data.Item);
         this.Time = _data.Time;
         this.Level = _data.Level;

         // The item and the components are rebuilt as new Item objects, not shared with the
         // source.
         this.Components = new List<Item>(_data.Components.Count);

         foreach (var item in _data.Components)
            this.Components.Add(new Item(item));
      }

      public void Refresh()
      {
         if (UseDefault) CopyFrom(this.Item);
      }

      public void OnBeforeSerialize()
      {
         Refresh();
      }

      public void OnAfterDeserialize() { }
   }
}
