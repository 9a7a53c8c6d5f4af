/*
 * Fills the owning tutorial's entity target list by looking up entities by instance id, by
 * database entry or by category. It then reorders the list and prepares each target's view and
 * colliders. With AutoUpdate, the action is kept in a static table keyed by its root stage
 * controller, and static entity create and destroy hooks re-run the lookup for every recorded
 * action until that root stops. GetTargets and SortTargets are public static helpers that work on
 * any list.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using JetBrains.Annotations;
using UnityEngine;

public class TutorialActionSetTarget : TutorialAction
{
    public const string Name = "Targets/EntitySelect";

    public const string Description =
            "Выбирает сущность/сущности на карте по определённому условию. Найденные сущности используются в других функциях.";

    /// <summary>
    /// A static constructor runs once per type, so these hooks are attached a single time and never
    /// detached here. They only affect actions present in Listeners.
    /// </summary>
    static TutorialActionSetTarget()
    {
        EntityBase.OnEntityCreate += OnCreate;
        EntityBase.OnEntityDestroy += OnDestroy;
    }

    public ushort[] Data = new ushort[1];

    public SortType Type;

    public OrderType Order;

    [Tooltip("Автоматически обновлять список целей при изменении их числа на карте")]
    public bool AutoUpdate;


    /// <summary>
    /// Holds at most one auto-updating action per root controller. A later selection under the same
    /// root either takes the slot or, without AutoUpdate, empties it.
    /// </summary>
    private static readonly Dictionary<ITutorialStageController, TutorialActionSetTarget> Listeners =
            new Dictionary<ITutorialStageController, TutorialActionSetTarget>(32);

    protected override string Autoname()
    {
        // The generated name shows only the first key, as a raw id, a database entry or a category
        // name.
        if (Data.Length == 0)
            return base.Autoname();

        switch (Type)
        {
            case SortType.ByID:
                return base.Autoname() + ": " + Data[0];
            case SortType.ByEntity:
                return base.Autoname() + ": " + EntityDatabase.instance[Data[0]];
            case SortType.ByCategory:
                return base.Autoname() + ": " + (EntityCategory) Data[0];
        }

        return base.Autoname();
    }

    protected override void Begin()
    {
        GetTargets(Owner.Targets, Type, Order, Data);

        foreach (EntityBase target in Owner.Targets)
        {
            // Each target gets a view object, and its colliders are requested if it has map-object
            // data. Targets still without a view get no collider request.
            target.ViewObjectCreate();

            if (target.ViewObject == null)
                continue;

            ComponentMapObjectData mapComponent = target.GetData<ComponentMapObjectData>();
            if (mapComponent != null)
                mapComponent.mapObject.RequestColliders();
        }

        GameCamera.UpdateRestrictions();
        Complete();

        // Without AutoUpdate, any auto-updating selection recorded earlier for this root is
        // dropped, so its list stops being refreshed.
        if (AutoUpdate)
        {
            Root.OnStopEvent += OnStop;
            Listeners.Replace(Root, this);
        }
        else
        {
            Root.OnStopEvent -= OnStop;
            Listeners.Remove(Root);
        }
    }

    private static void OnDestroy(EntityBase @entityBase, bool b)
    {
        UpdateTargets();
    }

    private static void OnCreate(EntityBase entityBase)
    {
        UpdateTargets();
    }

    private static void OnStop([NotNull] ITutorialStageController tutorialStageController)
    {
        Listeners.Remove(tutorialStageController);
        tutorialStageController.OnStopEvent -= OnStop;
    }

    /// <summary>
    /// Called on every entity creation or destruction. It refills and re-sorts each recorded
    /// owner's Targets, but unlike Begin it creates no views and requests no colliders.
    /// </summary>
    private static void UpdateTargets()
    {
        foreach (TutorialActionSetTarget action in Listeners.Values)
            GetTargets(action.Owner.Targets, action.Type, action.Order, action.Data);
    }

    /// <summary>
    /// Clears _list first, so it holds only the fresh result. Unknown ids and null query results
    /// add nothing, and a repeated key adds its matches again: Data {7, 7} by ID yields entity 7
    /// twice.
    /// </summary>
    public static void GetTargets(List<EntityBase> _list, SortType Type, params ushort[] Data)
    {
        _list.Clear();

        foreach (ushort id in Data)
        {
            switch (Type)
            {
                case SortType.ByID:
                    EntityBase entityByID = Player.Current.Entities.GetEntityByID(id);
                    if (entityByID != null)
                        _list.Add(entityByID);
                    break;
                case SortType.ByEntity:
                    List<EntityBase> entities = Player.Current.Entities.GetEntities(EntityDatabase.instance[id]);
                    if (entities != null)
                        _list.AddRange(entities);
                    break;
                case SortType.ByCategory:
                    List<EntityBase> categoryEntities = Player.Current.Entities.GetEntities((EntityCategory) id);
                    if (categoryEntities != null)
                        _list.AddRange(categoryEntities);
                    break;
            }
        }
    }

    public static void GetTargets(List<EntityBase> _list, SortType Type, OrderType _order, params ushort[] Data)
    {
        GetTargets(_list, Type, Data);
        SortTargets(_list, _order);
    }

    public static void SortTargets([NotNull] List<EntityBase> _list, OrderType _order)
    {
        if (_order == OrderType.NoChanged)
            return;

        switch (_order)
        {
            case OrderType.Random:
                // Each round moves a random remaining element to the output. Integer Random.Range
                // excludes its upper bound, so every index of result is reachable.
                List<EntityBase> result = new List<EntityBase>(_list);
                _list.Clear();
                while (result.Count > 0)
                {
                    int rand = Random.Range(0, result.Count);
                    _list.Add(result[rand]);
                    result.RemoveAt(rand);
                }

                break;
            case OrderType.Reversed:
                List<EntityBase> copy = new List<EntityBase>(_list);
                _list.Clear();
                for (int i = copy.Count - 1; i >= 0; i--)
                    _list.Add(copy[i]);

                break;
            case OrderType.CameraDistance:
                // The pivot is read once, so every comparison uses the same point; entities are
                // sorted nearest first by squared distance.
                Vector3 pivot = GameCamera.instance.GetPivot();
                _list.Sort((_l, _r) => SortByDistance(_l, _r, pivot));

                break;
            case OrderType.LeftToRight:
                _list.Sort(SortL2R);
                break;
            case OrderType.RightToLeft:
                _list.Sort((e1, e2) => SortL2R(e2, e1));
                break;
        }
    }

    /// <summary>
    /// Orders entities by their projection on the camera's right axis. Example: with axis (1,0,0),
    /// e1 at x 3 and e2 at x -2 give 3 - (-2) = 5, sign 1, so e2 comes first.
    /// </summary>
    private static int SortL2R(EntityBase _e1, EntityBase _e2)
    {
        Vector3 cameraRightAxis = GameCamera.instance.camera.transform.right;
        float distance = Vector3.Dot(cameraRightAxis, _e1.ViewObjectPosition) -
                         Vector3.Dot(cameraRightAxis, _e2.ViewObjectPosition);

        return Math.Sign(distance);
    }

    private static int SortByDistance(EntityBase _e1, EntityBase _e2, Vector3 _center)
    {
        float distance = (_center - _e1.ViewObjectPosition).sqrMagnitude -
                         (_center - _e2.ViewObjectPosition).sqrMagnitude;

        return Math.Sign(distance);
    }

    public enum SortType : byte
    {
        ByEntity,
        ByID,
        ByCategory
    }

    /// <summary>
    /// The values are explicit and not in declaration order, and serialized fields store the
    /// number, so existing members must keep their numbers.
    /// </summary>
    public enum OrderType : byte
    {
        NoChanged = 0,
        Reversed = 4,
        LeftToRight = 1,
        RightToLeft = 2,
        Random = 3,

        CameraDistance = 5
    }
}
