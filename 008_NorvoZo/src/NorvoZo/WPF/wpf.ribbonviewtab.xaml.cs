/*
 * Builds the View tab of a WPF ribbon and keeps it in two-way sync with an attached ObteZo editor
 * control. Setting AttachedObteZo subscribes to the control's zoom factor and to the ribbon's
 * selected item, then refreshes every group from the control's current state. Click handlers push
 * view mode, zoom, ruler or status bar visibility and display flags into the control. The Update
 * methods pull the control's state back into check marks. The Loaded handler reads the screen DPI
 * and passes it to ResourceProvider to size the tab's images.
 */
namespace NorvoZo.WPF
{
	using System;
	using System.ComponentModel;
	using System.Resources;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Ribbon;
	using System.Windows.Media;
	using System.Reflection;

	/// <summary>
	/// Interaction logic for RibbonViewTab.xaml
	/// </summary>
	public partial class RibbonViewTab : RibbonTab
	{
		/// <summary>
		/// The attached control. It is null until AttachedObteZo is set; every handler that writes
		/// to it first checks for null.
		/// </summary>
		private ObteZo obteZo;

		#region RibbonItem enum
		#region RibbonItem
		/// <summary>
		/// Names every item the tab can hold, including the seven zoom menu entries and the group
		/// names.
		/// </summary>
		[Obfuscation(Exclude = true)]
		internal enum InternalRibbonItem
		{
			/// <summary>
			/// TXITEM_DocumentViewsGroup
			/// </summary>
			TXITEM_DocumentViewsGroup,

			/// <summary>
			/// TXITEM_PrintLayout
			/// </summary>
			TXITEM_PrintLayout,

			/// <summary>
			/// TXITEM_Draft
			/// </summary>
			TXITEM_Draft,

			/// <summary>
			/// TXITEM_ZoomGroup
			/// </summary>
			TXITEM_ZoomGroup,

			/// <summary>
			/// TXITEM_ZoomFactor
			/// </summary>
			TXITEM_ZoomFactor,

			/// <summary>
			/// TXITEM_ZoomFactor_25
			/// </summary>
			TXITEM_ZoomFactor_25,

			/// <summary>
			/// TXITEM_ZoomFactor_50
			/// </summary>
			TXITEM_ZoomFactor_50,

			/// <summary>
			/// TXITEM_ZoomFactor_75
			/// </summary>
			TXITEM_ZoomFactor_75,

			/// <summary>
			/// TXITEM_ZoomFactor_100
			/// </summary>
			TXITEM_ZoomFactor_100,

			/// <summary>
			/// TXITEM_ZoomFactor_150
			/// </summary>
			TXITEM_ZoomFactor_150,

			/// <summary>
			/// TXITEM_ZoomFactor_200
			/// </summary>
			TXITEM_ZoomFactor_200,

			/// <summary>
			/// TXITEM_ZoomFactor_400
			/// </summary>
			TXITEM_ZoomFactor_400,

			/// <summary>
			/// TXITEM_Zoom100
			/// </summary>
			TXITEM_Zoom100,

			/// <summary>
			/// TXITEM_FullPage
			/// </summary>
			TXITEM_FullPage,

			/// <summary>
			/// TXITEM_PageWidth
			/// </summary>
			TXITEM_PageWidth,

			/// <summary>
			/// TXITEM_TextWidth
			/// </summary>
			TXITEM_TextWidth,

			/// <summary>
			/// TXITEM_ToolbarsGroup
			/// </summary>
			TXITEM_ToolbarsGroup,

			/// <summary>
			/// TXITEM_HorizontalRuler
			/// </summary>
			TXITEM_HorizontalRuler,

			/// <summary>
			/// TXITEM_VerticalRuler
			/// </summary>
			TXITEM_VerticalRuler,

			/// <summary>
			/// TXITEM_StatusBar
			/// </summary>
			TXITEM_StatusBar,

			/// <summary>
			/// TXITEM_ShowGroup
			/// </summary>
			TXITEM_ShowGroup,

			/// <summary>
			/// TXITEM_ShowTableGridlines
			/// </summary>
			TXITEM_ShowTableGridlines,

			/// <summary>
			/// TXITEM_ShowBookmarkMarkers
			/// </summary>
			TXITEM_ShowBookmarkMarkers,

