/*
 * Wraps a TableCell, passing its position, text, formula and size through and exposing its format
 * as a nested adapter built on each read.
 */
using System.Reflection;
using NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    class TableCellAdapter : ObteZoClassAdapter<TableCell>
    {
        public TableCellAdapter(TableCell cell, int index = -1)
            : base(cell, index) { }

        public TableCellFormatAdapter CellFormat => new TableCellFormatAdapter(m_wrapped.CellFormat);
        public int Column => m_wrapped.Column;
        public string Formula { get => m_wrapped.Formula; set => m_wrapped.Formula = value; }
        public int Start => m_wrapped.Start;
        public int Length => m_wrapped.Length;
        public string Name { get => m_wrapped.Name; set => m_wrapped.Name = value; }
        public string Text { get => m_wrapped.Text; set => m_wrapped.Text = value; }
        public int Position { get => m_wrapped.Position; set => m_wrapped.Position = value; }
        public int Row => m_wrapped.Row;
        public int Width { get => m_wrapped.Width; set => m_wrapped.Width = value; }

        public void Select() => m_wrapped.Select();

        /// <summary>
        /// Identity is the cell's grid position: row 2, column 5 gives 5 + 2 * 1033 = 2071. Because
        /// Equals compares hash codes, two cell adapters with the same row and column are equal.
        /// </summary>
        public override int GetHashCode() => m_wrapped.Column + m_wrapped.Row * 1033;
    }
}
