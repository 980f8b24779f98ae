using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Data;
using System.Windows.Media;

namespace NorvoZo.WPF {
    /// <summary>
    /// Provides an instance of the proofing tab for the ribbon for <see cref="NorvoZo.WPF.ObteZo" />.
    /// </summary>
    public partial class RibbonProofingTab : RibbonTab {
        /// <summary>
        /// Kept for the tab's lifetime, so the folder set after one pick carries over to the next
        /// open. Filter, multiselect and the starting folder are set in the ActiveObteZo setter,
        /// and only when a spell checker is present.
        /// </summary>
        private Microsoft.Win32.OpenFileDialog m_OpenDictionaryFileDialog = new Microsoft.Win32.OpenFileDialog();
        /// <summary>
        /// Same arrangement for thesaurus files. The LoadThesaurusFile item that opens this dialog
        /// is enabled only for spelling version 7 or later.
        /// </summary>
        private Microsoft.Win32.OpenFileDialog m_OpenThesaurusFileDialog = new Microsoft.Win32.OpenFileDialog();
        /// <summary>
        /// Maps item names to ribbon elements for the comments slot. The entry under the
        /// RibbonItem.TXITEM_Comments name is treated as the element in place:
        /// UpdateCommentsSidebars hands it to RibbonTabHelper.ReplaceItem, and the sidebar handlers
        /// compare it by reference with the split button. Keys are added once in the constructor,
        /// and Dictionary.Add throws on a repeated key.
        /// </summary>
        private Dictionary<string, FrameworkElement> m_Comments_FlatItems = new Dictionary<string, FrameworkElement>();
        /// <summary>
        /// Same layout as m_Comments_FlatItems for the tracked-changes slot, keyed by
        /// TrackedChangesItems names plus the RibbonItem.TXITEM_TrackedChanges name as the slot
        /// entry.
        /// </summary>
        private Dictionary<string, FrameworkElement> m_TrackedChanges_FlatItems = new Dictionary<string, FrameworkElement>();

        #region Properties

        /// <summary>
        /// The name of the sidebar control that is integrated horizontally with comments
        /// </summary>
        [Category("Behavior")]
        [ResourceKey("PROP_COMMENTSHORIZONTALSIDEBAR")]
        [DefaultValue(typeof(string), "Empty")]
        public string CommentsHorizontalSidebar {
            // Backed by CommentsHorizontalSidebarProperty. Its change callback acts only once the
            // tab is IsActive; before that, OnPropertyTabLoadedHandler reads the stored name. An
            // empty string means no horizontal comments sidebar is looked up.
            get { return (string)GetValue(CommentsHorizontalSidebarProperty); }
            set { SetValue(CommentsHorizontalSidebarProperty, value); }
        }

        /// <summary>
        /// The name of the sidebar control that is integrated vertically with comments
        /// </summary>
        [Category("Behavior")]
        [ResourceKey("PROP_COMMENTSSIDEBAR")]
        [DefaultValue(typeof(string), "Empty")]
        public string CommentsSidebar {
            // Backed by CommentsSidebarProperty and handled the same way; the sidebar found under
            // this name is the one the vertical comments menu item controls.
            get { return (string)GetValue(CommentsSidebarProperty); }
            set { SetValue(CommentsSidebarProperty, value); }
        }

        /// <summary>
        /// The name of the sidebar control that is integrated horizontally with tracked changes
        /// </summary>
        [Category("Behavior")]
        [ResourceKey("PROP_TRACKEDCHANGESHORIZONTALSIDEBAR")]
        [DefaultValue(typeof(string), "Empty")]
        public string TrackedChangesHorizontalSidebar {
            // Backed by TrackedChangesHorizontalSidebarProperty; its callback rebuilds the
            // tracked-changes slot through UpdateTrackedChangesSidebars.
            get { return (string)GetValue(TrackedChangesHorizontalSidebarProperty); }
            set { SetValue(TrackedChangesHorizontalSidebarProperty, value); }
        }

        /// <summary>
        /// The name of the sidebar control that is integrated vertically with tracked changes
        /// </summary>
        [Category("Behavior")]
        [ResourceKey("PROP_TRACKEDCHANGESSIDEBAR")]
        [DefaultValue(typeof(string), "Empty")]
        public string TrackedChangesSidebar {
            // Backed by TrackedChangesSidebarProperty; the sidebar found under this name is the
            // one the vertical tracked-changes menu item controls.
            get { return (string)GetValue(TrackedChangesSidebarProperty); }
            set { SetValue(TrackedChangesSidebarProperty, value); }
        }

        #endregion Properties

        #region Methods

        #region RibbonProofingTab()

        /// <summary>
        /// Initializes an instance of the <see cref="NorvoZo.WPF.RibbonProofingTab">RibbonProofingTab</see> class.
        /// </summary>
        public RibbonProofingTab() {
            // Must run first, because the following steps read XAML-named elements such as
            // TXITEM_Comments and TXITEM_TrackedChanges.
            InitializeComponent();
            // Seeds the slot entry with the XAML dialog button, so UpdateCommentsSidebars can tell
            // from this entry which element is in place before any sidebar has been resolved.
            m_Comments_FlatItems.Add(TXITEM_Comments.Name, TXITEM_Comments as FrameworkElement);
            // The dialog key points at the same XAML button, giving UpdateCommentsSidebars the
            // element to put back when every comments sidebar is gone.
            m_Comments_FlatItems.Add(CommentsItems.TXITEM_Comments_Dialog.ToString(), TXITEM_Comments as FrameworkElement);
            // The split button is created in code. IsCheckable lets its IsChecked state show
            // whether a sidebar is displaying comments, as UpdateCommentsSidebarItems and the
            // sidebar handlers set it.
            RibbonSplitButton txitem_Comments_Sidebars = new RibbonSplitButton() {
                IsCheckable = true,
                Name = CommentsItems.TXITEM_Comments_Sidebars.ToString()
            };
            // Texts are applied while the button still has the TXITEM_Comments_Sidebars name; the
            // rename happens only afterwards.
            RibbonTabHelper.SetItemTexts(txitem_Comments_Sidebars);
            // The Click handler acts only when e.OriginalSource is the button itself and
            // m_RibbonIsChecked is true, so programmatic IsChecked writes do not show or hide
            // sidebars.
            txitem_Comments_Sidebars.Click += new RoutedEventHandler(TXITEM_Comments_Sidebars_Handler);
            // The control is renamed to the TXITEM_Comments name, while its map key stays
            // TXITEM_Comments_Sidebars. This class reaches the button only through the map, never
            // through this Name.
            txitem_Comments_Sidebars.Name = RibbonProofingTab.RibbonItem.TXITEM_Comments.ToString();
            m_Comments_FlatItems.Add(CommentsItems.TXITEM_Comments_Sidebars.ToString(), txitem_Comments_Sidebars as FrameworkElement);
            RibbonMenuItem txitem_Comments_Sidebars_Vertical = new RibbonMenuItem() { 
                IsCheckable = true,
                Name = CommentsItems.TXITEM_Comments_Sidebars_Vertical.ToString()
            };
            RibbonTabHelper.SetItemTexts(txitem_Comments_Sidebars_Vertical);
            // Checked and Unchecked share one handler. It reads IsChecked to tell them apart and
            // ignores both while m_RibbonIsChecked is false.
            txitem_Comments_Sidebars_Vertical.Checked += new RoutedEventHandler(OnCommentsSidebarsSidebarItemCheckedHandler);
            txitem_Comments_Sidebars_Vertical.Unchecked += new RoutedEventHandler(OnCommentsSidebarsSidebarItemCheckedHandler);
            // The item is placed in the split button's drop-down. UpdateCommentsSidebarItems
            // collapses it when no vertical comments sidebar was found.
            txitem_Comments_Sidebars.Items.Add(txitem_Comments_Sidebars_Vertical);
            m_Comments_FlatItems.Add(CommentsItems.TXITEM_Comments_Sidebars_Vertical.ToString(), txitem_Comments_Sidebars_Vertical as FrameworkElement);
            RibbonMenuItem txitem_Comments_Sidebars_Horizontal = new RibbonMenuItem() {
                IsCheckable = true,
                Name = CommentsItems.TXITEM_Comments_Sidebars_Horizontal.ToString()
            };
            RibbonTabHelper.SetItemTexts(txitem_Comments_Sidebars_Horizontal);
            txitem_Comments_Sidebars_Horizontal.Checked += new RoutedEventHandler(OnCommentsSidebarsSidebarItemCheckedHandler);
            txitem_Comments_Sidebars_Horizontal.Unchecked += new RoutedEventHandler(OnCommentsSidebarsSidebarItemCheckedHandler);
            // The horizontal item mirrors the vertical one; the formulas in
            // UpdateCommentsSidebarItems never leave both checked after one update.
            txitem_Comments_Sidebars.Items.Add(txitem_Comments_Sidebars_Horizontal);
            m_Comments_FlatItems.Add(CommentsItems.TXITEM_Comments_Sidebars_Horizontal.ToString(), txitem_Comments_Sidebars_Horizontal as FrameworkElement);
            // The tracked-changes slot is built the same way as the comments slot, with its own
            // map and its own handlers.
            m_TrackedChanges_FlatItems.Add(TXITEM_TrackedChanges.Name, TXITEM_TrackedChanges as FrameworkElement);
            m_TrackedChanges_FlatItems.Add(TrackedChangesItems.TXITEM_TrackedChanges_Dialog.ToString(), TXITEM_TrackedChanges as FrameworkElement);
            RibbonSplitButton txitem_TrackedChanges_Sidebars = new RibbonSplitButton() {
                IsCheckable = true,
                Name = TrackedChangesItems.TXITEM_TrackedChanges_Sidebars.ToString()
            };
            RibbonTabHelper.SetItemTexts(txitem_TrackedChanges_Sidebars);
            txitem_TrackedChanges_Sidebars.Click += new RoutedEventHandler(TXITEM_TrackedChanges_Sidebars_Handler);
            // As with comments, the rename comes after the texts are set, and the map key stays
            // TXITEM_TrackedChanges_Sidebars.
            txitem_TrackedChanges_Sidebars.Name = RibbonProofingTab.RibbonItem.TXITEM_TrackedChanges.ToString();
            m_TrackedChanges_FlatItems.Add(TrackedChangesItems.TXITEM_TrackedChanges_Sidebars.ToString(), txitem_TrackedChanges_Sidebars as FrameworkElement);
            RibbonMenuItem txitem_TrackedChanges_Sidebars_Vertical = new RibbonMenuItem() {
                IsCheckable = true,
                Name = TrackedChangesItems.TXITEM_TrackedChanges_Sidebars_Vertical.ToString()
            };
            RibbonTabHelper.SetItemTexts(txitem_TrackedChanges_Sidebars_Vertical);
            txitem_TrackedChanges_Sidebars_Vertical.Checked += new RoutedEventHandler(OnTrackedChangesSidebarsSidebarItemCheckedHandler);
            txitem_TrackedChanges_Sidebars_Vertical.Unchecked += new RoutedEventHandler(OnTrackedChangesSidebarsSidebarItemCheckedHandler);
            txitem_TrackedChanges_Sidebars.Items.Add(txitem_TrackedChanges_Sidebars_Vertical);
            m_TrackedChanges_FlatItems.Add(TrackedChangesItems.TXITEM_TrackedChanges_Sidebars_Vertical.ToString(), txitem_TrackedChanges_Sidebars_Vertical as FrameworkElement);
            RibbonMenuItem txitem_TrackedChanges_Sidebars_Horizontal = new RibbonMenuItem() {
                IsCheckable = true,
                Name = TrackedChangesItems.TXITEM_TrackedChanges_Sidebars_Horizontal.ToString()
            };
            RibbonTabHelper.SetItemTexts(txitem_TrackedChanges_Sidebars_Horizontal);
            txitem_TrackedChanges_Sidebars_Horizontal.Checked += new RoutedEventHandler(OnTrackedChangesSidebarsSidebarItemCheckedHandler);
            txitem_TrackedChanges_Sidebars_Horizontal.Unchecked += new RoutedEventHandler(OnTrackedChangesSidebarsSidebarItemCheckedHandler);
            txitem_TrackedChanges_Sidebars.Items.Add(txitem_TrackedChanges_Sidebars_Horizontal);
            m_TrackedChanges_FlatItems.Add(TrackedChangesItems.TXITEM_TrackedChanges_Sidebars_Horizontal.ToString(), txitem_TrackedChanges_Sidebars_Horizontal as FrameworkElement);
            // KeyTip and Header come from m_ResourceManager. Field initialisers run before the
            // constructor body, so the manager already exists here.
            KeyTip = this.m_ResourceManager.GetString("KEYTIP_ProofingTab");
            Header = this.m_ResourceManager.GetString("HEADER_RibbonProofingTab");
            RibbonTabHelper.SetRibbonGroupsItemsText(this);

            // The Loaded handler sets m_IsLoaded, which lets the sidebar-name callbacks start
            // acting, and resolves any names already set. Unloaded detaches handlers and drops the
            // sidebar references.
            Loaded += new RoutedEventHandler(OnPropertyTabLoadedHandler);
            Unloaded += new RoutedEventHandler(OnPropertyTabUnloadedHandler);
        }
        #endregion RibbonProofingTab()

        /// <summary>
        /// Connects the tab with the events and the edit state of the current ObteZo.
        /// </summary>
        private void ConnectObteZo()
        {
            // Group names in CanEditItems are bound to ObteZo.CanEdit, so the spelling,
            // proofing-settings and language groups follow the edit state. Names that FindName
            // cannot resolve are skipped.
            foreach (CanEditItems item in Enum.GetValues(typeof(CanEditItems))) {
                Control currentControl = FindName(item.ToString()) as Control;
                if (currentControl != null) {
                    // The binding's Source is this particular ObteZo instance, so a switch needs a
                    // new binding; DisconnectObteZo clears it before the field changes.
                    currentControl.SetBinding(Control.IsEnabledProperty, new Binding("CanEdit") { Source = m_ObteZo });
                }
            }
            // Only HighlightWithBorder counts as checked. OnCommentHighlightModeChangedHandler
            // writes back either HighlightWithBorder or None, so any other mode shows as unchecked
            // and turns into None if the toggle is clicked off.
            TXITEM_CommentsViewMode.IsChecked = (m_ObteZo.CommentHighlightMode == HighlightMode.HighlightWithBorder);
            // A null argument means no old sidebar to detach; the calls only rebuild the sidebar
            // items for the new ObteZo.
            UpdateCommentsSidebars(null);
            UpdateTrackedChangesSidebars(null);
            // The setter assigns m_ObteZo before calling this method, so every handler subscribed
            // from here on can read m_ObteZo.
            m_ObteZo.PropertyChanged += new PropertyChangedEventHandler(this.obteZo_PropertyChanged);
            // A contents reset and a loaded document both refresh the delete buttons through
            // OnContentReset.
            m_ObteZo.ContentsReset += new EventHandler(OnContentReset);
            m_ObteZo.DocumentLoaded += new EventHandler(OnContentReset);
            m_ObteZo.CommentCreated += new CommentEventHandler(this.OnCommentCreatedHandler);
            m_ObteZo.CommentDeleted += new CommentEventHandler(this.OnCommentDeletedHandler);
            m_ObteZo.CommentStateChanged += new CommentEventHandler(this.OnCommentStateChanged);
            m_ObteZo.CommentedTextEntered += new CommentEventHandler(this.OnCommentedTextEntered);
            m_ObteZo.CommentedTextLeft += new CommentEventHandler(this.OnCommentedTextLeft);
            m_ObteZo.TrackedChangeCreated += new TrackedChangeEventHandler(this.OnTrackedChangeCreatedHandler);
            m_ObteZo.TrackedChangeDeleted += new TrackedChangeEventHandler(this.OnTrackedChangeDeletedHandler);
            m_ObteZo.FootnoteSectionActivated += new EventHandler(this.OnFootnoteSectionActivatedHandler);
            m_ObteZo.FootnoteSectionDeactivated += new EventHandler(this.OnFootnoteSectionDeactivatedHandler);
            // Subscribes to the SelectedItem property of the Ribbon that holds this tab.
            m_RibbonTabDescriptor.AddValueChanged(Ribbon, new EventHandler(this.OnControlSelectionChangedHandler));
            // Runs once after wiring, so the comment buttons match the new ObteZo without waiting
            // for its first event.
            RefreshEditState();
        }

