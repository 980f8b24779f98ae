// Engine stand-in: the mail merge part of the document server the WPF reporting tab uses. Data
// sources are read from XML files, JSON text or a .NET assembly's public types into tables with
// columns; merge blocks are sub text parts named with the merge block prefix; the field adapters
// wrap the application fields (MERGEFIELD, DATE, IF ...) by type name and parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace NorvoZo.DocumentServer
{
    public enum LicenseType { Trial = 0, Read = 1, Standard = 2, Professional = 3, Enterprise = 4 }

    public static class MailMerge
    {
        public const string MergeBlockNamePrefix = "txmb_";
    }

    public class DataSourceManager
    {
        private readonly DataSources.DataTableInfoCollection m_tables = new DataSources.DataTableInfoCollection();
        private DataSources.DataTableInfo m_master;

        public event EventHandler DataTablesChanged;
        public event EventHandler MasterDataTableInfoChanged;
        public event EventHandler PossibleMergeFieldColumnsChanged;
        public event EventHandler PossibleMergeBlockTablesChanged;

        public DataSources.DataTableInfoCollection DataTables
        {
            get { return m_tables; }
        }

        public DataSources.DataTableInfo MasterDataTableInfo
        {
            get { return m_master; }
            set
            {
                m_master = value;
                Raise(MasterDataTableInfoChanged);
                Raise(PossibleMergeFieldColumnsChanged);
                Raise(PossibleMergeBlockTablesChanged);
            }
        }

        /// <summary>
        /// The columns of the master table.
        /// </summary>
        public DataSources.DataColumnInfoCollection PossibleMergeFieldColumns
        {
            get { return m_master != null ? m_master.Columns : new DataSources.DataColumnInfoCollection(); }
        }

        /// <summary>
        /// The tables merge blocks can show inside the master table: its child tables.
        /// </summary>
        public DataSources.DataTableInfoCollection PossibleMergeBlockTables
        {
            get { return m_master != null ? m_master.ChildTables : m_tables; }
        }

        public bool IsMergeBlock(SubTextPart part)
        {
            return part != null && part.Name != null && part.Name.StartsWith(MailMerge.MergeBlockNamePrefix, StringComparison.Ordinal);
        }

        public void LoadXmlFile(string fileName)
        {
            DataSet ds = new DataSet();
            ds.ReadXml(fileName);
            Load(ds);
        }

        /// <summary>
        /// Reads a JSON array of objects (or an object whose properties are such arrays) into
        /// tables: one column per property of the first object.
        /// </summary>
        public void LoadJson(string json)
        {
            DataSet ds = new DataSet();
            string body = json.Trim();
            if (body.StartsWith("["))
                ReadJsonArray(ds, "Table", body);
            else
                foreach (Match m in Regex.Matches(body, "\"(\\w+)\"\\s*:\\s*(\\[[^\\]]*\\])"))
                    ReadJsonArray(ds, m.Groups[1].Value, m.Groups[2].Value);
            Load(ds);
        }

        private static void ReadJsonArray(DataSet ds, string name, string array)
        {
            DataTable table = ds.Tables.Add(name);
            foreach (Match row in Regex.Matches(array, "\\{[^}]*\\}"))
            {
                DataRow r = table.NewRow();
                foreach (Match p in Regex.Matches(row.Value, "\"(\\w+)\"\\s*:\\s*(\"([^\"]*)\"|[^,}]+)"))
                {
                    string column = p.Groups[1].Value;
                    if (!table.Columns.Contains(column))
                        table.Columns.Add(column);
                    r[column] = p.Groups[3].Success ? p.Groups[3].Value : p.Groups[2].Value.Trim();
                }
                table.Rows.Add(r);
            }
        }

        /// <summary>
        /// Makes a table of each public class of an assembly, with its public properties as
        /// columns.
        /// </summary>
        public void LoadAssembly(string fileName)
        {
            DataSet ds = new DataSet();
            foreach (Type t in Assembly.LoadFrom(fileName).GetExportedTypes())
                if (t.IsClass && !ds.Tables.Contains(t.Name))
                {
                    DataTable table = ds.Tables.Add(t.Name);
                    foreach (PropertyInfo p in t.GetProperties())
                        table.Columns.Add(p.Name);
                }
            Load(ds);
        }

        private void Load(DataSet ds)
        {
            m_tables.Clear();
            foreach (DataTable t in ds.Tables)
                m_tables.Add(new DataSources.DataTableInfo(t));
            foreach (DataRelation r in ds.Relations)
                m_tables[r.ParentTable.TableName].ChildTables.Add(m_tables[r.ChildTable.TableName]);
            Raise(DataTablesChanged);
            MasterDataTableInfo = m_tables.Count > 0 ? m_tables[0] : null;
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}

namespace NorvoZo.DocumentServer.DataSources
{
    public class DataColumnInfo
    {
        internal DataColumnInfo(string name)
        {
            ColumnName = name;
        }

        public string ColumnName { get; private set; }

        public object Caption
        {
            get { return ColumnName; }
        }

        public override string ToString()
        {
            return ColumnName;
        }
    }

    public class DataColumnInfoCollection : IEnumerable
    {
        private readonly List<DataColumnInfo> m_items = new List<DataColumnInfo>();

        internal void Add(DataColumnInfo column)
        {
            m_items.Add(column);
        }

        public int Count { get { return m_items.Count; } }

        public IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }
    }

    public class DataTableInfo
    {
        internal DataTableInfo(DataTable table)
        {
            TableName = table.TableName;
            Columns = new DataColumnInfoCollection();
            foreach (DataColumn c in table.Columns)
                Columns.Add(new DataColumnInfo(c.ColumnName));
            ChildTables = new DataTableInfoCollection();
        }

        public string TableName { get; private set; }
        public DataColumnInfoCollection Columns { get; private set; }
        public DataTableInfoCollection ChildTables { get; private set; }

        public override string ToString()
        {
            return TableName;
        }
    }

    public class DataTableInfoCollection : IEnumerable
    {
        private readonly List<DataTableInfo> m_items = new List<DataTableInfo>();

        internal void Add(DataTableInfo table) { m_items.Add(table); }
        internal void Clear() { m_items.Clear(); }

        public int Count { get { return m_items.Count; } }

        public DataTableInfo this[int index] { get { return m_items[index]; } }

        public DataTableInfo this[string name]
        {
            get { return m_items.Find(delegate (DataTableInfo t) { return t.TableName == name; }); }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }
    }
}

namespace NorvoZo.DocumentServer.Fields
{
    /// <summary>
    /// Wraps an application field: the field's type name and its parameters.
    /// </summary>
    public abstract class FieldAdapter
    {
        protected FieldAdapter(string typeName)
        {
            ApplicationField = new ApplicationField(ApplicationFieldFormat.MSWord, typeName, string.Empty, new string[0]);
        }

        protected FieldAdapter(ApplicationField field)
        {
            ApplicationField = field;
        }

        public ApplicationField ApplicationField { get; private set; }

        protected string Parameter(int index)
        {
            string[] p = ApplicationField.Parameters;
            return index < p.Length ? p[index] : string.Empty;
        }

        protected void SetParameter(int index, string value)
        {
            string[] p = ApplicationField.Parameters;
            if (p.Length <= index)
                Array.Resize(ref p, index + 1);
            p[index] = value ?? string.Empty;
            ApplicationField.Parameters = p;
        }
    }

    public abstract class MailMergeFieldAdapter : FieldAdapter
    {
        protected MailMergeFieldAdapter(string typeName) : base(typeName) { }
        protected MailMergeFieldAdapter(ApplicationField field) : base(field) { }
    }

    public class MergeField : MailMergeFieldAdapter
    {
        public MergeField() : base("MERGEFIELD") { }
        public MergeField(ApplicationField field) : base(field) { }

        /// <summary>
        /// The column the field shows; its first parameter.
        /// </summary>
        public string Name
        {
            get { return Parameter(0); }
            set { SetParameter(0, value); }
        }

        public string Text
        {
            get { return ApplicationField.Text; }
            set { ApplicationField.Text = value; }
        }
    }

    public class DateField : MailMergeFieldAdapter
    {
        public DateField() : base("DATE") { }
        public DateField(ApplicationField field) : base(field) { }

        public string Format
        {
            get { return Parameter(0); }
            set { SetParameter(0, value); ApplicationField.Text = DateTime.Now.ToString(value); }
        }
    }

    public class IfField : MailMergeFieldAdapter
    {
        public IfField() : base("IF") { }
        public IfField(ApplicationField field) : base(field) { }
    }

    public class NextField : MailMergeFieldAdapter
    {
        public NextField() : base("NEXT") { }
    }

    public class NextIfField : MailMergeFieldAdapter
    {
        public NextIfField() : base("NEXTIF") { }
        public NextIfField(ApplicationField field) : base(field) { }
    }

    public class IncludeText : MailMergeFieldAdapter
    {
        public IncludeText() : base("INCLUDETEXT") { }
        public IncludeText(ApplicationField field) : base(field) { }
    }
}
