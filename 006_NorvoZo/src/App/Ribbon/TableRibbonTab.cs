/*
 * Builds the table ribbon tab: it finds its buttons and menus by name, forwards their clicks and
 * selections to the editor bridge, and keeps their enabled and toggled state in step with the
 * table at the input position. GetControlInstances fills every control field, and the constructor
 * body already reads the line width menu, so that lookup has to have run by then.
 * RefreshTableState subscribes all handlers on its first call and refreshes state on every call.
 * Later, events from the bridge and the text control call the UpdateX methods, which redraw only
 * the part each event affects.
 */
namespace App.Ribbon
{
	/// <summary>
	/// Relies on base members m_txWrapper, m_tx, Groups and Visible; every control field below is
	/// assigned in GetControlInstances and nowhere else.
	/// </summary>
	internal class TableRibbonTab : NorvoZo.Web.Server.Process.Ribbon.RibbonTab
	{
		private RibbonGroup2 tabGroup;
		private RibbonButton tableSelectButton;
		private RibbonMenu tableSelectMenu;
		private RibbonMenuItem selectCellItem;
		private RibbonMenuItem selectColumnItem;
		private RibbonMenuItem selectRowItem;
		private RibbonMenuItem selectTableItem;
		private RibbonButton viewGridLinesButton;
		private RibbonButton tablePropertiesButton;
		private RibbonGroup2 rowsColsGroup;
		private RibbonButton tableDeleteButton;
		private RibbonMenu tableDeleteMenu;
		private RibbonMenuItem deleteCellsItem;
		private RibbonMenuItem deleteColumnsItem;
		private RibbonMenuItem deleteRowsItem;
		private RibbonMenuItem deleteTableItem;
		private RibbonButton insertRowAboveButton;
		private RibbonButton insertRowBelowButton;
		private RibbonButton insertColumnLeftButton;
		private RibbonButton insertColumnRightButton;
		private RibbonGroup2 mergeGroup;
		private RibbonButton mergeCellsButton;
		private RibbonButton splitCellsButton;
		private RibbonButton splitTableButton;
		private RibbonMenu splitTableMenu;
		private RibbonMenuItem splitAboveItem;
		private RibbonMenuItem splitBelowItem;
		private RibbonGroup2 framesGroup;
		private RibbonButton tableFramesButton;
		private RibbonMenu tableFramesMenu;
		private RibbonMenuItem leftBorderItem;
		private RibbonMenuItem topBorderItem;
		private RibbonMenuItem rightBorderItem;
		private RibbonMenuItem bottomBorderItem;
		private RibbonMenuItem outsideBorderItem;
		private RibbonMenuItem allBordersItem;
		private RibbonMenuItem insideHorizontalBorderItem;
		private RibbonMenuItem insideVerticalBorderItem;
		private RibbonButton lineColorButton;
		private RibbonMenu lineColorMenu;
		private RibbonMenuItem lineColorAutomaticItem;
		private RibbonMenuItem lineColorPickerItem;
		private RibbonMenuItem lineMoreColorsItem;
		private RibbonButton fillColorButton;
		private RibbonMenu fillColorMenu;
		private RibbonMenuItem fillColorAutomaticItem;
		private RibbonMenuItem fillColorPickerItem;
		private RibbonMenuItem fillMoreColorsItem;
		private RibbonButton lineWidthButton;
		private RibbonMenu lineWidthMenu;
		private RibbonMenuItem lineWidth025Item;
		private RibbonMenuItem lineWidth05Item;
		private RibbonMenuItem lineWidth075Item;
		private RibbonMenuItem lineWidth10Item;
		private RibbonMenuItem lineWidth15Item;
		private RibbonMenuItem lineWidth225Item;
		private RibbonMenuItem lineWidth30Item;
		private RibbonMenuItem lineWidth45Item;
		private RibbonMenuItem lineWidth60Item;
		private RibbonGroup2 alignmentGroup;
		private RibbonButton alignTopLeftButton;
		private RibbonButton alignTopCenterButton;
		private RibbonButton alignTopRightButton;
		private RibbonButton alignTopJustifyButton;
		private RibbonButton alignMiddleLeftButton;
		private RibbonButton alignMiddleCenterButton;
		private RibbonButton alignMiddleRightButton;
		private RibbonButton alignMiddleJustifyButton;
		private RibbonButton alignBottomLeftButton;
		private RibbonButton alignBottomCenterButton;
		private RibbonButton alignBottomRightButton;
		private RibbonButton alignBottomJustifyButton;
		/// <summary>
		/// Set once and never reset, so the handlers stay subscribed for the life of the tab.
		/// </summary>
		private bool handlersAttached;

