/*
 * Wraps a document section for the script side. Format and HeadersAndFooters build a new adapter
 * around the section's current object on each read. The remaining members read the section's
 * values or forward Select to it.
 */
using System.Linq;
using System.Web;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [global::System.Reflection.Obfuscation(Exclude = true)]
    internal class SectionAdapter : ObteZoClassAdapter<Section>
    {
        /// <summary>
        /// The index defaults to -1 when no collection position is supplied, and it is handed on to
        /// the base adapter.
        /// </summary>
        public SectionAdapter(Section section, int index = -1)
            : base(section, index)
        {
            
        }



        public SectionFormatAdapter Format
        {
            get { return new SectionFormatAdapter(m_wrapped.Format); }
        }

        public int Length
        {
            get { return m_wrapped.Length; }
        }

        public int Number
        {
            get { return m_wrapped.Number; }
        }

        public int Start
        {
            get { return m_wrapped.Start; }
        }

        public HeaderFooterCollectionAdapter HeadersAndFooters
        {
            get { return new HeaderFooterCollectionAdapter(m_wrapped.HeadersAndFooters); }
        }




        public void Select()
        {
            m_wrapped.Select();
        }





        /// <summary>
        /// The hash is the section number, so an adapter for section 3 hashes to 3.
        /// </summary>
        public override int GetHashCode()
        {
            return m_wrapped.Number;
        }
    }
}
