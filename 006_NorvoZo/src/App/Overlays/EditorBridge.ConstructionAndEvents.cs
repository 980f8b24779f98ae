/*
 * Relays a text-editing engine's events to a remote client as commands: each handler reads the
 * event data or the engine's current item and sends it through the inherited SendCommand methods.
 * The constructor and static constructor set defaults, and InitializeViews later creates the
 * rulers, status bar and viewers and then calls SubscribeEvents, so the handlers only fire once
 * that has run. Several handlers share the activeFormField and fieldNavOpen fields and funnel into
 * RefreshStatus. Item requests go through SendItem, which picks a payload builder by item type.
 * DisposeResources releases the generators under dataLock.
 */
namespace App.Overlays
{
	using NorvoZo.Web.Server.Process;
	using NorvoZo.Web.Server.Process.Sidebars;

	internal partial class EditorBridge : global::NorvoZo.Web.Server.Process.CommandSender, global::System.IDisposable, global::System.ComponentModel.INotifyPropertyChanged {

		/// <summary>
		/// Copies the caret's visibility, size, location and direction into one CaretState value
		/// and sends it tagged with the TextView component type, so the client can draw the caret
		/// itself.
		/// </summary>
		private void OnCaretStateChanged(
		    object sender,
		    NorvoZo.ServerVisualisation.CaretStateEventArgs e)
		{
			var caretState = new global::CaretState<bool, global::System.Drawing.Size, global::System.Drawing.Point, global::NorvoZo.Direction>(
			e.Visibility, e.Size, e.Location, e.Direction);
		    SendCaretStateChangedCommand(global::NorvoZo.Web.Server.ComponentType.TextView, caretState);
		}

		private void OnDrawShape(
		    object sender,
		    NorvoZo.ServerVisualisation.DrawShapeEventArgs e)
		{
		    // Sends the shape kind, location and size as one DrawShapeData payload for the text
		    // view.
		    var shapeData = new global::DrawShapeData< NorvoZo.ServerVisualisation.DrawShapeEventArgs.Shape, global::System.Drawing.Point, global::System.Drawing.Size>(
		        e.Kind, e.Location, e.Size);

            SendDrawShapeCommand(NorvoZo.Web.Server.ComponentType.TextView, shapeData);
		}

		private void OnHypertextLinkClicked2(object sender, global::NorvoZo.HypertextLinkEventArgs e)
		{
		    // Only the link target is sent here. GetLinkItem, by contrast, also includes the
		    // link's display text.
		    var linkData = new global::HyperlinkData<string>(e.HypertextLink.Target);
		    SendCommand(NorvoZo.Web.Server.ServerCommand.HypertextLinkClicked, linkData);
		}

		private void OnDocumentLinkClicked2(object sender, global::NorvoZo.DocumentLinkEventArgs e)
		{
			// Drops the sender and passes the event data on to the shared OnDocumentLinkClicked
			// handler.
			this.OnDocumentLinkClicked(e);
		}

		private void OnHeaderFooterActivated2(
		    object sender,
		    NorvoZo.HeaderFooterEventArgs e)
		{
			// Reports activation with the arguments 12 and 1. OnHeaderFooterDeactivated2 sends the
			// same command with 0 as the last argument.
			SendCommand(
			global::NorvoZo.Web.Server.ServerCommand.ItemActivationStateChangedEvent,
			12,
			1);
			RefreshStatus();
		}

		private void OnHeaderFooterDeactivated2(
		    object sender,
		    NorvoZo.HeaderFooterEventArgs e)
		{
		    // The deactivation is reported only when the engine's current text part exists and is
		    // not itself a HeaderFooter. Moving straight from one header or footer into another
		    // therefore sends no 0, but the status is still refreshed.
		    var textPart = ((global::NorvoZo.ServerObteZo) this.ObteZo).TextParts.GetItem();

		    if (null != textPart && !(textPart is global::NorvoZo.HeaderFooter))
		    {
		        SendCommand(NorvoZo.Web.Server.ServerCommand.ItemActivationStateChangedEvent, 12, 0);
		    }

		    RefreshStatus();
		}

		private void OnTextFieldEntered2(
		    object sender,
		    NorvoZo.TextFieldEventArgs e)
		{
			// The as-cast leaves activeFormField null when the entered field is not a FormField,
			// so later code sees no active form field for plain text fields.
			this.activeFormField = e.TextField as global::NorvoZo.FormField;
			this.SendTextFieldItem(e.TextField, false);

			// Merge-field state is pushed only while the field navigator is open, and only for
			// application fields that have a field adapter. The field's hash code serves as its
			// identifier.
			if (this.fieldNavOpen) {
				var applicationField = e.TextField as global::NorvoZo.ApplicationField;
				if ((null != applicationField)
				    && (null != applicationField.ToFieldAdapter()))
				{
				    this.SendMergeFieldState(new int?(applicationField.GetHashCode()));
				}
			}
		}

		private void OnTextFieldLeft2(
		    object sender,
		    NorvoZo.TextFieldEventArgs e)
		{
			this.activeFormField = null;
			this.SendTextFieldItem(null, false);

			if (this.fieldNavOpen) {
				// On leaving a field, the navigator is pointed at the enclosing SubTextPart, if
				// any. The null-conditional yields null when there is none, which
				// SendMergeBlockState receives as "no block".
				this.SendMergeBlockState(((global::NorvoZo.ServerObteZo) this.textViewGenerator).SubTextParts.GetItem()?.GetHashCode());
			}
		}

