/*
 * Stops a map object from being dragged, and leaves it out of saves while it stays near its
 * default spot.
 */
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Quests;
using UnityEngine;

public class EntityStatic : EntityBase
{
    protected ComponentMapObjectData Map;

    protected override void Init()
    {
        base.Init();

        Map = GetData<ComponentMapObjectData>();

        if (Map != null)
        {
            Map.IsDraggable = false;
        }
    }

    public override JsonObject Serialize()
    {
        var pos = EntitiesController.GetDefaultPosition(ID);
        if (pos != null)
        {
            var offset = pos.Value - ViewObjectPosition;
            // The squared distance is compared, so the cutoff is about 0.22 units; a null result
            // means nothing is saved.
            if (offset.sqrMagnitude < 0.05f)
            {
                return null;
            }
        }
        return base.Serialize();
    }
}
