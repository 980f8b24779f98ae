/*
 * Builds a list-box row that shows a label next to a combo box whose items are check boxes for
 * body text and ten structure levels, with the item texts read from resource strings. The visual
 * template is built in code once and shared by every instance. OnApplyTemplate finds the named
 * parts, fills the combo box, restores any selection that was set before the template existed, and
 * sizes the combo box to its widest item. Selection setters store values in fields and push them
 * to the combo box only once it exists, so they work before or after the template is applied.
 * Opening the drop-down calls the ribbon tab's CaptureStyleLevel, and closing it calls
 * ApplyStyleStructureLevel, each with this control.
 */
namespace App.Automation
{

	#region Using Directives

	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using NorvoZo.WPF;

	#endregion // Using Directives

	/// <summary>
	/// List box entry with a label and a drop-down of structure levels.
	/// </summary>
	internal class StructureLevelSelector : Control
	{

		/// <summary>
		/// Runs once per type; overriding the Template metadata makes the code-built template the
		/// default for every instance.
		/// </summary>
		static StructureLevelSelector()
		{
			ControlTemplate template = CreateTemplate();

			TemplateProperty.OverrideMetadata(typeof(StructureLevelSelector),
				new FrameworkPropertyMetadata(template));
		}

		/// <summary>
		/// Both parts stay null until OnApplyTemplate runs, which is why the setters check
		/// m_ComboBox before touching it.
		/// </summary>
		private ComboBox m_ComboBox;
		private TextBlock m_TextBlock;

		/// <summary>
		/// The parent list box supplies the font used to measure item widths and is told to select
		/// this row on mouse down.
		/// </summary>
		private ListBox m_ListBox;
		private RibbonReferencesTab m_RibbonReferencesTab;

		private System.Resources.ResourceManager m_rm = new System.Resources.ResourceManager(typeof(NorvoZo.ObteZoCore));


		/// <summary>
		/// selIndex is -1 until a level is chosen; selText stays empty both then and when index 0
		/// is chosen.
		/// </summary>
		private int selIndex = -1;
		private string selText = "";

		private string[] m_StrategyItems;

		private string _header;

		/// <summary>
		/// Set only while Rb_Checked updates every box, so the Unchecked handler does not re-check
		/// the boxes it clears.
		/// </summary>
		private bool m_IgnoreEvent = false;

		private string m_SelectedStrategy = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:App.Automation.StructureLevelSelector"/> control.
		/// </summary>
		internal StructureLevelSelector(string headerInvalue, ListBox parent, RibbonReferencesTab parent1)
		{
			// Eleven entries: index 0 is body text and index n is level n.
			this.m_StrategyItems = new string[]
			{

				m_rm.GetString("HEADER_StructureLevelStyles_BodyText"),
				m_rm.GetString("HEADER_StructureLevelStyles_Level1"),
				m_rm.GetString("HEADER_StructureLevelStyles_Level2"),
				m_rm.GetString("HEADER_StructureLevelStyles_Level3"),
				m_rm.GetString("HEADER_StructureLevelStyles_Level4"),
				m_rm.GetString("HEADER_StructureLevelStyles_Level5"),
				m_rm.GetString("HEADER_StructureLevelStyles_Level6"),
				m_rm.GetString("HEADER_StructureLevelStyles_Level7"),
				m_rm.GetString("HEADER_StructureLevelStyles_Level8"),
				m_rm.GetString("HEADER_StructureLevelStyles_Level9"),
				m_rm.GetString("HEADER_StructureLevelStyles_Level10")
			};

			Title = headerInvalue;
			m_ListBox = parent;
			m_RibbonReferencesTab = parent1;

		}


		internal string Title
		{
			get { return _header; }
			set { _header = value; }
		}

		internal string[] LevelNames
		{
			get
			{
				return this.m_StrategyItems;
			}
			set
			{
				this.m_StrategyItems = value;

				// Before the template exists the list is only stored; OnApplyTemplate builds the
				// items later through this same setter.
				if (m_ComboBox != null)
					CreateItemList(this.m_StrategyItems);
			}
		}

