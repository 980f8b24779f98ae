using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NorvoZo;
using NorvoZo.DocumentServer.Fields;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server;
using DialogViewers;
using ᜅ;

namespace App.Overlays
{
    /// <summary>
    /// The names other parts of the worker use for the bridge's text view generator, its viewers
    /// and its dialog and message methods.
    /// </summary>
    internal partial class EditorBridge
    {
        internal TextViewGenerator TextView => this.textViewGenerator;
        internal TextViewGenerator TextViewGenerator => this.textViewGenerator;
        internal TextViewGenerator obteZo => this.textViewGenerator;
        internal TextViewGenerator textPart => this.textViewGenerator;
        internal TextViewGenerator ActiveObteZo => this.textViewGenerator;
        internal TextViewGenerator VisualisationProvider => this.textViewGenerator;
        internal TextViewGenerator ServerObteZoInstance => this.textViewGenerator;
        internal TextViewGenerator All => this.textViewGenerator;

        /// <summary>
        /// The text view generator; a new one gets its views, viewers and event handlers, and the
        /// adapter that client calls go through.
        /// </summary>
        internal TextViewGenerator CurrentObteZo
        {
            get { return this.textViewGenerator; }
            set
            {
                this.textViewGenerator = value;
                this.InitializeViews();
                this.textViewAdapter = new NorvoZo.Web.Server.Process.Adapters.TextViewGeneratorAdapter(this);
                this.textViewAdapter.IsSpellCheckingEnabledChanged += this.HandleKeepFlagChanged;
            }
        }

        internal ImageViewer StatusBarHandler => this.navigationPanel;
        internal ImageViewer HorizontalRulerHandler => this.horRulerViewer;

        internal CultureInfo UserCulture => this.currentUICulture ?? CultureInfo.CurrentUICulture;

        internal void ShowDialog(TXDialogType dialogType, int mode) => this.ShowTXDialog(dialogType, mode);
        internal void RaiseDialog(TXDialogType dialogType, int mode) => this.ShowTXDialog(dialogType, mode);
        internal void displayDialog(TXDialogType dialogType, int mode) => this.ShowTXDialog(dialogType, mode);

        internal void ShowHtmlDialog(HTMLDialogType dialogType) => this.ShowHTMLDialog(dialogType);
        internal void openHTMLDialog(HTMLDialogType dialogType) => this.ShowHTMLDialog(dialogType);
        internal void ᜀ(HTMLDialogType dialogType) => this.ShowHTMLDialog(dialogType);
        internal void ᜀ(NorvoZo.Web.FileType fileType) => this.ShowOpenFileDialog(fileType);
        internal void ᜥ() => this.ShowFieldPropertiesDialog();

        internal void ShowMessage(string caption, string message) => this.ShowMessageBox(caption, message);
        internal void InfoMessageBoxClient(string caption, string message) => this.ShowMessageBox(caption, message);
        internal void MessageBox(string caption, string message) => this.ShowMessageBox(caption, message);
        internal void ShowInformationMessage(string caption, string message) => this.ShowMessageBox(caption, message);

        /// <summary>The overlays that belong to the old document are closed before a load or reset.</summary>
        internal void PrepareLoading() => this.CloseInputControls();

        /// <summary>The merge fields of the document that are in no merge block.</summary>
        private IEnumerable<MergeField> CreateMergeFields(List<ContextItem> blocks)
        {
            return this.textViewGenerator.ApplicationFields.OfType<ApplicationField>()
                .Where(f => f.TypeName == "MERGEFIELD" && !blocks.Any(b => b.Contains(f.Start)))
                .Select(f => new MergeField(f));
        }

        /// <summary>Removes the merge blocks of the document with their text.</summary>
        private void RemoveMergeBlocksFromDocument()
        {
            foreach (var block in this.CollectMergeBlocks())
                this.textViewGenerator.SubTextParts.Remove(block.SubText, false, false);
        }
    }
}
