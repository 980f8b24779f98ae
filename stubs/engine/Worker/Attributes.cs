// Engine stand-in: the format attributes a selection is asked about and the mouse cursors of
// the views.
namespace NorvoZo
{
    public partial class ListFormat
    {
        public enum Attribute
        {
            Type = 1,
            Level,
            NumberFormat,
            FormatCharacter,
            FirstNumber,
            RestartNumbering,
            BulletCharacter,
            BulletFont,
            TextIndent,
            HangingIndent
        }
    }

    public partial class SectionFormat
    {
        public enum Attribute
        {
            Columns = 1,
            ColumnDistance,
            ColumnWidths,
            ColumnLineWidth,
            ColumnLineColor,
            BackColor,
            Landscape,
            PageBorder,
            PageMargins,
            PageSize
        }
    }

    public partial class PageMargins
    {
        public enum Attribute
        {
            Left = 1,
            Top,
            Right,
            Bottom
        }
    }

    public partial class PageSize
    {
        public enum Attribute
        {
            Width = 1,
            Height
        }
    }

    public partial class PageBorder
    {
        public enum Attribute
        {
            LeftLineWidth = 1,
            TopLineWidth,
            RightLineWidth,
            BottomLineWidth,
            LeftLineColor,
            TopLineColor,
            RightLineColor,
            BottomLineColor,
            LeftDistance,
            TopDistance,
            RightDistance,
            BottomDistance
        }
    }

    public partial class Selection
    {
        /// <summary>
        /// The selection's values are kept as one set, so every attribute has one common value.
        /// </summary>
        public bool IsCommonValueSelected(ListFormat.Attribute attribute) { return true; }

        public bool IsCommonValueSelected(SectionFormat.Attribute attribute) { return true; }

        public bool IsCommonValueSelected(PageMargins.Attribute attribute) { return true; }

        public bool IsCommonValueSelected(PageSize.Attribute attribute) { return true; }

        public bool IsCommonValueSelected(PageBorder.Attribute attribute) { return true; }
    }

    /// <summary>
    /// The mouse cursor a view asks for.
    /// </summary>
    public enum CursorKind
    {
        Default = 0,
        Arrow,
        IBeam,
        Hand,
        Cross,
        SizeAll,
        SizeNS,
        SizeWE,
        SizeNESW,
        SizeNWSE,
        Wait,
        No
    }
}
