/*
 * Snapshot of a form field's type, hash code, name and selection items, used to describe fields to
 * client dialogs and to link them by hash code.
 */
using System;
using NorvoZo;
using NorvoZo.Web.Server.Process;

namespace ClientDialogs
{
    internal class FormFieldInfo
    {
        private string name;
        private NorvoZo.Web.Server.Process.Client.Dialogs.FormFieldType fieldType;
        private int hashCode;
        private string[] items;
        public NorvoZo.Web.Server.Process.Client.Dialogs.FormFieldType FieldType
        {
            get { return fieldType; }
            set { fieldType = value; }
        }
        public int HashCode
        {
            get { return hashCode; }
            set { hashCode = value; }
        }
        public string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(name))
                {
                    return name;
                }
                // Fallback used when no name is set. HashCode 7 gives FormField007, 12345 gives
                // FormField12345, and -5 gives FormField-005.
                return string.Format("FormField{0:D3}", HashCode);
            }
            set
            {
                name = value;
            }
        }
        public string[] Items
        {
            get { return items; }
            set { items = value; }
        }
        public FormFieldInfo(FormField field)
        {
            FieldType = field.GetFieldType();
            HashCode = field.GetHashCode();
            Name = field.Name;
            if (field is SelectionFormField sff)
            {
                // Only selection fields get Items, with null replaced by an empty array. For every
                // other field, Items stays null.
                Items = sff.Items ?? [];
            }
        }
    }
}