		private void OnTextFieldDeleted2(
		    object sender,
		    NorvoZo.TextFieldEventArgs e)
		{
			// The deleted field may have been the active one, so the reference is dropped before
			// the navigator is rebuilt.
			this.activeFormField = null;

			RefreshFieldNavigator();
		}

		private void OnTextFieldCreated2(
		    object sender,
		    NorvoZo.TextFieldEventArgs e)
		{
		    // Only application fields with an adapter show up in the field navigator, so creating
		    // any other field leaves the navigator as it is.
		    var applicationField = e.TextField as global::NorvoZo.ApplicationField;
		    if ((null != applicationField)
		        && (null != applicationField.ToFieldAdapter()))
		    {
		        RefreshFieldNavigator();
		    }
		}

		private void OnTextFieldClicked2(
		    object sender,
		    NorvoZo.TextFieldEventArgs e)
		{
			// Unlike entering a field, a click passes true as the second argument, which
			// SendTextFieldItem sends as 1 in both of its GetItem commands.
			this.SendTextFieldItem(e.TextField, true);
		}

		private void OnTextFrameDeactivated2(
		    object sender,
		    NorvoZo.TextFrameEventArgs e)
		{
			RefreshStatus();
		}

		private void OnTextFrameActivated2(
		    object sender,
		    NorvoZo.TextFrameEventArgs e)
		{
			RefreshStatus();
		}

		private void OnFootnoteSectionDeactivated2(
		    object sender,
		    global::System.EventArgs e)
		{
			RefreshStatus();
		}

		private void OnFootnoteSectionActivated2(
		    object sender,
		    global::System.EventArgs e)
		{
			RefreshStatus();
		}

		private void OnSubTextPartEntered2(
		    object sender,
		    NorvoZo.SubTextPartEventArgs e)
		{
			// The merge block selection is synced even when the field navigator is closed. Only
			// the navigator state below depends on fieldNavOpen.
			this.SyncMergeBlockSelection(e.SubTextPart);

			if (this.fieldNavOpen)
			{
			    // An application field at the input position takes priority over the surrounding
			    // block. For example, entering a block while the caret already sits in an adapted
			    // merge field reports the field, not the block.
			    var applicationField = this.textViewGenerator.ApplicationFields.GetItem();

			    if ((null != applicationField)
			        && (null != applicationField.ToFieldAdapter()))
			    {
			        this.SendMergeFieldState(new int?(applicationField.GetHashCode()));
			    }
			    else
			    {
			        this.SendMergeBlockState(new int?(e.SubTextPart.GetHashCode()));
			    }
			}
		}

		private void OnSubTextPartLeft2(
		    object sender,
		    NorvoZo.SubTextPartEventArgs e)
		{
			this.SyncMergeBlockSelection(null);

			if (this.fieldNavOpen)
			{
			    // After leaving the block, an adapted field under the caret is still reported.
			    // Otherwise the block state is cleared by sending null.
			    var applicationField = this.textViewGenerator.ApplicationFields.GetItem();
			    if ((null != applicationField)
			        && (null != applicationField.ToFieldAdapter()))
			    {
			        this.SendMergeFieldState(new int?(applicationField.GetHashCode()));
			    }
			    else
			    {
				this.SendMergeBlockState(null);
			    }
			}
		}

		private void OnSubTextPartDeleted2(
		    object sender,
		    NorvoZo.SubTextPartEventArgs e)
		{
			this.RefreshFieldNavigator();
		}

		private void OnSubTextPartCreated2(
		    object sender,
		    NorvoZo.SubTextPartEventArgs e)
		{
			this.RefreshFieldNavigator();
		}

		private void OnEditModeChanged(
		    object sender,
		    global::System.ComponentModel.PropertyChangedEventArgs e)
		{
			// The engine's PropertyChanged covers many properties, so only the EditMode change is
			// forwarded to the client.
			if (e.PropertyName == "EditMode")
			{
				this.SendEditMode();
			}
		}

		private void OnShowErrorMessage(
		    object sender,
		    NorvoZo.ServerVisualisation.ShowErrorMessageEventArgs e)
		{
			this.ShowMessageBox(e.Caption, e.ErrorMessage);
		}

		private void OnTrackedChangesChanged(
		    object sender,
		    object e)
		{
		    // Shared by the create and delete events, it sends the total count after the change
		    // rather than the single change. For example, three changes and one deletion send 2.
		    SendCommand(NorvoZo.Web.Server.ServerCommand.TrackedChangesCount, 
                this.textViewGenerator.TrackedChanges.Count);
		}

