// Engine stand-in: sections and their headers and footers. A document starts with one section;
// adding a section breaks the text at the input position. Headers and footers have their own
// text.
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorvoZo
{
    public partial class Section : IRangeObject
    {
        internal ObteZoCore m_tx;
        private int m_id;
        private int m_start;
        private readonly SectionFormat m_format = new SectionFormat();
        internal readonly List<HeaderFooter> m_headersAndFooters = new List<HeaderFooter>();

        internal Section()
        {
        }

        ObteZoCore IDocumentObject.Core { get { return m_tx; } set { m_tx = value; } }

        int IDocumentObject.Id { get { return m_id; } set { m_id = value; } }

        int IRangeObject.RangeStart { get { return m_start; } set { m_start = value; } }

        int IRangeObject.RangeLength { get { return 0; } set { } }

        public SectionFormat Format
        {
            get { return m_format; }
        }

        public HeaderFooterCollection HeadersAndFooters
        {
            get { return new HeaderFooterCollection(this); }
        }

        /// <summary>
        /// 1-based number of the section.
        /// </summary>
        public int Number
        {
            get { return m_tx.Sections().IndexOf(this) + 1; }
        }

        /// <summary>
        /// 1-based position of the section's first character.
        /// </summary>
        public int Start
        {
            get { return m_start + 1; }
        }

        public int Length
        {
            get
            {
                List<Section> sections = m_tx.Sections();
                int index = sections.IndexOf(this);
                int end = index + 1 < sections.Count ? ((IRangeObject)sections[index + 1]).RangeStart : m_tx.Text.Length;
                return end - m_start;
            }
        }

        public void Select()
        {
            m_tx.Select(m_start, Length);
        }
    }

    public partial class SectionCollection : IEnumerable
    {
        private readonly ObteZoCore m_tx;

        internal SectionCollection(ObteZoCore tx)
        {
            m_tx = tx;
        }

        public int Count
        {
            get { return m_tx.Sections().Count; }
        }

        /// <summary>
        /// The section with the 1-based number.
        /// </summary>
        public Section this[int number]
        {
            get { return GetItem(number); }
        }

        public Section GetItem()
        {
            return m_tx.SectionAt(m_tx.SelStart);
        }

        public Section GetItem(int number)
        {
            List<Section> sections = m_tx.Sections();
            return number >= 1 && number <= sections.Count ? sections[number - 1] : null;
        }

        /// <summary>
        /// Starts a new section at the input position; it takes the format of the section it
        /// breaks.
        /// </summary>
        public bool Add(SectionBreakKind sectionBreakKind)
        {
            Section current = GetItem();
            if (m_tx.SelStart == ((IRangeObject)current).RangeStart)
                return false;
            Section section = new Section();
            current.Format.m_values.CopyTo(section.Format.m_values);
            section.Format.BreakKind = sectionBreakKind;
            return m_tx.AddItem(section, null);
        }

        public IEnumerator GetEnumerator()
        {
            return m_tx.Sections().GetEnumerator();
        }
    }

    public partial class HeaderFooter
    {
        private readonly Section m_section;
        private readonly HeaderFooterType m_type;
        private readonly ObteZoCore m_content = new ObteZoCore();

        internal HeaderFooter(Section section, HeaderFooterType type)
        {
            m_section = section;
            m_type = type;
            Distance = 720;
        }

        public HeaderFooterType Type
        {
            get { return m_type; }
        }

        /// <summary>
        /// 1-based number of the section.
        /// </summary>
        public int Section
        {
            get { return m_section.Number; }
        }

        public bool ConnectedToPrevious { get; set; }

        /// <summary>
        /// Distance to the page edge in twips.
        /// </summary>
        public int Distance { get; set; }

        /// <summary>
        /// The selection in the header's or footer's text.
        /// </summary>
        public Selection Selection
        {
            get { return m_content.Selection; }
            set { m_content.Selection = value; }
        }

        internal ObteZoCore Content
        {
            get { return m_content; }
        }

        /// <summary>
        /// Makes this header or footer the text that takes the input.
        /// </summary>
        public bool Activate()
        {
            m_section.m_tx.SetActiveHeaderFooter(this);
            return true;
        }

        public bool Deactivate()
        {
            if (m_section.m_tx.ActiveHeaderFooter != this)
                return false;
            m_section.m_tx.SetActiveHeaderFooter(null);
            return true;
        }
    }

    public partial class HeaderFooterCollection : IEnumerable
    {
        private readonly Section m_section;

        internal HeaderFooterCollection(Section section)
        {
            m_section = section;
        }

        public int Count
        {
            get { return m_section.m_headersAndFooters.Count; }
        }

        public bool Add(HeaderFooterType type)
        {
            foreach (HeaderFooterType single in Enum.GetValues(typeof(HeaderFooterType)))
                if ((type & single) != 0 && GetItem(single) != null)
                    return false;
            foreach (HeaderFooterType single in Enum.GetValues(typeof(HeaderFooterType)))
                if ((type & single) != 0)
                    m_section.m_headersAndFooters.Add(new HeaderFooter(m_section, single));
            m_section.m_tx.OnChanged();
            return true;
        }

        public bool Remove(HeaderFooterType type)
        {
            if (m_section.m_headersAndFooters.Exists(h => (h.Type & type) != 0 && h == m_section.m_tx.ActiveHeaderFooter))
                m_section.m_tx.SetActiveHeaderFooter(null);
            int removed = m_section.m_headersAndFooters.RemoveAll(h => (h.Type & type) != 0);
            m_section.m_tx.OnChanged();
            return removed > 0;
        }

        public HeaderFooter GetItem(HeaderFooterType type)
        {
            return m_section.m_headersAndFooters.Find(h => h.Type == type);
        }

        public IEnumerator GetEnumerator()
        {
            return m_section.m_headersAndFooters.GetEnumerator();
        }
    }

    public partial class ObteZoCore
    {
        private Section m_firstSection;

        /// <summary>
        /// The header or footer that takes the input, null when the main text does.
        /// </summary>
        internal HeaderFooter ActiveHeaderFooter { get; set; }

        /// <summary>
        /// The sections in text order; the first one always starts the text.
        /// </summary>
        internal List<Section> Sections()
        {
            if (m_firstSection == null)
            {
                m_firstSection = new Section();
                ((IDocumentObject)m_firstSection).Core = this;
                ((IDocumentObject)m_firstSection).Id = m_nextItemId++;
                m_items.Add(m_firstSection);
                PageFollows(m_firstSection.Format);
            }
            ((IRangeObject)m_firstSection).RangeStart = 0;
            return Items<Section>();
        }

        internal Section SectionAt(int position)
        {
            Section found = null;
            foreach (Section section in Sections())
                if (((IRangeObject)section).RangeStart <= position)
                    found = section;
            return found;
        }

        /// <summary>
        /// The headers and footers of all sections.
        /// </summary>
        internal List<HeaderFooter> HeadersAndFooters()
        {
            List<HeaderFooter> all = new List<HeaderFooter>();
            foreach (Section section in Sections())
                all.AddRange(section.m_headersAndFooters);
            return all;
        }
    }
}
