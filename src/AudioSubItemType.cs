/// <summary>
/// Specifies the type of innermost item in audio sections
/// </summary>
public enum AudioSubItemType
{
    /// <summary>
    /// Audio clip
    /// </summary>
    Clip,
    /// <summary>
    /// Audio item that combine audio clips
    /// </summary>
    Item
}
