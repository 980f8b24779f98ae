/*
 * Wraps a table's rows. Unlike the column collection, CanAdd and CanRemove are methods here, so a
 * call sequence reaches them as method calls, not property reads.
 */
using System.Collections.Generic;
using System.Reflection;
using NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    class TableRowCollectionAdapter : CollectionAdapter<TableRowCollection, TableRow>
    {
        public TableRowCollectionAdapter(TableRowCollection rows)
            : base(rows) { }

        public bool CanAdd() => m_wrapped.CanAdd;
        /// <summary>
        /// The position int is cast to TableAddPosition; the count is passed on unchanged.
        /// </summary>
        public bool Add(int tableAddPosition, int count) => m_wrapped.Add((TableAddPosition)tableAddPosition, count);

        /// <summary>
        /// Both lookups wrap the result even when it is null.
        /// </summary>
        public TableRowAdapter GetItem() => new TableRowAdapter(m_wrapped.GetItem());
        public TableRowAdapter GetItem(int column) => new TableRowAdapter(m_wrapped.GetItem(column));

        public bool CanRemove() => m_wrapped.CanRemove;
        public bool Remove() => m_wrapped.Remove();

        protected override ObteZoClassAdapter Adapt(TableRow item, int index) =>
            item == null ? (ObteZoClassAdapter)null : new TableRowAdapter(item, index);
    }
}
