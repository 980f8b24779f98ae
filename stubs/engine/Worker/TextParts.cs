// Engine stand-in: the text parts of a document: its main text, the headers and footers of its
// sections and its text frames; one of them takes the input.
using System.Collections;
using System.Collections.Generic;
using NorvoZo.DataVisualization;

namespace NorvoZo
{
    /// <summary>
    /// A text part of a document.
    /// </summary>
    public abstract class TextPartBase
    {
        internal abstract IFormattedText Text { get; }

        public Selection Selection
        {
            get { return Text.Selection; }
            set { Text.Selection = value; }
        }
    }

    /// <summary>
    /// The main text of a document: the document itself.
    /// </summary>
    public class MainText : TextPartBase, IFormattedText
    {
        private readonly ServerObteZo m_tx;

        internal MainText(ServerObteZo tx)
        {
            m_tx = tx;
        }

        internal override IFormattedText Text { get { return m_tx; } }

        public TextFrameCollection TextFrames { get { return m_tx.TextFrames; } }
        public ParagraphCollection Paragraphs { get { return m_tx.Paragraphs; } }
        public LineCollection Lines { get { return m_tx.Lines; } }
        public TextCharCollection TextChars { get { return m_tx.TextChars; } }
        public TableCollection Tables { get { return m_tx.Tables; } }
        public ImageCollection Images { get { return m_tx.Images; } }
        public FrameCollection Frames { get { return m_tx.Frames; } }
        public BarcodeCollection Barcodes { get { return m_tx.Barcodes; } }
        public TextFieldCollection TextFields { get { return m_tx.TextFields; } }
        public ApplicationFieldCollection ApplicationFields { get { return m_tx.ApplicationFields; } }
        public FormFieldCollection FormFields { get { return m_tx.FormFields; } }
        public HypertextLinkCollection HypertextLinks { get { return m_tx.HypertextLinks; } }
        public DocumentLinkCollection DocumentLinks { get { return m_tx.DocumentLinks; } }
        public DocumentTargetCollection DocumentTargets { get { return m_tx.DocumentTargets; } }
        public SubTextPartCollection SubTextParts { get { return m_tx.SubTextParts; } }
        public CommentCollection Comments { get { return m_tx.Comments; } }
        public TrackedChangeCollection TrackedChanges { get { return m_tx.TrackedChanges; } }
        public EditableRegionCollection EditableRegions { get { return m_tx.EditableRegions; } }
        public TableOfContentsCollection TablesOfContents { get { return m_tx.TablesOfContents; } }
        public MisspelledWordCollection MisspelledWords { get { return m_tx.MisspelledWords; } }

        public TextField[] GetTextFields(TextFieldType textFieldType) { return m_tx.GetTextFields(textFieldType); }

        public int Find(string text, int start, FindOptions options) { return m_tx.Find(text, start, options); }
    }

    /// <summary>
    /// The footnotes of a document as a text part. The stand-in keeps footnotes in the main
    /// text, so this part never takes the input.
    /// </summary>
    public class FootnoteSection : TextPartBase
    {
        private readonly ServerObteZo m_tx;

        internal FootnoteSection(ServerObteZo tx)
        {
            m_tx = tx;
        }

        internal override IFormattedText Text { get { return m_tx; } }
    }

    /// <summary>
    /// The main text, the headers and footers and the text frames of a document.
    /// </summary>
    public class TextPartCollection : ICollection
    {
        private readonly ServerObteZo m_tx;
        private readonly MainText m_mainText;

        internal TextPartCollection(ServerObteZo tx)
        {
            m_tx = tx;
            m_mainText = new MainText(tx);
        }

        private List<IFormattedText> Parts()
        {
            List<IFormattedText> parts = new List<IFormattedText> { m_mainText };
            foreach (Section section in m_tx.Sections)
                foreach (HeaderFooter headerFooter in section.HeadersAndFooters)
                    parts.Add(headerFooter);
            foreach (TextFrame textFrame in m_tx.TextFrames)
                parts.Add(textFrame);
            return parts;
        }

        public int Count { get { return Parts().Count; } }

        /// <summary>
        /// The part that takes the input: an activated header or footer, else the main text.
        /// </summary>
        public IFormattedText GetItem()
        {
            return (IFormattedText)m_tx.Core.ActiveHeaderFooter ?? m_mainText;
        }

        public MainText GetMainText()
        {
            return m_mainText;
        }

        /// <summary>
        /// Makes a header or footer or the main text take the input.
        /// </summary>
        public bool Activate(IFormattedText textPart)
        {
            HeaderFooter headerFooter = textPart as HeaderFooter;
            if (headerFooter != null)
                return headerFooter.Activate();
            if (textPart == m_mainText || textPart == m_tx)
            {
                m_tx.Core.ActiveHeaderFooter = null;
                return true;
            }
            return false;
        }

        public IEnumerator GetEnumerator() { return Parts().GetEnumerator(); }

        public void CopyTo(System.Array array, int index) { ((ICollection)Parts()).CopyTo(array, index); }

        public object SyncRoot { get { return this; } }

        public bool IsSynchronized { get { return false; } }
    }
}
