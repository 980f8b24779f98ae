/*
 * Answers a request to open a client-side dialog by collecting the strings that dialog needs and
 * sending them through the command sender, together with the text returned for the dialog's markup
 * key. OpenDialog picks one builder per dialog type. Each builder takes keys by prefix from one of
 * three sources: the shared mail-merge strings, this instance's culture-merged process resources,
 * or the ResourceExtensions lookups. Most builders then append the OK and Cancel captions and pass
 * the collection to SendStringResourcesCommand. That method turns plain key/value lists into
 * dictionaries, wraps the result in a DialogPayload with the markup text from GetDllResourceName,
 * and sends it. A few dialogs get structured payloads instead: date-format previews, spell-check
 * option labels, or the open-file configuration with file-type groups and toolbar icons.
 */
namespace ClientDialogs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using App.Overlays;

    /// <summary>
    /// Each instance caches its culture-merged strings on first use, so one sender keeps the UI
    /// culture of the thread that first needed them. The mail-merge and spell string sources are
    /// static and shared by every instance.
    /// </summary>
    internal class DialogResourceSender
    {
        /// <summary>
        /// The sender stored here is used in one place only, SendStringResourcesCommand. Every
        /// builder reached from OpenDialog ends there, while GetWaitDialogResources returns its
        /// payload to the caller instead of sending it.
        /// </summary>
        public DialogResourceSender(NorvoZo.Web.Server.Process.CommandSender commandSender)
        {
            this.commandSender = commandSender;
        }

        /// <summary>
        /// Image kind passed with each of the four toolbar icon names in the open-file dialog, so
        /// all four are rendered with the same kind.
        /// </summary>
        private const NorvoZo.ImageProvider.ImageKind ToolbarIconKind = (NorvoZo.ImageProvider.ImageKind)16;

        /// <summary>
        /// Shared by all instances. Prefix filters over its Strings feed the merge field, IF,
        /// NEXTIF, INCLUDETEXT, date, merge block and filter/sort dialogs.
        /// </summary>
        private static readonly MailMergeResources mergeResources = new MailMergeResources();
        /// <summary>
        /// Also shared. Its Strings are the base of the spell-check payload, and the dialog title
        /// is written into them before sending.
        /// </summary>
        private static readonly SpellResources spellResources = new SpellResources();

        private readonly NorvoZo.Web.Server.Process.CommandSender commandSender;
        /// <summary>
        /// Null until LocalizedResources is first read. After that it holds the merged culture
        /// strings for the life of this instance and is never rebuilt.
        /// </summary>
        private Dictionary<string, string> localizedResources;

        /// <summary>
        /// Lazily built map of every string entry in the process resources for the current UI
        /// culture and its parents. Builders filter it by key prefix and never modify it, since
        /// they copy matches into their own lists.
        /// </summary>
        private Dictionary<string, string> LocalizedResources
        {
            get
            {
                if (this.localizedResources == null)
                {
                    // Culture is read once, on first access, and cached per instance. Later
                    // changes to CurrentUICulture on this thread are not picked up by the same
                    // sender. The resource sets of the culture and each of its parent cultures are
                    // combined, so keys missing from a specific culture come from a broader one.
                    var typeEnum = Enumerable.Empty<System.Collections.DictionaryEntry>();
                    // Walks the parent chain, e.g. de-DE, then de, then the invariant culture. The
                    // invariant culture's Parent is itself, so the empty-name check below is the
                    // only way out of the loop.
                    for (var culture = System.Globalization.CultureInfo.CurrentUICulture; ; culture = culture.Parent)
                    {
                        // With createIfNotExists the set is loaded from the assembly on demand.
                        // With tryParents true, a culture without its own set yields a fallback
                        // set, so the same entries can appear several times in typeEnum; the
                        // grouping below collapses those repeats.
                        var set = NorvoZo.Web.Server.Process.Properties.Resources.ResourceManager.GetResourceSet(culture, true, true);
                        if (set != null)
                        {
                            typeEnum = typeEnum.Concat(set.Cast<System.Collections.DictionaryEntry>());
                        }
                        if (string.IsNullOrEmpty(culture.Name))
                        {
                            break;
                        }
                    }
                    // Only string entries are kept, so images or other objects in the same
                    // resource file never reach the client. A key present in several sets takes
                    // the value from the most specific culture, which comes first.
                    this.localizedResources = typeEnum.Where(r => r.Value is string).GroupBy(r => (string)r.Key).ToDictionary(g => g.Key, g => (string)g.First().Value);
                }
                return this.localizedResources;
            }
        }

        /// <summary>
        /// Dispatches by dialog type to one builder. Types with no case here, such as WaitDialog,
        /// reach the default branch.
        /// </summary>
        public void OpenDialog(NorvoZo.Web.Server.HTMLDialogType dialogType)
        {
            switch (dialogType)
            {
                case NorvoZo.Web.Server.HTMLDialogType.MergeFieldDialog:
                    this.SendMergeFieldDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.IfFieldDialog:
                    this.SendIfFieldDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.IncludeTextFieldDialog:
                    this.SendIncludeTextFieldDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.DateFieldDialog:
                    this.SendDateFieldStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.NextIfFieldDialog:
                    this.SendNextIfFieldDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.MaxPreviewRowsDialog:
                    this.SendMaximumPreviewRowsDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.InsertMergeBlockDialog:
                    this.SendInsertMergeBlockDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.EditDataRelationsDialog:
                    this.SendEditDataRelationsCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.CreateDataRelationDialog:
                    this.SendCreateDataRelationCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.EditMergeBlocksDialog:
                    this.SendEditMergeBlocksCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.HyperlinkDialog:
                    this.SendHyperlinkDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.OptionsDialog:
                    this.SendOptionsDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.ChartDataRelDialog:
                    this.SendChartDataRelationDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.SaveDocumentAsDialog:
                    this.SendSaveDocumentAsDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.ClientPasteDialog:
                    this.SendClientPasteDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.SpellCheckDialog:
                    this.SendSpellCheckStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.OpenFileDialog:
                    this.SendOpenFileDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.LoadDictionaryDialog:
                    this.SendLoadDictionaryDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.SetChartDataRelationDialog:
                    this.SendSetChartDataRelationDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.FontDialog:
                    this.SendFontDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.ThesaurusDialog:
                    this.SendThesaurusDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.LoadThesaurusDialog:
                    this.SendLoadThesaurusDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.PermissionsAddUserDialog:
                    this.SendPermissionsAddUserDialogStringResourcesCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.ManageConditionalInstructionsDialog:
                    this.SendManageConditionalInstructionsDialogCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.ConditionalInstructionDialog:
                    this.SendConditionalInstructionDialogCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.AdvancedInstructionSettingsDialog:
                    this.SendAdvancedInstructionSettingsDialogCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.InsertBookmarkDialog:
                    this.SendInsertBookmarkDialogCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.DeleteBookmarksDialog:
                    this.SendDeleteBookmarksDialogCommand();
                    break;
                case NorvoZo.Web.Server.HTMLDialogType.MergeBlockFilterAndSortDialog:
                    this.SendMergeBlockFilterAndSortDialogCommand();
                    break;
                default:
                    // A null resource object is passed through unchanged, so the client still
                    // receives the markup text for the dialog but no strings.
                    this.SendStringResourcesCommand(null, dialogType);
                    break;
            }
        }

        #region command senders

        /// <summary>
        /// Pattern shared by most builders below: filter by key prefix into a List, append BTN_OK
        /// and BTN_CANCEL, then send. The list becomes a dictionary later, and that conversion
        /// throws on a repeated key; the prefixes used never match the two button keys, so
        /// appending them does not collide.
        /// </summary>
        private void SendMergeFieldDialogStringResourcesCommand()
        {
            var resources = mergeResources.Strings.Where(resource => resource.Key.StartsWith("MERGEFIELD_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.MergeFieldDialog);
        }

        private void SendIfFieldDialogStringResourcesCommand()
        {
            var resources = mergeResources.Strings.Where(resource => resource.Key.StartsWith("IF_FIELD_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.IfFieldDialog);
        }

        private void SendIncludeTextFieldDialogStringResourcesCommand()
        {
            var resources = mergeResources.Strings.Where(resource => resource.Key.StartsWith("INCLUDETEXT_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.IncludeTextFieldDialog);
        }

        private void SendNextIfFieldDialogStringResourcesCommand()
        {
            // Both prefixes are needed because NEXTIF keys do not start with IF_FIELD_; e.g.
            // NEXTIF_FIELD_X fails the second test. The NEXTIF dialog also reuses the IF dialog's
            // markup key, see GetDllResourceName.
            var resources = mergeResources.Strings.Where(resource => resource.Key.StartsWith("NEXTIF_FIELD_") || resource.Key.StartsWith("IF_FIELD_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.NextIfFieldDialog);
        }

        private void SendDateFieldStringResourcesCommand()
        {
            // Fallback formats, used only when the merge resources have no
            // DATEFIELD_DATETIMEFORMATS entry.
            var dateTimeFormats = new[] { "dd.MM.yyyy", "dddd, d. MMMM yyyy", "d. MMMM yyyy", "dd.MM.yy", "yyyy-MM-dd", "yy-MM-dd", "dd. MMM. yyyy", "dd/MM/yy", "MMMM yy", "MMM-yy", "dd.MM.yyyy HH:mm", "dd.MM.yyyy HH:mm:ss", "h:mm tt", "h:mm:ss tt", "HH:mm", "HH:mm:ss" };
            string[] predefinedDateFormats = dateTimeFormats;
            // One instant and one culture are captured up front, so every preview shows the same
            // moment. Previews use CurrentCulture, while the captions come from UI-culture
            // resources.
            var now = DateTime.Now;
            var culture = System.Globalization.CultureInfo.CurrentCulture;

            var resources = mergeResources.Strings.Where(res => res.Key.StartsWith("DATEFIELD_")).ToList();
            this.AddOkAndCancelStringResources(resources);

            // FirstOrDefault on KeyValuePair returns a default pair with a null Key when nothing
            // matches, which is what the check below tests. The entry itself stays in resources
            // and is sent along with the other strings.
            var dateTimeFormatStrings = resources.FirstOrDefault(res => res.Key == "DATEFIELD_DATETIMEFORMATS");
            if (dateTimeFormatStrings.Key != null)
            {
                // Lines must be separated by Environment.NewLine; each line is trimmed and blank
                // ones are dropped. E.g. "dd.MM.yyyy\r\n  HH:mm \r\n\r\n" on Windows gives
                // ["dd.MM.yyyy", "HH:mm"]. An entry holding only blank lines gives an empty array
                // and so no previews.
                predefinedDateFormats = dateTimeFormatStrings.Value.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Trim()).Where(f => f.Length > 0).ToArray();
            }

            // Values are widened to object so the preview sequence can sit beside the strings. A
            // Dictionary passes through SendStringResourcesCommand without conversion.
            var resourceDictionary = resources.ToDictionary(s => s.Key, s => (object)s.Value);
            // Select is deferred, so the previews are produced when the payload is enumerated,
            // still from the captured now and culture. Each item pairs a format with its
            // rendering, e.g. "HH:mm" at 14:05 gives ("HH:mm", "14:05").
            resourceDictionary["dateTimeFormats"] = predefinedDateFormats.Select(f =>
            {
                // Text kept when formatting throws: the invalid-format message, upper-cased and
                // put in brackets.
                string date = "[" + NorvoZo.Web.Server.Process.Properties.Resources.INVALID_DATE_FORMAT_STRING.ToUpper() + "]";
                try
                {
                    // DateTime.ToString throws FormatException for a malformed pattern. The catch
                    // swallows it, so one bad format never stops the other previews.
                    date = now.ToString(f, culture);
                }
                catch
                {
                    // invalid format
                }
                return new FormatPreview<string, string>(f, date);
            });

            this.SendStringResourcesCommand(resourceDictionary, NorvoZo.Web.Server.HTMLDialogType.DateFieldDialog);
        }

        /// <summary>
        /// Appends the two button captions. On a List this always appends. On a Dictionary, Add
        /// throws ArgumentException if either key is already present, so no caller sets BTN_OK or
        /// BTN_CANCEL before this call.
        /// </summary>
        private void AddOkAndCancelStringResources(ICollection<KeyValuePair<string, string>> resources)
        {
            resources.Add(new KeyValuePair<string, string>("BTN_OK", NorvoZo.Web.Server.Process.Properties.Resources.BTN_OK));
            resources.Add(new KeyValuePair<string, string>("BTN_CANCEL", NorvoZo.Web.Server.Process.Properties.Resources.BTN_CANCEL));
        }

        private void SendMaximumPreviewRowsDialogStringResourcesCommand()
        {
            var resources = this.LocalizedResources.Where(s => s.Key.StartsWith("MAXPREVROWS_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.MaxPreviewRowsDialog);
        }

        /// <summary>
        /// Builds a payload like the builders do, but returns it instead of sending it. It has no
        /// OK/Cancel captions, keeps plain string values, and uses the WaitDialog markup key, a
        /// type OpenDialog has no case for.
        /// </summary>
        internal object GetWaitDialogResources()
        {
            var resources = this.LocalizedResources.Where(s => s.Key.StartsWith("WAIT_DLG_"))
                .ToDictionary(s => s.Key, s => s.Value);

            return new DialogPayload<System.Collections.Generic.Dictionary<string, string>, string>(resources, GetDllResourceName(NorvoZo.Web.Server.HTMLDialogType.WaitDialog));
        }

        private void SendInsertMergeBlockDialogStringResourcesCommand()
        {
            var resources = mergeResources.Strings.Where(res => res.Key.StartsWith("INS_MERGE_BLOCK_DLG_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.InsertMergeBlockDialog);
        }

        private void SendEditDataRelationsCommand()
        {
            var resources = this.LocalizedResources.Where(res => res.Key.StartsWith("EDIT_DATA_RELS_DIALOG_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.EditDataRelationsDialog);
        }

        private void SendCreateDataRelationCommand()
        {
            var resources = this.LocalizedResources.Where(res => res.Key.StartsWith("CREATE_DATA_REL_DIALOG_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.CreateDataRelationDialog);
        }

        private void SendEditMergeBlocksCommand()
        {
            var resources = mergeResources.Strings.Where(res => res.Key.StartsWith("EDIT_MERGE_BLOCK_DLG_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.EditMergeBlocksDialog);
        }

        private void SendHyperlinkDialogStringResourcesCommand()
        {
            var resources = this.LocalizedResources.Where(s => s.Key.StartsWith("HYPLNK_DIALOG_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.HyperlinkDialog);
        }

        private void SendOptionsDialogStringResourcesCommand()
        {
            var resources = this.LocalizedResources.Where(s => s.Key.StartsWith("OPTIONS_DIALOG_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            // Values are widened to object so the nested spell-check option object can share the
            // dictionary with the string captions.
            var resourceDictionary = resources.ToDictionary(r => r.Key, r => (object)r.Value);

            resourceDictionary["TXSpell"] = this.GetTxSpellStringResourcesFromNorvoZoResources();

            this.SendStringResourcesCommand(resourceDictionary, NorvoZo.Web.Server.HTMLDialogType.OptionsDialog);
        }

        /// <summary>
        /// Reads eleven labels from SpellCheckDialog2 into one option object. If a type initializer
        /// involved in these calls fails, TypeInitializationException is caught and null is
        /// returned, so the options dialog gets a null TXSpell entry. The runtime rethrows that
        /// exception on each later access to the failed type, so the result stays null on later
        /// calls too. Other exceptions propagate to OpenDialog's caller.
        /// </summary>
        private object GetTxSpellStringResourcesFromNorvoZoResources()
        {
            object TXSpell = null;

            try
            {
                TXSpell = new SpellCheckOptions<string, string, string, string, string, string, string, string, string, string, string>(
                   SpellCheckDialog2.GetResourceText("LBL_IGNORE_UPPERCASE"),
                   SpellCheckDialog2.GetResourceText("ITM_UPPERCASE_ALL"),
                   SpellCheckDialog2.GetResourceText("ITM_UPPERCASE_ONLY_CORRECT"),
                   SpellCheckDialog2.GetResourceText("LBL_IGNORE_WORD_WITH_NUMBERS"),
                   SpellCheckDialog2.GetResourceText("LBL_IGNORE_INTERNET_ADDRESSES"),
                   SpellCheckDialog2.GetResourceText("LBL_IGNORE_EMAIL_ADDRESSES"),
                   SpellCheckDialog2.GetResourceText("LBL_FLAG_REPEATED_WORDS"),
                   SpellCheckDialog2.GetResourceText("LBL_IGNORE_CASE"),
                   SpellCheckDialog2.GetResourceText("ITM_CASE_ALL"),
                   SpellCheckDialog2.GetResourceText("ITM_CASE_WORD_BEGIN_ALWAYS"),
                   SpellCheckDialog2.GetResourceText("ITM_CASE_WORD_BEGIN_IS_UPPER")
                    );
            }
            catch (TypeInitializationException)
            {
            }

            return TXSpell;
        }

        /// <summary>
        /// Sent without OK and Cancel captions, like the client-paste dialog below.
        /// </summary>
        private void SendChartDataRelationDialogStringResourcesCommand()
        {
            var resources = this.LocalizedResources.Where(s => s.Key.StartsWith("CHART_DATA_REL_DLG_")).ToList();
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.ChartDataRelDialog);
        }

        private void SendSaveDocumentAsDialogStringResourcesCommand()
        {
            var resources = this.LocalizedResources.Where(s => s.Key.StartsWith("SAVEDOCAS_DIALOG_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.SaveDocumentAsDialog);
        }

        private void SendClientPasteDialogStringResourcesCommand()
        {
            var resources = this.LocalizedResources.Where(s => s.Key.StartsWith("CLIENTPASTE_DIALOG_")).ToList();
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.ClientPasteDialog);
        }

        private void SendSpellCheckStringResourcesCommand()
        {
            // The title is written with the indexer, so it replaces any entry with that key in the
            // Strings object. No OK/Cancel captions are added for this dialog.
            var resourceDictionary = spellResources.Strings;
            resourceDictionary["SPELLCHECK_DIALOG_TITLE"] = NorvoZo.Web.Server.Process.Properties.Resources.SPELLCHECK_DIALOG_TITLE;
            this.SendStringResourcesCommand(resourceDictionary, NorvoZo.Web.Server.HTMLDialogType.SpellCheckDialog);
        }

        private void SendOpenFileDialogStringResourcesCommand()
        {
            // Toolbar icon names are turned into data URLs, all with ToolbarIconKind and a null
            // third argument.
            string txFileDataURL = NorvoZo.Web.Server.Process.Extensions.ToImageDataURL("TXITEM_Open", ToolbarIconKind, null);
            string exampleDataURL = NorvoZo.Web.Server.Process.Extensions.ToImageDataURL("TXITEM_PrintLayout", ToolbarIconKind, null);
            string dbDataURL = NorvoZo.Web.Server.Process.Extensions.ToImageDataURL("TXITEM_DataSource", ToolbarIconKind, null);
            string imgDataURL = NorvoZo.Web.Server.Process.Extensions.ToImageDataURL("TXITEM_InsertImage", ToolbarIconKind, null);

            // Typed payload rather than key/value pairs. It holds the button and label captions,
            // then three file-type groups (documents, images, data sources), each a list of
            // caption and number pairs, then the four icon URLs. Numbers are carried unchanged
            // beside each caption and only need to be distinct within a group. For example, 4 and
            // 8 appear in both the document and image groups as separate entries.
            OpenFileDialogConfig<string, string, string, string, string, string, string, FileTypeGroup<string, OpenFileDialogStringResource[], OpenFileDialogStringResource[], OpenFileDialogStringResource[]>, ToolbarIcons<string, string, string, string>> fileDialogStringResourcesModel =
                new OpenFileDialogConfig<string, string, string, string, string, string, string, FileTypeGroup<string, OpenFileDialogStringResource[], OpenFileDialogStringResource[], OpenFileDialogStringResource[]>, ToolbarIcons<string, string, string, string>>(NorvoZo.Web.Server.Process.Properties.Resources.BTN_CANCEL,
                    NorvoZo.Web.Server.Process.Properties.Resources.BTN_OPEN,
                    NorvoZo.Web.Server.Process.Properties.Resources.OPEN_FILE_DIALOG_LBL_FILENAME,
                    NorvoZo.Web.Server.Process.Properties.Resources.OPEN_FILE_DIALOG_LBL_FILETYPE,
                    NorvoZo.Web.Server.Process.Properties.Resources.OPEN_FILE_DIALOG_TITLE,
                    NorvoZo.Web.Server.Process.Properties.Resources.OPEN_FILE_DIALOG_ALT_TXT_FILE_NAME,
                    NorvoZo.Web.Server.Process.Properties.Resources.OPEN_FILE_DIALOG_ALT_TXT_DIR_NAME,
                    new FileTypeGroup<string, OpenFileDialogStringResource[], OpenFileDialogStringResource[], OpenFileDialogStringResource[]>(
                        NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_ALL,
                        new OpenFileDialogStringResource[] {
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_DOCUMENT_TX, 32),
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_DOCUMENT_DOCX, 1024),
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_DOCUMENT_XLSX, 4096),
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_DOCUMENT_HTML, 4),
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_DOCUMENT_DOC, 64),
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_DOCUMENT_RTF, 8),
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_DOCUMENT_PDF, 512),
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_DOCUMENT_TXT, 16),
                        },
                        new OpenFileDialogStringResource[] {
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_IMAGE_BMP, 1),
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_IMAGE_PNG, 2),
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_IMAGE_GIF, 3),
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_IMAGE_JPG, 4),
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_IMAGE_WMF, 5),
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_IMAGE_EMF, 6),
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_IMAGE_TIF, 7),
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_IMAGE_SVG, 8),
                        },
                        new OpenFileDialogStringResource[] {
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_DATABASE_XML, 1),
                            new OpenFileDialogStringResource(NorvoZo.Web.Server.Process.Properties.Resources.FILE_TYPE_DATABASE_JSON, 2),
                        }), new ToolbarIcons<string, string, string, string>(txFileDataURL, exampleDataURL, dbDataURL, imgDataURL));

            // Not a List, so SendStringResourcesCommand wraps this object as it is.
            SendStringResourcesCommand(fileDialogStringResourcesModel, NorvoZo.Web.Server.HTMLDialogType.OpenFileDialog);
        }

        private void SendLoadDictionaryDialogStringResourcesCommand()
        {
            var resources = this.LocalizedResources.Where(s => s.Key.StartsWith("LOAD_DICT_DIALOG_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.LoadDictionaryDialog);
        }

        private void SendLoadThesaurusDialogStringResourcesCommand()
        {
            var resources = this.LocalizedResources.Where(s => s.Key.StartsWith("LOAD_THESAURUS_DIALOG_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.LoadThesaurusDialog);
        }

        private void SendPermissionsAddUserDialogStringResourcesCommand()
        {
            var resources = this.LocalizedResources.Where(s => s.Key.StartsWith("PERMISSIONSADDUSER_DLG_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.PermissionsAddUserDialog);
        }

        private void SendSetChartDataRelationDialogStringResourcesCommand()
        {
            var resources = this.LocalizedResources.Where(s => s.Key.StartsWith("SET_CHART_DATA_REL_DLG_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.SetChartDataRelationDialog);
        }

        private void SendFontDialogStringResourcesCommand()
        {
            var resources = this.LocalizedResources.Where(s => s.Key.StartsWith("FONT_DLG_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.FontDialog);
        }

        private void SendThesaurusDialogStringResourcesCommand()
        {
            var resources = this.LocalizedResources.Where(s => s.Key.StartsWith("THESAURUS_DLG_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.ThesaurusDialog);
        }

        private void SendManageConditionalInstructionsDialogCommand()
        {
            // The returned collection is filled in place by AddOkAndCancelStringResources. It is
            // converted before sending only if it is a List of pairs.
            var resourceDictionary = NorvoZo.Web.Server.Process.ResourceExtensions.GetTXStringsStartingWith("ID_MANAGECONDITIONALINSTRUCTIONS");
            this.AddOkAndCancelStringResources(resourceDictionary);
            this.SendStringResourcesCommand(resourceDictionary, NorvoZo.Web.Server.HTMLDialogType.ManageConditionalInstructionsDialog);
        }

        private void SendConditionalInstructionDialogCommand()
        {
            // Two prefixed sets are merged into one dictionary. The prefixes differ from their
            // first letter, so no key can come from both sets.
            var resourceDictionary = new[]
            {
                NorvoZo.Web.Server.Process.ResourceExtensions.GetTXStringsStartingWith("ID_CONDITIONALINSTRUCTION"),
                NorvoZo.Web.Server.Process.ResourceExtensions.GetTXStringsStartingWith("ERR_CONDITIONALINSTRUCTION")
            }.SelectMany(d => d).ToDictionary(kv => kv.Key, kv => kv.Value);

            // Indexer assignment adds or overwrites, unlike the Add in
            // AddOkAndCancelStringResources. That is why these keys can be set before the buttons
            // are appended.
            resourceDictionary["USR_INP_FORM_FIELD_ITEMS_TITLE"] = NorvoZo.Web.Server.Process.Properties.Resources.USR_INP_FORM_FIELD_ITEMS_TITLE;
            resourceDictionary["USR_INP_FORM_FIELD_ITEMS_LABEL"] = NorvoZo.Web.Server.Process.Properties.Resources.USR_INP_FORM_FIELD_ITEMS_LABEL;

            this.AddOkAndCancelStringResources(resourceDictionary);
            this.SendStringResourcesCommand(resourceDictionary, NorvoZo.Web.Server.HTMLDialogType.ConditionalInstructionDialog);
        }

        private void SendAdvancedInstructionSettingsDialogCommand()
        {
            var resourceDictionary = NorvoZo.Web.Server.Process.ResourceExtensions.GetTXStringsStartingWith("ID_INSTRUCTION_ADVANCED_SETTINGS");
            // Tooltip keys fall outside the ID_INSTRUCTION_ADVANCED_SETTINGS prefix, so each one
            // is looked up by name and stored under that same name.
            resourceDictionary["TOOLTIPTITLE_IS_INITIAL_INSTRUCTION"] = NorvoZo.Web.Server.Process.ResourceExtensions.ToLocalizedTXString("TOOLTIPTITLE_IS_INITIAL_INSTRUCTION");
            resourceDictionary["TOOLTIP_IS_INITIAL_INSTRUCTION"] = NorvoZo.Web.Server.Process.ResourceExtensions.ToLocalizedTXString("TOOLTIP_IS_INITIAL_INSTRUCTION");
            resourceDictionary["TOOLTIPTITLE_IS_FORM_FIELD_CHANGE_INSTRUCTION"] = NorvoZo.Web.Server.Process.ResourceExtensions.ToLocalizedTXString("TOOLTIPTITLE_IS_FORM_FIELD_CHANGE_INSTRUCTION");
            resourceDictionary["TOOLTIP_IS_FORM_FIELD_CHANGE_INSTRUCTION"] = NorvoZo.Web.Server.Process.ResourceExtensions.ToLocalizedTXString("TOOLTIP_IS_FORM_FIELD_CHANGE_INSTRUCTION");
            resourceDictionary["TOOLTIPTITLE_IS_ELSE_INSTRUCTION"] = NorvoZo.Web.Server.Process.ResourceExtensions.ToLocalizedTXString("TOOLTIPTITLE_IS_ELSE_INSTRUCTION");
            resourceDictionary["TOOLTIP_IS_ELSE_INSTRUCTION"] = NorvoZo.Web.Server.Process.ResourceExtensions.ToLocalizedTXString("TOOLTIP_IS_ELSE_INSTRUCTION");
            resourceDictionary["TOOLTIPTITLE_IS_ELSE_INSTRUCTION_ITEMS"] = NorvoZo.Web.Server.Process.ResourceExtensions.ToLocalizedTXString("TOOLTIPTITLE_IS_ELSE_INSTRUCTION_ITEMS");
            resourceDictionary["TOOLTIP_IS_ELSE_INSTRUCTION_ITEMS"] = NorvoZo.Web.Server.Process.ResourceExtensions.ToLocalizedTXString("TOOLTIP_IS_ELSE_INSTRUCTION_ITEMS");

            // The same two form-field item captions as in the conditional-instruction dialog.
            resourceDictionary["USR_INP_FORM_FIELD_ITEMS_TITLE"] = NorvoZo.Web.Server.Process.Properties.Resources.USR_INP_FORM_FIELD_ITEMS_TITLE;
            resourceDictionary["USR_INP_FORM_FIELD_ITEMS_LABEL"] = NorvoZo.Web.Server.Process.Properties.Resources.USR_INP_FORM_FIELD_ITEMS_LABEL;

            this.AddOkAndCancelStringResources(resourceDictionary);
            this.SendStringResourcesCommand(resourceDictionary, NorvoZo.Web.Server.HTMLDialogType.AdvancedInstructionSettingsDialog);
        }

        private void SendInsertBookmarkDialogCommand()
        {
            var resourceDictionary = NorvoZo.Web.Server.Process.ResourceExtensions.GetTXStringsStartingWith("ID_INSERTBOOKMARK");
            // The edit caption falls outside the ID_INSERTBOOKMARK prefix, so it is added
            // explicitly under its own key.
            resourceDictionary["ID_EDITBOOKMARK_CAPTION"] = NorvoZo.Web.Server.Process.ResourceExtensions.ToLocalizedTXString("ID_EDITBOOKMARK_CAPTION");

            this.AddOkAndCancelStringResources(resourceDictionary);
            this.SendStringResourcesCommand(resourceDictionary, NorvoZo.Web.Server.HTMLDialogType.InsertBookmarkDialog);
        }

        private void SendDeleteBookmarksDialogCommand()
        {
            var resourceDictionary = NorvoZo.Web.Server.Process.ResourceExtensions.GetTXStringsStartingWith("ID_DELETEBOOKMARKS");

            this.AddOkAndCancelStringResources(resourceDictionary);
            this.SendStringResourcesCommand(resourceDictionary, NorvoZo.Web.Server.HTMLDialogType.DeleteBookmarksDialog);
        }

        private void SendMergeBlockFilterAndSortDialogCommand()
        {
            // Four prefixes are gathered into one list for the combined filter and sort dialog.
            // The OK/Cancel keys match none of them.
            var resources = mergeResources.Strings.Where(res => res.Key.StartsWith("FILTERDESIGNER_") || res.Key.StartsWith("FILTERANDSORTDLG_") || res.Key.StartsWith("EXC_FILTERINST_") || res.Key.StartsWith("SORTDESIGNER_")).ToList();
            this.AddOkAndCancelStringResources(resources);
            this.SendStringResourcesCommand(resources, NorvoZo.Web.Server.HTMLDialogType.MergeBlockFilterAndSortDialog);
        }

        #endregion

        [System.Reflection.Obfuscation(Exclude = true)]
        private class OpenFileDialogStringResource
        {
            public OpenFileDialogStringResource(string text, int fileType)
            {
                this.Text = text;
                this.FileType = fileType;
            }

            public string Text { get; private set; }

            public int FileType { get; private set; }
        }

        /// <summary>
        /// Only a List&lt;KeyValuePair&lt;string, string&gt;&gt; is converted, into
        /// Dictionary&lt;string, object&gt;, and ToDictionary throws ArgumentException if a key
        /// occurs twice. Dictionaries, typed configs and null pass through as they are. The payload
        /// pairs the resources with the text from GetDllResourceName, and the dialog type is passed
        /// to the sender a second time alongside it.
        /// </summary>
        private void SendStringResourcesCommand(object resources, NorvoZo.Web.Server.HTMLDialogType dialogType)
        {
            if (resources is List<KeyValuePair<string, string>>)
            {
                resources = ((List<KeyValuePair<string, string>>)resources).ToDictionary(r => r.Key, r => (object)r.Value);
            }

            var resourceCommand = new DialogPayload<object, string>(resources, GetDllResourceName(dialogType));
            this.commandSender.SendDialogResourcesCommand(resourceCommand, dialogType);
        }

        #region dll-resource-names from merge-resource
        /// <summary>
        /// Maps a dialog type to the key given to EditorBridge.LoadDialogHtml. Mail-merge dialogs
        /// get a "mailmerge." prefix on the enum name, e.g. DateFieldDialog gives
        /// "mailmerge.DateFieldDialog". SetChartDataRelationDialog is in this prefixed group, while
        /// ChartDataRelDialog is not.
        /// </summary>
        private string GetDllResourceName(NorvoZo.Web.Server.HTMLDialogType t)
        {
            switch (t)
            {
                case NorvoZo.Web.Server.HTMLDialogType.MergeFieldDialog:
                case NorvoZo.Web.Server.HTMLDialogType.IfFieldDialog:
                case NorvoZo.Web.Server.HTMLDialogType.IncludeTextFieldDialog:
                case NorvoZo.Web.Server.HTMLDialogType.DateFieldDialog:
                case NorvoZo.Web.Server.HTMLDialogType.MaxPreviewRowsDialog:
                case NorvoZo.Web.Server.HTMLDialogType.EditMergeBlocksDialog:
                case NorvoZo.Web.Server.HTMLDialogType.InsertMergeBlockDialog:
                case NorvoZo.Web.Server.HTMLDialogType.EditDataRelationsDialog:
                case NorvoZo.Web.Server.HTMLDialogType.CreateDataRelationDialog:
                case NorvoZo.Web.Server.HTMLDialogType.SetChartDataRelationDialog:
                case NorvoZo.Web.Server.HTMLDialogType.MergeBlockFilterAndSortDialog:
                    return EditorBridge.LoadDialogHtml("mailmerge." + t.ToString());

                case NorvoZo.Web.Server.HTMLDialogType.NextIfFieldDialog:
                    // NextIfFieldDialog has no markup key of its own and loads the IF dialog's,
                    // "mailmerge.IfFieldDialog".
                    return EditorBridge.LoadDialogHtml("mailmerge." + NorvoZo.Web.Server.HTMLDialogType.IfFieldDialog.ToString());

                default:
                    break;
            }

            // Reached by every type not listed above, with the bare enum name as the key, e.g.
            // FontDialog gives "FontDialog".
            return EditorBridge.LoadDialogHtml(t.ToString());
        }
        #endregion
    }
}
