/*
 * Asks the client for a maximum number of preview rows, sending the current value and reading back
 * the edited value and the confirmation flag.
 */
using System.Collections.Generic;
using App.Overlays;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process.Client.Dialogs;

namespace ClientDialogs
{
    internal class MaxPreviewRowsDialog2 : ClientDialog
    {
        public MaxPreviewRowsDialog2(int MaxPreviewRows, EditorBridge sender)
            : base(sender, HTMLDialogType.MaxPreviewRowsDialog)
        {
            this.MaxRows = MaxPreviewRows;
        }

        internal int MaxRows
        { get; set; }

        protected override void ApplyDialogState(Dictionary<string, object> data)
        {
            try
            {
                // MaxRows is read first and regardless of dialogResult, so a cancelled reply can
                // still change it. The value must be a boxed int; otherwise MaxRows and
                // DialogResult both stay unchanged.
                this.MaxRows = (int)data["value"];
                this.DialogResult = (bool)data["dialogResult"];
            }
            catch { }
        }

        protected override void InvokeClientDialog()
        {
            var dlgData = new
                          {
                              value = this.MaxRows
                          };

            InvokeClientDialog(dlgData);
        }
    }
}
