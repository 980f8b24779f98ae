using System;
using System.Collections;
using NorvoZo;

namespace Licensing
{
    /// <summary>
    /// Enumerates the cached elements of an XmlElementCollection in collection order.
    /// </summary>
    internal class ElementEnumerator : IEnumerator
    {
        private XmlElementCollection collection;
        private int index = -1;

        internal ElementEnumerator(XmlElementCollection collection)
        {
            this.collection = collection;
        }

        public bool MoveNext()
        {
            return ++index < collection.itemCount;
        }

        public void Reset()
        {
            index = -1;
        }

        public object Current
        {
            get
            {
                if (index < 0 || index >= collection.itemCount)
                    throw new InvalidOperationException();
                return collection.items[index];
            }
        }
    }
}
