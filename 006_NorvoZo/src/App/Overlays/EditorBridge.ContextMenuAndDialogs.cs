/*
 * Connects the server-side text editor to the browser client for context menus, dialogs and client
 * settings. Context menus are built from the editor's items plus field or object entries. They are
 * sent to the client and flattened into `menuItems`, so a later execute command can find any item
 * by ID. Dialogs are opened by category: editor dialogs become a `DialogWindow` held in
 * `activeDialog`, which allows one at a time. HTML dialogs are self-contained dialog objects whose
 * `Closed` handlers copy results back into the editor or `documentState`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Threading;

using NorvoZo;
using NorvoZo.Web.Server.Json;
using static NorvoZo.ImageProvider;

using App.Ribbon;
using Dialogs;
using ClientDialogs;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Client.Dialogs;
using NorvoZo.DocumentServer.DataSources;
using MenuItem = NorvoZo.Web.Server.Process.MenuItem;

namespace App.Overlays
{	
	internal partial class EditorBridge : CommandSender, IDisposable, INotifyPropertyChanged
	{
        private void ProcessClientInformationCommand(String data)
		{			
			// Only the numeric conversion below is inside the try block; the deserialization and
			// cast to a dictionary happen before it.
			var m_dataKeys = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(data);

			if (m_dataKeys.ContainsKey("devicePixelRatio"))
			{
				decimal m_devicePixelRatio;
				try
				{
					var p = m_dataKeys["devicePixelRatio"];

					// The value may come back from JSON as any numeric type, so it goes through
					// decimal before being stored as a double; a non-numeric value is logged with
					// its runtime type and `DevicePixelRatio` keeps its previous value.
					if (p.TryConvertToDecimal(out m_devicePixelRatio) == true)
					{
						DevicePixelRatio = (double)m_devicePixelRatio;
					}
					else
					{
						Console.WriteLine("TXWrapper.ProcessClientInformationCommand(): Property 'devicePixelRatio' has the wrong type. (" + p.GetType().Name + ")");
					}
				}
				catch (Exception e)
				{
					Console.WriteLine($"{e.GetType().Name} in TXWrapper.ProcessClientInformationCommand(): {e.Message}");
				}
			}
		}

		private void SetSideBarState(SideBarType sideBarType, bool visible)
		{
			// Records the requested sidebar type and visibility together in `sideBarState`.
			sideBarState.pᜀ = sideBarType;
			sideBarState.pᜂ = visible;
		}

		void ShowSideBar(SideBarType sideBarType)
		{
			// Only the two listed sidebar types trigger an action; any other value falls through
			// the switch and does nothing.
			switch (sideBarType)
			{
				case SideBarType.FieldNavigator: HideFieldNavigator(); break;
				case SideBarType.Comments: ShowCommentsSidebar(); break;
			}
		}

        void ForwardViewerPong(int data)
        {
            // The pong is dropped when no `viewport` exists yet.
            viewport?.HandlePong(data);         
        }

        /// <summary>
        /// Resets the contents of the obtezo.
        /// </summary>
        internal void ResetDocument()
        {
            // Nothing can be reset before the text view generator exists, so the call is a no-op
            // until then.
            if (textViewGenerator == null)
            {
                return;
            }
            // Open input controls are closed and the mail merge field selection is refreshed
            // before the contents are cleared.
            CloseInputControls();
            mailMergeTab?.UpdateFieldSelectionState();
            textViewGenerator.ResetContents();
        }

		void ProcessSetCurrentThreadCulturesCommand(String data)
		{
			try
			{
				// Any missing key, wrong value type or unknown culture name ends up in the catch
				// block and is written to standard error, leaving the thread cultures unchanged.
				var dataKeys = (Dictionary<string, object>)NorvoZo.Web.Server.Json.JsonConvert.DeserializeObject(data);

				string culture = (string)dataKeys["culture"];
				string uiCulture = (string)dataKeys["uiCulture"];

				SetCurrentThreadCultures(culture, uiCulture);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("TXWrapper.SetCurrentThreadCultures(): " + e.Message);
			}
		}

		void SetCurrentThreadCultures(string clientCultureName, string clientUICultureName)
		{
            CultureInfo culture;
			// An empty or null name skips that culture, so the client can update only the UI
			// culture, or only the formatting culture.
			if (!String.IsNullOrEmpty(clientCultureName))
			{
				// `CreateSpecificCulture` turns a neutral name into a specific one, e.g. "de"
				// becomes "de-DE", so number and date formatting has a full region.
				culture = CultureInfo.CreateSpecificCulture(clientCultureName);
				// A culture equal to the invariant culture is ignored, so the thread keeps its
				// current culture.
				if (culture != CultureInfo.InvariantCulture)
				{
					this.culture = culture;
					Thread.CurrentThread.CurrentCulture = culture;
				}
			}
            CultureInfo uiCulture;
			if (!String.IsNullOrEmpty(clientUICultureName))
			{
				uiCulture = CultureInfo.CreateSpecificCulture(clientUICultureName);
				if (uiCulture != CultureInfo.InvariantCulture)
				{
					currentUICulture = uiCulture;
					Thread.CurrentThread.CurrentUICulture = uiCulture;
					// The LCID is cast to ushort, so only its low 16 bits reach
					// `SetThreadUILanguage`.
					NorvoZo.Web.Server.Process.Win32.SetThreadUILanguage((ushort)uiCulture.LCID);
				}
			}
		}

		void ProcessGetDocumentTargetsCommand()
		{
            // Each target becomes a name paired with a flag that is true only when the target's
            // `AutoGenerationType` is `BookmarkRef`.
            var targets = textViewGenerator.DocumentTargets.Cast<NorvoZo.DocumentTarget>().Select(
                target => new DictionaryLookupResult<string, bool>(
                    target.TargetName,
                    target.AutoGenerationType == AutoGenerationType.BookmarkRef));
            SendCommand(ServerCommand.GetDocumentTargets, targets.ToArray());
		}

		void OnContextMenuOpening(object sender, TextContextMenuEventArgs e)
		{
			// When context menus are disabled, no menu data is sent and `menuItems` keeps its
			// previous value.
			if (contextMenuEnabled == false) return;

			List<MenuItem> items = ConvertMenuItems(e.Items);
			// If both flags are set, the merge field branch wins and object items are not added.
			if (e.ContextMenuLocation.HasFlag(ContextMenuLocation.MergeFields))
			{
				AddApplicationFieldMenuItems(items);
			}
			else if (e.ContextMenuLocation.HasFlag(ContextMenuLocation.ObjectContextMenu))
			{
				AddObjectMenuItems(items);
			}
			
			// Flattening happens after the extra items are added, so their IDs can also be looked
			// up when the client reports a click.
			menuItems = FlattenMenuItems(items);

			var array = items.Select((item) => item.PrepareForSerialization()).ToArray();
			SendContextMenuDataCommand(e.ContextMenuLocation, array);
		}

		private void ExecuteContextMenuItem(string data)
		{
            string id = null;
			// An execute command with no menu open is logged to the client console as an error.
			if (menuItems == null)
			{
                SendConsoleLog("No context menu open.", global::Frames.ConsoleMessageLevel.Error, this);
                return;
			}

            // Deserialize.
            var dict = (Dictionary<string, object>)NorvoZo.Web.Server.Json.JsonConvert.DeserializeObject(data);
            if (dict.ContainsKey("id"))
            {
                id = dict["id"] as string;
            }
			
			// An empty or absent ID means the client closed the menu without choosing, so the
			// stored items are discarded.
			if (string.IsNullOrEmpty(id))
			{
				menuItems = null;
				return;
			}

			// The search covers the flattened list, so nested items are found by ID at any depth.
			var item = menuItems.FirstOrDefault(itm => itm.ID == id);
			if (item != null)
			{
				// Menu items with sub items don't need to be executed directly.
				if (item.Items.Count > 0)
				{
					// `menuItems` is deliberately kept here, so the client can still pick a child
					// of this parent item.
					return;
				}

				try
				{
					// `Execute` may return a dialog view generator; it is opened with an unknown
					// dialog type.
					var dlgViewGen = item.Execute();
					if (dlgViewGen != null) {
                        OpenDialogView(dlgViewGen);
                    }
				}
				catch (Exception e)
				{
					// Any exception from the item's action is shown to the user, with the item's
					// text as the caption.
					ShowMessageBox(item.Text, e.Message);
				}
			}

			// After a leaf item or an unknown ID, the menu is treated as closed.
			menuItems = null;
		}

		void OnEditObjectNameClicked(object sender, EventArgs e)
		{
			// The name dialog acts on the frame currently selected in the editor; with none
			// selected, the user sees a message instead.
			var frame = textViewGenerator.Frames.GetItem();
			if (frame == null)
			{
                ShowMessageBox(NorvoZo.Web.Server.Process.Properties.Resources.MSG_BOX_CAPTION_OBJECT_NAME, NorvoZo.Web.Server.Process.Properties.Resources.CLIENT_MSG_NO_OBJ);
				return;
			}

			ShowObjectNameDialog(frame);
		}

		void ShowObjectNameDialog(FrameBase frame)
		{
            var initialText = frame.Name;
            
			var dlg = new InputBoxDialog2(NorvoZo.Web.Server.Process.Properties.Resources.INPUT_BOX_DLG_TITLE_OBJECT_NAME, initialText, frame, this);
			// `OnFrameNameDialogClosed` handles the result once the dialog closes.
			dlg.Closed += OnFrameNameDialogClosed;
            dlg.Show();
		}

		void OnDataSourceItemClicked(object sender, EventArgs e)
		{
            // Column items apply to the currently selected frame, which may differ from the one
            // selected when the menu was built.
            var frame = textViewGenerator.Frames.GetItem();
            if (frame == null)
            {
                ShowMessageBox(NorvoZo.Web.Server.Process.Properties.Resources.MSG_BOX_CAPTION_DATA_SOURCE, NorvoZo.Web.Server.Process.Properties.Resources.CLIENT_MSG_NO_OBJ);
                return;
            }

            var item = sender as MenuItem;
            if (item == null) return;            
            // The frame's name is set to the dotted column path, e.g. "Orders.Name".
            var dataSource = GetDataSourcePath(item);
            frame.Name = dataSource;
		}

		private static List<MenuItem> ConvertMenuItems(NorvoZo.ServerVisualisation.MenuItem[] items)
		{
            var ret = new List<MenuItem>();
			foreach (var item in items)
			{
				// Each editor item is wrapped in an adapter, so editor items and the items added
				// here share one `MenuItem` type.
				ret.Add(new MenuItemAdapter(item));
			}
			return ret;
		}

		/// <summary>
		/// Depth-first pre-order: each parent comes before its children. For example, [A(B, C), D]
		/// becomes [A, B, C, D].
		/// </summary>
		private static List<MenuItem> FlattenMenuItems(List<MenuItem> items)
		{
			var ret = new List<MenuItem>();
			foreach (MenuItem item in items)
			{
				ret.Add(item);
				ret.AddRange(FlattenMenuItems(item.Items));
			}
			return ret;
		}

        public void ShowFieldPropertiesDialog()
        {
            SendCommand(ServerCommand.FieldPropertiesDialog);            
        }

		private void AddApplicationFieldMenuItems(List<MenuItem> items)
		{
			var appField = textViewGenerator.ApplicationFields.GetItem();
			if (appField == null) return;

			// An item with no text and no image is added ahead of the field entries to set them
			// apart from the editor's own items.
			items.Add(new ActionMenuItem(null, null));
			var fieldPropsItem = new ActionMenuItem(NorvoZo.Web.Server.Process.Properties.Resources.MNU_ITM_FIELD_PROPERTIES, NorvoZo.Web.Server.Process.Extensions.ToImageDataURL("TXITEM_FieldProperties", ImageKind.Resource16, null));
			var deleteTheField = new ActionMenuItem(NorvoZo.Web.Server.Process.Properties.Resources.MNU_ITM_DELETE_FIELD, NorvoZo.Web.Server.Process.Extensions.ToImageDataURL("TXITEM_DeleteField", ImageKind.Resource16, null))
			{
				Enabled = textViewGenerator.CanEdit
			};

			items.Add(fieldPropsItem);

			// Field properties needs both edit rights and a field that has a dialog; its handler
			// is only attached when the item is enabled.
			fieldPropsItem.Enabled = textViewGenerator.CanEdit && appField.HasDialog();
			if (fieldPropsItem.Enabled)
			{
				fieldPropsItem.Executed += (sender, e) => { ShowFieldPropertiesDialog(); };
			}

			items.Add(deleteTheField);
			// The delete handler is attached whatever the edit state; whether the item can be used
			// depends on its `Enabled` value.
			deleteTheField.Executed += (sender, e) => { DeleteApplicationField(); };
		}

		private void AddObjectMenuItems(List<MenuItem> items)
		{
			var frame = textViewGenerator.Frames.GetItem();
			if (frame == null) return;

			items.Add(new ActionMenuItem(null, null));
			// Only barcode and image frames get the data source submenu.
			if (frame is NorvoZo.DataVisualization.BarcodeFrame || frame is NorvoZo.Image)
			{
				var dataSourceItem = new ActionMenuItem(NorvoZo.Web.Server.Process.Properties.Resources.MNU_ITM_SEL_OBJ_DATA_SRC, NorvoZo.Web.Server.Process.Extensions.ToImageDataURL("TXITEM_SelectMasterTable", ImageKind.Resource16, null))
				{
					Enabled = textViewGenerator.CanEdit,
					DropDownIsScrollable = true
				};
				// The submenu is filled only when a master table exists and editing is allowed;
				// otherwise the item stays visible but disabled, with no children.
				if (dataSourceManager.MasterDataTableInfo != null && dataSourceItem.Enabled)
				{
					AddDataSourceMenuItems(dataSourceItem, dataSourceManager.MasterDataTableInfo);
				}
				else
				{
					dataSourceItem.Enabled = false;
				}
				items.Add(dataSourceItem);
			}

			if (frame is NorvoZo.DataVisualization.ChartFrame)
			{
				AddChartMenuItems(items);
			}

			// Every selected frame type gets the object name item, after any barcode, image or
			// chart entries.
			var objNameItem = new ActionMenuItem(NorvoZo.Web.Server.Process.Properties.Resources.MNU_ITM_EDIT_OBJ_NAME, NorvoZo.Web.Server.Process.Extensions.ToImageDataURL("TXITEM_ObjectName", ImageKind.Resource16, null))
			{
				Enabled = textViewGenerator.CanEdit
			};
			objNameItem.Executed += OnEditObjectNameClicked;
			items.Add(objNameItem);
		}

		private void AddChartMenuItems(List<MenuItem> items)
		{
			var setDataRelationItem = new ActionMenuItem(NorvoZo.Web.Server.Process.Properties.Resources.MNU_ITM_CHART_SET_DATA_REL, NorvoZo.Web.Server.Process.Extensions.ToImageDataURL("TXITEM_SetDataRelation", ImageKind.Resource16, null))
			{
				Enabled = textViewGenerator.CanEdit && dataSourceManager.MasterDataTableInfo != null
			};
			setDataRelationItem.Executed += (sender, e) => { OpenMailMergeDialog(); };
			items.Add(setDataRelationItem);
		}

		/// <summary>
		/// Recursively mirrors the table tree into the submenu, listing each table's columns before
		/// its child tables. Only column items get a click handler; table items are just
		/// containers.
		/// </summary>
		private void AddDataSourceMenuItems(ActionMenuItem menuItem, DataTableInfo dataTableInfo)
		{
			foreach (var column in dataTableInfo.Columns) {
				// Passing the parent links each item to its menu item, and `GetDataSourcePath`
				// walks these links back up.
				var colItem = new ActionMenuItem(column.ColumnName, null, menuItem);
                colItem.Executed += OnDataSourceItemClicked;
                menuItem.Items.Add(colItem);
            }

			foreach (var childTable in dataTableInfo.ChildTables) {
				var childTableItem = new ActionMenuItem(childTable.TableName, null, menuItem)
				{
					DropDownIsScrollable = true
				};
				AddDataSourceMenuItems(childTableItem, childTable);
				menuItem.Items.Add(childTableItem);
			}
		}

		private string GetDataSourcePath(MenuItem dataSourceItem)
		{
			var list = new List<string>();
			var crnt = dataSourceItem;
			// The walk stops at the item with no parent, so the top-level data source item's own
			// text never enters the path. Example: clicking column "Name" under child table
			// "Orders" collects ["Name", "Orders"], which after reversal joins to "Orders.Name".
			while (crnt.Parent != null)
			{
				list.Add(crnt.Text);
				crnt = crnt.Parent;
			}
			list.Reverse();
            return string.Join(".", list);
		}

		/// <summary>
		/// `displayMode` is cast to the enum of the chosen category; `mode` is only passed on for
		/// editor dialogs, and unknown categories are ignored.
		/// </summary>
		private void ShowDialogByCategory(DialogCategory dld, int displayMode, int mode)
		{
			switch (dld)
			{
				case DialogCategory.TXDialog:
					ShowTXDialog((TXDialogType)displayMode, mode);
					break;
				case DialogCategory.HTMLDialog:
					ShowHTMLDialog((HTMLDialogType)displayMode);
					break;
			}
		}

		internal void ShowHTMLDialog(HTMLDialogType cap)
		{
			switch (cap)
			{
				// All five field dialog types share one field dialog, configured by the field type
				// mapped from the dialog type.
				case HTMLDialogType.MergeFieldDialog:
				case HTMLDialogType.IfFieldDialog:
				case HTMLDialogType.IncludeTextFieldDialog:
				case HTMLDialogType.DateFieldDialog:
				case HTMLDialogType.NextIfFieldDialog:
					ShowFieldDialog(cap.ToFieldType());
					break;
				case HTMLDialogType.OptionsDialog:
					ShowOptionsDialog();
					break;
				case HTMLDialogType.InsertDocumentFileDialog:
					ShowInsertDocumentFileDialog();
					break;
				case HTMLDialogType.FileSaveQuestionDialog:
					(new FileSaveQuestionDialog2(this)).Show();
					break;
				case HTMLDialogType.HyperlinkDialog:
					ShowHyperlinkDialog();
					break;
				case HTMLDialogType.InsertBookmarkDialog:
					ShowInsertBookmarkDialog();
					break;
				case HTMLDialogType.SaveDocumentAsDialog:
					ShowSaveDocumentAsDialog();
					break;
				case HTMLDialogType.SpellCheckDialog:
					// Failures in this dialog and the two wrapped below are caught and shown in a
					// message box with the same caption, so the request does not fail.
					try
					{
						ShowSpellCheckDialog();
					}
					catch (Exception e)
					{
                        ShowMessageBox(NorvoZo.Web.Server.Process.Properties.Resources.MSG_BOX_CAPTION_TXSPELL, e.Message);
					}
					break;
				case HTMLDialogType.ThesaurusDialog:
					try
					{
                        ShowThesaurus();
					}
					catch (Exception e)
					{
                        ShowMessageBox(NorvoZo.Web.Server.Process.Properties.Resources.MSG_BOX_CAPTION_TXSPELL, e.Message);
					}
					break;
				case HTMLDialogType.LoadDictionaryDialog:
					ShowOpenDictionaryDialog();
					break;
				case HTMLDialogType.LoadThesaurusDialog:
					try
					{
						ShowAddWordsDialog();
					}
					catch (Exception e)
					{
                        ShowMessageBox(NorvoZo.Web.Server.Process.Properties.Resources.MSG_BOX_CAPTION_TXSPELL, e.Message);
					}
					break;
				case HTMLDialogType.PermissionsAddUserDialog:
					ShowPermissionsAddUserDialog();
					break;
				case HTMLDialogType.ManageConditionalInstructionsDialog:
					ShowConditionsDialog();
					break;

				default:
					// Unhandled dialog types are only logged to the server console.
					Console.WriteLine("ShowHTMLDialog(): Unknown dialog type \"" + cap.ToString() + "\".");
					break;
			}
		}

		private void ShowFieldDialog(FieldType mergeField)
		{
			(new FieldDialog(this, mergeField)).Show();
		}

		private void ShowInsertDocumentFileDialog()
		{
			new InsertDocumentFileDialog2(this).Show();
		}

		private void ShowOptionsDialog()
		{
            // The current editor settings are copied into `documentState` first, so the options
            // dialog opens with the live values.
            documentState.HyphenationEnabled = textViewGenerator.IsHyphenationEnabled;
            documentState.LanguageDetectionEnabled = textViewGenerator.IsLanguageDetectionEnabled;
            documentState.SpellCheckEnabled = textViewGenerator.IsSpellCheckingEnabled;
            documentState.PdfA = textViewGenerator.FontSettings.EmbeddableFontsOnly;
            var dlg = new OptionsDialog2(this, documentState);
            dlg.Closed += OnOptionsDialogClosed;
            dlg.Show();
		}

        internal void ShowOpenFileDialog(NorvoZo.Web.FileType fileType)
        {
			new OpenFileDialog2(this, fileType).Show();
        }

		private void OnOptionsDialogClosed(object sender, EventArgs e)
		{
			var dlg = sender as OptionsDialog2;
			if (dlg == null)
			{
				return;
			}
			// The handler unsubscribes itself on the first close, so a reused dialog object does
			// not apply the settings twice.
			dlg.Closed -= OnOptionsDialogClosed;

            // Cancelling leaves the editor unchanged, even though the dialog may have edited
            // `documentState`.
            if (!dlg.DialogResult) return;
            
            SetSpellChecking(documentState.SpellCheckEnabled);
			textViewGenerator.IsHyphenationEnabled = documentState.HyphenationEnabled;
			textViewGenerator.IsLanguageDetectionEnabled = documentState.LanguageDetectionEnabled;
            textViewGenerator.FontSettings.EmbeddableFontsOnly = documentState.PdfA;

            if (activeDocument != null)
            {
                // The spell check settings are applied to the active document only when one
                // exists.
                documentState.SpellCheckSettings.ᜁ(activeDocument);
            }

			// The review tab buttons are refreshed last, so they reflect the values just applied.
			UpdateProofingButtons();
		}

		private void UpdateProofingButtons()
		{
			if (reviewTab == null)
			{
				return;
			}
            // Footnote text disables the spelling related buttons.
            bool isInFootNote = textViewGenerator.TextParts.GetItem() is FootnoteSection;
            var spellingButton = reviewTab.SpellingButton;
            bool flag;
            // One value drives three controls: the spell check toggle, the load dictionary button
            // and the spelling button. It is true only outside footnotes, with spell checking on
            // and a spell checker present.
            reviewTab.LoadDictionaryButton.Enabled = flag = reviewTab.EnableSpellCheckButton.IsToggled = !isInFootNote && textViewGenerator.IsSpellCheckingEnabled && textViewGenerator.SpellChecker != null;
            spellingButton.Enabled = flag;
            reviewTab.EnableHyphenationButton.IsToggled = textViewGenerator.IsHyphenationEnabled;
            reviewTab.EnableLangDetectButton.IsToggled = textViewGenerator.IsLanguageDetectionEnabled;
        }

		void ShowHyperlinkDialog()
		{
			new HyperlinkDialog2(this).Show();
		}

		void ShowInsertBookmarkDialog()
		{
			var selectedTarget = textViewGenerator.DocumentTargets.GetItem();
            // The last argument shows whether an existing bookmark was selected, so the dialog can
            // open in edit mode for it.
            var dlg = new InsertBookmarkDialog2(this, selectedTarget, textViewGenerator.GetDocumentTargets(), selectedTarget != null);
            dlg.Closed += (s, e) =>
            {
                if (!dlg.DialogResult) return; 

                // The edited target is found again by hash code among the current targets; if none
                // matches, a new bookmark is created instead.
                var target = textViewGenerator.GetDocumentTargets().FirstOrDefault(t => t.GetHashCode() == dlg.TargetHashCode);
                if (target != null)
                {
                    target.TargetName = dlg.TargetName;
                    target.Deleteable = dlg.Deleteable;
                    ExtraOptionsEnabled = true;
                    return;
                }

                var newTarget = new DocumentTarget(dlg.TargetName)
                {
                    Deleteable = dlg.Deleteable
                };
                // If `Add` fails, an error message is shown and the input position is not sent.
                if (!textViewGenerator.DocumentTargets.Add(newTarget))
                {
                    ShowMessageBox(NorvoZo.Web.Server.Process.Properties.Resources.MSG_BOX_CAPTION_ERR_MSG, NorvoZo.Web.Server.Process.Properties.Resources.EXC_BOOKMARK_COULD_NOT_CREATE);
                    return;
                }

                ExtraOptionsEnabled = true;
                SendInputPosition();
            };
            dlg.Show();
		}

		void ShowSaveDocumentAsDialog()
		{
            var dlg = new SaveDocumentAsDialog2(this, documentState.Filename, documentState.StreamType);
            dlg.Closed += OnSaveDocumentAsDialogClosed;
            dlg.Show();
		}

        private void OnSaveDocumentAsDialogClosed(object sender, EventArgs e)
        {
            var dlg = sender as SaveDocumentAsDialog2;
            if (dlg == null)
            {
                return;
            }
            // As with the options dialog, the handler detaches itself before acting on the result.
            dlg.Closed -= OnSaveDocumentAsDialogClosed;
            if (dlg.DialogResult)
            {
                SaveDocumentAs(dlg.FileName, dlg.FileStreamType);
            }
		}

		internal void ShowTXDialog(TXDialogType cap, int mode = 0)
		{
            NorvoZo.ServerVisualisation.DialogViewGenerator dlgView = null;
			// Only one editor dialog may be open; a second request is refused and logged to the
			// client console.
			if (activeDialog != null)
			{
                SendConsoleLog($"Dialog \"{activeDialog.DialogType}\" is still open.", global::Frames.ConsoleMessageLevel.Error, this);
				return;
			}
			
			switch (cap)
			{
				case TXDialogType.FontDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.Font);
					break;
				case TXDialogType.ParagraphFormatDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.ParagraphFormat);
					break;
				case TXDialogType.InsertTableDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.InsertTable);
					break;
				case TXDialogType.ListFormatDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.ListFormat);
					break;
				case TXDialogType.FormattingStylesDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.FormattingStyles);
					break;
				case TXDialogType.SectionFormatDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.SectionFormat, mode);
					break;
				case TXDialogType.LanguageDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.Language);
					break;
				case TXDialogType.TableFormatDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.TableFormat, mode);
					break;
				case TXDialogType.TabDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.Tab);
					break;
				case TXDialogType.ObjectAttributesDialog:
                    // The object attributes case opens its own dialog through
                    // `ShowObjectAttributesDialog` and leaves `dlgView` null, so the check below
                    // does not open a second one.
                    ShowObjectAttributesDialog(mode);
					break;
				case TXDialogType.FindDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.Find);
					break;
				case TXDialogType.ReplaceDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.Replace);
					break;
				case TXDialogType.ForeColorDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.ForeColor);
					break;
				case TXDialogType.TextBackColorDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.TextBackColor);
					break;
				case TXDialogType.InsertSymbolDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.InsertSymbol);
					break;
				case TXDialogType.FrameFillColorDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.FrameFillColor);
					break;
				case TXDialogType.FrameLineColorDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.FrameLineColor);
					break;
				case TXDialogType.PageColorDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.PageColor);
					break;
				case TXDialogType.TableOfContentsDialog:
                    dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.TableOfContents);
					break;
				default:
                    SendConsoleLog($"Unknown dialog type \"{cap}\".", global::Frames.ConsoleMessageLevel.Error, this);
					break;

			}
			if (dlgView != null)
			{
				// The dialog is opened before the input position is sent, so the client gets the
				// caret position as it stands when the dialog appears.
				OpenDialogView(cap, dlgView);
                SendInputPosition();
            }
		}

		private void ShowObjectAttributesDialog(int mode)
		{
            NorvoZo.ServerVisualisation.DialogViewGenerator dlgView = null;

			// Nothing opens if no frame is selected, or if the frame is none of the five checked
			// kinds.
			var frame = textViewGenerator.Frames.GetItem();
			if (frame == null) return;
			// Chart and barcode are tested before the broader image and text frame checks, so the
			// most specific dialog is chosen.
			if (frame is NorvoZo.DataVisualization.ChartFrame)
			{
                dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.ChartAttributes, mode);
            }
			else if (frame is NorvoZo.DataVisualization.BarcodeFrame)
			{
                dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.BarcodeAttributes, mode);
            }
			else if (frame is NorvoZo.Image)
			{
                dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.ImageAttributes, mode);
            }
			else if (frame is NorvoZo.TextFrame)
			{
                dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.TextFrameAttributes, mode);
            }
			else if (frame is NorvoZo.DataVisualization.DrawingFrame)
			{
                dlgView = textViewGenerator.GetDialogBox(TextViewGenerator.DialogBoxKind.DrawingFrameAttributes, mode);
            }
			if (dlgView != null)
			{
                OpenDialogView(dlgView);
				SendInputPosition();
            }
		}

		private void ShowPermissionsAddUserDialog()
		{
			// The dialog is kept in `addUserDialog`, so the client's dialog commands can be routed
			// to it while it is open.
			addUserDialog = new PermissionsAddUserDialog2(this, textViewGenerator, permissionsTab.SortedUserNames, permissionsTab.UserNames, permissionsTab.PermissionsEnabled);
			addUserDialog.Closed += (sender, e) =>
			{
				// Only a confirmed dialog replaces the permissions tab's user list; the field is
				// cleared in either case, so later commands are ignored.
				if (addUserDialog.DialogResult == true)
				{
					permissionsTab.SortedUserNames = addUserDialog.Users;
				}
                addUserDialog = null;
            };
            addUserDialog.Show();
		}

		private void ProcessPermissionsAddUserDialogCommand(PermissionsAddUserDialogCommand data, byte[] args)
		{
            Dictionary<string, object> obj = null;
            // Commands arriving when no add-user dialog is open are dropped.
            if (addUserDialog == null)
            {
                return;
            }
            // Only these three commands carry a payload: UTF-8 JSON decoded into a dictionary. For
            // the button commands, `obj` stays null.
            if (data == PermissionsAddUserDialogCommand.UserNameChanged || data == PermissionsAddUserDialogCommand.SelectedIndexChanged || data == PermissionsAddUserDialogCommand.RegisteredUserSelected)
            {
                var json = Encoding.UTF8.GetString(args);
                obj = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(json);
			}
			switch (data)
			{
				case PermissionsAddUserDialogCommand.AddButtonClicked:
					addUserDialog.AddTypedUser();
					break;
				case PermissionsAddUserDialogCommand.DeleteButtonClicked:
					addUserDialog.RemoveSelectedUser();
					break;
				case PermissionsAddUserDialogCommand.UserNameChanged:
					addUserDialog.SetUserName(obj);
					break;
				case PermissionsAddUserDialogCommand.SelectedIndexChanged:
					addUserDialog.SelectUserIndex(obj);
					break;
				case PermissionsAddUserDialogCommand.RegisteredUserSelected:
					addUserDialog.AddRegisteredUser(obj);
					break;
			}
		}
		
		private void OpenDialogView(TXDialogType cap, NorvoZo.ServerVisualisation.DialogViewGenerator dlgView)
		{
			// The view is marked as pending deactivation before the modal dialog takes focus.
			ViewActivation = ActivationState.PassivePendingDeactivation;

            activeDialog = new DialogWindow(dlgView, textViewGenerator, cap, this);
            // The closed handler clears `activeDialog`, which lets `ShowTXDialog` open the next
            // dialog.
            activeDialog.DialogClosed += OnDialogWindowClosed;
			activeDialog.ShowDialog();
		}

        /// <summary>
        /// Called if a command specific reply was sent (e.g.: TXDialogType.ObjectAttributesDialog). In this case, the dialog type is unknown.
        /// </summary>
        private void OpenDialogView(NorvoZo.ServerVisualisation.DialogViewGenerator dlgView)
        {
            OpenDialogView(TXDialogType.Unknown, dlgView);
        }

        private void CloseActiveDialogToDepth(int data)
		{
            // With no dialog open, the depth request is ignored.
            if (activeDialog == null)
			{
				return;
			}
            activeDialog.CloseToDepth(data);
        }

		private void OnDialogWindowClosed(object sender, EventArgs e)
		{
			// On any close, with any result, the dialog slot is freed and the document is marked
			// dirty.
			activeDialog.DialogClosed -= OnDialogWindowClosed;
			activeDialog = null;
			documentState.DocumentDirty = true;
		}

        internal void ShowMessageBox(string caption, string message)
        {
            // The message box is sent to the client as a dialog message rather than stored in
            // `activeDialog`, so it does not block `ShowTXDialog`.
            DialogWindow.SendMessage(caption, message, this);
        }
    }
}