			/// <summary>
			/// TXITEM_ShowTextFrameMarkersLines
			/// </summary>
			TXITEM_ShowTextFrameMarkersLines,

			/// <summary>
			/// TXITEM_ShowDrawingFrameMarkersLines
			/// </summary>
			TXITEM_ShowDrawingFrameMarkersLines,

			/// <summary>
			/// TXITEM_ShowControlChars
			/// </summary>
			TXITEM_ShowControlChars,

			/// <summary>
			/// TXITEM_ShowFrameAnchors
			/// </summary>
			TXITEM_ShowFrameAnchors
		}
		#endregion

		#region RibbonDropDownItem
		/// <summary>
		/// Describes drop down items
		/// </summary>
		public enum RibbonDropDownItem
		{
			/// <summary>
			/// TXITEM_ZoomFactor_25
			/// </summary>
			TXITEM_ZoomFactor_25,

			/// <summary>
			/// TXITEM_ZoomFactor_50
			/// </summary>
			TXITEM_ZoomFactor_50,

			/// <summary>
			/// TXITEM_ZoomFactor_75
			/// </summary>
			TXITEM_ZoomFactor_75,

			/// <summary>
			/// TXITEM_ZoomFactor_100
			/// </summary>
			TXITEM_ZoomFactor_100,

			/// <summary>
			/// TXITEM_ZoomFactor_150
			/// </summary>
			TXITEM_ZoomFactor_150,

			/// <summary>
			/// TXITEM_ZoomFactor_200
			/// </summary>
			TXITEM_ZoomFactor_200,

			/// <summary>
			/// TXITEM_ZoomFactor_400
			/// </summary>
			TXITEM_ZoomFactor_400
		}
		#endregion

		/// <summary>
		/// Defines the ribbon item's
		/// </summary>
		public enum RibbonItem
		{
			/// <summary>
			/// TXITEM_DocumentViewsGroup
			/// </summary>
			TXITEM_DocumentViewsGroup,

			/// <summary>
			/// TXITEM_PrintLayout
			/// </summary>
			TXITEM_PrintLayout,

			/// <summary>
			/// TXITEM_Draft
			/// </summary>
			TXITEM_Draft,

			/// <summary>
			/// TXITEM_ZoomGroup
			/// </summary>
			TXITEM_ZoomGroup,

			/// <summary>
			/// TXITEM_ZoomFactor
			/// </summary>
			TXITEM_ZoomFactor,

			/// <summary>
			/// TXITEM_Zoom100
			/// </summary>
			TXITEM_Zoom100,

			/// <summary>
			/// TXITEM_FullPage
			/// </summary>
			TXITEM_FullPage,

			/// <summary>
			/// TXITEM_PageWidth
			/// </summary>
			TXITEM_PageWidth,

			/// <summary>
			/// TXITEM_TextWidth
			/// </summary>
			TXITEM_TextWidth,

			/// <summary>
			/// TXITEM_ToolbarsGroup
			/// </summary>
			TXITEM_ToolbarsGroup,

			/// <summary>
			/// TXITEM_HorizontalRuler
			/// </summary>
			TXITEM_HorizontalRuler,

			/// <summary>
			/// TXITEM_VerticalRuler
			/// </summary>
			TXITEM_VerticalRuler,

			/// <summary>
			/// TXITEM_StatusBar
			/// </summary>
			TXITEM_StatusBar,

			/// <summary>
			/// TXITEM_ShowGroup
			/// </summary>
			TXITEM_ShowGroup,

			/// <summary>
			/// TXITEM_ShowTableGridlines
			/// </summary>
			TXITEM_ShowTableGridlines,

			/// <summary>
			/// TXITEM_ShowBookmarkMarkers
			/// </summary>
			TXITEM_ShowBookmarkMarkers,

			/// <summary>
			/// TXITEM_ShowTextFrameMarkersLines
			/// </summary>
			TXITEM_ShowTextFrameMarkersLines,

			/// <summary>
			/// TXITEM_ShowDrawingFrameMarkersLines
			/// </summary>
			TXITEM_ShowDrawingFrameMarkersLines,

			/// <summary>
			/// TXITEM_ShowControlChars
			/// </summary>
			TXITEM_ShowControlChars,

			/// <summary>
			/// TXITEM_ShowFrameAnchors
			/// </summary>
			TXITEM_ShowFrameAnchors
		}
		#endregion

