/*
 * Shows a text input box on the client and reads back the entered text and whether it was
 * confirmed. The shorter constructors chain down to the full one. A missing prompt becomes an
 * empty string, and a missing type or default value becomes null. Text2 holds the prompt on the
 * way out and is overwritten with the user's text when the reply is applied.
 */
using System.Collections.Generic;
using App.Overlays;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process.Client.Dialogs;

namespace ClientDialogs
{
    /// <summary>
    /// Implements a client-side a NorvoZo InputBox.
    /// </summary>
    internal class InputBoxDialog2 : ClientDialog
    {
        public InputBoxDialog2(string title, string prompt, string type, object defValue, EditorBridge sender)
            : base(title, sender, HTMLDialogType.InputBoxDialog)
        {
            this.Text2 = prompt;
            this.DefaultValue = defValue;
            this.InputType = type;
            // IsMultiline is the only option with a public setter. It must be set before
            // InvokeClientDialog to reach the client, where it is sent as isFindAndReplaceDialog.
            this.IsMultiline = false;
        }

        public InputBoxDialog2(string title, string prompt, object defValue, EditorBridge sender)
            : this (title, prompt, null, defValue, sender)
        {

        }

        public InputBoxDialog2(string title, string prompt, EditorBridge sender)
            : this(title, prompt, null, sender)
        {
        }

        public InputBoxDialog2(string title, EditorBridge sender)
            : this(title, "", sender)
        {
        }

        /// <summary>
        /// Gets/ sets the user's input.
        /// </summary>
        public string Text2 { get; private set; }
        /// <summary>
        /// Gets/ sets the default value.
        /// </summary>
        public object DefaultValue { get; private set; }
        /// <summary>
        /// Gets/ sets the user's input type.
        /// </summary>
        public string InputType { get; private set; }

        public bool IsMultiline { get; set; }

        protected override void ApplyDialogState(System.Collections.Generic.Dictionary<string, object> data)
        {
            try
            {
                // Text2 is assigned before DialogResult. A reply without text changes neither,
                // while a reply with text but no valid dialogResult updates only Text2. The text
                // is taken even when the user cancels.
                this.Text2 = (string)data["text"];
                this.DialogResult = (bool)data["dialogResult"];
            }
            catch { }
        }

        protected override void InvokeClientDialog()
        {
            var dlgData = new
            {
                title = this.Title,
                text = this.Text2,
                type = this.InputType,
                isFindAndReplaceDialog = this.IsMultiline
            };

            InvokeClientDialog(dlgData);
        }
    }
}
