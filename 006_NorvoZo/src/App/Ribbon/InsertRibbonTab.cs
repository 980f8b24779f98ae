using System;
using System.Drawing;
using NorvoZo.Web;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;
using NorvoZo.Drawing;
using NorvoZo;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using App.Overlays;
using ClientDialogs;

namespace App.Ribbon
{
    /// <summary>
    /// Represents a ribbon tab for the obtezo.
    /// </summary>
    class InsertRibbonTab : RibbonTab
    {
        private RibbonGroup2 ribbonGroupPages;
        private RibbonButton ribbonButtonInsertBlankPage;
        private RibbonButton ribbonButtonInsertPageBreak;
        private RibbonGroup2 ribbonGroupTables;
        private RibbonButton ribbonButtonInsertTable;
        private RibbonMenu menuInsertTable;
        private RibbonMenuItem menuItemTableWizard;
        private RibbonMenuItem menuItemInsertTable;
        private RibbonGroup2 ribbonGroupIllustrations;
        private RibbonButton ribbonButtonInsertImage;
        private RibbonMenu menuInsertImage;
        private RibbonMenuItem menuItemInsertImage;
        private RibbonMenu menuInsertImage_Source;
        private RibbonMenuItem menuInsertImage_Source_Local;
        private RibbonMenuItem menuInsertImage_Source_Server;
        private RibbonMenuItem menuItemInsertImagePlacehld;
        private RibbonButton ribbonButtonInsertShape;
        private RibbonMenu menuInsertShape;
        private RibbonMenuItem menuItemLines;
        private RibbonMenuItem menuItemRects;
        private RibbonMenuItem menuItemBasicShapes;
        private RibbonMenuItem menuItemBlockArrows;
        private RibbonMenuItem menuItemEqShapes;
        private RibbonMenuItem menuItemFlchrt;
        private RibbonMenuItem menuItemStarsBanners;
        private RibbonMenuItem menuItemCallouts;
        private RibbonMenuItem menuItemNewDrawingCanvas;
        private RibbonMenuItem menuItemDrawingMarkerLines;
        private RibbonButton ribbonButtonInsertChart;
        private RibbonMenu menuInsertChart;
        private RibbonButton ribbonButtonInsertBarcode;
        private RibbonMenu menuInsertBarcode;
        private RibbonGroup2 ribbonGroupLinks;
        private RibbonButton ribbonButtonInsertHyperlink;
        private RibbonMenu menuInsertHyperlink;
        private RibbonMenuItem menuItemInsertHyperlink;
        private RibbonMenuItem menuItemDeleteHyperlink;
        private RibbonMenuItem menuItemEditHyperlink;
        private RibbonButton ribbonButtonInsertBookmark;
        private RibbonMenu menuInsertBookmark;
        private RibbonMenuItem menuItemInsertBookmark;
        private RibbonMenuItem menuItemEditBookmark;
        private RibbonMenuItem menuItemDeleteBookmark;
        private RibbonMenuItem menuItemShowBookmarks;
        private RibbonGroup2 ribbonGroupHeadersAndFooters;
        private RibbonButton ribbonButtonInsertHeader;
        private RibbonMenu menuInsertHeader;
        private RibbonMenuItem menuItemEditHeader;
        private RibbonMenuItem menuItemRemoveHeader;
        private RibbonButton ribbonButtonInsertFooter;
        private RibbonMenu menuInsertFooter;
        private RibbonMenuItem menuItemEditFooter;
        private RibbonMenuItem menuItemRemoveFooter;
        private RibbonButton ribbonButtonInsertPageNum;
        private RibbonMenu menuInsertPageNumber;
        private RibbonMenuItem menuItemInsertPageNum;
        private RibbonMenuItem menuItemPageNumRemove;
        private RibbonGroup2 ribbonGroupText;
        private RibbonButton ribbonButtonInsertTextFrame;
        private RibbonMenu menuInsertTextFrame;
        private RibbonMenuItem menuItemInsertTextFrame;
        private RibbonMenuItem menuItemShowTextFrameMarkerLines;
        private RibbonButton ribbonButtonInsertFile;
        private RibbonButton ribbonButtonInsertSignature;
        private RibbonGroup2 ribbonGroupSymbols;
        private RibbonButton ribbonButtonInsertSymbol;
        private RibbonMenu menuInsertSymbol;
        private RibbonMenuItem menuItemMoreSymbols;
        public InsertRibbonTab(Dictionary<string, object> commandSender, EditorBridge wrapper, int? tabIndex)
            : base(commandSender, wrapper, tabIndex)
        {
            createMenuInsertShape();
        }

