/*
 * Shared adapter for table collections: lookup and removal by id, and the item adapter the
 * collection base uses.
 */
using System.Collections.Generic;
using System.Reflection;
using NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    class TableBaseCollectionAdapter<TCollection>
        : CollectionAdapter<TCollection, Table>
        where TCollection : class, TableBaseCollection
    {
        public TableBaseCollectionAdapter(TCollection tables)
            : base(tables) { }

        public virtual TableAdapter GetItem(int id)
        {
            var t = m_wrapped.GetItem(id);
            // Returns null when no table is found, instead of an adapter around null.
            return t == null ? null : new TableAdapter(t);
        }

        public bool Remove(int id) => m_wrapped.Remove(id);

        /// <summary>
        /// Items get a TableAdapter that carries their collection index; null items stay null.
        /// </summary>
        protected override ObteZoClassAdapter Adapt(Table item, int index) =>
            item == null ? (ObteZoClassAdapter)null : new TableAdapter(item, index);
    }
}
