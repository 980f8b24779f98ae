/*
 * Shows and edits the document permissions of the text control in m_tx, and manages editable
 * regions assigned to individual users or to everyone. The control fields must be filled by
 * GetControlInstances before anything else touches them. Activate then binds button and control
 * events, adds the UsePassword flag to the edit mode and calls RefreshState, which copies
 * permission flags into toggle buttons and works out which groups are enabled or visible. Each
 * toggle handler flips its button, writes the matching permission, raises
 * DocumentPermissionChanged and recomputes whether protection can be enforced. The items cache of
 * entered regions sets the check marks in the users list, and checking or unchecking an entry adds
 * or removes a region for the current selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using NorvoZo.Web.Server.Process.Ribbon;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server;

using NorvoZo;
using Extensions = NorvoZo.Web.Server.Process.Ribbon.Extensions;

namespace App.Ribbon
{
	class PermissionsTab : RibbonTab
	{
		/// <summary>
		/// Backing delegate for DocumentPermissionChanged; the add and remove accessors change it
		/// with a compare-and-swap loop instead of a lock.
		/// </summary>
		private EventHandler<DocumentPermissionInfo> _DocumentPermissionChanged;

		private RibbonGroup2 ribbonGroupPermRestrictFmt;
		private RibbonButton btnAllowFmt;
		private RibbonButton btnAllowFmtSyles;
		private RibbonGroup2 ribbonGroupPermRestrictEdit;
		private RibbonButton btnAllowPrinting;
		private RibbonButton btnAllowCopy;
		private RibbonButton btnFillInFormFields;
		private RibbonButton btnReadOnly;
		private RibbonGroup2 ribbonGroupExceptionsAndUsers;
		private RibbonStringListBox2 lbUsers;
		private RibbonButton btnAddUsers;
		private RibbonGroup2 ribbonGroupPermEditRestrictedDoc;
		private RibbonButton btnEnforceProtection;
		private RibbonButton btnHighlightEditableRegions;
		private RibbonButton btnPrevEditableRegion;
		private RibbonButton btnNextEditableRegion;

		public event EventHandler<DocumentPermissionInfo> DocumentPermissionChanged
		{
			add
			{
				// Builds the combined delegate from the value read last and installs it only if
				// the field still holds that value. If another thread changed it in between,
				// CompareExchange returns the newer delegate and the loop retries with it.
				var handler = _DocumentPermissionChanged;
				EventHandler<DocumentPermissionInfo> prev;
				do
				{
					prev = handler;
					var updated = (EventHandler<DocumentPermissionInfo>)System.Delegate.Combine(prev, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _DocumentPermissionChanged, updated, prev);
				} while (handler != prev);
			}
			remove
			{
				var handler = _DocumentPermissionChanged;
				EventHandler<DocumentPermissionInfo> prev;
				do
				{
					prev = handler;
					// Same retry pattern as add; removing a handler that was never added leaves
					// the delegate as it was.
					var updated = (EventHandler<DocumentPermissionInfo>)System.Delegate.Remove(prev, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _DocumentPermissionChanged, updated, prev);
				} while (handler != prev);
			}
		}

		/// <summary>
		/// Names listed after the "all users" entry in lbUsers, so list index i matches userNames[i
		/// - 1].
		/// </summary>
		private List<string> userNames = new List<string>();
		/// <summary>
		/// Regions reported through the control's entered event and not yet reported as left or
		/// deleted; the check marks in lbUsers are computed from this list.
		/// </summary>
		private readonly List<EditableRegion> items = new List<EditableRegion>();

		/// <summary>
		/// Together with userscol this decides whether btnAddUsers is enabled and whether its
		/// dialog may open.
		/// </summary>
		private bool allUsers = true;
		private string[] userscol = new string[0];
		public PermissionsTab(
			Dictionary<string, object> configuration, App.Overlays.EditorBridge resources, int? context)
			: base(configuration, resources, context) { }

		/// <summary>
		/// The getter returns a copy. The setter rejects null, sorts with the default string
		/// comparer (for example {"b", "a"} becomes ["a", "b"]) and rebuilds the list box.
		/// </summary>
		public string[] SortedUserNames {
			get { return userNames.ToArray(); }
			set
			{
				if (value == null)
					throw new ArgumentException("PermissionsTab.UserNames: value must not be null.");
				userNames = new List<string>(value.OrderBy(s => s));
				OnUserNamesChanged();
			}
		}
		public bool PermissionsEnabled {
			get { return allUsers; }
			set
			{
				// The button is only re-evaluated when the flag actually changes; setting the
				// current value does nothing.
				if (value != allUsers)
				{
					allUsers = value;
					// Enabled when all users are allowed or at least one name is known; for
					// example false with an empty array disables it.
					btnAddUsers.Enabled = allUsers || userscol.Length > 0;
				}
			}
		}
		public string[] UserNames {
			get { return userscol; }
			set
			{
				// Null is stored as an empty array, so the Length checks in this class always have
				// an array to read.
				userscol = value ?? new string[0];
				btnAddUsers.Enabled = allUsers || userscol.Length > 0;
			}
		}

		public void Activate()
		{
			BindObteZoEvents();

			// The bitwise OR adds UsePassword and keeps whatever mode bits are already set.
			m_tx.EditMode |= EditMode.UsePassword;

			RefreshState(true);

			// RefreshState only toggles btnEnforceProtection while it is enabled; in any mode
			// other than plain Edit this call sets the toggle from the edit mode alone.
			if (m_tx.EditMode != EditMode.Edit)
				UpdateEditModeState();
		}
		/// <summary>
		/// Order matters: the permission toggles must be read first because EnableDisableButtons
		/// decides from them, the enforce toggle depends on that Enabled state, and
		/// SetDPButtonStates depends on the enforce toggle.
		/// </summary>
		public void RefreshState(bool only_regions = false)
		{
			UpdateFormattingRestrictionButtons();
			UpdateEditingRestrictionButtons();
			EnableDisableButtons();

			// UsePassword is masked out before the comparison, so ReadAndSelect | UsePassword
			// counts as enforced while Edit does not.
			btnEnforceProtection.IsToggled =
				btnEnforceProtection.Enabled && (m_tx.EditMode & ~EditMode.UsePassword) == EditMode.ReadAndSelect;
			// Called again because the call inside UpdateEditingRestrictionButtons saw the enforce
			// toggle before it was recomputed.
			SetDPButtonStates();
			EnableDisableNavigationButtons();
			LoadUserNames(only_regions);
		}

		private void UpdateFormattingRestrictionButtons()
		{
			btnAllowFmt.IsToggled = m_tx.DocumentPermissions.AllowFormatting;
			btnAllowFmtSyles.IsToggled = m_tx.DocumentPermissions.AllowFormattingStyles;
		}

		private void UpdateEditingRestrictionButtons()
		{
			btnReadOnly.IsToggled = m_tx.DocumentPermissions.ReadOnly;
			btnAllowPrinting.IsToggled = m_tx.DocumentPermissions.AllowPrinting;
			btnAllowCopy.IsToggled = m_tx.DocumentPermissions.AllowCopy;
			btnFillInFormFields.IsToggled = m_tx.DocumentPermissions.AllowEditingFormFields;
			UpdateRestrictMethod();
			SetDPButtonStates();
		}

		private void EnableDisableNavigationButtons()
		{
			// With no control the buttons stay enabled; otherwise they need at least one editable
			// region.
			EnableNavigationButtons(m_tx == null || m_tx.GetAllEditableRegions().Count() > 0);
		}

		private void EnableNavigationButtons(bool enable = true)
		{
			btnNextEditableRegion.Enabled = btnPrevEditableRegion.Enabled = enable;
		}

		public void LoadUserNames(bool only_regions = false)
		{
			if (m_tx == null)
				return;

			// Replaces the list with the control's names in the order the control returns them; no
			// sorting is done here.
			userNames = new List<string>(m_tx.GetUserNames());
			// When true, the region cache is emptied, so every user entry is unchecked until
			// regions are entered again.
			if (only_regions)
				items.Clear();

			OnUserNamesChanged();
			EnableDisableNavigationButtons();
		
		}

		private void OnUserNamesChanged()
		{
			// The localized "all users" entry always occupies index 0; that offset is why index 0
			// maps to an empty user name elsewhere.
			var values = new List<string> { "LABEL_AllUsersItem".ToLocalizedTXString() };
			values.AddRange(userNames);
			lbUsers.SetItems(values);

			UpdateAvailableUsersInControl();
		}
		private void UpdateAvailableUsersInControl()
		{
			// The "all users" entry is checked when some cached region has a null or empty user
			// name.
			lbUsers.Items[0].IsChecked = items.Any(
				r => string.IsNullOrEmpty(r.UserName));
			for (int i = 1; i < lbUsers.Items.Length; i++)
			{
				var item = lbUsers.Items[i];
				// A name is checked when some cached region belongs to that exact user name; the
				// comparison is case-sensitive.
				item.IsChecked = items.Any(r => r.UserName == item.Text);
			}
		}

		private void UpdateRestrictMethod()
		{
		}

		/// <summary>
		/// While protection is enforced both restriction groups are disabled. The users group is
		/// shown only when read-only is on and protection is not enforced.
		/// </summary>
		private void SetDPButtonStates()
		{
			ribbonGroupPermRestrictEdit.Enabled = ribbonGroupPermRestrictFmt.Enabled =
				!btnEnforceProtection.IsToggled;
			ribbonGroupExceptionsAndUsers.Visible = btnReadOnly.IsToggled &&
				!btnEnforceProtection.IsToggled;
		}

		/// <summary>
		/// The button state is the source: it is flipped, written to the permission, and the stored
		/// permission is then read back for the event. The other toggle handlers below follow the
		/// same pattern.
		/// </summary>
		private void ToggleFormatting(object sender, EventArgs args)
		{
			btnAllowFmt.IsToggled ^= true;
			m_tx.DocumentPermissions.AllowFormatting = btnAllowFmt.IsToggled;
			OnDocumentPermissionChanged(DocumentPermissionsProperty.AllowFormatting,
				m_tx.DocumentPermissions.AllowFormatting);
			EnableDisableButtons();
		}

		private void ToggleFormattingStyles(object sender, EventArgs args)
		{
			btnAllowFmtSyles.IsToggled ^= true;
			m_tx.DocumentPermissions.AllowFormattingStyles = btnAllowFmtSyles.IsToggled;
			OnDocumentPermissionChanged(DocumentPermissionsProperty.AllowFormattingStyles,
				m_tx.DocumentPermissions.AllowFormattingStyles);
			EnableDisableButtons();
		}

		private void ToggleAllowCopy(object sender, EventArgs args)
		{
			btnAllowCopy.IsToggled ^= true;
			m_tx.DocumentPermissions.AllowCopy = btnAllowCopy.IsToggled;
			OnDocumentPermissionChanged(DocumentPermissionsProperty.AllowCopy,
				m_tx.DocumentPermissions.AllowCopy);
			EnableDisableButtons();
		}

		private void ToggleFormFieldEditing(object sender, EventArgs args)
		{
			btnFillInFormFields.IsToggled ^= true;
			m_tx.DocumentPermissions.AllowEditingFormFields = btnFillInFormFields.IsToggled;
			OnDocumentPermissionChanged(DocumentPermissionsProperty.AllowEditingFormFields,
				m_tx.DocumentPermissions.AllowEditingFormFields);
			EnableDisableButtons();
		}

		private void ToggleAllowPrinting(object sender, EventArgs args)
		{
			btnAllowPrinting.IsToggled ^= true;
			m_tx.DocumentPermissions.AllowPrinting = btnAllowPrinting.IsToggled;
			OnDocumentPermissionChanged(DocumentPermissionsProperty.AllowPrinting,
				m_tx.DocumentPermissions.AllowPrinting);
			EnableDisableButtons();
		}
		/// <summary>
		/// Read-only also controls whether the users group is visible, so the group states are
		/// refreshed in addition to the enforce button.
		/// </summary>
		private void ToggleReadonly(object sender, EventArgs args)
		{
			btnReadOnly.IsToggled ^= true;
			m_tx.DocumentPermissions.ReadOnly = btnReadOnly.IsToggled;
			OnDocumentPermissionChanged(DocumentPermissionsProperty.ReadOnly,
				m_tx.DocumentPermissions.ReadOnly);

			UpdateRestrictMethod();
			SetDPButtonStates();
			EnableDisableButtons();
		}

		private void ShowIndividualUsersDialog(object sender, EventArgs args)
		{
			// Same condition that enables btnAddUsers, so a click on a disabled button still opens
			// nothing.
			if (!allUsers && userscol.Length == 0)
				return;

			OnRequestShowDialog(DialogCategory.HTMLDialog, 28, 0);
		}


		private void ToggleHighlight(object sender, EventArgs args)
		{
			btnHighlightEditableRegions.IsToggled ^= true;
			// Maps the toggle to Always when on and Never when off; other highlight modes are
			// never set from this tab.
			m_tx.EditableRegionHighlightMode = 
				btnHighlightEditableRegions.IsToggled ?
				HighlightMode.Always : HighlightMode.Never;
		}

		private void ToggleEnforceProtection(object sender, EventArgs args)
		{
			// The button is not flipped here. When the control reports the EditMode change,
			// TX_PropertyChanged calls UpdateEditModeState, which sets the button to match the new
			// mode.
			m_tx.EditMode = (!btnEnforceProtection.IsToggled) ?
				EditMode.ReadAndSelect | EditMode.UsePassword : EditMode.Edit;
		}
		private void ScrollToPrevEditableRegion(object sender, EventArgs args)
		{
			var regions = GetKnownEditableRegions();
			// Takes the last region, in collection order, that ends before the caret. For example,
			// with the caret at 10, a region at Start 3 with Length 5 ends at 8, which is less
			// than 11, so it qualifies. If none qualifies, the search wraps to the last region.
			var curr = regions.LastOrDefault(e =>
				e.Start + e.Length < ((ServerObteZo)m_tx).InputPosition.TextPosition + 1);
			if (curr == null)
				curr = regions.LastOrDefault();
			if (curr != null)
				curr.ScrollTo();
		}

		private void ScrollToNextEditableRegion(object sender, EventArgs args)
		{
			var regions = GetKnownEditableRegions();
			// Takes the first region starting after caret + 1, for example Start 12 when the caret
			// is at 10, and wraps to the first region when none qualifies.
			var curr = regions.FirstOrDefault(e =>
				e.Start > ((ServerObteZo)m_tx).InputPosition.TextPosition + 1);
			if (curr == null)
				curr = regions.FirstOrDefault();
			if (curr != null)
				curr.ScrollTo();
		}

		private IEnumerable<EditableRegion> GetKnownEditableRegions()
		{
			// Without enforced protection every region is reachable. With it, only regions for
			// everyone or for names in the control's UserNames are.
			if (!btnEnforceProtection.IsToggled)
				return m_tx.GetAllEditableRegions();

			var userNames = m_tx.UserNames ?? new string[0];
			return m_tx.GetAllEditableRegions().Where(r =>
				string.IsNullOrEmpty(r.UserName) || userNames.Contains(r.UserName));
		}

		/// <summary>
		/// The new check state of the entry decides the action: checking adds a region for the
		/// selection and unchecking removes one.
		/// </summary>
		private void OnFilterClicked(object sender, ItemIndexEventArgs args)
		{
			if (args.Descriptor.IsChecked)
				AddEditableRegionsForUser(args.Descriptor, args.Index);
			else
				RemoveEditableRegionsForUser(args.Descriptor, args.Index);

			EnableDisableNavigationButtons();
		}


		private void AddEditableRegionsForUser(StringListItem2 item, int selectionIndex)
		{
			// A region needs selected text; without it the check mark is undone so the list keeps
			// matching the document.
			if (((ServerObteZo)m_tx).Selection.Length == 0)
			{
				OnRequestShowClientMessageBox(
					"MSG_EDITABLE_REGION_NO_SELECTION_CAPTION".ToLocalizedTXString(),
					"MSG_EDITABLE_REGION_NO_SELECTION_TEXT".ToLocalizedTXString());
				item.IsChecked = false;
				return;
			}

			// Index 0 is the "all users" entry, stored as a region with an empty user name.
			var userName = (selectionIndex == 0) ? "" : item.Text;
			var region = new EditableRegion(userName, 0);
			var result = ((ServerObteZo)m_tx).EditableRegions.Add(region);
			// A failed add unchecks the entry; OnAddEditableRegionResult then shows the reason.
			if (result != EditableRegionCollection.AddResult.Ok)
				item.IsChecked = false;

			OnAddEditableRegionResult(result);
		}
		private void RemoveEditableRegionsForUser(StringListItem2 item, int selectionIndex)
		{
			// Removes the first cached region for that name from the cache first. The control's
			// Remove then receives whether text is currently selected, and any exception it throws
			// is caught and ignored after the cache entry is already gone.
			var userName = (selectionIndex == 0) ? "" : item.Text;
			var found = RemoveCachedEditableRegion(userName);
			if (found != null)
			{
				try {
					((ServerObteZo)m_tx).EditableRegions.Remove(found, (((ServerObteZo)m_tx).Selection.Length > 0));
				}
				catch
				{
				}
			}
		}

		protected override void TX_DocumentLoaded(object sender, EventArgs e)
		{
			base.TX_DocumentLoaded(sender, e);
			// Passes true so cached regions from the previous contents are cleared before the list
			// is rebuilt.
			RefreshState(true);
		}

		protected override void TX_ContentsReset(object sender, EventArgs e)
		{
			base.TX_ContentsReset(sender, e);
			RefreshState(true);
		}

		private void TX_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only EditMode changes are handled; every other property name is ignored.
			if (e.PropertyName == "EditMode")
				OnTX_EditModeChanged();
		}

		private void OnTX_EditModeChanged()
		{
			UpdateEditModeState();
		}

		public void UpdateEditModeState()
		{
			btnEnforceProtection.IsToggled = (m_tx.EditMode & ~EditMode.UsePassword) == EditMode.ReadAndSelect;
			SetDPButtonStates();
		}

		private void OnTX_EditableRegionEntered(object sender, EditableRegionEventArgs e)
		{
			// The region is added only once, compared with Extensions._Equals, so entering the
			// same region twice does not duplicate it.
			if (!items.Any(r => Extensions._Equals(r, e.EditableRegion)))
			{
				items.Add(e.EditableRegion);
				UpdateAvailableUsersInControl();
			}
		}

		private void OnTX_EditableRegionLeft(object sender, EditableRegionEventArgs e)
		{
			RemoveCachedEditableRegion(e.EditableRegion);
		}

		private EditableRegion RemoveCachedEditableRegion(string userName)
		{
			// A null or empty name matches a region with a null or empty user name; any other name
			// must match exactly. Returns the removed region, or null when nothing matched.
			var found = string.IsNullOrEmpty(userName) ?
				items.FirstOrDefault(r => string.IsNullOrEmpty(r.UserName)) :
				items.FirstOrDefault(r => r.UserName == userName);
			if (found != null)
			{
				items.Remove(found);
				UpdateAvailableUsersInControl();
			}
			return found;
		}

		private void RemoveCachedEditableRegion(EditableRegion region)
		{
			var found = items.FirstOrDefault(r => Extensions._Equals(r, region));
			if (found != null)
			{
				items.Remove(found);
				UpdateAvailableUsersInControl();
			}
		}

		private void OnTX_EditableRegionCreated(object sender, EditableRegionEventArgs e)
		{
			var userName = e.EditableRegion.UserName;
			// Only non-empty names that are not already listed are added, and the list is
			// re-sorted so the list box stays in order.
			if (!string.IsNullOrEmpty(userName) && !userNames.Contains(userName))
			{
				userNames.Add(userName);
				userNames = userNames.OrderBy(name => name).ToList();
				OnUserNamesChanged();
			}
		}

		private void OnTX_EditableRegionDeleted(object sender, EditableRegionEventArgs e)
		{
			RemoveCachedEditableRegion(e.EditableRegion);
		}


		/// <summary>
		/// Register for events raised by ObteZo
		/// </summary>
		private void BindObteZoEvents()
		{
			// Ribbon buttons are wired first, then the list box and the control's property and
			// region events.
			BindRibbonButtonEvents();

			lbUsers.ItemCheckChanged += OnFilterClicked;
			m_tx.PropertyChanged += TX_PropertyChanged;
			((ServerObteZo)m_tx).EditableRegionCreated += OnTX_EditableRegionCreated;
			((ServerObteZo)m_tx).EditableRegionDeleted += OnTX_EditableRegionDeleted;
			m_tx.EditableRegionEntered += OnTX_EditableRegionEntered;
			m_tx.EditableRegionLeft += OnTX_EditableRegionLeft;
		}

		private void BindRibbonButtonEvents()
		{
			BindRibbonToggleEvents();
			BindDialogCommandEvents();
			BindCommandEvents();
			BindCommandRelatedToEditableRegions();
		}

		private void BindRibbonToggleEvents()
		{
			btnAllowFmt.Clicked += ToggleFormatting;
			btnAllowFmtSyles.Clicked += ToggleFormattingStyles;
		}

		private void BindDialogCommandEvents()
		{
			btnAddUsers.Clicked += ShowIndividualUsersDialog;
		}

		private void BindCommandEvents()
		{
			btnReadOnly.Clicked += ToggleReadonly;
			btnAllowPrinting.Clicked += ToggleAllowPrinting;
			btnAllowCopy.Clicked += ToggleAllowCopy;
			btnFillInFormFields.Clicked += ToggleFormFieldEditing;
		}

		private void BindCommandRelatedToEditableRegions()
		{
			btnEnforceProtection.Clicked += ToggleEnforceProtection;
			btnHighlightEditableRegions.Clicked += ToggleHighlight;
			btnPrevEditableRegion.Clicked += ScrollToPrevEditableRegion;
			btnNextEditableRegion.Clicked += ScrollToNextEditableRegion;
		}

		private void EnableDisableButtons()
		{
			// Protection can be enforced only when at least one restriction is active. For
			// example, read-only off with all five allow toggles on disables the button, while
			// turning off AllowCopy alone enables it.
			btnEnforceProtection.Enabled = btnReadOnly.IsToggled || !btnAllowFmt.IsToggled ||
				!btnAllowFmtSyles.IsToggled || !btnAllowPrinting.IsToggled ||
				!btnAllowCopy.IsToggled || !btnFillInFormFields.IsToggled;
		}


		/// <summary>
		/// Event delegate for document permission change events.
		/// </summary>
		protected virtual void OnDocumentPermissionChanged(DocumentPermissionsProperty dp, bool value)
		{
			// Nothing is raised while no handler is subscribed.
			if (_DocumentPermissionChanged != null)
			{
				var args = new DocumentPermissionInfo(dp, value);
				_DocumentPermissionChanged(this, args);
			}
		}

		private void OnAddEditableRegionResult(EditableRegionCollection.AddResult result)
		{
			string caption = null, message = null;

			// Ok returns early. A result not covered by the switch leaves message null, so no box
			// is shown.
			if (result == EditableRegionCollection.AddResult.Ok) return;
			switch (result)
			{
				case EditableRegionCollection.AddResult.UnknownError:
					caption = "MSG_EDITABLE_REGION_UNKNOWN_ERROR_CAPTION";
					message = "MSG_EDITABLE_REGION_UNKNOWN_ERROR_TEXT";
					break;
				case EditableRegionCollection.AddResult.NoSelection:
					caption = "MSG_EDITABLE_REGION_NO_SELECTION_CAPTION";
					message = "MSG_EDITABLE_REGION_NO_SELECTION_TEXT";
					break;
				case EditableRegionCollection.AddResult.InvalidPosition:
					caption = "MSG_EDITABLE_REGION_POSITION_INVALID_CAPTION";
					message = "MSG_EDITABLE_REGION_POSITION_INVALID_TEXT";
					break;
				case EditableRegionCollection.AddResult.TooComplex:
					caption = "MSG_EDITABLE_REGION_TOO_COMPLEX_CAPTION";
					message = "MSG_EDITABLE_REGION_TOO_COMPLEX_TEXT";
					break;
			}

			if (message != null)
				OnRequestShowClientMessageBox(
					caption.ToLocalizedTXString(),
					message.ToLocalizedTXString());
		}

		/// <summary>
		/// Looks up each group and control by its key in the ribbon definition; lbUsers is taken
		/// from the group's ToggleButtons collection, every other control from Sections.
		/// </summary>
		protected override void GetControlInstances()
		{
			ribbonGroupPermRestrictFmt = Groups["ribbonGroupPermRestrictFmt"];
			btnAllowFmt = ribbonGroupPermRestrictFmt.Sections["btnAllowFmt"];
			btnAllowFmtSyles = ribbonGroupPermRestrictFmt.Sections["btnAllowFmtSyles"];

			ribbonGroupPermRestrictEdit = Groups["ribbonGroupPermRestrictEdit"];
			btnAllowPrinting = ribbonGroupPermRestrictEdit.Sections["btnAllowPrinting"];
			btnAllowCopy = ribbonGroupPermRestrictEdit.Sections["btnAllowCopy"];
			btnFillInFormFields = ribbonGroupPermRestrictEdit.Sections["btnFillInFormFields"];
			btnReadOnly = ribbonGroupPermRestrictEdit.Sections["btnReadOnly"];

			ribbonGroupExceptionsAndUsers = Groups["ribbonGroupExceptionsAndUsers"];
			lbUsers = ribbonGroupExceptionsAndUsers.ToggleButtons["lbUsers"];
			btnAddUsers = ribbonGroupExceptionsAndUsers.Sections["btnAddUsers"];

			ribbonGroupPermEditRestrictedDoc = Groups["ribbonGroupPermEditRestrictedDoc"];

			btnEnforceProtection = ribbonGroupPermEditRestrictedDoc.Sections["btnEnforceProtection"];
			btnHighlightEditableRegions = ribbonGroupPermEditRestrictedDoc.Sections["btnHighlightEditableRegions"];
			btnPrevEditableRegion = ribbonGroupPermEditRestrictedDoc.Sections["btnPrevEditableRegion"];
			btnNextEditableRegion = ribbonGroupPermEditRestrictedDoc.Sections["btnNextEditableRegion"];
		}
	}
}
