/*
 * Wraps a TableColumn. Its format is reached through the CellFormat method, not a property, so a
 * call sequence must address it as a method call.
 */
using System.Reflection;
using NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    class TableColumnAdapter : ObteZoClassAdapter<TableColumn>
    {
        public TableColumnAdapter(TableColumn column, int index = -1)
            : base(column, index) { }

        public TableCellFormatAdapter CellFormat() => new TableCellFormatAdapter(m_wrapped.CellFormat);
        public int Column => m_wrapped.Column;

        public int Position { get => m_wrapped.Position; set => m_wrapped.Position = value; }
        public int Width { get => m_wrapped.Width; set => m_wrapped.Width = value; }

        public void Select() => m_wrapped.Select();

        /// <summary>
        /// Identity is the column number alone, so column adapters with the same number compare
        /// equal.
        /// </summary>
        public override int GetHashCode() => m_wrapped.Column;
    }
}
