/*
 * Lets the web layer read and change an InputFormat through the m_wrapped field inherited from
 * ObteZoClassAdapter. Each member forwards to the wrapped object at call time, so nothing is
 * cached here and a set takes effect on the InputFormat at once. Most values pass through as they
 * are, but a few change form on the way. Colors become strings through HtmlColorTranslator, the
 * font size goes through EditorBridge point conversions, the bullet character becomes a
 * one-character string, and enum settings travel as Int32. The list properties and the Get methods
 * return whatever the wrapped object returns.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Web.Script.Serialization;
using App.Overlays;
using NorvoZo;
using NorvoZo.DocumentServer;

namespace NorvoZo.Web.Server.Process.Adapters
{
    /// <summary>
    /// Boolean? members pass null through in both directions, except RightFrameLine,
    /// InnerHorizontalFrameLines and InnerVerticalFrameLines, whose setters need a value.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal class InputFormatAdapter : ObteZoClassAdapter<InputFormat>
    {
        /// <summary>
        /// The format is handed to the base constructor and becomes the object that every member
        /// below reads and writes.
        /// </summary>
        public InputFormatAdapter(InputFormat format)
            : base(format)
        {
        }

        /// <summary>
        /// AllFrameLines, BottomFrameLine, BoxFrame, LeftFrameLine and TopFrameLine are plain
        /// Boolean, so on these a client can send only true or false, never null.
        /// </summary>
        public Boolean AllFrameLines
        {
            get
            {
                return m_wrapped.AllFrameLines;
            }
            set
            {
                m_wrapped.AllFrameLines = value;
            }
        }

        public Boolean? Bold
        {
            get
            {
                return m_wrapped.Bold;
            }
            set
            {
                m_wrapped.Bold = value;
            }
        }

        public Boolean? BottomAligned
        {
            get
            {
                return m_wrapped.BottomAligned;
            }
            set
            {
                m_wrapped.BottomAligned = value;
            }
        }

        /// <summary>
        /// Distances, indents, line spacing and frame line width are Int32? values passed through
        /// unchanged, with no unit conversion or range check here, unlike FontSize.
        /// </summary>
        public Int32? BottomDistance
        {
            get
            {
                return m_wrapped.BottomDistance;
            }
            set
            {
                m_wrapped.BottomDistance = value;
            }
        }

        public Boolean BottomFrameLine
        {
            get
            {
                return m_wrapped.BottomFrameLine;
            }
            set
            {
                m_wrapped.BottomFrameLine = value;
            }
        }

        public Boolean BoxFrame
        {
            get
            {
                return m_wrapped.BoxFrame;
            }
            set
            {
                m_wrapped.BoxFrame = value;
            }
        }

        /// <summary>
        /// Carried as a string because a single character arrives as text; only its first character
        /// is stored.
        /// </summary>
        public String BulletCharacter
        {
            get
            {
                // A null character gives null; any other character becomes a one-character string,
                // so '-' gives "-".
                return m_wrapped.BulletCharacter == null ? null :
                    m_wrapped.BulletCharacter.Value.ToString();
            }
            set
            {
                // Null or "" clears the character to null, and longer text keeps only value[0], so
                // "->" stores '-'. A lone space is stored as a space, unlike
                // ListFormatAdapter.BulletCharacter, which falls back to '·'.
                m_wrapped.BulletCharacter = string.IsNullOrEmpty(value) ?
                    default(Char?) : value[0];
            }
        }

        /// <summary>
        /// BulletedList, NumberedList and StructuredList are separate Boolean? flags forwarded as
        /// sent; nothing here clears one when another is set.
        /// </summary>
        public Boolean? BulletedList
        {
            get
            {
                return m_wrapped.BulletedList;
            }
            set
            {
                m_wrapped.BulletedList = value;
            }
        }

        public Boolean? Centered
        {
            get
            {
                return m_wrapped.Centered;
            }
            set
            {
                m_wrapped.Centered = value;
            }
        }

        public String FontFamily
        {
            get
            {
                return m_wrapped.FontFamily;
            }
            set
            {
                m_wrapped.FontFamily = value;
            }
        }

        /// <summary>
        /// Typed Object so the setter takes whatever numeric form the deserializer produces; the
        /// getter yields a boxed Double or null.
        /// </summary>
        public Object FontSize
        {
            get
            {
                // The wrapped size is an Int32?, converted with EditorBridge.TwipsToPoints before
                // it goes out.
                return m_wrapped.FontSize == null ? null : (Double?)EditorBridge.TwipsToPoints(m_wrapped.FontSize.Value);
            }
            set
            {
                var pt = value == null ? default(Double?) : Convert.ToDouble(value);
                // Null clears the size; otherwise the Double goes back through
                // EditorBridge.PointsToTwips into the Int32 the wrapped format keeps.
                m_wrapped.FontSize = value == null ? default(Int32?) : EditorBridge.PointsToTwips(pt.Value);
            }
        }

        /// <summary>
        /// Colors leave as strings from HtmlColorTranslator.ToHtml and arrive through FromHtml; a
        /// null Color reads as null.
        /// </summary>
        public String FrameFillColor
        {
            get
            {
                return m_wrapped.FrameFillColor == null ? null :
                    HtmlColorTranslator.ToHtml(m_wrapped.FrameFillColor.Value);
            }
            set
            {
                // Only null clears the color; an empty string still goes to FromHtml, which
                // decides what it yields.
                m_wrapped.FrameFillColor = value == null ? default(Color?) :
                    HtmlColorTranslator.FromHtml(value);
            }
        }

        /// <summary>
        /// Same string mapping as FrameFillColor.
        /// </summary>
        public String FrameLineColor
        {
            get
            {
                return m_wrapped.FrameLineColor == null ? null :
                    HtmlColorTranslator.ToHtml(m_wrapped.FrameLineColor.Value);
            }
            set
            {
                m_wrapped.FrameLineColor = value == null ? default(Color?) :
                    HtmlColorTranslator.FromHtml(value);
            }
        }

        public Int32? FrameLineWidth
        {
            get
            {
                return m_wrapped.FrameLineWidth;
            }
            set
            {
                m_wrapped.FrameLineWidth = value;
            }
        }

        public Int32? HangingIndent
        {
            get
            {
                return m_wrapped.HangingIndent;
            }
            set
            {
                m_wrapped.HangingIndent = value;
            }
        }

        /// <summary>
        /// value.Value requires a non-null value: a null from the client throws
        /// InvalidOperationException and leaves the wrapped flag unchanged.
        /// </summary>
        public Boolean? InnerHorizontalFrameLines
        {
            get
            {
                return m_wrapped.InnerHorizontalFrameLines;
            }
            set
            {
                m_wrapped.InnerHorizontalFrameLines = value.Value;
            }
        }

        /// <summary>
        /// Same rule as InnerHorizontalFrameLines: null throws before the flag is set.
        /// </summary>
        public Boolean? InnerVerticalFrameLines
        {
            get
            {
                return m_wrapped.InnerVerticalFrameLines;
            }
            set
            {
                m_wrapped.InnerVerticalFrameLines = value.Value;
            }
        }

        public Boolean? Italic
        {
            get
            {
                return m_wrapped.Italic;
            }
            set
            {
                m_wrapped.Italic = value;
            }
        }

        public Boolean? Justified
        {
            get
            {
                return m_wrapped.Justified;
            }
            set
            {
                m_wrapped.Justified = value;
            }
        }

        /// <summary>
        /// LeftAligned, RightAligned, Centered and Justified are separate Boolean? flags; nothing
        /// here clears one when another is set.
        /// </summary>
        public Boolean? LeftAligned
        {
            get
            {
                return m_wrapped.LeftAligned;
            }
            set
            {
                m_wrapped.LeftAligned = value;
            }
        }

        public Boolean LeftFrameLine
        {
            get
            {
                return m_wrapped.LeftFrameLine;
            }
            set
            {
                m_wrapped.LeftFrameLine = value;
            }
        }

        public Int32? LeftIndent
        {
            get
            {
                return m_wrapped.LeftIndent;
            }
            set
            {
                m_wrapped.LeftIndent = value;
            }
        }

        /// <summary>
        /// LeftToRight and RightToLeft are two separate flags; setting one does not touch the other
        /// here.
        /// </summary>
        public Boolean? LeftToRight
        {
            get
            {
                return m_wrapped.LeftToRight;
            }
            set
            {
                m_wrapped.LeftToRight = value;
            }
        }

        public Int32? LineSpacing
        {
            get
            {
                return m_wrapped.LineSpacing;
            }
            set
            {
                m_wrapped.LineSpacing = value;
            }
        }

        public Boolean? NumberedList
        {
            get
            {
                return m_wrapped.NumberedList;
            }
            set
            {
                m_wrapped.NumberedList = value;
            }
        }

        /// <summary>
        /// Exposed as the NumberFormat's integer value. The setter's cast does no check, so an
        /// integer that names no NumberFormat member is still passed on.
        /// </summary>
        public Int32 NumberedListFormat
        {
            get
            {
                return (Int32)m_wrapped.NumberedListFormat;
            }
            set
            {
                m_wrapped.NumberedListFormat = (NumberFormat)value;
            }
        }

        /// <summary>
        /// Read-only; returns the wrapped array itself, with no copy made here.
        /// </summary>
        public NumberFormat[] NumberFormats
        {
            get { return m_wrapped.NumberFormats; }
        }

        public Boolean? RightAligned
        {
            get
            {
                return m_wrapped.RightAligned;
            }
            set
            {
                m_wrapped.RightAligned = value;
            }
        }

        /// <summary>
        /// Typed Boolean? like the inner frame lines and bound by the same rule: null throws
        /// InvalidOperationException from value.Value.
        /// </summary>
        public Boolean? RightFrameLine
        {
            get
            {
                return m_wrapped.RightFrameLine;
            }
            set
            {
                m_wrapped.RightFrameLine = value.Value;
            }
        }

        public Int32? RightIndent
        {
            get
            {
                return m_wrapped.RightIndent;
            }
            set
            {
                m_wrapped.RightIndent = value;
            }
        }

        public Boolean? RightToLeft
        {
            get
            {
                return m_wrapped.RightToLeft;
            }
            set
            {
                m_wrapped.RightToLeft = value;
            }
        }

        public Boolean? Strikeout
        {
            get
            {
                return m_wrapped.Strikeout;
            }
            set
            {
                m_wrapped.Strikeout = value;
            }
        }

        public Boolean? StructuredList
        {
            get
            {
                return m_wrapped.StructuredList;
            }
            set
            {
                m_wrapped.StructuredList = value;
            }
        }

        /// <summary>
        /// Uses the same unchecked int-to-NumberFormat mapping as NumberedListFormat.
        /// </summary>
        public Int32 StructuredListFormat
        {
            get
            {
                return (Int32)m_wrapped.StructuredListFormat;
            }
            set
            {
                m_wrapped.StructuredListFormat = (NumberFormat)value;
            }
        }

        public Int32 StructureLevel
        {
            get
            {
                return (Int32)m_wrapped.StructureLevel;
            }
            set
            {
                // The wrapped level is Int16. In an unchecked context the cast wraps out-of-range
                // input, so 70000 becomes 4464 rather than failing.
                m_wrapped.StructureLevel = (Int16)value;
            }
        }

        public String StyleName
        {
            get
            {
                return m_wrapped.StyleName;
            }
            set
            {
                m_wrapped.StyleName = value;
            }
        }

        /// <summary>
        /// Read-only array passed straight from the wrapped format.
        /// </summary>
        public String[] StyleNames
        {
            get { return m_wrapped.StyleNames; }
        }

        /// <summary>
        /// Subscript and Superscript are forwarded separately; nothing here clears one when the
        /// other is set.
        /// </summary>
        public Boolean? Subscript
        {
            get
            {
                return m_wrapped.Subscript;
            }
            set
            {
                m_wrapped.Subscript = value;
            }
        }

        public Boolean? Superscript
        {
            get
            {
                return m_wrapped.Superscript;
            }
            set
            {
                m_wrapped.Superscript = value;
            }
        }

        /// <summary>
        /// On the read side, a null TextBackColor reads as null.
        /// </summary>
        public String TextBackColor
        {
            get
            {
                return m_wrapped.TextBackColor == null ? null :
                    HtmlColorTranslator.ToHtml(m_wrapped.TextBackColor.Value);
            }
            set
            {
                // As with the frame colors, null is mapped to a null Color here.
                m_wrapped.TextBackColor = value == null ? default(Color?) :
                    HtmlColorTranslator.FromHtml(value);
            }
        }

        /// <summary>
        /// Same null-preserving string mapping as TextBackColor.
        /// </summary>
        public String TextColor
        {
            get
            {
                return m_wrapped.TextColor == null ? null :
                    HtmlColorTranslator.ToHtml(m_wrapped.TextColor.Value);
            }
            set
            {
                m_wrapped.TextColor = value == null ? default(Color?) :
                    HtmlColorTranslator.FromHtml(value);
            }
        }

        /// <summary>
        /// TopAligned, BottomAligned and VerticallyCentered are likewise independent Boolean? flags
        /// forwarded as sent.
        /// </summary>
        public Boolean? TopAligned
        {
            get
            {
                return m_wrapped.TopAligned;
            }
            set
            {
                m_wrapped.TopAligned = value;
            }
        }

        public Int32? TopDistance
        {
            get
            {
                return m_wrapped.TopDistance;
            }
            set
            {
                m_wrapped.TopDistance = value;
            }
        }

        public Boolean TopFrameLine
        {
            get
            {
                return m_wrapped.TopFrameLine;
            }
            set
            {
                m_wrapped.TopFrameLine = value;
            }
        }

        public Boolean? Underline
        {
            get
            {
                return m_wrapped.Underline;
            }
            set
            {
                m_wrapped.Underline = value;
            }
        }

        /// <summary>
        /// The FontUnderlineStyle travels as its integer value and is cast back on set without a
        /// range check.
        /// </summary>
        public Int32 UnderlineStyle
        {
            get
            {
                return (Int32)m_wrapped.UnderlineStyle;
            }
            set
            {
                m_wrapped.UnderlineStyle = (FontUnderlineStyle)value;
            }
        }

        /// <summary>
        /// Read-only; the wrapped array is returned as is.
        /// </summary>
        public FontUnderlineStyle[] UnderlineStyles
        {
            get { return m_wrapped.UnderlineStyles; }
        }

        public Boolean? VerticallyCentered
        {
            get
            {
                return m_wrapped.VerticallyCentered;
            }
            set
            {
                m_wrapped.VerticallyCentered = value;
            }
        }

        public String[] GetFontFamilies()
        {
            return m_wrapped.GetFontFamilies();
        }

        /// <summary>
        /// fontName goes on unchanged, and the result for an unknown or null name depends on the
        /// wrapped GetFontSizes. The overload below asks without naming a font.
        /// </summary>
        public String[] GetFontSizes(String fontName)
        {
            return m_wrapped.GetFontSizes(fontName);
        }

        public String[] GetFontSizes()
        {
            return m_wrapped.GetFontSizes();
        }
    }
}