		private void SubscribeEvents()
		{
			// Wires every engine, view and viewport event to its handler. It dereferences
			// viewport, so it must run after InitializeViews has created the viewers, which is why
			// it is the last step inside that lock. Calling it twice would attach every handler
			// twice.
			this.textViewGenerator.DocumentSizeChanged += new global::NorvoZo.ServerVisualisation.DocumentSizeChangedEventHandler(
		        this.OnDocumentSizeChanged2);
			this.textViewGenerator.InputPositionChanged += new global::System.EventHandler(this.OnTablesChanged);
			this.textViewGenerator.PageFormatChanged += new global::System.EventHandler(this.OnViewRefreshed);
			this.textViewGenerator.CaretStateChanged += new global::NorvoZo.ServerVisualisation.CaretStateEventHandler(
		        this.OnCaretStateChanged);
			this.textViewGenerator.TextContextMenuOpening += new global::NorvoZo.ServerVisualisation.TextContextMenuEventHandler(
		        this.OnContextMenuOpening);
			this.textViewGenerator.DrawShape += new global::NorvoZo.ServerVisualisation.DrawShapeEventHandler(this.OnDrawShape);
			this.textViewGenerator.View.AutoHScroll += new global::System.EventHandler(this.OnLayoutChanged);
			this.textViewGenerator.View.AutoVScroll += new global::System.EventHandler(this.OnPageChanged);
			this.textViewGenerator.View.Zoomed += new global::System.EventHandler(this.OnZoomChanged);
			this.textViewGenerator.DocumentLinkClicked += new global::NorvoZo.DocumentLinkEventHandler(
		        this.OnDocumentLinkClicked2);
			this.textViewGenerator.HypertextLinkClicked += new global::NorvoZo.HypertextLinkEventHandler(
		        this.OnHypertextLinkClicked2);
			this.textViewGenerator.HeaderFooterActivated += new global::NorvoZo.HeaderFooterEventHandler(
		        this.OnHeaderFooterActivated2);
			this.textViewGenerator.HeaderFooterDeactivated += new global::NorvoZo.HeaderFooterEventHandler(
		        this.OnHeaderFooterDeactivated2);
			this.textViewGenerator.TextFieldClicked += new global::NorvoZo.TextFieldEventHandler(
		        this.OnTextFieldClicked2);
			this.textViewGenerator.TextFieldEntered += new global::NorvoZo.TextFieldEventHandler(
		        this.OnTextFieldEntered2);
			this.textViewGenerator.TextFieldLeft += new global::NorvoZo.TextFieldEventHandler(this.OnTextFieldLeft2);
			this.textViewGenerator.TextFieldDeleted += new global::NorvoZo.TextFieldEventHandler(
		        this.OnTextFieldDeleted2);
			this.textViewGenerator.TextFieldCreated += new global::NorvoZo.TextFieldEventHandler(
		        this.OnTextFieldCreated2);
			this.textViewGenerator.SubTextPartEntered += new global::NorvoZo.SubTextPartEventHandler(
		        this.OnSubTextPartEntered2);
			this.textViewGenerator.SubTextPartLeft += new global::NorvoZo.SubTextPartEventHandler(
		        this.OnSubTextPartLeft2);
			this.textViewGenerator.SubTextPartCreated += new global::NorvoZo.SubTextPartEventHandler(
		        this.OnSubTextPartCreated2);
			this.textViewGenerator.SubTextPartDeleted += new global::NorvoZo.SubTextPartEventHandler(
		        this.OnSubTextPartDeleted2);
			// DocumentLoaded and ContentsReset go to handlers that do the same three steps, so
			// both a fresh load and a reset clear the active form field and resend permissions and
			// status.
			this.textViewGenerator.DocumentLoaded += new global::System.EventHandler(this.OnDocumentLoaded);
			this.textViewGenerator.ContentsReset += new global::System.EventHandler(this.OnContentsReset);
			this.textViewGenerator.PropertyChanged += new global::System.ComponentModel.PropertyChangedEventHandler(
		        this.OnEditModeChanged);
			this.textViewGenerator.ShowDialogBox += new global::NorvoZo.ServerVisualisation.ShowDialogBoxEventHandler(
		        this.OnShowDialogBox);
			this.textViewGenerator.ShowErrorMessage += new global::NorvoZo.ServerVisualisation.ShowErrorMessageEventHandler(
		        this.OnShowErrorMessage);
			this.textViewGenerator.DrawCombobox += new global::NorvoZo.ServerVisualisation.DrawComboboxEventHandler(
		        this.OnDrawCombobox);
			this.textViewGenerator.RemoveCombobox += new global::System.EventHandler(this.OnRemoveCombobox);
			this.textViewGenerator.DrawDateControl += new global::NorvoZo.ServerVisualisation.DrawDateControlEventHandler(
		        this.OnDrawDateControl);
			this.textViewGenerator.RemoveDateControl += new global::System.EventHandler(this.OnDatePickerClosed);
			this.textViewGenerator.TextFrameActivated += new global::NorvoZo.TextFrameEventHandler(
		        this.OnTextFrameActivated2);
			this.textViewGenerator.TextFrameDeactivated += new global::NorvoZo.TextFrameEventHandler(
		        this.OnTextFrameDeactivated2);
			this.textViewGenerator.FootnoteSectionActivated += new global::System.EventHandler(this.OnFootnoteSectionActivated2);
			this.textViewGenerator.FootnoteSectionDeactivated += new global::System.EventHandler(this.OnFootnoteSectionDeactivated2);
			this.textViewGenerator.TrackedChangeCreated += new global::NorvoZo.TrackedChangeEventHandler(
		        this.OnTrackedChangesChanged);
			this.textViewGenerator.TrackedChangeDeleted += new global::NorvoZo.TrackedChangeEventHandler(
		        this.OnTrackedChangesChanged);
			this.textViewGenerator.CommentCreated += new global::NorvoZo.CommentEventHandler(this.OnCommentsChanged);
			this.textViewGenerator.CommentChanged += new global::NorvoZo.CommentEventHandler(this.OnCommentsChanged);
			this.textViewGenerator.CommentDeleted += new global::NorvoZo.CommentEventHandler(this.OnCommentsChanged);
			this.textViewGenerator.CommentedTextEntered += new global::NorvoZo.CommentEventHandler(
		        this.OnCommentActivated);
			this.textViewGenerator.CommentedTextLeft += new global::NorvoZo.CommentEventHandler(
		        this.OnCommentDeactivated);
			// Image acknowledgements come from the viewport rather than the engine, so this
			// handler depends on viewport already existing.
			this.viewport.ImageAckReceived += new global::System.EventHandler(this.HandleImageAckEvent);
		}

		private void OnContentsReset(
		    object sender,
		    global::System.EventArgs e)
		{
			this.activeFormField = null;
			this.SendDocumentPermissions();
			RefreshStatus();
		}

