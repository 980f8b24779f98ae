/*
 * Offers the client a choice of spell-check dictionaries to load. The constructor fills the
 * available and installed name lists from the SpellChecker, and InvokeClientDialog sends both. On
 * a confirmed reply, ApplyDialogState keeps only the chosen names that are not already installed,
 * and SelectedDictionaries returns them as a new array.
 */
using System.Collections.Generic;
using System.Linq;
using App.Overlays;
using App.Proofing;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process.Client.Dialogs;
using NorvoZo.Web.Server.Process.ProxyClasses.TXSpell;

namespace ClientDialogs
{
    internal class LoadDictionaryDialog2 : ClientDialog
    {
        public LoadDictionaryDialog2(EditorBridge sender, SpellChecker dictMgnrProxy)
            : base(sender, HTMLDialogType.LoadDictionaryDialog)
        {
            this.selected = new List<string>();
            this.NewDictionaries = new List<string>();
            this.InstalledDictionaries = new List<string>();
            this.dictMgnrProxy = dictMgnrProxy;

            // Exceptions from the SpellChecker are swallowed here, so the dialog may open with
            // empty or partly filled lists. A null SpellChecker leaves both lists empty.
            try
            {
                this.InitLists();
            }
            catch { }
        }

        /// <summary>
        /// Returns all the selected and new dictionaries.
        /// </summary>
        public string[] SelectedDictionaries
        {
            get { return this.selected.ToArray(); }
        }

        protected override void ApplyDialogState(System.Collections.Generic.Dictionary<string, object> data)
        {
            try
            {
                this.DialogResult = (bool)data["dialogResult"];

                // On cancel, selected stays as it was: empty unless an earlier confirmed reply
                // filled it.
                if(this.DialogResult)
                {
                    // Except removes installed names and also duplicates. For example, a reply of
                    // "en", "de", "de" with "en" installed leaves only "de".
                    var sel = ((object[])data["selected"]).Cast<string>().Except(this.InstalledDictionaries);
                    this.selected = sel.ToList();
                }
            }
            catch { }
        }

        protected override void InvokeClientDialog()
        {
            var dlgData = new
            {
                newDictionaries = this.NewDictionaries.ToArray(),
                installedDictionaries = this.InstalledDictionaries.ToArray()
            };

            InvokeClientDialog(dlgData);
        }

        private void InitLists()
        {
            if (this.dictMgnrProxy == null)
                return;

            // all dictionaries
            this.NewDictionaries.AddRange(this.dictMgnrProxy.AvailableDictionaries);

            // already installed dictionaries
            this.InstalledDictionaries.AddRange(
                this.dictMgnrProxy.Dictionaries.Select(dict => dict.Name));
        }

        /// <summary>
        /// selected is replaced on each confirmed reply. The other lists are filled only by
        /// InitLists during construction.
        /// </summary>
        private List<string> selected;
        readonly List<string> NewDictionaries;
        readonly List<string> InstalledDictionaries;
        readonly SpellChecker dictMgnrProxy;
    }
}
