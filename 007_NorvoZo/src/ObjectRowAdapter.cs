/*
 * Exposes one data item as a row of a table described by ModelSerializer, so merge code can look
 * up cells by column name and descend into child tables. The item is either a plain object read by
 * reflection or a dictionary. Column and child-table lookups lowercase the name and require it in
 * the table's ColumnNames or ChildTableNames. The value then comes from the matching public
 * property or DisplayName, or from a dictionary key matched case-insensitively. Child collections
 * are wrapped in ModelSerializer instances cached on the parent table, and ToXmlElement writes a
 * row and all its child rows recursively as XML.
 */
using System;
using System.Collections;
using System.Reflection;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using NorvoZo.DocumentServer.DataSources;

/// <summary>
/// Adapter for IDataRow class for use in a JSON database
/// </summary>
internal class ObjectRowAdapter : IDataRowAdapter
{
    /// <summary>
    /// Holds the item when it is not a dictionary; the constructor sets only one of m_item and
    /// m_idict.
    /// </summary>
    private object m_item;
    /// <summary>
    /// Holds the item when its type passes IsCorrectDictType; values are then read by key instead
    /// of by property.
    /// </summary>
    private IDictionary m_idict;
    /// <summary>
    /// Table shared by rows of the same table; supplies the column and child-table name lists and
    /// the child adapter cache.
    /// </summary>
    private ModelSerializer m_table;

    public ObjectRowAdapter(object dataItem, ModelSerializer tableData)
    {
        if (NorvoZo.Web.Json.Extensions.IsCorrectDictType(dataItem.GetType()))
            m_idict = (IDictionary)dataItem;
        else
            m_item = dataItem;
        m_table = tableData;
    }

    /// <summary>
    /// Retrieves the value by the column name as property name in the data item (i.e ["Name"]).
    /// </summary>
    /// <param name="key">Column name.</param>
    /// <returns>Return value for property.</returns>
    public object this[string key]
    {
        get
        {
            object propValue = null;

            // Lowercasing makes the lookup case-insensitive against property names, DisplayName
            // values and dictionary keys, which are all compared lowercase.
            key = key.ToLower();

            // Unknown columns yield an empty string rather than null, as do null values and failed
            // reads below, so this indexer never returns null.
            if (!ContainsColumn(key))
                return string.Empty;

            if (m_item != null)
            {
                PropertyInfo property = FindPropertyByName(m_item, key);

                if (property != null)
                {
                    // An exception thrown by the getter is swallowed and the cell reads as empty.
                    try
                    {
                        propValue = property.GetValue(m_item, null);
                    }
                    catch
                    {
                    }
                }
            }
            else if (m_idict != null)
            {
                try
                {
                    propValue = GetPropertyValue(m_idict, key);
                }
                catch
                {
                }
            }

            if (propValue == null)
                return string.Empty;

            // Enums are returned as text: the DescriptionAttribute text if the member has one,
            // else the member name.
            if (propValue.GetType().IsEnum)
            {
                return GetEnumDescription(propValue);
            }
            else
            {
                return propValue;
            }
        }
    }

    /// <summary>
    /// Determines whether the data row contains a cell
    /// in the column specified by columnName.
    /// </summary>
    /// <param name="columnName">Column name.</param>
    /// <returns>Returns true if the cell is found; otherwise, false.</returns>
    public bool ContainsColumn(string columnName)
    {
        columnName = columnName.ToLower();

        // Contains is an exact match, so ColumnNames must hold lowercase names; a table listing
        // "Name" never matches, even for the key "name".
        return m_table != null && m_table.ColumnNames.Contains(columnName);
    }

    /// <summary>
    /// Gets the table the data row belongs to.
    /// </summary>
    public IDataTableAdapter Table
    {
        get
        {
            return m_table;
        }
    }

    /// <summary>
    /// Gets the rows of the child table
    /// specified by childTableName.
    /// </summary>
    /// <param name="childTableName">Child table name.</param>
    /// <returns>Returns an array with the child table rows.</returns>
    public IDataRowAdapter[] GetChildRows(string childTableName)
    {
        // Same lowercase rule as ContainsColumn, applied to ChildTableNames.
        childTableName = childTableName.ToLower();
        object dataSourceItem = null;

        if (m_table == null || !m_table.ChildTableNames.Contains(childTableName))
            return new IDataRowAdapter[0];

        if (m_item != null)
        {
            PropertyInfo property = FindPropertyByName(m_item, childTableName);
            if (property != null)
            {
                try
                {
                    dataSourceItem = property.GetValue(m_item, null);
                }
                catch
                {
                }
            }
        }
        else if (m_idict != null)
        {
            try
            {
                dataSourceItem = GetPropertyValue(m_idict, childTableName);
            }
            catch
            {
            }
        }

        // A missing property or key, a null value or a failed read all give an empty array.
        if (dataSourceItem == null)
            return new IDataRowAdapter[0];

        try
        {
            // Rows come from the cached child adapter; any exception while building it is
            // swallowed and an empty array is returned.
            return GetJsonDataTableAdapter(childTableName, dataSourceItem).Rows;
        }
        catch
        {
        }

        return new IDataRowAdapter[0];
    }



    #region Internal Methods

