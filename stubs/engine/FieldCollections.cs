// Engine stand-in: the collections of text fields, form fields, links and targets of a document.
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorvoZo
{
    public partial class TextFieldCollection : IEnumerable
    {
        internal readonly ItemList<TextField> m_list;

        internal TextFieldCollection(ObteZoCore tx)
        {
            m_list = new ItemList<TextField>(tx, true);
        }

        public int Count { get { return m_list.Count; } }

        public bool Add(TextField textField) { return m_list.Add(textField, textField.Text); }

        public bool Remove(TextField textField) { return m_list.Remove(textField, true); }

        public bool Remove(TextField textField, bool keepText) { return m_list.Remove(textField, !keepText); }

        public void Clear(bool keepText) { m_list.Clear(!keepText); }

        public TextField GetItem() { return m_list.AtInputPosition(); }

        public TextField GetItem(int id) { return m_list.ById(id); }

        public IEnumerator GetEnumerator() { return m_list.All().GetEnumerator(); }
    }

    public partial class ApplicationFieldCollection : IEnumerable
    {
        internal readonly ItemList<ApplicationField> m_list;

        internal ApplicationFieldCollection(ObteZoCore tx)
        {
            m_list = new ItemList<ApplicationField>(tx, false);
        }

        public int Count { get { return m_list.Count; } }

        public bool Add(ApplicationField applicationField) { return m_list.Add(applicationField, applicationField.Text); }

        public bool Remove(ApplicationField applicationField) { return m_list.Remove(applicationField, true); }

        public bool Remove(ApplicationField applicationField, bool keepText) { return m_list.Remove(applicationField, !keepText); }

        public void Clear(bool keepText) { m_list.Clear(!keepText); }

        public ApplicationField GetItem() { return m_list.AtInputPosition(); }

        public ApplicationField GetItem(int id) { return m_list.ById(id); }

        public IEnumerator GetEnumerator() { return m_list.All().GetEnumerator(); }
    }

    public partial class FormFieldCollection : IEnumerable
    {
        internal readonly ItemList<FormField> m_list;

        internal FormFieldCollection(ObteZoCore tx)
        {
            m_list = new ItemList<FormField>(tx, false);
        }

        public int Count { get { return m_list.Count; } }

        public bool Add(FormField formField) { return m_list.Add(formField, formField.Text); }

        public bool Remove(FormField formField) { return m_list.Remove(formField, true); }

        public bool Remove(FormField formField, bool keepText) { return m_list.Remove(formField, !keepText); }

        public void Clear(bool keepText) { m_list.Clear(!keepText); }

        public FormField GetItem() { return m_list.AtInputPosition(); }

        public FormField GetItem(int id) { return m_list.ById(id); }

        public IEnumerator GetEnumerator() { return m_list.All().GetEnumerator(); }
    }

    public partial class HypertextLinkCollection : IEnumerable
    {
        internal readonly ItemList<HypertextLink> m_list;

        internal HypertextLinkCollection(ObteZoCore tx)
        {
            m_list = new ItemList<HypertextLink>(tx, false);
        }

        public int Count { get { return m_list.Count; } }

        public bool Add(HypertextLink hypertextLink) { return m_list.Add(hypertextLink, hypertextLink.Text); }

        public bool Remove(HypertextLink hypertextLink) { return m_list.Remove(hypertextLink, true); }

        public bool Remove(HypertextLink hypertextLink, bool keepText) { return m_list.Remove(hypertextLink, !keepText); }

        public void Clear(bool keepText) { m_list.Clear(!keepText); }

        public HypertextLink GetItem() { return m_list.AtInputPosition(); }

        public HypertextLink GetItem(int id) { return m_list.ById(id); }

        public IEnumerator GetEnumerator() { return m_list.All().GetEnumerator(); }
    }

    public partial class DocumentLinkCollection : IEnumerable
    {
        internal readonly ItemList<DocumentLink> m_list;

        internal DocumentLinkCollection(ObteZoCore tx)
        {
            m_list = new ItemList<DocumentLink>(tx, false);
        }

        public int Count { get { return m_list.Count; } }

        public bool Add(DocumentLink documentLink) { return m_list.Add(documentLink, documentLink.Text); }

        public bool Remove(DocumentLink documentLink) { return m_list.Remove(documentLink, true); }

        public bool Remove(DocumentLink documentLink, bool keepText) { return m_list.Remove(documentLink, !keepText); }

        public void Clear(bool keepText) { m_list.Clear(!keepText); }

        public DocumentLink GetItem() { return m_list.AtInputPosition(); }

        public DocumentLink GetItem(int id) { return m_list.ById(id); }

        public IEnumerator GetEnumerator() { return m_list.All().GetEnumerator(); }
    }

    public partial class DocumentTargetCollection : IEnumerable
    {
        internal readonly ItemList<DocumentTarget> m_list;

        internal DocumentTargetCollection(ObteZoCore tx)
        {
            m_list = new ItemList<DocumentTarget>(tx, false);
        }

        public int Count { get { return m_list.Count; } }

        /// <summary>
        /// A target can be added where the input position is not inside another object's text.
        /// </summary>
        public bool CanAdd { get { return m_list.Core.ItemAt<IRangeObject>(m_list.Core.SelStart) == null; } }

        public bool Add(DocumentTarget documentTarget) { return m_list.Add(documentTarget, null); }

        public bool Remove(DocumentTarget documentTarget) { return m_list.Remove(documentTarget, false); }

        public void Clear() { m_list.Clear(false); }

        public DocumentTarget GetItem() { return m_list.AtInputPosition(); }

        public DocumentTarget GetItem(int id) { return m_list.ById(id); }

        public IEnumerator GetEnumerator() { return m_list.All().GetEnumerator(); }
    }
}
