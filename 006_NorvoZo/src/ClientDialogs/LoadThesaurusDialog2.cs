/*
 * Offers the client a choice of thesaurus synonym lists to load. The constructor gathers the
 * available and installed list names from the SpellChecker, and InvokeClientDialog sends both. A
 * confirmed reply sets SelectedWords to the chosen names minus those already installed.
 */
using System.Collections.Generic;
using System.Linq;
using App.Overlays;
using App.Proofing;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process.Client.Dialogs;

namespace ClientDialogs
{
    internal class LoadThesaurusDialog2 : ClientDialog
    {
        public LoadThesaurusDialog2(EditorBridge cmdSender, SpellChecker thesMgnrProxy)
            : base(cmdSender, HTMLDialogType.LoadThesaurusDialog)
        {
            SelectedWords = new List<string>();
            InstalledThesauruses = new List<string>();
            NewThesauruses = new List<string>();

            // InitLists does not check for null, so a null SpellChecker throws there. The catch
            // then leaves both lists empty, or leaves only the available names if reading the
            // installed names fails.
            try
            {
                this.InitLists(thesMgnrProxy);
            }
            catch { }
        }

        public List<string> SelectedWords
        { get; private set; }

        protected override void ApplyDialogState(System.Collections.Generic.Dictionary<string, object> data)
        {
            try
            {
                this.DialogResult = (bool)data["dialogResult"];

                if(this.DialogResult)
                {
                    // Except drops installed and repeated names, so each new list name appears
                    // once. On cancel, SelectedWords keeps the empty list from the constructor or
                    // an earlier result.
                    var sel = ((object[])data["selected"])
                        .Cast<string>().Except(InstalledThesauruses);
                    this.SelectedWords = sel.ToList();
                }
            }
            catch { }
        }

        protected override void InvokeClientDialog()
        {
            var dlgData = new
            {
                newThesauruses = this.NewThesauruses.ToArray(),
                installedThesauruses = this.InstalledThesauruses.ToArray()
            };

            InvokeClientDialog(dlgData);
        }

        private void InitLists(SpellChecker thesMgnrProxy)
        {
            this.NewThesauruses.AddRange(thesMgnrProxy.AvailableSynonymLists);
            this.InstalledThesauruses.AddRange(
                thesMgnrProxy.SynonymLists.Select(
                    list => list.Name)
            );
        }

        private readonly List<string> NewThesauruses;
        private readonly List<string> InstalledThesauruses;
    }
}
