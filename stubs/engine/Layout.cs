// Engine stand-in: the layout of a document. Paragraphs break into lines of at most as many
// characters as fit the page width at a fixed character width; lines fill pages at a fixed line
// height. Positions are in twips from the top left corner of the first page.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        internal const int CharWidthTwips = 120;

        /// <summary>
        /// One line of the layout: its text range (with the paragraph break that ends it), its
        /// paragraph and page (0-based).
        /// </summary>
        internal sealed class LayoutLine
        {
            internal int Start;
            internal int Length;
            internal int Paragraph;
            internal int Page;
            internal int IndexInPage;
        }

        private int m_scrollPosition;

        internal int PageWidthTwips
        {
            get { return Tx.In2Tw(PageSize.Width); }
        }

        internal int PageHeightTwips
        {
            get { return Tx.In2Tw(PageSize.Height); }
        }

        internal int CharsPerLine
        {
            get { return Math.Max(1, Tx.In2Tw(PageSize.Width - PageMargins.Left - PageMargins.Right) / CharWidthTwips); }
        }

        internal int LinesPerPageOfLayout
        {
            get { return LinesPerPage(Tx.In2Tw(PageSize.Height - PageMargins.Top - PageMargins.Bottom)); }
        }

        /// <summary>
        /// The text position the view was last scrolled to.
        /// </summary>
        internal int ScrollPosition
        {
            get { return m_scrollPosition; }
        }

        internal bool ScrollTo(int position)
        {
            m_scrollPosition = Math.Max(0, Math.Min(position, m_text.Length));
            return true;
        }

        internal List<LayoutLine> LayoutLines()
        {
            List<LayoutLine> lines = new List<LayoutLine>();
            int perLine = CharsPerLine;
            int perPage = LinesPerPageOfLayout;
            int start = 0;
            string[] paragraphs = Paragraphs;
            for (int p = 0; p < paragraphs.Length; p++)
            {
                int length = paragraphs[p].Length + (p < paragraphs.Length - 1 ? 1 : 0);
                int offset = 0;
                do
                {
                    LayoutLine line = new LayoutLine();
                    line.Start = start + offset;
                    line.Length = Math.Min(perLine, length - offset);
                    if (length - offset - line.Length == 1 && p < paragraphs.Length - 1)
                        line.Length++;
                    line.Paragraph = p;
                    line.Page = lines.Count / perPage;
                    line.IndexInPage = lines.Count % perPage;
                    lines.Add(line);
                    offset += line.Length;
                }
                while (offset < length);
                start += length;
            }
            return lines;
        }

        /// <summary>
        /// The index of the line that holds the position.
        /// </summary>
        internal int LineIndexOf(List<LayoutLine> lines, int position)
        {
            for (int i = 0; i < lines.Count; i++)
                if (position < lines[i].Start + lines[i].Length)
                    return i;
            return lines.Count - 1;
        }

        /// <summary>
        /// The rectangle of a character position.
        /// </summary>
        internal Rectangle CharBounds(int position)
        {
            List<LayoutLine> lines = LayoutLines();
            LayoutLine line = lines[LineIndexOf(lines, position)];
            int x = Tx.In2Tw(PageMargins.Left) + (position - line.Start) * CharWidthTwips;
            int y = line.Page * PageHeightTwips + Tx.In2Tw(PageMargins.Top) + line.IndexInPage * LineHeightTwips;
            return new Rectangle(x, y, CharWidthTwips, LineHeightTwips);
        }

        /// <summary>
        /// The rectangle that holds a text range.
        /// </summary>
        internal Rectangle BoundsOf(int start, int length)
        {
            Rectangle bounds = CharBounds(start);
            for (int i = 1; i < length; i++)
                bounds = Rectangle.Union(bounds, CharBounds(start + i));
            return bounds;
        }

        /// <summary>
        /// The text position nearest a point in twips.
        /// </summary>
        internal int PositionAt(Point point)
        {
            List<LayoutLine> lines = LayoutLines();
            int perPage = LinesPerPageOfLayout;
            int page = Math.Max(0, point.Y / PageHeightTwips);
            int row = (point.Y - page * PageHeightTwips - Tx.In2Tw(PageMargins.Top)) / LineHeightTwips;
            int index = Math.Max(0, Math.Min(lines.Count - 1, page * perPage + Math.Max(0, Math.Min(row, perPage - 1))));
            LayoutLine line = lines[index];
            int column = (point.X - Tx.In2Tw(PageMargins.Left) + CharWidthTwips / 2) / CharWidthTwips;
            int last = line.Start + line.Length - (index < lines.Count - 1 ? 1 : 0);
            return Math.Max(line.Start, Math.Min(line.Start + column, last));
        }
    }
}
