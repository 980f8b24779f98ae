/*
 * Declares field-only containers for formatting settings: a base class holds shared label,
 * placement, size and alignment data, and four subclasses add text, optional, frame and string
 * values. There are no methods, so callers read and write the fields directly, and no defaults or
 * checks are applied here.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using NorvoZo;

namespace App.Ribbon
{
    #region Element classes
    internal class FormatOptionsBase
    {
        internal int Ordinal;
        internal string Label;
        internal NorvoZo.HorizontalAlignment Alignment;
        internal NorvoZo.FrameInsertionMode InsertionMode;
        internal Size Dimensions;
        /// <summary>
        /// An array field, so it stays null until a caller assigns one.
        /// </summary>
        internal int[] Offsets;
        internal int Level;
        internal Point Location;
        internal NorvoZo.FrameKind Source;
        /// <summary>
        /// Nothing here keeps this floating-point point in step with the integer Location.
        /// </summary>
        internal PointF PreciseLocation;
    }

    internal class TextFormatOptions : FormatOptionsBase
    {
        internal NorvoZo.HorizontalAlignment ParagraphAlignment;
        internal NorvoZo.VerticalAlignment LineAlignment;
        internal Color ForegroundColor;
        internal Color BackgroundColor;
        internal int LeftIndent;
        internal int RightIndent;
        internal bool KeepTogether;
        internal bool AutoHyphenate;
    }

    /// <summary>
    /// The nullable fields can hold null to mark a setting as unset. The last three booleans always
    /// hold a value, false unless assigned.
    /// </summary>
    internal class OptionalFormatOptions : FormatOptionsBase
    {
        internal bool? Hidden;
        internal bool? Locked;
        internal Color? BorderColor;
        internal int? BorderWidth;
        internal Color? FillColor;
        internal int? Rotation;
        internal int? Opacity;
        internal NorvoZo.Drawing.ShapeType? Shape;
        internal Point? Offset;
        internal int? StackOrder;
        internal int? MaxWidth;
        internal bool Enabled;
        internal bool Visible;
        internal bool Selectable;
    }

    internal class FrameFormatOptions : FormatOptionsBase
    {
        internal Color TopColor;
        internal Color BottomColor;
        internal int Thickness;
        internal int Spacing;
        internal bool Dashed;
        internal bool Rounded;
        internal NorvoZo.FrameStyle Style;
    }

    /// <summary>
    /// All five strings stay null until set.
    /// </summary>
    internal class TextValues : FormatOptionsBase
    {
        public string Caption;
        public string Description;
        public string Tag;
        public string Notes;
        public string Hint;
    }
    #endregion
}
