/*
 * Builds the arguments for a text control's context-menu event. The constructor asks the native
 * core for context information and turns its point into a screen position. The `TextContextMenu`
 * getter builds a default menu the first time it is read, unless a caller has already assigned
 * one. `GetContextMenu` uses the location flags to pick one of four builders. Every builder adds
 * items through `AddMenuItem`, which gives each item an image-list icon, a localized header and an
 * integer tag. A click on an item sends that tag back to the core as a menu command.
 */
namespace NorvoZo.WPF
{
	#region Namespaces

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Windows.Controls;
	using System.Windows;
	using System.Resources;
	using System.Linq;
	using System.Text;
	using System.Windows.Markup;
	using System.IO;
	using System.Windows.Media.Imaging;
	using System.Windows.Media;

	using App.Automation;
	using ᜀ;

	#endregion

	/// <summary>
	/// Represents an event argument for the <see cref="NorvoZo.WPF.ObteZo.TextContextMenu">ObteZo.TextContextMenu</see> event.
	/// </summary>
	/// <seealso cref="NorvoZo.WPF.ObteZo.TextContextMenu"/>
	/// <seealso cref="ContextMenuLocation"/>
	/// <seealso cref="System.ComponentModel.CancelEventArgs"/>
	public class TextContextMenuEventArgs : System.ComponentModel.CancelEventArgs
	{
		/// <summary>
		/// Resource lookup that `AddMenuItem` uses to turn a menu item id into its header text.
		/// </summary>
		ResourceManager rm;

		/// <summary>
		/// Native core that fills the context information in the constructor and later receives the
		/// command of a clicked item.
		/// </summary>
		ObteZoCore tx;

		/// <summary>
		/// Cached menu; it stays null until the getter builds it or a caller assigns one.
		/// </summary>
		ContextMenu m_cmContextMenu;

		ContextMenuLocation m_eLocation;

		/// <summary>
		/// Set by the property setter, so a null assigned by a caller stays null instead of being
		/// rebuilt on the next read.
		/// </summary>
		bool m_bUserMenu = false;

		LicenseInfo license;

		/// <summary>
		/// Struct filled by the native query; its context, point, param and type fields are read
		/// again while the menu is built.
		/// </summary>
		ContextMenuData ci;

		/// <summary>
		/// Final menu position, produced by the conversion chain in the constructor.
		/// </summary>
		Point m_pLocation;

		ObteZo obteZo;

		HelperLibraries _helperLibraries;


		/// <summary>
		/// The steps must run in this order: the struct is initialized, filled by the core, then
		/// its point goes from screen to client, then to WPF units, back to screen, and finally to
		/// WPF units again.
		/// </summary>
		internal TextContextMenuEventArgs(ObteZo obtezo, ObteZoCore tx, HelperLibraries helperLibraries, System.Resources.ResourceManager rm, LicenseInfo license)
		{
			this.obteZo = obtezo;
			this.tx = tx;
			this._helperLibraries = helperLibraries;
			this.rm = rm;
			this.license = license;

			// Prepares the struct before it is passed by reference to the native call that fills
			// it.
			ci.Init();

			// Process the native get context information
			tx.SendMessage(TextPart.ShadowCursor, SelectionAction.GetContextInformation, 0, ref ci);

			// Set the context menu location from the context information struct.
			this.m_eLocation = (ContextMenuLocation)ci.context;

			// Get the client point from the context information struct.
			NativeMethods.ScreenToClient(tx.GetClient(), ref ci.point);

			// Store the client point for later use in the function ShowContextMenu.
			m_pLocation = PointConversion.DeviceToWpfPoint(obteZo, ci.point);

			// `PointToScreen` returns screen coordinates in device pixels, so the point has to be
			// converted back to WPF units below.
			m_pLocation = obteZo.PointToScreen(m_pLocation);

			// The casts truncate, so 120.7 becomes 120 before the final conversion.
			NativeMethods.NativePoint point = new NativeMethods.NativePoint((int)m_pLocation.X, (int)m_pLocation.Y);

			// Calculate the screen offset
			m_pLocation = PointConversion.DeviceToWpfPoint(obteZo, point);
		}

		/// <summary>
		/// Gets the context menu location of this event.
		/// </summary>
		public ContextMenuLocation ContextMenuLocation
		{
			get { return this.m_eLocation; }
		}


