namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Whether an entity stands on the map or moves on it.
    /// </summary>
    public enum EntityType : byte
    {
        Static,
        Dynamic
    }
}