		private void OnDocumentLoaded(
		    object sender,
		    global::System.EventArgs e)
		{
			this.activeFormField = null;
			this.SendDocumentPermissions();
			RefreshStatus();
		}

		private int ViewStateFlags
		{
			get
			{
				// Each capability sets its own power-of-two bit, so the result is a sum of
				// distinct bits. For example, copy, undo and object selection enabled give 1 | 4 |
				// 16384 = 16389. The bits are not tested in ascending order (paste is 2, table
				// grid lines are 128), so match by value, not by position.
				var flags = 0;
				if (this.textViewGenerator.CanCopy)
				{
					flags |= 1;
				}
				if (this.textViewGenerator.CanUndo)
				{
					flags |= 4;
				}
				if (this.textViewGenerator.CanRedo)
				{
					flags |= 8;
				}
				if (this.textViewGenerator.CanPaste)
				{
					flags |= 2;
				}
				if (this.textViewGenerator.ControlChars)
				{
					flags |= 16;
				}
				if (this.HasPrimaryHeadersFooters())
				{
					flags |= 32;
				}
				if (this.HasSecondaryHeadersFooters())
				{
					flags |= 64;
				}
				if (this.textViewGenerator.DocumentTargetMarkers)
				{
					flags |= 256;
				}
				if (((global::NorvoZo.ServerObteZo) this.textViewGenerator).Tables.GridLines)
				{
					flags |= 128;
				}
				if (this.textViewGenerator.DrawingMarkerLines)
				{
					flags |= 512;
				}
				if (this.textViewGenerator.TextFrameMarkerLines)
				{
					flags |= 1024;
				}
				if (this.textViewGenerator.PermanentControlChars.HasFlag(
				    NorvoZo.PermanentControlChar.AlwaysDisplayWhitepaceSymbols))
				{
					flags |= 8192;
				}
				// Bit 2048 reflects contextMenuEnabled, the same field exposed through
				// ShowMarkers.
				if (this.contextMenuEnabled)
				{
					flags |= 2048;
				}
				if (this.fieldsEditable)
				{
					flags |= 4096;
				}
				if (this.textViewGenerator.SelectObjects)
				{
					flags |= 16384;
				}
				return flags;
			}
		}

		internal void SendTextViewLocation()
		{
			// Sends the component type as an int together with the current flag set and the view's
			// location, so one message carries both position and capability state.
			SendCommand(global::NorvoZo.Web.Server.ServerCommand.TextViewLocation, 
                (int) this.viewport.ComponentType, this.ViewStateFlags, this.ObteZo.View.Location);
		}

		internal void SendItem(
		    global::NorvoZo.Web.Server.ItemType a,
		    bool b = false)
		{
			object o = null;

			// The builders read the engine's current item at the input position, so the payload
			// reflects the caret at call time.
			switch(a)
			{
			case global::NorvoZo.Web.Server.ItemType.HypertextLink:
			case global::NorvoZo.Web.Server.ItemType.DocumentLink:
			case global::NorvoZo.Web.Server.ItemType.Link:
				// GetLinkItem may change itemType, so the command sent below carries the resolved link
				// type.
				o = this.GetLinkItem(ref a);
				break;
			case global::NorvoZo.Web.Server.ItemType.FieldAdapter:
				o = this.GetApplicationFieldItem();
				break;
			case global::NorvoZo.Web.Server.ItemType.TextField:
				o = this.GetTextFieldItem();
				break;
			case global::NorvoZo.Web.Server.ItemType.MergeBlock:
				o = this.GetMergeBlockItem();
				break;
			default:
				// For an unknown type, a message is logged and the command below is still sent,
				// with a null payload.
				global::System.Console.WriteLine(
				    "GetItem(): Unknown item type \"" + a.ToString() + "\".");
				break;
			}

			// The item type is sent after any change GetLinkItem made to it, and the bool becomes
			// 1 or 0.
			SendCommand(global::NorvoZo.Web.Server.ServerCommand.GetItem, 
                (int) a, b ? 1 : 0, o);
		}

		private object GetMergeBlockItem()
		{
			// Returns null when there is no current SubTextPart or its name lacks the merge block
			// prefix. See CreateMergeBlockData.
			return CreateMergeBlockData(((global::NorvoZo.ServerObteZo) this.ObteZo).SubTextParts.GetItem());
		}

		private object GetTextFieldItem()
		{
			// A plain text field at the input position wins. Only when none exists does the
			// current application field serve as the fallback.
			var textField = ((global::NorvoZo.ServerObteZo) this.ObteZo).TextFields.GetItem();
			if (null == textField)
			{
				textField = ((global::NorvoZo.ServerObteZo) this.ObteZo).ApplicationFields.GetItem();
			}
			return GetTextFieldValues(textField);
		}

		private object GetApplicationFieldItem()
		{
			return ((global::NorvoZo.ServerObteZo) this.ObteZo).ApplicationFields.GetItem().GetDetails();
		}

		private object GetLinkItem(
		    ref global::NorvoZo.Web.Server.ItemType itemType)
		{
			object linkData = null;
			var documentLink = ((global::NorvoZo.ServerObteZo) this.ObteZo).DocumentLinks.GetItem();
			var hypertextLink = ((global::NorvoZo.ServerObteZo) this.ObteZo).HypertextLinks.GetItem();
			// A hypertext link is preferred unless the caller asked for DocumentLink explicitly.
			// For example, a Link request with both kinds present returns HypertextLinkData and
			// rewrites itemType to HypertextLink. When neither branch matches, the result is null
			// and itemType is unchanged.
			if ((null != hypertextLink)
				&& itemType != global::NorvoZo.Web.Server.ItemType.DocumentLink)
			{
				linkData = new global::HypertextLinkData<string, string>(hypertextLink.Text, hypertextLink.Target);
				itemType = global::NorvoZo.Web.Server.ItemType.HypertextLink;
			}
			else if ((null != documentLink) && 0 != (int) itemType)
			{
				linkData = new global::DocumentLinkData<string, string>(documentLink.Text, documentLink.DocumentTarget.TargetName);
				itemType = global::NorvoZo.Web.Server.ItemType.DocumentLink;
			}
			return linkData;
		}

