/*
 * A WPF grid base class for sidebar content panels. The constructor builds the items, lays them
 * out for the chosen alignment, and then attaches the ObteZo; each of these steps calls a virtual
 * hook that a derived panel overrides. The shared helpers rebuild grids, place elements in cells,
 * estimate a grid's preferred size from its children and text metrics, and manage element names in
 * a namescope. Value changes go out through the ContentPanelValueChanged event. The nested
 * RefreshButton loads its icon at the device's DPI once it is loaded.
 */
using System;

using NorvoZo.DocumentServer;

using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Resources;
using System.Reflection;





namespace NorvoZo.WPF
{
	using HorizontalAlignment = System.Windows.HorizontalAlignment;
	using VerticalAlignment = System.Windows.VerticalAlignment;
	using Image = System.Windows.Controls.Image;
	#region ContentPanel
	internal abstract partial class ContentPanel : Grid
	{
		#region private static members
		/// <summary>
		/// One ResourceManager shared by every panel; it reads the resources tied to ObteZoCore's
		/// type. It serves tooltips and accelerator strings.
		/// </summary>
		private static ResourceManager m_rm = new ResourceManager(typeof(ObteZoCore));
		private ObteZo m_norvoZo;
		#endregion

		#region ContentPanelAlignment
		[global::System.Reflection.Obfuscation(Exclude=true)]
		internal enum ContentPanelAlignment
		{
			Dialog,
			Horizontal,
			Vertical
		}
		#endregion

		#region constructors and destructors

		/// <summary>
		/// The order matters. InitializeItems runs before SetAlignment so the layout hooks have
		/// items to arrange. These are virtual calls, so derived overrides run before the derived
		/// constructor body.
		/// </summary>
		internal ContentPanel(ContentPanelAlignment panelAlignment, ObteZo obteZo, Sidebar.SidebarContentLayout contentLayout, Sidebar parentSidebar)
		{
			m_ffFontFamily = new FontFamily("Segoe UI");
			m_dFontSize = 12;
			m_sbParentSidebar = parentSidebar;

			m_sclContentLayout = contentLayout;

			this.VerticalAlignment = VerticalAlignment.Stretch;
			this.HorizontalAlignment = HorizontalAlignment.Stretch;

			m_cpaPanelAlignment = panelAlignment;

			InitializeItems();
			SetAlignment(m_cpaPanelAlignment);

			// The old value is null here, so a non-null obteZo goes through the setter's change
			// branch. That branch calls UpdateObteZoBindings(null, obteZo).
			this.ObteZo = obteZo;

			if (this.ObteZo != null)
				this.FlowDirection = this.ObteZo.FlowDirection;
		}
		#endregion

		#region private / protected properties

		/// <summary>
		/// Returns true when the panel has no parent sidebar, for example when it is hosted on its
		/// own.
		/// </summary>
		protected bool IsSidebarShown
		{
			get
			{
				if (m_sbParentSidebar == null)
					return true;
				else
					return m_sbParentSidebar.IsShown;
			}
		}
		#endregion

		#region public properties

		internal ContentPanelAlignment PanelAlignment
		{
			get
			{
				return m_cpaPanelAlignment;
			}
			// Re-runs the layout hook only when the value actually changes. Setting the same
			// alignment again does nothing.
			set
			{
				ContentPanelAlignment _orAlignement = m_cpaPanelAlignment;
				m_cpaPanelAlignment = value;

				if (m_cpaPanelAlignment != _orAlignement)
					SetAlignment(m_cpaPanelAlignment);
			}
		}

		internal Sidebar ParentSidebar
		{
			get
			{
				return m_sbParentSidebar;
			}
		}

		internal ObteZo ObteZo
		{
			get
			{
				return m_norvoZo;
			}
			set
			{
				ObteZo _oldObteZo = m_norvoZo;
				m_norvoZo = value;

				// Bindings are updated even when the new value is null. Then only the old bindings
				// are released, and FlowDirection keeps its last value.
				if (m_norvoZo != _oldObteZo)
				{
					if (m_norvoZo != null)
						this.FlowDirection = this.ObteZo.FlowDirection;

					UpdateObteZoBindings(_oldObteZo, value);
				}
			}
		}
		#endregion

