/*
 * Lets the client edit document export settings. The settings go out as their transfer object and,
 * on confirmation, are loaded back from the reply.
 */
using System.Collections.Generic;
using App.Overlays;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process.Client.Dialogs;

namespace ClientDialogs
{
    internal class OptionsDialog2 : ClientDialog
    {
        public OptionsDialog2(EditorBridge sender, DocumentExportSettings settings)
            : base(sender, HTMLDialogType.OptionsDialog)
        {
            this.Options = settings;
        }

        public DocumentExportSettings Options
        { get; private set; }

        protected override void ApplyDialogState(System.Collections.Generic.Dictionary<string, object> data)
        {
            try
            {
                this.DialogResult = (bool)data["dialogResult"];
            }
            catch { }

            // This step sits outside the try, so an exception from LoadFromDictionary reaches the
            // caller. If dialogResult was missing, DialogResult keeps its earlier value and still
            // decides whether the reply is loaded.
            if(DialogResult)
            {
                Options.LoadFromDictionary(data);
            }
        }

        protected override void InvokeClientDialog()
        {
            var dialogData = this.Options.ToTransferObject();
            InvokeClientDialog(dialogData);
        }
    }
}
