/*
 * Provides a ribbon tab for page layout: orientation, paper size, columns, breaks, page
 * background, page borders, and paragraph indents and spacing. GetControlInstances looks up every
 * control by its string key, and Initialize then builds the paper-size menu, wires all handlers
 * and loads the current values. Each menu's Opening handler sets its check marks from the section
 * format, which is re-read on every access, and each selection writes straight back to that
 * format, to InputFormatting or through ShowDialog. Border side and width choices share
 * PageBorderSettings.LastUserWidth: picking a width stores it, and showing a side applies it. The
 * indent boxes and InputFormatting stay in sync both ways, converting between twips and
 * millimetres or points.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using App.Overlays;
using Frames;
using NorvoZo;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process.Ribbon;

namespace App.Ribbon
{
    internal class PageSetupTab : NorvoZo.Web.Server.Process.Ribbon.RibbonTab
    {
        /// <summary>
        /// Each member's integer value is passed to ShowDialog as the section-format dialog
        /// parameter, so PageSetup sends 0, PageBorder 1, Columns 2 and FrameColor 3; reordering
        /// the members changes what each caller opens.
        /// </summary>
        private enum DialogKind { PageSetup, PageBorder, Columns, FrameColor };
        
        
        ///////////////////////////////////////
        #region GUI elements
        ///////////////////////////////////////
        
        private RibbonGroup2 grpPageSetup;
        private RibbonButton btnPageSetup;
        private RibbonButton drpDnBtnPageOrientation;
        private RibbonMenu mnuPageOrientation;
        private RibbonMenuItem mnuItemPortrait;
        private RibbonMenuItem mnuItemLandscape;
        private RibbonButton drpDnBtnPaperSize;
        /// <summary>
        /// Has no fixed items: BuildPaperSizeMenu clears it and fills it with one item per
        /// supported paper size.
        /// </summary>
        private RibbonMenu mnuPaperSizes;
        
        
        private RibbonGroup2 grpColsAndBreaks;
        private RibbonButton drpDnBtnPageColumns;
        private RibbonMenu mnuPageColumns;
        private RibbonMenuItem mnuItemOneColumn;
        private RibbonMenuItem mnuItemTwoColumns;
        private RibbonMenuItem mnuItemThreeColumns;
        private RibbonMenuItem mnuItemMoreColumns;
        private RibbonButton drpDnBtnPageBreaks;
        private RibbonMenu mnuPageBreaks;
        private RibbonMenuItem mnuItemPageBreakPage;
        private RibbonMenuItem mnuItemPageBreakColumn;
        private RibbonMenuItem mnuItemPageBreakTextWrap;
        private RibbonMenuItem mnuItemSectionBreakPage;
        private RibbonMenuItem mnuItemSectionBreakCont;
        
        
        private RibbonGroup2 grpPageBgAndFrames;
        private RibbonButton drpDnBtnPageBgColor;
        private RibbonMenu mnuPageBgColor;
        private RibbonMenuItem mnuItemPageBgColorAutomatic;
        private RibbonMenuItem mnuItemPageBgColorColorPalette;
        private RibbonMenuItem mnuItemPageBgColorMoreColors;
        private RibbonButton drpDnBtnPageFrame;
        private RibbonMenu mnuPageFrame;
        private RibbonMenuItem mnuItemPageFrameLeft;
        private RibbonMenuItem mnuItemPageFrameTop;
        private RibbonMenuItem mnuItemPageFrameRight;
        private RibbonMenuItem mnuItemPageFrameBottom;
        private RibbonMenuItem mnuItemPageFrameAll;
        private RibbonButton drpDnBtnPageFrameColor;
        private RibbonMenu mnuPageFrameColor;
        private RibbonMenuItem mnuItemPageFrameColorAutomatic;
        private RibbonMenuItem mnuItemPageFrameColorPalette;
        private RibbonMenuItem mnuItemPageFrameColorShowDialog;
        private RibbonButton drpDnBtnPageFrameWidth;
        /// <summary>
        /// Each item's Parameter holds a width in points as an invariant-culture number string,
        /// with zero meaning no frame; it is parsed when images are set, when the menu opens and
        /// when an item is picked.
        /// </summary>
        private RibbonMenu mnuPageFrameLineWidth;
        private RibbonMenuItem mnuItemPageFrameLineWidth_NoLine;
        private RibbonMenuItem mnuItemPageFrameLineWidth_0_25;
        private RibbonMenuItem mnuItemPageFrameLineWidth_0_5;
        private RibbonMenuItem mnuItemPageFrameLineWidth_0_75;
        private RibbonMenuItem mnuItemPageFrameLineWidth_1_0;
        private RibbonMenuItem mnuItemPageFrameLineWidth_1_5;
        private RibbonMenuItem mnuItemPageFrameLineWidth_2_25;
        private RibbonMenuItem mnuItemPageFrameLineWidth_3_0;
        private RibbonMenuItem mnuItemPageFrameLineWidth_4_5;
        private RibbonMenuItem mnuItemPageFrameLineWidth_6_0;
        
        
        private RibbonGroup2 grpParIndents;
        private RibbonImage imgNumParIndLeft;
        private RibbonLabel lblNumParIndLeft;
        /// <summary>
        /// The left and right indent boxes show millimetres, while the before and after distance
        /// boxes show points; InputFormatting holds all four values as twips.
        /// </summary>
        private RibbonTextBox numParIndLeft;
        private RibbonImage imgNumParIndRight;
        private RibbonLabel lblNumParIndRight;
        private RibbonTextBox numParIndRight;
        private RibbonImage imgNumParDistBefore;
        private RibbonLabel lblNumParDistBefore;
        private RibbonTextBox numParDistBefore;
        private RibbonImage imgNumParDistAfter;
        private RibbonLabel lblNumParDistAfter;
        
        private RibbonTextBox numParDistAfter;
        #endregion
        
        /// <summary>
        /// Re-read through Sections.GetItem() on every access rather than cached, so each handler
        /// and check-mark update works on whatever section format GetItem returns at that moment.
        /// </summary>
        private NorvoZo.SectionFormat CurrentSectionFormat
        {
            get
            {
                return m_txWrapper.Sections.GetItem().Format;
            }
        }

        /// <summary>
        /// Runs SetLineWidthImages, which reads mnuPageFrameLineWidth, so that field must already
        /// be assigned when this body runs; menu building and event wiring wait for Initialize.
        /// </summary>
        internal PageSetupTab(Dictionary<string, object> settings,
            EditorBridge wrapper, int? pTabVisibilityMode)
            : base(settings, wrapper, pTabVisibilityMode)
        {
            SetLineWidthImages();
        }

        /// <summary>
        /// Besides the colors, it reloads the four indent and distance boxes from InputFormatting;
        /// the frame color overlay comes from PageBorderSettings.GetBorderColor for the whole
        /// border, not from a single side.
        /// </summary>
        public void RefreshColors()
        {
            RefreshIndentValues();

            drpDnBtnPageBgColor.OverlayColor = new Color?(m_txWrapper.PageBackColor);
            drpDnBtnPageFrameColor.OverlayColor = PageBorderSettings.GetBorderColor(CurrentSectionFormat.PageBorder);

        }

        #region *** ctor helpers ***

        /// <summary>
        /// Call this once after construction. The paper menu is built first, and handlers are wired
        /// before RefreshColors so the boxes and overlays show the document's values.
        /// AttachEventHandlers subscribes with +=, so a second call would run each handler twice.
        /// </summary>
        public void Initialize()
        {
            BuildPaperSizeMenu();
            AttachEventHandlers();

            RefreshColors();
        }

        private void AttachEventHandlers()
        {
            // Opening handlers set check marks from the live section format just before a menu
            // shows, and Selected handlers write straight back, so the menus keep no state of
            // their own.
            m_txWrapper.PropertyChanged += m_txWrapper_PropertyChanged;
            mnuPageOrientation.Opening += (s, e) => { mnuItemPortrait.IsChecked = !CurrentSectionFormat.Landscape; mnuItemLandscape.IsChecked = CurrentSectionFormat.Landscape; };
            btnPageSetup.Clicked += (a, b) => { ShowSectionFormatDialog(DialogKind.PageSetup); };
            mnuItemPortrait.Selected += (a, b) => { CurrentSectionFormat.Landscape = false; };
            mnuItemLandscape.Selected += (a, b) => { CurrentSectionFormat.Landscape = true; };
            mnuPageColumns.Opening += (s, e) => { mnuItemOneColumn.IsChecked = CurrentSectionFormat.Columns == 1; mnuItemTwoColumns.IsChecked = CurrentSectionFormat.Columns == 2; mnuItemThreeColumns.IsChecked = CurrentSectionFormat.Columns == 3; };
            mnuItemOneColumn.Selected += (a, b) => { CurrentSectionFormat.Columns = 1; };
            mnuItemTwoColumns.Selected += (a, b) => { CurrentSectionFormat.Columns = 2; };
            mnuItemThreeColumns.Selected += (a, b) => { CurrentSectionFormat.Columns = 3; };
            mnuItemMoreColumns.Selected += (a, b) => { ShowSectionFormatDialog(DialogKind.Columns); };
            mnuItemPageBreakPage.Selected += (a, b) => { m_txWrapper.InsertBreak2(BreakInfo.Page); };
            mnuItemPageBreakColumn.Selected += (a, b) => { m_txWrapper.InsertBreak2(BreakInfo.Column); };
            mnuItemPageBreakTextWrap.Selected += (a, b) => { m_txWrapper.InsertBreak2(BreakInfo.TextWrap); };
            mnuItemSectionBreakPage.Selected += (a, b) => { m_txWrapper.InsertBreak2(BreakInfo.SectionPage); };
            mnuItemSectionBreakCont.Selected += (a, b) => { m_txWrapper.InsertBreak2(BreakInfo.SectionContinuous); };
            // Automatic is ticked only when PageBackColor compares equal to SystemColors.Window;
            // Color equality also compares known-color identity, so a palette color with the same
            // ARGB value does not tick it.
            mnuPageBgColor.Opening += (s, e) => { mnuItemPageBgColorAutomatic.IsChecked = m_txWrapper.PageBackColor == SystemColors.Window; };
            mnuItemPageBgColorAutomatic.Selected += (a, b) => { m_txWrapper.PageBackColor = SystemColors.Window; };
            mnuItemPageBgColorColorPalette.Selected += mnuItemPageBgColorColorPalette_Selected;
            mnuItemPageBgColorMoreColors.Selected += (a, b) => { m_txWrapper.ShowDialog(TXDialogType.PageColorDialog, 0); };
            mnuPageFrame.Opening += mnuPageFrame_Opening;
            mnuPageFrame.ItemSelected += mnuPageFrame_ItemSelected;
            mnuPageFrameColor.Opening += mnuPageFrameColor_Opening;
            // Automatic for the frame means SystemColors.WindowText, the same value
            // mnuPageFrameColor_Opening tests all four sides against.
            mnuItemPageFrameColorAutomatic.Selected += (s, e) => { EditorBridge.ApplyPageBorderColor(CurrentSectionFormat.PageBorder, SystemColors.WindowText); };
            mnuItemPageFrameColorPalette.Selected += mnuItemPageFrameColorPalette_Selected;
            mnuItemPageFrameColorShowDialog.Selected += (s, e) => { ShowSectionFormatDialog(DialogKind.FrameColor); };
            mnuPageFrameLineWidth.Opening += mnuPageFrameLineWidth_Opening;
            mnuPageFrameLineWidth.ItemSelected += mnuPageFrameLineWidth_ItemSelected;
            // LastUserColorChanged is a static event on PageBorderSettings, so the frame color
            // overlay refreshes whenever that stored color changes, whichever code changed it.
            PageBorderSettings.LastUserColorChanged += (s, e) => { drpDnBtnPageFrameColor.OverlayColor = PageBorderSettings.GetBorderColor(CurrentSectionFormat.PageBorder); };
            // The four InputFormatting events push document changes into the boxes, and the
            // Changed events below push box edits back, giving a two-way sync.
            m_txWrapper.InputFormatting.LeftIndentChanged += InputFormatting_LeftIndentChanged;
            m_txWrapper.InputFormatting.BottomDistanceChanged += InputFormatting_BottomDistanceChanged;
            m_txWrapper.InputFormatting.TopDistanceChanged += InputFormatting_TopDistanceChanged;
            m_txWrapper.InputFormatting.RightIndentChanged += InputFormatting_RightIndentChanged;
            numParIndLeft.Changed += numParIndLeft_Changed;
            numParIndRight.Changed += numParIndRight_Changed;
            numParDistAfter.Changed += numParDistAfter_Changed;
            numParDistBefore.Changed += numParDistBefore_Changed;
        }

        /// <summary>
        /// Shows the right indent in millimetres rounded to one decimal; a null indent shows 0.
        /// </summary>
        void InputFormatting_RightIndentChanged(object sender, EventArgs e)
        {
            SetMillimeterValue(numParIndRight, m_txWrapper.InputFormatting.RightIndent);
        }

        /// <summary>
        /// The top distance is the spacing before a paragraph and is shown in points.
        /// </summary>
        void InputFormatting_TopDistanceChanged(object sender, EventArgs e)
        {
            SetPointValue(numParDistBefore, m_txWrapper.InputFormatting.TopDistance);
        }
        
        void InputFormatting_BottomDistanceChanged(object sender, EventArgs e)
        {
            SetPointValue(numParDistAfter, m_txWrapper.InputFormatting.BottomDistance);
        }
        
        void InputFormatting_LeftIndentChanged(object sender, EventArgs e)
        {
            SetMillimeterValue(numParIndLeft, m_txWrapper.InputFormatting.LeftIndent);
        }

        protected override void OnMainTextActivationChanged()
        {
            // The column, page and both section break items are enabled only while
            // m_bInsideMainText is true; the text-wrap break item is left as it is.
            mnuItemPageBreakColumn.Enabled = mnuItemPageBreakPage.Enabled = mnuItemSectionBreakPage.Enabled = mnuItemSectionBreakCont.Enabled = m_bInsideMainText;
        }

        void m_txWrapper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only CanEdit and BackColor are handled, and any other property name is ignored;
            // CanEdit enables or disables all four groups together.
            switch (e.PropertyName)
            {
                case "CanEdit":
                    SetGroupsEnabled(m_txWrapper.CanEdit);
                    break;
                case "BackColor":
                    drpDnBtnPageBgColor.OverlayColor = new System.Drawing.Color?(m_txWrapper.PageBackColor);
                    break;
            }
        }

        private void numParDistBefore_Changed(object sender, EventArgs e)
        {
            // A null Number leaves the spacing unchanged; otherwise the points are converted to
            // twips and negatives are clamped to 0, so -2 pt stores 0.
            var item = (sender as RibbonTextBox);
            double? distance = item.Number;
            if (distance == null) return;
            m_txWrapper.InputFormatting.TopDistance = Math.Max(EditorBridge.PointsToTwips(distance.Value), 0);
        }

        void numParIndLeft_Changed(object sender, EventArgs e)
        {
            var item = (sender as RibbonTextBox);
            double? indent = item.Number;
            if (indent == null) return;
            // Millimetres are converted to twips and clamped at 0, so a negative entry removes the
            // left indent rather than setting a hanging one.
            m_txWrapper.InputFormatting.LeftIndent = Math.Max(EditorBridge.MillimetersToTwips(indent.Value), 0);
        }

        void numParDistAfter_Changed(object sender, EventArgs e)
        {
            var item = (sender as RibbonTextBox);
            double? distance = item.Number;
            if (distance == null) return;
            // Same flow as the before distance: a null Number is skipped, and the converted points
            // are clamped at 0.
            m_txWrapper.InputFormatting.BottomDistance = Math.Max(EditorBridge.PointsToTwips(distance.Value), 0);
        }

        void numParIndRight_Changed(object sender, EventArgs e)
        {
            var item = (sender as RibbonTextBox);
            double? parRight = item.Number;
            if (parRight == null) return;
            // The right indent uses the same millimetre conversion and zero clamp as the left one.
            m_txWrapper.InputFormatting.RightIndent = Math.Max(EditorBridge.MillimetersToTwips(parRight.Value), 0);
        }

        void mnuPageFrameLineWidth_ItemSelected(object sender, SourceEventArgs e)
        {
            // An empty message does nothing.
            if (string.IsNullOrEmpty(e.Message))
                return;

            // The message is a width in points parsed with the invariant culture, so "0.75" reads
            // the same under any locale; non-numeric text makes double.Parse throw.
            var lineWidth = double.Parse(e.Message, CultureInfo.InvariantCulture);
            // Zero comes from the no-line item: it hides all four sides instead of setting a
            // width.
            if (lineWidth == 0)
            {
                this.SetBorderSides(BorderSides.All, false);
                return;
            }

            // Points times 20 gives twips, truncated by the cast: 0.75 pt gives 15 and 2.25 pt
            // gives 45.
            this.SetBorderLineWidth((int)(lineWidth * 20d));
        }

        void mnuItemPageFrameColorPalette_Selected(object sender, SourceEventArgs e)
        {
            //simple color
            var sc = new NorvoZo.Web.Server.Process.SimpleColor((Dictionary<string, object>)e.Source);
            // e.Source must be the palette's color dictionary; any other type makes the cast throw
            // before a color is applied.
            var color = sc.ToSystemDrawingColor();

            // The color reaches the page border only when the sender is a menu item; with any
            // other sender the method just converts the color and returns.
            if (sender is RibbonMenuItem)
            {
                EditorBridge.ApplyPageBorderColor(CurrentSectionFormat.PageBorder, color);
            }
        }

        private void mnuItemPageBgColorColorPalette_Selected(object sender, SourceEventArgs e)
        {
            //simple color
            var sc = new NorvoZo.Web.Server.Process.SimpleColor((Dictionary<string, object>)e.Source);
            var color = sc.ToSystemDrawingColor();

            if (sender is RibbonMenuItem)
            {
                // Setting PageBackColor here covers the palette path; the overlay is refreshed by
                // the BackColor property-change case, not by this handler.
                m_txWrapper.PageBackColor = color;
            }
        }

        #endregion

        #region *** private ctor methods ***
        public void BuildPaperSizeMenu()
        {
            // Clearing first makes repeated calls rebuild the list instead of appending
            // duplicates.
            mnuPaperSizes.ClearItems();

            var listMenuItems = new List<RibbonMenuItem>();

            var pdata = m_txWrapper.SupportedPaperSizes;
            int nIdx = 0;
            foreach(var page in pdata)
            {
                
                // Dividing by 56.693 gives the millimetres shown in the item text: a width of
                // 11906 yields 210.0 and a height of 16838 yields 297.0, which the 0.# format
                // prints as "210 x 297 mm".
                double width = page.Width / 56.693;
                double height = page.Height / 56.693;

                var dims = $"{width:0.#} x {height:0.#} mm";
                var pName = page.Name;

                // Item names are the menu name plus "_PaperSize_" and the index padded to three
                // digits, such as "_PaperSize_007", which keeps each name unique within one build;
                // the paper name goes in Header and the dimensions in the text.
                var newItem = new RibbonMenuItem(
                        $"{ mnuPaperSizes.Name }_PaperSize_{ nIdx:000}",
                        dims,
                        (NorvoZo.Web.Server.Process.CommandSender)m_txWrapper,
                        this,
                        null
                    )
                    {
                        Header = pName
                    };

                // The lambda captures this iteration's page, since foreach gives each pass its own
                // variable, so each item applies its own size; the section is looked up when the
                // item is picked, not when the menu was built.
                newItem.Selected += (s, e) =>
                {
                    // The stored size divides the same source values by 14.4 instead, so 11906
                    // becomes about 826.8.
                    m_txWrapper.Sections.GetItem().Format.PageSize = new NorvoZo.PageSize(
                        page.Width / 14.4,
                        page.Height / 14.4
                    );
                };
                listMenuItems.Add(newItem);
                nIdx++;
            }
            mnuPaperSizes.AddItems(listMenuItems);
        }
        
        private void mnuPageFrame_Opening(object sender, EventArgs e)
        {
            // GetVisibleBorders returns a flag set, and each side item is ticked when its bit is
            // present.
            var frameSides = PageBorderSettings.GetVisibleBorders(CurrentSectionFormat.PageBorder);

            mnuItemPageFrameLeft.IsChecked = frameSides.HasFlag(BorderSides.Left);
            mnuItemPageFrameTop.IsChecked = frameSides.HasFlag(BorderSides.Top);
            mnuItemPageFrameRight.IsChecked = frameSides.HasFlag(BorderSides.Right);
            mnuItemPageFrameBottom.IsChecked = frameSides.HasFlag(BorderSides.Bottom);
            // HasFlag(All) is true only when every bit of All is also set in frameSides.
            mnuItemPageFrameAll.IsChecked = frameSides.HasFlag(BorderSides.All);
        }

        private void mnuPageFrameLineWidth_Opening(object sender, System.EventArgs e)
        {
            // No line is ticked only when no border side is visible.
            mnuItemPageFrameLineWidth_NoLine.IsChecked = PageBorderSettings.GetVisibleBorders(CurrentSectionFormat.PageBorder) == BorderSides.None;

            // With no frame the width is treated as 0, which matches none of the width items
            // below; otherwise GetBorderLineWidth may return null, and then every width item is
            // left unticked.
            var width = mnuItemPageFrameLineWidth_NoLine.IsChecked
                ? new int?(0)  //no frame
                : this.GetBorderLineWidth();

            this.UpdateLineWidthCheck(mnuItemPageFrameLineWidth_0_25, width);
            this.UpdateLineWidthCheck(mnuItemPageFrameLineWidth_0_5, width);
            this.UpdateLineWidthCheck(mnuItemPageFrameLineWidth_0_75, width);
            this.UpdateLineWidthCheck(mnuItemPageFrameLineWidth_1_0, width);
            this.UpdateLineWidthCheck(mnuItemPageFrameLineWidth_1_5, width);
            this.UpdateLineWidthCheck(mnuItemPageFrameLineWidth_2_25, width);
            this.UpdateLineWidthCheck(mnuItemPageFrameLineWidth_3_0, width);
            this.UpdateLineWidthCheck(mnuItemPageFrameLineWidth_4_5, width);
            this.UpdateLineWidthCheck(mnuItemPageFrameLineWidth_6_0, width);
        }

        private void mnuPageFrameColor_Opening(object sender, EventArgs e)
        {
            System.Drawing.Color black;
            // The assignment inside the first comparison stores SystemColors.WindowText in black
            // for the other three tests; Automatic is ticked only when all four sides use exactly
            // that color.
            mnuItemPageFrameColorAutomatic.IsChecked = ((black = SystemColors.WindowText) == CurrentSectionFormat.PageBorder.LeftLineColor 
                && black == CurrentSectionFormat.PageBorder.TopLineColor 
                && black == CurrentSectionFormat.PageBorder.RightLineColor 
                && black == CurrentSectionFormat.PageBorder.BottomLineColor);
        }

        private void mnuPageFrame_ItemSelected(object sender, SourceEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Message))
                return;

            // e.Info carries the picked item's state; without it the selection is ignored.
            var pc = e.Info;
            if (pc == null) return;

            switch (e.Message)
            {
                case "Top":
                    // The opposite of the item's current tick is passed, so picking a ticked side
                    // hides it and picking an unticked side shows it at the last user width.
                    this.SetBorderSides(BorderSides.Top, !pc.IsChecked);
                    break;
                case "Right":
                    this.SetBorderSides(BorderSides.Right, !pc.IsChecked);
                    break;
                case "Bottom":
                    this.SetBorderSides(BorderSides.Bottom, !pc.IsChecked);
                    break;
                case "Left":
                    this.SetBorderSides(BorderSides.Left, !pc.IsChecked);
                    break;
                case "All":
                    // All changes all four sides together, turning them all off when All was
                    // ticked and all on otherwise; an unknown message changes nothing.
                    this.SetBorderSides(BorderSides.All, !pc.IsChecked);
                    break;
            }
        }

        /// <summary>
        /// Sets a line width image on each line width item that has a non-zero width parameter
        /// </summary>
        private void SetLineWidthImages()
        {
            // Only items with a non-empty, non-zero Parameter get an image, so the no-line entry
            // keeps none; each image is built from the width in points.
            foreach(var item in mnuPageFrameLineWidth.ItemsByName.Values)
            {
                if(string.IsNullOrEmpty(item.Parameter)) 
                    continue;

                var lineWidth = double.Parse(item.Parameter, CultureInfo.InvariantCulture);
                if (lineWidth != 0)
                {
                    item.SmallImageDataUrl = NorvoZo.Web.Server.Process.Ribbon.Extensions.ToLineWidthImageDataURL(lineWidth);
                }
            }
        }


        private void ShowSectionFormatDialog(PageSetupTab.DialogKind kind)
        {
            // The enum is sent as its integer index, so the dialog side must read the members in
            // the same order.
            m_txWrapper.ShowDialog(TXDialogType.SectionFormatDialog, (int)kind);
        }

        /// <summary>
        /// Only the sides whose bits are in sides change: shown sides take
        /// PageBorderSettings.LastUserWidth and hidden ones take 0. With LastUserWidth at 30,
        /// SetBorderSides(Top, true) sets only TopLineWidth, to 30.
        /// </summary>
        private void SetBorderSides(BorderSides sides, bool visible = true)
        {
            NorvoZo.PageBorder tcb = CurrentSectionFormat.PageBorder;

            int lastWidth = PageBorderSettings.LastUserWidth;
             
            if (sides.HasFlag(BorderSides.Left))
                tcb.LeftLineWidth = (visible ? lastWidth : 0);
            if (sides.HasFlag(BorderSides.Top))
                tcb.TopLineWidth = (visible ? lastWidth : 0);
            if (sides.HasFlag(BorderSides.Right))
                tcb.RightLineWidth = (visible ? lastWidth : 0);
            if (sides.HasFlag(BorderSides.Bottom))
                tcb.BottomLineWidth = (visible ? lastWidth : 0);
        }

        private void SetBorderLineWidth(int lineWidth)
        {
            // Storing the width first matters because SetBorderSides reads LastUserWidth, so when
            // there is no border yet, all four sides appear at the new width.
            PageBorderSettings.LastUserWidth = lineWidth;

            if (!HasPageBorder)
            {
                this.SetBorderSides(BorderSides.All, true);
                return;
            }

            // Sides with width 0 stay hidden and only visible ones change: with left at 0 and the
            // others at 20, choosing 1.5 pt sets top, right and bottom to 30 and leaves left at 0.
            var tcb = CurrentSectionFormat.PageBorder;
            if (tcb.LeftLineWidth > 0) tcb.LeftLineWidth = lineWidth;
            if (tcb.TopLineWidth > 0) tcb.TopLineWidth = lineWidth;
            if (tcb.RightLineWidth > 0) tcb.RightLineWidth = lineWidth;
            if (tcb.BottomLineWidth > 0) tcb.BottomLineWidth = lineWidth;
        }

        private bool HasPageBorder
        {
            get
            {
                var tcb = CurrentSectionFormat.PageBorder;
                // True when any side has a non-zero width; all four at 0 means no border.
                return tcb.LeftLineWidth != 0
                    || tcb.TopLineWidth != 0
                    || tcb.RightLineWidth != 0
                    || tcb.BottomLineWidth != 0;
            }
        }

        private int? GetBorderLineWidth()
        {
            // GetBorderWidth returns a nullable width, and a null result leaves every width item
            // unticked in UpdateLineWidthCheck.
            var width = PageBorderSettings.GetBorderWidth(CurrentSectionFormat.PageBorder);

            return width;
        }

        private void UpdateLineWidthCheck(RibbonMenuItem item, int? lineWidth)
        {
            // Items without a Parameter are never ticked here.
            if (string.IsNullOrEmpty(item.Parameter))
            {
                item.IsChecked = false;
                return;
            }

            var numVal = double.Parse(item.Parameter, CultureInfo.InvariantCulture);

            // The item is ticked when the current width in twips equals its points value converted
            // by PointsToTwips; a null width never matches.
            item.IsChecked = lineWidth != null 
                && lineWidth.Value == EditorBridge.PointsToTwips(numVal);
        }

        /// <summary>
        /// Indents use millimetres and distances use points, the same units the Changed handlers
        /// convert back from.
        /// </summary>
        private void RefreshIndentValues()
        {
            SetMillimeterValue(numParIndRight, m_txWrapper.InputFormatting.RightIndent);
            SetMillimeterValue(numParIndLeft, m_txWrapper.InputFormatting.LeftIndent);
            SetPointValue(numParDistBefore, m_txWrapper.InputFormatting.TopDistance);
            SetPointValue(numParDistAfter, m_txWrapper.InputFormatting.BottomDistance);
        }

        private void SetMillimeterValue(RibbonTextBox item, int? twips)
        {
            if (twips.HasValue)
            {
                // The twips are converted to millimetres and rounded to one decimal for display.
                item.Number = Math.Round(EditorBridge.TwipsToMillimeters(twips.Value), 1);
                return;
            }
            // A null twips value shows 0 rather than leaving the previous number.
            item.Number = 0d;
        }

        private void SetPointValue(RibbonTextBox item, int? twips)
        {
            if (twips.HasValue)
            {
                // Same flow as SetMillimeterValue, but the twips are converted to points.
                item.Number = Math.Round(EditorBridge.TwipsToPoints(twips.Value), 1);
                return;
            }
            item.Number = 0d;
        }

        private void SetGroupsEnabled(bool enabled)
        {
            // All four groups always share one enabled state.
            grpColsAndBreaks.Enabled = grpPageSetup.Enabled = grpParIndents.Enabled = grpPageBgAndFrames.Enabled = enabled;
        }


        #endregion





        #region *** GenCodeSetper ***

        
		
        /// <summary>
        /// Every control is fetched by its string key from a group's Sections, Popups, Images,
        /// Labels or ComboBoxes collection, and menu items from their menu's indexer. The keys must
        /// match the ribbon definition exactly, and each menu is fetched before its items.
        /// </summary>
        protected override void GetControlInstances()
        {
            grpPageSetup = 
                Groups["ribbonGroupPageSetup"];
            btnPageSetup = 
                grpPageSetup.Sections["btnPageSetup"];
            drpDnBtnPageOrientation = 
                grpPageSetup.Sections["drpDnBtnPageOrientation"];
            mnuPageOrientation = 
                grpPageSetup.Popups["mnuPageOrientation"];
            mnuItemPortrait = 
                mnuPageOrientation["mnuItemPortrait"];
            mnuItemLandscape = 
                mnuPageOrientation["mnuItemLandscape"];
            drpDnBtnPaperSize = 
                grpPageSetup.Sections["drpDnBtnPaperSize"];
            mnuPaperSizes = 
                grpPageSetup.Popups["mnuPaperSizes"];
           
            grpColsAndBreaks = 
                Groups["ribbonGroupColsAndBreaks"];
            drpDnBtnPageColumns = 
                grpColsAndBreaks.Sections["drpDnBtnPageColumns"];
            mnuPageColumns = 
                grpColsAndBreaks.Popups["mnuPageColumns"];
            mnuItemOneColumn = 
                mnuPageColumns["mnuItemOneColumn"];
            mnuItemTwoColumns = 
                mnuPageColumns["mnuItemTwoColumns"];
            mnuItemThreeColumns = 
                mnuPageColumns["mnuItemThreeColumns"];
            mnuItemMoreColumns = 
                mnuPageColumns["mnuItemMoreColumns"];
            drpDnBtnPageBreaks = 
                grpColsAndBreaks.Sections["drpDnBtnPageBreaks"];
            mnuPageBreaks = 
                grpColsAndBreaks.Popups["mnuPageBreaks"];
            mnuItemPageBreakPage = 
                mnuPageBreaks["mnuItemPageBreakPage"];
            mnuItemPageBreakColumn = 
                mnuPageBreaks["mnuItemPageBreakColumn"];
            mnuItemPageBreakTextWrap = 
                mnuPageBreaks["mnuItemPageBreakTextWrap"];
            mnuItemSectionBreakPage = 
                mnuPageBreaks["mnuItemSectionBreakPage"];
            mnuItemSectionBreakCont = 
                mnuPageBreaks["mnuItemSectionBreakCont"];
           
            grpPageBgAndFrames = 
                Groups["ribbonGroupPageBgAndFrames"];
            drpDnBtnPageBgColor = 
                grpPageBgAndFrames.Sections["drpDnBtnPageBgColor"];
            mnuPageBgColor = 
                grpPageBgAndFrames.Popups["mnuPageBgColor"];
            mnuItemPageBgColorAutomatic = 
                mnuPageBgColor["mnuItemPageBgColorAutomatic"];
            mnuItemPageBgColorColorPalette = 
                mnuPageBgColor["mnuItemPageBgColorColorPalette"];
            mnuItemPageBgColorMoreColors = 
                mnuPageBgColor["mnuItemPageBgColorMoreColors"];
            drpDnBtnPageFrame = 
                grpPageBgAndFrames.Sections["drpDnBtnPageFrame"];
            mnuPageFrame = 
                grpPageBgAndFrames.Popups["mnuPageFrame"];
            mnuItemPageFrameLeft = 
                mnuPageFrame["mnuItemPageFrameLeft"];
            mnuItemPageFrameTop = 
                mnuPageFrame["mnuItemPageFrameTop"];
            mnuItemPageFrameRight = 
                mnuPageFrame["mnuItemPageFrameRight"];
            mnuItemPageFrameBottom = 
                mnuPageFrame["mnuItemPageFrameBottom"];
            mnuItemPageFrameAll = 
                mnuPageFrame["mnuItemPageFrameAll"];
            drpDnBtnPageFrameColor = 
                grpPageBgAndFrames.Sections["drpDnBtnPageFrameColor"];
            mnuPageFrameColor = 
                grpPageBgAndFrames.Popups["mnuPageFrameColor"];
            mnuItemPageFrameColorAutomatic = 
                mnuPageFrameColor["mnuItemPageFrameColorAutomatic"];
            mnuItemPageFrameColorPalette = 
                mnuPageFrameColor["mnuItemPageFrameColorPalette"];
            mnuItemPageFrameColorShowDialog = 
                mnuPageFrameColor["mnuItemPageFrameColorShowDialog"];
            drpDnBtnPageFrameWidth = 
                grpPageBgAndFrames.Sections["drpDnBtnPageFrameWidth"];
            mnuPageFrameLineWidth = 
                grpPageBgAndFrames.Popups["mnuPageFrameLineWidth"];
            mnuItemPageFrameLineWidth_NoLine = 
                mnuPageFrameLineWidth["mnuItemPageFrameLineWidth_NoLine"];
            mnuItemPageFrameLineWidth_0_25 = 
                mnuPageFrameLineWidth["mnuItemPageFrameLineWidth_0_25"];
            mnuItemPageFrameLineWidth_0_5 = 
                mnuPageFrameLineWidth["mnuItemPageFrameLineWidth_0_5"];
            mnuItemPageFrameLineWidth_0_75 = 
                mnuPageFrameLineWidth["mnuItemPageFrameLineWidth_0_75"];
            mnuItemPageFrameLineWidth_1_0 = 
                mnuPageFrameLineWidth["mnuItemPageFrameLineWidth_1_0"];
            mnuItemPageFrameLineWidth_1_5 = 
                mnuPageFrameLineWidth["mnuItemPageFrameLineWidth_1_5"];
            mnuItemPageFrameLineWidth_2_25 = 
                mnuPageFrameLineWidth["mnuItemPageFrameLineWidth_2_25"];
            mnuItemPageFrameLineWidth_3_0 = 
                mnuPageFrameLineWidth["mnuItemPageFrameLineWidth_3_0"];
            mnuItemPageFrameLineWidth_4_5 = 
                mnuPageFrameLineWidth["mnuItemPageFrameLineWidth_4_5"];
            mnuItemPageFrameLineWidth_6_0 = 
                mnuPageFrameLineWidth["mnuItemPageFrameLineWidth_6_0"];
            grpParIndents =
                Groups["ribbonGroupParIndents"];
            imgNumParIndLeft =
                grpParIndents.Images["imgNumParIndLeft"];
            lblNumParIndLeft =
                grpParIndents.Labels["lblNumParIndLeft"];
            // The numeric boxes come from the ComboBoxes collection, although they are typed as
            // RibbonTextBox.
            numParIndLeft =
                grpParIndents.ComboBoxes["numParIndLeft"];
            imgNumParIndRight = 
                grpParIndents.Images["imgNumParIndRight"];
            lblNumParIndRight =
                grpParIndents.Labels["lblNumParIndRight"];
            numParIndRight =
                grpParIndents.ComboBoxes["numParIndRight"];
            imgNumParDistBefore = 
                grpParIndents.Images["imgNumParDistBefore"];
            lblNumParDistBefore =
                grpParIndents.Labels["lblNumParDistBefore"];
            numParDistBefore =
                grpParIndents.ComboBoxes["numParDistBefore"];
            imgNumParDistAfter =
                grpParIndents.Images["imgNumParDistAfter"];
            lblNumParDistAfter =
                grpParIndents.Labels["lblNumParDistAfter"];
            numParDistAfter = 
                grpParIndents.ComboBoxes["numParDistAfter"];
        }
    #endregion
    }
}
