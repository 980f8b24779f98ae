// Engine stand-in: pages, lines, paragraphs and characters of the layout (see Layout.cs). Numbers
// are 1-based, text positions 0-based; Start of these objects is the 1-based position of their
// first character.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace NorvoZo
{
    public partial class Page
    {
        private readonly ObteZoCore m_tx;
        private readonly int m_index;

        internal Page(ObteZoCore tx, int index)
        {
            m_tx = tx;
            m_index = index;
        }

        /// <summary>
        /// What GetImage draws.
        /// </summary>
        [Flags]
        public enum PageContent
        {
            Background = 1,
            MainText = 2,
            HeadersAndFooters = 4,
            All = Background | MainText | HeadersAndFooters
        }

        public int Number
        {
            get { return m_index + 1; }
        }

        public int Section
        {
            get { return m_tx.SectionAt(Start - 1).Number; }
        }

        public int NumberInSection
        {
            get
            {
                Section section = m_tx.SectionAt(Start - 1);
                return m_index - new Page(m_tx, 0).PageOf(section.Start - 1) + 1;
            }
        }

        private int PageOf(int position)
        {
            List<ObteZoCore.LayoutLine> lines = m_tx.LayoutLines();
            return lines[m_tx.LineIndexOf(lines, position)].Page;
        }

        public int Start
        {
            get
            {
                foreach (ObteZoCore.LayoutLine line in m_tx.LayoutLines())
                    if (line.Page == m_index)
                        return line.Start + 1;
                return m_tx.Text.Length + 1;
            }
        }

        public int Length
        {
            get
            {
                int length = 0;
                foreach (ObteZoCore.LayoutLine line in m_tx.LayoutLines())
                    if (line.Page == m_index)
                        length += line.Length;
                return length;
            }
        }

        /// <summary>
        /// The page in twips, relative to the document.
        /// </summary>
        public Rectangle Bounds
        {
            get { return new Rectangle(0, m_index * m_tx.PageHeightTwips, m_tx.PageWidthTwips, m_tx.PageHeightTwips); }
        }

        /// <summary>
        /// The part of the page inside the margins.
        /// </summary>
        public Rectangle TextBounds
        {
            get
            {
                Rectangle bounds = Bounds;
                int left = Tx.In2Tw(m_tx.PageMargins.Left), top = Tx.In2Tw(m_tx.PageMargins.Top);
                return new Rectangle(bounds.X + left, bounds.Y + top,
                    bounds.Width - left - Tx.In2Tw(m_tx.PageMargins.Right), bounds.Height - top - Tx.In2Tw(m_tx.PageMargins.Bottom));
            }
        }

        public HeaderFooter Header
        {
            get { return m_tx.SectionAt(Start - 1).HeadersAndFooters.GetItem(HeaderFooterType.Header); }
        }

        public HeaderFooter Footer
        {
            get { return m_tx.SectionAt(Start - 1).HeadersAndFooters.GetItem(HeaderFooterType.Footer); }
        }

        public void Select()
        {
            m_tx.Select(Start - 1, Length);
        }

        /// <summary>
        /// The page drawn at the zoom (in percent).
        /// </summary>
        public Bitmap GetImage(int zoom, PageContent pageContent)
        {
            return m_tx.RenderPage(m_index, zoom, (pageContent & PageContent.Background) != 0, (pageContent & PageContent.MainText) != 0, false);
        }
    }

    public partial class PageCollection : IEnumerable
    {
        private readonly ObteZoCore m_tx;

        internal PageCollection(ObteZoCore tx)
        {
            m_tx = tx;
        }

        public int Count
        {
            get
            {
                List<ObteZoCore.LayoutLine> lines = m_tx.LayoutLines();
                return lines[lines.Count - 1].Page + 1;
            }
        }

        /// <summary>
        /// The page with the 1-based number.
        /// </summary>
        public Page this[int number]
        {
            get { return number >= 1 && number <= Count ? new Page(m_tx, number - 1) : null; }
        }

        /// <summary>
        /// The page at the input position.
        /// </summary>
        public Page GetItem()
        {
            return GetItem(m_tx.SelStart);
        }

        /// <summary>
        /// The page that holds the text position.
        /// </summary>
        public Page GetItem(int textPosition)
        {
            List<ObteZoCore.LayoutLine> lines = m_tx.LayoutLines();
            return new Page(m_tx, lines[m_tx.LineIndexOf(lines, textPosition)].Page);
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 1; i <= Count; i++)
                yield return this[i];
        }
    }

    public partial class Line
    {
        private readonly ObteZoCore m_tx;
        private readonly int m_index;

        internal Line(ObteZoCore tx, int index)
        {
            m_tx = tx;
            m_index = index;
        }

        private ObteZoCore.LayoutLine Layout
        {
            get { return m_tx.LayoutLines()[m_index]; }
        }

        public int Number
        {
            get { return m_index + 1; }
        }

        public int Start
        {
            get { return Layout.Start + 1; }
        }

        public int Length
        {
            get { return Layout.Length; }
        }

        /// <summary>
        /// 1-based number of the page.
        /// </summary>
        public int Page
        {
            get { return Layout.Page + 1; }
        }

        public string Text
        {
            get { return m_tx.TextOf(Layout.Start, Layout.Length); }
        }

        /// <summary>
        /// The line's text rectangle in twips.
        /// </summary>
        public Rectangle TextBounds
        {
            get
            {
                ObteZoCore.LayoutLine line = Layout;
                Rectangle first = m_tx.CharBounds(line.Start);
                return new Rectangle(first.X, first.Y, Math.Max(1, line.Length) * ObteZoCore.CharWidthTwips, first.Height);
            }
        }

        /// <summary>
        /// The baseline's distance from the top of the page in twips.
        /// </summary>
        public int Baseline
        {
            get { return TextBounds.Bottom - m_tx.PageHeightTwips * Layout.Page - ObteZoCore.LineHeightTwips / 5; }
        }

        public void Save(out string text, StringStreamType stringStreamType, SaveSettings settings)
        {
            text = ObteZoCore.WriteString(Text, (StreamType)stringStreamType, settings);
        }

        public void Save(out byte[] data, BinaryStreamType binaryStreamType, SaveSettings settings)
        {
            data = ObteZoCore.WriteBytes(Text, (StreamType)binaryStreamType, settings, m_tx);
        }
    }

    public partial class LineCollection : IEnumerable
    {
        private readonly ObteZoCore m_tx;

        internal LineCollection(ObteZoCore tx, TextPart textPart)
        {
            m_tx = tx;
        }

        public int Count
        {
            get { return m_tx.LayoutLines().Count; }
        }

        /// <summary>
        /// The line with the 1-based number.
        /// </summary>
        public Line this[int number]
        {
            get { return number >= 1 && number <= Count ? new Line(m_tx, number - 1) : null; }
        }

        /// <summary>
        /// The line that holds the text position.
        /// </summary>
        public Line GetItem(int textPosition)
        {
            return new Line(m_tx, m_tx.LineIndexOf(m_tx.LayoutLines(), textPosition));
        }

        /// <summary>
        /// The line at a point in twips.
        /// </summary>
        public Line GetItem(Point location)
        {
            return GetItem(m_tx.PositionAt(location));
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 1; i <= Count; i++)
                yield return this[i];
        }
    }

    public partial class Paragraph
    {
        private readonly ObteZoCore m_tx;
        private readonly int m_index;

        internal Paragraph(ObteZoCore tx, int index)
        {
            m_tx = tx;
            m_index = index;
        }

        public int Number
        {
            get { return m_index + 1; }
        }

        private int Position
        {
            get
            {
                int start = 0;
                string[] paragraphs = m_tx.Paragraphs;
                for (int i = 0; i < m_index; i++)
                    start += paragraphs[i].Length + 1;
                return start;
            }
        }

        public int Start
        {
            get { return Position + 1; }
        }

        /// <summary>
        /// The length with the paragraph break.
        /// </summary>
        public int Length
        {
            get
            {
                string[] paragraphs = m_tx.Paragraphs;
                return paragraphs[m_index].Length + (m_index < paragraphs.Length - 1 ? 1 : 0);
            }
        }

        public string Text
        {
            get { return m_tx.TextOf(Position, Length); }
        }

        /// <summary>
        /// The number of lines.
        /// </summary>
        public int Lines
        {
            get { return m_tx.LayoutLines().FindAll(l => l.Paragraph == m_index).Count; }
        }

        /// <summary>
        /// 1-based number of the paragraph's first line.
        /// </summary>
        public int StartLine
        {
            get { return m_tx.LayoutLines().FindIndex(l => l.Paragraph == m_index) + 1; }
        }

        private EngineValues Values
        {
            get { return m_tx.ParagraphValues(m_index); }
        }

        public string FormattingStyle
        {
            get { return Values.Get<string>(); }
            set { Values.Set(value); }
        }

        public ParagraphFormat Format
        {
            get { return Values.GetOr<ParagraphFormat>(null) ?? SetNew(new ParagraphFormat(), "Format"); }
        }

        public ListFormat ListFormat
        {
            get { return Values.GetOr<ListFormat>(null) ?? SetNew(new ListFormat(), "ListFormat"); }
        }

        private T SetNew<T>(T value, string name)
        {
            Values.Set(value, name);
            return value;
        }

        /// <summary>
        /// The paragraph's number in its list: it counts the list paragraphs of the same level
        /// right before it, from the list's first number; 0 when it is not in a list.
        /// </summary>
        public int ListNumber
        {
            get
            {
                if (ListFormat.Type == ListType.None)
                    return 0;
                int number = ListFormat.FirstNumber;
                for (int i = m_index - 1; i >= 0; i--)
                {
                    ListFormat previous = new Paragraph(m_tx, i).ListFormat;
                    if (previous.Type != ListFormat.Type || previous.Level != ListFormat.Level || ListFormat.RestartNumbering)
                        break;
                    number++;
                }
                return number;
            }
        }

        public string ListNumberText
        {
            get
            {
                switch (ListFormat.Type)
                {
                    case ListType.None: return string.Empty;
                    case ListType.Bulleted: return ListFormat.BulletCharacter.ToString();
                }
                return ListFormat.TextBeforeNumber + ListNumber + ListFormat.TextAfterNumber;
            }
        }

        public void Select()
        {
            m_tx.Select(Position, Length);
        }

        public void Save(out string text, StringStreamType stringStreamType, SaveSettings settings)
        {
            text = ObteZoCore.WriteString(Text, (StreamType)stringStreamType, settings);
        }

        public void Save(out byte[] data, BinaryStreamType binaryStreamType, SaveSettings settings)
        {
            data = ObteZoCore.WriteBytes(Text, (StreamType)binaryStreamType, settings, m_tx);
        }
    }

    public partial class ParagraphCollection : IEnumerable
    {
        private readonly ObteZoCore m_tx;

        internal ParagraphCollection(ObteZoCore tx, TextPart textPart)
        {
            m_tx = tx;
        }

        public int Count
        {
            get { return m_tx.Paragraphs.Length; }
        }

        /// <summary>
        /// The paragraph with the 1-based number.
        /// </summary>
        public Paragraph this[int number]
        {
            get { return number >= 1 && number <= Count ? new Paragraph(m_tx, number - 1) : null; }
        }

        /// <summary>
        /// The paragraph that holds the text position.
        /// </summary>
        public Paragraph GetItem(int textPosition)
        {
            List<ObteZoCore.LayoutLine> lines = m_tx.LayoutLines();
            return new Paragraph(m_tx, lines[m_tx.LineIndexOf(lines, textPosition)].Paragraph);
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 1; i <= Count; i++)
                yield return this[i];
        }
    }

    public partial class TextChar
    {
        private readonly ObteZoCore m_tx;
        private readonly int m_position;

        internal TextChar(ObteZoCore tx, int position)
        {
            m_tx = tx;
            m_position = position;
        }

        /// <summary>
        /// The 1-based number of the character.
        /// </summary>
        public int Number
        {
            get { return m_position + 1; }
        }

        public char Char
        {
            get { return m_tx.Text[m_position]; }
        }

        /// <summary>
        /// The character's rectangle in twips.
        /// </summary>
        public Rectangle Bounds
        {
            get { return m_tx.CharBounds(m_position); }
        }
    }

    public partial class TextCharCollection : IEnumerable
    {
        private readonly ObteZoCore m_tx;

        internal TextCharCollection(ObteZoCore tx, TextPart textPart)
        {
            m_tx = tx;
        }

        public int Count
        {
            get { return m_tx.Text.Length; }
        }

        /// <summary>
        /// The character with the 1-based number, null outside the text.
        /// </summary>
        public TextChar this[int number]
        {
            get { return number >= 1 && number <= Count ? new TextChar(m_tx, number - 1) : null; }
        }

        /// <summary>
        /// Inserts a control character at the input position; the plain text has paragraph
        /// breaks only, so each break starts a new paragraph.
        /// </summary>
        public bool Add(ControlChars controlChar)
        {
            return Add(controlChar, m_tx.SelStart);
        }

        public bool Add(ControlChars controlChar, int textPosition)
        {
            if (textPosition < 0 || textPosition > m_tx.Text.Length)
                return false;
            m_tx.Select(textPosition, 0);
            m_tx.ReplaceSelection("\n");
            return true;
        }

        /// <summary>
        /// Removes a character from the text.
        /// </summary>
        public bool Remove(TextChar textChar)
        {
            if (textChar == null || textChar.Number > Count)
                return false;
            m_tx.ReplaceRange(textChar.Number - 1, 1, string.Empty);
            return true;
        }

        /// <summary>
        /// The character at a point in twips; with nearest unset, only a character whose
        /// rectangle holds the point.
        /// </summary>
        public TextChar GetItem(Point location, bool nearest)
        {
            int position = m_tx.PositionAt(location);
            if (position >= Count)
                position = Count - 1;
            if (position < 0 || (!nearest && !m_tx.CharBounds(position).Contains(location)))
                return null;
            return new TextChar(m_tx, position);
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 1; i <= Count; i++)
                yield return this[i];
        }
    }

    public partial class ObteZoCore
    {
        private readonly List<EngineValues> m_paragraphValues = new List<EngineValues>();

        /// <summary>
        /// The values kept for a paragraph (style, format, list format).
        /// </summary>
        internal EngineValues ParagraphValues(int index)
        {
            while (m_paragraphValues.Count <= index)
                m_paragraphValues.Add(new EngineValues());
            return m_paragraphValues[index];
        }
    }
}
