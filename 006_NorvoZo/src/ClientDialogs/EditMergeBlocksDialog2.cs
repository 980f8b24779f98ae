/*
 * Sends the current merge blocks to the client as snapshots. From the reply it rebuilds which
 * blocks were deleted or renamed, and it collects updated filter and sort settings keyed by block
 * hash. MergeBlocks is fixed at construction. DeletedBlocks, RenamedBlocks and FilterSortByHash
 * are the outputs that callers read after ApplyDialogState, and ToSnapshot and FromSnapshot carry
 * each block across in dictionary form.
 */
using System.Collections.Generic;
using System.Linq;
using App.Overlays;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process.Client.Dialogs;

namespace ClientDialogs
{
    internal class EditMergeBlocksDialog2 : ClientDialog
    {
        public EditMergeBlocksDialog2(List<MergeBlock2> blocks,
            EditorBridge sender) :
            base(sender, HTMLDialogType.EditMergeBlocksDialog)
        {
            MergeBlocks = blocks.ToArray();
            // DeletedBlocks starts as an empty array, while RenamedBlocks stays null until a reply
            // supplies renamedBlocks.
            DeletedBlocks = new MergeBlock2[0];
            FilterSortByHash = new Dictionary<int, FilterAndSortInfo>();
        }

        // all current merge blocks.
        public MergeBlock2[] MergeBlocks { get; private set; }
        // deleted merge blocks.
        public MergeBlock2[] DeletedBlocks { get; private set; }
        public MergeBlock2[] RenamedBlocks { get; private set; }
        // updates sort and filter infos.
        public Dictionary<int, FilterAndSortInfo> FilterSortByHash { get; private set; }

        protected override void ApplyDialogState(Dictionary<string, object> data)
        {
            try
            {
                // All steps run in order inside one try. If an entry is missing or has the wrong
                // type, the later steps are skipped: outputs set before the failure remain, and
                // DialogResult keeps its previous value.
                var deleted = ((object[])data["deletedBlocks"]).Cast<Dictionary<string, object>>();
                var deletedProxies = from dict in deleted
                                     select MergeBlock2.FromSnapshot(dict);
                DeletedBlocks = deletedProxies.ToArray();

                var renamed = ((object[])data["renamedBlocks"]).Cast<Dictionary<string, object>>();
                var renamedProxies = from d in renamed
                                     select MergeBlock2.FromSnapshot(d);
                RenamedBlocks = renamedProxies.ToArray();

                // The filter and sort section is optional. If it is present but not a dictionary,
                // the as cast yields null and the loop throws, which ends the method before
                // DialogResult is set.
                if (data.ContainsKey("updatedFilterAndSortInfo"))
                {
                    var updatedInfos = data["updatedFilterAndSortInfo"]
                                            as Dictionary<string, object>;

                    foreach (var blockInfo in updatedInfos)
                    {
                        var hash = blockInfo.Key;
                        var filterSortProps = (Dictionary<string, object>)blockInfo.Value;

                        int blockHash;
                        // Keys arrive as strings. "1042" parses to 1042 and is stored, while "abc"
                        // is only logged and skipped.
                        if (int.TryParse(hash, out blockHash))
                        {
                            // Add throws on a hash already in the dictionary, including one kept
                            // from an earlier reply. That aborts the method through the catch.
                            FilterSortByHash.Add(blockHash, new FilterAndSortInfo(filterSortProps));
                        }
                        else
                        {
                            System.Console.WriteLine(
                                "Client.Dialogs.EditMergeBlockDialog.ApplyDialogState(): " +
                                string.Format("Hashcode '{0}' is not an integer.", hash)
                            );
                        }
                    }
                }

                // DialogResult is read last, so it changes only when every earlier step succeeded.
                this.DialogResult = (bool)data["dialogResult"];
                
            }
            catch { }
        }

        protected override void InvokeClientDialog()
        {
            var dlgData = new
            {
                blocks = this.MergeBlocks.Select(block => block.ToSnapshot()).ToArray()
            };

            InvokeClientDialog(dlgData);
        }
    }
}