		/// <summary>
		/// Gets the horizontal offset, in pixels, to the left edge of the control's screen location.
		/// </summary>
		public double HorizontalOffset
		{
			// Returns the X of the point converted in the constructor; it never changes after
			// construction.
			get { return this.m_pLocation.X; }
		}

		/// <summary>
		/// Gets the vertical offset, in pixels, to the top edge of the control's screen location.
		/// </summary>
		public double VerticalOffset
		{
			get { return this.m_pLocation.Y; }
		}

		/// <summary>
		/// Gets or sets the context menu which should be shown. Setting the context menu to NULL prevents the context menu to be shown.
		/// </summary>
		public ContextMenu TextContextMenu
		{
			// Builds the menu on the first read only, so later reads return the same instance.
			// Building can set `Cancel` and leave the menu null.
			get
			{
				if (m_cmContextMenu == null &&
					 this.m_bUserMenu == false)
				{
					this.m_cmContextMenu = GetContextMenu(m_eLocation);
				}

				return m_cmContextMenu;
			}
			set
			{
				// Any assignment, including null, marks the menu as user-supplied, which switches
				// off the default build.
				this.m_cmContextMenu = value;
				this.m_bUserMenu = true;
			}
		}

		/// <summary>
		/// The trial check runs before any builder. The order of the branches sets priority: flags
		/// holding both `SingleText` and `Text` yield the single-text menu. Flags that match no
		/// branch return null.
		/// </summary>
		private ContextMenu GetContextMenu(ContextMenuLocation e)
		{
			// if the text has a trial version, the context menu needs to be disabled
			if (license.GetLicenseType() == DocumentServer.LicenseType.Trial)
			{
				if ((e & (ContextMenuLocation.Row | ContextMenuLocation.Column | ContextMenuLocation.TableGrid | ContextMenuLocation.Layout)) != 0)
				{
					// Cancels the event and shows no menu for row, column, grid or layout
					// locations under a trial license.
					this.Cancel = true;
					return null;
				}
			}

			ContextMenu cm = null;

			// get the context menu for the single text mode
			if ((e & ContextMenuLocation.SingleText) != 0)
				cm = GetSingleTextContextMenu();
			// get the context menu for items that are flagged
			// with a red wavy line
			else if ((e & ContextMenuLocation.SpellCheck) != 0 &&
               this.obteZo.SpellCheckContextMenu != "(none)" &&
                 this.obteZo.SpellChecker != null)
				cm = this.obteZo.SpellCheckMenuProvider.GetContextMenu(tx, (int)ci.param);
			// get the context menu for the layout mode (tables, frames, ...)
			else if ((e & ContextMenuLocation.Layout) != 0)
				cm = GetLayoutContextMenu();
			// get the context menu for text
			else if ((e & (ContextMenuLocation.Text | ContextMenuLocation.Paragraph)) != 0)
				cm = GetTextContextMenu(e);
			// get the context menu for tables
			else if ((e & (ContextMenuLocation.Row | ContextMenuLocation.Column | ContextMenuLocation.TableGrid)) != 0)
				cm = GetTableContextMenu(e);

			// Gives the menu the control's flow direction.
			if (cm != null) cm.FlowDirection = this.obteZo.FlowDirection;

			return cm;
		}

		/// <summary>
		/// Runs for every item, including parents of submenus.
		/// </summary>
		private void MenuItem_Click(object sender, RoutedEventArgs e)
		{
			MenuItem mi = sender as MenuItem;

			if (mi == null) return;

			// Marking the routed click handled stops it from bubbling to the parent item, whose
			// handler would otherwise send a second command.
			e.Handled = true;

			// The tag is the id set by `AddMenuItem`; a boxed 5 gives 5, while a null or non-int
			// tag gives 0.
			int iTag = (mi.Tag != null && mi.Tag.GetType() == typeof(int)) ? (int)mi.Tag : 0;

			// The id goes in the low part of the packed word with 0 beside it; a tag of 0 sends
			// nothing.
			if (iTag != 0)
				tx.SendMessage(SelectionAction.ContextMenuCommand, NativeMethods.MakeWParam(iTag, 0), 0);
		}

