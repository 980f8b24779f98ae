// Engine stand-in: the input position (the caret) of a document, given as a text position, as
// page, line and column, or as a point.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace NorvoZo
{
    /// <summary>
    /// Where a text position next to a text field is placed.
    /// </summary>
    public enum TextFieldPosition
    {
        OutsideTextField = 0,
        InsideTextField = 1,
        BeforeEnd = 2
    }

    public partial class InputPosition
    {
        private readonly ObteZoCore m_tx;
        private int m_textPosition = -1;
        private int m_page, m_line, m_column;
        private Point? m_location;

        /// <summary>
        /// How ScrollTo brings the position into view.
        /// </summary>
        public enum ScrollPosition
        {
            Default = 0,
            Exact = 1,
            Nearest = 2,
            Selection = 3
        }

        /// <summary>
        /// A 0-based text position.
        /// </summary>
        public InputPosition(int textPosition)
        {
            m_textPosition = Math.Max(0, textPosition);
        }

        public InputPosition(int textPosition, TextFieldPosition textFieldPosition)
            : this(textPosition)
        {
            TextFieldPosition = textFieldPosition;
        }

        /// <summary>
        /// 1-based page, line of the page and column of the line.
        /// </summary>
        public InputPosition(int page, int line, int column)
        {
            m_page = page;
            m_line = line;
            m_column = column;
        }

        /// <summary>
        /// A point in twips.
        /// </summary>
        public InputPosition(Point location)
        {
            m_location = location;
        }

        /// <summary>
        /// The input position of the document tx.
        /// </summary>
        internal InputPosition(ObteZoCore tx)
        {
            m_tx = tx;
        }

        public TextFieldPosition TextFieldPosition { get; private set; }

        /// <summary>
        /// The 0-based text position in the document.
        /// </summary>
        internal int Resolve(ObteZoCore tx)
        {
            if (m_tx != null)
                return m_tx.SelStart + m_tx.SelLength;
            if (m_location.HasValue)
                return tx.PositionAt(m_location.Value);
            if (m_textPosition < 0)
            {
                List<ObteZoCore.LayoutLine> lines = tx.LayoutLines();
                int index = Math.Max(0, Math.Min(lines.Count - 1, (m_page - 1) * tx.LinesPerPageOfLayout + m_line - 1));
                ObteZoCore.LayoutLine line = lines[index];
                return line.Start + Math.Max(0, Math.Min(m_column - 1, line.Length));
            }
            return Math.Min(m_textPosition, tx.Text.Length);
        }

        private ObteZoCore Core
        {
            get { return m_tx ?? new ObteZoCore(); }
        }

        public int TextPosition
        {
            get { return m_tx != null ? Resolve(m_tx) : Math.Max(m_textPosition, 0); }
        }

        private ObteZoCore.LayoutLine Layout
        {
            get
            {
                List<ObteZoCore.LayoutLine> lines = Core.LayoutLines();
                return lines[Core.LineIndexOf(lines, TextPosition)];
            }
        }

        /// <summary>
        /// 1-based page.
        /// </summary>
        public int Page { get { return m_tx != null ? Layout.Page + 1 : m_page; } }

        /// <summary>
        /// 1-based line of the page.
        /// </summary>
        public int Line { get { return m_tx != null ? Layout.IndexInPage + 1 : m_line; } }

        /// <summary>
        /// 1-based column of the line.
        /// </summary>
        public int Column { get { return m_tx != null ? TextPosition - Layout.Start + 1 : m_column; } }

        /// <summary>
        /// 1-based section.
        /// </summary>
        public int Section { get { return Core.SectionAt(TextPosition).Number; } }

        /// <summary>
        /// 1-based page within the section.
        /// </summary>
        public int PageInSection
        {
            get { return Page - new PageCollection(Core).GetItem(Core.SectionAt(TextPosition).Start - 1).Number + 1; }
        }

        /// <summary>
        /// The caret's point in twips.
        /// </summary>
        public Point Location
        {
            get { return m_tx != null ? m_tx.CharBounds(TextPosition).Location : m_location.GetValueOrDefault(); }
        }

        /// <summary>
        /// The caret's size in twips.
        /// </summary>
        public Size CaretSize
        {
            get { return new Size(20, ObteZoCore.LineHeightTwips); }
        }

        /// <summary>
        /// Whether the caret is shown while the document does not have the focus.
        /// </summary>
        public bool InactiveMarker
        {
            get { return m_tx != null ? m_tx.InactiveMarker : m_inactiveMarker; }
            set
            {
                if (m_tx != null)
                    m_tx.InactiveMarker = value;
                else
                    m_inactiveMarker = value;
            }
        }
        private bool m_inactiveMarker;

        public bool ScrollTo()
        {
            return ScrollTo(ScrollPosition.Default);
        }

        public bool ScrollTo(ScrollPosition scrollPosition)
        {
            return m_tx != null && m_tx.ScrollTo(TextPosition);
        }
    }

    public partial class ObteZoCore
    {
        internal bool InactiveMarker;

        /// <summary>
        /// The document's input position; setting one places the caret there.
        /// </summary>
        internal InputPosition InputPosition
        {
            get { return new InputPosition(this); }
            set
            {
                Select(value.Resolve(this), 0);
                InactiveMarker = value.InactiveMarker;
            }
        }
    }
}
