/*
 * Builds a WPF mini toolbar of ribbon controls for an ObteZo editor and keeps it in step with the
 * editor's input format, selection and tables. Init stores the editor, adds the font command
 * group, a separator, the styles group and the table group to m_grGrid, then binds each listed
 * control's IsEnabled to the editor's CanCharacterFormat, CanParagraphFormat or CanStyleFormat.
 * Every control is registered in m_grGrid under a "TXITEM_" name. Later code finds controls by
 * these names, picks the bound InputFormat property from them and builds resource keys from them.
 * Most format state moves through two-way bindings to InputFormat, while commands run in click
 * handlers that switch on the sender's name. UpdateTableControls shows either the styles group or
 * the table group for the current context, and OnDpiXChanged reloads images for a new screen DPI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Collections;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Controls.Ribbon.Primitives;
using System.Resources;

namespace NorvoZo.WPF
{
	using HorizontalAlignment = System.Windows.HorizontalAlignment;
	using VerticalAlignment = System.Windows.VerticalAlignment;
	using Image = System.Windows.Controls.Image;
    /// <summary>
    /// Provides a mini toolbar with formatting and table commands which can be connected to a <see cref="ObteZo"/>.
    /// </summary>
    /// <seealso cref="TextMiniToolbar"/>
    public class TextMiniToolbar : MiniToolbar
    {
        /// <summary>
        /// The editor the toolbar works on, set by Init. Bindings made while the controls are built
        /// take it as their Source, so it has to be assigned before any control is created.
        /// </summary>
        private ObteZo m_norvoZo;
        /// <summary>
        /// Supplies headers and labels from ObteZoCore's resources. Keys are built from control
        /// names, for example "TXITEM_SelectTableCell" becomes "HEADER_SelectTableCell".
        /// </summary>
        ResourceManager rm = new ResourceManager(typeof(ObteZoCore));

        /// <summary>
        /// Member names are passed to ResourceProvider.SetButtonImages in OnDpiXChanged together
        /// with the grid's children, so they have to stay the same as the registered control names.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private enum NoSmallImageItems
        {
            /// <summary>
            /// The five bullet-character gallery items made by BulletedListButton, followed by the
            /// style and table buttons.
            /// </summary>
            TXITEM_BulletCharacter_00B7,
            TXITEM_BulletCharacter_002D,
            TXITEM_BulletCharacter_002A,
            TXITEM_BulletCharacter_00A8,
            TXITEM_BulletCharacter_00AE,
            TXITEM_StyleName,
            TXITEM_TableSelect,
            TXITEM_TableMergeCells,
            TXITEM_TableDelete,
            TXITEM_TableInsert,
            TXITEM_TableSplitCells
        }

        /// <summary>
        /// Init looks up each member name as a control name and binds that control's IsEnabled to
        /// CanCharacterFormat. A name with no matching control is skipped.
        /// </summary>
        private enum CanCharacterFormatItems
        {
            TXITEM_FontFamily,
            TXITEM_FontSize,
            TXITEM_IncreaseFont,
            TXITEM_DecreaseFont,
            TXITEM_Bold,
            TXITEM_Italic,
            TXITEM_Underline,
            TXITEM_TextBackColor,
            TXITEM_TextColor
        }

        /// <summary>
        /// Init binds the controls with these names to CanParagraphFormat, so the list and
        /// alignment buttons turn on and off with the editor's paragraph formatting state.
        /// </summary>
        private enum CanParagraphFormatItems
        {
            TXITEM_BulletedList,
            TXITEM_NumberedList,
            TXITEM_StructuredList,
            TXITEM_LeftAligned, 
            TXITEM_Centered, 
            TXITEM_RightAligned,
            TXITEM_Justified
        }

        /// <summary>
        /// Init binds only the style gallery button to CanStyleFormat.
        /// </summary>
        private enum CanStyleFormatItems
        {
            TXITEM_StyleName
        }

        public enum RibbonItem
        {
            TXITEM_FontGroup,
            TXITEM_FontFamily,
            TXITEM_FontSize,
            TXITEM_IncreaseFont,
            TXITEM_DecreaseFont,
            TXITEM_BulletedList,
            TXITEM_NumberedList,
            TXITEM_StructuredList,
            TXITEM_Bold,
            TXITEM_Italic,
            TXITEM_Underline,
            TXITEM_TextBackColor,
            TXITEM_TextColor,
            TXITEM_LeftAligned,
            TXITEM_Centered,
            TXITEM_RightAligned,
            TXITEM_Justified,
            TXITEM_ClearFormatting,
            TXITEM_StylesGroup,
            TXITEM_StyleName,
            TXITEM_TableLayoutGroup,
            TXITEM_TableSelect,
            TXITEM_TableMergeCells,
            TXITEM_TableDelete,
            TXITEM_TableInsert,
            TXITEM_TableSplitCells
        }

        internal TextMiniToolbar(ObteZo obteZo, bool hasTableContext)            
        {
        }

        /// <summary>
        /// All building happens in Init, so a toolbar made this way is filled and bound as soon as
        /// the constructor returns.
        /// </summary>
        internal TextMiniToolbar(ObteZo obteZo)            
        {
            Init(obteZo);
        }

        /// <summary>
        /// Reloads every image at the new DPI. The button images come from the NoSmallImageItems
        /// names, large 32-pixel images go to the style and table buttons, and result images go to
        /// the list format galleries.
        /// </summary>
        internal override void OnDpiXChanged(double dpi)
        {
            ResourceProvider.SetButtonImages(m_grGrid.Children, Enum.GetValues(typeof(NoSmallImageItems)), dpi);

            // Each FindName here uses a name registered while the toolbar was built. The result is
            // used without a null check, so these controls have to exist.
            RibbonMenuButton rbnStyleName = m_grGrid.FindName("TXITEM_StyleName") as RibbonMenuButton;
            rbnStyleName.LargeImageSource = ResourceProvider.GetOrCreateCachedImage(rbnStyleName.Name, ImageProvider.ImageKind.X32, dpi);

            RibbonMenuButton rbnSelect = m_grGrid.FindName("TXITEM_TableSelect") as RibbonMenuButton;
            rbnSelect.LargeImageSource = ResourceProvider.GetOrCreateCachedImage(rbnSelect.Name, ImageProvider.ImageKind.X32, dpi);

            RibbonButton rbnMerge = m_grGrid.FindName("TXITEM_TableMergeCells") as RibbonButton;
            rbnMerge.LargeImageSource = ResourceProvider.GetOrCreateCachedImage(rbnMerge.Name, ImageProvider.ImageKind.X32, dpi);


            RibbonMenuButton rbnDelete = m_grGrid.FindName("TXITEM_TableDelete") as RibbonMenuButton;
            rbnDelete.LargeImageSource = ResourceProvider.GetOrCreateCachedImage(rbnDelete.Name, ImageProvider.ImageKind.X32, dpi);

            RibbonMenuButton rbnInsert = m_grGrid.FindName("TXITEM_TableInsert") as RibbonMenuButton;
            rbnInsert.LargeImageSource = ResourceProvider.GetOrCreateCachedImage(rbnInsert.Name, ImageProvider.ImageKind.X32, dpi);

            RibbonButton rbnSplit = m_grGrid.FindName("TXITEM_TableSplitCells") as RibbonButton;
            rbnSplit.LargeImageSource = ResourceProvider.GetOrCreateCachedImage(rbnSplit.Name, ImageProvider.ImageKind.X32, dpi);

            // Only the numbered and structured list categories are registered under a name, so
            // these are the two galleries whose format items get result images here. The bullet
            // items are covered by the SetButtonImages call above.
            foreach (ListGalleryItem item in (IEnumerable)(m_grGrid.FindName("TXITEM_NumberedList_Numbers") as RibbonGalleryCategory).Items)
            {
                // Only items created with isFormat true have an image in their ImageBorder to
                // replace.
                if (item.IsFormat)
                {
                    Image img = item.ImageBorder.Child as Image;
                    img.Source = ResourceProvider.GetOrCreateCachedImage(item.Name, ImageProvider.ImageKind.X_Results, dpi);
                }
            }

            foreach (ListGalleryItem item in (IEnumerable)(m_grGrid.FindName("TXITEM_StructuredList_Numbers") as RibbonGalleryCategory).Items)
            {
                if (item.IsFormat)
                {
                    Image img = item.ImageBorder.Child as Image;
                    img.Source = ResourceProvider.GetOrCreateCachedImage(item.Name, ImageProvider.ImageKind.X_Results, dpi);
                }
            }
        }

        /// <summary>
        /// The steps run in a fixed order. The editor is stored first so the new controls can bind
        /// to it, then the groups are built (which registers their names), and only then are the
        /// IsEnabled bindings and tooltips applied to the named controls.
        /// </summary>
        private void Init(ObteZo obteZo)
        {
            m_norvoZo = obteZo;

            // Three auto-sized columns hold the font commands, the separator and the styles group.
            // The table group asks for column 3; WPF places an element whose column index is past
            // the last definition in the last column, so it shares a cell with the styles group
            // and UpdateTableControls keeps only one of the two visible.
            m_grGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            m_grGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            m_grGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            m_grGrid.Children.Add(CreateFontCommandGroup());
            m_grGrid.Children.Add(CreateRibbonGroupSeperator(1));
            m_grGrid.Children.Add(CreateStylesCommandGroup());
            m_grGrid.Children.Add(CreateTableCommandGroup());

            Control ctlControl;

            // Every lookup reuses ctlControl, and only names that resolve to a Control receive a
            // binding.
            foreach (CanCharacterFormatItems item in Enum.GetValues(typeof(CanCharacterFormatItems)))
            {
                ctlControl = FindName(item.ToString()) as Control;

                if (ctlControl != null)
                {
                    ctlControl.SetBinding(IsEnabledProperty, new Binding("CanCharacterFormat") { Source = m_norvoZo });
                }
            }

            foreach (CanParagraphFormatItems item in Enum.GetValues(typeof(CanParagraphFormatItems)))
            {
                ctlControl = FindName(item.ToString()) as Control;

                if (ctlControl != null)
                {
                    ctlControl.SetBinding(IsEnabledProperty, new Binding("CanParagraphFormat") { Source = m_norvoZo });
                }
            }

            foreach (CanStyleFormatItems item in Enum.GetValues(typeof(CanStyleFormatItems)))
            {
                ctlControl = FindName(item.ToString()) as Control;

                if (ctlControl != null)
                {
                    ctlControl.SetBinding(IsEnabledProperty, new Binding("CanStyleFormat") { Source = m_norvoZo });
                }
            }

            // Runs after all controls are registered, so the helper can reach every control in the
            // grid.
            RibbonTabHelper.SetMiniToolbarToolTips(m_grGrid);
        }

        /// <summary>
        /// Switches the toolbar between table editing and style editing for a context-menu
        /// location.
        /// </summary>
        internal void UpdateTableControls(ContextMenuLocation location)
        {
            // A table is fetched only when the location has bit 0x200 set. Otherwise table stays
            // null and the else branch shows the styles group.
            Table table = ((int)location & 0x200) == 0x200 ? m_norvoZo.Tables.GetItem() : null;

            if (table != null)
            {
                (m_grGrid.FindName("TXITEM_TableLayoutGroup") as Grid).Visibility = Visibility.Visible;
                (m_grGrid.FindName("TXITEM_StylesGroup") as Grid).Visibility = Visibility.Collapsed;
         
                // Enables the select entries for the current cell, column and row only when the
                // table reports one. TXITEM_SelectTableAll matches no case, so its state is left
                // as it is.
                foreach (Control item in (m_grGrid.FindName("TXITEM_TableSelect") as RibbonMenuButton).Items)
                {
                    switch (item.Name)
                    {
                        case "TXITEM_SelectTableCell":
                            // The condition only tests table.Cells when m_norvoZo is not null;
                            // with a null editor every select entry is enabled.
                            item.IsEnabled = m_norvoZo == null || table.Cells.GetItem() != null;
                            break;
                        case "TXITEM_SelectTableCol":
                            item.IsEnabled = m_norvoZo == null || table.Columns.GetItem() != null;
                            break;
                        case "TXITEM_SelectTableRow":
                            item.IsEnabled = m_norvoZo == null || table.Rows.GetItem() != null;
                            break;
                    };
                }

                (m_grGrid.FindName("TXITEM_TableSelect") as RibbonMenuButton).Visibility = m_norvoZo != null && m_norvoZo.Selection.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
                (m_grGrid.FindName("TXITEM_TableMergeCells") as RibbonButton).Visibility = table != null && table.CanMergeCells ? Visibility.Visible : Visibility.Collapsed;
                (m_grGrid.FindName("TXITEM_TableInsert") as RibbonMenuButton).Visibility = table != null && (table.Rows.CanAdd || table.Columns.CanAdd) ? Visibility.Visible : Visibility.Collapsed;
                (m_grGrid.FindName("TXITEM_TableSplitCells") as RibbonButton).Visibility = table != null && table.CanSplitCells ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                (m_grGrid.FindName("TXITEM_TableLayoutGroup") as Grid).Visibility = Visibility.Collapsed;
                (m_grGrid.FindName("TXITEM_StylesGroup") as Grid).Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Set through ContextMode. When true, opening and closing the toolbar report the popup
        /// state to the editor's HostableHelper.
        /// </summary>
        bool m_bIsSetAsMenu = false;

        internal bool ContextMode
        {
            get { return m_bIsSetAsMenu; }
            set { m_bIsSetAsMenu = value; }
        }

        /// <summary>
        /// In context mode, tells the editor that the mini toolbar popup is open before the base
        /// class handles the event.
        /// </summary>
        protected override void OnOpened(EventArgs e)
        {
            if(m_bIsSetAsMenu && m_norvoZo != null)
                m_norvoZo.HostableHelper.SetMenuIsOpened(PopupState.MiniToolbar);
            base.OnOpened(e);
        }

        /// <summary>
        /// In context mode, resets the editor's popup state to DontCare when the toolbar closes.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // Unlike OnOpened, this does not test m_norvoZo for null.
            if(m_bIsSetAsMenu)
                m_norvoZo.HostableHelper.SetMenuIsOpened(PopupState.DontCare);
            base.OnClosed(e);
        }

        /// <summary>
        /// Stacks the font row (row 0) above the format row (row 1) in two auto-sized rows, in
        /// column 0 of the main grid.
        /// </summary>
        private Grid CreateFontCommandGroup()
        {
            Grid grpGroup = new Grid();            
            Grid.SetRow(grpGroup, 0);
            Grid.SetRowSpan(grpGroup, 3);
            Grid.SetColumn(grpGroup, 0);

            grpGroup.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grpGroup.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            grpGroup.Children.Add(CreateFontGroup());
            grpGroup.Children.Add(CreateFormatGroup());

            return grpGroup;
        }

        /// <summary>
        /// Lays out the top row: the font family and size boxes, the grow and shrink buttons, and
        /// the three list split buttons, each group with a 4-unit margin.
        /// </summary>
        private StackPanel CreateFontGroup()
        {
            StackPanel stkStackPanel = new StackPanel() { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetRow(stkStackPanel, 0);

            RibbonControlGroup ctlGroup;

            // Font
            stkStackPanel.Children.Add(CreateRibbonComboBox("TXITEM_FontFamily", 53));
            stkStackPanel.Children.Add(CreateRibbonComboBox("TXITEM_FontSize", 30));

            // Increase / Decrease Font
            ctlGroup = new RibbonControlGroup();
            ctlGroup.Margin = new Thickness(4);

            ctlGroup.Items.Add(CreateFontResizebutton("In"));
            ctlGroup.Items.Add(CreateFontResizebutton("De"));

            stkStackPanel.Children.Add(ctlGroup);

            // Bulleted / Numbered List
            ctlGroup = new RibbonControlGroup();
            ctlGroup.Margin = new Thickness(4);

            ctlGroup.Items.Add(BulletedListButton());
            ctlGroup.Items.Add(NumberedListButton());
            ctlGroup.Items.Add(StructuredListButton());

            stkStackPanel.Children.Add(ctlGroup);

            return stkStackPanel;
        }

        /// <summary>
        /// Builds an editable combo box whose text is bound two-way to the InputFormat property
        /// named after the last underscore. "TXITEM_FontFamily" binds InputFormat.FontFamily and
        /// "TXITEM_FontSize" binds InputFormat.FontSize.
        /// </summary>
        private RibbonComboBox CreateRibbonComboBox(string strName, int selectionBoxWidth)
        {
            RibbonComboBox ctlComboBox = new RibbonComboBox();
            ctlComboBox.Name = strName;
            // Registering the name lets cboRibbonComboBox_Load find the gallery and category by
            // adding "Gallery" and "Category" to the combo box's name.
            m_grGrid.RegisterName(strName, ctlComboBox);
            ctlComboBox.Margin = new Thickness(0, 4, 0, 4);
            ctlComboBox.IsReadOnly = false;
            ctlComboBox.IsEditable = true;
            ctlComboBox.SelectionBoxWidth = selectionBoxWidth;
            ctlComboBox.CanUserResizeVertically = true;

            // Because the binding uses an Explicit trigger, typed text reaches InputFormat only
            // when this handler calls UpdateSource as the box loses keyboard focus.
            ctlComboBox.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(LostKeyboardFocus);

            // For "TXITEM_FontSize", LastIndexOf finds the underscore at index 6, so the substring
            // from index 7 is "FontSize".
            string strFormatProperty = strName.Substring(strName.LastIndexOf("_") + 1);

            Binding binding = new Binding("InputFormat." + strFormatProperty) { Source = this.m_norvoZo, Mode = BindingMode.TwoWay };

            // default binding is on points
            if (strName == "TXITEM_FontSize")
            {
                // Font sizes go through MeasureConverter in points with one decimal.
                // cboRibbonComboBox_Load uses this same converter to pick the gallery's selected
                // item.
                binding.Converter = new MeasureConverter() { Unit = MeasuringUnit.Point, Decimals = 1, ShowAllDecimals = false };
            }

            // the binding gets the new value on LostFocus
            binding.UpdateSourceTrigger = UpdateSourceTrigger.Explicit;

            ctlComboBox.SetBinding(RibbonComboBox.TextProperty, binding);


            // The names follow the pattern "TXITEM_FontSize" → "TXITEM_FontSizeGallery" →
            // "TXITEM_FontSizeGalleryCategory", which cboRibbonComboBox_Load depends on.
            RibbonGallery rgaGallery = new RibbonGallery() { Name = strName + "Gallery", MaxColumnCount = 1 };
            m_grGrid.RegisterName(rgaGallery.Name, rgaGallery);
            RibbonGalleryCategory rgcCategory = new RibbonGalleryCategory() { Name = rgaGallery.Name + "Category" };
            m_grGrid.RegisterName(rgcCategory.Name, rgcCategory);

            rgaGallery.Items.Add(rgcCategory);
            ctlComboBox.Items.Add(rgaGallery);


            // Filled once now, so the box shows the current value before it is opened, and again
            // on every DropDownOpened so the list reflects the editor's current state.
            cboRibbonComboBox_Load(ctlComboBox, EventArgs.Empty);


            ctlComboBox.DropDownOpened += new EventHandler(cboRibbonComboBox_Load);

            return ctlComboBox;
        }

        /// <summary>
        /// Fills the gallery of a font combo box from the editor and selects the current value.
        /// When the current value cannot be shown, the typed text is cleared instead.
        /// </summary>
        private void cboRibbonComboBox_Load(object sender, EventArgs e)
        {
            if (m_norvoZo != null)
            {
                RibbonComboBox rcbRibbon = (RibbonComboBox)sender;
                RibbonGallery rgaGallery = (RibbonGallery)m_grGrid.FindName(rcbRibbon.Name + "Gallery");
                RibbonGalleryCategory rgcCategory = (RibbonGalleryCategory)m_grGrid.FindName(rgaGallery.Name + "Category");
                object objFontObject;

                switch (rcbRibbon.Name)
                {
                    case "TXITEM_FontSize":
                        rgcCategory.ItemsSource = m_norvoZo.InputFormat.GetFontSizes();

                        // Runs the current font size through the binding's own converter so the
                        // selected item matches the strings shown in the box. When the converter
                        // returns DependencyProperty.UnsetValue, the selection and the text are
                        // cleared.
                        objFontObject = BindingOperations.GetBinding(rcbRibbon, RibbonComboBox.TextProperty).Converter.Convert(
                            m_norvoZo.InputFormat.FontSize, typeof(string), null, null);

                        rgaGallery.SelectedItem = objFontObject == DependencyProperty.UnsetValue ? null as object : objFontObject;

                        if (objFontObject == DependencyProperty.UnsetValue)
                            rcbRibbon.Text = string.Empty;

                        break;
                    case "TXITEM_FontFamily":
                        rgcCategory.ItemsSource = m_norvoZo.InputFormat.GetFontFamilies();

                        string strFontName = m_norvoZo.InputFormat.FontFamily;

                        // A null font family selects nothing, and the text is then emptied so the
                        // box does not keep showing an older name.
                        rgaGallery.SelectedItem = strFontName;

                        if (strFontName == null)
                            rcbRibbon.Text = string.Empty;
                        break;
                }
            }
            // This runs even when m_norvoZo is null, so the open state is tracked whether or not
            // the gallery was filled.
            m_bComboBoxIsOpen = (sender as RibbonComboBox).IsDropDownOpen;
        }

        /// <summary>
        /// Pushes the typed combo box text to InputFormat, because the binding does not update on
        /// its own. A sender with no Text binding is ignored.
        /// </summary>
        private void LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            BindingExpression bindingExpression = (sender as RibbonComboBox).GetBindingExpression(RibbonComboBox.TextProperty);

            if (bindingExpression != null)
            {
                bindingExpression.UpdateSource();
            }
        }

        /// <summary>
        /// "In" yields "TXITEM_IncreaseFont" and "De" yields "TXITEM_DecreaseFont". These names
        /// match the cases in rmiMenuItem_Click and the CanCharacterFormatItems members.
        /// </summary>
        private RibbonButton CreateFontResizebutton(string strFontSizeDirection)
        {
            RibbonButton ctlButton = new RibbonButton();
            ctlButton.Name = "TXITEM_" + strFontSizeDirection + "creaseFont"; m_grGrid.RegisterName(ctlButton.Name, ctlButton);
            ctlButton.Click += new RoutedEventHandler(rmiMenuItem_Click);

            return ctlButton;
        }

        /// <summary>
        /// Lays out the second row: bold, italic and underline, the two colour buttons, the four
        /// alignment toggles and clear formatting.
        /// </summary>
        private StackPanel CreateFormatGroup()
        {
            StackPanel stkStackPanel = new StackPanel() { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetRow(stkStackPanel, 1);

            RibbonControlGroup ctlGroup;

            // Bold / Italic / Underline
            ctlGroup = new RibbonControlGroup();
            ctlGroup.Margin = new Thickness(4);

            ctlGroup.Items.Add(CreateFormatToggleButton("TXITEM_Bold"));
            ctlGroup.Items.Add(CreateFormatToggleButton("TXITEM_Italic"));
            ctlGroup.Items.Add(UnderlinedButton());

            stkStackPanel.Children.Add(ctlGroup);


            // TextBackColor / TextForeColor
            ctlGroup = new RibbonControlGroup();
            ctlGroup.Margin = new Thickness(4);

            // Colour buttons come from the base class. InputFormat_TextBackColorChanged and
            // InputFormat_TextColorChanged later find them by these names to redraw their images.
            ctlGroup.Items.Add(CreateColorMenuButton(
                "TXITEM_TextBackColor",
                "Transparent",
                false,
                null,
                this.m_norvoZo,
                rm,
                true));

            ctlGroup.Items.Add(CreateColorMenuButton(
                "TXITEM_TextColor",
                "Automatic",
                false,
                null,
                this.m_norvoZo,
                rm,
                false));

            stkStackPanel.Children.Add(ctlGroup);


            // Text Align
            ctlGroup = new RibbonControlGroup();
            ctlGroup.Margin = new Thickness(4);

            ctlGroup.Items.Add(CreateFormatToggleButton("TXITEM_LeftAligned"));
            ctlGroup.Items.Add(CreateFormatToggleButton("TXITEM_Centered"));
            ctlGroup.Items.Add(CreateFormatToggleButton("TXITEM_RightAligned"));
            ctlGroup.Items.Add(CreateFormatToggleButton("TXITEM_Justified"));

            stkStackPanel.Children.Add(ctlGroup);

            // Clear formatting
            ctlGroup = new RibbonControlGroup();
            ctlGroup.Margin = new Thickness(4);

            ctlGroup.Items.Add(ClearFormattingButton());

            stkStackPanel.Children.Add(ctlGroup);

            return stkStackPanel;
        }
        
        /// <summary>
        /// The split button's check state follows InputFormat.Underline, and its drop-down has one
        /// checkable item for each style in the editor's UnderlineStyles. The method reads
        /// m_norvoZo.InputFormat directly, so the editor must be set.
        /// </summary>
        private RibbonSplitButton UnderlinedButton()
        {
            RibbonSplitButton ctlMenuButton = new RibbonSplitButton();            
            ctlMenuButton.Name = "TXITEM_Underline"; 
            m_grGrid.RegisterName(ctlMenuButton.Name, ctlMenuButton);

            ctlMenuButton.IsCheckable = true;
            Binding bindingChecked = new Binding("InputFormat.Underline") { Source = m_norvoZo, Mode = BindingMode.TwoWay };
            bindingChecked.Converter = new BooleanConverter();

            ctlMenuButton.SetBinding(RibbonSplitButton.IsCheckedProperty, bindingChecked);

            FontUnderlineStyle[] fusUnderlineStyles = m_norvoZo.InputFormat.UnderlineStyles;
            UnderlineStyleConverter enmCon = new UnderlineStyleConverter();

            for (int i = 0; i < fusUnderlineStyles.Length; i++)
            {
                RibbonMenuItem rmiMenuItem = new RibbonMenuItem();
                
                rmiMenuItem.Header = enmCon.ConvertToString(fusUnderlineStyles[i]);
                rmiMenuItem.IsCheckable = true;

                // Each item gets its own binding to InputFormat.UnderlineStyle, with that style's
                // ToString() as the converter parameter, so each item's check state is converted
                // against its own style.
                bindingChecked = new Binding("InputFormat.UnderlineStyle") { Source = m_norvoZo, Mode = BindingMode.TwoWay };
                bindingChecked.Converter = new BooleanConverter();
                bindingChecked.ConverterParameter = fusUnderlineStyles[i].ToString();

                rmiMenuItem.SetBinding(MenuItem.IsCheckedProperty, bindingChecked);

                ctlMenuButton.Items.Add(rmiMenuItem);
            }

            return ctlMenuButton;
        }

        /// <summary>
        /// Redraws the background colour button's 16-pixel image with the new colour at the current
        /// horizontal DPI. It does nothing if the button is not registered.
        /// </summary>
        protected override void InputFormat_TextBackColorChanged(object sender, EventArgs e)
        {
            RibbonMenuButton rmbButton = m_grGrid.FindName("TXITEM_TextBackColor") as RibbonMenuButton;

            if (rmbButton != null)
            {
                ResourceProvider.UpdateColorMenuButtonImage(
                    rmbButton, ImageProvider.ImageKind.X16,
                    base.ScreenDpi.X,
                    m_norvoZo.InputFormat.TextBackColor);
            }
        }

        /// <summary>
        /// Redraws the text colour button's image in the same way, using InputFormat.TextColor.
        /// </summary>
        protected override void InputFormat_TextColorChanged(object sender, EventArgs e)
        {
            RibbonMenuButton rmbButton = m_grGrid.FindName("TXITEM_TextColor") as RibbonMenuButton;

            if (rmbButton != null)
            {
                ResourceProvider.UpdateColorMenuButtonImage(
                    rmbButton, ImageProvider.ImageKind.X16,
                    base.ScreenDpi.X,
                    m_norvoZo.InputFormat.TextColor);
            }
        }

        private RibbonButton ClearFormattingButton()
        {
            RibbonButton ctlButton = new RibbonButton();
            ctlButton.Name = "TXITEM_ClearFormatting"; m_grGrid.RegisterName(ctlButton.Name, ctlButton);
            ctlButton.Click += new RoutedEventHandler(ClearFormattingButton_Click);
            return ctlButton;
        }

        /// <summary>
        /// Removes formatting from the editor's current selection. Nothing happens when no editor
        /// is attached.
        /// </summary>
        private void ClearFormattingButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_norvoZo != null)
                m_norvoZo.Selection.RemoveFormatting();
        }   
        
        /// <summary>
        /// The split button's check state follows InputFormat.BulletedList. Its gallery holds five
        /// bullet-character items, each bound to InputFormat.BulletCharacter, followed by a menu
        /// item that opens the list format dialog.
        /// </summary>
        private RibbonSplitButton BulletedListButton()
        {
            RibbonSplitButton ctlMenuButton = CreateListButton("TXITEM_BulletedList");

            Binding bindingChecked = new Binding("InputFormat.BulletedList") { Source = m_norvoZo, Mode = BindingMode.TwoWay };
            bindingChecked.Converter = new BooleanConverter();
            ctlMenuButton.SetBinding(RibbonSplitButton.IsCheckedProperty, bindingChecked);

            RibbonGallery rgaGallery = new RibbonGallery();

            RibbonGalleryCategory rgcCategory = new RibbonGalleryCategory();
            rgcCategory.Header = rm.GetString("HEADER_BulletedList_Characters");
            // This category is given a name but is not registered in m_grGrid, unlike the numbered
            // and structured categories, so OnDpiXChanged does not look it up.
            rgcCategory.Name = "TXITEM_BulletedList_Characters";
            rgcCategory.MinWidth = 195;            

            rgcCategory.Items.Add(CreateListGalleryItem("TXITEM_BulletCharacter_00B7", false));
            rgcCategory.Items.Add(CreateListGalleryItem("TXITEM_BulletCharacter_002D", false));
            rgcCategory.Items.Add(CreateListGalleryItem("TXITEM_BulletCharacter_002A", false));
            rgcCategory.Items.Add(CreateListGalleryItem("TXITEM_BulletCharacter_00A8", false));
            rgcCategory.Items.Add(CreateListGalleryItem("TXITEM_BulletCharacter_00AE", false));

            rgaGallery.Items.Add(rgcCategory);
            ctlMenuButton.Items.Add(rgaGallery);
            ctlMenuButton.Items.Add(CreateFormatMenuItem("TXITEM_BulletedList_Format"));

            return ctlMenuButton;
        }

        /// <summary>
        /// Same layout as the bulleted list, but the gallery items use isFormat true and bind
        /// InputFormat.NumberedListFormat, with the numbering style name as the parameter.
        /// </summary>
        private RibbonSplitButton NumberedListButton()
        {
            RibbonSplitButton ctlMenuButton = CreateListButton("TXITEM_NumberedList");

            Binding bindingChecked = new Binding("InputFormat.NumberedList") { Source = m_norvoZo, Mode = BindingMode.TwoWay };
            bindingChecked.Converter = new BooleanConverter();
            ctlMenuButton.SetBinding(RibbonSplitButton.IsCheckedProperty, bindingChecked);

            RibbonGallery rgaGallery = new RibbonGallery();

            RibbonGalleryCategory rgcCategory = new RibbonGalleryCategory();
            rgcCategory.Header = rm.GetString("HEADER_NumberedList_Numbers");
            rgcCategory.Name = "TXITEM_NumberedList_Numbers";
            rgcCategory.MinWidth = 380;

            rgcCategory.Items.Add(CreateListGalleryItem("TXITEM_NumberedList_Gallery_ArabicNumbers", true));
            rgcCategory.Items.Add(CreateListGalleryItem("TXITEM_NumberedList_Gallery_CapitalLetters", true));
            rgcCategory.Items.Add(CreateListGalleryItem("TXITEM_NumberedList_Gallery_Letters", true));
            rgcCategory.Items.Add(CreateListGalleryItem("TXITEM_NumberedList_Gallery_RomanNumbers", true));
            rgcCategory.Items.Add(CreateListGalleryItem("TXITEM_NumberedList_Gallery_SmallRomanNumbers", true));
            // Registered so OnDpiXChanged can find this category and reload its item images.
            m_grGrid.RegisterName(rgcCategory.Name, rgcCategory);
            rgaGallery.Items.Add(rgcCategory);
            ctlMenuButton.Items.Add(rgaGallery);
            ctlMenuButton.Items.Add(CreateFormatMenuItem("TXITEM_NumberedList_Format"));

            return ctlMenuButton;
        }

        /// <summary>
        /// Mirrors NumberedListButton for InputFormat.StructuredList and
        /// InputFormat.StructuredListFormat.
        /// </summary>
        private RibbonSplitButton StructuredListButton()
        {
            RibbonSplitButton ctlMenuButton = CreateListButton("TXITEM_StructuredList");

            Binding bindingChecked = new Binding("InputFormat.StructuredList") { Source = m_norvoZo, Mode = BindingMode.TwoWay };
            bindingChecked.Converter = new BooleanConverter();
            ctlMenuButton.SetBinding(RibbonSplitButton.IsCheckedProperty, bindingChecked);

            RibbonGallery rgaGallery = new RibbonGallery();

            RibbonGalleryCategory rgcCategory = new RibbonGalleryCategory();
            rgcCategory.Header = rm.GetString("HEADER_StructuredList_Numbers");
            rgcCategory.Name = "TXITEM_StructuredList_Numbers";
            rgcCategory.MinWidth = 380;

            rgcCategory.Items.Add(CreateListGalleryItem("TXITEM_StructuredList_Gallery_ArabicNumbers", true));
            rgcCategory.Items.Add(CreateListGalleryItem("TXITEM_StructuredList_Gallery_CapitalLetters", true));
            rgcCategory.Items.Add(CreateListGalleryItem("TXITEM_StructuredList_Gallery_Letters", true));
            rgcCategory.Items.Add(CreateListGalleryItem("TXITEM_StructuredList_Gallery_RomanNumbers", true));
            rgcCategory.Items.Add(CreateListGalleryItem("TXITEM_StructuredList_Gallery_SmallRomanNumbers", true));
            m_grGrid.RegisterName(rgcCategory.Name, rgcCategory);
            rgaGallery.Items.Add(rgcCategory);
            ctlMenuButton.Items.Add(rgaGallery);
            ctlMenuButton.Items.Add(CreateFormatMenuItem("TXITEM_StructuredList_Format"));

            return ctlMenuButton;
        }

        /// <summary>
        /// Shared base for the three list buttons: a named, registered, checkable split button
        /// whose drop-down cannot be resized.
        /// </summary>
        private RibbonSplitButton CreateListButton(string strName)
        {
            RibbonSplitButton ctlMenuButton = new RibbonSplitButton();
            ctlMenuButton.Name = strName; m_grGrid.RegisterName(ctlMenuButton.Name, ctlMenuButton);
            ctlMenuButton.IsCheckable = true;
            ctlMenuButton.CanUserResizeHorizontally = false;
            ctlMenuButton.CanUserResizeVertically = false;

            return ctlMenuButton;
        }

        /// <summary>
        /// Creates a gallery item, registers it by name and binds IsSelected two-way to an
        /// InputFormat property through BooleanConverter. Both the property and the converter
        /// parameter are taken from parts of the name.
        /// </summary>
        private ListGalleryItem CreateListGalleryItem(string strName, bool isFormat)
        {
            ListGalleryItem lgiItem = new ListGalleryItem(strName, isFormat);
            m_grGrid.RegisterName(lgiItem.Name, lgiItem);

            // "TXITEM_StructuredList_Gallery_Letters" splits into "TXITEM", "StructuredList",
            // "Gallery" and "Letters". Index 1 picks the property and the last part is the
            // parameter.
            string[] strNames = strName.Split('_');

            // The second underscore-separated part names the InputFormat property, so
            // "TXITEM_NumberedList_Gallery_RomanNumbers" binds NumberedListFormat and
            // "TXITEM_BulletCharacter_00B7" binds BulletCharacter.
            Binding bindingSelected = new Binding("InputFormat." + strNames[1] + (isFormat ? "Format" : "")) { Source = m_norvoZo, Mode = BindingMode.TwoWay };
            bindingSelected.Converter = new BooleanConverter();
            // The last part is the converter parameter. A suffix starting with '0' is read as a
            // hexadecimal code point and turned into a one-character string, so
            // "TXITEM_BulletCharacter_002D" binds BulletCharacter with parameter "-"; a list
            // style name, such as "ArabicNumbers", is passed unchanged. A name with fewer than
            // three underscore-separated parts throws here.
            bindingSelected.ConverterParameter = strNames[2][0] == '0' ? new String(Convert.ToChar(Convert.ToInt32(strNames[2], 16)), 1) : strNames[strNames.Length - 1];
            lgiItem.SetBinding(RibbonGalleryItem.IsSelectedProperty, bindingSelected);
            return lgiItem;
        }

        /// <summary>
        /// Builds a list "Format" menu item. Its header key replaces TXITEM with HEADER, and its
        /// click goes to rmiMenuItem_Click, which opens the list format dialog.
        /// </summary>
        private RibbonMenuItem CreateFormatMenuItem(string strName)
        {
            RibbonMenuItem rmiMenuItem = new RibbonMenuItem();
            rmiMenuItem.Name = strName;
            rmiMenuItem.Header = rm.GetString(strName.Replace("TXITEM", "HEADER"));
            m_grGrid.RegisterName(strName, rmiMenuItem);
            rmiMenuItem.Click += new RoutedEventHandler(rmiMenuItem_Click);

            return rmiMenuItem;
        }

        /// <summary>
        /// Binds a toggle button's IsChecked two-way to the InputFormat property named after the
        /// last underscore, for example "TXITEM_Justified" binds InputFormat.Justified.
        /// </summary>
        private RibbonToggleButton CreateFormatToggleButton(string strName)
        {
            RibbonToggleButton ctlToggleButton = new RibbonToggleButton();
            ctlToggleButton.Name = strName; m_grGrid.RegisterName(ctlToggleButton.Name, ctlToggleButton);

            string strFormatProperty = strName.Substring(strName.LastIndexOf("_") + 1);

            Binding bindingChecked = new Binding("InputFormat." + strFormatProperty) { Source = m_norvoZo, Mode = BindingMode.TwoWay };
            bindingChecked.Converter = new BooleanConverter();            

            ctlToggleButton.SetBinding(RibbonToggleButton.IsCheckedProperty, bindingChecked);

            return ctlToggleButton;
        }

        /// <summary>
        /// Handles the font grow and shrink buttons and the three list Format items by name. Any
        /// other name does nothing, as does a missing editor.
        /// </summary>
        private void rmiMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (m_norvoZo != null)
            {
                switch ((sender as Control).Name)
                {
                    case "TXITEM_IncreaseFont":
                        m_norvoZo.Selection.GrowFont();
                        break;
                    case "TXITEM_DecreaseFont":
                        m_norvoZo.Selection.ShrinkFont();
                        break;
                    case "TXITEM_BulletedList_Format":
                    case "TXITEM_NumberedList_Format":
                    case "TXITEM_StructuredList_Format":
                        m_norvoZo.ListFormatDialog();
                        break;
                }
            }
        }

        /// <summary>
        /// Opens the matching colour dialog for names ending in "_MoreColors". The handler acts
        /// only when the event's original source is a RibbonMenuItem, so events coming from other
        /// elements are ignored.
        /// </summary>
        protected override void MoreColors_Click(object sender, RoutedEventArgs e)
        {
            if (m_norvoZo != null && e.OriginalSource is RibbonMenuItem)
            {
                switch ((sender as RibbonMenuItem).Name)
                {
                    case "TXITEM_TextBackColor_MoreColors":
                        m_norvoZo.TextBackColorDialog();
                        break;
                    case "TXITEM_TextColor_MoreColors":
                        m_norvoZo.ForeColorDialog();
                        break;
                }
            }
        }

        /// <summary>
        /// The style gallery's SelectedItem is bound two-way to InputFormat.StyleName and its
        /// category lists InputFormat.StyleNames. UpdateTableControls collapses this group while a
        /// table is active.
        /// </summary>
        private Grid CreateStylesCommandGroup()
        {
            Grid grpGroup = new Grid();
            grpGroup.Name = "TXITEM_StylesGroup"; m_grGrid.RegisterName(grpGroup.Name, grpGroup);
            Grid.SetRow(grpGroup, 0);
            Grid.SetRowSpan(grpGroup, 3);
            Grid.SetColumn(grpGroup, 2);

            RibbonMenuButton rmbButton = new RibbonMenuButton();
            rmbButton.Name = "TXITEM_StyleName"; m_grGrid.RegisterName(rmbButton.Name, rmbButton);
            rmbButton.Label = rm.GetString("LABEL_StyleName");           

            RibbonGallery rgaGallery = new RibbonGallery() { Name = "TXITEM_StyleNameGallery", MaxColumnCount = 1 };
            m_grGrid.RegisterName(rgaGallery.Name, rgaGallery);
            Binding styleNamesGalleryItemSource = new Binding("InputFormat.StyleName") { Source = m_norvoZo, Mode = BindingMode.TwoWay };
            rgaGallery.SetBinding(RibbonGallery.SelectedItemProperty, styleNamesGalleryItemSource);
            RibbonGalleryCategory rgcCategory = new RibbonGalleryCategory() { Name = "TXITEM_StyleNamesGalleryCategory" };
            m_grGrid.RegisterName(rgcCategory.Name, rgcCategory);
            
            styleNamesGalleryItemSource = new Binding("InputFormat.StyleNames") { Source = m_norvoZo };
            rgcCategory.SetBinding(ItemsControl.ItemsSourceProperty, styleNamesGalleryItemSource);
            rgaGallery.Items.Add(rgcCategory);
            rmbButton.Items.Add(rgaGallery);

            // Created with CreateTableMenuItem, so its click goes to rbnButton_Click, which opens
            // the formatting styles dialog for this name before any table is looked up.
            rmbButton.Items.Add(CreateTableMenuItem("TXITEM_StyleNames_Format"));

            grpGroup.Children.Add(rmbButton);

            return grpGroup;
        }

        /// <summary>
        /// Five auto-sized columns, one for each table button: select, merge, delete, insert and
        /// split. UpdateTableControls sets their visibility.
        /// </summary>
        private Grid CreateTableCommandGroup()
        {
            Grid grpGroup = new Grid();
            grpGroup.Name = "TXITEM_TableLayoutGroup"; m_grGrid.RegisterName(grpGroup.Name, grpGroup);
            Grid.SetRow(grpGroup, 0);
            Grid.SetRowSpan(grpGroup, 3);
            Grid.SetColumn(grpGroup, 3);

            grpGroup.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grpGroup.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grpGroup.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grpGroup.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grpGroup.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });


            grpGroup.Children.Add(CreateTableSelect(0));
            grpGroup.Children.Add(CreateTableMergeCells(1));
            grpGroup.Children.Add(CreateDeleteRow(2));
            grpGroup.Children.Add(CreateInsertRow(3));
            grpGroup.Children.Add(CreateTableSplitCells(4));

            return grpGroup;
        }

        /// <summary>
        /// A drop-down with four select entries. UpdateTableControls enables the cell, column and
        /// row entries only when the table reports a current one.
        /// </summary>
        private RibbonMenuButton CreateTableSelect(int column)
        {
            RibbonMenuButton rmbButton = new RibbonMenuButton();
            rmbButton.Name = "TXITEM_TableSelect"; m_grGrid.RegisterName(rmbButton.Name, rmbButton);
            rmbButton.Label = rm.GetString("LABEL_TableSelect");

            rmbButton.Items.Add(CreateTableMenuItem("TXITEM_SelectTableCell"));
            rmbButton.Items.Add(CreateTableMenuItem("TXITEM_SelectTableCol"));
            rmbButton.Items.Add(CreateTableMenuItem("TXITEM_SelectTableRow"));
            rmbButton.Items.Add(CreateTableMenuItem("TXITEM_SelectTableAll"));

            Grid.SetColumn(rmbButton, column);

            return rmbButton;
        }

        /// <summary>
        /// Merges cells through rbnButton_Click. UpdateTableControls shows it only when the table's
        /// CanMergeCells is true.
        /// </summary>
        private RibbonButton CreateTableMergeCells(int column)
        {
            RibbonButton rbnButton = new RibbonButton();
            rbnButton.Name = "TXITEM_TableMergeCells"; m_grGrid.RegisterName(rbnButton.Name, rbnButton);
            rbnButton.Label = rm.GetString("LABEL_TableMergeCells");
            rbnButton.Click += new RoutedEventHandler(rbnButton_Click);

            Grid.SetColumn(rbnButton, column);

            return rbnButton;
        }

        /// <summary>
        /// A drop-down with four delete entries. rbnButton_Click removes a cell, column or row only
        /// when the matching CanRemove is true, and deletes the whole table for
        /// TXITEM_DeleteTableAll.
        /// </summary>
        private RibbonMenuButton CreateDeleteRow(int column)
        {
            RibbonMenuButton rmbButton = new RibbonMenuButton();
            rmbButton.Name = "TXITEM_TableDelete"; m_grGrid.RegisterName(rmbButton.Name, rmbButton);
            rmbButton.Label = rm.GetString("LABEL_TableDelete");

            rmbButton.Items.Add(CreateTableMenuItem("TXITEM_DeleteTableCell"));
            rmbButton.Items.Add(CreateTableMenuItem("TXITEM_DeleteTableCol"));
            rmbButton.Items.Add(CreateTableMenuItem("TXITEM_DeleteTableRow"));
            rmbButton.Items.Add(CreateTableMenuItem("TXITEM_DeleteTableAll"));

            Grid.SetColumn(rmbButton, column);

            return rmbButton;
        }

        /// <summary>
        /// A drop-down for inserting a row above or below, or a column to the left or right.
        /// UpdateTableControls shows it only when rows or columns can be added.
        /// </summary>
        private RibbonMenuButton CreateInsertRow(int column)
        {
            RibbonMenuButton rmbButton = new RibbonMenuButton();
            rmbButton.Name = "TXITEM_TableInsert"; m_grGrid.RegisterName(rmbButton.Name, rmbButton);
            rmbButton.Label = rm.GetString("LABEL_TableInsert");

            rmbButton.Items.Add(CreateTableMenuItem("TXITEM_InsertTableRowAbove"));
            rmbButton.Items.Add(CreateTableMenuItem("TXITEM_InsertTableRowBelow"));
            rmbButton.Items.Add(CreateTableMenuItem("TXITEM_InsertTableColLeft"));
            rmbButton.Items.Add(CreateTableMenuItem("TXITEM_InsertTableColRight"));

            Grid.SetColumn(rmbButton, column);

            return rmbButton;
        }

        /// <summary>
        /// Splits cells through rbnButton_Click. UpdateTableControls shows it only when the table's
        /// CanSplitCells is true.
        /// </summary>
        private RibbonButton CreateTableSplitCells(int column)
        {
            RibbonButton ctlRibbonItem = new RibbonButton();
            ctlRibbonItem.Name = "TXITEM_TableSplitCells"; m_grGrid.RegisterName(ctlRibbonItem.Name, ctlRibbonItem);
            ctlRibbonItem.Label = rm.GetString("LABEL_TableSplitCells");
            ctlRibbonItem.Click += new RoutedEventHandler(rbnButton_Click);

            Grid.SetColumn(ctlRibbonItem, column);

            return ctlRibbonItem;
        }

        /// <summary>
        /// Shared handler for the table buttons, the table menu items and the styles format item.
        /// It dispatches on the sender's name.
        /// </summary>
        private void rbnButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_norvoZo != null)
            {
                Control rmiMenuItem = sender as Control;

                if (rmiMenuItem.Name == "TXITEM_StyleNames_Format")
                {
                    m_norvoZo.FormattingStylesDialog();
                    return;
                }
                
                if (rmiMenuItem != null)
                {
                    // The table at the current position is looked up again on each click, so
                    // commands act on the editor's current state rather than the state the toolbar
                    // had when it opened. If there is no table, the click does nothing.
                    Table table = m_norvoZo.Tables.GetItem();

                    if (table != null)
                    {
                        switch (rmiMenuItem.Name)
                        {
                            case "TXITEM_SelectTableCell":
                                TableCell tableCell = table.Cells.GetItem();
                                if (tableCell != null)
                                    tableCell.Select();
                                break;
                            case "TXITEM_SelectTableCol":
                                TableColumn tableColumn = table.Columns.GetItem();
                                if (tableColumn != null)
                                    tableColumn.Select();
                                break;
                            case "TXITEM_SelectTableRow":
                                TableRow tableRow = table.Rows.GetItem();
                                if (tableRow != null)
                                    tableRow.Select();
                                break;
                            case "TXITEM_SelectTableAll":
                                table.Select();
                                break;

                            case "TXITEM_TableMergeCells":
                                table.MergeCells();
                                break;

                            case "TXITEM_DeleteTableCell":
                                if (table.Cells.CanRemove)
                                    table.Cells.Remove();
                                break;
                            case "TXITEM_DeleteTableCol":
                                if (table.Columns.CanRemove)
                                    table.Columns.Remove();
                                break;
                            case "TXITEM_DeleteTableRow":
                                if (table.Rows.CanRemove)
                                    table.Rows.Remove();
                                break;
                            case "TXITEM_DeleteTableAll":
                                table.Delete();
                                break;
                            case "TXITEM_TableSplitCells":
                                table.SplitCells();
                                break;
                            case "TXITEM_InsertTableRowAbove":
                                // Inserts exactly one row, before or after the current one.
                                // Columns are added with the position only.
                                table.Rows.Add(TableAddPosition.Before, 1);
                                break;
                            case "TXITEM_InsertTableRowBelow":
                                table.Rows.Add(TableAddPosition.After, 1);
                                break;
                            case "TXITEM_InsertTableColLeft":
                                table.Columns.Add(TableAddPosition.Before);
                                break;
                            case "TXITEM_InsertTableColRight":
                                table.Columns.Add(TableAddPosition.After);
                                break;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Builds a menu item whose header key replaces TXITEM with HEADER, for example
        /// "TXITEM_InsertTableColLeft" becomes "HEADER_InsertTableColLeft". Every item made here
        /// routes its click to rbnButton_Click.
        /// </summary>
        private RibbonMenuItem CreateTableMenuItem(string strName)
        {
            RibbonMenuItem ctlRibbonItem = new RibbonMenuItem();
            ctlRibbonItem.Name = strName; m_grGrid.RegisterName(ctlRibbonItem.Name, ctlRibbonItem);
            ctlRibbonItem.Header = rm.GetString(strName.Replace("TXITEM", "HEADER"));
            ctlRibbonItem.Click += new RoutedEventHandler(rbnButton_Click);

            return ctlRibbonItem;
        }
    }
}