		/// <summary>
		/// The arguments go straight to the base constructor; the body only builds the line width
		/// icons.
		/// </summary>
		internal TableRibbonTab(global::System.Collections.Generic.Dictionary<string, object> clientFeatures, global::App.Overlays.EditorBridge txWrapper, int? userIDValue) : 
				base(clientFeatures, txWrapper, userIDValue)
		{
			// Reads lineWidthMenu, which throws if that field is still null here.
			InitializeLineWidthImages();
		}

		/// <summary>
		/// Handlers are attached on the first call only, then the buttons are brought in line with
		/// the current table.
		/// </summary>
		public void RefreshTableState()
		{
			// Without this guard a second refresh would subscribe every delegate again, and each
			// click would then run its action twice.
			if (!handlersAttached)
			{
				handlersAttached = true;
				AttachHandlers();
			}
			// Runs on every call, so callers can use this method as a plain refresh after the
			// first time.
			UpdateState();
		}

		/// <summary>
		/// State handlers are subscribed first. Each control then gets a delegate that forwards to
		/// the bridge: menu items through Selected with SourceEventArgs, buttons through Clicked.
		/// </summary>
		private void AttachHandlers()
		{
			AttachStateHandlers();
			selectCellItem.Selected += delegate(object sender, SourceEventArgs e)
			{
				this.m_txWrapper.SelectTableElement2(NorvoZo.Web.Server.TableElement.Cell);
			};
			selectColumnItem.Selected += delegate(object sender, SourceEventArgs e)
			{
				this.m_txWrapper.SelectTableElement2(NorvoZo.Web.Server.TableElement.Column);
			};
			selectRowItem.Selected += delegate(object sender, SourceEventArgs e)
			{
				this.m_txWrapper.SelectTableElement2(NorvoZo.Web.Server.TableElement.Row);
			};
			this.selectTableItem.Selected += delegate(object sender, SourceEventArgs e)
			{
				this.m_txWrapper.SelectTableElement2(NorvoZo.Web.Server.TableElement.WholeTable);
			};
			// Flips the bridge's grid line setting; the button's toggled look is set later by
			// UpdateState, not here.
			this.viewGridLinesButton.Clicked += delegate
			{
				this.m_txWrapper.TableGridLines = !this.m_txWrapper.TableGridLines;
			};
			this.tablePropertiesButton.Clicked += delegate
			{
				// The second argument to ShowDialog is passed as 0 for all three dialogs this tab
				// opens.
				this.m_txWrapper.ShowDialog(NorvoZo.Web.Server.TXDialogType.TableFormatDialog, 0);
			};
			this.deleteCellsItem.Selected += delegate(object sender, SourceEventArgs e)
			{
				this.m_txWrapper.DeleteTableElement(NorvoZo.Web.Server.TableElement.Cell);
			};
			this.deleteColumnsItem.Selected += delegate(object sender, SourceEventArgs e)
			{
				this.m_txWrapper.DeleteTableElement(NorvoZo.Web.Server.TableElement.Column);
			};
			this.deleteRowsItem.Selected += delegate(object sender, SourceEventArgs e)
			{
				this.m_txWrapper.DeleteTableElement(NorvoZo.Web.Server.TableElement.Row);
			};
			this.deleteTableItem.Selected += delegate(object sender, SourceEventArgs e)
			{
				this.m_txWrapper.DeleteTableElement(NorvoZo.Web.Server.TableElement.WholeTable);
			};
			this.insertRowAboveButton.Clicked += delegate
			{
				this.m_txWrapper.InsertTableElement(NorvoZo.Web.Server.TableElement.Row, NorvoZo.TableAddPosition.Before);
			};
			this.insertRowBelowButton.Clicked += delegate
			{
				this.m_txWrapper.InsertTableElement(NorvoZo.Web.Server.TableElement.Row, NorvoZo.TableAddPosition.After);
			};
			this.insertColumnLeftButton.Clicked += delegate
			{
				this.m_txWrapper.InsertTableElement(NorvoZo.Web.Server.TableElement.Column, NorvoZo.TableAddPosition.Before);
			};
			this.insertColumnRightButton.Clicked += delegate
			{
				this.m_txWrapper.InsertTableElement(NorvoZo.Web.Server.TableElement.Column, NorvoZo.TableAddPosition.After);
			};
			this.mergeCellsButton.Clicked += delegate
			{
				// Checked again at click time, so a click does nothing when formatting is off,
				// when Tables.GetItem() returns no table, or when the table says it cannot merge.
				if (this.m_txWrapper.CanFormatTables)
				{
					NorvoZo.Table item = this.m_txWrapper.Tables.GetItem();
					if (item != null && item.CanMergeCells)
					{
						item.MergeCells();
					}
				}
			};
			this.splitCellsButton.Clicked += delegate
			{
				// Same guard as merge: formatting allowed, a table present and CanSplitCells true;
				// otherwise the click is ignored.
				if (this.m_txWrapper.CanFormatTables)
				{
					NorvoZo.Table table = this.m_txWrapper.Tables.GetItem();
					if (table != null && table.CanSplitCells)
					{
						table.SplitCells();
					}
				}
			};
			// Before and After pick which side of the current position the table is split on, the
			// same positions used for row and column insertion.
			this.splitAboveItem.Selected += delegate(object sender, SourceEventArgs e)
			{
				this.m_txWrapper.SplitTable(NorvoZo.TableAddPosition.Before);
			};
			this.splitBelowItem.Selected += delegate(object sender, SourceEventArgs e)
			{
				this.m_txWrapper.SplitTable(NorvoZo.TableAddPosition.After);
			};
			// One handler serves all frame items by switching on the event message, and Opening
			// sets the check marks before the menu shows, which the toggle logic depends on.
			this.tableFramesMenu.ItemSelected += this.OnFramesMenuItemSelected;
			this.tableFramesMenu.Opening += this.OnFramesMenuOpening;
			this.lineColorAutomaticItem.Selected += delegate(object sender, SourceEventArgs e)
			{
				// Automatic line colour means the system window text colour, while automatic fill
				// below means a transparent fill.
				this.m_txWrapper.InputFormatting.FrameLineColor = global::System.Drawing.SystemColors.WindowText;
			};
			this.lineColorPickerItem.Selected += this.OnLineColorSelected;
			this.lineMoreColorsItem.Selected += delegate(object sender, SourceEventArgs e)
			{
				this.m_txWrapper.ShowDialog(NorvoZo.Web.Server.TXDialogType.FrameLineColorDialog, 0);
			};
			this.fillColorAutomaticItem.Selected += delegate(object sender, SourceEventArgs e)
			{
				this.m_txWrapper.InputFormatting.FrameFillColor = global::System.Drawing.Color.Transparent;
			};
			this.fillColorPickerItem.Selected += this.OnFillColorSelected;
			this.fillMoreColorsItem.Selected += delegate(object sender, SourceEventArgs e)
			{
				this.m_txWrapper.ShowDialog(NorvoZo.Web.Server.TXDialogType.FrameFillColorDialog, 0);
			};
			// Subscribed on the menu rather than on each width item; the width comes from the
			// event message.
			lineWidthMenu.ItemSelected += this.OnLineWidthSelected;
			AttachAlignmentHandlers();
		}

