/*
 * Names the text-formatting properties: character styling, alignment, indentation, spacing, list
 * formats, frame lines and colors, and text direction. No member has an explicit value, so each
 * one's integer is its position in declaration order, and inserting a member shifts every value
 * after it.
 */
using System.Reflection;

namespace NorvoZo.Web.Server
{
    [Obfuscation(Exclude = true)]
    enum InputFormatProperty
    {
        /// <summary>
        /// AllFrameLines is 0, so it is the value of any InputFormatProperty that was never
        /// assigned.
        /// </summary>
        AllFrameLines,
        Bold,
        BottomDistance,
        BottomFrameLine,
        BoxFrame,
        BulletCharacter,
        BulletedList,
        Centered,
        FontFamily,
        FontSize,
        HangingIndent,
        InnerHorizontalFrameLines,
        InnerVerticalFrameLines,
        Italic,
        Justified,
        LeftAligned,
        LeftFrameLine,
        LeftIndent,
        LineSpacing,
        NumberedList,
        NumberedListFormat,
        NumberFormats,
        RightAligned,
        RightFrameLine,
        RightIndent,
        LeftToRight,
        RightToLeft,
        Strikeout,
        StructuredList,
        StructuredListFormat,
        StyleName,
        StyleNames,
        Subscript,
        Superscript,
        TextBackColor,
        TextColor,
        TopDistance,
        TopFrameLine,
        Underline,
        UnderlineStyle,
        UnderlineStyles,
        /// <summary>
        /// From here to the end the implicit values run from 41 for BottomAligned to 46 for
        /// VerticallyCentered.
        /// </summary>
        BottomAligned,
        FrameFillColor,
        FrameLineColor,
        FrameLineWidth,
        TopAligned,
        VerticallyCentered,
    }
}