		/// <summary>
		/// These values are passed through Enum.GetValues to
		/// ResourceProvider.ResizeRibbonTabImages, together with the tab's items and the DPI, when
		/// images are resized.
		/// </summary>
		[Obfuscation(Exclude = true)]
		enum NoSmallImageItems
		{
			/// <summary>
			/// TXITEM_ZoomFactor_25
			/// </summary>
			TXITEM_ZoomFactor_25,

			/// <summary>
			/// TXITEM_ZoomFactor_50
			/// </summary>
			TXITEM_ZoomFactor_50,

			/// <summary>
			/// TXITEM_ZoomFactor_75
			/// </summary>
			TXITEM_ZoomFactor_75,

			/// <summary>
			/// TXITEM_ZoomFactor_100
			/// </summary>
			TXITEM_ZoomFactor_100,

			/// <summary>
			/// TXITEM_ZoomFactor_150
			/// </summary>
			TXITEM_ZoomFactor_150,

			/// <summary>
			/// TXITEM_ZoomFactor_200
			/// </summary>
			TXITEM_ZoomFactor_200,

			/// <summary>
			/// TXITEM_ZoomFactor_400
			/// </summary>
			TXITEM_ZoomFactor_400,

			/// <summary>
			/// TXITEM_HorizontalRuler
			/// </summary>
			TXITEM_HorizontalRuler,

			/// <summary>
			/// TXITEM_VerticalRuler
			/// </summary>
			TXITEM_VerticalRuler,

			/// <summary>
			/// TXITEM_StatusBar
			/// </summary>
			TXITEM_StatusBar
		}

		/// <summary>
		/// Starts at the WPF default of 96 DPI and is replaced with the device DPI once the tab is
		/// loaded into a presentation source.
		/// </summary>
		System.Windows.Point _currentDpi = new System.Windows.Point(96, 96);

		/// <summary>
		/// Resources are looked up under the ObteZoCore type, which supplies the tab's key tip and
		/// header strings.
		/// </summary>
		System.Resources.ResourceManager _resourceManager = new System.Resources.ResourceManager(typeof(ObteZoCore));

		/// <summary>
		/// The ruler and status bar elements are found by name inside the attached control by
		/// UpdateComponentsItems. Each stays null when its name is unset or no element is found.
		/// </summary>
		FrameworkElement _horizontalRuler = null;
		FrameworkElement _verticalRuler = null;
		FrameworkElement _statusBar = null;

		/// <summary>
		/// Dependency property descriptors allow change callbacks for ZoomFactor and
		/// Ribbon.SelectedItem, which expose no change events of their own.
		/// </summary>
		DependencyPropertyDescriptor _zoomFactorPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(ObteZo.ZoomFactorProperty, typeof(ObteZo));
		DependencyPropertyDescriptor _ribbonSelectedItemPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(Ribbon.SelectedItemProperty, typeof(Ribbon));

		/// <summary>
		/// Initializes a new instance of the <see cref="RibbonViewTab"/> class.
		/// </summary>
		public RibbonViewTab()
		{
			// Creates the named TXITEM_ fields that the rest of the class reads and writes.
			this.InitializeComponent();

			// Tab key tip and header come from the ObteZoCore resources. They are set after
			// InitializeComponent so the XAML cannot overwrite them.
			this.KeyTip = this._resourceManager.GetString("KEYTIP_ViewTab");
			this.Header = this._resourceManager.GetString("HEADER_RibbonViewTab");

			RibbonTabHelper.SetRibbonGroupsItemsText(this);

			// DPI can only be read once the tab is in a visual tree, so it is measured in the
			// Loaded handler rather than here.
			this.Loaded += RibbonViewTab_Loaded;
		}

		/// <summary>
		/// Gets/sets the ObteZo
		/// </summary>
		internal ObteZo AttachedObteZo
		{
			get
			{
				return this.obteZo;
			}
			set
			{
				// The handlers are detached from the old control before the field changes, so that
				// control's zoom changes no longer update this tab.
				if (this.obteZo != null)
				{
					this.UnregisterPropertyChangedHandlers();
				}

				this.obteZo = value;

				if (this.obteZo != null)
				{
					this.RegisterPropertyChangedHandlers();
				}

				// Refreshes every group from the new value. UpdateComponentsItems runs before
				// UpdateWindowsItems because the latter reads the elements it finds and the
				// enabled states it sets. With null, the view and show check marks are cleared and
				// the zoom menu is left as it was.
				this.UpdateDropDownItems();
				this.UpdateRibbonItems();
				this.UpdateComponentsItems();
				this.UpdateWindowsItems();
				this.UpdateShowItems();
			}
		}