		/// <summary>
		/// Twelve buttons form a 3 by 4 grid of vertical (top, middle, bottom) and horizontal
		/// (left, center, right, justify) alignment; the Middle buttons pass
		/// VerticalAlignment.Center.
		/// </summary>
		private void AttachAlignmentHandlers()
		{
			alignTopLeftButton.Clicked += delegate
			{
				this.m_txWrapper.SetCellAlignment(NorvoZo.VerticalAlignment.Top, NorvoZo.HorizontalAlignment.Left);
			};
			alignTopCenterButton.Clicked += delegate
			{
				this.m_txWrapper.SetCellAlignment(NorvoZo.VerticalAlignment.Top, NorvoZo.HorizontalAlignment.Center);
			};
			alignTopRightButton.Clicked += delegate
			{
				this.m_txWrapper.SetCellAlignment(NorvoZo.VerticalAlignment.Top, NorvoZo.HorizontalAlignment.Right);
			};
			alignTopJustifyButton.Clicked += delegate
			{
				this.m_txWrapper.SetCellAlignment(NorvoZo.VerticalAlignment.Top, NorvoZo.HorizontalAlignment.Justify);
			};
			alignMiddleLeftButton.Clicked += delegate
			{
				this.m_txWrapper.SetCellAlignment(NorvoZo.VerticalAlignment.Center, NorvoZo.HorizontalAlignment.Left);
			};
			alignMiddleCenterButton.Clicked += delegate
			{
				this.m_txWrapper.SetCellAlignment(NorvoZo.VerticalAlignment.Center, NorvoZo.HorizontalAlignment.Center);
			};
			alignMiddleRightButton.Clicked += delegate
			{
				this.m_txWrapper.SetCellAlignment(NorvoZo.VerticalAlignment.Center, NorvoZo.HorizontalAlignment.Right);
			};
			alignMiddleJustifyButton.Clicked += delegate
			{
				this.m_txWrapper.SetCellAlignment(NorvoZo.VerticalAlignment.Center, NorvoZo.HorizontalAlignment.Justify);
			};
			alignBottomLeftButton.Clicked += delegate
			{
				this.m_txWrapper.SetCellAlignment(NorvoZo.VerticalAlignment.Bottom, NorvoZo.HorizontalAlignment.Left);
			};
			alignBottomCenterButton.Clicked += delegate
			{
				this.m_txWrapper.SetCellAlignment(NorvoZo.VerticalAlignment.Bottom, NorvoZo.HorizontalAlignment.Center);
			};
			alignBottomRightButton.Clicked += delegate
			{
				this.m_txWrapper.SetCellAlignment(NorvoZo.VerticalAlignment.Bottom, NorvoZo.HorizontalAlignment.Right);
			};
			alignBottomJustifyButton.Clicked += delegate
			{
				this.m_txWrapper.SetCellAlignment(NorvoZo.VerticalAlignment.Bottom, NorvoZo.HorizontalAlignment.Justify);
			};
		}

