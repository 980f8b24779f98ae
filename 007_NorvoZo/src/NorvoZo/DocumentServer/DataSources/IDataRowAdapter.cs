using System.Runtime;


namespace NorvoZo.DocumentServer.DataSources
{
    /// <summary>
    /// Defines the methods that data row classes must implement.
    /// </summary>
    public interface IDataRowAdapter
    {
        /// <summary>
        /// Retrieves the value by the column name as property name in the data item (i.e ["Name"]).
        /// </summary>
        /// <param name="key">Column name.</param>
        /// <returns>Return value for property.</returns>
        object this[string key]
        {
            // ObjectRowAdapter returns an empty string rather than null for unknown columns and
            // null values.
            get;
        }

        /// <summary>
        /// Determines whether the data row contains a cell
        /// in the column specified by columnName.
        /// </summary>
        /// <param name="columnName">Column name.</param>
        /// <returns>Returns true if the cell is found; otherwise, false.</returns>
        bool ContainsColumn(string columnName);

        /// <summary>
        /// Gets the table the data row belongs to.
        /// </summary>
        IDataTableAdapter Table
        {
            // ObjectRowAdapter returns the table it was built with, which may be null.
            get;
        }

        /// <summary>
        /// Gets the rows of the child table
        /// specified by childTableName.
        /// </summary>
        /// <param name="childTableName">Child table name.</param>
        /// <returns>Returns an array with the child table rows.</returns>
        IDataRowAdapter[] GetChildRows(string childTableName);
    }
}
