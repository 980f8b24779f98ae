// Engine stand-in: form fields. A field made by the caller keeps its values until it is added to
// a document; a field the core hands out is known by its text part and id.
using System;

namespace NorvoZo
{
    public enum FormFieldType
    {
        Text = 1,
        Selection = 2,
        Check = 3,
        Date = 4
    }

    public abstract partial class FormField
    {
        internal ObteZoCore m_tx;
        internal TextPart m_textPart;
        internal int m_id;
        internal FormFieldType m_iFieldType;
        internal int m_emptyWidth;
        internal string[] m_items;
        internal bool m_bIsDropDownArrowVisible;
        private string m_text = string.Empty;

        protected FormField()
        {
        }

        internal FormField(ObteZoCore tx, TextPart textPart, int id)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
        }

        public string Text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }
    }
}