		/// <summary>
		/// Menu for a selected frame. Which entries appear depends on the frame's type and on the
		/// bits of its insertion mode.
		/// </summary>
		private ContextMenu GetSingleTextContextMenu()
		{
			IntPtr hImageList = _helperLibraries.GetImageList();
			ContextMenu cm = new ContextMenu();

			bool bCanCopy = this.obteZo.CanCopy;
			bool bCanEdit = this.obteZo.CanEdit;

			// Undo needs both edit and copy rights, while Redo needs only copy.
			this.AddMenuItem(cm, hImageList, MenuItemId.Undo, bCanEdit & bCanCopy);
			this.AddMenuItem(cm, hImageList, MenuItemId.Redo, bCanCopy);

			cm.Items.Add(new Separator());

			// The entries below depend on the frame type: image, drawing or signature field.
			FrameBase f = this.obteZo.Frames.GetItem() as FrameBase;

			if (f is Image)
				this.AddMenuItem(cm, hImageList, MenuItemId.ChangeImageDialog, bCanEdit);
			else if (f is NorvoZo.DataVisualization.DrawingFrame)
				this.AddMenuItem(cm, hImageList, MenuItemId.ChangeDrawingDialog, bCanEdit);
			else if (f is SignatureField)
			{
				// An unsigned signature field offers the sign dialog; a signed one offers sign and
				// verify.
				if ((f as SignatureField).Image == null)
					this.AddMenuItem(cm, hImageList, MenuItemId.SignDialog, bCanEdit);
				else
				{
					this.AddMenuItem(cm, hImageList, MenuItemId.SignFieldMenu_Sign, bCanEdit);
					this.AddMenuItem(cm, hImageList, MenuItemId.SignFieldMenu_Verify, bCanEdit);
				}
			}

			FrameInsertionMode insertionMode = f.InsertionMode;

			// The positioning submenus appear only when bit 1 is clear, the same bit that checks
			// `NoTextWrapping` below.
			if (((int)insertionMode & 1) == 0)
			{
				// The parent reuses the id of its first child. Children are added only when the
				// frame is editable, so a disabled parent has no submenu.
				MenuItem pmi1 = this.AddMenuItem(cm, hImageList, MenuItemId.MenuItem_LeftRightTopBottom, bCanEdit);

				if (bCanEdit)
				{
					this.AddMenuItem(pmi1, hImageList, MenuItemId.MenuItem_LeftRightTopBottom, true);

					this.AddMenuItem(pmi1, hImageList, MenuItemId.MenuItem_InsideOutside, true);

					this.AddMenuItem(pmi1, hImageList, MenuItemId.MenuItem_VerticalDistances, true);
				}

				pmi1 = this.AddMenuItem(cm, hImageList, MenuItemId.MenuItem_HorizontalPageAlignment, bCanEdit);

				if (bCanEdit)
				{
					this.AddMenuItem(pmi1, hImageList, MenuItemId.MenuItem_HorizontalPageAlignment, true);

					this.AddMenuItem(pmi1, hImageList, MenuItemId.MenuItem_HorizontalPositivePageAlignment, true);

					this.AddMenuItem(pmi1, hImageList, MenuItemId.MenuItem_HorizontalNegativePageAlignment, true);
				}

				cm.Items.Add(new Separator());
			}

			// A context type of 8 leaves out the whole Frame submenu.
			if (this.ci.type != 8)
			{
				MenuItem pmi1 = this.AddMenuItem(cm, hImageList, MenuItemId.Frame, bCanEdit);

				if (bCanEdit)
				{
					MenuItem mi = this.AddMenuItem(pmi1, hImageList, MenuItemId.NoTextWrapping, true);

					// An item is checked only when every bit of its mask is set. A mode of 12 (4 |
					// 8) checks both `VariableLineSpacing` and `Automatic`; the larger masks need
					// all of their bits, not just one.
					if (((int)insertionMode & 1) != 0)
						mi.IsChecked = true;

					mi = this.AddMenuItem(pmi1, hImageList, MenuItemId.VariableLineSpacing, true);

					if (((int)insertionMode & 4) == 4)
						mi.IsChecked = true;

					mi = this.AddMenuItem(pmi1, hImageList, MenuItemId.Automatic, true);

					if (((int)insertionMode & 8) == 8)
						mi.IsChecked = true;

					mi = this.AddMenuItem(pmi1, hImageList, MenuItemId.TopAligned, true);

					if (((int)insertionMode & 262146) == 262146)
						mi.IsChecked = true;

					mi = this.AddMenuItem(pmi1, hImageList, MenuItemId.MiddleAligned, true);

					if (((int)insertionMode & 524290) == 524290)
						mi.IsChecked = true;
				}
			}

			this.AddMenuItem(cm, hImageList, MenuItemId.FrameBackgroundColor, bCanEdit);

			return cm;
		}

