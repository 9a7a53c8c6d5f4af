/*
 * Platforms this Facebook layer tells apart; Unknown is the zero default.
 */
namespace Facebook.Unity
{
    internal enum FacebookUnityPlatform
    {
        Unknown = 0,
        Android = 1,
        IOS = 2,
        WebGL = 3,
        WebPlayer = 4
    }
}
