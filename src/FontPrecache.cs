/*
 * Builds Unity font glyph textures ahead of use. In the editor, Reset scans every Text under this
 * object, including inactive ones, and groups them by font, size and style into the serialized
 * fontsUsed array in sorted order. At runtime Start walks that array and starts one coroutine per
 * entry, a second apart. Each coroutine requests one character per frame from a fixed set of Latin
 * and Cyrillic letters, digits and punctuation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FontPrecache : MonoBehaviour
{
    #region Static Members

    private static readonly string kPrecacheFontGlyphsString = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZабвгдеёжзийклмнопрстуфхцчшщъыьэюяАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ0123456789!@#$%^&*()-_+=~`[]{}|\\:;\"'<>,.?/ ";

    #endregion

    [System.Serializable]
    private class CacheFont
    {
        public Font theFont;

        /// <summary>
        /// Holds the Text components that share this font, size and style; only Reset fills it.
        /// </summary>
        public List<Text> References = new List<Text>();

        public int size;

        public FontStyle style;

        public CacheFont(Text _text)
        {
            theFont = _text.font;
            size = _text.fontSize;
            style = _text.fontStyle;
        }

        public CacheFont(Text _text, int _size)
        {
            theFont = _text.font;
            size = _size;
            style = _text.fontStyle;
        }

        #region Operators

        /// <summary>
        /// Two groups are equal when font, size and style all match; the same reference, including
        /// both null, is equal, and only one null is not.
        /// </summary>
        public static bool operator ==(CacheFont _l, CacheFont _r)
        {
            if (ReferenceEquals(_l, _r))
                return true;

            if (_l is null || _r is null)
                return false;

            return _l.theFont == _r.theFont && _l.size == _r.size && _l.style == _r.style;
        }

        public static bool operator !=(CacheFont _l, CacheFont _r) => !(_l == _r);

        /// <summary>
        /// Compares a group with a Text's current settings, so Reset's Find can match a Text to an
        /// existing group.
        /// </summary>
        public static bool operator ==(CacheFont _l, Text _r)
        {
            if (_l is null || _r is null)
                return false;

            return _l.theFont == _r.font && _l.size == _r.fontSize && _l.style == _r.fontStyle;
        }

        public static bool operator !=(CacheFont _l, Text _r) => !(_l == _r);

        #endregion

        public override bool Equals(object obj)
        {
            if (obj is CacheFont)
                return this == (CacheFont)obj;
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    [SerializeField]
    private CacheFont[] fontsUsed;

    #region MonoBehaviour overrides

    private void Reset()
    {
        var carcherFonts = new List<CacheFont>();

        var texts = GetComponentsInChildren<Text>(true);
        foreach (var text in texts)
        {
            // Find returns null when no group matches, and a new group is then created from this
            // Text.
            var cacheFont = carcherFonts.Find(t => t == text);
            if (cacheFont is null)
            {
                cacheFont = new CacheFont(text);
                carcherFonts.AddOnce(cacheFont);
            }
            cacheFont.References.Add(text);
        }
        carcherFonts.Sort(Comparison);

        fontsUsed = carcherFonts.ToArray();
    }

    /// <summary>
    /// Orders by font name, then by FontStyle value, then by size. For example, Arial Bold 12 and
    /// Arial Normal 14 differ in style, so Normal (0) comes before Bold (1).
    /// </summary>
    int Comparison(CacheFont _l, CacheFont _r)
    {
        if (_l.theFont != _r.theFont)
            return string.Compare(_l.theFont.name, _r.theFont.name);

        if (_l.style != _r.style)
            return _l.style - _r.style;

        return System.Math.Sign(_l.size - _r.size);
    }

    IEnumerator Start()
    {
        for (int fontIndex = 0; fontIndex < fontsUsed.Length; fontIndex++)
        {
            StartCoroutine(PrecacheFontGlyphs(fontsUsed[fontIndex].theFont, fontsUsed[fontIndex].size, fontsUsed[fontIndex].style, kPrecacheFontGlyphsString));
            // Starts are staggered but not awaited, so with three entries the last coroutine
            // starts after two seconds while earlier ones may still be running.
            yield return new WaitForSeconds(1f);
        }
    }

    IEnumerator PrecacheFontGlyphs(Font theFont, int fontSize, FontStyle style, string glyphs)
    {
            for (int index = 0; index < glyphs.Length; index++)
            {
                // Requests one character per frame, so each entry takes as many frames as the
                // glyph string has characters.
                theFont.RequestCharactersInTexture(glyphs[index].ToString(), fontSize, style);

                yield return null;
            }

        yield break;
    }

    #endregion
}
