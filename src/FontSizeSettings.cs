/*
 * Maps fonts to allowed sizes and snaps a Text's size to the nearest allowed one. The first
 * enabled instance becomes Instance, in edit mode as well.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class FontSizeSettings : MonoBehaviour
{
    public static FontSizeSettings Instance { get; private set; }

    [Serializable]
    public class Setting
    {
        public Font Font;
        public int[] AllowedSizes;
    }

    public Setting[] Settings = new Setting[0];

    void OnEnable()
    {
        // A second instance does not replace the first while the first is enabled.
        if(Instance == null) Instance = this;
    }

    void OnDisable()
    {
        if(Instance == this) Instance = null;
    }

    public Setting GetSettings(Font _font)
    {
        // First entry for the font, or null if the font has none.
        return Array.Find(Settings, t => t.Font == _font);
    }

    public void Normalize(Text _text)
    {
        var settings = GetSettings(_text.font);
        if (settings == null) return;
        var size = _text.fontSize;
        var nearestDistance = int.MaxValue;

        foreach (var allowedSize in settings.AllowedSizes)
        {
            var distance = Math.Abs(allowedSize - _text.fontSize);
            // Strict comparison keeps the earlier size on ties: with allowed [10, 14] and size 12,
            // the result is 10. An empty list keeps the size but still turns off best fit.
            if (distance >= nearestDistance) continue;
            nearestDistance = distance;
            size = allowedSize;
        }
        _text.fontSize = size;
        _text.resizeTextForBestFit = false;
    }
}