		/// <summary>
		/// Only property changes and input position moves trigger a full UpdateState. Edit mode,
		/// frame colour and alignment changes each redraw just their own controls.
		/// </summary>
		private void AttachStateHandlers()
		{
			m_txWrapper.PropertyChanged += OnWrapperPropertyChanged;
			// Subscribed on m_tx, not on the bridge, unlike the other state events.
			m_tx.InputPositionChanged += OnInputPositionChanged;
			m_txWrapper.EditModeChanged += delegate
			{
				UpdateTableSelectState();
			};
			m_txWrapper.InputFormatting.FrameLineColorChanged += delegate
			{
				UpdateLineColor();
			};
			m_txWrapper.InputFormatting.FrameFillColorChanged += delegate
			{
				UpdateFillColor();
			};
			m_txWrapper.AlignmentChanged += delegate
			{
				UpdateAlignmentButtons();
			};
		}

		/// <summary>
		/// Each item acts as a toggle: the new value is the opposite of the item's checked state.
		/// For example, selecting "left" while it shows checked sets LeftFrameLine to false. When
		/// e.Info is null the flag is false, so the selection turns the line on. Messages that
		/// match no case are ignored.
		/// </summary>
		private void OnFramesMenuItemSelected(object sender, SourceEventArgs e)
		{
			NorvoZo.InputFormat format = m_txWrapper.InputFormatting;
			bool flag = e.Info != null && e.Info.IsChecked;
			switch (e.Message)
			{
			case "left":
				format.LeftFrameLine = !flag;
				break;
			case "top":
				format.TopFrameLine = !flag;
				break;
			case "right":
				format.RightFrameLine = !flag;
				break;
			case "bottom":
				format.BottomFrameLine = !flag;
				break;
			case "outside":
				format.BoxFrame = !flag;
				break;
			case "all":
				format.AllFrameLines = !flag;
				break;
			case "insideHor":
				format.InnerHorizontalFrameLines = !flag;
				break;
			case "insideVert":
				format.InnerVerticalFrameLines = !flag;
				break;
			}
		}