        public void BuildRibbon()
        {
            createMenuInsertChart();
            createMenuInsertBarcode();
            createRibbonTab();
            registerEvents();
        }

        void registerEvents()
        {
            //------------------------ insert page group buttons ---------------

            this.ribbonButtonInsertPageBreak.Clicked += (a, b) =>
            {
                this.m_txWrapper.InsertBreak2(Frames.BreakInfo.Page);
            };
            this.ribbonButtonInsertBlankPage.Clicked += (a, b) =>
            {
                this.m_txWrapper.InsertPageBreak();
            };

            //------------------------ insert tables group buttons ---------------

            this.menuItemInsertTable.Selected += (a, b) =>
            {
                this.m_txWrapper.displayDialog(TXDialogType.InsertTableDialog, 0);
            };

            //------------------------ insert illustrations buttons ---------------

            this.menuItemInsertImagePlacehld.Selected += (a, b) =>
            {
                this.m_txWrapper.InsertPlaceholderImage();
            };
            this.menuInsertImage_Source_Server.Selected += (a, b) =>
            {
                this.m_txWrapper.ShowOpenFileDialog(FileType.Image);
            };
            this.menuItemNewDrawingCanvas.Selected += (a, b) =>
            {
                this.m_txWrapper.InsertDrawingFrame();
            };
            this.menuItemDrawingMarkerLines.Selected += (a, b) =>
            {
                this.m_txWrapper.DrawingMarkerLines = !this.m_txWrapper.DrawingMarkerLines;
            };

            //------------------------ insert shape events ---------------
            this.menuItemLines.Menu.ItemSelected += ItemSelected;
            this.menuItemRects.Menu.ItemSelected += ItemSelected;
            this.menuItemBasicShapes.Menu.ItemSelected += ItemSelected;
            this.menuItemBlockArrows.Menu.ItemSelected += ItemSelected;
            this.menuItemEqShapes.Menu.ItemSelected += ItemSelected;
            this.menuItemFlchrt.Menu.ItemSelected += ItemSelected;
            this.menuItemStarsBanners.Menu.ItemSelected += ItemSelected;
            this.menuItemCallouts.Menu.ItemSelected += ItemSelected;

            this.menuItemInsertHyperlink.Selected += (a, b) =>
            {
                this.m_txWrapper.openHTMLDialog(HTMLDialogType.HyperlinkDialog);
            };
            this.menuItemEditHyperlink.Selected += (a, b) =>
            {
                this.m_txWrapper.openHTMLDialog(HTMLDialogType.HyperlinkDialog);
            };
            this.menuItemDeleteHyperlink.Selected += (a, b) =>
            {
                this.m_txWrapper.RemoveLinkAtCursor();
            };

            //------------------------ insert bookmark events ---------------
            this.menuItemInsertBookmark.Selected += (a, b) =>
            {
                this.insertBookmark();
            };
            this.menuItemEditBookmark.Selected += (a, b) =>
            {
                this.editBookmark();
            };
            this.menuItemDeleteBookmark.Selected += (a, b) =>
            {
                this.deleteBookmark();
            };
            this.menuItemShowBookmarks.Selected += (a, b) =>
            {
                this.m_txWrapper.DocumentTargetMarkers = !this.m_txWrapper.DocumentTargetMarkers;
            };
            //------------------------ insert header/footer buttons ---------------

            this.menuItemEditHeader.Selected += (a, b) =>
            {
                this.m_txWrapper.ToggleHeaderFooter(HeaderFooterType.Header);
            };
            this.menuItemRemoveHeader.Selected += (a, b) =>
            {
                this.m_txWrapper.RemoveHeaderFooter(HeaderFooterType.Header);
            };
            this.menuItemEditFooter.Selected += (a, b) =>
            {
                this.m_txWrapper.ToggleHeaderFooter(HeaderFooterType.Footer);
            };
            this.menuItemRemoveFooter.Selected += (a, b) =>
            {
                this.m_txWrapper.RemoveHeaderFooter(HeaderFooterType.Footer);
            };
            this.menuItemInsertPageNum.Selected += (a, b) =>
            {
                this.m_txWrapper.InsertPageNumberField();
            };
            this.menuItemPageNumRemove.Selected += (a, b) =>
            {
                this.m_txWrapper.ClearPageNumberFields();
            };

            //------------------------ insert text frame buttons ---------------

            this.menuItemInsertTextFrame.Selected += (a, b) =>
            {
                this.insertTextFrame();
            };
            this.menuItemShowTextFrameMarkerLines.Selected += (a, b) =>
            {
                this.m_txWrapper.TextFrameMarkerLines = !this.m_txWrapper.TextFrameMarkerLines;
            };
            this.ribbonButtonInsertFile.Clicked += (a, b) =>
            {
                this.m_txWrapper.openHTMLDialog(HTMLDialogType.InsertDocumentFileDialog);
            };

            //------------------------ symbol group ---------------
            this.menuInsertSymbol.ItemSelected += (a, b) =>
            {
                try
                {
                    this.m_txWrapper.SendCharacterInput(b.Message[0]);
                }
                catch { }
            };
            this.menuItemMoreSymbols.Selected += (a, b) =>
            {
                this.m_txWrapper.displayDialog(TXDialogType.InsertSymbolDialog, 0);
            };

            // special buttons
            this.ribbonButtonInsertSignature.Clicked += this.insertSignature;

            // register all events
            registerCancelClickEvents();
        }

