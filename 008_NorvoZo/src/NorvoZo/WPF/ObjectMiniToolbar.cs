/*
 * Builds and runs a mini toolbar with color, transparency and line width menus for a selected text
 * frame, drawing or barcode. The constructor builds three groups that overlap in one grid cell.
 * UpdateGroupVisibility shows the group that fits the frame's runtime type, stores the frame in
 * m_oldFrame and fills the menus from it. Menu clicks and gallery selections write colors, alpha
 * values and widths back to that frame, its drawing control or its barcode proxy, and the Update
 * methods then re-check items from the object. While the toolbar is open it listens to the drawing
 * control or barcode proxy, so changes made elsewhere refresh the menus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;

using NorvoZo;
using NorvoZo.DataVisualization;
using NorvoZo.Drawing;
using NorvoZo.WPF;
using NorvoZo.WPF.Drawing;
using TXDrawingControl = NorvoZo.WPF.Drawing.TXDrawingControl;


namespace NorvoZo.WPF {
	/// <summary>
	/// Represents the Object Mini Toolbar which will be shown when frames, drawings or barcodes are selected.
	/// </summary>
	public class ObjectMiniToolbar : MiniToolbar {

		#region Fields

		/// <summary>
		/// Editor whose text frames, drawings and barcodes the toolbar reads and edits. Init
		/// subscribes to its TextFrameAppearanceChanged event, and most handlers check it for null
		/// before use.
		/// </summary>
		private ObteZo m_norvoZo;

		/// <summary>
		/// Resources come from the assembly of ObteZoCore.
		/// </summary>
		private ResourceManager m_resMgr;

		/// <summary>
		/// The frame the toolbar currently edits. UpdateGroupVisibility and
		/// UpdateTextFrameProperties assign it, and OnOpened, OnClosed and the click and gallery
		/// handlers read it to pick the object to change. OnOpened dereferences it without a null
		/// check, so it must be set before the toolbar opens.
		/// </summary>
		FrameBase m_oldFrame;

		#endregion


		#region Constructors

		internal ObjectMiniToolbar(ObteZo obteZo) {
			// Labels and headers are looked up through this manager, so it must exist before Init
			// builds the item groups.
			m_resMgr = new ResourceManager(typeof(ObteZoCore));

			Init(obteZo);
		}
		#endregion

		#region Methods

		/// <summary>
		/// Resizes the ObjectMiniToolbar with a given factor
		/// and resizes all included UI elements.
		/// </summary>
		internal override void OnDpiXChanged(double resizeFactor) {

			//images for menu and button item in toolbars (32px)

			ResourceProvider.ResizeImages(m_grGrid.Children, Enum.GetValues(typeof(NoSmallImageItems)), resizeFactor);

			// A selected text frame is looked up only when the editor is loaded and not at viewer
			// level. Otherwise txStyled stays null and the stock images are redrawn at the new
			// scale.
			TextFrame txStyled = null;
			if(m_norvoZo != null && m_norvoZo.IsLoaded && m_norvoZo.GetVersionInfo().Level != VersionInfo.ProductLevel.Viewer) {
				txStyled = m_norvoZo.TextFrames.GetItem();
			}

			if(txStyled != null) {

				// With a text frame selected, its color buttons are redrawn from its actual back
				// and border colors, and the gallery and Automatic items are synced with them.
				UpdateTextFrameBackColorMenu(txStyled);
				UpdateTextFrameBorderColorMenu(txStyled);

			} else {
				// Without a selection, both color buttons get their stock 32-pixel image scaled by
				// resizeFactor. The casts depend on Init having registered these names, because
				// FindName returns null for unknown names.
				var itmButton1 = m_grGrid.FindName(RibbonItem.TXITEM_TextFrameBackColor.ToString()) as RibbonMenuButton;
				itmButton1.LargeImageSource = ResourceProvider.CreateImage(itmButton1.Name, ImageProvider.ImageKind.Image32, resizeFactor);
				var itmButton2 = m_grGrid.FindName(RibbonItem.TXITEM_TextFrameBorderColor.ToString()) as RibbonMenuButton;
				itmButton2.LargeImageSource = ResourceProvider.CreateImage(itmButton2.Name, ImageProvider.ImageKind.Image32, resizeFactor);
			}

			// Line width and transparency buttons show no object color, so they are redrawn from
			// the stock image in every case.
			var itmButton3 = m_grGrid.FindName(RibbonItem.TXITEM_TextFrameLineWidth.ToString()) as RibbonMenuButton;
			itmButton3.LargeImageSource = ResourceProvider.CreateImage(itmButton3.Name, ImageProvider.ImageKind.Image32, resizeFactor);
			var itmButton4 = m_grGrid.FindName(RibbonItem.TXITEM_TextFrameTransparency.ToString()) as RibbonMenuButton;
			itmButton4.LargeImageSource = ResourceProvider.CreateImage(itmButton4.Name, ImageProvider.ImageKind.Image32, resizeFactor);

			// A false result means the color button was not updated from a drawing, so the stock
			// image is scaled instead.
			if(!UpdateSelectedDrawingBackColor()) {
				var itmButton5 = m_grGrid.FindName(RibbonItem.TXITEM_DrawingBackColor.ToString()) as RibbonMenuButton;
				itmButton5.LargeImageSource = ResourceProvider.CreateImage(itmButton5.Name, ImageProvider.ImageKind.Image32, resizeFactor);

			}

			if(!UpdateSelectedDrawingLineColor()) {
				var itmButton6 = m_grGrid.FindName(RibbonItem.TXITEM_DrawingLineColor.ToString()) as RibbonMenuButton;
				itmButton6.LargeImageSource = ResourceProvider.CreateImage(itmButton6.Name, ImageProvider.ImageKind.Image32, resizeFactor);
			}

			var itmButton7 = m_grGrid.FindName(RibbonItem.TXITEM_DrawingTransparency.ToString()) as RibbonMenuButton;
			itmButton7.LargeImageSource = ResourceProvider.CreateImage(itmButton7.Name, ImageProvider.ImageKind.Image32, resizeFactor);
			var itmButton8 = m_grGrid.FindName(RibbonItem.TXITEM_DrawingLineWidth.ToString()) as RibbonMenuButton;
			itmButton8.LargeImageSource = ResourceProvider.CreateImage(itmButton8.Name, ImageProvider.ImageKind.Image32, resizeFactor);


			// Uses the same lookup as for text frames. With a barcode selected, both color buttons
			// are redrawn from its colors, and updateGallery false leaves the gallery selections
			// untouched.
			BarcodeFrame txBarcode = null;
			if(m_norvoZo != null && m_norvoZo.GetVersionInfo().Level != VersionInfo.ProductLevel.Viewer && m_norvoZo.IsLoaded) {
				txBarcode = m_norvoZo.Barcodes.GetItem();
			}

			if(txBarcode != null) {

				UpdateSelectedBarcodeBackColor(true, false, txBarcode.Barcode);
				UpdateSelectedBarcodeBackColor(false, false, txBarcode.Barcode);

			} else {
				var itmButton9 = m_grGrid.FindName(RibbonItem.TXITEM_BarcodeBackColor.ToString()) as RibbonMenuButton;
				itmButton9.LargeImageSource = ResourceProvider.CreateImage(itmButton9.Name, ImageProvider.ImageKind.Image32, resizeFactor);
				var itmButton10 = m_grGrid.FindName(RibbonItem.TXITEM_BarcodeForeColor.ToString()) as RibbonMenuButton;
				itmButton10.LargeImageSource = ResourceProvider.CreateImage(itmButton10.Name, ImageProvider.ImageKind.Image32, resizeFactor);
			}

			var itmButton11 = m_grGrid.FindName(RibbonItem.TXITEM_BarcodeTransparency.ToString()) as RibbonMenuButton;
			itmButton11.LargeImageSource = ResourceProvider.CreateImage(itmButton11.Name, ImageProvider.ImageKind.Image32, resizeFactor);
		}

		private void Init(ObteZo obteZo) {

			// The editor must be stored first, because the Create methods pass m_norvoZo on to
			// CreateColorMenuButton.
			m_norvoZo = obteZo;

			#region TextFrame Appearance Items

			// Each group is added to m_grGrid before the FindName calls below, since the galleries
			// are found by the names registered while the groups are built.
			m_grGrid.Children.Add(CreateTextFrameBordersAndBackgroundItems(0));
			// Appearance changes made elsewhere in the editor refresh the text frame menus, and
			// through UpdateTextFrameProperties they also reassign m_oldFrame.
			if(m_norvoZo != null) {
				m_norvoZo.TextFrameAppearanceChanged += new TextFrameEventHandler(txtControl_TextFrameAppearanceChanged);
			}

			// Selection changes of every gallery go to one shared handler, which tells the
			// galleries apart by their names.
			m_dpdSelectedItemProperty.AddValueChanged(m_grGrid.FindName("TXITEM_TextFrameBackColor_Gallery"), 
				new EventHandler(RibbonTabHelper_UpdateGallerySelectedItem));
			m_dpdSelectedItemProperty.AddValueChanged(m_grGrid.FindName("TXITEM_TextFrameBorderColor_Gallery"), 
				new EventHandler(RibbonTabHelper_UpdateGallerySelectedItem));
			#endregion

			#region Drawing Items

			m_grGrid.Children.Add(CreateDrawingBordersAndBackgroundItems(0));

			m_dpdSelectedItemProperty.AddValueChanged(m_grGrid.FindName("TXITEM_DrawingBackColor_Gallery"), 
				new EventHandler(RibbonTabHelper_UpdateGallerySelectedItem));
			m_dpdSelectedItemProperty.AddValueChanged(m_grGrid.FindName("TXITEM_DrawingLineColor_Gallery"), 
				new EventHandler(RibbonTabHelper_UpdateGallerySelectedItem));

			#endregion

			#region Barcode Items

			m_grGrid.Children.Add(CreateBarcodeColorsAndAlignmentGroup(0));

			m_dpdSelectedItemProperty.AddValueChanged(m_grGrid.FindName("TXITEM_BarcodeBackColor_Gallery"), 
				new EventHandler(RibbonTabHelper_UpdateGallerySelectedItem));

			m_dpdSelectedItemProperty.AddValueChanged(m_grGrid.FindName("TXITEM_BarcodeForeColor_Gallery"), 
				new EventHandler(RibbonTabHelper_UpdateGallerySelectedItem));

			#endregion
		}

		/// <summary>
		/// Shows exactly one of the three groups, chosen by the frame's runtime type, and fills
		/// that group's menus from the frame. The switch compares full type names, so only these
		/// exact types match. A null frame still clears m_oldFrame but leaves visibility and menus
		/// as they were.
		/// </summary>
		internal void UpdateGroupVisibility(FrameBase oSFrame) {

			if((m_oldFrame = oSFrame) != null) {

				switch(m_oldFrame.GetType().ToString()) {

					case "NorvoZo.TextFrame":

						(m_grGrid.FindName(RibbonItem.TXITEM_TextFrame_BordersandBackgroundGroup.ToString()) as Grid).Visibility = Visibility.Visible;
						(m_grGrid.FindName(RibbonItem.TXITEM_Drawing_BordersandBackgroundGroup.ToString()) as Grid).Visibility = Visibility.Collapsed;
						(m_grGrid.FindName(RibbonItem.TXITEM_Barcode_ColorsAndAlignmentGroup.ToString()) as Grid).Visibility = Visibility.Collapsed;

						UpdateTextFrameProperties(m_oldFrame as TextFrame);

						break;

					case "NorvoZo.DataVisualization.DrawingFrame":

						(m_grGrid.FindName(RibbonItem.TXITEM_TextFrame_BordersandBackgroundGroup.ToString()) as Grid).Visibility = Visibility.Collapsed;
						(m_grGrid.FindName(RibbonItem.TXITEM_Drawing_BordersandBackgroundGroup.ToString()) as Grid).Visibility = Visibility.Visible;
						(m_grGrid.FindName(RibbonItem.TXITEM_Barcode_ColorsAndAlignmentGroup.ToString()) as Grid).Visibility = Visibility.Collapsed;

						UpdateDrawingProperties(m_oldFrame as DrawingFrame);

						break;

					case "NorvoZo.DataVisualization.BarcodeFrame":

						(m_grGrid.FindName(RibbonItem.TXITEM_TextFrame_BordersandBackgroundGroup.ToString()) as Grid).Visibility = Visibility.Collapsed;
						(m_grGrid.FindName(RibbonItem.TXITEM_Drawing_BordersandBackgroundGroup.ToString()) as Grid).Visibility = Visibility.Collapsed;
						(m_grGrid.FindName(RibbonItem.TXITEM_Barcode_ColorsAndAlignmentGroup.ToString()) as Grid).Visibility = Visibility.Visible;

						UpdateBarcodeProperties(m_oldFrame as BarcodeFrame);

						break;
				}
			}
		}

		/// <summary>
		/// Called when the mini toolbar control is opened.
		/// </summary>
		protected override void OnOpened(EventArgs e) {

			// m_oldFrame is read without a null check, so UpdateGroupVisibility must have run with
			// a frame first. Text frames need no subscription here, because their updates arrive
			// through the editor event subscribed in Init.
			switch(m_oldFrame.GetType().ToString()) {

				case "NorvoZo.DataVisualization.DrawingFrame": {

						// Only a TXDrawingControl is watched for property and shape format
						// changes. Any other drawing type gets no live menu updates while the
						// toolbar is open.
						if((m_oldFrame as DrawingFrame).Drawing is TXDrawingControl txDrawingControl) {

							txDrawingControl.PropertyChanged += txDrawingControl_PropertyChanged;

							txDrawingControl.ShapeFormatChanged += new ShapeEventHandler(txfDrawingControl_ShapeFormatChanged);
						}

						break;
					}
				case "NorvoZo.DataVisualization.BarcodeFrame": {

						// The proxy is looked up in iapi.objects under the frame's mcreator key,
						// and the dictionary indexer throws if that key is missing. Removing
						// before adding keeps a single subscription, because OnClosed leaves this
						// handler attached when the same proxy is opened again.
						if(m_norvoZo.iapi.objects as Dictionary<int, ControlProxy> is Dictionary<int, ControlProxy> d 
							&& d[m_oldFrame.mcreator] is BarcodeColorProxy proxy) {

							proxy.PropertyChanged -= BarcodeProxy_PropertyChanged;
							proxy.PropertyChanged += BarcodeProxy_PropertyChanged;
						}
						break;
					}
			}

			base.OnOpened(e);
		}

		/// <summary>
		/// Gate read by RibbonTabHelper_UpdateGallerySelectedItem. While it is false, gallery
		/// selection changes are ignored and no color is written back to the object.
		/// </summary>
		bool _IsGallerySelectedItemChangedEnabled = true;
		[Obfuscation(Exclude = true)]
		internal bool IsGallerySelectedItemChangedEnabled {
			get { return _IsGallerySelectedItemChangedEnabled; }
			set { _IsGallerySelectedItemChangedEnabled = value; }
		}
		/// <summary>
		/// The drawing control's colors and width are watched while the toolbar is open.
		/// </summary>
		void txDrawingControl_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			// A BackColor change also refreshes the transparency menu, because drawing
			// transparency is read from the alpha of the back color.
			switch(e.PropertyName) {
				case "BackColor": dpdBackColor_ValueChanged(sender, e); break;
				case "BorderColor": dpdBorderColor_ValueChanged(sender, e); break;
				case "BorderWidth": dpdBorderWidth_ValueChanged(sender, e); break;
			}
		}

		void dpdBackColor_ValueChanged(object sender, EventArgs e) {
			TXDrawingControl txDrawingControl = sender as TXDrawingControl;
			// With a null frame, UpdateSelectedDrawingBackColor fetches the selected drawing
			// itself and updates the menus only if that drawing's Drawing is this control.
			UpdateSelectedDrawingBackColor(txDrawingControl, null);
			UpdateSelectedDrawingTransparency(txDrawingControl, null);
		}

		void dpdBorderColor_ValueChanged(object sender, EventArgs e) {
			UpdateSelectedDrawingLineColor(sender as TXDrawingControl, null);
		}

		void dpdBorderWidth_ValueChanged(object sender, EventArgs e) {
			UpdateSelectedDrawingLineWidthMenu(sender as TXDrawingControl);
		}

		protected override void OnClosed(EventArgs e) {

			// Handlers are removed from the control that m_oldFrame holds at close time. That is
			// the control subscribed in OnOpened only if m_oldFrame was not reassigned in between.
			// Removing a newly created ShapeEventHandler works because delegates compare equal by
			// target and method. Barcode proxies keep their handler, and OnOpened removes it
			// before adding it again.
			if(m_oldFrame != null) {
				switch(m_oldFrame.GetType().ToString()) {

					case "NorvoZo.DataVisualization.DrawingFrame": {

							if((m_oldFrame as DrawingFrame).Drawing is TXDrawingControl txDrawingControl) {

								txDrawingControl.PropertyChanged -= txDrawingControl_PropertyChanged;

								txDrawingControl.ShapeFormatChanged -= new ShapeEventHandler(txfDrawingControl_ShapeFormatChanged);
							}

							break;
						}
					case "NorvoZo.DataVisualization.BarcodeFrame": {
							break;
						}
				}
			}

			base.OnClosed(e);
		}

		#region TextFrame and DrawingFrame Items

		/// <summary>
		/// Builds the text frame group as a Grid spanning rows 0 to 2 of m_grGrid in column
		/// iColumn. Its four auto-sized columns hold back color, transparency, line width and
		/// border color, in that order.
		/// </summary>
		Grid CreateTextFrameBordersAndBackgroundItems(int iColumn) {

			/****************************************************************/
			/*************** Text Frame Backcolor, Borders and Transparency *******************/
			/****************************************************************/

			#region TXITEM_TextFrame_BordersandBackgroundGroup

			var group = new Grid();
			group.Name = RibbonItem.TXITEM_TextFrame_BordersandBackgroundGroup.ToString();

			// Registering the group name on m_grGrid lets UpdateGroupVisibility find it. Init
			// places all three groups in column 0, so they overlap, and visibility alone decides
			// which one shows.
			m_grGrid.RegisterName(group.Name, group);

			Grid.SetRow(group, 0);
			Grid.SetRowSpan(group, 3);
			Grid.SetColumn(group, iColumn);

			group.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			group.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			group.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			group.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

			#region TXITEM_TextFrameBackColor

			// The update methods later look up items named after this button with the suffixes
			// _Gallery, _Automatic and _MoreColors, so the button name is also their key.
			group.Children.Add(CreateColorMenuButton( 
				RibbonItem.TXITEM_TextFrameBackColor.ToString(), 
				"Automatic", true, 0, m_norvoZo, m_resMgr));

			#endregion

			// The transparency and line width builders are shared with the drawing group and
			// differ only in the name passed in. The click handlers tell the object kind apart by
			// that name.
			group.Children.Add(CreateTextFrameTransparencyItem(RibbonItem.TXITEM_TextFrameTransparency.ToString(), 1));
			group.Children.Add(CreateTextFrameLineWidthItem(RibbonItem.TXITEM_TextFrameLineWidth.ToString(), 2));

			#region TXITEM_TextFrameBorderColor

			group.Children.Add(CreateColorMenuButton(
				RibbonItem.TXITEM_TextFrameBorderColor.ToString(), 
				"Automatic", true, 3, m_norvoZo, m_resMgr));

			#endregion

			#endregion

			return group;
		}

		/// <summary>
		/// Builds the drawing group with the same layout as the text frame group. Its columns hold
		/// back color, line color, transparency and line width.
		/// </summary>
		Grid CreateDrawingBordersAndBackgroundItems(int iColumn) {

			/****************************************************************/
			/*************** Drawing Backcolor, Borders and Transparency ****************/
			/****************************************************************/

			#region TXITEM_Drawing_BordersandBackgroundGroup

			var group = new Grid();
			group.Name = RibbonItem.TXITEM_Drawing_BordersandBackgroundGroup.ToString();

			m_grGrid.RegisterName(group.Name, group);

			Grid.SetRow(group, 0);
			Grid.SetRowSpan(group, 3);
			Grid.SetColumn(group, iColumn);

			group.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			group.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			group.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			group.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

			#region TXITEM_DrawingBackColor

			group.Children.Add(CreateColorMenuButton(
				RibbonItem.TXITEM_DrawingBackColor.ToString(), 
				"Automatic", true, 0, m_norvoZo, m_resMgr, false));

			#endregion

			#region TXITEM_DrawingLineColor

			group.Children.Add(CreateColorMenuButton(
				RibbonItem.TXITEM_DrawingLineColor.ToString(), 
				"Automatic", true, 1, m_norvoZo, m_resMgr));

			#endregion

			group.Children.Add(CreateTextFrameTransparencyItem(
				RibbonItem.TXITEM_DrawingTransparency.ToString(), 2));

			group.Children.Add(CreateTextFrameLineWidthItem(
				RibbonItem.TXITEM_DrawingLineWidth.ToString(), 3));

			#endregion

			return group;
		}
		#endregion


		#region Barcode Items

		/// <summary>
		/// The barcode group has only three columns: back color, fore color and transparency. It
		/// has no line width item.
		/// </summary>
		Grid CreateBarcodeColorsAndAlignmentGroup(int iColumn) {

			/********************************************/
			/******* Barcode Colors and Transparency ******/
			/********************************************/

			#region TXITEM_Barcode_ColorsAndAlignmentGroup

			var group = new Grid();
			group.Name = RibbonItem.TXITEM_Barcode_ColorsAndAlignmentGroup.ToString();

			m_grGrid.RegisterName(group.Name, group);

			Grid.SetRow(group, 0);
			Grid.SetRowSpan(group, 3);
			Grid.SetColumn(group, iColumn);

			group.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			group.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			group.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

			#region TXITEM_BarcodeBackColor

			group.Children.Add(CreateColorMenuButton(
				RibbonItem.TXITEM_BarcodeBackColor.ToString(), 
				"Automatic", true, 0, m_norvoZo, m_resMgr));

			#endregion

			#region TXITEM_BarcodeForeColor

			group.Children.Add(CreateColorMenuButton(
				RibbonItem.TXITEM_BarcodeForeColor.ToString(), 
				"Automatic", true, 1, m_norvoZo, m_resMgr));

			#endregion

			group.Children.Add(CreateTextFrameTransparencyItem(RibbonItem.TXITEM_BarcodeTransparency.ToString(), 2));

			#endregion

			return group;
		}


		#endregion

		#endregion

		#region Items For TextFrame

		/// <summary>
		/// Builds a line width menu button whose items carry their meaning in Tag. "0" means no
		/// line, "Single" and "Double" are frame styles, and a number is a raw width.
		/// m_LineWidthItem_Click and the update methods read these tags back.
		/// </summary>
		RibbonMenuButton CreateTextFrameLineWidthItem(string strName, int iColumn) {

			/*****************************/
			/******** TXITEM_TextFrameLineWidth ********/
			/*****************************/

			#region TXITEM_TextFrameLineWidth

			var itmButton = new RibbonMenuButton();
			itmButton.Name = strName;
			this.RegisterName(strName, itmButton);
			// Resource keys are derived from the item name. For example, TXITEM_DrawingLineWidth
			// reads LABEL_DrawingLineWidth, and the headers below read
			// HEADER_DrawingLineWidth_NoLine and so on.
			itmButton.Label = m_resMgr.GetString(strName.Replace("TXITEM", "LABEL"));

			Grid.SetColumn(itmButton, iColumn);

			#region TXITEM_TextFrameLineWidth_NoLine

			// Tag "0" gets this item checked when the border width is zero, and clicking it sets
			// width 0.
			var itmMenuItem = new RibbonMenuItem() {
				Name = strName + "_NoLine",
				Header = m_resMgr.GetString(strName.Replace("TXITEM", "HEADER") + "_NoLine"),
				IsCheckable = true,
				Tag = "0"
			};

			itmMenuItem.BorderThickness = new Thickness(0, 0, 0, 1);

			itmMenuItem.Click += new RoutedEventHandler(m_LineWidthItem_Click);

			itmButton.Items.Add(itmMenuItem);

			#endregion

			#region TXITEM_TextFrameLineWidth_Single

			// Tag "Single" selects the single-line style. On a text frame whose width is zero,
			// clicking it also sets width 15.
			itmMenuItem = new RibbonMenuItem() {
				Name = strName + "_Single",
				Header = m_resMgr.GetString(strName.Replace("TXITEM", "HEADER") + "_Single"),
				IsCheckable = true,
				Tag = "Single"
			};

			itmMenuItem.BorderThickness = new Thickness(0, 0, 0, 1);

			itmMenuItem.Click += new RoutedEventHandler(m_LineWidthItem_Click);

			itmButton.Items.Add(itmMenuItem);

			#endregion

			#region TXITEM_TextFrameLineWidth_Double

			// Tag "Double" selects the double-line style, and sets width 30 when the frame had a
			// width of zero.
			itmMenuItem = new RibbonMenuItem() {
				Name = strName + "_Double",
				Header = m_resMgr.GetString(strName.Replace("TXITEM", "HEADER") + "_Double"),
				IsCheckable = true,
				Tag = "Double"
			};

			itmMenuItem.BorderThickness = new Thickness(0, 0, 0, 1);
			itmMenuItem.BorderBrush = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#B9C9DA"));

			itmMenuItem.Click += new RoutedEventHandler(m_LineWidthItem_Click);

			itmButton.Items.Add(itmMenuItem);

			#endregion

			#region TXITEM_TextFrameLineWidth_xxx

			// Tag keeps the raw width i, while the name and header use sizeValue = i * 5, shown as
			// sizeValue / 100. For i = 5, sizeValue is 25, the suffix is _25 and the header is
			// 0.25 (F2, since 25 is not a multiple of 10). For i = 20, sizeValue is 100 and the
			// header is 1.0 (F1). The suffixes _25 to _600 match the NoSmallImageItems members.
			// The header uses the current culture's decimal separator.
			foreach(int i in new int[] { 5, 10, 15, 20, 30, 45, 60, 90, 120 }) {

				var itmRibbonMenuItem = new RibbonMenuItem();
				var sizeValue = i * 5;
				itmRibbonMenuItem.Name = strName + "_" + sizeValue;
				itmRibbonMenuItem.Tag = i.ToString();
				itmRibbonMenuItem.Header = (sizeValue / 100f).ToString(sizeValue % 10 == 0 ? "F1" : "F2");
				// The preview line is drawn from sizeValue, not from the tag.
				itmRibbonMenuItem.ImageSource = GetDrawingImageSourceForLineWidth(sizeValue);
				itmRibbonMenuItem.IsCheckable = true;
				itmRibbonMenuItem.Click += new RoutedEventHandler(m_LineWidthItem_Click);
				itmButton.Items.Add(itmRibbonMenuItem);
			}
			#endregion

			#endregion

			return itmButton;
		}

		/// <summary>
		/// Draws a 16 by 16 preview. The transparent rectangle fixes the image bounds, and the line
		/// through y = 8 is lineWidth / 72 thick but at least 1. For example, 25 gives 0.35 and is
		/// raised to 1, while 600 gives about 8.3.
		/// </summary>
		private ImageSource GetDrawingImageSourceForLineWidth(float lineWidth) {

			DrawingGroup drawingGroup = new DrawingGroup();
			using(DrawingContext drawingContext = drawingGroup.Open()) {

				drawingContext.DrawRectangle(
					new SolidColorBrush(Colors.Transparent),
					null,
					new Rect(new Size(16, 16)));

				drawingContext.DrawLine(
					new Pen((Brush)Brushes.Black, Math.Max(lineWidth / 72, 1)),
					new Point(0, 8),
					new Point(16, 8));
			}
			// Aliased edge mode turns off anti-aliasing, so the thin preview lines stay sharp.
			RenderOptions.SetEdgeMode(drawingGroup, EdgeMode.Aliased);
			return new DrawingImage(drawingGroup);
		}

		/**********************************************/
		/******** TXITEM_TextFrameTransparency ********/
		/**********************************************/

		RibbonMenuButton CreateTextFrameTransparencyItem(string strName, int iColumn) {

			#region TXITEM_TextFrameTransparency

			// Builds a transparency menu with eleven items, from 0 % to 100 % in steps of 10. Each
			// tag holds the percentage scaled to 0..255 as a double string: 10 % gives 25.5, 50 %
			// gives 127.5 and 100 % gives 255. Readers parse the tag and round it with
			// Convert.ToInt32, which rounds halves to even. So 25.5 becomes 26, 76.5 becomes 76
			// and 127.5 becomes 128.
			var itmButton = new RibbonMenuButton();
			itmButton.Name = strName;
			this.RegisterName(strName, itmButton);

			itmButton.Label = m_resMgr.GetString(strName.Replace("TXITEM", "LABEL"));

			Grid.SetColumn(itmButton, iColumn);

			var iValue = 0;

			for(var i = 0; i <= 10; i++) {

				#region TXITEM_TextFrameTransparency_xxx

				var itmRibbonMenuItem = new RibbonMenuItem();
				itmRibbonMenuItem.Name = strName + "_" + iValue;
				itmRibbonMenuItem.Header = iValue + " %";
				itmRibbonMenuItem.IsCheckable = true;

				// Zero is written as "0" directly. Other values are formatted in the current
				// culture, and TryParse reads them back in that same culture.
				itmRibbonMenuItem.Tag = iValue == 0 ? iValue.ToString() : ((255 * iValue) / 100d).ToString();

				itmRibbonMenuItem.Click += new RoutedEventHandler(m_TransparencyItem_Click);
				itmButton.Items.Add(itmRibbonMenuItem);

				iValue = iValue + 10;
				#endregion
			}
			#endregion

			return itmButton;
		}
		#endregion

		#region TextFrame Modifiers

		/// <summary>
		/// Makes textFrame the edited frame, then refreshes all four text frame controls from it.
		/// This runs both from UpdateGroupVisibility and from the editor's appearance event.
		/// </summary>
		internal void UpdateTextFrameProperties(TextFrame textFrame) {

			m_oldFrame = textFrame;

			UpdateTextFrameBackColorMenu(textFrame);
			UpdateTextFrameTransparencyMenu(textFrame);

			UpdateTextFrameLineWidthMenu(textFrame);
			UpdateTextFrameBorderColorMenu(textFrame);
		}

		void UpdateTextFrameBackColorMenu(TextFrame textFrame) {

			if(textFrame != null) {

				Color backgroundcolor = Color.FromArgb(
					textFrame.BackColor.A,
					textFrame.BackColor.R,
					textFrame.BackColor.G,
					textFrame.BackColor.B);

				if (m_grGrid.FindName("TXITEM_TextFrameBackColor") is RibbonMenuButton itmButton10) {
					ResourceProvider.UpdateColorMenuButtonImage(itmButton10, 
						ImageProvider.ImageKind.Image32, 1.0, textFrame.BackColor);
				}

				if(m_grGrid.FindName("TXITEM_TextFrameBackColor_Gallery") is RibbonGallery galBackColor) {

					// The back color counts as Automatic when its ToArgb value equals the page
					// back color packed the same way (A<<24 | R<<16 | G<<8 | B). In that case the
					// gallery selection is cleared and the Automatic item is checked. Otherwise
					// the gallery shows the color with its alpha.
					var pageBackColor = m_norvoZo.DisplayColors.PageBackColor;
					var systemPageBackcolor = pageBackColor.A << 24 | pageBackColor.R << 16 | pageBackColor.G << 8 | pageBackColor.B;
					var setAutomaticColor = (textFrame.BackColor.ToArgb() == systemPageBackcolor);

					Color? gallerySelected = setAutomaticColor ? null : (Color?)backgroundcolor;

					RibbonTabHelper.UpdateSelectedColor(this, galBackColor, gallerySelected);

					(m_grGrid.FindName("TXITEM_TextFrameBackColor_Automatic") as RibbonMenuItem).IsChecked = setAutomaticColor;
				}
			}
		}

		/// <summary>
		/// Checks the line width items that match the frame. A width of 0 forces style -1, so
		/// neither Single nor Double is checked and only the "0" item is. A numeric tag is compared
		/// with the raw width, so width 20 checks the item headed 1.0. A style item and a width
		/// item can be checked together. A null frame leaves -1 in both values and unchecks every
		/// item.
		/// </summary>
		void UpdateTextFrameLineWidthMenu(TextFrame textFrame) {

			if(m_grGrid.FindName("TXITEM_TextFrameLineWidth") is RibbonMenuButton itmButton) {

				int nBorderWidth = -1;
				int style = -1;

				if(textFrame != null) {
					nBorderWidth = textFrame.BorderWidth;

					style = (nBorderWidth == 0) ? -1 : (int)textFrame.GetStyle();
				}

				foreach(var item in itmButton.Items) {

					if(item is RibbonMenuItem itemRM) {

						switch(itemRM.Tag as string) {
							case "Single":
								itemRM.IsChecked = (style == (int)FrameStyle.SINGLE_LINE);
								break;
							case "Double":
								itemRM.IsChecked = (style == (int)FrameStyle.DOUBLE_LINE);
								break;
							default:
								if(int.TryParse(itemRM.Tag as string, out int itemIn)) {

									itemRM.IsChecked = (itemIn == nBorderWidth);
								}
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks the item whose rounded tag equals the frame's Transparency, so 128 checks 50 %. A
		/// null frame uses -1, so no item is checked.
		/// </summary>
		void UpdateTextFrameTransparencyMenu(TextFrame textFrame) {

			if(m_grGrid.FindName("TXITEM_TextFrameTransparency") is RibbonMenuButton itemWid) {

				int iTransparency = (textFrame != null) ? textFrame.Transparency : -1;

				foreach(var item in itemWid.Items) {

					if(item is RibbonMenuItem itemRM) {

						if(double.TryParse(itemRM.Tag as string, out double itemDbl)) {

							itemRM.IsChecked = (Convert.ToInt32(itemDbl) == iTransparency);
						}
					}
				}
			}
		}

		/// <summary>
		/// The border color counts as Automatic when it equals SystemColors.WindowTextColor packed
		/// into ARGB. The button image gets the border color including its alpha, and the gallery
		/// gets a WPF color built from the same components, or null when the color is automatic.
		/// </summary>
		void UpdateTextFrameBorderColorMenu(TextFrame textFrame) {

			if(textFrame != null) {

				System.Drawing.Color? foregroundColor = System.Drawing.Color.FromArgb(
					textFrame.GetBorderColor().A, textFrame.GetBorderColor());

				Color mediaColor = Color.FromArgb(
					foregroundColor.Value.A,
					foregroundColor.Value.R,
					foregroundColor.Value.G,
					foregroundColor.Value.B);

				if(m_grGrid.FindName("TXITEM_TextFrameBorderColor") is RibbonMenuButton ribbonApplicationMenu) {

					ResourceProvider.UpdateColorMenuButtonImage(ribbonApplicationMenu, ImageProvider.ImageKind.Image32, 
						1.0, foregroundColor);
				}


				if(m_grGrid.FindName("TXITEM_TextFrameBorderColor_Gallery") is RibbonGallery galForeColor) {

					var sys = SystemColors.WindowTextColor;
					var setAuto = (textFrame.GetBorderColor().ToArgb() == (sys.A << 24 | sys.R << 16 | sys.G << 8 | sys.B));

					var setColor = setAuto ? null : (Color?)mediaColor;

					RibbonTabHelper.UpdateSelectedColor(this, galForeColor, setColor);

					var item = m_grGrid.FindName("TXITEM_TextFrameBorderColor_Automatic") as RibbonMenuItem;
					item.IsChecked = setAuto;
				}
			}
		}
		#endregion

		#region DrawingFrame Modifiers

		/// <summary>
		/// Refreshes all four drawing controls from the frame's control. The color update methods
		/// still check that the control belongs to this frame. A null frame is ignored.
		/// </summary>
		internal void UpdateDrawingProperties(DrawingFrame drawingFrame) {

			if(drawingFrame != null) {
				var txDrawingControl = drawingFrame.Drawing as TXDrawingControl;

				UpdateSelectedDrawingBackColor(txDrawingControl, drawingFrame);
				UpdateSelectedDrawingTransparency(txDrawingControl, drawingFrame);
				UpdateSelectedDrawingLineColor(txDrawingControl, drawingFrame);
				UpdateSelectedDrawingLineWidthMenu(txDrawingControl);
			}
		}

		/// <summary>
		/// Refreshes the drawing back color button, gallery, Automatic and MoreColors items and
		/// returns true, or returns false without touching anything. Without a frame argument, the
		/// selected drawing is fetched from the editor unless it runs at viewer level. The update
		/// runs only when that drawing's Drawing is the given control, or when no drawing is found
		/// but a control is given.
		/// </summary>
		bool UpdateSelectedDrawingBackColor(TXDrawingControl txDrawingControl = null, 
			DrawingFrame drawingFrame = null) {

			var drawing = (null == drawingFrame && m_norvoZo.GetVersionInfo().Level != VersionInfo.ProductLevel.Viewer) ?
				m_norvoZo.Drawings.GetItem() : drawingFrame;

			if((null == drawing && null != txDrawingControl) || 
				(null != drawing && drawing.Drawing == txDrawingControl)) {

				var drawingBackColor = GetSelectedDrawingShapeColor(true, txDrawingControl);

				if(m_grGrid.FindName(RibbonItem.TXITEM_DrawingBackColor.ToString()) is RibbonMenuButton itmButton) {
					ResourceProvider.UpdateColorMenuButtonImage(itmButton, 
						ImageProvider.ImageKind.Image32, 1.0, drawingBackColor);
				}

				// Decides whether Automatic applies. In canvas mode with no shape selected, or
				// with the control hidden, automatic means a transparent white canvas, which
				// Automatic_Click writes as Colors.Transparent. Otherwise the fill counts as
				// automatic when it equals opaque (91, 155, 213), the fill Automatic_Click gives
				// shapes. The comparison works because GetSelectedDrawingShapeColor returns alpha
				// 255 for every color.
				bool isTransparent = false;
				if(drawingBackColor != null) {
					if(txDrawingControl.IsCanvasVisible) {
						if(txDrawingControl.Selection.Shapes.Length == 0 || !txDrawingControl.IsVisible) {
							isTransparent =
							(txDrawingControl.BackColor.Value.A == 0 &&
							 txDrawingControl.BackColor.Value.R == 255 &&
							 txDrawingControl.BackColor.Value.G == 255 &&
							 txDrawingControl.BackColor.Value.B == 255);

						} else if(txDrawingControl.IsVisible) {
							isTransparent = (drawingBackColor.Value.ToArgb() == System.Drawing.Color.FromArgb(91, 155, 213).ToArgb());
						}
					} else {
						isTransparent = (drawingBackColor.Value.ToArgb() == System.Drawing.Color.FromArgb(91, 155, 213).ToArgb());
					}
				} else {
					// With no common color, Automatic is checked only in canvas mode without a
					// selection. Mixed shape fills leave it unchecked.
					isTransparent = (txDrawingControl.IsCanvasVisible && (txDrawingControl.Selection.Shapes.Length == 0 || !txDrawingControl.IsVisible));
				}
				
				// The gallery receives an opaque color, or null to clear it when the fill is
				// automatic or mixed.
				Color? gallerySelected = (!isTransparent && drawingBackColor.HasValue) ?
					(Color?)Color.FromArgb(
						(byte)255,
						drawingBackColor.Value.R,
						drawingBackColor.Value.G,
						drawingBackColor.Value.B) : null;

				RibbonTabHelper.UpdateSelectedColor(this, m_grGrid.FindName(
					RibbonItem.TXITEM_DrawingBackColor.ToString() + "_Gallery") as RibbonGallery, gallerySelected);

				(m_grGrid.FindName("TXITEM_DrawingBackColor_Automatic") as RibbonMenuItem).IsChecked = isTransparent;

				(m_grGrid.FindName("TXITEM_DrawingBackColor_MoreColors") as RibbonMenuItem).IsEnabled = 
					!txDrawingControl.IsVisible || txDrawingControl.Selection.Shapes.Length != 0;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Works like UpdateSelectedDrawingBackColor, but for the outline. Automatic means a canvas
		/// border equal to SystemColors.WindowTextColor in canvas mode without a selection, and
		/// opaque black for selected shapes or the first shape.
		/// </summary>
		bool UpdateSelectedDrawingLineColor(TXDrawingControl txDrawingControl = null, 
			DrawingFrame drawingFrame = null) {

			var drawing = (null == drawingFrame && m_norvoZo.GetVersionInfo().Level != VersionInfo.ProductLevel.Viewer) ?
				m_norvoZo.Drawings.GetItem() : drawingFrame;

			if((null == drawing && null != txDrawingControl) || 
				(null != drawing && drawing.Drawing == txDrawingControl)) {

				var lineColor = GetSelectedDrawingShapeColor(false, txDrawingControl);

				if(m_grGrid.FindName(RibbonItem.TXITEM_DrawingLineColor.ToString()) is RibbonMenuButton itmButton) {
					ResourceProvider.UpdateColorMenuButtonImage(itmButton, 
						ImageProvider.ImageKind.Image32, 1.0, lineColor);
				}

				bool isBlack = false;
				if(lineColor != null) {
					if(txDrawingControl.IsCanvasVisible) {
						if(txDrawingControl.Selection.Shapes.Length == 0 || !txDrawingControl.IsVisible) {

							isBlack = (Color.FromArgb(lineColor.Value.A, lineColor.Value.R, lineColor.Value.G,lineColor.Value.B) 
							== Color.FromArgb(SystemColors.WindowTextColor.A, SystemColors.WindowTextColor.R, 
								SystemColors.WindowTextColor.G,	SystemColors.WindowTextColor.B));

						} else if(txDrawingControl.IsVisible)
						{
							isBlack = lineColor.Value.ToArgb() == System.Drawing.Color.Black.ToArgb();
						}
					} else {
						isBlack = lineColor.Value.ToArgb() == System.Drawing.Color.Black.ToArgb();
					}
				} else {
					isBlack = (txDrawingControl.IsCanvasVisible && (txDrawingControl.Selection.Shapes.Length == 0 || !txDrawingControl.IsVisible));
				}

				Color? gallerySelected = (!isBlack && lineColor.HasValue) ? 
					(Color?)Color.FromArgb(	(byte)255, 
						lineColor.Value.R,
						lineColor.Value.G,
						lineColor.Value.B) : null;

				RibbonTabHelper.UpdateSelectedColor(this, m_grGrid.FindName(
					RibbonItem.TXITEM_DrawingLineColor.ToString() + "_Gallery") as RibbonGallery, gallerySelected);

				(m_grGrid.FindName("TXITEM_DrawingLineColor_Automatic") as RibbonMenuItem).IsChecked = isBlack;

				(m_grGrid.FindName("TXITEM_DrawingLineColor_MoreColors") as RibbonMenuItem).IsEnabled = 
					!txDrawingControl.IsVisible || txDrawingControl.Selection.Shapes.Length != 0;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the fill or outline color with alpha forced to 255, or null when there is none
		/// or the colors are mixed. In canvas mode with nothing selected or the control hidden, it
		/// reads the canvas BackColor or BorderColor. With a selection, it takes the first shape
		/// when the selection reports a common value, and otherwise compares neighbouring shapes.
		/// Outside canvas mode it uses the control's first shape, which must exist.
		/// </summary>
		System.Nullable<System.Drawing.Color> GetSelectedDrawingShapeColor(bool isFillColor, TXDrawingControl txDrawingControl) {

			if(txDrawingControl != null) {

				if(txDrawingControl.IsCanvasVisible) {
					if(txDrawingControl.Selection.Shapes.Length == 0 || !txDrawingControl.IsVisible) {

						if(isFillColor) {
							return txDrawingControl.BackColor != null ?
								(System.Drawing.Color?)System.Drawing.Color.FromArgb(255, txDrawingControl.BackColor.Value.R, txDrawingControl.BackColor.Value.G,
								txDrawingControl.BackColor.Value.B) : null;
						} else {

							return txDrawingControl.BorderColor != null ?
								(System.Drawing.Color?)System.Drawing.Color.FromArgb(
								255,
								txDrawingControl.BorderColor.Value.R,
								txDrawingControl.BorderColor.Value.G,
								txDrawingControl.BorderColor.Value.B) : null;
						}

					} else if(txDrawingControl.Selection.IsCommonValueSelected(
						isFillColor ? NorvoZo.Drawing.Selection.Attribute.ShapeFill : NorvoZo.Drawing.Selection.Attribute.ShapeOutline)) {

						var shapeColor = isFillColor ? txDrawingControl.Selection.Shapes[0].ShapeFill.Color : 
							txDrawingControl.Selection.Shapes[0].ShapeOutline.Color;


						return System.Drawing.Color.FromArgb(255, shapeColor);

					} else {

						// Compares neighbouring shapes on RGB only. For red, red, blue the second
						// pair differs, so null is returned. Alpha is ignored because transparency
						// is read separately.
						for(int i = 0; i < txDrawingControl.Selection.Shapes.Length - 1; i++) {

							var shapeColor1 = isFillColor ? txDrawingControl.Selection.Shapes[i].ShapeFill.Color :
								txDrawingControl.Selection.Shapes[i].ShapeOutline.Color;

							var shapeColor2 = isFillColor ? txDrawingControl.Selection.Shapes[i + 1].ShapeFill.Color :
								txDrawingControl.Selection.Shapes[i + 1].ShapeOutline.Color;

							if(shapeColor1.R != shapeColor2.R || shapeColor1.G != shapeColor2.G || shapeColor1.B != shapeColor2.B) {

								return null;
							}
						}

						return System.Drawing.Color.FromArgb(255,
							isFillColor ? txDrawingControl.Selection.Shapes[0].ShapeFill.Color : txDrawingControl.Selection.Shapes[0].ShapeOutline.Color);
					}
				} else {

					var shape = txDrawingControl.Shapes[0];

					var shapeColor = isFillColor ? shape.ShapeFill.Color : shape.ShapeOutline.Color;

					return System.Drawing.Color.FromArgb(255, shapeColor);
				}

			}

			return null;
		}

		/// <summary>
		/// Writes a color to the canvas, to every selected shape or to the first shape, in the same
		/// three modes the getters use. With isTransparent, an existing alpha below 255 is kept and
		/// only RGB is replaced: a fill with alpha 128 set to opaque red becomes red with alpha
		/// 128. Without it, or when the old alpha is 255, the color's own alpha is written.
		/// </summary>
		void SetSelectedDrawingShapeColor(System.Drawing.Color color, bool isFillColor, bool isTransparent, TXDrawingControl txDrawingControl) {

			if(txDrawingControl != null) {

				if(txDrawingControl.IsCanvasVisible) {
					if(txDrawingControl.Selection.Shapes.Length == 0 || !txDrawingControl.IsVisible) {

						if(isFillColor) {

							if(isTransparent && txDrawingControl.BackColor != null && txDrawingControl.BackColor.Value.A != 255) {
								txDrawingControl.BackColor = Color.FromArgb(txDrawingControl.BackColor.Value.A, color.R, color.G, color.B);
							} else {
								txDrawingControl.BackColor = Color.FromArgb(color.A, color.R, color.G, color.B);
							}

						} else {

							if(isTransparent && txDrawingControl.BorderColor != null && txDrawingControl.BorderColor.Value.A != 255) {
								txDrawingControl.BorderColor = Color.FromArgb(txDrawingControl.BorderColor.Value.A, color.R, color.G, color.B);
							} else {
								txDrawingControl.BorderColor = Color.FromArgb(color.A, color.R, color.G, color.B);
							}

						}

					} else if (txDrawingControl.IsVisible) {

							foreach(var shape in txDrawingControl.Selection.Shapes) {

								if(isFillColor) {
									shape.ShapeFill.Color = isTransparent && shape.ShapeFill.Color.A != 255 ? 
										System.Drawing.Color.FromArgb(shape.ShapeFill.Color.A, color) : color;
								} else {

									shape.ShapeOutline.Color = isTransparent && shape.ShapeOutline.Color.A != 255 ?
										System.Drawing.Color.FromArgb(shape.ShapeOutline.Color.A, color) : color;
								}
							}
						}
					}  else {

					var shape = txDrawingControl.Shapes[0];

					if(isFillColor) {
						shape.ShapeFill.Color = 
							(isTransparent && shape.ShapeFill.Color.A != 255) ? 
								System.Drawing.Color.FromArgb(shape.ShapeFill.Color.A, color) : color;
					} else {
						shape.ShapeOutline.Color = 
							(isTransparent && shape.ShapeOutline.Color.A != 255) ? 
								System.Drawing.Color.FromArgb(shape.ShapeOutline.Color.A, color) : color;
					}
				}
			}
		}


		/// <summary>
		/// updates all transparency items depending on the value of the selected shapes
		/// </summary>
		void UpdateSelectedDrawingTransparency(TXDrawingControl txDrawingControl, 
			DrawingFrame drawingFrame) {

			// Checks the item whose rounded tag equals 255 minus the fill alpha. An alpha of 127
			// gives 128, which matches the 50 % tag 127.5. When the alpha is mixed or unknown, 255
			// - null is null, so every item is unchecked.
			if(m_grGrid.FindName(RibbonItem.TXITEM_DrawingTransparency.ToString()) 
				is RibbonMenuButton itmButton) {

				var drawingTransparency = GetSelectedDrawingShapeTransparency(true, txDrawingControl);

				foreach(var item in itmButton.Items) {
					
					if(item is RibbonMenuItem itmRibbonMenuItem 
						&& double.TryParse(itmRibbonMenuItem.Tag.ToString(), out double iValue)) {
						itmRibbonMenuItem.IsChecked = Convert.ToInt32(iValue) == 255 - drawingTransparency;
					}
				}
			}
		}


		/// <summary>
		/// gets drawing transparency
		/// </summary>
		int? GetSelectedDrawingShapeTransparency(bool isFillColor, TXDrawingControl txDrawingControl) {

			// Returns the fill or outline alpha, using the same modes as
			// GetSelectedDrawingShapeColor. The one difference is that a selection is always
			// compared pairwise on alpha, returning null when any two neighbours differ.
			if(txDrawingControl != null) {

				if(txDrawingControl.IsCanvasVisible) {

					if(txDrawingControl.Selection.Shapes.Length == 0 || !txDrawingControl.IsVisible) {

						if(isFillColor) {
							return txDrawingControl.BackColor != null ?
								(int?)txDrawingControl.BackColor.Value.A : null;
						} else {

							return txDrawingControl.BorderColor != null ?
								(int?)txDrawingControl.BorderColor.Value.A : null;
						}

					} else {

						for(int i = 0; i < txDrawingControl.Selection.Shapes.Length - 1; i++) {

							var shapeColor1 = isFillColor ? txDrawingControl.Selection.Shapes[i].ShapeFill.Color :
								txDrawingControl.Selection.Shapes[i].ShapeOutline.Color;

							var shapeColor2 = isFillColor ? txDrawingControl.Selection.Shapes[i + 1].ShapeFill.Color :
								txDrawingControl.Selection.Shapes[i + 1].ShapeOutline.Color;

							if(shapeColor1.A != shapeColor2.A) {

								return null;
							}
						}

						return isFillColor ?
							(int?)txDrawingControl.Selection.Shapes[0].ShapeFill.Color.A :
							(int?)txDrawingControl.Selection.Shapes[0].ShapeOutline.Color.A;
					}
				} else {

					return isFillColor ?
						(int?)txDrawingControl.Shapes[0].ShapeFill.Color.A :
						(int?)txDrawingControl.Shapes[0].ShapeOutline.Color.A;
				}
			}

			return null;
		}

		/// <summary>
		/// sets drawing transparency
		/// </summary>
		void SetSelectedDrawingShapeTransparency(int iTransparency, bool isFillColor, TXDrawingControl txDrawingControl) {
			
			// Writes alpha = 255 - iTransparency to the canvas color, to each selected shape or to
			// the first shape, keeping RGB, so 128 gives alpha 127. Convert.ToByte throws for
			// results outside 0..255, so iTransparency must lie in that range. The canvas branch
			// reads BackColor.Value or BorderColor.Value, so that color must be set.
			if(txDrawingControl != null) {

				if(txDrawingControl.IsCanvasVisible) {
					if(txDrawingControl.Selection.Shapes.Length == 0 || !txDrawingControl.IsVisible) {

						if(isFillColor) {
							txDrawingControl.BackColor = Color.FromArgb(
							System.Convert.ToByte(255 - iTransparency), 
							txDrawingControl.BackColor.Value.R,
							txDrawingControl.BackColor.Value.G,
							txDrawingControl.BackColor.Value.B);

						} else {
							txDrawingControl.BorderColor = Color.FromArgb(
							System.Convert.ToByte(255 - iTransparency), 
							txDrawingControl.BorderColor.Value.R,
							txDrawingControl.BorderColor.Value.G, 
							txDrawingControl.BorderColor.Value.B);

						}

					} else {
						
						if(isFillColor)
						{
							foreach(var shape in txDrawingControl.Selection.Shapes) {

								shape.ShapeFill.Color = System.Drawing.Color.FromArgb(
									255 - iTransparency,shape.ShapeFill.Color);
							}
						}
						else
						{
							foreach(var shape in txDrawingControl.Selection.Shapes) {

								shape.ShapeOutline.Color = System.Drawing.Color.FromArgb(
									255 - iTransparency, shape.ShapeOutline.Color);
							}
						}
					}
				} else {

					var shape = txDrawingControl.Shapes[0];

					if(isFillColor) {
						shape.ShapeFill.Color = System.Drawing.Color.FromArgb(255 - iTransparency, shape.ShapeFill.Color);

					} else {
						shape.ShapeOutline.Color = System.Drawing.Color.FromArgb(255 - iTransparency, shape.ShapeOutline.Color);
					}

				}
			}
		}

		/// <summary>
		/// Checks the line width item whose integer tag equals the current width. Single and Double
		/// tags do not parse and keep their state. A null width unchecks all numeric items.
		/// </summary>
		void UpdateSelectedDrawingLineWidthMenu(TXDrawingControl txDrawingControl) {

			if(m_grGrid.FindName(RibbonItem.TXITEM_DrawingLineWidth.ToString()) 
				is RibbonMenuButton itmButton) {

				var lineWidthBorder = GetSelectedDrawingShapeLineWidth(txDrawingControl);

				foreach(var item in itmButton.Items) {
					if(item is RibbonMenuItem itmRibbonMenuItem 
						&& int.TryParse(itmRibbonMenuItem.Tag as string, out int drawingLineWidth)) {
						itmRibbonMenuItem.IsChecked = drawingLineWidth == lineWidthBorder;
					}
				}

			}
		}


		/// <summary>
		/// In canvas mode without a selection, returns the canvas BorderWidth. With a selection,
		/// returns the shared outline width of the selected shapes when the selection reports one,
		/// and null otherwise. Outside canvas mode it returns the first shape's outline width.
		/// </summary>
		int? GetSelectedDrawingShapeLineWidth(TXDrawingControl txDrawingControl) {

			if(txDrawingControl != null) {

				if(txDrawingControl.IsCanvasVisible) {
					if(txDrawingControl.Selection.Shapes.Length == 0 || !txDrawingControl.IsVisible) {

						return txDrawingControl.BorderWidth;

					} else if(txDrawingControl.IsVisible) {

						return txDrawingControl.Selection.IsCommonValueSelected(
							NorvoZo.Drawing.Selection.Attribute.ShapeOutlineWidth) ?
							(int?)txDrawingControl.Selection.Shapes[0].ShapeOutline.Width :
							null;
					}
				} else {

					return txDrawingControl.Shapes[0].ShapeOutline.Width;
				}
			}

			return null;
		}

		/// <summary>
		/// Finds the barcode proxy for oSFrame, or for the editor's selected barcode when oSFrame
		/// is not a barcode frame, and also returns that frame. The proxy comes from iapi.objects
		/// under the frame's mcreator key. The indexer throws when the key is absent, and an entry
		/// that is not a BarcodeProxy yields null.
		/// </summary>
		BarcodeProxy GetSelectedBarcodeControlProxy(FrameBase oSFrame,
			out BarcodeFrame txBarcodeFrame) {

			if((txBarcodeFrame = oSFrame as BarcodeFrame) == null) {
				txBarcodeFrame = m_norvoZo.Barcodes.GetItem();
			}

			return (txBarcodeFrame != null) ? 
				((Dictionary<int, ControlProxy>)m_norvoZo.iapi.objects)[txBarcodeFrame.mcreator] as BarcodeProxy : null;
		}

		#endregion

		#region Barcode Modifiers

		/// <summary>
		/// Refreshes both color menus, galleries included, and then the transparency menu. A null
		/// frame is ignored.
		/// </summary>
		internal void UpdateBarcodeProperties(BarcodeFrame barcodeFrame) {

			if(barcodeFrame != null) {

				UpdateSelectedBarcodeBackColor(true, true, barcodeFrame.Barcode);
				UpdateSelectedBarcodeBackColor(false, true, barcodeFrame.Barcode);
				UpdateBarcodeTransparencyMenu();
			}
		}

		/// <summary>
		/// Reads BackColor or ForeColor from barcodeProxy by reflection on its runtime type, so the
		/// object must expose that property with a WPF Color value. A translucent color is shown as
		/// opaque. A null color means automatic: the button then shows the window or window text
		/// color, and the Automatic item is checked.
		/// </summary>
		void UpdateSelectedBarcodeBackColor(bool backColor, bool updateGallery, object barcodeProxy) {

			if(barcodeProxy != null) {
				var objDevelopment = barcodeProxy.GetType();

				var color = backColor ? (Color?)objDevelopment.GetProperty("BackColor").GetValue(barcodeProxy, null) :
					(Color?)objDevelopment.GetProperty("ForeColor").GetValue(barcodeProxy, null);

				if(color != null) {
					if(color.Value.A != 255) {
						color = Color.FromArgb(255, color.Value.R, color.Value.G, color.Value.B);
					}
				}

				if(backColor) {
					if(m_grGrid.FindName("TXITEM_BarcodeBackColor") 
						is RibbonMenuButton itmButton) {

						// The substitute system color only paints the button image. The gallery
						// still receives null, which clears its selection.
						var displayColor = color ?? SystemColors.WindowColor;

						ResourceProvider.UpdateColorMenuButtonImage(itmButton, 
							ImageProvider.ImageKind.Image32, 1.0, System.Drawing.Color.FromArgb(
							255, displayColor.R, displayColor.G, displayColor.B));
					}

					if(updateGallery) {
						if(m_grGrid.FindName("TXITEM_BarcodeBackColor_Gallery") 
							is RibbonGallery galBarcodeBackground) {
							RibbonTabHelper.UpdateSelectedColor(this, 
								galBarcodeBackground, color);
						}
					}

					(m_grGrid.FindName("TXITEM_BarcodeBackColor_Automatic") as RibbonMenuItem).IsChecked = color == null;

				} else {
					if(m_grGrid.FindName("TXITEM_BarcodeForeColor") 
						is RibbonMenuButton itmButton) {

						var displayColor = color ?? SystemColors.WindowTextColor;

						ResourceProvider.UpdateColorMenuButtonImage(itmButton, 
							ImageProvider.ImageKind.Image32, 1.0, System.Drawing.Color.FromArgb(
							255, displayColor.R, displayColor.G, displayColor.B));
					}

					if(updateGallery) {
						if(m_grGrid.FindName("TXITEM_BarcodeForeColor_Gallery") 
							is RibbonGallery galBarcodeForeground) 
						{
							RibbonTabHelper.UpdateSelectedColor(this, 
								galBarcodeForeground, color);
						}
					}

					(m_grGrid.FindName("TXITEM_BarcodeForeColor_Automatic") as RibbonMenuItem).IsChecked = color == null;
				}
			}
		}

		/// <summary>
		/// Barcode transparency is kept in the back color alpha, so the item matching 255 minus
		/// that alpha is checked. For example, alpha 127 checks 50 %.
		/// </summary>
		void UpdateBarcodeTransparencyMenu() {

			if(m_grGrid.FindName("TXITEM_BarcodeTransparency") is RibbonMenuButton itmButton) {
				if(m_norvoZo != null) {

					BarcodeFrame txFrame = null;
					var _bcProxy = GetSelectedBarcodeControlProxy(m_oldFrame, out txFrame);

					if(_bcProxy != null) {
						Int32 iTransparency = 255 - System.Convert.ToInt32(_bcProxy.GetBackColor().A);

						foreach(var item in itmButton.Items) {
							if(item is RibbonMenuItem itmRibbonMenuItem 
								&& double.TryParse(itmRibbonMenuItem.Tag as string, out double iValue)) {
								itmRibbonMenuItem.IsChecked = (Convert.ToInt32(iValue) == iTransparency);
							}
						}
					}
				}
			}
		}

		#endregion

		#region Click events

		/// <summary>
		/// Handles the transparency item click.
		/// </summary>
		void m_TransparencyItem_Click(object sender, RoutedEventArgs e) {

			if(null != m_norvoZo) {

				var itmClicked = sender as RibbonMenuItem;

				// The button name is the item name up to the last underscore, so
				// TXITEM_DrawingTransparency_50 gives TXITEM_DrawingTransparency, which selects
				// the object kind.
				var lastInd = itmClicked.Name.LastIndexOf("_");
				string strItem = itmClicked.Name.Substring(0, lastInd);

				if(double.TryParse((sender as RibbonMenuItem).Tag as string, out double _transparency)) {

					// check the clicked item
					itmClicked.IsChecked = true;

					switch(strItem) {
						case "TXITEM_TextFrameTransparency": {


								if(m_oldFrame as TextFrame is TextFrame txframe) {
									// Text frames take the rounded tag value directly as
									// Transparency, so 25.5 becomes 26.
									txframe.Transparency = System.Convert.ToByte(System.Convert.ToInt32(_transparency));

								}

								break;
							}
						case "TXITEM_DrawingTransparency": {


								if(m_oldFrame as DrawingFrame is DrawingFrame drawingFrame) {
									// For drawings only the fill alpha changes. An undo step is
									// added and the frame is redrawn.
									SetSelectedDrawingShapeTransparency(
										System.Convert.ToInt32(_transparency),
										true, drawingFrame.Drawing as TXDrawingControl);

									drawingFrame.AddUndoUnit();
									drawingFrame.Refresh();
								}

								break;
							}
						case "TXITEM_BarcodeTransparency": {


								BarcodeFrame barcodeFrame = null;
								var _ControlProxy = GetSelectedBarcodeControlProxy(m_oldFrame, out barcodeFrame);

								if(_ControlProxy != null) {
									// Barcodes store the value as back color alpha 255 - t with
									// RGB kept, so 50 % gives 255 - 128 = 127.
									_ControlProxy.SetBackColor(System.Drawing.Color.FromArgb(
										255 - System.Convert.ToInt32(_transparency),
										_ControlProxy.GetBackColor()));

									if(barcodeFrame != null) {
										barcodeFrame.AddUndoUnit();
										barcodeFrame.Refresh();
									}
								}

								break;
							}
					}
				}
			}
		}

		/// <summary>
		/// Handles the line width item click.
		/// </summary>
		void m_LineWidthItem_Click(object sender, RoutedEventArgs e) {

			// Dispatches on the button name as the transparency handler does. Both cases act on
			// the editor's currently selected text frame or drawing, not on m_oldFrame.
			if(null != m_norvoZo) {

				var itmClicked = sender as RibbonMenuItem;

				var lastInd = itmClicked.Name.LastIndexOf("_");
				string strItem = itmClicked.Name.Substring(0, lastInd);

				switch(strItem) {
					case "TXITEM_TextFrameLineWidth": {

							var txFrame = m_norvoZo.TextFrames.GetItem();
							// The clicked item is checked before the frame is known.
							// UpdateTextFrameLineWidthMenu below then re-checks every item from
							// the frame.
							itmClicked.IsChecked = true;

							if(txFrame != null) {

								switch(itmClicked.Tag as string) {
									case "Single":

										txFrame.SetStyle(FrameStyle.SINGLE_LINE);
										// A style on a frame with zero width gets a default width,
										// 15 for single and 30 for double, so the line has a width
										// at all.
										if(txFrame.GetBorderWidth() == 0) {
											txFrame.SetBorderWidth(15);
										}

										break;

									case "Double":

										txFrame.SetStyle(FrameStyle.DOUBLE_LINE);

										if(txFrame.GetBorderWidth() == 0) {
											txFrame.SetBorderWidth(30);
										}

										break;
									default:
										// Numeric tags are raw widths, so NoLine sets 0 and the
										// item headed 1.0 sets 20.
										if(int.TryParse(itmClicked.Tag as string, out int border)) {

											txFrame.SetBorderWidth(border);

										}
										break;
								}

								UpdateTextFrameLineWidthMenu(txFrame);
							}

							break;
						}
					case "TXITEM_DrawingLineWidth": {

							// GetItem's result is dereferenced directly, so a drawing must be
							// selected. Single and Double tags fail int.TryParse and change
							// nothing on a drawing.
							var drawingFrame = m_norvoZo.Drawings.GetItem();
							var txDrawingControl = drawingFrame.Drawing as TXDrawingControl;

							if(txDrawingControl != null && int.TryParse(itmClicked.Tag as string, out int value)) {
								if(txDrawingControl.IsCanvasVisible) {
									// As in the getters, the canvas width is written when nothing
									// is selected or the control is hidden.
									if(txDrawingControl.Selection.Shapes.Length == 0 || !txDrawingControl.IsVisible) {

										// Of the three paths, only the canvas path refreshes the
										// frame here.
										txDrawingControl.BorderWidth = value;

										drawingFrame.Refresh();

									} else if(txDrawingControl.IsVisible) {

										foreach(var shape in txDrawingControl.Selection.Shapes) {
											shape.ShapeOutline.Width = (value);
										}
									}
								} else {
									txDrawingControl.Shapes[0].ShapeOutline.Width = (value);
								}

								UpdateSelectedDrawingLineWidthMenu(txDrawingControl);
							}

							break;
						}
				}
			}
		}

		/// <summary>
		/// Resets the chosen color to its automatic value. The case comes from the sender's name,
		/// while itmClicked is taken from OriginalSource and checked at the end. If OriginalSource
		/// is not a menu item, nothing happens.
		/// </summary>
		protected override void Automatic_Click(object sender, RoutedEventArgs e) {
			if(null != m_norvoZo) {

				var itmClicked = e.OriginalSource as RibbonMenuItem;
				if(null != itmClicked) {
					var sName = (sender as RibbonMenuItem).Name;

					switch(sName) {
						case "TXITEM_TextFrameBackColor_Automatic": {


								if(m_oldFrame as TextFrame is TextFrame txframe) {

									// The automatic text frame back color is the page back color,
									// the value UpdateTextFrameBackColorMenu recognises as
									// automatic.
									var backcolor = m_norvoZo.DisplayColors.PageBackColor;
									txframe.BackColor = System.Drawing.Color.FromArgb((int)backcolor.A,
										(int)backcolor.R,
										(int)backcolor.G,
										(int)backcolor.B);

									UpdateTextFrameBackColorMenu(txframe);
								}

								break;
							}

						case "TXITEM_TextFrameBorderColor_Automatic": {


								if(m_oldFrame as TextFrame is TextFrame txframe) {
									// The automatic border color is the system window text color,
									// the value UpdateTextFrameBorderColorMenu tests for.
									var forecolor = SystemColors.WindowTextColor;
									txframe.SetBorderColor(System.Drawing.Color.FromArgb((int)forecolor.A,
										(int)forecolor.R,
										(int)forecolor.G,
										(int)forecolor.B));

									UpdateTextFrameBorderColorMenu(txframe);
								}

								break;
							}

						case "TXITEM_DrawingBackColor_Automatic":
						case "TXITEM_DrawingLineColor_Automatic": {


								if(m_oldFrame as DrawingFrame is DrawingFrame drawingFrame) {
									var txDrawingControl = drawingFrame.Drawing as TXDrawingControl;

									switch(itmClicked.Name) {
										case "TXITEM_DrawingLineColor_Automatic": {

												// Black is written with the current outline alpha
												// kept: alpha 128 gives black at alpha 128, while
												// null or 255 gives opaque black. isTransparent is
												// false because the alpha is already built into c.
												int? transparency = GetSelectedDrawingShapeTransparency(
													false, txDrawingControl);

												System.Drawing.Color c = (transparency == null
												|| transparency.Value == 255) ?
												System.Drawing.Color.Black :
												System.Drawing.Color.FromArgb(transparency.Value,
												 System.Drawing.Color.Black);

												SetSelectedDrawingShapeColor(
													c, false, false, txDrawingControl);

												if(drawingFrame != null) {
													drawingFrame.Refresh();
												}
												break;
											}
										case "TXITEM_DrawingBackColor_Automatic": {

												if(txDrawingControl.IsCanvasVisible) {
													if(txDrawingControl.Selection.Shapes.Length == 0 || !txDrawingControl.IsVisible) {

														// Canvas mode without a selection clears the back
														// color to Colors.Transparent, the transparent white
														// that UpdateSelectedDrawingBackColor treats as
														// automatic.
														txDrawingControl.BackColor = Colors.Transparent;

													} else if(txDrawingControl.IsVisible) {

														// Each selected shape gets RGB (91, 155, 213) and
														// keeps its own alpha.
														foreach(var shape in txDrawingControl.Selection.Shapes) {

															shape.ShapeFill.Color =
																System.Drawing.Color.FromArgb((int)shape.ShapeFill.Color.A,
																System.Drawing.Color.FromArgb(91, 155, 213).R,
																System.Drawing.Color.FromArgb(91, 155, 213).G,
																System.Drawing.Color.FromArgb(91, 155, 213).B);
														}
													}
												} else {

													var shape = txDrawingControl.Shapes[0];

													// Outside canvas mode, the first shape gets the same
													// RGB, with alpha taken from the current fill or 255
													// when it is unknown.
													int? transparency = GetSelectedDrawingShapeTransparency(
														true, txDrawingControl);

													int newtransparency = transparency == null ?
													255 :
													transparency.Value;

													shape.ShapeFill.Color =
															System.Drawing.Color.FromArgb(newtransparency,
															System.Drawing.Color.FromArgb(91, 155, 213).R,
															System.Drawing.Color.FromArgb(91, 155, 213).G,
															System.Drawing.Color.FromArgb(91, 155, 213).B);

												}

												if(drawingFrame != null) {
													drawingFrame.Refresh();
												}
												break;
											}
									}
								}

								break;
							}

						case "TXITEM_BarcodeForeColor_Automatic":
						case "TXITEM_BarcodeBackColor_Automatic": {


								if(m_oldFrame as BarcodeFrame is BarcodeFrame barcodeFrame) {
									// A new BarcodeProxy wraps the frame's barcode. Fore and back
									// colors become the system window text and window colors,
									// keeping any alpha below 255.
									var barcodeProxy = new BarcodeProxy(barcodeFrame.Barcode, m_norvoZo.iapi);

									switch(itmClicked.Name) {
										case "TXITEM_BarcodeForeColor_Automatic":
											barcodeProxy.ForeColor = barcodeProxy.ForeColor.A != 255 ?
												System.Drawing.Color.FromArgb((int)barcodeProxy.ForeColor.A,
												System.Drawing.SystemColors.WindowText) : System.Drawing.SystemColors.WindowText;

											break;

										case "TXITEM_BarcodeBackColor_Automatic":
											barcodeProxy.SetBackColor(barcodeProxy.GetBackColor().A != 255 ?
												System.Drawing.Color.FromArgb((int)barcodeProxy.GetBackColor().A,
												System.Drawing.SystemColors.Window) : System.Drawing.SystemColors.Window);
											break;
									}

									barcodeFrame.Refresh();
								}

								break;
							}
					}

					// The clicked item is checked for every name, including cases whose frame type
					// did not match.
					itmClicked.IsChecked = true;
				}
			}
		}

		/// <summary>
		/// Writes the color picked in a gallery to the edited object. The gallery name picks the
		/// target, and each branch also requires m_oldFrame to be the matching frame type. The cast
		/// of sDrawing.Drawing to TXDrawingControl throws for any other drawing type.
		/// </summary>
		private void RibbonTabHelper_UpdateGallerySelectedItem(object sender, EventArgs e) {
			if(m_norvoZo != null && _IsGallerySelectedItemChangedEnabled) {
				if(sender is RibbonGallery sGallery) {

					var sDrawing = m_oldFrame as DrawingFrame;
					TXDrawingControl txDrawingControl = sDrawing != null ? 
						(TXDrawingControl)sDrawing.Drawing : null;

					BarcodeFrame barcodeFrame = null;
					string sName = sGallery.Name;

					if(sName == RibbonItem.TXITEM_TextFrameBackColor.ToString() 
						+ "_Gallery" && m_oldFrame as TextFrame is TextFrame txframe) {
						
						if(m_grGrid.FindName("TXITEM_TextFrameBackColor_Gallery") 
							is RibbonGallery galBackColor && galBackColor.SelectedItem != null) {

							// Gallery items are WPF colors, and the text frame takes the color
							// with the gallery's alpha.
							var textframeback = (Color)galBackColor.SelectedItem;

							txframe.BackColor = System.Drawing.Color.FromArgb((int)textframeback.A, 
								(int)textframeback.R, (int)textframeback.G, (int)textframeback.B);

							UpdateTextFrameBackColorMenu(txframe);
						}

					} else if(sName == RibbonItem.TXITEM_TextFrameBorderColor.ToString() 
						+ "_Gallery" && m_oldFrame as TextFrame is TextFrame txframe2) {

						if(m_grGrid.FindName("TXITEM_TextFrameBorderColor_Gallery") as RibbonGallery 
							is RibbonGallery galForeColor && galForeColor.SelectedItem != null) {

							var textframefore = (Color)galForeColor.SelectedItem;

							txframe2.SetBorderColor(System.Drawing.Color.FromArgb((int)textframefore.A,
								(int)textframefore.R, (int)textframefore.G, (int)textframefore.B));

							UpdateTextFrameBorderColorMenu(txframe2);
						}

					} else if(sName == RibbonItem.TXITEM_DrawingBackColor.ToString() 
						+ "_Gallery" && sDrawing != null) {

						if(m_grGrid.FindName("TXITEM_DrawingBackColor_Gallery") 
							is RibbonGallery galBackColor && galBackColor.SelectedItem != null) {

							var drawback = (Color)galBackColor.SelectedItem;
							// Drawing fills keep an existing alpha below 255 (isTransparent true),
							// so a pick changes only the hue of a translucent fill.
							SetSelectedDrawingShapeColor(System.Drawing.Color.FromArgb(drawback.A, drawback.R, 
								drawback.G,	drawback.B), true, true, txDrawingControl);

							if(sDrawing != null) {
								sDrawing.Refresh();
							}

							UpdateSelectedDrawingBackColor(txDrawingControl, sDrawing);
						}

					} else if(sName == RibbonItem.TXITEM_DrawingLineColor.ToString() 
						+ "_Gallery" && sDrawing != null) {

						if(m_grGrid.FindName("TXITEM_DrawingLineColor_Gallery") 
							is RibbonGallery galForeColor && galForeColor.SelectedItem != null) {

							var drawfore = (Color)galForeColor.SelectedItem;
							// Outline colors are written with the gallery's own alpha
							// (isTransparent false).
							SetSelectedDrawingShapeColor(System.Drawing.Color.FromArgb(drawfore.A, 
								drawfore.R, drawfore.G,	drawfore.B), false, false, txDrawingControl);

							if(sDrawing != null) {
								sDrawing.Refresh();
							}

							UpdateSelectedDrawingLineColor(txDrawingControl, sDrawing);
						}
					} else if(sName == RibbonItem.TXITEM_BarcodeForeColor.ToString() 
						+ "_Gallery" && GetSelectedBarcodeControlProxy(m_oldFrame, 
						out barcodeFrame) is BarcodeProxy proxy) {

						if(m_grGrid.FindName("TXITEM_BarcodeForeColor_Gallery") 
							is RibbonGallery galForeColor && galForeColor.SelectedItem != null) {

							var barcodeFore = (Color)galForeColor.SelectedItem;

							// The fore color takes the picked color, including its alpha.
							proxy.ForeColor = System.Drawing.Color.FromArgb(barcodeFore.A, barcodeFore.R,
								barcodeFore.G, barcodeFore.B);

							if(barcodeFrame != null) {
								barcodeFrame.Refresh();
							}
						}
					} else if(sName == RibbonItem.TXITEM_BarcodeBackColor.ToString() 
						+ "_Gallery" && GetSelectedBarcodeControlProxy(m_oldFrame, 
						out barcodeFrame) is BarcodeProxy proxy2) {

						if(m_grGrid.FindName("TXITEM_BarcodeBackColor_Gallery") is RibbonGallery galBackColor 
							&& galBackColor.SelectedItem != null) {

							// The back color keeps the proxy's current alpha, because the barcode
							// transparency is stored there.
							var alphafore = proxy2.GetBackColor().A;
							var barcodeBack = (Color)galBackColor.SelectedItem;

							proxy2.SetBackColor(System.Drawing.Color.FromArgb(alphafore, barcodeBack.R, 
								barcodeBack.G, barcodeBack.B));

							if(barcodeFrame != null) {
								barcodeFrame.Refresh();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// When a More Colors item is clicked and m_oldFrame has the matching type, opens the
		/// editor dialog for that object kind with argument 2.
		/// </summary>
		protected override void MoreColors_Click(object sender, RoutedEventArgs e) {
			if(null != m_norvoZo && (e.OriginalSource is RibbonMenuItem)) {

				var sName = (sender as RibbonMenuItem).Name;

				switch(sName) {
					case "TXITEM_TextFrameBackColor_MoreColors":
					case "TXITEM_TextFrameBorderColor_MoreColors": {
							if(m_oldFrame as TextFrame is TextFrame) {
								m_norvoZo.TextFrameAttributesDialog(2);
							}

							break;
						}
					case "TXITEM_DrawingBackColor_MoreColors":
					case "TXITEM_DrawingLineColor_MoreColors": {
							if(m_oldFrame as DrawingFrame is DrawingFrame) {
								m_norvoZo.DrawingLayoutDialog(2);
							}

							break;
						}
					case "TXITEM_BarcodeForeColor_MoreColors":
					case "TXITEM_BarcodeBackColor_MoreColors": {
							if(m_oldFrame as BarcodeFrame is BarcodeFrame) {
								m_norvoZo.BarcodeLayoutDialog(2);
							}

							break;
						}
				}
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Called when the TextFrameAppearance changed.
		/// </summary>
		void txtControl_TextFrameAppearanceChanged(object sender, TextFrameEventArgs e) {
			// Besides refreshing the menus, this makes e.TextFrame the edited frame.
			UpdateTextFrameProperties(e.TextFrame);
		}

		/// <summary>
		/// Called when the ShapeFormatProperty changed.
		/// </summary>
		void txfDrawingControl_ShapeFormatChanged(object sender, EventArgs e) {
			// A null or non-drawing m_oldFrame gives null here, which UpdateDrawingProperties
			// ignores.
			UpdateDrawingProperties(m_oldFrame as DrawingFrame);
		}

		/// <summary>
		/// Called when an object proxy property changed.
		/// </summary>
		void BarcodeProxy_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			// A BackColor change also refreshes the transparency menu, because barcode
			// transparency is the back color alpha. Events that arrive while m_oldFrame is not a
			// barcode frame are ignored.
			if(m_oldFrame is BarcodeFrame txBarcodeFrame) {
				switch(e.PropertyName) {
					case "BackColor":

						UpdateSelectedBarcodeBackColor(true, true, txBarcodeFrame.Barcode);
						UpdateBarcodeTransparencyMenu();

						break;
					case "ForeColor":

						UpdateSelectedBarcodeBackColor(false, true, txBarcodeFrame.Barcode);

						break;
				}
			}
		}
		#endregion

		#region Enums

		/// <summary>
		/// Names of the toolbar items whose images OnDpiXChanged resizes. Each member name must
		/// equal the Name of a built item; for example, TXITEM_TextFrameLineWidth_25 is the item
		/// built for i = 5.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private enum NoSmallImageItems : int {
			TXITEM_TextFrameBackColor = 0,
			TXITEM_TextFrameLineWidth = 1,
			TXITEM_TextFrameLineWidth_NoLine = 2,
			TXITEM_TextFrameLineWidth_25 = 3,
			TXITEM_TextFrameLineWidth_50 = 4,
			TXITEM_TextFrameLineWidth_75 = 5,
			TXITEM_TextFrameLineWidth_100 = 6,
			TXITEM_TextFrameLineWidth_150 = 7,
			TXITEM_TextFrameLineWidth_225 = 8,
			TXITEM_TextFrameLineWidth_300 = 9,
			TXITEM_TextFrameLineWidth_450 = 10,
			TXITEM_TextFrameLineWidth_600 = 11,
			TXITEM_TextFrameTransparency = 12,
			TXITEM_TextFrameTransparency_0 = 13,
			TXITEM_TextFrameTransparency_10 = 14,
			TXITEM_TextFrameTransparency_20 = 15,
			TXITEM_TextFrameTransparency_30 = 16,
			TXITEM_TextFrameTransparency_40 = 17,
			TXITEM_TextFrameTransparency_50 = 18,
			TXITEM_TextFrameTransparency_60 = 19,
			TXITEM_TextFrameTransparency_70 = 20,
			TXITEM_TextFrameTransparency_80 = 21,
			TXITEM_TextFrameTransparency_90 = 22,
			TXITEM_TextFrameTransparency_100 = 23,
			TXITEM_DrawingBackColor = 24,
			TXITEM_DrawingBackColor_Automatic = 25,
			TXITEM_DrawingLineColor = 26,
			TXITEM_DrawingTransparency = 27,
			TXITEM_DrawingTransparency_0 = 28,
			TXITEM_DrawingTransparency_10 = 29,
			TXITEM_DrawingTransparency_20 = 30,
			TXITEM_DrawingTransparency_30 = 31,
			TXITEM_DrawingTransparency_40 = 32,
			TXITEM_DrawingTransparency_50 = 33,
			TXITEM_DrawingTransparency_60 = 34,
			TXITEM_DrawingTransparency_70 = 35,
			TXITEM_DrawingTransparency_80 = 36,
			TXITEM_DrawingTransparency_90 = 37,
			TXITEM_DrawingTransparency_100 = 38,
			TXITEM_DrawingLineWidth = 39,
			TXITEM_DrawingLineWidth_NoLine = 40,
			TXITEM_DrawingLineWidth_25 = 41,
			TXITEM_DrawingLineWidth_50 = 42,
			TXITEM_DrawingLineWidth_75 = 43,
			TXITEM_DrawingLineWidth_100 = 44,
			TXITEM_DrawingLineWidth_150 = 45,
			TXITEM_DrawingLineWidth_225 = 46,
			TXITEM_DrawingLineWidth_300 = 47,
			TXITEM_DrawingLineWidth_450 = 48,
			TXITEM_DrawingLineWidth_600 = 49,
			TXITEM_BarcodeBackColor = 50,
			TXITEM_BarcodeForeColor = 51,
			TXITEM_BarcodeTransparency = 52,
			TXITEM_BarcodeTransparency_0 = 53,
			TXITEM_BarcodeTransparency_10 = 54,
			TXITEM_BarcodeTransparency_20 = 55,
			TXITEM_BarcodeTransparency_30 = 56,
			TXITEM_BarcodeTransparency_40 = 57,
			TXITEM_BarcodeTransparency_50 = 58,
			TXITEM_BarcodeTransparency_60 = 59,
			TXITEM_BarcodeTransparency_70 = 60,
			TXITEM_BarcodeTransparency_80 = 61,
			TXITEM_BarcodeTransparency_90 = 62,
			TXITEM_BarcodeTransparency_100 = 63,
		}

		/// <summary>
		/// Names of the groups and items of the Object Mini Toolbar.
		/// </summary>
		public enum RibbonItem : int {
			/// <summary>
			/// Member names serve, through ToString, as element names for FindName lookups, and
			/// with TXITEM replaced by LABEL or HEADER as resource keys. Renaming a member changes
			/// both.
			/// </summary>
			TXITEM_TextFrame_BordersandBackgroundGroup = 0,
			TXITEM_TextFrameBackColor = 1,
			TXITEM_TextFrameLineWidth = 2,
			TXITEM_TextFrameTransparency = 3,
			TXITEM_TextFrameBorderColor = 4,
			TXITEM_Drawing_BordersandBackgroundGroup = 5,
			TXITEM_DrawingBackColor = 6,
			TXITEM_DrawingTransparency = 7,
			TXITEM_DrawingLineColor = 8,
			TXITEM_DrawingLineWidth = 9,
			TXITEM_Barcode_ColorsAndAlignmentGroup = 10,
			TXITEM_BarcodeBackColor = 11,
			TXITEM_BarcodeForeColor = 12,
			TXITEM_BarcodeTransparency = 13,
		}

		#endregion
	}
}
