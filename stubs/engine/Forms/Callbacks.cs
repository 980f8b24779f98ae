// Engine stand-in: what a Windows Forms control hands the kernel for its text (the callbacks the
// kernel asks for font substitutes, spelling and hyphenation) and the view properties it sets.
using System;
using System.Collections.Generic;

namespace NorvoZo
{
    /// <summary>
    /// Asked when the font desiredFontName is not installed: the callback may write another of the
    /// installed fonts (';'-separated) into adaptedFontName, and answers whether the kernel is to
    /// use the adapted font.
    /// </summary>
    internal delegate bool AdaptFontCallback(IntPtr desiredFontName, IntPtr adaptedFontName, IntPtr installedFonts);

    /// <summary>
    /// Asked for the misspelled words of a text: answers a buffer the kernel takes over (a count,
    /// then start, inclusive end and flags per word, four 32-bit slots each), or zero for none.
    /// </summary>
    internal delegate IntPtr SpellCheckTextCallback(IntPtr text, ushort language);

    /// <summary>
    /// Asked where a word may be divided: answers the position, 0 for nowhere.
    /// </summary>
    internal delegate ushort HyphenateWordCallback(IntPtr word, ushort wordLength, ushort maxHyphen, IntPtr hyphenPositions, bool recommendedOnly, ushort language);

    public partial class ObteZoCore
    {
        private readonly Dictionary<int, int> m_viewProperties = new Dictionary<int, int>();

        internal AdaptFontCallback AdaptFontCallback { get; set; }

        internal SpellCheckTextCallback SpellCheckTextCallback { get; set; }

        internal HyphenateWordCallback HyphenateWordCallback { get; set; }

        /// <summary>
        /// Whether a font the AdaptFont callback chose replaces the missing one.
        /// </summary>
        internal bool AdaptFontEvent { get; set; } = true;

        /// <summary>
        /// Sets a view property (a VGPROP) to the value; the stand-in keeps the value.
        /// </summary>
        internal void SetPropertyValue(int property, int value, int flags)
        {
            m_viewProperties[property] = value;
        }
    }
}
