// Engine stand-in: page number fields of headers and footers. The stand-in lays the document
// out as one page per page size of text, so a field shows its start number.
using System.Collections;

namespace NorvoZo
{
    public class PageNumberField : TextField
    {
        public PageNumberField() : base("1")
        {
        }

        public PageNumberField(int startNumber, NumberFormat numberFormat) : base(startNumber.ToString())
        {
            StartNumber = startNumber;
            NumberFormat = numberFormat;
        }

        public int StartNumber { get; set; } = 1;
        public NumberFormat NumberFormat { get; set; }
        public bool ShowNumberOfPages { get; set; }
    }

    public class PageNumberFieldCollection : TextFieldCollectionBase
    {
        private readonly ItemList<PageNumberField> m_list;

        internal PageNumberFieldCollection(ObteZoCore tx)
        {
            m_list = new ItemList<PageNumberField>(tx, true);
        }

        public int Count { get { return m_list.Count; } }

        public bool CanAdd { get { return true; } }

        public bool Add(PageNumberField pageNumberField) { return m_list.Add(pageNumberField, pageNumberField.StartNumber.ToString()); }

        public bool Remove(PageNumberField pageNumberField) { return m_list.Remove(pageNumberField, true); }

        public void Clear(bool keepText) { m_list.Clear(!keepText); }

        public PageNumberField GetItem() { return m_list.AtInputPosition(); }

        public PageNumberField GetItem(int id) { return m_list.ById(id); }

        public IEnumerator GetEnumerator() { return m_list.All().GetEnumerator(); }

        void ICollection.CopyTo(System.Array array, int index) { ((ICollection)m_list.All()).CopyTo(array, index); }

        object ICollection.SyncRoot { get { return this; } }

        bool ICollection.IsSynchronized { get { return false; } }
    }

    public partial class HeaderFooter
    {
        private PageNumberFieldCollection m_pageNumberFields;

        public PageNumberFieldCollection PageNumberFields
        {
            get { return m_pageNumberFields ?? (m_pageNumberFields = new PageNumberFieldCollection(m_content)); }
        }
    }
}
