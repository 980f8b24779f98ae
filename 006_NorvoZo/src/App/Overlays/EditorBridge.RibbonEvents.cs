/*
 * Routes commands that the client sends for the ribbon, the sidebar and overlay controls to the
 * editor objects held by this partial class, and builds and inserts charts. Most ribbon handlers
 * deserialize a JSON string into an event-info object, look up the target tab by its tabName in
 * ribbonTabs, and pass the event on; malformed JSON or an unknown tab drops the event. Sidebar
 * handlers share sideBarState: they update the check flags on the review and mail merge tabs, send
 * the show-sidebar command, and open or close the field navigator and comments panels through the
 * fieldNavOpen and commentsOpen flags. Mail merge preview hides every tab except mailMergeTab and
 * records the hidden ones in ribbonTabList so they can be restored later. The chart code builds
 * one ribbon menu per chart category and creates new charts with default styling, wrapped in a
 * ChartFrame.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms.DataVisualization.Charting;
using App.Ribbon;
using ClientDialogs;
using Frames;
using NorvoZo;
using NorvoZo.DataVisualization;
using static NorvoZo.ImageProvider;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Properties;
using NorvoZo.Web.Server.Process.Ribbon;
using NorvoZo.Web.Server.Process.Sidebars;
using Extensions = NorvoZo.Web.Server.Process.Extensions;

namespace App.Overlays
{
	internal partial class EditorBridge
	{
    
    #region Private Methods
    
    #region Ribbon

    #region Auxiliary Methods

        /// <summary>
        /// Runs once the ribbon is ready. It sets which tabs are visible and sends the input
        /// position before telling the client that the tabs are loaded, then syncs the sidebar
        /// state.
        /// </summary>
        private void OnRibbonLoaded()
        {
            // The table-layout and formula tabs are shown only while All.Tables.GetItem() returns
            // an item; with no current table both stay hidden.
            bool bTablesVisible = this.All.Tables.GetItem() != null;
            tableLayoutTab.Visible = formulaTab.Visible = bTablesVisible;
            SendInputPosition();

            // inform the client that the ribbon tabs has been loaded
            this.SendCommand(ServerCommand.RibbonTabsLoaded);
            
            sideBarState.UpdateState();
        }

        /// <summary>
        /// Toggles between the full ribbon and a ribbon with only the mail merge tab. ribbonTabList
        /// is the only memory of which tabs were visible before preview, and it connects the two
        /// branches.
        /// </summary>
        void OnMailMergePreviewChanged(object sender, EventArgs e)
        {
            if (ApplicationMode == ApplicationMode.MailMergePreview)
            {
                // Clearing first makes the list hold only the tabs that are visible at this
                // moment.
                ribbonTabList.Clear();

                // show only the mail merge ribbon tab if the application mode is 'MailMergePreview'

                foreach (NorvoZo.Web.Server.Process.Ribbon.RibbonTab ribbonTab in ribbonTabs.Values)
                {
                    // The tab's visibility is recorded before the next line overwrites it, so
                    // these two statements must stay in this order.
                    if (ribbonTab.Visible)
                        ribbonTabList.Add(ribbonTab);

                    // This is a reference comparison with mailMergeTab. Example: with Home
                    // visible, Table hidden and MailMerge visible, the list becomes [Home,
                    // MailMerge] and only MailMerge stays shown.
                    ribbonTab.Visible = (ribbonTab == mailMergeTab);
                }
            }
            else
            {
                // Leaving preview makes every recorded tab visible again. In the example, Home and
                // MailMerge reappear and Table stays hidden, because it was never recorded.
                foreach (NorvoZo.Web.Server.Process.Ribbon.RibbonTab ribbonTab in ribbonTabList)
                    ribbonTab.Visible = true;

                ribbonTabList.Clear();
            }
        }

        /// <summary>
        /// The Handle*Event methods below follow this same pattern: deserialize the JSON, ignore
        /// the event if deserialization throws, find the tab by tabName, and forward the event type
        /// and data unchanged to the tab's own processing method.
        /// </summary>
        private void HandleRibbonMenuEvent(RibbonMenuEventType eventType, String eventData)
        {
            // deserialize JSON data string
            RibbonMenu.RibbonMenuEventInfo  data = null;
            try
            {
                data = m_jsSerializer.Deserialize<RibbonMenu.RibbonMenuEventInfo>(eventData);
            }
            catch 
            {
                // Malformed JSON is dropped without a log entry. HandleRibbonTabCommand, by
                // contrast, writes such failures to the console.
                return;
            }
            
            // if the tab that should process the event does not exist -> exit
            if (!ribbonTabs.ContainsKey(data.tabName))
                return;

            // get the ribbon tab from dictionary
            NorvoZo.Web.Server.Process.Ribbon.RibbonTab  ribbonTab = ribbonTabs[data.tabName];
            
			// call the ProcessRibbonMenuEvent() method of the ribbon tab class
			ribbonTab.ProcessRibbonMenuEvent(eventType, data);

        }

        /// <summary>
        /// Button events from the client are forwarded to ProcessButtonEvent on the tab named in
        /// the payload, and the eventType passes through unchanged.
        /// </summary>
        private void HandleRibbonButtonEvent(RibbonButtonEventType eventType, String eventData)
        {
            // deserialize JSON data string
            NorvoZo.Web.Server.Process.Ribbon.RibbonTab.RibbonButtonEventInfo data = null;
			try
			{
				data = m_jsSerializer.Deserialize<NorvoZo.Web.Server.Process.Ribbon.RibbonTab.RibbonButtonEventInfo>(eventData);
			}
			catch
			{
				return;
			}
			
			// if the tab that should process the event does not exist -> exit
			if (!ribbonTabs.ContainsKey(data.tabName))
				return;

			// get the ribbon tab from dictionary
			var ribbonTab = ribbonTabs[data.tabName];
			
			// call the ProcessButtonEvent() method of the ribbon tab class
			ribbonTab.ProcessButtonEvent(eventType, data);
        }

		/// <summary>
		/// Text box events follow the same steps as menu and button events, forwarded to
		/// ProcessTextBoxEvent on the owning tab.
		/// </summary>
		private void HandleRibbonTextBoxEvent(RibbonTextBoxEventType eventType, string eventData)
		{
			// deserialize JSON data string
			NorvoZo.Web.Server.Process.Ribbon.RibbonTab.RibbonTextBoxEventInfo data = null;
			try
			{
				data = m_jsSerializer.Deserialize<NorvoZo.Web.Server.Process.Ribbon.RibbonTab.RibbonTextBoxEventInfo>(eventData);
			}
			catch
			{
				return;
			}
			
			// if the tab that should process the event does not exist -> exit
			if (!ribbonTabs.ContainsKey(data.tabName))
				return;

			// get the ribbon tab from dictionary
			var ribbonTab = ribbonTabs[data.tabName];
			
			// call the ProcessTextBoxEvent() method of the ribbon tab class
			ribbonTab.ProcessTextBoxEvent(eventType, data);
		}

		/// <summary>
		/// There is no event-type argument here. The deserialized RibbonPropertyChangedEventInfo
		/// alone describes the check box change that the tab applies.
		/// </summary>
		private void HandleCheckBoxPropertyChanged(string eventData)
		{
			// deserialize JSON data string
			NorvoZo.Web.Server.Process.Ribbon.RibbonTab.RibbonPropertyChangedEventInfo eventInfo = null;
			try
			{
				eventInfo = m_jsSerializer.Deserialize<NorvoZo.Web.Server.Process.Ribbon.RibbonTab.RibbonPropertyChangedEventInfo>(eventData);
			}
			catch
			{
				return;
			}

			// if the tab that should process the event does not exist -> exit
			if (!ribbonTabs.ContainsKey(eventInfo.tabName))
				return;

			// get the ribbon tab from dictionary
			var ribbonTab = ribbonTabs[eventInfo.tabName];

			// call the ProcessCheckBoxPropertyChangedEvent() method of the ribbon tab class
			ribbonTab.ProcessCheckBoxPropertyChangedEvent(eventInfo);
		}

		/// <summary>
		/// List box events are forwarded to ProcessListBoxEvent on the tab named in the payload,
		/// and ignored if that tab is not registered.
		/// </summary>
		private void HandleListBoxEvent(ListBoxEventType eventType, String eventData)
		{
			// deserialize JSON data string
			NorvoZo.Web.Server.Process.Ribbon.RibbonTab.ListBoxEventInfo data = null;
			try
			{
				data = m_jsSerializer.Deserialize<NorvoZo.Web.Server.Process.Ribbon.RibbonTab.ListBoxEventInfo>(eventData);
			}
			catch
			{
				return;
			}

			// if the tab that should process the event does not exist -> exit
			if (!ribbonTabs.ContainsKey(data.tabName))
				return;

			// get the ribbon tab from dictionary
			var ribbonTab = ribbonTabs[data.tabName];

			// call the ProcessListBoxEvent() method of the ribbon tab class
			ribbonTab.ProcessListBoxEvent(eventType, data);
		}
		/// <summary>
		/// Ribbon combo box events use InputControlEventType, the same enum that
		/// ProcessOverlayControlEvent uses for overlay combo boxes. Here, though, they are routed
		/// to a ribbon tab rather than an overlay control.
		/// </summary>
		private void HandleComboBoxEvent(InputControlEventType eventType, string eventData)
		{
			// deserialize JSON data string
			NorvoZo.Web.Server.Process.Ribbon.RibbonTab.ComboBoxEventInfo data = null;
			try
			{
				data = m_jsSerializer.Deserialize<NorvoZo.Web.Server.Process.Ribbon.RibbonTab.ComboBoxEventInfo>(eventData);
			}
			catch
			{
				return;
			}

			// if the tab that should process the event does not exist -> exit
			if (!ribbonTabs.ContainsKey(data.tabName))
				return;

			// get the ribbon tab from dictionary
			var ribbonTab = ribbonTabs[data.tabName];

			// call the ProcessComboBoxEvent() method of the ribbon tab class
			ribbonTab.ProcessComboBoxEvent(eventType, data);
		}
    #endregion

        /// <summary>
        /// Paragraph structure level entries are handled like the other ribbon events: deserialize,
        /// look up the tab, then forward to ProcessParagraphStructureLevelEntryEvent.
        /// </summary>
        void HandleParagraphStructureEvent(ParagraphStructureLevelEntryEventType eventType, string eventData)
        {
            NorvoZo.Web.Server.Process.Ribbon.RibbonTab.ParagraphStructureLevelEntryEventInfo data = null;
            try
            {
                data = m_jsSerializer
                    .Deserialize<NorvoZo.Web.Server.Process.Ribbon.RibbonTab.ParagraphStructureLevelEntryEventInfo>(eventData);
            }
            catch
            {
                return;
            }

            // if the tab that should process the event does not exist -> exit
            if (!ribbonTabs.ContainsKey(data.tabName))
                return;

            // get the ribbon tab from dictionary
            NorvoZo.Web.Server.Process.Ribbon.RibbonTab ribbonTab = ribbonTabs[data.tabName];

            // call the ProcessParagraphStructureLevelEntryEvent() method of the ribbon tab class
            ribbonTab.ProcessParagraphStructureLevelEntryEvent(eventType, data);
        }

		/// <summary>
		/// Tracks the active ribbon tab in activeRibbonTab and switches both rulers between formula
		/// insert mode and the mode saved in rulerFormulaMode. A payload without "tabID" changes
		/// neither the rulers nor activeRibbonTab.
		/// </summary>
		private void HandleFormulaTabChanged(string eventData)
        {
            // deserialize JSON data string
            Dictionary<string, Object> data = (Dictionary<string, Object>)m_jsSerializer.DeserializeObject(eventData);

			if (!data.ContainsKey("tabID"))
				return;

			string tabID = (string)data["tabID"];

			// Example: moving from "tabHome" to "tabFormula" puts both rulers into insert mode.
			// Moving back from "tabFormula" to "tabHome" restores rulerFormulaMode. Moving from
			// "tabHome" to "tabInsert" leaves the rulers untouched.
			if (tabID == "tabFormula")
			{
				verticalRuler.FormulaMode = horizontalRuler.FormulaMode = NorvoZo.ServerVisualisation.RulerBarFormulaMode.RulerBarFormulaInsertMode;
			}
			else
			{
				// This check reads the previous tab, so activeRibbonTab may only be updated after
				// it, as the last statement does.
				if (activeRibbonTab == "tabFormula")
					verticalRuler.FormulaMode = horizontalRuler.FormulaMode = rulerFormulaMode;
			}

			activeRibbonTab = tabID;
        }

        #region SetRibbonTabProperty

        /// <summary>
        /// Decodes message.Data as UTF-8 JSON and reads the tab type from the integer in Param1.
        /// Any exception while parsing or applying the property is caught and logged with its type
        /// name and the command. For example, a JSON null body casts to a null dictionary,
        /// SetPermissionsTabProperty then throws ArgumentNullException, and that exception ends up
        /// here.
        /// </summary>
        void HandleRibbonTabCommand(DataContainer message)
        {			
			string strData = System.Text.Encoding.UTF8.GetString(message.Data);
			
			try
			{
				Dictionary<string, Object> dict = (Dictionary<string, Object>)m_jsSerializer.DeserializeObject(strData);
				HandleRibbonTabProperty((RibbonTabType)message.Param1, dict);
			}
			catch (Exception ex)
			{
				Console.WriteLine("{0} while processing command {1}: {2}", ex.GetType().Name, message.Command, ex.Message);
			}
		}

        /// <summary>
        /// Only the permissions tab type has a handler. Every other RibbonTabType is logged and
        /// ignored.
        /// </summary>
        void HandleRibbonTabProperty(RibbonTabType tabType, Dictionary<string, Object> data)
        {
            if (tabType == RibbonTabType.RibbonPermissionsTab)
            {
				SetPermissionsTabProperty(data);
                return;
            }
			
			Console.WriteLine("SetRibbonTabProperty: Unknown ribbon tab type \"{0}\".", tabType);
        }

        /// <summary>
        /// Applies a single named property from the payload to permissionsTab. The payload carries
        /// the property name under "propertyName" and its value under "value".
        /// </summary>
        void SetPermissionsTabProperty(Dictionary<string, Object> data)
        {
			if (data == null)
				throw new ArgumentNullException("data");

			string strPropertyName = data.GetValue<string>("propertyName");

			// A missing or empty property name is logged to the console, and nothing is changed.
			if (string.IsNullOrEmpty(strPropertyName))
			{
				Console.WriteLine("SetRibbonTabProperty_PermissionsTab: Property name is null or empty.");
				return;
			}

			// The value stays an untyped object. Its type is checked only by the casts inside the
			// switch, and a mismatch there is caught below.
			object value = data.GetValue<object>("value");

			try
			{
				switch (strPropertyName)
				{
					// Requires a boxed bool, such as JSON true. A JSON string like "true" fails
					// the cast and is reported through SendConsoleLog.
					case "allowAdditionalUserNames":

						// If permissionsTab has not been created, the property is skipped without
						// any log entry.
						if (permissionsTab != null)
							permissionsTab.PermissionsEnabled = (bool)value;
						break;

					case "registeredUserNames":

						// A JSON array arrives as object[]. Cast<string> converts it lazily, so a
						// non-string element throws during ToArray; for example, ["userA","userB"]
						// becomes a string[] of length 2.
						if (permissionsTab != null)
							permissionsTab.UserNames = ((System.Collections.IEnumerable)(object[])value).Cast<string>().ToArray();
						break;

					default:
						Console.WriteLine("SetRibbonTabProperty_PermissionsTab: Unkonwn property name \"{0}\".", strPropertyName);
						break;
				}
			}
			catch (Exception ex)
			{
				// Cast and setter failures are reported at Error level through SendConsoleLog, not
				// written to the plain console like the messages above.
				SendConsoleLog(string.Format("{0} while trying to set permissions tab property \"{1}\": {2}", ex.GetType().Name, strPropertyName, ex.Message), ConsoleMessageLevel.Error, this);
			}
		}
        #endregion

        #region Sidebar Commands

        /// <summary>
        /// eventData is used only for MenuSelect. A click simply toggles through
        /// sideBarState.Click.
        /// </summary>
        private void HandleSideBarToggleButton(SideBarToggleButtonEventType eventType, string eventData)
        {
            switch(eventType)
            {
                case SideBarToggleButtonEventType.Click:
                    sideBarState.Click();
                    break;
                case SideBarToggleButtonEventType.MenuSelect:
                    // This payload is parsed with JsonConvert, not m_jsSerializer, and is expected
                    // to produce a string-keyed dictionary.
                    var json = (Dictionary<string, object>)NorvoZo.Web.Server.Json.JsonConvert.DeserializeObject(eventData);
                    HandleSideBarTypeMenu(json);
                    break;
                default:
                    Console.WriteLine(string.Format("ProcessSideBarToggleButtonEvent(): Unknown event type \"{0}\".", eventType));
                    return;
            }
        }

        private void HandleSideBarTypeMenu(Dictionary<string, object> eventData)
        {
            // A missing "sidebarType" key throws KeyNotFoundException, which is not caught in this
            // method.
            var sidebarType = ((string)eventData["sidebarType"]).ToEnumValue<SideBarType>(false);
            sideBarState.MenuSelect(sidebarType);
        }

        private void OnMailMergeRequested(object sender, EventArgs e)
        {
            OpenMailMergeDialog();
        }

        /// <summary>
        /// Refreshes the chart formatting tab whenever chart template data changes, so the ribbon
        /// matches the active chart.
        /// </summary>
        void OnDataChanged(object sender, ChartTemplateEventArgs e)
        {
            chartFormattingTab.UpdateFromActiveChart();
        }

        /// <summary>
        /// ItemIndex is cast to the dialog enum of the given category, and SubIndex is passed on
        /// only for TX dialogs. Any other category is ignored.
        /// </summary>
        void OnDialogRequested(object sender, DialogCategoryEventArgs e)
        {
            switch (e.Category)
            {
                case DialogCategory.TXDialog:
                    ShowTXDialog((TXDialogType)e.ItemIndex, e.SubIndex);
                    return;
                case DialogCategory.HTMLDialog:
                    ShowHtmlDialog((HTMLDialogType)e.ItemIndex);
                    return;
            }
        }

        void OnRibbonTabPropertyRequested(object sender, SideBarCancelEventArgs e)
        {
            SetSideBarState(e.SideBar, e.AllowClose);
        }

        /// <summary>
        /// Creates the spell checker first if none exists, then applies the language detection flag
        /// to the text view generator.
        /// </summary>
        void OnLanguageDetectionChanged(object sender, GenericEventArgs<bool> e)
        {
            if (textViewGenerator.SpellChecker == null)
                EnsureSpellChecker();

            textViewGenerator.IsLanguageDetectionEnabled = e.Value;
        }

        /// <summary>
        /// Hyphenation is handled like language detection: the spell checker is ensured first, then
        /// the flag is set.
        /// </summary>
        void OnHyphenationChanged(object sender, GenericEventArgs<bool> e)
        {
            if (textViewGenerator.SpellChecker == null)
                EnsureSpellChecker();

            textViewGenerator.IsHyphenationEnabled = e.Value;
        }

        void OnSpellCheckChanged(object sender, GenericEventArgs<bool> e)
        {
            SetSpellChecking(e.Value);
        }

        void OnOverlayControlMessage(object sender, NamedValueEventArgs e)
        {
            ShowMessageBox(e.Key, e.Value);
        }

        /// <summary>
        /// The client receives the permission as an integer and the allowed state as 1 or 0. For
        /// example, IsAllowed false sends 0.
        /// </summary>
        void OnDocumentPermissionsChanged(object sender, DocumentPermissionInfo e)
        {
            this.SendCommand(ServerCommand.SetDocumentPermissions, (int)e.Permissions, (e.IsAllowed) ? 1 : 0);
        }

        void OnComboBoxSelectionCleared(object sender, EventArgs e)
        {
            if (comboBoxControl != null)
                comboBoxControl.SelectedItem = null;
        }

        /// <summary>
        /// Updates the sidebar buttons of the ribbon tabs based on whether the sidebar is 
        /// visible, and which sidebar should be visible.
        /// </summary>
        void OnSideBarStateChanged(object sender, System.EventArgs e)
        {
            if (reviewTab != null)
            {
                // Both review flags are reset first, so that at most one of them is true
                // afterwards, the one matching sideBarState.Content. Example: Content Comments
                // with Visible true gives TrackedChangesVisible false and CommentsVisible true.
                reviewTab.TrackedChangesVisible = reviewTab.CommentsVisible = false;

                // mark the track changes sidebar as visible

                if (sideBarState.Content == SideBarType.TrackChanges)
                    reviewTab.TrackedChangesVisible = sideBarState.Visible;

                // mark the comments sidebar as visible

                if (sideBarState.Content == SideBarType.Comments)
                    reviewTab.CommentsVisible = sideBarState.Visible;
            }

            if (mailMergeTab != null)
            {
                // The field navigation button is checked only when the sidebar is visible and
                // shows the field navigator.
                mailMergeTab.IsFieldNavigationChecked = (sideBarState.Visible &&
                    sideBarState.Content == SideBarType.FieldNavigator);
            }

            // The client is notified and the panels are refreshed only while the sidebar is
            // visible. Hiding it runs neither the command nor the closing branch of
            // UpdateSideBarPanels.
            if (sideBarState.Visible)
            {
                this.SendShowSideBarCommand(sideBarState.Content, sideBarState.Visible);

                UpdateSideBarPanels();
            }
        }

        void OnSideBarVisibilityToggled(object sender, EventArgs e)
        {
            // Inverts the current visibility held in sideBarState.
            sideBarState.Visible = !sideBarState.Visible;
        }

        /// <summary>
        /// Informs the client that the visibility of the sidebar has been changed.
        /// </summary>
        void OnSideBarTypeChanged(object sender, EventArgs e)
        {
            // Only the flag belonging to the new content is updated. Unlike OnSideBarStateChanged,
            // the flags of the other sidebars are not reset here.
            switch(sideBarState.Content)
            {
                case SideBarType.TrackChanges:
                    if(reviewTab != null)
                        reviewTab.TrackedChangesVisible = sideBarState.Visible;
                    break;
                case SideBarType.FieldNavigator:
                    if (mailMergeTab != null)
                        mailMergeTab.IsFieldNavigationChecked = sideBarState.Visible;
                    break;
                case SideBarType.Comments:
                    if (reviewTab != null)
                        reviewTab.CommentsVisible = sideBarState.Visible;
                    break;
            }

            // The show-sidebar command is sent for both visible and hidden states, and the panels
            // are then opened or closed to match.
            SendShowSideBarCommand(sideBarState.Content, sideBarState.Visible);
            UpdateSideBarPanels();
        }

        /// <summary>
        /// Activates or deactivates the sidebar that is defined in the sidebar state.
        /// </summary>
        private void UpdateSideBarPanels()
        {
            // fieldNavOpen and commentsOpen record which panel is open. Content types other than
            // FieldNavigator and Comments change neither flag in either branch.
            if(sideBarState.Visible)
            {
                switch(sideBarState.Content)
                {
                    case SideBarType.FieldNavigator:
                        fieldNavOpen = true;
                        RefreshFieldNavigator();
                        break;
                    case SideBarType.Comments:
                        commentsOpen = true;
                        RefreshCommentsState();
                        break;
                }
            }
            else
            {
                switch (sideBarState.Content)
                {
                    case SideBarType.FieldNavigator:
                        fieldNavOpen = false;
                        // Closing the field navigator also discards fieldNavState, while closing
                        // comments only clears its flag.
                        fieldNavState = null;
                        break;
                    case SideBarType.Comments:
                        commentsOpen = false;
                        break;
                }
            }
        }

        #endregion

        #endregion

        #region Templates

        /// <summary>
        /// Returns the text of every embedded resource whose name starts with the ribbon namespace
        /// prefix and ends in ".json", with both comparisons case-insensitive. Select is deferred,
        /// so ReadResourceText runs again each time the result is enumerated.
        /// </summary>
        internal IEnumerable<string> GetRibbonResourceNames()
        {
            var result = Assembly.GetExecutingAssembly().GetManifestResourceNames()
            .Where(name => name.StartsWith("NorvoZo.Web.Server.Process.Ribbon", StringComparison.OrdinalIgnoreCase)
                && name.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            .Select(name => ReadResourceText(name));

            return result;
        }

        #endregion

        #region Charts
        /// <summary>
        /// Opens the chart data relation dialog only when a master table exists, at least one data
        /// table has child tables, and a chart is active. The first two cases show a message; with
        /// no active chart nothing happens.
        /// </summary>
        void OpenMailMergeDialog()
        {

            if(dataSourceManager.MasterDataTableInfo == null)
            {
                ShowInformationMessage(Resources.MSG_BOX_CAPTION_DATA_SOURCE, 
                    Resources.MAILMERGE_MSG_NO_DATA_SOURCE);

                return;
            }

            // Counts the tables without child tables and compares that with the total. Example: 3
            // tables with no children gives 3 equals 3, so the no-relations message appears; if
            // one table has children, 2 does not equal 3 and the method continues. An empty table
            // list gives 0 equals 0, which also shows the message.
            if (dataSourceManager.DataTables.Select(tbl => new
                {
                    Table = tbl,
                    ChildTables = tbl.ChildTables
                })
                .Where(obj => obj.ChildTables.Count <= 0).Count()
                .Equals(dataSourceManager.DataTables.Count))
            {
                ShowInformationMessage(Resources.MSG_BOX_CAPTION_DATA_SOURCE,
                    Resources.MAILMERGE_MSG_NO_DATA_RELATIONS);

                return;
            }

            var activeChart = this.All.Charts.GetItem() as ChartFrame;
            if (activeChart != null)
            {
                SetChartDataRelationDialog2 dialog = new SetChartDataRelationDialog2(this, activeChart, dataSourceManager);
                // The handler unsubscribes itself when the dialog closes, so each opened dialog is
                // handled once.
                dialog.Closed += new EventHandler(OnMailMergeDialogClosed);
                dialog.Show();
            }
        }

        void OnMailMergeDialogClosed(object sender, EventArgs e)
        {
            
            var diag = sender as SetChartDataRelationDialog2;
            if (diag == null)
                return;

            // Removing the handler with a new delegate works because delegates for the same target
            // and method compare as equal.
            diag.Closed -= new EventHandler(OnMailMergeDialogClosed);

            // A cancelled dialog leaves the chart names, the document dirty flag and the ribbon
            // unchanged.
            if (!diag.DialogResult)
                return;
            
            // Chart names are applied before the document is marked dirty and before the
            // formatting tab is refreshed from the active chart.
            diag.ApplyChartNames();
            documentState.DocumentDirty = true;
            chartFormattingTab.UpdateFromActiveChart();
        }

        #region Initialization
        /// <summary>
        /// Builds the eight top-level chart category items, each with a submenu capped at MaxHeight
        /// 200 and filled with that category's templates from ChartTemplateGroups. Category items
        /// carry a SeriesChartType name as Parameter, while their child items carry a
        /// ChartTemplateType name.
        /// </summary>
        internal static RibbonMenuItem[] CreateChartItems(string baseId, CommandSender commandSender, NorvoZo.Web.Server.Process.Ribbon.RibbonTab container)
        {
            // Only container is checked; baseId and commandSender are passed on as given.
            if (container == null)
                throw new ArgumentNullException("container");

            var columnParent = new RibbonMenuItem(baseId + "Column", ResourceExtensions.ToLocalizedChartCategory("Column"), commandSender, container, null)
            {
                ImageName = Extensions.ToTXItemName(ChartTemplateType.ClusteredColumn),
                ImageKind = ImageKind.Large,
                Parameter = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Column.ToString()
            };
            var lineParent = new RibbonMenuItem(baseId + "Line", ResourceExtensions.ToLocalizedChartCategory("Line"), commandSender, container, null)
            {
                ImageName = Extensions.ToTXItemName(ChartTemplateType.LineWithMarkers),
                ImageKind = ImageKind.Large,
                Parameter = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line.ToString()
            };
            var pieParent = new RibbonMenuItem(baseId + "Pie", ResourceExtensions.ToLocalizedChartCategory("Pie"), commandSender, container, null)
            {
                ImageName = Extensions.ToTXItemName(ChartTemplateType.Pie),
                ImageKind = ImageKind.Large,
                Parameter = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Pie.ToString()
            };
            var barParent = new RibbonMenuItem(baseId + "Bar", ResourceExtensions.ToLocalizedChartCategory("Bar"), commandSender, container, null)
            {
                ImageName = Extensions.ToTXItemName(ChartTemplateType.ClusteredBar),
                ImageKind = ImageKind.Large,
                Parameter = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bar.ToString()
            };
            var areaParent = new RibbonMenuItem(baseId + "Area", ResourceExtensions.ToLocalizedChartCategory("Area"), commandSender, container, null)
            {
                ImageName = Extensions.ToTXItemName(ChartTemplateType.Area),
                ImageKind = ImageKind.Large,
                Parameter = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Area.ToString()
            };
            // The scatter category maps to SeriesChartType.Point, so its Parameter is "Point" and
            // not "XYScatter".
            var scatterParent = new RibbonMenuItem(baseId + "XYScatter", ResourceExtensions.ToLocalizedChartCategory("XYScatter"), commandSender, container, null)
            {
                ImageName = Extensions.ToTXItemName(ChartTemplateType.Scatter),
                ImageKind = ImageKind.Large,
                Parameter = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Point.ToString()
            };
            var stockParent = new RibbonMenuItem(baseId + "Stock", ResourceExtensions.ToLocalizedChartCategory("Stock"), commandSender, container, null)
            {
                ImageName = Extensions.ToTXItemName(ChartTemplateType.OpenHighLowClose),
                ImageKind = ImageKind.Large,
                Parameter = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Stock.ToString()
            };
            var radarParent = new RibbonMenuItem(baseId + "Radar", ResourceExtensions.ToLocalizedChartCategory("Radar"), commandSender, container, null)
            {
                ImageName = Extensions.ToTXItemName(ChartTemplateType.Radar),
                ImageKind = ImageKind.Large,
                Parameter = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Radar.ToString()
            };


            // Each submenu name is the parent item's Name plus "_menu", and that menu name becomes
            // the base id for its child items.
            columnParent.Menu = new RibbonMenu(columnParent.Name + "_menu", RibbonMenuItemSize.Large, commandSender, container, null)
            { 
            
                MaxHeight = 200
            
            };
            lineParent.Menu = new RibbonMenu(lineParent.Name + "_menu", RibbonMenuItemSize.Large, commandSender, container, null)
            {

                MaxHeight = 200

            };
            pieParent.Menu = new RibbonMenu(pieParent.Name + "_menu", RibbonMenuItemSize.Large, commandSender, container, null)
            {

                MaxHeight = 200

            };
            barParent.Menu = new RibbonMenu(barParent.Name + "_menu", RibbonMenuItemSize.Large, commandSender, container, null)
            {

                MaxHeight = 200

            };

            areaParent.Menu = new RibbonMenu(areaParent.Name + "_menu", RibbonMenuItemSize.Large, commandSender, container, null)
            {
                MaxHeight = 200
            };
            scatterParent.Menu = new RibbonMenu(scatterParent.Name + "_menu", RibbonMenuItemSize.Large, commandSender, container, null)
            {

                MaxHeight = 200

            };
            stockParent.Menu = new RibbonMenu(stockParent.Name + "_menu", RibbonMenuItemSize.Large, commandSender, container, null)
            { 

                MaxHeight = 200

            };
            radarParent.Menu = new RibbonMenu(radarParent.Name + "_menu", RibbonMenuItemSize.Large, commandSender, container, null)
            {
                MaxHeight = 200 
            };

            AddChartItemsToMenu(columnParent.Menu, ChartTemplateGroups.ClusteredColumns, commandSender, container);
            AddChartItemsToMenu(lineParent.Menu, ChartTemplateGroups.Lines, commandSender, container);
            AddChartItemsToMenu(pieParent.Menu, ChartTemplateGroups.Pies, commandSender, container);
            AddChartItemsToMenu(barParent.Menu, ChartTemplateGroups.Bars, commandSender, container);
            AddChartItemsToMenu(areaParent.Menu, ChartTemplateGroups.Areas, commandSender, container);
            AddChartItemsToMenu(scatterParent.Menu, ChartTemplateGroups.Scatters, commandSender, container);
            AddChartItemsToMenu(stockParent.Menu, ChartTemplateGroups.Stocks, commandSender, container);
            AddChartItemsToMenu(radarParent.Menu, ChartTemplateGroups.Radars, commandSender, container);

            return new RibbonMenuItem[] { 
                columnParent, lineParent, pieParent, barParent, areaParent, scatterParent, stockParent, radarParent
            };
        }

        /// <summary>
        /// Adds one item per template to the menu, using the menu's Name as the id base.
        /// </summary>
        private static void AddChartItemsToMenu(RibbonMenu parent,
            ChartTemplateType[] charts, CommandSender commandSender,
            NorvoZo.Web.Server.Process.Ribbon.RibbonTab container)
        {
            parent.AddItems(BuildChartItems(parent.Name, charts, commandSender, container));
        }

        /// <summary>
        /// This is a lazy iterator, so the items are created only when AddItems enumerates them.
        /// </summary>
        private static IEnumerable<RibbonMenuItem> BuildChartItems(string baseId,
            ChartTemplateType[] charts, CommandSender commandSender,
            NorvoZo.Web.Server.Process.Ribbon.RibbonTab container)
        {
            
            foreach (ChartTemplateType type in charts)
            {
                yield return CreateChartItem(baseId, type, commandSender, container);
            }
            yield break;
        }

        /// <summary>
        /// The id is the base id, an underscore and the lowercased template name. For example, a
        /// menu named "X_menu" and ClusteredColumn give "X_menu_clusteredcolumn".
        /// </summary>
        private static RibbonMenuItem CreateChartItem(string baseId, ChartTemplateType type, CommandSender commandSender, NorvoZo.Web.Server.Process.Ribbon.RibbonTab container)
        {
            return new RibbonMenuItem(string.Format("{0}_{1}", baseId, type.ToString().ToLower()), type.ToLocalizedName(), commandSender, container, null)
            {
                ImageName = type.ToTXItemName(),
                ImageKind = ImageKind.Large,
                Parameter = type.ToString()
            };
        }

        #endregion
        
        #region Handling UI

        /// <summary>
        /// Does nothing when the text view cannot be edited. Otherwise it builds the chart, adds
        /// one series of the mapped chart type, applies template-specific customizing and wraps the
        /// chart in a ChartFrame.
        /// </summary>
        internal void InsertChart(ChartTemplateType chartType)
        {
            if (textViewGenerator.CanEdit)
            {
                Chart chartElement = this.CreateChart(chartType);

                chartElement.AddSeries(chartType.ToChartType());
                chartElement.Customize_(chartType);
                ChartFrame chart = new ChartFrame(chartElement as Component);

                // Inside a footnote section the frame is added with only the -1 argument.
                // Elsewhere it is centered and inserted with FrameInsertionMode.DisplaceText.
                if (textViewGenerator.TextParts.GetItem() is NorvoZo.FootnoteSection)
                    textViewGenerator.Charts.Add(chart, -1); 
                else
                    textViewGenerator.Charts.Add(chart, HorizontalAlignment.Center, -1, FrameInsertionMode.DisplaceText);
            }
        }

        /// <summary>
        /// Creates a chart with default font, size and anti-aliasing, one chart area, a title set
        /// to the localized template name, and a legend named "Legend1" docked at the bottom
        /// center.
        /// </summary>
        private Chart CreateChart(ChartTemplateType type)
        {
            Chart result = new Chart()
            {
                Font = ChartDefaults.Font,
                TextAntiAliasingQuality = ChartDefaults.TextAntiAliasingQuality,
                Size = ChartDefaults.Size
            };

            ChartArea initializingArea = new ChartArea()
            {
                BackColor = ChartDefaults.Area.BackColor
            };
            
            initializingArea.Area3DStyle.Enable3D = type.Is3D();
            // Perspective is set only for 3D templates; 2D charts keep the area's default
            // perspective.
            if (initializingArea.Area3DStyle.Enable3D)
                initializingArea.Area3DStyle.Perspective = 2;
            
            initializingArea.AxisX.TitleFont = ChartDefaults.Area.TitleFont;
            initializingArea.AxisX.LabelStyle.Font = ChartDefaults.Area.LabelFont;
            initializingArea.AxisY.TitleFont = ChartDefaults.Area.TitleFont;
            initializingArea.AxisY.LabelStyle.Font = ChartDefaults.Area.LabelFont;
            
            result.ChartAreas.Add(initializingArea);

            Title title = new Title(type.ToLocalizedName())
            {
                Font = ChartDefaults.TitleFont
            };
            result.Titles.Add(title);

            Legend legend = new Legend("Legend1")
            {

                Font = ChartDefaults.Legend.Font,

                Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Bottom,
                Alignment = System.Drawing.StringAlignment.Center
            };
            result.Legends.Add(legend);

            // The X major grid is turned off but still gets a line color, so enabling it later
            // shows the default grid color. The Y major grid keeps the ChartArea default.
            initializingArea.AxisX.MajorGrid.Enabled = false;
            initializingArea.AxisX.MajorGrid.LineColor = ChartDefaults.MajorGridLineColor;
            initializingArea.AxisX.MinorGrid.LineColor = ChartDefaults.MinorGridLineColor;
            initializingArea.AxisY.MajorGrid.LineColor = ChartDefaults.MajorGridLineColor;
            initializingArea.AxisY.MinorGrid.LineColor = ChartDefaults.MinorGridLineColor;

            initializingArea.AxisX.LineColor = ChartDefaults.MajorGridLineColor;
            initializingArea.AxisY.LineColor = ChartDefaults.MajorGridLineColor;

            initializingArea.AxisX.MajorTickMark.LineColor = ChartDefaults.MajorGridLineColor;
            initializingArea.AxisX.MinorTickMark.LineColor = ChartDefaults.MinorGridLineColor;
            initializingArea.AxisY.MajorTickMark.LineColor = ChartDefaults.MajorGridLineColor;
            initializingArea.AxisY.MinorTickMark.LineColor = ChartDefaults.MinorGridLineColor;
            
            return result;
        }
        #endregion

        #endregion

        #region Overlay Controls

        /// <summary>
        /// Looks up an overlay control by the JSON "name" property and applies a blur, a removal or
        /// an event to it. controlType and subControlType are used only for Event messages. A
        /// missing name or an unknown control is logged and ignored.
        /// </summary>
        void ProcessOverlayControlCommand2(OverlayControlMessage controlMessage, int controlType, int subControlType, string strData)
        {
            Dictionary<string, Object> dict = (Dictionary<string, Object>)m_jsSerializer.DeserializeObject(strData);

            if (!dict.ContainsKey("name"))
            {
                Console.WriteLine("ProcessOverlayControlCommand(): Missing \"name\" property.");
                return;
            }

            string controlName = (string)dict["name"];

            if (!overlayControls.ContainsKey(controlName))
            {
                Console.WriteLine("TXWrapper.ProcessOverlayControlCommand(): Control \"{0}\" not found.", controlName);
                return;
            }

            var control = overlayControls[controlName];

            switch(controlMessage)
            {
                case OverlayControlMessage.Blur:
                    control.Blur();
                    break;
                case OverlayControlMessage.Remove:
                    RemoveOverlayControl(control);
                    break;
                case OverlayControlMessage.Event:
                    ProcessOverlayControlEvent((OverlayControlType)controlType, subControlType, control, dict);
                    break;
                default:
                    Console.WriteLine("TXWrapper.ProcessOverlayControlCommand(): Unknown overlay control message {0}.", controlMessage);
                    break;
            }
            
        }

        /// <summary>
        /// Removes the control from overlayControls by name before checking its type. A
        /// non-combo-box control is therefore still removed, even though it is logged as unknown.
        /// </summary>
        private void RemoveOverlayControl(OverlayControl control)
        {
            overlayControls.Remove(control.Name);

            if(control.ControlType == OverlayControlType.ComboBox)
            {
                if (selectionField != null)
                {
                    this.selectionField.IsDropDownArrowVisible = false;
                }
            }
            else
            {
                Console.WriteLine("TXWrapper.RemoveOverlayControl(): Unknown control type {0}.", control.ControlType);
            }

            // update the date field navigator
            if (dateField != null)
                RefreshFieldNavigator();
        }

        /// <summary>
        /// The integer event type is cast to InputControlEventType for both control kinds. The
        /// control is cast with "as", so a control of the wrong kind reaches its handler as null.
        /// </summary>
        void ProcessOverlayControlEvent(OverlayControlType controlType, int eventType,
			OverlayControl control, Dictionary<string, Object> eventData)
        {
            switch (controlType)
            {
                case OverlayControlType.ComboBox:

                    ProcessComboBoxEvent((InputControlEventType)eventType, control as ComboBoxOverlay, eventData);
                    break;

                case OverlayControlType.DatePicker:

                    ProcessDatePickerEvent((InputControlEventType)eventType, control as DatePickerControl, eventData);
                    break;

                default:

                    Console.WriteLine("TXWrapper.ProcessOverlayControlEvent(): Unknown control type {0}.", controlType);
                    break;
            }
        }

        #endregion
        #endregion
    }
}
