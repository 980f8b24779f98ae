/*
 * A ribbon tab that shows and edits a document control's permission flags: formatting, styles,
 * printing, copy, form fields, read-only, enforced protection and editable-region highlighting.
 * Assigning DocumentControl detaches the handlers from the previous control, attaches them to the
 * new one and refreshes every toggle. From then on, control events keep the checkboxes in step
 * with the document: document loaded, contents reset, EditMode changes, and regions created,
 * entered, left or deleted. The user list has one checkbox per distinct editable-region user name,
 * each tagged with a UserItem that records its current region. Checking a user adds a region at
 * the selection and unchecking removes it. Clicks on a toggle write the flag back to the control,
 * then call UpdateControlStates, which decides which controls are enabled and when the read-only
 * exceptions group is shown.
 */
using System;
using System.Resources;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Controls.Ribbon;
using App.Automation;

namespace NorvoZo.WPF
{
    /// <summary>
    /// Interaction logic for RibbonPermissionsTab.xaml
    /// </summary>
    public partial class RibbonPermissionsTab : RibbonTab
    {
		/// <summary>
		/// Has no members, so the first call in UpdateImages passes an empty set of items lacking
		/// small images.
		/// </summary>
		private enum NoSmallImageItems { }

        /// <summary>
        /// Unlike the public RibbonItem, this enum has no FillInFormFields entry and puts ReadOnly
        /// before AllowPrinting, so numeric values differ from index 4 on: ReadOnly is 4 here but 7
        /// in RibbonItem.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        internal enum InternalRibbonItem
        {
            TXITEM_RestrictFormattingGroup,
            TXITEM_AllowFormatting,
            TXITEM_AllowFormattingStyles,

            TXITEM_RestrictEditingGroup,

            TXITEM_ReadOnly,
            TXITEM_AllowPrinting,
            TXITEM_AllowCopy,

            TXITEM_ReadOnlyExceptionsGroup,
            TXITEM_Users,
            TXITEM_AddUsers,

            TXITEM_EditRestrictedDocumentGroup,
            TXITEM_EnforceProtection,

            TXITEM_HighlightEditableRegions,
            TXITEM_PreviousEditableRegion,
            TXITEM_NextEditableRegion,
        }

        /// <summary>
        /// Tab item ids
        /// </summary>
        public enum RibbonItem
        {
            /// <summary>
            /// RestrictFormatting
            /// </summary>
            TXITEM_RestrictFormattingGroup,

            /// <summary>
            /// AllowFormatting
            /// </summary>
            TXITEM_AllowFormatting,

            /// <summary>
            /// AllowFormattingStyles
            /// </summary>
            TXITEM_AllowFormattingStyles,

            /// <summary>
            /// RestrictEditing
            /// </summary>
            TXITEM_RestrictEditingGroup,

            /// <summary>
            /// AllowPrinting
            /// </summary>
            TXITEM_AllowPrinting,

            /// <summary>
            /// AllowCopy
            /// </summary>
            TXITEM_AllowCopy,

            /// <summary>
            /// FillInFormFields
            /// </summary>
            TXITEM_FillInFormFields,

            /// <summary>
            /// ReadOnly
            /// </summary>
            TXITEM_ReadOnly,

            /// <summary>
            /// ReadOnlyExceptions
            /// </summary>
            TXITEM_ReadOnlyExceptionsGroup,

            /// <summary>
            /// Users
            /// </summary>
            TXITEM_Users,

            /// <summary>
            /// AddUsers
            /// </summary>
            TXITEM_AddUsers,

            /// <summary>
            /// EditRestrictedDocument
            /// </summary>
            TXITEM_EditRestrictedDocumentGroup,

            /// <summary>
            /// EnforceProtection
            /// </summary>
            TXITEM_EnforceProtection,

            /// <summary>
            /// HighlightEditableRegions
            /// </summary>
            TXITEM_HighlightEditableRegions,

            /// <summary>
            /// PreviousEditableRegion
            /// </summary>
            TXITEM_PreviousEditableRegion,

