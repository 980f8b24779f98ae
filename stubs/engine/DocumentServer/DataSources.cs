// Engine stand-in: the data a mail merge merges, kept in a DataSet. The master table gives one
// merged document per row; its child tables are the tables merge blocks can repeat. A merge
// fills the merge fields of a template with the values of the row's columns and repeats each
// merge block for the rows of its table (a block over a table row repeats that row); the result
// is plain text with its tables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using NorvoZo.DocumentServer.DataShaping;

namespace NorvoZo.DocumentServer.DataSources
{
    public class DataColumnInfo
    {
        internal DataColumnInfo(DataColumn column)
        {
            ColumnName = column.ColumnName;
            Caption = column.Caption;
            DataType = column.DataType;
        }

        public string ColumnName { get; }
        public string Caption { get; }
        public Type DataType { get; }

        public override string ToString() => ColumnName;
    }

    public class DataColumnInfoCollection : IEnumerable<DataColumnInfo>
    {
        private readonly List<DataColumnInfo> m_columns;

        internal DataColumnInfoCollection() : this(new DataColumnInfo[0]) { }

        internal DataColumnInfoCollection(IEnumerable<DataColumnInfo> columns)
        {
            m_columns = columns.ToList();
        }

        internal void Add(DataColumnInfo column) => m_columns.Add(column);

        public int Count => m_columns.Count;
        public IEnumerator<DataColumnInfo> GetEnumerator() => m_columns.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DataRelationInfo
    {
        internal DataRelationInfo(DataRelation relation)
        {
            RelationName = relation.RelationName;
            ParentTableName = relation.ParentTable.TableName;
            ChildTableName = relation.ChildTable.TableName;
            ParentColumnName = relation.ParentColumns[0].ColumnName;
            ChildColumnName = relation.ChildColumns[0].ColumnName;
        }

        public string RelationName { get; }
        public string ParentTableName { get; }
        public string ChildTableName { get; }
        public string ParentColumnName { get; }
        public string ChildColumnName { get; }
    }

    public class DataTableInfo
    {
        private readonly DataTable m_table;

        internal DataTableInfo(DataTable table)
        {
            m_table = table;
        }

        internal DataTable Table => m_table;
        public string TableName => m_table.TableName;
        public DataColumnInfoCollection Columns => new DataColumnInfoCollection(m_table.Columns.Cast<DataColumn>().Select(c => new DataColumnInfo(c)));
        public IEnumerable<DataRelationInfo> ChildRelations => m_table.ChildRelations.Cast<DataRelation>().Select(r => new DataRelationInfo(r));
        public DataTableInfoCollection ChildTables => new DataTableInfoCollection(m_table.ChildRelations.Cast<DataRelation>().Select(r => new DataTableInfo(r.ChildTable)));

        public override string ToString() => TableName;

        public override bool Equals(object obj) => obj is DataTableInfo && ((DataTableInfo)obj).m_table == m_table;
        public override int GetHashCode() => m_table.GetHashCode();
    }

    public class DataTableInfoCollection : IEnumerable<DataTableInfo>
    {
        private readonly List<DataTableInfo> m_tables;

        internal DataTableInfoCollection() : this(new DataTableInfo[0]) { }

        internal DataTableInfoCollection(IEnumerable<DataTableInfo> tables)
        {
            m_tables = tables.ToList();
        }

        internal void Add(DataTableInfo table) => m_tables.Add(table);
        internal void Clear() => m_tables.Clear();

        public int Count => m_tables.Count;
        public DataTableInfo this[int index] => m_tables[index];
        public DataTableInfo this[string name] => m_tables.FirstOrDefault(t => t.TableName == name);
        public bool Contains(string name) => this[name] != null;
        public IEnumerator<DataTableInfo> GetEnumerator() => m_tables.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// The filters and sort orders of a merge block, kept in the data of its sub text part, and
    /// the names of the merge fields in it.
    /// </summary>
    public class MergeBlockInfo
    {
        private readonly SubTextPart m_part;

        public MergeBlockInfo(SubTextPart part)
        {
            m_part = part;
            Filters = new List<FilterInstruction>();
            SortingInstructions = new List<SortingInstruction>();
            foreach (string line in (part.Data ?? string.Empty).Split('\n'))
            {
                string[] f = line.Split('\t');
                if (f[0] == "F" && f.Length == 5)
                    Filters.Add(new FilterInstruction(f[1], Parse<RelationalOperator>(f[2]), f[3], Parse<LogicalOperator>(f[4])));
                else if (f[0] == "S" && f.Length == 3)
                    SortingInstructions.Add(new SortingInstruction(f[1]) { SortOrder = Parse<SortOrder>(f[2]) });
            }
        }

