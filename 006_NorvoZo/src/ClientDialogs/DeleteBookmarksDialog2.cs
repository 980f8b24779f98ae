/*
 * Shows the client-side delete-bookmarks dialog and maps the answer back to bookmark objects.
 * InvokeClientDialog sends each target's name, whether it may be deleted, and its hash code as an
 * identifier. When the reply arrives, ApplyDialogState keeps the targets whose hash codes the
 * client returned and exposes them as DeletedTargets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using NorvoZo;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Client.Dialogs;
using App.Proofing;

namespace ClientDialogs
{
    internal class DeleteBookmarksDialog2 : ClientDialog
    {
        private readonly IEnumerable<DocumentTarget> targets;

        private readonly DocumentTarget selectedTarget;

        private DocumentTarget[] deletedTargets;

        public DocumentTarget[] DeletedTargets
        {
            get
            {
                return deletedTargets;
            }
            private set
            {
                deletedTargets = value;
            }
        }

        public DeleteBookmarksDialog2(IEnumerable<DocumentTarget> targets, DocumentTarget selectedTarget, CommandSender commandSender)
            : base(commandSender, HTMLDialogType.DeleteBookmarksDialog)
        {
            this.targets = targets;
            this.selectedTarget = selectedTarget;
        }

        protected override void ApplyDialogState(Dictionary<string, object> data)
        {
            try
            {
                base.DialogResult = (bool)data["dialogResult"];
                if (DialogResult)
                {
                    // Hash codes link client items to targets, so targets must yield the same
                    // objects with the same hash codes as when the dialog was shown. For example,
                    // targets hashed 11, 22 and 33 with a reply of [22] leave only the second in
                    // DeletedTargets. Two targets that share a hash would both be removed. Cast is
                    // lazy, so a non-int element throws inside ToArray, and the catch then leaves
                    // DeletedTargets null even though DialogResult is already true.
                    IEnumerable<int> deletedHashCodes = ((object[])data["deletedHashCodes"]).Cast<int>();
                    DeletedTargets = (from t in targets
                          where deletedHashCodes.Contains(t.GetHashCode())
                          select t).ToArray();
                }
            }
            catch
            {
            }
        }

        protected override void InvokeClientDialog()
        {
            // deleteable is true only for targets whose AutoGenerationType is None.
            // selectedBookmark is sent as null when nothing is selected.
            var data = new
            {
                bookmarks = from t in targets
                            select new
                            {
                                text = t.TargetName,
                                deleteable = (t.AutoGenerationType == AutoGenerationType.None),
                                hash = t.GetHashCode()
                            },
                selectedBookmark = ((selectedTarget != null) ? new
                {
                    text = selectedTarget.TargetName,
                    hash = selectedTarget.GetHashCode()
                } : null)
            };
            InvokeClientDialog(data);
        }
    }
}
