/*
 * Lets the client edit the relations of a data set. The constructors turn each DataRelation into a
 * RelationInfo, and InvokeClientDialog sends those together with the optional data set values.
 * When the user confirms, ApplyDialogState replaces Relations with the edited list and records the
 * names of deleted relations. Callers read Relations and DeletedRelations as the outcome.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using App.Overlays;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Client.Dialogs;

namespace ClientDialogs
{
    internal class EditDataRelationsDialog2 : ClientDialog
    {
        public EditDataRelationsDialog2(EditorBridge sender,
            IEnumerable<DataRelation> relations)
            : base(sender, HTMLDialogType.EditDataRelationsDialog)
        {
            // ToArray fixes Relations as a snapshot. An empty sequence gives an empty array, and a
            // null sequence throws.
            var rels = from rel in relations
                       select new RelationInfo(rel);

            this.Relations = rels.ToArray();
        }

        public EditDataRelationsDialog2(EditorBridge sender,
            DataSet dsProxy)
            : this(sender, dsProxy.Relations.OfType<DataRelation>().ToArray())
        {
            // Only this overload sets DataSet; a dialog built with the relations-only constructor
            // sends no data set.
            this.DataSet = dsProxy;
        }

        internal RelationInfo[] Relations
        { get; private set; }
        internal DataSet DataSet { get; private set; }
        /// <summary>
        /// DeletedRelations stays null until a confirmed reply supplies a readable deletedRelations
        /// entry.
        /// </summary>
        internal string[] DeletedRelations { get; private set; }

        protected override void ApplyDialogState(
            Dictionary<string, object> data)
        {
            try
            {
                DialogResult = (bool)data["dialogResult"];
                
                // Edits are taken only on confirmation, so a cancelled reply leaves Relations as
                // it was sent. Relations is assigned before DeletedRelations. If the
                // deletedRelations entry is missing or malformed, the exception is swallowed with
                // Relations already replaced.
                if(DialogResult)
                {
                    Relations = (from relProps in
                                       ((object[])data["relations"]).Cast<Dictionary<string, object>>()
                                       select
                                           RelationInfo.FromDictionary(relProps)).ToArray();
                    
                    var deleted = ((object[])data["deletedRelations"]).Cast<string>();
                    DeletedRelations = deleted.ToArray();
                }
            }
            catch { }
        }

        protected override void InvokeClientDialog()
        {
            var dlgData = new
            {
                relationProxies = this.Relations,
                dataSetProxy = this.DataSet?.GetValues()
            };

            InvokeClientDialog(dlgData);
        }
    }
}
