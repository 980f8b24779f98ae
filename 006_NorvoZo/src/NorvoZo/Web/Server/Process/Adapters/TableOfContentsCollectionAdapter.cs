/*
 * Adds, finds and removes tables of contents for the web process. Add builds a table from the
 * client's title, link and page number flags, and level range. It returns a wrapped table only if
 * the collection reports Success; any other AddResult gives null. GetItem wraps a lookup result or
 * passes null on. Remove finds the table through an adapter handed out earlier.
 */
namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;

    [Obfuscation(Exclude = true)]
    internal class TableOfContentsCollectionAdapter : CollectionAdapter<TableOfContentsCollection, TableOfContents>
    {
        public TableOfContentsCollectionAdapter(TableOfContentsCollection collection) : base(collection) { }

        public TableOfContentsAdapter Add(string title, bool hasLinks, bool hasPageNumbers, bool hasRightAlignedPageNumbers,
            int minimumStructureLevel, int maximumStructureLevel)
        {
            // Levels are narrowed to short for the constructor. The other options are set in the
            // object initializer, so they are already in place when Add runs.
            TableOfContents toc = new TableOfContents((short)minimumStructureLevel, (short)maximumStructureLevel)
            {
                Title = title,
                HasLinks = hasLinks,
                HasPageNumbers = hasPageNumbers,
                HasRightAlignedPageNumbers = hasRightAlignedPageNumbers
            };

            if (m_wrapped.Add(toc) != TableOfContentsCollection.AddResult.Success)
                return null;

            return new TableOfContentsAdapter(toc);
        }

        public TableOfContentsAdapter GetItem()
        {
            TableOfContents toc = m_wrapped.GetItem();
            return toc == null ? null : new TableOfContentsAdapter(toc);
        }

        public TableOfContentsAdapter GetItem(string name)
        {
            TableOfContents toc = m_wrapped.GetItem(name);
            return toc == null ? null : new TableOfContentsAdapter(toc);
        }

        public TableOfContentsAdapter GetItem(int id)
        {
            TableOfContents toc = m_wrapped.GetItem(id);
            return toc == null ? null : new TableOfContentsAdapter(toc);
        }

        public bool Remove(int hashcode, int index)
        {
            ObteZoClassAdapter concurrency = GetAdapterByHashcode(hashcode, index);

            // As with signature fields, the adapter's Wrapped object is cast with as. Anything
            // other than a TableOfContents reaches Remove as null.
            TableOfContents element = concurrency.Wrapped as TableOfContents;
            return m_wrapped.Remove(element);
        }

        protected override ObteZoClassAdapter Adapt(TableOfContents item, int index = -1)
        {
            return item == null ? null : new TableOfContentsAdapter(item, index);
        }
    }
}
