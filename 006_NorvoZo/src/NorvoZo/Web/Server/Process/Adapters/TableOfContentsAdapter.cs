/*
 * Exposes a table of contents to the web process through the Saveable base. It offers settings
 * that can be changed (links, page numbers, highlight, ID, name, title, structure levels) and the
 * read-only Length, Number, Start and Text. Both Save overrides forward to the table's own Save,
 * unlike the header and footer adapter, whose overrides throw. Serialize collects twelve values
 * for the client and leaves out Title and Text.
 */
namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Collections.Generic;
    using System.Reflection;

    [Obfuscation(Exclude = true)]
    internal class TableOfContentsAdapter : Saveable<TableOfContents>
    {
        public TableOfContentsAdapter(TableOfContents toc, int index = -1) : base(toc, index) { }
    
        public bool HasLinks
        {
            get { return m_wrapped.HasLinks; }
            set { m_wrapped.HasLinks = value; }
        }

        public bool HasPageNumbers
        {
            get { return m_wrapped.HasPageNumbers; }
            set { m_wrapped.HasPageNumbers = value; }
        }

        public bool HasRightAlignedPageNumbers
        {
            get { return m_wrapped.HasRightAlignedPageNumbers; }
            set { m_wrapped.HasRightAlignedPageNumbers = value; }
        }

        public string HighlightColor
        {
            // The highlight color crosses as a string, using ToHtml on read and FromHtml on write.
            get { return HtmlColorTranslator.ToHtml(m_wrapped.HighlightColor); }
            set { m_wrapped.HighlightColor = HtmlColorTranslator.FromHtml(value); }
        }

        public int HighlightMode
        {
            get { return (int)m_wrapped.HighlightMode; }
            // HighlightMode is exchanged as the int value of NorvoZo.HighlightMode, and the setter
            // casts without a range check.
            set { m_wrapped.HighlightMode = (NorvoZo.HighlightMode)value; }
        }

        public int ID
        {
            get { return m_wrapped.ID; }
            set { m_wrapped.ID = value; }
        }

        public int Length
        {
            get { return m_wrapped.Length; }
        }

        public int MaximumStructureLevel
        {
            get { return m_wrapped.MaximumStructureLevel; }
            // The level is stored as a short. In the default unchecked context the cast drops high
            // bits, so 65537 is stored as 1. The same applies to MinimumStructureLevel.
            set { m_wrapped.MaximumStructureLevel = (short)value; }
        }

        public int MinimumStructureLevel
        {
            get { return m_wrapped.MinimumStructureLevel; }
            set { m_wrapped.MinimumStructureLevel = (short)value; }
        }

        public string Name
        {
            get { return m_wrapped.Name; }
            set { m_wrapped.Name = value; }
        }

        public int Number
        {
            get { return m_wrapped.Number; }
        }

        public int Start
        {
            get { return m_wrapped.Start; }
        }

        public string Text
        {
            get { return m_wrapped.Text; }
        }

        public string Title
        {
            get { return m_wrapped.Title; }
            set { m_wrapped.Title = value; }
        }

        public bool ScrollTo()
        {
            return m_wrapped.ScrollTo();
        }

        public int Update()
        {
            return (int)m_wrapped.Update();
        }

        protected override void Save(out byte[] doc, NorvoZo.BinaryStreamType streamType, SaveSettings ss)
        {
            // Saving goes through the wrapped table's own Save, passing on the same stream type
            // and settings.
            m_wrapped.Save(out doc, streamType, ss);
        }

        protected override void Save(out string strDoc, NorvoZo.StringStreamType streamType, SaveSettings ss)
        {
            m_wrapped.Save(out strDoc, streamType, ss);
        }
        
        /// <summary>
        /// Values are read through this adapter's properties, so colors appear as strings and enums
        /// as ints in the dictionary.
        /// </summary>
        public override Dictionary<string, object> Serialize()
        {
            return new Dictionary<string, object>
            {
                { "hasLinks", HasLinks },
                { "hasPageNumbers", HasPageNumbers },
                { "hasRightAlignedPageNumbers", HasRightAlignedPageNumbers },
                { "highlightColor", HighlightColor },
                { "highlightMode", HighlightMode },
                { "id", ID },
                { "length", Length },
                { "maximumStructureLevel", MaximumStructureLevel },
                { "minimumStructureLevel", MinimumStructureLevel },
                { "name", Name },
                { "number", Number },
                { "start", Start }
            };
        }
    }
}