		void RegisterPropertyChangedHandlers()
		{
			this._zoomFactorPropertyDescriptor.AddValueChanged(this.obteZo, ObteZo_ZoomFactorChanged);
			// The method group resolves to the EventArgs overload of RibbonViewTab_Loaded. That
			// overload refreshes the tab only when the ribbon selects this tab.
			this._ribbonSelectedItemPropertyDescriptor.AddValueChanged(this.Ribbon, RibbonViewTab_Loaded);
		}

		void UnregisterPropertyChangedHandlers()
		{
			this._zoomFactorPropertyDescriptor.RemoveValueChanged(this.obteZo, ObteZo_ZoomFactorChanged);
			this._ribbonSelectedItemPropertyDescriptor.RemoveValueChanged(this.Ribbon, RibbonViewTab_Loaded);
		}

		/// <summary>
		/// Each item is enabled only if its name is set and an element by that name exists. With no
		/// control attached, all three items are enabled; with a control whose name is empty, the
		/// item is disabled. For example, if RulerBar is "rb" but nothing is named "rb", the item
		/// is disabled while the group stays visible, because the group depends only on whether any
		/// name is set.
		/// </summary>
		void UpdateComponentsItems()
		{
			bool areElementsVisible = false;
			if (this.obteZo != null && !string.IsNullOrEmpty(this.obteZo.RulerBar))
			{
				this._horizontalRuler = this.obteZo.FindName(this.obteZo.RulerBar) as FrameworkElement;
				this.TXITEM_HorizontalRuler.IsEnabled = this._horizontalRuler != null;
				areElementsVisible = true;
			}
			else
			{
				this._horizontalRuler = null;

				this.TXITEM_HorizontalRuler.IsEnabled = this.obteZo == null;
			}

			if (this.obteZo != null && !string.IsNullOrEmpty(this.obteZo.VerticalRulerBar))
			{
				this._verticalRuler = this.obteZo.FindName(this.obteZo.VerticalRulerBar) as FrameworkElement;
				this.TXITEM_VerticalRuler.IsEnabled = this._verticalRuler != null;
				areElementsVisible = true;
			}
			else
			{
				this._verticalRuler = null;

				this.TXITEM_VerticalRuler.IsEnabled = this.obteZo == null;
			}

			if (this.obteZo != null && !string.IsNullOrEmpty(this.obteZo.StatusBar))
			{
				this._statusBar = this.obteZo.FindName(this.obteZo.StatusBar) as FrameworkElement;
				this.TXITEM_StatusBar.IsEnabled = this._statusBar != null;
				areElementsVisible = true;
			}
			else
			{
				this.TXITEM_StatusBar.IsEnabled = this.obteZo == null;
			}

			// The group is collapsed only if none of the three names is set, and shown again
			// otherwise.
			if (!areElementsVisible)
			{
				this.TXITEM_ToolbarsGroup.Visibility = System.Windows.Visibility.Collapsed;
			}
			else
			{
				this.TXITEM_ToolbarsGroup.Visibility = System.Windows.Visibility.Visible;
			}
		}

		/// <summary>
		/// TransformToDevice scales the 96-DPI point to device pixels. At 150% scaling it gives
		/// (144, 144), and the X value 144 is passed on for image sizing.
		/// </summary>
		void RibbonViewTab_Loaded(object sender, RoutedEventArgs e)
		{
			var presentationSource = PresentationSource.FromVisual(this);
			if (presentationSource != null)
			{
				this._currentDpi = presentationSource.CompositionTarget.TransformToDevice.Transform(new System.Windows.Point(96, 96));

				this.LargeImageRibbonItem(this._currentDpi.X);
			}
		}