		/// <summary>
		/// Menu for text and paragraph locations. The location flags, license type and clipboard
		/// formats decide which sections appear.
		/// </summary>
		private ContextMenu GetTextContextMenu(ContextMenuLocation e)
		{
			IntPtr hImageList = _helperLibraries.GetImageList();
			ContextMenu cm = new ContextMenu();

			IList clipboardFormats = this.obteZo.GetClipboardFormats();
			bool bCanCopy = this.obteZo.CanCopy;

			bool bCanEdit = this.obteZo.CanEdit;
			bool bCharacterFormat = (obteZo.CanCharacterFormat);
			bool bParagraphFormat = (obteZo.CanParagraphFormat);
			bool bTableFormat = (obteZo.CanTableFormat);
			bool bStyleFormat = (obteZo.CanStyleFormat);

			// Undo and Redo also need the `Text` flag, so a location flagged only as `Paragraph`
			// shows them disabled.
			this.AddMenuItem(cm, hImageList, MenuItemId.Undo, bCanEdit & bCanCopy && ((e & ContextMenuLocation.Text) != 0));
			this.AddMenuItem(cm, hImageList, MenuItemId.Redo, bCanCopy && ((e & ContextMenuLocation.Text) != 0));

			// The parent is enabled only when the control is editable and the clipboard has at
			// least one format. The submenu is built under the same condition, and each child is
			// enabled by the formats it accepts.
			MenuItem pastemi = this.AddMenuItem(cm, hImageList, MenuItemId.MenuItem_Paste,
				bCanEdit && (clipboardFormats != null) && (clipboardFormats.Count > 0));

			if (bCanEdit && (clipboardFormats != null) && (clipboardFormats.Count > 0))
			{
				this.AddMenuItem(pastemi, hImageList, MenuItemId.MenuItem_PasteText,
					(clipboardFormats.Contains((ClipboardFormat)2) ||
					 clipboardFormats.Contains((ClipboardFormat)3) ||
					 clipboardFormats.Contains((ClipboardFormat)9)));

				this.AddMenuItem(pastemi, hImageList, MenuItemId.MenuItem_PasteImage,
					clipboardFormats.Contains((ClipboardFormat)5));

				this.AddMenuItem(pastemi, hImageList, MenuItemId.MenuItem_PasteRTF,
					(clipboardFormats.Contains((ClipboardFormat)4) ||
					 clipboardFormats.Contains((ClipboardFormat)8)));

				this.AddMenuItem(pastemi, hImageList, MenuItemId.MenuItem_PasteOpenXML,
					clipboardFormats.Contains((ClipboardFormat)7));

				this.AddMenuItem(pastemi, hImageList, MenuItemId.MenuItem_PasteUnicodeText,
					clipboardFormats.Contains((ClipboardFormat)10));

				this.AddMenuItem(pastemi, hImageList, MenuItemId.MenuItem_PasteWord6_2007,
					clipboardFormats.Contains((ClipboardFormat)11));

				this.AddMenuItem(pastemi, hImageList, MenuItemId.MenuItem_PasteHTML,
					clipboardFormats.Contains((ClipboardFormat)12));
			}

			cm.Items.Add(new Separator());

			// The row-resizing branch replaces the whole formatting block. A trial license falls
			// through to the `else` path even when the flag is set.
			if ((e & ContextMenuLocation.RowResizing) != 0 && this.license.GetLicenseType() != DocumentServer.LicenseType.Trial)
			{
				this.AddMenuItem(cm, hImageList, MenuItemId.TableRows_InsertBefore, bCanEdit);
				this.AddMenuItem(cm, hImageList, MenuItemId.TableRows_InsertAfter, bCanEdit);

				// When vertical column resizing is also flagged, three AutoFit entries are added
				// and always enabled; otherwise a single table AutoFit entry is added.
				if ((e & ContextMenuLocation.VerticalColumnResizing) != 0)
				{
					this.AddMenuItem(cm, hImageList, MenuItemId.AutoFit_AutoFitColumnToMaximumContents, true);
					this.AddMenuItem(cm, hImageList, MenuItemId.AutoFit_AutoFitColumnToMinimumContents, true);
					this.AddMenuItem(cm, hImageList, MenuItemId.AutoFit_FixedSize, true);
				}
				else
					this.AddMenuItem(cm, hImageList, MenuItemId.TableResize_AutoFit, bCanEdit);
			}
			else
			{
				this.AddMenuItem(cm, hImageList, MenuItemId.Font_, bCharacterFormat);
				this.AddMenuItem(cm, hImageList, MenuItemId.Paragraph_, bParagraphFormat);

				this.AddMenuItem(cm, hImageList, MenuItemId.Numbering_, bParagraphFormat);

				this.AddMenuItem(cm, hImageList, MenuItemId.Style__, bStyleFormat);

				// Inside a table, a `Paragraph` flag gives a cell-format submenu with enabled
				// children, while other locations get one table-format entry.
				if ((e & ContextMenuLocation.InTable) != 0)
				{
					cm.Items.Add(new Separator());

					if ((e & ContextMenuLocation.Paragraph) != 0)
					{
						MenuItem pmi3 = this.AddMenuItem(cm, hImageList, MenuItemId.CellFormat, true);

						this.AddMenuItem(pmi3, hImageList, MenuItemId.Cell_Format, true);
						this.AddMenuItem(pmi3, hImageList, MenuItemId.Border_, true);
						this.AddMenuItem(pmi3, hImageList, MenuItemId.Shading, true);
						this.AddMenuItem(pmi3, hImageList, MenuItemId.Position, true);
					}
					else
						this.AddMenuItem(cm, hImageList, MenuItemId.TableFormat, bCanEdit & bTableFormat);

					MenuItem pmi2 = this.AddMenuItem(cm, hImageList, MenuItemId.TableProperties, bCanEdit);

					if (bCanEdit)
					{
						this.AddMenuItem(pmi2, hImageList, MenuItemId.Insert_, bTableFormat);
						this.AddMenuItem(pmi2, hImageList, MenuItemId.Delete_, bTableFormat);
						this.AddMenuItem(pmi2, hImageList, MenuItemId.Merge_, bTableFormat);
						this.AddMenuItem(pmi2, hImageList, MenuItemId.Split, bTableFormat);
					}

					this.AddMenuItem(cm, hImageList, MenuItemId.MenuItem_BackgroundColor, bTableFormat);
				}

				// This section and the drawing and header/footer sections below are left out for
				// both Trial and Read licenses. The column-resizing section only needs a license
				// other than Trial.
				if ((e & ContextMenuLocation.Image) != 0 && bCanEdit && this.license.GetLicenseType() != DocumentServer.LicenseType.Trial
					&& this.license.GetLicenseType() != DocumentServer.LicenseType.Read)
				{
					cm.Items.Add(new Separator());

					this.AddMenuItem(cm, hImageList, MenuItemId.WordCount, true);
					this.AddMenuItem(cm, hImageList, MenuItemId.DocumentCount, true);
					this.AddMenuItem(cm, hImageList, MenuItemId.Thesaurus, true);
				}

				if ((e & ContextMenuLocation.Drawing) != 0 && bCanEdit && this.license.GetLicenseType() != DocumentServer.LicenseType.Trial
					&& this.license.GetLicenseType() != DocumentServer.LicenseType.Read)
				{
					cm.Items.Add(new Separator());

					this.AddMenuItem(cm, hImageList, MenuItemId.ChangeFooter, true);
					this.AddMenuItem(cm, hImageList, MenuItemId.RecalculateFields, true);
				}

				if ((e & ContextMenuLocation.VerticalColumnResizing) != 0 && this.license.GetLicenseType() != DocumentServer.LicenseType.Trial)
				{
					cm.Items.Add(new Separator());

					this.AddMenuItem(cm, hImageList, MenuItemId.AutoFit_AutoFitColumnToMaximumContents, true);
					this.AddMenuItem(cm, hImageList, MenuItemId.AutoFit_AutoFitColumnToMinimumContents, true);
					this.AddMenuItem(cm, hImageList, MenuItemId.AutoFit_FixedSize, true);
				}

				if ((e & ContextMenuLocation.HeaderFooter) != 0 && this.license.GetLicenseType() != DocumentServer.LicenseType.Trial
					&& this.license.GetLicenseType() != DocumentServer.LicenseType.Read)
				{
					cm.Items.Add(new Separator());
					this.AddMenuItem(cm, hImageList, MenuItemId.MenuItem_ChangeHeader, true);
				}

				// Because of the `else if`, a location with both `Text` and `Paragraph` gets only
				// the short Insert submenu with its single field entry.
				if ((e & ContextMenuLocation.Text) != 0)
				{
					if ((e & ContextMenuLocation.VerticalColumnResizing) == 0 && this.license.GetLicenseType() != DocumentServer.LicenseType.Trial)
					{
						cm.Items.Add(new Separator());
						MenuItem fieldmi = this.AddMenuItem(cm, hImageList, MenuItemId.MenuItem_Insert, bCanEdit);
						this.AddMenuItem(fieldmi, hImageList, MenuItemId.InsertComboBoxField, true);
					}
				}
				else if ((e & ContextMenuLocation.Paragraph) != 0 && bCanEdit)
				{
					cm.Items.Add(new Separator());
					MenuItem pmi1 = this.AddMenuItem(cm, hImageList, MenuItemId.MenuItem_Insert, bCanEdit);

					// A context type of 4 puts `SingleLineMode` first, followed by a separator.
					if (this.license.GetLicenseType() != DocumentServer.LicenseType.Trial && ci.type == 4)
					{
						this.AddMenuItem(pmi1, hImageList, MenuItemId.SingleLineMode, true);
						pmi1.Items.Add(new Separator());
					}

					this.AddMenuItem(pmi1, hImageList, MenuItemId.MenuItem_ParagraphBreak, true);

					if ((e & ContextMenuLocation.InTable) != 0)
					{
						this.AddMenuItem(pmi1, hImageList, MenuItemId.MenuItem_RowBefore, bTableFormat);
						this.AddMenuItem(pmi1, hImageList, MenuItemId.MenuItem_RowAfter, bTableFormat);
						this.AddMenuItem(pmi1, hImageList, MenuItemId.MenuItem_ColumnBefore, bTableFormat);
						this.AddMenuItem(pmi1, hImageList, MenuItemId.MenuItem_ColumnAfter, bTableFormat);
						pmi1.Items.Add(new Separator());
					}

					this.AddMenuItem(pmi1, hImageList, MenuItemId.TextBox, true);

					if (this.license.GetLicenseType() != DocumentServer.LicenseType.Trial)
						this.AddMenuItem(pmi1, hImageList, MenuItemId.MenuItem_Picture, true);

					// The file-insert entries need a context type of 1. Each is also left out when
					// the location already carries the matching `Image` or `Drawing` flag.
					if (ci.type == 1 && this.license.GetLicenseType() != DocumentServer.LicenseType.Trial && this.license.GetLicenseType() != DocumentServer.LicenseType.Read)
					{
						if ((e & ContextMenuLocation.Image) == 0)
							this.AddMenuItem(pmi1, hImageList, MenuItemId.InsertImageFromFile, true);

						if ((e & ContextMenuLocation.Drawing) == 0)
							this.AddMenuItem(pmi1, hImageList, MenuItemId.MenuItem_InsertDrawingFromFile, true);
					}
				}
			}

			return cm;
		}

