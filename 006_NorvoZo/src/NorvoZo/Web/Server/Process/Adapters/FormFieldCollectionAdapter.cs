/*
 * Adapts a FormFieldCollection. Each Add method builds the concrete field type, hands it to the
 * wrapped collection and returns a matching adapter, or null when the collection refuses it.
 * Lookups go through Adapt, which defers to TextFieldAdapter.Adapt, and Remove turns an adapter
 * handle back into a field.
 */
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class FormFieldCollectionAdapter : FieldCollectionAdapter<FormFieldCollection, FormField>
    {
        public FormFieldCollectionAdapter(FormFieldCollection collection) :
            base(collection)
        {
        }


        public CheckFormFieldAdapter AddCheckFormField(bool isChecked)
        {
            // The adapter is created before Add but is returned only if Add succeeds.
            var checkField = new CheckFormField(isChecked);
            var adapter = new CheckFormFieldAdapter(checkField);

            if (!m_wrapped.Add(checkField))
                return null;

            return adapter;
        }

        public SelectionFormFieldAdapter AddSelectionFormField(int emptyWidth)
        {
            var selectionField = new SelectionFormField(emptyWidth);
            
            if (!m_wrapped.Add(selectionField))
                return null;

            return new SelectionFormFieldAdapter(selectionField);
        }

        /// <summary>
        /// items and selectedIndex are passed through unchecked, so any range rules are left to
        /// SelectionFormField.
        /// </summary>
        public SelectionFormFieldAdapter AddSelectionFormField(string[] items, int selectedIndex)
        {
            var selectionField = new SelectionFormField(items, selectedIndex);

            if (!m_wrapped.Add(selectionField))
                return null;

            return new SelectionFormFieldAdapter(selectionField);
        }

        public TextFormFieldAdapter AddTextFormField(int emptyWidth)
        {
            var textField = new TextFormField(emptyWidth);

            if (!m_wrapped.Add(textField))
                return null;

            return new TextFormFieldAdapter(textField);
        }

        public DateFormFieldAdapter AddDateFormField(int emptyWidth)
        {
            var dateField = new DateFormField(emptyWidth);

            if (!m_wrapped.Add(dateField))
                return null;

            return new DateFormFieldAdapter(dateField);
        }

        /// <summary>
        /// Returns whatever TextFieldAdapter.Adapt builds for the field, typed as the base adapter.
        /// </summary>
        public ObteZoClassAdapter GetItem()
        {
            return Adapt(m_wrapped.GetItem());
        }

        public ObteZoClassAdapter GetItem(int id)
        {
            return Adapt(m_wrapped.GetItem(id));
        }

        public bool Remove(int hashcode, int index)
        {
            var adapter = GetAdapterByHashcode(hashcode, index);
            var field = adapter.Wrapped as FormField;

            // Returns false without calling the collection when the handle resolves to something
            // that is not a FormField.
            if (field == null)
                return false;

            return m_wrapped.Remove(field);
        }

        protected override ObteZoClassAdapter Adapt(FormField item, int index = -1)
        {
            return TextFieldAdapter.Adapt(item, index);
        }
    }
}