		/// <summary>
		/// Runs when the ribbon's selection changes. Check marks are resynced each time this tab is
		/// selected, because the control may have changed while another tab was shown. The set of
		/// available rulers and status bar is not looked up again.
		/// </summary>
		void RibbonViewTab_Loaded(object sender, EventArgs e)
		{
			if (this.Ribbon.SelectedItem == this)
			{
				this.UpdateDropDownItems();
				this.UpdateRibbonItems();
				this.UpdateWindowsItems();
				this.UpdateShowItems();
			}
		}

		private void RibbonToggleButton_Click(object sender, RoutedEventArgs e)
		{
			// The handler is routed, so the clicked button is taken from OriginalSource, and its
			// Name selects the action.
			RibbonToggleButton button = e.OriginalSource as RibbonToggleButton;
			if (button != null)
			{
				this.HandleRibbonItem(button.Name);
			}
		}

		/// <summary>
		/// Any other name leaves ViewMode unchanged. The check marks are always recomputed from
		/// ViewMode. For example, clicking Print Layout while already in that mode toggles it off,
		/// and UpdateRibbonItems then turns it back on, so exactly one of the two buttons stays
		/// checked.
		/// </summary>
		private void HandleRibbonItem(string elementName)
		{
			if (this.obteZo != null)
			{        
				switch (elementName)
				{
					case "TXITEM_PrintLayout":
						this.obteZo.ViewMode = ViewMode.PrintLayout;
						break;

					case "TXITEM_Draft":
						this.obteZo.ViewMode = ViewMode.Draft;
						break;
				}

				this.UpdateRibbonItems();
			}
		}

		private void RibbonMenuItem_Click(object sender, RoutedEventArgs e)
		{
			if (this.obteZo != null)
			{
				RibbonMenuItem item = e.OriginalSource as RibbonMenuItem;
				if (item != null)
				{
					// The clicked entry is checked at once. Setting ZoomFactor then raises
					// ObteZo_ZoomFactorChanged, whose UpdateDropDownItems unchecks the other
					// entries.
					item.IsChecked = true;

					int zoomFactor;
					// The menu entry's Tag holds the zoom percent as text. A Tag of "150" sets
					// ZoomFactor to 150; a missing or non-numeric Tag leaves the zoom unchanged.
					if (int.TryParse(item.Tag as string, out zoomFactor))
					{
						this.obteZo.ZoomFactor = zoomFactor;
					}
				}
			}
		}

