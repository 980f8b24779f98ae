using System.Collections.Generic;
using System.Web;
using ObteZoClasses = NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;
    /// <summary>
    /// Footnote adapter
    /// <seealso cref="NorvoZo.Web.Server.Process.Adapters.FootnoteCollectionAdapter"/>
    /// </summary>
    [Obfuscation(Exclude = true)]
    class FootnoteAdapter : ObteZoClassAdapter<ObteZoClasses.Footnote>
    {
        /// <summary>
        /// Creates a new instance of the FootnoteAdapter class.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="index"></param>
        public FootnoteAdapter(ObteZoClasses.Footnote obj, int index = -1) : base(obj, index){}

        /// <summary>
        /// Return the background color of the reference mark in the text.
        /// </summary>
        public string HighlightColor
        {
            // The highlight colour is exchanged as an HTML colour string.
            get => HtmlColorTranslator.ToHtml(m_wrapped.HighlightColor);
            set { m_wrapped.HighlightColor = HtmlColorTranslator.FromHtml(value); }
        }

        /// <summary>
        /// Gets or sets the highlight mode.
        /// </summary>
        public int HighlightMode
        {
            get => (int)m_wrapped.HighlightMode;
            set { m_wrapped.HighlightMode = (ObteZoClasses.HighlightMode)value; }
        }

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        public int ID
        {
            get => m_wrapped.ID;
            set { m_wrapped.ID = value; }
        }

        /// <summary>
        /// Gets or sets the footnote name.
        /// </summary>
        public string Name
        {
            // Name is the visible mark, while Number counts independently of it; see the Number
            // summary.
            get => m_wrapped.Name;
            set { m_wrapped.Name = value; }
        }

        /// <summary>
        /// Gets the number. This number is irrespective to the Name property and is used when the footnote name is a number as well.
        /// </summary>
        public int Number => m_wrapped.Number;

        /// <summary>
        /// Gets the length of the reference mark.
        /// </summary>
        public int ReferenceMarkLength => m_wrapped.ReferenceMarkLength;

        /// <summary>
        /// Gets the start position of the reference mark.
        /// </summary>
        public int ReferenceMarkStart => m_wrapped.ReferenceMarkStart;

        /// <summary>
        /// Edits a footnote.
        /// </summary>
        /// <returns></returns>
        public bool Edit()
        {
            // Returns the library's own success flag for the edit.
            return (m_wrapped.Edit());
        }

        /// <summary>
        /// Scrolls the view to the position of the footnote.
        /// </summary>
        /// <returns></returns>
        public bool ScrollTo()
        {
            return (m_wrapped.ScrollTo());
        }

        /// <summary>
        /// Serializes the properties of the current Footnote to a Dictionary
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, object> Serialize()
        {
            // Serialisation reads through the adapter properties, so the colour goes out as HTML
            // and the enum as an int.
            return new Dictionary<string, object>
            {
                { "name", Name },
                { "number", Number },
                { "referenceMarkLength", ReferenceMarkLength },
                { "referenceMarkStart", ReferenceMarkStart },
                { "highlightColor", HighlightColor },
                { "highlightMode", HighlightMode },
                { "id", ID }
            };
        }
    }
}