            /// <summary>
            /// NextEditableRegion
            /// </summary>
            TXITEM_NextEditableRegion
        }

        /// <summary>
        /// Checkbox for the empty user name, which stands for all users. It is created once in the
        /// constructor and reused as the first entry of every rebuilt user list.
        /// </summary>
        private CheckBox _allUsersItem;
        /// <summary>
        /// The attached document control; null until DocumentControl is assigned, and the click
        /// handlers test it before use.
        /// </summary>
        private ObteZo _obteZo;
        /// <summary>
        /// Defaults to 96×96 and is replaced in OnTabLoaded by the device-space image of (96,96);
        /// at 150% scaling that gives (144,144).
        /// </summary>
        private Point _deviceDpi = new Point(96, 96);
        /// <summary>
        /// Every label, tooltip, key tip and error text in this tab is looked up by key through
        /// this manager.
        /// </summary>
        private ResourceManager _resourceManager = new ResourceManager(typeof(ObteZoCore));
        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        private string[] _registeredUserNames = new string[0];
        private bool _allowAddingUserNames = true;

        /// <summary>
        /// Compatible with WPF
        /// </summary>
        public RibbonPermissionsTab()
        {
            // Creates the controls declared in markup, such as usersListBox and the toggles; every
            // later line that uses them depends on this running first.
            InitializeComponent();

            KeyTip = _resourceManager.GetString("KEYTIP_PermissionsTab");
            Header = _resourceManager.GetString("HEADER_RibbonPermissionsTab");
            RibbonTabHelper.SetRibbonGroupsItemsText(this);

            // The empty name in the UserItem is what makes CreateUserCheckBox choose the all-users
            // tooltip, and what makes RefreshUserList file this box under the "" key.
            AllUsersItem = CreateUserCheckBox(_resourceManager.GetString("LABEL_AllUsersItem"), new UserItem(""));
            // The DPI is only known once the tab has a presentation source, so images are scaled
            // on Loaded rather than here.
            Loaded += OnTabLoaded;
        }

