/*
 * Shows the client a dialog about a change that cannot be tracked. The constructor stores the
 * title, prompt, change category and tracking mode, and InvokeClientDialog sends them.
 * ApplyDialogState reads back only the confirmation flag, so Category and Mode never change after
 * construction.
 */
using System.Collections.Generic;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Client.Dialogs;

namespace ClientDialogs
{
    internal class CannotTrackChangeDialog2 : ClientDialog
    {
        /// <summary>
        /// When the caller leaves them out, Category is Unspecified and Mode is Enabled.
        /// </summary>
        internal CannotTrackChangeDialog2(
            string title,
            string prompt,
            CommandSender sender,
            ChangeCategory category = ChangeCategory.Unspecified,
            TrackingMode mode = TrackingMode.Enabled)
            :base(title, sender, HTMLDialogType.CannotTrackChangeDialog)
        {
            this.Message = prompt;
            this.Category = category;
            this.Mode = mode;
        }

        internal enum TrackingMode
        {
            Disabled,
            Enabled,
        }

        internal enum ChangeCategory
        {
            Unspecified,
            Insertion,
            Deletion,
            Formatting,
            Style,
            Move,
            PropertyChange,
            Table,
            Other,
        }

        public ChangeCategory Category
        { get; private set; }

        public string Message
        { get; private set; }

        public TrackingMode Mode
        { get; private set; }

        protected override void ApplyDialogState(System.Collections.Generic.Dictionary<string, object> data)
        {
            try
            {
                // If the reply has no dialogResult entry, or that entry is not a boxed bool, the
                // exception is swallowed and DialogResult keeps its previous value.
                this.DialogResult = (bool)data["dialogResult"];
            }
            catch{}
        }

        protected override void InvokeClientDialog()
        {
            // The payload keys carry these values: title is Title, prompt is Message, buttons is
            // Mode and defaultButton is Category.
            var dlgData = new
            {
                title = this.Title,
                prompt = this.Message,
                buttons = this.Mode,
                defaultButton = this.Category,
            };

            InvokeClientDialog(dlgData);
        }
    }
}