		void RibbonButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.obteZo != null)
			{
				// Zoom100 sets the factor directly, while the other three ask the control to
				// compute a factor through Zoom. Names not listed do nothing.
				switch ((e.OriginalSource as Control).Name)
				{
					case "TXITEM_Zoom100":
						this.obteZo.ZoomFactor = 100;
						break;

					case "TXITEM_FullPage":
						this.obteZo.Zoom(ZoomOption.FullPage);
						break;

					case "TXITEM_PageWidth":
						this.obteZo.Zoom(ZoomOption.PageWidth);
						break;

					case "TXITEM_TextWidth":
						this.obteZo.Zoom(ZoomOption.Text);
						break;
				}
			}
		}

		void RibbonCheckBox_Click(object sender, RoutedEventArgs e)
		{
			if (this.obteZo != null)
			{
				RibbonCheckBox item = e.OriginalSource as RibbonCheckBox;
				if (item != null)
				{
					switch (item.Name)
					{
						case "TXITEM_HorizontalRuler":
							// The element's visibility follows the check box. A null IsChecked
							// counts as unchecked and collapses the element.
							this._horizontalRuler.Visibility = this.TXITEM_HorizontalRuler.IsChecked.HasValue &&
								this.TXITEM_HorizontalRuler.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
							break;

						case "TXITEM_VerticalRuler":
							this._verticalRuler.Visibility = this.TXITEM_VerticalRuler.IsChecked.HasValue &&
								this.TXITEM_VerticalRuler.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
							break;

						case "TXITEM_StatusBar":
							this._statusBar.Visibility = this.TXITEM_StatusBar.IsChecked.HasValue &&
								this.TXITEM_StatusBar.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Maps each show checkbox to one ObteZo property. As above, a null IsChecked is
		/// treated as false.
		/// </summary>
		void RibbonCheckBox_Click_1(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.obteZo != null)
			{
				RibbonCheckBox item = e.OriginalSource as RibbonCheckBox;
				if (item != null)
				{
					switch (item.Name)
					{
						case "TXITEM_ShowTableGridlines":
							this.obteZo.Tables.GridLines = this.TXITEM_ShowTableGridlines.IsChecked.HasValue &&
								this.TXITEM_ShowTableGridlines.IsChecked.Value;
							break;

						case "TXITEM_ShowBookmarkMarkers":
							this.obteZo.DocumentTargetMarkers = this.TXITEM_ShowBookmarkMarkers.IsChecked.HasValue &&
								this.TXITEM_ShowBookmarkMarkers.IsChecked.Value;
							break;

						case "TXITEM_ShowTextFrameMarkersLines":
							this.obteZo.TextFrameMarkerLines = this.TXITEM_ShowTextFrameMarkersLines.IsChecked.HasValue &&
								this.TXITEM_ShowTextFrameMarkersLines.IsChecked.Value;
							break;

						case "TXITEM_ShowDrawingFrameMarkersLines":
							this.obteZo.DrawingMarkerLines = this.TXITEM_ShowDrawingFrameMarkersLines.IsChecked.HasValue &&
								this.TXITEM_ShowDrawingFrameMarkersLines.IsChecked.Value;
							break;

						case "TXITEM_ShowControlChars":
							this.obteZo.ControlChars = this.TXITEM_ShowControlChars.IsChecked.HasValue &&
								this.TXITEM_ShowControlChars.IsChecked.Value;
							break;

						case "TXITEM_ShowFrameAnchors":
							{
								// When all of the All bits are set, every one of the nine flags
								// below is kept regardless of its own bit.
								bool allControlChars = (this.obteZo.PermanentControlChars & PermanentControlChar.All) == PermanentControlChar.All;
								// If the box is unchecked, the result is rebuilt from the nine
								// listed flags that are currently set, which drops FrameAnchor.
								// For example, PageBreak|FrameAnchor becomes PageBreak. If the box
								// is checked, the current value plus FrameAnchor is ORed in, so
								// every flag already set, listed or not, is kept.
								PermanentControlChar permanentControlChars = (
									(allControlChars || (this.obteZo.PermanentControlChars & PermanentControlChar.PageBreak) == PermanentControlChar.PageBreak ? PermanentControlChar.PageBreak : 0) |
									(allControlChars || (this.obteZo.PermanentControlChars & PermanentControlChar.SectionBreak) == PermanentControlChar.SectionBreak ? PermanentControlChar.SectionBreak : 0) |
									(allControlChars || (this.obteZo.PermanentControlChars & PermanentControlChar.ColumnBreak) == PermanentControlChar.ColumnBreak ? PermanentControlChar.ColumnBreak : 0) |
									(allControlChars || (this.obteZo.PermanentControlChars & PermanentControlChar.Tab) == PermanentControlChar.Tab ? PermanentControlChar.Tab : 0) |
									(allControlChars || (this.obteZo.PermanentControlChars & PermanentControlChar.LineBreak) == PermanentControlChar.LineBreak ? PermanentControlChar.LineBreak : 0) |
									(allControlChars || (this.obteZo.PermanentControlChars & PermanentControlChar.ParagraphBreak) == PermanentControlChar.ParagraphBreak ? PermanentControlChar.ParagraphBreak : 0) |
									(allControlChars || (this.obteZo.PermanentControlChars & PermanentControlChar.HardSpace) == PermanentControlChar.HardSpace ? PermanentControlChar.HardSpace : 0) |
									(allControlChars || (this.obteZo.PermanentControlChars & PermanentControlChar.OptionalHyphen) == PermanentControlChar.OptionalHyphen ? PermanentControlChar.OptionalHyphen : 0) |
									(allControlChars || (this.obteZo.PermanentControlChars & PermanentControlChar.Space) == PermanentControlChar.Space ? PermanentControlChar.Space : 0)
									)
									| (
									(this.TXITEM_ShowFrameAnchors.IsChecked != null) &&
									(this.TXITEM_ShowFrameAnchors.IsChecked == true) ?
									this.obteZo.PermanentControlChars | PermanentControlChar.FrameAnchor : 0);

								// This assigns through AttachedObteZo, but its getter returns
								// the same obteZo field, so the result is identical.
								this.AttachedObteZo.PermanentControlChars = permanentControlChars;
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// Any change to the control's zoom, whether from this tab or elsewhere, re-marks the
		/// matching zoom menu entry.
		/// </summary>
		void ObteZo_ZoomFactorChanged(object sender, EventArgs e)
		{
			this.UpdateDropDownItems();
		}

        /// <summary>
        /// Two resize passes run. The first covers the tab's items together with the
        /// NoSmallImageItems names; the second covers the four listed elements.
        /// </summary>
        void LargeImageRibbonItem(double dpi)
        {
            ResourceProvider.ResizeRibbonTabImages(this.Items, Enum.GetValues(typeof(NoSmallImageItems)), dpi);

            FrameworkElement[] elements = new FrameworkElement[] {
                this.TXITEM_PrintLayout,
                this.TXITEM_Draft,
                this.TXITEM_ZoomFactor,
                this.TXITEM_Zoom100
            };

            ResourceProvider.ResizeRibbonTabImages(elements, dpi);
        }

		/// <summary>
		/// With no control attached, both view mode buttons are unchecked.
		/// </summary>
		void UpdateRibbonItems()
		{
			this.TXITEM_PrintLayout.IsChecked = this.obteZo != null ? this.obteZo.ViewMode == ViewMode.PrintLayout : false;
			this.TXITEM_Draft.IsChecked = this.obteZo != null ? this.obteZo.ViewMode == ViewMode.Draft : false;
		}

		/// <summary>
		/// Each entry with a numeric Tag is checked only if it equals the current zoom. A zoom of
		/// 110 matches no preset, so every entry is unchecked. Entries without a numeric Tag keep
		/// their state.
		/// </summary>
		void UpdateDropDownItems()
		{
			if (this.obteZo != null)
			{
				int zoomFactor = this.obteZo.ZoomFactor;

				foreach (object itm in this.TXITEM_ZoomFactor.Items)
				{
					RibbonMenuItem item = itm as RibbonMenuItem;
					if (item != null)
					{
						int itemZoomFactor;
						if (int.TryParse(item.Tag as string, out itemZoomFactor))
						{
							item.IsChecked = zoomFactor == itemZoomFactor;
						}
					}
				}
			}
		}

		/// <summary>
		/// A check box is synced only when it is visible, enabled and its element was found.
		/// Otherwise it keeps whatever check state it had.
		/// </summary>
		void UpdateWindowsItems()
		{
			if (this.TXITEM_HorizontalRuler.Visibility == Visibility.Visible &&
				this.TXITEM_HorizontalRuler.IsEnabled && this._horizontalRuler != null)
			{
				this.TXITEM_HorizontalRuler.IsChecked = this._horizontalRuler.Visibility == Visibility.Visible;
			}

			if (this.TXITEM_VerticalRuler.Visibility == Visibility.Visible &&
				this.TXITEM_VerticalRuler.IsEnabled && this._verticalRuler != null)
			{
				this.TXITEM_VerticalRuler.IsChecked = this._verticalRuler.Visibility == Visibility.Visible;
			}

			if (this.TXITEM_StatusBar.Visibility == Visibility.Visible &&
				this.TXITEM_StatusBar.IsEnabled && this._statusBar != null)
			{
				this.TXITEM_StatusBar.IsChecked = this._statusBar.Visibility == Visibility.Visible;
			}
		}

		void UpdateShowItems()
		{
			this.TXITEM_ShowTableGridlines.IsChecked = this.obteZo != null ? this.obteZo.Tables.GridLines : false;
			this.TXITEM_ShowBookmarkMarkers.IsChecked = this.obteZo != null ? this.obteZo.DocumentTargetMarkers : false;
			this.TXITEM_ShowTextFrameMarkersLines.IsChecked = this.obteZo != null ? this.obteZo.TextFrameMarkerLines : false;
			this.TXITEM_ShowDrawingFrameMarkersLines.IsChecked = this.obteZo != null ? this.obteZo.DrawingMarkerLines : false;
			this.TXITEM_ShowControlChars.IsChecked = this.obteZo != null ? this.obteZo.ControlChars : false;
			// The frame anchor box reflects only the FrameAnchor bit of PermanentControlChars,
			// which is the bit that RibbonCheckBox_Click_1 adds or drops.
			this.TXITEM_ShowFrameAnchors.IsChecked = this.obteZo != null ? (this.obteZo.PermanentControlChars & PermanentControlChar.FrameAnchor) == PermanentControlChar.FrameAnchor : false;
		}
	}
}
