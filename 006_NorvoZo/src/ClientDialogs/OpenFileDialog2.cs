/*
 * Opens the client open-file dialog, telling it which kind of file to offer through a single
 * dialogType value. It ignores the reply, so DialogResult stays false.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;
using NorvoZo.Web;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Client.Dialogs;
using App.Overlays;
using App.Proofing;

namespace ClientDialogs
{
    internal class OpenFileDialog2 : ClientDialog
    {
        private readonly FileType fileType;

        public OpenFileDialog2(EditorBridge commandSender, FileType openFileDialogType)
            : base(commandSender, HTMLDialogType.OpenFileDialog)
        {
            fileType = openFileDialogType;
        }

        protected override void ApplyDialogState(Dictionary<string, object> data)
        {
        }

        protected override void InvokeClientDialog()
        {
            // FileType is not converted with ToString here, so JavaScriptSerializer writes it as
            // its numeric value.
            var data = new
            {
                dialogType = fileType
            };
            InvokeClientDialog(data);
        }
    }
}