		internal string SelectedLevelName
		{
			get
			{
				return this.m_SelectedStrategy;
			}
			set
			{
				this.m_SelectedStrategy = value;

				if (m_ComboBox != null)
				{
					// Matches by content text and stops at the first match; with no match, the
					// checked box, selIndex and selText all keep their earlier values.
					foreach (CheckBox cb in this.m_ComboBox.ItemsSource)
					{
						if (cb.Content.ToString() == this.m_SelectedStrategy)
						{
							// Checking the box raises Rb_Checked, which unchecks every other box.
							this.m_ComboBox.SelectedItem = cb;
							cb.IsChecked = true;
							// top of the list is Nothing
							this.selIndex = this.m_ComboBox.SelectedIndex;
							// Choosing the first entry gives selIndex 0 and an empty selText;
							// choosing the entry at index 3 gives selIndex 3 and that entry's
							// text.
							if(this.selIndex == 0)
								this.selText = "";
							else 
								this.selText = cb.Content.ToString();
							break;
						}
					}
				}
			}
		}

		internal int SelectedIndex
		{
			get { return this.selIndex; }
			set
			{
				this.selIndex = value;
				// Only the combo box index changes here; selText and the check states are not
				// updated.
				if (m_ComboBox != null)
					this.m_ComboBox.SelectedIndex = this.selIndex;
			}
		}

		internal string SelectedText
		{
			get { return this.selText; }
			set
			{
				this.selText = value;
				if (this.m_ComboBox != null)
					this.m_ComboBox.Text = this.selText;
			}
		}



		private void CreateItemList(string[] strings)
		{

			// Each call makes new check boxes, so earlier check states are dropped until
			// SelectedLevelName is applied again.
			CheckBox[] rb = new CheckBox[strings.Length];

			for (int i = 0; i < strings.Length; i++)
			{
				rb[i] = new CheckBox() { Content = strings[i] };
				rb[i].Checked += new RoutedEventHandler(Rb_Checked);
				rb[i].Unchecked += new RoutedEventHandler(DropDownItem_Unchecked);
			}

			// bind data to ComboBox
			m_ComboBox.ItemsSource = rb;
		}

		internal void OpenDropDown()
		{
			// Needs the template to have been applied; before that m_ComboBox is null.
			m_ComboBox.IsDropDownOpen = true;
			m_ComboBox.Focus();


		}

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application 
		/// code or internal processes (such as a rebuilding layout pass) call 
		/// <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest 
		/// terms, this means the method is called just before a UI element 
		/// displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The casts depend on the part names given in CreateTemplate.
			m_TextBlock = (TextBlock)Template.FindName("TXPART_TextBlock", this);
			m_TextBlock.Text = Title;


			m_ComboBox = (ComboBox)Template.FindName("TXPART_ComboBox", this);

			// LevelNames must come first, because the SelectedLevelName setter searches the items
			// it creates; these self-assignments push values that were stored before the combo box
			// existed.
			LevelNames = this.m_StrategyItems;
			SelectedLevelName = SelectedLevelName;
			SelectedText = SelectedText;

			// dw and dh become the largest width and height of any item text in the list box's
			// font.
			double dw = 0;
			double dh = 0;


			// determine width of text box
			foreach (string s in this.m_StrategyItems)
			{
				FormattedText txt = new FormattedText(s,
					CultureInfo.CurrentCulture,
					FlowDirection.LeftToRight,
					new Typeface(m_ListBox.FontFamily,
					m_ListBox.FontStyle, m_ListBox.FontWeight,
					m_ListBox.FontStretch), m_ListBox.FontSize,
					Brushes.Black);

				dw = Math.Max(dw, txt.Width);
				dh = Math.Max(dh, txt.Height);
			}
			// Min and Max width are set to the same value, which fixes the width: for a widest
			// text of 80, this gives 80 plus the system scroll width plus 2 + 2 of padding.
			this.m_ComboBox.MaxWidth = this.m_ComboBox.MinWidth = dw +
				System.Windows.SystemParameters.ScrollWidth + m_ComboBox.Padding.Left + m_ComboBox.Padding.Right;

			// The padding set in CreateTemplate adds 0.75 + 0.75 to the tallest text height.
			this.m_ComboBox.MaxHeight = dh + this.m_ComboBox.Padding.Bottom +
					this.m_ComboBox.Padding.Top;


