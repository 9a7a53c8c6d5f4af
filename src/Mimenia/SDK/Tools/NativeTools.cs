using System;
using UnityEngine;

namespace Mimenia.SDK.Tools
{
    /// <summary>
    /// What the device tells about itself: its id, the package that installed the game, and
    /// whether that is a store (isLegal).
    /// </summary>
    public static class NativeTools
    {
        public const string UnknownInstaller = "unknown";

        /// <summary>
        /// Installer packages of the stores the game ships to.
        /// </summary>
        private static readonly string[] StoreInstallers =
        {
            "com.android.vending",
            "com.amazon.venezia",
            "com.sec.android.app.samsungapps",
            "com.farsitel.bazaar",
            "com.xiaomi.market",
        };

        public static string IMEI => SystemInfo.deviceUniqueIdentifier;

        /// <summary>
        /// The package that installed the game, as the device's package manager reports it. This build
        /// has no package manager and nothing installed it, so it reads "unknown".
        /// </summary>
        public static string InstallerId => UnknownInstaller;

        /// <summary>
        /// True only when a store installed the game.
        /// </summary>
        public static bool isLegal => Array.IndexOf(StoreInstallers, InstallerId) >= 0;

        public static void QuitApplication()
        {
            Application.Quit();
        }
    }
}
