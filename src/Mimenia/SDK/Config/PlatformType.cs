namespace Mimenia.SDK.Config
{
    /// <summary>
    /// Store/platform as a sequential number: the bit index of the same name in PlatformTypes
    /// (PlatformTypes value = 1 &lt;&lt; PlatformType value).
    /// </summary>
    public enum PlatformType
    {
        ANDROID = 0,
        AMAZON = 1,
        IOS = 2,
        WEB = 3,
        EDITOR = 4,
        SAMSUNG = 5,
        BAZAAR = 6,
        XIAOMI = 7,
    }
}