		internal void SendInputPosition()
		{
		    // The client receives one dictionary holding an "InputPosition" entry, an "IsInTable"
		    // flag and, only inside a table, a "Table" sub-dictionary, together with the current
		    // view flags.
		    var state = new global::System.Collections.Generic.Dictionary<string, object>();
			AddInputPosition(state);
			AddTableState(state);
		    SendCommand(NorvoZo.Web.Server.ServerCommand.InputPositionChanged, 
                this.ViewStateFlags, state);
		}

		private void AddInputPosition(global::System.Collections.Generic.Dictionary<string, object> state)
		{
		    // All five values are read from the same InputPosition at the time of the call:
		    // column, line, page, section and text position.
		    state["InputPosition"] = new global::InputPositionData<int, int, int, int, int>(
		        ((global::NorvoZo.ServerObteZo) this.ObteZo).InputPosition.Column, 
                ((global::NorvoZo.ServerObteZo) this.ObteZo).InputPosition.Line, 
                ((global::NorvoZo.ServerObteZo) this.ObteZo).InputPosition.Page, 
                ((global::NorvoZo.ServerObteZo) this.ObteZo).InputPosition.Section, 
                ((global::NorvoZo.ServerObteZo) this.ObteZo).InputPosition.TextPosition);
		}

		private void AddTableState(global::System.Collections.Generic.Dictionary<string, object> state)
		{
		    // Setting the flag false first guarantees the key exists even when the caret is
		    // outside any table and the method returns early.
		    state["IsInTable"] = false;
		    var table = ((global::NorvoZo.ServerObteZo) this.textViewGenerator).Tables.GetItem();
		    if (null == table)
		    {
				return;
			}
		    // Every table capability is ANDed with the engine's general CanTableFormat. For
		    // example, table.CanSplit true with CanTableFormat false reports CanSplit as false.
		    var canTableFormat = this.textViewGenerator.CanTableFormat;
		    state["IsInTable"] = true;
		    var tableState = new 
                global::System.Collections.Generic.Dictionary<string, object>();
		    state["Table"] = tableState;
		    tableState["CanSplit"] = table.CanSplit & canTableFormat;
		    tableState["CanMergeCells"] = table.CanMergeCells & canTableFormat;
		    tableState["CanSplitCells"] = table.CanSplitCells & canTableFormat;
		    tableState["RowsCanAdd"] = table.Rows.CanAdd & canTableFormat;
		    tableState["ColsCanAdd"] = table.Columns.CanAdd & canTableFormat;
		    tableState["RowsCanRemove"] = table.Rows.CanRemove & canTableFormat;
		    tableState["ColsCanRemove"] = table.Columns.CanRemove & canTableFormat;
		}

		private void SendDocumentSize()
		{
			// Sends the stored viewSize field, not a freshly measured size, so that field must be
			// updated before this is called.
			SendCommand(global::NorvoZo.Web.Server.ServerCommand.DocumentSizeChanged, 
                this.viewSize);
		}

		private void SendTextFieldItem(
		    global::NorvoZo.TextField a,
		    bool b = false)
		{
			// Sends two GetItem commands, first with 6 and the field details, then with 14 and the
			// text field values. The client therefore gets both representations for a single field
			// event.
			var item = (a as global::NorvoZo.ApplicationField).GetDetails();
			SendCommand(global::NorvoZo.Web.Server.ServerCommand.GetItem, 
                6, b ? 1 : 0, item);
			item = GetTextFieldValues(a);
			SendCommand(global::NorvoZo.Web.Server.ServerCommand.GetItem, 
                14, b ? 1 : 0, item);
		}

		private static object CreateMergeBlockData(
		    global::NorvoZo.SubTextPart a)
		{
		    // The name is lowercased before the prefix test, but the substring is cut from the
		    // original name. For example, a name made of the prefix followed by "Orders" yields
		    // "Orders" with its casing kept. Names that are null-free but lack the prefix, and a
		    // null part, both give null.
		    if (!(null != a 
		        && a.Name.ToLower().StartsWith(
                    global::NorvoZo.DocumentServer.MailMerge.MergeBlockNamePrefix)))
		    {
		        return null;
		    }
		    return new global::MergeBlockData<string>(
				a.Name.Substring(global::NorvoZo.DocumentServer.MailMerge.MergeBlockNamePrefix.Length));
		}

		private void RefreshStatus()
		{
			// The field navigator is refreshed before the comments state. Most activation,
			// deactivation and load handlers funnel into this pair.
			RefreshFieldNavigator();
			RefreshCommentsState();
		}

		static EditorBridge()
		{
			// Static state is shared by every instance. In particular defaultZoom, set to 1 here,
			// also backs DevicePixelRatio and the zoom given to new TrackChangesViewer instances.
			randomSource = new global::System.Random();
			alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			activeRibbonTab = "";
			defaultZoom = 1d;
			// An array of registry key paths is stored in this static field.
			assemblyFolderKeys = new string[] {
				@"SOFTWARE\Microsoft\.NETFramework\v4.0.30319\AssemblyFoldersEx\",
				@"SOFTWARE\Microsoft\.NETFramework\v4.5\AssemblyFoldersEx\",
				@"SOFTWARE\Microsoft\.NETFramework\AssemblyFolders\"
			};
			activeColor = global::System.Drawing.Color.FromArgb(255, 57, 131, 197);
			bodyCellColor = global::System.Drawing.Color.FromArgb(255, 230, 230, 230);
		}

