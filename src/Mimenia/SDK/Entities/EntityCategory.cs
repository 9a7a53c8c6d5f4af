namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Category of a database entity; stored as a byte (EntityData.GetCategoryID).
    /// </summary>
    public enum EntityCategory : byte
    {
        None,
        House,
        Farm,
        Factory,
        Work,
        Customer,
        Decoration,
        Fence,
        Bonuses,
        MaxPopulation,
        Garbage
    }
}