        internal CheckBox AllUsersItem
        {
            get { return _allUsersItem; }
            set { _allUsersItem = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="ObteZo"/>.
        /// </summary>
        internal ObteZo DocumentControl
        {
            get { return _obteZo; }
            // Order matters: DetachEvents runs while the field still holds the old control, so the
            // handlers come off the right object. RefreshAll runs even when the new value is null;
            // then only UpdateControlStates changes anything, because the other two refreshes
            // return early.
            set
            {
                if (_obteZo != null)
                {
                    DetachEvents();
                }

                _obteZo = value;

                if (_obteZo != null)
                {
                    AttachEvents();
                }

                RefreshAll();
            }
        }

        /// <summary>
        /// Each newly attached control has ReadOnly cleared before its events are hooked, its
        /// highlight mode is mirrored into the checkbox and the user list is rebuilt.
        /// </summary>
        void AttachEvents()
        {
            _obteZo.DocumentPermissions.ReadOnly = false;

            _obteZo.DocumentLoaded += OnDocumentLoaded;
            _obteZo.ContentsReset += OnContentsReset;
            _obteZo.PropertyChanged += OnControlPropertyChanged;
            _obteZo.EditableRegionCreated += OnEditableRegionCreated;
            _obteZo.EditableRegionEntered += OnEditableRegionEntered;
            _obteZo.EditableRegionLeft += OnEditableRegionLeft;
            // Deleting a region goes through the same handler as leaving one, so the region's user
            // gets unchecked in both cases.
            _obteZo.EditableRegionDeleted += OnEditableRegionLeft;

            highlightRegionsBox.IsChecked = (_obteZo.EditableRegionHighlightMode == HighlightMode.Always);

            RefreshUserList();
        }

        void DetachEvents()
        {
            _obteZo.DocumentLoaded -= OnDocumentLoaded;
            _obteZo.ContentsReset -= OnContentsReset;
            _obteZo.PropertyChanged -= OnControlPropertyChanged;
            _obteZo.EditableRegionCreated -= OnEditableRegionCreated;
            _obteZo.EditableRegionEntered -= OnEditableRegionEntered;
            _obteZo.EditableRegionLeft -= OnEditableRegionLeft;
            _obteZo.EditableRegionDeleted -= OnEditableRegionLeft;

            // Still runs after detaching; the list is rebuilt from _obteZo, which at this
            // point is the old control, because the setter replaces the field only afterwards.
            RefreshUserList();
        }

        /// <summary>
        /// With the <see cref="AllowAddingUserNames"/> property you can control if the user is able to custom user names. By default this property is set to <b>true</b>.
        /// </summary>
        public bool AllowAddingUserNames
        {
            get { return _allowAddingUserNames; }
            set { _allowAddingUserNames = value; }
        }

        /// <summary>
        /// You can store a list of predefined user names in the <see cref="RegisteredUserNames"/> property.
        /// </summary>
        public string[] RegisteredUserNames
        {
            get { return _registeredUserNames; }
            set { _registeredUserNames = value; }
        }

        /// <summary>
        /// If the tab is not connected to a presentation source, _deviceDpi stays at 96 and the
        /// images are not rescaled.
        /// </summary>
        void OnTabLoaded(object e, RoutedEventArgs s)
        {
            PresentationSource _source = PresentationSource.FromVisual(this);

            if (_source != null)
            {
                // Only the X component of the transformed point is passed on as the DPI for the
                // images.
                _deviceDpi = _source.CompositionTarget.TransformToDevice.Transform(new Point(96, 96));
                UpdateImages(_deviceDpi.X);
            }
        }

        /// <summary>
        /// Applies the highlight checkbox to the new document and clears ReadOnly only when the
        /// document opened in Edit mode. It then rebuilds the users, checks the user of the first
        /// region containing the input position, and refreshes the toggles.
        /// </summary>
        internal void OnDocumentLoaded(object e, System.EventArgs s)
        {
            ApplyHighlightMode();

            if (_obteZo.EditMode == EditMode.Edit)
            {
                _obteZo.DocumentPermissions.ReadOnly = false;
            }

            RefreshUserList();

            foreach (EditableRegion _editableRegion in _obteZo.EditableRegions)
            {
                // The loop stops at the first region around the input position, so at most one
                // user is checked by this pass beyond what RefreshUserList checked.
                if (CheckRegionAtInput(_editableRegion))
                {
                    break;
                }
            }

            RefreshAll();
        }

        /// <summary>
        /// Unlike OnDocumentLoaded, this clears ReadOnly whatever the current EditMode is.
        /// </summary>
        internal void OnContentsReset(object e, System.EventArgs s)
        {
            _obteZo.DocumentPermissions.ReadOnly = false;
            RefreshUserList();
            RefreshAll();
        }

        /// <summary>
        /// Adds a checkbox for the new region's user only if no list entry has that name yet, then
        /// checks it if the input position lies inside the region.
        /// </summary>
        void OnEditableRegionCreated(object e, EditableRegionEventArgs s)
        {
            AddUserItem(s.EditableRegion, true);
            CheckRegionAtInput(s.EditableRegion);
        }

        void OnEditableRegionEntered(object e, EditableRegionEventArgs s)
        {
            SetUserItemChecked(s.EditableRegion, true);
        }

        void OnEditableRegionLeft(object e, EditableRegionEventArgs s)
        {
            SetUserItemChecked(s.EditableRegion, false);
        }

        internal void OnControlPropertyChanged(object e, PropertyChangedEventArgs s)
        {
            if (s.PropertyName == "EditMode")
            {
                // ReadAndSelect, with or without UsePassword, counts as enforced; any other mode
                // leaves the toggle unchecked.
                enforceProtectionToggle.IsChecked = ((_obteZo.EditMode & ~EditMode.UsePassword) == EditMode.ReadAndSelect);
                // While protection is enforced, both restrict groups are disabled and the
                // exceptions group is hidden.
                SetProtectionState(enforceProtectionToggle.IsChecked.Value);
            }
        }

        /// <summary>
        /// Each Allow* handler below follows the same pattern: it copies its checkbox into the
        /// matching DocumentPermissions flag, then recomputes the enabled and visible states.
        /// </summary>
        void OnAllowFormattingClick(object e, RoutedEventArgs s)
        {
            if (_obteZo != null)
            {
                _obteZo.DocumentPermissions.AllowFormatting = allowFormattingBox.IsChecked.Value;
                UpdateControlStates();
            }
        }

        void OnAllowFormattingStylesClick(object e, RoutedEventArgs s)
        {
            if (_obteZo != null)
            {
                _obteZo.DocumentPermissions.AllowFormattingStyles = allowFormattingStylesBox.IsChecked.Value;
                UpdateControlStates();
            }
        }

        void OnAllowPrintingClick(object e, RoutedEventArgs s)
        {
            if (_obteZo != null)
            {

                _obteZo.DocumentPermissions.AllowPrinting = allowPrintingBox.IsChecked.Value;
                UpdateControlStates();
            }
        }

        void OnAllowCopyClick(object e, RoutedEventArgs s)
        {
            if (_obteZo != null)
            {
                _obteZo.DocumentPermissions.AllowCopy = allowCopyBox.IsChecked.Value;
                UpdateControlStates();
            }
        }

        void OnAllowEditingFormFieldsClick(object e, RoutedEventArgs s)
        {
            if (_obteZo != null)
            {

                _obteZo.DocumentPermissions.AllowEditingFormFields = allowEditingFormFieldsBox.IsChecked.Value;
                UpdateControlStates();
            }
        }

        void OnReadOnlyClick(object e, RoutedEventArgs s)
        {
            if (_obteZo != null)
            {
                // The assignment writes ReadOnly and yields the same value, which picks the
                // visibility. UpdateControlStates then recomputes it, also taking the enforce
                // toggle into account.
                readOnlyExceptionsGroup.Visibility = (DocumentControl.DocumentPermissions.ReadOnly = readOnlyToggle.IsChecked.Value) ? Visibility.Visible : Visibility.Collapsed;
                UpdateControlStates();
            }
        }

        /// <summary>
        /// The checkbox has already toggled when Click fires, so a checked state here means the
        /// user just ticked it.
        /// </summary>
        void OnUserItemClick(object e, System.EventArgs s)
        {
            CheckBox item = e as CheckBox;
            if (item != null)
            {
                UserItem _user = item.Tag as UserItem;

                if (item.IsChecked.Value)
                {
                    // The region is created for the tagged user's name, or the empty all-users
                    // name when the tag is not a UserItem.
                    var _createdEditableRegion = new EditableRegion(
                        _user != null ? _user.UserName : "", 0);

                    var _addResult = _obteZo.EditableRegions.Add(_createdEditableRegion);
                    // Overlapping is accepted as well as Success; any other result unticks the box
                    // and shows the matching message.
                    item.IsChecked = (_addResult == EditableRegionCollection.AddResult.Success || _addResult == EditableRegionCollection.AddResult.Overlapping);

                    if (item.IsChecked.Value)
                    {
                        _user.Region = _createdEditableRegion;
                    }
                    else
                    {
                        ShowAddResultError(_addResult);
                    }
                }
                else
                {
                    // Unchecking removes the region recorded on the UserItem; the second argument
                    // is true whenever the current selection is non-empty.
                    if (_user.Region != null)
                        _obteZo.EditableRegions.Remove(
                            _user.Region, _obteZo.Selection.Length > 0);
                }

                usersListBox.ScrollIntoView(item);
            }
        }

        /// <summary>
        /// Success returns at once. A result not listed in the switch, Overlapping among them,
        /// leaves errorText null, so no message box appears.
        /// </summary>
        void ShowAddResultError(EditableRegionCollection.AddResult e)
        {
            if (e == EditableRegionCollection.AddResult.Success)
            {
                return;
            }

            string errorCaption = null;
            string errorText = null;

            switch (e)
            {
                case EditableRegionCollection.AddResult.UnknownError:
                    errorCaption = _resourceManager.GetString("MSG_EDITABLE_REGION_UNKNOWN_ERROR_CAPTION");
                    errorText = _resourceManager.GetString("MSG_EDITABLE_REGION_UNKNOWN_ERROR_TEXT");
                    break;
                case EditableRegionCollection.AddResult.NoSelection:
                    errorCaption = _resourceManager.GetString("MSG_EDITABLE_REGION_NO_SELECTION_CAPTION");
                    errorText = _resourceManager.GetString("MSG_EDITABLE_REGION_NO_SELECTION_TEXT");
                    break;
                case EditableRegionCollection.AddResult.PositionInvalid:
                    errorCaption = _resourceManager.GetString("MSG_EDITABLE_REGION_POSITION_INVALID_CAPTION");
                    errorText = _resourceManager.GetString("MSG_EDITABLE_REGION_POSITION_INVALID_TEXT");
                    break;
                case EditableRegionCollection.AddResult.TooComplex:
                    errorCaption = _resourceManager.GetString("MSG_EDITABLE_REGION_TOO_COMPLEX_CAPTION");
                    errorText = _resourceManager.GetString("MSG_EDITABLE_REGION_TOO_COMPLEX_TEXT");
                    break;
            }

            if (errorText != null)
            {
                MessageBox.Show(errorText, errorCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Setting Owner ties the dialog to this tab's window. Only when ShowDialog returns true
        /// does the dialog's Users replace the list source.
        /// </summary>
        void OnAddUsersClick(object e, RoutedEventArgs s)
        {
            if (_obteZo != null)
            {
                var _dialog = new AddUsersDialog(_obteZo, this);
                _dialog.Owner = Window.GetWindow(this);
                if (_dialog.ShowDialog().Value)
                {
                    usersListBox.ItemsSource = _dialog.Users;
                }
            }
        }

        void OnEnforceProtectionClick(object e, RoutedEventArgs s)
        {
            if (_obteZo != null)
            {
                // Ticking requests ReadAndSelect combined with UsePassword; unticking returns to
                // plain Edit.
                _obteZo.EditMode = enforceProtectionToggle.IsChecked.Value ? EditMode.ReadAndSelect | EditMode.UsePassword : EditMode.Edit;
                // The toggle is re-read from the control, so if the mode is not ReadAndSelect
                // (with or without UsePassword) afterwards the toggle shows unchecked.
                enforceProtectionToggle.IsChecked = ((_obteZo.EditMode & ~EditMode.UsePassword) == EditMode.ReadAndSelect);
                // The exceptions group is visible only while read-only is on and protection is not
                // enforced.
                readOnlyExceptionsGroup.Visibility = (enforceProtectionToggle.IsChecked.Value || !readOnlyToggle.IsChecked.Value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        void OnHighlightRegionsClick(object e, RoutedEventArgs s)
        {
            if (_obteZo != null)
            {
                ApplyHighlightMode();
            }
        }

        void OnPreviousRegionClick(object e, RoutedEventArgs s)
        {
            if (_obteZo != null)
            {
                // With protection off, a null filter lets every region match. With it on, only
                // regions whose user is in the control's UserNames match, or none when that is
                // null; regions with an empty user name match either way.
                string[] _userNames = (!enforceProtectionToggle.IsChecked.Value) ? null : _obteZo.UserNames ?? new string[] { };

                // Uses the same position + 1 offset as CheckRegionAtInput, so both compare region
                // starts against the same point.
                var _editableRegion = FindPreviousRegion(_obteZo.InputPosition.TextPosition + 1, _userNames);

                if (_editableRegion != null)
                {
                    _editableRegion.ScrollTo();
                }
            }
        }

        void OnNextRegionClick(object e, RoutedEventArgs s)
        {
            if (_obteZo != null)
            {
                string[] _userNames = (!enforceProtectionToggle.IsChecked.Value) ? null : _obteZo.UserNames ?? new string[] { };

                var _editableRegion = FindNextRegion(_obteZo.InputPosition.TextPosition + 1, _userNames);

                if (_editableRegion != null)
                {
                    _editableRegion.ScrollTo();
                }
            }
        }

        /// <summary>
        /// Rescales the ribbon images to the given horizontal DPI, including the three large-image
        /// controls listed explicitly.
        /// </summary>
        void UpdateImages(double deviceDpiX)
        {
            // update small images again for ribbon items without small images
            ResourceProvider.UpdateImages(Items, System.Enum.GetValues(typeof(NoSmallImageItems)), deviceDpiX);

            ResourceProvider.UpdateImages(
                new FrameworkElement[] { readOnlyToggle, addUsersButton, enforceProtectionToggle }, deviceDpiX);
        }

        /// <summary>
        /// Both ends are inclusive: for a region with Start 10 and Length 5, input positions 9 to
        /// 14 (so position + 1 from 10 to 15) count as inside.
        /// </summary>
        bool CheckRegionAtInput(EditableRegion e)
        {
            if (e.Start <= _obteZo.InputPosition.TextPosition + 1 &&
                _obteZo.InputPosition.TextPosition + 1 <= e.Start + e.Length)
            {
                SetUserItemChecked(e, true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// An empty user name gets the all-users tooltip texts. Any other name is passed as the
        /// first format argument to the user tooltip strings. Every box made here routes its clicks
        /// to OnUserItemClick.
        /// </summary>
        internal CheckBox CreateUserCheckBox(string header, UserItem _user)
        {
            var userItem = new CheckBox();
            userItem.Content = header;
            userItem.Tag = _user;

            string _toolTipTitle;
            string _toolTipText;
            if (string.IsNullOrEmpty(_user.UserName))
            {
                _toolTipTitle = _resourceManager.GetString("TOOLTIPTITLE_AllUsersItem");
                _toolTipText = _resourceManager.GetString("TOOLTIP_AllUsersItem");
            }
            else
            {
                _toolTipTitle = string.Format(_resourceManager.GetString("TOOLTIPTITLE_UserItem"), _user.UserName);
                _toolTipText = string.Format(_resourceManager.GetString("TOOLTIP_UserItem"), _user.UserName);
            }

            userItem.ToolTip = new ToolTipPanel(_toolTipTitle, _toolTipText);

            userItem.Click += OnUserItemClick;

            return userItem;
        }

        /// <summary>
        /// Walks the regions in collection order and returns the first matching one whose Start
        /// lies beyond position. If there is none, it wraps to the first matching region, and
        /// returns null when nothing matches or the collection is empty. Example: with matching
        /// starts 5, 20 and 40, position 25 gives 40 and position 50 gives 5.
        /// </summary>
        EditableRegion FindNextRegion(int position, string[] userNames)
        {
            if (_obteZo.EditableRegions.Count > 0)
            {
                EditableRegion next = null;

                foreach (EditableRegion _editableRegion in _obteZo.EditableRegions)
                {
                    // Remembers the first matching region as the wrap-around result.
                    if (next == null)
                    {
                        if (  // check if user name match
                            string.IsNullOrEmpty(_editableRegion.UserName) ||
                            userNames == null ||
                            Array.IndexOf<string>(userNames, _editableRegion.UserName) != -1
                        )
                        {
                            next = _editableRegion;
                        }
                    }

                    if (_editableRegion.Start > position)
                    {
                        if (  // check if user name match
                            string.IsNullOrEmpty(_editableRegion.UserName) ||
                            userNames == null ||
                            Array.IndexOf<string>(userNames, _editableRegion.UserName) != -1
                        )
                        {
                            return _editableRegion;
                        }
                    }
                }

                return next;
            }

            return null;
        }

        /// <summary>
        /// Mirrors FindNextRegion backwards: it walks indexes from Count down to 1 and returns the
        /// first matching region that starts before position. Otherwise it falls back to the first
        /// match found, which is the one at the highest index walked. Example: with starts 5, 20
        /// and 40 in that order, position 25 gives 20.
        /// </summary>
        EditableRegion FindPreviousRegion(int position, string[] userNames)
        {
            if (_obteZo.EditableRegions.Count > 0)
            {
                EditableRegion last = null;

                for (int i = _obteZo.EditableRegions.Count; i > 0; i--)
                {
                    var _editableRegion = _obteZo.EditableRegions[i];

                    if (last == null)
                    {
                        if (  // check if user name match
                            string.IsNullOrEmpty(_editableRegion.UserName) ||
                            userNames == null ||
                            Array.IndexOf<string>(userNames, _editableRegion.UserName) != -1
                        )
                        {
                            last = _editableRegion;
                        }
                    }

                    if (_editableRegion.Start < position)
                    {
                        if (  // check if user name match
                            string.IsNullOrEmpty(_editableRegion.UserName) ||
                            userNames == null ||
                            Array.IndexOf<string>(userNames, _editableRegion.UserName) != -1
                        )
                        {
                            return _editableRegion;
                        }
                    }
                }

                return last;
            }

            return null;
        }

        /// <summary>
        /// Resets the all-users box and its region, then rebuilds the list with one checkbox per
        /// distinct user name over the regions of every text part. Null names map to "" and share
        /// the all-users box. Every other box is new, so earlier check states are dropped; each
        /// region in the control's own collection then re-checks its user.
        /// </summary>
        void RefreshUserList()
        {
            AllUsersItem.IsChecked = false;
            (AllUsersItem.Tag as UserItem).Region = null;

            if (_obteZo != null)
            {
                // Keyed by user name, so each name gets exactly one checkbox however many regions
                // it owns.
                var _usersDict = new Dictionary<string, CheckBox>();
                _usersDict.Add("", AllUsersItem);

                foreach (IFormattedText _part in _obteZo.TextParts)
                {
                    foreach (EditableRegion _editableRegion in _part.EditableRegions)
                    {
                        string _userName = _editableRegion.UserName ?? "";
                        CheckBox _userItem;
                        if (!_usersDict.TryGetValue(_userName, out _userItem))
                        {
                            _userItem = CreateUserCheckBox(_userName, new UserItem(_userName));
                            _usersDict.Add(_userName, _userItem);
                        }
                    }
                }

                CheckBox[] _items = new CheckBox[_usersDict.Values.Count];
                _usersDict.Values.CopyTo(_items, 0);
                usersListBox.ItemsSource = _items;

                if (_obteZo.EditableRegions.Count > 0)
                {
                    var _editableRegions = _obteZo.EditableRegions.GetItems();
                    if (_editableRegions != null && _editableRegions.Length > 0)
                    {
                        foreach (var _editableRegion in _editableRegions)
                        {
                            SetUserItemChecked(_editableRegion, true);
                        }
                    }
                }
            }
            else
            {
                // Without a control, the list holds only the all-users box.
                usersListBox.ItemsSource = new CheckBox[]
                    { AllUsersItem };
            }
        }

        /// <summary>
        /// Does nothing if any list entry already carries the region's user name, with null treated
        /// as "". Otherwise, and only when s is true, it appends a new box by copying the current
        /// array source into a longer one.
        /// </summary>
        void AddUserItem(EditableRegion e, bool s)
        {
            string _editableRegionUserName = string.IsNullOrEmpty(e.UserName) ? "" : e.UserName;

            foreach (var _item in usersListBox.Items)
            {
                UserItem _user = (_item as CheckBox).Tag as UserItem;

                if (_user != null && _user.UserName == _editableRegionUserName)
                {
                    return;
                }
            }

            if (s)
            {
                var _checkBox = CreateUserCheckBox(_editableRegionUserName, new UserItem(e.UserName));

                var _items = new List<CheckBox>(usersListBox.ItemsSource as CheckBox[]);
                _items.Add(_checkBox);
                usersListBox.ItemsSource = _items.ToArray();
            }
        }

        /// <summary>
        /// A ticked box maps to Always and an unticked one to Activated; the control is written
        /// only when the mode actually changes.
        /// </summary>
        void ApplyHighlightMode()
        {
            HighlightMode _hm = highlightRegionsBox.IsChecked.Value ? HighlightMode.Always : HighlightMode.Activated;

            if (_obteZo.EditableRegionHighlightMode != _hm)
            {
                _obteZo.EditableRegionHighlightMode = _hm;
            }
        }

        /// <summary>
        /// The checkboxes are refreshed from the document first, because UpdateControlStates reads
        /// their states.
        /// </summary>
        internal void RefreshAll()
        {
            RefreshFormattingStates();
            RefreshEditingStates();
            UpdateControlStates();
        }

        void RefreshFormattingStates()
        {
            if (_obteZo != null)
            {
                allowFormattingBox.IsChecked = _obteZo.DocumentPermissions.AllowFormatting;
                allowFormattingStylesBox.IsChecked = _obteZo.DocumentPermissions.AllowFormattingStyles;
            }
        }

        void RefreshEditingStates()
        {
            if (_obteZo != null)
            {
                allowPrintingBox.IsChecked = _obteZo.DocumentPermissions.AllowPrinting;
                allowCopyBox.IsChecked = _obteZo.DocumentPermissions.AllowCopy;
                allowEditingFormFieldsBox.IsChecked = _obteZo.DocumentPermissions.AllowEditingFormFields;
                readOnlyToggle.IsChecked = _obteZo.DocumentPermissions.ReadOnly;
            }
        }

        /// <summary>
        /// Both formatting boxes are disabled while read-only is on. The enforce toggle is enabled
        /// in every case but one: read-only off with formatting, styles, printing and copy all
        /// allowed, where it follows the form-fields box. Example: all five allowed gives enabled,
        /// but form fields alone unticked gives disabled.
        /// </summary>
        void UpdateControlStates()
        {
            allowFormattingStylesBox.IsEnabled = allowFormattingBox.IsEnabled =
                !readOnlyToggle.IsChecked.Value;

            enforceProtectionToggle.IsEnabled =
                (!readOnlyToggle.IsChecked.Value && allowFormattingBox.IsChecked.Value &&
                allowFormattingStylesBox.IsChecked.Value && allowPrintingBox.IsChecked.Value &&
                allowCopyBox.IsChecked.Value) ? allowEditingFormFieldsBox.IsChecked.Value : true;

            readOnlyExceptionsGroup.Visibility = (enforceProtectionToggle.IsChecked.Value || !readOnlyToggle.IsChecked.Value) ?
                Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Enforcing protection disables both restrict groups; lifting it enables them again.
        /// </summary>
        void SetProtectionState(bool _value)
        {
            restrictFormattingGroup.IsEnabled =
                restrictEditingGroup.IsEnabled = !_value;

            readOnlyExceptionsGroup.Visibility = _value || !readOnlyToggle.IsChecked.Value ?
                Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Finds the first list box whose UserItem name equals the region's user name, with null
        /// treated as "". It sets that box's check state and records the region, or null when
        /// unchecked. The box is scrolled into view only when it ends up checked.
        /// </summary>
        void SetUserItemChecked(EditableRegion e, bool s)
        {
            CheckBox _newItem = null;
            foreach (CheckBox _item in usersListBox.Items)
            {
                UserItem _user = _item.Tag as UserItem;
                string _editableRegionUserName = string.IsNullOrEmpty(e.UserName) ? "" : e.UserName;

                if (_user != null && _user.UserName == _editableRegionUserName)
                {
                    // The assignment sets IsChecked and returns it, so the recorded region always
                    // matches the new check state.
                    _user.Region = (_item.IsChecked = s).Value ? e : null;

                    if (_newItem != null ||
                        !(_item.IsChecked.HasValue && _item.IsChecked.Value))
                    {
                        break;
                    }

                    _newItem = _item;
                    break;
                }
            }

            if (_newItem != null)
            {
                usersListBox.ScrollIntoView(_newItem);
            }
        }
    }
}
