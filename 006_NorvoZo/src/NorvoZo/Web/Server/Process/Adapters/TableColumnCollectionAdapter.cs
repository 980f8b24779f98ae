/*
 * Wraps a table's columns with add, lookup and remove, plus the flags saying whether adding or
 * removing is possible.
 */
using System.Collections.Generic;
using System.Reflection;
using NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    class TableColumnCollectionAdapter : CollectionAdapter<TableColumnCollection, TableColumn>
    {
        public TableColumnCollectionAdapter(TableColumnCollection columns)
            : base(columns) { }

        public bool CanAdd => m_wrapped.CanAdd;
        public bool CanRemove => m_wrapped.CanRemove;

        /// <summary>
        /// The position arrives as an int and is cast to TableAddPosition.
        /// </summary>
        public bool Add(int position) => m_wrapped.Add((TableAddPosition)position);

        /// <summary>
        /// Both lookups wrap whatever the collection returns, null included.
        /// </summary>
        public TableColumnAdapter GetItem() => new TableColumnAdapter(m_wrapped.GetItem());
        public TableColumnAdapter GetItem(int column) => new TableColumnAdapter(m_wrapped.GetItem(column));

        public bool Remove() => m_wrapped.Remove();

        /// <summary>
        /// Items carry their index; null items stay null.
        /// </summary>
        protected override ObteZoClassAdapter Adapt(TableColumn item, int index) =>
            item == null ? (ObteZoClassAdapter)null : new TableColumnAdapter(item, index);
    }
}
