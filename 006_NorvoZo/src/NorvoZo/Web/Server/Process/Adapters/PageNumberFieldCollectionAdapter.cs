using System.Collections.Generic;
using System.Linq;
using ObteZoClasses = NorvoZo;

namespace NorvoZo.Web.Server.Process.Adapters
{
    using System.Reflection;
    /// <summary>
    /// Page number collection adapter
    /// </summary>
    [Obfuscation(Exclude = true)]
    class PageNumberFieldCollectionAdapter : FieldCollectionAdapter<ObteZoClasses.PageNumberFieldCollection, ObteZoClasses.PageNumberField>
    {
        /// <summary>
        /// Creates a new instance of the PageNumberFieldCollectionAdapter class.
        /// </summary>
        /// <param name="fields"></param>
        public PageNumberFieldCollectionAdapter(ObteZoClasses.PageNumberFieldCollection fields) : base(fields) { }

        /// <summary>
        /// Adds a new page number field at the insertion point or replaces the current selection with the page number field.
        /// </summary>
        /// <returns></returns>
        public ObteZoClassAdapter Add()
        {
            // The field is inserted at the insertion point or replaces the current selection.
            ObteZoClasses.PageNumberField field = new ObteZoClasses.PageNumberField();
            bool res = m_wrapped.Add(field);
            // A failed Add returns null, so the script side gets no adapter.
            if (!res) { return null; }
            return new PageNumberFieldAdapter(field);
        }

        /// <summary>
        /// Clears all fields from the text.
        /// </summary>
        /// <param name="keepText"></param>
        public void Clear(bool keepText)
        {
            // keepText decides whether the field text stays in the document after the fields are
            // cleared.
            m_wrapped.Clear(keepText);
        }

        /// <summary>
        /// Gets the currently selected page-number field.
        /// </summary>
        /// <returns></returns>
        public ObteZoClassAdapter GetItem()
        {
            // A null from the library is still wrapped in an adapter; no null check is done.
            var number = m_wrapped.GetItem();
            return new PageNumberFieldAdapter(number);
        }

        /// <summary>
        /// Returns a specific page number.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ObteZoClassAdapter GetItem(int id)
        {
            // Looks the field up by id, and wraps the result the same way as the parameterless
            // GetItem.
            var number = m_wrapped.GetItem(id);
            return new PageNumberFieldAdapter(number);
        }

        /// <summary>
        /// Removes a page number field.
        /// </summary>
        /// <param name="hashcode"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool Remove(int hashcode, int index)
        {
            // An unknown hashcode throws a NullReferenceException instead of returning false.
            var pageNumber = GetAdapterByHashcode(hashcode, index).Wrapped as ObteZoClasses.PageNumberField;
            return m_wrapped.Remove(pageNumber);
        }

        /// <summary>
        /// <seealso cref="ObteZoAdapter"/>
        /// </summary>
        /// <param name="item"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        protected override ObteZoClassAdapter Adapt(ObteZoClasses.PageNumberField item, int index)
        {
            return new PageNumberFieldAdapter(item, index);
        }
    }
}
