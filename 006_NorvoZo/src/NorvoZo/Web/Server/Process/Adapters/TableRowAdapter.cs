/*
 * Wraps a TableRow: page-break, header and minimum-height settings pass through, and its format is
 * a nested adapter built on each read.
 */
using System.Reflection;
using NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    class TableRowAdapter : ObteZoClassAdapter<TableRow>
    {
        public TableRowAdapter(TableRow row, int index = -1)
            : base(row, index) { }

        public bool AllowPageBreak { get => m_wrapped.AllowPageBreak; set => m_wrapped.AllowPageBreak = value; }
        public TableCellFormatAdapter CellFormat => new TableCellFormatAdapter(m_wrapped.CellFormat);
        public bool IsHeader { get => m_wrapped.IsHeader; set => m_wrapped.IsHeader = value; }
        public int MinimumHeight { get => m_wrapped.MinimumHeight; set => m_wrapped.MinimumHeight = value; }
        public int Row => m_wrapped.Row;

        public void Select() => m_wrapped.Select();

        /// <summary>
        /// Identity is the row number, so two row adapters with the same number are equal under
        /// Equals.
        /// </summary>
        public override int GetHashCode() => m_wrapped.Row;
    }
}