        /// <summary>
        /// Disconnects the tab from the events and the edit state of the current ObteZo.
        /// </summary>
        private void DisconnectObteZo()
        {
            // Mirrors ConnectObteZo step for step. Each handler added there must be removed
            // here, or the old ObteZo keeps calling into this tab after a switch.
            foreach (CanEditItems item in Enum.GetValues(typeof(CanEditItems))) {
                Control currentControl = FindName(item.ToString()) as Control;
                if (currentControl != null) {
                    // With the binding cleared, IsEnabled falls back to its value without a
                    // binding until the next ConnectObteZo binds it again.
                    BindingOperations.ClearBinding(currentControl, Control.IsEnabledProperty);
                }
            }
            // A fresh delegate still removes the earlier one, because delegates compare equal when
            // they wrap the same method on the same target.
            m_ObteZo.PropertyChanged -= new PropertyChangedEventHandler(this.obteZo_PropertyChanged);
            m_ObteZo.ContentsReset -= new EventHandler(OnContentReset);
            m_ObteZo.DocumentLoaded -= new EventHandler(OnContentReset);
            m_ObteZo.CommentCreated -= new CommentEventHandler(this.OnCommentCreatedHandler);
            m_ObteZo.CommentDeleted -= new CommentEventHandler(this.OnCommentDeletedHandler);
            m_ObteZo.CommentStateChanged -= new CommentEventHandler(this.OnCommentStateChanged);
            m_ObteZo.CommentedTextEntered -= new CommentEventHandler(this.OnCommentedTextEntered);
            m_ObteZo.CommentedTextLeft -= new CommentEventHandler(this.OnCommentedTextLeft);
            m_ObteZo.TrackedChangeCreated -= new TrackedChangeEventHandler(this.OnTrackedChangeCreatedHandler);
            m_ObteZo.TrackedChangeDeleted -= new TrackedChangeEventHandler(this.OnTrackedChangeDeletedHandler);
            m_ObteZo.FootnoteSectionActivated -= new EventHandler(this.OnFootnoteSectionActivatedHandler);
            m_ObteZo.FootnoteSectionDeactivated -= new EventHandler(this.OnFootnoteSectionDeactivatedHandler);
            // Must use the same Ribbon instance as in ConnectObteZo, or the handler stays
            // registered.
            m_RibbonTabDescriptor.RemoveValueChanged(Ribbon, new EventHandler(this.OnControlSelectionChangedHandler));
        }

        /// <summary>
        /// Refreshes the state of the comment buttons.
        /// </summary>
        internal void RefreshEditState()
        {
            // Needs a connected ObteZo, since the helpers it calls read m_ObteZo.Comments.
            // Recomputes the delete, previous, next and edit states for the current commented
            // text.
            OnCommentedTextHandler();
        }

        /// <summary>
        /// Connects the comments sidebars and updates the sidebar items of the comments group.
        /// </summary>
        /// <param name="oldSidebar">A sidebar that is to be disconnected or <b>null</b>.</param>
        internal void UpdateCommentsSidebars(Sidebar oldSidebar)
        {
            // The old sidebar's handlers are removed first, so it can no longer change ribbon
            // state while the slot is rebuilt from the current sidebar fields.
            DetachCommentsSidebar(oldSidebar);
            // With no ObteZo the slot stays as it is; ConnectObteZo calls this method again once
            // an ObteZo is set.
            if (m_ObteZo != null) {
                FrameworkElement currentItem = m_Comments_FlatItems[RibbonProofingTab.RibbonItem.TXITEM_Comments.ToString()];
                FrameworkElement newItem;
                // When no comments sidebar remains and the current element is not a split button,
                // nothing changes. Otherwise the dialog button is chosen to go back into the slot.
                if (m_commentsHorizontalTXSidebar == null && m_commentsTXSidebar == null) {
                    if (!(currentItem is RibbonSplitButton)) {
                        return;
                    }
                    newItem = m_Comments_FlatItems[CommentsItems.TXITEM_Comments_Dialog.ToString()];
                } else {
                    bool horizontalShown = false, verticalShown = false;
                    bool horizontalPinned = false, verticalPinned = false;
                    bool horizontalIsComments = false, verticalIsComments = false;
                    bool hasHorizontal = m_commentsHorizontalTXSidebar != null;
                    bool hasVertical = m_commentsTXSidebar != null;
                    // Each found sidebar is read and then attached. AttachSidebar removes before
                    // adding, so repeated calls do not stack handlers.
                    if (hasHorizontal) {
                        horizontalIsComments = m_commentsHorizontalTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.Comments;
                        m_Comments_LastPoint = m_commentsHorizontalTXSidebar.DialogLocation;
                        m_Comments_LastSizePoint = m_commentsHorizontalTXSidebar.DialogSize;
                        horizontalShown = m_commentsHorizontalTXSidebar.IsShown;
                        horizontalPinned = m_commentsHorizontalTXSidebar.IsPinned;
                        AttachSidebar(m_commentsHorizontalTXSidebar, new EventHandler(OnCommentsValueChangedHandler));
                    }
                    if (hasVertical) {
                        verticalIsComments = m_commentsTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.Comments;
                        // When both sidebars exist, the vertical sidebar's dialog bounds overwrite
                        // the horizontal one's, so the remembered position comes from the vertical
                        // sidebar.
                        m_Comments_LastPoint = m_commentsTXSidebar.DialogLocation;
                        m_Comments_LastSizePoint = m_commentsTXSidebar.DialogSize;
                        verticalShown = m_commentsTXSidebar.IsShown;
                        verticalPinned = m_commentsTXSidebar.IsPinned;
                        AttachSidebar(m_commentsTXSidebar, new EventHandler(OnCommentsValueChangedHandler));
                    }
                    // Settles the case where both are pinned. If the vertical sidebar is pinned,
                    // the horizontal one counts as pinned only while shown. Example: vertical
                    // pinned and shown, horizontal pinned but hidden gives horizontalPinned false
                    // and verticalPinned true, so the vertical item ends up checked.
                    horizontalPinned = verticalPinned ? horizontalShown : horizontalPinned;
                    // A hidden vertical sidebar keeps its pinned flag only if the horizontal one
                    // is not counted as pinned. Example: vertical pinned but hidden, horizontal
                    // pinned and shown. The step above makes horizontalPinned true, here
                    // verticalPinned becomes false, and only the horizontal item is checked.
                    verticalPinned = !verticalShown ? (!horizontalPinned && verticalPinned) : verticalPinned;
                    // Returns the split button when it still has to go into the slot, or null when
                    // it is already there.
                    newItem = UpdateCommentsSidebarItems(verticalIsComments, horizontalIsComments, currentItem, hasVertical, hasHorizontal,
                        verticalShown, horizontalShown, verticalPinned, horizontalPinned);
                    // The delete-reply item is shown whenever either sidebar is shown, whatever
                    // layout that sidebar currently holds.
                    TXITEM_DeleteComment_DeleteThisReply.Visibility = (verticalShown || horizontalShown) ? Visibility.Visible : Visibility.Collapsed;
                }
                if (newItem != null) {
                    // The swap is left to RibbonTabHelper.ReplaceItem, which receives the element
                    // in place, the map and the replacement.
                    RibbonTabHelper.ReplaceItem(currentItem, m_Comments_FlatItems, newItem);
                }
            }
        }

