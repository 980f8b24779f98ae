/*
 * Wraps a table's cell collection with lookup by row and column, a parameterless lookup, removal
 * and the CanRemove flag.
 */
using System.Collections.Generic;
using System.Reflection;
using NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    class TableCellCollectionAdapter : CollectionAdapter<TableCellCollection, TableCell>
    {
        public TableCellCollectionAdapter(TableCellCollection cells)
            : base(cells) { }

        public bool CanRemove => m_wrapped.CanRemove;

        /// <summary>
        /// The result is wrapped as it is, so a null cell yields a TableCellAdapter whose Wrapped
        /// is null and whose PrepareForJsApi returns null.
        /// </summary>
        public TableCellAdapter GetItem() => new TableCellAdapter(m_wrapped.GetItem());

        public TableCellAdapter GetItem(int row, int col) => new TableCellAdapter(m_wrapped.GetItem(row, col));

        public bool Remove() => m_wrapped.Remove();

        /// <summary>
        /// Items carry their index; null items stay null.
        /// </summary>
        protected override ObteZoClassAdapter Adapt(TableCell item, int index) =>
            item == null ? (ObteZoClassAdapter)null : new TableCellAdapter(item, index);
    }
}
