/*
 * Runs a ribbon tab for footnotes, the table of contents and paragraph structure levels, keeping
 * its controls and the document in step in both directions. GetControlInstances binds the fields
 * to named ribbon controls, and the constructor sets the TOC controls to defaults before wiring
 * any events. Editor events flow into the Update* and Fill* methods, which read the document and
 * set enabled, toggled, checked and numeric states. Events such as caret entering or leaving a
 * TOC, footnote changes, style list changes and document load or reset all trigger these updates.
 * Control events flow the other way: they write values into the TOC at the caret, the footnote
 * collection, the selection's paragraph format or a named paragraph style. Those writes go through
 * the With* helpers, which do nothing when there is no target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using App.Overlays;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;
using System.Web.Script.Serialization;

namespace App.Ribbon
{
    /// <summary>
    /// Footnote/TOC tab process helper class implementation
    /// </summary>
    class FootnoteTocRibbonTab : NorvoZo.Web.Server.Process.Ribbon.RibbonTab
    {
        #region private variables

        // groups
        private RibbonGroup2 grpFootnotes, grpTOC, grpTOCProps, grpParStructLevels;
        // Group controls
        private RibbonButton btnInsertFootnote, btnDeleteFootnote, btnEditFootnote, btnPreviousFootnote, btnNextFootnote, btnFootnotesNumberFormat, btnHighlightFootnoteMarks, btnInsertTOC, btnDeleteTOC, btnUpdateTOC, btnModifyTOC, btnTOCShowPageNumbers, btnTOCCreateHyperlinks, btnTOCRightAlignPageNumbers, btnAddParagraph;
        private RibbonImage imgFootnotesStartNumber, imgTOCMinStructLevel, imgTOCTitle, imgTOCMaxStructLevel;
        private RibbonLabel lblFootnotesStartNumber, lblTOCMinStructLevel, lblTOCTitle, lblTOCMaxStructLevel;
        private RibbonTextBox txtFootnotesStartNumber, txtTOCMinStructLevel, txtTOCTitle, txtTOCMaxStructLevel;
        private RibbonMenu mnuFootnotesNumberFormat, mnuAddParagraph;
        private RibbonListView lvParStructLevel;
        #endregion

        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Arguments</param>
        public FootnoteTocRibbonTab(Dictionary<string, object> args, EditorBridge _UserSession, System.Int32? Id)
            : base(args, _UserSession, Id)
        {
            // Runs before the m_tx null check; UpdateTocControls only reaches m_tx through ?., so
            // with no m_tx the controls get their defaults and end up disabled.
            this.UpdateTocControls();

            if (m_tx == null)
                return;

            // Events are only wired when m_tx exists, so a tab built without one has no working
            // buttons.
            AttachEvents();
            RegisterCanEditDependentControls();
        }
        #endregion

        #region public methods

        /// <summary>
        /// Full resync in a fixed order: footnote group, TOC buttons, TOC property controls, then
        /// the structure-level list and menu. Uses m_tx without a null check, so callers must only
        /// reach it once m_tx is set.
        /// </summary>
        public void RefreshTableOfContents()
        {
            var toc = m_tx.TablesOfContents.GetItem();

            // The TOC state is decided by whether GetItem returns a TOC; null means the caret is
            // outside one.
            UpdateFootnoteControls();

            this.UpdateTocButtons(toc != null);

            this.UpdateTocControls(toc);

            UpdateParagraphStructure();
        }

        /// <summary>
        /// Delegates to RefreshTableOfContents; both names lead to the same full resync.
        /// </summary>
        public void ReloadTableOfContents()
        {
            RefreshTableOfContents();
        }

        #endregion

        # region private methods

        private void UpdateFootnoteControls()
        {
            // The footnote group is usable only when the document can be edited and neither a
            // header/footer nor a text frame is active. When it is disabled, the early return
            // leaves the inner controls as they were.
            grpFootnotes.Enabled = m_tx.CanEdit && !m_bHeaderFooterActive && !m_bTextFrameActive;

            if (!grpFootnotes.Enabled)
                return;

            // Previous and Next share one rule: both are enabled as soon as at least one footnote
            // exists.
            btnNextFootnote.Enabled = btnPreviousFootnote.Enabled = m_tx.Footnotes.Count > 0;

            // Insert is allowed only when the caret is neither on a reference mark nor in footnote
            // text. Edit and Delete need the caret on a mark but outside the footnote text.
            btnInsertFootnote.Enabled = !m_bInsideFootnoteReferenceMark && !m_bInsideFootnoteText;
            btnEditFootnote.Enabled = btnDeleteFootnote.Enabled = m_bInsideFootnoteReferenceMark && !m_bInsideFootnoteText;

            // Only HighlightMode.Always shows as toggled; any other mode shows untoggled.
            btnHighlightFootnoteMarks.IsToggled = m_tx.Footnotes.HighlightMode == NorvoZo.HighlightMode.Always;

            txtFootnotesStartNumber.Number = m_tx.Footnotes.StartNumber;

            UpdateNumberFormatMenu();
        }

        private void UpdateNumberFormatMenu()
        {
            // Unchecks every item first, so at most one item ends up checked.
            var lstItems = mnuFootnotesNumberFormat.ItemsByName.Values;

            foreach (var item in lstItems)
                item.IsChecked = false;

            // Matches on the enum's ToString, so each item's Parameter must equal a NumberFormat
            // member name. If nothing matches, no item is checked.
            var itemMD = lstItems.FirstOrDefault(x => x.Parameter == m_tx.Footnotes.NumberFormat.ToString());

            if (itemMD != null)
                itemMD.IsChecked = true;
        }

        /// <summary>
        /// With the default false, Insert is enabled and Delete/Update/Modify are disabled. Every
        /// button is disabled when the document can't be edited.
        /// </summary>
        private void UpdateTocButtons(bool insideToc = false)
        {
            btnInsertTOC.Enabled = m_tx.CanEdit && !insideToc;

            btnDeleteTOC.Enabled = btnUpdateTOC.Enabled = btnModifyTOC.Enabled = m_tx.CanEdit && insideToc;
        }

        public void UpdateTocControls(NorvoZo.TableOfContents toc = null)
        {
            // With toc null the controls show defaults: levels 1 to 10, hyperlinks off, page
            // numbers shown and right-aligned, and the localized default title.
            txtTOCMinStructLevel.Number = toc?.MinimumStructureLevel ?? 1;
            txtTOCMaxStructLevel.Number = toc?.MaximumStructureLevel ?? 10;
            btnTOCCreateHyperlinks.IsToggled = toc?.HasLinks ?? false;
            txtTOCTitle.Text = toc?.Title ?? "LABEL_TOCTitleTextBoxText".ToLocalizedTXString();
            btnTOCShowPageNumbers.IsToggled = toc?.HasPageNumbers ?? true;
            btnTOCRightAlignPageNumbers.IsToggled = toc?.HasRightAlignedPageNumbers ?? true;
            btnTOCRightAlignPageNumbers.Enabled = toc?.HasPageNumbers ?? false;

            // This single assignment sets the final enabled state of all six property controls.
            // They are enabled only when a TOC is given and CanEdit is not false, which also
            // covers a null m_tx.
            txtTOCMinStructLevel.Enabled = txtTOCMaxStructLevel.Enabled = btnTOCCreateHyperlinks.Enabled = txtTOCTitle.Enabled = btnTOCShowPageNumbers.Enabled = btnTOCRightAlignPageNumbers.Enabled = toc != null && m_tx?.CanEdit != false;
        }

        private void UpdateParagraphStructure()
        {
            FillStructureLevelList();
            UpdateStructureLevelMenu();
        }

        private void FillStructureLevelList()
        {
            List<ParagraphStructureLevelEntry2> lstStyles = new List<ParagraphStructureLevelEntry2>();

            // Cleared first because style-list events call this repeatedly; without it entries
            // would pile up.
            lvParStructLevel.Clear();

            foreach (NorvoZo.ParagraphStyle style in m_tx.ParagraphStyles)
            {
                string strStyleName = style.Name;

                // TOC title and level styles are skipped, so their structure levels can't be
                // edited from this list.
                if (strStyleName == "TOC_Title")
                    continue;

                if (strStyleName.StartsWith("TOC_Level"))
                    continue;

                int nLevel = style.ParagraphFormat.StructureLevel;

                // Each entry starts with the style's current level. Its StructureLevelChanged is
                // routed back here, so edits made in the list reach the document.
                ParagraphStructureLevelEntry2 ParagraphStyleListItem = new ParagraphStructureLevelEntry2(strStyleName, nLevel, m_txWrapper, this);

                ParagraphStyleListItem.StructureLevelChanged += StructureLevelEntry_StructureLevelChanged;

                lstStyles.Add(ParagraphStyleListItem);
            }

            lvParStructLevel.AddChildren(lstStyles);
        }

        private void StructureLevelEntry_StructureLevelChanged(object sender, StructureLevelEventArgs e)
        {
            var args = e;

            WithParagraphStyle(args.Name, (style) =>
            {
                // The level is set on the style object before Apply is called, so Apply sees the
                // new value. An unknown style name does nothing, because WithParagraphStyle finds
                // no style.
                style.ParagraphFormat.StructureLevel = args.Level;

                style.Apply();
            });
        }

        private void UpdateStructureLevelMenu()
        {
            NorvoZo.ParagraphFormat paragraphFormat = m_tx.Selection.ParagraphFormat;

            var lstDataItemsParagraphStructure = mnuAddParagraph.ItemsByName.Values;

            foreach (RibbonMenuItem itm in lstDataItemsParagraphStructure)
                itm.IsChecked = false;

            int nLevel = -1;

            // A level is only taken when the whole selection shares one structure level. Otherwise
            // nLevel stays -1, and normally no item is checked.
            if (m_tx.Selection.IsCommonValueSelected(NorvoZo.ParagraphFormat.Attribute.StructureLevel))
                nLevel = paragraphFormat.StructureLevel;

            // Every item's Parameter must parse as an integer, or int.Parse throws
            // FormatException.
            var dataitm = lstDataItemsParagraphStructure.FirstOrDefault(itm => int.Parse(itm.Parameter) == nLevel);

            if (dataitm == null)
                return;

            dataitm.IsChecked = true;
        }

        private void AddParagraphMenu_ItemSelected(object sender, SourceEventArgs e)
        {
            var args = e;

            WithParagraphFormat((fmt) =>
            {
                // The selected item's Message must be an integer string. It is written to the
                // selection's paragraph format, which then raises ParagraphFormatChanged and
                // refreshes the menu.
                fmt.StructureLevel = int.Parse(args.Message);
            });
        }

        private void RightAlignPageNumbers_Clicked(object sender, EventArgs e)
        {
            // The button is flipped first and its new state is then copied into the TOC at the
            // caret.
            btnTOCRightAlignPageNumbers.IsToggled = !btnTOCRightAlignPageNumbers.IsToggled;

            this.WithTableOfContents((c) =>
            {
                c.HasRightAlignedPageNumbers = btnTOCRightAlignPageNumbers.IsToggled;
            });
        }

        private void ShowPageNumbers_Clicked(object sender, EventArgs e)
        {
            btnTOCShowPageNumbers.IsToggled = !btnTOCShowPageNumbers.IsToggled;

            // Right alignment only applies when page numbers are shown, so its button's enabled
            // state follows this toggle.
            btnTOCRightAlignPageNumbers.Enabled = btnTOCShowPageNumbers.IsToggled;

            this.WithTableOfContents((c) =>
            {
                c.HasPageNumbers = btnTOCShowPageNumbers.IsToggled;
            });
        }

        private void TocTitle_Changed(object sender, EventArgs e)
        {
            this.WithTableOfContents((c) =>
            {
                c.Title = txtTOCTitle.Text;
            });
        }

        private void CreateHyperlinks_Clicked(object sender, EventArgs e)
        {
            btnTOCCreateHyperlinks.IsToggled = !btnTOCCreateHyperlinks.IsToggled;

            this.WithTableOfContents((c) =>
            {
                c.HasLinks = btnTOCCreateHyperlinks.IsToggled;
            });
        }

        private void MaxStructLevel_Changed(object sender, EventArgs e)
        {
            this.WithTableOfContents((c) =>
            {
                // The TOC's structure levels are short, so the text box number is narrowed with a
                // cast.
                c.MaximumStructureLevel = (short)txtTOCMaxStructLevel.Number;
            });
        }

        private void MinStructLevel_Changed(object sender, EventArgs e)
        {
            this.WithTableOfContents((c) =>
            {
                c.MinimumStructureLevel = (short)txtTOCMinStructLevel.Number;
            });
        }

        private void ModifyToc_Clicked(object sender, EventArgs e)
        {
            if (m_tx == null)
                return;

            // Modify opens the same TableOfContentsDialog as Insert.
            m_txWrapper.ShowDialog(TXDialogType.TableOfContentsDialog, 0);
        }

        private void UpdateToc_Clicked(object sender, EventArgs e)
        {
            this.WithTableOfContents((c) =>
            {
                // When Update reports NoTableOfContentsItemFound, the user gets a localized
                // message box; other results pass silently.
                if (c.Update() == NorvoZo.TableOfContentsCollection.AddResult.NoTableOfContentsItemFound)
                {
                    m_txWrapper.ShowMessageBox("MSG_TOC_NO_CONTENTS_CAPTION".ToLocalizedTXString(),
                        "MSG_TOC_NO_CONTENTS".ToLocalizedTXString());
                }
            });
        }

        private void DeleteToc_Clicked(object sender, EventArgs e)
        {
            this.WithTableOfContents((c) =>
            {
                // Removal goes through the collection, passing the TOC found at the caret.
                // Afterwards the TableOfContentsDeleted handler resets the buttons and controls.
                m_tx.TablesOfContents.Remove(c);
            });
        }

        private void InsertToc_Clicked(object sender, EventArgs e)
        {
            if (m_tx == null)
                return;

            m_txWrapper.ShowDialog(TXDialogType.TableOfContentsDialog, 0);
        }

        private void DeleteFootnote_Clicked(object sender, EventArgs e)
        {
            // Deletes the footnote returned by GetItem(). Nothing happens when it returns null or
            // m_tx is null.
            var fn = m_tx?.Footnotes.GetItem();

            if (fn != null)
            {
                m_tx.Footnotes.Remove(fn);
            }
        }

        private void InsertFootnote_Clicked(object sender, EventArgs e)
        {
            // Adds a footnote with empty text; editing it fills the content.
            m_tx?.Footnotes.Add(new NorvoZo.Footnote(""), true);
        }

        private void EditFootnote_Clicked(object sender, EventArgs e)
        {
            var fn = m_tx?.Footnotes.GetItem();

            if (fn == null)
                return;

            fn.Edit();
        }

        private void NumberFormatMenu_Opening(object sender, EventArgs e)
        {
            // The checkmark is refreshed each time the menu opens, so it reflects format changes
            // made elsewhere.
            UpdateNumberFormatMenu();
        }

        private void NumberFormatMenu_ItemSelected(object sender, SourceEventArgs e)
        {
            // The item's Message is parsed into a NumberFormat value, so it must name an enum
            // member.
            m_tx.Footnotes.NumberFormat = e.Message.ToEnumValue<NorvoZo.NumberFormat>(false);
        }

        private void PreviousFootnote_Clicked(object sender, EventArgs e)
        {
            // Previous passes false and Next passes true to GetItem; ?. skips scrolling when no
            // footnote is returned.
            m_tx.Footnotes.GetItem(false)?.ScrollTo();
        }

        private void NextFootnote_Clicked(object sender, EventArgs e)
        {
            m_tx.Footnotes.GetItem(true)?.ScrollTo();
        }

        private void HighlightFootnoteMarks_Clicked(object sender, EventArgs e)
        {
            btnHighlightFootnoteMarks.IsToggled = !btnHighlightFootnoteMarks.IsToggled;

            // The toggle maps to exactly two modes: Always when on, Never when off.
            m_tx.Footnotes.HighlightMode = btnHighlightFootnoteMarks.IsToggled ? NorvoZo.HighlightMode.Always : NorvoZo.HighlightMode.Never;
        }

        private void FootnotesStartNumber_Changed(object sender, EventArgs e)
        {
            var nc = sender as RibbonTextBox;

            if (nc == null)
                return;

            // The start number is rounded and clamped to at least 1. For example, 0.4 rounds to 0
            // and becomes 1, and 2.5 rounds to 2 because Math.Round rounds halves to even.
            m_tx.Footnotes.StartNumber = Math.Max(1, (int)Math.Round(nc.Number));

            // Writes the stored value back, so the box shows the clamped number rather than what
            // was typed.
            nc.Number = m_tx.Footnotes.StartNumber;
        }

        private void ObteZo_TableOfContentsDeleted(object sender, NorvoZo.TableOfContentsEventArgs e)
        {
            // Deleting a TOC and leaving one both reset to the no-TOC state: Insert enabled,
            // property controls disabled with defaults.
            UpdateTocButtons();
            this.UpdateTocControls();
        }

        private void ObteZo_TableOfContentsLeft(object sender, NorvoZo.TableOfContentsEventArgs e)
        {
            UpdateTocButtons();
            this.UpdateTocControls();
        }

        private void ObteZo_TableOfContentsEntered(object sender, NorvoZo.TableOfContentsEventArgs e)
        {
            UpdateTocButtons(true);
            // Uses the TOC carried by the event, so the controls show that TOC's own values.
            this.UpdateTocControls(e.TableOfContents);
        }

        private void ObteZo_ParagraphFormatChanged(object sender, EventArgs e)
        {
            UpdateStructureLevelMenu();
        }

        private void ObteZo_StyleNamesChanged(object sender, EventArgs e)
        {
            FillStructureLevelList();
        }

        protected override void TX_ContentsReset(object sender, EventArgs e)
        {
            // A contents reset and a document load both need the full resync, since footnotes, TOC
            // and styles may all have changed.
            RefreshTableOfContents();
        }

        protected override void TX_DocumentLoaded(object sender, EventArgs e)
        {
            RefreshTableOfContents();
        }

        private void ObteZo_InputParagraphChanged(object sender, EventArgs e)
        {
            // Moving to another paragraph only changes which structure level is checked, so the
            // style list isn't rebuilt.
            UpdateStructureLevelMenu();
        }

        private void ObteZo_FormattingStyleChanged(object sender, EventArgs e)
        {
            FillStructureLevelList();
        }

        private void ObteZo_FormattingStyleListChanged(object sender, EventArgs e)
        {
            FillStructureLevelList();
        }

        protected override void OnFootnoteRelatedStuffChanged()
        {
            UpdateFootnoteControls();
        }

        protected override void OnMainTextActivationChanged()
        {
            // Both TOC groups are usable only while m_bInsideMainText is set.
            grpTOC.Enabled = grpTOCProps.Enabled = m_bInsideMainText;
        }

        /// <summary>
        /// Only called once a obtezo exists; every handler that follows uses m_tx without
        /// null checks.
        /// </summary>
        private void AttachEvents()
        {
            m_tx.InputFormat.StyleNamesChanged += ObteZo_StyleNamesChanged;
            m_tx.InputParagraphChanged += ObteZo_InputParagraphChanged;
            m_tx.ParagraphFormatChanged += ObteZo_ParagraphFormatChanged;

            m_tx.TableOfContentsEntered += ObteZo_TableOfContentsEntered;
            m_tx.TableOfContentsLeft += ObteZo_TableOfContentsLeft;
            m_tx.TableOfContentsDeleted += ObteZo_TableOfContentsDeleted;
            m_tx.FormattingStyleListChanged += ObteZo_FormattingStyleListChanged;
            m_tx.FormattingStyleChanged += ObteZo_FormattingStyleChanged;
            m_tx.FootnoteCreated += TX_FootnoteCreated;
            m_tx.FootnoteDeleted += TX_FootnoteDeleted;
            m_tx.FootnoteReferenceMarkEntered += TX_FootnoteReferenceMarkEntered;
            m_tx.FootnoteReferenceMarkLeft += TX_FootnoteReferenceMarkLeft;
            m_tx.FootnoteSectionActivated += TX_FootnoteSectionActivated;
            m_tx.FootnoteSectionDeactivated += TX_FootnoteSectionDeactivated;

            // Ribbon control handlers are attached only here, so none are wired when the tab is
            // built without m_tx.
            btnInsertTOC.Clicked += InsertToc_Clicked;
            btnDeleteTOC.Clicked += DeleteToc_Clicked;
            btnUpdateTOC.Clicked += UpdateToc_Clicked;
            btnModifyTOC.Clicked += ModifyToc_Clicked;
            txtTOCMinStructLevel.Changed += MinStructLevel_Changed;
            txtTOCMaxStructLevel.Changed += MaxStructLevel_Changed;
            btnTOCCreateHyperlinks.Clicked += CreateHyperlinks_Clicked;
            txtTOCTitle.Changed += TocTitle_Changed;
            btnTOCShowPageNumbers.Clicked += ShowPageNumbers_Clicked;
            btnTOCRightAlignPageNumbers.Clicked += RightAlignPageNumbers_Clicked;
            mnuAddParagraph.ItemSelected += AddParagraphMenu_ItemSelected;
            btnInsertFootnote.Clicked += InsertFootnote_Clicked;
            btnDeleteFootnote.Clicked += DeleteFootnote_Clicked;
            btnEditFootnote.Clicked += EditFootnote_Clicked;
            mnuFootnotesNumberFormat.ItemSelected += NumberFormatMenu_ItemSelected;
            mnuFootnotesNumberFormat.Opening += NumberFormatMenu_Opening;
            btnNextFootnote.Clicked += NextFootnote_Clicked;
            btnPreviousFootnote.Clicked += PreviousFootnote_Clicked;
            btnHighlightFootnoteMarks.Clicked += HighlightFootnoteMarks_Clicked;
            txtFootnotesStartNumber.Changed += FootnotesStartNumber_Changed;
        }

        private void WithTableOfContents(Action<NorvoZo.TableOfContents> action)
        {
            // Returns quietly when m_tx is null or the caret isn't inside a TOC, so the TOC
            // property handlers can't throw for a missing target.
            var toc = m_tx?.TablesOfContents.GetItem();

            if (toc == null)
                return;

            action(toc);
        }

        private void WithParagraphFormat(Action<NorvoZo.ParagraphFormat> action)
        {
            // The action runs only when the selection's ParagraphFormat is not null.
            var f = m_tx?.Selection.ParagraphFormat;

            if (f == null)
                return;

            action(f);
        }

        private void WithParagraphStyle(string styleName, Action<NorvoZo.ParagraphStyle> action)
        {
            // An unknown style name yields null and the action is skipped.
            var ps = m_tx?.ParagraphStyles.GetItem(styleName);

            if (ps == null)
                return;

            action(ps);
        }

        private void RegisterCanEditDependentControls()
        {
            // Only the TOC, TOC properties and structure-level groups are listed here. The
            // footnote group instead gets its CanEdit check in UpdateFootnoteControls.
            m_canEditDependentControls.AddRange(new[]
            {
                grpTOC, grpTOCProps, grpParStructLevels
            });
        }

        /// <summary>
        /// Lookups go by string key, so every key must exist in the ribbon definition exactly as
        /// written.
        /// </summary>
        protected override void GetControlInstances()
        {
            // footnotes
            grpFootnotes = Groups["ribbonGroupFootnotes"];
            btnInsertFootnote = grpFootnotes.Sections["btnInsertFootnote"];
            btnDeleteFootnote = grpFootnotes.Sections["btnDeleteFootnote"];
            btnEditFootnote = grpFootnotes.Sections["btnEditFootnote"];
            btnPreviousFootnote = grpFootnotes.Sections["btnPreviousFootnote"];
            imgFootnotesStartNumber = grpFootnotes.Images["imgFootnotsStartNumber"];
            lblFootnotesStartNumber = grpFootnotes.Labels["lblFootnotesStartNumber"];
            // Numeric and title text boxes are fetched from the ComboBoxes collection.
            txtFootnotesStartNumber = grpFootnotes.ComboBoxes["txtFootnotesStartNumber"];
            btnNextFootnote = grpFootnotes.Sections["btnNextFootnote"];
            btnFootnotesNumberFormat = grpFootnotes.Sections["btnFootnotesNumberFormat"];
            mnuFootnotesNumberFormat = grpFootnotes.Popups["mnuFootnotesNumberFormat"];
            btnHighlightFootnoteMarks = grpFootnotes.Sections["btnHighlightFootnoteMarks"];

            // TOC
            grpTOC = Groups["ribbonGroupTOC"];
            btnInsertTOC = grpTOC.Sections["btnInsertTOC"];
            btnDeleteTOC = grpTOC.Sections["btnDeleteTOC"];
            btnUpdateTOC = grpTOC.Sections["btnUpdateTOC"];
            btnModifyTOC = grpTOC.Sections["btnModifyTOC"];

            // TOC Properties
            grpTOCProps = Groups["ribbonGroupTOCProps"];
            imgTOCMinStructLevel = grpTOCProps.Images["imgTOCMinStructLevel"];
            lblTOCMinStructLevel = grpTOCProps.Labels["lblTOCMinStructLevel"];
            txtTOCMinStructLevel = grpTOCProps.ComboBoxes["txtTOCMinStructLevel"];
            imgTOCTitle = grpTOCProps.Images["imgTOCTitle"];
            lblTOCTitle = grpTOCProps.Labels["lblTOCTitle"];
            txtTOCTitle = grpTOCProps.ComboBoxes["txtTOCTitle"];
            imgTOCMaxStructLevel = grpTOCProps.Images["imgTOCMaxStructLevel"];
            lblTOCMaxStructLevel = grpTOCProps.Labels["lblTOCMaxStructLevel"];
            txtTOCMaxStructLevel = grpTOCProps.ComboBoxes["txtTOCMaxStructLevel"];
            btnTOCShowPageNumbers = grpTOCProps.Sections["btnTOCShowPageNumbers"];
            btnTOCCreateHyperlinks = grpTOCProps.Sections["btnTOCCreateHyperlinks"];
            btnTOCRightAlignPageNumbers = grpTOCProps.Sections["btnTOCRightAlignPageNumbers"];

            // Paragraph structure
            grpParStructLevels = Groups["ribbonGroupParStructLevels"];
            // Single throws when there isn't exactly one list view named lvParStructLevel.
            lvParStructLevel = grpParStructLevels.GetChildrenOfType<RibbonListView>().Single(b => b.Name == "lvParStructLevel");
            btnAddParagraph = grpParStructLevels.Sections["btnAddParagraph"];
            mnuAddParagraph = grpParStructLevels.Popups["mnuAddParagraph"];
        }
        #endregion
    }
}
