/*
 * Base class for dialogs shown in a browser client. Show calls the subclass's InvokeClientDialog,
 * which builds the dialog data and sends it as UTF-8 JSON, together with the dialog type, through
 * the CommandSender. The constructor subscribes to the sender's ClientDialogStateReceived event,
 * so every reply reaches every listening dialog. The private ApplyDialogState accepts only replies
 * whose type matches; it then unsubscribes and raises Closed, so each dialog handles at most one
 * reply.
 */
using App.Proofing;
using App.Overlays;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Script.Serialization;
using NorvoZo.Web.Server.Process;
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Client.Dialogs
{
    internal abstract class ClientDialog
    {
        internal ClientDialog(string title, CommandSender commandSender, HTMLDialogType dialogType)
        {
            Title = title;
            m_commandSender = commandSender;
            // Subscribing here, before Show can send anything, means the handler exists before any
            // reply can arrive. A null commandSender throws at this line.
            m_commandSender.ClientDialogStateReceived += TXWrapper_ClientDialogStateReceived;
            m_dialogType = dialogType;
        }

        internal ClientDialog(CommandSender commandSender, HTMLDialogType dialogType)
            : this(null, commandSender, dialogType)
        {
        }

        internal string Title { get; set; }
        internal bool DialogResult { get; set; }
        protected readonly CommandSender m_commandSender;

        private void TXWrapper_ClientDialogStateReceived(object sender, DialogRequest e)
        {
            // Only the dialog type is compared, so if two open dialogs share a type, one reply is
            // applied to both.
            if (ApplyDialogState(e.DialogType, e.Data))
            {
                m_commandSender.ClientDialogStateReceived -= TXWrapper_ClientDialogStateReceived;
                OnClosed(this);
            }
        }

        public event EventHandler Closed;

        internal virtual void Show()
        {
            InvokeClientDialog();
        }

        /// <summary>
        /// Raises Closed with this as the sender and empty arguments. With no subscribers, nothing
        /// happens.
        /// </summary>
        protected virtual void OnClosed(ClientDialog dlg)
        {
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        protected abstract void ApplyDialogState(Dictionary<string, object> data);

        private bool ApplyDialogState(HTMLDialogType dialogType, Dictionary<string, object> data)
        {
            if (dialogType != this.m_dialogType)
            {
                return false;
            }
            this.ApplyDialogState(data);
            return true;
        }

        [Obfuscation(Exclude = true)]
        protected void InvokeClientDialog(object dialogData)
        {
            JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
            // Serializes any data object with JavaScriptSerializer and forwards the JSON text to
            // the string overload.
            this.InvokeClientDialog(javaScriptSerializer.Serialize(dialogData));
        }
        [Obfuscation(Exclude = true)]
        protected void InvokeClientDialog(string dialogData)
        {
            // Subclasses that already hold a string call this overload directly and skip
            // serialization. The text is sent as UTF-8 bytes.
            byte[] json = System.Text.Encoding.UTF8.GetBytes(dialogData);
            this.m_commandSender.SendShowHTMLDialogCommand(this.m_dialogType, json);
        }

        protected abstract void InvokeClientDialog();

        protected HTMLDialogType m_dialogType;
    
        /// <summary>
        /// Holds a text and a tri-state Enabled flag, where null means neither true nor false. The
        /// parameterless constructor leaves both null.
        /// </summary>
        protected class DialogItem
        {
            private string text = null;
            private bool? enabled = null;

            public DialogItem(string text, bool? enabled)
            {
                Text = text;
                Enabled = enabled;
            }

            public DialogItem()
                : this(null, null)
            {
            }

            [Obfuscation(Exclude = true)]
            public string Text { get => text; set => text = value; }
            [Obfuscation(Exclude = true)]
            public bool? Enabled { get => enabled; set => enabled = value; }
        }

    }
}
