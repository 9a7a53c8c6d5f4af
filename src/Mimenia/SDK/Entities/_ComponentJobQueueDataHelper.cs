/*
 * Finds another of the player's entities for booster getters or chain starts: one of the same
 * category, of the same kind, or of the same category and product tag mask. The caller is removed
 * from each candidate list. A candidate qualifies only if it has job queue data whose GotJob
 * equals _mustHaveJob.
 */
#region

using System.Collections.Generic;
using JetBrains.Annotations;

#endregion

namespace Mimenia.SDK.Entities
{
   internal static class _ComponentJobQueueDataHelper
   {
      /// <summary>
      ///    Получает строение той же категории, для геттеров бустеров или начала цепного старта
      /// </summary>
      [CanBeNull]
      public static EntityBase GetNextByCategory(this EntityBase _entity, bool _mustHaveJob)
      {
         var res = _entity.Player.Entities.GetEntities(_entity.EntityData.Category);
         res.Remove(_entity);
         return GetNext(res, _mustHaveJob);
      }

      /// <summary>
      ///    Получает строение той же категории, для геттеров бустеров или начала цепного старта продукта с заданым ТэгМаском
      /// </summary>
      [CanBeNull]
      public static EntityBase GetNextByCategory(this EntityBase _entity, bool _mustHaveJob, int productId)
      {
         // Builders skip product matching, and any other builder whose queue state matches is
         // returned.
         if (_entity is EntityBuilder)
         {
            var debugres = _entity.Player.Entities.GetEntities<EntityBuilder>();
            debugres.Remove((EntityBuilder)_entity);
            return GetNext(debugres, _mustHaveJob);
         }

         var item = ItemDatabase.instance[productId];


         // An unknown product ID yields no entity.
         if (item == null)
            return null;

         var tagMask = item.TagMask;


         var res = _entity.Player.Entities.GetEntities(_entity.EntityData.Category, tagMask);
         res.Remove(_entity);
         return GetNext(res, _mustHaveJob, productId);
      }

      /// <summary>
      ///    Получает строение того же типа, для цепного старта
      /// </summary>
      [CanBeNull]
      public static EntityBase GetNextByKind(this EntityBase _entity, bool _mustHaveJob)
      {
         var res = _entity.Player.Entities.GetEntities(_entity.EntityData);
         res.Remove(_entity);
         return GetNext(res, _mustHaveJob);
      }

      [CanBeNull]
      private static EntityBase GetNext(List<EntityBase> _list, bool _mustHaveJob)
      {
         // The first match in list order wins.
         foreach (var entityBase in _list)
         {
            var data = entityBase.GetData<ComponentJobQueueData>();
            if (data != null && data.GotJob() == _mustHaveJob)
               return entityBase;
         }

         return null;
      }

      [CanBeNull]
      private static EntityBase GetNext(List<EntityBuilder> _list, bool _mustHaveJob)
      {
         foreach (var entityBase in _list)
         {
            var data = entityBase.GetData<ComponentJobQueueData>();
            if (data != null && data.GotJob() == _mustHaveJob)
               return entityBase;
         }

         return null;
      }

      [CanBeNull]
      private static EntityBase GetNext(List<EntityBase> _list, bool _mustHaveJob, int productId)
      {
         // SortedDictionary will be sorted by key
         SortedDictionary<int, EntityBase> priority = new SortedDictionary<int, EntityBase>();
         EntityBase result = null;
         foreach (var entityBase in _list)
         {
            var data = entityBase.GetData<ComponentJobQueueData>();
            if (data != null && data.GotJob() == _mustHaveJob)
            {
               // A candidate whose head job makes the wanted product is returned at once.
               if (data.GetCurrentJob().ID == productId)
               {
                  return entityBase;
               }

               // Only the first candidate for each head job ID is kept.
               if (!priority.ContainsKey(data.GetCurrentJob().ID))
                  priority.Add(data.GetCurrentJob().ID, entityBase);
            }
         }

         // Keys ascend, so the first key above productId wins; otherwise the smallest key below it
         // is used. Example: for product 5, heads 3, 7 and 9 pick 7, and heads 2 and 3 pick 2.
         var firstMin = productId;
         foreach (var kvp in priority)
         {
            if (kvp.Key > productId)
               return kvp.Value;
            if (kvp.Key < firstMin)
               firstMin = kvp.Key;
         }

         if (firstMin != productId)
         {
            result = priority[firstMin];
         }

         return result;
      }
   }
}
