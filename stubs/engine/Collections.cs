// Engine stand-in: the collections of a document's objects and text search. A text frame and a
// header or footer are formatted texts of their own.
using System;
using System.Globalization;
using NorvoZo.DataVisualization;

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        private ChartCollection m_charts;
        private BarcodeCollection m_barcodes;

        internal ParagraphCollection ParagraphCollection { get { return new ParagraphCollection(this, TextPart.MainText); } }

        internal LineCollection Lines { get { return new LineCollection(this, TextPart.MainText); } }

        internal TextCharCollection TextChars { get { return new TextCharCollection(this, TextPart.MainText); } }

        internal PageCollection Pages { get { return new PageCollection(this); } }

        internal SectionCollection SectionCollection { get { return new SectionCollection(this); } }

        internal TableCollection Tables { get { return new TableCollection(this); } }

        internal ImageCollection Images { get { return new ImageCollection(this); } }

        internal DrawingCollection Drawings { get { return new DrawingCollection(this); } }

        internal TextFrameCollection TextFrames { get { return new TextFrameCollection(this); } }

        internal FrameCollection Frames { get { return new FrameCollection(this); } }

        internal ChartCollection Charts { get { return m_charts ?? (m_charts = new ChartCollection(this, m_kernelText)); } }

        internal BarcodeCollection Barcodes { get { return m_barcodes ?? (m_barcodes = new BarcodeCollection(this, m_kernelText)); } }

        internal TextFieldCollection TextFields { get { return new TextFieldCollection(this); } }

        internal ApplicationFieldCollection ApplicationFields { get { return new ApplicationFieldCollection(this); } }

        internal FormFieldCollection FormFields { get { return new FormFieldCollection(this); } }

        internal HypertextLinkCollection HypertextLinks { get { return new HypertextLinkCollection(this); } }

        internal DocumentLinkCollection DocumentLinks { get { return new DocumentLinkCollection(this); } }

        internal DocumentTargetCollection DocumentTargets { get { return new DocumentTargetCollection(this); } }

        internal SubTextPartCollection SubTextParts { get { return new SubTextPartCollection(this); } }

        internal CommentCollection Comments { get { return new CommentCollection(this); } }

        internal TrackedChangeCollection TrackedChanges { get { return new TrackedChangeCollection(this); } }

        internal EditableRegionCollection EditableRegions { get { return new EditableRegionCollection(this); } }

        internal TableOfContentsCollection TablesOfContents { get { return new TableOfContentsCollection(this); } }

        internal FootnoteCollection Footnotes { get { return new FootnoteCollection(this); } }

        internal MisspelledWordCollection MisspelledWords { get { return new MisspelledWordCollection(this); } }

        internal ParagraphStyleCollection ParagraphStyles { get { return new ParagraphStyleCollection(this); } }

        internal InlineStyleCollection InlineStyles { get { return new InlineStyleCollection(this); } }

        internal TextField[] GetTextFields(TextFieldType textFieldType)
        {
            return TextFieldsOf(textFieldType).ToArray();
        }

        /// <summary>
        /// Finds the text from the 0-based position start (backwards with Reverse) and selects
        /// it; answers its position or -1.
        /// </summary>
        internal int Find(string text, int start, FindOptions options)
        {
            if (string.IsNullOrEmpty(text))
                return -1;
            CompareOptions compare = (options & FindOptions.MatchCase) != 0 ? CompareOptions.None : CompareOptions.IgnoreCase;
            CompareInfo info = CultureInfo.CurrentCulture.CompareInfo;
            bool reverse = (options & FindOptions.Reverse) != 0;
            int position = reverse ? Math.Min(start < 0 ? m_text.Length : start, m_text.Length) : Math.Max(0, start);
            while (true)
            {
                int found = reverse
                    ? (position > 0 ? info.LastIndexOf(m_text, text, position - 1, position, compare) : -1)
                    : (position <= m_text.Length ? info.IndexOf(m_text, text, position, compare) : -1);
                if (found < 0)
                    return -1;
                bool whole = (options & FindOptions.WholeWord) == 0 ||
                    ((found == 0 || !char.IsLetterOrDigit(m_text[found - 1])) &&
                     (found + text.Length >= m_text.Length || !char.IsLetterOrDigit(m_text[found + text.Length])));
                if (whole)
                {
                    Select(found, text.Length);
                    return found;
                }
                position = reverse ? found : found + 1;
            }
        }
    }

    public partial class TextFrame : IFormattedText
    {
        public ParagraphCollection Paragraphs { get { return new ParagraphCollection(m_content, TextPart.MainTextFrame); } }
        public LineCollection Lines { get { return m_content.Lines; } }
        public TextCharCollection TextChars { get { return m_content.TextChars; } }
        public TableCollection Tables { get { return m_content.Tables; } }
        public ImageCollection Images { get { return m_content.Images; } }
        public FrameCollection Frames { get { return m_content.Frames; } }
        public BarcodeCollection Barcodes { get { return m_content.Barcodes; } }
        public TextFieldCollection TextFields { get { return m_content.TextFields; } }
        public ApplicationFieldCollection ApplicationFields { get { return m_content.ApplicationFields; } }
        public FormFieldCollection FormFields { get { return m_content.FormFields; } }
        public HypertextLinkCollection HypertextLinks { get { return m_content.HypertextLinks; } }
        public DocumentLinkCollection DocumentLinks { get { return m_content.DocumentLinks; } }
        public DocumentTargetCollection DocumentTargets { get { return m_content.DocumentTargets; } }
        public SubTextPartCollection SubTextParts { get { return m_content.SubTextParts; } }
        public CommentCollection Comments { get { return m_content.Comments; } }
        public TrackedChangeCollection TrackedChanges { get { return m_content.TrackedChanges; } }
        public EditableRegionCollection EditableRegions { get { return m_content.EditableRegions; } }
        public TableOfContentsCollection TablesOfContents { get { return m_content.TablesOfContents; } }
        public MisspelledWordCollection MisspelledWords { get { return m_content.MisspelledWords; } }
        public TextField[] GetTextFields(TextFieldType textFieldType) { return m_content.GetTextFields(textFieldType); }
        public int Find(string text, int start, FindOptions options) { return m_content.Find(text, start, options); }
    }

    public partial class HeaderFooter : IFormattedText
    {
        public ParagraphCollection Paragraphs { get { return new ParagraphCollection(m_content, TextPart.HeaderFooter); } }
        public LineCollection Lines { get { return m_content.Lines; } }
        public TextCharCollection TextChars { get { return m_content.TextChars; } }
        public TableCollection Tables { get { return m_content.Tables; } }
        public ImageCollection Images { get { return m_content.Images; } }
        public FrameCollection Frames { get { return m_content.Frames; } }
        public BarcodeCollection Barcodes { get { return m_content.Barcodes; } }
        public TextFieldCollection TextFields { get { return m_content.TextFields; } }
        public ApplicationFieldCollection ApplicationFields { get { return m_content.ApplicationFields; } }
        public FormFieldCollection FormFields { get { return m_content.FormFields; } }
        public HypertextLinkCollection HypertextLinks { get { return m_content.HypertextLinks; } }
        public DocumentLinkCollection DocumentLinks { get { return m_content.DocumentLinks; } }
        public DocumentTargetCollection DocumentTargets { get { return m_content.DocumentTargets; } }
        public SubTextPartCollection SubTextParts { get { return m_content.SubTextParts; } }
        public CommentCollection Comments { get { return m_content.Comments; } }
        public TrackedChangeCollection TrackedChanges { get { return m_content.TrackedChanges; } }
        public EditableRegionCollection EditableRegions { get { return m_content.EditableRegions; } }
        public TableOfContentsCollection TablesOfContents { get { return m_content.TablesOfContents; } }
        public MisspelledWordCollection MisspelledWords { get { return m_content.MisspelledWords; } }
        public TextField[] GetTextFields(TextFieldType textFieldType) { return m_content.GetTextFields(textFieldType); }
        public int Find(string text, int start, FindOptions options) { return m_content.Find(text, start, options); }
    }
}