		public EditorBridge(global::System.IO.Stream stream)
            : base(stream)
		{
			// Only defaults and collections are set here. The rulers, status bar and viewers are
			// created later in InitializeViews, and no engine events are attached yet.
			this.initLock = new object();
			this.isActive = true;
			this.clipboardMode = global::Frames.ClipboardMode2.Default;
			// These load settings request form-field-style application fields and SubTextPart
			// merge blocks, matching what CreateMergeBlockData and the field navigator handlers
			// look for.
			this.loadSettings = new global::NorvoZo.LoadSettings {
                    ApplicationFieldFormat = global::NorvoZo.ApplicationFieldFormat.MSWordTXFormFields,
                    LoadSubTextParts = true,
                    ReportingMergeBlockFormat = global::NorvoZo.ReportingMergeBlockFormat.SubTextParts,
                };
			this.clipboardState = new ClipboardState(1, 0);
			this.pendingLock = new object();
			this.stateLock = new object();
			this.ribbonTabs = new global::System.Collections.Generic.Dictionary<string, global::NorvoZo.Web.Server.Process.Ribbon.RibbonTab>();
			this.ribbonTabList = new global::System.Collections.Generic.List<global::NorvoZo.Web.Server.Process.Ribbon.RibbonTab>();
			this.overlayControls = new global::System.Collections.Generic.Dictionary<string, global::NorvoZo.Web.Server.Process.OverlayControl>();
			// The bridge starts out marked as having no connection, and contextMenuEnabled starts
			// true, so flag 2048 is set until changed.
			this.connectionLost = true;
			this.contextMenuEnabled = true;
			this.isLayoutValid = true;
			this.allowedActions = new string[] {
			};
			this.dataLock = new object();
			this.highlightMergeFields = true;
			this.dataSourceManager = new global::NorvoZo.DocumentServer.DataSources.DataSourceManager();
			this.gridLinesEnabled = true;
			this.editMode = global::NorvoZo.EditMode.ReadAndSelect;
			this.imageBuffers = new global::System.Collections.Generic.List<byte[]>();
			this.documentState = new global::App.Overlays.DocumentExportSettings();
			// Spell-check setting changes on the document state trigger RefreshSpellChecking as
			// soon as the bridge is constructed.
			this.documentState.SpellCheckSettingsChanged += this.RefreshSpellChecking;
			this.rulerFormulaMode = global::NorvoZo.ServerVisualisation.RulerBarFormulaMode.Word;
			this.eventQueue = new global::System.Collections.Generic.List<global::Frames.DataContainer>();
		}

		public global::NorvoZo.ServerVisualisation.TextViewGenerator ObteZo
		{
			get
			{
				return this.textViewGenerator;
			}
		}

		internal global::DialogViewers.ImageViewer StatusBarViewer
		{
			get
			{
				return this.navigationPanel;
			}
		}

		public global::DialogViewers.ImageViewer HorizontalRulerViewer
		{
			get
			{
				return this.horRulerViewer;
			}
		}

		public global::DialogViewers.ImageViewer VerticalRulerHandler
		{
			get
			{
				return this.bookmarksPanel;
			}
		}

		internal global::NorvoZo.Web.Server.ApplicationMode ApplicationMode
		{
			get
			{
				return this.applicationMode;
			}
			set
			{
				// Every assignment sends SetAppMode and raises the change notification, even when
				// the value is unchanged.
				this.applicationMode = value;
				SendCommand(global::NorvoZo.Web.Server.ServerCommand.SetAppMode, 
                    (int) this.applicationMode);
				this.RaiseApplicationModeChanged();
			}
		}

		public bool ShowMarkers
		{
			get
			{
				return this.contextMenuEnabled;
			}
			set
			{
				this.contextMenuEnabled = value;
			}
		}

		public global::DialogViewers.TextComponentViewer TextViewHandler
		{
			get
			{
				return this.viewport;
			}
		}

		public static double DevicePixelRatio
		{
			get
			{
				return defaultZoom;
			}
			set
			{
				// The value is static, so it affects every bridge instance. Zero or negative
				// values throw, and defaultZoom keeps its previous value.
				if (value <= 0d)
				{
					throw new global::System.ArgumentOutOfRangeException(
					    "Device pixel ratio must be > 0.0.");
				}
				defaultZoom = value;
			}
		}

		public bool ExtraOptionsEnabled
		{
			get
			{
				return this.documentState.DocumentDirty;
			}
			set
			{
				this.documentState.DocumentDirty = value;
			}
		}

		public global::NorvoZo.Web.Server.SideBarType CurrentSideBar
		{
			get
			{
				return this.sideBarState.CurrentSideBar;
			}
			set
			{
				this.sideBarState.CurrentSideBar = value;
			}
		}

		public global::NorvoZo.Web.Server.SideBarType ToggledSideBar
		{
			get
			{
				return this.sideBarState.ToggledSideBar;
			}
			set
			{
				this.sideBarState.ToggledSideBar = value;
			}
		}

		public bool IsToolbarVisible
		{
			get
			{
				return isSidebarVisible;
			}
			set
			{
				isSidebarVisible = value;
			}
		}

