/*
 * Opens the client insert-document-file dialog with an empty string sent without JSON
 * serialization, and reads only dialogResult from the reply. A missing key or a wrong type is
 * swallowed, leaving DialogResult unchanged.
 */
using System.Collections.Generic;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Client.Dialogs;
using App.Overlays;
using App.Proofing;

namespace ClientDialogs
{
    internal class InsertDocumentFileDialog2 : ClientDialog
    {
        public InsertDocumentFileDialog2(EditorBridge commandSender)
            : base(commandSender, HTMLDialogType.InsertDocumentFileDialog)
        {
        }

        protected override void ApplyDialogState(Dictionary<string, object> data)
        {
            try
            {
                base.DialogResult = (bool)data["dialogResult"];
            }
            catch
            {
            }
        }

        protected override void InvokeClientDialog()
        {
            string data = "";
            InvokeClientDialog(data);
        }
    }
}
