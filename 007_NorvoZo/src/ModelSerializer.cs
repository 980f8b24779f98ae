using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using NorvoZo.DocumentServer.DataSources;

/// <summary>
/// Table adapter over a data model for use as merge data: the items of the model (objects or
/// string-keyed dictionaries) are the rows, their public properties or keys the columns, and the
/// columns that hold lists are child tables. A single object is a table of one row.
/// </summary>
internal class ModelSerializer : IDataTableAdapter
{
    private string m_tableName;
    private List<string> m_columnNames = new List<string>();
    private List<string> m_childTableNames = new List<string>();
    private IDataRowAdapter[] m_rows;

    /// <summary>
    /// Child tables built for the rows, by table name and then by parent item (see ObjectRowAdapter).
    /// </summary>
    internal Dictionary<string, Dictionary<object, ModelSerializer>> tableContents = new Dictionary<string, Dictionary<object, ModelSerializer>>();

    public ModelSerializer(object model, string tableName)
    {
        m_tableName = tableName;

        var items = IsList(model) ? ((IEnumerable)model).Cast<object>().Where(item => item != null).ToArray() : new[] { model };

        foreach (var item in items)
            AddColumns(item);

        m_rows = items.Select(item => (IDataRowAdapter)new ObjectRowAdapter(item, this)).ToArray();
    }

    public string TableName
    {
        get { return m_tableName; }
    }

    public string[] ColumnNames
    {
        get { return m_columnNames.ToArray(); }
    }

    public IDataRowAdapter[] Rows
    {
        get { return m_rows; }
    }

    public string[] ChildTableNames
    {
        get { return m_childTableNames.ToArray(); }
    }

    /// <summary>
    /// Writes the table, its rows with their child rows nested, as the XML of a data set; numbers
    /// and dates are written in the given format.
    /// </summary>
    internal string Serialize(IFormatProvider numberAndDateTimeFormat)
    {
        var xmlDocument = new XmlDocument();
        var dataSetElement = xmlDocument.CreateElement("NewDataSet");
        xmlDocument.AppendChild(dataSetElement);

        foreach (ObjectRowAdapter row in m_rows)
            dataSetElement.AppendChild(row.ToXmlElement(xmlDocument, numberAndDateTimeFormat));

        return xmlDocument.OuterXml;
    }

    private void AddColumns(object item)
    {
        if (NorvoZo.Web.Json.Extensions.IsCorrectDictType(item.GetType()))
        {
            var dict = (IDictionary)item;
            foreach (var key in dict.Keys)
                AddColumn(key.ToString().ToLower(), dict[key] is IEnumerable && !(dict[key] is string));
        }
        else
        {
            foreach (PropertyInfo pi in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var columnKey = ObjectRowAdapter.GetColumnKey(pi);
                if (columnKey != null)
                    AddColumn(columnKey, typeof(IEnumerable).IsAssignableFrom(pi.PropertyType) && pi.PropertyType != typeof(string));
            }
        }
    }

    private void AddColumn(string columnName, bool isChildTable)
    {
        if (!m_columnNames.Contains(columnName))
            m_columnNames.Add(columnName);

        if (isChildTable && !m_childTableNames.Contains(columnName))
            m_childTableNames.Add(columnName);
    }

    /// <summary>
    /// A list of rows: an enumerable that is neither a string nor a row dictionary. (A column
    /// holding any enumerable but a string, a list or a dictionary, is a child table.)
    /// </summary>
    private static bool IsList(object value)
    {
        return value is IEnumerable && !(value is string) && !NorvoZo.Web.Json.Extensions.IsCorrectDictType(value.GetType());
    }
}