		private void InitializeSideBars()
		{
			// ApplicationMode is assigned before sideBarState exists, so its setter's SendCommand
			// and notification run without a side-bar state. The three side-bar handlers are
			// attached right after creation, so no earlier state change reaches them.
			this.dialogResourceSender = new global::ClientDialogs.DialogResourceSender(this);
			this.ApplicationMode = global::NorvoZo.Web.Server.ApplicationMode.Normal;
			this.sideBarState = new global::SideBars.SideBarState(this);
			this.sideBarState.Clicked += new global::System.EventHandler(this.OnSideBarVisibilityToggled);
			this.sideBarState.IsToggledChanged += new global::System.EventHandler(this.OnSideBarTypeChanged);
			this.sideBarState.CurrentSideBarChanged += new global::System.EventHandler(this.OnSideBarStateChanged);
			this.RegisterEnumTypes();
		}

		/// <summary>
		/// dpi is the resolution in dots per inch, defaulting to 96, and it is applied to both rulers
		/// and the status bar.
		/// </summary>
		private void InitializeViews(int dpi = 96)
		{
			// The lock keeps generator creation and disposal from interleaving, because
			// DisposeResources takes the same dataLock. This method also requires
			// textViewGenerator to be set already, since it dereferences it.
			lock (this.dataLock)
			{
				this.horizontalRuler = new global::NorvoZo.ServerVisualisation.RulerBarViewGenerator();
				this.verticalRuler = new global::NorvoZo.ServerVisualisation.RulerBarViewGenerator();
				this.statusBarGenerator = new global::NorvoZo.ServerVisualisation.StatusBarViewGenerator();
				// Each generator is created before any property is assigned to it.
				this.horizontalRuler.Create();
				this.verticalRuler.Create();
				this.statusBarGenerator.Create();
				int resolution;
				// The chained assignment gives the status bar and both rulers the same resolution.
				// For example, the default 96 is set three times.
				this.verticalRuler.Resolution = (resolution = (this.statusBarGenerator.Resolution = dpi));
				this.horizontalRuler.Resolution = resolution;
				this.rulerFormulaMode = this.horizontalRuler.FormulaMode;
				this.statusBarGenerator.SectionText = NorvoZo.Web.Server.Process.Properties.Resources.SECTION_TEXT;
				this.statusBarGenerator.PageText = NorvoZo.Web.Server.Process.Properties.Resources.PAGE_TEXT;
				this.statusBarGenerator.LineText = NorvoZo.Web.Server.Process.Properties.Resources.LINE_TEXT;
				this.statusBarGenerator.ColumnText = NorvoZo.Web.Server.Process.Properties.Resources.COLUMN_TEXT;
				this.statusBarGenerator.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8f);
				this.textViewGenerator.StatusBar = this.statusBarGenerator;
				this.textViewGenerator.RulerBar = this.horizontalRuler;
				this.textViewGenerator.VerticalRulerBar = this.verticalRuler;
				this.textViewGenerator.AllowDrag = (this.textViewGenerator.AllowDrop = true);
				this.ApplyDisplayColor(global::System.Drawing.Color.White);
				this.ApplyStatusBarColorTheme(global::System.Drawing.Color.FromArgb(2840218));
				// Each viewer wraps one generator's view and input under its own component type.
				// The vertical ruler's viewer is stored in bookmarksPanel and the status bar's in
				// navigationPanel.
				this.viewport = new global::DialogViewers.TextComponentViewer(this.ObteZo, 
                    global::NorvoZo.Web.Server.ComponentType.TextView, this);
				this.horRulerViewer = new global::DialogViewers.ImageViewer(this.horizontalRuler.View, this.horizontalRuler.UserInput, 
                    global::NorvoZo.Web.Server.ComponentType.HorRuler, this);
				this.bookmarksPanel = new global::DialogViewers.ImageViewer(this.verticalRuler.View, this.verticalRuler.UserInput, 
                    global::NorvoZo.Web.Server.ComponentType.VertRuler, this);
				this.navigationPanel = new global::DialogViewers.ImageViewer(this.statusBarGenerator.View, this.statusBarGenerator.UserInput, 
                    global::NorvoZo.Web.Server.ComponentType.StatusBar, this);
				this.SubscribeEvents();
			}
			// These run outside the lock, after SubscribeEvents, so any change notifications they
			// trigger already reach the attached handlers.
			this.textViewGenerator.DocumentTargetMarkers = true;
			this.textViewGenerator.DrawingMarkerLines = true;
			this.ViewActivation = global::NorvoZo.ServerVisualisation.ActivationState.Server;
			this.SendServerEvent();
		}

		internal void EnsureSideBarController()
		{
			// The viewer is created lazily and at most once. Later calls reuse it until
			// ReleaseSideBarController clears the field.
			if (null == this.trackChangesViewer)
			{
				this.trackChangesViewer = new global::DialogViewers.TrackChangesViewer(this.ObteZo, this, defaultZoom);
			}
		}

		internal void ReleaseSideBarController()
		{
			if (this.trackChangesViewer == null)
			{
				return;
			}
			this.trackChangesViewer.Dispose();
			this.trackChangesViewer = null;
			// The toggle is cleared only when the track-changes bar is the toggled one, but
			// SideBarClosed is raised for TrackChanges either way once a viewer existed.
			if (this.sideBarState.ToggledSideBar == global::NorvoZo.Web.Server.SideBarType.TrackChanges)
			{
				this.sideBarState.IsToggled = false;
			}
			this.RaiseSideBarClosed(global::NorvoZo.Web.Server.SideBarType.TrackChanges);
		}

		public void Dispose()
		{
			this.DisposeResources(true);
		}

