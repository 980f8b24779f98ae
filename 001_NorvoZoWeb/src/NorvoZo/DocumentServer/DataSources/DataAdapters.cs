namespace NorvoZo.DocumentServer.DataSources
{
	/// <summary>
	/// A row of a data table used as a merge data source.
	/// </summary>
	public interface IDataRowAdapter
	{
		/// <summary>
		/// Returns the value of the named column in this row; ContainsColumn lets callers check
		/// that the key exists.
		/// </summary>
		object this[string key] { get; }

		bool ContainsColumn(string columnName);

		IDataTableAdapter Table { get; }

		/// <summary>
		/// Returns the rows of the named child table that relate to this row.
		/// </summary>
		IDataRowAdapter[] GetChildRows(string childTableName);
	}

	/// <summary>
	/// A data table used as a merge data source.
	/// </summary>
	public interface IDataTableAdapter
	{
		string TableName { get; }

		string[] ColumnNames { get; }

		IDataRowAdapter[] Rows { get; }

		string[] ChildTableNames { get; }
	}
}