        private static T Parse<T>(string name) where T : struct => (T)Enum.Parse(typeof(T), name);

        public List<FilterInstruction> Filters { get; set; }
        public List<SortingInstruction> SortingInstructions { get; set; }

        /// <summary>The names of the merge fields in the block.</summary>
        public IEnumerable<string> ColumnNames
        {
            get
            {
                var core = m_part.m_tx;
                if (core == null)
                    return new string[0];
                var fields = m_part.m_row != null ? m_part.m_row.m_cells.SelectMany(c => c.m_content.Items<ApplicationField>())
                    : core.Items<ApplicationField>().Where(f => f.Start >= m_part.Start && f.Start < m_part.Start + m_part.Length);
                return fields.Where(f => f.TypeName == "MERGEFIELD").Select(f => new Fields.MergeField(f).Name).Distinct().ToArray();
            }
        }

        /// <summary>Keeps the filters and sort orders in the block.</summary>
        public void Apply()
        {
            var data = new StringBuilder();
            foreach (var f in Filters)
                data.AppendFormat("F\t{0}\t{1}\t{2}\t{3}\n", f.ColumnName, f.ComparisonOperator, f.CompareTo, f.LogicalOperator);
            foreach (var s in SortingInstructions)
                data.AppendFormat("S\t{0}\t{1}\n", s.OrderBy, s.SortOrder);
            m_part.Data = data.ToString();
        }
    }

    /// <summary>
    /// IsMergeBlock read through a data source manager (the WPF reporting tab asks its manager;
    /// the worker asks the type).
    /// </summary>
    public static class DataSourceManagerExtensions
    {
        public static bool IsMergeBlock(this DataSourceManager manager, SubTextPart part)
        {
            return DataSourceManager.IsMergeBlock(part);
        }
    }

    public class DataSourceManager
    {
        private DataSet m_dataSet = new DataSet();
        private DataTableInfo m_master;

        public event EventHandler DataTablesChanged;
        public event EventHandler MasterDataTableInfoChanged;
        public event EventHandler PossibleMergeBlockTablesChanged;
        public event EventHandler PossibleMergeFieldColumnsChanged;
        public event EventHandler IsMergingPossibleChanged;

        public DataTableInfoCollection DataTables => new DataTableInfoCollection(m_dataSet.Tables.Cast<DataTable>().Select(t => new DataTableInfo(t)));

        public IEnumerable<DataRelationInfo> DataRelations => m_dataSet.Relations.Cast<DataRelation>().Select(r => new DataRelationInfo(r));