		#region virural functions

		internal virtual void UpdateObteZoBindings(ObteZo oldObtezo, ObteZo newObteZo)
		{

		}

		internal virtual void InitializeItems()
		{
		}

		internal virtual void RegisterNames(FrameworkElement registerDestination)
		{

		}

		internal virtual void SetDialogAlignment()
		{
		}

		internal virtual void SetHorizontalAlignment()
		{
		}

		internal virtual void SetVerticalAlignment()
		{
		}

		internal virtual void UpdateContent()
		{
		}

		internal virtual void UnregisterNames(FrameworkElement unregisterDestination)
		{
		}
		#endregion

		#region additional functions

		/// <summary>
		/// With a parent sidebar, only its dialog is closed, and nothing happens if that dialog is
		/// null. Without a parent sidebar, the window that contains this panel is closed.
		/// </summary>
		protected void TXITEM_Close_Click(object sender, EventArgs e)
		{
			if (ParentSidebar != null)
			{
				if (ParentSidebar.SidebarDialog != null)
					ParentSidebar.SidebarDialog.Close();
			}
			else
			{
				Window _popup = Window.GetWindow(this);
				if (_popup != null)
					_popup.Close();
			}
		}

		/// <summary>
		/// Removes all children and definitions before adding new ones, so the grid holds exactly
		/// the given columns and rows. Empty arrays leave a grid with no definitions.
		/// </summary>
		protected void ResetGrid(Grid grid, GridLength[] columnDefinitions, GridLength[] rowDefinitions)
		{
			grid.Children.Clear();
			grid.ColumnDefinitions.Clear();
			grid.RowDefinitions.Clear();

			for (int i = 0; i < columnDefinitions.Length; i++)
				grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = columnDefinitions[i] });

