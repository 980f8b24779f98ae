/*
 * Shows the attached document's formatting styles in a list, each as a plain name or as a rendered
 * sample, and applies a style to the document when an item is clicked or Enter is pressed. Binding
 * a document creates a hidden second ObteZo. After that control raises Loaded, each style is
 * copied into it and applied to a sample text, and a cropped page image plus caption is drawn into
 * a DrawingImage for the item. Items remember their original position, so the alphabetical
 * checkbox can switch the order back and forth, and the comparer records the order last applied.
 * The document's InputFormat events rebuild the list when style names change and move the
 * highlight when the current style changes. Each Set…Alignment method sets the list's minimum size
 * and then rebuilds the panel's grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NorvoZo;
using NorvoZo.WPF;
using System.Text.RegularExpressions;
using System.Threading;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Image = System.Windows.Controls.Image;
using Condition = System.Windows.Condition;

namespace App.Automation
{
    /// <summary>
    /// Lays out the style list, two checkboxes and a button in a single grid column, and adds the
    /// hidden preview control as one more child of the same grid.
    /// </summary>
    internal class StylesContentPanel : ContentPanel
    {
        /// <summary>
        /// StyleItem derives from ListBoxItem, so the items added here serve as their own
        /// containers and take the container style built in CreateItemContainerStyle.
        /// </summary>
        private StyleListBox styleList;
        private CheckBox showPreviewCheckBox;
        private CheckBox sortAlphabeticalCheckBox;
        /// <summary>
        /// Holds the same StyleItem objects as styleList.Items, in the order last applied. It is
        /// kept apart from the list so it can be re-sorted and copied back into it.
        /// </summary>
        private List<StyleItem> styleItems;
        private Button manageStylesButton;
        /// <summary>
        /// A hidden document used only to render style samples. It is created once and reused for
        /// every style.
        /// </summary>
        private ObteZo previewControl;
        /// <summary>
        /// Its SortAlphabetically flag records which order styleItems is currently in.
        /// SortStyleItems compares that flag with the checkbox to decide whether a sort is needed.
        /// </summary>
        private StyleItem.StyleItemComparer sortComparer;
        /// <summary>
        /// Stays false until the preview control raises Loaded. While it is false, CreateStyleItems
        /// returns an empty array.
        /// </summary>
        private bool previewRequested;
        /// <summary>
        /// Passed as captionSize to CreatePreviewImage: 210 is the minimum drawing width and 48 the
        /// height in device-independent pixels.
        /// </summary>
        private Size itemSize;
        /// <summary>
        /// The item marked as the document's current style (blue border). This is separate from the
        /// ListBox's own SelectedItem.
        /// </summary>
        private StyleItem selectedStyleItem;

        /// <summary>
        /// The checkbox and button fields are assigned only in InitializeItems, so setting their
        /// Content here needs those controls to exist already.
        /// </summary>
        internal StylesContentPanel(ContentPanelAlignment alignment, ObteZo obteZo, Sidebar.SidebarContentLayout layout, Sidebar sidebar) : base(alignment, obteZo, layout, sidebar)
        {

            // Both are created before any document is bound, because UpdateObteZoBindings fills
            // the list through them.
            styleItems = new List<StyleItem>();

            sortComparer = new StyleItem.StyleItemComparer();
            itemSize = new Size(210, 48);

            showPreviewCheckBox.Content = GetAcceleratorResourceString("ID_STYLES_SHOW_PREVIEW");
            sortAlphabeticalCheckBox.Content = GetAcceleratorResourceString("ID_STYLES_SORT_ALPHABETICAL");
            manageStylesButton.Content = GetAcceleratorResourceString("ID_STYLES_MANAGE_STYLES");
        }

        /// <summary>
        /// Creates the four child controls and wires their events. RegisterNames uses their names,
        /// and ArrangeItems places them in the grid later.
        /// </summary>
        internal override void InitializeItems()
        {
            styleList = new StyleListBox();
            styleList.ItemContainerStyle = CreateItemContainerStyle();
            styleList.Name = "TXITEM_Styles";
            styleList.KeyDown += OnStyleListKeyDown;
            styleList.Margin = new Thickness(0, 0, 0, 15);
            styleList.FontFamily = m_ffFontFamily;
            styleList.FontSize = m_dFontSize;

            showPreviewCheckBox = new CheckBox();
            showPreviewCheckBox.Name = "TXITEM_ShowPreview";
            showPreviewCheckBox.Checked += OnShowPreviewChecked;
            showPreviewCheckBox.Unchecked += OnShowPreviewUnchecked;
            showPreviewCheckBox.Margin = new Thickness(0, 0, 0, 8);
            showPreviewCheckBox.FontFamily = m_ffFontFamily;
            showPreviewCheckBox.FontSize = m_dFontSize;

            sortAlphabeticalCheckBox = new CheckBox();
            sortAlphabeticalCheckBox.Name = "TXITEM_SortAlphabetical";
            sortAlphabeticalCheckBox.Checked += OnSortAlphabeticalChanged;
            sortAlphabeticalCheckBox.Unchecked += OnSortAlphabeticalChanged;
            sortAlphabeticalCheckBox.Margin = new Thickness(0, 0, 0, 8);
            sortAlphabeticalCheckBox.FontFamily = m_ffFontFamily;
            sortAlphabeticalCheckBox.FontSize = m_dFontSize;

            manageStylesButton = new Button();
            manageStylesButton.Name = "TXITEM_ManageStyles";
            manageStylesButton.Click += OnManageStylesClick;
            manageStylesButton.MinHeight = 23;
            manageStylesButton.MinWidth = 75;
            manageStylesButton.Padding = new Thickness(3);
            manageStylesButton.Margin = new Thickness(0, 0, 0, 0);
            manageStylesButton.FontFamily = m_ffFontFamily;
            manageStylesButton.FontSize = m_dFontSize;

            Name = "TXITEM_MainPanel";
        }

        /// <summary>
        /// Dialog layout uses a larger list minimum (300×400) and an 11-pixel margin. NaN width and
        /// height leave the size to the grid's star row.
        /// </summary>
        internal override void SetDialogAlignment()
        {
            Margin = new Thickness(11);

            styleList.MinHeight = 400;
            styleList.MinWidth = 300;
            styleList.Width = double.NaN;
            styleList.Height = double.NaN;

            ArrangeItems();
        }

        /// <summary>
        /// The horizontal and vertical layouts share the same 200×90 list minimum and 8-pixel
        /// margin. Each ends by rebuilding the grid.
        /// </summary>
        internal override void SetHorizontalAlignment()
        {
            Margin = new Thickness(8);

            styleList.MinHeight = 90;
            styleList.MinWidth = 200;
            styleList.Width = double.NaN;
            styleList.Height = double.NaN;

            ArrangeItems();
        }

        internal override void SetVerticalAlignment()
        {
            Margin = new Thickness(8);

            styleList.MinHeight = 90;
            styleList.MinWidth = 200;
            styleList.Width = double.NaN;
            styleList.Height = double.NaN;

            ArrangeItems();
        }

        /// <summary>
        /// Adds the four named controls to the destination's name scope. UnregisterNames removes
        /// the same four.
        /// </summary>
        internal override void RegisterNames(FrameworkElement registerDestination)
        {
            RegisterName(registerDestination, styleList);
            RegisterName(registerDestination, showPreviewCheckBox);
            RegisterName(registerDestination, sortAlphabeticalCheckBox);
            RegisterName(registerDestination, manageStylesButton);
        }

        /// <summary>
        /// Event handlers move from the old control to the new one, so changes to the old document
        /// no longer reach this panel. The preview control is created once and is not rebuilt for a
        /// new ObteZo.
        /// </summary>
        internal override void UpdateObteZoBindings(ObteZo oldObtezo, ObteZo newObteZo)
        {
            // The list is emptied only when an old document existed. Its items were rendered from
            // that document's styles.
            if (oldObtezo != null)
            {
                // clear style list
                styleList.Items.Clear();

                oldObtezo.InputFormat.StyleNamesChanged -= OnStyleNamesChanged;
                oldObtezo.InputFormat.StyleNameChanged -= OnStyleNameChanged;
            }
            if (newObteZo != null)
            {
                // No preview control is built and no list is filled in the designer. The
                // InputFormat events are still hooked below.
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    // The first FillStyleList here finds previewRequested false and leaves the
                    // list empty. The real fill comes from OnPreviewControlLoaded.
                    CreatePreviewControl();
                    FillStyleList(); 
                }

                newObteZo.InputFormat.StyleNamesChanged += new EventHandler(OnStyleNamesChanged);
                newObteZo.InputFormat.StyleNameChanged += new EventHandler(OnStyleNameChanged);
            }
        }

        /// <summary>
        /// Mirrors RegisterNames for the same four controls.
        /// </summary>
        internal override void UnregisterNames(FrameworkElement unregisterDestination)
        {
            UnregisterName(unregisterDestination, styleList);
            UnregisterName(unregisterDestination, showPreviewCheckBox);
            UnregisterName(unregisterDestination, sortAlphabeticalCheckBox);
            UnregisterName(unregisterDestination, manageStylesButton);
        }

        /// <summary>
        /// Any change to the set of style names re-renders every item, because each item holds a
        /// drawing made from its style.
        /// </summary>
        private void OnStyleNamesChanged(object sender, EventArgs e)
        {
            styleList.Items.Clear();
            FillStyleList();
        }

        /// <summary>
        /// Only moves the highlight. applyStyle stays false, so the document's style is not written
        /// back.
        /// </summary>
        private void OnStyleNameChanged(object sender, EventArgs e)
        {
            SelectStyle(ObteZo.InputFormat.StyleName);
        }

        /// <summary>
        /// The preview ObteZo must be loaded before it can lay out text. Until then
        /// previewRequested is false and CreateStyleItems returns an empty array, so the list is
        /// filled for real only here.
        /// </summary>
        private void OnPreviewControlLoaded(object sender, RoutedEventArgs e)
        {
            previewRequested = true;
            FillStyleList();
        }

        /// <summary>
        /// Items created later read the checkbox themselves in CreateStyleItems, so only the
        /// existing items need updating here.
        /// </summary>
        private void OnShowPreviewChecked(object sender, RoutedEventArgs e)
        {
            foreach (StyleItem item in styleList.Items)
            {
                item.IsPreviewShown = true;
            }
            // Forces a layout pass so item heights change at once when the image and text swap
            // visibility.
            styleList.UpdateLayout();
        }

        private void OnShowPreviewUnchecked(object sender, RoutedEventArgs e)
        {
            foreach (StyleItem item in styleList.Items)
            {
                item.IsPreviewShown = false;
            }
            styleList.UpdateLayout();
        }

        /// <summary>
        /// Hooked to both Checked and Unchecked. The list is rebuilt only when SortStyleItems
        /// reports that the order actually changed.
        /// </summary>
        private void OnSortAlphabeticalChanged(object sender, EventArgs e)
        {
            if (SortStyleItems(styleItems))
            {
                styleList.Items.Clear();
                // The re-added items are the same objects, so SelectStyle finds the current style
                // again by name, restoring the highlight and scrolling it into view.
                selectedStyleItem = null;
                foreach (StyleItem item in styleItems)
                {
                    styleList.Items.Add(item);
                }
                SelectStyle(ObteZo.InputFormat.StyleName);
            }
        }

        /// <summary>
        /// Enter applies whatever the ListBox has selected. With nothing selected, SelectStyleItem
        /// receives null and only clears the highlight.
        /// </summary>
        private void OnStyleListKeyDown(object sender, KeyEventArgs e)
        {
            if (ObteZo != null)
            {
                if (e.Key == Key.Return)
                {
                    SelectStyleItem(styleList.SelectedItem as StyleItem, true);
                }
            }
        }

        /// <summary>
        /// Opens the document's style dialog. Any list refresh afterwards depends on the
        /// StyleNamesChanged handler.
        /// </summary>
        private void OnManageStylesClick(object sender, RoutedEventArgs e)
        {
            if (ObteZo != null)
            {
                ObteZo.FormattingStylesDialog();
            }
        }

        /// <summary>
        /// Builds an item template: a Border named ItemBorder around the content. Later triggers in
        /// the collection take precedence over earlier ones, so the blue current-style border wins
        /// over the gray selection border.
        /// </summary>
        private Style CreateItemContainerStyle()
        {
            Style style = new Style { TargetType = typeof(StyleItem) };

            ControlTemplate controlTemplate = new ControlTemplate { TargetType = typeof(StyleItem) };

            // The name lets trigger setters reach this border through TargetName.
            FrameworkElementFactory fefBackground = new FrameworkElementFactory(typeof(Border))
            {
                Name = "ItemBorder"

            };
            fefBackground.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            fefBackground.SetValue(FrameworkElement.SnapsToDevicePixelsProperty, true);
            controlTemplate.VisualTree = fefBackground;
            var fefContent = new FrameworkElementFactory(typeof(ContentPresenter));
            fefBackground.AppendChild(fefContent);

            // Add a trigger to show a gray border when selected
            Trigger isSelectedTrigger = new Trigger
            {
                Property = ListBoxItem.IsSelectedProperty,
                Value = true
            };
            // Gray border while the ListBox has the item selected.
            isSelectedTrigger.Setters.Add(new Setter 
            { 
                TargetName = "ItemBorder", 
                Property = Border.BorderBrushProperty, 
                Value = new SolidColorBrush(Colors.Gray) 
            });
            controlTemplate.Triggers.Add(isSelectedTrigger);

            // Hovering sets the item's IsSelected to true, so the hovered item also picks up the
            // gray border.
            Trigger isFocusedTrigger = new Trigger
            {
                Property = UIElement.IsMouseOverProperty,
                Value = true
            };
            // This setter has no TargetName, so it applies to the templated StyleItem itself.
            isFocusedTrigger.Setters.Add(new Setter 
            {
                Property = ListBoxItem.IsSelectedProperty, 
                Value = true 
            });
            controlTemplate.Triggers.Add(isFocusedTrigger);

            // Add a trigger to show a blue border for the current style
            Trigger isSelectedStyleTrigger = new Trigger
            {
                Property = StyleItem.IsSelectedStyleProperty,
                Value = true
            };
            // Blue border while the item is the document's current style. It is added after the
            // gray trigger, so it overrides it.
            isSelectedStyleTrigger.Setters.Add(new Setter { TargetName = "ItemBorder", Property = Border.BorderBrushProperty, Value = new SolidColorBrush(Colors.Blue) });
            controlTemplate.Triggers.Add(isSelectedStyleTrigger);

            // Fires only when the item is neither focused nor the current style.
            MultiTrigger noBorderTrigger = new MultiTrigger();
            noBorderTrigger.Conditions.Add(new Condition
            {
                Property = UIElement.IsFocusedProperty,
                Value = false
            });
            noBorderTrigger.Conditions.Add(new Condition
            {
                Property = StyleItem.IsSelectedStyleProperty,
                Value = false
            });

            // This setter has no TargetName either, so it sets the item's own BorderBrush rather
            // than ItemBorder's.
            noBorderTrigger.Setters.Add(new Setter 
            { 
                Property = Border.BorderBrushProperty, 
                Value = new SolidColorBrush(Colors.White)
            });
            controlTemplate.Triggers.Add(noBorderTrigger);

            // Add the ControlTemplate to the Style
            style.Setters.Add(new Setter { Property = Control.TemplateProperty, Value = controlTemplate });
            return style;
        }

        /// <summary>
        /// Rebuilds the list from scratch and then highlights the document's current style. Any
        /// exception ends the fill silently, leaving only the items added before it.
        /// </summary>
        private void FillStyleList()
        {
            try
            {
                styleList.Items.Clear();

                // The old items are discarded, so the old highlighted item must not be
                // un-highlighted later.
                selectedStyleItem = null;
                styleItems.Clear();
                styleItems.AddRange(CreateStyleItems());

                // New items arrive in StyleNames order, which is sortIndex order. Resetting the
                // flag to false makes SortStyleItems sort only when the checkbox asks for
                // alphabetical order.
                sortComparer.SortAlphabetically = false;
                SortStyleItems(styleItems);

                foreach (StyleItem item in styleItems)
                {
                    styleList.Items.Add(item);
                }
                SelectStyle(ObteZo.InputFormat.StyleName);
            }
            catch { }
        }

        /// <summary>
        /// Sorts only when the checkbox differs from the order recorded in the comparer. For
        /// example, with the flag false and the box checked, the flag becomes true, the list is
        /// sorted by name and true is returned. Unchecking later sorts by sortIndex, which restores
        /// the original order.
        /// </summary>
        private bool SortStyleItems(List<StyleItem> items)
        {
            bool value = sortComparer.SortAlphabetically;
            sortComparer.SortAlphabetically = (bool)sortAlphabeticalCheckBox.IsChecked;
            if (value != sortComparer.SortAlphabetically)
            {
                items.Sort(sortComparer);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Highlights every item whose name equals styleName, so with duplicate names the last
        /// match ends up as the ListBox selection. A non-null name with no match changes nothing.
        /// </summary>
        private void SelectStyle(string styleName)
        {
            if (styleName != null)
            {
                foreach (StyleItem item in styleList.Items)
                {
                    if (item.StyleName == styleName)
                    {
                        SelectStyleItem(item, false);
                    }
                }
            }
            else
            {
                // A null name clears the current highlight but leaves the ListBox's own selection
                // as it was.
                SelectStyleItem(null, false);
            }
        }

        /// <summary>
        /// The single place that moves the current-style highlight. With applyStyle true, it also
        /// sets the style on the document; mouse clicks and the Enter key use this.
        /// </summary>
        private void SelectStyleItem(StyleItem item, bool applyStyle)
        {
            // Un-highlights the previous item first, so at most one item tracked here carries
            // IsStyleSelected.
            if (selectedStyleItem != null)
            {
                selectedStyleItem.IsStyleSelected = false;
            }
            selectedStyleItem = item;
            if (selectedStyleItem != null)
            {
                selectedStyleItem.IsStyleSelected = true;
                if (applyStyle)
                {
                    if (ObteZo != null)
                    {
                        ObteZo.InputFormat.StyleName = selectedStyleItem.StyleName;

                    }
                }
                // Keeps the ListBox selection and scroll position on the highlighted item.
                styleList.SelectedItem = selectedStyleItem;
                styleList.ScrollIntoView(selectedStyleItem);
            }
        }

        /// <summary>
        /// Discards all children and rows, then rebuilds: row 0 (star) holds the list and takes all
        /// spare height, and rows 1 to 3 (auto) hold the two checkboxes and the button.
        /// </summary>
        private void ArrangeItems()
        {
            Children.Clear();
                
            ColumnDefinitions.Clear();
            RowDefinitions.Clear();

            // With only one star column, the weight of 100 simply means the full width.
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Star) });

            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            styleList.Background = new SolidColorBrush(Colors.White);
            styleList.HorizontalAlignment = HorizontalAlignment.Stretch;
            styleList.VerticalAlignment = VerticalAlignment.Stretch;

            showPreviewCheckBox.HorizontalAlignment = HorizontalAlignment.Stretch;
            showPreviewCheckBox.VerticalAlignment = VerticalAlignment.Top;

            sortAlphabeticalCheckBox.HorizontalAlignment = HorizontalAlignment.Stretch;
            sortAlphabeticalCheckBox.VerticalAlignment = VerticalAlignment.Top;

            manageStylesButton.HorizontalAlignment = HorizontalAlignment.Left;
            manageStylesButton.VerticalAlignment = VerticalAlignment.Top;

            Children.Add(styleList);
            Children.Add(showPreviewCheckBox);
            Children.Add(sortAlphabeticalCheckBox);
            Children.Add(manageStylesButton);

            Grid.SetColumn(styleList, 0);
            Grid.SetRow(styleList, 0);

            Grid.SetColumn(showPreviewCheckBox, 0);
            Grid.SetRow(showPreviewCheckBox, 1);

            Grid.SetColumn(sortAlphabeticalCheckBox, 0);
            Grid.SetRow(sortAlphabeticalCheckBox, 2);

            Grid.SetColumn(manageStylesButton, 0);
            Grid.SetRow(manageStylesButton, 3);
        }

        /// <summary>
        /// Returns true only when it creates the control now. It returns false if a control already
        /// exists, if there is no document, or if construction throws.
        /// </summary>
        private bool CreatePreviewControl()
        {
            if (previewControl == null)
            {
                if (ObteZo != null)
                {
                    try
                    {
                        // used to render style previews
                        previewControl = new ObteZo();
                        // The font settings are copied from the bound document, so samples start
                        // from the same default font.
                        previewControl.FontFamily = ObteZo.FontFamily;
                        previewControl.FontSettings = ObteZo.FontSettings;
                        previewControl.FontSize = ObteZo.FontSize;
                        previewControl.FontStretch = ObteZo.FontStretch;
                        previewControl.FontStyle = ObteZo.FontStyle;
                        previewControl.FontUnderlineStyle = ObteZo.FontUnderlineStyle;
                        previewControl.FontWeight = ObteZo.FontWeight;
                        previewControl.AllowDrag = false;
                        previewControl.AllowDrop = false;
                        // Page measurements are in twips. CreatePreviewImage divides twip values
                        // by 15 to get 96-dpi pixels (1440 / 96 = 15).
                        previewControl.PageUnit = MeasuringUnit.Twips;
                        // Hidden and 10×10, yet still a child of the grid, so it gets loaded and
                        // can lay out text without being seen.
                        previewControl.Visibility = Visibility.Hidden;
                        previewControl.Width = 10;
                        previewControl.Height = 10;
                        previewControl.PageMargins = new PageMargins(0, 0, 0, 0);
                        // Fires once the control is loaded. The handler sets previewRequested and
                        // fills the list.
                        previewControl.Loaded += new RoutedEventHandler(OnPreviewControlLoaded);
                        Children.Add(previewControl);
                    }
                    catch (Exception) { return false; }
                    return true;
                }
            }
            return false;
        }

        private StyleItem[] CreateStyleItems()
        {
            StyleItem[] styles = new StyleItem[] { };
            // This returns an empty array until the preview control has raised Loaded, or when
            // there is no ObteZo, and the list stays empty in that case.
            if (previewRequested && ObteZo != null)
            {
                string[] s = ObteZo.InputFormat.StyleNames;
                if (s != null)
                {
                    // One item per name, in StyleNames order; the loop index becomes each item's
                    // sortIndex.
                    styles = new StyleItem[s.Length];

                    // The first pair reads styles from the bound document. The second pair, built
                    // on the preview control, receives copies of those styles so the sample text
                    // can use them.
                    ParagraphStyleCollection pisc = new ParagraphStyleCollection(ObteZo.ajw);
                    InlineStyleCollection isc = new InlineStyleCollection(ObteZo.ajw);

                    ParagraphStyleCollection pisc_temp = new ParagraphStyleCollection(this.previewControl.ajw);
                    InlineStyleCollection isc_temp = new InlineStyleCollection(this.previewControl.ajw);

                    for (int i = 0; i < s.Length; ++i)
                    {
                        string name = s[i];
                        bool hasPreview = false;
                        // The array order is fixed: CreatePreviewImage reads [0] and [1] as the
                        // source paragraph and inline collections, and [2] and [3] as the preview
                        // ones.
                        DrawingImage drawing = CreatePreviewImage(name, previewControl,
                            new FormattingStyleCollection[4] { pisc, isc, pisc_temp, isc_temp }, false,
                            itemSize, out hasPreview);
                        // hasPreview comes back true only for paragraph styles, so it is passed as
                        // isParagraphStyle and decides whether the item shows a ¶ mark.
                        StyleItem item = new StyleItem(name, drawing, hasPreview, showPreviewCheckBox.IsChecked.Value, this, i);
                        styles[i] = item;
                    }
                }
            }
            return styles;
        }

        /// <summary>
        /// Crops a GDI+ bitmap into a WPF BitmapImage. The source rectangle, given in 96-dpi
        /// pixels, is scaled to the bitmap's resolution. The passed bitmap is disposed here, so
        /// callers must not use it afterwards.
        /// </summary>
        private BitmapImage CreateBitmapImage(System.Drawing.Bitmap image, Int32Rect source)
        {
            BitmapImage bitmap = new BitmapImage();

            float hr = image.HorizontalResolution;
            float vr = image.VerticalResolution;

            // Each value is scaled by resolution / 96 and truncated. For example, on a 120-dpi
            // bitmap, X = 10 becomes 12.5 and then 12.
            Int32Rect bp = new Int32Rect(
            (int)ScaleToResolution(source.X, hr),
            (int)ScaleToResolution(source.Y, vr),
            (int)ScaleToResolution(source.Width, hr),
            (int)ScaleToResolution(source.Height, vr));

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                // The image is written as BMP into memory so BitmapImage can decode it from a
                // stream.
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                image.Dispose();
                ms.Position = 0;
                bitmap.BeginInit();
                bitmap.SourceRect = bp;
                bitmap.StreamSource = ms;
                // OnLoad decodes during EndInit, so the stream can be disposed when the using
                // block ends.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
            }

            return bitmap;
        }

        /// <summary>
        /// Renders one style as a preview drawing. It writes the sample text into m_obteZo, applies
        /// a copy of the style, trims the text to the first line, crops that line from a page image
        /// and draws it above a caption. hasPreview is true only when a paragraph style was found.
        /// m_obteZo is reset at the end so the next style starts clean.
        /// </summary>
        internal DrawingImage CreatePreviewImage(string style, ObteZo m_obteZo, 
            FormattingStyleCollection[] collections, bool isRtlUiCulture, 
            Size captionSize, out bool hasPreview)
        {
            string previewText = GetAcceleratorResourceString("LABEL_StylePreviewText");
            FormattingStyle fs = null;

            // The as casts yield null if an array slot holds the other collection type.
            ParagraphStyleCollection ParagraphStyles = collections[0] as ParagraphStyleCollection;
            InlineStyleCollection InlineStyles = collections[1] as InlineStyleCollection;

            ParagraphStyleCollection ParagraphStyles_temp = collections[2] as ParagraphStyleCollection;
            InlineStyleCollection InlineStyles_temp = collections[3] as InlineStyleCollection;

            PresentationSource source = PresentationSource.FromVisual(m_obteZo);

            Point dpi = new Point(96, 96);

            if (source != null)
            {
                dpi = source.CompositionTarget.TransformToDevice.Transform(dpi);
            }

            Typeface typeface = new Typeface("Arial");
            double fontSize = 11;
            Thickness captionMargin = new Thickness(4, 4, 4, 16);

            hasPreview = false;
            string baseStyle = null;
            bool hasText = true;

            // Replaces the control's contents with the sample text and selects it, so the style
            // applied later covers the whole sample.
            m_obteZo.Selection.Text = previewText;

            m_obteZo.SelectAll();

            try
            {
                // Paragraph styles are looked up first; inline styles are tried only when no
                // paragraph style has this name.
                ParagraphStyle ps = ParagraphStyles.GetItem(style);
                fs = ps;
                if (ps != null)
                {
                    hasPreview = true;
                    baseStyle = fs.BaseStyle;
                    // The copy zeroes all horizontal indents so the sample starts at the left text
                    // edge and the crop below finds it there.
                    ParagraphStyle previewStyle = new ParagraphStyle(fs as ParagraphStyle);
                    previewStyle.ParagraphFormat.HangingIndent = 0;
                    previewStyle.ParagraphFormat.LeftIndent = 0;
                    previewStyle.ParagraphFormat.RightIndent = 0;
                    // The copy is added to the preview control, so applying the style by name
                    // below resolves there.
                    ParagraphStyles_temp.Add(previewStyle);
                }
                else
                {
                    InlineStyle isy = InlineStyles.GetItem(style);
                    fs = isy;
                    if (isy != null)
                    {
                        baseStyle = fs.BaseStyle;
                        var a = 
                            new InlineStyle(fs as InlineStyle);
                        InlineStyles_temp.Add(a);
                    }
                }
            }
            catch { hasText = false; previewControl.ResetContents(); }

            DrawingVisual dv = new DrawingVisual();

            using (DrawingContext drawingContext = dv.RenderOpen())
            {
                // fs is null when the name matches neither kind of style; then only the name is
                // drawn. If the lookup threw after finding a style, fs is set but hasText is
                // false, and the sample keeps its default formatting.
                if (fs == null)
                {
                    // no preview available
                    DrawStyleName(drawingContext, isRtlUiCulture, style, captionSize);
                }
                else
                {
                    if (hasText)
                    {
                        m_obteZo.Selection.FormattingStyle = style;
                    }

                    // When the styled sample wraps, everything from the character before the
                    // second line's start onward is deleted, so one line remains.
                    if (m_obteZo.Lines.Count > 1)
                    {
                        m_obteZo.Selection.Start = m_obteZo.Lines[2].Start - 1;
                        m_obteZo.Selection.Length = m_obteZo.Text.Length;
                        m_obteZo.Selection.Text = "";
                    }
                    
                    // Paragraph styles get a ¶ prefix in the caption, matching the mark shown when
                    // previews are off.
                    FormattedText mainCaption = new FormattedText(
                        hasPreview ? "¶ " + style : style,
                        Thread.CurrentThread.CurrentUICulture,
                        isRtlUiCulture ? FlowDirection.RightToLeft : FlowDirection.LeftToRight,
                        typeface, fontSize,
                        SystemColors.WindowTextBrush);

                    FormattedText basedOnCaption = null;
                    double basedOnOffsetTop = 0;
                    double basedOnCaptionWith = 0;

                    // For right-to-left UI the base style name comes before the "based on" label,
                    // and for left-to-right it comes after.
                    if (baseStyle != null)
                    {
                        basedOnCaption = new FormattedText(
                             isRtlUiCulture ? (" (" + baseStyle + " " + GetAcceleratorResourceString("LABEL_BASEDON") + ")") : (" (" + GetAcceleratorResourceString("LABEL_BASEDON") + " " + baseStyle + ")"),
                            Thread.CurrentThread.CurrentUICulture,
                            isRtlUiCulture ? FlowDirection.RightToLeft : FlowDirection.LeftToRight,
                            typeface, fontSize - 1,
                            SystemColors.WindowTextBrush);

                        // The based-on caption is one point smaller. This offset centres it
                        // vertically against the main caption.
                        basedOnOffsetTop = mainCaption.Height / 2 - basedOnCaption.Height / 2;
                        basedOnCaptionWith = basedOnCaption.Width;
                    }

                    // calculate caption width
                    double width = Math.Max(
                        mainCaption.Width + basedOnCaptionWith + captionMargin.Left + captionMargin.Right,
                        captionSize.Width);

                    // get text bounds
                    Line line1 = m_obteZo.Lines[1];
                    // All values here are in twips. The crop reaches up from 567 twips above the
                    // first line's baseline, and its height is capped at 300 twips (20 px).
                    int textLeft = line1.TextBounds.Left;
                    int textTop = line1.Baseline - 567;
                    int height = Math.Min(300, textTop);
                    double calculatedWidth;

                    // calculate width for whitespaces
                    width = CalculatePreviewWidth(previewText, m_obteZo.TextChars,
                        width * 15, captionMargin.Left + captionMargin.Right,
                        out calculatedWidth) / 15;

                    // Twips become pixels by dividing by 15. For example, textTop = 1000 and
                    // height = 300 give Y = 700 / 15 = 46 and Height = 20. The width is the
                    // measured text width in pixels plus one.
                    Int32Rect sourceRect = new Int32Rect(
                        textLeft / 15,
                        (textTop - height) / 15,
                        (int)(calculatedWidth + 1),
                        height / 15);

                    // Renders page [1] of the preview document to a bitmap. CreateBitmapImage
                    // crops and disposes it.
                    DrawPreview(drawingContext, isRtlUiCulture, m_obteZo.GetPages()[1].GetImage(100, NorvoZo.Page.PageContent.All),
                        sourceRect, captionMargin, new Size(width, captionSize.Height),
                        mainCaption, basedOnCaption, basedOnOffsetTop);
                }
            }

            // Created after the using block closes the DrawingContext; only then does dv.Drawing
            // hold the recorded content.
            DrawingImage drawing = new DrawingImage(dv.Drawing);

            m_obteZo.ResetContents();

            return drawing;
        }

        /// <summary>
        /// Grows the drawing width, in twips, so the caption area holds the sample up to a word
        /// end. It walks each whitespace run and the string end, and measures from chars[1]'s left
        /// edge to the right edge of the character at the match index, plus the margins w. cw
        /// returns that text width divided by 15. With no characters, cw is 0 and width comes back
        /// unchanged.
        /// </summary>
        private double CalculatePreviewWidth(string s, TextCharCollection chars, double width, double w, out double cw)
        {
            cw = 0;

            if (chars.Count > 0)
            {
                // \s+ matches each run of whitespace, and $ adds one final match at the end of the
                // string, so the last word is measured too.
                Regex re = new System.Text.RegularExpressions.Regex(@"\s+|$");

                var matches = re.Matches(s);

                int x = chars[1].Bounds.Left;
                double ccw = 0;
                int tc = chars.Count;

                foreach (Match m in matches)
                {
                    // A match beyond the measured characters ends the walk. The result keeps at
                    // least the given width or the last measured extent plus one.
                    if (m.Index > tc)
                    {
                        cw = cw / 15;
                        return Math.Max(width, ccw + 1);
                    }

                    cw = chars[m.Index].Bounds.Right - x;

                    ccw = cw + w;

                    // At the first word end that does not fit, the width becomes that extent plus
                    // 15 twips (one pixel).
                    if (width < ccw)
                    {
                        cw = cw / 15;
                        return ccw + 15;
                    }
                }

                // Every word fitted, so the width stays as passed in, and cw holds the full text
                // width in pixels.
                cw = cw / 15;
            }

            return width;
        }

        /// <summary>
        /// Used when the name is neither a paragraph nor an inline style: it draws the bare name at
        /// 18 pt on a white box of the item size.
        /// </summary>
        private void DrawStyleName(DrawingContext drawingContext, bool isRtlUiCulture, string text, Size captionSize)
        {
            drawingContext.DrawRectangle(new SolidColorBrush(Colors.White), null,
               new Rect(0, 0, captionSize.Width, captionSize.Height));

            Typeface typeface = new Typeface("Arial");
            double fontSize = 18;

            FormattedText mainCaption = new FormattedText(
                text,
                Thread.CurrentThread.CurrentUICulture,
                isRtlUiCulture ? FlowDirection.RightToLeft : FlowDirection.LeftToRight,
                typeface, fontSize,
                SystemColors.WindowTextBrush);

            // Centres the text vertically. For example, a 48-pixel box and 21-pixel text give a
            // top of 13.5.
            double textOffsetTop = captionSize.Height / 2 - mainCaption.Height / 2;

            drawingContext.DrawText(mainCaption,
                new Point(4, textOffsetTop));
        }

        /// <summary>
        /// Draws a white background, the cropped sample at the top-left margin, then the caption
        /// along the bottom margin; with the margins used, that puts the caption at y = 48 − 16 =
        /// 32.
        /// </summary>
        private void DrawPreview(DrawingContext drawingContext,
            bool isRtlUiCulture, System.Drawing.Bitmap sourceImage,
            Int32Rect source, Thickness captionMargin,
            Size captionSize, FormattedText mainCaption,
            FormattedText basedOnCaption, double basedOnOffsetTop)
        {
            drawingContext.DrawRectangle(new SolidColorBrush(Colors.White), null, new Rect(0, 0, captionSize.Width, captionSize.Height));

            BitmapImage bitmap = CreateBitmapImage(sourceImage, source);

            // The image is drawn at its cropped pixel size, without scaling to fit the caption
            // width.
            drawingContext.DrawImage(bitmap,
                new Rect(captionMargin.Left, captionMargin.Top,
                source.Width, source.Height));

            drawingContext.DrawText(mainCaption,
                new Point(captionMargin.Left, captionSize.Height - captionMargin.Bottom));

            if (basedOnCaption != null)
            {
                // Placed 6 pixels after the main caption, shifted by the offset computed in
                // CreatePreviewImage.
                drawingContext.DrawText(basedOnCaption,
                    new Point(captionMargin.Left + mainCaption.Width + 6, captionSize.Height - captionMargin.Bottom + basedOnOffsetTop));
            }
        }

        /// <summary>
        /// Converts a 96-dpi value to the given resolution. For example, 10 at 144 dpi gives 15.
        /// </summary>
        private static double ScaleToResolution(double value, double resolution)
        {
            // The extreme values pass through unchanged instead of being multiplied.
            if (value == Double.MaxValue || value == Double.MinValue) return value;
            return value * (resolution / 96d);
        }

        /// <summary>
        /// Always reports a desired size of 200×60, whatever the items. The list's real size comes
        /// from its minimum size and the grid's star row.
        /// </summary>
        internal class StyleListBox : ListBox
        {
            /// <summary>
            /// Returning a fixed size stops a long style list from asking for its full height.
            /// </summary>
            protected override Size MeasureOverride(Size constraint)
            {
                return new Size(200, 60);
            }
        }

        /// <summary>
        /// One row of the style list. It shows either the rendered preview image, or the name with
        /// an optional ¶ mark, and keeps its creation index for the unsorted order.
        /// </summary>
        internal class StyleItem : ListBoxItem
        {
            /// <summary>
            /// Set while this item is the document's current style. The container style's triggers
            /// turn it into a blue border.
            /// </summary>
            public static readonly DependencyProperty IsSelectedStyleProperty =
                DependencyProperty.Register("IsSelectedStyle", typeof(bool),
                typeof(StyleItem),
                new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.AffectsRender));

            private Image previewImage = new Image();
            private TextBlock nameTextBlock = new TextBlock();
            private TextBlock paragraphMarkTextBlock = new TextBlock();
            private Grid layoutGrid = new Grid();
            private bool isPreviewShown;
            private StylesContentPanel panel;
            private string styleName;
            private int sortIndex;

            public bool IsStyleSelected
            {
                get
                { return (bool)GetValue(IsSelectedStyleProperty); }
                set
                { SetValue(IsSelectedStyleProperty, value); }
            }

            /// <summary>
            /// Swaps visibility between the image and the name-plus-mark pair. Nothing changes when
            /// the value is the same as before.
            /// </summary>
            internal bool IsPreviewShown
            {
                get
                {
                    return isPreviewShown;
                }
                set
                {
                    if (isPreviewShown != value)
                    {
                        isPreviewShown = value;

                        previewImage.Visibility = isPreviewShown ? Visibility.Visible : Visibility.Collapsed;
                        nameTextBlock.Visibility = isPreviewShown ? Visibility.Collapsed : Visibility.Visible;
                        paragraphMarkTextBlock.Visibility = isPreviewShown ? Visibility.Collapsed : Visibility.Visible;
                    }
                }
            }

            internal string StyleName
            {
                get
                {
                    return styleName;
                }
            }

            /// <summary>
            /// The field is set directly rather than through IsPreviewShown, because
            /// InitializeContent sets the starting visibilities itself.
            /// </summary>
            internal StyleItem(string name, DrawingImage preview, bool isParagraphStyle, bool showPreview,
                StylesContentPanel owner, int index)
            {
                HorizontalAlignment = HorizontalAlignment.Stretch;
                HorizontalContentAlignment = HorizontalAlignment.Stretch;

                isPreviewShown = showPreview;
                panel = owner;
                styleName = name;

                InitializeContent(name, preview, isParagraphStyle);

                sortIndex = index;
            }

            /// <summary>
            /// Any mouse button on the item applies its style to the document before the ListBox
            /// handles the click.
            /// </summary>
            protected override void OnMouseDown(MouseButtonEventArgs e)
            {
                panel.SelectStyleItem(this, true);
                base.OnMouseDown(e);
            }

            /// <summary>
            /// Builds a four-column grid: image, name, a star filler column, and the right-aligned
            /// ¶ mark. The filler pushes the mark to the right edge.
            /// </summary>
            private void InitializeContent(string name, DrawingImage preview, bool isParagraphStyle)
            {
                previewImage.Source = preview;
                previewImage.Visibility = isPreviewShown ? Visibility.Visible : Visibility.Collapsed;

                nameTextBlock.Text = name;
                nameTextBlock.Visibility = isPreviewShown ? Visibility.Collapsed : Visibility.Visible;

                // Inline styles leave the mark empty; the text block is still added so the columns
                // stay the same.
                if (isParagraphStyle)
                {
                    paragraphMarkTextBlock.Text = "¶";
                }
                paragraphMarkTextBlock.HorizontalAlignment = HorizontalAlignment.Stretch;
                paragraphMarkTextBlock.TextAlignment = TextAlignment.Right;
                paragraphMarkTextBlock.Visibility = isPreviewShown ? Visibility.Collapsed : Visibility.Visible;

                layoutGrid.Children.Add(previewImage);
                layoutGrid.Children.Add(nameTextBlock);
                layoutGrid.Children.Add(paragraphMarkTextBlock);

                layoutGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                layoutGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                layoutGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Star) });
                layoutGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

                Grid.SetColumn(previewImage, 0);
                Grid.SetColumn(nameTextBlock, 1);
                Grid.SetColumn(paragraphMarkTextBlock, 3);

                layoutGrid.Background = new SolidColorBrush(Colors.White);
                layoutGrid.HorizontalAlignment = HorizontalAlignment.Stretch;

                Content = layoutGrid;
            }

            /// <summary>
            /// Orders items by name or by the index they were created with. The panel flips the
            /// mode through SortAlphabetically.
            /// </summary>
            internal class StyleItemComparer : IComparer<StyleItem>
            {
                private bool sortAlphabetically;

                public int Compare(StyleItem x, StyleItem y)
                {
                    if (SortAlphabetically)
                    {
                        // String.CompareTo compares using the current culture.
                        return x.StyleName.CompareTo(y.StyleName);
                    }
                    else
                    {
                        // Reproduces the order of InputFormat.StyleNames at the time the items
                        // were created.
                        return x.sortIndex.CompareTo(y.sortIndex);
                    }
                }

                internal bool SortAlphabetically
                {
                    get
                    {
                        return sortAlphabetically;
                    }
                    set
                    {
                        sortAlphabetically = value;
                    }
                }
            }
        }
    }
}
