/*
 * Lets the web process add, look up and remove headers and footers by an int that is cast to
 * HeaderFooterType. The wrapped collection's bool results are passed back unchanged.
 */
namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;

    [Obfuscation(Exclude = true)]
    internal class HeaderFooterCollectionAdapter : CollectionAdapter<HeaderFooterCollection, HeaderFooter>
    {
        public HeaderFooterCollectionAdapter(HeaderFooterCollection collection) : base(collection) { }

        public bool Add(int headerFooterType)
        {
            return m_wrapped.Add((HeaderFooterType)headerFooterType);
        }

        public HeaderFooterAdapter GetItem(int headerFooterType)
        {
            // The result is wrapped only when the editor returns an item; a missing type yields null.
            HeaderFooter item = m_wrapped.GetItem((HeaderFooterType)headerFooterType);
            return item == null ? null : new HeaderFooterAdapter(item);
        }

        public bool Remove(int headerFootertype)
        {
            return m_wrapped.Remove((HeaderFooterType)headerFootertype);
        }

        /// <summary>
        /// Wraps an item together with its index, unlike GetItem, which leaves the index at -1.
        /// </summary>
        protected override ObteZoClassAdapter Adapt(HeaderFooter item, int index)
        {
            return new HeaderFooterAdapter(item, index);
        }
    }
}
