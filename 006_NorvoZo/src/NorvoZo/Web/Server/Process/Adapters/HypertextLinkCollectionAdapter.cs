/*
 * Adapts a HypertextLinkCollection. Add creates a link from text and target, GetItem wraps a link
 * by id, and Remove resolves an adapter handle back to its link.
 */
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class HypertextLinkCollectionAdapter :
        FieldCollectionAdapter<HypertextLinkCollection, HypertextLink>
    {
        public HypertextLinkCollectionAdapter(HypertextLinkCollection collection)
            : base(collection)
        {
        }

        public HypertextLinkAdapter Add(string text, string target)
        {
            var hyperlink = new HypertextLink(text, target);

            // Null signals that the collection refused the link.
            if (!m_wrapped.Add(hyperlink))
                return null;

            return new HypertextLinkAdapter(hyperlink);
        }

        public HypertextLinkAdapter GetItem(int id)
        {
            return new HypertextLinkAdapter(m_wrapped.GetItem(id));
        }

        public bool Remove(int hashcode, int index, bool keepText)
        {
            var adapter = GetAdapterByHashcode(hashcode, index);
            var hyperlink = adapter.Wrapped as HypertextLink;

            // A handle that does not resolve to a HypertextLink returns false without touching the
            // collection; keepText is forwarded unchanged.
            if (hyperlink == null)
                return false;

            return m_wrapped.Remove(hyperlink, keepText);
        }

        protected override ObteZoClassAdapter Adapt(HypertextLink item, int index)
        {
            if (item == null)
                return null;

            return new HypertextLinkAdapter(item, index);
        }
    }
}
