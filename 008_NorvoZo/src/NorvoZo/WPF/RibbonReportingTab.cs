/*
 * Provides a WPF ribbon tab that connects a DataSourceManager and the active ObteZo editor to
 * merge field, special field and merge block commands. Data source events rebuild the master
 * table, merge field and merge block galleries. Setting ActiveObteZo subscribes to the editor's
 * caret, field, frame and section events, and those handlers keep item enabled states current
 * through SetUIStates, UpdateSelectionStates, UpdateMergeBlockStates and
 * SetSelectedContentControlId. A field navigator sidebar is found by name once the tab has loaded,
 * and its show, pin and layout changes are mirrored in a toggle button, with the navigator
 * dialog's bounds saved between openings. Several pieces of state are shared across handlers:
 * trackObteZo, the selected frame, both highlight modes and the saved dialog bounds.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NorvoZo.DataVisualization;
using NorvoZo.DocumentServer;
using NorvoZo.DocumentServer.DataSources;
using NorvoZo.DocumentServer.Fields;
using NorvoZo.DocumentServer.WPF;

namespace NorvoZo.WPF
{
    /// <summary>
    /// Implements a ribbon reporting tab for the ObteZo. This tab is part of the
    /// new ribbon feature and can be used in an application that consumes the new
    /// NorvoZo.WPF.Ribbon control.
    /// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    public partial class RibbonReportingTab : RibbonTab, System.Windows.Markup.IComponentConnector
    {
		/// <summary>
		/// Has no members; UpdateSmallImage passes its values, an empty array, to
		/// ResourceProvider.UpdateImageResources together with the tab's items.
		/// </summary>
		private enum NoSmallImageItems { }

		#region Utilities

		/// <summary>
		/// Device DPI used to pick image resources. It stays at 96x96 until Loaded reads the real
		/// transform, so galleries filled before loading get 96 DPI images.
		/// </summary>
		private Point ResourceBitmapDpi = new Point(96, 96);
        /// <summary>
        /// Source of every localized key tip, header, label, tooltip and error message this tab
        /// shows.
        /// </summary>
        private ResourceManager CustomStrings = new ResourceManager(typeof(ObteZoCore));

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the RibbonReportingTab class.
		/// </summary>
		public RibbonReportingTab()
		{
			// Must run first, because every line below and all handlers use the named controls it
			// creates.
			InitializeComponent();

			KeyTip = CustomStrings.GetString("KEYTIP_ReportingTab");
			this.Header = CustomStrings.GetString("HEADER_RibbonReportingTab");

			// Fills the group and item texts from resources now that the controls exist.
			RibbonTabHelper.SetRibbonGroupsItemsText(this);

			// The manager is created and owned by this tab, and each of its change events rebuilds
			// or refreshes one part of the ribbon.
			_DataSourceManager.DataTablesChanged += dataSourceManager_DataTablesChanged;
			_DataSourceManager.MasterDataTableInfoChanged += dataSourceManager_MasterDataTableInfoChanged;
			_DataSourceManager.PossibleMergeFieldColumnsChanged += dataSourceManager_PossibleMergeFieldColumnsChanged;
			_DataSourceManager.PossibleMergeBlockTablesChanged += dataSourceManager_PossibleMergeBlockTablesChanged;

			// Sidebar lookup and DPI-dependent images wait for Loaded, because the constructor has
			// no visual tree or presentation source yet.
			this.Loaded += RibbonReportingTab_Loaded;
			this.Unloaded += RibbonReportingTab_Unloaded;
		}

		#endregion

		#region DataSourceManager

        /// <summary>
        /// Created per tab and exposed read-only; changes to its data reach the ribbon through the
        /// four events subscribed in the constructor.
        /// </summary>
        DataSourceManager _DataSourceManager = new DataSourceManager();

        /// <summary>
        /// Gets the DataSourceManager used with the NorvoZo.WPF.
        /// </summary>
        [CLSCompliant(false)]
        public DataSourceManager DataSourceManager
        {
            get { return _DataSourceManager; }
        }

        /// <summary>
        /// Created once and reused by each XML load command; the assembly and JSON dialogs below
        /// are handled the same way.
        /// </summary>
        OpenFileDialog DataSourceManager_OpenFileDialog = new OpenFileDialog()
        {
            Multiselect = false,
            Filter = "XML Data Source File (*.xml)|*.xml"
        };

        OpenFileDialog DataSourceManager_AssemblyFileDialog = new OpenFileDialog()
        {
            Multiselect = false,
            Filter = ".NET Assemblies (*.dll;*.exe)|*.dll;*.exe*"
        };

        OpenFileDialog DataSourceManager_JsonFileDialog = new OpenFileDialog()
        {
            Multiselect = false,
            Filter = "JSON Files (*.json)|*.json"
        };

        /// <summary>
        /// Recreated by each custom merge block command; the text entered in it is read after
        /// ShowDialog returns.
        /// </summary>
        InsertCustomMergeBlockDialog InsertCustomMergeBlockDialog;

        #endregion

        #region DependencyProperties

        /// <summary>
        /// Gets or sets the name of the sidebar that shows the field navigator.
        /// </summary>
        [Category("Behavior")]
        [ResourceKey("PROP_FIELDNAVIGATORSIEDBAR")]
        [DefaultValue(typeof(string), "Empty")]
        public string FieldNavigatorSidebar
        {
            get { return (string)GetValue(FieldNavigatorSidebarProperty); }
            set { SetValue(FieldNavigatorSidebarProperty, value); }
        }

        /// <summary>
        /// Identifies the FieldNavigatorSidebar dependency property.
        /// </summary>
        public static readonly DependencyProperty FieldNavigatorSidebarProperty =
            DependencyProperty.Register("FieldNavigatorSidebar", typeof(string),
            typeof(RibbonReportingTab), new FrameworkPropertyMetadata(string.Empty,
                FrameworkPropertyMetadataOptions.AffectsRender, FieldNavigatorSidebarChanged));

        /// <summary>
        /// Runs on every change of FieldNavigatorSidebar. Before Loaded, IsReady is false and
        /// nothing happens, because Loaded resolves the name itself. Otherwise the old sidebar is
        /// unlinked from the editor, the new one is found by name outside the ribbon and linked to
        /// the active editor, and AttachSidebar moves this tab's handlers across.
        /// </summary>
        private static void FieldNavigatorSidebarChanged(
            DependencyObject o,
            DependencyPropertyChangedEventArgs s)
        {
            RibbonReportingTab reportingTab = o as RibbonReportingTab;

            if (reportingTab.IsReady &&
                reportingTab != null)
            {
                string newValue = s.NewValue as string;
                // The old reference is kept so AttachSidebar can remove this tab's handlers from
                // it after the field has been reassigned.
                Sidebar oldSidebar = reportingTab._fieldNavigatorSidebar;

                if (reportingTab._fieldNavigatorSidebar != null)
                {
                    reportingTab._fieldNavigatorSidebar.ObteZo = null;
                    reportingTab._fieldNavigatorSidebar = null;
                }

				// An empty name leaves no sidebar, and AttachSidebar then collapses the toggle
				// button.
				if (newValue.Length > 0)
				{
					reportingTab._fieldNavigatorSidebar = RibbonTabHelper.FindItemOutsideRibbon(reportingTab,
                        newValue, typeof(Sidebar)) as Sidebar;

					if (reportingTab.ActiveObteZo != null && reportingTab._fieldNavigatorSidebar != null)
					{
						// The sidebar is linked to the editor by its name, not by reference.
						reportingTab._fieldNavigatorSidebar.ObteZo = reportingTab.ActiveObteZo.Name;
					}
				}

                reportingTab.AttachSidebar(oldSidebar);
            }
        }

        #endregion

        #region events / status

        /// <summary>
        /// True only after Loaded has found a presentation source, and never in the designer.
        /// </summary>
        internal bool IsReady
        {
            get
            {
                return this._tabIsLoaded &&
                    !DesignerProperties.GetIsInDesignMode(this);
            }
        }

		private bool _tabIsLoaded = false;
        private Sidebar _fieldNavigatorSidebar;
		/// <summary>
		/// Last pin state chosen while the sidebar showed the field navigator; the toggle button
		/// reapplies it when it opens the navigator.
		/// </summary>
		private bool _fieldNavigatorIsPinned = false;
		/// <summary>
		/// Saved navigator dialog bounds. They are captured on attach and when the dialog closes,
		/// and restored when it opens.
		/// </summary>
		private Point? _fieldNavigatorSidebarDialogLocation = null;
		private Size? _fieldNavigatorSidebarDialogSize = null;
		/// <summary>
		/// Gates the three sidebar property-change handlers.
		/// </summary>
		private bool _handleSidebarChanges = true;
		/// <summary>
		/// Turned off while ToggleFieldNavigation switches the sidebar's layout; DialogClosed saves
		/// bounds only while it is on.
		/// </summary>
		private bool _saveFieldNavigatorDialogLocation = true;

		/// <summary>
		/// Setting a different editor unsubscribes the old one before subscribing the new one, so
		/// handlers never fire for two editors at once, and the sidebar is then relinked by name.
		/// UpdateRibbonState runs even when the same editor is set again.
		/// </summary>
		internal ObteZo ActiveObteZo
		{
			get { return trackObteZo; }
			set
			{
				if (trackObteZo != value)
				{
					if (trackObteZo != null)
					{
						UntrackObteZo();
					}

					trackObteZo = value;

					if (trackObteZo != null)
					{
						TrackObteZo();
					}

					RibbonTabHelper.UpdateSidebarConnection(this._fieldNavigatorSidebar,
						this.ActiveObteZo != null
						? this.ActiveObteZo.Name
						: null);
				}

				UpdateRibbonState();
			}
		}

		/// <summary>
		/// Subscribes to the editor events that drive the ribbon state, binds the CanEditItems
		/// controls to CanEdit, and sets the custom merge block item from the current selection.
		/// </summary>
		private void TrackObteZo()
		{
			trackObteZo.PropertyChanged += this.ObteZo_PropertyChanged;
			trackObteZo.TextFieldEntered += this.ObteZo_TextFieldEntered;
			trackObteZo.TextFieldLeft += this.ObteZo_TextFieldLeft;
			// Deleting a field is handled like leaving it, so the buttons that depend on a
			// selected field turn off.
			trackObteZo.TextFieldDeleted += this.ObteZo_TextFieldLeft;
			trackObteZo.InputPositionChanged += this.ObteZo_InputPositionChanged;
			trackObteZo.SubTextPartEntered += this.ObteZo_SubTextPartEntered;
			trackObteZo.SubTextPartLeft += this.ObteZo_SubTextPartLeft;
			trackObteZo.HeaderFooterActivated += this.ObteZo_HeaderFooterActivated;
			trackObteZo.HeaderFooterDeactivated += this.ObteZo_HeaderFooterDeactivated;
			trackObteZo.TextFrameActivated += this.ObteZo_TextFrameActivated;
			trackObteZo.TextFrameDeactivated += this.ObteZo_TextFrameDeactivated;
			trackObteZo.FrameSelected += this.ObteZo_FrameSelected;
			trackObteZo.FrameDeselected += this.ObteZo_FrameDeselected;
			trackObteZo.FootnoteSectionActivated += ObteZo_FootnoteSectionActivated;
			trackObteZo.FootnoteSectionDeactivated += ObteZo_FootnoteSectionDeactivated;

			foreach (CanEditItems item in Enum.GetValues(typeof(CanEditItems)))
			{
				// Enum member names must equal the x:Name of the controls; a name that finds no
				// Control is skipped.
				Control _item = this.FindName(item.ToString()) as Control;
				if (_item != null)
				{
					// This binding governs IsEnabled until UntrackObteZo clears it.
					_item.SetBinding(UIElement.IsEnabledProperty,
						new Binding("CanEdit")
						{
							Source = trackObteZo
						});
				}
			}

			// A custom merge block wraps the selected text, so it is offered only when text is
			// selected.
			this.insertCustomMergeBlockItem.IsEnabled = trackObteZo.Selection.Length > 0;
		}

		/// <summary>
		/// Recomputes enabled states from the tracked editor. With no editor, canEdit counts as
		/// true, the merge block group is disabled, and only the properties and delete buttons are
		/// set. With an editor, the selection states and field buttons follow the field at the
		/// input position.
		/// </summary>
		internal void UpdateRibbonState()
		{
			bool canEdit = trackObteZo == null || trackObteZo.CanEdit;

			// Assigns and tests in one step: the merge block group is enabled exactly when an
			// editor is tracked.
			if (this.mergeBlocksGroup.IsEnabled = trackObteZo != null)
			{
				this.UpdateSelectionStates(canEdit);

				// Null when the input position is not in a field, and SetUIStates then treats no
				// field as selected.
				ApplicationField appField = trackObteZo.ApplicationFields.GetItem();
				this.SetUIStates(canEdit, appField != null, appField);
				return;
			}

			this.fieldPropertiesButton.IsEnabled = this.deleteFieldButton.IsEnabled = canEdit;
		}

		/// <summary>
		/// Reverses TrackObteZo. The CanEdit bindings are cleared first so the controls stop
		/// following the old editor, and the event handlers are removed after that.
		/// </summary>
		private void UntrackObteZo()
		{
			foreach (CanEditItems item in Enum.GetValues(typeof(CanEditItems)))
			{
				Control _item = this.FindName(item.ToString()) as Control;
				if (_item != null)
				{
					BindingOperations.ClearBinding(_item, UIElement.IsEnabledProperty);
				}
			}


			trackObteZo.TextFieldEntered -= this.ObteZo_TextFieldEntered;
			trackObteZo.TextFieldLeft -= this.ObteZo_TextFieldLeft;
			trackObteZo.TextFieldDeleted -= this.ObteZo_TextFieldLeft;
			trackObteZo.InputPositionChanged -= this.ObteZo_InputPositionChanged;
			trackObteZo.SubTextPartEntered -= this.ObteZo_SubTextPartEntered;
			trackObteZo.SubTextPartLeft -= this.ObteZo_SubTextPartLeft;
			trackObteZo.HeaderFooterActivated -= this.ObteZo_HeaderFooterActivated;
			trackObteZo.HeaderFooterDeactivated -= this.ObteZo_HeaderFooterDeactivated;
			trackObteZo.TextFrameActivated -= this.ObteZo_TextFrameActivated;
			trackObteZo.TextFrameDeactivated -= this.ObteZo_TextFrameDeactivated;
			trackObteZo.FrameSelected -= this.ObteZo_FrameSelected;
			trackObteZo.FrameDeselected -= this.ObteZo_FrameDeselected;

			trackObteZo.FootnoteSectionActivated -= ObteZo_FootnoteSectionActivated;
			trackObteZo.FootnoteSectionDeactivated -= ObteZo_FootnoteSectionDeactivated;
		}

		/// <summary>
		/// Finishes setup once the tab is in a visual tree. Without a presentation source nothing
		/// happens, and IsReady stays false.
		/// </summary>
		private void RibbonReportingTab_Loaded(object sender, RoutedEventArgs e)
		{
			PresentationSource source = PresentationSource.FromVisual(this);
			if (source != null)
			{
				// Transforming (96, 96) by the device matrix gives the device DPI, for example
				// (144, 144) at 150 percent scaling.
				ResourceBitmapDpi = source.CompositionTarget.TransformToDevice.Transform(
					new Point(96, 96));

				UpdateSmallImage(ResourceBitmapDpi.X);

				// Set before the sidebar lookup so that later FieldNavigatorSidebar changes are
				// handled by the property callback.
				_tabIsLoaded = true;

				if (FieldNavigatorSidebar.Length > 0)
				{
					_fieldNavigatorSidebar =
						RibbonTabHelper.FindItemOutsideRibbon(this, FieldNavigatorSidebar, typeof(Sidebar)) as Sidebar;

					RibbonTabHelper.UpdateSidebarConnection(this._fieldNavigatorSidebar,
						this.ActiveObteZo != null
						? this.ActiveObteZo.Name
						: null);

					// Null because there is no earlier sidebar to detach on first load.
					AttachSidebar(null);
				}
			}
		}

		/// <summary>
		/// Removes this tab's handlers from the sidebar and drops the reference; the next Loaded
		/// looks the sidebar up again.
		/// </summary>
		private void RibbonReportingTab_Unloaded(object sender, RoutedEventArgs e)
		{
			UpdateRelatedSidebar(_fieldNavigatorSidebar);
			_fieldNavigatorSidebar = null;
		}

		/// <summary>
		/// Detaches the handlers from the given old sidebar. It then shows the toggle button only
		/// if a field navigator sidebar is set, and in that case wires up the sidebar and syncs the
		/// button.
		/// </summary>
		internal void AttachSidebar(Sidebar sidebar)
		{
			this.UpdateRelatedSidebar(sidebar);

            // show and hide the sidebar toggle button
			if ((this.fieldNavigationButton.Visibility =
				_fieldNavigatorSidebar != null
				? Visibility.Visible
				: Visibility.Collapsed) == Visibility.Visible)
			{
				// Seeds the saved bounds from the sidebar, so the navigator's first opening uses
				// the sidebar's current position and size.
				this._fieldNavigatorSidebarDialogLocation =
					this._fieldNavigatorSidebar.DialogLocation;

				this._fieldNavigatorSidebarDialogSize =
					this._fieldNavigatorSidebar.DialogSize;

				// attach to the current dependency properties
				// to update the button state
				this._fieldNavigatorSidebar_IsPinned
					.RemoveValueChanged(this._fieldNavigatorSidebar, this.FieldNavigatorSidebar_IsPinned_Changed);
				// Removing before adding leaves exactly one handler when AttachSidebar runs again
				// for the same sidebar.
				this._fieldNavigatorSidebar_IsPinned
					.AddValueChanged(this._fieldNavigatorSidebar, this.FieldNavigatorSidebar_IsPinned_Changed);

				this._fieldNavigatorSidebar_IsShown
					.RemoveValueChanged(this._fieldNavigatorSidebar, this.FieldNavigatorSidebar_IsShown_Changed);
				this._fieldNavigatorSidebar_IsShown
					.AddValueChanged(this._fieldNavigatorSidebar, this.FieldNavigatorSidebar_IsShown_Changed);

				this._fieldNavigatorSidebar_ContentLayout
					.RemoveValueChanged(this._fieldNavigatorSidebar, this.FieldNavigatorSidebar_ContentLayout_Changed);
				this._fieldNavigatorSidebar_ContentLayout
					.AddValueChanged(this._fieldNavigatorSidebar, this.FieldNavigatorSidebar_ContentLayout_Changed);

				// attach to the sidebar to correctly size and
				// position it when opened
				this._fieldNavigatorSidebar.DialogOpening
					-= this.FieldNavigatorSidebar_DialogOpening;
				this._fieldNavigatorSidebar.DialogOpening
					+= this.FieldNavigatorSidebar_DialogOpening;

				this._fieldNavigatorSidebar.DialogClosed
					-= this.FieldNavigatorSidebar_DialogClosed;
				this._fieldNavigatorSidebar.DialogClosed
					+= this.FieldNavigatorSidebar_DialogClosed;


				// if the current value is pinned when attaching the
				// sidebar, save the setting
				this._fieldNavigatorIsPinned =
					this._fieldNavigatorSidebar.IsPinned;

				// set the initial state of the button
				this.fieldNavigationButton.IsChecked =
					this._fieldNavigatorSidebar.IsShown &&
					(this._fieldNavigatorSidebar.ContentLayout ==
						Sidebar.SidebarContentLayout.FieldNavigator);
			}
		}

		/// <summary>
		/// Removes every handler that AttachSidebar adds; a null sidebar is ignored.
		/// </summary>
		private void UpdateRelatedSidebar(Sidebar oldSidebar)
		{
			if (oldSidebar != null)
			{
				this._fieldNavigatorSidebar_IsPinned
					.RemoveValueChanged(oldSidebar, this.FieldNavigatorSidebar_IsPinned_Changed);
				this._fieldNavigatorSidebar_IsShown
					.RemoveValueChanged(oldSidebar, this.FieldNavigatorSidebar_IsShown_Changed);
				this._fieldNavigatorSidebar_ContentLayout
					.RemoveValueChanged(oldSidebar, this.FieldNavigatorSidebar_ContentLayout_Changed);

				oldSidebar.DialogOpening -= this.FieldNavigatorSidebar_DialogOpening;
				oldSidebar.DialogClosed -= this.FieldNavigatorSidebar_DialogClosed;
			}
		}

		/// <summary>
		/// Records the pin state only while the navigator layout is active, so pinning the sidebar
		/// for other content does not change what the toggle button restores.
		/// </summary>
		private void FieldNavigatorSidebar_IsPinned_Changed(
			object sender, EventArgs e)
		{
			if (_handleSidebarChanges)
			{
				// only save the pinned state, if the sidebar
				// is set to FieldNavigation
				var sidebar = sender as Sidebar;

				if (sidebar.ContentLayout ==
					Sidebar.SidebarContentLayout.FieldNavigator)
				{
					this._fieldNavigatorIsPinned =
						sidebar.IsPinned;
				}
			}
		}

		/// <summary>
		/// Keeps the toggle button checked only while the sidebar is shown with the field navigator
		/// layout.
		/// </summary>
		private void FieldNavigatorSidebar_IsShown_Changed(
			object sender, EventArgs e)
		{
			if (_handleSidebarChanges)
			{
				var sidebar = sender as Sidebar;

				this.fieldNavigationButton.IsChecked =
					sidebar.IsShown &&
					(sidebar.ContentLayout == Sidebar.SidebarContentLayout.FieldNavigator);
			}
		}

		private void FieldNavigatorSidebar_ContentLayout_Changed(
			object sender, EventArgs e)
		{
			if (_handleSidebarChanges)
			{
				var sidebar = sender as Sidebar;
				this.fieldNavigationButton.IsChecked =
					sidebar.IsShown && (sidebar.ContentLayout == Sidebar.SidebarContentLayout.FieldNavigator);
			}
		}

		/// <summary>
		/// Applies the saved navigator bounds before the dialog opens; other layouts keep their own
		/// bounds.
		/// </summary>
		private void FieldNavigatorSidebar_DialogOpening(object sender, EventArgs e)
		{
			var sidebar = sender as Sidebar;

			if (sidebar.ContentLayout == Sidebar.SidebarContentLayout.FieldNavigator)
			{
				RibbonTabHelper.UpdateSidebarDialogBounds(sidebar,
					_fieldNavigatorSidebarDialogLocation, _fieldNavigatorSidebarDialogSize, true);
			}
		}

		/// <summary>
		/// Saves the closing bounds for the navigator layout, except during a layout switch in
		/// ToggleFieldNavigation.
		/// </summary>
		private void FieldNavigatorSidebar_DialogClosed(object sender, EventArgs e)
		{
			var sidebar = sender as Sidebar;

			if (sidebar.ContentLayout ==
				Sidebar.SidebarContentLayout.FieldNavigator &&
				this._saveFieldNavigatorDialogLocation)
			{
				this._fieldNavigatorSidebarDialogLocation =
					sidebar.DialogLocation;

				this._fieldNavigatorSidebarDialogSize =
					sidebar.DialogSize;
			}
		}

		#endregion

		#region Data Source Manager events

		/// <summary>
		/// Loads the chosen XML file into the manager, then re-evaluates the merge block items. The
		/// state passed is true only when an editor is tracked and its caret is in the main text.
		/// </summary>
		private void DataSourceManager_LoadXML_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (DataSourceManager_OpenFileDialog.ShowDialog() == true)
            {
                DataSourceManager.LoadXmlFile(DataSourceManager_OpenFileDialog.FileName);
                // Relation editing is enabled only after an XML load; assembly and JSON loads turn
                // it off.
                this.editDataRelationsButton.IsEnabled = true;

                // update UI
                this.SetSelectedContentControlId(ActiveObteZo != null && ActiveObteZo.TextParts.GetItem() is MainText);
            }
        }

        private void DataSourceManager_LoadAssembly_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (DataSourceManager_AssemblyFileDialog.ShowDialog() == true)
            {
                DataSourceManager.LoadAssembly(
                    DataSourceManager_AssemblyFileDialog.FileName);
                this.editDataRelationsButton.IsEnabled = false;

                // update UI
                this.SetSelectedContentControlId(ActiveObteZo != null && ActiveObteZo.TextParts.GetItem() is MainText);
            }
        }

        private void DataSourceManager_LoadJson_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (DataSourceManager_JsonFileDialog.ShowDialog() == true)
            {
                // The file is read as UTF-8 and passed as text, whereas the XML and assembly loads
                // pass the file path.
                DataSourceManager.LoadJson(
                    System.IO.File.ReadAllText(DataSourceManager_JsonFileDialog.FileName, System.Text.Encoding.UTF8));
                this.editDataRelationsButton.IsEnabled = false;

                // update UI
                this.SetSelectedContentControlId(ActiveObteZo != null && ActiveObteZo.TextParts.GetItem() is MainText);
            }
        }

        /// <summary>
        /// Master table gallery entries carry their DataTableInfo in Tag; clicking one makes that
        /// table the master table.
        /// </summary>
        private void RibbonMenuItem_ChooseMasterTableTemplate_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Ribbon.RibbonMenuItem ctrl = e.OriginalSource as System.Windows.Controls.Ribbon.RibbonMenuItem;

            if (ctrl != null)
            {
                DataSourceManager.MasterDataTableInfo = ctrl.Tag as DataTableInfo;
            }
        }

        /// <summary>
        /// Modal dialog on the manager, owned by the main window and using the tab's flow
        /// direction.
        /// </summary>
        private void RibbonMenuItem_EditDataRelations_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            EditDataRelationsDialog caller = new EditDataRelationsDialog(DataSourceManager)
            {
                FlowDirection = this.FlowDirection,
                Owner = Application.Current.MainWindow
            };

            caller.ShowDialog();
        }

        #endregion

        #region merge field content control events

        /// <summary>
        /// Click handler of every merge field gallery entry built by
        /// AddFieldColumnBundleToItemCollection. The Tag holds the column path, for example
        /// Items.Price. The handler inserts a merge field with that name or, when a barcode or
        /// image frame is remembered, names that frame after the column instead.
        /// </summary>
        private void RibbonButton_DeleteTextFieldUnderCaret_Click(object sender, RoutedEventArgs e)
        {
			if (ActiveObteZo != null)
			{
				System.Windows.Controls.Ribbon.RibbonMenuItem ctrl = e.OriginalSource as System.Windows.Controls.Ribbon.RibbonMenuItem;

				if (ctrl != null)
				{
					string dataColumn = ctrl.Tag as string;

					if (_frameForSpecialInsert == null)
					{
						AddMergeField(new MergeField(), dataColumn);
					}
					else
					{
						_frameForSpecialInsert.Name = dataColumn;
					}
				}
			}
        }

        /// <summary>
        /// Shows a dialog for a new merge field and inserts the field only on OK, using the name
        /// entered in the dialog.
        /// </summary>
        private void MergeFields_MergeFieldProperties_Executed(object sender, ExecutedRoutedEventArgs e)
        {
			if (ActiveObteZo != null)
			{
				MergeField mergeField = new MergeField();
                
				if (mergeField.ShowDialog(
						Application.Current.MainWindow,
						this.FlowDirection == FlowDirection.RightToLeft) == DialogResult.OK)
				{
					AddMergeField(mergeField, mergeField.Name);
				}
			}
		}

        /// <summary>
        /// Toggles highlighting of the mail merge fields in every text part: checked sets Always
        /// and unchecked sets Never. Fields inserted later use the same mode.
        /// </summary>
        private void RibbonMenuItem_HighlightMergeFields_Executed(object sender, ExecutedRoutedEventArgs e)
        {
			if (ActiveObteZo != null)
			{
				System.Windows.Controls.Ribbon.RibbonMenuItem ctrl = e.OriginalSource as System.Windows.Controls.Ribbon.RibbonMenuItem;

				if (ctrl != null)
				{
					this._mergefieldHighlightMode = ctrl.IsChecked
						? HighlightMode.Always
						: HighlightMode.Never;

					foreach (var applicationField in ActiveObteZo.TextParts)
					{
                        var field = applicationField as IFormattedText;

                        foreach (ApplicationField appField in field.ApplicationFields)
                        {
                            var type = appField.TypeName;
                            
                            // Only the six field types this tab creates are changed, and the
                            // nested if writes the mode only where it differs.
                            if (type == "MERGEFIELD" ||
                                type == "IF" ||
                                type == "INCLUDETEXT" ||
                                type == "DATE" ||
                                type == "NEXT" ||
                                type == "NEXTIF")
                            if (appField.HighlightMode != this._mergefieldHighlightMode)
                            {
                                ((TextField)appField).HighlightMode = this._mergefieldHighlightMode;
                            }
                        }
					}
				}
			}
		}

        #endregion

        #region insert special fields content control events

        /// <summary>
        /// Each special field command passes its type name to AddField, which builds the matching
        /// adapter.
        /// </summary>
        private void InsertSpecialFieldIFEventHandler(object sender, ExecutedRoutedEventArgs e)
        {
            AddField("IF");
        }

        private void InsertSpecialFieldINCLUDETEXTEventHandler(object sender, ExecutedRoutedEventArgs e)
        {
            AddField("INCLUDETEXT");
        }

        private void InsertSpecialFieldDATEEventHandler(object sender, ExecutedRoutedEventArgs e)
        {
            AddField("DATE");
        }

        private void InsertSpecialFieldNEXTEventHandler(object sender, ExecutedRoutedEventArgs e)
        {
            AddField("NEXT");
        }

        private void InsertSpecialFieldNEXTIFEventHandler(object sender, ExecutedRoutedEventArgs e)
        {
            AddField("NEXTIF");
        }

        /// <summary>
        /// Opens the properties dialog for the field at the input position. Types without a case
        /// here, NEXT among them, open nothing. On OK the navigator view is refreshed.
        /// </summary>
        private void UpdateField(object sender, ExecutedRoutedEventArgs e)
        {
			if (ActiveObteZo != null)
			{
				ApplicationField appField = ActiveObteZo.ApplicationFields.GetItem();
				if (appField != null)
				{
                    MailMergeFieldAdapter field = null;

                    switch (appField.TypeName)
                    {
                        case "MERGEFIELD": field = new MergeField(appField); break;
                        case "DATE": field = new DateField(appField); break;
                        case "INCLUDETEXT": field = new IncludeText(appField); break;
                        case "IF": field = new IfField(appField); break;
                        case "NEXTIF": field = new NextIfField(appField); break;
                    }

                    if (field != null)
                    {
                        if (field.ShowDialog(
                            Application.Current.MainWindow,
                            this.FlowDirection == FlowDirection.RightToLeft) == DialogResult.OK)
                        {
                            // update the related sidebar
                            if (this._fieldNavigatorSidebar != null)
                            {
                                this._fieldNavigatorSidebar.UpdateView();
                            }
                        }
                    }
				}
			}
        }

        /// <summary>
        /// Removes the field at the input position only if it is one of the six mail merge types;
        /// other fields are left alone. Afterwards the buttons are set as if editing were possible
        /// with no field selected.
        /// </summary>
        private void DeleteField(object sender, ExecutedRoutedEventArgs e)
        {
            if (ActiveObteZo != null)
            {
                ApplicationField appField = ActiveObteZo.ApplicationFields.GetItem();

                if (appField != null)
                {
                    string appFieldTypeUpper = appField.TypeName;

                    if (appFieldTypeUpper != "MERGEFIELD" &&
                        appFieldTypeUpper != "DATE" &&
                        appFieldTypeUpper != "INCLUDETEXT" &&
                        appFieldTypeUpper != "IF" &&
                        appFieldTypeUpper != "NEXT" &&
                        appFieldTypeUpper != "NEXTIF"
                        )
                    {
                        return;
                    }

                    ActiveObteZo.ApplicationFields.Remove(appField);

                    SetUIStates(
                        true, false, null);
                }
            }
        }

        #endregion

        #region merge block content control events

        /// <summary>
        /// On leaving a merge block, restores the master table from the first checked entry in the
        /// master table gallery.
        /// </summary>
        private void ObteZo_SubTextPartLeft(
            object sender, SubTextPartEventArgs s)
        {
			foreach (var item in this.masterTableGallery.Items)
			{
				System.Windows.Controls.Ribbon.RibbonMenuItem menuItem = item as System.Windows.Controls.Ribbon.RibbonMenuItem;
				if (menuItem != null && menuItem.Tag is DataTableInfo && menuItem.IsChecked)
				{
					DataSourceManager.MasterDataTableInfo = menuItem.Tag as DataTableInfo;
					return;
				}
			}
		}

		/// <summary>
		/// Entering a merge block makes its table the master table. For a block named with the
		/// prefix followed by Orders, the prefix is cut off to get Orders, which is used only if a
		/// table of that name is loaded.
		/// </summary>
		private void ObteZo_SubTextPartEntered(
            object sender, SubTextPartEventArgs s)
        {
            if (DataSourceManager.IsMergeBlock(s.SubTextPart))
            {
                string templateName = s.SubTextPart.Name.Remove(
                    0, MailMerge.MergeBlockNamePrefix.Length);

                if (this.DataSourceManager.DataTables.Contains(templateName))
                    this.DataSourceManager.MasterDataTableInfo =
                        this.DataSourceManager.DataTables[templateName];
            }
        }

        /// <summary>
        /// Click handler of merge block gallery entries, whose Tag holds the table. On OK, success
        /// refreshes the selection states and any other result shows its error message.
        /// </summary>
        private void AddMergeBlock(object sender, RoutedEventArgs e)
        {
			if (ActiveObteZo != null)
			{
				System.Windows.Controls.Ribbon.RibbonMenuItem ctrl = e.OriginalSource as System.Windows.Controls.Ribbon.RibbonMenuItem;

				if (ctrl != null)
				{
					DataTableInfo dataInfo = ctrl.Tag as DataTableInfo;

					if (dataInfo != null)
					{
						InsertMergeBlockDialog dlg = new InsertMergeBlockDialog(
							DataSourceManager, ActiveObteZo, dataInfo);
						dlg.FlowDirection = this.FlowDirection;
						dlg.Owner = Application.Current.MainWindow;

						if (dlg.ShowDialog() == true)
						{
							if (dlg.AddResult == SubTextPartCollection.AddResult.Success)
								this.UpdateSelectionStates(this.ActiveObteZo.CanEdit);
							else
								this.ErrorDialog(dlg.AddResult);
						}
					}
				}
			}
		}

		/// <summary>
		/// Requires selected text. The selection is wrapped in a block named from the entered text
		/// and highlighted in translucent red with alpha 60.
		/// </summary>
		private void AddCustomMergeBlock(object sender, ExecutedRoutedEventArgs e)
        {
            if (ActiveObteZo != null && ActiveObteZo.Selection.Length > 0)
            {
                this.InsertCustomMergeBlockDialog =
                    new InsertCustomMergeBlockDialog(
                    this.ActiveObteZo);

                bool? result = this.InsertCustomMergeBlockDialog.ShowDialog();

                if (result == true && !string.IsNullOrEmpty(this.InsertCustomMergeBlockDialog.EnteredText))
                {
                    this.CreateMergeBlock(
                        this.InsertCustomMergeBlockDialog.EnteredText,
                        System.Drawing.Color.FromArgb(60, 255, 0, 0));
                }
            }
        }

        /// <summary>
        /// Checked means Always and unchecked means Activated. Only merge blocks directly in the
        /// main text are updated, and blocks created later use the same mode.
        /// </summary>
        private void HighlightMergeBlocks(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.ActiveObteZo != null)
            {
                this._mergeBlockHighlightMode =
                    this.highlightMergeBlocksItem.IsChecked == true ?
                    HighlightMode.Always : HighlightMode.Activated;

                foreach (SubTextPart mergeBlock in this.ActiveObteZo.TextParts.GetMainText().SubTextParts)
                {
                    if (DataSourceManager.IsMergeBlock(mergeBlock) &&
                        mergeBlock.HighlightMode != this._mergeBlockHighlightMode)
                    {
                        mergeBlock.HighlightMode = this._mergeBlockHighlightMode;
                    }
                }
            }
        }

        /// <summary>
        /// On OK, refreshes the navigator view if a sidebar is attached.
        /// </summary>
        private void EditMergeBlock(object sender, ExecutedRoutedEventArgs e)
        {
            EditMergeBlocksDialog dlg = new EditMergeBlocksDialog(
                DataSourceManager, ActiveObteZo);
            dlg.FlowDirection = this.FlowDirection;
            dlg.Owner = Application.Current.MainWindow;

            bool? result = dlg.ShowDialog();

            if (result == true && this._fieldNavigatorSidebar != null)
            {
                this._fieldNavigatorSidebar.UpdateView();
            }
        }
        /// <summary>
        /// Checked shows the sidebar with the field navigator layout and the pin state saved for
        /// the navigator. Unchecked hides the sidebar only if it currently shows the navigator,
        /// leaving other content open.
        /// </summary>
        private void ToggleFieldNavigation(object sender, ExecutedRoutedEventArgs e)
        {
            if (this._fieldNavigatorSidebar != null)
            {
                if (this.fieldNavigationButton.IsChecked == true)
                {
                    if (this._fieldNavigatorSidebar.ContentLayout !=
                        Sidebar.SidebarContentLayout.FieldNavigator)
                    {
                        // close the sidebar when it's open and show only one dialog at the same time
                        // if the user does not want to pin the dialog
                        if (this._fieldNavigatorSidebar.IsShown &&
                            !this._fieldNavigatorSidebar.IsPinned)
                            this._fieldNavigatorSidebar.IsShown = false;

                        this._fieldNavigatorSidebar.ContentLayout =
                            Sidebar.SidebarContentLayout.FieldNavigator;
                        // Suppresses saving bounds while the layout switches; it is re-enabled
                        // just below, before the sidebar is shown.
                        this._saveFieldNavigatorDialogLocation = false;
                    }

                    this._fieldNavigatorSidebar.IsPinned =
                        this._fieldNavigatorIsPinned;
                    this._saveFieldNavigatorDialogLocation = true;

                    this._fieldNavigatorSidebar.IsShown = true;
                }
                else
                {
                    if (this._fieldNavigatorSidebar != null &&
                        this._fieldNavigatorSidebar.ContentLayout ==
                        Sidebar.SidebarContentLayout.FieldNavigator)
                        this._fieldNavigatorSidebar.IsShown = false;
                }
            }
        }

        #endregion

        #region helper

        /// <summary>
        /// Rechecks the master table entries and sets the merge field header to the localized
        /// header text followed by the master table name.
        /// </summary>
        private void dataSourceManager_MasterDataTableInfoChanged(object sender, EventArgs e)
        {
            string masterTableName = this.UpdateMasterTableUI();
            this.mergeFieldCategory.Header = CustomStrings.GetString(
                InternalRibbonItem.TXITEM_InsertMergeField_TablesHeader.ToString().Replace("TXITEM", "HEADER")) + masterTableName;
        }

		/// <summary>
		/// Rebuilds the master table gallery: the category header stays first, followed by one
		/// entry per loaded table, named after it and tagged with its DataTableInfo.
		/// </summary>
		private void dataSourceManager_DataTablesChanged(object sender, EventArgs e)
        {
            // Image resources are created at the current DPI the first time a gallery is filled.
            if (ResourceProvider.smallBitmap == null)
            {
                ResourceProvider.UpdateImageResources(ResourceBitmapDpi.X);
            }

            BitmapSource bmpResourceMergeFields = ResourceProvider.smallBitmap;

            this.masterTableGallery.Items.Clear();
            this.masterTableGallery.Items.Add(this.masterTableCategory);

            // Assigns and tests at once: the select button is enabled only when tables exist, and
            // entries are added only then.
            if (this.selectMasterTableButton.IsEnabled = DataSourceManager.DataTables.Count > 0)
            {
                foreach (DataTableInfo table in DataSourceManager.DataTables)
                {
                    var item = new System.Windows.Controls.Ribbon.RibbonMenuItem();
                    item.Header = table.TableName;
                    item.Name = table.TableName;
                    item.Tag = table;

                    item.ImageSource = bmpResourceMergeFields;
                    item.Click += RibbonMenuItem_ChooseMasterTableTemplate_Click;
                    this.masterTableGallery.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Rebuilds the merge field gallery from the master table's columns and child tables, or
        /// hides it when there are none. Afterwards it re-evaluates the selected frame so the
        /// insert button shows the right label.
        /// </summary>
        private void dataSourceManager_PossibleMergeFieldColumnsChanged(object sender, EventArgs s)
        {
            bool hasPossibleColumns = DataSourceManager.PossibleMergeFieldColumns.Count > 0;

            this.mergeFieldGallery.Items.Clear();

            if (hasPossibleColumns)
            {
                this.mergeFieldGallery.Visibility = Visibility.Visible;
                this.mergeFieldGallery.Items.Add(this.mergeFieldCategory);
                bool TxTEditMode = this.ActiveObteZo != null && this.ActiveObteZo.CanEdit;
                bool TextIsNotSelcted;

                // Entries are enabled when no editor is tracked, or when editing is possible and
                // the caret is outside any text field.
                if (this.ActiveObteZo != null && !(this.ActiveObteZo.TextFields.GetItem() == null && TxTEditMode))
                    TextIsNotSelcted = false;
                else
                    TextIsNotSelcted = true;

                // Columns become top-level entries, and each child table of the master table
                // becomes a submenu.
                this.AddFieldColumnBundleToItemCollection(DataSourceManager.PossibleMergeFieldColumns,
                                                          DataSourceManager.MasterDataTableInfo.ChildTables, "",
                                                          this.mergeFieldGallery.Items);


                this.mergeFieldCategory.IsEnabled = TxTEditMode;
                foreach (var item in this.mergeFieldGallery.Items)
                {
                    RibbonMenuItem mergeItem = item as RibbonMenuItem;
                    if (mergeItem != null)
                        mergeItem.IsEnabled = TextIsNotSelcted;
                }
            }
            else
            {
                this.mergeFieldGallery.Visibility = Visibility.Collapsed;
            }

            // A barcode or image frame turns the insert button into a column picker only while
            // columns exist, so the check must run again here.
            this.UpdateFrameSelection(this.ActiveObteZo != null ? this.ActiveObteZo.Frames.GetItem() : null);
        }
        
        /// <summary>
        /// Rebuilds the merge block gallery: the category comes first, then one entry per table
        /// that can become a block. Each entry inserts a block when clicked and is enabled only
        /// while the editor can edit.
        /// </summary>
        private void dataSourceManager_PossibleMergeBlockTablesChanged(object sender, EventArgs e)
        {
            if (ResourceProvider.smallBitmap == null)
            {
                ResourceProvider.UpdateImageResources(ResourceBitmapDpi.X);
            }

            BitmapSource bmpResourceMergeFields = ResourceProvider.smallBitmap;
            bool hasPossibleMergeBlockTables = this.DataSourceManager.PossibleMergeBlockTables.Count > 0;

            this.mergeBlockGallery.Items.Clear();

            if (hasPossibleMergeBlockTables)
            {
                this.mergeBlockGallery.Visibility = Visibility.Visible;
                this.mergeBlockGallery.Items.Add(this.mergeBlockCategory);
                
                foreach (DataTableInfo table in this.DataSourceManager.PossibleMergeBlockTables)
                {
                    var item = new System.Windows.Controls.Ribbon.RibbonMenuItem();
                    item.Header = table.TableName;
                    item.Tag = table;

                    item.ImageSource = bmpResourceMergeFields;
                    item.Click += AddMergeBlock;
                    this.mergeBlockGallery.Items.Add(item);

                }
                bool TxTEditMode = this.ActiveObteZo != null && this.ActiveObteZo.CanEdit;
                this.mergeBlockCategory.IsEnabled = TxTEditMode;
                foreach (var item in this.mergeBlockGallery.Items)
                {
                    RibbonMenuItem mergeItem = item as RibbonMenuItem;
                    if (mergeItem != null)
                        mergeItem.IsEnabled = TxTEditMode;
                }
                
            }
            else
            {
                this.mergeBlockGallery.Visibility = Visibility.Collapsed;
            }
        }
		/// <summary>
		/// Activating a header or footer, text frame or footnote section disables the merge block
		/// items, which need the main text; deactivating re-evaluates them.
		/// </summary>
		private void ObteZo_HeaderFooterActivated(object sender, HeaderFooterEventArgs e)
		{
			SetSelectedContentControlId(false);
		}

		private void ObteZo_HeaderFooterDeactivated(object sender, HeaderFooterEventArgs e)
		{
			SetSelectedContentControlId(true);
		}

		private void ObteZo_TextFrameActivated(object sender, TextFrameEventArgs e)
		{
			SetSelectedContentControlId(false);
		}

		private void ObteZo_TextFrameDeactivated(object sender, TextFrameEventArgs e)
		{
			SetSelectedContentControlId(true);
		}

		/// <summary>
		/// A selected frame may turn the insert field button into a column picker for that frame.
		/// </summary>
		private void ObteZo_FrameSelected(object sender, FrameEventArgs e)
		{
			this.UpdateFrameSelection(e.Frame);
		}

		private void ObteZo_FrameDeselected(object sender, FrameEventArgs e)
		{
			this.UpdateFrameSelection(null);
		}

		private void ObteZo_FootnoteSectionActivated(object sender, EventArgs e)
        {
			SetSelectedContentControlId(false);
		}

		private void ObteZo_FootnoteSectionDeactivated(object sender, EventArgs e)
		{
			SetSelectedContentControlId(true);
		}

        /// <summary>
        /// Loads images for the tab's items at the given DPI, then for the listed buttons.
        /// </summary>
        private void UpdateSmallImage(double dpi)
        {
            ResourceProvider.UpdateImageResources(
                this.Items,
                Enum.GetValues(typeof(NoSmallImageItems)),
                dpi);

            ResourceProvider.UpdateImageResources(
                new FrameworkElement[]
                {
                    this.dataSourceSplitButton,
                    this.selectMasterTableButton,
                    this.editDataRelationsButton,
                    this.insertFieldButton,
                    this.insertSpecialFieldButton,
                    this.fieldPropertiesButton,
                    this.deleteFieldButton,
                    this.insertMergeBlockButton,
                    this.editMergeBlocksButton,
                    this.fieldNavigationButton
                }, 
                dpi);
        }

        /// <summary>
        /// Returns the master table name, or an empty string if none is set. Inside a merge block
        /// every master table entry is disabled so the table cannot change. Outside, the entries
        /// are enabled and the one whose header matches the name is checked.
        /// </summary>
        private string UpdateMasterTableUI()
        {
            string masterTableInfo =
                this.DataSourceManager.MasterDataTableInfo != null ?
                this.DataSourceManager.MasterDataTableInfo.TableName : "";

			if (ActiveObteZo != null)
            {
                SubTextPart currentMergeBlock = ActiveObteZo.SubTextParts.GetItem();
                SubTextPart innerMergeBlock = currentMergeBlock;
                bool isInsideMergeBlock =
                    currentMergeBlock != null &&
                    DataSourceManager.IsMergeBlock(innerMergeBlock);

                foreach (var item in this.masterTableGallery.Items)
                {
                    System.Windows.Controls.Ribbon.RibbonMenuItem r =
                        item as System.Windows.Controls.Control as RibbonMenuItem;

                    if (r != null)
                    {
                        // Assigns and tests in one step, so checked states are updated only on
                        // entries that are enabled.
                        if (r.IsEnabled = !isInsideMergeBlock)
                            r.IsChecked = r.Header.ToString() == masterTableInfo;
                    }
                }
            }

            return masterTableInfo;
        }

        /// <summary>
        /// Reacts only to CanEdit changes. Categories follow edit mode, while insert entries also
        /// need the caret to be outside any text field.
        /// </summary>
        private void ObteZo_PropertyChanged(
            object sender,
            PropertyChangedEventArgs s)
        {
			if (ActiveObteZo != null && s.PropertyName == "CanEdit")
            {
                bool aMergeFieldIsCurrent = ActiveObteZo.TextFields.GetItem() != null;
                bool TxTEditMode = ActiveObteZo.CanEdit;

                bool EditModeWithNoMFSelected = TxTEditMode && !aMergeFieldIsCurrent;

                this.mergeFieldCategory.IsEnabled = TxTEditMode;
                foreach (var item in this.mergeFieldGallery.Items)
                {
                    RibbonMenuItem mergeItem = item as RibbonMenuItem;
                    if (mergeItem != null)
                        mergeItem.IsEnabled = EditModeWithNoMFSelected;
                }

                this.insertCustomMergeFieldItem.IsEnabled = EditModeWithNoMFSelected;
                this.mergeBlockCategory.IsEnabled = TxTEditMode;

                foreach (var item in this.mergeBlockGallery.Items)
                {
                    var menuItem = item as RibbonMenuItem;
                    if (menuItem != null)
                        menuItem.IsEnabled = EditModeWithNoMFSelected;
                }

                this.insertCustomMergeBlockItem.IsEnabled = EditModeWithNoMFSelected;
            }
		}

		/// <summary>
		/// Subscribed only while an editor is tracked, so ActiveObteZo is set here.
		/// </summary>
		private void ObteZo_InputPositionChanged(object sender, EventArgs e)
		{
			UpdateSelectionStates(ActiveObteZo.CanEdit);
		}

        /// <summary>
        /// Entering a field marks it as selected for the properties and delete buttons and disables
        /// merge block insertion.
        /// </summary>
        private void ObteZo_TextFieldEntered(object sender, TextFieldEventArgs s)
        {
            bool txTEditMode = ActiveObteZo.CanEdit;
            this.SetUIStates(txTEditMode, true,
                             s.TextField as ApplicationField);
            this.UpdateMergeBlockStates(false);
        }

        /// <summary>
        /// Leaving or deleting a field clears the field selection and re-enables merge block
        /// insertion when editing is possible.
        /// </summary>
        private void ObteZo_TextFieldLeft(object sender, TextFieldEventArgs s)
        {
            bool txTEditMode = ActiveObteZo.CanEdit;
            this.SetUIStates(txTEditMode, false, null);
            this.UpdateMergeBlockStates(txTEditMode);
        }

        /// <summary>
        /// Refreshes the custom merge block item and the navigator view, but only when edit mode is
        /// off or when the has-selection state changed since the last call.
        /// </summary>
        private void UpdateSelectionStates(bool txGridEditMode)
        {
            // The left operand reads the old value before the assignment stores the new one. For
            // example, an old value of false and a 3-character selection store true; the values
            // differ, so the body runs. No editor counts as having a selection.
            if (txGridEditMode == false || this._previousTextInTheFrame != (this._previousTextInTheFrame =
                ActiveObteZo == null || ActiveObteZo.Selection.Length > 0))
            {
                this.insertCustomMergeBlockItem.IsEnabled = txGridEditMode && this._previousTextInTheFrame
                                                       && ActiveObteZo.TextParts.GetItem() is MainText;

                if (this._fieldNavigatorSidebar != null)
                {
                    this._fieldNavigatorSidebar.UpdateView();
                }
            }
        }
        
        #region "Mergeblocks"

        /// <summary>
        /// Adds a block named txmb_ plus the given name, using the current block highlight mode and
        /// the given color, and shows an error if the add fails.
        /// </summary>
        private void CreateMergeBlock(string name, System.Drawing.Color color)
        {
			if (ActiveObteZo != null)
			{
				SubTextPart p = new SubTextPart(
					"txmb_" + name, 0);

				p.HighlightMode = this._mergeBlockHighlightMode;
				p.HighlightColor = color;

				SubTextPartCollection.AddResult r = ActiveObteZo.SubTextParts.Add(p);
				this.ErrorDialog(r);
			}
		}

        /// <summary>
        /// Shows the localized error for each failed add result; Success and any result not listed
        /// show nothing.
        /// </summary>
        private void ErrorDialog(SubTextPartCollection.AddResult r)
        {
            if (r == SubTextPartCollection.AddResult.Success)
                return;

            string error = null;
            switch (r)
            {
                case SubTextPartCollection.AddResult.AlreadyExists:
                    error = CustomStrings.GetString("ERR_BLOCK_ALREADY_EXISTS");
                    break;
                case SubTextPartCollection.AddResult.UnknownError:
                    error = CustomStrings.GetString("ERR_BLOCK_UNKNOWN_ERROR");
                    break;
                case SubTextPartCollection.AddResult.InvalidSelection:
                    error = CustomStrings.GetString("ERR_BLOCK_NO_SELECTION");
                    break;
                case SubTextPartCollection.AddResult.OverlappingTextParts:
                    error = CustomStrings.GetString("ERR_BLOCK_OVERLAPPING");
                    break;
                case SubTextPartCollection.AddResult.InvalidPosition:
                    error = CustomStrings.GetString("ERR_BLOCK_POSITION_INVALID");
                    break;
                case SubTextPartCollection.AddResult.SelectionTooComplex:
                    error = CustomStrings.GetString("ERR_BLOCK_SELECTION_TOO_COMPLEX");
                    break;
            }

            if (error != null)
            {
                MessageBox.Show(Application.Current.MainWindow, error, null, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Enables the merge block gallery entries, other than the custom and highlight items, for
        /// the given state. The custom item also needs selected text and the edit button also needs
        /// CanEdit. Callers pass true only while an editor is tracked.
        /// </summary>
        private void SetSelectedContentControlId(bool mainTxTEditMode)
        {

            if (mainTxTEditMode) mainTxTEditMode |= ActiveObteZo.CanEdit && ActiveObteZo.TextFields.GetItem() != null;

            foreach (FrameworkElement ctrl in this.insertMergeBlockButton.Items)
            {
                if (ctrl != this.insertCustomMergeBlockItem
                    && ctrl != this.highlightMergeBlocksItem)
                    ctrl.IsEnabled = mainTxTEditMode;
            }

            this.insertCustomMergeBlockItem.IsEnabled = mainTxTEditMode && ActiveObteZo.Selection.Length > 0;
            this.editMergeBlocksButton.IsEnabled = mainTxTEditMode && ActiveObteZo.CanEdit;

        }

        #endregion
        #endregion

        #region fields and helpers

        /// <summary>
        /// Has-selection state seen by the last UpdateSelectionStates call, used to detect a
        /// change.
        /// </summary>
        bool _previousTextInTheFrame;

        /// <summary>
        /// Editor currently tracked; set only through ActiveObteZo, so subscriptions stay paired.
        /// </summary>
        ObteZo trackObteZo;

        /// <summary>
        /// Barcode or image frame remembered while columns exist. When set, merge field clicks
        /// rename this frame instead of inserting a field.
        /// </summary>
        FrameBase _frameForSpecialInsert;

        /// <summary>
        /// Fields start always highlighted and blocks highlighted when activated. Both modes apply
        /// to new items and to toggled ones.
        /// </summary>
        HighlightMode _mergefieldHighlightMode = HighlightMode.Always;
        HighlightMode _mergeBlockHighlightMode = HighlightMode.Activated;

        /// <summary>
        /// Descriptors of sidebar dependency properties; AddValueChanged on them gives change
        /// notification per sidebar instance.
        /// </summary>
        PropertyDescriptor _fieldNavigatorSidebar_IsPinned = DependencyPropertyDescriptor.FromProperty(
            Sidebar.IsPinnedProperty, typeof(Sidebar));
        PropertyDescriptor _fieldNavigatorSidebar_IsShown = DependencyPropertyDescriptor.FromProperty(
            Sidebar.IsShownProperty, typeof(Sidebar));
        PropertyDescriptor _fieldNavigatorSidebar_ContentLayout = DependencyPropertyDescriptor.FromProperty(
            Sidebar.ContentLayoutProperty, typeof(Sidebar));

        /// <summary>
        /// Recursively adds one entry per column, tagged with its dotted path from the master
        /// table, then one submenu per child table holding that table's columns and children. For
        /// example, master column Name gets Tag Name, and column Price of child Items gets
        /// Items.Price.
        /// </summary>
        private void AddFieldColumnBundleToItemCollection(
            DataColumnInfoCollection dataColumns,
            DataTableInfoCollection childTables,
            string prefix,
            ItemCollection itemCollection)
        {
            if (ResourceProvider.smallBitmap == null)
            {
                ResourceProvider.UpdateImageResources(ResourceBitmapDpi.X);
            }

            BitmapSource bmpResourceMergeFields = ResourceProvider.smallBitmap;

            foreach (DataColumnInfo dataColumn in dataColumns)
            {
                var item = new System.Windows.Controls.Ribbon.RibbonMenuItem();
                item.Header = dataColumn.Caption;
                item.Tag = prefix + dataColumn.Caption;
                item.ImageSource = ResourceProvider.bigBitmap;

                item.Click += RibbonButton_DeleteTextFieldUnderCaret_Click;

                itemCollection.Add(item);
            }

            foreach (DataTableInfo childTable in childTables)
            {
                var item = new System.Windows.Controls.Ribbon.RibbonMenuItem();
                item.Header = childTable.TableName;
                item.ImageSource = bmpResourceMergeFields;

                AddFieldColumnBundleToItemCollection(childTable.Columns,
                                                     childTable.ChildTables,
                                                     prefix + childTable.TableName + ".",
                                                     item.Items);

                itemCollection.Add(item);
            }
        }

        /// <summary>
        /// A barcode or image frame, while columns exist, switches the insert button to a frame
        /// column picker and remembers the frame. Any other frame leaves the button and the
        /// remembered frame unchanged, and no frame resets both.
        /// </summary>
        private void UpdateFrameSelection(FrameBase frame)
        {
            if (frame != null)
            {
                if (DataSourceManager.PossibleMergeFieldColumns.Count > 0 &&
                    (frame is BarcodeFrame || frame is Image))
                {
                    this.insertFieldButton.Label =
                        CustomStrings.GetString("LABEL_SelectFrameDataColumn");
                    this.insertFieldButton.ToolTipTitle =
                        CustomStrings.GetString("TOOLTIPTITLE_SelectFrameDataColumn");
                    this.insertFieldButton.ToolTipDescription =
                        CustomStrings.GetString("TOOLTIP_SelectFrameDataColumn");
                    this._frameForSpecialInsert = frame;
                    return;
                }
            }
            else
            {
                this._frameForSpecialInsert = null;

                this.insertFieldButton.Label =
                        CustomStrings.GetString("LABEL_InsertMergeField");
                this.insertFieldButton.ToolTipTitle =
                    CustomStrings.GetString("TOOLTIPTITLE_InsertMergeField");
                this.insertFieldButton.ToolTipDescription =
                    CustomStrings.GetString("TOOLTIP_InsertMergeField");
            }
        }

        /// <summary>
        /// Builds the adapter for the type name, matched case-insensitively, and gives it a doubled
        /// input position, non-editable content and the field highlight mode. NEXT is inserted at
        /// once; the others are inserted only after their dialog returns OK. Unknown types do
        /// nothing.
        /// </summary>
        private void AddField(string type)
        {
            if (ActiveObteZo != null)
            {
                FieldAdapter field = null;

                switch (type.ToUpper())
                {
                    case "IF":
                        field = new IfField();
                        break;
                    case "INCLUDETEXT":
                        field = new IncludeText();
                        break;
                    case "DATE":
                        // New DATE fields start with a two-digit day and month and a four-digit
                        // year, separated by dots.
                        field = new DateField() { Format = "dd.MM.yyyy" };
                        break;
                    case "NEXT":
                        field = new NextField();
                        break;
                    case "NEXTIF":
                        field = new NextIfField();
                        break;
                }

                if (field != null)
                {
                    field.ApplicationField.DoubledInputPosition = true;
                    field.ApplicationField.Editable = false;
                    field.ApplicationField.HighlightMode = this._mergefieldHighlightMode;

                    if (field is NextField ||
                        field.ShowDialog(
                        Application.Current.MainWindow,
                        this.FlowDirection == FlowDirection.RightToLeft) == DialogResult.OK)
                    {
                        this.ActiveObteZo.ApplicationFields.Add(field.ApplicationField);
                    }
                }
            }
        }

        /// <summary>
        /// mergeFieldSelected means the caret is in a field. Merge field entries need edit mode and
        /// no field, and special field items need only no field. Properties need a field that is
        /// not NEXT, and delete needs any field.
        /// </summary>
        private void SetUIStates(
            bool txGridEditMode,
            bool mergeFieldSelected,
            ApplicationField appField)
        {

            bool TextIsSelected =
                txGridEditMode && !mergeFieldSelected;

            this.mergeFieldCategory.IsEnabled = txGridEditMode;

            foreach (var item in this.mergeFieldGallery.Items)
            {
                RibbonMenuItem mergeItem = item as RibbonMenuItem;
                if (mergeItem != null)
                    mergeItem.IsEnabled = TextIsSelected;
            }
            this.insertCustomMergeFieldItem.IsEnabled = TextIsSelected;
            this.insertIfFieldItem.IsEnabled = !mergeFieldSelected;
            this.insertIncludeTextFieldItem.IsEnabled = !mergeFieldSelected;
            this.insertDateFieldItem.IsEnabled = !mergeFieldSelected;
            this.insertNextFieldItem.IsEnabled = !mergeFieldSelected;
            this.insertNextIfFieldItem.IsEnabled = !mergeFieldSelected;
            this.fieldPropertiesButton.IsEnabled = mergeFieldSelected
                                                           && appField != null
                                                           && appField.TypeName != "NEXT";
            this.deleteFieldButton.IsEnabled = mergeFieldSelected;
        }
        
            /// <summary>
            /// Names the field after the column and shows that name in guillemets, for example
            /// «Items.Price». The field settings match AddField, and an editor must be tracked.
            /// </summary>
            private void AddMergeField(MergeField mergeField, string dataColumn)
        {
            mergeField.Name = dataColumn;
            mergeField.Text = "«" + mergeField.Name + "»";

            mergeField.ApplicationField.Editable = false;
            mergeField.ApplicationField.HighlightMode = this._mergefieldHighlightMode;
            mergeField.ApplicationField.DoubledInputPosition = true;

            ActiveObteZo.ApplicationFields.Add(mergeField.ApplicationField);
        }

        /// <summary>
        /// The category follows CanEdit, while the entries and the custom block item need the
        /// passed mode and a caret in the main text.
        /// </summary>
        private void UpdateMergeBlockStates(Boolean txGridEditMode)
        {
            this.mergeBlockCategory.IsEnabled = ActiveObteZo.CanEdit;
            txGridEditMode &= ActiveObteZo.TextParts.GetItem() is MainText;

            foreach (var item in this.mergeBlockGallery.Items)
            {
                RibbonMenuItem mergeItem = item as RibbonMenuItem;
                if (mergeItem != null) 
                    mergeItem.IsEnabled = txGridEditMode;
            }

            this.insertCustomMergeBlockItem.IsEnabled = txGridEditMode;
        }

        #endregion
    }
}