		/// <summary>
		/// The row and column edit entries are always enabled; the cell, table, copy and paste
		/// entries follow `CanEdit`. A location flagged as both row and column gets the entries for
		/// both.
		/// </summary>
		private ContextMenu GetTableContextMenu(ContextMenuLocation e)
		{
			IntPtr hImageList = _helperLibraries.GetImageList();
			ContextMenu cm = new ContextMenu();

			bool bCanEdit = this.obteZo.CanEdit;

			if ((e & ContextMenuLocation.Row) != 0)
				this.AddMenuItem(cm, hImageList, MenuItemId.EditTableRow, true);

			if ((e & ContextMenuLocation.Cell) != 0)
				this.AddMenuItem(cm, hImageList, MenuItemId.EditTableCell, bCanEdit);

			if ((e & ContextMenuLocation.Column) != 0)
				this.AddMenuItem(cm, hImageList, MenuItemId.EditTableColumn, true);

			if ((e & ContextMenuLocation.Table) != 0)
				this.AddMenuItem(cm, hImageList, MenuItemId.EditTable, bCanEdit);

			this.AddMenuItem(cm, hImageList, MenuItemId.Copy, bCanEdit);

			if ((e & ContextMenuLocation.Row) != 0)
				this.AddMenuItem(cm, hImageList, MenuItemId.PasteTableRow, bCanEdit);

			if ((e & ContextMenuLocation.Column) != 0)
				this.AddMenuItem(cm, hImageList, MenuItemId.PasteTableColumn, bCanEdit);

			cm.Items.Add(new Separator());

			this.AddMenuItem(cm, hImageList, MenuItemId.TableParagraph, bCanEdit);
			this.AddMenuItem(cm, hImageList, MenuItemId.TableNumbering, bCanEdit);

			return cm;
		}

