using System;
using System.Collections;

namespace NorvoZo
{
    /// <summary>
    /// Represents a collection of XmlElement objects.
    /// </summary>
    public class XmlElementCollection : ICollection
    {
        private string xmlMarkerName;

        #region Constructors
        internal XmlElementCollection(ObteZoCore tx, String name) : base()
        {
            tbControl = tx;
            xmlMarkerName = name;
            
            // Fill the cache now so Count and the items are valid as soon as the collection
            // exists.
            UpdateCount();
        }
        #endregion
        
        #region Private methods
        private void UpdateCount()
        {
            InvalidateCache();

            Licensing.ElementQuery XmlName = new Licensing.ElementQuery(xmlMarkerName, 0, null, 0, 0u);

            itemCount = (int)this.tbControl.MessageSend(Licensing.CommandCode.XMLGetElementCount, 0, ref XmlName);

            // A zero or negative count from the component yields an empty array and skips the
            // loop.
            if (itemCount > 0)
            {
                items = new XmlElement[itemCount];
            }
            else
            {
                items = new XmlElement[0];
            }
            for (int i = 0; i < itemCount; i++)
            {
                // Elements carry 1-based positions: items[0] is position 1.
                items[i] = new XmlElement(tbControl, xmlMarkerName, (i + 1), null, 0);
            }
        }

        private void InvalidateCache()
        {

        }
        #endregion

        #region ICollection implementation

        void ICollection.CopyTo(Array ar, int index)
        {
            this.CopyTo(ar, index);
        }

        /// <summary>
        /// Copies the collection to an existing one-dimensional Array, starting an the specified Array index
        /// </summary>
        /// <param name="array">The one-dimensional Array of XmlElement objects that is the destination of the elements copied from Collection. </param>
        /// <param name="index">The zero-based index in array at which copying begins. </param>
        public void CopyTo(System.Array array, int index)
        {
            (items as ICollection).CopyTo(array, index);
        }

        /// <summary>
        /// Specifies the number of items contained in the collection.
        /// </summary>
        /// <value>A value that specifies the number of items in the collection.</value>
        public virtual int Count
        {
            get
            {
                return itemCount;
            }
        }

        bool ICollection.IsSynchronized
        {
            get
            {
                return false;
            }
        }

        object ICollection.SyncRoot
        {
            get
            {
                return this;
            }
        }
        #endregion

        #region Support for using the Item property
        internal XmlElement GetElementAt(int index)
        {
            int localIndex = index;
            // Valid positions run from 1 to itemCount, so an empty collection rejects every index;
            // position 3 returns items[2].
            if (localIndex > itemCount || localIndex <= 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (itemCount > 0)
            {
                return items[localIndex - 1];
            }
            return null;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Gets an enumerator for the elements in the collection.
        /// </summary>
        /// <returns>An iterator for the elements collection.</returns>
        public virtual IEnumerator GetEnumerator()
        {
            return new Licensing.ElementEnumerator(this);
        }

        /// <summary>
        /// Gets the active XmlElement object.
        /// </summary>
        /// <returns>Returns an XmlElement object.</returns>
        public XmlElement GetItem()
        {
            // The active element's position is used as a 1-based collection position, so a value
            // outside 1..Count throws ArgumentOutOfRangeException.
            int cur = this.tbControl.MessageSend(Licensing.CommandCode.XMLGetActiveElement, 0, this.xmlMarkerName).ToInt32();
            return GetElementAt(cur);
        }

        /// <summary>
        /// Gets an XmlElement at a specific position defined by the index in the collection.
        /// </summary>
        /// <param name="index">The collection index of the XmlElement to get.</param>
        /// <returns>Returns an XmlElement object.</returns>
        public XmlElement GetItem(int index)
        {
            return GetElementAt(index);
        }
        #endregion

        #region Operations

        /// <summary>
        /// Inserts a new XmlElement to the XmlElement collection and inserts the element after or before an existing element in the document.
        /// </summary>
        /// <param name="before">The zero-based index of an XmlElement to insert the new element before. To insert the new element after another element, use the after parameter instead.</param>
        /// <param name="after">The zero-based index of an XmlElement to insert the new element after. To insert the new element before another element, use the before parameter instead.</param>
        /// <returns>Returns a Boolean value indicating whether the method was successful.</returns>
        public bool Add(XmlElement element, int before, int after)
        {
            int RelNr = 0;
            Int16 result = 0;
            bool resBefore = false;

            if (tbControl != null)
            {
                // If both before and after are non-negative, before wins and after is ignored.
                if (before >= 0)
                {
                    RelNr = before;
                    resBefore = true;
                }
                else if (after >= 0)
                {
                    RelNr = after;
                }

                // Flag 1 means insert before RelNr and 2 means after. When both arguments are
                // negative, the element is inserted after position 0.
                UInt16 dwFlag = (UInt16)((resBefore) ? 1 : 2);

                Licensing.ElementQuery XmlName = new Licensing.ElementQuery(xmlMarkerName, RelNr, null, 0, 0u, dwFlag);

                // The element's Text is sent as the content, so element must not be null.
                result = (Int16)this.tbControl.MessageSend(Licensing.CommandCode.XMLInsert, element.Text, ref XmlName);

                // Only a result of 2 counts as success, and only then is the cached array rebuilt,
                // so a failed insert leaves Count unchanged.
                if (result == 2)
                {
                    UpdateCount();
                }
            }
            return (result == 2);
        }

        /// <summary>
        /// Removes the specified XmlElement at the given index from the Collection.
        /// </summary>
        /// <returns>Returns a Boolean value indicating whether the method was successful.</returns>
        public bool Remove(int index)
        {
            Int16 result = 0;
            int cnt = this.Count;
            
            // Accepts 0 through Count inclusive and passes the index to the component unchanged. A
            // null control returns false without a call.
            if (index >= 0 && index <= cnt && tbControl != null)
            {
                Licensing.ElementQuery XmlName = new Licensing.ElementQuery(xmlMarkerName, index, null, 0, 0u);

                result = (Int16)this.tbControl.MessageSend(Licensing.CommandCode.XMLRemove, 0, ref XmlName);

                // Refresh only on success (result 2), which keeps items in step with the document.
                if (result == 2)
                {
                    UpdateCount();
                }
            }
            return (result == 2);
        }
        #endregion

        #region Private fields
        private ObteZoCore tbControl;
        internal int itemCount;
        internal XmlElement[] items;
        #endregion
    }
}
