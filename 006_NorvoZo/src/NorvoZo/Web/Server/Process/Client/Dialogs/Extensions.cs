/*
 * Turns server values into forms sent to client dialogs: a stream type into a file extension, and
 * a data source's tables into nested anonymous objects of names, child tables and columns.
 */
using System;
using System.Linq;
using NorvoZo.DocumentServer.DataSources;

namespace NorvoZo.Web.Server.Process.Client.Dialogs
{
	internal static class Extensions
	{
		public static string ToFileExt(this NorvoZo.Web.StreamType streamType)
		{
			switch (streamType)
			{
				case StreamType.AdobePDF: return "pdf";
				case StreamType.AdobePDFA: return "pdf";
				case StreamType.CascadingStylesheet: return "css";
				case StreamType.HTMLFormat: return "html";
				case StreamType.InternalFormat: return "tx";
				case StreamType.InternalUnicodeFormat: return "tx";
				case StreamType.MSWord: return "doc";
				case StreamType.PlainAnsiText: return "txt";
				case StreamType.PlainText: return "txt";
				case StreamType.RichTextFormat: return "rtf";
				case StreamType.WordprocessingML: return "docx";
				case StreamType.SpreadsheetML: return "xlsx";
				case StreamType.XMLFormat: return "xml";
			}
			// Unmapped types are logged and give an empty extension.
			Console.WriteLine("StreamType.ToFileExt(): Unknown stream type \"" + streamType.ToString() + "\".");
			return string.Empty;
		}

		public static object GetValues(this DataSourceManager dsMan)
		{
			return new
			{
				masterTable = dsMan.MasterDataTableInfo.GetValues(),
				relatedTables = dsMan.DataTables.Where(tbl => tbl.ChildTables.Count > 0)
					.Select(tbl => tbl.GetValues()).ToArray()
			};
		}

		public static object GetValues(this DataTableInfo table)
		{
			return new
			{
				tableName = table.TableName,
				childTables = table.ChildTables.Select(tbl => tbl.GetValues()).ToArray(),
				columns = table.Columns.Select(col => new { columnName = col.ColumnName, caption = col.Caption, dataType = col.DataType.GetValues() })
			};
		}
	}
}