		/// <summary>
		/// Offers only new and delete text frame entries, enabled by `CanEdit`.
		/// </summary>
		ContextMenu GetLayoutContextMenu()
		{
			IntPtr hImageList = _helperLibraries.GetImageList();
			ContextMenu cm = new ContextMenu();

			bool bCanEdit = this.obteZo.CanEdit;

			this.AddMenuItem(cm, hImageList, MenuItemId.NewTextFrame, bCanEdit);
			this.AddMenuItem(cm, hImageList, MenuItemId.DeleteTextFrame, bCanEdit);

			return cm;
		}

		/// <summary>
		/// Works for both a `ContextMenu` and a `MenuItem` parent, because both are `ItemsControl`.
		/// Returns the new item so callers can nest children under it or set a check mark.
		/// </summary>
		MenuItem AddMenuItem(ItemsControl cm, IntPtr hImageList, MenuItemId ti, bool bEnable)
		{
			System.Drawing.Bitmap img = null;

			// The metric picks an offset into the image list: below 24 adds 0, 24 to 31 adds 1000,
			// 32 or more adds 2000. For example, a metric of 28 with id 15 asks for index 1015.
			int nGroup = NativeMethods.GetSystemMetrics(72);

			IntPtr hBmp = NativeMethods.WPFDrawIndirect(hImageList,
					new System.IntPtr((int)ti + (nGroup < 24 ? 0 : (nGroup < 32 ? 1000 : 2000))));

			// `FromHbitmap` copies the pixels, so the native handle can be freed right away. When
			// no bitmap is returned, the item simply has no icon.
			if (hBmp != System.IntPtr.Zero)
			{
				img = System.Drawing.Image.FromHbitmap(hBmp);
				NativeMethods.WPFDeleteBitmap(hBmp);
			}

			// The resource key is the enum name of the id plus 300; id 7 looks up the `TxString`
			// member whose value is 307.
			TxString t = (TxString)((int)ti + 300);
			string strText = rm.GetString(t.ToString());

			MenuItem mi = new MenuItem();
			mi.Header = strText;
			// Stored as a plain int because `MenuItem_Click` accepts only an int tag.
			mi.Tag = (int)ti;
			mi.IsEnabled = bEnable;

			if (img != null) mi.Icon = this.GetImage(img);

			mi.Click += new RoutedEventHandler(MenuItem_Click);
			cm.Items.Add(mi);

			return mi;
		}

		/// <summary>
		/// Converts a GDI+ bitmap into a WPF image by round-tripping through PNG in memory. White
		/// pixels in the icon become transparent.
		/// </summary>
		private System.Windows.Controls.Image GetImage(System.Drawing.Bitmap img)
		{
			MemoryStream memStrTemp = new MemoryStream();
			img.MakeTransparent(System.Drawing.Color.White);
			img.Save(memStrTemp, System.Drawing.Imaging.ImageFormat.Png);
			// Rewinds the stream so the decoder reads the PNG from its first byte.
			memStrTemp.Position = 0;

			BitmapImage imgTemp = new BitmapImage();
			imgTemp.BeginInit();
			// The stream is rewound but not disposed before decoding.
			imgTemp.StreamSource = memStrTemp;
			imgTemp.EndInit();

			return new System.Windows.Controls.Image() { Source = imgTemp };
		}
	}
}
