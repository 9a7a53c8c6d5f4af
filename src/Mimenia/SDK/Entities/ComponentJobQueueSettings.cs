/*
 * Configures a job queue: its category, collector sprite, slot limits and the recipes it can
 * produce. ComponentJobQueueData bounds its slots by queueSlotsBasic and queueSlotsMax and finds
 * recipes through GetRecipe.
 */
#region

using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

#endregion

namespace Mimenia.SDK.Entities
{
   public class ComponentJobQueueSettings : ComponentSettingsBase
   {
      [SettingCategoryGlobal]
      public EntityJobCategory CraftType;

      [SettingCategoryGlobal]
      [PreviewField(50, ObjectFieldAlignment.Right)]
      public Sprite CustomCollector;

      /// <summary>
      /// Starting slot count, the floor of the clamp, and the base of slot prices.
      /// </summary>
      public byte queueSlotsBasic;
      /// <summary>
      /// Upper slot bound; when 0, the queue keeps only its latest unclaimed drop.
      /// </summary>
      public byte queueSlotsMax;
      public List<ItemCraftData> RecipeList = new List<ItemCraftData>();

      private static bool receipe_open = true;

      /// <summary>
      /// Falls back to the basket icon when no custom sprite is set.
      /// </summary>
      public Sprite CollectorImage => CustomCollector != null ? CustomCollector : Icons.basket.GetSprite();

      public ItemCraftData GetRecipe(int _itemId)
      {
         // Returns the first recipe for the item, or null.
         return RecipeList.Find(t => t.Item.id == _itemId);
      }

      public ItemCraftData GetRecipe(ItemData _item)
      {
         return GetRecipe(_item.id);
      }

      public bool GotRecipe(int _itemId)
      {
         return RecipeList.Find(t => t.Item.id == _itemId) != null;
      }

      public bool GotRecipe(ItemData _item)
      {
         return GotRecipe(_item.id);
      }
   }
}