    internal XmlElement ToXmlElement(XmlDocument xmlDocument, IFormatProvider fmtProvider)
    {
        // The element is named after the table, so TableName must be a valid XML name or
        // CreateElement throws.
        XmlElement xmlElement = xmlDocument.CreateElement(m_table.TableName);

        List<string> columnNames = new List<string>(m_table.ColumnNames);

        List<string> childTables = new List<string>(m_table.ChildTableNames);

        // Drops columns that are also child tables, since those are written as nested elements
        // below; going backwards keeps RemoveAt from shifting indices not yet visited.
        for (int i = columnNames.Count - 1; i >= 0; i--)
        {
            if (childTables.IndexOf(columnNames[i]) > -1)
            {
                columnNames.RemoveAt(i);
            }
        }

        foreach (string columnName in columnNames)
        {
            decimal number;
            XmlElement xmlField = xmlDocument.CreateElement(columnName);

            // Read through the indexer, so enums arrive as description text and missing or null
            // values as an empty string, which writes an empty element.
            object fieldValue = this[columnName];

            if (fieldValue != null)
            {
                // Checks run in order: a Bitmap becomes Base64-encoded PNG bytes, a DateTime or
                // any value TryConvertToDecimal accepts is formatted with fmtProvider, and
                // anything else uses ToString.
                var image = fieldValue as Bitmap;
                if (image != null)
                {
                    using (var ms = new MemoryStream())
                    {
                        image.Save(ms, ImageFormat.Png);
                        string encoded = Convert.ToBase64String(ms.ToArray());
                        xmlField.InnerText = encoded;
                    }
                }
                else if (fieldValue is DateTime)
                {
                    DateTime dateTime = (DateTime)fieldValue;
                    xmlField.InnerText = dateTime.ToString(fmtProvider);
                }
                else if (NorvoZo.Web.Json.Extensions.TryConvertToDecimal(fieldValue, out number))
                {
                    xmlField.InnerText = number.ToString(fmtProvider);
                }
                else
                {
                    xmlField.InnerText = fieldValue.ToString();
                }
            }

            xmlElement.AppendChild(xmlField);
        }

        // Each child row is cast to ObjectRowAdapter, so child tables must yield rows of this
        // type; their elements follow this row's fields, recursing through every level.
        foreach (string childTableName in m_table.ChildTableNames)
        {
            foreach (ObjectRowAdapter jsonDataRow in GetChildRows(childTableName))
            {
                xmlElement.AppendChild(jsonDataRow.ToXmlElement(xmlDocument, fmtProvider));
            }
        }

        return xmlElement;
    }

    #endregion Internal Methods

    #region Private Methods

    private static string GetEnumDescription(object enumValue)
    {
        // A combined flags value such as A | B has the ToString "A, B", which names no field, so
        // it falls through to that string.
        FieldInfo fi = enumValue.GetType().GetField(enumValue.ToString());

        if (fi != null)
        {
            object[] attributes = fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes != null && attributes.Length > 0)
            {
                return ((DescriptionAttribute)attributes[0]).Description;
            }
        }

        return enumValue.ToString();
    }

    private ModelSerializer GetJsonDataTableAdapter(string tableName, object dataSourceItem)
    {
        if (dataSourceItem == null)
            return null;

        // The parent item is the second cache key, so each parent row gets its own adapter per
        // child table; keys compare with the item's Equals and GetHashCode.
        object documentItem = m_item ?? m_idict;

        ModelSerializer adapter;
        // tableContents lives on the parent table and is shared by all its rows; the first miss
        // for a table name creates its inner dictionary.
        if (m_table.tableContents.ContainsKey(tableName))
        {
            Dictionary<object, ModelSerializer> tableAdapters = m_table.tableContents[tableName];
            if (tableAdapters.ContainsKey(documentItem))
            {
                return tableAdapters[documentItem];
            }
        }
        else
        {
            m_table.tableContents[tableName] = new Dictionary<object, ModelSerializer>();
        }

        // Built only on a cache miss; later calls for the same parent and table return this
        // instance.
        adapter = new ModelSerializer(dataSourceItem, tableName);
        m_table.tableContents[tableName][documentItem] = adapter;
        return adapter;
    }

    private object GetPropertyValue(IDictionary dict, string propertyName)
    {
        propertyName = propertyName.ToLower();

        // Linear scan over lowercased keys, so when keys differ only in case the first one
        // enumerated wins; each key is cast to string, so a non-string key throws, and the callers
        // swallow it.
        foreach (string keyName in dict.Keys)
        {
            if (propertyName == keyName.ToLower())
                return dict[keyName];
        }
        return null;
    }
    #endregion

    #region Internal Static Methods

    internal static PropertyInfo FindPropertyByName(object dataItem, string name)
    {
        if (dataItem == null)
        {
            return null;
        }
        PropertyInfo[] properties = dataItem.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
        // Returns the first public instance property whose column key equals the lowercased name,
        // or null.
        foreach (PropertyInfo pi in properties)
        {
            string piName = GetColumnKey(pi);
            if (piName == name.ToLower())
            {
                return pi;
            }
        }
        return null;
    }

    internal static string GetColumnKey(PropertyInfo pi)
    {
        if (pi == null)
        {
            return null;
        }

        // Indexers and properties without a public instance getter get no key, so they never match
        // a column.
        if (pi.GetIndexParameters().Length > 0)
        {
            return null;
        }

        MethodInfo getMethod = pi.GetGetMethod();

        if (getMethod == null || !getMethod.IsPublic || getMethod.IsStatic)
        {
            return null;
        }

        string result = pi.Name.ToLower();
        // A DisplayName replaces the property name: a property Customer marked
        // DisplayName("Client") matches the column "client" and not "customer".
        Attribute[] attributes = Attribute.GetCustomAttributes(pi, typeof(DisplayNameAttribute));

        if ((attributes != null) && (attributes.Length > 0))
        {
            result = ((DisplayNameAttribute)(attributes[0])).DisplayName.ToLower();
        }

        return result;
    }
    #endregion
}
