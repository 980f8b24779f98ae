// Engine stand-in: paragraph, list, section and cell formats, page borders and sizes. Values
// set are kept and read back; CopyTo copies them into another format object.
using System;
using System.Drawing;

namespace NorvoZo
{
    public partial class ParagraphFormat
    {
        internal EngineValues m_values = new EngineValues();

        public ParagraphFormat()
        {
        }

        /// <summary>
        /// The attributes IsCommonValueSelected asks about.
        /// </summary>
        public enum Attribute
        {
            Alignment = 1,
            Direction,
            LeftIndent,
            RightIndent,
            HangingIndent,
            TopDistance,
            BottomDistance,
            LineSpacing,
            StructureLevel,
            TabPositions,
            Frame,
            BackColor
        }

        public void CopyTo(ParagraphFormat target)
        {
            m_values.CopyTo(target.m_values);
        }

        public HorizontalAlignment Alignment { get { return m_values.Get<HorizontalAlignment>(); } set { m_values.Set(value); } }

        public Direction Direction { get { return m_values.Get<Direction>(); } set { m_values.Set(value); } }

        /// <summary>
        /// Indents and distances in twips.
        /// </summary>
        public int LeftIndent { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int RightIndent { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int HangingIndent { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int TopDistance { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int BottomDistance { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        /// <summary>
        /// Line spacing in percent of the single line height (100 when unset).
        /// </summary>
        public int LineSpacing { get { return m_values.GetOr(100); } set { m_values.Set(value); } }

        /// <summary>
        /// Absolute line spacing in twips.
        /// </summary>
        public int AbsoluteLineSpacing { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        /// <summary>
        /// Outline level, 0 for body text.
        /// </summary>
        public int StructureLevel { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public bool KeepLinesTogether { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public bool KeepWithNext { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public bool PageBreakBefore { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public int WidowOrphanLines { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int Justification { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public Color BackColor { get { return m_values.Get<Color>(); } set { m_values.Set(value); } }

        public Frame Frame { get { return m_values.Get<Frame>(); } set { m_values.Set(value); } }

        public int FrameDistance { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public Color FrameLineColor { get { return m_values.Get<Color>(); } set { m_values.Set(value); } }

        public int FrameLineWidth { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public FrameStyle FrameStyle { get { return m_values.GetOr(FrameStyle.Single); } set { m_values.Set(value); } }

        public int[] TabPositions { get { return m_values.GetOr(new int[0]); } set { m_values.Set(value); } }

        public TabType[] TabTypes { get { return m_values.GetOr(new TabType[0]); } set { m_values.Set(value); } }

        public TabLeader[] TabLeaders { get { return m_values.GetOr(new TabLeader[0]); } set { m_values.Set(value); } }
    }

    public partial class ListFormat
    {
        internal EngineValues m_values = new EngineValues();

        public ListFormat()
        {
        }

        public void CopyTo(ListFormat target)
        {
            m_values.CopyTo(target.m_values);
        }

        public ListType Type { get { return m_values.Get<ListType>(); } set { m_values.Set(value); } }

        public int Level { get { return m_values.GetOr(1); } set { m_values.Set(value); } }

        public NumberFormat NumberFormat { get { return m_values.GetOr(NumberFormat.ArabicNumbers); } set { m_values.Set(value); } }

        public int FormatCharacter { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int FirstNumber { get { return m_values.GetOr(1); } set { m_values.Set(value); } }

        public bool RestartNumbering { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public char BulletCharacter { get { return m_values.GetOr('\u2022'); } set { m_values.Set(value); } }

        /// <summary>
        /// Bullet size in percent of the font size.
        /// </summary>
        public int BulletSize { get { return m_values.GetOr(100); } set { m_values.Set(value); } }

        public string FontName { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        public string TextBeforeNumber { get { return m_values.GetOr(string.Empty); } set { m_values.Set(value); } }

        public string TextAfterNumber { get { return m_values.GetOr(string.Empty); } set { m_values.Set(value); } }

        /// <summary>
        /// Indents in twips.
        /// </summary>
        public int LeftIndent { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int HangingIndent { get { return m_values.Get<int>(); } set { m_values.Set(value); } }
    }

    /// <summary>
    /// Page size in hundredths of an inch.
    /// </summary>
    public partial class PageSize
    {
        public PageSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        private double m_width, m_height;

        /// <summary>Takes each change of the size, when the size is the page size of a control.</summary>
        internal Action<PageSize> Changed;

        public double Width { get { return m_width; } set { m_width = value; Changed?.Invoke(this); } }

        public double Height { get { return m_height; } set { m_height = value; Changed?.Invoke(this); } }
    }

    /// <summary>
    /// Page margins in hundredths of an inch.
    /// </summary>
    public partial class PageMargins
    {
        public PageMargins()
        {
        }

        public PageMargins(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }

        public void CopyTo(PageMargins target)
        {
            target.Left = Left;
            target.Top = Top;
            target.Right = Right;
            target.Bottom = Bottom;
        }
    }

    /// <summary>
    /// The border around the pages of a section; widths and distances in twips.
    /// </summary>
    public partial class PageBorder
    {
        internal EngineValues m_values = new EngineValues();

        public int LeftLineWidth { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int TopLineWidth { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int RightLineWidth { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int BottomLineWidth { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public Color LeftLineColor { get { return m_values.Get<Color>(); } set { m_values.Set(value); } }

        public Color TopLineColor { get { return m_values.Get<Color>(); } set { m_values.Set(value); } }

        public Color RightLineColor { get { return m_values.Get<Color>(); } set { m_values.Set(value); } }

        public Color BottomLineColor { get { return m_values.Get<Color>(); } set { m_values.Set(value); } }

        public int LeftDistance { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int TopDistance { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int RightDistance { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int BottomDistance { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public bool FirstPageOnly { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public bool OmitFirstPage { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public bool MeasureFromText { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public bool SurroundHeader { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }

        public bool SurroundFooter { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }
    }

    /// <summary>
    /// The page and column layout of a section.
    /// </summary>
    public partial class SectionFormat
    {
        internal EngineValues m_values = new EngineValues();
        private readonly PageBorder m_pageBorder = new PageBorder();

        public SectionFormat()
        {
        }

        public PageBorder PageBorder { get { return m_pageBorder; } }

        /// <summary>
        /// A copy that takes each change made through it, so no two sections share one size.
        /// </summary>
        public PageSize PageSize
        {
            get
            {
                PageSize size = m_values.GetOr(new PageSize(850, 1100));
                return new PageSize(size.Width, size.Height) { Changed = s => PageSize = new PageSize(s.Width, s.Height) };
            }
            set { m_values.Set(value); }
        }

        public PageMargins PageMargins { get { return m_values.GetOr(new PageMargins(100, 100, 100, 100)); } set { m_values.Set(value); } }

        /// <summary>
        /// Landscape swaps the page's width and height.
        /// </summary>
        public bool Landscape
        {
            get { return m_values.Get<bool>(); }
            set
            {
                if (value != Landscape)
                    PageSize = new PageSize(PageSize.Height, PageSize.Width);
                m_values.Set(value);
            }
        }

        public SectionBreakKind BreakKind { get { return m_values.GetOr(SectionBreakKind.BeginAtNewPage); } set { m_values.Set(value); } }

        public int Columns { get { return m_values.GetOr(1); } set { m_values.Set(value); } }

        public bool EqualColumnWidth { get { return m_values.GetOr(true); } set { m_values.Set(value); } }

        public int[] ColumnWidths { get { return m_values.GetOr(new int[0]); } set { m_values.Set(value); } }

        public int[] ColumnDistances { get { return m_values.GetOr(new int[0]); } set { m_values.Set(value); } }

        public Color ColumnLineColor { get { return m_values.Get<Color>(); } set { m_values.Set(value); } }

        public int ColumnLineWidth { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public bool RestartPageNumbering { get { return m_values.Get<bool>(); } set { m_values.Set(value); } }
    }

    /// <summary>
    /// The format of table cells; widths and distances in twips.
    /// </summary>
    public partial class TableCellFormat
    {
        internal EngineValues m_values = new EngineValues();

        public TableCellFormat()
        {
        }

        public Color BackColor { get { return m_values.Get<Color>(); } set { m_values.Set(value); } }

        public int LeftBorderWidth { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int TopBorderWidth { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int RightBorderWidth { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int BottomBorderWidth { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public Color LeftBorderColor { get { return m_values.Get<Color>(); } set { m_values.Set(value); } }

        public Color TopBorderColor { get { return m_values.Get<Color>(); } set { m_values.Set(value); } }

        public Color RightBorderColor { get { return m_values.Get<Color>(); } set { m_values.Set(value); } }

        public Color BottomBorderColor { get { return m_values.Get<Color>(); } set { m_values.Set(value); } }

        public int LeftTextDistance { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int TopTextDistance { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int RightTextDistance { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public int BottomTextDistance { get { return m_values.Get<int>(); } set { m_values.Set(value); } }

        public VerticalAlignment VerticalAlignment { get { return m_values.Get<VerticalAlignment>(); } set { m_values.Set(value); } }

        public string NumberFormat { get { return m_values.Get<string>(); } set { m_values.Set(value); } }

        public int TextType { get { return m_values.Get<int>(); } set { m_values.Set(value); } }
    }
}
