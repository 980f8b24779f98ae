/*
 * Wraps a collection so script callers can reach its items through adapters, by position or by a
 * hash code they got earlier. Each subclass supplies Adapt, which wraps one item. ElementAt and
 * GetAdapterByHashcode both call Adapt on the items they fetch. Count treats a null collection as
 * empty, so both range checks then reject every index.
 */
using System.Reflection;
using System.Linq;

namespace NorvoZo.Web.Server.Process.Adapters {
    [System.Reflection.Obfuscation(Exclude = true)]
    internal abstract class CollectionAdapter<TCollection, TItem> : ObteZoClassAdapter<TCollection> where TCollection : class, System.Collections.ICollection where TItem : class {
        protected abstract ObteZoClassAdapter Adapt(TItem item, int index = -1);
        public CollectionAdapter(TCollection collection) : base(collection) {}

        /// <summary>
        /// Returns the number of items in the collection.
        /// </summary>
        public int Count {
            get { 
                return m_wrapped?.Count ?? 0;
            }
        }

        public ObteZoClassAdapter ElementAt(int index) {
            if(index < 0 || index >= Count) { throw new System.ArgumentOutOfRangeException("index", index, GetType().Name + ".ElementAt(): Index out of range."); }

            // Reflection finds an int indexer on the concrete collection type, if it has one. That
            // indexer is treated as one-based, so index 0 is fetched as get_Item(1).
            System.Type collectionType = m_wrapped.GetType();
            MethodInfo indexer = collectionType.GetMethod("get_Item", new System.Type[] { typeof(int) });
            if(indexer != null) {
                TItem requested = (TItem)indexer.Invoke(m_wrapped, new object[] { index + 1 });
                return Adapt(requested, index);
            }
            else { 
                // Without such an indexer, the collection is enumerated and items that are not
                // TItem are skipped, so positions count only TItem items.
                TItem requested = m_wrapped.OfType<TItem>().ElementAt(index);
                return Adapt(requested, index);
            }
        }

        public ObteZoClassAdapter GetAdapterByHashcode(int hashcode, int index) {
            ObteZoClassAdapter result = null;

            // -1 means the caller does not know the position; every other value must be a valid
            // zero-based position.
            if(index < -1 || index >= Count) { throw new System.ArgumentOutOfRangeException("index", index, GetType().Name + ".GetAdapterByHashcode(): Index out of range."); }
            TItem item;
            var retrieved = m_wrapped.OfType<TItem>();
            // A known index is a direct lookup. Otherwise each item is adapted without an index
            // until one adapter's hash matches, which can cost a full scan.
            if(index >= 0)   {  item = retrieved.ElementAt(index);                                             }
            else             {  item = retrieved.FirstOrDefault(itm => Adapt(itm).GetHashCode() == hashcode);   }
            

            if(item != null) {
                result = Adapt(item, index);
            }
            // A result whose hash no longer matches the caller's value means the item at that
            // position has changed. Example: index 2 now holds a different item, so its hash
            // differs and the caller must fetch it again.
            if(index == -1 && result == null || result.GetHashCode() != hashcode) {
                throw new System.ArgumentException(GetType().Name + ".GetAdapterByHashcode(): The requested " + typeof(TItem).Name + " has changed. Please re-fetch it before continuing.");
            }

            return result;
        }
    }
}
