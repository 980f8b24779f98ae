// Engine stand-in: members of the document's objects and collections the worker calls: finding
// objects by name, location or order, adding them at a position.
using System.Drawing;
using System.Linq;

namespace NorvoZo
{
    public partial class CommentedText
    {
        /// <summary>Set when the comment was made for a text range: start (0-based) and length.</summary>
        internal bool m_hasRange;
        internal int m_rangeStart, m_rangeLength;

        /// <summary>
        /// A comment for the text from a 0-based position; added, it comments that text instead
        /// of the selection.
        /// </summary>
        public CommentedText(string comment, int start, int length)
            : this(comment)
        {
            m_rangeStart = start;
            m_rangeLength = length;
            m_hasRange = true;
        }

        /// <summary>Selects the commented text.</summary>
        public void Select()
        {
            if (m_tx != null)
                m_tx.Select(m_start, m_length);
        }
    }

    public partial class Footnote
    {
        public Footnote(string text, string name, int id)
            : this(text)
        {
            Name = name;
            ID = id;
        }
    }

    public partial class SectionCollection
    {
        /// <summary>Starts a new section at a 0-based text position.</summary>
        public bool Add(SectionBreakKind sectionBreakKind, int textPosition)
        {
            int selStart = m_tx.SelStart, selLength = m_tx.SelLength;
            m_tx.Select(textPosition, 0);
            bool added = Add(sectionBreakKind);
            m_tx.Select(selStart, selLength);
            return added;
        }
    }

    public partial class TextCharCollection
    {
        /// <summary>
        /// Inserts a character at a 0-based text position (-1: the input position). The text is
        /// plain, so the font is not kept.
        /// </summary>
        public bool Add(char character, string fontName, int textPosition)
        {
            if (textPosition < 0)
                textPosition = m_tx.SelStart;
            if (textPosition > m_tx.Text.Length)
                return false;
            m_tx.ReplaceRange(textPosition, 0, character.ToString());
            return true;
        }
    }

    public partial class ParagraphCollection
    {
        /// <summary>The paragraph at a location of the document (twips), or null.</summary>
        public Paragraph GetItem(Point location)
        {
            return GetItem(m_tx.PositionAt(location));
        }
    }

    public partial class MisspelledWordCollection
    {
        /// <summary>The misspelled word at a location of the document (twips), or null.</summary>
        public MisspelledWord GetItem(Point location)
        {
            return GetItem(m_tx.PositionAt(location), MisspelledWordKind.Misspelled | MisspelledWordKind.NegativeWord);
        }
    }

    public partial class FrameCollection
    {
        public FrameBase GetItem(string name)
        {
            return m_tx.FramesOf<FrameBase>().FirstOrDefault(f => f.Name == name);
        }
    }

    public partial class ImageCollection
    {
        public Image GetItem(string name)
        {
            return m_tx.FramesOf<Image>().FirstOrDefault(f => f.Name == name);
        }

        /// <summary>
        /// Adds an image at a location (twips) of a page. The stand-in lays the document out as
        /// one text, so the location is taken in the document.
        /// </summary>
        public bool Add(Image image, int pageNumber, Point location, ImageInsertionMode insertionMode)
        {
            return Add(image, location, insertionMode);
        }
    }

    public partial class TextFrameCollection
    {
        public TextFrame GetItem(string name)
        {
            return m_tx.FramesOf<TextFrame>().FirstOrDefault(f => f.Name == name);
        }

        /// <summary>
        /// Adds a text frame at a location (twips) of a page, taken in the document.
        /// </summary>
        public bool Add(TextFrame textFrame, int pageNumber, Point location, TextFrameInsertionMode insertionMode)
        {
            return Add(textFrame, location, insertionMode);
        }
    }

    public partial class TableOfContentsCollection
    {
        public TableOfContents GetItem(string name)
        {
            return m_tx.Items<TableOfContents>().FirstOrDefault(t => t.Name == name);
        }
    }
}

namespace NorvoZo
{
    public abstract partial class FormattingStyle
    {
        /// <summary>The style this one is based on, as the document holds it; null if none.</summary>
        public FormattingStyle GetBaseStyle()
        {
            return string.IsNullOrEmpty(BaseStyle) || m_tx == null ? null : m_tx.FindStyle(BaseStyle, m_type);
        }
    }
}

namespace NorvoZo.DataVisualization
{
    public partial class ChartFrame
    {
        /// <summary>A frame for a chart given as a component (a Chart control).</summary>
        public ChartFrame(System.ComponentModel.Component chart)
            : this((System.Windows.Forms.DataVisualization.Charting.Chart)chart)
        {
        }
    }
}

namespace NorvoZo
{
    /// <summary>
    /// The text fields GetTextFields gives, as a collection that can be cleared.
    /// </summary>
    public static class TextFieldArrayExtensions
    {
        /// <summary>Removes the fields from their documents; keepText: their text stays.</summary>
        public static void Clear(this TextField[] textFields, bool keepText)
        {
            foreach (TextField field in textFields)
                if (field.m_tx != null)
                    field.m_tx.RemoveItem(field, !keepText);
        }
    }
}
