namespace NorvoZo.DocumentServer.DataSources
{
    /// <summary>
    /// Defines the methods that data table classes must implement.
    /// </summary>
    public interface IDataTableAdapter
    {
        /// <summary>
        /// Determines the name of the table.
        /// </summary>
        string TableName
        {
            get;
        }

        /// <summary>
        /// Returns an array with all column names.
        /// </summary>
        string[] ColumnNames
        {
            // ObjectRowAdapter matches lowered names against this array with Contains, so entries
            // must be lower case.
            get;
        }

        /// <summary>
        /// Returns an array with all IDataRowAdapter-objects
        /// that represent the rows in the current table.
        /// </summary>
        IDataRowAdapter[] Rows
        {
            get;
        }

        /// <summary>
        /// Returns an array with all child table names for the table.
        /// </summary>
        string[] ChildTableNames
        {
            // Names that also appear in ColumnNames are written only as nested rows in the XML
            // export.
            get;
        }
    }
}
