/*
 * Extension methods that read single options out of a WindowBase.WindowSettings value, so window
 * code can write settings.IsSecondary() instead of masking by hand. Each method ANDs the value
 * with one flag and returns true when the result is greater than zero.
 */
using UnityEngine;


namespace Mimenia.SDK.GUI
{
    public static class _WindowssHelper
    {
        /// <summary>
        /// A zero settings value makes every check here return false, because the AND of zero with
        /// any flag is zero.
        /// </summary>
        public static bool IsManualCloseOnly(this WindowBase.WindowSettings _settings)
        {
            return (_settings & WindowBase.WindowSettings.manualCloseOnly) > 0;
        }
        public static bool IsNoCloseallOnOpen(this WindowBase.WindowSettings _settings)
        {
            return (_settings & WindowBase.WindowSettings.noCloseallOnOpen) > 0;
        }
        public static bool IsHideDarkBack(this WindowBase.WindowSettings _settings)
        {
            return (_settings & WindowBase.WindowSettings.hideDarkBack) > 0;
        }
        public static bool IsTransparentBack(this WindowBase.WindowSettings _settings)
        {
            return (_settings & WindowBase.WindowSettings.transparentBack) > 0;
        }
        public static bool IsVignetteBack(this WindowBase.WindowSettings _settings)
        {
            return (_settings & WindowBase.WindowSettings.vignetteBack) > 0;
        }
        public static bool IsHideMainUI(this WindowBase.WindowSettings _settings)
        {
            return (_settings & WindowBase.WindowSettings.hideMainUI) > 0;
        }
        public static bool IsCloseByAnyOpen(this WindowBase.WindowSettings _settings)
        {
            return (_settings & WindowBase.WindowSettings.closeByAnyOpen) > 0;
        }
        public static bool IsSecondary(this WindowBase.WindowSettings _settings)
        {
            return (_settings & WindowBase.WindowSettings.secondary) > 0;
        }
    }
}