        /// <summary>The table whose rows the merge goes through; one of DataTables.</summary>
        public DataTableInfo MasterDataTableInfo
        {
            get { return m_master; }
            set
            {
                if (value != null && !m_dataSet.Tables.Contains(value.TableName))
                    throw new ArgumentException("The table is not part of the data source.");
                m_master = value;
                MasterDataTableInfoChanged?.Invoke(this, EventArgs.Empty);
                PossibleMergeBlockTablesChanged?.Invoke(this, EventArgs.Empty);
                PossibleMergeFieldColumnsChanged?.Invoke(this, EventArgs.Empty);
                IsMergingPossibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The tables merge blocks can repeat: the master table's child tables, else all tables.</summary>
        public DataTableInfoCollection PossibleMergeBlockTables => m_master != null ? m_master.ChildTables : DataTables;

        /// <summary>The columns merge fields can show: the master table's.</summary>
        public DataColumnInfoCollection PossibleMergeFieldColumns => m_master != null ? m_master.Columns : new DataColumnInfoCollection();

        public bool IsMergingPossible => m_master != null && m_master.Table.Rows.Count > 0;

        public static bool IsMergeBlock(SubTextPart part)
        {
            return part != null && part.Name != null && part.Name.StartsWith(MailMerge.MergeBlockNamePrefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Uses the tables of a data set; the first table that is no child table is the master.</summary>
        public void LoadDataSet(DataSet dataSet)
        {
            m_dataSet = dataSet ?? new DataSet();
            DataTablesChanged?.Invoke(this, EventArgs.Empty);
            var master = m_dataSet.Tables.Cast<DataTable>().FirstOrDefault(t => t.ParentRelations.Count == 0);
            MasterDataTableInfo = master != null ? new DataTableInfo(master) : null;
        }

        /// <summary>Uses the tables of an XML file.</summary>
        public void LoadXmlFile(string fileName)
        {
            var dataSet = new DataSet();
            dataSet.ReadXml(fileName);
            LoadDataSet(dataSet);
        }

        /// <summary>
        /// Uses the public classes of an assembly as tables (without rows), their public
        /// properties as columns.
        /// </summary>
        public void LoadAssembly(string fileName)
        {
            var dataSet = new DataSet();
            foreach (Type type in System.Reflection.Assembly.LoadFrom(fileName).GetExportedTypes())
                if (type.IsClass && !dataSet.Tables.Contains(type.Name))
                {
                    DataTable table = dataSet.Tables.Add(type.Name);
                    foreach (System.Reflection.PropertyInfo property in type.GetProperties())
                        table.Columns.Add(property.Name);
                }
            LoadDataSet(dataSet);
        }

        /// <summary>
        /// Uses JSON data: an array of objects is a table, an array in an object is a child table
        /// of the object's table.
        /// </summary>
        public void LoadJson(string json)
        {
            var dataSet = new DataSet();
            var root = new JsonReader(json).ReadValue();
            var rows = root as List<object> ?? (root is Dictionary<string, object> ? new List<object> { root } : null);
            if (rows == null)
                throw new FormatException("The JSON data is no object or array of objects.");
            AddRows(dataSet, "Table", rows, null, -1);
            LoadDataSet(dataSet);
        }

        private static void AddRows(DataSet dataSet, string tableName, List<object> rows, DataTable parent, int parentId)
        {
            DataTable table = dataSet.Tables[tableName];
            if (table == null)
            {
                table = dataSet.Tables.Add(tableName);
                table.Columns.Add("_id", typeof(int));
                if (parent != null)
                {
                    table.Columns.Add("_parent", typeof(int));
                    dataSet.Relations.Add(parent.TableName + "_" + tableName, parent.Columns["_id"], table.Columns["_parent"]);
                }
            }
            foreach (var item in rows.OfType<Dictionary<string, object>>())
            {
                var row = table.NewRow();
                int id = table.Rows.Count + 1;
                row["_id"] = id;
                if (parent != null)
                    row["_parent"] = parentId;
                table.Rows.Add(row);
                foreach (var pair in item)
                {
                    if (pair.Value is List<object>)
                        AddRows(dataSet, pair.Key, (List<object>)pair.Value, table, id);
                    else
                    {
                        if (!table.Columns.Contains(pair.Key))
                            table.Columns.Add(pair.Key, typeof(string));
                        row[pair.Key] = pair.Value == null ? (object)DBNull.Value : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        /// <summary>One merged document for each row of the master table.</summary>
        public IEnumerable<byte[]> Merge(byte[] template, ServerObteZo tx)
        {
            return Merge(template, int.MaxValue, tx);
        }

        /// <summary>Merged documents for the first rows of the master table.</summary>
        public IEnumerable<byte[]> Merge(byte[] template, int recordCount, ServerObteZo tx)
        {
            if (m_master == null)
                yield break;
            foreach (DataRow row in m_master.Table.Rows.Cast<DataRow>().Take(recordCount))
            {
                tx.Load(template, BinaryStreamType.InternalUnicodeFormat);
                var tables = new List<Table>();
                string merged = MergeRange(tx.Core, 0, tx.Core.Text.Length, null, new List<DataRow> { row }, tables);
                tx.Load(merged, StringStreamType.PlainText);
                foreach (Table table in tables)
                    tx.Core.AddItem(table, null);
                byte[] result;
                tx.Save(out result, BinaryStreamType.InternalUnicodeFormat);
                yield return result;
            }
        }

        /// <summary>
        /// The text of a range with its merge fields filled from the rows (the innermost first; a
        /// value gets the field's text before and after it) and each merge block in it repeated
        /// for the rows of its table: the child rows of the current row, else all rows, filtered
        /// and sorted as the block says. The tables anchored in the range are merged into tables
        /// (their positions in the returned text).
        /// </summary>
        private string MergeRange(ObteZoCore core, int start, int end, SubTextPart outer, List<DataRow> rows, List<Table> tables)
        {
            Func<IRangeObject, bool> inside = o => o != outer && o.RangeStart >= start && o.RangeStart + o.RangeLength <= end;
            var blocks = core.Items<SubTextPart>().Where(p => IsMergeBlock(p) && p.m_row == null && inside(p)).Cast<IRangeObject>().ToList();
            blocks.RemoveAll(b => blocks.Any(o => o != b && o.RangeStart <= b.RangeStart && o.RangeStart + o.RangeLength >= b.RangeStart + b.RangeLength && o.RangeLength > b.RangeLength));
            var fields = core.Items<ApplicationField>().Where(f => f.TypeName == "MERGEFIELD" && inside(f)).Cast<IRangeObject>()
                .Where(f => !blocks.Any(b => f.RangeStart >= b.RangeStart && f.RangeStart < b.RangeStart + b.RangeLength));
            var anchored = core.Items<Table>().Where(t => t.m_textPosition >= start && (t.m_textPosition < end || outer == null && t.m_textPosition == end) &&
                !blocks.Any(b => t.m_textPosition >= b.RangeStart && t.m_textPosition < b.RangeStart + b.RangeLength));
            var text = new StringBuilder();
            int pos = start;
            foreach (var entry in blocks.Concat(fields).Select(o => new KeyValuePair<int, object>(o.RangeStart, o))
                .Concat(anchored.Select(t => new KeyValuePair<int, object>(t.m_textPosition, t))).OrderBy(e => e.Key).ThenBy(e => e.Value is Table ? 0 : 1))
            {
                text.Append(core.TextOf(pos, entry.Key - pos));
                var table = entry.Value as Table;
                if (table != null)
                {
                    pos = entry.Key;
                    Table merged = MergeTable(table, rows);
                    merged.m_textPosition = text.Length;
                    tables.Add(merged);
                    continue;
                }
                var item = (IRangeObject)entry.Value;
                pos = item.RangeStart + item.RangeLength;
                var block = item as SubTextPart;
                if (block == null)
                {
                    var field = new Fields.MergeField((ApplicationField)item);
                    DataRow row = rows.FirstOrDefault(r => r.Table.Columns.Contains(field.Name));
                    string value = row != null ? Convert.ToString(row[field.Name], CultureInfo.CurrentCulture) : field.Text;
                    text.Append(value.Length > 0 ? field.TextBefore + value + field.TextAfter : value);
                    continue;
                }
                foreach (DataRow child in BlockRows(block, rows[0]))
                {
                    var nested = new List<Table>();
                    string repeated = MergeRange(core, item.RangeStart, pos, block, new[] { child }.Concat(rows).ToList(), nested);
                    nested.ForEach(t => t.m_textPosition += text.Length);
                    tables.AddRange(nested);
                    text.Append(repeated);
                }
            }
            return text.Append(core.TextOf(pos, end - pos)).ToString();
        }

        /// <summary>
        /// A table with its cells merged from the rows; a row a merge block spans is repeated for
        /// the rows of the block's table.
        /// </summary>
        private Table MergeTable(Table template, List<DataRow> rows)
        {
            var merged = new Table(0, template.m_columns.Count, 0) { ID = template.ID };
            for (int c = 0; c < template.m_columns.Count; c++)
                merged.m_columns[c].Width = template.m_columns[c].Width;
            var blocks = template.m_tx.Items<SubTextPart>().Where(p => p.m_row != null && IsMergeBlock(p)).ToList();
            foreach (TableRow row in template.m_rows)
            {
                SubTextPart block = blocks.FirstOrDefault(p => p.m_row == row);
                var rowValues = block == null ? new[] { rows } : BlockRows(block, rows[0]).Select(child => new[] { child }.Concat(rows).ToList());
                foreach (List<DataRow> values in rowValues)
                {
                    var copy = new TableRow(merged) { IsHeader = row.IsHeader };
                    for (int c = 0; c < row.m_cells.Count; c++)
                    {
                        ObteZoCore cell = row.m_cells[c].m_content;
                        copy.m_cells[c].m_content.Text = MergeRange(cell, 0, cell.Text.Length, null, values, new List<Table>());
                    }
                    merged.m_rows.Add(copy);
                }
            }
            return merged;
        }

        private IEnumerable<DataRow> BlockRows(SubTextPart block, DataRow row)
        {
            string name = block.Name.Substring(MailMerge.MergeBlockNamePrefix.Length);
            DataRelation relation = row.Table.ChildRelations.Cast<DataRelation>().FirstOrDefault(r => r.ChildTable.TableName.Equals(name, StringComparison.OrdinalIgnoreCase));
            DataTable table = m_dataSet.Tables.Cast<DataTable>().FirstOrDefault(t => t.TableName.Equals(name, StringComparison.OrdinalIgnoreCase));
            IEnumerable<DataRow> rows = relation != null ? row.GetChildRows(relation) : table != null ? table.Rows.Cast<DataRow>() : new DataRow[0];
            var info = new MergeBlockInfo(block);
            if (info.Filters.Count > 0)
                rows = rows.Where(r => info.Filters.Aggregate((bool?)null, (all, f) =>
                    all == null ? Matches(r, f) : f.LogicalOperator == LogicalOperator.OR ? all.Value || Matches(r, f) : all.Value && Matches(r, f)) != false);
            foreach (var sort in Enumerable.Reverse(info.SortingInstructions))
                rows = sort.SortOrder == SortOrder.Descending ? rows.OrderByDescending(r => Value(r, sort.OrderBy), Comparer<object>.Create(Compare)).ToList()
                    : rows.OrderBy(r => Value(r, sort.OrderBy), Comparer<object>.Create(Compare)).ToList();
            return rows;
        }

        private static object Value(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && row[column] != DBNull.Value ? row[column] : null;
        }

        /// <summary>Compares as numbers when both values are numbers, else as text.</summary>
        private static int Compare(object a, object b)
        {
            double x, y;
            if (a == null || b == null)
                return a == null ? (b == null ? 0 : -1) : 1;
            return double.TryParse(Convert.ToString(a, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out x) &&
                double.TryParse(Convert.ToString(b, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out y)
                ? x.CompareTo(y) : string.Compare(Convert.ToString(a, CultureInfo.CurrentCulture), Convert.ToString(b, CultureInfo.CurrentCulture), StringComparison.CurrentCulture);
        }

        private static bool Matches(DataRow row, FilterInstruction filter)
        {
            object value = Value(row, filter.ColumnName);
            int c = Compare(value, filter.CompareTo);
            switch (filter.ComparisonOperator)
            {
                case RelationalOperator.IS_NULL: return value == null;
                case RelationalOperator.IS_NOT_NULL: return value != null;
                case RelationalOperator.NOT_EQUALS: return c != 0;
                case RelationalOperator.LESS_THAN: return c < 0;
                case RelationalOperator.GREATER_THAN: return c > 0;
                case RelationalOperator.LESS_THAN_OR_EQUAL: return c <= 0;
                case RelationalOperator.GREATER_THAN_OR_EQUAL: return c >= 0;
            }
            return c == 0;
        }

        /// <summary>A small reader of JSON values: objects, arrays, strings, numbers, true, false, null.</summary>
        private sealed class JsonReader
        {
            private readonly string m_text;
            private int m_pos;

            internal JsonReader(string text)
            {
                m_text = text ?? string.Empty;
            }

            private char Peek()
            {
                while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos]))
                    m_pos++;
                if (m_pos >= m_text.Length)
                    throw new FormatException("Unexpected end of the JSON data.");
                return m_text[m_pos];
            }

            private void Expect(char c)
            {
                if (Peek() != c)
                    throw new FormatException(string.Format("'{0}' expected at position {1} of the JSON data.", c, m_pos));
                m_pos++;
            }

            internal object ReadValue()
            {
                char c = Peek();
                if (c == '{')
                {
                    var obj = new Dictionary<string, object>();
                    m_pos++;
                    if (Peek() == '}') { m_pos++; return obj; }
                    do
                    {
                        string key = ReadString();
                        Expect(':');
                        obj[key] = ReadValue();
                    }
                    while (TryComma());
                    Expect('}');
                    return obj;
                }
                if (c == '[')
                {
                    var list = new List<object>();
                    m_pos++;
                    if (Peek() == ']') { m_pos++; return list; }
                    do
                        list.Add(ReadValue());
                    while (TryComma());
                    Expect(']');
                    return list;
                }
                if (c == '"')
                    return ReadString();
                int start = m_pos;
                while (m_pos < m_text.Length && "{}[],: \t\r\n".IndexOf(m_text[m_pos]) < 0)
                    m_pos++;
                string word = m_text.Substring(start, m_pos - start);
                switch (word)
                {
                    case "true": return true;
                    case "false": return false;
                    case "null": return null;
                }
                return double.Parse(word, CultureInfo.InvariantCulture);
            }

            private bool TryComma()
            {
                if (Peek() != ',')
                    return false;
                m_pos++;
                return true;
            }

            private string ReadString()
            {
                Expect('"');
                var s = new StringBuilder();
                while (m_pos < m_text.Length && m_text[m_pos] != '"')
                {
                    char c = m_text[m_pos++];
                    if (c != '\\')
                    {
                        s.Append(c);
                        continue;
                    }
                    char e = m_text[m_pos++];
                    switch (e)
                    {
                        case 'n': s.Append('\n'); break;
                        case 't': s.Append('\t'); break;
                        case 'r': s.Append('\r'); break;
                        case 'b': s.Append('\b'); break;
                        case 'f': s.Append('\f'); break;
                        case 'u': s.Append((char)int.Parse(m_text.Substring(m_pos, 4), NumberStyles.HexNumber)); m_pos += 4; break;
                        default: s.Append(e); break;
                    }
                }
                Expect('"');
                return s.ToString();
            }
        }
    }
}
