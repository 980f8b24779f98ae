/*
 * Adapts a DocumentTargetCollection. Add and the GetItem overloads wrap model targets in
 * DocumentTargetAdapter instances. Remove first maps an adapter, identified by hash code and
 * index, back to its target through the base class's GetAdapterByHashcode, then removes that
 * target.
 */
using System.Linq;
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class DocumentTargetCollectionAdapter : CollectionAdapter<DocumentTargetCollection, DocumentTarget>
    {
        public DocumentTargetCollectionAdapter(DocumentTargetCollection collection) :
            base(collection)
        {
        }

        public bool CanAdd
        {
            get { return m_wrapped.CanAdd; }
        }

        /// <summary>
        /// Returns null when the wrapped collection refuses the new target, so callers must check
        /// for null before using the result.
        /// </summary>
        public DocumentTargetAdapter Add(string targetName)
        {
            var target = new DocumentTarget(targetName);

            if (!m_wrapped.Add(target))
                return null;

            return new DocumentTargetAdapter(target);
        }

        public void Clear()
        {
            m_wrapped.Clear();
        }

        public DocumentTargetAdapter GetItem()
        {
            return new DocumentTargetAdapter(m_wrapped.GetItem());
        }

        public DocumentTargetAdapter GetItem(int id)
        {
            return new DocumentTargetAdapter(m_wrapped.GetItem(id));
        }

        /// <summary>
        /// Scans the targets in order and wraps the first whose TargetName equals targetName
        /// exactly; with no match the adapter is built around null.
        /// </summary>
        public DocumentTargetAdapter GetItem(string targetName)
        {
            return new DocumentTargetAdapter(m_wrapped.OfType<DocumentTarget>()
                .FirstOrDefault(t => t.TargetName == targetName));
        }

        public bool Remove(int hashcode, int index)
        {
            var adapter = GetAdapterByHashcode(hashcode, index);
            var target = adapter.Wrapped as DocumentTarget;

            return m_wrapped.Remove(target);
        }

        /// <summary>
        /// Builds each per-item adapter for the base collection, keeping the item's index.
        /// </summary>
        protected override ObteZoClassAdapter Adapt(DocumentTarget item, int index)
        {
            return new DocumentTargetAdapter(item, index);
        }
    }
}
