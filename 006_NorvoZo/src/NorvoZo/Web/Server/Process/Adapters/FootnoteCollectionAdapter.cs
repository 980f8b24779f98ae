using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ObteZoClasses = NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;
    /// <summary>
    /// Footnote collection adapter
    /// </summary>
    [Obfuscation(Exclude = true)]
    class FootnoteCollectionAdapter : CollectionAdapter<ObteZoClasses.FootnoteCollection, ObteZoClasses.Footnote>
    {
        /// <summary>
        /// Creates a new instance of the FootnoteCollectionAdapter class.
        /// </summary>
        /// <param name="footnotes"></param>
        public FootnoteCollectionAdapter(ObteZoClasses.FootnoteCollection footnotes) : base(footnotes) {}

        /// <summary>
        /// Gets the default background color of footnote reference marks.
        /// </summary>
        public string DefaultFootnoteHighlightColor => HtmlColorTranslator.ToHtml(ObteZoClasses.Footnote.DefaultHighlightColor);

        /// <summary>
        /// Gets or sets the highlight mode.
        /// </summary>
        public int HighlightMode
        {
            // Footnote collection adapter: the enum settings are exchanged with the script side as
            // plain ints.
            get => (int)m_wrapped.HighlightMode;
            set { m_wrapped.HighlightMode = (ObteZoClasses.HighlightMode)value; }
        }

        /// <summary>
        /// Gets or sets the number type.
        /// </summary>
        public int NumberFormat
        {
            get => (int)m_wrapped.NumberFormat;
            set { m_wrapped.NumberFormat = (ObteZoClasses.NumberFormat)value; }
        }

        /// <summary>
        /// Gets or sets the start number of footnotes. Endnotes and footnotes have their own number sequences.
        /// </summary>
        public int StartNumber
        {
            get => m_wrapped.StartNumber;
            // Footnotes have their own number sequence, separate from endnotes.
            set { m_wrapped.StartNumber = value; }
        }

        /// <summary>
        /// Adds a new footnote at the cursor position.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="name"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public object Add(string text, string name, int id)
        {
            // A null name becomes empty, and a negative id is clamped to 0; for example -5 becomes
            // 0.
            if (name == null) name = string.Empty;
            id = Math.Max(0, id);


            ObteZoClasses.Footnote footnote = new ObteZoClasses.Footnote(text, name, id);
            // The footnote is inserted at the cursor position.
            var ret = m_wrapped.Add(footnote, false);
            // The item is returned whatever the add result is, so the caller must check nResult.
            return new { item = new FootnoteAdapter(footnote).PrepareForJsApi(), nResult = ret };
        }

        /// <summary>
        /// Remove a specific footnote.
        /// </summary>
        /// <param name="hashcode"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool Remove(int hashcode, int index)
        {
            // An unknown hashcode throws a NullReferenceException instead of returning false.
            var foot = GetAdapterByHashcode(hashcode, index).Wrapped as ObteZoClasses.Footnote;
            return m_wrapped.Remove(foot);
        }

        /// <summary>
        /// <seealso cref="ObteZoAdapter"/>
        /// </summary>
        /// <param name="item"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override ObteZoClassAdapter Adapt(ObteZoClasses.Footnote item, int index = -1)
        {
            return new FootnoteAdapter(item, index);
        }

    }
}
