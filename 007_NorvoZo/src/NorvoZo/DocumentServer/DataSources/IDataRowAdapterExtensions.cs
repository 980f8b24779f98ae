using System;
using System.Collections.Generic;
using System.Linq;

namespace NorvoZo.DocumentServer.DataSources
{
    /// <summary>
    /// <see cref="IDataRowAdapter"/> extensions.
    /// </summary>
    internal static class IDataRowAdapterExtensions
    {
        /// <summary>
        /// Determines data cell content in table structure from data column name.
        /// Data column name may specify the cell in the current record table or in any sub table (child table).
        /// Sub table cell name consists of sub table names and data column name separated by dot.
        /// </summary>
        /// <param name="row">Source data row (record).</param>
        /// <param name="columnName">Data column name.</param>
        /// <returns>Data cell content.</returns>
        public static object GetFieldData(this IDataRowAdapter row, string columnName)
        {
            // A direct column wins over a dotted path, so a column literally named "a.b" is read
            // as it is.
            if(row.ContainsColumn(columnName))
            {
                return row[columnName];
            }
            else if(columnName.IsChildColumnName())
            {
                // For "VIP.Address.City" this follows the VIP table, then the Address table, and
                // reads City. Names that are neither a column nor a valid dotted path give null.
                return row.GetNestedChildColumnContent(columnName.ToChildTableNames(), columnName.ToChildColumnName());
            }
            return null;
        }

        /// <summary>
        /// Gets the data cell content in sub table for the given table name and parent rows.
        /// </summary>
        /// <remarks>
        /// Method returns the first cell content in the first child tables.
        /// </remarks>
        /// <param name="dataRow">Parent data row.</param>
        /// <param name="childTableNames">Sub table names.</param>
        /// <param name="childColumnName">Data column name.</param>
        /// <returns>Data cell content or null.</returns>
        public static object GetNestedChildColumnContent(this IDataRowAdapter dataRow, string[] childTableNames, string childColumnName)
        {
            if(childTableNames == null || childTableNames.Length == 0)
            {
                return null;
            }
            if(string.IsNullOrEmpty(childColumnName))
            {
                return null;
            }

            // Only the first row of each child table is followed. A missing or empty table at any
            // level gives null.
            var childDataRows = dataRow.GetChildRows(childTableNames[0]);

            if(childDataRows.Length == 0)
            {
                return null;
            }

            IDataRowAdapter childDataRow = childDataRows[0];

            for(int childTableIndex = 1; childTableIndex < childTableNames.Length; childTableIndex++)
            {
                childDataRows = childDataRow.GetChildRows(childTableNames[childTableIndex]);
                if(childDataRows.Length != 0)
                {
                    childDataRow = childDataRows[0];
                }
                else
                {
                    childDataRow = null;
                    break;
                }
            }

            if(childDataRow != null)
            {
                object fieldData = childDataRow.GetFieldData(childColumnName);
                if(fieldData != null)
                {
                    return fieldData;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// <see cref="string"/> extensions.
    /// </summary>
    internal static class StringExtensions
    {
        /// <summary>
        /// Determines the nested table by dot syntax. Tables are separated by dots.
        /// Example: VIP.Address.City
        /// </summary>
        /// <param name="name">Data column/table name.</param>
        /// <returns>True if the data name is nested.</returns>
        public static bool IsChildColumnName(this string name)
        {
            // Every dot-separated part must be non-blank, so "a..b", "a." and ".b" are not child
            // column names.
            var parts = name.Split('.');
            if(parts.Length < 2)
            {
                return false;
            }
            foreach(var part in parts)
            {
                if(part.Trim().Length == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Converts the given data column/table name to child table column name.
        /// Example: VIP.Address.City returns City.
        /// </summary>
        /// <param name="name">Data column/table name.</param>
        /// <returns>Data column name in the last child table.</returns>
        public static string ToChildColumnName(this string name)
        {
            var parts = name.Split('.');

            if(parts.Length < 2)
            {
                return string.Empty;
            }

            // The last part is trimmed, so "VIP.Address. City " returns "City".
            string lastPart = parts[parts.Length - 1].Trim();

            if(lastPart.Length <= 0)
            {
                return string.Empty;
            }

            return lastPart;
        }

        /// <summary>
        /// Gets an array with child table names.
        /// </summary>
        /// <param name="fieldName">Data column/table name.</param>
        /// <returns>Array with child table names.</returns>
        public static string[] ToChildTableNames(this string fieldName)
        {
            var childTableNames = new List<string>();
            var parts = fieldName.Split('.');

            if(parts.Length < 2)
            {
                return new string[0];
            }
            // Takes every part except the last, trimmed. For "VIP.Address.City" this gives ["VIP",
            // "Address"]. Any blank part empties the whole result.
            for(int index = 0; index < parts.Length - 1; index++)
            {
                string part = parts[index].Trim();
                if(part.Length == 0)
                {
                    return new string[0];
                }
                childTableNames.Add(part);
            }
            return childTableNames.ToArray();
        }
    }
}
