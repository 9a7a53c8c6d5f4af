/*
 * Holds the per-language font swap tables and exposes the most recently enabled instance through
 * static accessors. It also runs in edit mode, so lookups resolve outside play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LanguageFontSwapperSettings : MonoBehaviour
{
    [SerializeField]
    SwapInfo[] swappers = new SwapInfo[0];

    void OnEnable()
    {
        instance = this;
        // Allowed in play mode only; the class also runs in edit mode.
        if (Application.isPlaying)
            DontDestroyOnLoad(gameObject);
    }
    static LanguageFontSwapperSettings instance;
    public static SwapInfo[] Swappers { get { return instance != null ? instance.swappers : null; } }

    /// <summary>
    /// Returns the first entry whose Code matches, or null when no instance is enabled or no entry
    /// matches.
    /// </summary>
    public static SwapInfo GetInfo(LanguageCode _code)
    {
        if (instance == null)
            return null;
        foreach (var s in instance.swappers)
            if (s.Code == _code)
                return s;
        return null;
    }

    [System.Serializable]
    public class SwapInfo
    {
        public LanguageCode Code;
        public SwapTarget[] Swaps = new SwapTarget[1];
    }
    [System.Serializable]
    public class SwapTarget
    {
        public Font Source;
        public Font Target;
        /// <summary>
        /// A value of zero or below, such as the default -1, leaves the font size unchanged.
        /// </summary>
        public float fontResize = -1f;
    }
}
