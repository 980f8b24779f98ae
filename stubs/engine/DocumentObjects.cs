// Engine stand-in: the objects a document holds (fields, frames, tables, comments, ...). Each is
// kept in one list under an id; objects that cover text keep their range, and the ranges move
// with edits of the text.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorvoZo
{
    /// <summary>
    /// An object the core keeps: the document it belongs to and its id there.
    /// </summary>
    internal interface IDocumentObject
    {
        ObteZoCore Core { get; set; }

        int Id { get; set; }
    }

    /// <summary>
    /// An object that covers a range of the text.
    /// </summary>
    internal interface IRangeObject : IDocumentObject
    {
        int RangeStart { get; set; }

        int RangeLength { get; set; }
    }

    public partial class ObteZoCore
    {
        internal readonly List<IDocumentObject> m_items = new List<IDocumentObject>();
        private int m_nextItemId = 1;

        /// <summary>
        /// The objects of a kind, text objects in text order.
        /// </summary>
        internal List<T> Items<T>() where T : class
        {
            List<T> items = m_items.OfType<T>().ToList();
            return items.OrderBy(i => i is IRangeObject ? ((IRangeObject)i).RangeStart : 0).ToList();
        }

        internal T FindItem<T>(int id) where T : class
        {
            foreach (IDocumentObject item in m_items)
                if (item.Id == id && item is T)
                    return (T)(object)item;
            return null;
        }

        /// <summary>
        /// The text object of a kind that contains the position, the innermost one first.
        /// </summary>
        internal T ItemAt<T>(int position) where T : class
        {
            T found = null;
            int length = int.MaxValue;
            foreach (IDocumentObject item in m_items)
            {
                IRangeObject range = item as IRangeObject;
                if (range != null && item is T && position >= range.RangeStart &&
                    position <= range.RangeStart + range.RangeLength && range.RangeLength < length)
                {
                    found = (T)(object)item;
                    length = range.RangeLength;
                }
            }
            return found;
        }

        /// <summary>
        /// Adds an object; a text object gets the text in place of the selection (null: it covers
        /// the selected text). False when the object already belongs to a document.
        /// </summary>
        internal bool AddItem(IDocumentObject item, string text)
        {
            if (item.Core != null)
                return false;
            IRangeObject range = item as IRangeObject;
            if (range != null)
            {
                int start = m_selStart;
                if (text != null)
                    ReplaceSelection(text);
                range.RangeStart = start;
                range.RangeLength = text != null ? text.Length : m_selLength;
            }
            item.Core = this;
            if (item.Id == 0 || FindItem<IDocumentObject>(item.Id) != null)
                item.Id = m_nextItemId;
            m_nextItemId = Math.Max(m_nextItemId, item.Id) + 1;
            m_items.Add(item);
            OnChanged();
            return true;
        }

        /// <summary>
        /// Removes an object, with its text when removeText is set.
        /// </summary>
        internal bool RemoveItem(IDocumentObject item, bool removeText)
        {
            if (item == null || item.Core != this || !m_items.Remove(item))
                return false;
            IRangeObject range = item as IRangeObject;
            if (range != null && removeText)
                ReplaceRange(range.RangeStart, range.RangeLength, string.Empty);
            item.Core = null;
            OnChanged();
            return true;
        }

        /// <summary>
        /// The text of a range, clipped to the text.
        /// </summary>
        internal string TextOf(int start, int length)
        {
            start = Math.Max(0, Math.Min(start, m_text.Length));
            return m_text.Substring(start, Math.Max(0, Math.Min(length, m_text.Length - start)));
        }

        /// <summary>
        /// Replaces a range of the text. The selection and the ranges of the text objects move
        /// with the edit; a range that contains the edit grows or shrinks with it (text inserted
        /// at the end of a field with a doubled input position goes after it).
        /// </summary>
        internal void ReplaceRange(int start, int length, string text)
        {
            text = (text ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n');
            start = Math.Max(0, Math.Min(start, m_text.Length));
            length = Math.Max(0, Math.Min(length, m_text.Length - start));
            m_text = m_text.Substring(0, start) + text + m_text.Substring(start + length);
            int delta = text.Length - length;
            foreach (IDocumentObject item in m_items)
            {
                IRangeObject range = item as IRangeObject;
                if (range == null)
                    continue;
                int end = range.RangeStart + range.RangeLength;
                if (range.RangeStart >= start + length)
                    range.RangeStart += delta;
                else if (end >= start + length && !(length == 0 && end == start && item is TextField && ((TextField)item).DoubledInputPosition))
                    range.RangeLength = Math.Max(0, range.RangeLength + delta);
                else if (end > start)
                    range.RangeLength = start - range.RangeStart;
            }
            if (m_selStart >= start + length)
                m_selStart += delta;
            else if (m_selStart > start)
                m_selStart = start + text.Length;
            m_selStart = Math.Min(m_selStart, m_text.Length);
            m_selLength = Math.Max(0, Math.Min(m_selLength, m_text.Length - m_selStart));
            OnChanged();
        }
    }
}
