/*
 * A timed production job: an item and count from EntityProduction plus an ending time on the
 * Clocks timeline. It counts as done once Clocks.time reaches endingTime, and it saves both that
 * time and its original length.
 */
#region

using Mimenia.SDK.Tools;
using UnityEngine;

#endregion

namespace Mimenia.SDK.Entities
{
   public sealed class EntityJob : EntityProduction
   {
      public long endingTime;

      public EntityJob(long _endingTime)
      {
         this.endingTime = _endingTime;
         // Length is the span from now to the end at creation, so ending 1090 at time 1000 gives
         // 90; shifting endingTime later leaves it unchanged.
         this.Length = (int)(_endingTime - Clocks.time);
      }

      public EntityJob(ItemCraftData _item, long _endingTime) : this(_endingTime)
      {
         this.AsItem = _item.Item.Data;
         this.ID = AsItem.id;
         this.Count = _item.Item.Count;
      }

      public EntityJob(int _id, int _count, long _endingTime) : this(_endingTime)
      {
         this.ID = _id;
         this.Count = _count;
         // AsItem is looked up in ItemDatabase by ID.
         this.AsItem = ItemDatabase.instance[_id];
      }

      public EntityJob(JsonObject _data)
      {
         Deserialize(_data);
      }

      /// <summary>
      /// Общая длина (необходима для втроенных в предмет счетчиков)
      /// </summary>
      public int Length { get; private set; }

      /// <summary>
      /// Время до конца текущей работы
      /// </summary>
      public int Timer => (int)(endingTime - Clocks.time);

      /// <summary>
      /// Проверяет, не истекло ли время работы
      /// </summary>
      public bool CheckJobDone()
      {
         if (IsDone())
         {
            OnJobDone();
            return true;
         }

         return false;
      }

      private bool IsDone()
      {
         return Clocks.time >= this.endingTime;
      }

      private void OnJobDone()
      {
         
      }
      #region SERIALIZABLE

      public override JsonObject Serialize()
      {
         var res = base.Serialize();
         res.Add("t", endingTime);
         res.Add("l", Length);
         return res;
      }

      public override void Deserialize(JsonObject _data)
      {
         base.Deserialize(_data);
         // A missing "t" defaults to now, so the job is done at once; a missing "l" gives -1.
         this.endingTime = _data.Get("t", Clocks.time);
         Length = _data.Get("l", -1);
      }

      #endregion
   }
}
