// Engine stand-in: the internal formats keep the document's application fields and sub text parts
// (merge fields and merge blocks) with its text: after the UTF-16 text, a NUL character and one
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
                items.Append(Line("S", part, part.Name, part.Data, (int)part.HighlightMode)).Append('\n');
            byte[] trailer = Encoding.Unicode.GetBytes(items.ToString());
            return data.Concat(trailer).ToArray();
        }

        private static string Line(string kind, IRangeObject range, params object[] values)
        {
            IEnumerable<object> all = new object[] { kind, range.RangeStart, range.RangeLength, range.Id }.Concat(values);
            return string.Join("\t", all.Select(v => Convert.ToString(v ?? string.Empty).Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n")));
        }

        /// <summary>
        /// Adds the objects a document in an internal format keeps.
        /// </summary>
        internal void ReadItems(byte[] data, StreamType streamType)
        {
            if (!IsInternal(streamType) || data == null)
                return;
            string document = Encoding.Unicode.GetString(data);
            int end = document.IndexOf('\0');
            if (end < 0)
                return;
            foreach (string line in document.Substring(end + 1).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] v = line.Split('\t').Select(s => Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value)).ToArray();
                IRangeObject item;
                if (v[0] == "A" && v.Length == 10)
                    item = new ApplicationField((ApplicationFieldFormat)int.Parse(v[4]), v[5], null, v[7].Length == 0 ? new string[0] : v[7].Split('\u001f'))
                    {
                        Name = v[6].Length == 0 ? null : v[6],
                        HighlightMode = (HighlightMode)int.Parse(v[8]),
                        Editable = v[9] == "1"
                    };
                else if (v[0] == "S" && v.Length == 7)
                    item = new SubTextPart(v[4], 0) { Data = v[5].Length == 0 ? null : v[5], HighlightMode = (HighlightMode)int.Parse(v[6]) };
                else
                    continue;
                item.Core = this;
                int id = int.Parse(v[3]);
                item.Id = id == 0 || FindItem<IDocumentObject>(id) != null ? m_nextItemId : id;
                m_nextItemId = Math.Max(m_nextItemId, item.Id) + 1;
                item.RangeStart = int.Parse(v[1]);
                item.RangeLength = int.Parse(v[2]);
                m_items.Add(item);
            }
            OnChanged();
        }
    }
}
