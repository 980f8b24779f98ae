/*
 * Adapts a section collection for script callers. Integer break kinds are cast to SectionBreakKind
 * before they reach Add, and every lookup wraps its section in a new SectionAdapter.
 */
using System.Web;

namespace NorvoZo.Web.Server.Process.Adapters
{
    /// <summary>
    /// Collection adapter class for TXs SectionCollection class.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true)]
    internal class SectionCollectionAdapter : CollectionAdapter<SectionCollection, Section>
    {
        public SectionCollectionAdapter(SectionCollection sections)
            : base(sections)
        {
        }



        public bool Add(int nSectionBreakKind)
        {
            // The bool from the wrapped Add is returned unchanged; the int must match a defined
            // SectionBreakKind value.
            return m_wrapped.Add((SectionBreakKind)nSectionBreakKind);
        }

        public bool Add(int nSectionBreakKind, int textPosition)
        {
            return m_wrapped.Add((SectionBreakKind)nSectionBreakKind, textPosition);
        }

        public SectionAdapter GetItem()
        {
            return new SectionAdapter(m_wrapped.GetItem());
        }

        /// <summary>
        /// GetItem(number) and the indexer both look the section up by its number through the
        /// wrapped indexer.
        /// </summary>
        public SectionAdapter GetItem(int number)
        {
            return new SectionAdapter(m_wrapped[number]);
        }

        public SectionAdapter this[int number]
        {
            get { return new SectionAdapter(m_wrapped[number]); }
        }

        protected override ObteZoClassAdapter Adapt(Section item, int index)
        {
            // A null item yields null instead of an adapter around null. Otherwise the item's
            // position is kept in the new SectionAdapter.
            if (item == null) return null;
            return new SectionAdapter(item, index);
        }
    }
}
