/*
 * Shows the client dialog for inserting or editing a bookmark. InvokeClientDialog sends the
 * selected bookmark, all existing bookmarks, a caption key chosen by mode, and the mode flag. When
 * the client confirms, ApplyDialogState stores the chosen name, hash code and deleteable flag for
 * the caller to read.
 */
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
    internal class InsertBookmarkDialog2 : ClientDialog
    {
        private readonly DocumentTarget selectedTarget;

        private readonly IEnumerable<DocumentTarget> targets;

        private readonly string caption;

        private readonly bool isEditMode;

        private string targetName;

        private bool deleteable;

        private int targetHashCode;

        public string TargetName
        {
            get
            {
                return targetName;
            }
            private set
            {
                targetName = value;
            }
        }

        public bool Deleteable
        {
            get
            {
                return deleteable;
            }
            private set
            {
                deleteable = value;
            }
        }

        public int TargetHashCode
        {
            get
            {
                return targetHashCode;
            }
            private set
            {
                targetHashCode = value;
            }
        }

        public InsertBookmarkDialog2(CommandSender commandSender, DocumentTarget selectedTarget, IEnumerable<DocumentTarget> targets, bool isEditMode = false)
            : base(commandSender, HTMLDialogType.InsertBookmarkDialog)
        {
            this.selectedTarget = selectedTarget;
            // A null list becomes an empty one, so the bookmarks projection can be enumerated
            // during serialization without throwing.
            this.targets = targets ?? new DocumentTarget[0];
            // Picks one of two caption resource keys according to the mode.
            caption = (isEditMode ? "ID_EDITBOOKMARK_CAPTION" : "ID_INSERTBOOKMARK_CAPTION");
            this.isEditMode = isEditMode;
        }

        protected override void ApplyDialogState(Dictionary<string, object> data)
        {
            try
            {
                // The reply fields are read in order and any failure is swallowed. For example, if
                // targetHashCode arrives boxed as something other than int, TargetName is already
                // set from this reply while TargetHashCode and Deleteable keep their earlier
                // values. When dialogResult is false, none of the three is touched.
                base.DialogResult = (bool)data["dialogResult"];
                if (DialogResult)
                {
                    TargetName = (string)data["targetName"];
                    TargetHashCode = (int)data["targetHashCode"];
                    Deleteable = (bool)data["deleteable"];
                }
            }
            catch
            {
            }
        }

        protected override void InvokeClientDialog()
        {
            // The bookmarks query is deferred, so targets is enumerated only when the serializer
            // walks it. Here deleteable comes from DocumentTarget.Deleteable, not from
            // AutoGenerationType as in the delete dialog.
            var data = new
            {
                selectedBookmark = ((selectedTarget != null) ? new
                {
                    name = selectedTarget.TargetName,
                    deleteable = selectedTarget.Deleteable,
                    hash = selectedTarget.GetHashCode()
                } : null),
                bookmarks = from dt in targets
                            select new
                            {
                                // isReadOnly is true exactly when AutoGenerationType is not None.
                                name = dt.TargetName,
                                deleteable = dt.Deleteable,
                                isReadOnly = dt.AutoGenerationType != AutoGenerationType.None,
                                hash = dt.GetHashCode()
                            },
                caption = caption,
                isEditMode = isEditMode
            };
            InvokeClientDialog(data);
        }
    }
}
