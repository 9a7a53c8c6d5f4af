/*
 * Assigns start points and routes to customer entities as they are created, and draws those routes
 * in the editor. While the component is enabled, FillData is subscribed to
 * EntityBase.OnEntityCreate. For each created EntityCustomer it finds the Pathes entry whose Unit
 * matches the entity's EntityData and calls SetPath with a start point and that entry's Path. The
 * start point is the entry's CustomQuestPoint when it is set and not empty, and the shared
 * PlayerBase otherwise. OnDrawGizmosSelected draws that same start choice, linked to the route.
 */
using Mimenia.SDK.Entities;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using EntityCustomer = EntityCitizen;

public class CustomerSpawner : MonoBehaviour
{
    public UnitPath PlayerBase;

    [SerializeField]
    List<UnitPathInfo> Pathes = new List<UnitPathInfo>();

    [System.Serializable]
    class UnitPathInfo
    {
        [Header("NPC")]
        public EntityData Unit;
        [Header("Points")]
        public UnitPath Path;
        [CanBeNull]
        public UnitPath CustomQuestPoint;

        public UnitPathInfo()
        {
            Path = new UnitPath();
        }
    }

    void FillData(EntityBase _entity)
    {
        var mob = _entity as EntityCustomer;

        if (mob == null)
            return;

        UnitPathInfo pathInfo = Pathes.Find(t => t.Unit == mob.EntityData);

        if (pathInfo == null)
            return;

        // The first argument is the start point and the second is the route.
        mob.SetPath((pathInfo.CustomQuestPoint != null && !pathInfo.CustomQuestPoint.IsEmtpy()) ? pathInfo.CustomQuestPoint : PlayerBase, pathInfo.Path);
    }

    void AddLackingNPC()
    {
        List<DatabaseEntry> customers = EntityDatabase.instance.GetByCategory(EntityCategory.Customer);

        foreach (EntityData customer in customers)
        {
            // Customers that already have an entry are skipped, so repeated calls add no
            // duplicates; new entries start with an empty Path.
            if (Pathes.Find(t => t.Unit == customer) != null)
                continue;

            UnitPathInfo unitPathInfo = new UnitPathInfo() {
                Unit = customer,
            };

            Pathes.Add(unitPathInfo);
        }
    }

    void OnEnable()
    {
        // Paired with OnDisable, so a disabled spawner assigns no paths.
        EntityBase.OnEntityCreate += FillData;
    }

    void OnDisable()
    {
        EntityBase.OnEntityCreate -= FillData;
    }

    void OnDrawGizmosSelected()
    {
        foreach (var pathInfo in Pathes)
        {
            BoxCollider startPoint = (pathInfo.CustomQuestPoint != null && !pathInfo.CustomQuestPoint.IsEmtpy()) ? pathInfo.CustomQuestPoint.GetFirst() : PlayerBase.GetFirst();

            BoxCollider endPoint = pathInfo.Path.GetFirst();

            // The green line is drawn only when both ends have a first collider; the route's own
            // gizmos are drawn in either case.
            if (startPoint != null && endPoint != null)
            {
                Gizmos.color = Color.green;

                Gizmos.DrawLine(startPoint.GetPoint(), endPoint.GetPoint());
            }

            pathInfo.Path.DrawGizmos();
        }
    }
}
