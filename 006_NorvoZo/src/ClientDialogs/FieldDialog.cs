/*
 * Opens the client dialog that matches a field type and sends it no data. It reads nothing from
 * the reply, so DialogResult keeps its default and only the base class's Closed event tells the
 * caller the dialog has ended.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Client.Dialogs;
using App.Overlays;
using App.Proofing;

namespace ClientDialogs
{
    internal class FieldDialog : ClientDialog
    {
        public FieldDialog(EditorBridge commandSender, FieldType fieldType)
            : base(commandSender, getFieldTypeToDialogType(fieldType))
        {
        }

        protected override void ApplyDialogState(Dictionary<string, object> data)
        {
        }

        protected override void InvokeClientDialog()
        {
            string data = "";
            InvokeClientDialog(data);
        }

        /// <summary>
        /// Static because it runs inside the base constructor call. NextField and NextIfField both
        /// open NextIfFieldDialog, and any FieldType not listed falls back to MergeFieldDialog.
        /// </summary>
        private static HTMLDialogType getFieldTypeToDialogType(FieldType fieldType)
        {
            return fieldType switch
            {
                FieldType.MergeField => HTMLDialogType.MergeFieldDialog,
                FieldType.DateField => HTMLDialogType.DateFieldDialog,
                FieldType.IfField => HTMLDialogType.IfFieldDialog,
                FieldType.IncludeTextField => HTMLDialogType.IncludeTextFieldDialog,
                FieldType.NextField => HTMLDialogType.NextIfFieldDialog, FieldType.NextIfField => HTMLDialogType.NextIfFieldDialog, 
                _ => HTMLDialogType.MergeFieldDialog, 
            };
        }
    }
}