        /// <summary>
        /// Null is accepted and does nothing. Besides removing handlers, it resets m_HashCode to -1
        /// and collapses the delete-reply item. That item is otherwise made visible only while a
        /// comments sidebar or the comments dialog is shown.
        /// </summary>
        private void DetachCommentsSidebar(Sidebar sidebar)
        {
            if (sidebar != null) {
                DetachSidebar(sidebar, new EventHandler(OnCommentsValueChangedHandler));
                m_HashCode = -1;
                TXITEM_DeleteComment_DeleteThisReply.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets the split button and its two menu items from sidebar state that has already been
        /// settled. m_RibbonIsChecked stays false for the whole update, so the Checked, Unchecked
        /// and Click handlers of these items ignore the writes.
        /// </summary>
        private FrameworkElement UpdateCommentsSidebarItems(bool verticalIsComments, bool horizontalIsComments, FrameworkElement currentItem,
            bool hasVertical, bool hasHorizontal, bool verticalShown, bool horizontalShown, bool verticalPinned, bool horizontalPinned)
        {
            m_RibbonIsChecked = false;
            RibbonSplitButton sidebarsButton = m_Comments_FlatItems[CommentsItems.TXITEM_Comments_Sidebars.ToString()] as RibbonSplitButton;
            // The split button is checked only when a sidebar is both shown and holding comments;
            // a sidebar shown with tracked changes does not count.
            sidebarsButton.IsChecked = (verticalIsComments && verticalShown) || (horizontalIsComments && horizontalShown);
            RibbonMenuItem verticalItem = m_Comments_FlatItems[CommentsItems.TXITEM_Comments_Sidebars_Vertical.ToString()] as RibbonMenuItem;
            // A menu item for a sidebar that was not found is collapsed and keeps its previous
            // check state.
            verticalItem.Visibility = hasVertical ? Visibility.Visible : Visibility.Collapsed;
            if (hasVertical) {
                // The vertical item is the default: it is checked unless only the horizontal
                // sidebar is pinned with comments. With neither pinned, vertical comes out true
                // and horizontal false. The two formulas never both yield true.
                verticalItem.IsChecked = (verticalPinned && verticalIsComments) || !(horizontalPinned && horizontalIsComments);
            }
            RibbonMenuItem horizontalItem = m_Comments_FlatItems[CommentsItems.TXITEM_Comments_Sidebars_Horizontal.ToString()] as RibbonMenuItem;
            horizontalItem.Visibility = hasHorizontal ? Visibility.Visible : Visibility.Collapsed;
            if (hasHorizontal) {
                horizontalItem.IsChecked = (horizontalPinned && horizontalIsComments) && !(verticalPinned && verticalIsComments);
            }
            m_RibbonIsChecked = true;
            // Reference comparison. Null tells the caller that the split button already occupies
            // the slot and no swap is needed.
            if (currentItem == sidebarsButton) {
                return null;
            }
            return sidebarsButton;
        }

        /// <summary>
        /// Connects the tracked changes sidebars and updates the sidebar items of the track changes group.
        /// </summary>
        /// <param name="oldSidebar">A sidebar that is to be disconnected or <b>null</b>.</param>
        internal void UpdateTrackedChangesSidebars(Sidebar oldSidebar)
        {
            // Tracked-changes counterpart of UpdateCommentsSidebars, with the same settling of the
            // pinned flags and the same item logic. Its detach step does not touch m_HashCode or
            // the delete-reply item.
            DetachTrackedChangesSidebar(oldSidebar);
            if (m_ObteZo != null) {
                FrameworkElement currentItem = m_TrackedChanges_FlatItems[RibbonProofingTab.RibbonItem.TXITEM_TrackedChanges.ToString()];
                FrameworkElement newItem;
                // With no tracked-changes sidebar left, the XAML dialog button goes back into the
                // slot unless the element in place is not a split button.
                if (m_trackedChangesHorizontalTXSidebar == null && m_trackedChangesTXSidebar == null) {
                    if (!(currentItem is RibbonSplitButton)) {
                        return;
                    }
                    newItem = m_TrackedChanges_FlatItems[TrackedChangesItems.TXITEM_TrackedChanges_Dialog.ToString()];
                } else {
                    bool horizontalShown = false, verticalShown = false;
                    bool horizontalPinned = false, verticalPinned = false;
                    bool horizontalIsTrackedChanges = false, verticalIsTrackedChanges = false;
                    bool hasHorizontal = m_trackedChangesHorizontalTXSidebar != null;
                    bool hasVertical = m_trackedChangesTXSidebar != null;
                    if (hasHorizontal) {
                        horizontalIsTrackedChanges = m_trackedChangesHorizontalTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.TrackedChanges;
                        m_TrackedChanges_LastPoint = m_trackedChangesHorizontalTXSidebar.DialogLocation;
                        m_TrackedChanges_LastSizePoint = m_trackedChangesHorizontalTXSidebar.DialogSize;
                        horizontalShown = m_trackedChangesHorizontalTXSidebar.IsShown;
                        horizontalPinned = m_trackedChangesHorizontalTXSidebar.IsPinned;
                        // The tracked-changes sidebars get OnProofingTabValueChangedHandler as
                        // their content layout handler, while the comments sidebars get
                        // OnCommentsValueChangedHandler.
                        AttachSidebar(m_trackedChangesHorizontalTXSidebar, new EventHandler(OnProofingTabValueChangedHandler));
                    }
                    if (hasVertical) {
                        verticalIsTrackedChanges = m_trackedChangesTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.TrackedChanges;
                        // As with comments, the vertical sidebar's dialog bounds win when both
                        // sidebars exist.
                        m_TrackedChanges_LastPoint = m_trackedChangesTXSidebar.DialogLocation;
                        m_TrackedChanges_LastSizePoint = m_trackedChangesTXSidebar.DialogSize;
                        verticalShown = m_trackedChangesTXSidebar.IsShown;
                        verticalPinned = m_trackedChangesTXSidebar.IsPinned;
                        AttachSidebar(m_trackedChangesTXSidebar, new EventHandler(OnProofingTabValueChangedHandler));
                    }
                    // Same settling of the pinned flags as for comments; the worked examples there
                    // apply unchanged.
                    horizontalPinned = verticalPinned ? horizontalShown : horizontalPinned;
                    verticalPinned = !verticalShown ? (!horizontalPinned && verticalPinned) : verticalPinned;
                    newItem = UpdateTrackedChangesSidebarItems(verticalIsTrackedChanges, horizontalIsTrackedChanges, currentItem, hasVertical, hasHorizontal,
                        verticalShown, horizontalShown, verticalPinned, horizontalPinned);
                }
                if (newItem != null) {
                    RibbonTabHelper.ReplaceItem(currentItem, m_TrackedChanges_FlatItems, newItem);
                }
            }
        }

        /// <summary>
        /// Only removes handlers; a null argument does nothing.
        /// </summary>
        private void DetachTrackedChangesSidebar(Sidebar sidebar)
        {
            if (sidebar != null) {
                DetachSidebar(sidebar, new EventHandler(OnProofingTabValueChangedHandler));
            }
        }

        /// <summary>
        /// Mirrors UpdateCommentsSidebarItems for tracked changes. The split button is checked when
        /// a sidebar shows tracked changes, the vertical item is checked by default, and the
        /// horizontal item only when it alone is pinned with tracked changes.
        /// </summary>
        private FrameworkElement UpdateTrackedChangesSidebarItems(bool verticalIsTrackedChanges, bool horizontalIsTrackedChanges, FrameworkElement currentItem,
            bool hasVertical, bool hasHorizontal, bool verticalShown, bool horizontalShown, bool verticalPinned, bool horizontalPinned)
        {
            m_RibbonIsChecked = false;
            RibbonSplitButton sidebarsButton = m_TrackedChanges_FlatItems[TrackedChangesItems.TXITEM_TrackedChanges_Sidebars.ToString()] as RibbonSplitButton;
            sidebarsButton.IsChecked = (verticalIsTrackedChanges && verticalShown) || (horizontalIsTrackedChanges && horizontalShown);
            RibbonMenuItem verticalItem = m_TrackedChanges_FlatItems[TrackedChangesItems.TXITEM_TrackedChanges_Sidebars_Vertical.ToString()] as RibbonMenuItem;
            verticalItem.Visibility = hasVertical ? Visibility.Visible : Visibility.Collapsed;
            if (hasVertical) {
                verticalItem.IsChecked = (verticalPinned && verticalIsTrackedChanges) || !(horizontalPinned && horizontalIsTrackedChanges);
            }
            RibbonMenuItem horizontalItem = m_TrackedChanges_FlatItems[TrackedChangesItems.TXITEM_TrackedChanges_Sidebars_Horizontal.ToString()] as RibbonMenuItem;
            horizontalItem.Visibility = hasHorizontal ? Visibility.Visible : Visibility.Collapsed;
            if (hasHorizontal) {
                horizontalItem.IsChecked = (horizontalPinned && horizontalIsTrackedChanges) && !(verticalPinned && verticalIsTrackedChanges);
            }
            m_RibbonIsChecked = true;
            if (currentItem == sidebarsButton) {
                return null;
            }
            return sidebarsButton;
        }

        /// <summary>
        /// Each subscription is removed before it is added, so attaching an already attached
        /// sidebar still leaves one handler per event. IsPinned, IsShown and ContentLayout are
        /// watched through DependencyPropertyDescriptor, while DialogOpening and DialogClosed are
        /// plain events.
        /// </summary>
        private void AttachSidebar(Sidebar sidebar, EventHandler contentLayoutChangedHandler)
        {
            m_IsPinnedDescriptor.RemoveValueChanged(sidebar, new EventHandler(OnProofingTabCanDockChangedHandler));
            m_IsPinnedDescriptor.AddValueChanged(sidebar, new EventHandler(OnProofingTabCanDockChangedHandler));
            m_IsShownDescriptor.RemoveValueChanged(sidebar, new EventHandler(OnProofingTabIsShownChangedHandler));
            m_IsShownDescriptor.AddValueChanged(sidebar, new EventHandler(OnProofingTabIsShownChangedHandler));
            m_ContentLayoutDescriptor.RemoveValueChanged(sidebar, contentLayoutChangedHandler);
            m_ContentLayoutDescriptor.AddValueChanged(sidebar, contentLayoutChangedHandler);
            sidebar.DialogOpening -= new EventHandler(OnProofingTabDialogOpeningHandler);
            sidebar.DialogOpening += new EventHandler(OnProofingTabDialogOpeningHandler);
            sidebar.DialogClosed -= new EventHandler(OnProofingTabDialogClosedHandler);
            sidebar.DialogClosed += new EventHandler(OnProofingTabDialogClosedHandler);
        }

        /// <summary>
        /// Undoes AttachSidebar. The content layout handler must be the same method that was passed
        /// when attaching, or that subscription stays.
        /// </summary>
        private void DetachSidebar(Sidebar sidebar, EventHandler contentLayoutChangedHandler)
        {
            m_IsPinnedDescriptor.RemoveValueChanged(sidebar, new EventHandler(OnProofingTabCanDockChangedHandler));
            m_IsShownDescriptor.RemoveValueChanged(sidebar, new EventHandler(OnProofingTabIsShownChangedHandler));
            m_ContentLayoutDescriptor.RemoveValueChanged(sidebar, contentLayoutChangedHandler);
            sidebar.DialogOpening -= new EventHandler(OnProofingTabDialogOpeningHandler);
            sidebar.DialogClosed -= new EventHandler(OnProofingTabDialogClosedHandler);
        }

        /// <summary>
        /// Occurs when a property tab is loaded.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab">RibbonProofingTab</see>.</param>
        /// <param name="e">Represents the event arguments.</param>
        void OnPropertyTabLoadedHandler(object sender, RoutedEventArgs e) {
            // Set first so IsActive turns true; from then on, changes to the sidebar name
            // properties go through their callbacks instead of only being stored.
            m_IsLoaded = true;
            // FromVisual returns null when the tab is not in a presentation source. In that case
            // neither the images nor the sidebars are set up in this call.
            PresentationSource presentationSource = PresentationSource.FromVisual(this);
            if (presentationSource != null) {
                // Transforming the point (96, 96) by the device transform yields the device DPI
                // per axis. At 150 percent scaling the result is (144, 144), and only X is passed
                // on.
                m_Dpi = presentationSource.CompositionTarget.TransformToDevice.Transform(new Point(96, 96));
                OnControlSizeChanged(m_Dpi.X);
                // Each category is handled only when at least one of its names is set; the names
                // default to an empty string.
                if (CommentsHorizontalSidebar.Length > 0 || CommentsSidebar.Length > 0) {
                    if (CommentsHorizontalSidebar.Length > 0) {
                        // The as cast leaves the field null when the result is not a Sidebar, and
                        // the Update methods treat a null field as no sidebar.
                        m_commentsHorizontalTXSidebar = RibbonTabHelper.FindItemOutsideRibbon(this, CommentsHorizontalSidebar, typeof(Sidebar)) as Sidebar;
						// The sidebar is tied to the active ObteZo by name, or set to null
						// when none is connected.
						RibbonTabHelper.UpdateSidebarConnection(m_commentsHorizontalTXSidebar, (ActiveObteZo != null) ? ActiveObteZo.Name : null);
                    }
                    if (CommentsSidebar.Length > 0) {
                        m_commentsTXSidebar = RibbonTabHelper.FindItemOutsideRibbon(this, CommentsSidebar, typeof(Sidebar)) as Sidebar;
						RibbonTabHelper.UpdateSidebarConnection(m_commentsTXSidebar, (ActiveObteZo != null) ? ActiveObteZo.Name : null);
                    }
                    // Rebuilds the comments slot once both names are resolved. The argument is
                    // null because there is no previous sidebar to detach here.
                    UpdateCommentsSidebars(null);
                }
                if (TrackedChangesHorizontalSidebar.Length > 0 || TrackedChangesSidebar.Length > 0) {
                    if (TrackedChangesHorizontalSidebar.Length > 0) {
                        m_trackedChangesHorizontalTXSidebar = RibbonTabHelper.FindItemOutsideRibbon(this, TrackedChangesHorizontalSidebar, typeof(Sidebar)) as Sidebar;
						RibbonTabHelper.UpdateSidebarConnection(m_trackedChangesHorizontalTXSidebar, (ActiveObteZo != null) ? ActiveObteZo.Name : null);
                    }
                    if (TrackedChangesSidebar.Length > 0) {
                        m_trackedChangesTXSidebar = RibbonTabHelper.FindItemOutsideRibbon(this, TrackedChangesSidebar, typeof(Sidebar)) as Sidebar;
						RibbonTabHelper.UpdateSidebarConnection(m_trackedChangesTXSidebar, (ActiveObteZo != null) ? ActiveObteZo.Name : null);
                    }
                    // Same rebuild for the tracked-changes slot after its names are resolved.
                    UpdateTrackedChangesSidebars(null);
                }
            }
        }

        /// <summary>
        /// Occurs when a property tab is unloaded.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab">RibbonProofingTab</see>.</param>
        /// <param name="e">Represents the event arguments.</param>
        void OnPropertyTabUnloadedHandler(object sender, RoutedEventArgs e) {
            // Handlers come off every sidebar before the references are dropped, so sidebars left
            // behind no longer call into this tab. The next Loaded looks them up again by name.
            DetachCommentsSidebar(m_commentsHorizontalTXSidebar);
            DetachCommentsSidebar(m_commentsTXSidebar);
			DetachTrackedChangesSidebar(m_trackedChangesHorizontalTXSidebar);
			DetachTrackedChangesSidebar(m_trackedChangesTXSidebar);
            // With all four fields null, a later call to UpdateCommentsSidebars or
            // UpdateTrackedChangesSidebars puts the dialog buttons back.
            m_commentsTXSidebar = null;
            m_commentsHorizontalTXSidebar = null;
            m_trackedChangesTXSidebar = null;
            m_trackedChangesHorizontalTXSidebar = null;
        }

        /// <summary>
        /// Runs when a tracked-changes sidebar's ContentLayout changes. m_IgnoreSidebarEvent is
        /// true in normal operation and false while this class writes sidebar properties itself, so
        /// those writes are skipped here.
        /// </summary>
        void OnProofingTabValueChangedHandler(object sender, EventArgs e) {
            if (m_IgnoreSidebarEvent) {
                m_RibbonIsChecked = false;
                Sidebar sidebar = sender as Sidebar;
                // Only a change to a layout other than TrackedChanges is acted on.
                if (sidebar.ContentLayout != Sidebar.SidebarContentLayout.TrackedChanges) {
                    // An unpinned sidebar that had just been showing tracked changes has its
                    // dialog bounds saved. OnProofingTabDialogOpeningHandler later hands those
                    // bounds on when a tracked-changes dialog opens.
                    if (!sidebar.IsPinned && sidebar.m_lastContentLayout == Sidebar.SidebarContentLayout.TrackedChanges) {
                        m_TrackedChanges_LastPoint = sidebar.DialogLocation;
                        m_TrackedChanges_LastSizePoint = sidebar.DialogSize;
                    }
                    // The as cast gives null while the element in place is not a split button, and
                    // then nothing is updated.
                    RibbonSplitButton button = m_TrackedChanges_FlatItems[RibbonProofingTab.RibbonItem.TXITEM_TrackedChanges.ToString()] as RibbonSplitButton;
                    if (button != null) {
                        if (button == m_TrackedChanges_FlatItems[TrackedChangesItems.TXITEM_TrackedChanges_Sidebars.ToString()]) {
                            if (sidebar == m_trackedChangesTXSidebar) {
                                // The split button stays checked only if the other sidebar exists,
                                // holds tracked changes and is shown. Example: the vertical
                                // sidebar switches to comments while the horizontal one holds
                                // tracked changes but is hidden, so the button is unchecked.
                                bool isChecked = m_trackedChangesHorizontalTXSidebar != null && m_trackedChangesHorizontalTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.TrackedChanges;
                                button.IsChecked = isChecked ? m_trackedChangesHorizontalTXSidebar.IsShown : false;
                            } else if (sidebar == m_trackedChangesHorizontalTXSidebar) {
                                bool isChecked = m_trackedChangesTXSidebar != null && m_trackedChangesTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.TrackedChanges;
                                button.IsChecked = isChecked ? m_trackedChangesTXSidebar.IsShown : false;
                            }
                        }
                    }
                }
                m_RibbonIsChecked = true;
            }
        }

        /// <summary>
        /// Comments counterpart of OnProofingTabValueChangedHandler, attached to the comments
        /// sidebars' ContentLayout. It saves the comment dialog bounds and rechecks the split
        /// button from the other sidebar.
        /// </summary>
        private void OnCommentsValueChangedHandler(object sender, EventArgs e) {
            if (m_IgnoreSidebarEvent) {
                m_RibbonIsChecked = false;
                Sidebar sidebar = sender as Sidebar;
                if (sidebar.ContentLayout != Sidebar.SidebarContentLayout.Comments) {
                    if (!sidebar.IsPinned && sidebar.m_lastContentLayout == Sidebar.SidebarContentLayout.Comments) {
                        m_Comments_LastPoint = sidebar.DialogLocation;
                        m_Comments_LastSizePoint = sidebar.DialogSize;
                    }
                    RibbonSplitButton button = m_Comments_FlatItems[RibbonProofingTab.RibbonItem.TXITEM_Comments.ToString()] as RibbonSplitButton;
                    if (button != null) {
                        if (button == m_Comments_FlatItems[CommentsItems.TXITEM_Comments_Sidebars.ToString()]) {
                            if (sidebar == m_commentsHorizontalTXSidebar) {
                                bool isChecked = m_commentsTXSidebar != null && m_commentsTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.Comments;
                                button.IsChecked = isChecked ? m_commentsTXSidebar.IsShown : false;
                            } else if (sidebar == m_commentsTXSidebar) {
                                bool isChecked = m_commentsHorizontalTXSidebar != null && m_commentsHorizontalTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.Comments;
                                button.IsChecked = isChecked ? m_commentsHorizontalTXSidebar.IsShown : false;
                            }
                        }
                    }
                }
                m_RibbonIsChecked = true;
            }
        }
        /// <summary>
        /// Runs when a sidebar's IsPinned changes. The sidebar's current layout picks which slot's
        /// sidebars and items go to RibbonTabHelper.OnIsPinnedChangedHandler, and any other layout
        /// is ignored.
        /// </summary>
        void OnProofingTabCanDockChangedHandler(object sender, EventArgs e) {
            if (m_IgnoreSidebarEvent) {
                m_RibbonIsChecked = false;
                Sidebar sidebar = sender as Sidebar;
                Sidebar.SidebarContentLayout value = sidebar.ContentLayout;
                switch (value) {
                    case Sidebar.SidebarContentLayout.Comments:
                        // The sender comes first, then the vertical and horizontal sidebars of
                        // that slot, either of which may be null. The elements are the slot entry,
                        // the split button and the two menu items, in that order.
                        RibbonTabHelper.OnIsPinnedChangedHandler(new Sidebar[] {
                            sidebar,
                            m_commentsTXSidebar,
                            m_commentsHorizontalTXSidebar }, new FrameworkElement[] {
                                m_Comments_FlatItems[RibbonProofingTab.RibbonItem.TXITEM_Comments.ToString()], 
                                m_Comments_FlatItems[CommentsItems.TXITEM_Comments_Sidebars.ToString()],
                                m_Comments_FlatItems[CommentsItems.TXITEM_Comments_Sidebars_Vertical.ToString()],
                                m_Comments_FlatItems[CommentsItems.TXITEM_Comments_Sidebars_Horizontal.ToString()] });
                        break;
                    case Sidebar.SidebarContentLayout.TrackedChanges:
                        RibbonTabHelper.OnIsPinnedChangedHandler(new Sidebar[] {
                            sidebar,
                            m_trackedChangesTXSidebar,
                            m_trackedChangesHorizontalTXSidebar }, new FrameworkElement[] {
                                m_TrackedChanges_FlatItems[RibbonProofingTab.RibbonItem.TXITEM_TrackedChanges.ToString()], 
                                m_TrackedChanges_FlatItems[TrackedChangesItems.TXITEM_TrackedChanges_Sidebars.ToString()],
                                m_TrackedChanges_FlatItems[TrackedChangesItems.TXITEM_TrackedChanges_Sidebars_Vertical.ToString()],
                                m_TrackedChanges_FlatItems[TrackedChangesItems.TXITEM_TrackedChanges_Sidebars_Horizontal.ToString()] });
                        break;
                    default:
                        break;
                }
                m_RibbonIsChecked = true;
            }
        }
        /// <summary>
        /// Runs when a sidebar's IsShown changes and keeps at most one sidebar per layout on
        /// screen. Work is done only while the split button is in the slot for that layout.
        /// </summary>
        void OnProofingTabIsShownChangedHandler(object sender, EventArgs e) {
            if (m_IgnoreSidebarEvent) {
                m_RibbonIsChecked = false;
                Sidebar sidebar = sender as Sidebar;

                FrameworkElement proofingTabElement;
                Sidebar.SidebarContentLayout contentLayout = sidebar.ContentLayout;
                switch (contentLayout) {
                    case Sidebar.SidebarContentLayout.TrackedChanges:
                        proofingTabElement = m_TrackedChanges_FlatItems[RibbonProofingTab.RibbonItem.TXITEM_TrackedChanges.ToString()];
                        // Reference comparison of the slot entry with the split button; while the
                        // dialog button is in place the change is ignored.
                        if (proofingTabElement == m_TrackedChanges_FlatItems[TrackedChangesItems.TXITEM_TrackedChanges_Sidebars.ToString()]) {
                            RibbonMenuItem verticalItem = m_TrackedChanges_FlatItems[TrackedChangesItems.TXITEM_TrackedChanges_Sidebars_Vertical.ToString()] as RibbonMenuItem;
                            RibbonMenuItem horizontalItem = m_TrackedChanges_FlatItems[TrackedChangesItems.TXITEM_TrackedChanges_Sidebars_Horizontal.ToString()] as RibbonMenuItem;
                            if (sidebar == m_trackedChangesTXSidebar) {
                                    // Only a sidebar that became shown updates its menu item,
                                    // which takes the sidebar's pinned state. Hiding leaves the
                                    // item as it was, and m_RibbonIsChecked is already false, so
                                    // the item's handler ignores the write.
                                    if (sidebar.IsShown) {
                                        verticalItem.IsChecked = sidebar.IsPinned;
                                    }
                                // The other sidebar is hidden whenever it holds the same layout,
                                // even when the sender itself was just hidden. The flag is set
                                // false around that write, so this handler does not run again for
                                // it.
                                if (m_trackedChangesHorizontalTXSidebar != null && m_trackedChangesHorizontalTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.TrackedChanges) {
                                    m_IgnoreSidebarEvent = false;
                                    m_trackedChangesHorizontalTXSidebar.IsShown = false;
                                    m_IgnoreSidebarEvent = true;
                                }
                            } else if (sidebar == m_trackedChangesHorizontalTXSidebar) {
                                    if (sidebar.IsShown) {
                                        horizontalItem.IsChecked = sidebar.IsPinned;
                                    }
                                if (m_trackedChangesTXSidebar != null && m_trackedChangesTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.TrackedChanges) {
                                    m_IgnoreSidebarEvent = false;
                                    m_trackedChangesTXSidebar.IsShown = false;
                                    m_IgnoreSidebarEvent = true;
                                }
                            }
                            (proofingTabElement as RibbonSplitButton).IsChecked = sidebar.IsShown;
                        }
                        break;
                    case Sidebar.SidebarContentLayout.Comments:
                        proofingTabElement = m_Comments_FlatItems[RibbonProofingTab.RibbonItem.TXITEM_Comments.ToString()];
                        if (proofingTabElement == m_Comments_FlatItems[CommentsItems.TXITEM_Comments_Sidebars.ToString()]) {
                            RibbonMenuItem verticalItem = m_Comments_FlatItems[CommentsItems.TXITEM_Comments_Sidebars_Vertical.ToString()] as RibbonMenuItem;
                            RibbonMenuItem horizontalItem = m_Comments_FlatItems[CommentsItems.TXITEM_Comments_Sidebars_Horizontal.ToString()] as RibbonMenuItem;
                            if (sidebar == m_commentsTXSidebar) {
                                    if (sidebar.IsShown) {
                                        verticalItem.IsChecked = sidebar.IsPinned;
                                    }
                                if (m_commentsHorizontalTXSidebar != null && m_commentsHorizontalTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.Comments) {
                                    m_IgnoreSidebarEvent = false;
                                    m_commentsHorizontalTXSidebar.IsShown = false;
                                    m_IgnoreSidebarEvent = true;
                                }
                            } else if (sidebar == m_commentsHorizontalTXSidebar) {
                                    if (sidebar.IsShown) {
                                        horizontalItem.IsChecked = sidebar.IsPinned;
                                    }
                                if (m_commentsTXSidebar != null && m_commentsTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.Comments) {
                                    m_IgnoreSidebarEvent = false;
                                    m_commentsTXSidebar.IsShown = false;
                                    m_IgnoreSidebarEvent = true;
                                }
                            }
                            (proofingTabElement as RibbonSplitButton).IsChecked = sidebar.IsShown;
                            // While a comments sidebar is shown the delete-reply item is visible;
                            // hiding the sidebar collapses the item.
                            TXITEM_DeleteComment_DeleteThisReply.Visibility = sidebar.IsShown ? Visibility.Visible : Visibility.Collapsed;
                        }
                        break;
                    default:
                        break;
                }
                m_RibbonIsChecked = true;
            }
        }

        /// <summary>
        /// Handles the spelling group buttons by the Name of e.OriginalSource. Unknown names,
        /// sources that are not a Control, and clicks without an ObteZo do nothing.
        /// </summary>
        private void OnButtonClickHandler(object sender, RoutedEventArgs e) {
            if (m_ObteZo != null) {
                Control currentElement = e.OriginalSource as Control;
                if (currentElement != null) {
                    switch (currentElement.Name) {
                        case "TXITEM_EnableSpellChecking":
                            // Spell checking is switched on only when the toggle is checked and
                            // the ObteZo can be edited; a null IsChecked counts as off.
                            m_ObteZo.IsSpellCheckingEnabled = (TXITEM_EnableSpellChecking.IsChecked.HasValue && TXITEM_EnableSpellChecking.IsChecked.Value) &&
                                m_ObteZo.CanEdit;
                            // The Spelling button stays disabled while the current text part is a
                            // FootnoteSection, the same rule the footnote handlers apply.
                            bool inFootnote = m_ObteZo.TextParts.GetItem() is FootnoteSection;
                            TXITEM_Spelling.IsEnabled = !inFootnote && m_ObteZo.IsSpellCheckingEnabled;
                            break;
                        case "TXITEM_EnableHyphenations":
                            m_ObteZo.IsHyphenationEnabled = (TXITEM_EnableHyphenations.IsChecked.HasValue && TXITEM_EnableHyphenations.IsChecked.Value);
                            break;
                        case "TXITEM_Thesaurus":
                            // ShowDialog makes the thesaurus dialog modal and owned by the tab's
                            // window; m_isRibbonTabLocation is set before it opens.
                            new ThesaurusDialog(m_ObteZo) { 
                                Owner = Window.GetWindow(this),
                                m_isRibbonTabLocation = true
                            }.ShowDialog();
                            break;
                        case "TXITEM_Spelling":
                            m_ObteZo.SpellCheckDialog();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the proofing settings menu items, again by the Name of e.OriginalSource.
        /// </summary>
        void OnMenuButtonClickHandler(object sender, RoutedEventArgs e) {
            if (m_ObteZo != null) {
                Control currentElement = e.OriginalSource as Control;
                if (currentElement != null) {
                    switch (currentElement.Name) {
                        case "TXITEM_LoadDictionary":
                            // ShowDialog returns a nullable bool, and only true loads files; false
                            // or null leaves everything unchanged.
                            bool? dialogResult = m_OpenDictionaryFileDialog.ShowDialog();
                            if (dialogResult == true) {
                                string[] fileNames = m_OpenDictionaryFileDialog.FileNames;
                                if (fileNames.Length > 0) {
                                    // The folder of the first chosen file becomes the start folder
                                    // for the next open of this dialog.
                                    m_OpenDictionaryFileDialog.InitialDirectory = Path.GetDirectoryName(fileNames[0]);
                                    foreach (string fileName in fileNames) {
                                        // Each file is added under the language that GetLanguage
                                        // returns, read again for each file.
                                        m_ObteZo.m_txSpellChecker.AddDictionary(m_ObteZo.m_txSpellChecker.GetLanguage(), fileName);
                                    }
                                }
                            }
                            break;
                        case "TXITEM_LoadThesaurusFile":
                            dialogResult = m_OpenThesaurusFileDialog.ShowDialog();
                            if (dialogResult == true) {
                                string[] fileNames = m_OpenThesaurusFileDialog.FileNames;
                                if (fileNames.Length > 0) {
                                    m_OpenThesaurusFileDialog.InitialDirectory = Path.GetDirectoryName(fileNames[0]);
                                    foreach (string fileName in fileNames) {
                                        // Thesaurus files are added under the language that
                                        // GetThesaurusLanguage returns.
                                        m_ObteZo.m_txSpellChecker.AddThesaurus(m_ObteZo.m_txSpellChecker.GetThesaurusLanguage(), fileName);
                                    }
                                }
                            }
                            break;
                        case "TXITEM_SpellingOptions":
                            // SpellChecker is a string here. The options dialog opens only when it
                            // is not null, and the tab's window owns it.
                            if (m_ObteZo.SpellChecker != null) {
                                m_ObteZo.m_txSpellChecker.LoadOptionsDialog(Window.GetWindow(this));
                            }
                            break;
                    }
                }
            }
        }

        #region OnTXITEM_AddCommentHandler(object sender, RoutedEventArgs e)

        /// <summary>
        /// Occurs when <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_AddComment" /> was clicked.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_AddComment" />.</param>
        /// <param name="e">Represents the event arguments.</param>
        [Obfuscation(Exclude = true)]
        private void TXITEM_AddComment_Handler(object sender, RoutedEventArgs e)
        {
            AddComment();
        }
        #endregion OnTXITEM_AddCommentHandler(object sender, RoutedEventArgs e)

        #region OnTXITEM_EditCommentHandler(object sender, RoutedEventArgs e)

        /// <summary>
        /// Occurs when <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_EditComment" /> was clicked.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_EditComment" />.</param>
        /// <param name="e">Represents the event arguments.</param>
        [Obfuscation(Exclude = true)]
        private void TXITEM_EditComment_Handler(object sender, RoutedEventArgs e) {
            // The sender is passed on so EditComment can disable this same button for the duration
            // of the edit call.
            EditComment(sender as RibbonButton);
        }
        #endregion OnTXITEM_EditCommentHandler(object sender, RoutedEventArgs e)

        #region OnTXITEM_DeleteCommentHandler(object sender, RoutedEventArgs e)

        /// <summary>
        /// Occurs when <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_DeleteComment_DeleteThisComment" /> was clicked.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_DeleteComment_DeleteThisComment" />.</param>
        /// <param name="e">Represents the event arguments.</param>
        [Obfuscation(Exclude = true)]
        private void TXITEM_DeleteComment_Handler(object sender, RoutedEventArgs e)
        {
            DeleteComment();
        }
        #endregion OnTXITEM_DeleteCommentHandler(object sender, RoutedEventArgs e)

        void OnTXITEM_DeleteCommentThisReplyHandler(object sender, RoutedEventArgs e)
        {
            DeleteCommentReply();
        }

        void OnTXITEM_DeleteCommentAllHandler(object sender, RoutedEventArgs e)
        {
            DeleteAllComments();
        }

        #region OnTXITEM_PreviousCommentHandler(object sender, RoutedEventArgs e)

        /// <summary>
        /// Occurs when <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_PreviousComment" /> was clicked.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_PreviousComment" />.</param>
        /// <param name="e">Represents the event arguments.</param>
        [Obfuscation(Exclude = true)]
        private void TXITEM_PreviousComment_Handler(object sender, RoutedEventArgs e) {
            PreviousComment();
        }
        #endregion OnTXITEM_PreviousCommentHandler(object sender, RoutedEventArgs e)

        #region OnTXITEM_NextCommentHandler(object sender, RoutedEventArgs e)

        /// <summary>
        /// Occurs when <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_NextComment" /> was clicked.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_NextComment" />.</param>
        /// <param name="e">Represents the event arguments.</param>
        [Obfuscation(Exclude = true)]
        private void TXITEM_NextComment_Handler(object sender, RoutedEventArgs e)
        {
            NextComment();
        }
        #endregion OnTXITEM_NextCommentHandler(object sender, RoutedEventArgs e)

        #region OnTXITEM_CommentsViewModeHandler(object sender, RoutedEventArgs e)

        /// <summary>
        /// Occurs when <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_CommentsViewMode" /> was clicked.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_CommentsViewMode" />.</param>
        /// <param name="e">Represents the event arguments.</param>
        [Obfuscation(Exclude = true)]
        private void TXITEM_CommentsViewMode_Handler(object sender, RoutedEventArgs e)
        {
            // The toggle's check state maps to HighlightWithBorder when true and None when false.
            OnCommentHighlightModeChangedHandler((sender as RibbonToggleButton).IsChecked.Value);
        }
        #endregion OnTXITEM_CommentsViewModeHandler(object sender, RoutedEventArgs e)

        void OnTXITEM_Comments_ShowAllRevieversHandler(object sender, RoutedEventArgs e)
        {
            // The all-reviewers item's check state is applied to every comment and to every
            // reviewer item.
            OnCommentShowAllHandler((sender as RibbonMenuItem).IsChecked);
        }

        void OnReviewerHandler(object sender, RoutedEventArgs e)
        {
            // The clicked reviewer item carries the user name in its Tag.
            OnCommentReviewer(sender as RibbonMenuItem);
        }

        #region OnTXITEM_CommentsDialogHandler(object sender, RoutedEventArgs e)

        /// <summary>
        /// Occurs when <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_Comments" /> was clicked.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_Comments" />.</param>
        /// <param name="e">Represents the event arguments.</param>
        [Obfuscation(Exclude = true)]
        private void TXITEM_Comments_Handler(object sender, RoutedEventArgs e)
        {
            // Opens a non-modal comments dialog, and TXITEM_Comments stays disabled until that
            // dialog closes.
            OnCommentsDialogButtonClickHandler();
        }
        #endregion OnTXITEM_CommentsDialogHandler(object sender, RoutedEventArgs e)

        #region OnTXITEM_CommentsSidebarsHandler(object sender, RoutedEventArgs e)

        /// <summary>
        /// Occurs when the comments sidebars split button was clicked.
        /// </summary>
        /// <param name="sender">Represents the comments sidebars split button.</param>
        /// <param name="e">Represents the event arguments.</param>
        [Obfuscation(Exclude = true)]
        private void TXITEM_Comments_Sidebars_Handler(object sender, RoutedEventArgs e) {
            // Acts only on a click whose e.OriginalSource is the split button itself, with an
            // ObteZo connected and m_RibbonIsChecked true. IsChecked is read as the requested
            // state: true shows a sidebar, false hides the comments sidebars.
            if ((m_ObteZo != null) && (m_RibbonIsChecked) && (e.OriginalSource == sender)) {
                RibbonSplitButton button = sender as RibbonSplitButton;
                if (button.IsChecked) {
                    // The two menu items decide which sidebar is used and whether it is pinned.
                    bool isPinnedVertical = (m_Comments_FlatItems[CommentsItems.TXITEM_Comments_Sidebars_Vertical.ToString()] as RibbonMenuItem).IsChecked;
                    bool isPinnedHorizontal = (m_Comments_FlatItems[CommentsItems.TXITEM_Comments_Sidebars_Horizontal.ToString()] as RibbonMenuItem).IsChecked;
                    bool hasVertical = m_commentsTXSidebar != null && isPinnedVertical;
                    bool hasHorizontal = m_commentsHorizontalTXSidebar != null && isPinnedHorizontal;
                    // The vertical sidebar is chosen when its item is checked, or when it is
                    // hidden and the horizontal item is not checked. Example: vertical item
                    // unchecked, horizontal checked makes the condition false, so the horizontal
                    // sidebar is used. With neither checked and the vertical sidebar hidden, the
                    // vertical sidebar is shown unpinned.
                    if ((m_commentsTXSidebar != null) && (hasVertical || (!m_commentsTXSidebar.IsShown && !hasHorizontal))) {
                        if (m_commentsTXSidebar.ContentLayout != Sidebar.SidebarContentLayout.Comments) {
                            // An unpinned sidebar showing another layout is hidden before its
                            // layout switches to comments; a pinned one switches in place.
                            if (m_commentsTXSidebar.IsShown && !m_commentsTXSidebar.IsPinned) {
                                m_commentsTXSidebar.IsShown = false;
                            }
                            m_commentsTXSidebar.ContentLayout = Sidebar.SidebarContentLayout.Comments;
                        }
                        // The pinned state follows the vertical item, so an unchecked item shows
                        // the sidebar unpinned.
                        m_commentsTXSidebar.IsPinned = isPinnedVertical;
                        m_commentsTXSidebar.IsShown = true;
                    } else if (m_commentsHorizontalTXSidebar != null) {
                        if (m_commentsHorizontalTXSidebar.ContentLayout != Sidebar.SidebarContentLayout.Comments) {
                            if (m_commentsHorizontalTXSidebar.IsShown && !m_commentsHorizontalTXSidebar.IsPinned) {
                                m_commentsHorizontalTXSidebar.IsShown = false;
                            }
                            m_commentsHorizontalTXSidebar.ContentLayout = Sidebar.SidebarContentLayout.Comments;
                        }
                        m_commentsHorizontalTXSidebar.IsPinned = isPinnedHorizontal;
                        m_commentsHorizontalTXSidebar.IsShown = true;
                    } else {
                        // No sidebar exists to show, so the button is unchecked again rather than
                        // staying checked with nothing on screen.
                        button.IsChecked = false;
                    }
                } else {
                    // Hiding affects only sidebars currently holding comments; a sidebar showing
                    // tracked changes stays up.
                    if ((m_commentsTXSidebar != null) && (m_commentsTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.Comments)) {
                        m_commentsTXSidebar.IsShown = false;
                    }
                    if ((m_commentsHorizontalTXSidebar != null) && (m_commentsHorizontalTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.Comments)) {
                        m_commentsHorizontalTXSidebar.IsShown = false;
                    }
                }
            }
        }
        #endregion OnTXITEM_CommentsSidebarsHandler(object sender, RoutedEventArgs e)

        /// <summary>
        /// Handles Checked and Unchecked of the comments menu items. Each item is visible only when
        /// its sidebar was found (see UpdateCommentsSidebarItems), which is why each branch uses
        /// its own sidebar field directly.
        /// </summary>
        void OnCommentsSidebarsSidebarItemCheckedHandler(object sender, RoutedEventArgs e) {
            if ((m_ObteZo != null) && (m_RibbonIsChecked)) {
                RibbonMenuItem menuItem = sender as RibbonMenuItem;
                if (menuItem != null) {
                    switch (menuItem.Name) {
                        case "TXITEM_Comments_Sidebars_Vertical":
                            if (menuItem.IsChecked) {
                                // Unchecking the other item is a programmatic write, so
                                // m_RibbonIsChecked is set false to keep this handler from
                                // reacting to it. The two items act as a pair with at most one
                                // checked.
                                m_RibbonIsChecked = false;
                                (m_Comments_FlatItems[CommentsItems.TXITEM_Comments_Sidebars_Horizontal.ToString()] as RibbonMenuItem).IsChecked = false;
                                m_RibbonIsChecked = true;
                                if (m_commentsHorizontalTXSidebar != null) {
                                    if ((m_commentsHorizontalTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.Comments)) {
                                        // Hiding the horizontal sidebar with the flag set false
                                        // keeps the IsShown handler from acting on that change.
                                        m_IgnoreSidebarEvent = false;
                                        m_commentsHorizontalTXSidebar.IsShown = false;
                                        m_IgnoreSidebarEvent = true;
                                    }
                                }
                                // The vertical sidebar is switched to comments in place when it
                                // holds another layout.
                                if (m_commentsTXSidebar.ContentLayout != Sidebar.SidebarContentLayout.Comments) {
                                    m_commentsTXSidebar.ContentLayout = Sidebar.SidebarContentLayout.Comments;
                                }
                                // Pinning is done with the flag false, so the IsPinned handler
                                // skips it. Showing is done with the flag true, so the IsShown
                                // handler runs and updates the split button and the item.
                                m_IgnoreSidebarEvent = false;
                                m_commentsTXSidebar.IsPinned = true;
                                m_IgnoreSidebarEvent = true;
                                m_commentsTXSidebar.IsShown = true;
                                (m_Comments_FlatItems[CommentsItems.TXITEM_Comments_Sidebars.ToString()] as RibbonSplitButton).IsChecked = true;
                            } else {
                                // Unchecking only hides the vertical sidebar, with the flag true
                                // so the IsShown handler updates the ribbon.
                                m_commentsTXSidebar.IsShown = false;
                            }
                            break;
                        case "TXITEM_Comments_Sidebars_Horizontal":
                            if (menuItem.IsChecked) {
                                m_RibbonIsChecked = false;
                                (m_Comments_FlatItems[CommentsItems.TXITEM_Comments_Sidebars_Vertical.ToString()] as RibbonMenuItem).IsChecked = false;
                                m_RibbonIsChecked = true;
                                if (m_commentsTXSidebar != null) {
                                    if ((m_commentsTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.Comments)) {
                                        m_IgnoreSidebarEvent = false;
                                        m_commentsTXSidebar.IsShown = false;
                                        m_IgnoreSidebarEvent = true;
                                    }
                                }
                                if (m_commentsHorizontalTXSidebar.ContentLayout != Sidebar.SidebarContentLayout.Comments) {
                                    m_commentsHorizontalTXSidebar.ContentLayout = Sidebar.SidebarContentLayout.Comments;
                                }
                                m_IgnoreSidebarEvent = false;
                                m_commentsHorizontalTXSidebar.IsPinned = true;
                                m_IgnoreSidebarEvent = true;
                                m_commentsHorizontalTXSidebar.IsShown = true;
                                (m_Comments_FlatItems[CommentsItems.TXITEM_Comments_Sidebars.ToString()] as RibbonSplitButton).IsChecked = true;
                            } else {
                                // Same for the horizontal item: unchecking hides its sidebar and
                                // leaves the IsShown handler to update the ribbon.
                                m_commentsHorizontalTXSidebar.IsShown = false;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the enable-state and button-state updates with one shared commentsVisible, so when
        /// comments exist the current commented text is looked up once.
        /// </summary>
        void OnCommentedTextHandler()
        {
            bool? commentsVisible = null;
            OnSetCommentsButtonsEnableState(ref commentsVisible);
            OnCommentsToolbarValueChangedHandler();
            OnSetCommentsButtonsState(ref commentsVisible);
        }

        #region AddComment()

        /// <summary>
        /// Adds a comment to the current selection.
        /// </summary>
        private void AddComment()
        {
            // Comments.Add is given no arguments; its result decides whether a message box
            // appears.
            if (m_ObteZo != null) {
                OnAddCommentResultHandler(m_ObteZo.Comments.Add());
            }
        }
        #endregion AddComment()

        #region OnAddCommentResultHandler(CommentResult result)

        /// <summary>
        /// The comment result event.
        /// </summary>
        /// <param name="result">Result value of the operation.</param>
        private void OnAddCommentResultHandler(CommentCollection.AddResult result)
        {
            // Success shows nothing. Each known failure maps to a caption and text resource pair,
            // and an unlisted result leaves messageString null and shows nothing.
            if (result == CommentCollection.AddResult.Success)
                return;

            string captionString = null;
            string messageString = null;

            switch (result)
            {
                case CommentCollection.AddResult.UnknownError:
                    captionString = m_ResourceManager.GetString("MSG_COMMENTS_UNKNOWN_ERROR_CAPTION");
                    messageString = m_ResourceManager.GetString("MSG_COMMENTS_UNKNOWN_ERROR_TEXT");
                    break;
                case CommentCollection.AddResult.InvalidSelection:
                    captionString = m_ResourceManager.GetString("MSG_COMMENTS_NO_SELECTION_CAPTION");
                    messageString = m_ResourceManager.GetString("MSG_COMMENTS_NO_SELECTION_TEXT");
                    break;
                case CommentCollection.AddResult.InvalidSelectionPosition:
                    captionString = m_ResourceManager.GetString("MSG_COMMENTS_POSITION_INVALID_CAPTION");
                    messageString = m_ResourceManager.GetString("MSG_COMMENTS_POSITION_INVALID_TEXT");
                    break;
                case CommentCollection.AddResult.SelectionTooComplex:
                    captionString = m_ResourceManager.GetString("MSG_COMMENTS_TOO_COMPLEX_CAPTION");
                    messageString = m_ResourceManager.GetString("MSG_COMMENTS_TOO_COMPLEX_TEXT");
                    break;
            }

            // The box appears only when a text was found; ResourceManager.GetString returns null
            // for a missing resource, and that case also shows nothing.
            if (messageString != null)
            {
                MessageBox.Show(
                    messageString, captionString,
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion OnAddCommentResultHandler(CommentResult result)

        #region DeleteComment()

        /// <summary>
        /// Delete the commented text that is currently selected.
        /// </summary>
        private void DeleteComment()
        {
            if (m_ObteZo != null)
            {
                CommentCollection collection = m_ObteZo.Comments;
                // GetItem() gives the commented text that the delete, edit and state updates all
                // treat as current; null means there is none, and nothing is removed.
                CommentedText currentCommentedText = collection.GetItem();
                if (currentCommentedText != null) {
                    collection.Remove(currentCommentedText);
                }
            }
        }
        #endregion DeleteComment()

        /// <summary>
        /// Removes the one commented text whose hash equals m_HashCode, the value recorded from the
        /// comments panel selection. The collection is indexed from 1 to Count. Example: with 3
        /// entries and m_HashCode matching the second, only collection[2] is removed and the loop
        /// stops, so the shorter collection is not indexed again.
        /// </summary>
        void DeleteCommentReply()
        {
            CommentCollection collection = m_ObteZo.Comments;
            for (int count = collection.Count, n = 1; n <= count; n++) {
                CommentedText cc = collection[n];
                if (cc.GetHashCode() == m_HashCode) {
                    collection.Remove(cc);
                    break;
                }
            }
        }

        void DeleteAllComments() {
            if (m_ObteZo != null) {
                CommentCollection collection = m_ObteZo.Comments;
                CommentCollection.CommentedTextEnumerator enumerator = collection.GetEnumerator();
                // Restarting the enumerator after each successful removal avoids stepping on
                // through a collection that just changed, and a Remove that returns false simply
                // moves on. With 3 removable comments this makes 3 restarts and ends when MoveNext
                // finds nothing.
                while (enumerator.MoveNext()) {
                    if (collection.Remove(enumerator.Current as CommentedText)) {
                        enumerator.Reset();
                    }
                }
            }
        }

        #region PreviousComment()

        /// <summary>
        /// Scrolls to the previous comment.
        /// </summary>
        private void PreviousComment()
        {
            if (m_ObteZo != null)
            {
                CommentCollection collection = m_ObteZo.Comments;
                // GetItem(false) here and GetItem(true) in NextComment pick the direction; a null
                // result leaves the view where it is.
                CommentedText currentCommentedText = collection.GetItem(false);
                if (currentCommentedText != null)
                {
                    currentCommentedText.ScrollTo();
                }
            }
        }
        #endregion PreviousComment()

        #region private void NextComment()

        /// <summary>
        /// Scrolls to the next comment.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private void NextComment()
        {
            if (m_ObteZo != null)
            {
                CommentCollection collection = m_ObteZo.Comments;
                // Same pattern as PreviousComment in the other direction; nothing happens without
                // an ObteZo or a neighbouring comment.
                CommentedText currentCommentedText = collection.GetItem(true);
                if (currentCommentedText != null)
                {
                    currentCommentedText.ScrollTo();
                }
            }
        }
        #endregion private void NextComment()

        /// <summary>
        /// Edits the comment of the current selection
        /// </summary>
        private void EditComment(RibbonButton editCommentsButton)
        {
            if (m_ObteZo != null)
            {
                CommentCollection collection = m_ObteZo.Comments;
                CommentedText currentCommentedText = collection.GetItem();
                if (currentCommentedText != null)
                {
                    // Only the button that raised the click is disabled, and only for the span of
                    // the EditComment call.
                    editCommentsButton.IsEnabled = false;
                    currentCommentedText.EditComment();
                    editCommentsButton.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Changes the highlight mode of all comments.
        /// </summary>
        /// <param name="highlight"><b>true</b> to highlight, otherwise <b>false.</b></param>
        private void OnCommentHighlightModeChangedHandler(bool highlight) {
            if (m_ObteZo != null) {
                HighlightMode highlightMode = highlight ? HighlightMode.HighlightWithBorder : HighlightMode.None;
                if (m_ObteZo.CommentHighlightMode != highlightMode)
                    m_ObteZo.CommentHighlightMode = highlightMode;
            }
        }

        /// <summary>
        /// Shows all comments for all reviewers.
        /// </summary>
        /// <param name="show"><b>true</b> to show, otherwise <b>false.</b></param>
        private void OnCommentShowAllHandler(bool show)
        {
            if (m_ObteZo != null) {
                CommentCollection collection = m_ObteZo.Comments;
                // Indexes run from 1 to Count, and every comment gets the same Active value.
                for (int count = collection.Count, n = 1; n <= count; n++) {
                    collection[n].Active = show;
                }
            }
            foreach (Control currentControlItem in TXITEM_ShowComments.Items) {
                RibbonMenuItem item = currentControlItem as RibbonMenuItem;
                // All reviewer items share the Name "Reviewer_", so the prefix test finds them and
                // leaves the all-reviewers item and the separator alone.
                if (item != null && item.Name.StartsWith("Reviewer_")) {
                    item.IsChecked = show;
                }
            }
        }

        private void OnCommentReviewer(RibbonMenuItem menuItem)
        {
            // Tag holds the raw user name, which is empty for an unknown user, while the header
            // shows a resource text in that case.
            string username = menuItem.Tag.ToString();
            bool active = menuItem.IsChecked;
            if (m_ObteZo != null) {
                CommentCollection collection = m_ObteZo.Comments;
                for (int count = collection.Count, n = 1; n <= count; n++) {
                    CommentedText c = collection[n];
                    if (c.UserName == username) {
                        c.Active = active;
                    }
                }
            }
            // After one reviewer toggles, the all-reviewers item is recomputed: it is checked only
            // if every reviewer item is checked.
            OnSortCommentsSubitemsHandler(TXITEM_ShowComments.Items, TXITEM_ShowComments_AllReviewers);
        }

        private void OnCommentsDialogButtonClickHandler()
        {
            if (m_ObteZo != null) {
                // The dialog is non-modal and owned by the ObteZo's window. Its comment panel
                // reports selection changes to OnCommentPanelValueChangedHandler, and
                // TXITEM_Comments stays disabled until Closed, so this button opens one dialog at
                // a time.
                CommentsDialog dialog = new CommentsDialog(m_ObteZo);
                dialog.Owner = Window.GetWindow(m_ObteZo);
                dialog.m_commentPanel.ContentPanelValueChanged += new ContentPanel.ContentPanelValueChangedHandler(OnCommentPanelValueChangedHandler);
                dialog.Closed += new System.EventHandler(OnCommentsDialogClosedHandler);
                TXITEM_Comments.IsEnabled = false;
                // Shown while the dialog is open; its enabled state then follows the panel
                // selection through m_HashCode.
                TXITEM_DeleteComment_DeleteThisReply.Visibility = Visibility.Visible;
                dialog.Show();
            }
        }

        private void OnCommentsDialogClosedHandler(object sender, EventArgs e)
        {
            // Both subscriptions made when the dialog opened are removed here, and the comments
            // button is enabled again.
            CommentsDialog dialog = sender as CommentsDialog;
            dialog.m_commentPanel.ContentPanelValueChanged -= new ContentPanel.ContentPanelValueChangedHandler(OnCommentPanelValueChangedHandler);
            dialog.Closed -= new System.EventHandler(OnCommentsDialogClosedHandler);
            TXITEM_DeleteComment_DeleteThisReply.Visibility = Visibility.Collapsed;
            TXITEM_Comments.IsEnabled = true;
        }

        /// <summary>
        /// Adapts the panel event's two-argument signature to the one-argument method below.
        /// </summary>
        private void OnCommentPanelValueChangedHandler(object sender, Sidebar.SidebarSelectionArgs value)
        {
            OnCommentPanelValueChangedHandler(value);
        }

        private void OnCommentPanelValueChangedHandler(Sidebar.SidebarSelectionArgs value)
        {
            // ContentPanelValues[1] tells whether an entry is selected and [0] holds its hash,
            // with -1 used for no selection. hasComments is true only on a change between none and
            // some: -1 to 12345 enables the delete-reply item, 12345 to 678 leaves it unchanged,
            // and 678 to -1 disables it.
            int hashCode = ((bool)value.ContentPanelValues[1]) ? ((int)value.ContentPanelValues[0]) : -1;
            bool hasComments = ((m_HashCode != -1) != (hashCode != -1));
            m_HashCode = hashCode;
            if (hasComments) {
                TXITEM_DeleteComment_DeleteThisReply.IsEnabled = (m_HashCode != -1);
            }
        }

        /// <summary>
        /// Changes the tracking mode of the control.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_TrackChanges">TXITEM_TrackChanges</see>.</param>
        /// <param name="e">Represents the event arguments.</param>
        private void OnEnableTrackChangesHandler(object sender, RoutedEventArgs e) {
            RibbonToggleButton button = sender as RibbonToggleButton;
            if (m_ObteZo != null) {
                    // A null IsChecked is skipped, which leaves tracking as it was.
                    if (button.IsChecked != null)
                        m_ObteZo.IsTrackChangesEnabled = (bool)button.IsChecked;
            }
        }

        /// <summary>
        /// Accepts current tracked change and move to next.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_AcceptTrackedChange_AcceptAndMoveToNext">TXITEM_AcceptTrackedChange_AcceptAndMoveToNext</see>.</param>
        /// <param name="e">Represents the event arguments.</param>
        private void OnAcceptTrackedChangeAndMoveToNextHandler(object sender, RoutedEventArgs e) {
            // Only direct clicks on this item are handled. Remove with true is the accept form,
            // and the reject handlers pass false.
            if (m_ObteZo != null && (e.OriginalSource == sender)) {
                TrackedChangeCollection collection = m_ObteZo.TrackedChanges;
                TrackedChange currentTrackedChange = collection.GetItem();
                if (currentTrackedChange != null) {
                    collection.Remove(currentTrackedChange, true);
                }

                // GetItem() is asked again after the removal, and only a null result falls back to
                // GetItem(true). If that is null too, nothing is selected.
                currentTrackedChange = collection.GetItem();
                if (currentTrackedChange == null)
                    currentTrackedChange = collection.GetItem(true);

                if (currentTrackedChange != null)
                    currentTrackedChange.Select();
            }
        }

        /// <summary>
        /// Accepts current tracked change.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_AcceptTrackedChange_AcceptThisChange">TXITEM_AcceptTrackedChange_AcceptThisChange</see>.</param>
        /// <param name="e">Represents the event arguments.</param>
        private void OnAcceptTrackedChangeThisChangeHandler(object sender, RoutedEventArgs e) {
            // Unlike the move-to-next variant, this handler has no e.OriginalSource check and
            // selects nothing afterwards.
            if (m_ObteZo != null) {
                TrackedChangeCollection collection = m_ObteZo.TrackedChanges;
                TrackedChange currentTrackedChange = collection.GetItem();
                if (currentTrackedChange != null) {
                    collection.Remove(currentTrackedChange, true);
                }
            }
        }

        /// <summary>
        /// Accepts all tracked changes.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_AcceptTrackedChange_AcceptAllChanges">TXITEM_AcceptTrackedChange_AcceptAllChanges</see>.</param>
        /// <param name="e">Represents the event arguments.</param>
        private void OnAcceptTrackedChangeAllChangesHandler(object sender, RoutedEventArgs e) {
            if (m_ObteZo != null) {
                TrackedChangeCollection collection = m_ObteZo.TrackedChanges;
                TrackedChangeCollection.TrackedChangeEnumerator enumerator = collection.GetEnumerator();
                while (enumerator.MoveNext()) {
                    // Reset after every removal starts again from the first remaining change; the
                    // loop ends once MoveNext finds nothing left.
                    collection.Remove((enumerator.Current as TrackedChange), true);
                    enumerator.Reset();
                }
            }
        }

        /// <summary>
        /// Accepts all tracked changes and stops tracking
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_AcceptTrackedChange_AcceptAllChangesAndStopTracking">TXITEM_AcceptTrackedChange_AcceptAllChangesAndStopTracking</see>.</param>
        /// <param name="e">Represents the event arguments.</param>
        private void OnAcceptTrackedChangeAllChangesAndStopTrackingHandler(object sender, RoutedEventArgs e) {
            if (m_ObteZo != null) {
                TrackedChangeCollection collection = m_ObteZo.TrackedChanges;
                TrackedChangeCollection.TrackedChangeEnumerator enumerator = collection.GetEnumerator();
                while (enumerator.MoveNext()) {
                    collection.Remove((enumerator.Current as TrackedChange), true);
                    enumerator.Reset();
                }
                // Sets the toggle as well as the property, so the ribbon shows tracking as off
                // whether or not a PropertyChanged for it follows.
                TXITEM_TrackChanges.IsChecked = false;
                m_ObteZo.IsTrackChangesEnabled = false;
            }
        }

        /// <summary>
        /// Rejects current tracked change and move to next.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_RejectTrackedChange_RejectAndMoveToNext">TXITEM_RejectTrackedChange_RejectAndMoveToNext</see>.</param>
        /// <param name="e">Represents the event arguments.</param>
        private void OnRejectTrackedChangeAndMoveToNextHandler(object sender, RoutedEventArgs e) {
            if (m_ObteZo != null && (e.OriginalSource == sender)) {
                TrackedChangeCollection collection = m_ObteZo.TrackedChanges;
                TrackedChange currentTrackedChange = collection.GetItem();
                if (currentTrackedChange != null) {
                    // Rejects with false; the selection that follows uses the same steps as
                    // accept-and-move-to-next.
                    collection.Remove(currentTrackedChange, false);
                }

                currentTrackedChange = collection.GetItem();
                if (currentTrackedChange == null)
                    currentTrackedChange = collection.GetItem(true);

                if (currentTrackedChange != null)
                    currentTrackedChange.Select();
            }
        }

        /// <summary>
        /// Rejects current tracked change.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_RejectTrackedChange_RejectThisChange">TXITEM_RejectTrackedChange_RejectThisChange</see>.</param>
        /// <param name="e">Represents the event arguments.</param>
        private void OnRejectTrackedChangeThisChangeHandler(object sender, RoutedEventArgs e) {
            if (m_ObteZo != null) {
                TrackedChangeCollection collection = m_ObteZo.TrackedChanges;
                TrackedChange currentTrackedChange = collection.GetItem();
                if (currentTrackedChange != null) {
                    collection.Remove(currentTrackedChange, false);
                }
            }
        }

        /// <summary>
        /// Rejects all tracked changed.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_RejectTrackedChange_RejectAllChanges">TXITEM_RejectTrackedChange_RejectAllChanges</see>.</param>
        /// <param name="e">Represents the event arguments.</param>
        private void OnRejectTrackedChangeAllChangesHandler(object sender, RoutedEventArgs e) {
            if (m_ObteZo != null) {
                TrackedChangeCollection collection = m_ObteZo.TrackedChanges;
                TrackedChangeCollection.TrackedChangeEnumerator enumerator = collection.GetEnumerator();
                while (enumerator.MoveNext()) {
                    // Same restart loop as accept-all, rejecting each change instead.
                    collection.Remove((enumerator.Current as TrackedChange), false);
                    enumerator.Reset();
                }
            }
        }

        /// <summary>
        /// Rejects all tracked changes and stops tracking.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_RejectTrackedChange_RejectAllChangesAndStopTracking">TXITEM_RejectTrackedChange_RejectAllChangesAndStopTracking</see>.</param>
        /// <param name="e">Represents the event arguments.</param>
        private void OnRejectTrackedChangeAllChangesAndStopTrackingHandler(object sender, RoutedEventArgs e) {
            if (m_ObteZo != null) {
                TrackedChangeCollection collection = m_ObteZo.TrackedChanges;
                TrackedChangeCollection.TrackedChangeEnumerator enumerator = collection.GetEnumerator();
                while (enumerator.MoveNext()) {
                    collection.Remove((enumerator.Current as TrackedChange), false);
                    enumerator.Reset();
                }
                TXITEM_TrackChanges.IsChecked = false;
                m_ObteZo.IsTrackChangesEnabled = false;
            }
        }

        /// <summary>
        /// Shows the dialog that lists all tracked changes.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_TrackedChanges">TXITEM_TrackedChanges</see>.</param>
        /// <param name="e">Represents the event arguments.</param>
        private void OnTrackedChangesDialogClicked(object sender, RoutedEventArgs e) {
            if (m_ObteZo != null) {
                // At most one tracked-changes dialog is kept in m_TrackedChangesDialog; a further
                // request focuses it instead of opening another.
                if (m_TrackedChangesDialog == null) {
                    m_TrackedChangesDialog = new TrackedChangesDialog(m_ObteZo);
                    m_TrackedChangesDialog.Owner = Window.GetWindow(m_ObteZo);
                    m_TrackedChangesDialog.Closed += new System.EventHandler(OnTrackedChangesDialogClosedHandler);
                    TXITEM_TrackedChanges.IsEnabled = false;
                    // Non-modal, owned by the ObteZo's window; TXITEM_TrackedChanges stays
                    // disabled until the Closed handler runs.
                    m_TrackedChangesDialog.Show();
                } else
                    m_TrackedChangesDialog.Focus();
            }
        }

        private void OnTrackedChangesDialogClosedHandler(object sender, System.EventArgs e) {
            // Bounds are saved before the reference is cleared. These same fields are handed on
            // when a tracked-changes sidebar opens its dialog.
            m_TrackedChanges_LastPoint = new Point(m_TrackedChangesDialog.Left, m_TrackedChangesDialog.Top);
            m_TrackedChanges_LastSizePoint = new Size(m_TrackedChangesDialog.Width, m_TrackedChangesDialog.Height);
            m_TrackedChangesDialog = null;
            TXITEM_TrackedChanges.IsEnabled = true;
        }

        /// <summary>
        /// Shows or hides the tracked changes sidebars.
        /// </summary>
        /// <param name="sender">Represents the tracked changes sidebars split button.</param>
        /// <param name="e">Represents the event arguments.</param>
        [Obfuscation(Exclude = true)]
        private void TXITEM_TrackedChanges_Sidebars_Handler(object sender, RoutedEventArgs e) {
            // Tracked-changes counterpart of TXITEM_Comments_Sidebars_Handler, with the same
            // choice of sidebar, the same hide-before-switch rule for unpinned sidebars, and the
            // same rule of hiding only sidebars of its own layout when unchecked.
            if ((m_ObteZo != null) && (m_RibbonIsChecked) && (e.OriginalSource == sender)) {
                RibbonSplitButton button = sender as RibbonSplitButton;
                if (button.IsChecked) {
                    bool isPinnedVertical = (m_TrackedChanges_FlatItems[TrackedChangesItems.TXITEM_TrackedChanges_Sidebars_Vertical.ToString()] as RibbonMenuItem).IsChecked;
                    bool isPinnedHorizontal = (m_TrackedChanges_FlatItems[TrackedChangesItems.TXITEM_TrackedChanges_Sidebars_Horizontal.ToString()] as RibbonMenuItem).IsChecked;
                    bool hasVertical = m_trackedChangesTXSidebar != null && isPinnedVertical;
                    bool hasHorizontal = m_trackedChangesHorizontalTXSidebar != null && isPinnedHorizontal;
                    if ((m_trackedChangesTXSidebar != null) && (hasVertical || (!m_trackedChangesTXSidebar.IsShown && !hasHorizontal))) {
                        if (m_trackedChangesTXSidebar.ContentLayout != Sidebar.SidebarContentLayout.TrackedChanges) {
                            if (m_trackedChangesTXSidebar.IsShown && !m_trackedChangesTXSidebar.IsPinned) {
                                m_trackedChangesTXSidebar.IsShown = false;
                            }
                            m_trackedChangesTXSidebar.ContentLayout = Sidebar.SidebarContentLayout.TrackedChanges;
                        }
                        m_trackedChangesTXSidebar.IsPinned = isPinnedVertical;
                        m_trackedChangesTXSidebar.IsShown = true;
                    } else if (m_trackedChangesHorizontalTXSidebar != null) {
                        if (m_trackedChangesHorizontalTXSidebar.ContentLayout != Sidebar.SidebarContentLayout.TrackedChanges) {
                            if (m_trackedChangesHorizontalTXSidebar.IsShown && !m_trackedChangesHorizontalTXSidebar.IsPinned) {
                                m_trackedChangesHorizontalTXSidebar.IsShown = false;
                            }
                            m_trackedChangesHorizontalTXSidebar.ContentLayout = Sidebar.SidebarContentLayout.TrackedChanges;
                        }
                        m_trackedChangesHorizontalTXSidebar.IsPinned = isPinnedHorizontal;
                        m_trackedChangesHorizontalTXSidebar.IsShown = true;
                    } else {
                        button.IsChecked = false;
                    }
                } else {
                    if ((m_trackedChangesTXSidebar != null) && (m_trackedChangesTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.TrackedChanges)) {
                        m_trackedChangesTXSidebar.IsShown = false;
                    }
                    if ((m_trackedChangesHorizontalTXSidebar != null) && (m_trackedChangesHorizontalTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.TrackedChanges)) {
                        m_trackedChangesHorizontalTXSidebar.IsShown = false;
                    }
                }
            }
        }

        /// <summary>
        /// Tracked-changes counterpart of OnCommentsSidebarsSidebarItemCheckedHandler, with the
        /// same flag handling around each programmatic write.
        /// </summary>
        void OnTrackedChangesSidebarsSidebarItemCheckedHandler(object sender, RoutedEventArgs e) {
            if ((m_ObteZo != null) && (m_RibbonIsChecked)) {
                RibbonMenuItem menuItem = sender as RibbonMenuItem;
                if (menuItem != null) {
                    switch (menuItem.Name) {
                        case "TXITEM_TrackedChanges_Sidebars_Vertical":
                            if (menuItem.IsChecked) {
                                m_RibbonIsChecked = false;
                                (m_TrackedChanges_FlatItems[TrackedChangesItems.TXITEM_TrackedChanges_Sidebars_Horizontal.ToString()] as RibbonMenuItem).IsChecked = false;
                                m_RibbonIsChecked = true;
                                if (m_trackedChangesHorizontalTXSidebar != null) {
                                    if ((m_trackedChangesHorizontalTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.TrackedChanges)) {
                                        m_IgnoreSidebarEvent = false;
                                        m_trackedChangesHorizontalTXSidebar.IsShown = false;
                                        m_IgnoreSidebarEvent = true;
                                    }
                                }
                                if (m_trackedChangesTXSidebar.ContentLayout != Sidebar.SidebarContentLayout.TrackedChanges) {
                                    m_trackedChangesTXSidebar.ContentLayout = Sidebar.SidebarContentLayout.TrackedChanges;
                                }
                                m_IgnoreSidebarEvent = false;
                                m_trackedChangesTXSidebar.IsPinned = true;
                                m_IgnoreSidebarEvent = true;
                                m_trackedChangesTXSidebar.IsShown = true;
                                (m_TrackedChanges_FlatItems[TrackedChangesItems.TXITEM_TrackedChanges_Sidebars.ToString()] as RibbonSplitButton).IsChecked = true;
                            } else {
                                m_trackedChangesTXSidebar.IsShown = false;
                            }
                            break;
                        case "TXITEM_TrackedChanges_Sidebars_Horizontal":
                            if (menuItem.IsChecked) {
                                m_RibbonIsChecked = false;
                                (m_TrackedChanges_FlatItems[TrackedChangesItems.TXITEM_TrackedChanges_Sidebars_Vertical.ToString()] as RibbonMenuItem).IsChecked = false;
                                m_RibbonIsChecked = true;
                                if (m_trackedChangesTXSidebar != null) {
                                    if ((m_trackedChangesTXSidebar.ContentLayout == Sidebar.SidebarContentLayout.TrackedChanges)) {
                                        m_IgnoreSidebarEvent = false;
                                        m_trackedChangesTXSidebar.IsShown = false;
                                        m_IgnoreSidebarEvent = true;
                                    }
                                }
                                if (m_trackedChangesHorizontalTXSidebar.ContentLayout != Sidebar.SidebarContentLayout.TrackedChanges) {
                                    m_trackedChangesHorizontalTXSidebar.ContentLayout = Sidebar.SidebarContentLayout.TrackedChanges;
                                }
                                m_IgnoreSidebarEvent = false;
                                m_trackedChangesHorizontalTXSidebar.IsPinned = true;
                                m_IgnoreSidebarEvent = true;
                                m_trackedChangesHorizontalTXSidebar.IsShown = true;
                                (m_TrackedChanges_FlatItems[TrackedChangesItems.TXITEM_TrackedChanges_Sidebars.ToString()] as RibbonSplitButton).IsChecked = true;
                            } else {
                                m_trackedChangesHorizontalTXSidebar.IsShown = false;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Before a sidebar opens its dialog, the stored bounds for its current layout go to
        /// RibbonTabHelper.UpdateSidebarDialogBounds. They are null until bounds for that layout
        /// have been stored, and layouts other than these two are ignored.
        /// </summary>
        void OnProofingTabDialogOpeningHandler(object sender, EventArgs e) {
            Sidebar sidebar = sender as Sidebar;
            switch (sidebar.ContentLayout) {
                case Sidebar.SidebarContentLayout.TrackedChanges:
                    RibbonTabHelper.UpdateSidebarDialogBounds(sidebar, m_TrackedChanges_LastPoint, m_TrackedChanges_LastSizePoint, true);
                    break;
                case Sidebar.SidebarContentLayout.Comments:
                    RibbonTabHelper.UpdateSidebarDialogBounds(sidebar, m_Comments_LastPoint, m_Comments_LastSizePoint, true);
                    break;
            }
        }

        void OnProofingTabDialogClosedHandler(object sender, EventArgs e) {
            Sidebar sidebar = sender as Sidebar;
            switch (sidebar.ContentLayout) {
                case Sidebar.SidebarContentLayout.TrackedChanges:
                    // Closing stores the dialog bounds under the layout the sidebar holds at that
                    // moment.
                    m_TrackedChanges_LastPoint = sidebar.DialogLocation;
                    m_TrackedChanges_LastSizePoint = sidebar.DialogSize;
                    break;
                case Sidebar.SidebarContentLayout.Comments:
                    m_Comments_LastPoint = sidebar.DialogLocation;
                    m_Comments_LastSizePoint = sidebar.DialogSize;
                    break;
            }
        }

        /// <summary>
        /// Selects the previous tracked change in the text.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_PreviousTrackedChange">TXITEM_PreviousTrackedChange</see>.</param>
        /// <param name="e">Represents the event arguments.</param>
        private void OnPreviousTrackedChangeHandler(object sender, RoutedEventArgs e) {
            if (m_ObteZo != null) {
                // GetItem(false) and GetItem(true) choose the direction as in the comment
                // navigation, and a null result selects nothing.
                TrackedChange currentTrackedChange = m_ObteZo.TrackedChanges.GetItem(false);
                if (currentTrackedChange != null) {
                    currentTrackedChange.Select();
                }
            }
        }

        /// <summary>
        /// Selects the next tracked change in the text.
        /// </summary>
        /// <param name="sender">Represents <see cref="NorvoZo.WPF.RibbonProofingTab.TXITEM_NextTrackedChange">TXITEM_NextTrackedChange</see>.</param>
        /// <param name="e">Represents the event arguments.</param>
        private void OnNextTrackedChangeHandler(object sender, RoutedEventArgs e) {
            if (m_ObteZo != null) {
                TrackedChange currentTrackedChange = m_ObteZo.TrackedChanges.GetItem(true);
                if (currentTrackedChange != null) {
                    currentTrackedChange.Select();
                }
            }
        }

        /// <summary>
        /// Toggles the display of the tracked changes of the reviewer whose menu item was clicked.
        /// </summary>
        /// <param name="sender">Represents the reviewer's menu item.</param>
        /// <param name="e">Represents the event arguments.</param>
        void OnTrackedChangesReviewerHandler(object sender, EventArgs e) {
            RibbonMenuItem menuItem = sender as RibbonMenuItem;
            if (menuItem != null) {
                // Same reviewer logic as OnCommentReviewer, applied to tracked changes and the
                // Show Markup list.
                string username = menuItem.Tag.ToString();
                bool active = menuItem.IsChecked;
                if (m_ObteZo != null) {
                    TrackedChangeCollection collection = m_ObteZo.TrackedChanges;
                    for (int count = collection.Count, n = 1; n <= count; n++) {
                        TrackedChange c = collection[n];
                        if (c.UserName == username) {
                            c.Active = active;
                        }
                    }
                }
                // After the toggle, TXITEM_ShowMarkup_AllReviewers is recomputed from all reviewer
                // items.
                OnSortTrackedChangesSubitemsHandler(TXITEM_ShowMarkup.Items);
            }
        }

        private void OnTXITEM_ShowMarkup_AllReviewersHandler(object sender, RoutedEventArgs e)
        {
            if (m_ObteZo != null) {
                TrackedChangeCollection collection = m_ObteZo.TrackedChanges;
                for (int count = collection.Count, n = 1; n <= count; n++) {
                    // Every tracked change and every reviewer item takes the all-reviewers item's
                    // check state.
                    collection[n].Active = TXITEM_ShowMarkup_AllReviewers.IsChecked;
                }
            }
            foreach (object currentItem in TXITEM_ShowMarkup.Items) {
                RibbonMenuItem item = currentItem as RibbonMenuItem;
                if (item != null && item.Name.StartsWith("Reviewer_")) {
                    item.IsChecked = TXITEM_ShowMarkup_AllReviewers.IsChecked;
                }
            }
        }

        private void OnLanguageButtonClickHandler(object sender, RoutedEventArgs e)
        {
            if (m_ObteZo != null) {
                Control currentElement = e.OriginalSource as Control;
                if (currentElement != null) {
                    switch (currentElement.Name) {
                        case "TXITEM_DetectLanguages":
                            if (m_ObteZo.SpellChecker != null) {
                                // Writing false before true makes language detection change state
                                // even when it was already on; without a spell checker nothing is
                                // written.
                                m_ObteZo.IsLanguageDetectionEnabled = false;
                                m_ObteZo.IsLanguageDetectionEnabled = true;
                            }
                            break;
                        case "TXITEM_SetLanguage":
                            m_ObteZo.LanguageDialog();
                            break;
                    }
                }
            }
        }

        void OnControlSelectionChangedHandler(object sender, EventArgs e) {
            // Comment buttons are refreshed only when this tab becomes the selected one and a
            // ObteZo is connected.
            if ((Ribbon.SelectedItem == this) && (m_ObteZo != null)) {
                OnCommentedTextHandler();
            }
        }

        private void obteZo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps the three toggles in step with the ObteZo; other property names are ignored.
            switch (e.PropertyName)
            {
                case "IsSpellCheckingEnabled":
                    TXITEM_EnableSpellChecking.IsChecked = m_ObteZo.IsSpellCheckingEnabled;
                    break;
                case "IsHyphenationEnabled":
                    TXITEM_EnableHyphenations.IsChecked = m_ObteZo.IsHyphenationEnabled;
                    break;
                case "IsTrackChangesEnabled":
                    TXITEM_TrackChanges.IsChecked = m_ObteZo.IsTrackChangesEnabled;
                    break;
                default:
                    break;
            }
        }

        void OnContentReset(object sender, EventArgs e)
        {
            // Only the enable state is refreshed here. commentsVisible starts null, so it is
            // worked out from the current commented text when comments exist.
            bool? commentsVisible = null;
            OnSetCommentsButtonsEnableState(ref commentsVisible);
        }

        void OnCommentCreatedHandler(object sender, CommentEventArgs e)
        {
            // A new comment adds a menu item for its author if none exists yet, and previous and
            // next are enabled.
            OnAddCommentsReviewerHandler(TXITEM_ShowComments.Items, e.CommentedText.UserName);
            OnCommentsToolbarValueChangedHandler();
        }

        void OnCommentDeletedHandler(object sender, CommentEventArgs e)
        {
            // The author's menu item is removed only when none of that author's comments remain.
            OnSortCommentsSubitemsHandler(TXITEM_ShowComments.Items, e.CommentedText.UserName);
            OnCommentsToolbarValueChangedHandler();
            bool? commentsVisible = null;
            OnSetCommentsButtonsEnableState(ref commentsVisible);
            OnSetCommentsButtonsState(ref commentsVisible);
        }

        private void OnCommentStateChanged(object sender, CommentEventArgs e)
        {
            OnSortCommentsSubitemsHandler(TXITEM_ShowComments.Items, e.CommentedText.UserName);
            OnCommentsToolbarValueChangedHandler();
        }

        private void OnCommentedTextEntered(object sender, CommentEventArgs e)
        {
            bool? commentsVisible = null;
            // The entered commented text is passed in, so its Active flag decides the buttons
            // instead of a GetItem lookup, and the button-state step reuses the result.
            OnSetCommentsButtonsEnableState(ref commentsVisible, e.CommentedText);
            OnSetCommentsButtonsState(ref commentsVisible);
        }

        private void OnCommentedTextLeft(object sender, CommentEventArgs e)
        {
            bool? commentsVisible = null;
            OnSetCommentsButtonsEnableState(ref commentsVisible);
            OnSetCommentsButtonsState(ref commentsVisible);
        }

        private void OnSetCommentsButtonsEnableState(ref bool? commentsVisible, CommentedText commentedText = null)
        {
            CommentCollection collection = m_ObteZo.Comments;
            bool hasComments;
            // Chained assignment: the delete split button, hasComments and the delete-all item all
            // take Count > 0.
            TXITEM_DeleteComment.IsEnabled = hasComments = TXITEM_DeleteComment_DeleteAllComments.IsEnabled = collection.Count > 0;
            if (hasComments) {
                // commentsVisible is computed once and kept through the ref for
                // OnSetCommentsButtonsState. With no comments it stays null, and that method works
                // it out itself.
                if (!commentsVisible.HasValue) {
                    if (commentedText == null) {
                        commentedText = collection.GetItem();
                    }
                    commentsVisible = commentedText != null && commentedText.Active;
                }
                // The delete-this item and the button part of the delete split button both follow
                // whether the current commented text is active.
                TXITEM_DeleteComment_DeleteThisComment.IsEnabled = commentsVisible.Value;
                TXITEM_DeleteComment.IsButtonEnabled = commentsVisible.Value;
            } else {
                TXITEM_DeleteComment_DeleteThisComment.IsEnabled = false;
            }
        }

        private void OnCommentsToolbarValueChangedHandler()
        {
            // Previous and next are enabled together whenever any comment exists, whatever the
            // current position.
            TXITEM_PreviousComment.IsEnabled = TXITEM_NextComment.IsEnabled = m_ObteZo.Comments.Count > 0;
        }

        private void OnSetCommentsButtonsState(ref bool? commentsVisible, CommentedText commentedText = null)
        {
            // When the caller left commentsVisible null, it is found through GetItem. Editing is
            // enabled only for an existing, active commented text.
            if (!commentsVisible.HasValue) {
                if (commentedText == null) {
                    commentedText = m_ObteZo.Comments.GetItem();
                }
                commentsVisible = commentedText != null && commentedText.Active;
            }
            TXITEM_EditComment.IsEnabled = commentsVisible.Value;
        }

        private void OnTrackedChangeCreatedHandler(object sender, TrackedChangeEventArgs e)
        {
            // Adds a Show Markup item for the author when the list has none for that user.
            OnAddTrackedChangesReviewerHandler(TXITEM_ShowMarkup.Items, e.TrackedChange.UserName);
        }

        private void OnTrackedChangeDeletedHandler(object sender, TrackedChangeEventArgs e)
        {
            // Removes the author's item once no tracked change by that author remains.
            OnSortTrackedChangesSubitemsHandler(TXITEM_ShowMarkup.Items, e.TrackedChange.UserName);
        }

        void OnFootnoteSectionActivatedHandler(object sender, EventArgs e)
        {
            // Entering a footnote section passes true and leaving one passes false to the shared
            // method below.
            OnFootnoteSectionDeactivatedHandler(true);
        }

        void OnFootnoteSectionDeactivatedHandler(object sender, EventArgs e)
        {
            OnFootnoteSectionDeactivatedHandler(false);
        }

        private void OnFootnoteSectionDeactivatedHandler(bool ignoreSpellChecking)
        {
            // Spelling is enabled only outside footnotes, with spell checking on and the ObteZo
            // editable.
            TXITEM_Spelling.IsEnabled = !ignoreSpellChecking && m_ObteZo.IsSpellCheckingEnabled && m_ObteZo.CanEdit;
        }

        void OnSortCommentsSubitemsHandler(ItemCollection itemCollection, string username)
        {
            var collection = m_ObteZo.Comments;
            int n, count;
            // Any remaining comment by this user keeps the menu item and ends the method early, so
            // the separator and the all-reviewers state stay as they were.
            for (count = collection.Count, n = 1; n <= count; n++) {
                if (collection[n].UserName == username) {
                    return;
                }
            }
            foreach (Control currentItem in itemCollection) {
                RibbonMenuItem item = currentItem as RibbonMenuItem;
                // Reviewer items are matched by Tag, since they all share one Name. The loop stops
                // right after Remove, so it never steps on through the changed collection.
                if (item != null && item.Name.StartsWith("Reviewer_") && item.Tag.ToString() == username) {
                    itemCollection.Remove(item);
                    break;
                }
            }
            bool hasReviewer = false;
            foreach (Control currentControlItem in itemCollection) {
                RibbonMenuItem item = currentControlItem as RibbonMenuItem;
                if (item != null && item.Name.StartsWith("Reviewer_")) {
                    hasReviewer = true;
                    break;
                }
            }
            // The separator shows only while at least one reviewer item remains.
            TXITEM_ShowCommentsSeparator1.Visibility = (hasReviewer) ? Visibility.Visible : Visibility.Collapsed;
            if (hasReviewer) {
                OnSortCommentsSubitemsHandler(itemCollection, TXITEM_ShowComments_AllReviewers);
            }
        }

        private void OnSortCommentsSubitemsHandler(ItemCollection itemCollection, RibbonMenuItem item)
        {
            // The all-reviewers item is checked only when no reviewer item is unchecked; with no
            // reviewer items at all it ends up checked.
            foreach (Control currentControlItem in itemCollection) {
                RibbonMenuItem currentMenuItem = currentControlItem as RibbonMenuItem;
                if (currentMenuItem != null && currentMenuItem.Name.StartsWith("Reviewer_") &&
                    !currentMenuItem.IsChecked) {
                        item.IsChecked = false;
                        return;
                }
            }
            item.IsChecked = true;
        }

        void OnAddCommentsReviewerHandler(ItemCollection itemCollection, string username)
        {
            // A user already listed, matched by Tag, gets no second item.
            foreach (Control currentItem in itemCollection) {
                RibbonMenuItem item = currentItem as RibbonMenuItem;
                if (item != null && item.Name.StartsWith("Reviewer_") && item.Tag.ToString() == username) {
                    return;
                }
            }
            // An empty user name shows the unknown-user resource text, while Tag keeps the empty
            // string for later matching.
            string header = (username == string.Empty) ? m_ResourceManager.GetString("ID_COMMENTS_UNKNOWNUSER") : username;
            RibbonMenuItem reviewerItem = new RibbonMenuItem() {
                Name = "Reviewer_",
                Tag = username,
                IsCheckable = true,
                IsChecked = true,
                Header = header
            };
            // Clicks go to OnReviewerHandler, which reads Tag and IsChecked. The separator is
            // shown because at least one reviewer item now exists.
            reviewerItem.Click += new RoutedEventHandler(OnReviewerHandler);
            itemCollection.Add(reviewerItem);
            TXITEM_ShowCommentsSeparator1.Visibility = Visibility.Visible;
        }

        void OnSortTrackedChangesSubitemsHandler(ItemCollection itemCollection, string username)
        {
            // Tracked-changes counterpart of the comments version; it ends early while the user
            // still owns a tracked change.
            var collection = m_ObteZo.TrackedChanges;
            int n, count;
            for (count = collection.Count, n = 1; n <= count; n++) {
                if (collection[n].UserName == username) {
                    return;
                }
            }

            foreach (Control currentItem in itemCollection) {
                RibbonMenuItem item = currentItem as RibbonMenuItem;
                if (item != null && item.Name.StartsWith("Reviewer_") && item.Tag.ToString() == username) {
                    itemCollection.Remove(item);
                    break;
                }
            }

            bool hasReviewer = false;
            foreach (Control currentControlItem in itemCollection) {
                RibbonMenuItem item = currentControlItem as RibbonMenuItem;
                if (item != null && item.Name.StartsWith("Reviewer_")) {
                    hasReviewer = true;
                    break;
                }
            }
            Visibility visibility = (hasReviewer) ? Visibility.Visible : Visibility.Collapsed;
            TXITEM_ShowMarkupSeperator1.Visibility = visibility;
            if (visibility == Visibility.Visible) {
                // TXITEM_ShowMarkup_AllReviewers is recomputed only when reviewer items remain.
                OnSortTrackedChangesSubitemsHandler(itemCollection);
            }
        }

        void OnAddTrackedChangesReviewerHandler(ItemCollection itemCollection, string username)
        {
            foreach (Control currentItem in itemCollection) {
                RibbonMenuItem item = currentItem as RibbonMenuItem;
                if (item != null && item.Name.StartsWith("Reviewer_") && item.Tag.ToString() == username) {
                    return;
                }
            }
            // Unknown users get their own tracked-changes resource text; matching again goes by
            // Tag, which keeps the raw name.
            string header = (username == string.Empty) ? m_ResourceManager.GetString("ID_TRACKEDCHANGES_UNKNOWNUSER") : username;
            RibbonMenuItem reviewerItem = new RibbonMenuItem() {
                Name = "Reviewer_",
                Tag = username,
                IsCheckable = true,
                IsChecked = true,
                Header = header
            };
            reviewerItem.Click += new RoutedEventHandler(OnTrackedChangesReviewerHandler);
            itemCollection.Add(reviewerItem);
            TXITEM_ShowMarkupSeperator1.Visibility = Visibility.Visible;
        }

        private void OnSortTrackedChangesSubitemsHandler(ItemCollection itemCollection)
        {
            // TXITEM_ShowMarkup_AllReviewers ends up checked unless some reviewer item is
            // unchecked.
            foreach (Control currentItem in itemCollection) {
                RibbonMenuItem item = currentItem as RibbonMenuItem;
                if (item != null && item.Name.StartsWith("Reviewer_") && !item.IsChecked) {
                    TXITEM_ShowMarkup_AllReviewers.IsChecked = false;
                    return;
                }
            }
            TXITEM_ShowMarkup_AllReviewers.IsChecked = true;
        }

        /// <summary>
        /// Loads DPI-dependent images. The three code-built items of each slot get 16x16 images by
        /// their map key, and then the NoSmallImageItems entries and the listed XAML elements are
        /// passed to ResourceProvider with the same DPI. The Loaded handler calls it with the X
        /// value, for example 144 at 150 percent scaling.
        /// </summary>
        void OnControlSizeChanged(double dpi)
        {
            string imageKey;
            // The enum name serves both as the map key and as the image key.
            imageKey = CommentsItems.TXITEM_Comments_Sidebars.ToString();
            (m_Comments_FlatItems[imageKey] as RibbonSplitButton).SmallImageSource = ResourceProvider.GetImageKind(imageKey, ImageProvider.ImageKind.Image16x16, dpi);
            imageKey = CommentsItems.TXITEM_Comments_Sidebars_Vertical.ToString();
            (m_Comments_FlatItems[imageKey] as RibbonMenuItem).ImageSource = ResourceProvider.GetImageKind(imageKey, ImageProvider.ImageKind.Image16x16, dpi);
            imageKey = CommentsItems.TXITEM_Comments_Sidebars_Horizontal.ToString();
            (m_Comments_FlatItems[imageKey] as RibbonMenuItem).ImageSource = ResourceProvider.GetImageKind(imageKey, ImageProvider.ImageKind.Image16x16, dpi);

            imageKey = TrackedChangesItems.TXITEM_TrackedChanges_Sidebars.ToString();
            (m_TrackedChanges_FlatItems[imageKey] as RibbonSplitButton).SmallImageSource = ResourceProvider.GetImageKind(imageKey, ImageProvider.ImageKind.Image16x16, dpi);
            imageKey = TrackedChangesItems.TXITEM_TrackedChanges_Sidebars_Vertical.ToString();
            (m_TrackedChanges_FlatItems[imageKey] as RibbonMenuItem).ImageSource = ResourceProvider.GetImageKind(imageKey, ImageProvider.ImageKind.Image16x16, dpi);
            imageKey = TrackedChangesItems.TXITEM_TrackedChanges_Sidebars_Horizontal.ToString();
            (m_TrackedChanges_FlatItems[imageKey] as RibbonMenuItem).ImageSource = ResourceProvider.GetImageKind(imageKey, ImageProvider.ImageKind.Image16x16, dpi);

            // Passes the tab's own Items and the NoSmallImageItems values with the same DPI.
            ResourceProvider.SetItemSmallImageSource(Items, Enum.GetValues(typeof(NoSmallImageItems)), dpi);
            ResourceProvider.SetFrameworkElementImageSource(
                new FrameworkElement[] { 
                    TXITEM_EnableSpellChecking,
                    TXITEM_EnableHyphenations,
                    TXITEM_Thesaurus,
                    TXITEM_Spelling,
                    TXITEM_LoadDictionary,
                    TXITEM_LoadThesaurusFile,
                    TXITEM_SpellingOptions,
                    TXITEM_AddComment,
                    TXITEM_DeleteComment,
                    TXITEM_TrackChanges,
                    TXITEM_DetectLanguages,
                    TXITEM_SetLanguage
                },
                dpi
            );
        }

        #endregion Methods

        /// <summary>
        /// Names of the groups whose IsEnabled is bound to ObteZo.CanEdit. Each name must
        /// match an x:Name in the XAML, or FindName skips it.
        /// </summary>
        private enum CanEditItems {
            TXITEM_SpellingAndHyphenationGroup,
            TXITEM_ProofingSettingsGroup,
            TXITEM_LanguageGroup
        }

        /// <summary>
        /// Names of the comments elements kept in m_Comments_FlatItems. Each ToString is a map key,
        /// the dialog name aliases the XAML button, and the other names are the initial Names of
        /// the code-built controls.
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal enum CommentsItems {
            TXITEM_Comments_Dialog,
            TXITEM_Comments_Sidebars,
            TXITEM_Comments_Sidebars_Vertical,
            TXITEM_Comments_Sidebars_Horizontal
        }

        /// <summary>
        /// Same role for m_TrackedChanges_FlatItems and the tracked-changes elements.
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal enum TrackedChangesItems {
            TXITEM_TrackedChanges_Dialog,
            TXITEM_TrackedChanges_Sidebars,
            TXITEM_TrackedChanges_Sidebars_Vertical,
            TXITEM_TrackedChanges_Sidebars_Horizontal
        }
        /// <summary>
        /// Public names of the tab's items. TXITEM_Comments and TXITEM_TrackedChanges double as the
        /// slot keys in the two maps.
        /// </summary>
        public enum RibbonItem {
            TXITEM_SpellingAndHyphenationGroup,
            TXITEM_EnableSpellChecking,
            TXITEM_EnableHyphenations,
            TXITEM_Thesaurus,
            TXITEM_Spelling,
            TXITEM_ProofingSettingsGroup,
            TXITEM_LoadDictionary,
            TXITEM_LoadThesaurusFile,
            TXITEM_SpellingOptions,
            TXITEM_CommentsGroup,
            TXITEM_AddComment,
            TXITEM_DeleteComment,
            TXITEM_PreviousComment,
            TXITEM_NextComment,
            TXITEM_EditComment,
            TXITEM_CommentsViewMode,
            TXITEM_ShowComments,
            TXITEM_Comments,
            TXITEM_Comments_Sidebars,
            TXITEM_TrackChangesGroup,
            TXITEM_TrackChanges,
            TXITEM_AcceptTrackedChange,
            TXITEM_RejectTrackedChange,
            TXITEM_TrackedChanges,
            TXITEM_TrackedChanges_Sidebars,
            TXITEM_PreviousTrackedChange,
            TXITEM_NextTrackedChange,
            TXITEM_ShowMarkup,
            TXITEM_LanguageGroup,
            TXITEM_DetectLanguages,
            TXITEM_SetLanguage
        }
        /// <summary>
        /// Public names of the drop-down entries, including the code-built sidebar menu items.
        /// </summary>
        public enum RibbonDropDownItem {
            TXITEM_DeleteComment_DeleteThisComment,
            TXITEM_DeleteComment_DeleteThisReply,
            TXITEM_DeleteComment_DeleteAllComments,
            TXITEM_ShowComments_AllReviewers,
            TXITEM_Comments_Sidebars_Vertical,
            TXITEM_Comments_Sidebars_Horizontal,
            TXITEM_AcceptTrackedChange_AcceptAndMoveToNext,
            TXITEM_AcceptTrackedChange_AcceptThisChange,
            TXITEM_AcceptTrackedChange_AcceptAllChanges,
            TXITEM_AcceptTrackedChange_AcceptAllChangesAndStopTracking,
            TXITEM_RejectTrackedChange_RejectAndMoveToNext,
            TXITEM_RejectTrackedChange_RejectThisChange,
            TXITEM_RejectTrackedChange_RejectAllChanges,
            TXITEM_RejectTrackedChange_RejectAllChangesAndStopTracking,
            TXITEM_TrackedChanges_Sidebars_Vertical,
            TXITEM_TrackedChanges_Sidebars_Horizontal,
            TXITEM_ShowMarkup_AllReviewers
        }

        /// <summary>
        /// A combined list of item and drop-down names that also includes the separators and the
        /// dialog aliases.
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal enum InternalRibbonItem {
            TXITEM_SpellingAndHyphenationGroup,
            TXITEM_EnableSpellChecking,
            TXITEM_EnableHyphenations,
            TXITEM_Spelling,
            TXITEM_ProofingSettingsGroup,
            TXITEM_LoadDictionary,
            TXITEM_LoadThesaurusFile,
            TXITEM_SpellingOptions,
            TXITEM_CommentsGroup,
            TXITEM_AddComment,
            TXITEM_EditComment,
            TXITEM_DeleteComment,
            TXITEM_DeleteComment_DeleteThisComment,
            TXITEM_DeleteComment_DeleteThisReply,
            TXITEM_DeleteComment_DeleteAllComments,
            TXITEM_PreviousComment,
            TXITEM_NextComment,
            TXITEM_CommentsViewMode,
            TXITEM_ShowComments,
            TXITEM_ShowComments_AllReviewers,
            TXITEM_ShowCommentsSeparator1,
            TXITEM_Comments,
            TXITEM_Comments_Dialog,
            TXITEM_Comments_Sidebars,
            TXITEM_Comments_Sidebars_Vertical,
            TXITEM_Comments_Sidebars_Horizontal,
            TXITEM_TrackChangesGroup,
            TXITEM_TrackChanges,
            TXITEM_AcceptTrackedChange,
            TXITEM_AcceptTrackedChange_AcceptAndMoveToNext,
            TXITEM_AcceptTrackedChange_AcceptThisChange,
            TXITEM_AcceptTrackedChange_AcceptAllChanges,
            TXITEM_AcceptTrackedChange_AcceptAllChangesAndStopTracking,
            TXITEM_RejectTrackedChange,
            TXITEM_RejectTrackedChange_RejectAndMoveToNext,
            TXITEM_RejectTrackedChange_RejectThisChange,
            TXITEM_RejectTrackedChange_RejectAllChanges,
            TXITEM_RejectTrackedChange_RejectAllChangesAndStopTracking,
            TXITEM_TrackedChanges,
            TXITEM_TrackedChanges_Dialog,
            TXITEM_TrackedChanges_Sidebars,
            TXITEM_TrackedChanges_Sidebars_Vertical,
            TXITEM_TrackedChanges_Sidebars_Horizontal,
            TXITEM_PreviousTrackedChange,
            TXITEM_NextTrackedChange,
            TXITEM_ShowMarkup,
            TXITEM_ShowMarkup_AllReviewers,
            TXITEM_ShowMarkupSeperator1,
            TXITEM_LanguageGroup,
            TXITEM_DetectLanguages,
            TXITEM_SetLanguage
        }

        /// <summary>
        /// Entries passed to ResourceProvider.SetItemSmallImageSource in OnControlSizeChanged.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private enum NoSmallImageItems {
            TXITEM_ShowComments_AllReviewers,
            TXITEM_ShowMarkup_AllReviewers 
        }

        /// <summary>
        /// DPI stored as a point, 96 on both axes until the Loaded handler reads the device
        /// transform.
        /// </summary>
        private Point m_Dpi = new Point(96, 96);
        /// <summary>
        /// ResourceManager(Type) looks resources up under ObteZoCore's full type name in its
        /// assembly; a missing string comes back null.
        /// </summary>
        private ResourceManager m_ResourceManager = new ResourceManager(typeof(ObteZoCore));

        /// <summary>Identifies the <see cref="NorvoZo.WPF.RibbonProofingTab.CommentsHorizontalSidebarProperty" /> dependency property.</summary>
        public static readonly DependencyProperty CommentsHorizontalSidebarProperty = 
           DependencyProperty.Register("CommentsHorizontalSidebar", typeof(string),
           typeof(RibbonProofingTab), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender,
           (PropertyChangedCallback)((d, e) => { 
               // Changes made before loading, or in a designer, are only stored; the Loaded
               // handler picks them up.
               if ((d as RibbonProofingTab).IsActive) {
                    string value = e.NewValue as string;
                    // Captured before the field is cleared, so UpdateCommentsSidebars can still
                    // remove the handlers from the old sidebar.
                    Sidebar oldSidebar = (d as RibbonProofingTab).m_commentsHorizontalTXSidebar;
                    // The previous sidebar is cut from the ObteZo before the field points to
                    // the new one.
                    if ((d as RibbonProofingTab).m_commentsHorizontalTXSidebar != null) {
                        (d as RibbonProofingTab).m_commentsHorizontalTXSidebar.ObteZo = null;
                        (d as RibbonProofingTab).m_commentsHorizontalTXSidebar = null;
                    }
                    // An empty name leaves the field null, and the slot goes back to the dialog
                    // button if no other comments sidebar is set.
                    if (value.Length > 0) {
                        (d as RibbonProofingTab).m_commentsHorizontalTXSidebar = RibbonTabHelper.FindItemOutsideRibbon(d as RibbonProofingTab, value, typeof(Sidebar)) as Sidebar;
                        // The active ObteZo's name is given to the found sidebar only when both
                        // exist.
                        if ((d as RibbonProofingTab).ActiveObteZo != null && (d as RibbonProofingTab).m_commentsHorizontalTXSidebar != null) {
                            (d as RibbonProofingTab).m_commentsHorizontalTXSidebar.ObteZo = (d as RibbonProofingTab).ActiveObteZo.Name;
                        }
                    }
                    (d as RibbonProofingTab).UpdateCommentsSidebars(oldSidebar);}})));
        /// <summary>Identifies the <see cref="NorvoZo.WPF.RibbonProofingTab.CommentsSidebarProperty" /> dependency property.</summary>
        public static readonly DependencyProperty CommentsSidebarProperty = 
            DependencyProperty.Register("CommentsSidebar", typeof(string),
            typeof(RibbonProofingTab), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender,
            (PropertyChangedCallback)((d, e) => { 
                // Vertical comments counterpart, with the same steps applied to
                // m_commentsTXSidebar.
                if ((d as RibbonProofingTab).IsActive) {
                    string value = e.NewValue as string;
                    Sidebar oldSidebar = (d as RibbonProofingTab).m_commentsTXSidebar;
                    if ((d as RibbonProofingTab).m_commentsTXSidebar != null) {
                        (d as RibbonProofingTab).m_commentsTXSidebar.ObteZo = null;
                        (d as RibbonProofingTab).m_commentsTXSidebar = null;
                    }
                    if (value.Length > 0) {
                        (d as RibbonProofingTab).m_commentsTXSidebar = RibbonTabHelper.FindItemOutsideRibbon(d as RibbonProofingTab, value, typeof(Sidebar)) as Sidebar;
                        if ((d as RibbonProofingTab).ActiveObteZo != null && (d as RibbonProofingTab).m_commentsTXSidebar != null) {
                            (d as RibbonProofingTab).m_commentsTXSidebar.ObteZo = (d as RibbonProofingTab).ActiveObteZo.Name;
                        }
                    }
                    (d as RibbonProofingTab).UpdateCommentsSidebars(oldSidebar); }})));
        /// <summary>Identifies the <see cref="NorvoZo.WPF.RibbonProofingTab.TrackedChangesHorizontalSidebarProperty" /> dependency property.</summary>
        public static readonly DependencyProperty TrackedChangesHorizontalSidebarProperty = DependencyProperty.Register("TrackedChangesHorizontalSidebar", typeof(string),
            typeof(RibbonProofingTab), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender,
            (PropertyChangedCallback)((d, e) => { 
                // Same steps for the horizontal tracked-changes sidebar, ending in
                // UpdateTrackedChangesSidebars.
                if ((d as RibbonProofingTab).IsActive) {
                    string value = e.NewValue as string;
                    Sidebar oldSidebar = (d as RibbonProofingTab).m_trackedChangesHorizontalTXSidebar;
                    if ((d as RibbonProofingTab).m_trackedChangesHorizontalTXSidebar != null) {
                        (d as RibbonProofingTab).m_trackedChangesHorizontalTXSidebar.ObteZo = null;
                        (d as RibbonProofingTab).m_trackedChangesHorizontalTXSidebar = null;
                    }
                    if (value.Length > 0) {
                        (d as RibbonProofingTab).m_trackedChangesHorizontalTXSidebar = RibbonTabHelper.FindItemOutsideRibbon(d as RibbonProofingTab, value, typeof(Sidebar)) as Sidebar;
                        if ((d as RibbonProofingTab).ActiveObteZo != null && (d as RibbonProofingTab).m_trackedChangesHorizontalTXSidebar != null) {
                            (d as RibbonProofingTab).m_trackedChangesHorizontalTXSidebar.ObteZo = (d as RibbonProofingTab).ActiveObteZo.Name;
                        }
                    }
                    (d as RibbonProofingTab).UpdateTrackedChangesSidebars(oldSidebar); } })));
        /// <summary>Identifies the <see cref="NorvoZo.WPF.RibbonProofingTab.TrackedChangesSidebarProperty" /> dependency property.</summary>
        public static readonly DependencyProperty TrackedChangesSidebarProperty = DependencyProperty.Register("TrackedChangesSidebar", typeof(string),
            typeof(RibbonProofingTab), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender,
            (PropertyChangedCallback)((d, e) => {
                // Same steps for the vertical tracked-changes sidebar.
                if ((d as RibbonProofingTab).IsActive) {
                    string value = e.NewValue as string;
                    Sidebar oldSidebar = (d as RibbonProofingTab).m_trackedChangesTXSidebar;
                    if ((d as RibbonProofingTab).m_trackedChangesTXSidebar != null) {
                        (d as RibbonProofingTab).m_trackedChangesTXSidebar.ObteZo = null;
                        (d as RibbonProofingTab).m_trackedChangesTXSidebar = null;
                    }
                    if (value.Length > 0) {
                        (d as RibbonProofingTab).m_trackedChangesTXSidebar = RibbonTabHelper.FindItemOutsideRibbon(d as RibbonProofingTab, value, typeof(Sidebar)) as Sidebar;
                        if ((d as RibbonProofingTab).ActiveObteZo != null && (d as RibbonProofingTab).m_trackedChangesTXSidebar != null) {
                            (d as RibbonProofingTab).m_trackedChangesTXSidebar.ObteZo = (d as RibbonProofingTab).ActiveObteZo.Name;
                        }
                    }
                    (d as RibbonProofingTab).UpdateTrackedChangesSidebars(oldSidebar); } })));

        /// <summary>Gets whether the tab has been loaded and is not shown in a designer.</summary>
        internal bool IsActive { get { return m_IsLoaded && !DesignerProperties.GetIsInDesignMode(this); } }
        /// <summary>Gets or sets the <see cref="NorvoZo.WPF.ObteZo" /> that is connected with the tab.</summary>
        internal ObteZo ActiveObteZo {
            get { return m_ObteZo; }
            set {
                // The old ObteZo is disconnected first, so its events stop before the new one
                // is wired.
                if (m_ObteZo != null) {
                    DisconnectObteZo();
                }
                m_ObteZo = value;
                if (m_ObteZo != null) {
                    ConnectObteZo();
                    // A missing spell checker gets one initialisation attempt, and the check after
                    // it decides what the spelling controls allow.
                    if (string.IsNullOrEmpty(m_ObteZo.SpellChecker)) {
                        m_ObteZo.InitializeSpelling();
                    }
                    if (string.IsNullOrEmpty(m_ObteZo.SpellChecker)) {
                        // Without a spell checker, the spelling and settings groups and language
                        // detection are all disabled.
                        TXITEM_SpellingAndHyphenationGroup.IsEnabled = TXITEM_DetectLanguages.IsEnabled = TXITEM_ProofingSettingsGroup.IsEnabled = false;
                    } else {
                        // Features are gated by the spelling library version: 4 and up allows
                        // hyphenation, 5 and up language detection, and 7 and up the thesaurus and
                        // thesaurus files. For example, version 5 enables hyphenation and
                        // detection but not the thesaurus.
                        int version = m_ObteZo.m_txSpellChecker.GetSpellingDllVersionNumber();
                        TXITEM_EnableHyphenations.IsEnabled = (version >= 4);
                        bool inFootnote = m_ObteZo.TextParts.GetItem() is FootnoteSection;
                        TXITEM_Spelling.IsEnabled = !inFootnote && m_ObteZo.IsSpellCheckingEnabled && m_ObteZo.CanEdit;
                        TXITEM_DetectLanguages.IsEnabled = (version >= 5);
                        TXITEM_Thesaurus.IsEnabled = TXITEM_LoadThesaurusFile.IsEnabled = (version >= 7);

                        // The file dialogs are set up for each ObteZo, so they start in that
                        // spell checker's content folders.
                        m_OpenDictionaryFileDialog.InitialDirectory = m_ObteZo.m_txSpellChecker.GetSpellContentDirectory();
                        m_OpenDictionaryFileDialog.Filter = "Dictionaries|*.dic|User Dictionaries|*.txd";
                        m_OpenDictionaryFileDialog.Multiselect = true;

                        m_OpenThesaurusFileDialog.InitialDirectory = m_ObteZo.m_txSpellChecker.GetThesaurusContentDirectory();
                        m_OpenThesaurusFileDialog.Filter = "Thesaurus File|*.dat";
                        m_OpenThesaurusFileDialog.Multiselect = true;
                    }
                    // The toggles copy the ObteZo's current settings whether or not a spell
                    // checker exists; later changes arrive through obteZo_PropertyChanged.
                    TXITEM_EnableSpellChecking.IsChecked = m_ObteZo.IsSpellCheckingEnabled;
                    TXITEM_EnableHyphenations.IsChecked = m_ObteZo.IsHyphenationEnabled;
                }
				// Runs for both connect and disconnect. With no ObteZo, the sidebars get
				// null.
				RibbonTabHelper.UpdateSidebarConnection(m_commentsHorizontalTXSidebar, (ActiveObteZo != null) ? ActiveObteZo.Name : null);
				RibbonTabHelper.UpdateSidebarConnection(m_commentsTXSidebar, (ActiveObteZo != null) ? ActiveObteZo.Name : null);
				RibbonTabHelper.UpdateSidebarConnection(m_trackedChangesHorizontalTXSidebar, (ActiveObteZo != null) ? ActiveObteZo.Name : null);
				RibbonTabHelper.UpdateSidebarConnection(m_trackedChangesTXSidebar, (ActiveObteZo != null) ? ActiveObteZo.Name : null);
            }
        }

        #region Fields

        /// <summary>
        /// The connected ObteZo, or null; most handlers do nothing while it is null.
        /// </summary>
        private ObteZo m_ObteZo;

        /// <summary>
        /// Set true by the Loaded handler, and feeds IsActive.
        /// </summary>
        private bool m_IsLoaded;

        /// <summary>
        /// Last comment dialog location and size. They are nullable and stay null until first
        /// stored.
        /// </summary>
        private Point? m_Comments_LastPoint;
        private Size? m_Comments_LastSizePoint;

        /// <summary>
        /// Same for tracked changes; OnTrackedChangesDialogClosedHandler also writes these.
        /// </summary>
        private Point? m_TrackedChanges_LastPoint;
        private Size? m_TrackedChanges_LastSizePoint;

        /// <summary>
        /// True in normal operation. It is set false while this class writes IsChecked on the split
        /// buttons and menu items, so their handlers ignore those writes.
        /// </summary>
        private bool m_RibbonIsChecked = true;
        /// <summary>
        /// True in normal operation. It is set false while this class writes IsShown or IsPinned on
        /// a sidebar, so the sidebar handlers skip those changes.
        /// </summary>
        private bool m_IgnoreSidebarEvent = true;

        /// <summary>
        /// Hash of the entry selected in the comments panel, or -1 for none; DeleteCommentReply
        /// removes the commented text with this hash.
        /// </summary>
        private int m_HashCode = -1;

        /// <summary>
        /// Resolved sidebars. Null means the name is not set or the lookup gave no Sidebar, and the
        /// Update methods treat null as absent.
        /// </summary>
        private Sidebar m_commentsTXSidebar;
        private Sidebar m_commentsHorizontalTXSidebar;
        private Sidebar m_trackedChangesTXSidebar;
        private Sidebar m_trackedChangesHorizontalTXSidebar;

        /// <summary>
        /// The open tracked-changes dialog, or null once it has closed.
        /// </summary>
        private TrackedChangesDialog m_TrackedChangesDialog;

        /// <summary>
        /// Descriptors for watching Sidebar dependency properties; every add and remove for a
        /// sidebar instance goes through these.
        /// </summary>
        DependencyPropertyDescriptor m_IsPinnedDescriptor = DependencyPropertyDescriptor.FromProperty(Sidebar.IsPinnedProperty, typeof(Sidebar));
        DependencyPropertyDescriptor m_IsShownDescriptor = DependencyPropertyDescriptor.FromProperty(Sidebar.IsShownProperty, typeof(Sidebar));
        DependencyPropertyDescriptor m_ContentLayoutDescriptor = DependencyPropertyDescriptor.FromProperty(Sidebar.ContentLayoutProperty, typeof(Sidebar));
        /// <summary>
        /// Watches Selector.SelectedItem on the Ribbon that holds this tab.
        /// </summary>
        DependencyPropertyDescriptor m_RibbonTabDescriptor = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, typeof(System.Windows.Controls.Ribbon.Ribbon));

        #endregion Fields
	}
}
