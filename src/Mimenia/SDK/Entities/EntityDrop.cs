/*
 * A product awaiting claim, built from a recipe, a finished job, another drop with a new count, or
 * saved JSON.
 */
#region

using Mimenia.SDK.Items;

#endregion

namespace Mimenia.SDK.Entities
{
   public sealed class EntityDrop : EntityProduction
   {
      public EntityDrop(ItemCraftData _drop) : base(_drop) { }
      public EntityDrop(EntityProduction _drop) : base(_drop) { }

      public EntityDrop(EntityDrop _drop, int _count) : base(_drop)
      {
         Count = _count;
      }

      public EntityDrop(JsonObject _data)
      {
         Deserialize(_data);
      }
   }
}
