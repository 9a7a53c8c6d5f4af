/*
 * Spawns either database entities or copies of a prefab at Position, and with SetTarget replaces
 * the owner's targets with them. In entity mode it tops the map up to Count entities of the type
 * and prepares views for the existing ones. In prefab mode it instantiates Count copies every
 * time, records them per root controller and destroys them in RootOnStop when that root stops.
 */
using System.Collections.Generic;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tutorial;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Спавнит сущность/объект
/// </summary>
public class TutorialActionSpawn : TutorialAction
{
    public const string Name = "Entities/Spawn";

    public Option SpawnType;

    [DatabaseEntryFilter]
    public EntityData Entity;

    public GameObject Object;

    [Tooltip("Количество сущностей, которые должны быть на карте.")]
    public byte Count = 1;

    [VectorPositioner] public Vector3 Position;

    public bool SetTarget;

    public bool ForcePosition;

    protected override void Begin()
    {
        Vector3 position = Position;

        if (SetTarget)
        {
            Owner.Targets.Clear();
            Owner.UITargets.Clear();
        }

        switch (SpawnType)
        {
            case Option.Entity:

                List<EntityBase> entities = Player.Current.Entities.GetEntities(Entity);
                // Creates only the shortfall: Count 3 with 1 existing gives i = 2 and 1, so two
                // new entities. When Count is at or below the existing number, nothing is created.
                for (int i = Count - 1; i >= entities.Count; i--)
                {
                    EntityBase newEntity = EntityBase.Create(Entity, position);
                    if (SetTarget)
                        Owner.Targets.Add(newEntity);

                    newEntity.ViewObjectCreate();

                    if (ForcePosition)
                        newEntity.ViewObjectWorldPosition = position;
                }

                // Existing entities of the type are prepared too and, with SetTarget, also
                // targeted, so targets are not limited to the new ones.
                foreach (EntityBase entity in entities)
                {
                    entity.ViewObjectCreate(position);

                    if (SetTarget)
                        Owner.Targets.Add(entity);

                    if (ForcePosition)
                        entity.ViewObjectWorldPosition = position;
                }

                break;
            case Option.GameObject:
                // Removing before adding keeps a single RootOnStop hook however many times prefabs
                // are spawned under this root.
                Root.OnStopEvent -= RootOnStop;
                Root.OnStopEvent += RootOnStop;
                List<GameObject> buffer = SpawnPool.GetOrNew(Root);
                for (int i = Count - 1; i >= 0; i--)
                {
                    GameObject go = Instantiate(Object);
                    go.transform.position = position;
                    buffer.Add(go);
                    if (SetTarget)
                        Owner.UITargets.Add(go);
                }

                break;
        }

        if (SetTarget)
            GameCamera.UpdateRestrictions();

        Complete();
    }

    private static void RootOnStop(ITutorialStageController _tutorialStageController)
    {
        _tutorialStageController.OnStopEvent -= RootOnStop;

        List<GameObject> pool = SpawnPool.GetOrDefault(_tutorialStageController);

        if (pool == null)
            return;

        foreach (GameObject entityData in pool)
        {
            // Objects already destroyed elsewhere compare equal to null in Unity and are skipped.
            if (entityData != null)
                Destroy(entityData);
        }

        SpawnPool.Remove(_tutorialStageController);
    }

    private static readonly Dictionary<ITutorialStageController, List<GameObject>> SpawnPool =
            new Dictionary<ITutorialStageController, List<GameObject>>();

    public enum Option
    {
        Entity,
        GameObject
    }
}
