/*
 * Drives the mail-merge ribbon tab. It looks up its groups, buttons and menus, forwards clicks to
 * the editor bridge, and re-enables or rebuilds controls when the data source manager, the
 * application mode or the field at the cursor changes. Table and column menus are rebuilt from
 * scratch on each data-source event, with their fixed items kept at the end. Each generated item
 * carries a lowercase dotted path in Parameter; merge-field creation and the master-table check
 * marks work from that path. The constructor's wiring needs the control fields already assigned by
 * GetControlInstances, and RefreshFromDataSource replays the data-source handlers for data that is
 * already loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Overlays;
using NorvoZo.DocumentServer.DataSources;
using NorvoZo.Web;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;

namespace App.Ribbon
{
    /// <summary>
    /// Represents the DataSource tab.
    /// </summary>
    internal class MailMergeRibbonTab : RibbonTab
    {
        /// <summary>
        /// Taken from the bridge in the constructor; it stays null when the constructor returns
        /// early, and RefreshFromDataSource checks for that.
        /// </summary>
        private readonly DataSourceManager dataSourceManager;

        private RibbonGroup2 grpDataSource;
        private RibbonButton btnLoadDBScheme;
        private RibbonButton drpDnBtnSelectMasterTable;
        private RibbonMenu mnuSelectMasterTable;
        private RibbonButton btnEditDataRelations;

        private RibbonGroup2 grpMergeField;
        private RibbonButton drpDnBtnInsertMergeField;
        private RibbonMenu mnuInsertMergeField;
        /// <summary>
        /// This item and the next are kept at the bottom of the insert-merge-field menu whenever
        /// the menu is rebuilt.
        /// </summary>
        private RibbonMenuItem mnuItemInsertMergeField;
        private RibbonMenuItem mnuItemHighlightMergeFields;
        private RibbonButton drpDnBtnInsertSpecialField;
        private RibbonMenu mnuInsertSpecialField;
        private RibbonMenuItem mnuItemInsertIFField;
        private RibbonMenuItem mnuItemInsertInclTxtField;
        private RibbonMenuItem mnuItemInsertDateField;
        private RibbonMenuItem mnuItemInsertNextField;
        private RibbonMenuItem mnuItemInsertNextIfField;
        private RibbonButton btnFieldProperties;
        private RibbonButton btnDeleteField;

        private RibbonGroup2 grpMergeBlock;
        private RibbonButton drpDnBtnInsertMergeBlock;
        private RibbonMenu mnuInsertMergeBlock;
        /// <summary>
        /// This item and the next are kept at the bottom of the insert-merge-block menu whenever
        /// the menu is rebuilt.
        /// </summary>
        private RibbonMenuItem mnuItemInsertMergeBlock;
        private RibbonMenuItem mnuItemHighlightMergeBlocks;
        private RibbonButton btnEditMergeBlocks;

        private RibbonGroup2 grpView;
        private RibbonButton tglBtnFieldNavigation;

        private RibbonGroup2 grpMailMergePreview;
        private RibbonButton btnCloseReportingPreview;

        private RibbonGroup2 grpPreviewNav;
        private RibbonButton btnFirstRecord;
        private RibbonButton btnPrevRecord;
        private RibbonButton btnNextRecord;
        private RibbonButton btnLastRecord;

        private RibbonGroup2 grpMailMergeFinish;
        private RibbonButton btnPreviewMergeResults;

        /// <summary>
        /// True until OnDataTablesChanged first runs. While it is true, RefreshFromDataSource
        /// replays the data-source handlers; afterwards that method does nothing.
        /// </summary>
        private bool m_awaitingDataTables = true;

        internal MailMergeRibbonTab(Dictionary<string, object> tags, EditorBridge txWrapper, int? id) : base(tags, txWrapper, id)
        {
            if (tags == null)
                throw new ArgumentNullException();

            if (txWrapper == null)
                throw new ArgumentNullException();

            // Without an editor control the tab gets no data source manager and no event wiring.
            if (m_tx == null)
                return;

            dataSourceManager = m_txWrapper.DataSources;

            // Wiring dereferences the control fields, so GetControlInstances must have filled them
            // in by this point.
            WireControlEvents();

            SubscribeDataSourceEvents();

            RegisterEditDependentControls();
        }

        /// <summary>
        /// Setting this changes only the toggle state. Unlike a click, it does not ask for the
        /// sidebar to be shown or hidden.
        /// </summary>
        public bool IsFieldNavigationChecked
        {
            get { return tglBtnFieldNavigation.IsToggled; }
            set { tglBtnFieldNavigation.IsToggled = value; }
        }

        private void SubscribeDataSourceEvents()
        {
            dataSourceManager.DataTablesChanged += OnDataTablesChanged;
            dataSourceManager.MasterDataTableInfoChanged += OnMasterDataTableInfoChanged;
            dataSourceManager.PossibleMergeBlockTablesChanged += OnPossibleMergeBlockTablesChanged;
            dataSourceManager.PossibleMergeFieldColumnsChanged += OnPossibleMergeFieldColumnsChanged;
            dataSourceManager.IsMergingPossibleChanged += OnIsMergingPossibleChanged;

            // Read-only relations turn the edit-relations button off through
            // UpdateDataRelationsState.
            m_txWrapper.HasReadOnlyDataRelationsChanged += (s, e) => UpdateDataRelationsState();

            m_txWrapper.ApplicationModeChanged += (s, e) => UpdateApplicationModeGroups();
            m_txWrapper.RecordLoaded += (s, e) => UpdateRecordNavigation();

            // Entering or leaving a field reruns UpdateFieldSelectionState, so the properties,
            // delete and insert buttons follow the field under the cursor.
            m_tx.TextFieldEntered += (s, e) => UpdateFieldSelectionState();
            m_tx.TextFieldLeft += (s, e) => UpdateFieldSelectionState();

            // Keeps the field navigation toggle in step when the sidebar is closed by other means.
            m_txWrapper.SideBarClosed += OnSideBarClosed;
        }

        private void WireControlEvents()
        {

            btnLoadDBScheme.Clicked += (s, e) =>
            {
                m_txWrapper.ᜀ(FileType.DataBase);
            };

            btnEditDataRelations.Clicked += (s, e) =>
            {
                m_txWrapper.ShowDataRelationsDialog();
            };

            btnFieldProperties.Clicked += (s, e) =>
            {
                m_txWrapper.ᜥ();
            };

            // Each insert or delete action reruns UpdateFieldSelectionState right away, so the
            // buttons match whatever field is now at the cursor.
            mnuItemInsertMergeField.Selected += (s, e) =>
            {
                m_txWrapper.ᜀ(HTMLDialogType.MergeFieldDialog);
                UpdateFieldSelectionState();
            };

            // Only the flag is flipped here. The menu's check mark is synced from it in
            // OnInsertMergeFieldMenuOpening the next time the menu opens.
            mnuItemHighlightMergeFields.Selected += (s, e) =>
            {
                m_txWrapper.HighlightMergeFields = !m_txWrapper.HighlightMergeFields;
            };

            mnuItemInsertIFField.Selected += (s, e) =>
            {
                m_txWrapper.ᜀ(HTMLDialogType.IfFieldDialog);
                UpdateFieldSelectionState();
            };

            mnuItemInsertInclTxtField.Selected += (s, e) =>
            {
                m_txWrapper.ᜀ(HTMLDialogType.IncludeTextFieldDialog);
                UpdateFieldSelectionState();
            };

            mnuItemInsertDateField.Selected += (s, e) =>
            {
                m_txWrapper.ᜀ(HTMLDialogType.DateFieldDialog);
                UpdateFieldSelectionState();
            };

            mnuItemInsertNextField.Selected += (s, e) =>
            {
                m_txWrapper.InsertNextField();
                UpdateFieldSelectionState();
            };

            mnuItemInsertNextIfField.Selected += (s, e) =>
            {
                m_txWrapper.ᜀ(HTMLDialogType.NextIfFieldDialog);
                UpdateFieldSelectionState();
            };

            btnDeleteField.Clicked += (s, e) =>
            {
                m_txWrapper.DeleteApplicationField();
                UpdateFieldSelectionState();
            };

            tglBtnFieldNavigation.Clicked += OnFieldNavigationClicked;

            mnuItemInsertMergeBlock.Selected += (s, e) =>
            {
                m_txWrapper.ShowMergeBlockNameDialog();
            };

            // Only the flag is flipped here. The check mark is synced in
            // OnInsertMergeBlockMenuOpening the next time the menu opens.
            mnuItemHighlightMergeBlocks.Selected += (s, e) =>
            {
                m_txWrapper.HighlightMergeBlocks = !m_txWrapper.HighlightMergeBlocks;
            };

            btnEditMergeBlocks.Clicked += (s, e) =>
            {
                m_txWrapper.ShowMergeFieldDialog();
            };

            // Group visibility is not changed here; UpdateApplicationModeGroups sets it when
            // ApplicationModeChanged is raised.
            btnPreviewMergeResults.Clicked += (s, e) =>
            {
                m_txWrapper.SetApplicationMode2(ApplicationMode.MailMergePreview);
            };

            btnCloseReportingPreview.Clicked += (s, e) =>
            {
                m_txWrapper.SetApplicationMode2(ApplicationMode.Normal);
            };

            // Whether each of these four buttons is enabled is decided by UpdateRecordNavigation
            // on every RecordLoaded.
            btnFirstRecord.Clicked += (s, e) =>
            {
                m_txWrapper.NavigatePreview(MailMergeNavButton.First);
            };

            btnLastRecord.Clicked += (s, e) =>
            {
                m_txWrapper.NavigatePreview(MailMergeNavButton.Last);
            };

            btnNextRecord.Clicked += (s, e) =>
            {
                m_txWrapper.NavigatePreview(MailMergeNavButton.Next);
            };

            btnPrevRecord.Clicked += (s, e) =>
            {
                m_txWrapper.NavigatePreview(MailMergeNavButton.Previous);
            };

            // The opening handlers sync check marks and enabled states just before a menu is
            // shown.
            mnuInsertMergeField.Opening += OnInsertMergeFieldMenuOpening;
            mnuInsertMergeBlock.Opening += OnInsertMergeBlockMenuOpening;
        }

        /// <summary>
        /// ClearItems removes the fixed items too, so they are captured first and added again after
        /// the column and child-table items, which keeps them at the bottom. Top-level entries come
        /// from the possible merge-field columns, and child tables of the master table become
        /// submenus.
        /// </summary>
        private void OnPossibleMergeFieldColumnsChanged(object sender, EventArgs e)
        {
            var fixedItems = new List<RibbonMenuItem>() {
              mnuItemInsertMergeField,
              mnuItemHighlightMergeFields
            };

            mnuInsertMergeField.ClearItems();
            // Reads MasterDataTableInfo.ChildTables, so master table info must be set when this
            // runs.
            PopulateMenu(mnuInsertMergeField, dataSourceManager.PossibleMergeFieldColumns, dataSourceManager.MasterDataTableInfo.ChildTables);

            mnuInsertMergeField.AddItems(fixedItems);
        }

        /// <summary>
        /// Each possible merge-block table becomes a flat item with no submenu. The fixed items are
        /// added last, for the same reason as in OnPossibleMergeFieldColumnsChanged.
        /// </summary>
        private void OnPossibleMergeBlockTablesChanged(object sender, EventArgs e)
        {
            var tableItems = new List<RibbonMenuItem>();
            var fixedItems = new List<RibbonMenuItem>() {
              mnuItemInsertMergeBlock,
              mnuItemHighlightMergeBlocks
            };

            mnuInsertMergeBlock.ClearItems();

            foreach (var table in dataSourceManager.PossibleMergeBlockTables)
            {
                var tableItem = CreateTableItem(table, false, false);
                tableItems.Add(tableItem);
                // foreach gives each iteration its own table variable, so each item inserts the
                // block for its own table name.
                tableItem.Selected += (s, args) =>
                {
                    m_txWrapper.InsertMergeBlock(table.TableName);
                };
            }

            mnuInsertMergeBlock.AddItems(tableItems);
            mnuInsertMergeBlock.AddItems(fixedItems);
        }

        private void OnMasterDataTableInfoChanged(object sender, EventArgs e)
        {
            var masterTableName = dataSourceManager.MasterDataTableInfo.TableName;

            foreach (RibbonMenuItem item in mnuSelectMasterTable.ItemsByName.Values)
            {
                // Item parameters are lowercased by createPath, which is why the compare ignores
                // case. For example, an item with Parameter "customers" is checked when the master
                // table is named "Customers". Every other item is unchecked.
                item.IsChecked = string.Compare(item.Parameter, masterTableName, StringComparison.OrdinalIgnoreCase) == 0;
            }
        }

        private void OnIsMergingPossibleChanged(object sender, EventArgs e)
        {
            // UpdateDataRelationsState sets these two controls from the same flag in the same way.
            drpDnBtnSelectMasterTable.Enabled = btnPreviewMergeResults.Enabled = dataSourceManager.IsMergingPossible;
        }

        private void OnDataTablesChanged(object sender, EventArgs e)
        {
            // Once any table list has arrived, later RefreshFromDataSource calls stop replaying.
            // The check there is only at its start, so a replay that is already running still
            // finishes.
            m_awaitingDataTables = false;

            var tableItems = new List<RibbonMenuItem>();

            mnuSelectMasterTable.ClearItems();

            foreach (var table in dataSourceManager.DataTables)
            {
                // Master-table items have no submenu and no parent path, so their Parameter is
                // just the lowercased table name that OnMasterDataTableInfoChanged matches
                // against.
                var tableItem = CreateTableItem(table, false, true);
                tableItems.Add(tableItem);
                tableItem.Selected += (s, args) =>
                {
                    m_txWrapper.SetMasterDataTable(table.TableName);
                };
            }

            mnuSelectMasterTable.AddItems(tableItems);

            // The edit-relations button depends on whether any tables exist, so it is refreshed
            // after the table list changes.
            UpdateDataRelationsState();
        }

        private void OnInsertMergeBlockMenuOpening(object sender, EventArgs e)
        {
            // When a field is at the cursor, every merge-block item except the highlight toggle is
            // disabled. The toggle stays usable and has its check mark synced.
            var noFieldSelected = m_txWrapper.ApplicationFields.GetItem() == null;

            foreach (var item in mnuInsertMergeBlock.ItemsByName.Values)
            {
                if (item != mnuItemHighlightMergeBlocks)
                {
                    item.Enabled = noFieldSelected;
                }
            }

            mnuItemHighlightMergeBlocks.IsChecked = m_txWrapper.HighlightMergeBlocks;
        }

        private void OnInsertMergeFieldMenuOpening(object sender, EventArgs e)
        {
            mnuItemHighlightMergeFields.IsChecked = m_txWrapper.HighlightMergeFields;
        }

        private void OnFieldNavigationClicked(object sender, EventArgs e)
        {
            // The toggle is flipped by hand, and its new state is passed on as the show or hide
            // request for the field navigator sidebar.
            tglBtnFieldNavigation.IsToggled = !tglBtnFieldNavigation.IsToggled;

            OnRequestShowSidebar(SideBarType.FieldNavigator, tglBtnFieldNavigation.IsToggled);
        }

        private void OnSideBarClosed(object sender, GenericEventArgs<SideBarType> e)
        {
            // When other sidebars close, the toggle is left alone.
            if (e.Value == SideBarType.FieldNavigator)
            {
                tglBtnFieldNavigation.IsToggled = false;
            }
        }

        /// <summary>
        /// Populates the menu with items for the specified columns and nested tables.
        /// </summary>
        /// <param name="menu">the parent menu item</param>
        private void PopulateMenu(RibbonMenu menu, DataColumnInfoCollection columns, DataTableInfoCollection dataTables)
        {
            // Every item in this menu is prefixed with the Parameter of the menu's ItemTemplate.
            // With no template, names stand alone.
            string path = menu.ItemTemplate?.Parameter;

            var items = columns.Select(c => CreateColumnItem(menu, c)).ToArray();

            menu.AddItems(items);

            // Child tables get their own submenus, so CreateTableItem and PopulateMenu recurse
            // once per level of nested child tables and stop where ChildTables is empty.
            var tables = dataTables.Select(t => CreateTableItem(t, true, false, path)).ToArray();

            menu.AddItems(tables);
        }

        /// <summary>
        /// Creates a menu item from the specified column info that inserts a merge field when selected.
        /// </summary>
        /// <param name="menu">the parent menu item</param>
        /// <param name="column">the column</param>
        private RibbonMenuItem CreateColumnItem(RibbonMenu menu, DataColumnInfo column)
        {
            var path = createPath(menu.ItemTemplate?.Parameter, column.ColumnName);

            // The id combines the menu name, the path with dots turned into underscores, and a
            // random number from 100000000 to 999999998 with no separator. For path
            // orders.itemname this gives something like
            // mnuItm_mnuInsertMergeField_orders_itemname123456789.
            var result = new RibbonMenuItem($"mnuItm_{menu.Name}_{path.Replace('.', '_')}{m_rnd.Next(100000000, 999999999)}", column.ColumnName, m_txWrapper, this, menu.ItemTemplate)
            {
                SmallImageResourceName = "mergeField",
                Parameter = path
            };

            // The path is read back from the sender's Parameter, so a nested column passes its
            // full dotted path, such as orders.itemname, to CreateMergeField.
            result.Selected += (sender, e) =>
            {
                m_txWrapper.CreateMergeField(((RibbonMenuItem)sender).Parameter);
            };

            return result;
        }

        /// <summary>
        /// Creates a menu item for a data table, optionally with a submenu holding an item for each column and nested table of the table.
        /// </summary>
        /// <param name="dataTable">the table</param>
        /// <param name="hasSubMenue">when this is true, addes a submenu to the menu item</param>
        private RibbonMenuItem CreateTableItem(DataTableInfo dataTable, bool hasSubMenue, bool isMasterTableItem, string path = null)
        {
            // path is the parent's prefix. With no prefix, Parameter is only the lowercased table
            // name.
            var ribbonPath = createPath(path, dataTable.TableName);
            var innberId = $"mnuItm_{ribbonPath.Replace('.', '_')}{m_rnd.Next(100000000, 999999999)}";
            var tableItem = new RibbonMenuItem(innberId, dataTable.TableName, m_txWrapper, this, null)
            {
                SmallImageResourceName = "table",
                Parameter = ribbonPath
            };

            if (hasSubMenue)
            {
                // The submenu is built with tableItem, whose Parameter holds ribbonPath, and the
                // submenu's id is the item id prefixed with mnu_.
                var dataTables = new RibbonMenu($"mnu_{innberId}", RibbonMenuItemSize.Small, m_txWrapper, this, tableItem)
                {
                    UseScrollWorkaround = true
                };

                PopulateMenu(dataTables, dataTable.Columns, dataTable.ChildTables);
                tableItem.Menu = dataTables;
            }

            return tableItem;
        }

        /// <summary>
        /// Returns a "path" string for a potentially nested data column or table info from the parent tables name and the columns name.
        /// </summary>
        private static string createPath(string path, string name)
        {
            // Only the new name is lowercased; the prefix is kept as passed. For example,
            // createPath("orders", "ItemName") gives "orders.itemname", and createPath(null,
            // "Customers") gives "customers".
            if (!string.IsNullOrEmpty(path))
                return $"{path}.{name.ToLower()}";

            return name.ToLower();
        }

        /// <summary>
        /// Recomputes the enabled and visible states from current bridge and data-source values
        /// without rebuilding any menu.
        /// </summary>
        public void RefreshAll()
        {
            UpdateDataRelationsState();
            UpdateFieldSelectionState();
            UpdateRecordNavigation();
            UpdatePreviewButton();
            UpdateApplicationModeGroups();
        }

        /// <summary>
        /// Replays each data-source handler for data the manager already holds, in this order:
        /// tables, master table, block tables, field columns, then the merging flag. Null or empty
        /// collections are skipped, while the merging flag is applied whenever the method gets past
        /// its first check.
        /// </summary>
        public void RefreshFromDataSource()
        {
            if (!m_awaitingDataTables || dataSourceManager == null)
                return;

            if (dataSourceManager.DataTables != null && dataSourceManager.DataTables.Count > 0)
                OnDataTablesChanged(dataSourceManager, EventArgs.Empty);

            if (dataSourceManager.MasterDataTableInfo != null)
                OnMasterDataTableInfoChanged(dataSourceManager, EventArgs.Empty);

            if (dataSourceManager.PossibleMergeBlockTables != null && dataSourceManager.PossibleMergeBlockTables.Count > 0)
                OnPossibleMergeBlockTablesChanged(dataSourceManager, EventArgs.Empty);

            if (dataSourceManager.PossibleMergeFieldColumns != null && dataSourceManager.PossibleMergeFieldColumns.Count > 0)
                OnPossibleMergeFieldColumnsChanged(dataSourceManager, EventArgs.Empty);

            OnIsMergingPossibleChanged(dataSourceManager, EventArgs.Empty);
        }

        private void UpdateApplicationModeGroups()
        {
            // The preview groups show only in MailMergePreview and the editing groups only in
            // Normal; in any other mode both sets are hidden.
            grpPreviewNav.Visible = grpMailMergePreview.Visible = m_txWrapper.ApplicationMode == ApplicationMode.MailMergePreview;

            grpDataSource.Visible = grpMailMergeFinish.Visible = grpMergeBlock.Visible = grpMergeField.Visible = grpView.Visible = m_txWrapper.ApplicationMode == ApplicationMode.Normal;
        }

        private void UpdateRecordNavigation()
        {
            var recordCount = m_txWrapper.RecordCount;
            var recordIndex = m_txWrapper.CurrentRecordIndex;
            // Navigation is available only when there is at least one record and a current index.
            var isInPreviewMode = recordCount != null && recordCount != 0 && m_txWrapper.CurrentRecordIndex != null;

            // With 5 records, index 0 enables only Next and Last, index 4 enables only First and
            // Previous, and index 2 enables all four.
            btnLastRecord.Enabled = isInPreviewMode && recordCount - 1 != recordIndex;
            btnFirstRecord.Enabled = isInPreviewMode && recordIndex != 0;
            btnPrevRecord.Enabled = isInPreviewMode && recordIndex > 0;
            btnNextRecord.Enabled = isInPreviewMode && recordCount - 1 > recordIndex;
        }

        private void UpdateDataRelationsState()
        {
            drpDnBtnSelectMasterTable.Enabled = btnPreviewMergeResults.Enabled = dataSourceManager.IsMergingPossible;
            // Editing relations needs writable relations and at least one data table.
            btnEditDataRelations.Enabled = !m_txWrapper.HasReadOnlyDataRelations && dataSourceManager.DataTables.Count > 0;
        }

        public void UpdateFieldSelectionState()
        {
            // The result is used through dynamic, so FieldType and Details are looked up at run
            // time.
            dynamic details = m_txWrapper.ApplicationFields.GetItem().GetDetails();
            var fieldType = details.FieldType;
            var field = details.Details;

            // A field at the cursor enables Delete, enables Properties only when the field's type
            // is known, and turns the insert commands off; with no field the reverse holds.
            if (field != null)
            {
                btnFieldProperties.Enabled = fieldType != null;
                btnDeleteField.Enabled = true;

                EnableInsertFieldCommands(false);
            }
            else
            {
                btnFieldProperties.Enabled = btnDeleteField.Enabled = false;
                EnableInsertFieldCommands(true);
            }
        }

        /// <summary>
        /// Enabled the "insert field" commands depending on <paramref name="enabled"/>
        /// </summary>
        /// <param name="enabled"></param>
        private void EnableInsertFieldCommands(bool enabled = true)
        {
            // The merge-field and special-field dropdowns are always switched together.
            drpDnBtnInsertMergeField.Enabled = drpDnBtnInsertSpecialField.Enabled = enabled;
        }

        private void UpdatePreviewButton()
        {
            // Unlike UpdateDataRelationsState, this leaves the master-table dropdown unchanged.
            btnPreviewMergeResults.Enabled = dataSourceManager.IsMergingPossible;
        }

        private void RegisterEditDependentControls()
        {
            m_canEditDependentControls.AddRange(new RibbonControl[]
            {
                    btnEditMergeBlocks,
                    grpMergeField,
                    mnuItemInsertMergeBlock
            });
        }

        /// <summary>
        /// Looks up every control field by its name within its group's Sections or Popups, or
        /// within a menu. These strings are the lookup keys, so renaming a control in the ribbon
        /// layout means changing its string here as well.
        /// </summary>
        protected override void GetControlInstances()
        {
            grpDataSource = Groups["ribbonGroupDataSource"];
            btnLoadDBScheme = grpDataSource.Sections["btnLoadDBScheme"];
            drpDnBtnSelectMasterTable = grpDataSource.Sections["drpDnBtnSelectMasterTable"];
            mnuSelectMasterTable = grpDataSource.Popups["mnuSelectMasterTable"];
            btnEditDataRelations = grpDataSource.Sections["btnEditDataRelations"];

            grpMergeField = Groups["ribbonGroupMergeField"];
            drpDnBtnInsertMergeField = grpMergeField.Sections["drpDnBtnInsertMergeField"];
            mnuInsertMergeField = grpMergeField.Popups["mnuInsertMergeField"];
            mnuItemInsertMergeField = mnuInsertMergeField["mnuItemInsertMergeField"];
            mnuItemHighlightMergeFields = mnuInsertMergeField["mnuItemHighlightMergeFields"];
            drpDnBtnInsertSpecialField = grpMergeField.Sections["drpDnBtnInsertSpecialField"];
            mnuInsertSpecialField = grpMergeField.Popups["mnuInsertSpecialField"];
            mnuItemInsertIFField = mnuInsertSpecialField["mnuItemInsertIFField"];
            mnuItemInsertInclTxtField = mnuInsertSpecialField["mnuItemInsertInclTxtField"];
            mnuItemInsertDateField = mnuInsertSpecialField["mnuItemInsertDateField"];
            mnuItemInsertNextField = mnuInsertSpecialField["mnuItemInsertNextField"];
            mnuItemInsertNextIfField = mnuInsertSpecialField["mnuItemInsertNextIfField"];
            btnFieldProperties = grpMergeField.Sections["btnFieldProperties"];
            btnDeleteField = grpMergeField.Sections["btnDeleteField"];

            grpMergeBlock = Groups["ribbonGroupMergeBlock"];
            drpDnBtnInsertMergeBlock = grpMergeBlock.Sections["drpDnBtnInsertMergeBlock"];
            mnuInsertMergeBlock = grpMergeBlock.Popups["mnuInsertMergeBlock"];
            mnuItemInsertMergeBlock = mnuInsertMergeBlock["mnuItemInsertMergeBlock"];
            mnuItemHighlightMergeBlocks = mnuInsertMergeBlock["mnuItemHighlightMergeBlocks"];
            btnEditMergeBlocks = grpMergeBlock.Sections["btnEditMergeBlocks"];

            grpView = Groups["ribbonGroupView"];
            tglBtnFieldNavigation = grpView.Sections["tglBtnFieldNavigation"];

            grpMailMergePreview = Groups["ribbonGroupMailMergePreview"];
            btnCloseReportingPreview = grpMailMergePreview.Sections["btnCloseReportingPreview"];

            grpPreviewNav = Groups["ribbonGroupPreviewNav"];
            btnFirstRecord = grpPreviewNav.Sections["btnFirstRecord"];
            btnPrevRecord = grpPreviewNav.Sections["btnPrevRecord"];
            btnNextRecord = grpPreviewNav.Sections["btnNextRecord"];
            btnLastRecord = grpPreviewNav.Sections["btnLastRecord"];

            grpMailMergeFinish = Groups["ribbonGroupMailMergeFinish"];
            btnPreviewMergeResults = grpMailMergeFinish.Sections["btnPreviewMergeResults"];
        }
    }
}
