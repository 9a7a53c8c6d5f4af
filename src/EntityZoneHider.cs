/*
 * Turns off clicking on its map object during Init. Once its owning area reports it is unlocked,
 * it unsubscribes and destroys itself.
 */
using Mimenia.SDK.Entities;

[HideEntities]
public class EntityZoneHider : EntityBase
{
    Area Owner;

    protected override void Init()
    {
        GetData<ComponentMapObjectData>().IsClickableSet(this, false);


        var bounds = ComponentMapObject.GetBounds(this);
        if (bounds == null)
        {
            return;
        }
    }

    void Suicide(bool _unlocked)
    {
        if (!_unlocked)
        {
            return;
        }
        Owner.OnUnlocked -= Suicide;
        Destroy(false, true);
    }
}
