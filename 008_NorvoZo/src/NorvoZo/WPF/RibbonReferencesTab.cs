/*
 * Runs a WPF ribbon tab that edits the tables of contents, footnotes and paragraph structure
 * levels of the ObteZo object assigned through the ObteZo property. Assigning that property
 * unsubscribes from the previous object. It then subscribes to the new object's document, style,
 * table of contents and footnote events if its version level is at least 3, and recomputes the
 * control states. The TX_SERVER_TABLESOFCONTENTS_SUPPORTED flag set during that subscription gates
 * most later calls into the object. Click and focus handlers write user input to the current table
 * of contents, footnote collection, paragraph style or selection, and the event handlers and
 * RefreshRibbonState read the object's state back into the controls. Enablement combines the
 * object's CanEdit with where the input position is: main text, a table of contents, a footnote
 * reference mark, or a footnote, header/footer or text frame section.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using App.Automation;

namespace NorvoZo.WPF {
    #region RibbonReferencesTab
    /// <summary>
    /// <p>Implements a tab above the ribbon that includes footnotes and references options of <see cref="NorvoZo.ObteZo" />.</p>
    /// </summary>
    public partial class RibbonReferencesTab : RibbonTab {

        #region Designer
        
        /// <summary>
        /// Is used to compare and reset values of IList/IEnumerable comboboxes.
        /// </summary>
        string TX_COMBOBOX_INTERNAL_lastSelectedItemText;

        /// <summary>
        /// Set to true only by _ObteZo_RegisterEvents when the version level is 3 or more, and
        /// cleared by _ObteZo_UnregisterEvents. While it is false, no table of contents or footnote
        /// is read, the style list is not built, and the footnote and structure level groups stay
        /// disabled.
        /// </summary>
        bool TX_SERVER_TABLESOFCONTENTS_SUPPORTED;

        /// <summary>
        /// Device pixels per inch, starting at the 96 DPI baseline. RibbonReferencesTab_Loaded
        /// replaces it with the monitor's actual value.
        /// </summary>
        Point DPI = new Point(96, 96);

        /// <summary>
        /// Supplies the key tip, header, default title and message box texts from the resources
        /// tied to the ObteZoCore type.
        /// </summary>
        ResourceManager ResourceManager = new ResourceManager(typeof(ObteZoCore));

        /// <summary>
        /// Describes the ribbon's SelectedItem property. It lets this tab be told when the user
        /// switches ribbon tabs, so the controls can be refreshed when this tab comes to the front.
        /// </summary>
        DependencyPropertyDescriptor DPDescriptor = DependencyPropertyDescriptor.FromProperty(Selector.SelectedItemProperty, typeof(Ribbon));

        /// <summary>
        /// Initializes the new instance of RibbonReferencesTab.
        /// </summary>
        public RibbonReferencesTab() {
            // The markup must be loaded first, because the next calls set properties on this tab
            // and on its groups.
            InitializeComponent();
            KeyTip = ResourceManager.GetString("KEYTIP_ReferencesTab");
            Header = ResourceManager.GetString("HEADER_RibbonReferencesTab");
            RibbonTabHelper.SetRibbonGroupsItemsText(this);
            // DPI scaling needs a presentation source, and that exists only after the tab is in a
            // visual tree, so scaling waits for Loaded.
            Loaded += RibbonReferencesTab_Loaded;
        }

        #endregion

        ObteZo _ObteZo;

        internal ObteZo ObteZo {
            get { return _ObteZo; }
            set {
                // The old object is detached first, while _ObteZo still refers to it, because
                // _ObteZo_UnregisterEvents works through that field.
                if (_ObteZo != null) {
                    _ObteZo_UnregisterEvents();
                }
                _ObteZo = value;
                if (_ObteZo != null) {
                    _ObteZo_RegisterEvents();
                    // Registration above has already refreshed every group. These lines compute
                    // the table of contents and style state a second time from the same object.
                    bool isMainText = _ObteZo.TextParts.GetItem() is MainText;
                    TableOfContents tableOfContents = TX_SERVER_TABLESOFCONTENTS_SUPPORTED ? _ObteZo.TablesOfContents.GetItem() : null;
                    _TOC_SetIsEnabled(tableOfContents != null, isMainText);
                    _TOC_SetProperties(tableOfContents, isMainText);
                    _RTF_STYLE_Update();
                }
            }
        }

        void _ObteZo_RegisterEvents() {
            // With a version level below 3, no document events are subscribed and the flag stays
            // false. The ribbon selection hook and RefreshRibbonState below still run, so the
            // groups show as disabled.
            if ((int)_ObteZo.GetVersionInfo().Level >= 3) {
                TX_SERVER_TABLESOFCONTENTS_SUPPORTED = true;
                _ObteZo.DocumentLoaded += _ObteZo_DocumentLoaded;
                _ObteZo.ContentsReset += _ObteZo_ContentsReset;
                _ObteZo.InputFormat.StyleNamesChanged += _ObteZo_InputFormat_StyleNamesChanged;
                _ObteZo.InputFormat.StyleNameChanged += _ObteZo_InputFormat_StyleNameChanged;
                _ObteZo.InputParagraphChanged += _ObteZo_InputParagraphChanged;
                _ObteZo.ParagraphFormatChanged += _ObteZo_ParagraphFormatChanged;
                _ObteZo.TableOfContentsEntered += _ObteZo_TableOfContentsEntered;
                _ObteZo.TableOfContentsLeft += _ObteZo_TableOfContentsLeft;
                _ObteZo.TableOfContentsDeleted += _ObteZo_TableOfContentsDeleted;
                _ObteZo.FormattingStyleListChanged += _ObteZo_FormattingStyleListChanged;
                _ObteZo.FormattingStyleChanged += _ObteZo_FormattingStyleChanged;
                _ObteZo.PropertyChanged += _ObteZo_PropertyChanged;
                _ObteZo.FootnoteCreated += _ObteZo_FootnoteCreated;
                _ObteZo.FootnoteDeleted += _ObteZo_FootnoteDeleted;
                _ObteZo.FootnoteReferenceMarkEntered += _ObteZo_FootnoteReferenceMarkEntered;
                _ObteZo.FootnoteReferenceMarkLeft += _ObteZo_FootnoteReferenceMarkLeft;
                _ObteZo.MainTextActivated += _ObteZo_MainTextActivated;
                _ObteZo.FootnoteSectionActivated += _ObteZo_FootnoteSectionActivated;
                // Activating headers/footers and text frames reuses the footnote section handler,
                // because all three leave the main text and should disable the same groups.
                _ObteZo.HeaderFooterActivated += _ObteZo_FootnoteSectionActivated;
                _ObteZo.TextFrameActivated += _ObteZo_FootnoteSectionActivated;
            }
            // Watching the ribbon's SelectedItem brings the tab up to date each time it is
            // reselected, as well as when document events arrive.
            DPDescriptor.AddValueChanged(Ribbon, Ribbon_SelectedItemChanged);
            // This needs _ObteZo to be non-null, which the ObteZo setter guarantees
            // before calling.
            RefreshRibbonState();
        }

        void _ObteZo_UnregisterEvents() {
            // Unsubscribes only when the flag shows that _ObteZo_RegisterEvents actually
            // subscribed. The flag is cleared here so the next object starts out as unsupported
            // until it is checked.
            if (TX_SERVER_TABLESOFCONTENTS_SUPPORTED) {
                TX_SERVER_TABLESOFCONTENTS_SUPPORTED = false;
                _ObteZo.DocumentLoaded -= _ObteZo_DocumentLoaded;
                _ObteZo.ContentsReset -= _ObteZo_ContentsReset;
                _ObteZo.InputFormat.StyleNamesChanged -= _ObteZo_InputFormat_StyleNamesChanged;
                _ObteZo.InputFormat.StyleNameChanged -= _ObteZo_InputFormat_StyleNameChanged;
                _ObteZo.InputParagraphChanged -= _ObteZo_InputParagraphChanged;
                _ObteZo.ParagraphFormatChanged -= _ObteZo_ParagraphFormatChanged;
                _ObteZo.TableOfContentsEntered -= _ObteZo_TableOfContentsEntered;
                _ObteZo.TableOfContentsLeft -= _ObteZo_TableOfContentsLeft;
                _ObteZo.TableOfContentsDeleted -= _ObteZo_TableOfContentsDeleted;
                _ObteZo.FormattingStyleListChanged -= _ObteZo_FormattingStyleListChanged;
                _ObteZo.FormattingStyleChanged -= _ObteZo_FormattingStyleChanged;
                _ObteZo.PropertyChanged -= _ObteZo_PropertyChanged;
                _ObteZo.FootnoteCreated -= _ObteZo_FootnoteCreated;
                _ObteZo.FootnoteDeleted -= _ObteZo_FootnoteDeleted;
                _ObteZo.FootnoteReferenceMarkEntered -= _ObteZo_FootnoteReferenceMarkEntered;
                _ObteZo.FootnoteReferenceMarkLeft -= _ObteZo_FootnoteReferenceMarkLeft;
                _ObteZo.MainTextActivated -= _ObteZo_MainTextActivated;
                _ObteZo.FootnoteSectionActivated -= _ObteZo_FootnoteSectionActivated;
                _ObteZo.HeaderFooterActivated -= _ObteZo_FootnoteSectionActivated;
                _ObteZo.TextFrameActivated -= _ObteZo_FootnoteSectionActivated;
            }
            DPDescriptor.RemoveValueChanged(Ribbon, Ribbon_SelectedItemChanged);
        }

        void RibbonReferencesTab_Loaded(object sender, RoutedEventArgs e) {
            // FromVisual returns null while the tab is not connected to a window. In that case
            // scaling is skipped and DPI keeps its 96 default.
            PresentationSource source = PresentationSource.FromVisual(this);
            if (source != null) {
                // Transforming the 96,96 baseline through the device matrix gives the effective
                // DPI. For example, at 150 percent display scaling the result is 144,144. Only the
                // X value is passed on.
                DPI = source.CompositionTarget.TransformToDevice.Transform(new Point(96, 96));
                DPResize(DPI.X);
            }
            StructureLevelListBox.Height = StructureLevelListBox.MeasureItemHeight();
        }

        void Ribbon_SelectedItemChanged(object sender, EventArgs e) {
            // Other tabs becoming selected are ignored. Without an assigned object there is
            // nothing to read.
            if ((Ribbon.SelectedItem == this) && (_ObteZo != null)) {
                bool isMainText = _ObteZo.TextParts.GetItem() is MainText;
                TableOfContents tableOfContents = TX_SERVER_TABLESOFCONTENTS_SUPPORTED ? _ObteZo.TablesOfContents.GetItem() : null;
                _TOC_SetIsEnabled(tableOfContents != null, isMainText);
                _TOC_SetProperties(tableOfContents, isMainText);
                _RTF_STYLE_Update();
                // This repeats RefreshRibbonState, except that the footnote is tested with a null
                // check in one expression.
                bool hasFootnote = TX_SERVER_TABLESOFCONTENTS_SUPPORTED ? _ObteZo.Footnotes.GetItem() != null : false;
                _FOOTNOTES_SetRibbonIsEnabled(hasFootnote, !isMainText);
            }
        }

        void _ObteZo_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Only edit permission changes affect this tab, because every group's IsEnabled
            // includes CanEdit.
            if (e.PropertyName == "CanEdit") {
                RefreshRibbonState();
            }
        }

        void TableOfContents_Insert_Handler(object sender, RoutedEventArgs e) {
            if (_ObteZo != null) {
                // The dialog result is ignored here. Table of contents state is picked up through
                // the object's events, or on the next refresh.
                _ObteZo.TableOfContentsDialog();
            }
        }

        void TableOfContents_Delete_Handler(object sender, RoutedEventArgs e) {
            if (_ObteZo != null) {
                TableOfContents toc = TX_SERVER_TABLESOFCONTENTS_SUPPORTED ? _ObteZo.TablesOfContents.GetItem() : null;
                if (toc != null) {
                    _ObteZo.TablesOfContents.Remove(toc);
                }
            }
        }

        void TableOfContents_Update_Handler(object sender, RoutedEventArgs e) {
            if (_ObteZo != null) {
                TableOfContents toc = TX_SERVER_TABLESOFCONTENTS_SUPPORTED ? _ObteZo.TablesOfContents.GetItem() : null;
                if (toc != null) {
                    // ContentsNotFound is the only Update result that is reported, as an
                    // information message box with resource texts. All other results pass
                    // silently.
                    if (toc.Update() == TableOfContentsCollection.AddResult.ContentsNotFound) {
                        MessageBox.Show(ResourceManager.GetString("MSG_TOC_NO_CONTENTS"), ResourceManager.GetString("MSG_TOC_NO_CONTENTS_CAPTION"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
            }
        }

        void TableOfContents_Modify_Handler(object sender, RoutedEventArgs e) {
            // The dialog opens first. The property controls are reloaded only if the user confirms
            // with OK.
            if (_ObteZo != null && _ObteZo.TableOfContentsDialog() == DialogResult.OK) {
                TableOfContents toc = TX_SERVER_TABLESOFCONTENTS_SUPPORTED ? _ObteZo.TablesOfContents.GetItem() : null;
                if (toc != null) {
                    _TOC_SetProperties(toc);
                }
            }
        }

        void TextBox_KeyDown(object sender, KeyEventArgs e) {
            Key key = e.Key;
            // Backspace, Tab and the top-row and keypad digits pass through to the text box, so
            // only digits can be typed. The minus sign, letters, Delete and arrow keys all fall
            // into the final branch and are swallowed.
            if (key == Key.Back || key == Key.Tab ||
                (key >= Key.D0 && key <= Key.D9) || (key >= Key.NumPad0 && key <= Key.NumPad9)) {
                e.Handled = false;
                return;
            }
            else if (key == Key.Return) {
                // Return commits only the footnote start number box. In the structure level and
                // other boxes, Return is left unhandled, and the value is applied when keyboard
                // focus leaves.
                if (sender == StartNumberTextBox) {
                    _FOOTNOTES_UpdateStartNumber();
                }
                return;
            }
            else {
                e.Handled = true;
                return;
            }
        }

        void TXITEM_TOCMinimumStructureLevel_TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            if (_ObteZo != null) {
                TableOfContents toc = TX_SERVER_TABLESOFCONTENTS_SUPPORTED ? _ObteZo.TablesOfContents.GetItem() : null;
                if (toc != null) {
                    short level;
                    // The old level is saved before parsing, so the text box can be restored if
                    // the text does not fit a short or the table of contents rejects it.
                    short oldValue = toc.MinimumStructureLevel;
                    if (short.TryParse((sender as TextBox).Text, out level)) {
                        try {
                            // If the setter throws, the text box is reset to the saved level
                            // before the exception is rethrown, so the box does not keep showing a
                            // value that was never applied.
                            toc.MinimumStructureLevel = level;
                        }catch(Exception ex) {
                            (sender as TextBox).Text = oldValue.ToString();
                            throw ex;
                        }
                    }
                    else {
                        (sender as TextBox).Text = oldValue.ToString();
                    }
                }
            }
        }

        void TXITEM_TOCMaximumStructureLevel_TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            if (_ObteZo != null) {
                TableOfContents toc = TX_SERVER_TABLESOFCONTENTS_SUPPORTED ? _ObteZo.TablesOfContents.GetItem() : null;
                if (toc != null) {
                    short level;
                    // Same validation as the minimum level box: save the current value, parse as
                    // short, and restore the text on a parse failure or on an exception from the
                    // setter.
                    short oldValue = toc.MaximumStructureLevel;
                    if (short.TryParse((sender as TextBox).Text, out level)) {
                        try {
                            toc.MaximumStructureLevel = level;
                        } catch (Exception ex) {
                            (sender as TextBox).Text = oldValue.ToString();
                            throw ex;
                        }
                    }
                    else {
                        (sender as TextBox).Text = oldValue.ToString();
                    }
                }
            }
        }

        void TOCCreateHyperlinks_Handler(object sender, RoutedEventArgs e) {
            if (_ObteZo != null) {
                TableOfContents toc = TX_SERVER_TABLESOFCONTENTS_SUPPORTED ? _ObteZo.TablesOfContents.GetItem() : null;
                if (toc != null) {
                    // IsChecked.Value assumes the toggle is never in its indeterminate, null
                    // state.
                    toc.HasLinks = CreateHyperlinksToggle.IsChecked.Value;
                }
            }
        }

        void TXITEM_TOCTitle_TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            if (_ObteZo != null) {
                TableOfContents toc = TX_SERVER_TABLESOFCONTENTS_SUPPORTED ? _ObteZo.TablesOfContents.GetItem() : null;
                if (toc != null) {
                    // The title is taken as typed. An empty text box sets an empty title.
                    toc.Title = (sender as TextBox).Text;
                }
            }
        }

        void TOCShowPageNumbers_Handler(object sender, RoutedEventArgs e) {
            if (_ObteZo != null) {
                bool value = ShowPageNumbersToggle.IsChecked.Value;
                // The right-align toggle is enabled or disabled from the page number toggle even
                // when no table of contents exists, so the two controls stay consistent in the UI.
                RightAlignPageNumbersToggle.IsEnabled = value;
                TableOfContents toc = TX_SERVER_TABLESOFCONTENTS_SUPPORTED ? _ObteZo.TablesOfContents.GetItem() : null;
                if (toc != null) {
                    toc.HasPageNumbers = value;
                }
            }
        }

        [Obfuscation(Exclude = true)]
        void TXITEM_TOCRightAlignPageNumbers_Handler(object sender, RoutedEventArgs e) {
            if (_ObteZo != null) {
                TableOfContents toc = TX_SERVER_TABLESOFCONTENTS_SUPPORTED ? _ObteZo.TablesOfContents.GetItem() : null;
                if (toc != null) {
                    // The toggle's checked state is copied straight into the table of contents'
                    // right-aligned page number setting.
                    toc.HasRightAlignedPageNumbers = RightAlignPageNumbersToggle.IsChecked.Value;
                }
            }
        }

        internal void ApplyStyleStructureLevel(StructureLevelSelector e) {
            if (e != null) {
                // The embedded assignment stores the new level name and compares it with the value
                // saved by CaptureStyleLevel. The style is changed only if the name differs. For
                // example, if a selector is captured showing level name A and then applied with A
                // again, nothing is written. If nothing was captured, the field is null, so any
                // name counts as a change.
                if (_ObteZo != null && TX_COMBOBOX_INTERNAL_lastSelectedItemText != (TX_COMBOBOX_INTERNAL_lastSelectedItemText = e.SelectedLevelName.ToString())) {
                    // The selector's Tag holds the paragraph style name that
                    // _RTF_STYLE_CreateItems put there. The selected index becomes the style's
                    // structure level before Apply commits it to the document.
                    ParagraphStyle paragraphStyle = _ObteZo.ParagraphStyles.GetItem(e.Tag.ToString());
                    paragraphStyle.ParagraphFormat.StructureLevel = e.SelectedIndex;
                    paragraphStyle.Apply();
                }
                // Index 0 clears the selector's displayed text, matching how
                // _RTF_STYLE_CreateItems shows styles whose level is 0.
                if(e.SelectedIndex == 0) {
                    e.SelectedText = null;
                }
            }
            // Resetting the field after every apply means the next comparison has to start from a
            // fresh CaptureStyleLevel call.
            TX_COMBOBOX_INTERNAL_lastSelectedItemText = null;
        }

        internal void CaptureStyleLevel(StructureLevelSelector e) {
            // Must run before ApplyStyleStructureLevel on the same selector; it records the level
            // name shown before the user changes it.
            TX_COMBOBOX_INTERNAL_lastSelectedItemText = e.SelectedLevelName.ToString();
        }

        void RibbonMenuItemParagraphLevel_Click(object sender, RoutedEventArgs e) {
            RibbonMenuItemParagraphLevel_OnClick(sender as RibbonMenuItem);
        }

        void RibbonMenuItemParagraphLevel_OnClick(RibbonMenuItem Sender) {
            if (_ObteZo != null) {
                // Only the clicked item is checked here. RTF_STYLE_SelectItem recomputes the check
                // on every item whenever it runs.
                Sender.IsChecked = true;
                // The menu item's Tag must contain an integer level. int.Parse throws on anything
                // else.
                int sl = int.Parse(Sender.Tag.ToString());
                _ObteZo.Selection.ParagraphFormat.StructureLevel = sl;
            }
        }

        void InsertFootnote_Click(object sender, RoutedEventArgs e) {
            if (_ObteZo != null) {
                // Inserts an empty-text footnote. The second argument is passed as true.
                _ObteZo.Footnotes.Add(new Footnote(string.Empty), true);
            }
        }

        void DeleteFootnote_Click(object sender, RoutedEventArgs e) {
            if (_ObteZo != null) {
                // GetItem with no argument returns the footnote at the current position, or null
                // when there is none, in which case the click does nothing.
                Footnote footnote = _ObteZo.Footnotes.GetItem();
                if (footnote != null) {
                    _ObteZo.Footnotes.Remove(footnote);
                }
            }
        }

        void EditFootnote_Click(object sender, RoutedEventArgs e) {
            if (_ObteZo != null) {
                Footnote footnote = _ObteZo.Footnotes.GetItem();
                if (footnote != null) {
                    footnote.Edit();
                }
            }
        }

        void PreviousFootnote_Click(object sender, RoutedEventArgs e) {
            if (_ObteZo != null) {
                // GetItem(false) is used for the previous button and GetItem(true) for the next
                // one. The found footnote is scrolled into view, and a null result means there is
                // nothing in that direction.
                Footnote footnote = _ObteZo.Footnotes.GetItem(false);
                if (footnote != null) {
                    footnote.ScrollTo();
                }
            }
        }

        void NextFootnote_Click(object sender, RoutedEventArgs e) {
            if (_ObteZo != null) {
                Footnote footnote = _ObteZo.Footnotes.GetItem(true);
                if (footnote != null) {
                    footnote.ScrollTo();
                }
            }
        }

        void RibbonToggleButton_Click(object sender, RoutedEventArgs e) {
            if (_ObteZo != null) {
                // An unchecked toggle, or one in the null state, both map to Normal. Only a
                // definite checked state turns on HighlightTextAndMarkers.
                HighlightMode mode = !HighlightFootnoteMarksButton.IsChecked.HasValue || !HighlightFootnoteMarksButton.IsChecked.Value ? HighlightMode.Normal : HighlightMode.HighlightTextAndMarkers;
                _ObteZo.Footnotes.HighlightMode = mode;
            }

        }

        void TXITEM_FootnotesStartNumber_TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            _FOOTNOTES_UpdateStartNumber();
        }

        void _FOOTNOTES_UpdateStartNumber() {
            int startNumber;
            // Text that does not parse as an int is left as typed, and nothing is written to the
            // footnotes.
            if (int.TryParse(StartNumberTextBox.Text, out startNumber)) {
                // Start numbers below 1 are refused: typing 0 puts the current start number back
                // in the box, or 1 if no object is assigned. A value such as 5 is written through
                // _FOOTNOTES_SetStartNumber.
                if (startNumber < 1) {
                    int currentStartNumber = _ObteZo != null ? _ObteZo.Footnotes.StartNumber : 1;
                    StartNumberTextBox.Text = currentStartNumber.ToString();
                }
                else {
                    _FOOTNOTES_SetStartNumber(startNumber);
                }
            }
        }

        void _FOOTNOTES_SetStartNumber(int StartNumber) {
            if (_ObteZo != null) {
                _ObteZo.Footnotes.StartNumber = StartNumber;
            }
        }

        void RibbonMenuItemNumberFormat_Click(object sender, RoutedEventArgs e) {
            RibbonMenuItem item = sender as RibbonMenuItem;
            // The menu acts like a radio group: only the clicked item stays checked.
            foreach (RibbonMenuItem mnuItem in NumberFormatMenuButton.Items) {
                mnuItem.IsChecked = mnuItem == item;
            }
            int n;
            // Each item's Tag holds the integer value of a NumberFormat member, which is cast
            // directly. _FOOTNOTES_SetNumberFormat relies on the same encoding in reverse.
            if (_ObteZo != null && int.TryParse(item.Tag.ToString(), out n)) {
                _ObteZo.Footnotes.NumberFormat = (NumberFormat)n;
            }
        }

        void _ObteZo_TableOfContentsEntered(object sender, TableOfContentsEventArgs e) {
            _ObteZo_TableOfContentsEntered(e);
        }

        void _ObteZo_TableOfContentsEntered(TableOfContentsEventArgs TableOfContentsEventArgs) {
            // Entering a table of contents means the input position is in main text, so the group
            // is enabled. The TOC carried by the event fills the property controls.
            _TOC_SetIsEnabled(true, true);
            _TOC_SetProperties(TableOfContentsEventArgs.TableOfContents);
        }

        void _ObteZo_TableOfContentsLeft(object sender, TableOfContentsEventArgs e) {
            _ObteZo_TableOfContentsLeft();
        }

        void _ObteZo_TableOfContentsLeft() {
            // Leaving the table of contents also counts as main text. Insert becomes available,
            // and the property controls return to their defaults.
            _TOC_SetIsEnabled(false, true);
            _TOC_SetProperties(null, true);
        }

        void _ObteZo_TableOfContentsDeleted(object sender, TableOfContentsEventArgs e) {
            // A deleted table of contents is treated exactly like leaving one.
            _ObteZo_TableOfContentsLeft();
        }

        void _ObteZo_FormattingStyleListChanged(object sender, EventArgs e) {
            // The style list is rebuilt first, so the input style name can then be matched against
            // the new selectors.
            _RTF_STYLE_CreateItems();
            _RTF_STYLE_SelectItem_InputStyleName();
        }

        void _ObteZo_FormattingStyleChanged(object sender, EventArgs e) {
            _RTF_STYLE_CreateItems();
            _RTF_STYLE_SelectItem_InputStyleName();
        }

        void _ObteZo_FootnoteCreated(object sender, FootnoteEventArgs e) {
            // Called with UnconditionalActivation left true, so Insert, Delete and Edit are all
            // disabled until the position is reported again.
            _FOOTNOTES_SetRibbonIsEnabled(true);
        }

        void _ObteZo_FootnoteDeleted(object sender, FootnoteEventArgs e) {
            // With both flags false, Insert is enabled and Delete and Edit are disabled, the same
            // as leaving a reference mark.
            _FOOTNOTES_SetRibbonIsEnabled(false, false);
        }

        void _ObteZo_FootnoteReferenceMarkEntered(object sender, FootnoteEventArgs e) {
            // A reference mark under the input position disables Insert and enables Delete and
            // Edit.
            _FOOTNOTES_SetRibbonIsEnabled(true, false);
        }

        void _ObteZo_FootnoteReferenceMarkLeft(object sender, FootnoteEventArgs e) {
            _FOOTNOTES_SetRibbonIsEnabled(false, false);
        }

        void _ObteZo_MainTextActivated(object sender, EventArgs e) {
            // No flag check is needed here, because this handler is subscribed only when the
            // version level set the flag.
            TableOfContents tableOfContents = _ObteZo.TablesOfContents.GetItem();
            _TOC_SetIsEnabled(tableOfContents != null);
            _TOC_SetProperties(tableOfContents);
            _FOOTNOTES_SetRibbonIsEnabled(_ObteZo != null && _ObteZo.Footnotes.GetItem() != null, false);
        }

        void _ObteZo_FootnoteSectionActivated(object sender, EventArgs e) {
            // Passing only false keeps UnconditionalActivation true, so all three footnote buttons
            // are disabled. The table of contents group is disabled with the Enabled argument set
            // to false.
            _FOOTNOTES_SetRibbonIsEnabled(false);
            _TOC_SetIsEnabled(false, false);
            _TOC_SetProperties(null, false);
        }

        void DPResize(double dpi) {
            // The tab's items, together with the five NoSmallImageItems values, are passed to
            // ResourceProvider.DP_Convert with the horizontal DPI. The next call passes the seven
            // large table of contents and footnote buttons with the same DPI.
            ResourceProvider.DP_Convert(Items, System.Enum.GetValues(typeof(NoSmallImageItems)), dpi);
            ResourceProvider.DP_Convert(new FrameworkElement[] { InsertTableOfContentsButton, DeleteTableOfContentsButton, UpdateTableOfContentsButton, ModifyTableOfContentsButton, InsertFootnoteButton, DeleteFootnoteButton, EditFootnoteButton }, dpi);
        }

        /// <summary>
        /// This requires a non-null _ObteZo and dereferences it without a check.
        /// </summary>
        internal void RefreshRibbonState() {
            // Only MainText counts as main text. Footnotes, headers/footers and text frames
            // disable table of contents editing.
            bool isMainText = _ObteZo.TextParts.GetItem() is MainText;
            TableOfContents tableOfContents = TX_SERVER_TABLESOFCONTENTS_SUPPORTED ? _ObteZo.TablesOfContents.GetItem() : null;
            _TOC_SetIsEnabled(tableOfContents != null, isMainText);
            _TOC_SetProperties(tableOfContents, isMainText);
            _RTF_STYLE_Update();
            Footnote footnote = TX_SERVER_TABLESOFCONTENTS_SUPPORTED ? _ObteZo.Footnotes.GetItem() : null;
            // The second argument is true outside main text, which disables Insert, Delete and
            // Edit. In main text with no footnote under the input position, the call is (false,
            // false) and only Insert is enabled.
            _FOOTNOTES_SetRibbonIsEnabled(footnote != null, !isMainText);
        }

        void _TOC_SetIsEnabled(bool IsEnabled, bool Enabled = true) {
            // The first argument means a table of contents is present. AND-ing it with CanEdit
            // makes a read-only document look as if none exists.
            IsEnabled &= _ObteZo.CanEdit;
            // Insert is offered only where no table of contents exists and the version supports
            // them. Delete, Update and Modify follow the reverse rule.
            InsertTableOfContentsButton.IsEnabled = !IsEnabled && TX_SERVER_TABLESOFCONTENTS_SUPPORTED;
            DeleteTableOfContentsButton.IsEnabled = IsEnabled;
            UpdateTableOfContentsButton.IsEnabled = IsEnabled;
            ModifyTableOfContentsButton.IsEnabled = IsEnabled;
            // The whole group depends on edit permission and on being in main text. It ignores
            // whether a table of contents is present, so Insert can stay reachable.
            TableOfContentsGroup.IsEnabled = _ObteZo.CanEdit && Enabled;
        }

        void _RTF_STYLE_Update() {
            // Below version level 3 the style list and level menu are not touched, and the group
            // below ends up disabled.
            if (TX_SERVER_TABLESOFCONTENTS_SUPPORTED) {
                _RTF_STYLE_CreateItems();
                RTF_STYLE_SelectItem();
            }
            ParagraphStructureLevelsGroup.IsEnabled = TX_SERVER_TABLESOFCONTENTS_SUPPORTED && _ObteZo.CanEdit;
        }

        void _FOOTNOTES_SetRibbonIsEnabled(bool ActivateFootnoteGroup, bool UnconditionalActivation = true) {
            // The assignment inside the condition sets the group's IsEnabled and also decides
            // whether the buttons inside are updated. With the group disabled, they keep their
            // last state.
            if (FootnotesGroup.IsEnabled = _ObteZo.CanEdit && TX_SERVER_TABLESOFCONTENTS_SUPPORTED) {
                // Insert is enabled only when both flags are false. If either is true, the
                // inverted setter disables it.
                _FOOTNOTES_SetRibbonIsEnabled_InsertFootnote(ActivateFootnoteGroup | UnconditionalActivation);
                // Delete and Edit need a footnote under the input position and a call that is not
                // unconditional. For example, (true, false) enables them, while (true) alone does
                // not.
                _FOOTNOTES_SetRibbonIsEnabled_DeleteFootnote(ActivateFootnoteGroup && !UnconditionalActivation);
                _FOOTNOTES_SetRibbonIsEnabled_EditFootnote(ActivateFootnoteGroup && !UnconditionalActivation);

                // Previous and Next depend only on whether the document has any footnote, not on
                // where the input position is.
                bool footnotesAvailable = _ObteZo.Footnotes.Count > 0;

                _FOOTNOTES_SetRibbonIsEnabled_PreviousFootnote(footnotesAvailable);
                _FOOTNOTES_SetRibbonIsEnabled_NextFootnote(footnotesAvailable);
                _FOOTNOTES_SetHighlightMode();
                _FOOTNOTES_SetStartNumber();
                _FOOTNOTES_SetNumberFormat();
            }
        }

        void _FOOTNOTES_SetRibbonIsEnabled_InsertFootnote(bool IsEnabled) {
            // The argument is inverted, unlike the other setters: passing true disables Insert.
            InsertFootnoteButton.IsEnabled = !IsEnabled;
        }

        void _FOOTNOTES_SetRibbonIsEnabled_DeleteFootnote(bool IsEnabled) {
            DeleteFootnoteButton.IsEnabled = IsEnabled;
        }

        void _FOOTNOTES_SetRibbonIsEnabled_EditFootnote(bool IsEnabled) {
            EditFootnoteButton.IsEnabled = IsEnabled;
        }

        void _FOOTNOTES_SetRibbonIsEnabled_NextFootnote(bool IsEnabled) {
            NextFootnoteButton.IsEnabled = IsEnabled;
        }

        void _FOOTNOTES_SetRibbonIsEnabled_PreviousFootnote(bool IsEnabled) {
            PreviousFootnoteButton.IsEnabled = IsEnabled;
        }

        void _FOOTNOTES_SetHighlightMode() {
            if (TX_SERVER_TABLESOFCONTENTS_SUPPORTED) {
                // The toggle is checked only for HighlightTextAndMarkers. Every other highlight
                // mode shows as unchecked.
                HighlightFootnoteMarksButton.IsChecked = _ObteZo.Footnotes.HighlightMode == HighlightMode.HighlightTextAndMarkers;
            }
        }

        void _FOOTNOTES_SetStartNumber() {
            if (TX_SERVER_TABLESOFCONTENTS_SUPPORTED) {
                StartNumberTextBox.Text = _ObteZo.Footnotes.StartNumber.ToString();
            }
        }

        void _FOOTNOTES_SetNumberFormat() {
            if (TX_SERVER_TABLESOFCONTENTS_SUPPORTED) {
                // The enum's integer value is compared as text with each menu item's Tag, matching
                // the encoding read by RibbonMenuItemNumberFormat_Click.
                string val = ((int)_ObteZo.Footnotes.NumberFormat).ToString();
                foreach (RibbonMenuItem mnuItem in NumberFormatMenuButton.Items) {
                    mnuItem.IsChecked = (mnuItem.Tag.ToString() == val);
                }
            }
        }

        /// <summary>
        /// Names every control of the tab in group order, with each number format and paragraph
        /// level entry placed right after the menu that holds it.
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal enum InternalRibbonItem {
            TXITEM_FootnotesGroup,
            TXITEM_InsertFootnote,
            TXITEM_DeleteFootnote,
            TXITEM_EditFootnote,
            TXITEM_PreviousFootnote,
            TXITEM_NextFootnote,
            TXITEM_HighlightFootnoteMarks,
            TXITEM_FootnotesStartNumber,
            TXITEM_FootnotesNumberFormat,
            TXITEM_FootnotesNumberFormat_ArabicNumbers,
            TXITEM_FootnotesNumberFormat_Letters,
            TXITEM_FootnotesNumberFormat_CapitalLetters,
            TXITEM_FootnotesNumberFormat_RomanNumbers,
            TXITEM_FootnotesNumberFormat_SmallRomanNumbers,
            TXITEM_TableOfContentsGroup,
            TXITEM_InsertTableOfContents,
            TXITEM_DeleteTableOfContents,
            TXITEM_UpdateTableOfContents,
            TXITEM_ModifyTableOfContents,
            TXITEM_TableOfContentsPropertiesGroup,
            TXITEM_TOCMinimumStructureLevel,
            TXITEM_TOCMaximumStructureLevel,
            TXITEM_TOCCreateHyperlinks,
            TXITEM_TOCTitle,
            TXITEM_TOCShowPageNumbers,
            TXITEM_TOCRightAlignPageNumbers,
            TXITEM_ParagraphStructureLevelsGroup,
            TXITEM_StructureLevelStyles,
            TXITEM_AddParagraph,
            TXITEM_AddParagraphBodyText,
            TXITEM_AddParagraphLevel1,
            TXITEM_AddParagraphLevel2,
            TXITEM_AddParagraphLevel3,
            TXITEM_AddParagraphLevel4,
            TXITEM_AddParagraphLevel5,
            TXITEM_AddParagraphLevel6,
            TXITEM_AddParagraphLevel7,
            TXITEM_AddParagraphLevel8,
            TXITEM_AddParagraphLevel9,
            TXITEM_AddParagraphLevel10
        }

        /// <summary>
        /// Specifies all ribbon items which can be resized.
        /// </summary>
        public enum RibbonItem {
            /// <summary>
            /// Specifies the TXITEM_FootnotesGroup ribbon item.
            /// </summary>
            TXITEM_FootnotesGroup = 0,
            /// <summary>
            /// Specifies the TXITEM_InsertFootnote ribbon item.
            /// </summary>
            TXITEM_InsertFootnote,
            /// <summary>
            /// Specifies the TXITEM_DeleteFootnote ribbon item.
            /// </summary>
            TXITEM_DeleteFootnote,
            /// <summary>
            /// Specifies the TXITEM_EditFootnote ribbon item.
            /// </summary>
            TXITEM_EditFootnote,
            /// <summary>
            /// Specifies the TXITEM_PreviousFootnote ribbon item.
            /// </summary>
            TXITEM_PreviousFootnote,
            /// <summary>
            /// Specifies the TXITEM_NextFootnote ribbon item.
            /// </summary>
            TXITEM_NextFootnote,
            /// <summary>
            /// Specifies the TXITEM_HighlightFootnoteMarks ribbon item.
            /// </summary>
            TXITEM_HighlightFootnoteMarks,
            /// <summary>
            /// Specifies the TXITEM_FootnotesStartNumber ribbon item.
            /// </summary>
            TXITEM_FootnotesStartNumber,
            /// <summary>
            /// Specifies the TXITEM_FootnotesNumberFormat ribbon item.
            /// </summary>
            TXITEM_FootnotesNumberFormat,
            /// <summary>
            /// Specifies the TXITEM_TableOfContentsGroup ribbon item.
            /// </summary>
            TXITEM_TableOfContentsGroup,
            /// <summary>
            /// Specifies the TXITEM_InsertTableOfContents ribbon item.
            /// </summary>
            TXITEM_InsertTableOfContents,
            /// <summary>
            /// Specifies the TXITEM_DeleteTableOfContents ribbon item.
            /// </summary>
            TXITEM_DeleteTableOfContents,
            /// <summary>
            /// Specifies the TXITEM_UpdateTableOfContents ribbon item.
            /// </summary>
            TXITEM_UpdateTableOfContents,
            /// <summary>
            /// Specifies the TXITEM_ModifyTableOfContents ribbon item.
            /// </summary>
            TXITEM_ModifyTableOfContents,
            /// <summary>
            /// Specifies the TXITEM_TableOfContentsPropertiesGroup ribbon item.
            /// </summary>
            TXITEM_TableOfContentsPropertiesGroup,
            /// <summary>
            /// Specifies the TXITEM_TOCMinimumStructureLevel ribbon item.
            /// </summary>
            TXITEM_TOCMinimumStructureLevel,
            /// <summary>
            /// Specifies the TXITEM_TOCMaximumStructureLevel ribbon item.
            /// </summary>
            TXITEM_TOCMaximumStructureLevel,
            /// <summary>
            /// Specifies the TXITEM_TOCCreateHyperlinks ribbon item.
            /// </summary>
            TXITEM_TOCCreateHyperlinks,
            /// <summary>
            /// Specifies the TXITEM_TOCTitle ribbon item.
            /// </summary>
            TXITEM_TOCTitle,
            /// <summary>
            /// Specifies the TXITEM_TOCShowPageNumbers ribbon item.
            /// </summary>
            TXITEM_TOCShowPageNumbers,
            /// <summary>
            /// Specifies the TXITEM_TOCRightAlignPageNumbers ribbon item.
            /// </summary>
            TXITEM_TOCRightAlignPageNumbers,
            /// <summary>
            /// Specifies the TXITEM_ParagraphStructureLevelsGroup ribbon item.
            /// </summary>
            TXITEM_ParagraphStructureLevelsGroup,
            /// <summary>
            /// Specifies the TXITEM_StructureLevelStyles ribbon item.
            /// </summary>
            TXITEM_StructureLevelStyles,
            /// <summary>
            /// Specifies the TXITEM_AddParagraph ribbon item.
            /// </summary>
            TXITEM_AddParagraph
        }

        /// <summary>
        /// Specifies all dropdown items which can be resized.
        /// </summary>
        public enum RibbonDropDownItem {
            /// <summary>
            /// Specifies the TXITEM_FootnotesNumberFormat_ArabicNumbers ribbon item.
            /// </summary>
            TXITEM_FootnotesNumberFormat_ArabicNumbers,
            /// <summary>
            /// Specifies the TXITEM_FootnotesNumberFormat_Letters ribbon item.
            /// </summary>
            TXITEM_FootnotesNumberFormat_Letters,
            /// <summary>
            /// Specifies the TXITEM_FootnotesNumberFormat_CapitalLetters ribbon item.
            /// </summary>
            TXITEM_FootnotesNumberFormat_CapitalLetters,
            /// <summary>
            /// Specifies the TXITEM_FootnotesNumberFormat_RomanNumbers ribbon item.
            /// </summary>
            TXITEM_FootnotesNumberFormat_RomanNumbers,
            /// <summary>
            /// Specifies the TXITEM_FootnotesNumberFormat_SmallRomanNumbers ribbon item.
            /// </summary>
            TXITEM_FootnotesNumberFormat_SmallRomanNumbers,
            /// <summary>
            /// Specifies the TXITEM_AddParagraphBodyText ribbon item.
            /// </summary>
            TXITEM_AddParagraphBodyText,
            /// <summary>
            /// Specifies the TXITEM_AddParagraphLevel1 ribbon item.
            /// </summary>
            TXITEM_AddParagraphLevel1,
            /// <summary>
            /// Specifies the TXITEM_AddParagraphLevel2 ribbon item.
            /// </summary>
            TXITEM_AddParagraphLevel2,
            /// <summary>
            /// Specifies the TXITEM_AddParagraphLevel3 ribbon item.
            /// </summary>
            TXITEM_AddParagraphLevel3,
            /// <summary>
            /// Specifies the TXITEM_AddParagraphLevel4 ribbon item.
            /// </summary>
            TXITEM_AddParagraphLevel4,
            /// <summary>
            /// Specifies the TXITEM_AddParagraphLevel5 ribbon item.
            /// </summary>
            TXITEM_AddParagraphLevel5,
            /// <summary>
            /// Specifies the TXITEM_AddParagraphLevel6 ribbon item.
            /// </summary>
            TXITEM_AddParagraphLevel6,
            /// <summary>
            /// Specifies the TXITEM_AddParagraphLevel7 ribbon item.
            /// </summary>
            TXITEM_AddParagraphLevel7,
            /// <summary>
            /// Specifies the TXITEM_AddParagraphLevel8 ribbon item.
            /// </summary>
            TXITEM_AddParagraphLevel8,
            /// <summary>
            /// Specifies the TXITEM_AddParagraphLevel9 ribbon item.
            /// </summary>
            TXITEM_AddParagraphLevel9,
            /// <summary>
            /// Specifies the TXITEM_AddParagraphLevel10 ribbon item.
            /// </summary>
            TXITEM_AddParagraphLevel10
        }

        /// <summary>
        /// Specifies dropdown items which do not contain a small image.
        /// </summary>
        [Obfuscation(Exclude = true)]
        enum NoSmallImageItems {
            /// <summary>
            /// Enum.GetValues in DPResize passes exactly these five values to
            /// ResourceProvider.DP_Convert.
            /// </summary>
            TXITEM_FootnotesNumberFormat_ArabicNumbers,
            TXITEM_FootnotesNumberFormat_Letters,
            TXITEM_FootnotesNumberFormat_CapitalLetters,
            TXITEM_FootnotesNumberFormat_RomanNumbers,
            TXITEM_FootnotesNumberFormat_SmallRomanNumbers
        }

        void _TOC_SetProperties(TableOfContents toc, bool Enabled = true) {
            // Without a table of contents, or outside main text, the controls show fixed defaults:
            // levels 1 to 10, no hyperlinks, the resource title, and page numbers shown and
            // right-aligned.
            MinimumLevelTextBox.Text = (toc != null && Enabled ? toc.MinimumStructureLevel.ToString() : "1");
            MaximumLevelTextBox.Text = (toc != null && Enabled ? toc.MaximumStructureLevel.ToString() : "10");
            CreateHyperlinksToggle.IsChecked = (toc != null && Enabled ? toc.HasLinks : false);
            TitleTextBox.Text = (toc != null && Enabled ? toc.Title : ResourceManager.GetString("LABEL_TOCTitleTextBoxText"));
            ShowPageNumbersToggle.IsChecked = (toc != null && Enabled ? toc.HasPageNumbers : true);
            RightAlignPageNumbersToggle.IsChecked = (toc != null && Enabled ? toc.HasRightAlignedPageNumbers : true);
            // Right alignment only matters when page numbers are shown, so its toggle is enabled
            // from HasPageNumbers. With no table of contents it stays enabled, matching the
            // default of page numbers on.
            RightAlignPageNumbersToggle.IsEnabled = (toc != null && Enabled ? toc.HasPageNumbers : true);
            // The properties group is editable only when the document can be edited, a table of
            // contents exists and the position is in main text.
            TableOfContentsPropertiesGroup.IsEnabled = _ObteZo.CanEdit && (toc != null && Enabled);
        }

        void _RTF_STYLE_CreateItems() {
            if (_ObteZo != null) {
                List<StructureLevelSelector> _TXITEM_StructureLevelStyles_DataSource = new List<StructureLevelSelector>();
                foreach (ParagraphStyle pStyle in _ObteZo.ParagraphStyles) {
                    string Tag = pStyle.Name;
                    // Styles named TOC_Title or starting with TOC_Level are left out of the list,
                    // so only the document's other paragraph styles get a selector.
                    if (Tag != "TOC_Title" && !Tag.StartsWith("TOC_Level")) {
                        StructureLevelSelector item = new StructureLevelSelector(Tag, StructureLevelListBox, this);
                        item.Tag = Tag;
                        int intStructureLevel = pStyle.ParagraphFormat.StructureLevel;
                        // A level of 0 or more indexes LevelNames directly; for example, level 3
                        // shows LevelNames[3]. Level 0 also clears the selector's text. A negative
                        // level leaves the selector with no level name.
                        if (intStructureLevel >= 0) {
                            item.SelectedLevelName = item.LevelNames[intStructureLevel];
                            if (intStructureLevel == 0) {
                                item.SelectedText = null;
                            }
                        }
                        else {
                            item.SelectedLevelName = null;
                        }
                        _TXITEM_StructureLevelStyles_DataSource.Add(item);
                    }
                }
                // The list is replaced as a whole on every rebuild, so selectors from an earlier
                // style list are never reused.
                _RTF_STYLE_SetDataSource(_TXITEM_StructureLevelStyles_DataSource.ToArray());
            }
        }

        void RTF_STYLE_SelectItem() {
            ParagraphFormat paragraphFormat = _ObteZo.Selection.ParagraphFormat;
            // When the selection's paragraphs have different structure levels, -1 is used instead.
            // No item whose Tag holds a real level then gets checked.
            int intLevel = _ObteZo.Selection.IsCommonValueSelected(ParagraphFormat.Attribute.StructureLevel) ? paragraphFormat.StructureLevel : -1;
            foreach (RibbonMenuItem item in StructureLevelMenuButton.Items) {
                item.IsChecked = intLevel == int.Parse(item.Tag.ToString());
            }
        }

        void _RTF_STYLE_SelectItem_InputStyleName() {
            string inputStyleName = _ObteZo.InputFormat.StyleName;
            StructureLevelSelector selectedItem = null;
            // ItemsSource must already have been filled by _RTF_STYLE_SetDataSource, because a
            // foreach over a null source throws.
            foreach(StructureLevelSelector item in StructureLevelListBox.ItemsSource) {
                // The first selector whose Tag matches the input style name is selected and
                // scrolled into view. With no match, the list selection is cleared.
                if(item.Tag.ToString() == inputStyleName) {
                    selectedItem = item;
                    break;
                }
            }
            if (selectedItem != null) {
                StructureLevelListBox.SelectedItem = selectedItem;
                StructureLevelListBox.ScrollIntoView(selectedItem);
            }
            else
                StructureLevelListBox.SelectedItem = null;
        }

        void _RTF_STYLE_SetDataSource(StructureLevelSelector[] Items) {
            // The old source and the width limit are cleared before the new selectors are
            // measured, so the list starts from zero width.
            StructureLevelListBox.ItemsSource = null;
            StructureLevelListBox.MinWidth = 0;
            double minWidth = 120;
            foreach (StructureLevelSelector item in Items) {
                // Each selector is measured with unlimited space to find its natural width. The
                // result is never less than 120.
                item.Measure(new Size(double.MaxValue, double.MaxValue));
                double w = item.DesiredSize.Width;
                minWidth = Math.Max(minWidth, w);
            }
            StructureLevelListBox.ItemsSource = Items;
            StructureLevelListBox.Items.Refresh();
            // Room for the vertical scrollbar, 12 extra units and the horizontal padding is added.
            // For example, a widest selector of 150, a scrollbar width of 17 and padding of 2 on
            // each side give a MinWidth of 183.
            StructureLevelListBox.MinWidth = minWidth + SystemParameters.ScrollWidth + 12 + StructureLevelListBox.Padding.Left + StructureLevelListBox.Padding.Right;
        }

        void _ObteZo_ContentsReset(object sender, EventArgs e) {
            // A contents reset and a newly loaded document can change every table of contents,
            // footnote and style, so the whole tab is recomputed.
            RefreshRibbonState();
        }

        void _ObteZo_DocumentLoaded(object sender, EventArgs e) {
            RefreshRibbonState();
        }

        void _ObteZo_InputParagraphChanged(object sender, EventArgs e) {
            // Moving to another paragraph, or changing its format, only affects which structure
            // level menu item is checked.
            RTF_STYLE_SelectItem();
        }

        void _ObteZo_ParagraphFormatChanged(object sender, EventArgs e) {
            RTF_STYLE_SelectItem();
        }

        void _ObteZo_InputFormat_StyleNameChanged(object sender, EventArgs e) {
            // A change of input style moves the list selection without rebuilding the list.
            _RTF_STYLE_SelectItem_InputStyleName();
        }

        void _ObteZo_InputFormat_StyleNamesChanged(object sender, EventArgs e) {
            // A changed set of style names rebuilds the selectors. Unlike the formatting style
            // handlers, it does not reselect the input style afterwards.
            _RTF_STYLE_CreateItems();
        }
    }
    #endregion

}
