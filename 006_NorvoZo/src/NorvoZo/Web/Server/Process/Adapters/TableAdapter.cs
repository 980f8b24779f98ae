/*
 * Wraps a Table for the client. Flags, counts and the id pass straight through, while cells,
 * columns, rows, nested tables and outer tables come back as new adapters, so a call sequence can
 * continue into them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    class TableAdapter : ObteZoClassAdapter<Table>
    {
        public TableAdapter(Table table, int index = -1)
            : base(table, index) { }

        public bool CanMergeCells => m_wrapped.CanMergeCells;
        public bool CanSplit => m_wrapped.CanSplit;
        public bool CanSplitCells => m_wrapped.CanSplitCells;

        /// <summary>
        /// A new collection adapter is built on every read and nothing is cached, so identity
        /// across requests rests on hash codes, not on object references.
        /// </summary>
        public TableCellCollectionAdapter Cells => new TableCellCollectionAdapter(m_wrapped.Cells);
        public TableColumnCollectionAdapter Columns => new TableColumnCollectionAdapter(m_wrapped.Columns);

        public int ID { get => m_wrapped.ID; set => m_wrapped.ID = value; }

        public int NestedLevel => m_wrapped.NestedLevel;

        public TableBaseCollectionAdapter<TableBaseCollection> NestedTables =>
            new TableBaseCollectionAdapter<TableBaseCollection>(m_wrapped.NestedTables);

        /// <summary>
        /// Null when the wrapped table has no such outer table; a call sequence that passes through
        /// it then fails in Recurse.
        /// </summary>
        public TableAdapter OuterMostTable => m_wrapped.OuterMostTable == null ? null: new TableAdapter(m_wrapped.OuterMostTable);
        public TableAdapter OuterTable => m_wrapped.OuterTable == null ? null : new TableAdapter(m_wrapped.OuterTable);
        public TableRowCollectionAdapter Rows => new TableRowCollectionAdapter(m_wrapped.Rows);

        public bool MergeCells() => m_wrapped.MergeCells();
        public void Select() => m_wrapped.Select();
        public void Select(int startRow, int startColumn, int stopRow, int stopColumn) => m_wrapped.Select(startRow, startColumn, stopRow, stopColumn);
        /// <summary>
        /// The client sends the position as an int, which is cast to TableAddPosition.
        /// </summary>
        public bool Split(int position) => m_wrapped.Split((TableAddPosition)position);
        public bool SplitCells() => m_wrapped.SplitCells();

        /// <summary>
        /// Identity comes from the start position and the table's size. A table starting at 10 with
        /// 3 rows and 4 columns gets 10 * 49157 + 3 * 4 = 491582.
        /// </summary>
        public override int GetHashCode() => m_wrapped.Start() * 49157 + m_wrapped.Rows.Count * m_wrapped.Columns.Count;

        /// <summary>
        /// Returns an anonymous object instead of the base dictionary; it adds start, length, the
        /// three flags and the id to the hashcode and index.
        /// </summary>
        public override object PrepareForJsApi()
        {
            if (m_wrapped == null) return null;

            Table t = m_wrapped;
            return new
            {
                hashcode = GetHashCode(),
                index = m_index,
                start = t.Start(),
                length = t.Length(),
                canMergeCells = t.CanMergeCells,
                canSplit = t.CanSplit,
                canSplitCells = t.CanSplitCells,
                id = t.ID
            };
        }

        /// <summary>
        /// Only the id and the nesting level are serialized.
        /// </summary>
        public override Dictionary<string, object> Serialize() => new Dictionary<string, object> {
            ["id"] = ID, ["nestedLevel"] = NestedLevel
        };
    }
}
