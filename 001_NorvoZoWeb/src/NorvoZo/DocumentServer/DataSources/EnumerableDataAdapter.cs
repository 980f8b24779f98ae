using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace NorvoZo.DocumentServer.DataSources
{
	/// <summary>
	/// Turns a model (an enumerable of objects or dictionaries) into merge data: XML that a DataSet
	/// reads, one element per item named after the table, one child element per public property or
	/// key, and the items of an enumerable property as rows of a child table of that name.
	/// </summary>
	internal class EnumerableDataAdapter
	{
		private readonly IEnumerable m_model;
		private readonly string m_tableName;

		public EnumerableDataAdapter(IEnumerable model, string tableName)
		{
			m_model = model ?? throw new ArgumentNullException(nameof(model));
			m_tableName = tableName;
		}

		/// <summary>
		/// Numbers and dates are written with the given format provider.
		/// </summary>
		public string ToXML(IFormatProvider numberAndDateTimeFormat)
		{
			var xmlDocument = new XmlDocument();
			XmlElement root = xmlDocument.CreateElement("NewDataSet");
			xmlDocument.AppendChild(root);
			AppendRows(root, m_model, m_tableName, numberAndDateTimeFormat);
			return xmlDocument.OuterXml;
		}

		private static void AppendRows(XmlElement parent, IEnumerable items, string tableName, IFormatProvider fmtProvider)
		{
			foreach (object item in items)
			{
				if (item == null)
					continue;

				XmlElement row = parent.OwnerDocument.CreateElement(tableName);

				foreach (KeyValuePair<string, object> column in GetColumns(item))
				{
					if (column.Value is IEnumerable childItems && !(column.Value is string) && !(column.Value is byte[]))
						AppendRows(row, childItems, column.Key, fmtProvider);
					else
						row.AppendChild(parent.OwnerDocument.CreateElement(column.Key)).InnerText = ToText(column.Value, fmtProvider);
				}

				parent.AppendChild(row);
			}
		}

		private static IEnumerable<KeyValuePair<string, object>> GetColumns(object item)
		{
			if (item is IDictionary dict)
				return dict.Keys.Cast<object>().Select(key => new KeyValuePair<string, object>(key.ToString(), dict[key]));

			return item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(pi => pi.GetIndexParameters().Length == 0 && pi.GetGetMethod() != null)
				.Select(pi => new KeyValuePair<string, object>(pi.Name, pi.GetValue(item, null)));
		}

		private static string ToText(object value, IFormatProvider fmtProvider)
		{
			switch (value)
			{
				case null:
					return "";
				case byte[] bytes:
					return Convert.ToBase64String(bytes);
				case Enum e:
					return e.ToString();
				case IFormattable formattable:
					return formattable.ToString(null, fmtProvider);
				default:
					return value.ToString();
			}
		}
	}
}
