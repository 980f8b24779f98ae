// Engine stand-in: the text parts of a document: its main text (stubs/engine/WPF/Proxies.cs), the
// headers and footers of its sections and its text frames; one of them takes the input.
using System.Collections;
using System.Collections.Generic;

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

    public partial class MainText : TextPartBase
    {
        internal override IFormattedText Text { get { return this; } }

        public TextFrameCollection TextFrames { get { return m_content.TextFrames; } }
    }

    /// <summary>
    /// The footnotes of a document as a text part. The stand-in keeps footnotes in the main
    /// text, so this part never takes the input.
    /// </summary>
    public partial class FootnoteSection : TextPartBase
    {
        private readonly ObteZoCore m_tx;

        internal FootnoteSection(ObteZoCore tx)
        {
            m_tx = tx;
        }

        internal override IFormattedText Text { get { return m_tx.MainText; } }
    }

    /// <summary>
    /// The main text, the headers and footers and the text frames of a document.
    /// </summary>
    public partial class TextPartCollection : ICollection
    {
        private readonly ObteZoCore m_tx;

        internal TextPartCollection(ObteZoCore tx)
        {
            m_tx = tx;
        }

        private List<IFormattedText> Parts()
        {
            List<IFormattedText> parts = new List<IFormattedText> { m_tx.MainText };
            foreach (Section section in m_tx.Sections())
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
            return (IFormattedText)m_tx.ActiveHeaderFooter ?? m_tx.MainText;
        }

        public IFormattedText GetMainText()
        {
            return m_tx.MainText;
        }

        /// <summary>
        /// Makes a header or footer or the main text (the document itself) take the input; the
        /// stand-in's text frames take no input of their own.
        /// </summary>
        public bool Activate(IFormattedText textPart)
        {
            HeaderFooter headerFooter = textPart as HeaderFooter;
            if (headerFooter != null)
                return headerFooter.Activate();
            if (textPart == null || textPart is TextFrame)
                return false;
            m_tx.SetActiveHeaderFooter(null);
            m_tx.Notify(EventCode.TX_MAINTEXTACTIVATED, 0, (int)TextPart.MainText);
            return true;
        }

        public IEnumerator GetEnumerator() { return Parts().GetEnumerator(); }

        public void CopyTo(System.Array array, int index) { ((ICollection)Parts()).CopyTo(array, index); }

        public object SyncRoot { get { return this; } }

        public bool IsSynchronized { get { return false; } }
    }
}
