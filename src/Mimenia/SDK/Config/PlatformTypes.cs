/*
 * Lists platforms; each nonzero value occupies its own single bit, and NONE is zero.
 */
namespace Mimenia.SDK.Config
{
    public enum PlatformTypes
    {
        NONE = 0,
        ANDROID = 1,
        AMAZON = 2,
        IOS = 4,
        WEB = 8,
        EDITOR = 16,
        SAMSUNG = 32,
        BAZAAR = 64,
        XIAOMI = 128,
    }
}