			this.m_ComboBox.DropDownOpened += new EventHandler(DropDownItem_DropDownOpened);
			this.m_ComboBox.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(m_ComboBox_PreviewMouseDown);
			this.m_ComboBox.DropDownClosed += new EventHandler(DropDownItem_DropDownClosed);
		}


		private void m_ComboBox_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Selecting this row in the list box lets its Alt+Down handling open this row's
			// drop-down.
			m_ListBox.SelectedItem = this;
		}

		private void DropDownItem_DropDownOpened(object sender, EventArgs e)
		{
			// Called before the user picks a level, so the tab can record the level the row
			// currently has.
			this.m_RibbonReferencesTab.CaptureStyleLevel(this);

		}

		private void DropDownItem_DropDownClosed(object sender, EventArgs e)
		{
			// Called once the drop-down closes, after Rb_Checked has stored the new choice.
			m_RibbonReferencesTab.ApplyStyleStructureLevel(this);

			this.Focus();
		}


		private void DropDownItem_Unchecked(object sender, RoutedEventArgs e)
		{
			// A user click on the checked box would clear it; re-checking it keeps one box
			// checked.
			if (this.m_IgnoreEvent == false)
				(sender as CheckBox).IsChecked = true;

		}


		private void Rb_Checked(object sender, RoutedEventArgs e)
		{
			// Setting the other boxes to false raises Unchecked; the flag stops
			// DropDownItem_Unchecked from turning them back on.
			this.m_IgnoreEvent = true;

			this.SelectedLevelName = (sender as CheckBox).Content.ToString();

			foreach (CheckBox cb in m_ComboBox.ItemsSource)
				cb.IsChecked = (this.SelectedLevelName == cb.Content.ToString());

			this.m_IgnoreEvent = false;

		}

		/// <summary>
		/// Creates a ControlTemplate for the StructureLevelSelector.
		/// </summary>
		/// <returns>Defined ControlTemplate</returns>
		private static ControlTemplate CreateTemplate()
		{
			// The grid has three columns: two auto-sized ones and a star column between them that
			// takes the spare width. The label sits in column 0 and the right-aligned combo box in
			// column 2.
			FrameworkElementFactory panel = new FrameworkElementFactory(typeof(Grid), "TXPART_Grid");

			FrameworkElementFactory column1 = new FrameworkElementFactory(typeof(ColumnDefinition));
			FrameworkElementFactory column2 = new FrameworkElementFactory(typeof(ColumnDefinition));
			FrameworkElementFactory column3 = new FrameworkElementFactory(typeof(ColumnDefinition));

			FrameworkElementFactory row1 = new FrameworkElementFactory(typeof(RowDefinition));
			FrameworkElementFactory textblock = new FrameworkElementFactory(typeof(TextBlock), "TXPART_TextBlock");
			FrameworkElementFactory combobox = new FrameworkElementFactory(typeof(ComboBox), "TXPART_ComboBox");

			panel.AppendChild(column1);
			panel.AppendChild(column2);
			panel.AppendChild(column3);
			panel.AppendChild(row1);
			panel.AppendChild(textblock);
			panel.AppendChild(combobox);

			// grid
			panel.SetValue(Grid.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
			column1.SetValue(ColumnDefinition.WidthProperty, new GridLength());
			column2.SetValue(ColumnDefinition.WidthProperty, new GridLength(100.0, GridUnitType.Star));
			column3.SetValue(ColumnDefinition.WidthProperty, new GridLength());
			row1.SetValue(RowDefinition.HeightProperty, new GridLength());

			// label
			textblock.SetValue(Grid.ColumnProperty, 0);
			textblock.SetValue(Grid.RowProperty, 0);
			textblock.SetValue(Grid.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
			textblock.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
			textblock.SetValue(Grid.VerticalAlignmentProperty, VerticalAlignment.Center);

			// combobox
			combobox.SetValue(Grid.ColumnProperty, 2);
			combobox.SetValue(Grid.RowProperty, 0);
			combobox.SetValue(Grid.HorizontalAlignmentProperty, HorizontalAlignment.Right);
			combobox.SetValue(Control.PaddingProperty, new Thickness(2, 0.75, 2, 0.75));

			// Sealing makes the template immutable so it can be shared by all instances.
			ControlTemplate template = new ControlTemplate(typeof(StructureLevelSelector));
			template.VisualTree = panel;
			template.Seal();

			return template;
		}
	}
}