		protected virtual void DisposeResources(bool disposing)
		{
			// Repeated calls do nothing. Generators are released only when disposing is true, and each
			// field is set to null so later null checks see it as gone.
			if (!this.isDisposed)
			{
				if (disposing)
				{
					lock (this.dataLock)
					{
						if (null != this.horizontalRuler)
						{
							this.horizontalRuler.Dispose();
							this.horizontalRuler = null;
						}
						if (null != this.verticalRuler)
						{
							this.verticalRuler.Dispose();
							this.verticalRuler = null;
						}
						if (this.statusBarGenerator != null)
						{
							this.statusBarGenerator.Dispose();
							this.statusBarGenerator = null;
						}
						// The text view generator is released last, after the rulers and status
						// bar that were attached to it.
						if (null != this.textViewGenerator)
						{
							this.textViewGenerator.Dispose();
							this.textViewGenerator = null;
						}
					}
				}
				this.isDisposed = true;
			}
		}

		internal void ShowHorizontalRulerBarCommand()
		{
			this.SendShowHorizontalRulerBar();
		}

		internal void HideHorizontalRulerBarCommand()
		{
			this.SendHideHorizontalRulerBar();
		}

		internal void ShowVerticalRulerBarCommand()
		{
			this.SendShowVerticalRulerBar();
		}

		internal void HideVerticalRulerBarCommand()
		{
			this.SendHideVerticalRulerBar();
		}

		internal void ShowStatusBarCommand()
		{
			this.SendShowStatusBar();
		}

		internal void HideStatusBarCommand()
		{
			this.SendHideStatusBar();
		}

		private void ProcessQueuedEvents()
		{
			// Messages are dispatched in queue order and the queue is cleared only afterwards. If
			// DispatchMessage throws, every message stays queued, including those already
			// dispatched. Adding to eventQueue during the loop would make the List enumerator
			// throw.
			if (null == this.textViewGenerator)
			{
				throw new global::System.Exception(
				    "ProcessObteZoEventCommandBuffer(): Must not call this method while m_tx is null.");
			}
		    foreach (var message in eventQueue)
		    {
			    DispatchMessage(message);
		    }
		    eventQueue.Clear();
		}

		/// <summary>
		/// These accessors store subscribers in private delegate fields, which the Raise methods
		/// below invoke when at least one handler is attached.
		/// </summary>
		internal event global::System.EventHandler<global::NorvoZo.Web.Server.Process.GenericEventArgs<global::NorvoZo.Web.Server.SideBarType>> SideBarClosed
		{
			add
			{
				this.sideBarClosedHandlers += value;
			}
			remove
			{
				this.sideBarClosedHandlers -= value;
			}
		}

		internal event global::System.EventHandler Zoomed
		{
			add
			{
				this.zoomedHandlers += value;
			}
			remove
			{
				this.zoomedHandlers -= value;
			}
		}

		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				this.propertyChangedHandler += value;
			}
			remove
			{
				this.propertyChangedHandler -= value;
			}
		}

		protected virtual void RaiseSideBarClosed(global::NorvoZo.Web.Server.SideBarType sideBarType)
		{
			if (null != this.sideBarClosedHandlers)
			{
				this.sideBarClosedHandlers(this, new global::NorvoZo.Web.Server.Process.GenericEventArgs<global::NorvoZo.Web.Server.SideBarType>(sideBarType));
			}
		}

		protected virtual void RaiseZoomed()
		{
			if (null != this.zoomedHandlers)
			{
				this.zoomedHandlers(this, global::System.EventArgs.Empty);
			}
		}

		protected virtual void RaisePropertyChanged(string propertyName)
		{
			if (null != this.propertyChangedHandler)
			{
				this.propertyChangedHandler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}

		private void OnZoomChanged2(object sender, global::System.EventArgs e)
		{
			// Raises the Zoomed event and then a ZoomFactor property change, so property listeners
			// see the change after zoom listeners.
			this.RaiseZoomed();
			this.RaisePropertyChanged("ZoomFactor");
		}

		private void OnPropertyChangedRelay(
		    object sender,
		    global::System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Re-raises an incoming property change under the same name with this bridge as the
			// sender.
			this.RaisePropertyChanged(e.PropertyName);
		}
		
		private partial class ConditionData
		{
		    public NorvoZo.Instruction.InstructionTypes instructionType;

	        public object value;

	        public string stringValue;

	        public object elseValue;

	        public string stringElseValue;

	        public bool IsInitialInstruction;

	        public bool IsElseInstructionEnabled;

	        public bool IsFormFieldChangeInstruction;

	        public ConditionData(
	            System.Collections.Generic.Dictionary<string, object> a)
	        {
		        // Reads each entry by key and casts it directly. A missing key throws
		        // KeyNotFoundException and a value of the wrong type throws InvalidCastException.
		        var typeName = (string) a["type"];
		        
		        this.instructionType = typeName.ToEnumValue<NorvoZo.Instruction.InstructionTypes>(true);
		        
			    this.value = a["value"];
			    this.elseValue = a["elseValue"];
			    this.IsInitialInstruction = (bool) a["isInitial"];
			    this.IsElseInstructionEnabled = (bool) a["hasElsePath"];
			    this.IsFormFieldChangeInstruction = (bool) a["reactsToFormFieldChange"];

			    // For HyperlinkField instructions, value and elseValue are kept as objects and the
			    // string copies stay null. Every other type requires both values to be strings or
			    // null.
			    if (this.instructionType != NorvoZo.Instruction.InstructionTypes.HyperlinkField)
			    {
			        this.stringValue = (string) this.value;
			        this.stringElseValue = (string) this.elseValue;
			    }
		    }
		}
	}
}
