/*
 * Keeps warm the dynamic-font glyphs that this object's child Text components need. In the editor,
 * Reset builds the list of distinct font, size and style combinations. At runtime, Start asks each
 * font to rasterize a fixed glyph set at those settings. Combinations start one second apart, and
 * each requests one character per frame, which spreads the work over many frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FontPrecache : MonoBehaviour
{
    /// <summary>
    /// Serializable so fontsUsed keeps its entries in the scene and shows in the inspector.
    /// </summary>
    [System.Serializable]
    private class CacheFont
    {
        public Font theFont;
        public int size;
        public FontStyle style;

        /// <summary>
        /// Records every Text that uses this combination; it is filled only by Reset.
        /// </summary>
        public List<Text> References = new List<Text>();

        public CacheFont(Text _text)
        {
            theFont = _text.font;
            size = _text.fontSize;
            style = _text.fontStyle;
        }

        /// <summary>
        /// Takes the size from the argument instead of from the Text.
        /// </summary>
        public CacheFont(Text _text, int _size)
        {
            theFont = _text.font;
            size = _size;
            style = _text.fontStyle;
        }

        /// <summary>
        /// Value equality on font, size and style: two Texts using the same font at 14 Bold compare
        /// equal.
        /// </summary>
        public static bool operator ==(CacheFont _l, CacheFont _r)
        {
            if (ReferenceEquals(_l, _r)) return true;
            if ((object)_l == null || (object)_r == null) return false;
            return _l.theFont == _r.theFont && _l.size == _r.size && _l.style == _r.style;
        }

        public static bool operator !=(CacheFont _l, CacheFont _r)
        {
            return !(_l == _r);
        }

        /// <summary>
        /// Lets Find in Reset compare a cached entry with a Text directly, without building a
        /// CacheFont.
        /// </summary>
        public static bool operator ==(CacheFont _l, Text _r)
        {
            if ((object) _l == null || (object) _r == null) return false;
            return _l.theFont == _r.font && _l.size == _r.fontSize && _l.style == _r.fontStyle;
        }

        public static bool operator !=(CacheFont _l, Text _r)
        {
            return !(_l == _r);
        }

        public override bool Equals(object obj)
        {
            if(obj is CacheFont) return this == (CacheFont)obj;
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    [SerializeField] private CacheFont[] fontsUsed;

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset; passing true also
    /// collects inactive children.
    /// </summary>
    void Reset()
    {
        var list = new List<CacheFont>();
        var texts = GetComponentsInChildren<Text>(true);
        foreach (var text in texts)
        {
            var cacheFont = list.Find(t => t == text);
            // ReferenceEquals avoids the overloaded == operator when testing for "not found".
            if (ReferenceEquals(cacheFont, null))
            {
                cacheFont = new CacheFont(text);
                list.AddOnce(cacheFont);
            }
            cacheFont.References.Add(text);
        }

        list.Sort(Comparison);

        fontsUsed = list.ToArray();
    }

    /// <summary>
    /// Orders by font name, then style value, then size. Math.Sign turns sizes 12 and 20 into -1.
    /// </summary>
    private int Comparison(CacheFont _l, CacheFont _r)
    {
        if (_l.theFont != _r.theFont)
            return string.Compare(_l.theFont.name, _r.theFont.name);
        if (_l.style != _r.style)
            return (int)_l.style - (int)_r.style;

        return Math.Sign(_l.size - _r.size);
    }
    /// <summary>
    /// Start as an IEnumerator runs as a coroutine. Each precache runs on its own, so with three
    /// entries they begin at 0, 1 and 2 seconds.
    /// </summary>
    IEnumerator Start()
    {
        {//precache original font sizes
            for (var fontIndex = 0; fontIndex < fontsUsed.Length; fontIndex++)
            {
                StartCoroutine(PrecacheFontGlyphs(fontsUsed[fontIndex].theFont, fontsUsed[fontIndex].size, fontsUsed[fontIndex].style, kPrecacheFontGlyphsString));
                yield return new WaitForSeconds(1f);
            }
        }
    }

    IEnumerator PrecacheFontGlyphs(Font theFont, int fontSize, FontStyle style, string glyphs)
    {
        for (var index = 0; index < glyphs.Length; index++)
        {
            // Adds the glyph at this size and style to the font's texture.
            theFont.RequestCharactersInTexture(glyphs[index].ToString(), fontSize, style);
            yield return null;
        }
    }
    /// <summary>
    /// Latin and Cyrillic letters, digits, ASCII punctuation and a space.
    /// </summary>
    private static readonly string kPrecacheFontGlyphsString = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZабвгдеёжзийклмнопрстуфхцчшщъыьэюяАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ0123456789!@#$%^&*()-_+=~`[]{}|\\:;\"'<>,.?/ ";
}
