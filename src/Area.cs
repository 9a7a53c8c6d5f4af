/*
 * Represents one purchasable map zone and runs its unlock flow: requirement check, payment, an
 * optional countdown, then the reward. DoUnlock either starts payment or, once a running timer has
 * elapsed, opens the zone through Set. On its first call, Set resolves the zone's grid nodes and
 * stamps them with the zone index. Set then refreshes clickability for the zone and its
 * neighbours, which raises the per-zone OnUnlocked and the static OnGlobalUnlocked events. The
 * static constructor hooks OnGlobalUnlocked so that entities owned by the zone follow its state.
 * Saving keeps only zones that are not open by default and are either unlocked or timing; loading
 * resets each zone with BeforeDeserialize before the static Deserialize restores the saved
 * entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using Mimenia.SDK.Plugins;
using Mimenia.SDK.Tools;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Because of ExecuteInEditMode, Awake also runs in the editor, so Transform and entity2area are
/// filled there too.
/// </summary>
[ExecuteInEditMode]
[SelectionBase]
public class Area : MonoBehaviour
{
    /// <summary>
    /// Ключ - это id сущности, а значение - это зона, которой принадлежит эта сущность
    /// </summary>
    public static readonly Dictionary<ushort, Area> entity2area;

    /// <summary>
    /// Runs once, before the type is first used. It sizes the entity map for 200 entries and
    /// attaches ReenableEntities to OnGlobalUnlocked, so every zone status broadcast reaches the
    /// entities that zone owns.
    /// </summary>
    static Area()
    {
        entity2area = new Dictionary<ushort, Area>(200);
        OnGlobalUnlocked += ReenableEntities;
    }

    /// <summary>
    /// Only Normal zones are added to or removed from AreaManager.AreasUnlocked. Frozen zones also
    /// make their owned entities non-draggable on each broadcast.
    /// </summary>
    public AreaMode Mode = AreaMode.Normal;

    /// <summary>
    /// Зона открыта по-умолчанию
    /// </summary>
    [Tooltip("Если проставлена, то зона будет открыта по-умолчанию.")]
    public bool UnlockedByDefault;

    /// <summary>
    /// Необходимый уровень населения для покупки
    /// </summary>
    [Tooltip("Необходимый уровень населения для покупки")]
    public short Population = 0;

    /// <summary>
    /// Минимальный уровень для покупки
    /// </summary>
    [Tooltip("Минимальный уровень для покупки")]
    public byte Level = 1;

    /// <summary>
    /// Стоимость разблокирования
    /// </summary>
    [SerializeField]
    [Tooltip("Стоимость разблокирования")]
    private List<Item> price = new List<Item>();

    /// <summary>
    /// Время на открытие территории
    /// </summary>
    [SerializeField]
    [Tooltip("Время на открытие территории")]
    private int unlockTime = 0;


    /// <summary>
    /// Награда за разблокирование
    /// </summary>
    [SerializeField]
    [Tooltip("Награда за разблокирование")]
    private List<Item> reward = new List<Item>();

    /// <summary>
    /// Shortcut to the manager singleton, which is assigned in AreaManager.Awake.
    /// </summary>
    public static AreaManager AreaManager => AreaManager.instance;

    /// <summary>
    /// Группы, к которым относится территория
    /// </summary>
    [HideInInspector]
    [Tooltip("Группы, к которым относится территория")]
    public uint GroupMask = 1;

    /// <summary>
    /// Serialized so the id survives scene saves; -1 means no id has been assigned yet.
    /// </summary>
    [SerializeField]
    private int index = -1;

    public int Index
    {
        get
        {
            // The first read takes the next id from AreaManager.GetFreeID and keeps it from then
            // on; for example, with maxID at 4 an unassigned zone receives 5.
            if (index == -1)
            {
                index = AreaManager.instance.GetFreeID();
            }

            return index;
        }
    }


    [SerializeField]
    [Tooltip("Скрывать забор")]
    private bool hideFence = false;

    /// <summary>
    /// Скрывать забор
    /// </summary>
    public bool HideFence => hideFence;

    /// <summary>
    /// Price and Reward pass the serialized lists through the active controller, which may replace
    /// them; the default AreaManager returns them unchanged.
    /// </summary>
    public List<Item> Price => AreaManager.Controller.GetAreaPrice(this, price);

    public List<Item> Reward => AreaManager.Controller.GetAreaReward(this, reward);

    /// <summary>
    /// Captures the unlock duration when payment succeeds, so the total shown stays fixed while the
    /// timer runs. A value of -1 or 0 makes UnlockTime ask the controller instead.
    /// </summary>
    private int unlockTimeCached = -1;
    public int UnlockTime
    {
        get
        {
            if (unlockTimeCached > 0) return unlockTimeCached;
            return AreaManager.Controller.GetAreaUnlockTime(this, unlockTime);
        }
    }

    public bool CheckUnlockable()
    {
        return AreaManager.Controller.GetAreaUnlockable(this);
    }

    /// <summary>
    /// Связанные зоны, которые не контактируют напрямую
    /// </summary>
    [SerializeField]
    [Tooltip("Связанные зоны, которые не контактируют напрямую")]
    private Area[] CustomNeighbours = new Area[0];

    public List<Area> Neighbours = new List<Area>(0);

    /// <summary>
    /// По зоне можно кликать, даже если соседи не открыты
    /// </summary>
    [Tooltip("По зоне можно кликать, даже если соседи не открыты")]
    public bool EnabledForClick;

    public bool EnabledForOpen
    {
        // True only for a locked zone with at least one unlocked neighbour; Find returns an Area,
        // and Unity's implicit bool conversion treats a missing one as false.
        get { return !Unlocked && Neighbours.Find((_a) => _a.Unlocked); }
    }

    /// <summary>
    /// Entity ids that belong to this zone. Awake maps them to this zone in entity2area, and
    /// ReenableEntities updates their clickability.
    /// </summary>
    public ushort[] OwnedEntities = new ushort[0];

    /// <summary>
    /// These static events are raised for any zone, so each subscriber receives the zone whose
    /// timer started or ended.
    /// </summary>
    public static System.Action<Area> OnTimerBegin;
    public static System.Action<Area> OnTimerEnd;


    public static Area GetDefaultArea(ushort _entityId)
    {
        // Looks up the zone that Awake registered for this entity id.
        return entity2area.GetOrDefault(_entityId);
    }

    public enum AreaMode
    {
        Normal,
        Frozen,
        Blocker
    }

    private long unlockFinishTime;

    public bool Unlocked { get; private set; }

    public long UnlockFinishTime
    {
        get { return unlockFinishTime; }
        // A future value raises OnTimerBegin and starts a once-a-second poll that raises
        // OnTimerEnd after the time passes. Zero or a past value stops every coroutine on this
        // component, including that poll. For example, at Clocks.time 1000 a value of 1060 starts
        // the timer.
        set
        {
            unlockFinishTime = value;
            if (value > Clocks.time)
            {
                OnTimerBegin.Execute(this);
                StartCoroutine(RWaitForTimer());
            }
            else
            {
                StopAllCoroutines();
            }
        }
    }

    [Obsolete("Use Price instead")]
    public List<Item> ItemPrice => Price;

    /// <summary>
    /// Sums BasicPrice times Count over the controller's price list; for example, three items worth
    /// 10 each plus one worth 50 give 80.
    /// </summary>
    public int BasicPrice
    {
        get
        {
            int price = 0;
            foreach (Item item in Price)
                price += item.Data.BasicPrice * item.Count;
            return price;
        }
    }

    #region Path data

    public static event Action<Area, bool> OnGlobalUnlocked;

    public event Action<bool> OnUnlocked;


    /// <summary>
    /// Grid node indices stored with the scene; GetNodes turns them into node references on the
    /// first call to Set.
    /// </summary>
    [SerializeField]
    private int[] nodesSerialized = new int[0];

    private List<GridNode> nodes;
    public List<GridNode> Nodes => nodes;

    #endregion

    #region

    /// <summary>
    /// Cached in Awake; Center and ZoneBorder read and write the position through it.
    /// </summary>
    [System.NonSerialized]
    public Transform Transform;

    public Vector3 Center
    {
        get { return Transform.position; }
        set { Transform.position = value; }
    }

    public Vector3 Size;

    /// <summary>
    /// A box centred on the zone's position, with Size as its full extent on each axis.
    /// </summary>
    public Bounds ZoneBorder
    {
        get { return new Bounds(Transform.position, Size); }
        set
        {
            Transform.position = value.center;
            Size = value.size;
        }
    }

    #endregion


    /// <summary>
    /// Recomputed by ApplyUnlockStatus; AreaManager checks it before reacting to a click.
    /// </summary>
    public bool IsClickable { get; private set; }
    public GameObject AreaFence { get; set; }

    private void Awake()
    {
        // Registers every owned entity under this zone so that GetDefaultArea can find it.
        Transform = transform;

        foreach (ushort entityId in OwnedEntities)
        {
            entity2area.Replace(entityId, this);
        }
    }

    /// <summary>
    /// Включаем коллайдеры
    /// </summary>
    private static void ReenableEntities(Area _area, bool _unlocked)
    {
        // Entities that cannot be found are skipped. Each entity that has map data takes its
        // clickability from this zone and its unlock flag, and in a Frozen zone it is also made
        // non-draggable.
        EntitiesController _entitiesController = Player.Active.Entities;
        foreach (ushort entityId in _area.OwnedEntities)
        {
            EntityBase _entityBase = _entitiesController.GetEntityByID(entityId);
            if (_entityBase == null) continue;
            ComponentMapObjectData _entityMapData = _entityBase.GetData<ComponentMapObjectData>();
            if (_entityMapData != null)
            {
                _entityMapData.IsClickableSet(_area, _unlocked);
                if (_area.Mode == AreaMode.Frozen)
                {
                    _entityMapData.IsDraggable = false;
                }
            }
        }
    }

    public bool DoUnlock()
    {
        if (Unlocked) return false;
        // Timer phase: with a finish time set, the zone opens only once Clocks.time reaches it;
        // before that the method returns false.
        if (UnlockFinishTime > 0)
        {
            if (Clocks.time >= UnlockFinishTime)
            {
                // Clearing the finish time first also stops the poll coroutine through the setter;
                // resetting the cache makes UnlockTime ask the controller again.
                UnlockFinishTime = 0;
                unlockTimeCached = 0;
                Set(true);

                ToggleHighlight(false);

                if (Unlocked)
                {
                    ClickerObjectBase.PlayPuff(transform.position, "Puff");
                }

                TakeReward();

                return true;
            }

            return false;
        }
        else
        {
            // The zone's level and population are asked for before its price.
            if (!CheckUnlockable()) return false;
            List<Item> _items = Price;
            Payment.Pay(_items, phase: StatisticTag.BUY, onSuccess: () =>
            {
                // The duration is cached before the finish time is set, so the progress window
                // reads the same total. For example, a 300 second unlock started at time 1000
                // finishes at 1300.
                int unlockTime = UnlockTime;
                unlockTimeCached = UnlockTime;
                if (unlockTime > 0)
                {
                    UnlockFinishTime = Clocks.time + UnlockTime;
                }
                else
                {
                    // A zero duration opens the zone immediately and grants the reward inside the
                    // same callback.
                    UnlockFinishTime = 0;
                    Set(true);

                    ToggleHighlight(false);

                    TakeReward();
                }
            }, gameObject: AreaManager.instance.gameObject);

            return true;
        }
    }

    private void TakeReward()
    {
        // AddItems runs between EffectDelayBegin and EffectDelayEnd so that the effects it
        // produces are collected. They are then rebound to this zone's GameObject and played.
        Player.Current.Items.EffectDelayBegin();
        Player.Current.Items.AddItems(Reward, AreaManager.instance.gameObject, StatisticTag.SLOTBUY, ProcessMethod.NoCheck, DisplayType.Normal);
        PlayerItems.EffectStack _effectStack = Player.Current.Items.EffectDelayEnd();
        foreach (var effect in _effectStack.Stack)
        {
            effect.Object = this.gameObject;
        }

        Player.Current.Items.EffectDelayExecute(_effectStack);
    }

    /// <summary>
    /// Устанавливает разблокировку
    /// </summary>
    public void Set(bool _unlocked, bool _applyColliders = true)
    {
        // Node lookup and navigation tagging happen only while nodes is still null; later calls
        // just change the flag and, when asked, refresh colliders. Loading passes false here and
        // relies on AreaManager.Apply for a single refresh pass afterwards.
        Unlocked = _unlocked;
        if (nodes == null)
        {
            GetNodes();
            ApplyNavArea(index);
        }

        if (_applyColliders)
        {
            Apply();
        }
    }


    private IEnumerator RWaitForTimer()
    {
        // Waits one frame before the first check and then polls every second, so OnTimerEnd can
        // arrive up to about a second after the finish time.
        yield return null;
        WaitForSeconds waiter = new WaitForSeconds(1f);
        while (Clocks.time < UnlockFinishTime)
        {
            yield return waiter;
        }

        OnTimerEnd.Execute(this);
    }

    public void SpeedUp()
    {
        // Does nothing unless a timer is still running.
        if (UnlockFinishTime <= 0 || Clocks.time >= UnlockFinishTime) return;
        {
            // The cost is bank currency, priced by GamePricing from the finish time. If removing
            // it fails, the bank page opens and the timer is left unchanged.
            Item _item = new Item(ItemDatabase.instance.bankCurrency, GamePricing.SpeedUpPrice(UnlockFinishTime));

            if (!Player.Current.Items.RemoveItem(_item, AreaManager.instance.gameObject, StatisticTag.SPEEDUP))
            {
                UIBank.ShowPage(Player.Current.Items.Gems.id, StatisticTag.RECIPE_SPEEDUP);
                return;
            }

            // Setting the finish time to now stops coroutines through the setter. The zone itself
            // opens on the next DoUnlock, which sees the time as reached.
            UnlockFinishTime = Clocks.time;
            StopAllCoroutines();
            OnTimerEnd.Execute(this);
        }
    }

    public void ToggleHighlight(bool show)
    {
        if (show) AreaHighlight.instance.ShowHighlight(this);
        else AreaHighlight.instance.HideHighlight();
    }

    public void Apply(bool _recursive = true)
    {
        ApplyUnlockStatus();
        // With _recursive false only this zone is refreshed; AreaManager.Apply passes false
        // because it visits every zone itself.
        if (_recursive)
        {
            foreach (Area _area in Neighbours)
            {
                _area.ApplyUnlockStatus();
            }
        }
    }


    private void ApplyUnlockStatus()
    {
        // Clickable when locked and flagged EnabledForClick, or when openable from an unlocked
        // neighbour. For example, a locked zone with EnabledForClick off and one unlocked
        // neighbour is clickable.
        IsClickable = (!Unlocked && EnabledForClick) || EnabledForOpen;

        if (Mode == AreaMode.Normal)
        {
            if (Unlocked) AreaManager.instance.AreasUnlocked.AddOnce(this);
            else AreaManager.instance.AreasUnlocked.Remove(this);
        }

        // Both events fire on every refresh, even when Unlocked has not changed.
        OnUnlocked.Execute(Unlocked);
        OnGlobalUnlocked.Execute(this, Unlocked);
    }

    #region Save/Load

    public JsonObject Serialize()
    {
        // Null tells AreaSavedata to skip zones that are open by default and locked zones without
        // a timer.
        if (UnlockedByDefault) return null;
        if (!Unlocked && UnlockFinishTime <= 0) return null;

        JsonObject data = new JsonObject();

        // Each entry stores the zone index under i; while a timer runs it also stores the finish
        // time under t and the cached duration under tc.
        data["i"] = Index;
        if (UnlockFinishTime > 0)
        {
            data["t"] = UnlockFinishTime;
            data["tc"] = unlockTimeCached;
        }

        return data;
    }

    public void BeforeDeserialize()
    {
        // Returns the zone to its default state: the timer and cache are cleared, which stops
        // coroutines, and any fence object is destroyed. Unlocked is then set without refreshing
        // colliders.
        UnlockFinishTime = 0;
        unlockTimeCached = 0;
        if (AreaFence != null)
            Destroy(AreaFence.gameObject);
        Set(UnlockedByDefault, false);
    }

    public static void Deserialize(object _data)
    {
        Area _area;
        long _unlockFinishTime;

        // Accepts either a JSON object with i and an optional t, or a bare value cast to an index.
        if (_data is JsonObject data)
        {
            _area = AreaManager.instance[data.Get("i", -1)];
            _unlockFinishTime = data.Get("t", 0L);
        }
        else
        {
            _area = AreaManager.instance[_data.Cast(-1)];
            _unlockFinishTime = 0L;
        }

        // The manager's indexer returns null for an unknown index, and that entry is ignored. A
        // positive t restarts the timer through the setter; otherwise the zone is marked unlocked.
        if (_area != null)
        {
            if (_unlockFinishTime > 0L)
            {
                _area.UnlockFinishTime = _unlockFinishTime;
            }
            else _area.Set(true, false);
        }
    }

    #endregion

    public void Deserialize()
    {
        // Opens the zone outright, clearing any timer, without refreshing colliders.
        UnlockFinishTime = 0;
        unlockTimeCached = 0;
        Set(true, false);
    }

    #region Tools

    /// <summary>
    /// Находит все узлы навигации, попадающие в зону
    /// </summary>
    private void GetNodes()
    {
        // Each stored id is used as a position in the active grid graph's node array.
        GridGraph grid = AstarPath.active.astarData.gridGraph;


        nodes = new List<GridNode>(nodesSerialized.Length);

        foreach (int id in nodesSerialized)
        {
            nodes.Add(grid.nodes[id]);
        }
    }

    /// <summary>
    /// Ставит метку зоны для navigation'a
    /// </summary>
    /// <param name="index">Индекс зоны</param>
    private void ApplyNavArea(int index)
    {
        // Stamps each node's area with the zone index and writes the same index into MapSimple
        // over ZoneBorder, the map that AreaManager queries with AreaGet.
        foreach (GraphNode item in nodes)
        {
            item.area = index;
        }

        MapSimple.Instance.AreaSet(ZoneBorder, index);
    }

    #endregion

    #region Utility


    public bool IsInside(Vector3 _position)
    {
        return _position.IsInside(ZoneBorder);
    }

    public bool IsInside(Bounds _bounds)
    {
        // Shrinks the tested box by 0.05 on each axis, so boxes that only touch the border do not
        // count; a 2 by 2 by 2 box is tested as 1.95 on each side.
        return ZoneBorder.Intersects(new Bounds(_bounds.center, _bounds.size - Vector3.one * 0.05f));
    }

    #endregion
}
