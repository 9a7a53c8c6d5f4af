/*
 * Carries an item ID, its ItemData and a count, saved as JSON under "i" and "c". Loading resolves
 * the ItemData from ItemDatabase by ID, and the object converts implicitly to an Item.
 */
#region

using Mimenia.SDK.Items;

#endregion

namespace Mimenia.SDK.Entities
{
   public class EntityProduction : ISerializable<JsonObject>
   {
      public ItemData AsItem;

      public int Count;
      public int ID = -1;

      public EntityProduction() { }

      public EntityProduction(EntityProduction _drop)
      {
         ID = _drop.ID;
         AsItem = _drop.AsItem;
         Count = _drop.Count;
      }

      public EntityProduction(ItemCraftData _data)
      {
         AsItem = _data.Item.Data;
         ID = AsItem.id;
         Count = _data.Item.Count;
      }

      public static implicit operator Item(EntityProduction _prod)
      {
         return new Item(_prod.AsItem, _prod.Count);
      }

      #region SERIALIZABLE

      public virtual JsonObject Serialize()
      {
         var res = new JsonObject();
         res.Add("i", ID);
         // Count is left out when 0 or below, and Deserialize reads a missing "c" as 0.
         if (Count > 0) res.Add("c", Count);
         return res;
      }

      public virtual void Deserialize(JsonObject _data)
      {
         ID = _data.Get("i", -1);
         Count = _data.Get("c", 0);
         AsItem = ItemDatabase.instance[ID];
      }

      #endregion
   }
}
