/*
 * Citizens walk between factories, houses and the festival, or along waypoints, and some of them
 * hold a quest from the player's citizen-quest system. The static list CurrentCustomers records
 * which citizens hold a quest. CanTakeQuest caps that list at MaxCustomers, but GiveQuest with a
 * given quest skips the check. When a quest is completed or rejected, one static coroutine starts
 * on Player.Current. It hands a new quest to a random eligible citizen every QuestWaitTime and
 * stops when the cap is reached or no citizen can take one. StartMoving picks a target and asks
 * the TownUnit for a path. OnStop then either hides a quest-less citizen inside the building, to
 * reappear after 9 to 20 seconds, or greets the player. View objects are spawned from and returned
 * to a "Mobs" pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Quests;
using JetBrains.Annotations;
using Pathfinding;
using Sirenix.OdinInspector;
using UnityEngine;

[RequireComponent(typeof(ComponentMapObject), typeof(ComponentFilter))]
public class EntityCitizen : EntityBase, TutorialActionMoveReactor
{
    /// <summary>
    /// The static events fire before the instance's own OnSold/OnRejected. Both get the quest just
    /// closed, because Quest is already null by then.
    /// </summary>
    public static event Action<EntityCitizen, QuestInfo> OnGlobalSold;
    public static event Action<EntityCitizen, QuestInfo> OnGlobalRejected;

    public event Action<EntityCitizen, QuestInfo> OnSold;
    public event Action<EntityCitizen, QuestInfo> OnRejected;
    public event Action<EntityCitizen> OnArrived;

    /// <summary>
    /// This is a static delegate field, not an event. It is invoked when a quest is taken or given,
    /// and on every StartMoving while a quest is held. After GiveQuest it may be called with a null
    /// quest.
    /// </summary>
    public static Action<EntityCitizen, QuestInfo> OnQuestRemind;

    protected EntityBase target, targetPrevious;

    public EntityBase Target
    {
        get { return target; }
        set
        {
            // targetPrevious changes only when the target really changes. StartMoving uses it to
            // avoid picking the same building twice in a row.
            if (value == target) return;
            targetPrevious = target;
            target = value;
        }
    }

    private const byte MaxCustomers = 6;
    [CanBeNull] public QuestInfo Quest;

    private static int QuestWaitTime
    {
        get
        {
            // The wait comes from the expression with "L" bound to the player's level, truncated
            // to int. It is added to Clocks.time to set the next quest deadline.
            return (int)Player.Current.CitizenQuests.QuestWaitTime.Evaluate(new Expression.Arg[] { new Expression.Arg("L", Player.Current.level) });
        }
    }

    public bool IsWaitingForQuest
    {
        // A quest alone is not enough: the citizen must also hold a slot in CurrentCustomers.
        get { return Quest != null && CurrentCustomers.Contains(this); }
    }

    private TaskData[] generators;

    [ShowInInspector]
    public TaskData[] Generators { get { return generators; } }
    /// <summary>
    /// This is the first entry of the FilterDatabase entries, used to generate every quest by
    /// MakeQuest and GiveQuest.
    /// </summary>
    public virtual TaskData MainGenerator { get { return generators[0]; } }

    /// <summary>
    /// The list is shared by all citizens; membership means holding a quest. Entries are removed on
    /// completion, rejection, GiveQuest and Destroy.
    /// </summary>
    private static List<EntityCitizen> CurrentCustomers = new List<EntityCitizen>();
    private static Coroutine timer;
    /// <summary>
    /// A value of 0 means no deadline is pending. StartTimer sets a new one only in that case.
    /// </summary>
    private static long nextTimer;

    /// <summary>
    /// The static constructor hooks loading. Before a load, the shared timer and deadline are
    /// reset. After the current player loads, citizens try TakeQuest in shuffled order, so a random
    /// subset fills the slots.
    /// </summary>
    static EntityCitizen()
    {
        Player.OnBeforeLoad += (_player, _b) =>
        {
            nextTimer = 0;
            // Citizens that went with their player (destroyed unasked) give up their slots.
            CurrentCustomers.RemoveAll(_citizen => _citizen == null);
            if (timer != null)
            {
                Player.Current.StopCoroutine(timer);
                timer = null;
            }
        };
        Player.OnAfterLoaded += (_player, _b) =>
        {
            if (!_player.IsCurrent())
                return;

            var citizens = _player.Entities.GetEntities<EntityCitizen>();
            foreach (var citizen in citizens.Shuffle())
            {
                citizen.TakeQuest();
            }
        };
    }

    protected TownUnit unit;
    private ComponentMapObjectData map;
    /// <summary>
    /// This flag keeps OnStop subscribed to the unit at most once. ApplyOnStop and DisapplyOnStop
    /// must be used instead of touching unit.OnStop directly.
    /// </summary>
    private bool onStopApplied = false;

    private readonly string[] joyAnims = new[] { "stay_joy", "stay_joy2" };

    private static readonly EntityCategory[] possibleTargets = new EntityCategory[]
    {
        EntityCategory.Factory,
        EntityCategory.House
    };

    private static EntityData _festival;
    private static EntityData festival
    {
        // The "festival" entry is looked up once and cached. The Unity object check reloads it if
        // the cached asset is missing.
        get { return _festival ? _festival : (_festival = EntityDatabase.instance["festival"]); }
    }

    protected override void Init()
    {
        base.Init();

        IsTemporary = true;

        map = GetData<ComponentMapObjectData>();
        map.IsDraggable = false;
        map.IsDynamic = true;
        map.IsClickableSet(this, true, 5);
        map.OnSelectFirst += OnTap;

        // The handler is removed in Destroy, so the static camera event does not keep calling a
        // destroyed citizen.
        GameCamera.instance.onDragCellProgress += CancelMoving;

        var componentFilterSettings = GetSettings<ComponentFilterSettings>();

        var databaseFilter = componentFilterSettings.GetValue<FilterDatabaseLocalData>();
        if (!databaseFilter)
        {
            Debug.LogError("EntityCustomer must have filter of type FilterDatabase");
            generators = null;
        }
        else
        {
            // A non-TaskData entry becomes a null element, because of the "as" cast.
            generators = new TaskData[databaseFilter.entries.Count];
            for (int i = 0; i < generators.Length; i++)
            {
                generators[i] = databaseFilter.entries[i] as TaskData;
            }
        }
    }

    /// <summary>
    /// When the building being dragged is this citizen's target, StartMoving picks a new random
    /// target. The dragged building is excluded as the current target. The handler always returns
    /// true.
    /// </summary>
    bool CancelMoving()
    {
        if (Map.instance.CurrenltyDragged == null)
            return true;
        if (Target == Map.instance.CurrenltyDragged.data.Entity)
            StartMoving();
        return true;
    }

    public override void Start()
    {
        base.Start();

        TakeQuest();
    }

    public bool TryCompleteQuest()
    {
        if (Quest == null || !Controller.Player.CitizenQuests.complete(Quest))
            return false;

        // Reward items are granted, and the quest kept for the listeners, before CompleteQuest clears Quest.
        TakeReward();
        var quest = Quest;
        CompleteQuest();
        OnGlobalSold.Execute(this, quest);
        OnSold.Execute(this, quest);
        return true;
    }

    /// <summary>
    /// A tap on the citizen (or its quest bubble) hands in the goods that its quest asks and takes the reward; without
    /// them, what is missing is shown (offered for gems: once bought, the quest is handed in).
    /// </summary>
    public virtual bool OnTap(bool _isMine)
    {
        if (!_isMine || Quest == null)
            return false;

        // PurchaseShortage offers the tasks' items. After a purchase it retries TryCompleteQuest,
        // and otherwise opens the gem bank. The tap counts as handled either way.
        if (!TryCompleteQuest())
            Payment.PurchaseShortage(Quest.tasks.ConvertAll(_task => _task.Item), Mimenia.SDK.Plugins.StatisticTag.QUEST,
                () => TryCompleteQuest(), () => UIBank.ShowGem(Mimenia.SDK.Plugins.StatisticTag.QUEST));
        return true;
    }

    private UnitPath questPoint, path;

    /// <summary>
    /// Waypoints (CustomerSpawner's) that the citizen walks when no building is its target: _path, or with a quest,
    /// _questPoint, where it waits for the player.
    /// </summary>
    public void SetPath(UnitPath _questPoint, UnitPath _path)
    {
        questPoint = _questPoint;
        path = _path;
    }

    /// <summary>
    /// Only Items-type rewards are granted, with counts cast to int, all in one AddItems call using
    /// ProcessMethod.Reject.
    /// </summary>
    private void TakeReward()
    {
        List<Item> rewardItems = new List<Item>();
        foreach (var reward in Quest.rewards)
        {
            if (reward.type != QuestRewardType.Items)
                continue;

            rewardItems.Add(new Item(reward.itemID, (int)reward.itemCount));
        }
        Player.Current.Items.AddItems(rewardItems,
            null, Mimenia.SDK.Plugins.StatisticTag.QUEST,
            ProcessMethod.Reject, DisplayType.Normal);
    }


    public bool TryRejectQuest()
    {
        if (Quest == null)
            return false;

        Controller.Player.CitizenQuests.forceReject(Quest);

        // CompleteQuest clears Quest: the listeners get the rejected one.
        var quest = Quest;
        CompleteQuest();
        OnGlobalRejected.Execute(this, quest);
        OnRejected.Execute(this, quest);
        return true;
    }

    protected virtual bool CanTakeQuest()
    {
        // Idle citizens never take quests. Others are refused if they already hold one, if the cap
        // is reached, if they are already listed, or if their player is not current.
        if (CurrentEntityState == EntityState.IDLE)
            return false;

        if (Quest != null || CurrentCustomers.Count >= MaxCustomers ||
                CurrentCustomers.Contains(this) || !Player.IsCurrent())
            return false;

        return true;
    }

    [Button("Take Quest")]
    protected void TakeQuest()
    {
        if (!CanTakeQuest()) return;

        Quest = MakeQuest();

        // MakeQuest can return null; the citizen then takes no slot.
        if (Quest == null) return;

        CurrentCustomers.Add(this);

        OnQuestRemind.Execute(this, Quest);
    }

    protected virtual QuestInfo MakeQuest()
    {
        return Player.Current.CitizenQuests.GenerateQuest(MainGenerator);
    }

    [Button("Give Quest")]
    public void GiveQuest([CanBeNull] QuestInfo _quest = null)
    {
        // The old quest is force-rejected without raising OnRejected or starting the timer.
        if (Quest != null)
        {
            Controller.Player.CitizenQuests.forceReject(Quest);
            Quest = null;
        }

        // The citizen is removed before CanTakeQuest runs. Otherwise its own Contains(this) check
        // would refuse it.
        CurrentCustomers.Remove(this);

        // A given quest bypasses CanTakeQuest, including the MaxCustomers cap.
        if (_quest != null || CanTakeQuest())
        {
            Quest = _quest ?? Player.Current.CitizenQuests.GenerateQuest(MainGenerator);
            CurrentCustomers.Add(this);
        }

        OnQuestRemind.Execute(this, Quest);
    }

    protected virtual void CompleteQuest()
    {
        Quest = null;

        CurrentCustomers.Remove(this);

        // A running Hello or Joy coroutine is stopped so the new Joy starts cleanly.
        if (ViewObject != null)
            ViewObject.StopAllCoroutines();

        // StartTimer runs after the slot is freed, so the timer's candidates can include the freed
        // capacity.
        StartTimer();
        PlayJoy();
    }

    public virtual void PlayHello(string _animName = "stay_hello")
    {
        if (ViewObject != null && ViewObject.gameObject.activeInHierarchy)
            ViewObject.StartCoroutine(Hello(_animName));
    }

    protected virtual IEnumerator Hello(string _animName)
    {
        MoveStop();
        unit.appearance.PlayCustomAnimation(_animName, true);

        // Waiting one frame lets the animator enter the new state before its length is read. The
        // wait is then that length minus one frame.
        yield return null;

        yield return new WaitForSeconds(
            unit.appearance.animator.GetCurrentAnimatorStateInfo(0).length - Time.deltaTime
        );

        MoveStart();
    }

    public void PlayJoy()
    {
        if (ViewObject != null)
            ViewObject.StartCoroutine(Joy());
    }

    private IEnumerator Joy()
    {
        MoveStop();
        // One of the two joy animations plays for a fixed 5 seconds before walking resumes.
        unit.appearance.PlayCustomAnimation(joyAnims.GetRandom(), true);

        yield return new WaitForSeconds(5);

        MoveStart();
    }

    public void MoveStart()
    {
        if (unit == null || unit.IsMoving) return;

        // A null Target makes StartMoving pick a new random one.
        StartMoving(Target);
    }

    public void MoveStop()
    {
        if (unit == null || !unit.IsMoving) return;

        // OnStop is unsubscribed before Stop, so a deliberate stop is not handled as an arrival.
        DisapplyOnStop();
        unit.Stop();
    }

    public virtual void TutorialMoveBegin()
    {
        MoveStop();
    }

    public virtual void TutorialMoveEnd()
    {
        // Walking resumes after the tutorial move unless the citizen is idle.
        if (CurrentEntityState != EntityState.IDLE)
            MoveStart();
    }

    protected void DisapplyOnStop()
    {
        if (!onStopApplied)
            return;

        unit.OnStop -= OnStop;
        onStopApplied = false;
    }

    protected void ApplyOnStop()
    {
        if (onStopApplied)
            return;

        unit.OnStop += OnStop;
        onStopApplied = true;
    }

    protected virtual bool TargetMatch(EntityBase _entityBase)
    {
        // The festival counts only while the festival multiplier is above 1. Otherwise only
        // Factory and House categories match.
        if (_entityBase.EntityData == festival)
            return CBQuestManager.currentFestivalMultiplier > 1;

        if (!possibleTargets.Contains(_entityBase.EntityData.Category))
            return false;

        return true;
    }

    private readonly List<EntityBase> unreachable = new List<EntityBase>();

    /// <summary>
    /// StartMoving also runs for citizens without a view or in IDLE state, but returns at once for
    /// them.
    /// </summary>
    protected virtual void StartMoving(EntityBase _target = null)
    {
        if (ViewObject == null || CurrentEntityState == EntityState.IDLE) return;

        if (_target == null)
        {
            var list = Player.Entities.GetEntities(TargetMatch);

            // The current target is excluded, or the previous one when no target is set.
            list.Remove(target ? target : targetPrevious);
            // Nor one whose path just failed.
            list.RemoveAll(unreachable.Contains);

            // An empty list leaves Target null, which leads to the waypoint branch below.
            Target = list.GetRandom(null);
        }
        else Target = _target;

        ApplyOnStop();

        if (Target != null)
        {
            bool pathFound = false;

            var data = Target.GetData<ComponentMapObjectData>();

            var settings = data.Settings;
            // Without a quest, the citizen walks into the building: through the pre-entrance to
            // the entrance, or to the building's centre. With a quest it stops outside.
            if (Quest == null)
            {
                if (settings != null && settings.SpecifyEntrance)
                    pathFound = unit.Move(new[] { Target.ViewObjectPosition + settings.PreEntrancePosition, Target.ViewObjectPosition + settings.EntrancePosition });
                else
                    pathFound = unit.Move(Target.ViewObjectPosition);
            }
            else if (settings != null && settings.SpecifyEntrance)
                pathFound = unit.Move(Target.ViewObjectPosition + settings.PreEntrancePosition);
            else if (settings != null)
            {
                // This picks a random point on the building's outline. One axis takes a random
                // position along the side and the other the edge. For MapSize x=2, z=3: either x
                // in [-1.5, 1.5) with z = ±2, or x = ±1.5 with z in [-2, 2).
                var offset = Random.value >= 0.5f
                    ? new Vector3(Random.Range(-0.5f, 0.5f) * (data.MapSize.x + 1), 0, (Random.value >= 0.5f ? -0.5f : 0.5f) * (data.MapSize.z + 1))
                    : new Vector3((Random.value >= 0.5f ? -0.5f : 0.5f) * (data.MapSize.x + 1), 0, Random.Range(-0.5f, 0.5f) * (data.MapSize.z + 1));
                pathFound = unit.Move(Target.ViewObjectPosition + offset);
            }
            else
                pathFound = unit.Move(Target.ViewObjectPosition);

            // A failed path request triggers a retry with a new random target; each failed one is left out until
            // a path is found or none is left.
            if (!pathFound)
            {
                unreachable.Add(Target);
                // Each retry adds the failed target to unreachable, so the list shrinks. Recursion
                // ends at a found path or an empty list, where unreachable is cleared.
                StartMoving();
            }
            else
                unreachable.Clear();
        }
        else
        {
            unreachable.Clear();
            // The fields are set directly because the Target setter would keep the old value as
            // targetPrevious.
            target = null;
            targetPrevious = null;
            // With no valid target, the citizen walks its waypoints, or else wanders within a 2x2 area around itself.
            UnitPath waypoints = Quest != null ? questPoint : path;
            if (waypoints != null && !waypoints.IsEmtpy())
                unit.MoveAround(waypoints, waypoints.GetNearest(ViewObjectPosition));
            else
                unit.MoveAround(ViewObjectPosition, Vector2.one * 2);
        }

        if (Quest != null && ViewObject != null)
        {
            OnQuestRemind.Execute(this, Quest);
        }
    }

    protected virtual void OnStop(Unit _unit)
    {
        // OnStop does nothing while the unit is still moving.
        if (unit.IsMoving) return;

        if (Quest == null)
        {
            // A quest-less citizen has entered its building. It hides, and reappears later from
            // exitBuildingTimer.
            ViewObjectDestroy();
            // Unity cannot start coroutines on an inactive object, so no reappearance is scheduled
            // then.
            moveOutTimer = Player.gameObject.activeInHierarchy ? Player.StartCoroutine(exitBuildingTimer()) : null;
        }
        else
        {
            // Clearing the target makes the next MoveStart choose a fresh destination.
            Target = null;

            PlayHello(unit.appearance.IdleAnimationStates.GetRandom());
            OnArrived.Execute(this);
        }
    }

    Coroutine moveOutTimer;

    private IEnumerator exitBuildingTimer()
    {
        // After 9 to 20 seconds, the view is recreated at the target's pre-entrance or position.
        // It uses the default spot instead when there is no target or the target is being dragged.
        yield return new WaitForSeconds(Random.Range(9f, 20f));
        if (Target != null)
        {
            if (Map.instance.CurrenltyDragged == null || Map.instance.CurrenltyDragged.data.Entity != Target)
            {
                var settings = Target.GetSettings<ComponentMapObjectSettings>();
                if (settings != null && settings.SpecifyEntrance)
                    ViewObjectCreate(Target.ViewObjectWorldPosition + settings.PreEntrancePosition);
                else
                    ViewObjectCreate(Target.ViewObjectWorldPosition);
            }
            else
                ViewObjectCreate();
        }
        else
            ViewObjectCreate();
        moveOutTimer = null;
    }

    private static void StartTimer()
    {
        // Only an empty deadline is set, so later completions do not push back a pending quest.
        if (nextTimer <= 0)
            nextTimer = Mimenia.SDK.Tools.Clocks.time + QuestWaitTime;

        if (timer == null)
            timer = Player.Current.StartCoroutine(doTimer());
    }

    /// <summary>
    /// The coroutine polls the deadline once per second. It gives a random eligible citizen a
    /// quest, then moves the deadline on from the old deadline, not from now. Example: wait 60,
    /// deadline 100, clock 250. After a quest the deadline is 160, still past, so the next quest
    /// follows a frame later. The coroutine ends and resets when the cap is hit or no candidate is
    /// found.
    /// </summary>
    private static IEnumerator doTimer()
    {
        var oneSecond = new WaitForSeconds(1);
        while (true)
        {
            while (nextTimer > Mimenia.SDK.Tools.Clocks.time)
                yield return oneSecond;

           var    candidates = Player.Current.Entities.GetEntities<EntityCitizen>();
            candidates.RemoveAll(t => !t.CanTakeQuest());
            var next = candidates.GetRandom(null);

            if (next != null)
                next.TakeQuest();

            if (CurrentCustomers.Count < MaxCustomers && next != null)
            {
                nextTimer += QuestWaitTime;
                yield return null;
            }
            else
            {
                nextTimer = 0;
                timer = null;
                yield break;
            }
        }
    }

    protected override GameObject ViewObjectInstantiate(EntityData _entity)
    {
        // The "Mobs" pool is created on first use with dontReparent off. There is one prefab pool
        // per prefab name, preloading 1.
        if (!PoolManager.Pools.TryGetValue("Mobs", out var pool))
        {
            pool = PoolManager.Pools.Create("Mobs");
            pool.dontReparent = false;
        }

        if (!pool.prefabPools.TryGetValue(_entity.prefab.name, out var prefabPool))
        {
            prefabPool = new PrefabPool(_entity.prefab.transform) { preloadAmount = 1 };
            pool.CreatePrefabPool(prefabPool);
        }

        var citizen = prefabPool.SpawnInstance(Vector3.zero, Quaternion.identity);
        // Pooled instances may already carry a TownUnit, so one is added only when missing (== null also sees the
        // editor's stand-in for a missing component).
        unit = citizen.GetComponent<TownUnit>();
        if (unit == null) unit = citizen.gameObject.AddComponent<TownUnit>();
        // InitManual runs on every spawn, including reused instances.
        unit.InitManual();

        // The new unit's OnStop is hooked straight away, so the first walk reports arrival.
        ApplyOnStop();
        return unit.gameObject;
    }

    protected override void ViewObjectDestructor()
    {
        // The entity link is cleared and bubbles hidden before the view returns to the pool.
        // Without a pool, the base destructor runs instead.
        ViewObject.Entity = null;
        Bubbles.HideAll(ViewObjectTransform, false);
        if (PoolManager.Pools.TryGetValue("Mobs", out var pool))
            pool.Despawn(ViewObjectTransform, pool.transform);
        else
            base.ViewObjectDestructor();
    }

    public override void Destroy(bool _isClearing = false, bool _removeViewObject = true)
    {
        // Destroy cancels a pending reappearance, frees the quest slot and unhooks the camera
        // handler.
        if (moveOutTimer != null) Player.StopCoroutine(moveOutTimer);
        CurrentCustomers.Remove(this);
        GameCamera.instance.onDragCellProgress -= CancelMoving;
        base.Destroy(_isClearing, _removeViewObject);
    }

    protected override void OnViewEnable()
    {
        base.OnViewEnable();

        StartMoving();
        // The map object goes onto the clicker layer whenever a view appears, so taps reach OnTap.
        map.mapObject.gameObject.layer = LayersManager.clickerLayer;
    }

    protected override void OnViewDisable()
    {
        DisapplyOnStop();
        base.OnViewDisable();
    }

    protected override void OnAfterStateChanged(EntityState _newState)
    {
        // State changes are ignored with no view or during initialisation.
        if (ViewObject == null || IsInitializing) return;

        if (_newState == EntityState.IDLE)
        {
            DisapplyOnStop();
            MoveStop();
            // Rejecting the quest also frees the slot and starts the quest timer through
            // CompleteQuest.
            TryRejectQuest();
        }
        else
        {
            StartMoving();
            // Quests are taken only once the player is loaded. Before that, the static after-load
            // handler assigns them.
            if (Player.Loaded)
                TakeQuest();
        }
    }
}
