/*
 * Drives a ribbon tab for frame objects in a document editor. It binds menu items and text boxes
 * to actions on the current frame (image, drawing, barcode, text frame, chart or signature field)
 * and mirrors that frame's state back into check marks, overlay colors and numbers. InitializeAll
 * must run after GetControlInstances has filled the control fields; it builds the chart-type menu,
 * sets line-width preview images, wires every handler and does a first refresh. Editor events such
 * as selection, creation, deletion, drawing activation and undo/redo all end in UpdateFromFrame,
 * which reads a format-options object for the frame and hands it to per-kind update methods. All
 * handlers share activeDrawingFrame and isDrawingActivated, and most actions target
 * activeDrawingFrame first and fall back to the editor's selected frame.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using App.Overlays;
using Frames;
using NorvoZo;
using NorvoZo.DataVisualization;
using NorvoZo.Drawing;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;
using Alignment = NorvoZo.Barcode.Alignment;
using HorizontalAlignment = NorvoZo.HorizontalAlignment;
using VerticalAlignment = NorvoZo.VerticalAlignment;
using Image = NorvoZo.Image;
using Shape = NorvoZo.Drawing.Shape;
using TXDialogType = NorvoZo.Web.Server.TXDialogType;
using Resources = NorvoZo.Web.Server.Process.Properties.Resources;
using ApplicationMode = NorvoZo.Web.Server.ApplicationMode;

namespace App.Ribbon
{
    /// <summary>
    /// The base RibbonTab receives the tabs dictionary, the command sender and the document id
    /// unchanged; this class adds the frame-specific wiring on top of the base members m_tx,
    /// m_txWrapper and m_commandSender.
    /// </summary>
    internal class FrameRibbonTab : NorvoZo.Web.Server.Process.Ribbon.RibbonTab
    {
        /// <summary>
        /// The drawing frame that shape and frame commands act on before they fall back to the
        /// editor's selected frame. It is set when a drawing frame is selected while no drawing is
        /// activated, or when a drawing is activated. It is cleared on deactivation, on any drawing
        /// deletion, or when the same drawing is deselected outside activation.
        /// </summary>
        private DrawingFrame activeDrawingFrame;
        /// <summary>
        /// Barcode frame recorded when a barcode frame is selected and cleared when a frame holding
        /// the same Barcode object is deselected; the barcode commands themselves read the editor's
        /// selected frame instead.
        /// </summary>
        private BarcodeFrame selectedBarcodeFrame;
        /// <summary>
        /// True from DrawingActivated until DrawingDeactivated or DrawingDeleted. While it is true,
        /// frame selection and deselection leave activeDrawingFrame alone, and the flag is passed
        /// to GetInfo when the wrap menu and drawing controls are refreshed.
        /// </summary>
        private bool isDrawingActivated;

        #region " UI Control Declarations "
        /// <summary>
        /// These fields are filled by GetControlInstances, which looks each control up by name in
        /// the ribbon definition; every other member dereferences them without null checks, so they
        /// must be assigned before InitializeAll or any handler runs.
        /// </summary>
        private RibbonGroup2 frameArrangeGroup;
        private RibbonButton wrapTextButton;
        private RibbonMenu wrapTextMenu;
        private RibbonMenuItem wrapInlineItem;
        private RibbonMenuItem wrapTopAndBottomItem;
        private RibbonMenuItem wrapSquareItem;
        private RibbonMenuItem wrapBehindTextItem;
        private RibbonMenuItem wrapInFrontOfTextItem;
        private RibbonMenuItem wrapMoreOptionsItem;
        private RibbonButton bringToFrontButton;
        private RibbonMenu bringToFrontMenu;
        private RibbonMenuItem bringToFrontItem;
        private RibbonMenuItem bringForwardItem;
        private RibbonMenuItem bringInFrontOfTextItem;
        private RibbonButton sendToBackButton;
        private RibbonMenu sendToBackMenu;
        private RibbonMenuItem sendToBackItem;
        private RibbonMenuItem sendBackwardItem;
        private RibbonMenuItem sendBehindTextItem;
        private RibbonButton positionButton;
        private RibbonMenu positionMenu;
        private RibbonMenuItem positionLeftItem;
        private RibbonMenuItem positionCenterItem;
        private RibbonMenuItem positionRightItem;
        private RibbonMenuItem positionOtherItem;
        private RibbonGroup2 frameSizeGroup;
        private RibbonImage frameHeightImage;
        private RibbonLabel frameHeightLabel;
        private RibbonTextBox frameHeightTextBox;
        private RibbonImage frameWidthImage;
        private RibbonLabel frameWidthLabel;
        private RibbonTextBox frameWidthTextBox;
        private RibbonGroup2 shapesGroup;
        private RibbonButton shapeLineColorButton;
        private RibbonMenu shapeLineColorMenu;
        private RibbonMenuItem shapeLineColorAutomaticItem;
        private RibbonMenuItem shapeLineColorPaletteItem;
        private RibbonMenuItem shapeLineColorMoreItem;
        private RibbonButton shapeBackColorButton;
        private RibbonMenu shapeBackColorMenu;
        private RibbonMenuItem shapeBackColorAutomaticItem;
        private RibbonMenuItem shapeBackColorPaletteItem;
        private RibbonMenuItem shapeBackColorMoreItem;
        private RibbonButton shapeLineWidthButton;
        private RibbonMenu shapeLineWidthMenu;
        private RibbonMenuItem shapeLineWidth025Item;
        private RibbonMenuItem shapeLineWidth050Item;
        private RibbonMenuItem shapeLineWidth075Item;
        private RibbonMenuItem shapeLineWidth100Item;
        private RibbonMenuItem shapeLineWidth150Item;
        private RibbonMenuItem shapeLineWidth225Item;
        private RibbonMenuItem shapeLineWidth300Item;
        private RibbonMenuItem shapeLineWidth450Item;
        private RibbonMenuItem shapeLineWidth600Item;
        private RibbonButton shapeTransparencyButton;
        private RibbonMenu shapeTransparencyMenu;
        private RibbonMenuItem shapeTransparency000Item;
        private RibbonMenuItem shapeTransparency010Item;
        private RibbonMenuItem shapeTransparency020Item;
        private RibbonMenuItem shapeTransparency030Item;
        private RibbonMenuItem shapeTransparency040Item;
        private RibbonMenuItem shapeTransparency050Item;
        private RibbonMenuItem shapeTransparency060Item;
        private RibbonMenuItem shapeTransparency070Item;
        private RibbonMenuItem shapeTransparency080Item;
        private RibbonMenuItem shapeTransparency090Item;
        private RibbonButton shapeRotateButton;
        private RibbonMenu shapeRotateMenu;
        private RibbonMenuItem shapeRotateRightItem;
        private RibbonMenuItem shapeRotateLeftItem;
        private RibbonMenuItem shapeFlipHorizontalItem;
        private RibbonMenuItem shapeFlipVerticalItem;
        private RibbonGroup2 barcodeGroup;
        private RibbonButton barcodeForeColorButton;
        private RibbonMenu barcodeForeColorMenu;
        private RibbonMenuItem barcodeForeColorAutomaticItem;
        private RibbonMenuItem barcodeForeColorPaletteItem;
        private RibbonMenuItem barcodeForeColorMoreItem;
        private RibbonButton barcodeBackColorButton;
        private RibbonMenu barcodeBackColorMenu;
        private RibbonMenuItem barcodeBackColorAutomaticItem;
        private RibbonMenuItem barcodeBackColorPaletteItem;
        private RibbonMenuItem barcodeBackColorMoreItem;
        private RibbonButton barcodeTransparencyButton;
        private RibbonMenu barcodeTransparencyMenu;
        private RibbonMenuItem barcodeTransparency000Item;
        private RibbonMenuItem barcodeTransparency010Item;
        private RibbonMenuItem barcodeTransparency020Item;
        private RibbonMenuItem barcodeTransparency030Item;
        private RibbonMenuItem barcodeTransparency040Item;
        private RibbonMenuItem barcodeTransparency050Item;
        private RibbonMenuItem barcodeTransparency060Item;
        private RibbonMenuItem barcodeTransparency070Item;
        private RibbonMenuItem barcodeTransparency080Item;
        private RibbonMenuItem barcodeTransparency090Item;
        private RibbonButton barcodeHorizontalAlignButton;
        private RibbonMenu barcodeHorizontalAlignMenu;
        private RibbonMenuItem barcodeAlignLeftItem;
        private RibbonMenuItem barcodeAlignCenterItem;
        private RibbonMenuItem barcodeAlignRightItem;
        private RibbonButton barcodeVerticalAlignButton;
        private RibbonMenu barcodeVerticalAlignMenu;
        private RibbonMenuItem barcodeAlignTopItem;
        private RibbonMenuItem barcodeAlignMiddleItem;
        private RibbonMenuItem barcodeAlignBottomItem;
        private RibbonButton barcodeRotationButton;
        private RibbonMenu barcodeRotationMenu;
        private RibbonMenuItem barcodeRotateRightItem;
        private RibbonMenuItem barcodeRotateLeftItem;
        private RibbonMenuItem barcodeRotate180Item;
        private RibbonMenuItem barcodeRotateOtherItem;
        private RibbonGroup2 textFrameGroup;
        private RibbonButton textFrameBackColorButton;
        private RibbonMenu textFrameBackColorMenu;
        private RibbonMenuItem textFrameBackColorAutomaticItem;
        private RibbonMenuItem textFrameBackColorPaletteItem;
        private RibbonMenuItem textFrameBackColorMoreItem;
        private RibbonButton textFrameTransparencyButton;
        private RibbonMenu textFrameTransparencyMenu;
        private RibbonMenuItem textFrameTransparency000Item;
        private RibbonMenuItem textFrameTransparency010Item;
        private RibbonMenuItem textFrameTransparency020Item;
        private RibbonMenuItem textFrameTransparency030Item;
        private RibbonMenuItem textFrameTransparency040Item;
        private RibbonMenuItem textFrameTransparency050Item;
        private RibbonMenuItem textFrameTransparency060Item;
        private RibbonMenuItem textFrameTransparency070Item;
        private RibbonMenuItem textFrameTransparency080Item;
        private RibbonMenuItem textFrameTransparency090Item;
        private RibbonButton textFrameLineWidthButton;
        private RibbonMenu textFrameLineWidthMenu;
        private RibbonMenuItem textFrameLineSingleItem;
        private RibbonMenuItem textFrameLineDoubleItem;
        private RibbonButton textFrameBorderColorButton;
        private RibbonMenu textFrameBorderColorMenu;
        private RibbonMenuItem textFrameBorderColorAutomaticItem;
        private RibbonMenuItem textFrameBorderColorPaletteItem;
        private RibbonMenuItem textFrameBorderColorMoreItem;
        private RibbonGroup2 chartGroup;
        private RibbonButton chartTypeDropDownButton;
        private RibbonButton chart3DButton;
        private RibbonButton chartRotationButton;
        private RibbonMenu chartRotationMenu;
        private RibbonButton chartRightAngleAxesButton;
        private RibbonButton chartInclinationButton;
        private RibbonMenu chartInclinationMenu;
        private RibbonButton chartPerspectiveButton;
        private RibbonMenu chartPerspectiveMenu;
        private RibbonGroup2 signerInfoGroup;
        private RibbonTextBox signerNameTextBox;
        private RibbonTextBox signerContactInfoTextBox;
        private RibbonTextBox signerTitleTextBox;
        private RibbonTextBox signerReasonTextBox;
        private RibbonTextBox signerAddressTextBox;
        private RibbonGroup2 framePropertiesGroup;
        private RibbonImage frameNameImage;
        private RibbonLabel frameNameLabel;
        private RibbonTextBox frameNameTextBox;
        private RibbonImage frameIdImage;
        private RibbonLabel frameIdLabel;
        private RibbonTextBox frameIdTextBox;
        #endregion

        /// <summary>
        /// The constructor.
        /// </summary>
        public FrameRibbonTab(Dictionary<string, object> tabs, App.Overlays.EditorBridge commandSender, int? documentId)
            : base(tabs, commandSender, documentId)
        {
        }


        /// <summary>
        /// Default fill that the Automatic background item gives selected shapes; SetShapeBackColor
        /// combines only the RGB part of this color with each shape's own alpha, so the fixed alpha
        /// here has no effect there.
        /// </summary>
        internal static readonly Color accentColor = Color.FromArgb(255, 91, 155, 213);
        /// <summary>The fill color a shape without fill reports.</summary>
        internal static readonly Color Transparent2 = Color.White;

        /// <summary>
        /// Drawing controls whose events this tab has already hooked, so SubscribeDrawingControl
        /// can tell a first subscription from a repeat and avoid stacking handlers.
        /// </summary>
        private readonly List<TXDrawingControl> subscribedDrawingControls = new List<TXDrawingControl>();

        /// <summary>
        /// Raised after a chart template chosen in the chart-type menu has been applied to the
        /// active chart; the arguments carry the chosen template type.
        /// </summary>
        public event EventHandler<ChartTemplateEventArgs> ChartTypeChanged;

        /// <summary>
        /// Customizes the Ribbon UI.
        /// </summary>
        public void InitializeAll()
        {
            // Expects GetControlInstances to have filled the fields. RefreshState runs last so the
            // tab starts in the state of the current selection, or of no selection. A second call
            // would subscribe every handler a second time, and each event would then run its
            // action twice.
            InitializeChartTypeMenu();
            InitializeShapeLineWidthImages();
            InitializeTextFrameLineWidthImages();

            RegisterDependentControls();
            AttachEventHandlers();
            RefreshState();
        }

        /// <summary>
        /// Refreshes the UI controls.
        /// </summary>
        public void RefreshState()
        {
            // Null makes UpdateFromFrame fall back to activeDrawingFrame. With neither, the format
            // controls keep their current values; only the properties group is shown (in edit
            // mode) and the tab's visibility is recomputed.
            UpdateFromFrame(null);
        }

        /// <summary>
        /// Gives each shape line-width item a preview image. An item's Parameter is a width in
        /// hundredths of a point, parsed with the invariant culture so a decimal separator never
        /// depends on the server locale; for example "75" becomes 0.75 and is drawn by
        /// ToLineWidthImageDataURL. Empty parameters and zero keep their existing image.
        /// </summary>
        private void InitializeShapeLineWidthImages()
        {
            foreach (var button in shapeLineWidthMenu.ItemsByName.Values)
            {
                if (!string.IsNullOrEmpty(button.Parameter))
                {
                    // A non-empty Parameter that is not a number throws a FormatException here,
                    // which stops the loop for the remaining items.
                    var wth = double.Parse(button.Parameter, System.Globalization.CultureInfo.InvariantCulture);
                    if (wth != 0)
                    {
                        button.SmallImageDataUrl = NorvoZo.Web.Server.Process.Ribbon.Extensions.ToLineWidthImageDataURL(wth / 100);
                    }
                }
            }
        }

        /// <summary>
        /// Same preview images for the text-frame line-width menu, but parsing uses TryParse with
        /// the current culture, so items whose Parameter does not parse are skipped instead of
        /// throwing, and zero widths are skipped as well.
        /// </summary>
        private void InitializeTextFrameLineWidthImages()
        {
            foreach (var button in textFrameLineWidthMenu.ItemsByName.Values)
            {
                if (!string.IsNullOrEmpty(button.Parameter) && double.TryParse(button.Parameter, out var wth))
                {
                    if (wth != 0.0d)
                    {
                        button.SmallImageDataUrl = NorvoZo.Web.Server.Process.Ribbon.Extensions.ToLineWidthImageDataURL(wth / 100);
                    }
                }
            }
        }

        /// <summary>
        /// Three layers of wiring: events of the ribbon menus, events of individual ribbon
        /// controls, and events raised by the editor object m_tx and its wrapper m_txWrapper.
        /// </summary>
        private void AttachEventHandlers()
        {
            AttachMenuHandlers();
            AttachControlHandlers();
            AttachObteZoHandlers();
        }

        /// <summary>
        /// Builds the chart-type drop-down at run time. A new menu whose id is the button name plus
        /// "_Menu" is attached to the button and filled with the items
        /// EditorBridge.CreateChartItems produces, named with that id and an underscore as prefix;
        /// for a button named X the menu is X_Menu and its item prefix X_Menu_. Each item's menu
        /// reports selections to OnChartTemplateSelected.
        /// </summary>
        private void InitializeChartTypeMenu()
        {
            // initialize tx charts
            var charts_drpdn_menu = chartTypeDropDownButton;
            var charts_drpdn_menu_id = charts_drpdn_menu.Name + "_Menu";

            var drpdn_menu = new RibbonMenu(charts_drpdn_menu_id, RibbonMenuItemSize.Auto, m_commandSender, this, null);
            charts_drpdn_menu.Menu = drpdn_menu;
            var charts = EditorBridge.CreateChartItems(charts_drpdn_menu_id + "_", m_commandSender, this);

            foreach (RibbonMenuItem item in charts)
            {
                item.Menu.ItemSelected += OnChartTemplateSelected;
            }

            drpdn_menu.AddItems(charts);
        }

        /// <summary>
        /// The null check skips building event arguments when no handler is subscribed to
        /// ChartTypeChanged.
        /// </summary>
        protected virtual void OnChartTypeChanged(ChartTemplateType chartTemplateType)
        {
            if (ChartTypeChanged != null)
            {
                var e = new ChartTemplateEventArgs(chartTemplateType);
                this.ChartTypeChanged(this, e);
            }
        }

        /// <summary>
        /// The item's Message holds the template name and is converted to ChartTemplateType. The
        /// template is applied to the active chart before listeners are told, so any handler of
        /// ChartTypeChanged already sees the updated chart and button states.
        /// </summary>
        private void OnChartTemplateSelected(object sender, SourceEventArgs e)
        {
            var chartTemplateType = e.Message.ToEnumValue<ChartTemplateType>(false);
            this.ApplyChartTemplate(chartTemplateType);
            this.OnChartTypeChanged(chartTemplateType);
        }

        /// <summary>
        /// Maps the rotation menu's message to degrees: "r90" is +90, "l90" is -90 and "180" is
        /// 180. Any other message matches no case and changes nothing.
        /// </summary>
        private void OnChartRotationSelected(object sender, SourceEventArgs e)
        {
            switch (e.Message)
            {
                case "r90":
                    this.RotateChart(90);
                    break;
                case "l90":
                    this.RotateChart(-90);
                    break;
                case "180":
                    this.RotateChart(180);
                    break;
            }
        }

        /// <summary>
        /// Perspective presets: "tele" is 0, "normal" is 2 and "wide" is 10, written into every
        /// chart area's Area3DStyle.Perspective. Unknown messages are ignored.
        /// </summary>
        private void OnChartPerspectiveSelected(object sender, SourceEventArgs e)
        {
            switch (e.Message)
            {
                case "tele":
                    this.SetChartPerspective(0);
                    break;
                case "normal":
                    this.SetChartPerspective(2);
                    break;
                case "wide":
                    this.SetChartPerspective(10);
                    break;
            }
        }

        /// <summary>
        /// Inclination items carry the angle as text; only "0", "30" and "60" are recognized, and
        /// each is written unchanged into every chart area.
        /// </summary>
        private void OnChartInclinationSelected(object sender, SourceEventArgs e)
        {
            switch (e.Message)
            {
                case "0":
                    this.SetChartInclination(0);
                    break;
                case "30":
                    this.SetChartInclination(30);
                    break;
                case "60":
                    this.SetChartInclination(60);
                    break;
            }
        }

        /// <summary>
        /// One menu holds both the Single/Double style items and the width items. Picking a style
        /// item that is not already checked sets that style; if the text frame's border width is
        /// currently zero, 0.75 points is added so the new style comes with a visible width. Any
        /// item whose Message parses as an integer also sets the width in hundredths of a point,
        /// for example 150 gives 1.5 points converted to twips, overriding the 0.75 default. If
        /// neither applies, both values stay null and SetTextFrameBorder changes nothing but still
        /// refreshes.
        /// </summary>
        private void OnTextFrameLineWidthSelected(object sender, SourceEventArgs e)
        {
            FrameStyle? borderStyle = null;
            int? borderWidth = null;

            if (e.Info == textFrameLineSingleItem && !textFrameLineSingleItem.IsChecked)
            {
                borderStyle = FrameStyle.Single;
            }
            else if (e.Info == textFrameLineDoubleItem && !textFrameLineDoubleItem.IsChecked)
            {
                borderStyle = FrameStyle.Double;
            }

            if (borderStyle != null)
            {
                // With no text frame the null-conditional yields null, which does not equal zero,
                // so no default width is chosen.
                if (((ServerObteZo)m_tx).TextFrames.GetItem()?.BorderWidth == 0)
                {
                    borderWidth = EditorBridge.PointsToTwips(0.75);
                }
            }

            if (int.TryParse(e.Message, out var width))
                borderWidth = EditorBridge.PointsToTwips(width / 100.0);

            SetTextFrameBorder(borderWidth, borderStyle);
        }

        /// <summary>
        /// Turns 3D on or off in every area of the active chart. The new value is the inverse of
        /// the button's IsToggled; ApplyToActiveChart then calls UpdateChartControls, which resets
        /// IsToggled from the chart's actual 3D state so the button cannot drift from the chart.
        /// </summary>
        private void OnChart3DClicked(object sender, EventArgs e)
        {
            var button = sender as RibbonButton;

            void ApplyThreeDToChart(Chart chart) => chart.ForEachArea(ApplyThreeDToArea);

            void ApplyThreeDToArea(ChartArea area) => area.Area3DStyle.Enable3D = !button.IsToggled;

            ApplyToActiveChart(ApplyThreeDToChart);
        }

        /// <summary>
        /// Same pattern for right-angle axes. The follow-up UpdateChartControls also re-enables or
        /// disables the perspective button, because perspective is only offered for 3D charts
        /// without right-angle axes.
        /// </summary>
        private void OnChartRightAngleAxesClicked(object sender, EventArgs e)
        {
            var button = sender as RibbonButton;

            void ApplyRightAngleToChart(Chart chart) => chart.ForEachArea(ApplyRightAngleToArea);

            void ApplyRightAngleToArea(ChartArea area) => area.Area3DStyle.IsRightAngleAxes = !button.IsToggled;

            ApplyToActiveChart(ApplyRightAngleToChart);
        }

        /// <summary>
        /// The chart group is re-evaluated first so it hides once no chart remains selected; the
        /// other groups are then refreshed from the tracked drawing or the current selection.
        /// </summary>
        private void OnChartDeleted(object sender, ChartEventArgs e)
        {
            this.UpdateChartGroup();
            this.UpdateFromFrame(null);
        }

        private void OnFrameDeselected(object sender, FrameEventArgs e)
        {
            this.UpdateChartGroup();

            if (e.Frame is DrawingFrame)
            {
                var drawingFrame = e.Frame as DrawingFrame;

                // Only a deselection outside activation clears the tracked drawing here; an
                // activated drawing is cleared by DrawingDeactivated or DrawingDeleted instead.
                // Frames are matched by their Drawing control, so deselecting some other drawing
                // frame keeps the tracked one.
                if (activeDrawingFrame != null && !isDrawingActivated)
                {
                    var drawingControl = drawingFrame.Drawing as TXDrawingControl;


                    if (activeDrawingFrame.Drawing as NorvoZo.Drawing.TXDrawingControl == drawingControl)
                    {
                        activeDrawingFrame = null;
                    }
                }
            }
            else if (e.Frame is BarcodeFrame)
            {
                var barcodeFrame = e.Frame as BarcodeFrame;

                // Cleared only when the deselected frame holds the same Barcode object as the
                // recorded one; deselecting another barcode frame leaves the record as it is.
                if (this.selectedBarcodeFrame != null && barcodeFrame.Barcode == this.selectedBarcodeFrame.Barcode)
                {
                    selectedBarcodeFrame = null;
                }
            }

            // The refresh falls back to activeDrawingFrame, which may still be set when a drawing
            // is activated or a different drawing remains tracked.
            UpdateFromFrame(null);
        }

        /// <summary>
        /// Selection hooks the drawing control's events (once per control, see
        /// SubscribeDrawingControl) and, unless a drawing is activated, makes this frame the
        /// tracked drawing. The selected frame itself is then passed to UpdateFromFrame, so the tab
        /// reflects it even when a different drawing stays tracked.
        /// </summary>
        private void OnFrameSelected(object sender, FrameEventArgs e)
        {
            this.UpdateChartGroup();

            if (e.Frame is DrawingFrame)
            {
                var drawingFrame = e.Frame as DrawingFrame;

                if (drawingFrame != null)
                {
                    var drawingControl = drawingFrame.Drawing as TXDrawingControl;
                    this.SubscribeDrawingControl(drawingControl);
                }

                if (!isDrawingActivated)
                {
                    this.activeDrawingFrame = drawingFrame;
                }
            }
            else if (e.Frame is BarcodeFrame)
            {
                this.selectedBarcodeFrame = e.Frame as BarcodeFrame;
            }

            UpdateFromFrame(e.Frame);
        }

        /// <summary>
        /// Rechecks the Position menu from the moved frame's Alignment: every item is cleared
        /// first, then Left, Center or Right is checked, and any other alignment value checks
        /// Other. This is the same mapping as UpdatePositionItems, without its null case.
        /// </summary>
        private void OnFrameMoved(object sender, FrameEventArgs e)
        {
            foreach (var button in positionMenu.ItemsByName)
            {
                button.Value.IsChecked = false;
            }

            switch (e.Frame.Alignment)
            {
                case HorizontalAlignment.Left:
                    positionLeftItem.IsChecked = true;
                    break;
                case HorizontalAlignment.Center:
                    positionCenterItem.IsChecked = true;
                    break;
                case HorizontalAlignment.Right:
                    positionRightItem.IsChecked = true;
                    break;
                default:
                    positionOtherItem.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Shows the frame's displayed size: the stored Size is multiplied per axis by the scaling
        /// from GetImageScaling and rounded to whole twips before the conversion to millimeters.
        /// For example a width of 1440 twips with an X scaling of 1.5 gives 2160 twips, which is
        /// then converted.
        /// </summary>
        private void OnFrameSized(object sender, FrameEventArgs e)
        {
            var imageScaling = e.Frame.GetImageScaling();

            var width = (int)Math.Round((double)e.Frame.Size.Width * imageScaling.X);
            var height = (int)Math.Round((double)e.Frame.Size.Height * imageScaling.Y);

            frameHeightTextBox.Number = EditorBridge.TwipsToMillimeters(height);
            frameWidthTextBox.Number = EditorBridge.TwipsToMillimeters(width);
        }

        /// <summary>
        /// Creation and deletion of barcodes, charts, text frames, images and drawings all resync
        /// the tab through UpdateFromFrame(null). The created or removed object is not passed on,
        /// so the refresh reads activeDrawingFrame and the editor's current selection.
        /// </summary>
        private void OnBarcodeDeleted(object sender, BarcodeEventArgs e)
        {
            UpdateFromFrame(null);
        }

        private void OnBarcodeCreated(object sender, BarcodeEventArgs e)
        {
            UpdateFromFrame(null);
        }

        private void OnChartCreated(object sender, ChartEventArgs e)
        {
            UpdateFromFrame(null);
        }

        private void OnTextFrameCreated(object sender, TextFrameEventArgs e)
        {
            UpdateFromFrame(null);
        }

        private void OnTextFrameDeleted(object sender, TextFrameEventArgs e)
        {
            UpdateFromFrame(null);
        }

        private void OnImageCreated(object sender, ImageEventArgs e)
        {
            UpdateFromFrame(null);
        }

        private void OnImageDeleted(object sender, ImageEventArgs e)
        {
            UpdateFromFrame(null);
        }

        /// <summary>
        /// Deleting any drawing clears the tracked frame and the activation flag before the
        /// refresh, so the refresh and later commands no longer read a drawing that may be gone;
        /// this happens whichever drawing was deleted.
        /// </summary>
        private void OnDrawingDeleted(object sender, DrawingEventArgs e)
        {
            activeDrawingFrame = null;
            this.isDrawingActivated = false;

            UpdateFromFrame(null);
        }

        private void OnDrawingCreated(object sender, DrawingEventArgs e)
        {
            UpdateFromFrame(null);
        }

        /// <summary>
        /// Activation pins activeDrawingFrame to the activated drawing and sets isDrawingActivated,
        /// so frame selection and deselection no longer replace or clear it until
        /// DrawingDeactivated or DrawingDeleted. The drawing control is hooked here as well,
        /// because activation can happen without a prior selection event for that frame.
        /// </summary>
        private void OnDrawingActivated(object sender, DrawingEventArgs e)
        {
            this.activeDrawingFrame = e.DrawingFrame;

            var drawingControl = e.DrawingFrame.Drawing as TXDrawingControl;
            this.SubscribeDrawingControl(drawingControl);

            isDrawingActivated = true;

            UpdateFromFrame(null);

        }

        /// <summary>
        /// Ends the activated state; later commands and refreshes fall back to the editor's
        /// selected frame until a drawing is selected or activated again.
        /// </summary>
        private void OnDrawingDeactivated(object sender, DrawingEventArgs e)
        {
            this.activeDrawingFrame = null;
            this.isDrawingActivated = false;

            this.UpdateFromFrame(null);
        }

        /// <summary>
        /// Keeps exactly one copy of each of the five handlers on a drawing control. For a control
        /// already in the list all five are removed first and then added again, so selecting or
        /// activating the same drawing repeatedly never stacks duplicate handlers and each event
        /// calls this tab once. Membership is checked with List.Contains.
        /// </summary>
        private void SubscribeDrawingControl(TXDrawingControl drawingControl)
        {
            if (this.subscribedDrawingControls.Contains(drawingControl))
            {
                drawingControl.PropertyChanged -= this.OnDrawingControlPropertyChanged;
                drawingControl.ShapeFormatChanged -= this.OnShapeFormatChanged;
                drawingControl.ShapeSelected -= this.OnShapeSelected;
                drawingControl.ShapeDeselected -= this.OnShapeDeselected;
                drawingControl.ShapeSized -= this.OnShapeSized;
            }
            else
            {
                this.subscribedDrawingControls.Add(drawingControl);
            }

            drawingControl.PropertyChanged += this.OnDrawingControlPropertyChanged;
            drawingControl.ShapeFormatChanged += this.OnShapeFormatChanged;
            drawingControl.ShapeSelected += this.OnShapeSelected;
            drawingControl.ShapeDeselected += this.OnShapeDeselected;
            drawingControl.ShapeSized += this.OnShapeSized;
        }

        /// <summary>
        /// Routes the four drawing-control property names this tab shows (border width, border
        /// color, back color and canvas visibility) to a refresh; any other property name is
        /// ignored. The sender is cast to TXDrawingControl with as, so another sender type reaches
        /// the refresh as null.
        /// </summary>
        private void OnDrawingControlPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var drawingControl = sender as TXDrawingControl;

            switch (e.PropertyName)
            {
                case "BorderWidth":
                    OnDrawingBorderWidthChanged(drawingControl);

                    break;

                case "BorderColor":
                    this.OnDrawingBorderColorChanged(drawingControl);

                    break;

                case "BackColor":
                    this.OnDrawingBackColorChanged(drawingControl);

                    break;

                case "IsCanvasVisible":
                    OnCanvasVisibilityChanged(drawingControl);

                    break;
            }
        }

        /// <summary>
        /// All four property handlers refresh without a size, so GetInfo receives null for it,
        /// unlike the shape events, which pass the drawing frame's Size along.
        /// </summary>
        private void OnCanvasVisibilityChanged(TXDrawingControl drawingControl)
        {
            this.UpdateFromDrawingControl(drawingControl, null);
        }

        private void OnDrawingBackColorChanged(TXDrawingControl drawingControl)
        {
            this.UpdateFromDrawingControl(drawingControl, null);
        }

        private void OnDrawingBorderColorChanged(TXDrawingControl drawingControl)
        {
            this.UpdateFromDrawingControl(drawingControl, null);
        }

        private void OnDrawingBorderWidthChanged(TXDrawingControl drawingControl)
        {
            this.UpdateFromDrawingControl(drawingControl, null);
        }

        /// <summary>
        /// Shape events refresh from the tracked drawing frame or, if none is tracked, from the
        /// editor's activated drawing, passing that frame's Size to GetInfo; with neither, nothing
        /// happens. Selection, deselection, sizing and format changes all use this same path.
        /// </summary>
        private void OnShapeSelected(object sender, ShapeEventArgs e)
        {
            var drawingFrame = this.activeDrawingFrame ?? ((ServerObteZo)m_tx).Drawings.GetActivatedItem();

            if (drawingFrame != null)
            {
                this.UpdateFromDrawingControl(drawingFrame.Drawing as TXDrawingControl, ((FrameBase)drawingFrame).Size);
            }
        }

        private void OnShapeDeselected(object sender, ShapeEventArgs e)
        {
            var drawingFrame = this.activeDrawingFrame ?? ((ServerObteZo)m_tx).Drawings.GetActivatedItem();

            if (drawingFrame != null)
            {
                this.UpdateFromDrawingControl(drawingFrame.Drawing as TXDrawingControl, ((FrameBase)drawingFrame).Size);
            }
        }

        private void OnShapeSized(object sender, ShapeEventArgs e)
        {
            var drawingFrame = this.activeDrawingFrame ?? ((ServerObteZo)m_tx).Drawings.GetActivatedItem();

            if (drawingFrame != null)
            {
                this.UpdateFromDrawingControl(drawingFrame.Drawing as TXDrawingControl, ((FrameBase)drawingFrame).Size);
            }
        }

        private void OnShapeFormatChanged(object sender, ShapeEventArgs e)
        {
            var drawingFrame = this.activeDrawingFrame ?? ((ServerObteZo)m_tx).Drawings.GetActivatedItem();

            if (drawingFrame != null)
            {
                this.UpdateFromDrawingControl(drawingFrame.Drawing as TXDrawingControl, ((FrameBase)drawingFrame).Size);
            }
        }

        /// <summary>
        /// Wires the chart toggles, the arrange menus, the size and property boxes, shape rotation,
        /// the barcode items, the text-frame back-color items and the signer boxes.
        /// </summary>
        private void AttachControlHandlers()
        {
            AttachChartToggleHandlers();
            AttachArrangeHandlers();
            AttachFrameSizeHandlers();
            AttachFramePropertyHandlers();
            AttachShapeRotationHandlers();
            AttachBarcodeHandlers();
            AttachTextFrameBackColorHandlers();
            AttachSignerHandlers();
        }

        /// <summary>
        /// A change in any of the five signer boxes rewrites the whole SignerData from all five
        /// boxes, not only the one that was edited.
        /// </summary>
        private void AttachSignerHandlers()
        {
            signerAddressTextBox.Changed += (a, b) => UpdateSignerData();
            signerContactInfoTextBox.Changed += (a, b) => UpdateSignerData();
            signerReasonTextBox.Changed += (a, b) => UpdateSignerData();
            signerNameTextBox.Changed += (a, b) => UpdateSignerData();
            signerTitleTextBox.Changed += (a, b) => UpdateSignerData();
        }

        /// <summary>
        /// The argument order must match the SignerData constructor: name, title, address, contact
        /// info, reason.
        /// </summary>
        private void UpdateSignerData()
        {
            this.ModifySignatureField(signatureField =>
            {
                var signerData = new SignerData(signerNameTextBox.Text, signerTitleTextBox.Text, signerAddressTextBox.Text, signerContactInfoTextBox.Text, signerReasonTextBox.Text);
                signatureField.SignerData = signerData;
            });
        }

        /// <summary>
        /// Runs the action only when the editor has a signature field, then writes the field's
        /// SignerData back into the boxes so they show what was actually stored. With no signature
        /// field the edit is dropped and the boxes keep what was typed.
        /// </summary>
        private void ModifySignatureField(Action<SignatureField> action)
        {
            var signatureField = ((ServerObteZo)m_tx).SignatureFields.GetItem();

            if (signatureField != null)
            {
                action(signatureField);

                this.UpdateSignerControls(signatureField);
            }
        }

        /// <summary>
        /// Automatic sets white, a palette pick sets that color, and More passes neither value,
        /// which makes SetTextFrameBackColor open the object attributes dialog instead of changing
        /// the frame.
        /// </summary>
        private void AttachTextFrameBackColorHandlers()
        {
            textFrameBackColorAutomaticItem.Selected += (a, b) => SetTextFrameBackColor(true);
            textFrameBackColorPaletteItem.Selected += OnTextFrameBackColorPaletteSelected;
            textFrameBackColorMoreItem.Selected += (a, b) => SetTextFrameBackColor();
        }

        /// <summary>
        /// Palette items deliver a dictionary in e.Source that SimpleColor turns into a
        /// System.Drawing.Color; the color is applied only when the sender is a menu item. The
        /// barcode, text-frame border and shape palette handlers follow the same pattern.
        /// </summary>
        private void OnTextFrameBackColorPaletteSelected(object sender, SourceEventArgs e)
        {
            var simpleColor = new NorvoZo.Web.Server.Process.SimpleColor((Dictionary<string, object>)e.Source);
            var c = simpleColor.ToSystemDrawingColor();

            if (sender is RibbonMenuItem)
            {
                this.SetTextFrameBackColor(false, c);
            }
        }

        /// <summary>
        /// Barcode color menus: Automatic uses the system window colors, palette items apply their
        /// color, and every More or Other item opens the object attributes dialog with argument 2.
        /// Alignment items change one axis of the barcode's combined alignment, and rotation items
        /// add a fixed angle to its current one.
        /// </summary>
        private void AttachBarcodeHandlers()
        {
            barcodeForeColorAutomaticItem.Selected += (a, b) => SetBarcodeForeColor(true);

            barcodeForeColorMoreItem.Selected += (a, b) => m_txWrapper.ShowDialog(TXDialogType.ObjectAttributesDialog, 2);
            barcodeForeColorPaletteItem.Selected += OnBarcodeForeColorPaletteSelected;
            barcodeBackColorAutomaticItem.Selected += (a, b) => SetBarcodeBackColor(true);
            barcodeBackColorMoreItem.Selected += (a, b) => m_txWrapper.ShowDialog(TXDialogType.ObjectAttributesDialog, 2);
            barcodeBackColorPaletteItem.Selected += OnBarcodeBackColorPaletteSelected;
            barcodeAlignLeftItem.Selected += (a, b) => SetBarcodeHorizontalAlignment(HorizontalAlignment.Left);
            barcodeAlignRightItem.Selected += (a, b) => SetBarcodeHorizontalAlignment(HorizontalAlignment.Right);
            barcodeAlignCenterItem.Selected += (a, b) => SetBarcodeHorizontalAlignment(HorizontalAlignment.Center);
            barcodeAlignBottomItem.Selected += (a, b) => SetBarcodeVerticalAlignment(VerticalAlignment.Bottom);
            barcodeAlignTopItem.Selected += (a, b) => SetBarcodeVerticalAlignment(VerticalAlignment.Top);
            barcodeAlignMiddleItem.Selected += (a, b) => SetBarcodeVerticalAlignment(VerticalAlignment.Center);

            barcodeRotateRightItem.Selected += (a, b) => this.RotateBarcode(90);
            barcodeRotateLeftItem.Selected += (a, b) => this.RotateBarcode(-90);
            barcodeRotate180Item.Selected += (a, b) => this.RotateBarcode(180);
            barcodeRotateOtherItem.Selected += (a, b) => m_txWrapper.ShowDialog(TXDialogType.ObjectAttributesDialog, 2);

        }

        private void OnBarcodeBackColorPaletteSelected(object sender, SourceEventArgs e)
        {
            var simpleColor = new NorvoZo.Web.Server.Process.SimpleColor((Dictionary<string, object>)e.Source);
            var c = simpleColor.ToSystemDrawingColor();

            if (sender is RibbonMenuItem)
            {
                this.SetBarcodeBackColor(false, c);
            }
        }

        private void OnBarcodeForeColorPaletteSelected(object sender, SourceEventArgs e)
        {
            var simpleColor = new NorvoZo.Web.Server.Process.SimpleColor((Dictionary<string, object>)e.Source);
            var c = simpleColor.ToSystemDrawingColor();

            if (sender is RibbonMenuItem)
            {
                this.SetBarcodeForeColor(false, c);
            }
        }

        private void AttachFramePropertyHandlers()
        {
            frameIdTextBox.Changed += OnFrameIdChanged;
            frameNameTextBox.Changed += OnFrameNameChanged;
        }

        private void OnFrameNameChanged(object sender, EventArgs e)
        {
            this.SetFrameName(frameNameTextBox.Text);
        }

        /// <summary>
        /// A numeric ID typed as text is used as is; otherwise the box's Number is rounded to the
        /// nearest integer, for example a Number of 4.6 gives ID 5. SetFrameId handles an ID the
        /// frame rejects.
        /// </summary>
        private void OnFrameIdChanged(object sender, EventArgs e)
        {
            int wth;

            if (!string.IsNullOrEmpty(frameIdTextBox.Text) && int.TryParse(frameIdTextBox.Text, out wth))
            {
                this.SetFrameId(wth);
            }
            else
            {
                this.SetFrameId((int)Math.Round(frameIdTextBox.Number));
            }
        }

        /// <summary>
        /// Rotate items add +90 or -90 degrees to each selected shape; flip items toggle one flip
        /// flag on each selected shape.
        /// </summary>
        private void AttachShapeRotationHandlers()
        {
            shapeRotateRightItem.Selected += (a, b) => RotateShapes(90);
            shapeRotateLeftItem.Selected += (a, b) => RotateShapes(-90);
            shapeFlipHorizontalItem.Selected += (a, b) => FlipShapes(Flip.HorizontalFlip);
            shapeFlipVerticalItem.Selected += (a, b) => FlipShapes(Flip.VerticalFlip);
        }

        private void AttachFrameSizeHandlers()
        {
            frameHeightTextBox.Changed += OnFrameHeightChanged;
            frameWidthTextBox.Changed += OnFrameWidthChanged;
        }

        /// <summary>
        /// A width entered in millimeters is converted to twips and sent with a height of -1, which
        /// ResizeFrame and ResizeDrawing read as keep the current height. Without a number the box
        /// is reset from the selected frame's width, so an invalid entry does not stay on screen.
        /// </summary>
        private void OnFrameWidthChanged(object sender, EventArgs e)
        {
            var numericBox = (RibbonTextBox)sender;
            double? number = numericBox.Number;

            if (number != null)
            {
                var x = EditorBridge.MillimetersToTwips(number.Value);

                this.ResizeFrame(new Size(x, -1));
            }
            else
            {
                var frameBase = ((ServerObteZo)m_tx).Frames.GetItem();

                if (frameBase != null)
                {
                    numericBox.Number = EditorBridge.TwipsToMillimeters(frameBase.Size.Width);
                }
            }
        }

        /// <summary>
        /// Height counterpart of the width handler with -1 as the kept width. The reset value here
        /// is cast to int, so the box then shows whole millimeters, for example 25.4 becomes 25.
        /// </summary>
        private void OnFrameHeightChanged(object sender, EventArgs e)
        {
            var numericBox = (RibbonTextBox)sender;
            double? number = numericBox.Number;

            if (number != null)
            {
                var x = EditorBridge.MillimetersToTwips(number.Value);

                this.ResizeFrame(new Size(-1, x));
            }
            else
            {
                var frameBase = ((ServerObteZo)m_tx).Frames.GetItem();

                if (frameBase != null)
                {
                    numericBox.Number = (int)EditorBridge.TwipsToMillimeters(frameBase.Size.Height);
                }
            }
        }

        /// <summary>
        /// Each wrap item maps to one insertion mode; More options passes null, which opens the
        /// object attributes dialog instead of changing the frame.
        /// </summary>
        private void AttachArrangeHandlers()
        {
            wrapInlineItem.Selected += (a, b) => SetInsertionMode(FrameInsertionMode.AsCharacter);
            wrapTopAndBottomItem.Selected += (a, b) => SetInsertionMode(FrameInsertionMode.DisplaceCompleteLines);
            wrapSquareItem.Selected += (a, b) => SetInsertionMode(FrameInsertionMode.DisplaceText);
            wrapBehindTextItem.Selected += (a, b) => SetInsertionMode(FrameInsertionMode.BelowTheText);
            wrapInFrontOfTextItem.Selected += (a, b) => SetInsertionMode(FrameInsertionMode.AboveTheText);
            wrapMoreOptionsItem.Selected += (a, b) => SetInsertionMode(null);


            AttachBringToFrontHandlers();
            AttachSendToBackHandlers();
            AttachPositionHandlers();
        }

        /// <summary>
        /// Other passes null, which opens the object attributes dialog with argument 0 rather than
        /// setting an alignment.
        /// </summary>
        private void AttachPositionHandlers()
        {
            positionLeftItem.Selected += (sender, e) => SetFrameAlignment(HorizontalAlignment.Left);
            positionCenterItem.Selected += (sender, e) => SetFrameAlignment(HorizontalAlignment.Center);
            positionRightItem.Selected += (sender, e) => SetFrameAlignment(HorizontalAlignment.Right);
            positionOtherItem.Selected += (sender, e) => SetFrameAlignment(null);

        }

        /// <summary>
        /// Send behind text is an insertion-mode change to BelowTheText, not a z-order step,
        /// matching Bring in front of text in the Bring to Front menu.
        /// </summary>
        private void AttachSendToBackHandlers()
        {
            sendToBackItem.Selected += (a, b) => ChangeZOrder(ZOrder.SendToBack);
            sendBackwardItem.Selected += (a, b) => ChangeZOrder(ZOrder.SendBackward);
            sendBehindTextItem.Selected += (a, b) => SetInsertionMode(FrameInsertionMode.BelowTheText);

        }

        private void AttachBringToFrontHandlers()
        {
            bringToFrontItem.Selected += (a, b) =>
            {
                this.ChangeZOrder(ZOrder.BringToFront);
            };
            bringForwardItem.Selected += (a, b) =>
            {
                this.ChangeZOrder(ZOrder.BringForward);
            };
            bringInFrontOfTextItem.Selected += (a, b) =>
            {
                this.SetInsertionMode(FrameInsertionMode.AboveTheText);
            };
        }

        private void AttachChartToggleHandlers()
        {
            chart3DButton.Clicked += OnChart3DClicked;
            chartRightAngleAxesButton.Clicked += OnChartRightAngleAxesClicked;
        }

        /// <summary>
        /// The two opening handlers refresh check marks just before their menu appears, so they
        /// reflect the frame's current state even if no update event arrived since the last change.
        /// </summary>
        private void AttachMenuHandlers()
        {
            wrapTextMenu.Opening += OnWrapTextMenuOpening;
            positionMenu.Opening += OnPositionMenuOpening;

            AttachChartMenuHandlers();
            AttachShapeHandlers();
            AttachBarcodeTransparencyHandlers();
            AttachTextFrameHandlers();
        }
        /// <summary>
        /// Transparency messages are parsed with int.Parse, so a non-numeric message throws. The
        /// More border-color item opens the dialog directly here instead of going through
        /// SetTextFrameBorderColor with two null arguments.
        /// </summary>
        private void AttachTextFrameHandlers()
        {
            textFrameLineWidthMenu.ItemSelected += OnTextFrameLineWidthSelected;
            textFrameTransparencyMenu.ItemSelected += (a, e) => SetTextFrameTransparency(int.Parse(e.Message));
            textFrameBorderColorAutomaticItem.Selected += (a, b) => SetTextFrameBorderColor(true);
            textFrameBorderColorPaletteItem.Selected += OnTextFrameBorderColorPaletteSelected;
            textFrameBorderColorMoreItem.Selected += OnTextFrameBorderColorMoreSelected;
        }
        void OnTextFrameBorderColorPaletteSelected(object sender, SourceEventArgs e)
        {
            var simpleColor = new NorvoZo.Web.Server.Process.SimpleColor((Dictionary<string, object>)e.Source);
            var c = simpleColor.ToSystemDrawingColor();

            if (sender is RibbonMenuItem)
            {
                this.SetTextFrameBorderColor(false, c);
            }
        }
        void OnTextFrameBorderColorMoreSelected(object sender, SourceEventArgs e)
        {
            m_txWrapper.ShowDialog(TXDialogType.ObjectAttributesDialog, 2);
        }

        private void AttachBarcodeTransparencyHandlers()
        {
            barcodeTransparencyMenu.ItemSelected += OnBarcodeTransparencySelected;
        }

        /// <summary>
        /// The item's message is parsed as the transparency value that SetBarcodeTransparency
        /// passes to ToAlpha; a non-numeric message throws before anything changes.
        /// </summary>
        private void OnBarcodeTransparencySelected(object sender, SourceEventArgs e)
        {
            int transparency;

            transparency = int.Parse(e.Message);
            this.SetBarcodeTransparency(transparency);

        }

        /// <summary>
        /// Reads the selected frame's info with the activation flag before the Wrap menu opens;
        /// with no frame, frameInfo is null and UpdateWrapItems only clears every check.
        /// </summary>
        private void OnWrapTextMenuOpening(object sender, EventArgs e)
        {
            var frameBase = ((ServerObteZo)m_tx).Frames.GetItem();
            var frameInfo = frameBase?.GetInfo(this.isDrawingActivated);
            this.UpdateWrapItems(frameInfo);
        }

        /// <summary>
        /// With no selected frame the alignment is null and every Position item stays unchecked.
        /// </summary>
        private void OnPositionMenuOpening(object sender, EventArgs e)
        {
            this.UpdatePositionItems(((ServerObteZo)m_tx).Frames.GetItem()?.Alignment);
        }

        /// <summary>
        /// All four shape menus share one opening handler that refreshes their state; only line
        /// width and transparency have ItemSelected handlers, while the color menus use Selected
        /// handlers on individual items. Both More items open the same dialog.
        /// </summary>
        private void AttachShapeHandlers()
        {
            shapeLineColorMenu.Opening += OnShapeMenuOpening;
            shapeBackColorMenu.Opening += OnShapeMenuOpening;
            shapeTransparencyMenu.Opening += OnShapeMenuOpening;
            shapeLineWidthMenu.Opening += OnShapeMenuOpening;
            shapeLineWidthMenu.ItemSelected += OnShapeLineWidthSelected;
            shapeTransparencyMenu.ItemSelected += OnShapeTransparencySelected;
            shapeLineColorAutomaticItem.Selected += (a, b) => SetShapeLineColor(true);
            shapeLineColorPaletteItem.Selected += OnShapeLineColorPaletteSelected;
            shapeLineColorMoreItem.Selected += OnShapeMoreColorsSelected;
            shapeBackColorAutomaticItem.Selected += (a, b) => SetShapeBackColor(true);
            shapeBackColorPaletteItem.Selected += OnShapeBackColorPaletteSelected;
            shapeBackColorMoreItem.Selected += OnShapeMoreColorsSelected;
        }

        /// <summary>
        /// Refreshes shape state from the tracked drawing, or from the selected frame if it is a
        /// drawing frame. A frame whose Drawing is not a TXDrawingControl returns without a
        /// refresh, and the frame's Size is passed so GetInfo can report the current dimensions.
        /// </summary>
        private void OnShapeMenuOpening(object sender, EventArgs e)
        {
            var drawingFrame = activeDrawingFrame ?? ((ServerObteZo)m_tx).Frames.GetItem() as DrawingFrame;

            if (drawingFrame != null)
            {
                var drawingControl = drawingFrame.Drawing as TXDrawingControl;
                if (drawingControl == null)
                {
                    return;
                }

                var size = ((FrameBase)drawingFrame).Size;

                this.UpdateFromDrawingControl(drawingControl, size);
            }
        }

        private void OnShapeMoreColorsSelected(object sender, SourceEventArgs e)
        {
            m_txWrapper.ShowDialog(TXDialogType.ObjectAttributesDialog, 2);
        }

        private void OnShapeBackColorPaletteSelected(object sender, SourceEventArgs e)
        {
            var simpleColor = new NorvoZo.Web.Server.Process.SimpleColor((Dictionary<string, object>)e.Source);
            var c = simpleColor.ToSystemDrawingColor();

            if (sender is RibbonMenuItem)
            {
                this.SetShapeBackColor(false, c);
            }
        }

        private void OnShapeLineColorPaletteSelected(object sender, SourceEventArgs e)
        {
            var simpleColor = new NorvoZo.Web.Server.Process.SimpleColor((Dictionary<string, object>)e.Source);
            var c = simpleColor.ToSystemDrawingColor();
            if (sender is RibbonMenuItem)
            {
                this.SetShapeLineColor(false, c);
            }
        }

        /// <summary>
        /// The message holds the transparency percentage; SetShapeTransparency clamps it to 0–100
        /// before converting it to an alpha value.
        /// </summary>
        private void OnShapeTransparencySelected(object sender, SourceEventArgs e)
        {
            var transparency = int.Parse(e.Message);
            this.SetShapeTransparency(transparency);
        }

        /// <summary>
        /// The message is a width in hundredths of a point, for example "225" is 2.25 points,
        /// converted to twips before it is applied. UpdateShapeLineWidthItems uses the same
        /// conversion, so the chosen item finds itself again when the menu is rechecked.
        /// </summary>
        private void OnShapeLineWidthSelected(object sender, SourceEventArgs e)
        {
            var width = EditorBridge.PointsToTwips(int.Parse(e.Message) / 100.0);
            this.SetShapeLineWidth(width);
        }

        private void AttachChartMenuHandlers()
        {
            chartRotationMenu.ItemSelected += OnChartRotationSelected;
            chartInclinationMenu.ItemSelected += OnChartInclinationSelected;
            chartPerspectiveMenu.ItemSelected += OnChartPerspectiveSelected;
        }

        /// <summary>
        /// Creation and deletion events come through the ServerObteZo cast, while activation,
        /// selection, sizing and moving come from m_tx directly and undo/redo from m_txWrapper; all
        /// of them end in a refresh so the tab rereads state after any of these changes.
        /// </summary>
        private void AttachObteZoHandlers()
        {
            ((ServerObteZo)m_tx).ImageDeleted += OnImageDeleted;
            ((ServerObteZo)m_tx).ImageCreated += OnImageCreated;
            ((ServerObteZo)m_tx).TextFrameDeleted += OnTextFrameDeleted;
            ((ServerObteZo)m_tx).TextFrameCreated += OnTextFrameCreated;
            ((ServerObteZo)m_tx).ChartCreated += OnChartCreated;
            ((ServerObteZo)m_tx).ChartDeleted += OnChartDeleted;
            ((ServerObteZo)m_tx).BarcodeCreated += OnBarcodeCreated;
            ((ServerObteZo)m_tx).BarcodeDeleted += OnBarcodeDeleted;

            ((ServerObteZo)m_tx).DrawingCreated += OnDrawingCreated;
            ((ServerObteZo)m_tx).DrawingDeleted += OnDrawingDeleted;

            m_tx.DrawingActivated += OnDrawingActivated;
            m_tx.DrawingDeactivated += OnDrawingDeactivated;

            m_tx.FrameSelected += OnFrameSelected;
            m_tx.FrameDeselected += OnFrameDeselected;
            m_tx.FrameSized += OnFrameSized;
            m_tx.FrameMoved += OnFrameMoved;

            // Anonymous delegates cannot be removed later with -=, so these two handlers stay
            // attached for the lifetime of the wrapper's events.
            m_txWrapper.RedoExecuted += delegate { UpdateFromFrame(null); };
            m_txWrapper.UndoExcecuted += delegate { UpdateFromFrame(null); };
        }

        private void UpdateChartControls(Chart chart)
        {
            var threeDButton = chart3DButton;
            var rotationButton = chartRotationButton;

            bool v;

            // Right-angle axes, inclination and rotation are enabled only for 3D charts.
            // Perspective additionally needs axes that are not right-angled, so a 3D chart with
            // right-angle axes shows both toggles on and perspective disabled, while a 2D chart
            // disables all four and shows both toggles off.
            chartRightAngleAxesButton.Enabled = chartInclinationButton.Enabled = v = NorvoZo.Web.Server.Process.Extensions.Is3D(chart);
            rotationButton.Enabled = v;

            threeDButton.IsToggled = v;

            chartPerspectiveButton.Enabled = v && !NorvoZo.Web.Server.Process.Extensions.IsRightAngleAxes(chart);
            chartRightAngleAxesButton.IsToggled = v && NorvoZo.Web.Server.Process.Extensions.IsRightAngleAxes(chart);

            UpdateChartTypeItems(chart);
        }

        /// <summary>
        /// Copies the field's SignerData into the five signer boxes.
        /// </summary>
        private void UpdateSignerControls(SignatureField signatureField)
        {
            var signerProperties = signatureField.SignerData;

            this.signerAddressTextBox.Text = signerProperties.Address;
            signerContactInfoTextBox.Text = signerProperties.ContactInfo;
            signerNameTextBox.Text = signerProperties.Name;
            signerReasonTextBox.Text = signerProperties.Reason;
            signerTitleTextBox.Text = signerProperties.Title;
        }

        /// <summary>
        /// Keeps chart types compatible with the current chart: pie types are enabled only for a
        /// pie chart, stock types only for a stock chart, and every other type only when the chart
        /// is neither. Each item's Parameter must name a SeriesChartType member, otherwise
        /// Enum.Parse throws. Enabled is assigned only when it differs from the wanted value.
        /// </summary>
        private void UpdateChartTypeItems(Chart chart)
        {
            var chartTypes = this.chartTypeDropDownButton.Menu.ItemsByName;

            var isPie = NorvoZo.Web.Server.Process.Extensions.IsPie(chart);
            var isStock = NorvoZo.Web.Server.Process.Extensions.IsStock(chart);

            foreach (var button in chartTypes)
            {
                var chartTypeButton = button.Value;
                var chartType = (SeriesChartType)Enum.Parse(typeof(SeriesChartType), chartTypeButton.Parameter);

                if (NorvoZo.Web.Server.Process.Extensions.IsPieType(chartType))
                {
                    if (chartTypeButton.Enabled != isPie)
                    {
                        chartTypeButton.Enabled = isPie;
                    }
                    continue;
                }

                if (NorvoZo.Web.Server.Process.Extensions.IsStockType(chartType))
                {
                    if (chartTypeButton.Enabled != isStock)
                    {
                        chartTypeButton.Enabled = isStock;
                    }
                    continue;
                }

                var enable = !isPie && !isStock;
                if (chartTypeButton.Enabled != enable)
                {
                    chartTypeButton.Enabled = enable;
                }
            }
        }

        /// <summary>
        /// Shows the chart group only while the editor has a chart selected, and then syncs its
        /// buttons. The frame's chart is cast through object to the DataVisualization Chart type,
        /// which throws if it is another type.
        /// </summary>
        private void UpdateChartGroup()
        {
            var chartFrame = ((ServerObteZo)m_tx).Charts.GetItem();

            this.chartGroup.Visible = chartFrame != null;

            if (chartFrame != null)
            {
                UpdateChartControls((Chart)(object)chartFrame.Chart);
            }
        }

        /// <summary>
        /// Applies a template to the active chart: every series gets the template's SeriesChartType
        /// and has its custom properties set, then Customize_ applies the template-specific
        /// settings, and every area switches 3D on or off as the template says. Chart refresh and
        /// button sync follow through ApplyToActiveChart.
        /// </summary>
        private void ApplyChartTemplate(ChartTemplateType chartTemplateType)
        {
            void ApplyTemplate(Chart chart)
            {
                var chartType = NorvoZo.Web.Server.Process.Extensions.ToChartType(chartTemplateType);

                chart.ForEachSeries(ApplySeriesType);

                void ApplySeriesType(Series series)
                {
                    series.ChartType = chartType;
                    series.SetCustomProperties();
                }

                chart.Customize_(chartTemplateType);
                chart.ForEachArea(ApplyAreaStyle);

                void ApplyAreaStyle(ChartArea area)
                {
                    area.Area3DStyle.Enable3D = chartTemplateType.Is3D();

                    // NaN for Minimum, Maximum and Interval puts both axes back on automatic
                    // scaling in the Charting library, so a range fixed for the previous chart
                    // type does not carry over to the new one.
                    area.AxisX.Minimum = area.AxisX.Maximum = area.AxisX.Interval = area.AxisY.Minimum = area.AxisY.Maximum = area.AxisY.Interval = double.NaN;
                }
            }

            ApplyToActiveChart(ApplyTemplate);
        }

        /// <summary>
        /// Rotates every chart area of the active chart by the given angle through
        /// ChartArea.Rotate.
        /// </summary>
        private void RotateChart(int angle)
        {
            void RotateAreas(Chart chart)
            {
                chart.ForEachArea(RotateArea);

                void RotateArea(ChartArea area)
                {
                    area.Rotate(angle);
                }
            }

            ApplyToActiveChart(RotateAreas);
        }

        /// <summary>
        /// Writes the same inclination into every chart area's Area3DStyle of the active chart.
        /// </summary>
        private void SetChartInclination(int inclination)
        {
            void SetInclination(Chart chart)
            {
                chart.ForEachArea(SetAreaInclination);

                void SetAreaInclination(ChartArea area)
                {
                    area.Area3DStyle.Inclination = inclination;
                }
            }

            ApplyToActiveChart(SetInclination);
        }

        /// <summary>
        /// Writes the same perspective value into every chart area's Area3DStyle of the active
        /// chart.
        /// </summary>
        private void SetChartPerspective(int perspective)
        {
            void SetPerspective(Chart chart)
            {
                chart.ForEachArea(SetAreaPerspective);

                void SetAreaPerspective(ChartArea area)
                {
                    area.Area3DStyle.Perspective = perspective;
                }
            }

            ApplyToActiveChart(SetPerspective);
        }

        /// <summary>
        /// Common runner for chart edits. It does nothing when no chart is selected; otherwise it
        /// applies the action, refreshes the chart frame so the change is redrawn, and resyncs the
        /// chart buttons from the modified chart.
        /// </summary>
        internal void ApplyToActiveChart(Action<Chart> action)
        {
            var chartFrame = ((ServerObteZo)m_tx).Charts.GetItem();

            if (chartFrame != null)
            {
                var chart = (Chart)(object)chartFrame.Chart;

                action(chart);

                chartFrame.Refresh();

                this.UpdateChartControls(chart);
            }
        }

        /// <summary>
        /// Loads the state of the UI.
        /// </summary>
        /// <param name="uiInfo">The UI state object.</param>
        private void UpdateDrawingControls(OptionalFormatOptions uiInfo)
        {
            // Shows the shapes group. When Selectable is set, it hides the properties group, puts
            // the arrange controls into reset mode with Locked as the second flag, and fills the
            // height box from MaxWidth and the width box from StackOrder, keeping the current
            // numbers when those are null.
            var isBarcode = uiInfo.Selectable;

            ShowGroupsFor(FrameKind.Drawing2);

            if (isBarcode)
            {
                framePropertiesGroup.Visible = false;

                UpdateArrangeControls(true, uiInfo.Locked.Value);
                frameHeightTextBox.Number = uiInfo.MaxWidth != null ? EditorBridge.TwipsToMillimeters(uiInfo.MaxWidth.Value) : frameHeightTextBox.Number >= 0 ? frameHeightTextBox.Number : frameHeightTextBox.Number;
                frameWidthTextBox.Number = uiInfo.StackOrder != null ? EditorBridge.TwipsToMillimeters(uiInfo.StackOrder.Value) : frameWidthTextBox.Number >= 0 ? frameWidthTextBox.Number : frameWidthTextBox.Number;
            }


            // Rotation carries the transparency value that checks a transparency item, BorderColor
            // and FillColor color the button overlays, and Visible and Enabled tick the two
            // Automatic items.
            UpdateShapeTransparencyItems(uiInfo.Rotation);

            shapeLineColorButton.OverlayColor = uiInfo.BorderColor;
            shapeBackColorButton.OverlayColor = uiInfo.FillColor;

            shapeLineColorAutomaticItem.IsChecked = uiInfo.Visible;
            shapeBackColorAutomaticItem.IsChecked = uiInfo.Enabled;

            // A null BorderWidth leaves the line-width checks unchanged.
            UpdateShapeLineWidthItems(uiInfo.BorderWidth);
        }

        /// <summary>
        /// Checks the item whose Parameter, converted from hundredths of a point to twips, equals
        /// the width, and unchecks all others. int.Parse requires a numeric Parameter on every item
        /// of this menu.
        /// </summary>
        private void UpdateShapeLineWidthItems(int? lineWidth)
        {
            if (lineWidth == null)
            {
                return;
            }

            foreach (var button in shapeLineWidthMenu.ItemsByName)
            {
                var width = EditorBridge.PointsToTwips(int.Parse(button.Value.Parameter) / 100.0);

                button.Value.IsChecked = width == lineWidth;
            }
        }
        /// <summary>
        /// Exact integer match of each Parameter against the transparency; a value that is not
        /// offered, for example 35, leaves every item unchecked. Null leaves the checks as they
        /// are.
        /// </summary>
        private void UpdateShapeTransparencyItems(int? transparency)
        {
            if (transparency == null)
            {
                return;
            }

            foreach (var button in shapeTransparencyMenu.ItemsByName)
            {
                var tr = int.Parse(button.Value.Parameter);

                button.Value.IsChecked = tr == transparency;
            }
        }

        /// <summary>
        /// Dictionary-driven variant of the refresh. In edit mode the keys Frame,
        /// DrawingControlInfo, BarcodeControlInfo and TextFrameInfo each select an update method
        /// when present and non-null. The tab's visibility is recomputed whether or not any key
        /// matched.
        /// </summary>
        private void UpdateFromInfo(Dictionary<string, object> info)
        {
            var isFrame = info.ContainsKey("Frame")
                && info["Frame"] != null;

            var isDrawingControl = info.ContainsKey("DrawingControlInfo")
                && info["DrawingControlInfo"] != null;

            if ((isFrame || isDrawingControl) && m_txWrapper.ApplicationMode == ApplicationMode.Edit)
            {
                this.framePropertiesGroup.Visible = true;

                if (isFrame && info["Frame"] != null)
                {
                    UpdateFrameControls((FormatOptionsBase)info["Frame"], false);
                }

                if (isDrawingControl)
                {
                    UpdateDrawingControls((OptionalFormatOptions)info["DrawingControlInfo"]);
                }

                if (info.ContainsKey("BarcodeControlInfo") && info["BarcodeControlInfo"] != null)
                {
                    this.UpdateBarcodeControls((TextFormatOptions)info["BarcodeControlInfo"]);
                }

                if (info.ContainsKey("TextFrameInfo") && info["TextFrameInfo"] != null)
                {
                    this.UpdateTextFrameControls((FrameFormatOptions)info["TextFrameInfo"]);
                }
            }

            Visible = ((ServerObteZo)m_tx).Frames.GetItem() != null || this.activeDrawingFrame != null;
        }

        /// <summary>
        /// TopColor and BottomColor color the back and border buttons, Dashed and Rounded tick
        /// their Automatic items, Thickness selects the transparency item, and Spacing with Style
        /// sets the border line items.
        /// </summary>
        private void UpdateTextFrameControls(FrameFormatOptions uiInfo)
        {
            textFrameBackColorButton.OverlayColor = uiInfo.TopColor;
            textFrameBorderColorButton.OverlayColor = uiInfo.BottomColor;

            textFrameBackColorAutomaticItem.IsChecked = uiInfo.Dashed;
            textFrameBorderColorAutomaticItem.IsChecked = uiInfo.Rounded;

            this.UpdateTextFrameTransparencyItems(uiInfo.Thickness);

            this.UpdateTextFrameLineItems(uiInfo.Spacing, uiInfo.Style);
        }

        /// <summary>
        /// Style items are checked only when the width is positive, so a frame without a border
        /// shows neither Single nor Double. Width items whose Parameter parses are checked when
        /// their twip value equals the width; non-numeric parameters are left as they are.
        /// </summary>
        private void UpdateTextFrameLineItems(int lineWidth, FrameStyle borderStyle)
        {
            this.textFrameLineSingleItem.IsChecked = this.textFrameLineDoubleItem.IsChecked = false;
            if (lineWidth > 0)
            {
                switch (borderStyle)
                {
                    case FrameStyle.Single:
                        this.textFrameLineSingleItem.IsChecked = true;
                        break;

                    case FrameStyle.Double:
                        this.textFrameLineDoubleItem.IsChecked = true;
                        break;
                }
            }

            var items = textFrameLineWidthMenu.ItemsByName;
            foreach (var button in items)
            {
                if (int.TryParse(button.Value.Parameter, out var wth))
                {
                    button.Value.IsChecked = EditorBridge.PointsToTwips(wth / 100.0) == lineWidth;
                }
            }
        }

        /// <summary>
        /// Exact match of each Parameter against the transparency value; int.Parse requires every
        /// item of this menu to have a numeric Parameter.
        /// </summary>
        private void UpdateTextFrameTransparencyItems(int transparency)
        {
            var items = textFrameTransparencyMenu.ItemsByName;

            foreach (var button in items)
            {
                var tr = int.Parse(button.Value.Parameter);
                button.Value.IsChecked = tr == transparency;
            }
        }

        /// <summary>
        /// ForegroundColor and BackgroundColor color the overlays, KeepTogether and AutoHyphenate
        /// tick the Automatic items, LeftIndent selects the transparency item, and
        /// ParagraphAlignment with LineAlignment set the alignment checks.
        /// </summary>
        private void UpdateBarcodeControls(TextFormatOptions uiInfo)
        {
            barcodeForeColorButton.OverlayColor = uiInfo.ForegroundColor;
            barcodeBackColorButton.OverlayColor = uiInfo.BackgroundColor;

            barcodeForeColorAutomaticItem.IsChecked = uiInfo.KeepTogether;
            barcodeBackColorAutomaticItem.IsChecked = uiInfo.AutoHyphenate;

            this.UpdateBarcodeTransparencyItems(uiInfo.LeftIndent);

            this.UpdateBarcodeAlignmentItems(uiInfo.ParagraphAlignment, uiInfo.LineAlignment);
        }


        /// <summary>
        /// Each axis is cleared and then at most one item is checked; a value outside the three
        /// handled cases leaves that axis unchecked.
        /// </summary>
        private void UpdateBarcodeAlignmentItems(HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            // horizontal align
            foreach (var button in this.barcodeHorizontalAlignMenu.ItemsByName)
            {
                button.Value.IsChecked = false;
            }

            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    this.barcodeAlignLeftItem.IsChecked = true;
                    break;

                case HorizontalAlignment.Right:
                    this.barcodeAlignRightItem.IsChecked = true;
                    break;

                case HorizontalAlignment.Center:
                    this.barcodeAlignCenterItem.IsChecked = true;
                    break;
            }

            // vertical align
            foreach (var button in this.barcodeVerticalAlignMenu.ItemsByName)
            {
                button.Value.IsChecked = false;
            }

            switch (verticalAlignment)
            {
                case VerticalAlignment.Top:
                    barcodeAlignTopItem.IsChecked = true;
                    break;

                case VerticalAlignment.Bottom:
                    barcodeAlignBottomItem.IsChecked = true;
                    break;

                case VerticalAlignment.Center:
                    barcodeAlignMiddleItem.IsChecked = true;
                    break;
            }
        }

        private void UpdateBarcodeTransparencyItems(int transparency)
        {
            var items = barcodeTransparencyMenu.ItemsByName;

            foreach (var button in items)
            {
                var tr = int.Parse(button.Value.Parameter);
                button.Value.IsChecked = tr == transparency;
            }
        }

        /// <summary>
        /// Signature info arrives as TextValues: Hint fills the name, Notes the contact info, Tag
        /// the title, Description the reason and Caption the address.
        /// </summary>
        private void UpdateSignerControls(TextValues values)
        {
            this.signerNameTextBox.Text = values.Hint;
            this.signerContactInfoTextBox.Text = values.Notes;
            this.signerTitleTextBox.Text = values.Tag;
            this.signerReasonTextBox.Text = values.Description;
            this.signerAddressTextBox.Text = values.Caption;
        }

        /// <summary>
        /// Null options return before ShowGroupsFor, leaving group visibility as it was. With the
        /// default false flag, wrap, position, size and property controls are refreshed and the
        /// arrange controls get their non-reset state. ShowGroupsFor then shows the group matching
        /// options.Source.
        /// </summary>
        private void UpdateFrameControls(FormatOptionsBase options, bool? isTextUnitControl = false)
        {
            if (options == null)
            {
                return;
            }

            if (!isTextUnitControl.Value)
            {
                this.UpdateWrapItems(options);

                this.UpdatePositionItems(options.Alignment);
                this.UpdateFrameSizeAndProperties(options);
                this.UpdateArrangeControls(isTextUnitControl.Value, false);
            }

            this.ShowGroupsFor(options.Source);
        }

        /// <summary>
        /// At most one of the four kind-specific groups is visible at a time; any other kind hides
        /// all four. The chart group is not managed here but by UpdateChartGroup.
        /// </summary>
        private void ShowGroupsFor(FrameKind kind)
        {
            shapesGroup.Visible = kind == FrameKind.Drawing2;
            barcodeGroup.Visible = kind == FrameKind.Barcode2;
            textFrameGroup.Visible = kind == FrameKind.Text2;
            signerInfoGroup.Visible = kind == FrameKind.Signature;

        }

        /// <summary>
        /// With reset true, the z-order and rotate buttons are disabled when isChart is true and
        /// enabled otherwise, while wrap, position, the text-layer items, both More colors items
        /// and the three dialog launchers are disabled. With reset false all of those are enabled
        /// except rotation, which stays disabled.
        /// </summary>
        private void UpdateArrangeControls(bool reset, bool isChart = false)
        {
            if (reset)
            {
                if (isChart)
                {
                    sendToBackButton.Enabled = bringToFrontButton.Enabled = shapeRotateButton.Enabled = false;
                }
                else
                {
                    sendToBackButton.Enabled = bringToFrontButton.Enabled = shapeRotateButton.Enabled = true;
                }
                wrapTextButton.Enabled = bringInFrontOfTextItem.Enabled = sendBehindTextItem.Enabled = positionButton.Enabled = shapeLineColorMoreItem.Enabled = shapeBackColorMoreItem.Enabled = false;

                frameArrangeGroup.DialogLauncher.Enabled = shapesGroup.DialogLauncher.Enabled = frameSizeGroup.DialogLauncher.Enabled = false;
            }
            else
            {
                sendToBackButton.Enabled = bringToFrontButton.Enabled = true;
                wrapTextButton.Enabled = bringInFrontOfTextItem.Enabled = sendBehindTextItem.Enabled = positionButton.Enabled = shapeLineColorMoreItem.Enabled = shapeBackColorMoreItem.Enabled = true;

                shapeRotateButton.Enabled = false;
                frameArrangeGroup.DialogLauncher.Enabled = shapesGroup.DialogLauncher.Enabled = frameSizeGroup.DialogLauncher.Enabled = true;
            }
        }

        /// <summary>
        /// The shown size is PreciseLocation times Dimensions per axis, truncated toward zero to
        /// whole twips; for example 1.5 × 1001 = 1501.5 becomes 1501. The name and ID boxes are
        /// filled from Label and Ordinal.
        /// </summary>
        private void UpdateFrameSizeAndProperties(FormatOptionsBase info)
        {
            if (info == null)
            {
                return;
            }

            var height = (int)(info.PreciseLocation.Y * info.Dimensions.Height);
            var width = (int)(info.PreciseLocation.X * info.Dimensions.Width);

            frameHeightTextBox.Number = EditorBridge.TwipsToMillimeters(height);
            frameWidthTextBox.Number = EditorBridge.TwipsToMillimeters(width);

            frameNameTextBox.Text = info.Label;
            frameIdTextBox.Text = info.Ordinal.ToString();
        }

        /// <summary>
        /// Clears every item first so a previous check never survives; a null alignment then leaves
        /// all unchecked, and an alignment other than Left, Center or Right checks Other.
        /// </summary>
        private void UpdatePositionItems(HorizontalAlignment? horizontalAlignment)
        {
            foreach (var button in positionMenu.ItemsByName)
            {
                button.Value.IsChecked = false;
            }

            if (horizontalAlignment == null)
            {
                return;
            }

            switch (horizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    positionLeftItem.IsChecked = true;
                    break;
                case HorizontalAlignment.Center:
                    positionCenterItem.IsChecked = true;
                    break;
                case HorizontalAlignment.Right:
                    positionRightItem.IsChecked = true;
                    break;
                default:
                    positionOtherItem.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Clears every wrap check, then checks the single item whose mode equals
        /// options.InsertionMode; null options, or a value matching no case, leave all items
        /// unchecked.
        /// </summary>
        private void UpdateWrapItems(FormatOptionsBase options)
        {
            foreach (var button in wrapTextMenu.ItemsByName)
            {
                button.Value.IsChecked = false;
            }

            if (options == null)
            {
                return;
            }

            switch (options.InsertionMode)
            {
                case FrameInsertionMode.AsCharacter:
                    wrapInlineItem.IsChecked = true;
                    break;

                case FrameInsertionMode.AboveTheText:
                    wrapInFrontOfTextItem.IsChecked = true;
                    break;

                case FrameInsertionMode.DisplaceCompleteLines:
                    wrapTopAndBottomItem.IsChecked = true;
                    break;

                case FrameInsertionMode.DisplaceText:
                    wrapSquareItem.IsChecked = true;
                    break;

                case FrameInsertionMode.BelowTheText:
                    wrapBehindTextItem.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Central refresh. Only in edit mode are the controls updated: a null frame falls back to
        /// activeDrawingFrame, its format options are read, the common frame controls are updated,
        /// and then the kind-specific controls. With no frame at all the options are null and only
        /// the properties group and the tab's visibility change.
        /// </summary>
        private void UpdateFromFrame(FrameBase frame = null)
        {
            if (m_txWrapper.ApplicationMode == ApplicationMode.Edit)
            {
                this.framePropertiesGroup.Visible = true;

                if (frame == null)
                {
                    frame = activeDrawingFrame;
                }

                // GetInfo receives false as the activation flag here, unlike the drawing
                // refreshes, which pass isDrawingActivated.
                var c = frame != null ? NorvoZo.Web.Server.Process.Ribbon.Extensions.GetInfo(frame, false) : null;

                this.UpdateFrameControls(c, false);

                // Pattern cases are tested in order and the first match wins, so an options type
                // that matches more than one case is handled only by the earlier one.
                switch (c)
                {
                    case FrameFormatOptions uiInfo:
                        this.UpdateTextFrameControls(uiInfo);
                        break;

                    case OptionalFormatOptions uiInfo:
                        this.UpdateDrawingControls(uiInfo);
                        break;

                    case TextFormatOptions uiInfo:
                        this.UpdateBarcodeControls(uiInfo);
                        break;

                    case TextValues uiInfo:
                        this.UpdateSignerControls(uiInfo);
                        break;
                }
            }

            // Visibility is recomputed even outside edit mode: the tab shows while the editor has
            // a selected frame or a drawing is tracked.
            base.Visible = ((ServerObteZo)m_tx).Frames.GetItem() != null || this.activeDrawingFrame != null;
        }

        /// <summary>
        /// Reads the drawing state from the control itself, with the activation flag and the
        /// optional frame size, and hands it to UpdateDrawingControls.
        /// </summary>
        private void UpdateFromDrawingControl(TXDrawingControl drawingControl, Size? size = null)
        {
            var drawingControlInfo = NorvoZo.Web.Server.Process.Ribbon.Extensions.GetInfo(drawingControl, this.isDrawingActivated, size);

            this.UpdateDrawingControls(drawingControlInfo);
        }

        /// <summary>
        /// Applies to the tracked drawing or the selected frame and does nothing without one. Null
        /// opens the object attributes dialog with argument 0 instead of setting an alignment.
        /// </summary>
        private void SetFrameAlignment(HorizontalAlignment? alignment = null)
        {
            var frameBase = this.activeDrawingFrame ?? ((ServerObteZo)m_tx).Frames.GetItem();

            if (frameBase == null)
            {
                return;
            }

            if (alignment == null)
            {
                m_txWrapper.ShowDialog(TXDialogType.ObjectAttributesDialog, 0);
            }
            else
            {
                try
                {
                    // Errors from the obtezo are shown to the user instead of being thrown
                    // to the caller.
                    frameBase.Alignment = (HorizontalAlignment)alignment;
                }
                catch (Exception ex)
                {
                    m_txWrapper.ShowMessageBox(Resources.MSG_BOX_CAPTION_ITEM_PROPERTIES, ex.Message);
                }
            }
        }

        /// <summary>
        /// Needs a target frame first. If the editor has an activated drawing, the z-order step
        /// applies to the shapes selected inside it and that drawing is refreshed; otherwise the
        /// whole frame moves in the document's z-order. The activated drawing is read from the
        /// editor, not from activeDrawingFrame.
        /// </summary>
        private void ChangeZOrder(ZOrder zOrder)
        {
            var frameBase = this.activeDrawingFrame ?? ((ServerObteZo)m_tx).Frames.GetItem();

            if (frameBase == null)
            {
                return;
            }

            var drawingFrame = ((ServerObteZo)m_tx).Drawings.GetActivatedItem();
            if (drawingFrame != null)
            {
                var drawingControl = drawingFrame.Drawing as TXDrawingControl;

                switch (zOrder)
                {
                    case ZOrder.SendToBack:
                        drawingControl.Selection.SendToBack();
                        break;
                    case ZOrder.SendBackward:
                        drawingControl.Selection.SendBackward();
                        break;
                    case ZOrder.BringToFront:
                        drawingControl.Selection.BringToFront();
                        break;
                    case ZOrder.BringForward:
                        drawingControl.Selection.BringForward();
                        break;
                }

                drawingFrame.Refresh();
            }
            else
            {
                frameBase.ChangeZOrder(zOrder);
            }
        }

        /// <summary>
        /// Any axis at or below zero means keep that axis. Images are scaled by percentage,
        /// drawings resize their selected shapes or the frame, and other frames get the size
        /// directly with missing axes filled from the current size, showing setter errors in a
        /// message box. Afterwards Refresh is called only if the frame's type has a parameterless
        /// Refresh method.
        /// </summary>
        private void ResizeFrame(Size size)
        {
            var frameBase = this.activeDrawingFrame ?? ((ServerObteZo)m_tx).Frames.GetItem();

            if (frameBase == null)
            {
                return;
            }

            var image = frameBase as Image;

            if (image != null)
            {
                this.ResizeImage(image, size);
            }
            else
            {
                var drawingFrame = frameBase as DrawingFrame;

                if (drawingFrame != null)
                {
                    ResizeDrawing(drawingFrame, size);
                }
                else
                {
                    if (size.Width <= 0)
                    {
                        size.Width = frameBase.Size.Width;
                    }

                    if (size.Height <= 0)
                    {
                        size.Height = frameBase.Size.Height;
                    }

                    try
                    {
                        frameBase.Size = size;
                    }
                    catch (Exception ex)
                    {
                        m_txWrapper.ShowMessageBox(Resources.MSG_BOX_CAPTION_ITEM_PROPERTIES, ex.Message);
                    }
                }
            }

            if (frameBase.HasParameterlessMethod("Refresh"))
            {
                frameBase.CallParameterlessMethod("Refresh");
            }
        }

        /// <summary>
        /// Scaling is the requested twips over the image's Size as a rounded percentage; for
        /// example 3000 requested against a width of 2000 gives 1.5 and so 150. An axis at or below
        /// zero keeps its scaling, and errors from the setters are shown in a message box.
        /// </summary>
        private void ResizeImage(Image image, Size size)
        {
            try
            {
                if (size.Width > 0)
                {
                    var x = (double)size.Width / (double)image.Size.Width;
                    image.HorizontalScaling = (int)Math.Round(x * 100);
                }

                if (size.Height > 0)
                {
                    var y = (double)size.Height / (double)image.Size.Height;
                    image.VerticalScaling = (int)Math.Round(y * 100);
                }
            }
            catch (Exception ex)
            {
                m_txWrapper.ShowMessageBox(Resources.MSG_BOX_CAPTION_ITEM_PROPERTIES, ex.Message);
            }
        }

        /// <summary>
        /// Adds the angle to each selected shape and wraps with %, which keeps the sign of the sum:
        /// 300 + 90 gives 30, while 0 - 90 gives -90. Shapes are only touched, and the frame only
        /// refreshed, when the frame's Drawing is a TXDrawingControl.
        /// </summary>
        private void RotateShapes(int angle)
        {
            var drawingFrame = this.activeDrawingFrame ?? ((ServerObteZo)m_tx).Frames.GetItem() as DrawingFrame;

            if (drawingFrame == null)
            {
                return;
            }

            var drawingControl = drawingFrame.Drawing as TXDrawingControl;
            if (drawingControl != null)
            {
                foreach (var shape in drawingControl.Selection.Shapes)
                {

                    shape.Angle = (shape.Angle + angle) % 360;
                }

                drawingFrame.Refresh();
            }
        }

        /// <summary>
        /// XOR toggles only the chosen flip bit, so flipping horizontally twice restores the shape
        /// and leaves any vertical flip intact.
        /// </summary>
        private void FlipShapes(Flip flip)
        {
            var drawingFrame = this.activeDrawingFrame ?? ((ServerObteZo)m_tx).Frames.GetItem() as DrawingFrame;

            if (drawingFrame == null)
            {
                return;
            }

            var drawingControl = drawingFrame.Drawing as TXDrawingControl;
            if (drawingControl != null)
            {
                foreach (var shape in drawingControl.Selection.Shapes)
                {
                    shape.Flip = shape.Flip ^ flip;
                }

                drawingFrame.Refresh();
            }
        }

        /// <summary>
        /// With shapes selected, each gets the new size with axes at or below zero filled from that
        /// shape's own size, and the frame keeps its size. With no selection the frame itself is
        /// resized in the same way.
        /// </summary>
        private static void ResizeDrawing(DrawingFrame drawingFrame, Size size)
        {
            var shapes = (drawingFrame.Drawing as TXDrawingControl).GetSelectedShapes();
            if (shapes.Length != 0)
            {
                foreach (var shape in shapes)
                {
                    var s = size;

                    if (s.Width <= 0)
                        s.Width = shape.Size.Width;

                    if (s.Height <= 0)
                        s.Height = shape.Size.Height;

                    shape.Size = s;
                }

                return;
            }

            {
                var s = size;

                if (s.Width <= 0)
                    s.Width = ((FrameBase)drawingFrame).Size.Width;

                if (s.Height <= 0)
                    s.Height = ((FrameBase)drawingFrame).Size.Height;

                ((FrameBase)drawingFrame).Size = s;

            }
        }

        /// <summary>
        /// Applies to the tracked drawing or the selected frame; nothing happens without one.
        /// </summary>
        private void SetInsertionMode(FrameInsertionMode? insertionMode = null)
        {
            var frameBase = this.activeDrawingFrame ?? ((ServerObteZo)m_tx).Frames.GetItem();

            if (frameBase == null)
            {
                return;
            }

            this.SetInsertionMode(frameBase, insertionMode);
        }

        /// <summary>
        /// Null opens the object attributes dialog with argument 0. AsCharacter replaces the whole
        /// mode. Any other mode keeps the frame's MoveWithText and FixedOnPage bits and ORs in the
        /// new mode, using MoveWithText when neither bit is set; for example
        /// FixedOnPage|DisplaceText switched to BelowTheText becomes FixedOnPage|BelowTheText.
        /// </summary>
        private void SetInsertionMode(FrameBase frameBase, FrameInsertionMode? mode)
        {
            if (mode == null)
            {
                m_txWrapper.ShowDialog(TXDialogType.ObjectAttributesDialog, 0);
            }
            else if (mode == FrameInsertionMode.AsCharacter)
            {
                frameBase.InsertionMode = mode.Value;
            }
            else
            {
                var mask = FrameInsertionMode.MoveWithText | FrameInsertionMode.FixedOnPage;
                FrameInsertionMode insertionMask
                    = frameBase.InsertionMode & mask;

                if (insertionMask == 0)
                {
                    insertionMask
                        = FrameInsertionMode.MoveWithText;
                }

                frameBase.InsertionMode
                    = insertionMask | mode.Value;
            }

            // Refreshes from the changed frame itself rather than relying on the tracked drawing,
            // so the tab reflects this frame's new mode.
            this.UpdateFromFrame(frameBase);
        }

        /// <summary>
        /// An ID the frame rejects is logged as a console warning through EditorBridge instead of
        /// throwing, and the ID box keeps what was typed.
        /// </summary>
        internal void SetFrameId(int id)
        {
            var frameBase = this.activeDrawingFrame ?? ((ServerObteZo)m_tx).Frames.GetItem();

            if (frameBase != null)
            {
                try
                {
                    frameBase.ID = id;
                }
                catch
                {
                    EditorBridge.SendConsoleLog($"Cannot set frame id to '{id}'.", ConsoleMessageLevel.Warning, m_commandSender);
                }
            }
        }

        private void SetFrameName(string name)
        {
            var frameBase = this.activeDrawingFrame ?? ((ServerObteZo)m_tx).Frames.GetItem();

            if (frameBase != null)
            {
                frameBase.Name = name;
            }
        }

        /// <summary>
        /// Selected shapes get the outline width; with none selected the drawing control's own
        /// BorderWidth changes instead. The width is in twips, as produced by
        /// OnShapeLineWidthSelected.
        /// </summary>
        private void SetShapeLineWidth(int width)
        {
            var drawingFrame = this.activeDrawingFrame ?? ((ServerObteZo)m_tx).Frames.GetItem() as DrawingFrame;

            if (drawingFrame == null)
            {
                return;
            }

            var drawingControl = drawingFrame.Drawing as TXDrawingControl;

            if (drawingControl != null)
            {
                Shape[] shapes = drawingControl.GetSelectedShapes();

                if (shapes.Length != 0)
                {
                    foreach (Shape shape in shapes)
                    {
                        shape.ShapeOutline.Width = width;
                    }
                }
                else
                {
                    drawingControl.BorderWidth = width;
                }

                drawingFrame.Refresh();
            }
        }

        /// <summary>
        /// Automatic means black for both selected shapes and the control's border. With useDefault
        /// false a color must be passed, since customColor.Value is read. Both the drawing control
        /// and its frame are refreshed.
        /// </summary>
        private void SetShapeLineColor(bool useDefault, Color? customColor = null)
        {
            var dvs = this.activeDrawingFrame ?? ((ServerObteZo)m_tx).Frames.GetItem() as DrawingFrame;

            if (dvs == null)
            {
                return;
            }

            var dic = dvs.Drawing as TXDrawingControl;

            if (dic != null)
            {
                var shapes = dic.GetSelectedShapes();

                if (shapes.Length != 0)
                {
                    foreach (var shape in shapes)
                    {
                        shape.ShapeOutline.Color = useDefault ? Color.Black : customColor.Value;
                    }
                }
                else
                {
                    dic.BorderColor = useDefault ? Color.Black : customColor.Value;
                }

                dic.Refresh();
            }

            dvs.Refresh();
        }

        /// <summary>
        /// Back colors keep each target's existing alpha, so a transparency set earlier survives a
        /// color change. Selected shapes take accentColor or the custom color with their own alpha;
        /// without a selection the control takes Color.Transparent for Automatic, or the custom
        /// color with the control's alpha.
        /// </summary>
        private void SetShapeBackColor(bool useDefault, Color? customColor = null)
        {
            var dvs = this.activeDrawingFrame ?? ((ServerObteZo)m_tx).Frames.GetItem() as DrawingFrame;

            if (dvs == null)
            {
                return;
            }

            var drawingControl = dvs.Drawing as TXDrawingControl;

            if (drawingControl != null)
            {
                var shapes = drawingControl.GetSelectedShapes();

                if (shapes.Length != 0)
                {
                    foreach (var shape in shapes)
                    {
                        var color = useDefault ? Color.FromArgb(shape.ShapeFill.Color.A, accentColor) : Color.FromArgb((int)shape.ShapeFill.Color.A, customColor.Value);
                        shape.ShapeFill.Color = color;
                    }
                }
                else
                {
                    var color = useDefault ? Color.Transparent : Color.FromArgb((int)drawingControl.BackColor.A, customColor.Value);
                    drawingControl.BackColor = color;
                }

                drawingControl.Refresh();
            }

            dvs.Refresh();
        }

        private void SetShapeTransparency(int transparency)
        {
            var dvs = this.activeDrawingFrame ?? ((ServerObteZo)m_tx).Frames.GetItem() as DrawingFrame;

            if (dvs == null)
            {
                Console.WriteLine("SetDrawingControlTransparency: No DrawingFrame selected.");
                return;
            }

            var dic = dvs.Drawing as TXDrawingControl;
            if (dic != null)
            {
                Color color;
                var shapes = dic.GetSelectedShapes();

                transparency = Math.Max(0, Math.Min(100, transparency));

                // Alpha is 255 minus the transparency share of 255, rounded: 0 gives 255, 100
                // gives 0, and 50 gives 127.5, which Math.Round's default to-even rounding turns
                // into 128. Only alpha changes; selected shapes keep their fill RGB, otherwise the
                // control's back color keeps its RGB.
                int alpha = (int)Math.Round(255 - (transparency / 100D) * 255);

                if (shapes.Length != 0)
                {

                    foreach (var shape in shapes)
                    {
                        color = Color.FromArgb(alpha, shape.ShapeFill.Color);
                        shape.ShapeFill.Color = color;
                    }
                }
                else
                {
                    color = Color.FromArgb(alpha, dic.BackColor);
                    dic.BackColor = color;
                }

                dic.Refresh();
            }
            else
            {
                Console.WriteLine("SetDrawingControlTransparency: DrawingControl not found.");
            }

            dvs.Refresh();
        }

        /// <summary>
        /// Uses the editor's selected barcode frame. The angle wraps with %, for example 270 + 90
        /// gives 0, while a negative sum keeps its sign. The tab is refreshed even when no barcode
        /// frame is selected, with null, which falls back to the tracked drawing.
        /// </summary>
        private void RotateBarcode(int angle)
        {
            var barcodeFrame = ((ServerObteZo)m_tx).Frames.GetItem() as BarcodeFrame;

            if (barcodeFrame != null)
            {
                var barcodeControl = barcodeFrame.Barcode as NorvoZo.Barcode.TXBarcodeControl;
                if (barcodeControl != null)
                {
                    barcodeControl.Angle = (barcodeControl.Angle + angle) % 360;
                }

                barcodeFrame.Refresh();
            }

            UpdateFromFrame(barcodeFrame);
        }

        /// <summary>
        /// The barcode Alignment combines a row (Top, Middle, Bottom) and a column (Left, Center,
        /// Right). This swaps only the row and keeps the column, for example BottomRight with Top
        /// becomes TopRight; a value already in the target row matches no case and stays as it is.
        /// </summary>
        private void SetBarcodeVerticalAlignment(VerticalAlignment verticalAlignment)
        {
            var barcodeFrame = ((ServerObteZo)m_tx).Frames.GetItem() as BarcodeFrame;

            if (barcodeFrame == null)
            {
                return;
            }

            var barcodeControl = barcodeFrame.Barcode as NorvoZo.Barcode.TXBarcodeControl;
            if (barcodeControl != null)
            {
                switch (verticalAlignment)
                {
                    case VerticalAlignment.Top:

                        switch (barcodeControl.Alignment)
                        {
                            case Alignment.MiddleLeft:
                            case Alignment.BottomLeft:
                                barcodeControl.Alignment = Alignment.TopLeft;
                                break;

                            case Alignment.MiddleCenter:
                            case Alignment.BottomCenter:
                                barcodeControl.Alignment = Alignment.TopCenter;
                                break;

                            case Alignment.MiddleRight:
                            case Alignment.BottomRight:
                                barcodeControl.Alignment = Alignment.TopRight;
                                break;
                        }

                        break;

                    case VerticalAlignment.Center:

                        switch (barcodeControl.Alignment)
                        {
                            case Alignment.TopLeft:
                            case Alignment.BottomLeft:
                                barcodeControl.Alignment = Alignment.MiddleLeft;
                                break;

                            case Alignment.TopCenter:
                            case Alignment.BottomCenter:
                                barcodeControl.Alignment = Alignment.MiddleCenter;
                                break;

                            case Alignment.TopRight:
                            case Alignment.BottomRight:
                                barcodeControl.Alignment = Alignment.MiddleRight;
                                break;
                        }

                        break;

                    case VerticalAlignment.Bottom:
                        switch (barcodeControl.Alignment)
                        {
                            case Alignment.TopLeft:
                            case Alignment.MiddleLeft:
                                barcodeControl.Alignment = Alignment.BottomLeft;
                                break;

                            case Alignment.TopCenter:
                            case Alignment.MiddleCenter:
                                barcodeControl.Alignment = Alignment.BottomCenter;
                                break;

                            case Alignment.TopRight:
                            case Alignment.MiddleRight:
                                barcodeControl.Alignment = Alignment.BottomRight;
                                break;
                        }

                        break;
                }
            }

            barcodeFrame.Refresh();

            UpdateFromFrame(barcodeFrame);
        }

        /// <summary>
        /// Horizontal counterpart: keeps the row and swaps the column, for example MiddleLeft with
        /// Right becomes MiddleRight.
        /// </summary>
        private void SetBarcodeHorizontalAlignment(HorizontalAlignment horizontalAlignment)
        {
            var barcodeFrame = ((ServerObteZo)m_tx).Frames.GetItem() as BarcodeFrame;

            if (barcodeFrame == null)
            {
                return;
            }

            var barcodeControl = barcodeFrame.Barcode as NorvoZo.Barcode.TXBarcodeControl;
            if (barcodeControl != null)
            {
                switch (horizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        switch (barcodeControl.Alignment)
                        {
                            case Alignment.TopCenter:
                            case Alignment.TopRight:
                                barcodeControl.Alignment = Alignment.TopLeft;
                                break;

                            case Alignment.MiddleCenter:
                            case Alignment.MiddleRight:
                                barcodeControl.Alignment = Alignment.MiddleLeft;
                                break;

                            case Alignment.BottomCenter:
                            case Alignment.BottomRight:
                                barcodeControl.Alignment = Alignment.BottomLeft;
                                break;
                        }

                        break;

                    case HorizontalAlignment.Center:
                        switch (barcodeControl.Alignment)
                        {
                            case Alignment.TopLeft:
                            case Alignment.TopRight:
                                barcodeControl.Alignment = Alignment.TopCenter;
                                break;

                            case Alignment.MiddleLeft:
                            case Alignment.MiddleRight:
                                barcodeControl.Alignment = Alignment.MiddleCenter;
                                break;

                            case Alignment.BottomLeft:
                            case Alignment.BottomRight:
                                barcodeControl.Alignment = Alignment.BottomCenter;
                                break;
                        }

                        break;

                    case HorizontalAlignment.Right:
                        switch (barcodeControl.Alignment)
                        {
                            case Alignment.TopLeft:
                            case Alignment.TopCenter:
                                barcodeControl.Alignment = Alignment.TopRight;
                                break;
                            case Alignment.MiddleLeft:
                            case Alignment.MiddleCenter:
                                barcodeControl.Alignment = Alignment.MiddleRight;
                                break;
                            case Alignment.BottomCenter:
                            case Alignment.BottomLeft:
                                barcodeControl.Alignment = Alignment.BottomRight;
                                break;
                        }

                        break;
                }
            }

            barcodeFrame.Refresh();

            UpdateFromFrame(barcodeFrame);
        }

        /// <summary>
        /// A custom color keeps the barcode's current alpha, so a transparency set earlier
        /// survives; Automatic uses SystemColors.Window as it is.
        /// </summary>
        private void SetBarcodeBackColor(bool useDefault, Color? customColor = null)
        {
            var barcodeFrame = ((ServerObteZo)m_tx).Frames.GetItem() as BarcodeFrame;

            if (barcodeFrame == null)
            {
                return;
            }

            var barcodeControl = barcodeFrame.Barcode as NorvoZo.Barcode.TXBarcodeControl;
            if (barcodeControl != null)
            {
                barcodeControl.BackColor = useDefault ? SystemColors.Window : Color.FromArgb((int)barcodeControl.BackColor.A, customColor.Value);
            }

            barcodeFrame.Refresh();

            UpdateFromFrame(barcodeFrame);
        }

        /// <summary>
        /// Unlike the back color, the fore color takes the custom color including its own alpha;
        /// Automatic is SystemColors.WindowText.
        /// </summary>
        private void SetBarcodeForeColor(bool useDefault, Color? customColor = null)
        {
            var barcodeFrame = ((ServerObteZo)m_tx).Frames.GetItem() as BarcodeFrame;

            if (barcodeFrame == null)
            {
                return;
            }

            var barcodeControl = barcodeFrame.Barcode as NorvoZo.Barcode.TXBarcodeControl;

            if (barcodeControl != null)
            {
                barcodeControl.ForeColor = (useDefault) ? SystemColors.WindowText : customColor.Value;
            }

            barcodeFrame.Refresh();

            UpdateFromFrame(barcodeFrame);
        }

        /// <summary>
        /// Only the alpha of the barcode's back color changes, through ToAlpha. Exceptions raised
        /// while doing so are caught and ignored, and the frame is refreshed either way.
        /// </summary>
        private void SetBarcodeTransparency(int transparency)
        {
            var barcodeFrame = ((ServerObteZo)m_tx).Frames.GetItem() as BarcodeFrame;

            if (barcodeFrame == null)
            {
                return;
            }

            try
            {
                var b = barcodeFrame.Barcode as NorvoZo.Barcode.TXBarcodeControl;
                if (b != null)
                {
                    b.BackColor = Color.FromArgb(NorvoZo.Web.Server.Process.Ribbon.Extensions.ToAlpha(transparency), b.BackColor);
                    b.Refresh();
                }
            }
            catch
            {
            }

            barcodeFrame.Refresh();

            UpdateFromFrame(barcodeFrame);
        }

        private void SetTextFrameTransparency(int transparency)
        {
            var frame = ((ServerObteZo)m_tx).TextFrames.GetItem();
            if (frame == null)
            {
                return;
            }

            // Stores the complement of ToAlpha's result as the frame's byte Transparency; for
            // example if ToAlpha returns 255, the frame gets 0.
            frame.Transparency = (byte)(255 - NorvoZo.Web.Server.Process.Ribbon.Extensions.ToAlpha(transparency));

            this.UpdateFromFrame(frame);
        }

        /// <summary>
        /// A null width or style leaves that property unchanged. The tab is refreshed from the text
        /// frame in every case except when no text frame is selected.
        /// </summary>
        private void SetTextFrameBorder(int? lineWidth, FrameStyle? borderStyle = null)
        {
            var textFrame = ((ServerObteZo)m_tx).TextFrames.GetItem();

            if (textFrame == null)
            {
                return;
            }

            if (lineWidth != null)
                textFrame.BorderWidth = (int)lineWidth;

            if (borderStyle != null)
                textFrame.BorderStyle = (FrameStyle)borderStyle;

            this.UpdateFromFrame(textFrame);
        }

        /// <summary>
        /// Both arguments null opens the object attributes dialog with argument 2; otherwise
        /// useDefault true sets white and false sets the custom color.
        /// </summary>
        private void SetTextFrameBackColor(bool? useDefault = null, Color? customColor = null)
        {
            var textFrame = ((ServerObteZo)m_tx).TextFrames.GetItem();

            if (textFrame == null)
            {
                return;
            }

            if (useDefault == null && customColor == null)
            {
                m_txWrapper.ShowDialog(TXDialogType.ObjectAttributesDialog, 2);
            }
            else
            {
                textFrame.BackColor = (bool)useDefault ? Color.White : customColor.Value;
            }

            this.UpdateFromFrame(textFrame);
        }

        /// <summary>
        /// Same scheme as the back color, with black as the Automatic border color.
        /// </summary>
        private void SetTextFrameBorderColor(bool? useDefault = null, Color? customColor = null)
        {
            var textFrame = ((ServerObteZo)m_tx).TextFrames.GetItem();

            if (textFrame == null)
            {
                return;
            }

            if (useDefault == null && customColor == null)
            {
                m_txWrapper.ShowDialog(TXDialogType.ObjectAttributesDialog, 2);
            }
            else
            {
                textFrame.BorderColor = (bool)useDefault ? Color.Black : customColor.Value;
            }

            this.UpdateFromFrame(textFrame);
        }

        /// <summary>
        /// Hands the eight groups to the base class's m_canEditDependentControls list.
        /// </summary>
        private void RegisterDependentControls()
        {
            this.m_canEditDependentControls.AddRange(new[] { frameArrangeGroup, frameSizeGroup, framePropertiesGroup, textFrameGroup, shapesGroup, barcodeGroup, chartGroup, signerInfoGroup });
        }

        /// <summary>
        /// Looks up every control by its ribbon name; text and number boxes come from ComboBoxes.
        /// The names must match the ribbon definition exactly, since all later code uses these
        /// fields.
        /// </summary>
        protected override void GetControlInstances()
        {
            frameArrangeGroup = Groups["ribbonGroupFrameArrange"];
            wrapTextButton = frameArrangeGroup.Sections["drpDnBtnFrameWrapText"];
            wrapTextMenu = frameArrangeGroup.Popups["mnuFrameWrapText"];
            wrapInlineItem = wrapTextMenu["mnuItemFrameWrapInlineWithText"];
            wrapTopAndBottomItem = wrapTextMenu["mnuItemFrameWrapTopAndBottom"];
            wrapSquareItem = wrapTextMenu["mnuItemFrameWrapSquare"];
            wrapBehindTextItem = wrapTextMenu["mnuItemFrameWrapBehindText"];
            wrapInFrontOfTextItem = wrapTextMenu["mnuItemFrameWrapInFrontOfText"];
            wrapMoreOptionsItem = wrapTextMenu["mnuItemFrameWrapMoreOptions"];
            bringToFrontButton = frameArrangeGroup.Sections["drpDnBtnFrameBringToFront"];
            bringToFrontMenu = frameArrangeGroup.Popups["mnuFrameBringToFront"];
            bringToFrontItem = bringToFrontMenu["mnuItemFrameBringToFront"];
            bringForwardItem = bringToFrontMenu["mnuItemFrameBringForward"];
            bringInFrontOfTextItem = bringToFrontMenu["mnuItemFrameBringInFrontOfText"];
            sendToBackButton = frameArrangeGroup.Sections["drpDnBtnFrameSendToBack"];
            sendToBackMenu = frameArrangeGroup.Popups["mnuFrameSendToBack"];
            sendToBackItem = sendToBackMenu["mnuItemFrameSendToBack"];
            sendBackwardItem = sendToBackMenu["mnuItemFrameSendBackward"];
            sendBehindTextItem = sendToBackMenu["mnuItemFrameSendBehindText"];
            positionButton = frameArrangeGroup.Sections["drpDnBtnFramePosition"];
            positionMenu = frameArrangeGroup.Popups["mnuFramePosition"];
            positionLeftItem = positionMenu["mnuItemFramePosLeft"];
            positionCenterItem = positionMenu["mnuItemFramePosCenter"];
            positionRightItem = positionMenu["mnuItemFramePosRight"];
            positionOtherItem = positionMenu["mnuItemFramePosOther"];

            frameSizeGroup = Groups["ribbonGroupFrameSize"];
            frameHeightImage = frameSizeGroup.Images["imgNumFrameHeight"];
            frameHeightLabel = frameSizeGroup.Labels["lblNumFrameHeight"];
            frameHeightTextBox = frameSizeGroup.ComboBoxes["numFrameHeight"];
            frameWidthImage = frameSizeGroup.Images["imgNumFrameWidth"];
            frameWidthLabel = frameSizeGroup.Labels["lblNumFrameWidth"];
            frameWidthTextBox = frameSizeGroup.ComboBoxes["numFrameWidth"];

            shapesGroup = Groups["ribbonGroupShapesFramesAndBg"];
            shapeLineColorButton = shapesGroup.Sections["drpDnBtnShapesFrameLineColor"];
            shapeLineColorMenu = shapesGroup.Popups["mnuShapesFrameLineColor"];
            shapeLineColorAutomaticItem = shapeLineColorMenu["mnuItemShapesFrameLineColorAutomatic"];
            shapeLineColorPaletteItem = shapeLineColorMenu["mnuItemShapesFrameLineColorColorPalette"];
            shapeLineColorMoreItem = shapeLineColorMenu["mnuItemShapesFrameLineColorMoreColors"];
            shapeBackColorButton = shapesGroup.Sections["drpDnBtnShapesFrameBgColor"];
            shapeBackColorMenu = shapesGroup.Popups["mnuShapesFrameBgColor"];
            shapeBackColorAutomaticItem = shapeBackColorMenu["mnuItemShapesBgColorAutomatic"];
            shapeBackColorPaletteItem = shapeBackColorMenu["mnuItemShapesBgColorColorPalette"];
            shapeBackColorMoreItem = shapeBackColorMenu["mnuItemShapesBgColorMoreColors"];
            shapeLineWidthButton = shapesGroup.Sections["drpDnBtnShapesFrameLineWidth"];
            shapeLineWidthMenu = shapesGroup.Popups["mnuShapesFrameLineWidth"];
            shapeLineWidth025Item = shapeLineWidthMenu["mnuItemShapesFrameLineWidth_025"];
            shapeLineWidth050Item = shapeLineWidthMenu["mnuItemShapesFrameLineWidth_050"];
            shapeLineWidth075Item = shapeLineWidthMenu["mnuItemShapesFrameLineWidth_075"];
            shapeLineWidth100Item = shapeLineWidthMenu["mnuItemShapesFrameLineWidth_100"];
            shapeLineWidth150Item = shapeLineWidthMenu["mnuItemShapesFrameLineWidth_150"];
            shapeLineWidth225Item = shapeLineWidthMenu["mnuItemShapesFrameLineWidth_225"];
            shapeLineWidth300Item = shapeLineWidthMenu["mnuItemShapesFrameLineWidth_300"];
            shapeLineWidth450Item = shapeLineWidthMenu["mnuItemShapesFrameLineWidth_450"];
            shapeLineWidth600Item = shapeLineWidthMenu["mnuItemShapesFrameLineWidth_600"];
            shapeTransparencyButton = shapesGroup.Sections["drpDnBtnShapesTransparency"];
            shapeTransparencyMenu = shapesGroup.Popups["mnuShapesTransparency"];
            shapeTransparency000Item = shapeTransparencyMenu["mnuItemShapesTransparency_000"];
            shapeTransparency010Item = shapeTransparencyMenu["mnuItemShapesTransparency_010"];
            shapeTransparency020Item = shapeTransparencyMenu["mnuItemShapesTransparency_020"];
            shapeTransparency030Item = shapeTransparencyMenu["mnuItemShapesTransparency_030"];
            shapeTransparency040Item = shapeTransparencyMenu["mnuItemShapesTransparency_040"];
            shapeTransparency050Item = shapeTransparencyMenu["mnuItemShapesTransparency_050"];
            shapeTransparency060Item = shapeTransparencyMenu["mnuItemShapesTransparency_060"];
            shapeTransparency070Item = shapeTransparencyMenu["mnuItemShapesTransparency_070"];
            shapeTransparency080Item = shapeTransparencyMenu["mnuItemShapesTransparency_080"];
            shapeTransparency090Item = shapeTransparencyMenu["mnuItemShapesTransparency_090"];
            shapeRotateButton = shapesGroup.Sections["drpDnBtnShapesRotate"];
            shapeRotateMenu = shapesGroup.Popups["mnuShapesRotate"];
            shapeRotateRightItem = shapeRotateMenu["mnuItemShapesRotateRight90"];
            shapeRotateLeftItem = shapeRotateMenu["mnuItemShapesRotateLeft90"];
            shapeFlipHorizontalItem = shapeRotateMenu["mnuItemShapesFlipHoriz"];
            shapeFlipVerticalItem = shapeRotateMenu["mnuItemShapesFlipVert"];

            barcodeGroup = Groups["ribbonGroupBarcodesColorsAndAlign"];
            barcodeForeColorButton = barcodeGroup.Sections["drpDnBtnBarcodesFgColor"];
            barcodeForeColorMenu = barcodeGroup.Popups["mnuBarcodesFgColor"];
            barcodeForeColorAutomaticItem = barcodeForeColorMenu["mnuItemBarcodesFgColorAutomatic"];
            barcodeForeColorPaletteItem = barcodeForeColorMenu["mnuItemBarcodesFgColorColorPalette"];
            barcodeForeColorMoreItem = barcodeForeColorMenu["mnuItemBarcodesFgColorMoreColors"];
            barcodeBackColorButton = barcodeGroup.Sections["drpDnBtnBarcodesBgColor"];
            barcodeBackColorMenu = barcodeGroup.Popups["mnuBarcodesBgColor"];
            barcodeBackColorAutomaticItem = barcodeBackColorMenu["mnuItemBarcodesBgColorAutomatic"];
            barcodeBackColorPaletteItem = barcodeBackColorMenu["mnuItemBarcodesBgColorColorPalette"];
            barcodeBackColorMoreItem = barcodeBackColorMenu["mnuItemBarcodesBgColorMoreColors"];
            barcodeTransparencyButton = barcodeGroup.Sections["drpDnBtnBarcodesTransparency"];
            barcodeTransparencyMenu = barcodeGroup.Popups["mnuBarcodesTransparency"];
            barcodeTransparency000Item = barcodeTransparencyMenu["mnuItemBarcodesTransparency_000"];
            barcodeTransparency010Item = barcodeTransparencyMenu["mnuItemBarcodesTransparency_010"];
            barcodeTransparency020Item = barcodeTransparencyMenu["mnuItemBarcodesTransparency_020"];
            barcodeTransparency030Item = barcodeTransparencyMenu["mnuItemBarcodesTransparency_030"];
            barcodeTransparency040Item = barcodeTransparencyMenu["mnuItemBarcodesTransparency_040"];
            barcodeTransparency050Item = barcodeTransparencyMenu["mnuItemBarcodesTransparency_050"];
            barcodeTransparency060Item = barcodeTransparencyMenu["mnuItemBarcodesTransparency_060"];
            barcodeTransparency070Item = barcodeTransparencyMenu["mnuItemBarcodesTransparency_070"];
            barcodeTransparency080Item = barcodeTransparencyMenu["mnuItemBarcodesTransparency_080"];
            barcodeTransparency090Item = barcodeTransparencyMenu["mnuItemBarcodesTransparency_090"];
            barcodeHorizontalAlignButton = barcodeGroup.Sections["drpDnBtnBarcodesAlignHoriz"];
            barcodeHorizontalAlignMenu = barcodeGroup.Popups["mnuBarcodesHorizAlign"];
            barcodeAlignLeftItem = barcodeHorizontalAlignMenu["mnuItemBarcodesAlignLeft"];
            barcodeAlignCenterItem = barcodeHorizontalAlignMenu["mnuItemBarcodesAlignCenter"];
            barcodeAlignRightItem = barcodeHorizontalAlignMenu["mnuItemBarcodesAlignRight"];
            barcodeVerticalAlignButton = barcodeGroup.Sections["drpDnBtnBarcodesAlignVert"];
            barcodeVerticalAlignMenu = barcodeGroup.Popups["mnuBarcodesVertAlign"];
            barcodeAlignTopItem = barcodeVerticalAlignMenu["mnuItemBarcodesAlignTop"];
            barcodeAlignMiddleItem = barcodeVerticalAlignMenu["mnuItemBarcodesAlignMiddle"];
            barcodeAlignBottomItem = barcodeVerticalAlignMenu["mnuItemBarcodesAlignBottom"];
            barcodeRotationButton = barcodeGroup.Sections["drpDnBtnBarcodesRotation"];
            barcodeRotationMenu = barcodeGroup.Popups["mnuBarcodesRotation"];
            barcodeRotateRightItem = barcodeRotationMenu["mnuItemBarcodeRotateRight90"];
            barcodeRotateLeftItem = barcodeRotationMenu["mnuItemBarcodeRotateLeft90"];
            barcodeRotate180Item = barcodeRotationMenu["mnuItemBarcodeRotate180"];
            barcodeRotateOtherItem = barcodeRotationMenu["mnuItemBarcodeRotateOtherOpts"];

            textFrameGroup = Groups["ribbonGroupTextFramesFramesAndBg"];
            textFrameBackColorButton = textFrameGroup.Sections["drpDnBtnTextFrameBgColor"];
            textFrameBackColorMenu = textFrameGroup.Popups["mnuTextFramesBgColor"];
            textFrameBackColorAutomaticItem = textFrameBackColorMenu["mnuItemTextFrameBgColorAutomatic"];
            textFrameBackColorPaletteItem = textFrameBackColorMenu["mnuItemTextFrameBgColorPalette"];
            textFrameBackColorMoreItem = textFrameBackColorMenu["mnuItemTextFrameBgColorMoreColors"];
            textFrameTransparencyButton = textFrameGroup.Sections["drpDnBtnTextFrameTransp"];
            textFrameTransparencyMenu = textFrameGroup.Popups["mnuTextFramesTransparency"];
            textFrameTransparency000Item = textFrameTransparencyMenu["mnuItemTextFramesTransparency_000"];
            textFrameTransparency010Item = textFrameTransparencyMenu["mnuItemTextFramesTransparency_010"];
            textFrameTransparency020Item = textFrameTransparencyMenu["mnuItemTextFramesTransparency_020"];
            textFrameTransparency030Item = textFrameTransparencyMenu["mnuItemTextFramesTransparency_030"];
            textFrameTransparency040Item = textFrameTransparencyMenu["mnuItemTextFramesTransparency_040"];
            textFrameTransparency050Item = textFrameTransparencyMenu["mnuItemTextFramesTransparency_050"];
            textFrameTransparency060Item = textFrameTransparencyMenu["mnuItemTextFramesTransparency_060"];
            textFrameTransparency070Item = textFrameTransparencyMenu["mnuItemTextFramesTransparency_070"];
            textFrameTransparency080Item = textFrameTransparencyMenu["mnuItemTextFramesTransparency_080"];
            textFrameTransparency090Item = textFrameTransparencyMenu["mnuItemTextFramesTransparency_090"];
            textFrameLineWidthButton = textFrameGroup.Sections["drpDnBtnTextFrameLineWidth"];
            textFrameLineWidthMenu = textFrameGroup.Popups["mnuTextFramesFrameLineWidth"];
            textFrameLineSingleItem = textFrameLineWidthMenu["mnuItemTextFramesFrameLineWidth_Single"];
            textFrameLineDoubleItem = textFrameLineWidthMenu["mnuItemTextFramesFrameLineWidth_Double"];
            textFrameBorderColorButton = textFrameGroup.Sections["drpDnBtnTextFrameBorderColor"];
            textFrameBorderColorMenu = textFrameGroup.Popups["mnuTextFrameBorderColor"];
            textFrameBorderColorAutomaticItem = textFrameBorderColorMenu["mnuItemTextFrameBorderColorAutomatic"];
            textFrameBorderColorPaletteItem = textFrameBorderColorMenu["mnuItemTextFrameBorderColorPalette"];
            textFrameBorderColorMoreItem = textFrameBorderColorMenu["mnuItemTextFrameBorderColorMoreColors"];

            chartGroup = Groups["ribbonGroupChartTypeAndAppearance"];
            chartTypeDropDownButton = chartGroup.Sections["drpDnBtnChartType"];
            chart3DButton = chartGroup.Sections["tglBtnChartIs3D"];
            chartRotationButton = chartGroup.Sections["drpDnBtnChartRotation"];
            chartRotationMenu = chartGroup.Popups["mnuChartRotation"];
            chartRightAngleAxesButton = chartGroup.Sections["tglBtnChartRightAngleAxes"];
            chartInclinationButton = chartGroup.Sections["btnChartInclination"];
            chartInclinationMenu = chartGroup.Popups["mnuChartInclination"];
            chartPerspectiveButton = chartGroup.Sections["btnChartPerspective"];
            chartPerspectiveMenu = chartGroup.Popups["mnuChartPerspective"];

            signerInfoGroup = Groups["ribbonGroupSignerInfo"];
            signerNameTextBox = signerInfoGroup.ComboBoxes["txtSignerName"];
            signerContactInfoTextBox = signerInfoGroup.ComboBoxes["txtSignerContactInfo"];
            signerTitleTextBox = signerInfoGroup.ComboBoxes["txtSignerTitle"];
            signerReasonTextBox = signerInfoGroup.ComboBoxes["txtSignerReason"];
            signerAddressTextBox = signerInfoGroup.ComboBoxes["txtSignerAddress"];

            framePropertiesGroup = Groups["ribbonGroupFrameProps"];
            frameNameImage = framePropertiesGroup.Images["imgTxtFrameName"];
            frameNameLabel = framePropertiesGroup.Labels["lblTxtFrameName"];
            frameNameTextBox = framePropertiesGroup.ComboBoxes["txtFrameName"];
            frameIdImage = framePropertiesGroup.Images["imgTxtFrameID"];
            frameIdLabel = framePropertiesGroup.Labels["lblTxtFrameID"];
            frameIdTextBox = framePropertiesGroup.ComboBoxes["txtFrameID"];
        }

        /// <summary>
        /// Both handlers resync the tab from the tracked drawing or, failing that, leave the
        /// controls and recompute only the visibility.
        /// </summary>
        private void OnFrameStateChanged(object sender, EventArgs e)
        {
            this.UpdateFromFrame(null);
        }

        private void OnFrameStateReset(object sender, EventArgs e)
        {
            this.UpdateFromFrame(null);
        }
    }
}
