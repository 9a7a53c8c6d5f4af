/*
 * Creates a world item object from Item at Position and completes at once.
 */
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;
using UnityEngine;

/// <summary>
/// Спавнит предмет, указанный в инспекторе
/// </summary>
public class TutorialActionSpawnItem : TutorialAction
{
    public const string Name = "Misc/SpawnItem";

    public Item Item;
    [VectorPositioner] public Vector3 Position;

    protected override string Autoname()
    {
        // Appends the item's data name and count, for example " Apple x 3". Nothing is added when
        // Item or its data is unset.
        return base.Autoname() + (Item != null && Item.Data != null ? " " + Item.Data.name + " x " + Item.Count : string.Empty);
    }

    protected override void Begin()
    {
        ItemObject.Create(Item, Position);
        Complete();
    }
}
