// Engine stand-in: the document objects of one kind, as the collections of a document see them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorvoZo
{
    internal sealed class ItemList<T> where T : class, IDocumentObject
    {
        private readonly ObteZoCore m_tx;
        private readonly bool m_exactType;

        /// <summary>
        /// exactType: only objects of type T itself, not of derived types.
        /// </summary>
        internal ItemList(ObteZoCore tx, bool exactType)
        {
            m_tx = tx;
            m_exactType = exactType;
        }

        internal ObteZoCore Core
        {
            get { return m_tx; }
        }

        internal List<T> All()
        {
            return m_tx.Items<T>().Where(Holds).ToList();
        }

        internal int Count
        {
            get { return All().Count; }
        }

        internal bool Holds(T item)
        {
            return item != null && (!m_exactType || item.GetType() == typeof(T));
        }

        internal bool Add(T item, string text)
        {
            return Holds(item) && m_tx.InputCore.AddItem(item, text);
        }

        internal bool Remove(T item, bool removeText)
        {
            return Holds(item) && m_tx.RemoveItem(item, removeText);
        }

        internal void Clear(bool removeText)
        {
            foreach (T item in All())
                m_tx.RemoveItem(item, removeText);
        }

        /// <summary>
        /// The object at the current input position, or null.
        /// </summary>
        internal T AtInputPosition()
        {
            T item = m_tx.ItemAt<T>(m_tx.SelStart);
            return Holds(item) ? item : null;
        }

        internal T ById(int id)
        {
            T item = m_tx.FindItem<T>(id);
            return Holds(item) ? item : null;
        }

        /// <summary>
        /// 1-based number in text order, 0 when not held.
        /// </summary>
        internal int NumberOf(T item)
        {
            return All().IndexOf(item) + 1;
        }
    }
}
