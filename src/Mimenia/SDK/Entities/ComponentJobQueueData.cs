/*
 * Runs a timed production queue for one entity and holds finished goods until the player claims
 * them. Every AddJob overload ends in MakeJob, which makes each new job end a set duration after
 * the previous one, so only the head of the queue is running. UpdateSecond retires finished heads
 * and turns those with an item ID into drops. ClaimDrop and ClaimDropAll move drops into the
 * player's inventory. Most changes raise a per-instance event and then its static global twin, and
 * Serialize and Deserialize persist jobs, drops and bought slots.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

#endregion

namespace Mimenia.SDK.Entities
{
   public class ComponentJobQueueData : ComponentDataBase<ComponentJobQueue, ComponentJobQueueSettings>
   {
      /// <summary>
      /// Static events let listeners follow every queue at once; each is raised right after its
      /// per-instance counterpart with the same arguments.
      /// </summary>
      public static event Action<ComponentJobQueueData, EntityJob> OnGlobalProduceEnqueue;
      public static event Action<ComponentJobQueueData, EntityJob> OnGlobalProduceBegin;
      public static event Action<ComponentJobQueueData, EntityJob> OnGlobalProduceFinish;
      public static event Action<ComponentJobQueueData> OnGlobalDropUpdate;
      public static event Action<ComponentJobQueueData, EntityDrop> OnGlobalDropClaimed;
      public static event Action<ComponentJobQueueData> OnGlobalDropsClaimed;

      public event Action<ComponentJobQueueData, EntityJob> OnProduceEnqueue;
      public event Action<ComponentJobQueueData, EntityJob> OnProduceBegin;
      public event Action<ComponentJobQueueData, EntityJob> OnProduceUpdate;
      public event Action<ComponentJobQueueData, EntityJob> OnProduceFinish;
      public event Action<ComponentJobQueueData> OnDropUpdate;
      public event Action<ComponentJobQueueData, EntityDrop> OnDropClaimed;
      public event Action<ComponentJobQueueData> OnDropsClaimed;
      /// <summary>
      /// Raised only after a queue slot is bought.
      /// </summary>
      public event Action OnQueueUpdate;
      
      /// <summary>
      /// The head is the running job and the rest wait behind it; null until the first job is made
      /// or a save is loaded.
      /// </summary>
      private Queue<EntityJob> jobs;

      // Здесь будет все, что ждет получения наградны
      private List<EntityDrop> drop;

      // Рассчитывает время появляения нового задания
      private EntityJob lastAddedJob;
      private long lastJobFinishtTime;

      /// <summary>
      /// Waiting slots beyond the running job, so the queue holds up to queueSlots + 1 jobs; kept
      /// between queueSlotsBasic and queueSlotsMax.
      /// </summary>
      private byte queueSlots;

      #region INIT
      protected override void OnInit()
      {
         base.OnInit();
         // A fresh instance starts at 0, so the clamp lifts it to queueSlotsBasic.
         queueSlots = (byte)Mathf.Clamp(queueSlots, Settings.queueSlotsBasic, Settings.queueSlotsMax);
      }
      #endregion

      #region JOBS
      /// <summary>
      /// Добавляет новое задание
      /// </summary>
      /// <param name="jobDuration"> Влемя, на которое создается задание </param>
      /// <param name="_itemID"> ID предмета в ItemDataBase </param>
      /// <param name="_count"> Кол-во предметов </param>
      /// <returns> В случае успеха добавит задание и вернет созданное задание: в ином случае вернет null </returns>
      public EntityJob AddJob(int jobDuration, int _itemID, int _count)
      {
         var job = MakeJob(jobDuration, _itemID, _count);
         if (job == null) return null;

         OnProduceEnqueue?.Invoke(this, job);
         OnGlobalProduceEnqueue?.Invoke(this, job);

         // The new job is the head only if the queue was empty, so begin events fire just for a
         // job that starts at once.
         if (job == GetCurrentJob())
         {
            OnProduceBegin?.Invoke(this, job);
            OnGlobalProduceBegin?.Invoke(this, job);
         }

         return job;
      }

      /// <summary>
      /// Добавляет новое задание по рецепту
      /// </summary>
      /// <param name="_recipe"> Рецепт - объект с описанием предмета, времени создания и т.д. </param>
      /// <returns> В случае успеха добавит задание и вернет созданное задание: в ином случае вернет null </returns>
      public EntityJob AddJob(ItemCraftData _recipe)
      {
         // The recipe's Time becomes the duration, and its output item and count become the job's
         // product.
         return AddJob(_recipe.Time, _recipe.Item.id, _recipe.Item.Count);
      }

      public EntityJob AddJob(ItemData _item)
      {
         var recipe = Settings.GetRecipe(_item);

         if (recipe == null)
         {
            Debug.LogError(
               $"Failed to add task: receipe for item \"{(_item != null ? _item.name : "null")}\" not found for entity {Entity.EntityData.name}");
            return null;
         }

         return AddJob(recipe);
      }

      /// <summary>
      /// Добавляет новое задание без предмета
      /// </summary>
      /// <param name="jobDuration"> Влемя, на которое создается задание </param>
      /// <returns> В случае успеха добавит задание и вернет созданное задание: в ином случае вернет null </returns>
      public EntityJob AddJob(int jobDuration) 
      {
         // ID -1 marks a job with no product: UpdateSecond makes no drop for it. This overload
         // raises begin events only, and no enqueue events.
         var job = MakeJob(jobDuration, -1, 0);
         
         if (job == null) return null;

         if (job == GetCurrentJob())
         {
            OnProduceBegin?.Invoke(this, job);
            OnGlobalProduceBegin?.Invoke(this, job);
         }

         return job;
      }

     
      private EntityJob MakeJob(int jobDuration, int jobID = -1, int _count = 0)
      {
         if (jobs == null) jobs = new Queue<EntityJob>();

         // Example: with queueSlots 2 a third job is accepted and a fourth is refused.
         if (jobs.Count < (queueSlots + 1))
         {
            // Example: at time 1000 with the last job ending at 1060, a 30-long job ends at 1090;
            // on an empty queue it would end at 1030.
            var job = new EntityJob(jobID, _count,
               jobs.Count == 0 ? Clocks.time + jobDuration : lastAddedJob.endingTime + jobDuration);

            jobs.Enqueue(job);
            lastAddedJob = job;

            // UpdateSecond resets this busy state once the queue drains.
            Entity.StateChange(this, EntityState.BUSY);
            return job;
         }

         Debug.LogFormat("Jobs queue for {0} is full!", Owner.name);
         return null;
      }

      public Queue<EntityJob> GetJobs()
      {
         return jobs;
      }

      public byte GetQueueSlots()
      {
         return queueSlots;
      }

      public EntityJob GetCurrentJob()
      {
         if (GotJob()) return jobs.Peek();
         return null;
      }

      public bool GotJob()
      {
         return jobs != null && jobs.Count > 0;
      }
      #endregion

      #region DROP
      public EntityDrop[] GetDrop()
      {
         // Returns an array copy of the list, and an empty array before any drop exists.
         return drop == null ? new EntityDrop[0] : drop.ToArray();
      }

      public bool GotDrop()
      {
         return drop != null && drop.Count > 0;
      }
      
      /// <summary>
      /// Очищает все задания
      /// </summary>
      public void ClearJobs()
      {
         if (jobs != null) jobs.Clear();
         // The update returns early on an empty queue, so the busy state is reset here.
         if (Entity.CurrentEntityState == EntityState.BUSY) Entity.StateReset(this);
      }

      /// <summary>
      /// Очищает выдачу награды
      /// </summary>
      public void ClearDrop()
      {
         if (drop != null)
         {
            // The count is taken before clearing so update events fire only if something was
            // removed.
            var dropCount = drop.Count;
            drop.Clear();
            if (dropCount > 0)
            {
               OnDropUpdate?.Invoke(this);
               OnGlobalDropUpdate?.Invoke(this);
            }
         }
      }

      public bool ClaimDrop(bool _one = false)
      {
         if (drop != null && drop.Count > 0)
            return ClaimDrop(drop[0], _one);
         return false;
      }

      public bool ClaimDrop(EntityDrop _drop, bool _one = false)
      {
         if (!drop.Contains(_drop)) return false;

         // _one claims a single unit, otherwise the whole stack is claimed.
         var count = _one ? 1 : _drop.Count;
         // While a festival runs the goods claimed are multiplied, as in ClaimDropAll.
         var gained = CBQuestManager.currentFestivalMultiplier > 1 ? Mathf.CeilToInt(count * CBQuestManager.currentFestivalMultiplier) : count;

         // If the inventory refuses the item, nothing changes and false is returned.
         if (Entity.Controller.Player.Items.AddItem(_drop.ID, gained,
            Entity.ViewObject != null ? Entity.ViewObject.gameObject : null, StatisticTag.VIRTUALWINS))
         {
            // The drop shrinks by the unmultiplied count: claiming 3 at multiplier 1.5 gives
            // CeilToInt(4.5) = 5 items but removes 3 from the drop.
            _drop.Count = Math.Max(0, _drop.Count - count);
            if (_drop.Count <= 0) drop.Remove(_drop);
            
            // Experience scales with the units claimed and is rounded to at least 1.
            if (_drop.AsItem.ExpOnUse > 0)
               Entity.Controller.Player.Items.AddItem(ItemDatabase.instance.expId,
                  Mathf.Max(Mathf.RoundToInt(_drop.AsItem.ExpOnUse * count), 1),
                  Entity.ViewObject != null ? Entity.ViewObject.gameObject : null, StatisticTag.VIRTUALWINS,
                  ProcessMethod.SkipNotAllow, DisplayType.Hidden);

            OnDropUpdate?.Invoke(this);
            OnGlobalDropUpdate?.Invoke(this);

            OnDropClaimed?.Invoke(this, _drop);
            OnGlobalDropClaimed?.Invoke(this, _drop);

            if (drop.Count == 0)
            {
               OnDropsClaimed?.Invoke(this);
               OnGlobalDropsClaimed?.Invoke(this);
            }
            return true;
         }

         return false;
      }

      public bool ClaimDropAll(bool _onlyAll = true, Dictionary<ItemData, float> _dropCountKoefs = null)
      {
         if (drop == null || drop.Count == 0) return false;

         var allitems = true;

         var items = Entity.Controller.Player.Items;

         // Если хоть один предмет нельзя добавить в слот инвентаря, то не добавлять ничего
         foreach (var item in drop)
         {
            // Only one unit of each drop is tested, so a later AddItem with the full count can
            // still fail.
            if (!items.CanAddItem(item.ID, 1, ProcessMethod.Reject)) allitems = false;
         }

         // With _onlyAll, a storage extension is requested and nothing is claimed; otherwise
         // claiming proceeds and stops at the first refusal.
         if (!allitems && _onlyAll)
         {
            Player.Current.Items.ExtendStorage();

            return false;
         }

         var anyItems = false;
         for (var i = 0; i < drop.Count; ++i)
         {
            var item = drop[i];

            var dropCount = item.Count;
            // Example: count 4 with coefficient 0.5 gives 2, and a festival multiplier of 1.5 then
            // gives 3; items without a coefficient use factor 1.
            if (_dropCountKoefs != null)
            {
               dropCount = Mathf.RoundToInt(dropCount * _dropCountKoefs.GetOrDefault(item.AsItem, 1));
            }

            if (CBQuestManager.currentFestivalMultiplier > 1)
               dropCount = Mathf.CeilToInt(dropCount * CBQuestManager.currentFestivalMultiplier);

            if (!items.AddItem(item.ID, dropCount, Entity.ViewObject != null ? Entity.ViewObject.gameObject : null,
               StatisticTag.CRAFT))
            {
               // The refused drop and every later one stay in the list.
               break;
            }

            // Experience uses the stored count, not the scaled dropCount.
            if (item.AsItem.ExpOnUse > 0)
             Entity.Controller.Player.Items.AddItem(ItemDatabase.instance.expId,
                     Mathf.Max(Mathf.RoundToInt(item.AsItem.ExpOnUse * item.Count), 1),
                     Entity.ViewObject != null ? Entity.ViewObject.gameObject : null, StatisticTag.CRAFT,
                     ProcessMethod.SkipNotAllow);
            
            
            // The claimed drop has no count left, as in ClaimDrop.
            item.Count = 0;
            // Decrementing i keeps the loop on the element that shifted into this index.
            drop.RemoveAt(i--);

            OnDropClaimed?.Invoke(this, item);
            OnGlobalDropClaimed?.Invoke(this, item);
            anyItems = true;
         }

         if (anyItems)
         {
            OnDropUpdate?.Invoke(this);
            OnGlobalDropUpdate?.Invoke(this);
            if (drop.Count == 0)
            {
               OnDropsClaimed?.Invoke(this);
               OnGlobalDropsClaimed?.Invoke(this);
            }

            return true;
         }

         return false;
      }

      #endregion

      public void DoCurrentJob()
      {
         var job = GetCurrentJob();
         if (job != null)
         {
            // Example: at time 100 with jobs ending at 150 and 180, the shift of 50 moves them to
            // 100 and 130, so the waiting job keeps its 30.
            var shift = job.endingTime - Clocks.time;

            foreach (var item in jobs)
               item.endingTime -= shift;

            job.endingTime = Clocks.time;
            // Retires the head at once, which makes its drop and starts the next job.
            UpdateSecond(0);
         }
      }

      public bool SpeedUp()
      {
         var job = GetCurrentJob();
         if (job == null) return false;

         var price = GamePricing.SpeedUpPrice(this);

         var items = Entity.Player.Items;

         // The job finishes only if the gem price could be removed.
         if (items.RemoveItem(items.Gems, price,
            Entity.ViewObject != null ? Entity.ViewObject.gameObject : null, StatisticTag.SPENDIAMONDS))
         {
            DoCurrentJob();
            return true;
         }

         return false;
      }

     
      public override void UpdateSecond(float _delta)
      {
         var job = GetCurrentJob();
         if (job == null) return;

         // Looping lets one call retire several jobs whose ending times have all passed.
         while (job != null && job.CheckJobDone())
         {
            if (job.ID >= 0)
            {
               // With queueSlotsMax above 0, drops pile up; with 0, each finished product replaces
               // the unclaimed one.
               if (Settings.queueSlotsMax > 0)
               {
                  if (drop == null) drop = new List<EntityDrop>();
                  
                  drop.Add(new EntityDrop(job));
               }
               else
               {
                  if (drop == null) drop = new List<EntityDrop>();
                  else drop.Clear();

                  drop.Add(new EntityDrop(job));
               }
            }
            else Debug.Log("Job done.");

            jobs.Dequeue();

            OnProduceFinish?.Invoke(this, job);
            OnGlobalProduceFinish?.Invoke(this, job);

            job = GetCurrentJob();

            OnDropUpdate?.Invoke(this);
            OnGlobalDropUpdate?.Invoke(this);

            // A next job that is already past its end still gets begin events before the loop
            // retires it.
            if (job != null)
            {
               OnProduceBegin?.Invoke(this, job);
               OnGlobalProduceBegin?.Invoke(this, job);
            }
         }

         // An empty queue clears lastAddedJob and the busy state; otherwise the head's progress is
         // reported.
         if (jobs.Count == 0)
         {
            lastAddedJob = null;
            Entity.StateReset(this);
         }
         else OnProduceUpdate?.Invoke(this, job);
      }

      public override void OnViewEnable(EntityView _viewObject)
      {
         base.OnViewEnable(_viewObject);
         if (GotJob())
         {
            // Re-raises begin for the running job so a view enabled later can show it.
            OnProduceBegin?.Invoke(this, jobs.Peek());
            OnGlobalProduceBegin?.Invoke(this, jobs.Peek());
         }
      }

      public override JsonObject Serialize()
      {
         // Stays null when there are no jobs, no drops and no slots above the basic count.
         JsonObject res = null;
         if (jobs != null && jobs.Count > 0)
         {
            res = new JsonObject();

            var jobsArray = new JsonArray(jobs.Count);
            foreach (var job in jobs) jobsArray.Add(job.Serialize());
            res.Add("jb", jobsArray);
         }

         if (drop != null && drop.Count > 0)
         {
            if (res == null) res = new JsonObject();

            var dropArray = new JsonArray(drop.Count);
            foreach (var d in drop) dropArray.Add(d.Serialize());
            res.Add("dr", dropArray);
         }
         
         // Saved only above the basic count, because Deserialize falls back to queueSlotsBasic.
         if (queueSlots > Settings.queueSlotsBasic)
         {
            if (res == null) res = new JsonObject();
            res["s"] = queueSlots;
         }
         return res;
      }

      public override void Deserialize(JsonObject _data)
      {
         lastAddedJob = null;
         jobs = new Queue<EntityJob>();

         var jobsArray = _data.Get("jb", (JsonArray)null);
         if (jobsArray != null)
            foreach (JsonObject job in jobsArray)
            {
               var jobInst = new EntityJob(job);
               // New jobs chain onto the last loaded one.
               lastAddedJob = jobInst;

               jobs.Enqueue(jobInst);
            }

         JsonArray dropArray = _data.Get("dr", (JsonArray)null);
         // Without "dr" the current drop list is kept; with it the list is replaced.
         if (dropArray != null)
         {
            if (drop == null) drop = new List<EntityDrop>();
            else drop.Clear();

            foreach (JsonObject drp in dropArray) drop.Add(new EntityDrop(drp));
         }
         
         queueSlots = (byte)Mathf.Clamp(_data.Get("s", Settings.queueSlotsBasic), Settings.queueSlotsBasic,
            Settings.queueSlotsMax);
      }

      /// <summary>
      /// Example: with basic 2 and queueSlots 2, slot 3 costs 10, and slot 4 costs 20 once slot 3
      /// is owned; asking for slot 4 earlier gives -1.
      /// </summary>
      public int SlotPrice(int _slotNumber)
      {
         // Для следующего по счету слота, не превышающего максимум, вернет (_slotNumber - Settings.queueSlotsBasic) * 10, иначе -1.
         if (_slotNumber <= Settings.queueSlotsMax && _slotNumber == (queueSlots + 1))
            return (_slotNumber - Settings.queueSlotsBasic) * 10;
         return -1;
      }

      public bool SlotPurchase()
      {
         var price = SlotPrice(queueSlots + 1);
         // At the maximum SlotPrice is -1, so the purchase stops before any gems are taken.
         if (price <= 0) return false;

         var items = Entity.Player.Items;
         if (items.RemoveItem(items.Gems, price,
            Entity.ViewObject != null ? Entity.ViewObject.gameObject : null, StatisticTag.UNDEFINED))
         {
            ++queueSlots;

            OnQueueUpdate?.Invoke();
            return true;
         }

         return false;
      }
   }
}