		/// <summary>
		/// Copies the current frame flags into the check marks so that OnFramesMenuItemSelected
		/// inverts the real state and not a stale one.
		/// </summary>
		private void OnFramesMenuOpening(object sender, global::System.EventArgs e)
		{
			NorvoZo.InputFormat format = m_txWrapper.InputFormatting;
			leftBorderItem.IsChecked = format.LeftFrameLine;
			topBorderItem.IsChecked = format.TopFrameLine;
			// Comparing with true leaves the item unchecked for any value other than true.
			rightBorderItem.IsChecked = format.RightFrameLine == true;
			bottomBorderItem.IsChecked = format.BottomFrameLine;
			outsideBorderItem.IsChecked = format.BoxFrame;
			allBordersItem.IsChecked = format.AllFrameLines;
			insideHorizontalBorderItem.IsChecked = format.InnerHorizontalFrameLines == true;
			insideVerticalBorderItem.IsChecked = format.InnerVerticalFrameLines == true;
		}

		/// <summary>
		/// The message is read as points with invariant culture, so "1.5" parses the same in every
		/// locale; at the standard 20 twips per point that would be 30 twips. A message that is not
		/// a number makes double.Parse throw a FormatException.
		/// </summary>
		private void OnLineWidthSelected(object sender, SourceEventArgs e)
		{
			m_txWrapper.InputFormatting.FrameLineWidth = global::App.Overlays.EditorBridge.PointsToTwips(double.Parse(e.Message, global::System.Globalization.CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// The picker sends its colour as a dictionary in e.Source; any other Source type makes the
		/// cast throw an InvalidCastException.
		/// </summary>
		private void OnFillColorSelected(object sender, SourceEventArgs e)
		{
			m_txWrapper.InputFormatting.FrameFillColor = new NorvoZo.Web.Server.Process.SimpleColor((global::System.Collections.Generic.Dictionary<string, object>)e.Source).ToSystemDrawingColor();
		}

		/// <summary>
		/// Same conversion as the fill picker, but assigned to the frame line colour.
		/// </summary>
		private void OnLineColorSelected(object sender, SourceEventArgs e)
		{
			m_txWrapper.InputFormatting.FrameLineColor = new NorvoZo.Web.Server.Process.SimpleColor((global::System.Collections.Generic.Dictionary<string, object>)e.Source).ToSystemDrawingColor();
		}

		private void OnWrapperPropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only a change to CanFormatTables triggers a full refresh. Other property changes are
			// ignored here.
			if (e.PropertyName == "CanFormatTables")
			{
				UpdateState();
			}
		}

		/// <summary>
		/// Skips the work while the tab is hidden; OnVisibleChanged catches up once the tab is
		/// shown.
		/// </summary>
		private void OnInputPositionChanged(object sender, global::System.EventArgs e)
		{
			if (!Visible)
			{
				return;
			}
			UpdateState();
		}

		/// <summary>
		/// Runs the same refresh when the tab becomes visible, so position changes missed while it
		/// was hidden are applied.
		/// </summary>
		protected override void OnVisibleChanged()
		{
			if (Visible)
			{
				OnInputPositionChanged(this, global::System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gives each width item a small preview image drawn from its Parameter, such as 0.75 for a
		/// 0.75 point line. Items with an empty Parameter or a value of zero get no image. A
		/// non-numeric Parameter throws.
		/// </summary>
		private void InitializeLineWidthImages()
		{
			foreach (RibbonMenuItem lineDropdownMenuItem in lineWidthMenu.ItemsByName.Values)
			{
				if (!string.IsNullOrEmpty(lineDropdownMenuItem.Parameter))
				{
					double num = double.Parse(lineDropdownMenuItem.Parameter, global::System.Globalization.CultureInfo.InvariantCulture);
					if (num != 0.0)
					{
						lineDropdownMenuItem.SmallImageDataUrl = NorvoZo.Web.Server.Process.Ribbon.Extensions.ToLineWidthImageDataURL(num);
					}
				}
			}
		}

		/// <summary>
		/// With no table at the input position nothing is changed, and every control keeps its
		/// previous state.
		/// </summary>
		private void UpdateState()
		{
			NorvoZo.Table item = m_txWrapper.Tables.GetItem();
			if (item != null)
			{
				this.viewGridLinesButton.IsToggled = m_txWrapper.TableGridLines;
				UpdateLineColor();
				UpdateFillColor();
				// The chained assignment enables or disables the properties button and four whole
				// groups together, all from CanFormatTables.
				this.tablePropertiesButton.Enabled = (rowsColsGroup.Enabled = (framesGroup.Enabled = (alignmentGroup.Enabled = (mergeGroup.Enabled = m_txWrapper.CanFormatTables))));
				UpdateMergeSplitState();
				// Password edit mode disables table selection, whatever CanFormatTables says.
				tableSelectButton.Enabled = m_txWrapper.EditMode != NorvoZo.EditMode.UsePassword;
				// Inserting needs both the table's own CanAdd and permission to format; for
				// example, CanAdd true but formatting off leaves both row buttons disabled.
				insertRowAboveButton.Enabled = (insertRowBelowButton.Enabled = (item.Rows.CanAdd && m_txWrapper.CanFormatTables));
				insertColumnLeftButton.Enabled = (insertColumnRightButton.Enabled = item.Columns.CanAdd && m_txWrapper.CanFormatTables);
				// Only the row and column delete items are set here; they need CanRemove on that
				// axis as well as formatting permission.
				deleteRowsItem.Enabled = (item.Rows.CanRemove && m_txWrapper.CanFormatTables);
				deleteColumnsItem.Enabled = (item.Columns.CanRemove && m_txWrapper.CanFormatTables);
				UpdateAlignmentButtons();
			}
		}

		/// <summary>
		/// Reads the table again and checks it for null, so this method is also correct when called
		/// on its own.
		/// </summary>
		private void UpdateMergeSplitState()
		{
			NorvoZo.Table item = m_txWrapper.Tables.GetItem();
			mergeCellsButton.Enabled = item != null && item.CanMergeCells;
			splitCellsButton.Enabled = item != null && item.CanSplitCells;
			splitTableButton.Enabled = item != null && item.CanSplit;
		}

		/// <summary>
		/// Run from EditModeChanged as well as UpdateState, so leaving or entering password mode
		/// updates the button straight away.
		/// </summary>
		private void UpdateTableSelectState()
		{
			tableSelectButton.Enabled = m_txWrapper.EditMode != NorvoZo.EditMode.UsePassword;
		}

		/// <summary>
		/// A null frame line colour shows as a transparent overlay, not as a stale colour.
		/// </summary>
		private void UpdateLineColor()
		{
			NorvoZo.InputFormat format = m_txWrapper.InputFormatting;
			lineColorButton.OverlayColor = (format.FrameLineColor.HasValue ? format.FrameLineColor : global::System.Drawing.Color.Transparent);
		}

		/// <summary>
		/// Same rule for the fill colour: null shows as transparent.
		/// </summary>
		private void UpdateFillColor()
		{
			NorvoZo.InputFormat format = m_txWrapper.InputFormatting;
			fillColorButton.OverlayColor = (format.FrameFillColor.HasValue ? format.FrameFillColor : global::System.Drawing.Color.Transparent);
		}

		private void UpdateAlignmentButtons()
		{
			// Every section of the alignment group is treated as an alignment toggle when
			// clearing.
			global::System.Collections.Generic.Dictionary<string, RibbonButton> buttons = alignmentGroup.Sections;
			global::App.Overlays.AlignmentPair alignment = m_txWrapper.GetCellAlignment();
			// No alignment from the bridge clears every toggle in the group and returns early.
			if (alignment == null)
			{
				using (global::System.Collections.Generic.Dictionary<string, RibbonButton>.Enumerator enumerator = buttons.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						global::System.Collections.Generic.KeyValuePair<string, RibbonButton> current = enumerator.Current;
						current.Value.IsToggled = false;
					}
					return;
				}
			}
			// When the pair maps to no button, GetAlignmentButton returns null and all toggles
			// keep their previous state.
			RibbonButton btn = GetAlignmentButton(alignment.VerticalAlignment, alignment.HorizontalAlignment);
			if (btn != null)
			{
				// The matching button is switched on and every other button in the group is
				// switched off, so at most one stays toggled.
				btn.IsToggled = true;
				global::System.Collections.Generic.IEnumerable<global::System.Collections.Generic.KeyValuePair<string, RibbonButton>> enumerable = global::System.Linq.Enumerable.Where(buttons, (global::System.Collections.Generic.KeyValuePair<string, RibbonButton> p) => p.Value != btn);
				foreach (global::System.Collections.Generic.KeyValuePair<string, RibbonButton> item in enumerable)
				{
					item.Value.IsToggled = false;
				}
			}
		}

		/// <summary>
		/// Maps a vertical and horizontal pair to one of the twelve grid buttons. Any value outside
		/// those cases returns null, for example a horizontal value other than left, center, right
		/// or justify.
		/// </summary>
		private RibbonButton GetAlignmentButton(NorvoZo.VerticalAlignment verticalAlignment, NorvoZo.HorizontalAlignment horizontalAlignment)
		{
			switch (verticalAlignment)
			{
			case NorvoZo.VerticalAlignment.Bottom:
				switch (horizontalAlignment)
				{
				case NorvoZo.HorizontalAlignment.Center:
					return alignBottomCenterButton;
				case NorvoZo.HorizontalAlignment.Justify:
					return alignBottomJustifyButton;
				case NorvoZo.HorizontalAlignment.Left:
					return alignBottomLeftButton;
				case NorvoZo.HorizontalAlignment.Right:
					return alignBottomRightButton;
				}
				break;
			case NorvoZo.VerticalAlignment.Center:
				switch (horizontalAlignment)
				{
				case NorvoZo.HorizontalAlignment.Center:
					return alignMiddleCenterButton;
				case NorvoZo.HorizontalAlignment.Justify:
					return alignMiddleJustifyButton;
				case NorvoZo.HorizontalAlignment.Left:
					return alignMiddleLeftButton;
				case NorvoZo.HorizontalAlignment.Right:
					return alignMiddleRightButton;
				}
				break;
			case NorvoZo.VerticalAlignment.Top:
				switch (horizontalAlignment)
				{
				case NorvoZo.HorizontalAlignment.Center:
					return alignTopCenterButton;
				case NorvoZo.HorizontalAlignment.Justify:
					return alignTopJustifyButton;
				case NorvoZo.HorizontalAlignment.Left:
					return alignTopLeftButton;
				case NorvoZo.HorizontalAlignment.Right:
					return alignTopRightButton;
				}
				break;
			}
			return null;
		}

		/// <summary>
		/// Each control is fetched by a fixed key that must match the ribbon definition. Sections
		/// is a Dictionary, so a missing button key throws KeyNotFoundException. Groups are read
		/// before their Sections and Popups, so each line depends on the group fetched above it.
		/// </summary>
		protected override void GetControlInstances()
		{
			tabGroup = Groups["ribbonGroupTblLayoutTab"];
			tableSelectButton = tabGroup.Sections["drpDnBtnTableSelect"];
			tableSelectMenu = tabGroup.Popups["mnuTableSelect"];
			selectCellItem = tableSelectMenu["mnuItemSelectTableCell"];
			selectColumnItem = tableSelectMenu["mnuItemSelectTableColumn"];
			selectRowItem = tableSelectMenu["mnuItemSelectTableRow"];
			selectTableItem = tableSelectMenu["mnuItemSelectTable"];
			viewGridLinesButton = tabGroup.Sections["tglBtnViewGridLines"];
			tablePropertiesButton = tabGroup.Sections["btnTableProperties"];
			rowsColsGroup = Groups["ribbonGroupTblLayoutRowsCols"];
			tableDeleteButton = rowsColsGroup.Sections["drpDnBtnTableDelete"];
			tableDeleteMenu = rowsColsGroup.Popups["mnuTableDelete"];
			deleteCellsItem = tableDeleteMenu["mnuItemDeleteTableCells"];
			deleteColumnsItem = tableDeleteMenu["mnuItemDeleteTableColumns"];
			deleteRowsItem = tableDeleteMenu["mnuItemDeleteTableRows"];
			deleteTableItem = tableDeleteMenu["mnuItemDeleteTable"];
			insertRowAboveButton = rowsColsGroup.Sections["btnInsTblRowAbove"];
			insertRowBelowButton = rowsColsGroup.Sections["btnInsTblRowBelow"];
			insertColumnLeftButton = rowsColsGroup.Sections["btnInsTblColLeft"];
			insertColumnRightButton = rowsColsGroup.Sections["btnInsTblColRight"];
			mergeGroup = Groups["ribbonGroupTblLayoutMerge"];
			mergeCellsButton = mergeGroup.Sections["btnMergeCells"];
			splitCellsButton = mergeGroup.Sections["btnSplitCells"];
			splitTableButton = mergeGroup.Sections["drpDnBtnSplitTable"];
			splitTableMenu = mergeGroup.Popups["mnuTableSplit"];
			splitAboveItem = splitTableMenu["mnuItemTableSplitAbove"];
			splitBelowItem = splitTableMenu["mnuItemTableSplitBelow"];
			framesGroup = Groups["ribbonGroupTblFramesAndBg"];
			tableFramesButton = framesGroup.Sections["drpDnBtnTableFrames"];
			tableFramesMenu = framesGroup.Popups["mnuTableFrames"];
			leftBorderItem = tableFramesMenu["mnuItemBorders_Left"];
			topBorderItem = tableFramesMenu["mnuItemBorders_Top"];
			rightBorderItem = tableFramesMenu["mnuItemBorders_Right"];
			bottomBorderItem = tableFramesMenu["mnuItemBorders_Bottom"];
			outsideBorderItem = tableFramesMenu["mnuItemBorders_Outside"];
			allBordersItem = tableFramesMenu["mnuItemBorders_All"];
			insideHorizontalBorderItem = tableFramesMenu["mnuItemBorders_InsideHor"];
			insideVerticalBorderItem = tableFramesMenu["mnuItemBorders_InsideVert"];
			lineColorButton = framesGroup.Sections["drpDnBtnTblLineColor"];
			lineColorMenu = framesGroup.Popups["mnuTableFrameLineColor"];
			lineColorAutomaticItem = lineColorMenu["mnuItemTblFrameColorAutomatic"];
			lineColorPickerItem = lineColorMenu["mnuItemTblFrameColorPicker"];
			lineMoreColorsItem = lineColorMenu["mnuItemTblFrameMoreColors"];
			fillColorButton = framesGroup.Sections["drpDnBtnTblBgColor"];
			fillColorMenu = framesGroup.Popups["mnuTableFrameFillColor"];
			fillColorAutomaticItem = fillColorMenu["mnuItemTblFrameFillColorAutomatic"];
			fillColorPickerItem = fillColorMenu["mnuItemTblFrameFillPicker"];
			fillMoreColorsItem = fillColorMenu["mnuItemTblFrameFillMoreColors"];
			lineWidthButton = framesGroup.Sections["drpDnBtnTblLineWidth"];
			lineWidthMenu = framesGroup.Popups["mnuTableFrameLineWidth"];
			lineWidth025Item = lineWidthMenu["mnuItemTblFrameLineWidth_0_25"];
			lineWidth05Item = lineWidthMenu["mnuItemTblFrameLineWidth_0_5"];
			lineWidth075Item = lineWidthMenu["mnuItemTblFrameLineWidth_0_75"];
			lineWidth10Item = lineWidthMenu["mnuItemTblFrameLineWidth_1_0"];
			lineWidth15Item = lineWidthMenu["mnuItemTblFrameLineWidth_1_5"];
			lineWidth225Item = lineWidthMenu["mnuItemTblFrameLineWidth_2_25"];
			lineWidth30Item = lineWidthMenu["mnuItemTblFrameLineWidth_3_0"];
			lineWidth45Item = lineWidthMenu["mnuItemTblFrameLineWidth_4_5"];
			lineWidth60Item = lineWidthMenu["mnuItemTblFrameLineWidth_6_0"];
			alignmentGroup = Groups["ribbonGroupTblLayoutAlignment"];
			alignTopLeftButton = alignmentGroup.Sections["tglBtnCellAlignTopLeft"];
			alignTopCenterButton = alignmentGroup.Sections["tglBtnCellAlignTopCenter"];
			alignTopRightButton = alignmentGroup.Sections["tglBtnCellAlignTopRight"];
			alignTopJustifyButton = alignmentGroup.Sections["tglBtnCellAlignTopJustify"];
			alignMiddleLeftButton = alignmentGroup.Sections["tglBtnCellAlignMiddleLeft"];
			alignMiddleCenterButton = alignmentGroup.Sections["tglBtnCellAlignMiddleCenter"];
			alignMiddleRightButton = alignmentGroup.Sections["tglBtnCellAlignMiddleRight"];
			alignMiddleJustifyButton = alignmentGroup.Sections["tglBtnCellAlignMiddleJustify"];
			alignBottomLeftButton = alignmentGroup.Sections["tglBtnCellAlignBottomLeft"];
			alignBottomCenterButton = alignmentGroup.Sections["tglBtnCellAlignBottomCenter"];
			alignBottomRightButton = alignmentGroup.Sections["tglBtnCellAlignBottomRight"];
			alignBottomJustifyButton = alignmentGroup.Sections["tglBtnCellAlignBottomJustify"];
		}
	}
}
