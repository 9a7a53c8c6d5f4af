/*
 * Runs a train cycle: generate quest requests, load the carriages, send the train away once every
 * request is complete, wait out the railway cooldown, then summon the train back. NextArriveTime
 * holds the cycle state: zero after generation, positive while the train is away, and -1 after a
 * speed-up or forced summon. Setup waits for the player to load, then hooks the train's return and
 * the railway's repair events. A one-second coroutine polls the clock to bring the train back.
 * Collecting rewards pays them out, and after a short delay a new set of requests is generated.
 * Requests and the arrival time are saved and restored as JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Quests;
using Mimenia.SDK.Tools;
using UnityEngine;

public class EntityTrain : EntityBase
{
    [Header("Tasks")]
    [SerializeField, Id(typeof(TaskDatabase))] private int requestGenerator = 12;
    /// <summary>
    /// Inclusive range for a random task count, used when no premade quest applies.
    /// </summary>
    [SerializeField] IntPair carriageCount = new IntPair(2, 4);

    [NonSerialized] public long NextArriveTime;


    public TaskData RequestGenerator
    {
        get
        {
            return TaskDatabase.instance[requestGenerator];
        }
    }
    
    public int TaskCount
    {
        get
        {
            // Zero means "not chosen yet". If Player.TrainQuests is null the count stays zero and
            // is chosen again on the next read.
            if (taskCount == 0)
            {
                if (Player.TrainQuests != null)
                {
                    var premadeQuest = Player.TrainQuests.GotPremade(RequestGenerator.PremadeQuests);
                    if (premadeQuest != null)
                    {
                        taskCount = premadeQuest.tasks.Count;
                    }
                    else
                    {
                        var rand = new System.Random();
                        // The upper bound of Next is exclusive, hence the +1. For example, (2, 4)
                        // calls Next(2, 5) and yields 2, 3 or 4.
                        taskCount = rand.Next(carriageCount.Left, carriageCount.Right + 1);
                    }
                }
            }
            return taskCount;
        }

        set
        {
            taskCount = value;
        }
    }

    /// <summary>
    /// One slot per task. A null slot counts as complete in IsAllCompleted and is dropped when
    /// saving.
    /// </summary>
    public EntityRailway.Request[] Requests = new EntityRailway.Request[1];

    public int SecondsTillArrival
    {
        get
        {
            // Zero or negative arrival times (not sent, or sped up) report 0. For example, an
            // arrival at 1000 with the clock at 970 gives 30, and the result is clamped so it is
            // never negative.
            return NextArriveTime > 0 ? Mathf.Max(0, Convert.ToInt32(NextArriveTime - Clocks.time)) : 0;
        }
    }
    
    int taskCount;

    public event Action OnAvailable;
    public event Action OnSend;
    public event Action OnGenerate;
    public event Action OnCollectReward;

    Coroutine loadBoxesRoutine;
    Coroutine waitRoutine;

    EntityRailway entityRailway;
    public EntityRailway EntityRailway
    {
        get
        {
            // The lookup is cached; a null result is retried on the next access.
            if (entityRailway == null)
            {
                entityRailway = Player.Entities.GetEntity<EntityRailway>();
            }

            return entityRailway;
        }
    }

    public Train Train { get; private set; }

    public bool IsAvailable
    {
        get
        {
            return Train != null && Train.available;
        }
    }

    #region Init

    public void Unlock()
    {
        Generate();

        if (Train != null)
        {
            Train.SummonTrain(TrainReturn);
        }
    }

    public void OnComplete(EntityRailway.Request request)
    {
        Player.Current.TrainQuests.complete(request.BaseQuest);

        TrySend();
    }

    void OnLoad(Player player, bool isFirstLoad)
    {
        // Removed first because this can run as the OnAfterLoaded handler, which should fire only
        // once.
        Player.OnAfterLoaded -= OnLoad;

        if (player != Player)
        {
            return;
        }

        if (ViewObject == null)
        {
            Debug.LogError("Train is not initialized!");
            return;
        }

        // Removing before adding keeps a repeat load from attaching the handler twice.
        Train.onReturn -= Train_onReturn;
        Train.onReturn += Train_onReturn;

        // A save with no requests is given one empty slot, so the null check below triggers
        // generation.
        if (Requests.Length == 0)
        {
            Requests = new EntityRailway.Request[1];
        }

        Train.UpdateWagons();

        if (EntityRailway.IsAvailible)
        {
            // The arrival time has passed, so requests are filled in if any slot is empty and the
            // train is summoned. Otherwise the timer waits for the arrival time.
            if (Clocks.time > NextArriveTime)
            {
                if (Player.IsCurrent())
                {
                    if (Requests.ToList().FindAll(x => x == null).Count > 0)
                    {
                        Generate();
                    }
                }
                Train.SummonTrain(TrainReturn);
            }
            else
            {
                StartWaitTimer();
            }
        }

        EntityRailway.OnRepaired -= EntityRailway_OnRepaired;
        EntityRailway.OnRepaired += EntityRailway_OnRepaired;
    }

    void Train_onReturn()
    {
        if (Train.available)
        {
            Refresh();
            Load();
            OnAvailable.Execute();
        }
    }

    /// <summary>
    /// A one-shot handler: it detaches itself before summoning the train.
    /// </summary>
    void EntityRailway_OnRepaired()
    {
        EntityRailway.OnRepaired -= EntityRailway_OnRepaired;

        Train.SummonTrain(TrainReturn);
    }

    void Refresh()
    {
        // Carriages are not rebuilt while the player is below the railway's unlock level.
        if (EntityRailway.GetUnlockLevel() > Player.Current.level)
        {
            return;
        }
        Train.InitCarriages();
    }

    void Load()
    {
        if (EntityRailway == null || EntityRailway.GetUnlockLevel() > Player.level)
        {
            return;
        }
        // The routine field is passed by reference to the starter; LoadBoxes clears it when it
        // finishes.
        ViewObject.StartCoroutine(LoadBoxes(), ref loadBoxesRoutine);
    }

    IEnumerator LoadBoxes()
    {
        // Loads only as many carriages as there are requests. For example, 3 requests and 4
        // carriages load 3 carriages over about 1.5 seconds; a missing carriage still uses its
        // half-second slot.
        int max = Requests.Length > Train.Carriages.Count ? Train.Carriages.Count : Requests.Length;
        for (int i = 0; i < max; i++)
        {
            if (Train.Carriages.Get(i) != null)
            {
                Train.Carriages[i].Load();
            }
            yield return new WaitForSeconds(0.5f);
        }
        loadBoxesRoutine = null;
    }
    #endregion

    #region IEntity
    protected override void OnViewEnable()
    {
        base.OnViewEnable();
        Train = GetViewComponentInChildren<Train>();

        if (Player.Loaded)
        {
            // The player is already loaded, so setup runs now instead of waiting for the event.
            OnLoad(Player, true);
        }
        else
        {
            Player.OnAfterLoaded += OnLoad;
        }
    }

    protected override void OnViewDisable()
    {
        base.OnViewDisable();
        // Stops the arrival polling and drops a pending load handler so nothing runs against a
        // disabled view.
        StopWaitTimer();
        Player.OnAfterLoaded -= OnLoad;
    }

    protected override void Init()
    {
        base.Init();
        var map = GetData<ComponentMapObjectData>();
        // Locks the train in place on the map.
        map.IsDraggable = false;
    }

    #endregion

    #region Generation
    IEnumerator WaitAndGenerate()
    {
        yield return new WaitForSeconds(2f);
        Refresh();
        Load();
        // When the train departs, TaskCount is reset to 0 so its getter picks a fresh count. New
        // requests are then generated and the train is summoned back with no return callback.
        Train.SendTrain(() =>
        {
            TaskCount = 0;
            Generate();
            Train.SummonTrain(null);
        });
    }

    public bool IsAllCompleted()
    {
        if (EntityRailway.IsFirst) return true; // Первый вагон без квестов

        // Null slots are skipped, so an array of only nulls counts as fully completed.
        for (int i = 0; i < Requests.Length; i++)
        {
            if (Requests[i] != null && !(Requests[i].IsComplete))
            {
                return false;
            }
        }
        return true;
    }

    public void Generate()
    {
        // A zero arrival time marks a fresh set that SendTrain is allowed to dispatch.
        NextArriveTime = 0;
        Requests = new EntityRailway.Request[TaskCount];
        // One quest is taken per slot; the returned list is indexed up to Requests.Length.
        var generatedQuests = Player.TrainQuests.GenerateQuestMulti(RequestGenerator, Requests.Length, true);
        for (int i = 0; i < Requests.Length; i++)
        {
            Requests[i] = new EntityRailway.Request(generatedQuests[i]);
        }
        OnGenerate.Execute();
    }

    public bool TrySend()
    {
        // Returns false at the first incomplete request. Only a fully completed set stops the
        // camera follow and sends the train.
        foreach (var request in Requests)
        {
            if (!(request.IsComplete))
            {
                return false;
            }
        }

        GameCamera.instance.StopFollow();

        return SendTrain();
    }

    bool SendTrain()
    {
        // A positive arrival time means the train is already away, so a second send is refused.
        if (NextArriveTime > 0)
        {
            return false;
        }

        EntityRailway.SendCount++;
        // For example, a clock at 1000 with a cooldown of 3600 sets arrival at 4600. The same time
        // is given to the train, and the wait timer summons the train once the clock reaches it.
        NextArriveTime = Clocks.time + EntityRailway.Cooldown;
        Train.ReturnTime = NextArriveTime;
        Train.SendTrain(null, false);

        if (OnSend != null)
        {
            OnSend();
        }

        AudioController.Play("train");
        StartWaitTimer();
        return true;
    }

    public bool SpeedUp()
    {
        // -1 makes SecondsTillArrival report 0 and lets SendTrain run again. The train is summoned
        // at once, and the polling timer is no longer needed.
        NextArriveTime = -1;
        if (Train != null)
        {
            Train.SummonTrain(TrainReturn);
        }
        StopWaitTimer();
        return true;
    }

    public void ForceSummon()
    {
        if (IsAllCompleted())
        {
            foreach (var request in Requests)
            {
                if (request != null)
                {
                    foreach (var reward in request.Rewards)
                    {
                        if (!Player.Items.CanAddItems(new[] { reward }, ProcessMethod.Reject))
                        {
                            Player.Items.AddItems(new[] { reward }, ViewGameObject, StatisticTag.RECIPE, ProcessMethod.Reject, DisplayType.DoNotShow);
                        }
                    }
                }
            }
        }

        StopWaitTimer();
        // Forces a fresh task count and request set regardless of progress.
        TaskCount = 0;
        Generate();
        NextArriveTime = -1;
        // Only a train that is not at the station is reset to its default position and brought
        // back.
        if (!IsAvailable)
        {
            Train.SetDefaultPosition();
            SpeedUp();
        }
    }

    public bool TakeRewards()
    {
        if (!IsAllCompleted())
        {
            return false;
        }
        
        Item[] firstWagonReward = null;

        // The first trip pays the railway's fixed FirstReward instead of the request rewards.
        if (EntityRailway != null)
        {
            firstWagonReward = EntityRailway.IsFirst ? EntityRailway.FirstReward : null;
        }
        else
        {
            Debug.LogError("Railway not found for " + this);
        } 
            
        var totalRewards = new List<Item>();
        var totalExp = new Item(Player.Items.Experience.id, 0);
        if (firstWagonReward != null)
        {
            totalRewards.AddRange(firstWagonReward);
        }
        else
        {
            foreach (var request in Requests)
            {
                if(request == null)
                    continue;

                foreach (var reward in request.Rewards)
                {
                    // Experience is summed into one item; other rewards are merged into the list
                    // without duplicate entries.
                    if (reward.id == totalExp.id)
                    {
                        totalExp += reward;
                    }
                    else
                    {
                        PlayerItems.AddItemsToListWithoutDuplicates(reward, totalRewards);
                    }
                }
            }
        }

        // Only the non-experience rewards are checked. If they don't fit, storage expansion is
        // offered and the method returns before any carriage, flag or request changes.
        if (!Player.Items.CanAddItems(totalRewards, ProcessMethod.Reject))
        {
            Player.Items.ExtendStorage();
            return false;
        }

        for (int i = 0; i < Train.Carriages.Count; i++)
        {
            Train.Carriages[i].TakeReward();
        }

        // Finishing the first trip clears its flag; later trips empty every request slot instead.
        if (EntityRailway != null && EntityRailway.IsFirst)
        {
            EntityRailway.IsFirst = false;
        }
        else
        {
            for (int i = 0; i < Requests.Length; i++)
            {
                if (Requests[i] == null)
                {
                    continue;
                }
                Requests[i] = null;
            }
        }

        for (int i = 0; i < totalRewards.Count; i++)
        {
            // Each reward drops from the carriage chosen for its index; with no carriage, it is
            // added without a source object.
            var carriage = Train.Carriages.GetClamped(i);
            Player.Items.AddItem(totalRewards[i], carriage != null ? carriage.gameObject : null, StatisticTag.EXTRACTION, ProcessMethod.Reject, DisplayType.Drop);
        }

        // Experience is scaled by the railway factor and rounded. For example, 40 with a factor of
        // 1.5 gives 60; without a railway the factor is 1.
        totalExp.Count = Mathf.RoundToInt(totalExp.Count * (EntityRailway != null ? EntityRailway.ExpKoef : 1f));

        Player.Items.AddItem(totalExp, Train.gameObject, StatisticTag.EXTRACTION, ProcessMethod.Reject, DisplayType.Normal);

        OnCollectReward.Execute();

        if (ViewObject != null)
        {
            // Regeneration needs a view to run its coroutine; without one, the rewards are still
            // paid.
            ViewObject.StartCoroutine(WaitAndGenerate());
        }
        return true;
    }

    void StopWaitTimer()
    {
        if (waitRoutine != null && ViewObject != null)
        {
            ViewObject.StopCoroutine(waitRoutine);
        }
        // The handle is cleared even when the view is gone, so StartWaitTimer starts fresh.
        waitRoutine = null;
    }

    public void StartWaitTimer()
    {
        if (ViewObject == null)
        {
            return;
        }

        // Any running timer is replaced, so at most one polling routine per train is tracked.
        if (waitRoutine != null)
        {
            ViewObject.StopCoroutine(waitRoutine);
        }

        waitRoutine = ViewObject.StartCoroutine(RWaitForTime());
    }

    IEnumerator RWaitForTime()
    {
        // Waits one frame before the first check. After that, one WaitForSeconds instance is
        // reused for each one-second poll.
        yield return null;
        var waiter = new WaitForSeconds(1f);
        while (Clocks.time < NextArriveTime)
        {
            yield return waiter;
        }
        // The handle is cleared before summoning, so a later StartWaitTimer does not try to stop a
        // routine that has finished.
        waitRoutine = null;
        Train.SummonTrain(TrainReturn);
    }

    public void TrainReturn()
    {
        // The arrival sound plays only if the train is actually available.
        if (Train != null && Train.available)
        {
            AudioController.Play("train");
        }
    }

    public bool HaveCompleteQuests()
    {
        for (int i = 0; i < Requests.Length; i++)
        {
            if (Requests[i] != null && Requests[i].IsComplete)
            {
                return true;
            }
        }
        return false;
    }

    public void Unsubscribe()
    {
        if (Train == null || Train.Carriages == null)
        {
            return;
        }

        // Detaches OnComplete from every carriage; it does nothing when there is no train or
        // carriage list.
        foreach (var carriage in Train.Carriages)
        {
            carriage.OnComplete -= OnComplete;
        }
    }
    #endregion

    #region JSON
    public override JsonObject Serialize()
    {
        var result = base.Serialize();
        // "a" stores the arrival time. "tr" stores only non-null requests, so [r0, null, r2] saves
        // two entries and the gap is lost.
        result["a"] = NextArriveTime;
        var savedRequests = new JsonArray(Requests.Length);
        for (int i = 0; i < Requests.Length; i++)
        {
            if (Requests[i] != null)
            {
                savedRequests.Add(Requests[i].Serialize());
            }
        }
        result["tr"] = savedRequests;
        return result;
    }

    public override void Deserialize(JsonObject _data)
    {
        base.Deserialize(_data);
        NextArriveTime = _data.Get("a", 0L);

        var savedRequests = _data.Get<JsonArray>("tr", null);
        if (savedRequests != null)
        {
            Requests = new EntityRailway.Request[savedRequests.Count];
            // Fills slots by index, so the saved order is kept even though the loop runs
            // backwards.
            for (int i = savedRequests.Count - 1; i >= 0; i--)
            {
                Requests[i] = new EntityRailway.Request((JsonObject)savedRequests[i]);
            }
        }
        else
        {
            // With no saved requests there is a single empty slot, which OnLoad fills by
            // generating.
            Requests = new EntityRailway.Request[1];
        }

        // Setting the count from the loaded array stops the getter from choosing a new count; an
        // empty array leaves it at zero.
        TaskCount = Requests.Length;
        OnGenerate.Execute();
    }
    #endregion
}
