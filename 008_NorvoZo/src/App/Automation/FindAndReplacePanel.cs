/*
 * Builds a find or find-and-replace panel and turns its button clicks into ObteZo.Find and
 * ObteZo.ReplaceSelection calls. The controls can be laid out three ways: one horizontal strip, a
 * vertical sidebar stack, or a dialog form. InitializeItems creates every control once and sets
 * isReplaceMode, and the constructor body then fills in the localized captions.
 * SetHorizontalAlignment, SetVerticalAlignment and SetDialogAlignment each rebuild the grid from
 * those same controls, swapping the search-up and find-next controls between arrow image buttons
 * and text controls when needed. Each layout ends in UpdateDialogMargins, which applies spacing
 * and calls UpdateFindNext so button enablement follows the search text and the four scope check
 * boxes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.ComponentModel;
using NorvoZo;
using NorvoZo.WPF;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Image = System.Windows.Controls.Image;

namespace App.Automation
{
    /// <summary>
    /// Every replace-only field stays null unless isReplaceMode is true, so each access to those
    /// fields sits behind that flag. Keep that guard when adding code that touches the replace
    /// label, text box or buttons.
    /// </summary>
    internal class FindAndReplacePanel : ContentPanel
    {
        /// <summary>
        /// Window that OnCancel closes. It stays null unless something outside this class sets it,
        /// and then the Cancel click does nothing.
        /// </summary>
        internal Window HostWindow
        {
            get { return hostWindow; }
            set { hostWindow = value; }
        }

        /// <summary>
        /// The body reads isReplaceMode and the control fields, so InitializeItems must already
        /// have run when it executes; otherwise these assignments would hit null fields. Captions
        /// come from GetAcceleratorResourceString, keyed by mode. The Find Options heading uses its
        /// own key when the alignment passed in is Horizontal.
        /// </summary>
        internal FindAndReplacePanel(ContentPanel.ContentPanelAlignment alignment, NorvoZo.WPF.ObteZo obteZo, Sidebar.SidebarContentLayout contentLayout, Sidebar sidebar) : base(alignment, obteZo, contentLayout, sidebar)
        {

            // Replace mode also captions the replace label and the Replace, Replace All and Cancel
            // buttons. Find mode leaves the replace fields alone, because InitializeItems never
            // created them.
            if (isReplaceMode)
            {
                findWhatLabel.Content = GetAcceleratorResourceString("ID_REPLACE_FIND_WHAT");
                replaceWithLabel.Content = GetAcceleratorResourceString("ID_REPLACE_REPLACE_WITH");
                findOptionsLabel.Content = (alignment == ContentPanel.ContentPanelAlignment.Horizontal ? GetAcceleratorResourceString("ID_REPLACE_FIND_OPTIONS_HORIZONTAL") : GetAcceleratorResourceString("ID_REPLACE_FIND_OPTIONS"));
                matchCaseCheckBox.Content = GetAcceleratorResourceString("ID_REPLACE_MATCH_CASE");
                matchWholeWordCheckBox.Content = GetAcceleratorResourceString("ID_REPLACE_MATCH_WHOLE_WORD");
                searchInMainTextCheckBox.Content = GetAcceleratorResourceString("ID_REPLACE_SEARCH_IN_MAIN_TEXT");
                searchInFootnotesCheckBox.Content = GetAcceleratorResourceString("ID_FIND_SEARCH_IN_FOOTNOTES");
                searchInTextFramesCheckBox.Content = GetAcceleratorResourceString("ID_REPLACE_SEARCH_IN_TEXT_FRAMES");
                searchInHeaderFootersCheckBox.Content = GetAcceleratorResourceString("ID_REPLACE_SEARCH_IN_HEADER_FOOTERS");
                replaceButton.Content = GetAcceleratorResourceString("ID_REPLACE_REPLACE");
                replaceAllButton.Content = GetAcceleratorResourceString("ID_REPLACE_REPLACE_ALL");
                cancelButton.Content = GetAcceleratorResourceString("ID_REPLACE_CANCEL");
            }
            else
            {
                findWhatLabel.Content = GetAcceleratorResourceString("ID_FIND_FIND_WHAT");
                findOptionsLabel.Content = (alignment == ContentPanel.ContentPanelAlignment.Horizontal ? GetAcceleratorResourceString("ID_FIND_FIND_OPTIONS_HORIZONTAL") : GetAcceleratorResourceString("ID_FIND_FIND_OPTIONS"));
                matchCaseCheckBox.Content = GetAcceleratorResourceString("ID_FIND_MATCH_CASE");
                matchWholeWordCheckBox.Content = GetAcceleratorResourceString("ID_FIND_MATCH_WHOLE_WORD");
                searchInMainTextCheckBox.Content = GetAcceleratorResourceString("ID_FIND_SEARCH_IN_MAIN_TEXT");
                searchInFootnotesCheckBox.Content = GetAcceleratorResourceString("ID_FIND_SEARCH_IN_FOOTNOTES");
                searchInTextFramesCheckBox.Content = GetAcceleratorResourceString("ID_FIND_SEARCH_IN_TEXT_FRAMES");
                searchInHeaderFootersCheckBox.Content = GetAcceleratorResourceString("ID_FIND_SEARCH_IN_HEADER_FOOTERS");
                cancelButton.Content = GetAcceleratorResourceString("ID_FIND_CANCEL");
            }

            // Find Next and Search Up get their captions through these helpers rather than above,
            // because the layout methods may replace those two controls with new objects. The
            // helpers also attach the click handlers, and they run again whenever a new control is
            // swapped in.
            UpdateFindNextButton();
            UpdateSearchUpButton();

            this.Loaded += new RoutedEventHandler(this.OnLoaded);
        }

        /// <summary>
        /// Sets the starting image of the options toggle from its checked state: zoom-out when
        /// checked, zoom-in when unchecked, the same pair FindOptionsToggleClick uses. It relies on
        /// the toggle's Content still being the Image made in InitializeItems; otherwise the cast
        /// yields null. Unlike the click handler, it changes the Source of the existing Image
        /// instead of creating a new one.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (findOptionsToggle.Content as Image).Source = (findOptionsToggle.IsChecked.Value ? 
                ResourceProvider.m_bmpZoomOut : ResourceProvider.m_bmpZoomIn);
        }

        /// <summary>
        /// Passes every control a layout may show to RegisterName on the given element. This list
        /// must stay in step with UnregisterNames. The four replace controls are passed only in
        /// replace mode, because in find mode those fields are null.
        /// </summary>
        internal override void RegisterNames(FrameworkElement registerDestination)
        {
            RegisterName(registerDestination, findWhatLabel);
            RegisterName(registerDestination, findWhatTextBox);
            RegisterName(registerDestination, findOptionsToggle);
            RegisterName(registerDestination, findOptionsLabel);
            RegisterName(registerDestination, findOptionsSeparator);
            RegisterName(registerDestination, matchCaseCheckBox);
            RegisterName(registerDestination, matchWholeWordCheckBox);
            RegisterName(registerDestination, searchUpCheckBox);
            RegisterName(registerDestination, searchInMainTextCheckBox);
            RegisterName(registerDestination, searchInFootnotesCheckBox);
            RegisterName(registerDestination, searchInTextFramesCheckBox);
            RegisterName(registerDestination, searchInHeaderFootersCheckBox);
            RegisterName(registerDestination, findNextButton);
            RegisterName(registerDestination, cancelButton);
            if (isReplaceMode)
            {
                RegisterName(registerDestination, replaceWithLabel);
                RegisterName(registerDestination, replaceWithTextBox);
                RegisterName(registerDestination, replaceButton);
                RegisterName(registerDestination, replaceAllButton);
            }
        }

        /// <summary>
        /// Mirror of RegisterNames: the same controls, in the same order and under the same
        /// replace-mode guard, go to UnregisterName. searchUpCheckBox and findNextButton may have
        /// been replaced during layout, so the objects passed are whichever ones the fields hold
        /// when this runs.
        /// </summary>
        internal override void UnregisterNames(FrameworkElement unregisterDestination)
        {
            UnregisterName(unregisterDestination, findWhatLabel);
            UnregisterName(unregisterDestination, findWhatTextBox);
            UnregisterName(unregisterDestination, findOptionsToggle);
            UnregisterName(unregisterDestination, findOptionsLabel);
            UnregisterName(unregisterDestination, findOptionsSeparator);
            UnregisterName(unregisterDestination, matchCaseCheckBox);
            UnregisterName(unregisterDestination, matchWholeWordCheckBox);
            UnregisterName(unregisterDestination, searchUpCheckBox);
            UnregisterName(unregisterDestination, searchInMainTextCheckBox);
            UnregisterName(unregisterDestination, searchInFootnotesCheckBox);
            UnregisterName(unregisterDestination, searchInTextFramesCheckBox);
            UnregisterName(unregisterDestination, searchInHeaderFootersCheckBox);
            UnregisterName(unregisterDestination, findNextButton);
            UnregisterName(unregisterDestination, cancelButton);
            if (isReplaceMode)
            {
                UnregisterName(unregisterDestination, replaceWithLabel);
                UnregisterName(unregisterDestination, replaceWithTextBox);
                UnregisterName(unregisterDestination, replaceButton);
                UnregisterName(unregisterDestination, replaceAllButton);
            }
        }

        /// <summary>
        /// Set in InitializeItems; true only for the Replace sidebar content layout. It decides
        /// which controls exist, which resource keys are used, how many grid rows and columns each
        /// layout creates, and how the button grid is arranged.
        /// </summary>
        bool isReplaceMode;
        Label findWhatLabel;
        TextBox findWhatTextBox;
        /// <summary>
        /// The layout methods rotate this separator: 90 degrees in the horizontal strip so it
        /// stands as a vertical divider, 0 in the vertical stack, 180 in the dialog.
        /// </summary>
        Separator findOptionsSeparator;
        /// <summary>
        /// Sub-grid for the options heading. In the horizontal strip it also holds the separator,
        /// the toggle and the bordered option row; in the dialog it holds the heading, the
        /// separator and the option check boxes below them.
        /// </summary>
        Grid findOptionsGrid;
        ToggleButton findOptionsToggle;
        Label findOptionsLabel;

        /// <summary>
        /// Frame around optionsGrid. Only the horizontal layout puts it on screen, and there its
        /// visibility follows findOptionsToggle.
        /// </summary>
        internal Border findOptionsBorder;
        /// <summary>
        /// Grid of option check boxes. The horizontal layout uses it as one row of six, the dialog
        /// as two columns. The vertical layout leaves it unused and places the check boxes directly
        /// in the panel.
        /// </summary>
        internal Grid optionsGrid;
        internal CheckBox matchCaseCheckBox;
        internal CheckBox matchWholeWordCheckBox;
        /// <summary>
        /// Typed as ButtonBase because it holds a ResourceImageButton showing an up arrow in the
        /// horizontal layout and a CheckBox in the other layouts; the layout methods replace the
        /// object when switching. As a check box, its checked state becomes the Reverse flag. As an
        /// image button, its click runs OnFindPrevious.
        /// </summary>
        internal ButtonBase searchUpCheckBox;
        /// <summary>
        /// Each of the four search-in check boxes maps to one TextFinder.FindFilters bit. When all
        /// four are cleared, UpdateFindNext disables searching.
        /// </summary>
        internal CheckBox searchInMainTextCheckBox;
        internal CheckBox searchInFootnotesCheckBox;
        internal CheckBox searchInTextFramesCheckBox;
        internal CheckBox searchInHeaderFootersCheckBox;

        /// <summary>
        /// Holds the action buttons in the vertical and dialog layouts. The horizontal layout puts
        /// its buttons straight into the panel's own columns.
        /// </summary>
        Grid buttonGrid;
        /// <summary>
        /// Either a ResourceImageButton showing a forward arrow (horizontal) or a plain Button with
        /// a caption. Each swap creates a new object, so the name, caption and click handler are
        /// applied again through UpdateFindNextButton.
        /// </summary>
        internal ButtonBase findNextButton;
        /// <summary>
        /// Starts collapsed. The vertical and dialog replace layouts check its Visibility: visible
        /// gives a two-row button block that includes Cancel, collapsed gives a single row without
        /// it.
        /// </summary>
        internal Button cancelButton;
        Label replaceWithLabel;
        TextBox replaceWithTextBox;
        internal Button replaceButton;
        internal Button replaceAllButton;
        Window hostWindow;
        
        /// <summary>
        /// Creates every control once and applies the properties shared by all layouts. After this,
        /// the Set*Alignment methods only rearrange these objects, apart from swapping the
        /// search-up and find-next controls. isReplaceMode must be set first because it gates
        /// creation of the replace controls, which stay null in find mode.
        /// </summary>
        internal override void InitializeItems()
        {
            Name = "TXITEM_MainPanel";

            isReplaceMode = (m_sclContentLayout == Sidebar.SidebarContentLayout.Replace);

            // initialize panel items for all alignments
            findWhatLabel = new Label();
            findWhatTextBox = new TextBox();
            findOptionsSeparator = new Separator();
            findOptionsGrid = new Grid();
            findOptionsToggle = new ToggleButton();
            findOptionsLabel = new Label();
            findOptionsBorder = new Border();
            optionsGrid = new Grid();
            matchCaseCheckBox = new CheckBox();
            matchWholeWordCheckBox = new CheckBox();
            // The starting control type follows the alignment at creation time: an up-arrow image
            // button for Horizontal, a CheckBox otherwise. The layout methods convert it later if
            // the alignment changes.
            searchUpCheckBox = (m_cpaPanelAlignment == ContentPanelAlignment.Horizontal ? 
                new ResourceImageButton(true) as ButtonBase : new CheckBox() as ButtonBase);
            // IsChecked is set in the initializer, before the handlers below are attached, so
            // OnToggle does not fire during construction. If it did, UpdateFindNext would touch
            // findWhatTextBox and findNextButton before they exist. Main text is the only scope
            // checked at start, so a search becomes possible as soon as text is typed.
            searchInMainTextCheckBox = new CheckBox() { IsChecked = true };
            // Both Checked and Unchecked go to OnToggle, so every change of scope re-evaluates
            // whether Find Next may be enabled; the same wiring follows for the other three scope
            // boxes.
            searchInMainTextCheckBox.Checked += new RoutedEventHandler(this.OnToggle);
            searchInMainTextCheckBox.Unchecked += new RoutedEventHandler(this.OnToggle);
            searchInFootnotesCheckBox = new CheckBox();
            searchInFootnotesCheckBox.Checked += new RoutedEventHandler(this.OnToggle);
            searchInFootnotesCheckBox.Unchecked += new RoutedEventHandler(this.OnToggle);
            searchInTextFramesCheckBox = new CheckBox();
            searchInTextFramesCheckBox.Checked += new RoutedEventHandler(this.OnToggle);
            searchInTextFramesCheckBox.Unchecked += new RoutedEventHandler(this.OnToggle);
            searchInHeaderFootersCheckBox = new CheckBox();
            searchInHeaderFootersCheckBox.Checked += new RoutedEventHandler(this.OnToggle);
            searchInHeaderFootersCheckBox.Unchecked += new RoutedEventHandler(this.OnToggle);
            buttonGrid = new Grid();
            // The argument false makes the image button show the find-next arrow instead of the up
            // arrow.
            findNextButton = (m_cpaPanelAlignment == ContentPanelAlignment.Horizontal ? 
                new ResourceImageButton(false) as ButtonBase : new Button() as ButtonBase);
            cancelButton = new Button() { Visibility = Visibility.Collapsed };

            // create panel items for replace dialog
            if (isReplaceMode)
            {
                // Only replace mode allocates these four controls, and every later access checks
                // isReplaceMode first.
                replaceWithLabel = new Label();
                replaceWithTextBox = new TextBox();
                replaceButton = new Button();
                replaceAllButton = new Button();
            }

            // Find What
            findWhatLabel.Name = Sidebar.FindAndReplaceItem.TXITEM_FindWhatLabel.ToString();
            findWhatLabel.VerticalAlignment = VerticalAlignment.Center;
            findWhatLabel.VerticalContentAlignment = VerticalAlignment.Center;
            findWhatLabel.HorizontalAlignment = HorizontalAlignment.Left;
            findWhatLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
            findWhatLabel.FontFamily = m_ffFontFamily;
            findWhatLabel.FontSize = m_dFontSize;
            // Zero padding here and on the other labels puts the text right at the label's edge,
            // so the margins from UpdateDialogMargins alone set the spacing.
            findWhatLabel.Padding = new Thickness(0.0);

            findWhatTextBox.Name = Sidebar.FindAndReplaceItem.TXITEM_FindWhatTextBox.ToString();
            findWhatTextBox.VerticalAlignment = VerticalAlignment.Center;
            findWhatTextBox.VerticalContentAlignment = VerticalAlignment.Center;
            findWhatTextBox.HorizontalAlignment = HorizontalAlignment.Stretch;
            findWhatTextBox.HorizontalContentAlignment = HorizontalAlignment.Left;
            // In the horizontal layout this text box sits in an Auto column, which sizes it to its
            // content. MinWidth 175 keeps it wide enough while it is empty; replaceWithTextBox
            // uses the same value.
            findWhatTextBox.MinWidth = 175.0;
            // TextChanged drives UpdateFindNext: typing the first character enables Find Next, and
            // clearing the box disables it again.
            findWhatTextBox.TextChanged += new TextChangedEventHandler(this.OnFindWhatTextChanged);
            findWhatTextBox.MinHeight = 23.0;
            findWhatTextBox.FontFamily = m_ffFontFamily;
            findWhatTextBox.FontSize = m_dFontSize;

            // Find Options
            findOptionsGrid.VerticalAlignment = VerticalAlignment.Center;
            findOptionsGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            findOptionsGrid.Margin = new Thickness(0.0);

            findOptionsToggle.Name = Sidebar.FindAndReplaceItem.TXITEM_FindOptionsToggleItem.ToString();
            findOptionsToggle.VerticalAlignment = VerticalAlignment.Center;
            findOptionsToggle.HorizontalAlignment = HorizontalAlignment.Left;
            findOptionsToggle.HorizontalContentAlignment = HorizontalAlignment.Left;
            // An 18-pixel square with 1-pixel left and top padding leaves room for the 16-pixel
            // image. ResourceImageButton uses the same sizes, so the toggle and the arrow buttons
            // match in the strip.
            findOptionsToggle.Height = 18.0;
            findOptionsToggle.Width = 18.0;
            findOptionsToggle.Padding = new Thickness(1.0, 1.0, 0.0, 0.0);
            // The Image has no Source yet. OnLoaded fills it in, and FindOptionsToggleClick later
            // replaces the whole Image.
            findOptionsToggle.Content = new Image()
            {
                Width = 16.0,
                Height = 16.0,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            // The click handler acts only in the horizontal layout; the vertical and dialog
            // layouts never add the toggle to any grid.
            findOptionsToggle.Click += new RoutedEventHandler(this.FindOptionsToggleClick);

            findOptionsLabel.Name = Sidebar.FindAndReplaceItem.TXITEM_FindOptionsLabel.ToString();
            findOptionsLabel.VerticalAlignment = VerticalAlignment.Center;
            findOptionsLabel.VerticalContentAlignment = VerticalAlignment.Center;
            findOptionsLabel.HorizontalAlignment = HorizontalAlignment.Left;
            findOptionsLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
            findOptionsLabel.FontFamily = m_ffFontFamily;
            findOptionsLabel.FontSize = m_dFontSize;
            findOptionsLabel.Padding = new Thickness(0.0);

            findOptionsSeparator.Name = Sidebar.FindAndReplaceItem.TXITEM_FindOptionsSeparator.ToString();
            // Rotation 0 is only the starting value; each layout sets its own angle when it places
            // the separator.
            findOptionsSeparator.LayoutTransform = new RotateTransform(0.0);

            // Draws the option frame in the system's active border colour, 1 pixel wide on every
            // side.
            findOptionsBorder.BorderBrush = SystemColors.ActiveBorderBrush;
            findOptionsBorder.BorderThickness = new Thickness(1.0);

            optionsGrid.VerticalAlignment = VerticalAlignment.Center;
            optionsGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            optionsGrid.Margin = new Thickness(0.0);

            matchCaseCheckBox.Name = Sidebar.FindAndReplaceItem.TXITEM_MatchCase.ToString();
            // Top alignment here is provisional: UpdateDialogMargins sets Center for the
            // horizontal strip and Top for the other layouts.
            matchCaseCheckBox.VerticalAlignment = VerticalAlignment.Top;
            matchCaseCheckBox.VerticalContentAlignment = VerticalAlignment.Center;
            matchCaseCheckBox.HorizontalAlignment = HorizontalAlignment.Left;
            matchCaseCheckBox.HorizontalContentAlignment = HorizontalAlignment.Left;
            matchCaseCheckBox.FontFamily = m_ffFontFamily;
            matchCaseCheckBox.FontSize = m_dFontSize;

            matchWholeWordCheckBox.Name = Sidebar.FindAndReplaceItem.TXITEM_MatchWholeWord.ToString();
            matchWholeWordCheckBox.VerticalAlignment = VerticalAlignment.Top;
            matchWholeWordCheckBox.VerticalContentAlignment = VerticalAlignment.Center;
            matchWholeWordCheckBox.HorizontalAlignment = HorizontalAlignment.Left;
            matchWholeWordCheckBox.HorizontalContentAlignment = HorizontalAlignment.Left;
            matchWholeWordCheckBox.FontFamily = m_ffFontFamily;
            matchWholeWordCheckBox.FontSize = m_dFontSize;

            // These settings go to whichever object searchUpCheckBox holds now. A control swapped
            // in later by a layout method gets only the properties that method and
            // UpdateDialogMargins set.
            searchUpCheckBox.Name = Sidebar.FindAndReplaceItem.TXITEM_SearchUp.ToString();
            searchUpCheckBox.VerticalAlignment = VerticalAlignment.Top;
            searchUpCheckBox.VerticalContentAlignment = VerticalAlignment.Center;
            searchUpCheckBox.HorizontalAlignment = HorizontalAlignment.Left;
            searchUpCheckBox.HorizontalContentAlignment = HorizontalAlignment.Left;
            searchUpCheckBox.FontFamily = m_ffFontFamily;
            searchUpCheckBox.FontSize = m_dFontSize;

            searchInMainTextCheckBox.Name = Sidebar.FindAndReplaceItem.TXITEM_SearchInMainText.ToString();
            searchInMainTextCheckBox.VerticalAlignment = VerticalAlignment.Top;
            searchInMainTextCheckBox.VerticalContentAlignment = VerticalAlignment.Center;
            searchInMainTextCheckBox.HorizontalAlignment = HorizontalAlignment.Left;
            searchInMainTextCheckBox.HorizontalContentAlignment = HorizontalAlignment.Left;
            searchInMainTextCheckBox.FontFamily = m_ffFontFamily;
            searchInMainTextCheckBox.FontSize = m_dFontSize;

            searchInFootnotesCheckBox.Name = Sidebar.FindAndReplaceItem.TXITEM_SearchInFootnotes.ToString();
            searchInFootnotesCheckBox.VerticalAlignment = VerticalAlignment.Top;
            searchInFootnotesCheckBox.VerticalContentAlignment = VerticalAlignment.Center;
            searchInFootnotesCheckBox.HorizontalAlignment = HorizontalAlignment.Left;
            searchInFootnotesCheckBox.HorizontalContentAlignment = HorizontalAlignment.Left;
            searchInFootnotesCheckBox.FontFamily = m_ffFontFamily;
            searchInFootnotesCheckBox.FontSize = m_dFontSize;

            searchInTextFramesCheckBox.Name = Sidebar.FindAndReplaceItem.TXITEM_SearchInTextFrames.ToString();
            searchInTextFramesCheckBox.VerticalAlignment = VerticalAlignment.Top;
            searchInTextFramesCheckBox.VerticalContentAlignment = VerticalAlignment.Center;
            searchInTextFramesCheckBox.HorizontalAlignment = HorizontalAlignment.Left;
            searchInTextFramesCheckBox.HorizontalContentAlignment = HorizontalAlignment.Left;
            searchInTextFramesCheckBox.FontFamily = m_ffFontFamily;
            searchInTextFramesCheckBox.FontSize = m_dFontSize;

            searchInHeaderFootersCheckBox.Name = Sidebar.FindAndReplaceItem.TXITEM_SearchInHeaderFooters.ToString();
            searchInHeaderFootersCheckBox.VerticalAlignment = VerticalAlignment.Top;
            searchInHeaderFootersCheckBox.VerticalContentAlignment = VerticalAlignment.Center;
            searchInHeaderFootersCheckBox.HorizontalAlignment = HorizontalAlignment.Left;
            searchInHeaderFootersCheckBox.HorizontalContentAlignment = HorizontalAlignment.Left;
            searchInHeaderFootersCheckBox.FontFamily = m_ffFontFamily;
            searchInHeaderFootersCheckBox.FontSize = m_dFontSize;

            // Starts disabled because the search text is empty. From then on UpdateFindNext
            // derives IsEnabled from the text and the scope boxes.
            findNextButton.Name = Sidebar.FindAndReplaceItem.TXITEM_FindNext.ToString();
            findNextButton.VerticalAlignment = VerticalAlignment.Center;
            findNextButton.HorizontalAlignment = HorizontalAlignment.Left;
            findNextButton.HorizontalContentAlignment = HorizontalAlignment.Center;
            findNextButton.MinWidth = 75.0;
            findNextButton.MinHeight = 23.0;
            findNextButton.IsEnabled = false;
            findNextButton.FontFamily = m_ffFontFamily;
            findNextButton.FontSize = m_dFontSize;

            cancelButton.Name = Sidebar.FindAndReplaceItem.TXITEM_Cancel.ToString();
            cancelButton.VerticalAlignment = VerticalAlignment.Top;
            cancelButton.VerticalContentAlignment = VerticalAlignment.Center;
            cancelButton.HorizontalAlignment = HorizontalAlignment.Left;
            cancelButton.HorizontalContentAlignment = HorizontalAlignment.Center;
            cancelButton.MinWidth = 75.0;
            cancelButton.MinHeight = 23.0;
            // The click goes to OnCancel, which closes HostWindow if one is set.
            cancelButton.Click += new RoutedEventHandler(this.OnCancel);
            cancelButton.FontFamily = m_ffFontFamily;
            cancelButton.FontSize = m_dFontSize;

            // Replace and Replace All start disabled for the same reason as Find Next, and
            // UpdateFindNext keeps them equal to it afterwards.
            if (isReplaceMode)
            {
                // Replace with
                replaceWithLabel.Name = Sidebar.FindAndReplaceItem.TXITEM_ReplaceWithLabel.ToString();
                replaceWithLabel.VerticalAlignment = VerticalAlignment.Center;
                replaceWithLabel.VerticalContentAlignment = VerticalAlignment.Center;
                replaceWithLabel.HorizontalAlignment = HorizontalAlignment.Left;
                replaceWithLabel.HorizontalContentAlignment = HorizontalAlignment.Left;
                replaceWithLabel.FontFamily = m_ffFontFamily;
                replaceWithLabel.FontSize = m_dFontSize;
                replaceWithLabel.Padding = new Thickness(0.0);

                replaceWithTextBox.Name = Sidebar.FindAndReplaceItem.TXITEM_ReplaceWithTextBox.ToString();
                replaceWithTextBox.VerticalAlignment = VerticalAlignment.Center;
                replaceWithTextBox.VerticalContentAlignment = VerticalAlignment.Center;
                replaceWithTextBox.HorizontalAlignment = HorizontalAlignment.Stretch;
                replaceWithTextBox.HorizontalContentAlignment = HorizontalAlignment.Left;
                replaceWithTextBox.MinWidth = 175.0;
                replaceWithTextBox.MinHeight = 23.0;
                replaceWithTextBox.FontFamily = m_ffFontFamily;
                replaceWithTextBox.FontSize = m_dFontSize;

                // Replace
                replaceButton.Name = Sidebar.FindAndReplaceItem.TXITEM_Replace.ToString();
                replaceButton.VerticalAlignment = VerticalAlignment.Center;
                replaceButton.VerticalContentAlignment = VerticalAlignment.Center;
                // Stretch lets these buttons fill their grid cell, so buttons sharing an Auto
                // column of the button grid all take the width of the widest one.
                replaceButton.HorizontalAlignment = HorizontalAlignment.Stretch;
                replaceButton.HorizontalContentAlignment = HorizontalAlignment.Center;
                replaceButton.MinWidth = 75.0;
                replaceButton.MinHeight = 23.0;
                replaceButton.IsEnabled = false;
                replaceButton.Click += new RoutedEventHandler(this.OnReplace);
                replaceButton.FontFamily = m_ffFontFamily;
                replaceButton.FontSize = m_dFontSize;

                // Replace All
                replaceAllButton.Name = Sidebar.FindAndReplaceItem.TXITEM_ReplaceAll.ToString();
                replaceAllButton.VerticalAlignment = VerticalAlignment.Center;
                replaceAllButton.VerticalContentAlignment = VerticalAlignment.Center;
                replaceAllButton.HorizontalAlignment = HorizontalAlignment.Stretch;
                replaceAllButton.HorizontalContentAlignment = HorizontalAlignment.Center;
                replaceAllButton.MinWidth = 75.0;
                replaceAllButton.MinHeight = 23.0;
                replaceAllButton.IsEnabled = false;
                replaceAllButton.Click += new RoutedEventHandler(this.OnReplaceAll);
                replaceAllButton.FontFamily = m_ffFontFamily;
                replaceAllButton.FontSize = m_dFontSize;
            }
        }

        /// <summary>
        /// Rebuilds the panel as a single row. Every grid is emptied first because a WPF element
        /// can have only one parent, and re-adding a control still held by a previous layout's grid
        /// throws. Only the last column is star-sized, so the find-options area takes whatever
        /// width is left.
        /// </summary>
        internal override void SetHorizontalAlignment()
        {
            Margin = new Thickness(8.0);

            Children.Clear();
            ColumnDefinitions.Clear();
            RowDefinitions.Clear();

            findOptionsGrid.Children.Clear();
            findOptionsGrid.ColumnDefinitions.Clear();
            findOptionsGrid.RowDefinitions.Clear();

            optionsGrid.Children.Clear();
            optionsGrid.ColumnDefinitions.Clear();
            optionsGrid.RowDefinitions.Clear();
            // In this layout the option check boxes live in optionsGrid inside the border. The
            // other layouts detach optionsGrid from the border again.
            findOptionsBorder.Child = optionsGrid;

            buttonGrid.Children.Clear();
            buttonGrid.ColumnDefinitions.Clear();
            buttonGrid.RowDefinitions.Clear();

            // intColumns shifts the options area past the replace controls. Find mode: 5 columns,
            // with 0–3 Auto and the options grid in star column 4. Replace mode: 10 columns, with
            // 0–8 Auto, the replace controls in 5–8 and the options in star column 9. Column 4
            // then holds nothing and, being Auto, takes no width.
            int intColumns = (isReplaceMode ? 5 : 0);
            int intMaxColumns = 5 + intColumns;

            // layout column definitions
            for (int i = 0; i < intMaxColumns - 1; i++)
            {
                ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            }

            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100.0, GridUnitType.Star) });

            // layout row definitions
            RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            // contents
            Children.Add(findWhatLabel);
            // SetColumn, SetRow and SetColumnSpan set attached values that the containing grid
            // reads, so the same calls also position children of findOptionsGrid and optionsGrid
            // further down.
            SetColumn(findWhatLabel, 0);
            SetRow(findWhatLabel, 0);
            SetColumnSpan(findWhatLabel, 1);

            Children.Add(findWhatTextBox);
            SetColumn(findWhatTextBox, 1);
            SetRow(findWhatTextBox, 0);
            SetColumnSpan(findWhatTextBox, 1);

            // A CheckBox left over from a vertical or dialog layout is replaced by an up-arrow
            // image button, which sets its own size and alignment. UpdateSearchUpButton then names
            // it and wires OnFindPrevious.
            if (searchUpCheckBox is CheckBox)
            {
                searchUpCheckBox = new ResourceImageButton(true);
                UpdateSearchUpButton();
            }

            Children.Add(searchUpCheckBox);
            SetColumn(searchUpCheckBox, 2);
            SetRow(searchUpCheckBox, 0);
            SetColumnSpan(searchUpCheckBox, 1);

            // Likewise, a text Button for Find Next becomes a forward-arrow image button.
            // UpdateFindNextButton leaves its image content alone only if m_cpaPanelAlignment is
            // already Horizontal; otherwise a caption would replace the image.
            if (findNextButton is Button)
            {
                findNextButton = new ResourceImageButton(false);
                UpdateFindNextButton();
            }

            Children.Add(findNextButton);
            SetColumn(findNextButton, 3);
            SetRow(findNextButton, 0);
            SetColumnSpan(findNextButton, 1);

            // The replace controls fill columns 5 to 8, after the empty column 4 and before the
            // star column holding the options.
            if (isReplaceMode)
            {
                Children.Add(replaceWithLabel);
                SetColumn(replaceWithLabel, 5);
                SetRow(replaceWithLabel, 0);
                SetColumnSpan(replaceWithLabel, 1);

                Children.Add(replaceWithTextBox);
                SetColumn(replaceWithTextBox, 6);
                SetRow(replaceWithTextBox, 0);
                SetColumnSpan(replaceWithTextBox, 1);

                Children.Add(replaceButton);
                SetColumn(replaceButton, 7);
                SetRow(replaceButton, 0);
                SetColumnSpan(replaceButton, 1);

                Children.Add(replaceAllButton);
                SetColumn(replaceAllButton, 8);
                SetRow(replaceAllButton, 0);
                SetColumnSpan(replaceAllButton, 1);
            }

            Children.Add(findOptionsGrid);
            SetColumn(findOptionsGrid, 4 + intColumns);
            SetRow(findOptionsGrid, 0);
            SetColumnSpan(findOptionsGrid, 1);

            // Inside findOptionsGrid, the separator, toggle and heading sit in Auto columns, and
            // the border goes in the star column so the option row can use the rest of the strip.
            findOptionsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            findOptionsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            findOptionsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            findOptionsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100.0, GridUnitType.Star) });

            findOptionsGrid.Children.Add(findOptionsSeparator);
            SetColumn(findOptionsSeparator, 0);
            SetRow(findOptionsSeparator, 0);
            SetColumnSpan(findOptionsSeparator, 1);
            // Rotating by 90 degrees turns the separator's horizontal line into a vertical divider
            // between the search controls and the options.
            findOptionsSeparator.LayoutTransform = new RotateTransform(90.0);

            findOptionsGrid.Children.Add(findOptionsToggle);
            SetColumn(findOptionsToggle, 1);
            SetRow(findOptionsToggle, 0);
            SetColumnSpan(findOptionsToggle, 1);

            findOptionsGrid.Children.Add(findOptionsLabel);
            SetColumn(findOptionsLabel, 2);
            SetRow(findOptionsLabel, 0);
            SetColumnSpan(findOptionsLabel, 1);
            // The heading text is chosen again here because the constructor picked it for the
            // alignment passed in at construction, and the alignment may have changed since.
            findOptionsLabel.Content = (m_cpaPanelAlignment == ContentPanelAlignment.Horizontal ?
                GetAcceleratorResourceString(isReplaceMode ? "ID_REPLACE_FIND_OPTIONS_HORIZONTAL" : "ID_FIND_FIND_OPTIONS_HORIZONTAL") :
                GetAcceleratorResourceString(isReplaceMode ? "ID_REPLACE_FIND_OPTIONS" : "ID_FIND_FIND_OPTIONS"));

            findOptionsGrid.Children.Add(findOptionsBorder);
            SetColumn(findOptionsBorder, 3);
            SetRow(findOptionsBorder, 0);
            SetColumnSpan(findOptionsBorder, 1);

            // The options border shows only while the toggle is checked, matching what
            // FindOptionsToggleClick does on later clicks.
            findOptionsBorder.Visibility = findOptionsToggle.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;

            // add columns sub grid
            for (int i = 0; i < 6; i++)
            {
                // Six Auto columns in one row, one per option check box. Search-up is not among
                // them because in this layout it is an arrow button in the main row.
                optionsGrid.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = GridLength.Auto
                });
            }

            optionsGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            optionsGrid.Children.Add(matchCaseCheckBox);
            SetColumn(matchCaseCheckBox, 0);
            SetRow(matchCaseCheckBox, 0);
            SetColumnSpan(matchCaseCheckBox, 1);

            optionsGrid.Children.Add(matchWholeWordCheckBox);
            SetColumn(matchWholeWordCheckBox, 1);
            SetRow(matchWholeWordCheckBox, 0);
            SetColumnSpan(matchWholeWordCheckBox, 1);

            optionsGrid.Children.Add(searchInMainTextCheckBox);
            SetColumn(searchInMainTextCheckBox, 2);
            SetRow(searchInMainTextCheckBox, 0);
            SetColumnSpan(searchInMainTextCheckBox, 1);

            optionsGrid.Children.Add(searchInFootnotesCheckBox);
            SetColumn(searchInFootnotesCheckBox, 3);
            SetRow(searchInFootnotesCheckBox, 0);
            SetColumnSpan(searchInFootnotesCheckBox, 1);

            optionsGrid.Children.Add(searchInTextFramesCheckBox);
            SetColumn(searchInTextFramesCheckBox, 4);
            SetRow(searchInTextFramesCheckBox, 0);
            SetColumnSpan(searchInTextFramesCheckBox, 1);

            optionsGrid.Children.Add(searchInHeaderFootersCheckBox);
            SetColumn(searchInHeaderFootersCheckBox, 5);
            SetRow(searchInHeaderFootersCheckBox, 0);
            SetColumnSpan(searchInHeaderFootersCheckBox, 1);

            // Margins depend on the layout. UpdateFindNext, called from there, sets the enabled
            // state of any button objects created above, which start out enabled.
            UpdateDialogMargins();
        }

        /// <summary>
        /// Rebuilds the panel as a vertical stack for a narrow sidebar, with three columns (Auto,
        /// star, Auto). Most items span all three; the options heading sits in column 0, and the
        /// separator fills the rest of that row.
        /// </summary>
        internal override void SetVerticalAlignment()
        {
            Margin = new Thickness(8.0);

            Children.Clear();
            ColumnDefinitions.Clear();
            RowDefinitions.Clear();

            findOptionsGrid.Children.Clear();
            findOptionsGrid.ColumnDefinitions.Clear();
            findOptionsGrid.RowDefinitions.Clear();

            // optionsGrid is not used in this layout. The border releases it, and the Clear below
            // removes the check boxes from it so they can go straight into the panel.
            findOptionsBorder.Child = null;

            optionsGrid.Children.Clear();
            optionsGrid.ColumnDefinitions.Clear();
            optionsGrid.RowDefinitions.Clear();

            buttonGrid.Children.Clear();
            buttonGrid.ColumnDefinitions.Clear();
            buttonGrid.RowDefinitions.Clear();

            // main grid, layout column definitions
            ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100.0, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            // layout row definitions
            int intRows = (isReplaceMode ? 2 : 0);
            // intRows makes room for the replace label and text box in rows 2 and 3. Find mode: 11
            // rows, with the options heading in row 2, the six option boxes in rows 3–8 and the
            // buttons in row 10. Replace mode: 13 rows, with everything from the heading onward
            // two rows lower.
            int intMaxRows = 11 + intRows;

            for (int i = 0; i < intMaxRows; i++)
            {
                RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            }

            // contents
            Children.Add(findWhatLabel);
            SetColumn(findWhatLabel, 0);
            SetRow(findWhatLabel, 0);
            SetColumnSpan(findWhatLabel, 3);

            Children.Add(findWhatTextBox);
            SetColumn(findWhatTextBox, 0);
            SetRow(findWhatTextBox, 1);
            SetColumnSpan(findWhatTextBox, 3);

            if (isReplaceMode)
            {
                Children.Add(replaceWithLabel);
                SetColumn(replaceWithLabel, 0);
                SetRow(replaceWithLabel, 2);
                SetColumnSpan(replaceWithLabel, 3);

                Children.Add(replaceWithTextBox);
                SetColumn(replaceWithTextBox, 0);
                SetRow(replaceWithTextBox, 3);
                SetColumnSpan(replaceWithTextBox, 3);
            }

            Children.Add(findOptionsLabel);
            SetColumn(findOptionsLabel, 0);
            SetRow(findOptionsLabel, 2 + intRows);
            SetColumnSpan(findOptionsLabel, 1);
            findOptionsLabel.Content = (m_cpaPanelAlignment == ContentPanelAlignment.Horizontal ? 
                GetAcceleratorResourceString(isReplaceMode ? "ID_REPLACE_FIND_OPTIONS_HORIZONTAL" : "ID_FIND_FIND_OPTIONS_HORIZONTAL") : 
                GetAcceleratorResourceString(isReplaceMode ? "ID_REPLACE_FIND_OPTIONS" : "ID_FIND_FIND_OPTIONS"));

            Children.Add(findOptionsSeparator);
            SetColumn(findOptionsSeparator, 1);
            SetRow(findOptionsSeparator, 2 + intRows);
            SetColumnSpan(findOptionsSeparator, 2);
            // At 0 degrees the separator is a horizontal line running from the heading to the
            // right edge.
            findOptionsSeparator.LayoutTransform = new RotateTransform(0.0);

            Children.Add(matchCaseCheckBox);
            SetColumn(matchCaseCheckBox, 0);
            SetRow(matchCaseCheckBox, 3 + intRows);
            SetColumnSpan(matchCaseCheckBox, 3);

            Children.Add(matchWholeWordCheckBox);
            SetColumn(matchWholeWordCheckBox, 0);
            SetRow(matchWholeWordCheckBox, 4 + intRows);
            SetColumnSpan(matchWholeWordCheckBox, 3);

            // An up-arrow image button from the horizontal layout is replaced by a CheckBox, whose
            // checked state OnFindNext and OnReplace turn into the Reverse flag.
            if (searchUpCheckBox is ResourceImageButton)
            {
                searchUpCheckBox = new CheckBox();
                searchUpCheckBox.VerticalAlignment = VerticalAlignment.Center;
                searchUpCheckBox.VerticalContentAlignment = VerticalAlignment.Center;
                searchUpCheckBox.HorizontalAlignment = HorizontalAlignment.Left;
                searchUpCheckBox.HorizontalContentAlignment = HorizontalAlignment.Left;
                searchUpCheckBox.Name = Sidebar.FindAndReplaceItem.TXITEM_SearchUp.ToString();

                // UpdateSearchUpButton gives the check box its Search Up caption but attaches no
                // click handler, because only the image-button form searches on click.
                UpdateSearchUpButton();
            }

            Children.Add(searchUpCheckBox);
            SetColumn(searchUpCheckBox, 0);
            SetRow(searchUpCheckBox, 5 + intRows);
            SetColumnSpan(searchUpCheckBox, 3);

            Children.Add(searchInMainTextCheckBox);
            SetColumn(searchInMainTextCheckBox, 0);
            SetRow(searchInMainTextCheckBox, 6 + intRows);
            SetColumnSpan(searchInMainTextCheckBox, 3);

            Children.Add(searchInFootnotesCheckBox);
            SetColumn(searchInFootnotesCheckBox, 0);
            SetRow(searchInFootnotesCheckBox, 7 + intRows);
            SetColumnSpan(searchInFootnotesCheckBox, 3);

            Children.Add(searchInTextFramesCheckBox);
            SetColumn(searchInTextFramesCheckBox, 0);
            SetRow(searchInTextFramesCheckBox, 8 + intRows);
            SetColumnSpan(searchInTextFramesCheckBox, 3);

            Children.Add(searchInHeaderFootersCheckBox);
            SetColumn(searchInHeaderFootersCheckBox, 0);
            SetRow(searchInHeaderFootersCheckBox, 9 + intRows);
            SetColumnSpan(searchInHeaderFootersCheckBox, 3);

            // The star first column pushes the buttons to the right edge. Three Auto columns and
            // two rows hold the buttons themselves.
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100.0, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            buttonGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            buttonGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            if (isReplaceMode)
            {
                if (findNextButton is ResourceImageButton)
                {
                    findNextButton = new Button();
                    findNextButton.VerticalAlignment = VerticalAlignment.Center;
                    findNextButton.VerticalContentAlignment =VerticalAlignment.Center;
                    findNextButton.HorizontalAlignment = HorizontalAlignment.Left;
                    findNextButton.HorizontalContentAlignment = HorizontalAlignment.Left;
                    findNextButton.Name = Sidebar.FindAndReplaceItem.TXITEM_FindNext.ToString();
                    // The text button that replaces the arrow gets MinWidth 82.
                    // UpdateDialogMargins keeps that value in the vertical layout and lowers it to
                    // 75 in the dialog layout.
                    findNextButton.MinWidth = 82.0;
                    findNextButton.MinHeight = 23.0;
                    UpdateFindNextButton();
                }

                // With Cancel visible, the four buttons form a 2×2 block: Find Next and Replace on
                // top, Replace All and Cancel below. Without it, one row reads Replace, Replace
                // All, Find Next.
                if (cancelButton.Visibility == Visibility.Visible)
                {
                    buttonGrid.Children.Add(findNextButton);
                    SetColumn(findNextButton, 1);
                    SetRow(findNextButton, 0);

                    buttonGrid.Children.Add(replaceButton);
                    SetColumn(replaceButton, 2);
                    SetRow(replaceButton, 0);

                    buttonGrid.Children.Add(replaceAllButton);
                    SetColumn(replaceAllButton, 1);
                    SetRow(replaceAllButton, 1);

                    buttonGrid.Children.Add(cancelButton);
                    SetColumn(cancelButton, 2);
                    SetRow(cancelButton, 1);
                }
                else
                {
                    buttonGrid.Children.Add(replaceButton);
                    SetColumn(replaceButton, 1);
                    SetRow(replaceButton, 0);

                    buttonGrid.Children.Add(replaceAllButton);
                    SetColumn(replaceAllButton, 2);
                    SetRow(replaceAllButton, 0);

                    buttonGrid.Children.Add(findNextButton);
                    SetColumn(findNextButton, 3);
                    SetRow(findNextButton, 0);
                }
            }
            else
            {
                // Find mode puts Find Next and Cancel side by side. A collapsed Cancel takes no
                // space, which leaves Find Next alone at the right.
                if (findNextButton is ResourceImageButton)
                {
                    findNextButton = new Button();
                    findNextButton.VerticalAlignment = VerticalAlignment.Center;
                    findNextButton.VerticalContentAlignment = VerticalAlignment.Center;
                    findNextButton.HorizontalAlignment = HorizontalAlignment.Left;
                    findNextButton.HorizontalContentAlignment = HorizontalAlignment.Center;
                    findNextButton.Name = Sidebar.FindAndReplaceItem.TXITEM_FindNext.ToString();
                    findNextButton.MinWidth = 82.0;
                    findNextButton.MinHeight = 23.0;
                    UpdateFindNextButton();
                }

                buttonGrid.Children.Add(findNextButton);
                SetColumn(findNextButton, 1);
                SetRow(findNextButton, 0);

                buttonGrid.Children.Add(cancelButton);
                SetColumn(cancelButton, 2);
                SetRow(cancelButton, 0);
            }

            Children.Add(buttonGrid);
            SetColumn(buttonGrid, 0);
            // This is always the last row: row 10 in find mode, row 12 in replace mode.
            SetRow(buttonGrid, 10 + intRows);
            SetColumnSpan(buttonGrid, 3);

            UpdateDialogMargins();
        }

        /// <summary>
        /// Rebuilds the panel as a dialog form: search fields across the top, options in two
        /// columns below them, and the buttons at the bottom right. The star first column takes the
        /// spare width, so the button grid, placed in the two Auto columns on the right, stays
        /// right-aligned.
        /// </summary>
        internal override void SetDialogAlignment()
        {
            Margin = new Thickness(11.0);

            Children.Clear();
            ColumnDefinitions.Clear();
            RowDefinitions.Clear();

            findOptionsGrid.Children.Clear();
            findOptionsGrid.ColumnDefinitions.Clear();
            findOptionsGrid.RowDefinitions.Clear();

            // As in the vertical layout, optionsGrid leaves the border. Here it goes directly into
            // findOptionsGrid, which it could not join while the border still held it.
            findOptionsBorder.Child = null;

            optionsGrid.Children.Clear();
            optionsGrid.ColumnDefinitions.Clear();
            optionsGrid.RowDefinitions.Clear();

            buttonGrid.Children.Clear();
            buttonGrid.ColumnDefinitions.Clear();
            buttonGrid.RowDefinitions.Clear();

            // main grid, layout column definitions
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100.0, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            // layout row definitions
            if (isReplaceMode)
            {
                // Replace mode uses rows 0–5: find text, replace text, options, then buttons. Find
                // mode uses rows 0–3.
                for (int i = 0; i < 7; i++)
                {
                    RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                }
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                }
            }

            // Find Options
            findOptionsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            findOptionsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100.0, GridUnitType.Star) });

            findOptionsGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            findOptionsGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            findOptionsGrid.Children.Add(findOptionsLabel);
            SetColumn(findOptionsLabel, 0);
            SetRow(findOptionsLabel, 0);
            findOptionsLabel.Content = (m_cpaPanelAlignment == ContentPanelAlignment.Horizontal ? 
                GetAcceleratorResourceString(isReplaceMode ? "ID_REPLACE_FIND_OPTIONS_HORIZONTAL" : "ID_FIND_FIND_OPTIONS_HORIZONTAL") : 
                GetAcceleratorResourceString(isReplaceMode ? "ID_REPLACE_FIND_OPTIONS" : "ID_FIND_FIND_OPTIONS"));

            findOptionsGrid.Children.Add(findOptionsSeparator);
            SetColumn(findOptionsSeparator, 1);
            SetRow(findOptionsSeparator, 0);
            SetColumnSpan(findOptionsSeparator, 1);
            // A 180-degree turn keeps the separator horizontal, running beside the heading.
            findOptionsSeparator.LayoutTransform = new RotateTransform(180.0);

            // add columns sub grid
            optionsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            optionsGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            
            optionsGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            optionsGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            optionsGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            optionsGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            optionsGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100.0, GridUnitType.Star) });

            // Same conversion as in SetVerticalAlignment: the horizontal arrow button becomes a
            // named, captioned CheckBox.
            if (searchUpCheckBox is ResourceImageButton)
            {
                searchUpCheckBox = new CheckBox();
                searchUpCheckBox.VerticalAlignment = VerticalAlignment.Center;
                searchUpCheckBox.VerticalContentAlignment = VerticalAlignment.Center;
                searchUpCheckBox.HorizontalAlignment = HorizontalAlignment.Left;
                searchUpCheckBox.HorizontalContentAlignment = HorizontalAlignment.Left;
                searchUpCheckBox.Name = Sidebar.FindAndReplaceItem.TXITEM_SearchUp.ToString();

                UpdateSearchUpButton();
            }

            optionsGrid.Children.Add(matchCaseCheckBox);
            SetColumn(matchCaseCheckBox, 0);
            SetRow(matchCaseCheckBox, 0);
            SetColumnSpan(matchCaseCheckBox, 1);

            optionsGrid.Children.Add(matchWholeWordCheckBox);
            SetColumn(matchWholeWordCheckBox, 0);
            SetRow(matchWholeWordCheckBox, 1);
            SetColumnSpan(matchWholeWordCheckBox, 1);

            optionsGrid.Children.Add(searchUpCheckBox);
            SetColumn(searchUpCheckBox, 0);
            SetRow(searchUpCheckBox, 2);
            SetColumnSpan(searchUpCheckBox, 1);

            optionsGrid.Children.Add(searchInMainTextCheckBox);
            SetColumn(searchInMainTextCheckBox, 1);
            SetRow(searchInMainTextCheckBox, 0);
            SetColumnSpan(searchInMainTextCheckBox, 1);

            optionsGrid.Children.Add(searchInFootnotesCheckBox);
            SetColumn(searchInFootnotesCheckBox, 1);
            SetRow(searchInFootnotesCheckBox, 1);
            SetColumnSpan(searchInFootnotesCheckBox, 1);

            optionsGrid.Children.Add(searchInTextFramesCheckBox);
            SetColumn(searchInTextFramesCheckBox, 1);
            SetRow(searchInTextFramesCheckBox, 2);
            SetColumnSpan(searchInTextFramesCheckBox, 1);

            optionsGrid.Children.Add(searchInHeaderFootersCheckBox);
            SetColumn(searchInHeaderFootersCheckBox, 1);
            SetRow(searchInHeaderFootersCheckBox, 3);
            SetColumnSpan(searchInHeaderFootersCheckBox, 1);

            findOptionsGrid.Children.Add(optionsGrid);
            SetColumn(optionsGrid, 0);
            SetRow(optionsGrid, 1);
            SetColumnSpan(optionsGrid, 2);

            findOptionsBorder.Visibility = Visibility.Visible;

            // Three Auto columns and two rows, with no star column, because the main grid's star
            // column already pushes the button grid to the right.
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            buttonGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            buttonGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            // Find What
            Children.Add(findWhatLabel);
            SetColumn(findWhatLabel, 0);
            SetRow(findWhatLabel, 0);
            SetColumnSpan(findWhatLabel, 3);

            Children.Add(findWhatTextBox);
            SetColumn(findWhatTextBox, 0);
            SetRow(findWhatTextBox, 1);
            SetColumnSpan(findWhatTextBox, 3);

            if (isReplaceMode)
            {
                Children.Add(replaceWithLabel);
                SetColumn(replaceWithLabel, 0);
                SetRow(replaceWithLabel, 2);
                SetColumnSpan(replaceWithLabel, 3);

                Children.Add(replaceWithTextBox);
                SetColumn(replaceWithTextBox, 0);
                SetRow(replaceWithTextBox, 3);
                SetColumnSpan(replaceWithTextBox, 3);

                Children.Add(findOptionsGrid);
                SetColumn(findOptionsGrid, 0);
                SetRow(findOptionsGrid, 4);
                SetColumnSpan(findOptionsGrid, 3);

                if (findNextButton is ResourceImageButton)
                {
                    findNextButton = new Button();
                    findNextButton.VerticalAlignment = VerticalAlignment.Center;
                    findNextButton.VerticalContentAlignment = VerticalAlignment.Center;
                    findNextButton.HorizontalAlignment = HorizontalAlignment.Left;
                    findNextButton.HorizontalContentAlignment = HorizontalAlignment.Center;
                    findNextButton.Name = Sidebar.FindAndReplaceItem.TXITEM_FindNext.ToString();
                    findNextButton.MinWidth = 82.0;
                    findNextButton.MinHeight = 23.0;
                    UpdateFindNextButton();
                }

                // With Cancel visible, the buttons form a 2×2 block in columns 0 and 1. Without
                // it, Replace, Replace All and Find Next share row 0 in columns 0–2.
                if (cancelButton.Visibility == Visibility.Visible)
                {
                    buttonGrid.Children.Add(findNextButton);
                    SetColumn(findNextButton, 0);
                    SetRow(findNextButton, 0);

                    buttonGrid.Children.Add(replaceButton);
                    SetColumn(replaceButton, 1);
                    SetRow(replaceButton, 0);

                    buttonGrid.Children.Add(replaceAllButton);
                    SetColumn(replaceAllButton, 0);
                    SetRow(replaceAllButton, 1);

                    buttonGrid.Children.Add(cancelButton);
                    SetColumn(cancelButton, 1);
                    SetRow(cancelButton, 1);
                }
                else
                {
                    buttonGrid.Children.Add(replaceButton);
                    SetColumn(replaceButton, 0);
                    SetRow(replaceButton, 0);

                    buttonGrid.Children.Add(replaceAllButton);
                    SetColumn(replaceAllButton, 1);
                    SetRow(replaceAllButton, 0);

                    buttonGrid.Children.Add(findNextButton);
                    SetColumn(findNextButton, 2);
                    SetRow(findNextButton, 0);
                }

                Children.Add(buttonGrid);
                SetColumn(buttonGrid, 1);
                SetRow(buttonGrid, 5);
            }
            else
            {
                Children.Add(findOptionsGrid);
                SetColumn(findOptionsGrid, 0);
                SetRow(findOptionsGrid, 2);
                SetColumnSpan(findOptionsGrid, 3);

                if (findNextButton is ResourceImageButton)
                {
                    findNextButton = new Button();
                    findNextButton.VerticalAlignment = VerticalAlignment.Center;
                    findNextButton.VerticalContentAlignment = VerticalAlignment.Center;
                    findNextButton.HorizontalAlignment = HorizontalAlignment.Left;
                    findNextButton.HorizontalContentAlignment = HorizontalAlignment.Center;
                    findNextButton.Name = Sidebar.FindAndReplaceItem.TXITEM_FindNext.ToString();
                    findNextButton.MinWidth = 82.0;
                    findNextButton.MinHeight = 23.0;
                    UpdateFindNextButton();
                }

                buttonGrid.Children.Add(findNextButton);
                SetColumn(findNextButton, 1);
                SetRow(findNextButton, 0);

                // Find Next and Cancel take columns 1 and 2, leaving Auto column 0 empty and
                // zero-width.
                buttonGrid.Children.Add(cancelButton);
                SetColumn(cancelButton, 2);
                SetRow(cancelButton, 0);

                Children.Add(buttonGrid);
                SetColumn(buttonGrid, 1);
                SetRow(buttonGrid, 3);
            }

            // Applies to whichever branch placed buttonGrid: it spans the main grid's two Auto
            // columns, 1 and 2.
            SetColumnSpan(buttonGrid, 2);

            UpdateDialogMargins();
        }

        /// <summary>
        /// Applies spacing and vertical alignment for the alignment named by m_cpaPanelAlignment,
        /// not for the layout method that called it, so that field must already match the layout
        /// just built. It ends with UpdateFindNext so that controls created during the layout get
        /// correct enabled states.
        /// </summary>
        void UpdateDialogMargins()
        {
            switch (m_cpaPanelAlignment)
            {
                case ContentPanelAlignment.Horizontal:
                    // margins
                    matchCaseCheckBox.VerticalAlignment = VerticalAlignment.Center;
                    matchWholeWordCheckBox.VerticalAlignment = VerticalAlignment.Center;
                    searchUpCheckBox.VerticalAlignment = VerticalAlignment.Center;
                    searchInMainTextCheckBox.VerticalAlignment = VerticalAlignment.Center;
                    searchInFootnotesCheckBox.VerticalAlignment = VerticalAlignment.Center;
                    searchInTextFramesCheckBox.VerticalAlignment = VerticalAlignment.Center;
                    searchInHeaderFootersCheckBox.VerticalAlignment = VerticalAlignment.Center;

                    findWhatLabel.Margin = new Thickness(0.0, 0.0, 11.0, 0.0);
                    findWhatTextBox.Margin = new Thickness(0.0, 0.0, 5.0, 0.0);
                    searchUpCheckBox.Margin = new Thickness(3.0, 1.0, 0.0, 0.0);

                    // The 11-pixel right margin on Find Next separates the search group from what
                    // follows it: the replace label in replace mode, or the options grid in find
                    // mode.
                    findNextButton.Margin = new Thickness(3.0, 1.0, 11.0, 0.0);

                    findOptionsGrid.Margin = new Thickness(6.0, 0.0, 5.0, 0.0);
                    findOptionsSeparator.Margin = new Thickness(6.0, 0.0, 6.0, 0.0);
                    findOptionsSeparator.VerticalAlignment = VerticalAlignment.Stretch;

                    findOptionsToggle.Margin = new Thickness(6.0, 3.0, 0.0, 0.0);
                    findOptionsLabel.Margin = new Thickness(6.0, 1.0, 0.0, 0.0);
                    findOptionsBorder.Margin = new Thickness(11.0, 2.0, 0.0, 0.0);
                    optionsGrid.Margin = new Thickness(0.0);
                    matchCaseCheckBox.Margin = new Thickness(11.0, 3.0, 0.0, 3.0);
                    matchWholeWordCheckBox.Margin = new Thickness(11.0, 1.0, 0.0, 1.0);
                    searchInMainTextCheckBox.Margin = new Thickness(11.0, 1.0, 0.0, 1.0);
                    searchInFootnotesCheckBox.Margin = new Thickness(11.0, 1.0, 0.0, 1.0);
                    searchInTextFramesCheckBox.Margin = new Thickness(11.0, 1.0, 0.0, 1.0);
                    searchInHeaderFootersCheckBox.Margin = new Thickness(11.0, 1.0, 0.0, 1.0);
                    cancelButton.Margin = new Thickness(10.0, 0.0, 0.0, 0.0);

                    if (isReplaceMode)
                    {
                        replaceWithLabel.Margin = new Thickness(11.0, 0.0, 11.0, 0.0);
                        replaceWithTextBox.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                        replaceButton.Margin = new Thickness(11.0, 1.0, 0.0, 0.0);
                        replaceAllButton.Margin = new Thickness(11.0, 1.0, 0.0, 0.0);
                    }
                    break;
                case ContentPanelAlignment.Vertical:
                    // margins
                    searchUpCheckBox.VerticalAlignment = VerticalAlignment.Top;
                    matchCaseCheckBox.VerticalAlignment = VerticalAlignment.Top;
                    matchWholeWordCheckBox.VerticalAlignment = VerticalAlignment.Top;
                    searchInMainTextCheckBox.VerticalAlignment = VerticalAlignment.Top;
                    searchInFootnotesCheckBox.VerticalAlignment = VerticalAlignment.Top;
                    searchInTextFramesCheckBox.VerticalAlignment = VerticalAlignment.Top;
                    searchInHeaderFootersCheckBox.VerticalAlignment = VerticalAlignment.Top;

                    findWhatLabel.Margin = new Thickness(0.0, 0.0, 0.0, 5.0);
                    findWhatTextBox.Margin = new Thickness(0.0, 0.0, 0.0, 8.0);
                    findOptionsLabel.Margin = new Thickness(0.0, 15.0, 0.0, 5.0);
                    findOptionsSeparator.Margin = new Thickness(6.0, 11.0, 0.0, 5.0);
                    matchCaseCheckBox.Margin = new Thickness(0.0, 0.0, 0.0, 5.0);
                    matchWholeWordCheckBox.Margin = new Thickness(0.0, 0.0, 0.0, 5.0);
                    searchUpCheckBox.Margin = new Thickness(0.0, 0.0, 0.0, 5.0);
                    searchInMainTextCheckBox.Margin = new Thickness(0.0, 0.0, 0.0, 5.0);
                    searchInFootnotesCheckBox.Margin = new Thickness(0.0, 0.0, 0.0, 5.0);
                    searchInTextFramesCheckBox.Margin = new Thickness(0.0, 0.0, 0.0, 5.0);
                    searchInHeaderFootersCheckBox.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);

                    buttonGrid.Margin = new Thickness(0.0, 15.0, 0.0, 0.0);
                    // Find Next, Cancel and Replace All get 11-pixel left margins to separate
                    // buttons sharing a row; Replace gets none.
                    findNextButton.Margin = new Thickness(11, 0.0, 0.0, 0.0);
                    cancelButton.Margin = new Thickness(11.0, 0.0, 0.0, 0.0);

                    if (isReplaceMode)
                    {
                        replaceWithLabel.Padding = new Thickness(0.0);
                        replaceWithLabel.Margin = new Thickness(0.0, 0.0, 0.0, 5.0);
                        replaceWithTextBox.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                        replaceButton.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                        replaceAllButton.Margin = new Thickness(11.0, 0.0, 0.0, 0.0);
                    }
                    break;
                case ContentPanelAlignment.Dialog:
                    // margins
                    searchUpCheckBox.VerticalAlignment = VerticalAlignment.Top;
                    matchCaseCheckBox.VerticalAlignment = VerticalAlignment.Top;
                    matchWholeWordCheckBox.VerticalAlignment = VerticalAlignment.Top;
                    searchInMainTextCheckBox.VerticalAlignment = VerticalAlignment.Top;
                    searchInFootnotesCheckBox.VerticalAlignment = VerticalAlignment.Top;
                    searchInTextFramesCheckBox.VerticalAlignment = VerticalAlignment.Top;
                    searchInHeaderFootersCheckBox.VerticalAlignment = VerticalAlignment.Top;

                    findWhatLabel.Margin = new Thickness(0.0, 0.0, 0.0, 6.0);
                    findWhatTextBox.Margin = new Thickness(0.0, 0.0, 0.0, 6.0);
                    findOptionsGrid.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                    findOptionsLabel.Margin = new Thickness(0.0, 6.0, 0.0, 6.0);
                    findOptionsSeparator.Margin = new Thickness(6.0, 5.0, 0.0, 6.0);
                    optionsGrid.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                    matchCaseCheckBox.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                    matchWholeWordCheckBox.Margin = new Thickness(0.0, 5.0, 0.0, 0.0);
                    searchUpCheckBox.Margin = new Thickness(0.0, 6.0, 0.0, 0.0);
                    searchInMainTextCheckBox.Margin = new Thickness(15.0, 0.0, 0.0, 0.0);
                    searchInFootnotesCheckBox.Margin = new Thickness(15.0, 6.0, 0.0, 0.0);
                    searchInTextFramesCheckBox.Margin = new Thickness(15.0, 6.0, 0.0, 0.0);
                    searchInHeaderFootersCheckBox.Margin = new Thickness(15.0, 6.0, 0.0, 0.0);

                    buttonGrid.Margin = new Thickness(0.0, 7.0, 0.0, 0.0);
                    // Resets Find Next to a 75-pixel minimum width, overriding the 82 set when a
                    // text button was swapped in.
                    findNextButton.MinHeight = 23.0;
                    findNextButton.MinWidth = 75.0;
                    findNextButton.Margin = new Thickness(11.0, 8.0, 0.0, 0.0);
                    cancelButton.Margin = new Thickness(11.0, 8.0, 0.0, 0.0);

                    if (isReplaceMode)
                    {
                        replaceButton.VerticalAlignment = VerticalAlignment.Center;
                        replaceButton.VerticalContentAlignment = VerticalAlignment.Center;
                        replaceButton.HorizontalAlignment = HorizontalAlignment.Stretch;
                        replaceButton.HorizontalContentAlignment = HorizontalAlignment.Center;
                        replaceAllButton.VerticalAlignment = VerticalAlignment.Center;
                        replaceAllButton.VerticalContentAlignment = VerticalAlignment.Center;
                        replaceAllButton.HorizontalAlignment = HorizontalAlignment.Stretch;
                        replaceAllButton.HorizontalContentAlignment = HorizontalAlignment.Center;

                        replaceWithLabel.Padding = new Thickness(0.0);
                        replaceWithLabel.Margin = new Thickness(0.0, 0.0, 0.0, 5.0);
                        replaceWithTextBox.MinHeight = 23.0;
                        replaceWithTextBox.Margin = new Thickness(0.0, 0.0, 0.0, 5.0);
                        replaceButton.MinHeight = 23.0;
                        replaceButton.MinWidth = 75.0;
                        replaceButton.Margin = new Thickness(11.0, 8.0, 0.0, 0.0);
                        replaceAllButton.MinHeight = 23.0;
                        replaceAllButton.MinWidth = 75.0;
                        replaceAllButton.Margin = new Thickness(11.0, 8.0, 0.0, 0.0);

                        // NaN is WPF's Auto width: it clears any fixed width so these buttons size
                        // to their content and MinWidth.
                        replaceButton.Width = double.NaN;
                        replaceAllButton.Width = double.NaN;
                    }
                    break;
            }

            // Runs last so the enabled states match the current text and scope boxes for whichever
            // objects now sit in the fields; newly created buttons and check boxes start enabled.
            UpdateFindNext();

        }

        /// <summary>
        /// Prepares whichever object findNextButton holds: restores its name, sets a text caption
        /// outside the horizontal layout (where the button shows an arrow image instead), and wires
        /// OnFindNext.
        /// </summary>
        void UpdateFindNextButton()
        {
            findNextButton.Name = Sidebar.FindAndReplaceItem.TXITEM_FindNext.ToString();

            if (m_cpaPanelAlignment != ContentPanelAlignment.Horizontal)
            {
                if (isReplaceMode)
                {
                    findNextButton.Content = GetAcceleratorResourceString("ID_REPLACE_FIND_NEXT");
                }
                else
                {
                    findNextButton.Content = GetAcceleratorResourceString("ID_FIND_FIND_NEXT");
                }
            }

            // Removing before adding keeps exactly one OnFindNext subscription when this runs
            // several times on the same button. Delegates compare equal by target and method, so
            // the newly created delegate removes the earlier one.
            findNextButton.Click -= new RoutedEventHandler(this.OnFindNext);
            findNextButton.Click += new RoutedEventHandler(this.OnFindNext);
        }

        /// <summary>
        /// Same pattern for the search-up control. Only the image-button form gets OnFindPrevious;
        /// the CheckBox form runs no search on click and is read as the Reverse flag by OnFindNext
        /// and OnReplace.
        /// </summary>
        void UpdateSearchUpButton()
        {
            searchUpCheckBox.Name = Sidebar.FindAndReplaceItem.TXITEM_SearchUp.ToString();

            if (m_cpaPanelAlignment != ContentPanelAlignment.Horizontal)
            {
                if (isReplaceMode)
                {
                    searchUpCheckBox.Content = GetAcceleratorResourceString("ID_REPLACE_SEARCH_UP");
                }
                else
                {
                    searchUpCheckBox.Content = GetAcceleratorResourceString("ID_FIND_SEARCH_UP");
                }
            }

            if (searchUpCheckBox is ResourceImageButton)
            {
                // Same remove-then-add as in UpdateFindNextButton, so repeated calls leave one
                // handler.
                searchUpCheckBox.Click -= new RoutedEventHandler(this.OnFindPrevious);
                searchUpCheckBox.Click += new RoutedEventHandler(this.OnFindPrevious);
            }
        }

        /// <summary>
        /// Central enabling rule, run on every text change, every scope toggle and every layout
        /// build. Find Next is enabled only when the search text is not empty and at least one of
        /// the four scope boxes is checked. Example: "abc" with only Footnotes checked gives
        /// enabled; the same text with all four cleared, or an empty box with Main text checked,
        /// gives disabled. IsChecked.Value assumes two-state check boxes, since a null state would
        /// throw.
        /// </summary>
        void UpdateFindNext()
        {
            bool blnDisable = (!searchInMainTextCheckBox.IsChecked.Value &&
                !searchInFootnotesCheckBox.IsChecked.Value &&
                !searchInTextFramesCheckBox.IsChecked.Value &&
                !searchInHeaderFootersCheckBox.IsChecked.Value);

            bool blnText = (findWhatTextBox.Text.Length > 0);

            findNextButton.IsEnabled = (!blnDisable && blnText);

            // In the horizontal layout the up-arrow button follows Find Next, since it also starts
            // a search. In the other layouts the Search Up check box stays enabled regardless, so
            // the direction can be chosen while the search box is still empty.
            searchUpCheckBox.IsEnabled = !(m_cpaPanelAlignment == ContentPanelAlignment.Horizontal &&
                !findNextButton.IsEnabled);

            if (isReplaceMode)
            {
                // Replace and Replace All share Find Next's state, so all three turn on and off
                // together.
                replaceButton.IsEnabled = replaceAllButton.IsEnabled = findNextButton.IsEnabled;
            }
        }

        private void OnToggle(object sender, RoutedEventArgs e)
        {
            // Handles Checked and Unchecked of all four scope boxes.
            UpdateFindNext();
        }

        /// <summary>
        /// Acts only in the horizontal layout, the one that shows the toggle. Checked shows the
        /// zoom-out image and reveals the bordered option row; unchecked shows zoom-in and
        /// collapses the row, freeing its space. A new Image is built on each click instead of
        /// changing the existing Image's Source.
        /// </summary>
        private void FindOptionsToggleClick(object sender, RoutedEventArgs e)
        {
            if (m_cpaPanelAlignment == ContentPanelAlignment.Horizontal)
            {
                if (findOptionsToggle.IsChecked.Value)
                {
                    findOptionsToggle.Content = new Image()
                    {
                        Width = 16.0,
                        Height = 16.0,
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Source = ResourceProvider.m_bmpZoomOut
                    };

                    findOptionsBorder.Visibility = Visibility.Visible;

                }
                else
                {
                    findOptionsToggle.Content = new Image()
                    {
                        Width = 16.0,
                        Height = 16.0,
                        VerticalAlignment = VerticalAlignment.Center,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Source = ResourceProvider.m_bmpZoomIn
                    };

                    findOptionsBorder.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void OnFindWhatTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateFindNext();
        }

        /// <summary>
        /// Turns the panel state into one ObteZo.Find call, and does nothing while ObteZo is null.
        /// Options always include NoMessageBox, plus MatchCase, WholeWord and, only when search-up
        /// is a checked CheckBox, Reverse. The scope filter starts at zero and gains one bit per
        /// checked box; for example, Main text and Footnotes checked give MainTextFilter |
        /// FootnotesFilter.
        /// </summary>
        private void OnFindNext(object sender, RoutedEventArgs e)
        {
            if (ObteZo != null)
            {
                NorvoZo.FindOptions dwlfoFindOptions = NorvoZo.FindOptions.NoMessageBox;

                if (matchCaseCheckBox.IsChecked.Value)
                {
                    dwlfoFindOptions |= NorvoZo.FindOptions.MatchCase;
                }

                if (matchWholeWordCheckBox.IsChecked.Value)
                {
                    dwlfoFindOptions |= NorvoZo.FindOptions.WholeWord;
                }

                // In the horizontal layout search-up is an image button with no checked state, so
                // this flag is skipped there and OnFindPrevious handles backward search.
                if (searchUpCheckBox is CheckBox)
                {
                    if ((searchUpCheckBox as CheckBox).IsChecked.Value)
                    {
                        dwlfoFindOptions |= NorvoZo.FindOptions.Reverse;
                    }
                }

                // Zero means no scope. UpdateFindNext keeps the search buttons disabled in that
                // case, so normally at least one bit gets set below.
                TextFinder.FindFilters dwlftFilter = 0;

                if (searchInMainTextCheckBox.IsChecked.Value)
                {
                    dwlftFilter |= TextFinder.FindFilters.MainTextFilter;
                }

                if (searchInFootnotesCheckBox.IsChecked.Value)
                {
                    dwlftFilter |= TextFinder.FindFilters.FootnotesFilter;
                }

                if (searchInTextFramesCheckBox.IsChecked.Value)
                {
                    dwlftFilter |= TextFinder.FindFilters.TextframesFilter;
                }

                if (searchInHeaderFootersCheckBox.IsChecked.Value)
                {
                    dwlftFilter |= TextFinder.FindFilters.HeaderFootersFilter;
                }

                ObteZo.Find(findWhatTextBox.Text, dwlfoFindOptions,
                    dwlftFilter);
            }
        }

        /// <summary>
        /// Run by the horizontal layout's up-arrow image button. The options start from Reverse, so
        /// this search always runs backward, then gain MatchCase and WholeWord. The scope bits are
        /// built exactly as in OnFindNext.
        /// </summary>
        private void OnFindPrevious(object sender, RoutedEventArgs e)
        {
            if (ObteZo != null)
            {
                NorvoZo.FindOptions dwlfoFindOptions = NorvoZo.FindOptions.Reverse;

                if (matchCaseCheckBox.IsChecked.Value)
                {
                    dwlfoFindOptions |= NorvoZo.FindOptions.MatchCase;
                }

                if (matchWholeWordCheckBox.IsChecked.Value)
                {
                    dwlfoFindOptions |= NorvoZo.FindOptions.WholeWord;
                }

                TextFinder.FindFilters dwlftFilter = 0;

                if (searchInMainTextCheckBox.IsChecked.Value)
                {
                    dwlftFilter |= TextFinder.FindFilters.MainTextFilter;
                }

                if (searchInFootnotesCheckBox.IsChecked.Value)
                {
                    dwlftFilter |= TextFinder.FindFilters.FootnotesFilter;
                }

                if (searchInTextFramesCheckBox.IsChecked.Value)
                {
                    dwlftFilter |= TextFinder.FindFilters.TextframesFilter;
                }

                if (searchInHeaderFootersCheckBox.IsChecked.Value)
                {
                    dwlftFilter |= TextFinder.FindFilters.HeaderFootersFilter;
                }

                ObteZo.Find(findWhatTextBox.Text,
                    dwlfoFindOptions, dwlftFilter);
            }
        }

        /// <summary>
        /// Passes the find text, the replacement text, the options and the scope filter to
        /// ObteZo.ReplaceSelection. The options start at zero and gain MatchCase, WholeWord and,
        /// from a checked Search Up box, Reverse; the scope filter is built as in OnFindNext.
        /// </summary>
        private void OnReplace(object sender, RoutedEventArgs e)
        {
            if (ObteZo != null)
            {
                NorvoZo.FindOptions dwlfoFindOptions = 0;

                if (matchCaseCheckBox.IsChecked.Value)
                {
                    dwlfoFindOptions |= NorvoZo.FindOptions.MatchCase;
                }

                if (matchWholeWordCheckBox.IsChecked.Value)
                {
                    dwlfoFindOptions |= NorvoZo.FindOptions.WholeWord;
                }

                if (searchUpCheckBox is CheckBox)
                {
                    if ((searchUpCheckBox as CheckBox).IsChecked.Value)
                    {
                        dwlfoFindOptions |= NorvoZo.FindOptions.Reverse;
                    }
                }

                TextFinder.FindFilters dwlftFilter = 0;

                if (searchInMainTextCheckBox.IsChecked.Value)
                {
                    dwlftFilter |= TextFinder.FindFilters.MainTextFilter;
                }

                if (searchInFootnotesCheckBox.IsChecked.Value)
                {
                    dwlftFilter |= TextFinder.FindFilters.FootnotesFilter;
                }

                if (searchInTextFramesCheckBox.IsChecked.Value)
                {
                    dwlftFilter |= TextFinder.FindFilters.TextframesFilter;
                }

                if (searchInHeaderFootersCheckBox.IsChecked.Value)
                {
                    dwlftFilter |= TextFinder.FindFilters.HeaderFootersFilter;
                }

                ObteZo.ReplaceSelection(findWhatTextBox.Text, replaceWithTextBox.Text,
                    dwlfoFindOptions, dwlftFilter);
            }
        }

        /// <summary>
        /// Calls the same ObteZo.ReplaceSelection as OnReplace, but sets the ReplaceAll bit in the
        /// filter, which is what tells it apart from a single replacement. The options start from
        /// Reverse and add MatchCase and WholeWord; the Search Up control is not read here.
        /// </summary>
        private void OnReplaceAll(object sender, RoutedEventArgs e)
        {
            if (ObteZo != null)
            {
                NorvoZo.FindOptions dwlfoFindOptions = NorvoZo.FindOptions.Reverse;

                if (matchCaseCheckBox.IsChecked.Value)
                {
                    dwlfoFindOptions |= NorvoZo.FindOptions.MatchCase;
                }

                if (matchWholeWordCheckBox.IsChecked.Value)
                {
                    dwlfoFindOptions |= NorvoZo.FindOptions.WholeWord;
                }

                // ReplaceAll shares the FindFilters value with the scope bits. For example, with
                // only Main text checked the filter becomes ReplaceAll | MainTextFilter.
                TextFinder.FindFilters dwlftFilter = TextFinder.FindFilters.ReplaceAll;

                if (searchInMainTextCheckBox.IsChecked.Value)
                {
                    dwlftFilter |= TextFinder.FindFilters.MainTextFilter;
                }

                if (searchInFootnotesCheckBox.IsChecked.Value)
                {
                    dwlftFilter |= TextFinder.FindFilters.FootnotesFilter;
                }

                if (searchInTextFramesCheckBox.IsChecked.Value)
                {
                    dwlftFilter |= TextFinder.FindFilters.TextframesFilter;
                }

                if (searchInHeaderFootersCheckBox.IsChecked.Value)
                {
                    dwlftFilter |= TextFinder.FindFilters.HeaderFootersFilter;
                }

                ObteZo.ReplaceSelection(findWhatTextBox.Text, replaceWithTextBox.Text,
                    dwlfoFindOptions, dwlftFilter);
            }
        }

        /// <summary>
        /// Closes the hosting window if one is set; with HostWindow null the click does nothing.
        /// </summary>
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            if (HostWindow != null)
            {
                HostWindow.Close();
            }
        }

        /// <summary>
        /// Small 18-pixel arrow button used in the horizontal layout for Find Next and for
        /// searching upward. It shows a 16-pixel image, drops to half opacity while disabled, and
        /// picks its bitmap when loaded.
        /// </summary>
        internal class ResourceImageButton : Button
        {
            private DependencyPropertyDescriptor enabledDescriptor;
            /// <summary>
            /// Chooses the find-previous bitmap instead of find-next in OnLoaded.
            /// </summary>
            private bool isUpArrow;

            public ResourceImageButton(bool blnSearchUp)
            {
                // The descriptor for IsEnabled lets AddValueChanged below call OnIsEnabledChanged
                // whenever that property changes on this button.
                enabledDescriptor = DependencyPropertyDescriptor.FromProperty(IsEnabledProperty, typeof(ResourceImageButton));
                isUpArrow = blnSearchUp;

                Content = new Image()
                {
                    Width = 16.0,
                    Height = 16.0,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center
                };

                // Nearest-neighbour scaling keeps the small bitmap's pixels sharp instead of
                // smoothing them when WPF scales the image.
                RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.NearestNeighbor);
                Background = new SolidColorBrush(Colors.Transparent);
                Width = 18.0;
                Height = 18.0;
                HorizontalAlignment = HorizontalAlignment.Left;
                VerticalAlignment = VerticalAlignment.Center;

                enabledDescriptor.AddValueChanged(this, new EventHandler(OnIsEnabledChanged));
                Loaded += new RoutedEventHandler(this.OnLoaded);
            }

            /// <summary>
            /// If the shared bitmaps are not yet set (m_bmpZoomOut is null), this asks the
            /// presentation source for its device transform and passes the resulting physical DPI
            /// to ResourceProvider.SetDPI before choosing the image. Example: at 150% display
            /// scaling the transform maps 96 to 144, so SetDPI receives 144. Without a presentation
            /// source the DPI step is skipped.
            /// </summary>
            private void OnLoaded(object sender, RoutedEventArgs e)
            {
                if (ResourceProvider.m_bmpZoomOut == null)
                {
                    PresentationSource source = PresentationSource.FromVisual(this);

                    if (source != null)
                    {
                        Point physicalDpi = source.CompositionTarget.TransformToDevice.Transform(new Point(96.0, 96.0));
                        ResourceProvider.SetDPI(physicalDpi.X);
                    }
                }

                (Content as Image).Source = (isUpArrow ? ResourceProvider.m_bmpFindPrevious : ResourceProvider.m_bmpFindNext);
            }

            /// <summary>
            /// Sets opacity to 1.0 when enabled and 0.5 when disabled, so the arrow visibly greys
            /// out whenever UpdateFindNext disables it.
            /// </summary>
            private void OnIsEnabledChanged(object sender, EventArgs e)
            {
                Opacity = (IsEnabled ? 1.0 : 0.50);
            }
        }
    }
}