			for (int i = 0; i < rowDefinitions.Length; i++)
				grid.RowDefinitions.Add(new RowDefinition() { Height = rowDefinitions[i] });
		}

		/// <summary>
		/// matrix order is column, column span, row, row span. For example, InsertUIElement(btn,
		/// grid, 1, 2, 0, 1) places btn at column 1, spanning two columns, in row 0.
		/// </summary>
		protected void InsertUIElement(UIElement element, Grid grid, params int[] matrix)
		{
			if (matrix.Length != 4)
				throw new ArgumentException("The matrix parameter must be an integer array with the following 4 value: column, column span, row, row span");

			grid.Children.Add(element);
			Grid.SetColumn(element, matrix[0]);
			Grid.SetColumnSpan(element, matrix[1]);
			Grid.SetRow(element, matrix[2]);
			Grid.SetRowSpan(element, matrix[3]);
		}

		protected Size CalculatePreferredSize(Grid grid)
		{
			// Height and width are computed separately. Each one walks all children once.
			double _dHeight = GetPreferredHeight(grid);

			return new Size(GetPreferredWidth(grid), _dHeight);
		}

		/// <summary>
		/// Adds up the widths of the items in each row and returns the widest row, but never less
		/// than grid.MinWidth. An item that spans several rows adds its width to each of them. For
		/// example, row 0 holds items of 40 and 60 and row 1 holds one of 80. The rows total 100
		/// and 80, so the result is 100 unless MinWidth is larger.
		/// </summary>
		protected double GetPreferredWidth(Grid grid)
		{
			double[] _dWidths = new double[grid.RowDefinitions.Count];
			foreach (FrameworkElement item in grid.Children)
			{
				int _iRow = Grid.GetRow(item);
				int _iRowSpan = Grid.GetRowSpan(item);

				double _dItemWidth = 0;

				double _dLR = item.Margin.Left + item.Margin.Right;

				// A ToggleButton uses its explicit Width and a BulletListBox uses its MinWidth.
				// These checks come before the ContentControl branch, which a ToggleButton would
				// otherwise match.
				if (item is ToggleButton)
				{
					_dItemWidth = item.Width + _dLR;
				}
				else if (item is DropDownControls.ListControls.BulletListBox)
				{
					_dItemWidth = item.MinWidth + _dLR;
				}
				else if (item is ContentControl)
				{
					ContentControl _txItem = (item as ContentControl);

					// A content control is measured by the rendered width of Content.ToString(),
					// with MinWidth as a floor. Empty content counts as zero before margin and
					// padding are added.
					_dItemWidth = _txItem.Content == null ? 0 : Math.Max(_txItem.MinWidth, GetTextSize(_txItem.Content.ToString(), _txItem).Width);
					double _dPadding = item is Control ? (item as Control).Padding.Left + (item as Control).Padding.Right : 0;
					_dItemWidth += _dLR + _dPadding;
				}
				else
				{
					if (item is Separator)
						_dItemWidth = item.MinWidth + _dLR;

					// Nested grids are measured recursively, so their rows are summed inside the
					// child grid first.
					if (item is Grid)
						_dItemWidth = GetPreferredWidth(item as Grid) + _dLR;
				}
				for (int idx = _iRow; idx < _iRow + _iRowSpan; idx++)
					_dWidths[idx] += _dItemWidth;
			}

			double _dMaximum = 0;
			for (int i = 0; i < _dWidths.Length; i++)
				_dMaximum = Math.Max(_dMaximum, _dWidths[i]);

			return Math.Max(_dMaximum, grid.MinWidth);
		}

		/// <summary>
		/// This mirrors GetPreferredWidth with the axes swapped. Heights are summed per column, and
		/// the tallest column wins, but never less than grid.MinHeight.
		/// </summary>
		protected double GetPreferredHeight(Grid grid)
		{
			double[] _dHeights = new double[grid.ColumnDefinitions.Count];
			foreach (FrameworkElement item in grid.Children)
			{
				int _iColumn = Grid.GetColumn(item);
				int _iColumnSpan = Grid.GetColumnSpan(item);
				double _dItemHeight = 0;

				double _dTB = item.Margin.Top + item.Margin.Bottom;

				if (item is ToggleButton)
				{
					_dItemHeight = item.Height + _dTB;
				}
				else if (item is DropDownControls.ListControls.BulletListBox)
				{
					_dItemHeight = item.MinHeight + _dTB;
				}
				else if (item is ContentControl)
				{
					ContentControl _txItem = (item as ContentControl);

					_dItemHeight = _txItem.Content == null ? 0 : Math.Max(_txItem.MinHeight, GetTextSize(_txItem.Content.ToString(), _txItem).Height);

					double _dPadding = item is Control ? (item as Control).Padding.Top + (item as Control).Padding.Bottom : 0;
					_dItemHeight += _dTB + _dPadding;
				}
				else
				{
					if (item is Separator)
						_dItemHeight = item.MinHeight + _dTB;

					if (item is Grid)
						_dItemHeight = GetPreferredHeight(item as Grid) + _dTB;
				}

				for (int idx = _iColumn; idx < _iColumn + _iColumnSpan; idx++)
					_dHeights[idx] += _dItemHeight;
			}

			double _dMaximum = 0;
			for (int i = 0; i < _dHeights.Length; i++)
				_dMaximum = Math.Max(_dMaximum, _dHeights[i]);

			return Math.Max(_dMaximum, grid.MinHeight);
		}

		/// <summary>
		/// Measures the text with the control's font settings in Display formatting mode. The brush
		/// is only needed by FormattedText's constructor and does not affect the size. The result
		/// covers line breaks in the text but no wrapping.
		/// </summary>
		protected Size GetTextSize(string text, Control control)
		{
			var formattedText = new FormattedText(
				text,
				System.Threading.Thread.CurrentThread.CurrentUICulture,
				FlowDirection.LeftToRight,
				new Typeface(control.FontFamily, control.FontStyle, control.FontWeight, control.FontStretch),
				control.FontSize,
				Brushes.Black,
				new NumberSubstitution(),
				TextFormattingMode.Display);


			return new Size(formattedText.Width, formattedText.Height);
		}

		/// <summary>
		/// Sends the layout to one of the three virtual hooks. Any other enum value does nothing.
		/// </summary>
		internal void SetAlignment(ContentPanelAlignment panelAlignment)
		{
			switch (panelAlignment)
			{
				case ContentPanelAlignment.Dialog:
					SetDialogAlignment();
					break;

				case ContentPanelAlignment.Horizontal:
					SetHorizontalAlignment();
					break;

				case ContentPanelAlignment.Vertical:
					SetVerticalAlignment();
					break;
			}
		}

		internal static string GetAcceleratorResourceString(string strRes)
		{
			// Replaces each '&' in the resource string with a '\0' character.
			return m_rm.GetString(strRes).Replace('&', '\0');
		}

		internal void RegisterName(FrameworkElement registerDestination, FrameworkElement elementToRegister)
		{
			// WPF namescopes throw when a name is registered twice, so the name is looked up
			// first. That makes repeated registration harmless.
			if (registerDestination.FindName(elementToRegister.Name) == null)
				registerDestination.RegisterName(elementToRegister.Name, elementToRegister);
		}

		internal void UnregisterName(FrameworkElement unregisterDestination, FrameworkElement elementToUnregister)
		{
			// Unregistering an unknown name also throws, hence the same lookup.
			if (unregisterDestination.FindName(elementToUnregister.Name) != null)
				unregisterDestination.UnregisterName(elementToUnregister.Name);
		}
		#endregion

		#region event handler

		internal delegate void ContentPanelValueChangedHandler(object sender, Sidebar.SidebarSelectionArgs e);
		internal event ContentPanelValueChangedHandler ContentPanelValueChanged;
		internal void OnContentPanelValueChange(params object[] values)
		{
			// The handler is copied to a local first, so an unsubscribe between the null check and
			// the call cannot leave it null. The values are wrapped in SidebarSelectionArgs.
			ContentPanelValueChangedHandler handler = this.ContentPanelValueChanged;

			if (handler != null)
				handler(this, new Sidebar.SidebarSelectionArgs(values));
		}
		#endregion

		#region member variables

		internal ContentPanelAlignment m_cpaPanelAlignment;
		protected Sidebar.SidebarContentLayout m_sclContentLayout;
		protected FontFamily m_ffFontFamily;

		protected double m_dFontSize;

		protected Sidebar m_sbParentSidebar;
		#endregion

		#region RefreshButton

		/// <summary>
		/// A small 18 by 18 transparent button with a 16 by 16 image. Its tooltip resource key and
		/// its icon are chosen by the content layout.
		/// </summary>
		internal class RefreshButton : Button
		{
			private string m_strImageName;
			public RefreshButton(Sidebar.SidebarContentLayout contentLayout)
			{
				this.ToolTip = GetAcceleratorResourceString("TOOLTIP_Refresh" + contentLayout.ToString());

				this.Content = new Image() { Width = 16, Height = 16, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
				this.Background = new SolidColorBrush(Colors.Transparent);

				this.Width = 18;
				this.Height = 18;

				this.HorizontalAlignment = HorizontalAlignment.Right;
				this.VerticalAlignment = VerticalAlignment.Top;

				this.Padding = new Thickness(0);
				this.Margin = new Thickness(0, 3, 0, 3);

				switch (contentLayout)
				{
					case Sidebar.SidebarContentLayout.TrackedChanges:
						m_strImageName = Sidebar.TrackedChangesItem.TXITEM_TrackedChangesRefresh.ToString();
						break;
					case Sidebar.SidebarContentLayout.Comments:
						m_strImageName = Sidebar.CommentsItem.TXITEM_CommentsRefresh.ToString();
						break;

					default:
						m_strImageName = "dummy";
						break;
				}

				// The icon is set on Loaded because a PresentationSource, which is needed for the
				// DPI, exists only once the button is attached to a visual tree.
				this.Loaded += new RoutedEventHandler(RefreshButton_Loaded);

			}

			private void RefreshButton_Loaded(object sender, RoutedEventArgs e)
			{
				PresentationSource source = PresentationSource.FromVisual(this);

				if (source != null)
				{
					// Transforming (96, 96) to device units gives the effective DPI. At 150%
					// scaling, point.X is 144, and that value is passed as the DPI for the image.
					Point point = source.CompositionTarget.TransformToDevice.Transform(new Point(96, 96));

					(this.Content as Image).Source = ResourceProvider.GetImage(m_strImageName, (ImageProvider.ImageKind)16, point.X);
				}
			}
		}
		#endregion
	}
	#endregion
}