        /// <summary>
        /// Inserts a new shape
        /// </summary>
        void ItemSelected(object sender, SourceEventArgs e)
        {
            this.m_txWrapper.InsertShape((ShapeType)Enum.Parse(typeof(ShapeType), e.Message));
        }
        void InsertBarcode(object sender, SourceEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Message))
            {
                this.m_txWrapper.InsertBarcode((NorvoZo.Barcode.BarcodeType)Enum.Parse(typeof(NorvoZo.Barcode.BarcodeType), e.Message));
            }
        }
        private void insertSignature(object sender, EventArgs e)
        {
            NorvoZo.FrameInsertionMode f = (NorvoZo.FrameInsertionMode)0x90002;

            this.m_txWrapper.InsertSignatureField(new Size(2880, 1880), "", 0, f);
        }

        protected override void OnMainTextActivationChanged()
        {
            ribbonButtonInsertBlankPage.Enabled = ribbonButtonInsertPageBreak.Enabled = m_bInsideMainText;
        }
        void registerCancelClickEvents()
        {
            // register events
            this.m_txWrapper.PropertyChanged += new PropertyChangedEventHandler(m_txWrapper_PropertyChanged);
            this.menuInsertShape.Opening += new EventHandler(menuInsertShape_Opening);

            this.menuInsertBookmark.Opening += new EventHandler(menuInsertBookmark_Opening);
            this.menuInsertHyperlink.Opening += new EventHandler(menuInsertHyperlink_Opening);
            this.menuInsertHeader.Opening += new EventHandler(menuInsertHeader_Opening);
            this.menuInsertFooter.Opening += new EventHandler(menuInsertFooter_Opening);

            this.menuInsertTextFrame.Opening += new EventHandler(menuInsertTextFrame_Opening);

            // register extern events
            this.m_tx.FootnoteSectionActivated += (a, b) =>
            {
                this.ribbonButtonInsertSignature.Enabled = false;
            };
            this.m_tx.FootnoteSectionDeactivated += (a, b) =>
            {
                this.ribbonButtonInsertSignature.Enabled = true;
            };
        }
        void menuInsertShape_Opening(object sender, EventArgs e)
        {
            this.menuItemLines.Enabled = this.menuItemRects.Enabled = this.menuItemBasicShapes.Enabled =
            this.menuItemBlockArrows.Enabled = this.menuItemEqShapes.Enabled = this.menuItemFlchrt.Enabled =
            this.menuItemStarsBanners.Enabled = this.menuItemCallouts.Enabled =
            this.menuItemNewDrawingCanvas.Enabled = this.m_txWrapper.CanEdit;
            this.menuItemDrawingMarkerLines.IsChecked = this.m_txWrapper.DrawingMarkerLines;
        }

        void menuInsertTextFrame_Opening(object sender, EventArgs e)
        {
            bool bCanEdit = this.m_txWrapper.CanEdit;
            this.menuItemInsertTextFrame.Enabled = bCanEdit;
            this.menuItemShowTextFrameMarkerLines.IsChecked = this.m_txWrapper.TextFrameMarkerLines;
        }

        void menuInsertFooter_Opening(object sender, EventArgs e)
        {
            bool bActive = (this.m_txWrapper.HeadersAndFooters.GetItem(HeaderFooterType.Footer) != null);

            this.menuItemRemoveFooter.Enabled = bActive;
        }

        void menuInsertHeader_Opening(object sender, EventArgs e)
        {
            bool bActive = (this.m_txWrapper.HeadersAndFooters.GetItem(HeaderFooterType.Header) != null);

            this.menuItemRemoveHeader.Enabled = bActive;
        }

        void m_txWrapper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CanEdit")
            {
                this.ribbonButtonInsertSignature.Enabled = !this.m_bHeaderFooterActive && this.m_txWrapper.CanEdit;
            }
        }

        /// <summary>
        /// A HeaderFooter object is activated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void TX_HeaderFooterActivated(object sender, HeaderFooterEventArgs e)
        {
            base.TX_HeaderFooterActivated(sender, e);

            this.ribbonButtonInsertPageNum.Enabled = this.m_txWrapper.CanEdit;
            this.ribbonButtonInsertSignature.Enabled = false;
        }

        /// <summary>
        /// A HeaderFooter object is deactivated.
        /// </summary>
        protected override void TX_HeaderFooterDeactivated(object sender, HeaderFooterEventArgs e)
        {
            base.TX_HeaderFooterDeactivated(sender, e);
            this.TX_ContentsReset(sender, e);
        }

        /// <summary>
        /// A text frame has been activated
        /// </summary>
        protected override void TX_TextFrameActivated(object sender, TextFrameEventArgs e)
        {
            base.TX_TextFrameActivated(sender, e);

            this.ribbonButtonInsertSignature.Enabled = false;
        }

        /// <summary>
        /// A text frame has been deactivated
        /// </summary>
        protected override void TX_TextFrameDeactivated(object sender, TextFrameEventArgs e)
        {
            base.TX_TextFrameDeactivated(sender, e);

            this.ribbonButtonInsertSignature.Enabled = this.m_txWrapper.CanEdit;
        }

        /// <summary>
        /// The contents have been reset
        /// </summary>
        protected override void TX_ContentsReset(object sender, EventArgs e)
        {
            base.TX_ContentsReset(sender, e);

            this.ribbonButtonInsertPageNum.Enabled = false;
            this.ribbonButtonInsertSignature.Enabled = this.m_txWrapper.CanEdit;
        }

        void menuInsertHyperlink_Opening(object sender, EventArgs e)
        {
            bool bCanEdit = this.m_txWrapper.CanEdit;

            this.menuItemInsertHyperlink.Enabled = bCanEdit;
            bool bHyperlinkActivated = (this.m_txWrapper.HypertextLinks.GetItem() != null || this.m_txWrapper.DocumentLinks.GetItem() != null) && bCanEdit;

            this.menuItemEditHyperlink.Enabled = this.menuItemDeleteHyperlink.Enabled = bHyperlinkActivated;
        }

        void menuInsertBookmark_Opening(object sender, EventArgs e)
        {
            bool bCanEdit = this.m_txWrapper.CanEdit;
            bool bBookmarksAvailable = this.m_txWrapper.DocumentTargets.Count > 0;

            this.menuItemEditBookmark.Enabled = this.menuItemDeleteBookmark.Enabled = bBookmarksAvailable && bCanEdit;
            this.menuItemInsertBookmark.Enabled = bCanEdit;
            this.menuItemShowBookmarks.IsChecked = this.m_txWrapper.DocumentTargetMarkers;
        }

        //---------------------------------------------------------

        void createMenuInsertChart()
        {
            RibbonMenuItem[] items = EditorBridge.CreateChartItems(this.menuInsertChart.Name + "_", m_commandSender, this);
            foreach (RibbonMenuItem item in items)
            {
                item.Menu.ItemSelected += insertChart;
            }
            this.menuInsertChart.AddItems(items);
        }

        void insertChart(object sender, SourceEventArgs e)
        {
            ChartTemplateType chartType = NorvoZo.Web.Server.Process.Extensions.ToEnumValue<ChartTemplateType>(e.Message, false);
            this.m_txWrapper.InsertChart(chartType);
        }

        void createMenuInsertBarcode()
        {
            IEnumerable<RibbonMenuItem> items = Enum.GetValues(typeof(NorvoZo.Barcode.BarcodeType))
                .Cast<NorvoZo.Barcode.BarcodeType>()
                .Select(bt => bt.ToString())
                .Select(name => new RibbonMenuItem(this.menuInsertBarcode.Name + "_" + name, name, m_commandSender, this, null)
                {
                    ImageName = "TXITEM_BARCODE_" + name,
                    Parameter = name
                });
            this.menuInsertBarcode.AddItems(items);
            this.menuInsertBarcode.ItemSelected += InsertBarcode;
        }

        void createMenuInsertShape()
        {
            this.menuItemLines.Menu = new RibbonMenu("mnuInsertShape_Lines", RibbonMenuItemSize.Small, m_commandSender, this, null) { MaxHeight = 200 };
            this.menuItemRects.Menu = new RibbonMenu("mnuInsertShape_Rectangles", RibbonMenuItemSize.Small, m_commandSender, this, null) { MaxHeight = 200 };
            this.menuItemBasicShapes.Menu = new RibbonMenu("mnuInsertShape_BasicShapes", RibbonMenuItemSize.Small, m_commandSender, this, null) { MaxHeight = 200 };
            this.menuItemBlockArrows.Menu = new RibbonMenu("mnuInsertShape_BlockArrows", RibbonMenuItemSize.Small, m_commandSender, this, null) { MaxHeight = 200 };
            this.menuItemEqShapes.Menu = new RibbonMenu("mnuInsertShape_Equations", RibbonMenuItemSize.Small, m_commandSender, this, null) { MaxHeight = 200 };
            this.menuItemFlchrt.Menu = new RibbonMenu("mnuInsertShape_FlowCharts", RibbonMenuItemSize.Small, m_commandSender, this, null) { MaxHeight = 200 };
            this.menuItemStarsBanners.Menu = new RibbonMenu("mnuInsertShape_StarsAndBanners", RibbonMenuItemSize.Small, m_commandSender, this, null) { MaxHeight = 200 };
            this.menuItemCallouts.Menu = new RibbonMenu("mnuInsertShape_Callouts", RibbonMenuItemSize.Small, m_commandSender, this, null) { MaxHeight = 200 };

            addShapeItems(this.menuItemLines.Menu, ShapeCategories.LineShapes);
            addShapeItems(this.menuItemRects.Menu, ShapeCategories.RectangleShapes);
            addShapeItems(this.menuItemBasicShapes.Menu, ShapeCategories.BasicShapeTypes);
            addShapeItems(this.menuItemBlockArrows.Menu, ShapeCategories.BlockArrowShapes);
            addShapeItems(this.menuItemEqShapes.Menu, ShapeCategories.EquationShapes);
            addShapeItems(this.menuItemFlchrt.Menu, ShapeCategories.FlowChartShapes);
            addShapeItems(this.menuItemStarsBanners.Menu, ShapeCategories.StarsAndBannersShapes);
            addShapeItems(this.menuItemCallouts.Menu, ShapeCategories.CalloutShapes);

            this.menuItemLines.Text = ResourceExtensions.ToLocalizedTXString("HEADER_LinesCategory");
            this.menuItemRects.Text = ResourceExtensions.ToLocalizedTXString("HEADER_RectanglesCategory");
            this.menuItemBasicShapes.Text = ResourceExtensions.ToLocalizedTXString("HEADER_BasicShapesCategory");
            this.menuItemBlockArrows.Text = ResourceExtensions.ToLocalizedTXString("HEADER_BlockArrowsCategory");
            this.menuItemEqShapes.Text = ResourceExtensions.ToLocalizedTXString("HEADER_EquationShapesCategory");
            this.menuItemFlchrt.Text = ResourceExtensions.ToLocalizedTXString("HEADER_FlowChartCategory");
            this.menuItemStarsBanners.Text = ResourceExtensions.ToLocalizedTXString("HEADER_StarsAndBannersCategory");
            this.menuItemCallouts.Text = ResourceExtensions.ToLocalizedTXString("HEADER_CalloutsCategory");
            this.menuItemNewDrawingCanvas.Text = ResourceExtensions.ToLocalizedTXString("HEADER_InsertDrawingCanvas");
            this.menuItemDrawingMarkerLines.Text = ResourceExtensions.ToLocalizedTXString("HEADER_DrawingMarkerLines");
        }

        void addShapeItems(RibbonMenu menu, ShapeType[] shapeTypes)
        {
            IEnumerable<RibbonMenuItem> items = shapeTypes.Select(shapeType => createShapeMenuItem(menu.Name, shapeType));
            menu.AddItems(items);
        }

        RibbonMenuItem createShapeMenuItem(string menuName, ShapeType shapeType)
        {
            string tooltip = ResourceExtensions.ToLocalizedTXString(string.Format("TOOLTIP_SHAPE_{0}", shapeType));
            return new RibbonMenuItem(menuName + "_" + shapeType.ToString().ToLower(), tooltip, m_commandSender, this, null)
            {
                ImageName = NorvoZo.Web.Server.Process.Ribbon.Extensions.ToTXItemName(shapeType),
                Parameter = shapeType.ToString()
            };
        }

        void insertTextFrame()
        {
            if (!m_tx.CanEdit)
                return;

            bool bInFootnote = ((ServerObteZo)m_tx).TextParts.GetItem() is FootnoteSection;
            TextFrame textFrame = new TextFrame(new Size(1440, 1440));

            if (bInFootnote)
            {
                ((ServerObteZo)m_tx).TextFrames.Add(textFrame, -1);
                return;
            }

            ((ServerObteZo)m_tx).TextFrames.Add(textFrame, (TextFrameInsertionMode)0x10008);
        }

        void insertBookmark()
        {
            if (!m_tx.CanEdit)
                return;

            InsertBookmarkDialog2 dialog = new InsertBookmarkDialog2(m_txWrapper, ((ServerObteZo)m_tx).DocumentTargets.GetItem(), NorvoZo.Web.Server.Process.Extensions.GetDocumentTargets(m_tx), false);
            dialog.Closed += insertBookmarkDialog_Closed;
            dialog.Show();
        }

        void insertBookmarkDialog_Closed(object sender, EventArgs e)
        {
            InsertBookmarkDialog2 dialog = sender as InsertBookmarkDialog2;
            if (dialog == null)
                return;

            dialog.Closed -= insertBookmarkDialog_Closed;
            if (!dialog.DialogResult)
                return;

            DocumentTarget target = new DocumentTarget(dialog.TargetName) { Deleteable = dialog.Deleteable };
            if (!((ServerObteZo)m_tx).DocumentTargets.Add(target))
            {
                this.m_txWrapper.ShowMessageBox(NorvoZo.Web.Server.Process.Properties.Resources.MSG_BOX_CAPTION_ERR_MSG, NorvoZo.Web.Server.Process.Properties.Resources.EXC_BOOKMARK_COULD_NOT_CREATE);
                return;
            }

            this.m_txWrapper.ExtraOptionsEnabled = true;
            this.m_txWrapper.SendInputPosition();
        }

        void editBookmark()
        {
            if (m_tx.CanEdit)
            {
                InsertBookmarkDialog2 dialog = new InsertBookmarkDialog2(m_txWrapper, ((ServerObteZo)m_tx).DocumentTargets.GetItem(), NorvoZo.Web.Server.Process.Extensions.GetDocumentTargets(m_tx), true);
                dialog.Closed += editBookmarkDialog_Closed;
                dialog.Show();
            }
        }

        void editBookmarkDialog_Closed(object sender, EventArgs e)
        {
            InsertBookmarkDialog2 dialog = sender as InsertBookmarkDialog2;
            if (dialog == null)
                return;

            dialog.Closed -= editBookmarkDialog_Closed;
            if (!dialog.DialogResult)
                return;

            DocumentTarget target = NorvoZo.Web.Server.Process.Extensions.GetDocumentTargets(m_tx)
                .FirstOrDefault(t => t.GetHashCode() == dialog.TargetHashCode);
            if (target == null)
                return;

            target.TargetName = dialog.TargetName;
            target.Deleteable = dialog.Deleteable;
            this.m_txWrapper.ExtraOptionsEnabled = true;
        }

        void deleteBookmark()
        {
            if (m_tx.CanEdit && ((ServerObteZo)m_tx).DocumentTargets.Count > 0)
            {
                DeleteBookmarksDialog2 dialog = new DeleteBookmarksDialog2(NorvoZo.Web.Server.Process.Extensions.GetDocumentTargets(m_tx), ((ServerObteZo)m_tx).DocumentTargets.GetItem(), m_txWrapper);
                dialog.Closed += deleteBookmarksDialog_Closed;
                dialog.Show();
            }
        }

        void deleteBookmarksDialog_Closed(object sender, EventArgs e)
        {
            DeleteBookmarksDialog2 dialog = sender as DeleteBookmarksDialog2;
            if (dialog == null)
                return;

            dialog.Closed -= deleteBookmarksDialog_Closed;
            if (!dialog.DialogResult)
                return;

            foreach (DocumentTarget target in dialog.DeletedTargets)
            {
                ((ServerObteZo)m_tx).DocumentTargets.Remove(target);
            }
        }

        void createRibbonTab()
        {
            m_canEditDependentControls.AddRange(new RibbonGroup2[] {
                this.ribbonGroupPages, 
                this.ribbonGroupTables,
                this.ribbonGroupLinks, 
                this.ribbonGroupSymbols, 
                this.ribbonGroupIllustrations, 
                this.ribbonGroupText, 
                this.ribbonGroupHeadersAndFooters});
        }

        protected override void GetControlInstances()
        {
            //------------------------ insert page group ---------------

            ribbonGroupPages = Groups["ribbonGroupPages"];
            ribbonButtonInsertBlankPage = ribbonGroupPages.Sections["btnBlankPage"];
            ribbonButtonInsertPageBreak = ribbonGroupPages.Sections["btnPageBreak"];

            //------------------------ insert tables group ---------------

            ribbonGroupTables = Groups["ribbonGroupTables"];
            ribbonButtonInsertTable = ribbonGroupTables.Sections["drpDnBtnInsertTable"];
            menuInsertTable = ribbonGroupTables.Popups["mnuInsertTable"];
            menuItemTableWizard = menuInsertTable["mnuItemTableWizard"];
            menuItemInsertTable = menuInsertTable["mnuItemInsertTable"];

            //------------------------ illustrations group ---------------
            ribbonGroupIllustrations = Groups["ribbonGroupIllustrations"];
            ribbonButtonInsertImage = ribbonGroupIllustrations.Sections["drpDnBtnInsertImage"];
            menuInsertImage = ribbonGroupIllustrations.Popups["mnuInsertImage"];
            menuItemInsertImage = menuInsertImage["mnuItemInsertImage"];
            menuInsertImage_Source = menuItemInsertImage.Menu;
            menuInsertImage_Source_Local = menuInsertImage_Source["mnuInsertImage_Source_Local"];
            menuInsertImage_Source_Server = menuInsertImage_Source["mnuInsertImage_Source_Server"];
            menuItemInsertImagePlacehld = menuInsertImage["mnuItemInsertImagePlacehld"];

            ribbonButtonInsertBarcode = ribbonGroupIllustrations.Sections["drpDnBtnInsertBarcode"];
            menuInsertBarcode = ribbonGroupIllustrations.Popups["mnuInsertBarcode"];

            ribbonButtonInsertShape = ribbonGroupIllustrations.Sections["drpDnBtnInsertShape"];
            menuInsertShape = ribbonGroupIllustrations.Popups["mnuInsertShape"];
            menuItemLines = menuInsertShape["mnuItemLines"];
            menuItemRects = menuInsertShape["mnuItemRects"];
            menuItemBasicShapes = menuInsertShape["mnuItemBasicShapes"];
            menuItemBlockArrows = menuInsertShape["mnuItemBlockArrows"];
            menuItemEqShapes = menuInsertShape["mnuItemEqShapes"];
            menuItemFlchrt = menuInsertShape["mnuItemFlchrt"];
            menuItemStarsBanners = menuInsertShape["mnuItemStarsBanners"];
            menuItemCallouts = menuInsertShape["mnuItemCallouts"];
            menuItemNewDrawingCanvas = menuInsertShape["mnuItemNewDrawingCanvas"];

            ribbonButtonInsertChart = ribbonGroupIllustrations.Sections["drpDnBtnInsertChart"];
            menuInsertChart = ribbonGroupIllustrations.Popups["mnuInsertChart"];

            menuItemDrawingMarkerLines = menuInsertShape["mnuItemDrawingMarkerLines"];

            //------------------------ links group ---------------
            ribbonGroupLinks = Groups["ribbonGroupLinks"];
            ribbonButtonInsertHyperlink = ribbonGroupLinks.Sections["drpDnBtnInsertHyperlink"];
            menuInsertHyperlink = ribbonGroupLinks.Popups["mnuInsertHyperlink"];
            menuItemInsertHyperlink = menuInsertHyperlink["mnuItemInsertHyperlink"];
            menuItemDeleteHyperlink = menuInsertHyperlink["mnuItemDeleteHyperlink"];
            menuItemEditHyperlink = menuInsertHyperlink["mnuItemEditHyperlink"];

            ribbonButtonInsertBookmark = ribbonGroupLinks.Sections["drpDnBtnInsertBookmark"];
            menuInsertBookmark = ribbonGroupLinks.Popups["mnuInsertBookmark"];
            menuItemInsertBookmark = menuInsertBookmark["mnuItemInsertBookmark"];
            menuItemEditBookmark = menuInsertBookmark["mnuItemEditBookmark"];
            menuItemDeleteBookmark = menuInsertBookmark["mnuItemDeleteBookmark"];
            menuItemShowBookmarks = menuInsertBookmark["mnuItemShowBookmarks"];

            //------------------------ headers & footers group ---------------
            ribbonGroupHeadersAndFooters = Groups["ribbonGroupHeadersAndFooters"];
            ribbonButtonInsertHeader = ribbonGroupHeadersAndFooters.Sections["drpDnBtnInsertHeader"];
            menuInsertHeader = ribbonGroupHeadersAndFooters.Popups["mnuInsertHeader"];
            menuItemEditHeader = menuInsertHeader["mnuItemEditHeader"];
            menuItemRemoveHeader = menuInsertHeader["mnuItemRemoveHeader"];
            ribbonButtonInsertFooter = ribbonGroupHeadersAndFooters.Sections["drpDnBtnInsertFooter"];
            menuInsertFooter = ribbonGroupHeadersAndFooters.Popups["mnuInsertFooter"];
            menuItemEditFooter = menuInsertFooter["mnuItemEditFooter"];
            menuItemRemoveFooter = menuInsertFooter["mnuItemRemoveFooter"];
            ribbonButtonInsertPageNum = ribbonGroupHeadersAndFooters.Sections["drpDnBtnInsertPageNum"];
            menuInsertPageNumber = ribbonGroupHeadersAndFooters.Popups["mnuInsertPageNumber"];
            menuItemInsertPageNum = menuInsertPageNumber["mnuItemInsertPageNum"];
            menuItemPageNumRemove = menuInsertPageNumber["mnuItemPageNumRemove"];

            //------------------------ text group ---------------
            ribbonGroupText = Groups["ribbonGroupText"];
            ribbonButtonInsertTextFrame = ribbonGroupText.Sections["drpDnBtnInsertTextFrame"];
            menuInsertTextFrame = ribbonGroupText.Popups["mnuInsertTextFrame"];
            menuItemInsertTextFrame = menuInsertTextFrame["mnuItemInsertTextFrame"];
            menuItemShowTextFrameMarkerLines = menuInsertTextFrame["mnuItemShowTextFrameMarkerLines"];

            // insert file button
            ribbonButtonInsertFile = ribbonGroupText.Sections["btnInsertFile"];
            ribbonButtonInsertSignature = ribbonGroupText.Sections["btnInsertSignature"];

            //------------------------ symbols group ---------------
            ribbonGroupSymbols = Groups["ribbonGroupSymbols"];
            ribbonButtonInsertSymbol = ribbonGroupSymbols.Sections["drpDnBtnInsertSymbol"];
            menuInsertSymbol = ribbonGroupSymbols.Popups["mnuInsertSymbol"];
            menuItemMoreSymbols = menuInsertSymbol["mnuItemMoreSymbols"];
        }

        private sealed class ShapeCategories
        {
            public static readonly ShapeType[] LineShapes;
            public static readonly ShapeType[] RectangleShapes;
            public static readonly ShapeType[] BasicShapeTypes;
            public static readonly ShapeType[] BlockArrowShapes;
            public static readonly ShapeType[] EquationShapes;
            public static readonly ShapeType[] FlowChartShapes;
            public static readonly ShapeType[] StarsAndBannersShapes;
            public static readonly ShapeType[] CalloutShapes;

            // Each category is a run of the engine's shape types, first to last.
            static ShapeCategories()
            {
                Func<ShapeType, ShapeType, ShapeType[]> run = (first, last) =>
                    ((ShapeType[])Enum.GetValues(typeof(ShapeType))).Where(t => t >= first && t <= last).ToArray();
                LineShapes = run(ShapeType.Line, ShapeType.CurvedConnector3);
                RectangleShapes = run(ShapeType.Rectangle, ShapeType.Round2DiagonalRectangle);
                BasicShapeTypes = run(ShapeType.Ellipse, ShapeType.RightBrace);
                BlockArrowShapes = run(ShapeType.RightArrow, ShapeType.CircularArrow);
                EquationShapes = run(ShapeType.MathPlus, ShapeType.MathNotEqual);
                FlowChartShapes = run(ShapeType.FlowChartProcess, ShapeType.FlowChartDisplay);
                StarsAndBannersShapes = run(ShapeType.IrregularSeal1, ShapeType.Star8);
                CalloutShapes = new ShapeType[0];
            }
        }
    }
}
