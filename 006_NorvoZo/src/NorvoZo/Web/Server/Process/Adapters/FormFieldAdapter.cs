/*
 * Adds the Enabled flag to the field adapter for form fields. The generic form serves typed
 * subclasses, and the non-generic one fixes the type argument to FormField.
 */
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Adapters
{
    [Obfuscation(Exclude = true)]
    internal class FormFieldAdapter<TFormField> : FieldAdapter<TFormField>
        where TFormField : FormField
    {
        public FormFieldAdapter(TFormField field, int index = -1)
            : base(field, index)
        {
        }

        public bool Enabled
        {
            get { return m_wrapped.Enabled; }
            set { m_wrapped.Enabled = value; }
        }
    }

    [Obfuscation(Exclude = true)]
    internal class FormFieldAdapter : FormFieldAdapter<FormField>
    {
        public FormFieldAdapter(FormField field, int index = -1) :
            base(field, index)
        {
        }
    }
}
