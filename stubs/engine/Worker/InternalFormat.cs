// Engine stand-in: the internal formats keep the document's application fields, sub text parts
// (merge fields and merge blocks) and tables (each cell's text with its objects, as the cell's own
// document in the internal format) with its text: after the UTF-16 text, a NUL character and one
// line per object, its values separated by tabs. A load replaces the document's objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        private static bool IsInternal(StreamType streamType)
        {
            return streamType == StreamType.InternalFormat || streamType == StreamType.InternalUnicodeFormat;
        }

        /// <summary>
        /// Drops the objects of the replaced document; the first section stays.
        /// </summary>
        internal void ClearItems()
        {
            foreach (IDocumentObject item in m_items.ToList())
                if (item != m_firstSection)
                {
                    m_items.Remove(item);
                    item.Core = null;
                }
        }

        /// <summary>
        /// The saved document with its objects, when the format is an internal one.
        /// </summary>
        internal byte[] WriteItems(byte[] data, StreamType streamType)
        {
            if (!IsInternal(streamType))
                return data;
            StringBuilder items = new StringBuilder("\0");
            foreach (ApplicationField field in Items<ApplicationField>())
                items.Append(Line("A", field, (int)field.Format, field.TypeName, field.Name, string.Join("\u001f", field.Parameters),
                    (int)field.HighlightMode, field.Editable ? 1 : 0)).Append('\n');
            foreach (SubTextPart part in Items<SubTextPart>())
                items.Append(Line("S", part, part.Name, part.Data, (int)part.HighlightMode,
                    part.m_row != null ? part.m_row.m_table.ID : 0, part.m_row != null ? part.m_row.Row : 0)).Append('\n');
            foreach (Table table in Items<Table>())
            {
                var cells = table.m_rows.SelectMany(r => r.m_cells).Select(c =>
                {
                    byte[] cell;
                    c.m_content.Save(out cell, streamType, null);
                    return Convert.ToBase64String(cell);
                });
                items.Append(Line(new object[] { "T", table.m_textPosition, 0, table.ID, table.m_rows.Count, table.m_columns.Count,
                    string.Join("\u001f", table.m_columns.Select(c => c.Width)), string.Join("\u001f", cells) })).Append('\n');
            }
            byte[] trailer = Encoding.Unicode.GetBytes(items.ToString());
            return data.Concat(trailer).ToArray();
        }

        private static string Line(string kind, IRangeObject range, params object[] values)
        {
            return Line(new object[] { kind, range.RangeStart, range.RangeLength, range.Id }.Concat(values));
        }

        private static string Line(IEnumerable<object> all)
        {
            return string.Join("\t", all.Select(v => Convert.ToString(v ?? string.Empty).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n")));
        }

        /// <summary>
        /// Adds the objects a document in an internal format keeps; offset is where its text
        /// starts in this one (after an append).
        /// </summary>
        internal void ReadItems(byte[] data, StreamType streamType, int offset = 0)
        {
            if (!IsInternal(streamType) || data == null)
                return;
            string document = Encoding.Unicode.GetString(data);
            int end = document.IndexOf('\0');
            if (end < 0)
                return;
            var tables = new Dictionary<int, Table>();
            var rowParts = new Dictionary<SubTextPart, string[]>();
            foreach (string line in document.Substring(end + 1).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] v = line.Split('\t').Select(s => Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value)).ToArray();
                IDocumentObject item;
                if (v[0] == "A" && v.Length == 10)
                    item = new ApplicationField((ApplicationFieldFormat)int.Parse(v[4]), v[5], null, v[7].Length == 0 ? new string[0] : v[7].Split('\u001f'))
                    {
                        Name = v[6].Length == 0 ? null : v[6],
                        HighlightMode = (HighlightMode)int.Parse(v[8]),
                        Editable = v[9] == "1"
                    };
                else if (v[0] == "S" && (v.Length == 7 || v.Length == 9))
                {
                    item = new SubTextPart(v[4], 0) { Data = v[5].Length == 0 ? null : v[5], HighlightMode = (HighlightMode)int.Parse(v[6]) };
                    if (v.Length == 9 && v[8] != "0")
                        rowParts[(SubTextPart)item] = new[] { v[7], v[8] };
                }
                else if (v[0] == "T" && v.Length == 8)
                {
                    Table table = new Table(int.Parse(v[4]), int.Parse(v[5]), 0) { m_textPosition = offset + int.Parse(v[1]) };
                    string[] widths = v[6].Split('\u001f'), cells = v[7].Split('\u001f');
                    for (int c = 0; c < table.m_columns.Count && c < widths.Length; c++)
                        table.m_columns[c].Width = int.Parse(widths[c]);
                    var tableCells = table.m_rows.SelectMany(r => r.m_cells).ToList();
                    for (int c = 0; c < tableCells.Count && c < cells.Length; c++)
                        tableCells[c].m_content.Load(Convert.FromBase64String(cells[c]), streamType, null);
                    tables[int.Parse(v[3])] = table;
                    item = table;
                }
                else
                    continue;
                item.Core = this;
                int id = int.Parse(v[3]);
                item.Id = id == 0 || FindItem<IDocumentObject>(id) != null ? m_nextItemId : id;
                m_nextItemId = Math.Max(m_nextItemId, item.Id) + 1;
                IRangeObject range = item as IRangeObject;
                if (range != null)
                {
                    range.RangeStart = offset + int.Parse(v[1]);
                    range.RangeLength = int.Parse(v[2]);
                }
                m_items.Add(item);
            }
            // a merge block over a table row spans that row of its table
            foreach (var part in rowParts)
            {
                Table table;
                int row = int.Parse(part.Value[1]);
                if (tables.TryGetValue(int.Parse(part.Value[0]), out table) && row <= table.m_rows.Count)
                    part.Key.m_row = table.m_rows[row - 1];
            }
            OnChanged();
        }
    }
}
