namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// What a building's job queue does (ComponentJobQueueSettings.CraftType).
    /// </summary>
    public enum EntityJobCategory : byte
    {
        None,
        Farm,
        Craft
    }
}
