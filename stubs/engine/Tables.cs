// Engine stand-in: tables. A table is a grid of cells anchored at a text position; each cell has
// its own text, with its own objects (merge fields...); a selected cell takes the input. A cell
// formula is a function over a cell range (SUM(A1:B2), ...) or a single cell reference;
// the cell shows its result in the cell's number format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace NorvoZo
{
    public partial class Table : IDocumentObject
    {
        internal ObteZoCore m_tx;
        private int m_id;
        internal int m_textPosition;
        internal readonly List<TableRow> m_rows = new List<TableRow>();
        internal readonly List<TableColumn> m_columns = new List<TableColumn>();
        internal int m_currentRow = 1, m_currentColumn = 1;
        internal int m_selRow1 = 1, m_selColumn1 = 1, m_selRow2 = 1, m_selColumn2 = 1;

        internal Table(int rows, int columns, int columnWidth)
        {
            for (int c = 0; c < columns; c++)
                m_columns.Add(new TableColumn(this, columnWidth));
            for (int r = 0; r < rows; r++)
                m_rows.Add(new TableRow(this));
        }

        ObteZoCore IDocumentObject.Core { get { return m_tx; } set { m_tx = value; } }

        int IDocumentObject.Id { get { return m_id; } set { m_id = value; } }

        public int ID
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public TableRowCollection Rows { get { return new TableRowCollection(this); } }

        public TableColumnCollection Columns { get { return new TableColumnCollection(this); } }

        public TableCellCollection Cells { get { return new TableCellCollection(this); } }

        /// <summary>
        /// Tables are not nested in the stand-in: each table is its own outermost table.
        /// </summary>
        public int NestedLevel { get { return 1; } }

        public Table OuterTable { get { return null; } }

        public Table OuterMostTable { get { return this; } }

        internal TableCell Cell(int row, int column)
        {
            return row >= 1 && row <= m_rows.Count && column >= 1 && column <= m_columns.Count ? m_rows[row - 1].m_cells[column - 1] : null;
        }

        internal bool HasCellSelection
        {
            get { return m_selRow1 != m_selRow2 || m_selColumn1 != m_selColumn2; }
        }

        /// <summary>
        /// Cells can be merged when more than one cell of a row is selected.
        /// </summary>
        public bool CanMergeCells { get { return m_selRow1 == m_selRow2 && m_selColumn1 != m_selColumn2; } }

        public bool CanSplitCells { get { return Cell(m_currentRow, m_currentColumn).m_span > 1; } }

        /// <summary>
        /// A table can be split above or below the current row when that leaves rows on both sides.
        /// </summary>
        public bool CanSplit { get { return m_rows.Count > 1; } }

        /// <summary>
        /// Merges the selected cells of a row into the first; the text of the others is appended
        /// to it.
        /// </summary>
        public bool MergeCells()
        {
            if (!CanMergeCells)
                return false;
            TableCell first = Cell(m_selRow1, Math.Min(m_selColumn1, m_selColumn2));
            for (int c = Math.Min(m_selColumn1, m_selColumn2) + 1; c <= Math.Max(m_selColumn1, m_selColumn2); c++)
            {
                TableCell cell = Cell(m_selRow1, c);
                first.m_content.Text += cell.m_content.Text;
                cell.m_content.Text = string.Empty;
                first.m_span += cell.m_span;
                cell.m_span = 0;
            }
            m_selColumn2 = m_selColumn1;
            Changed();
            return true;
        }

        /// <summary>
        /// Splits a merged cell back into its cells.
        /// </summary>
        public bool SplitCells()
        {
            TableCell cell = Cell(m_currentRow, m_currentColumn);
            if (cell.m_span <= 1)
                return false;
            for (int c = m_currentColumn + 1; c < m_currentColumn + cell.m_span; c++)
                Cell(m_currentRow, c).m_span = 1;
            cell.m_span = 1;
            Changed();
            return true;
        }

        /// <summary>
        /// Splits the table before or after the current row; the rows split off form a new table.
        /// </summary>
        public bool Split(TableAddPosition position)
        {
            int first = position == TableAddPosition.Before ? m_currentRow - 1 : m_currentRow;
            if (!CanSplit || m_tx == null || first < 1 || first >= m_rows.Count)
                return false;
            Table rest = new Table(0, 0, 0);
            foreach (TableColumn column in m_columns)
                rest.m_columns.Add(new TableColumn(rest, column.Width));
            foreach (TableRow row in m_rows.GetRange(first, m_rows.Count - first))
            {
                row.m_table = rest;
                rest.m_rows.Add(row);
            }
            m_rows.RemoveRange(first, m_rows.Count - first);
            rest.m_textPosition = m_textPosition;
            m_currentRow = Math.Min(m_currentRow, m_rows.Count);
            return m_tx.AddItem(rest, null);
        }

        /// <summary>
        /// Makes the table the current one and selects all its cells.
        /// </summary>
        public void Select()
        {
            Select(1, 1, m_rows.Count, m_columns.Count);
        }

        /// <summary>
        /// Selects the cells from (row1, column1) to (row2, column2), 1-based.
        /// </summary>
        public void Select(int row1, int column1, int row2, int column2)
        {
            m_selRow1 = m_currentRow = Clip(row1, m_rows.Count);
            m_selColumn1 = m_currentColumn = Clip(column1, m_columns.Count);
            m_selRow2 = Clip(row2, m_rows.Count);
            m_selColumn2 = Clip(column2, m_columns.Count);
            if (m_tx != null)
                m_tx.CurrentTable = this;
        }

        private static int Clip(int value, int max)
        {
            return Math.Max(1, Math.Min(value, max));
        }

        public bool Delete()
        {
            return m_tx != null && m_tx.AllowUntrackedChange() && m_tx.RemoveItem(this, false);
        }

        internal void Changed()
        {
            if (m_tx != null)
                m_tx.OnChanged();
        }
    }

    public partial class TableRow
    {
        internal Table m_table;
        internal readonly List<TableCell> m_cells = new List<TableCell>();
        private readonly TableCellFormat m_cellFormat = new TableCellFormat();

        internal TableRow(Table table)
        {
            m_table = table;
            AllowPageBreak = true;
            for (int c = 0; c < table.m_columns.Count; c++)
                m_cells.Add(new TableCell(this));
        }

        /// <summary>
        /// 1-based number of the row.
        /// </summary>
        public int Row { get { return m_table.m_rows.IndexOf(this) + 1; } }

        public bool AllowPageBreak { get; set; }

        public bool IsHeader { get; set; }

        /// <summary>
        /// Minimum height in twips.
        /// </summary>
        public int MinimumHeight { get; set; }

        /// <summary>
        /// The format of the row's cells.
        /// </summary>
        public TableCellFormat CellFormat { get { return m_cellFormat; } }

        public void Select()
        {
            m_table.Select(Row, 1, Row, m_table.m_columns.Count);
        }
    }

    public partial class TableColumn
    {
        internal Table m_table;
        private readonly TableCellFormat m_cellFormat = new TableCellFormat();

        internal TableColumn(Table table, int width)
        {
            m_table = table;
            Width = width;
        }

        /// <summary>
        /// 1-based number of the column.
        /// </summary>
        public int Column { get { return m_table.m_columns.IndexOf(this) + 1; } }

        /// <summary>
        /// Width in twips.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Left edge in twips, relative to the table.
        /// </summary>
        public int Position
        {
            get { return m_table.m_columns.TakeWhile(c => c != this).Sum(c => c.Width); }
            set
            {
                int index = Column - 1;
                if (index > 0)
                    m_table.m_columns[index - 1].Width = Math.Max(0, m_table.m_columns[index - 1].Width + value - Position);
            }
        }

        /// <summary>
        /// The format of the column's cells.
        /// </summary>
        public TableCellFormat CellFormat { get { return m_cellFormat; } }

        public void Select()
        {
            m_table.Select(1, Column, m_table.m_rows.Count, Column);
        }
    }

    public partial class TableCell
    {
        private static readonly string[] s_functions = { "SUM", "AVERAGE", "MIN", "MAX", "COUNT" };
        internal readonly TableRow m_row;
        internal readonly ObteZoCore m_content = new ObteZoCore();
        internal int m_span = 1;
        private string m_formula;
        private TableCellFormat m_cellFormat = new TableCellFormat();

        internal TableCell(TableRow row)
        {
            m_row = row;
            m_content.Changed += (sender, e) => Table.Changed();
        }

        internal static string[] SupportedFunctions
        {
            get { return (string[])s_functions.Clone(); }
        }

        private Table Table { get { return m_row.m_table; } }

        /// <summary>
        /// 1-based row and column numbers.
        /// </summary>
        public int Row { get { return m_row.Row; } }

        public int Column { get { return m_row.m_cells.IndexOf(this) + 1; } }

        /// <summary>
        /// The cell's name in A1 style.
        /// </summary>
        public string Name
        {
            get { return m_name ?? ((char)('A' + Column - 1)).ToString() + Row; }
            set { m_name = value; }
        }
        private string m_name;

        public string Text
        {
            get { return m_content.Text; }
            set
            {
                m_formula = null;
                m_content.ClearItems();
                m_content.Text = value;
            }
        }

        /// <summary>
        /// The cell's formula; setting one computes it into the text.
        /// </summary>
        public string Formula
        {
            get { return m_formula ?? string.Empty; }
            set
            {
                m_formula = value;
                double result;
                if (!string.IsNullOrEmpty(value) && Evaluate(value, out result))
                    m_content.Text = result.ToString(string.IsNullOrEmpty(CellFormat.NumberFormat) ? "G" : CellFormat.NumberFormat, CultureInfo.CurrentCulture);
                Table.Changed();
            }
        }

        public TableCellFormat CellFormat
        {
            get { return m_cellFormat; }
            set { m_cellFormat = value; }
        }

        /// <summary>
        /// The 1-based position of the table's anchor; the cell's text is the cell's own.
        /// </summary>
        public int Start { get { return Table.m_textPosition + 1; } }

        public int Length { get { return m_content.Text.Length; } }

        /// <summary>
        /// Width in twips.
        /// </summary>
        public int Width
        {
            get { return Table.m_columns.Skip(Column - 1).Take(Math.Max(1, m_span)).Sum(c => c.Width); }
            set { Table.m_columns[Column - 1].Width = value; }
        }

        /// <summary>
        /// Left edge in twips, relative to the table.
        /// </summary>
        public int Position
        {
            get { return Table.m_columns[Column - 1].Position; }
            set { Table.m_columns[Column - 1].Position = value; }
        }

        /// <summary>
        /// Makes the cell the current one; it takes the input (text and objects) until the
        /// selection leaves it.
        /// </summary>
        public void Select()
        {
            Table.Select(Row, Column, Row, Column);
            if (Table.m_tx != null)
                Table.m_tx.m_inputCell = this;
        }

        private bool Evaluate(string formula, out double result)
        {
            result = 0;
            Match m = Regex.Match(formula.Trim().TrimStart('='), @"^(?:(\w+)\(\s*([A-Z]+)(\d+)\s*(?::\s*([A-Z]+)(\d+))?\s*\)|([A-Z]+)(\d+))$", RegexOptions.IgnoreCase);
            if (!m.Success)
                return false;
            string function = m.Groups[1].Success ? m.Groups[1].Value.ToUpperInvariant() : "SUM";
            string c1 = m.Groups[1].Success ? m.Groups[2].Value : m.Groups[6].Value;
            int r1 = int.Parse(m.Groups[1].Success ? m.Groups[3].Value : m.Groups[7].Value);
            string c2 = m.Groups[4].Success ? m.Groups[4].Value : c1;
            int r2 = m.Groups[5].Success ? int.Parse(m.Groups[5].Value) : r1;
            if (Array.IndexOf(s_functions, function) < 0)
                return false;
            List<double> values = new List<double>();
            for (int r = Math.Min(r1, r2); r <= Math.Max(r1, r2); r++)
            {
                for (int c = Math.Min(ColumnOf(c1), ColumnOf(c2)); c <= Math.Max(ColumnOf(c1), ColumnOf(c2)); c++)
                {
                    TableCell cell = Table.Cell(r, c);
                    double value;
                    if (cell != null && cell != this && double.TryParse(cell.m_content.Text, NumberStyles.Any, CultureInfo.CurrentCulture, out value))
                        values.Add(value);
                }
            }
            switch (function)
            {
                case "SUM": result = values.Sum(); break;
                case "AVERAGE": result = values.Count > 0 ? values.Average() : 0; break;
                case "MIN": result = values.Count > 0 ? values.Min() : 0; break;
                case "MAX": result = values.Count > 0 ? values.Max() : 0; break;
                case "COUNT": result = values.Count; break;
            }
            return true;
        }

        private static int ColumnOf(string letters)
        {
            int column = 0;
            foreach (char c in letters.ToUpperInvariant())
                column = column * 26 + (c - 'A' + 1);
            return column;
        }
    }

    public partial class TableCollection : IEnumerable
    {
        private readonly ObteZoCore m_tx;

        internal TableCollection(ObteZoCore tx)
        {
            m_tx = tx;
        }

        public int Count { get { return m_tx.Items<Table>().Count; } }

        /// <summary>
        /// Whether the grid lines of tables are shown.
        /// </summary>
        public bool GridLines
        {
            get { return m_tx.TableGridLines; }
            set { m_tx.TableGridLines = value; m_tx.OnChanged(); }
        }

        /// <summary>
        /// A table can be added where the input is not in a table.
        /// </summary>
        public bool CanAdd { get { return m_tx.CurrentTable == null; } }

        public string[] SupportedFormulaFunctions { get { return TableCell.SupportedFunctions; } }

        public string[] SupportedNumberFormats { get { return new[] { "0", "0.00", "#,##0", "#,##0.00", "0%", "0.00%", "C" }; } }

        public bool Add()
        {
            return Add(2, 2);
        }

        public bool Add(int rows, int columns)
        {
            return Add(rows, columns, 0);
        }

        /// <summary>
        /// Adds a table at the input position; its columns share the width between the margins.
        /// </summary>
        public bool Add(int rows, int columns, int id)
        {
            if (rows < 1 || columns < 1 || !CanAdd)
                return false;
            int width = Tx.In2Tw(m_tx.PageSize.Width - m_tx.PageMargins.Left - m_tx.PageMargins.Right) / columns;
            Table table = new Table(rows, columns, width);
            table.ID = id;
            table.m_textPosition = m_tx.SelStart;
            if (!m_tx.AddItem(table, null))
                return false;
            m_tx.CurrentTable = table;
            return true;
        }

        /// <summary>
        /// The table the input is in, or null.
        /// </summary>
        public Table GetItem()
        {
            return m_tx.CurrentTable;
        }

        public Table GetItem(int id)
        {
            return m_tx.FindItem<Table>(id);
        }

        /// <summary>
        /// Removes the current table.
        /// </summary>
        public bool Remove()
        {
            Table table = m_tx.CurrentTable;
            return table != null && table.Delete();
        }

        public IEnumerator GetEnumerator()
        {
            return m_tx.Items<Table>().GetEnumerator();
        }
    }

    public partial class TableRowCollection : IEnumerable
    {
        private readonly Table m_table;

        internal TableRowCollection(Table table)
        {
            m_table = table;
        }

        public int Count { get { return m_table.m_rows.Count; } }

        public bool CanAdd { get { return true; } }

        /// <summary>
        /// Rows can be removed when some stay.
        /// </summary>
        public bool CanRemove { get { return Math.Abs(m_table.m_selRow2 - m_table.m_selRow1) + 1 < m_table.m_rows.Count; } }

        public TableRow GetItem() { return GetItem(m_table.m_currentRow); }

        public TableRow GetItem(int row) { return row >= 1 && row <= Count ? m_table.m_rows[row - 1] : null; }

        /// <summary>
        /// Adds count rows before or after the current row.
        /// </summary>
        public bool Add(TableAddPosition position, int count)
        {
            int index = position == TableAddPosition.Before ? m_table.m_currentRow - 1 : m_table.m_currentRow;
            for (int i = 0; i < count; i++)
                m_table.m_rows.Insert(index, new TableRow(m_table));
            m_table.Changed();
            return count > 0;
        }

        /// <summary>
        /// Removes the selected rows.
        /// </summary>
        public bool Remove()
        {
            if (!CanRemove)
                return false;
            int first = Math.Min(m_table.m_selRow1, m_table.m_selRow2);
            m_table.m_rows.RemoveRange(first - 1, Math.Abs(m_table.m_selRow2 - m_table.m_selRow1) + 1);
            m_table.Select(Math.Min(first, Count), 1, Math.Min(first, Count), 1);
            m_table.Changed();
            return true;
        }

        public IEnumerator GetEnumerator() { return m_table.m_rows.GetEnumerator(); }
    }

    public partial class TableColumnCollection : IEnumerable
    {
        private readonly Table m_table;

        internal TableColumnCollection(Table table)
        {
            m_table = table;
        }

        public int Count { get { return m_table.m_columns.Count; } }

        public bool CanAdd { get { return true; } }

        /// <summary>
        /// Columns can be removed when some stay.
        /// </summary>
        public bool CanRemove { get { return Math.Abs(m_table.m_selColumn2 - m_table.m_selColumn1) + 1 < m_table.m_columns.Count; } }

        public TableColumn GetItem() { return GetItem(m_table.m_currentColumn); }

        public TableColumn GetItem(int column) { return column >= 1 && column <= Count ? m_table.m_columns[column - 1] : null; }

        /// <summary>
        /// Adds a column before or after the current column, as wide as it.
        /// </summary>
        public bool Add(TableAddPosition position)
        {
            int index = position == TableAddPosition.Before ? m_table.m_currentColumn - 1 : m_table.m_currentColumn;
            m_table.m_columns.Insert(index, new TableColumn(m_table, m_table.m_columns[m_table.m_currentColumn - 1].Width));
            foreach (TableRow row in m_table.m_rows)
                row.m_cells.Insert(index, new TableCell(row));
            m_table.Changed();
            return true;
        }

        /// <summary>
        /// Removes the selected columns.
        /// </summary>
        public bool Remove()
        {
            if (!CanRemove)
                return false;
            int first = Math.Min(m_table.m_selColumn1, m_table.m_selColumn2);
            int count = Math.Abs(m_table.m_selColumn2 - m_table.m_selColumn1) + 1;
            m_table.m_columns.RemoveRange(first - 1, count);
            foreach (TableRow row in m_table.m_rows)
                row.m_cells.RemoveRange(first - 1, count);
            m_table.Select(1, Math.Min(first, Count), 1, Math.Min(first, Count));
            m_table.Changed();
            return true;
        }

        public IEnumerator GetEnumerator() { return m_table.m_columns.GetEnumerator(); }
    }

    public partial class TableCellCollection : IEnumerable
    {
        private readonly Table m_table;

        internal TableCellCollection(Table table)
        {
            m_table = table;
        }

        /// <summary>
        /// The cell (row, column), 1-based.
        /// </summary>
        public TableCell GetItem(int row, int column) { return m_table.Cell(row, column); }

        /// <summary>
        /// The current cell.
        /// </summary>
        public TableCell GetItem() { return m_table.Cell(m_table.m_currentRow, m_table.m_currentColumn); }

        /// <summary>
        /// Selected cells can be removed when whole rows or columns are selected and some stay.
        /// </summary>
        public bool CanRemove { get { return m_table.Rows.CanRemove || m_table.Columns.CanRemove; } }

        /// <summary>
        /// Removes the selected cells: the selected columns when whole columns are selected,
        /// else the selected rows.
        /// </summary>
        public bool Remove()
        {
            bool wholeColumns = Math.Min(m_table.m_selRow1, m_table.m_selRow2) == 1 &&
                Math.Max(m_table.m_selRow1, m_table.m_selRow2) == m_table.m_rows.Count;
            return wholeColumns ? m_table.Columns.Remove() : m_table.Rows.Remove();
        }

        public IEnumerator GetEnumerator()
        {
            foreach (TableRow row in m_table.m_rows)
                foreach (TableCell cell in row.m_cells)
                    yield return cell;
        }
    }

    public partial class ObteZoCore
    {
        private Table m_currentTable;
        internal TableCell m_inputCell;

        internal bool TableGridLines = true;

        /// <summary>
        /// The selected cell of the current table, null when the input is not in one.
        /// </summary>
        internal TableCell InputCell
        {
            get { return m_inputCell != null && CurrentTable != null && m_inputCell.m_row.m_table == CurrentTable ? m_inputCell : null; }
        }

        /// <summary>
        /// What takes the input: the selected cell's text, else the document's.
        /// </summary>
        internal ObteZoCore InputCore
        {
            get { return InputCell != null ? InputCell.m_content : this; }
        }

        /// <summary>
        /// The table the input is in, null when the input is in the text.
        /// </summary>
        internal Table CurrentTable
        {
            get { return m_currentTable != null && m_currentTable.m_tx == this ? m_currentTable : null; }
            set { m_currentTable = value; m_inputCell = null; OnSelectionChanged(); }
        }
    }
}
