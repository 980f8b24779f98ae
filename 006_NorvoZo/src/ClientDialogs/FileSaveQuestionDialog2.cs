/*
 * Sends the save question as an empty anonymous object, which JavaScriptSerializer writes as {}.
 * It ignores the reply, so DialogResult stays false and callers can only observe through Closed
 * that the dialog has ended.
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
    internal class FileSaveQuestionDialog2 : ClientDialog
    {
        public FileSaveQuestionDialog2(EditorBridge commandSender)
            : base(commandSender, HTMLDialogType.FileSaveQuestionDialog)
        {
        }

        protected override void ApplyDialogState(Dictionary<string, object> data)
        {
        }

        protected override void InvokeClientDialog()
        {
            var data = new
            {
            };
            InvokeClientDialog(data);
        }
    }
}
