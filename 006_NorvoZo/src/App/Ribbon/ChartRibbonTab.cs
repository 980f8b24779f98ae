/*
 * Keeps a ribbon tab in step with the selected chart: it reads legends, titles, axis titles, axis
 * lines, grid lines, limits and intervals into menu checks, toggles, overlay colors and text
 * boxes, and writes user edits back to every legend, title or axis of that chart. Control
 * references are fetched by name in GetControlInstances, and the constructor wires the handlers
 * once, provided m_tx exists. Frame selection, frame deselection and chart deletion all go through
 * _UpdateIfChartFrameIsSelected, which also shows or hides the tab. Each edit runs through
 * InvokeOnChart, which applies the change, re-reads the whole chart with _UpdateChart and then
 * refreshes the frame. Where several legends, titles or axes disagree, the read-back shows a
 * neutral state: no item checked, a transparent color, empty text or a zero number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms.DataVisualization.Charting;
using App.Overlays;
using ClientDialogs;
using NorvoZo.DataVisualization;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Ribbon;

namespace App.Ribbon
{
    /// <summary>
    /// Derives from RibbonTab, which supplies the m_tx and m_commandSender members, the Groups
    /// lookup, the Visible flag and the GetControlInstances override point that this class relies
    /// on throughout.
    /// </summary>
    class ChartRibbonTab : RibbonTab
    {
        /// <summary>
        /// The color the axis-line and major-grid Auto items write, and the color the read-back
        /// compares against to decide whether those Auto items appear checked; it is built from a
        /// signed ARGB integer through Color.FromArgb.
        /// </summary>
        private static readonly Color CONST_DEFAULT_AXIS_COLOR = Color.FromArgb(-4144960);
        /// <summary>
        /// Counterpart of the constant above for minor grid lines only: the minor-grid Auto
        /// handlers write it and _UpdateMinorGridLinesProperties compares against it, so the two
        /// must stay the same value.
        /// </summary>
        private static readonly Color CONST_DEFAULT_AXIS_COLOR_MIN = Color.FromArgb(-3092272);

        #region CONTROLS

        /// <summary>
        /// Chart data group; its single button only raises ChartDataRelationButtonClicked and is
        /// never touched by the chart read-back.
        /// </summary>
        private RibbonGroup2 _ribbonGroupChartData;
        private RibbonButton _btnSetChartDataRel;

        /// <summary>
        /// Labels group: legend, X value labels and Y value labels, each a toggle button paired
        /// with a popup menu of show, position, color and font items.
        /// </summary>
        private RibbonGroup2 _ribbonGroupChartLabels;
        private RibbonButton _btnChartLegend;
        /// <summary>
        /// Fields named _colMnuItm* hold submenus whose items the _Update* helpers clear and then
        /// check as a set; the item fields next to them are the single choices inside those
        /// submenus.
        /// </summary>
        private RibbonMenu _mnuChartLablesLegend;
        private RibbonMenuItem _mnuItmChartShowLegend;
        private RibbonMenuItem _mnuItmChartLegendDocking;
        private RibbonMenu _colMnuItmChartDocking;
        private RibbonMenuItem _mnuItmChartLegendDockLeft;
        private RibbonMenuItem _mnuItmChartLegendDockTop;
        private RibbonMenuItem _mnuItmChartLegendDockRight;
        private RibbonMenuItem _mnuItmChartLegendDockBottom;
        private RibbonMenuItem _mnuItmChartLegendAlign;
        private RibbonMenu _colMnuItmChartLegendHorAlign;
        private RibbonMenuItem _mnuItmChartLegendAlignLeft;
        private RibbonMenuItem _mnuItmChartLegendAlignCenter;
        private RibbonMenuItem _mnuItmChartLegendAlignRight;
        private RibbonMenuItem _mnuItmChartLegendColor;
        private RibbonMenu _colMnuItmChartLegendColor;
        private RibbonMenuItem _mnuItmChartLegendColorAuto;
        private RibbonMenuItem _mnuItmChartLegendColorPicker;
        private RibbonMenuItem _mnuItmChartLegendFont;
        /// <summary>
        /// X value-label controls; the read-back disables this button for pie charts and re-enables
        /// it otherwise.
        /// </summary>
        private RibbonButton _btnChartXAxisVals;
        private RibbonMenu _mnuChartXAxisVals;
        private RibbonMenuItem _mnuItmChartXAxisShowValueLabels;
        private RibbonMenuItem _mnuItmChartXAxisValColor;
        private RibbonMenu _colMnuItmChartXAxisValColor;
        private RibbonMenuItem _mnuItmChartXAxisValColorAuto;
        private RibbonMenuItem _mnuItmChartXAxisValColorPicker;
        private RibbonMenuItem _mnuItmChartXAxisValFont;
        private RibbonButton _btnChartYAxisVals;
        private RibbonMenu _mnuChartYAxisVals;
        private RibbonMenuItem _mnuItmChartYAxisShowValueLabels;
        private RibbonMenuItem _mnuItmChartYAxisValColor;
        private RibbonMenu _colMnuItmChartYAxisValColor;
        private RibbonMenuItem _mnuItmChartYAxisValColorAuto;
        private RibbonMenuItem _mnuItmChartYAxisValColorPicker;
        private RibbonMenuItem _mnuItmChartYAxisValFont;

        /// <summary>
        /// Titles group: chart title plus the X and Y axis titles, each with an image, label, text
        /// box and appearance menu; the axis-title controls are also looked up again by composed
        /// name, so their names must keep the "Chart" + X or Y + "AxisTitle…" pattern.
        /// </summary>
        private RibbonGroup2 _ribbonGroupChartTitles;
        private RibbonImage _imgChartTitleAppearance;
        private RibbonLabel _lblChartTitle;
        private RibbonTextBox _txtChartTitleText;
        private RibbonButton _btnChartTitleAppearance;
        private RibbonMenu _mnuChartTitleAppearance;
        private RibbonMenuItem _mnuItmChartTitleDocking;
        private RibbonMenu _colMnuItmChartTitleDocking;
        private RibbonMenuItem _mnuItmChartTitleDockLeft;
        private RibbonMenuItem _mnuItmChartTitleDockTop;
        private RibbonMenuItem _mnuItmChartTitleDockRight;
        private RibbonMenuItem _mnuItmChartTitleDockBottom;
        private RibbonMenuItem _mnuItmChartTitleTextOrient;
        private RibbonMenu _colMnuItmChartTitleTextOrient;
        private RibbonMenuItem _mnuItmChartTitleTextorientAuto;
        private RibbonMenuItem _mnuItmChartTitleTextorientHor;
        private RibbonMenuItem _mnuItmChartTitleTextorient270;
        private RibbonMenuItem _mnuItmChartTitleTextorient90;
        private RibbonMenuItem _mnuItmChartTitleTextorientStacked;
        private RibbonMenuItem _mnuItmChartTitleTextColor;
        private RibbonMenu _colMnuItmChartTitleTextColor;
        private RibbonMenuItem _mnuItmChartTitleTextColorAuto;
        private RibbonMenuItem _mnuItmChartTitleTextColorPicker;
        private RibbonMenuItem _mnuItmChartTitleTextFont;
        private RibbonImage _imgChartXAxisTitle;
        private RibbonLabel _lblChartXAxisTitle;
        private RibbonTextBox _txtChartXAxisTitleText;
        private RibbonButton _btnChartXAxisTitleAppearance;
        private RibbonMenu _mnuChartXAxisTitleAppearance;
        private RibbonMenuItem _mnuItmChartXAxisTitleAlign;
        private RibbonMenu _colMnuItmChartXTitleHorAlign;
        private RibbonMenuItem _mnuItmChartXAxisTitleAlignLeft;
        private RibbonMenuItem _mnuItmChartXAxisTitleAlignCenter;
        private RibbonMenuItem _mnuItmChartXAxisTitleAlignRight;
        private RibbonMenuItem _mnuItmChartXAxisTitleTextOrient;
        private RibbonMenu _colMnuItmChartXAxisTitleTextOrient;
        private RibbonMenuItem _mnuItmChartXAxisTitleTextorientAuto;
        private RibbonMenuItem _mnuItmChartXAxisTitleTextorientHor;
        private RibbonMenuItem _mnuItmChartXAxisTitleTextorient270;
        private RibbonMenuItem _mnuItmChartXAxisTitleTextorient90;
        private RibbonMenuItem _mnuItmChartXAxisTitleTextorientStacked;
        private RibbonMenuItem _mnuItmChartXAxisTitleTextColor;
        private RibbonMenu _colMnuItmChartXAxisTitleTextColor;
        private RibbonMenuItem _mnuItmChartXAxisTitleTextColorAuto;
        private RibbonMenuItem _mnuItmChartXAxisTitleTextColorPicker;
        private RibbonMenuItem _mnuItmChartXAxisTitleTextFont;
        private RibbonImage _imgChartYAxisTitle;
        private RibbonLabel _lblChartYAxisTitle;
        private RibbonTextBox _txtChartYAxisTitleText;
        private RibbonButton _btnChartYAxisTitleAppearance;
        private RibbonMenu _mnuChartYAxisTitleAppearance;
        private RibbonMenuItem _mnuItmChartYAxisTitleAlign;
        private RibbonMenu _colMnuItmChartYTitleVertAlign;
        private RibbonMenuItem _mnuItmChartYAxisTitleAlignTop;
        private RibbonMenuItem _mnuItmChartYAxisTitleAlignCenter;
        private RibbonMenuItem _mnuItmChartYAxisTitleAlignBottom;
        private RibbonMenuItem _mnuItmChartYAxisTitleTextOrient;
        private RibbonMenu _colMnuItmChartYAxisTitleTextOrient;
        private RibbonMenuItem _mnuItmChartYAxisTitleTextorientAuto;
        private RibbonMenuItem _mnuItmChartYAxisTitleTextorientHor;
        private RibbonMenuItem _mnuItmChartYAxisTitleTextorient270;
        private RibbonMenuItem _mnuItmChartYAxisTitleTextorient90;
        private RibbonMenuItem _mnuItmChartYAxisTitleTextorientStacked;
        private RibbonMenuItem _mnuItmChartYAxisTitleTextColor;
        private RibbonMenu _colMnuItmChartYAxisTitleTextColor;
        private RibbonMenuItem _mnuItmChartYAxisTitleTextColorAuto;
        private RibbonMenuItem _mnuItmChartYAxisTitleTextColorPicker;
        private RibbonMenuItem _mnuItmChartYAxisTitleTextFont;

        /// <summary>
        /// X axis group: line appearance, major and minor grid menus, and Min, Max and Interval
        /// entries that each come with an Auto button, an image, a label and a numeric text box.
        /// </summary>
        private RibbonGroup2 _ribbonGroupChartXAxis;
        private RibbonButton _btnChartXAxisAppearance;
        private RibbonMenu _mnuChartXAxisAppearance;
        private RibbonMenuItem _mnuItmChartXAxisShow;
        private RibbonMenuItem _mnuItmChartXAxisColor;
        private RibbonMenu _colMnuItmChartXAxisColor;
        private RibbonMenuItem _mnuItmChartXAxisColorAuto;
        private RibbonMenuItem _mnuItmChartXAxisColorPicker;
        private RibbonMenuItem _mnuItmChartXAxisDashStyle;
        private RibbonMenu _colMnuItmChartXAxisDashStyle;
        private RibbonMenuItem _mnuItmChartXAxisDashStyleDash;
        private RibbonMenuItem _mnuItmChartXAxisDashStyleDashDot;
        private RibbonMenuItem _mnuItmChartXAxisDashStyleDashDotDot;
        private RibbonMenuItem _mnuItmChartXAxisDashStyleDot;
        private RibbonMenuItem _mnuItmChartXAxisDashStyleSolid;
        /// <summary>
        /// Auto button, image, label and text box act as one set: when Auto is on, the read-back
        /// disables the other three.
        /// </summary>
        private RibbonButton _btnChartXAxisMinValAuto;
        private RibbonImage _imgChartXAxisMinVal;
        private RibbonLabel _lblChartXAxisMinVal;
        private RibbonTextBox _txtChartXAxisMinVal;
        private RibbonButton _btnChartXAxisMajGridLines;
        private RibbonMenu _mnuChartXAxisMajGridLines;
        private RibbonMenuItem _mnuItmChartXAxisShowMajGridLines;
        private RibbonMenuItem _mnuItmChartXAxisMajGridLinesColor;
        private RibbonMenu _colMnuItmChartXAxisMajGridLinesColor;
        private RibbonMenuItem _mnuItmChartXAxisMajGridLinesColorAuto;
        private RibbonMenuItem _mnuItmChartXAxisMajGridLinesColorPicker;
        private RibbonMenuItem _mnuItmChartXAxisMajGridLinesDashStyle;
        private RibbonMenu _colMnuItmChartXAxisMajGridLinesDashStyle;
        private RibbonMenuItem _mnuItmChartXAxisMajGridLinesDashStyleDash;
        private RibbonMenuItem _mnuItmChartXAxisMajGridLinesDashStyleDashDot;
        private RibbonMenuItem _mnuItmChartXAxisMajGridLinesDashStyleDashDotDot;
        private RibbonMenuItem _mnuItmChartXAxisMajGridLinesDashStyleDot;
        private RibbonMenuItem _mnuItmChartXAxisMajGridLinesDashStyleSolid;
        private RibbonButton _btnChartXAxisMaxValAuto;
        private RibbonImage _imgChartXAxisMaxVal;
        private RibbonLabel _lblChartXAxisMaxVal;
        private RibbonTextBox _txtChartXAxisMaxVal;
        private RibbonButton _btnChartXAxisMinGridLines;
        private RibbonMenu _mnuChartXAxisMinGridLines;
        private RibbonMenuItem _mnuItmChartXAxisShowMinGridLines;
        private RibbonMenuItem _mnuItmChartXAxisMinGridLinesColor;
        private RibbonMenu _colMnuItmChartXAxisMinGridLinesColor;
        private RibbonMenuItem _mnuItmChartXAxisMinGridLinesColorAuto;
        private RibbonMenuItem _mnuItmChartXAxisMinGridLinesColorPicker;
        private RibbonMenuItem _mnuItmChartXAxisMinGridLinesDashStyle;
        private RibbonMenu _colMnuItmChartXAxisMinGridLinesDashStyle;
        private RibbonMenuItem _mnuItmChartXAxisMinGridLinesDashStyleDash;
        private RibbonMenuItem _mnuItmChartXAxisMinGridLinesDashStyleDashDot;
        private RibbonMenuItem _mnuItmChartXAxisMinGridLinesDashStyleDashDotDot;
        private RibbonMenuItem _mnuItmChartXAxisMinGridLinesDashStyleDot;
        private RibbonMenuItem _mnuItmChartXAxisMinGridLinesDashStyleSolid;
        private RibbonButton _btnChartXAxisIntervalAuto;
        private RibbonImage _imgChartXAxisInterval;
        private RibbonLabel _lblChartXAxisInterval;
        private RibbonTextBox _txtChartXAxisInterval;

        /// <summary>
        /// Y axis group laid out exactly like the X group; the names differ only in X versus Y,
        /// which the name-building update code depends on.
        /// </summary>
        private RibbonGroup2 _ribbonGroupChartYAxis;
        private RibbonButton _btnChartYAxisAppearance;
        private RibbonMenu _mnuChartYAxisAppearance;
        private RibbonMenuItem _mnuItmChartYAxisShow;
        private RibbonMenuItem _mnuItmChartYAxisColor;
        private RibbonMenu _colMnuItmChartYAxisColor;
        private RibbonMenuItem _mnuItmChartYAxisColorAuto;
        private RibbonMenuItem _mnuItmChartYAxisColorPicker;
        private RibbonMenuItem _mnuItmChartYAxisDashStyle;
        private RibbonMenu _colMnuItmChartYAxisDashStyle;
        private RibbonMenuItem _mnuItmChartYAxisDashStyleDash;
        private RibbonMenuItem _mnuItmChartYAxisDashStyleDashDot;
        private RibbonMenuItem _mnuItmChartYAxisDashStyleDashDotDot;
        private RibbonMenuItem _mnuItmChartYAxisDashStyleDot;
        private RibbonMenuItem _mnuItmChartYAxisDashStyleSolid;
        private RibbonButton _btnChartYAxisMinValAuto;
        private RibbonImage _imgChartYAxisMinVal;
        private RibbonLabel _lblChartYAxisMinVal;
        private RibbonTextBox _txtChartYAxisMinVal;
        private RibbonButton _btnChartYAxisMajGridLines;
        private RibbonMenu _mnuChartYAxisMajGridLines;
        private RibbonMenuItem _mnuItmChartYAxisShowMajGridLines;
        private RibbonMenuItem _mnuItmChartYAxisMajGridLinesColor;
        private RibbonMenu _colMnuItmChartYAxisMajGridLinesColor;
        private RibbonMenuItem _mnuItmChartYAxisMajGridLinesColorAuto;
        private RibbonMenuItem _mnuItmChartYAxisMajGridLinesColorPicker;
        private RibbonMenuItem _mnuItmChartYAxisMajGridLinesDashStyle;
        private RibbonMenu _colMnuItmChartYAxisMajGridLinesDashStyle;
        private RibbonMenuItem _mnuItmChartYAxisMajGridLinesDashStyleDash;
        private RibbonMenuItem _mnuItmChartYAxisMajGridLinesDashStyleDashDot;
        private RibbonMenuItem _mnuItmChartYAxisMajGridLinesDashStyleDashDotDot;
        private RibbonMenuItem _mnuItmChartYAxisMajGridLinesDashStyleDot;
        private RibbonMenuItem _mnuItmChartYAxisMajGridLinesDashStyleSolid;
        private RibbonButton _btnChartYAxisMaxValAuto;
        private RibbonImage _imgChartYAxisMaxVal;
        private RibbonLabel _lblChartYAxisMaxVal;
        private RibbonTextBox _txtChartYAxisMaxVal;
        private RibbonButton _btnChartYAxisMinGridLines;
        private RibbonMenu _mnuChartYAxisMinGridLines;
        private RibbonMenuItem _mnuItmChartYAxisShowMinGridLines;
        private RibbonMenuItem _mnuItmChartYAxisMinGridLinesColor;
        private RibbonMenu _colMnuItmChartYAxisMinGridLinesColor;
        private RibbonMenuItem _mnuItmChartYAxisMinGridLinesColorAuto;
        private RibbonMenuItem _mnuItmChartYAxisMinGridLinesColorPicker;
        private RibbonMenuItem _mnuItmChartYAxisMinGridLinesDashStyle;
        private RibbonMenu _colMnuItmChartYAxisMinGridLinesDashStyle;
        private RibbonMenuItem _mnuItmChartYAxisMinGridLinesDashStyleDash;
        private RibbonMenuItem _mnuItmChartYAxisMinGridLinesDashStyleDashDot;
        private RibbonMenuItem _mnuItmChartYAxisMinGridLinesDashStyleDashDotDot;
        private RibbonMenuItem _mnuItmChartYAxisMinGridLinesDashStyleDot;
        private RibbonMenuItem _mnuItmChartYAxisMinGridLinesDashStyleSolid;
        private RibbonButton _btnChartYAxisIntervalAuto;
        private RibbonImage _imgChartYAxisInterval;
        private RibbonLabel _lblChartYAxisInterval;
        private RibbonTextBox _txtChartYAxisInterval;

        #endregion

        /// <summary>
        /// Hands args, the editor bridge and the action id to RibbonTab; the event wiring that
        /// follows dereferences the control fields, so they must already be assigned by the time
        /// _SetupEvents runs.
        /// </summary>
        public ChartRibbonTab(Dictionary<string, object> args, App.Overlays.EditorBridge control, int? actionID)
            :base(args, control, actionID)
        {
            // Without a obtezo no chart can ever be selected, so no handlers are wired and
            // the tab stays inert.
            if (m_tx is null) return;
            // Handlers are attached here only; nothing in this class detaches them again.
            _SetupEvents();
        }

        #region PROPERTIES

        /// <summary>
        /// Gets or sets whether the chart data relation button is enabled.
        /// </summary>
        public bool ChartDataRelationEnabled
        {
            // Reads and writes the button's Enabled directly, so a value set here holds until set
            // again, since _UpdateChart never touches this button.
            get { return _btnSetChartDataRel.Enabled; }
            set { _btnSetChartDataRel.Enabled = value; }
        }

        #endregion

        #region DELEGATES

        /// <summary>
        /// Occurs once the user has clicked the chart data relation button.
        /// </summary>
        public event EventHandler ChartDataRelationButtonClicked;

        #endregion

        #region UPDATE 

        /// <summary>
        /// Updates all properties to match the currently selected <see cref="ChartFrame"/>.
        /// </summary>
        public void UpdateFromActiveChart()
        {
            // Charts.GetItem() returns the chart frame to work on, or null when there is none; the
            // same lookup opens every path in this class that reaches a chart.
            var chartFrame = ((NorvoZo.ServerObteZo)m_tx).Charts.GetItem();

            // Without a frame the controls simply keep their previous state; unlike
            // _UpdateIfChartFrameIsSelected, this path does not change Visible.
            if (chartFrame == null) return;

            // The frame's Chart is cast to the charting library's Chart; every read-back into the
            // tab goes through _UpdateChart.
            _UpdateChart((Chart)chartFrame.Chart);
        }

        /// <summary>
        /// Re-reads the whole chart into the tab and is run after every InvokeOnChart edit and on
        /// each frame event; each step first resets its own controls, so checks left from a
        /// previous chart cannot survive.
        /// </summary>
        private void _UpdateChart(Chart chart)
        {
            _UpdateLegendProperties(chart);
            _UpdateAxisGeneralProperties(chart);
            _UpdateTitleProperties(chart);
            _UpdateAxisTitleProperties(chart);
            // Both axis groups are filled by the same routine; the AxisName argument picks the
            // ribbon group and the prefix spliced into control names.
            _UpdateAxisProperties(chart.IsPie(), chart.GetXAxes(), AxisName.X);
            _UpdateAxisProperties(chart.IsPie(), chart.GetYAxes(), AxisName.Y);
        }

        /// <summary>
        /// Resets the legend controls, then folds every legend into one state; with no legends the
        /// reset state stands: button untoggled, no docking or alignment checked, black color with
        /// Auto checked.
        /// </summary>
        private void _UpdateLegendProperties(Chart chart)
        {
            _ResetLegendControls();

            if (chart.Legends.Count == 0) return;

            // All over the legend collection: the button is toggled only when every legend is
            // enabled, so two legends with one of them disabled leave it untoggled.
            _btnChartLegend.IsToggled = chart.Legends.All(l => l.Enabled);

            _mnuItmChartShowLegend.IsChecked = _btnChartLegend.IsToggled;

            // Takes the first legend's docking as the candidate value shared by all legends.
            var legDocking = chart.Legends[0].Docking;

            // Keeps the candidate only if every legend matches; otherwise casts -1 to Docking,
            // which hits no case in _UpdateLegendDock, so for legends docked Top and Right no
            // docking item is checked.
            legDocking = chart.Legends
                .All(l => l.Docking == legDocking) ? legDocking : (Docking)(-1);

            _UpdateLegendDock(legDocking);

            var legVAlign = chart.Legends[0].Alignment;

            // Same consensus rule for alignment: mixed alignments become -1, and no alignment item
            // ends up checked.
            legVAlign = chart.Legends.All(l => l.Alignment == legVAlign)
                ? legVAlign : (StringAlignment)(-1);

            _UpdateLegendVAlign(legVAlign);

            var clrFore = chart.Legends[0].ForeColor;

            // Colors are compared through ToArgb, so a named color and an unnamed one with the
            // same ARGB value count as equal; mixed colors become Transparent.
            clrFore = chart.Legends.All(l => l.ForeColor.ToArgb() == clrFore.ToArgb()) 
                ? clrFore : System.Drawing.Color.Transparent;

            _mnuItmChartLegendColor.OverlayColor = clrFore;

            // Auto is checked exactly when the shared color is black, the value the Auto handler
            // writes; with mixed colors Transparent never equals black, so Auto shows unchecked.
            _mnuItmChartLegendColorAuto.IsChecked = clrFore.ToArgb() == Color.Black.ToArgb();
        }
        /// <summary>
        /// Puts the legend controls into their neutral state before the read-back.
        /// </summary>
        private void _ResetLegendControls()
        {
            _btnChartLegend.IsToggled = false;

            // Clears every docking choice so that at most one can be checked afterward.
            foreach (var item in _colMnuItmChartDocking.ItemsByName.Values)
                item.IsChecked = false;

            foreach (var item in _colMnuItmChartLegendHorAlign.ItemsByName.Values)
                item.IsChecked = false;

            _mnuItmChartLegendColor.OverlayColor = Color.Black;

            _mnuItmChartLegendColorAuto.IsChecked = true;
        }

        /// <summary>
        /// Pie charts get their value-label buttons untoggled and disabled; otherwise the buttons
        /// are re-enabled and filled by the static overload, so switching from a pie to another
        /// chart type restores them.
        /// </summary>
        private void _UpdateAxisGeneralProperties(Chart chart)
        {
            if (chart.IsPie())
            {
                _btnChartXAxisVals.IsToggled = false;
                _btnChartXAxisVals.Enabled = false;
            }
            else
            {
                _btnChartXAxisVals.Enabled = true;

                // X value labels are read from the chart's X axes into the button, the show item
                // and the color items passed here.
                _UpdateAxisGeneralProperties(_btnChartXAxisVals, chart.GetXAxes(), _mnuItmChartXAxisShowValueLabels, _mnuItmChartXAxisValColor, _mnuItmChartXAxisValColorAuto);
            }

            if (chart.IsPie())
            {
                _btnChartYAxisVals.IsToggled = false;
                _btnChartYAxisVals.Enabled = false;
            }
            else
            {
                _btnChartYAxisVals.Enabled = true;

                // Y value labels use the same static routine with the Y controls and the chart's Y
                // axes.
                _UpdateAxisGeneralProperties(_btnChartYAxisVals, chart.GetYAxes(), _mnuItmChartYAxisShowValueLabels, _mnuItmChartYAxisValColor, _mnuItmChartYAxisValColorAuto);
            }
        }
        /// <summary>
        /// Shared by X and Y value labels; the caller passes the set of controls to fill, so one
        /// body serves both axes.
        /// </summary>
        private static void _UpdateAxisGeneralProperties(RibbonButton ribbonButton, IEnumerable<Axis> axes, RibbonMenuItem mnuItemShowValues, RibbonMenuItem mnuItmColor, RibbonMenuItem mnuItmColorAuto)
        {
            // All returns true on an empty sequence, so a chart with no axes of this kind shows
            // the button toggled and Show checked.
            ribbonButton.IsToggled = axes.All(a => a.LabelStyle.Enabled);

            mnuItemShowValues.IsChecked = ribbonButton.IsToggled;

            // Black and Auto are set before the empty check, so with no axes these defaults are
            // what remains.
            mnuItmColor.OverlayColor = Color.Black;

            mnuItmColorAuto.IsChecked = true;

            // Count enumerates the sequence; the checks after this point call First and need at
            // least one axis.
            if (axes.Count() == 0) return;

            var availableClr = axes.First().LabelStyle.ForeColor;

            // Label colors that differ across axes fold into Transparent, which leaves Auto
            // unchecked below.
            availableClr = axes.All(i => i.LabelStyle.ForeColor.ToArgb() == availableClr.ToArgb()) ? 
                availableClr : System.Drawing.Color.Transparent;

            mnuItmColor.OverlayColor = availableClr;

            mnuItmColorAuto.IsChecked = availableClr.ToArgb() == Color.Black.ToArgb();
        }

        /// <summary>
        /// Axis sequences are turned into arrays once, so the title routine's First and All calls
        /// enumerate a fixed array.
        /// </summary>
        private void _UpdateAxisTitleProperties(Chart chart)
        {
            var xAxes = chart.GetXAxes().ToArray();

            _UpdateAxisTitleProperties(chart.IsPie(), xAxes, AxisName.X);

            var yAxes = chart.GetYAxes().ToArray();

            _UpdateAxisTitleProperties(chart.IsPie(), yAxes, AxisName.Y);
        }


        /// <summary>
        /// Same reset-then-consensus pattern as the legend, applied to every chart title; with no
        /// titles the reset state stands.
        /// </summary>
        private void _UpdateTitleProperties(Chart chart)
        {
            _ResetTitleControls();

            if (chart.Titles.Count == 0) return;

            var docking = chart.Titles[0].Docking;

            // Mixed dockings become -1, which checks no title docking item.
            docking = chart.Titles.All(t => t.Docking == docking) ? docking : (Docking)(-1);

            _UpdateTitleDock(docking);

            var orient = chart.Titles[0].TextOrientation;

            // Mixed text orientations become -1, which matches no case in _UpdateTitleTextOrient.
            orient = chart.Titles.All(t => t.TextOrientation == orient) ? orient : (TextOrientation)(-1);

            _UpdateTitleTextOrient(orient);

            var color = chart.Titles[0].ForeColor;

            // Title colors that differ across titles become Transparent.
            color = chart.Titles.All(t => t.ForeColor.ToArgb() == color.ToArgb()) ? color : System.Drawing.Color.Transparent;

            _mnuItmChartTitleTextColor.OverlayColor = color;

            var strTitle = chart.Titles[0].Text;

            // Differing title texts collapse to an empty box; titles "Sales" and "Costs" give "",
            // while two titles both reading "Sales" show "Sales".
            strTitle = chart.Titles.All(t => t.Text == strTitle) ? strTitle : "";

            _txtChartTitleText.Text = strTitle;

            // Auto shows checked only when every title is black, the color its handler writes.
            _mnuItmChartTitleTextColorAuto.IsChecked = color.ToArgb() == Color.Black.ToArgb();
        }
        /// <summary>
        /// Clears title docking and orientation checks, resets the color to black with Auto
        /// checked, and empties the text.
        /// </summary>
        private void _ResetTitleControls()
        {
            foreach (var item in _colMnuItmChartTitleDocking.ItemsByName.Values)
                item.IsChecked = false;

            foreach (var item in _colMnuItmChartTitleTextOrient.ItemsByName.Values)
                item.IsChecked = false;

            _mnuItmChartTitleTextColor.OverlayColor = Color.Black;

            _mnuItmChartTitleTextColorAuto.IsChecked = true;

            _txtChartTitleText.Text = "";
        }

        /// <summary>
        /// Looks up the axis-title controls by composed names; for AxisName.X, "btnChart" + which +
        /// "AxisTitleAppearance" yields "btnChartXAxisTitleAppearance", the same key
        /// GetControlInstances uses, because the enum renders as its member name.
        /// </summary>
        private void _UpdateAxisTitleProperties(bool isPie, IEnumerable<Axis> axes, AxisName which)
        {
            var btnShow = _ribbonGroupChartTitles.Sections["btnChart" + which + "AxisTitleAppearance"];
            var mnuAppearance = btnShow.Menu;
            var mnuAlign = mnuAppearance["mnuItmChart" + which + "AxisTitleAlign"].Menu;
            var mnuTextOrient = mnuAppearance["mnuItmChart" + which + "AxisTitleTextOrient"].Menu;
            var mnuTextColor = mnuAppearance["mnuItmChart" + which + "AxisTitleTextColor"];
            var mnuTextColorAuto = mnuTextColor.Menu["mnuItmChart" + which + "AxisTitleTextColorAuto"];
            var cbxTitleText = _ribbonGroupChartTitles.ComboBoxes["txtChart" + which + "AxisTitleText"];
            var img = _ribbonGroupChartTitles.Images["imgChart" + which + "AxisTitle"];
            var lbl = _ribbonGroupChartTitles.Labels["lblChart" + which + "AxisTitle"];

            // Resets through the static overload before enabling, so pie charts and empty axis
            // sets still show clean controls.
            _UpdateAxisTitleProperties(mnuAlign, mnuTextOrient, mnuTextColor, mnuTextColorAuto, cbxTitleText);


            // The chained assignment sets all four Enabled flags to !isPie in one statement.
            btnShow.Enabled = cbxTitleText.Enabled = lbl.Enabled = img.Enabled = !isPie;

            if (isPie) return;

            // No axes means nothing to read; the reset values stay.
            if (axes.Count() == 0) return;

            var align = axes.First().TitleAlignment;

            // Mixed title alignments become -1, which matches no case in either alignment helper,
            // so no item is checked.
            align = axes.All(a => a.TitleAlignment == align) ? align : (StringAlignment)(-1);


            // X uses the horizontal alignment submenu and Y the vertical one, each with its own
            // mapping from StringAlignment to menu items.
            switch (which)
            {
                case AxisName.X:
                    _UpdateHorAlign(align);
                    break;

                case AxisName.Y:
                    _UpdateVertAlign(align);
                    break;

                default: break;
            }

            var orient = axes.First().TextOrientation;

            // The axis TextOrientation is folded the same way; mixed values check nothing.
            orient = axes.All(x => x.TextOrientation == orient) ? orient : (TextOrientation)(-1);

            _UpdateAxisTitleTextOrient(mnuTextOrient, orient, which);

            var color = axes.First().TitleForeColor;

            // Title colors that differ across axes become Transparent.
            color = axes.All(i => i.TitleForeColor.ToArgb() == color.ToArgb()) ? color : System.Drawing.Color.Transparent;

            mnuTextColor.OverlayColor = color;

            var strTitle = axes.First().Title;

            // Differing axis titles show as an empty text box.
            strTitle = axes.All(@as => @as.Title == strTitle) ? strTitle : "";

            cbxTitleText.Text = strTitle;

            mnuTextColorAuto.IsChecked = color.ToArgb() == Color.Black.ToArgb();
        }
        /// <summary>
        /// Neutral state for one axis-title control set: no alignment or orientation checked, black
        /// with Auto checked, and empty text.
        /// </summary>
        private static void _UpdateAxisTitleProperties(RibbonMenu mnuAlign, RibbonMenu mnuTextOrient, RibbonMenuItem mnuTextColor, RibbonMenuItem mnuTextColorAuto, RibbonTextBox cbxTitleText)
        {
            foreach (var item in mnuAlign.ItemsByName.Values)
                item.IsChecked = false;

            foreach (var item in mnuTextOrient.ItemsByName.Values)
                item.IsChecked = false;

            mnuTextColor.OverlayColor = Color.Black;

            mnuTextColorAuto.IsChecked = true;

            cbxTitleText.Text = "";
        }

        /// <summary>
        /// Turns the axes into an array once, picks the X or Y ribbon group, then fills the line,
        /// grid, limit and interval controls in turn.
        /// </summary>
        private void _UpdateAxisProperties(bool isPie, IEnumerable<Axis> axes, AxisName which)
        {
            var axesArr = axes.ToArray();

            var axisGroup = which == AxisName.X ? _ribbonGroupChartXAxis : _ribbonGroupChartYAxis;

            _UpdateAxisShowProperties(axisGroup, axesArr, isPie, which);

            _UpdateMajorGridLinesProperties(axisGroup, axesArr, isPie, which);

            _UpdateMinorGridLinesProperties(axisGroup, axesArr, isPie, which);


            // Minimum and maximum share one routine; the LimitType member name is spliced into the
            // control names it looks up.
            _UpdateLimitControl(axisGroup, axesArr, isPie, LimitType.Min, which);
            _UpdateLimitControl(axisGroup, axesArr, isPie, LimitType.Max, which);


            // The interval is handled separately because it has no Auto property and uses zero to
            // mean auto.
            _UpdateIntervalControl(axisGroup, axesArr, isPie, which);
        }
        /// <summary>
        /// Fetches the axis appearance controls by name, resets them, disables them for pie charts
        /// and otherwise folds every axis into one shown state, color and dash style.
        /// </summary>
        private static void _UpdateAxisShowProperties(RibbonGroup2 btnChartGroup, Axis[] axesArr, bool isPie, AxisName which)
        {
            var btnShow = btnChartGroup.Sections["btnChart" + which + "AxisAppearance"];
            var mnuAppearance = btnShow.Menu;
            var mnuColor = mnuAppearance["mnuItmChart" + which + "AxisColor"];
            var mnuColorAuto = mnuColor.Menu["mnuItmChart" + which + "AxisColorAuto"];
            var mnuDashStyle = mnuAppearance["mnuItmChart" + which + "AxisDashStyle"].Menu;

            _UpdateAxisShowProperties(btnShow, mnuColor, mnuColorAuto, mnuDashStyle);

            btnShow.Enabled = !isPie;

            if (!btnShow.Enabled) return;

            if (axesArr.Length == 0) return;

            // AxisEnabled.Auto also counts as shown; only an axis set to AxisEnabled.False
            // untoggles the button.
            btnShow.IsToggled = axesArr.All(a => a.Enabled != AxisEnabled.False);

            mnuAppearance["mnuItmChart" + which + "AxisShow"].IsChecked = btnShow.IsToggled;

            var clrAxis = axesArr[0].LineColor;

            // Line colors that differ across axes become Transparent.
            clrAxis = axesArr.All(o => o.LineColor.ToArgb() == clrAxis.ToArgb()) 
                ? clrAxis : System.Drawing.Color.Transparent;

            mnuColor.OverlayColor = clrAxis;

            // Auto is checked when the shared line color equals CONST_DEFAULT_AXIS_COLOR, which is
            // exactly what the axis-color Auto handler writes.
            mnuColorAuto.IsChecked = clrAxis.ToArgb() == CONST_DEFAULT_AXIS_COLOR.ToArgb();

            var dashStyle = axesArr[0].LineDashStyle;

            // Mixed dash styles become -1, so no dash item is checked.
            dashStyle = axesArr.All(r => r.LineDashStyle == dashStyle) ? dashStyle : (ChartDashStyle)(-1);

            _UpdateAxisDashStyle(mnuDashStyle, dashStyle, which);
        }
        /// <summary>
        /// Neutral state for the axis appearance controls: untoggled, black with Auto checked, and
        /// no dash style checked.
        /// </summary>
        private static void _UpdateAxisShowProperties(RibbonButton btnShow, RibbonMenuItem mnuColor, RibbonMenuItem mnuColorAuto, RibbonMenu mnuDashStyle)
        {
            btnShow.IsToggled = false;

            mnuColor.OverlayColor = Color.Black;

            mnuColorAuto.IsChecked = true;

            foreach (var item in mnuDashStyle.ItemsByName.Values)
                item.IsChecked = false;
        }

        /// <summary>
        /// Major grid lines follow the same steps as the axis line: reset, pie check, empty check,
        /// then consensus for enabled, color and dash style.
        /// </summary>
        private static void _UpdateMajorGridLinesProperties(RibbonGroup2 btnChartGroup, Axis[] axesArr, bool isPie, AxisName which)
        {
            var btnMajGridLines = btnChartGroup.Sections["btnChart" + which + "AxisMajGridLines"];
            var mnuMajGridLines = btnMajGridLines.Menu;
            var mnuMajGridLinesColor = mnuMajGridLines["mnuItmChart" + which + "AxisMajGridLinesColor"];
            var mnuMajGridLinesColorAuto = mnuMajGridLinesColor.Menu["mnuItmChart" + which + "AxisMajGridLinesColorAuto"];
            var mnuMajGridLinesDashStyle = mnuMajGridLines["mnuItmChart" + which + "AxisMajGridLinesDashStyle"].Menu;

            _UpdateMajorGridLinesProperties(btnMajGridLines, mnuMajGridLinesColor, mnuMajGridLinesColorAuto, mnuMajGridLinesDashStyle);

            btnMajGridLines.Enabled = !isPie;

            if (!btnMajGridLines.Enabled) return;

            if (axesArr.Length == 0) return;

            // The button is toggled only when every axis has its major grid enabled.
            btnMajGridLines.IsToggled = axesArr.All(o => o.MajorGrid.Enabled);

            mnuMajGridLines["mnuItmChart" + which + "AxisShowMajGridLines"].IsChecked = btnMajGridLines.IsToggled;

            var clrMajGridLines = axesArr[0].MajorGrid.LineColor;

            clrMajGridLines = axesArr.All(o => o.MajorGrid.LineColor.ToArgb() == clrMajGridLines.ToArgb()) 
                ? clrMajGridLines : System.Drawing.Color.Transparent;

            mnuMajGridLinesColor.OverlayColor = clrMajGridLines;

            // Major grid Auto compares against the same constant as the axis line, matching what
            // its Auto handler writes.
            mnuMajGridLinesColorAuto.IsChecked = clrMajGridLines.ToArgb() == CONST_DEFAULT_AXIS_COLOR.ToArgb();

            var majGridDashStyle = axesArr[0].MajorGrid.LineDashStyle;

            majGridDashStyle = axesArr.All(r => r.MajorGrid.LineDashStyle == majGridDashStyle) 
                ? majGridDashStyle : (ChartDashStyle)(-1);

            // GridType.Maj supplies "Maj" to the dash-style item names.
            _UpdateGridLineDashStyle(mnuMajGridLinesDashStyle, majGridDashStyle, GridType.Maj, which);


        }
        /// <summary>
        /// Neutral state for the major grid controls.
        /// </summary>
        private static void _UpdateMajorGridLinesProperties(RibbonButton btnMajGridLines, RibbonMenuItem mnuMajGridLinesColor, RibbonMenuItem mnuMajGridLinesColorAuto, RibbonMenu mnuMajGridLinesDashStyle)
        {
            btnMajGridLines.IsToggled = false;

            mnuMajGridLinesColor.OverlayColor = Color.Black;

            mnuMajGridLinesColorAuto.IsChecked = true;

            foreach (var item in mnuMajGridLinesDashStyle.ItemsByName.Values)
                item.IsChecked = false;
        }

        /// <summary>
        /// Minor grid lines use the same steps as the major grid, with their own controls and their
        /// own default color.
        /// </summary>
        private static void _UpdateMinorGridLinesProperties(RibbonGroup2 btnChartGroup, Axis[] axesArr, bool isPie, AxisName which)
        {
            var btnMinGridLines = btnChartGroup.Sections["btnChart" + which + "AxisMinGridLines"];
            var mnuMinGridLines = btnMinGridLines.Menu;
            var mnuMinGridLinesColor = mnuMinGridLines["mnuItmChart" + which + "AxisMinGridLinesColor"];
            var mnuMinGridLinesColorAuto = mnuMinGridLinesColor.Menu["mnuItmChart" + which + "AxisMinGridLinesColorAuto"];
            var mnuMinGridLinesDashStyle = mnuMinGridLines["mnuItmChart" + which + "AxisMinGridLinesDashStyle"].Menu;

            _UpdateMinorGridLinesProperties(btnMinGridLines, mnuMinGridLinesColor, mnuMinGridLinesColorAuto, mnuMinGridLinesDashStyle);

            btnMinGridLines.Enabled = !isPie;

            if (!btnMinGridLines.Enabled) return;

            if (axesArr.Length == 0) return;

            // The button is toggled only when every axis has its minor grid enabled.
            btnMinGridLines.IsToggled = axesArr.All(o => o.MinorGrid.Enabled);

            mnuMinGridLines["mnuItmChart" + which + "AxisShowMinGridLines"].IsChecked = btnMinGridLines.IsToggled;


            var clrMinGridLines = axesArr[0].MinorGrid.LineColor;

            clrMinGridLines = axesArr.All(o => o.MinorGrid.LineColor.ToArgb() == clrMinGridLines.ToArgb()) 
                ? clrMinGridLines : System.Drawing.Color.Transparent;

            mnuMinGridLinesColor.OverlayColor = clrMinGridLines;

            // Minor grid Auto compares against CONST_DEFAULT_AXIS_COLOR_MIN, the value its Auto
            // handler writes, not the major-grid constant.
            mnuMinGridLinesColorAuto.IsChecked = clrMinGridLines.ToArgb() == CONST_DEFAULT_AXIS_COLOR_MIN.ToArgb();


            var minGridDashStyle = axesArr[0].MinorGrid.LineDashStyle;

            minGridDashStyle = axesArr.All(r => r.MinorGrid.LineDashStyle == minGridDashStyle) 
                ? minGridDashStyle : (ChartDashStyle)(-1);

            // GridType.Min supplies "Min" to the dash-style item names.
            _UpdateGridLineDashStyle(mnuMinGridLinesDashStyle, minGridDashStyle, GridType.Min, which);

        }
        /// <summary>
        /// Neutral state for the minor grid controls.
        /// </summary>
        private static void _UpdateMinorGridLinesProperties(RibbonButton btnMinGridLines, RibbonMenuItem mnuMinGridLinesColor, RibbonMenuItem mnuMinGridLinesColorAuto, RibbonMenu mnuMinGridLinesDashStyle)
        {
            btnMinGridLines.IsToggled = false;

            mnuMinGridLinesColor.OverlayColor = Color.Black;

            mnuMinGridLinesColorAuto.IsChecked = true;

            foreach (var item in mnuMinGridLinesDashStyle.ItemsByName.Values)
                item.IsChecked = false;
        }

        /// <summary>
        /// Bundles the four limit controls in an anonymous object; names are composed as "btnChart"
        /// + axis + "Axis" + limitType + "ValAuto", so X with Max yields "btnChartXAxisMaxValAuto".
        /// </summary>
        private void _UpdateLimitControl(RibbonGroup2 btnChartGroup, Axis[] axesArr, bool isPie, LimitType limitType, AxisName axis)
        {
            var controls = new
            {
                btnAuto = btnChartGroup.Sections["btnChart" + axis + "Axis" + limitType + "ValAuto"],
                img = btnChartGroup.Images["imgChart" + axis + "Axis" + limitType + "Val"],
                label = btnChartGroup.Labels["lblChart" + axis + "Axis" + limitType + "Val"],
                txtValue = btnChartGroup.ComboBoxes["txtChart" + axis + "Axis" + limitType + "Val"]
            };

            // Starts untoggled with a value of 0, which stays shown when limits differ across axes
            // or the chart is a pie.
            controls.btnAuto.IsToggled = false;

            controls.txtValue.Number = 0d;

            // Called only with true here: it toggles Auto and disables the image, label and text
            // box, leaving the button itself usable.
            Action<bool> autoStatusChanged = (value) =>
            {
                controls.btnAuto.IsToggled = value;
                controls.img.Enabled = controls.label.Enabled = controls.txtValue.Enabled = !value;
            };

            // Enables all four controls for non-pie charts, which is the manual-entry state unless
            // the auto branch below changes it.
            controls.btnAuto.Enabled = controls.txtValue.Enabled = 
                controls.label.Enabled = controls.img.Enabled = !isPie;

            // Pie charts end here with every limit control disabled.
            if (!controls.btnAuto.Enabled) return;

            if (axesArr.Length == 0) return;


            double? fLimit = null;
            string autoPropName = null;

            switch (limitType)
            {
                case LimitType.Min:
                    // Takes the first axis minimum as the candidate.
                    fLimit = axesArr[0].Minimum;
                    // Keeps it only if every axis matches; because NaN never equals NaN, a first
                    // value of NaN also turns the result into null and leaves the text at 0.
                    fLimit = axesArr.All(a => a.Minimum == fLimit.Value) ? fLimit : null;
                    autoPropName = "AutoMinimum";
                    break;

                case LimitType.Max:
                    fLimit = axesArr[0].Maximum;
                    // Same consensus for the maximum, paired with the AutoMaximum property name.
                    fLimit = axesArr.All(a => a.Maximum == fLimit.Value) ? fLimit : null;
                    autoPropName = "AutoMaximum";
                    break;

                default: break;
            }

            // GetPropertyValue reads the property named by autoPropName from the first axis, and
            // the result is cast to a nullable bool.
            var bAutoLimit = (bool?)axesArr[0].GetPropertyValue(autoPropName);
            // Every axis must report the same auto flag; mixed flags give null, and then neither
            // the auto branch nor any auto toggle is applied.
            bAutoLimit = axesArr.All(a => (bool)a.GetPropertyValue(autoPropName) == bAutoLimit.Value) ? bAutoLimit : null;

            // When every axis is on auto, the Auto button turns on, the entry controls turn off
            // and the text keeps 0.
            if (bAutoLimit == true)
            {
                autoStatusChanged(true);

                return;
            }

            // Manual limits that agree are shown; Minimum 0 on all axes with auto off gives text 0
            // and an untoggled Auto button.
            if (fLimit != null) controls.txtValue.Number = fLimit.Value;
        }
        /// <summary>
        /// Interval read-back: there is no Auto property here, so an interval of zero on every axis
        /// is what counts as auto.
        /// </summary>
        private void _UpdateIntervalControl(RibbonGroup2 btnChartGroup, Axis[] axesArr, bool isPie, AxisName axis)
        {
            var controls = new
            {
                btnAuto = btnChartGroup.Sections["btnChart" + axis + "AxisIntervalAuto"],
                img = btnChartGroup.Images["imgChart" + axis + "AxisInterval"],
                label = btnChartGroup.Labels["lblChart" + axis + "AxisInterval"],
                txtValue = btnChartGroup.ComboBoxes["txtChart" + axis + "AxisInterval"]
            };

            // Starts at 0 and untoggled; this holds when intervals differ or the chart is a pie.
            controls.txtValue.Number = 0d;

            controls.btnAuto.IsToggled = false;

            Action<bool> autoStatusChanged = (value) =>
            {
                controls.btnAuto.IsToggled = value;
                controls.img.Enabled = controls.label.Enabled = controls.txtValue.Enabled = !value;
            };


            controls.btnAuto.Enabled = controls.txtValue.Enabled = 
                controls.label.Enabled = controls.img.Enabled = !isPie;

            if (!controls.btnAuto.Enabled) return;

            if (axesArr.Length == 0) return;

            double? fInterval = axesArr[0].Interval;

            // Mixed intervals give null and leave the defaults in place.
            fInterval = axesArr.All(a => a.Interval == fInterval.Value) ? fInterval : null;

            if (fInterval != null)
            {
                // All intervals 0 turns Auto on and disables entry; all intervals 5 show 5 with
                // entry enabled; intervals 2 and 5 show 0 in manual mode.
                if (fInterval.Value == 0d)
                {
                    autoStatusChanged(true);

                    return;
                }

                controls.txtValue.Number = fInterval.Value;
            }
        }
        #endregion

        #region EVENTS

        #region VIRTUAL METHODS

        /// <summary>
        /// Virtual method that raises the ChartDataRelationButtonClicked event.
        /// </summary>
        protected virtual void RaiseDataRelationButtonClicked()
        {
            // The null-conditional invoke does nothing when there are no subscribers; derived
            // classes can override this method to act before or instead of raising the event.
            ChartDataRelationButtonClicked?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region CHART PROPERTIES

        /// <summary>
        /// Passes the click straight to the overridable raise method.
        /// </summary>
        private void _btnSetChartDataRel_Clicked(object sender, EventArgs e)
        {
            RaiseDataRelationButtonClicked();
        }

        /// <summary>
        /// One handler serves the Show Legend item; it relies on the sender being that menu item.
        /// </summary>
        private void _mnuItmChartShowLegend_ItemSelected(object sender, SourceEventArgs e)
        {
            var mnuItm = sender as RibbonMenuItem;

            // Writes the inverse of the item's IsChecked, as read here, to every legend; the
            // resync inside InvokeOnChart then sets the item again from the legends.
            InvokeOnChart(c => c.ForEachLegend(l => l.Enabled = !mnuItm.IsChecked));
        }

        #region LEGEND Dock

        /// <summary>
        /// One handler serves every docking item through the submenu's ItemSelected event; the
        /// chosen value is carried in e.Message and converted to Docking.
        /// </summary>
        private void _mnuItmChartLegendDocking_ItemSelected(object sender, SourceEventArgs e)
        {
            var docking = e.Message.ToEnumValue<Docking>(false);

            InvokeOnChart(c => c.ForEachLegend(l => l.Docking = docking));
        }

        /// <summary>
        /// Clears all four docking items and checks at most one; values outside the four cases,
        /// including the -1 used for mixed dockings, leave none checked.
        /// </summary>
        private void _UpdateLegendDock(Docking docking)
        {
            foreach (var item in _colMnuItmChartDocking.ItemsByName.Values)
                item.IsChecked = false;

            switch (docking)
            {
                case Docking.Bottom: _mnuItmChartLegendDockBottom.IsChecked = true; break;
                case Docking.Left: _mnuItmChartLegendDockLeft.IsChecked = true; break;
                case Docking.Right: _mnuItmChartLegendDockRight.IsChecked = true; break;
                case Docking.Top: _mnuItmChartLegendDockTop.IsChecked = true; break;

                default: break;
            }
        }

        #endregion

        #region LEGEND VAlIgn

        /// <summary>
        /// Alignment choice from e.Message, converted to StringAlignment and written to every
        /// legend.
        /// </summary>
        private void _mnuItmChartLegendAlign_ItemSelected(object sender, SourceEventArgs e)
        {
            var align = e.Message.ToEnumValue<StringAlignment>(false);

            InvokeOnChart(c => c.ForEachLegend(l => l.Alignment = align));
        }

        /// <summary>
        /// Maps Center to Center, Far to Right and Near to Left; -1 and any other value check
        /// nothing.
        /// </summary>
        private void _UpdateLegendVAlign(StringAlignment align)
        {
            foreach (var item in _colMnuItmChartLegendHorAlign.ItemsByName.Values)
                item.IsChecked = false;

            switch (align)
            {
                case StringAlignment.Center: _mnuItmChartLegendAlignCenter.IsChecked = true; break;
                case StringAlignment.Far: _mnuItmChartLegendAlignRight.IsChecked = true; break;
                case StringAlignment.Near: _mnuItmChartLegendAlignLeft.IsChecked = true; break;

                default: break;
            }
        }

        #endregion

        /// <summary>
        /// Writes black to every legend, which is the color the read-back treats as Auto.
        /// </summary>
        private void _mnuItmChartLegendColorAuto_ItemSelected(object sender, SourceEventArgs e)
        {
            InvokeOnChart(c => c.ForEachLegend(l => l.ForeColor = System.Drawing.Color.Black));
        }

        /// <summary>
        /// e.Source is a dictionary describing the picked color; SimpleColor turns it into a
        /// System.Drawing.Color that every legend then receives.
        /// </summary>
        private void _mnuItmChartLegendColor_ItemSelected(object sender, SourceEventArgs e)
        {
            var clr = new SimpleColor((Dictionary<string, object>)e.Source).ToSystemDrawingColor();

            InvokeOnChart(c => c.ForEachLegend(l => l.ForeColor = clr));
        }

        /// <summary>
        /// Font changes bypass InvokeOnChart: the dialog applies its result later, when it closes.
        /// </summary>
        private void _mnuItmChartLegendFont_ItemSelected(object sender, SourceEventArgs e)
        {
            var chartFrame = ((NorvoZo.ServerObteZo)m_tx).Charts.GetItem();

            if (chartFrame == null) return;

            _ChangeLegendFont(chartFrame);
        }

        #endregion

        #region X AXIS

        #region VALUE

        /// <summary>
        /// Same inversion as the legend toggle, applied to the label style of every X axis.
        /// </summary>
        private void _mnuItmChartXAxisShowValueLabels_ItemSelected(object sender, SourceEventArgs e)
        {
            var mnuItm = sender as RibbonMenuItem;

            InvokeOnChart(c => c.ForEachXAxis(a => a.LabelStyle.Enabled = !mnuItm.IsChecked));
        }

        /// <summary>
        /// Black is the value the value-label read-back treats as Auto.
        /// </summary>
        private void _mnuItmChartXAxisValColorAuto_ItemSelected(object sender, SourceEventArgs e)
        {
            InvokeOnChart(c => c.ForEachXAxis(a => a.LabelStyle.ForeColor = System.Drawing.Color.Black));
        }

        /// <summary>
        /// Picked color from e.Source applied to every X axis label style.
        /// </summary>
        private void _mnuItmChartXAxisValColor_ItemSelected(object sender, SourceEventArgs e)
        {
            var clr = new SimpleColor((Dictionary<string, object>)e.Source).ToSystemDrawingColor();

            InvokeOnChart(c => c.ForEachXAxis(a => a.LabelStyle.ForeColor = clr));
        }

        /// <summary>
        /// Opens the value-label font dialog seeded from the X axes.
        /// </summary>
        private void _mnuItmChartXAxisValFont_ItemSelected(object sender, SourceEventArgs e)
        {
            var chartFrame = ((NorvoZo.ServerObteZo)m_tx).Charts.GetItem();

            if (chartFrame == null) return;

            var chart = (Chart)chartFrame.Chart;

            _ChangeAxisValueLabelFont(chartFrame, chart.GetXAxes());
        }

        #endregion

        #region TITLE

        /// <summary>
        /// Title alignment for every X axis; the read-back maps Near, Center and Far to Left,
        /// Center and Right.
        /// </summary>
        private void _mnuItmChartXAxisTitleAlign_ItemSelected(object sender, SourceEventArgs e)
        {
            var align = e.Message.ToEnumValue<StringAlignment>(false);

            InvokeOnChart(c => c.ForEachXAxis(a => a.TitleAlignment = align));
        }

        /// <summary>
        /// Title text orientation written to every X axis.
        /// </summary>
        private void _mnuItmChartXAxisTitleTextOrient_ItemSelected(object sender, SourceEventArgs e)
        {
            var orient = e.Message.ToEnumValue<TextOrientation>(false);

            InvokeOnChart(c => c.ForEachXAxis(a => a.TextOrientation = orient));
        }

        /// <summary>
        /// Black is what the axis-title read-back treats as Auto.
        /// </summary>
        private void _mnuItmChartXAxisTitleTextColorAuto_ItemSelected(object sender, SourceEventArgs e)
        {
            InvokeOnChart(c => c.ForEachXAxis(a => a.TitleForeColor = System.Drawing.Color.Black));
        }

        /// <summary>
        /// Picked color written as the title color of every X axis.
        /// </summary>
        private void _mnuItmChartXAxisTitleTextColorPicker_ItemSelected(object sender, SourceEventArgs e)
        {
            var clr = new SimpleColor((Dictionary<string, object>)e.Source).ToSystemDrawingColor();

            InvokeOnChart(c => c.ForEachXAxis(a => a.TitleForeColor = clr));
        }

        /// <summary>
        /// Opens the axis-title font dialog seeded from the X axes.
        /// </summary>
        private void _mnuItmChartXAxisTitleTextFont_ItemSelected(object sender, SourceEventArgs e)
        {
            var chartFrame = ((NorvoZo.ServerObteZo)m_tx).Charts.GetItem();

            if (chartFrame == null) return;

            var chart = (Chart)chartFrame.Chart;

            _ChangeAxisTitleFont(chartFrame, chart.GetXAxes());
        }

        #endregion

        #region GENERAL 

        /// <summary>
        /// A checked item, as read here, writes AxisEnabled.False, otherwise AxisEnabled.True; this
        /// path never writes AxisEnabled.Auto.
        /// </summary>
        private void _mnuItmChartXAxisShow_ItemSelected(object sender, SourceEventArgs e)
        {
            var mnuItm = sender as RibbonMenuItem;

            InvokeOnChart(c => c.ForEachXAxis(a => a.Enabled = mnuItm.IsChecked ? AxisEnabled.False : AxisEnabled.True));
        }

        /// <summary>
        /// Writes the same constant that _UpdateAxisShowProperties compares against, so the resync
        /// shows Auto checked.
        /// </summary>
        private void _mnuItmChartXAxisColorAuto_ItemSelected(object sender, SourceEventArgs e)
        {
            InvokeOnChart(c => c.ForEachXAxis(a => a.LineColor = CONST_DEFAULT_AXIS_COLOR));
        }

        /// <summary>
        /// Picked color applied to the line of every X axis; any color other than the default
        /// constant reads back with Auto unchecked.
        /// </summary>
        private void _mnuItmChartXAxisColorPicker_ItemSelected(object sender, SourceEventArgs e)
        {
            var clr = new SimpleColor((Dictionary<string, object>)e.Source).ToSystemDrawingColor();

            InvokeOnChart(c => c.ForEachXAxis(a => a.LineColor = clr));
        }

        /// <summary>
        /// Dash style taken from e.Message for every X axis line.
        /// </summary>
        private void _mnuItmChartXAxisDashStyle_ItemSelected(object sender, SourceEventArgs e)
        {
            var dashStyle = e.Message.ToEnumValue<ChartDashStyle>(false);

            InvokeOnChart(c => c.ForEachXAxis(a => a.LineDashStyle = dashStyle));
        }

        #endregion

        #region MAJOR GRID LINES

        /// <summary>
        /// Major grid visibility for every X axis, using the inverse of the item's IsChecked as
        /// read here.
        /// </summary>
        private void _mnuItmChartXAxisShowMajGridLines_ItemSelected(object sender, SourceEventArgs e)
        {
            var mnuItm = sender as RibbonMenuItem;

            InvokeOnChart(c => c.ForEachXAxis(a => a.MajorGrid.Enabled = !mnuItm.IsChecked));
        }

        /// <summary>
        /// The major grid shares the axis-line default color.
        /// </summary>
        private void _mnuItmChartXAxisMajGridLinesColorAuto_ItemSelected(object sender, SourceEventArgs e)
        {
            InvokeOnChart(c => c.ForEachXAxis(a => a.MajorGrid.LineColor = CONST_DEFAULT_AXIS_COLOR));
        }

        /// <summary>
        /// Picked color applied to every X axis major grid.
        /// </summary>
        private void _mnuItmChartXAxisMajGridLinesColorPicker_ItemSelected(object sender, SourceEventArgs e)
        {
            var clr = new SimpleColor((Dictionary<string, object>)e.Source).ToSystemDrawingColor();

            InvokeOnChart(c => c.ForEachXAxis(a => a.MajorGrid.LineColor = clr));
        }

        /// <summary>
        /// Dash style written to every X axis major grid.
        /// </summary>
        private void _mnuItmChartXAxisMajGridLinesDashStyle_ItemSelected(object sender, SourceEventArgs e)
        {
            var dashStyle = e.Message.ToEnumValue<ChartDashStyle>(false);

            InvokeOnChart(c => c.ForEachXAxis(a => a.MajorGrid.LineDashStyle = dashStyle));
        }
        #endregion

        #region MINOR GRID LINES

        /// <summary>
        /// Minor grid visibility for every X axis, using the same inversion.
        /// </summary>
        private void _mnuItmChartXAxisShowMinGridLines_ItemSelected(object sender, SourceEventArgs e)
        {
            var mnuItm = sender as RibbonMenuItem;

            InvokeOnChart(c => c.ForEachXAxis(a => a.MinorGrid.Enabled = !mnuItm.IsChecked));
        }

        /// <summary>
        /// The minor grid uses its own default color, matching its read-back.
        /// </summary>
        private void _mnuItmChartXAxisMinGridLinesColorAuto_ItemSelected(object sender, SourceEventArgs e)
        {
            InvokeOnChart(c => c.ForEachXAxis(a => a.MinorGrid.LineColor = CONST_DEFAULT_AXIS_COLOR_MIN));
        }

        /// <summary>
        /// Picked color applied to every X axis minor grid.
        /// </summary>
        private void _mnuItmChartXAxisMinGridLinesColorPicker_ItemSelected(object sender, SourceEventArgs e)
        {
            var clr = new SimpleColor((Dictionary<string, object>)e.Source).ToSystemDrawingColor();

            InvokeOnChart(c => c.ForEachXAxis(a => a.MinorGrid.LineColor = clr));
        }

        /// <summary>
        /// Dash style written to every X axis minor grid.
        /// </summary>
        private void _mnuItmChartXAxisMinGridLinesDashStyle_ItemSelected(object sender, SourceEventArgs e)
        {
            var dashStyle = e.Message.ToEnumValue<ChartDashStyle>(false);

            InvokeOnChart(c => c.ForEachXAxis(a => a.MinorGrid.LineDashStyle = dashStyle));
        }
        #endregion

        #endregion

        #region Y AXIS

        #region VALUE

        /// <summary>
        /// Y counterpart of the value-label toggle, with the same inversion of IsChecked.
        /// </summary>
        private void _mnuItmChartYAxisShowValueLabels_ItemSelected(object sender, SourceEventArgs e)
        {
            var mnuItm = sender as RibbonMenuItem;

            InvokeOnChart(c => c.ForEachYAxis(a => a.LabelStyle.Enabled = !mnuItm.IsChecked));
        }

        /// <summary>
        /// Black here matches the Auto check in the value-label read-back.
        /// </summary>
        private void _mnuItmChartYAxisValColorAuto_ItemSelected(object sender, SourceEventArgs e)
        {
            InvokeOnChart(c => c.ForEachYAxis(a => a.LabelStyle.ForeColor = System.Drawing.Color.Black));
        }

        /// <summary>
        /// Picked color applied to every Y axis label style.
        /// </summary>
        private void _mnuItmChartYAxisValColorPicker_ItemSelected(object sender, SourceEventArgs e)
        {
            var clr = new SimpleColor((Dictionary<string, object>)e.Source).ToSystemDrawingColor();

            InvokeOnChart(c => c.ForEachYAxis(a => a.LabelStyle.ForeColor = clr));
        }

        /// <summary>
        /// Opens the value-label font dialog seeded from the Y axes.
        /// </summary>
        private void _mnuItmChartYAxisValFont_ItemSelected(object sender, SourceEventArgs e)
        {
            var chartFrame = ((NorvoZo.ServerObteZo)m_tx).Charts.GetItem();

            if (chartFrame == null) return;

            var chart = (Chart)chartFrame.Chart;

            _ChangeAxisValueLabelFont(chartFrame, chart.GetYAxes());
        }

        #endregion

        #region TITLE

        /// <summary>
        /// Title alignment for every Y axis; the read-back maps Far to Top, Center to Center and
        /// Near to Bottom.
        /// </summary>
        private void _mnuItmChartYAxisTitleAlign_ItemSelected(object sender, SourceEventArgs e)
        {
            var align = e.Message.ToEnumValue<StringAlignment>(false);

            InvokeOnChart(c => c.ForEachYAxis(a => a.TitleAlignment = align));
        }

        /// <summary>
        /// Title text orientation written to every Y axis.
        /// </summary>
        private void _mnuItmChartYAxisTitleTextOrient_ItemSelected(object sender, SourceEventArgs e)
        {
            var orient = e.Message.ToEnumValue<TextOrientation>(false);

            InvokeOnChart(c => c.ForEachYAxis(a => a.TextOrientation = orient));
        }

        /// <summary>
        /// Black is what the axis-title read-back treats as Auto.
        /// </summary>
        private void _mnuItmChartYAxisTitleTextColorAuto_ItemSelected(object sender, SourceEventArgs e)
        {
            InvokeOnChart(c => c.ForEachYAxis(a => a.TitleForeColor = System.Drawing.Color.Black));
        }

        /// <summary>
        /// Picked color written as the title color of every Y axis.
        /// </summary>
        private void _mnuItmChartYAxisTitleTextColorPicker_ItemSelected(object sender, SourceEventArgs e)
        {
            var clr = new SimpleColor((Dictionary<string, object>)e.Source).ToSystemDrawingColor();

            InvokeOnChart(c => c.ForEachYAxis(a => a.TitleForeColor = clr));
        }

        /// <summary>
        /// Opens the axis-title font dialog seeded from the Y axes.
        /// </summary>
        private void _mnuItmChartYAxisTitleTextFont_ItemSelected(object sender, SourceEventArgs e)
        {
            var chartFrame = ((NorvoZo.ServerObteZo)m_tx).Charts.GetItem();

            if (chartFrame == null) return;

            var chart = (Chart)chartFrame.Chart;

            _ChangeAxisTitleFont(chartFrame, chart.GetYAxes());
        }

        #endregion

        #region GENERAL 

        /// <summary>
        /// A checked item writes AxisEnabled.False to every Y axis, otherwise AxisEnabled.True.
        /// </summary>
        private void _mnuItmChartYAxisShow_ItemSelected(object sender, SourceEventArgs e)
        {
            var mnuItm = sender as RibbonMenuItem;

            InvokeOnChart(c => c.ForEachYAxis(a => a.Enabled = mnuItm.IsChecked ? AxisEnabled.False : AxisEnabled.True));
        }

        /// <summary>
        /// Writes the default axis color, so the resync shows Auto checked.
        /// </summary>
        private void _mnuItmChartYAxisColorAuto_ItemSelected(object sender, SourceEventArgs e)
        {
            InvokeOnChart(c => c.ForEachYAxis(a => a.LineColor = CONST_DEFAULT_AXIS_COLOR));
        }

        /// <summary>
        /// Picked color applied to the line of every Y axis.
        /// </summary>
        private void _mnuItmChartYAxisColorPicker_ItemSelected(object sender, SourceEventArgs e)
        {
            var clr = new SimpleColor((Dictionary<string, object>)e.Source).ToSystemDrawingColor();

            InvokeOnChart(c => c.ForEachYAxis(a => a.LineColor = clr));
        }

        /// <summary>
        /// Dash style from e.Message written to every Y axis line.
        /// </summary>
        private void _mnuItmChartYAxisDashStyle_ItemSelected(object sender, SourceEventArgs e)
        {
            var dashStyle = e.Message.ToEnumValue<ChartDashStyle>(false);

            InvokeOnChart(c => c.ForEachYAxis(a => a.LineDashStyle = dashStyle));
        }

        #endregion

        #region MAJOR GRID LINES

        /// <summary>
        /// Major grid visibility for every Y axis.
        /// </summary>
        private void _mnuItmChartYAxisShowMajGridLines_ItemSelected(object sender, SourceEventArgs e)
        {
            var mnuItm = sender as RibbonMenuItem;

            InvokeOnChart(c => c.ForEachYAxis(a => a.MajorGrid.Enabled = !mnuItm.IsChecked));
        }

        /// <summary>
        /// Same default constant as the axis line.
        /// </summary>
        private void _mnuItmChartYAxisMajGridLinesColorAuto_ItemSelected(object sender, SourceEventArgs e)
        {
            InvokeOnChart(c => c.ForEachYAxis(a => a.MajorGrid.LineColor = CONST_DEFAULT_AXIS_COLOR));
        }

        /// <summary>
        /// Picked color applied to every Y axis major grid.
        /// </summary>
        private void _mnuItmChartYAxisMajGridLinesColorPicker_ItemSelected(object sender, SourceEventArgs e)
        {
            var clr = new SimpleColor((Dictionary<string, object>)e.Source).ToSystemDrawingColor();

            InvokeOnChart(c => c.ForEachYAxis(a => a.MajorGrid.LineColor = clr));
        }

        /// <summary>
        /// Dash style written to every Y axis major grid.
        /// </summary>
        private void _mnuItmChartYAxisMajGridLinesDashStyle_ItemSelected(object sender, SourceEventArgs e)
        {
            var dashStyle = e.Message.ToEnumValue<ChartDashStyle>(false);

            InvokeOnChart(c => c.ForEachYAxis(a => a.MajorGrid.LineDashStyle = dashStyle));
        }
        #endregion

        #region MINOR GRID LINES

        /// <summary>
        /// Minor grid visibility for every Y axis.
        /// </summary>
        private void _mnuItmChartYAxisShowMinGridLines_ItemSelected(object sender, SourceEventArgs e)
        {
            var mnuItm = sender as RibbonMenuItem;

            InvokeOnChart(c => c.ForEachYAxis(a => a.MinorGrid.Enabled = !mnuItm.IsChecked));
        }

        /// <summary>
        /// Minor default color, matching its read-back.
        /// </summary>
        private void _mnuItmChartYAxisMinGridLinesColorAuto_ItemSelected(object sender, SourceEventArgs e)
        {
            InvokeOnChart(c => c.ForEachYAxis(a => a.MinorGrid.LineColor = CONST_DEFAULT_AXIS_COLOR_MIN));
        }

        /// <summary>
        /// Picked color applied to every Y axis minor grid.
        /// </summary>
        private void _mnuItmChartYAxisMinGridLinesColorPicker_ItemSelected(object sender, SourceEventArgs e)
        {
            var clr = new SimpleColor((Dictionary<string, object>)e.Source).ToSystemDrawingColor();

            InvokeOnChart(c => c.ForEachYAxis(a => a.MinorGrid.LineColor = clr));
        }

        /// <summary>
        /// Dash style written to every Y axis minor grid.
        /// </summary>
        private void _mnuItmChartYAxisMinGridLinesDashStyle_ItemSelected(object sender, SourceEventArgs e)
        {
            var dashStyle = e.Message.ToEnumValue<ChartDashStyle>(false);

            InvokeOnChart(c => c.ForEachYAxis(a => a.MinorGrid.LineDashStyle = dashStyle));
        }
        #endregion

        #endregion

        #region CHART TITLE PROPERTIES

        /// <summary>
        /// Docking from e.Message written to every chart title.
        /// </summary>
        private void _mnuItmChartTitleDocking_ItemSelected(object sender, SourceEventArgs e)
        {
            var docking = e.Message.ToEnumValue<Docking>(false);

            InvokeOnChart(c => c.ForEachTitle(t => t.Docking = docking));
        }

        /// <summary>
        /// Orientation from e.Message written to every chart title.
        /// </summary>
        private void _mnuItmChartTilteTextOrient_ItemSelected(object sender, SourceEventArgs e)
        {
            var orient = e.Message.ToEnumValue<TextOrientation>(false);

            InvokeOnChart(c => c.ForEachTitle(t => t.TextOrientation = orient));
        }

        /// <summary>
        /// Black, the color the title read-back treats as Auto.
        /// </summary>
        private void _mnuItmChartTitleTextColorAuto_ItemSelected(object sender, SourceEventArgs e)
        {
            InvokeOnChart(c => c.ForEachTitle(t => t.ForeColor = System.Drawing.Color.Black));
        }

        /// <summary>
        /// Picked color written to every chart title.
        /// </summary>
        private void _mnuItmChartTitleTextColorPicker_ItemSelected(object sender, SourceEventArgs e)
        {
            var clr = new SimpleColor((Dictionary<string, object>)e.Source).ToSystemDrawingColor();

            InvokeOnChart(c => c.ForEachTitle(t => t.ForeColor = clr));
        }

        /// <summary>
        /// Opens the title font dialog; _ChangeTitleFont returns early when the chart has no
        /// titles.
        /// </summary>
        private void _mnuItmChartTitleTextFont_ItemSelected(object sender, SourceEventArgs e)
        {
            var chartFrame = ((NorvoZo.ServerObteZo)m_tx).Charts.GetItem();

            if (chartFrame == null) return;

            _ChangeTitleFont(chartFrame);
        }

        #endregion

        #region TEXTBOX EVENTS

        /// <summary>
        /// Every title receives the same text, so titles that differed before collapse into one
        /// text after any edit.
        /// </summary>
        private void _txtChartTitleText_Changed(object sender, EventArgs e)
        {
            var textBox = sender as RibbonTextBox;

            InvokeOnChart(c => c.ForEachTitle(t => t.Text = textBox.Text));
        }

        /// <summary>
        /// The same text becomes the title of every X axis.
        /// </summary>
        private void _txtChartXAxisTitleText_Changed(object sender, EventArgs e)
        {
            var textBox = sender as RibbonTextBox;

            InvokeOnChart(c => c.ForEachXAxis(a => a.Title = textBox.Text));
        }

        /// <summary>
        /// The same text becomes the title of every Y axis.
        /// </summary>
        private void _txtChartYAxisTitleText_Changed(object sender, EventArgs e)
        {
            var textBox = sender as RibbonTextBox;

            InvokeOnChart(c => c.ForEachYAxis(a => a.Title = textBox.Text));
        }

        /// <summary>
        /// Number is the box's double value; it becomes the Minimum of every X axis.
        /// </summary>
        private void _txtChartXAxisMinVal_Changed(object sender, EventArgs e)
        {
            var textBox = sender as RibbonTextBox;

            InvokeOnChart(c => c.ForEachXAxis(a => a.Minimum = textBox.Number));
        }

        /// <summary>
        /// The box's number becomes the Maximum of every X axis.
        /// </summary>
        private void _txtChartXAxisMaxVal_Changed(object sender, EventArgs e)
        {
            var textBox = sender as RibbonTextBox;

            InvokeOnChart(c => c.ForEachXAxis(a => a.Maximum = textBox.Number));
        }

        /// <summary>
        /// Entering 0 makes the resync treat the interval as auto, toggling the Auto button and
        /// disabling this box.
        /// </summary>
        private void _txtChartXAxisInterval_Changed(object sender, EventArgs e)
        {
            var textBox = sender as RibbonTextBox;

            InvokeOnChart(c => c.ForEachXAxis(a => a.Interval = textBox.Number));
        }

        /// <summary>
        /// The box's number becomes the Minimum of every Y axis.
        /// </summary>
        private void _txtChartYAxisMinVal_Changed(object sender, EventArgs e)
        {
            var textBox = sender as RibbonTextBox;

            InvokeOnChart(c => c.ForEachYAxis(a => a.Minimum = textBox.Number));
        }

        /// <summary>
        /// The box's number becomes the Maximum of every Y axis.
        /// </summary>
        private void _txtChartYAxisMaxVal_Changed(object sender, EventArgs e)
        {
            var textBox = sender as RibbonTextBox;

            InvokeOnChart(c => c.ForEachYAxis(a => a.Maximum = textBox.Number));
        }

        /// <summary>
        /// As for X, an interval of 0 reads back as auto.
        /// </summary>
        private void _txtChartYAxisInterval_Changed(object sender, EventArgs e)
        {
            var textBox = sender as RibbonTextBox;

            InvokeOnChart(c => c.ForEachYAxis(a => a.Interval = textBox.Number));
        }

        #endregion

        #region  LIMIT EVENTS

        /// <summary>
        /// A toggled button, as read here, keeps each X axis Minimum unchanged; an untoggled one
        /// writes double.NaN. The resync then reads the AutoMinimum property to set the button
        /// again.
        /// </summary>
        private void _btnChartXAxisMinValAuto_ItemSelected(object sender, EventArgs e)
        {
            var btn = sender as RibbonButton;

            InvokeOnChart(c => c.ForEachXAxis(a =>
            {
                a.Minimum = btn.IsToggled ? a.Minimum : double.NaN;
            }));

        }

        /// <summary>
        /// Same rule for Maximum: toggled keeps the value, untoggled writes double.NaN.
        /// </summary>
        private void _btnChartXAxisMaxValAuto_ItemSelected(object sender, EventArgs e)
        {

            var btn = sender as RibbonButton;

            InvokeOnChart(c => c.ForEachXAxis(a =>
            {
                a.Maximum = btn.IsToggled ? a.Maximum : double.NaN;
            }));
        }

        /// <summary>
        /// Toggled writes 1 and untoggled writes 0 to every X axis interval; 0 is the value
        /// _UpdateIntervalControl reads back as auto.
        /// </summary>
        private void _btnChartXAxisIntervalAuto_ItemSelected(object sender, EventArgs e)
        {

            var btn = sender as RibbonButton;

            InvokeOnChart(c => c.ForEachXAxis(a =>
            {
                a.Interval = btn.IsToggled ? 1 : 0;
            }));
        }

        /// <summary>
        /// Y counterpart for Minimum: toggled keeps the value, untoggled writes NaN.
        /// </summary>
        private void _btnChartYAxisMinValAuto_ItemSelected(object sender, EventArgs e)
        {
            var btn = sender as RibbonButton;

            InvokeOnChart(c => c.ForEachYAxis(a =>
            {
                a.Minimum = btn.IsToggled ? a.Minimum : double.NaN;
            }));
        }

        /// <summary>
        /// Y counterpart for Maximum.
        /// </summary>
        private void _btnChartYAxisMaxValAuto_ItemSelected(object sender, EventArgs e)
        {
            var btn = sender as RibbonButton;

            InvokeOnChart(c => c.ForEachYAxis(a =>
            {
                a.Maximum = btn.IsToggled ? a.Maximum : double.NaN;
            }));
        }

        /// <summary>
        /// Y counterpart for the interval, writing 1 or 0.
        /// </summary>
        private void _btnChartYAxisIntervalAuto_ItemSelected(object sender, EventArgs e)
        {
            var btn = sender as RibbonButton;

            InvokeOnChart(c => c.ForEachYAxis(a =>
            {
                a.Interval = btn.IsToggled ? 1 : 0;
            }));
        }

        #endregion

        #region EVENT SETUP

        /// <summary>
        /// Wires menu items, then buttons, then text boxes, then the m_tx frame events; every step
        /// only adds handlers to fields that are already set.
        /// </summary>
        private void _SetupEvents()
        {
            _SetupMenuItemEvents();
            _SetupButtonEvents();
            _SetupTextBoxEvents();
            _SetupNonDataBoundEvents();
        }

        /// <summary>
        /// Menu wiring is split by ribbon group.
        /// </summary>
        private void _SetupMenuItemEvents()
        {
            _SetupLabelsGroupEvents();
            _SetupTitlesGroupEvents();
            _SetupXAxisGroupEvents();
            _SetupYAxisGroupEvents();
        }

        /// <summary>
        /// Single items use Selected; submenus whose items are alternatives, such as docking or
        /// alignment, use Menu.ItemSelected and deliver the choice in e.Message.
        /// </summary>
        private void _SetupLabelsGroupEvents()
        {
            _mnuItmChartShowLegend.Selected += _mnuItmChartShowLegend_ItemSelected;
            _mnuItmChartLegendDocking.Menu.ItemSelected += _mnuItmChartLegendDocking_ItemSelected;
            _mnuItmChartLegendAlign.Menu.ItemSelected += _mnuItmChartLegendAlign_ItemSelected;
            _mnuItmChartLegendColorAuto.Selected += _mnuItmChartLegendColorAuto_ItemSelected;
            _mnuItmChartLegendColorPicker.Selected += _mnuItmChartLegendColor_ItemSelected;
            _mnuItmChartLegendFont.Selected += _mnuItmChartLegendFont_ItemSelected;

            _mnuItmChartXAxisShowValueLabels.Selected += _mnuItmChartXAxisShowValueLabels_ItemSelected;
            _mnuItmChartXAxisValColorAuto.Selected += _mnuItmChartXAxisValColorAuto_ItemSelected;
            _mnuItmChartXAxisValColorPicker.Selected += _mnuItmChartXAxisValColor_ItemSelected;
            _mnuItmChartXAxisValFont.Selected += _mnuItmChartXAxisValFont_ItemSelected;

            _mnuItmChartYAxisShowValueLabels.Selected += _mnuItmChartYAxisShowValueLabels_ItemSelected;
            _mnuItmChartYAxisValColorAuto.Selected += _mnuItmChartYAxisValColorAuto_ItemSelected;
            _mnuItmChartYAxisValColorPicker.Selected += _mnuItmChartYAxisValColorPicker_ItemSelected;
            _mnuItmChartYAxisValFont.Selected += _mnuItmChartYAxisValFont_ItemSelected;
        }

        /// <summary>
        /// Title docking and orientation use submenu events; the orientation handler is attached
        /// under its name as written.
        /// </summary>
        private void _SetupTitlesGroupEvents()
        {
            _mnuItmChartTitleDocking.Menu.ItemSelected += _mnuItmChartTitleDocking_ItemSelected;
            _mnuItmChartTitleTextOrient.Menu.ItemSelected += _mnuItmChartTilteTextOrient_ItemSelected;
            _mnuItmChartTitleTextColorAuto.Selected += _mnuItmChartTitleTextColorAuto_ItemSelected;
            _mnuItmChartTitleTextColorPicker.Selected += _mnuItmChartTitleTextColorPicker_ItemSelected;
            _mnuItmChartTitleTextFont.Selected += _mnuItmChartTitleTextFont_ItemSelected;

            _mnuItmChartXAxisTitleAlign.Menu.ItemSelected += _mnuItmChartXAxisTitleAlign_ItemSelected;
            _mnuItmChartXAxisTitleTextOrient.Menu.ItemSelected += _mnuItmChartXAxisTitleTextOrient_ItemSelected;
            _mnuItmChartXAxisTitleTextColorAuto.Selected += _mnuItmChartXAxisTitleTextColorAuto_ItemSelected;
            _mnuItmChartXAxisTitleTextColorPicker.Selected += _mnuItmChartXAxisTitleTextColorPicker_ItemSelected;
            _mnuItmChartXAxisTitleTextFont.Selected += _mnuItmChartXAxisTitleTextFont_ItemSelected;

            _mnuItmChartYAxisTitleAlign.Menu.ItemSelected += _mnuItmChartYAxisTitleAlign_ItemSelected;
            _mnuItmChartYAxisTitleTextOrient.Menu.ItemSelected += _mnuItmChartYAxisTitleTextOrient_ItemSelected;
            _mnuItmChartYAxisTitleTextColorAuto.Selected += _mnuItmChartYAxisTitleTextColorAuto_ItemSelected;
            _mnuItmChartYAxisTitleTextColorPicker.Selected += _mnuItmChartYAxisTitleTextColorPicker_ItemSelected;
            _mnuItmChartYAxisTitleTextFont.Selected += _mnuItmChartYAxisTitleTextFont_ItemSelected;
        }

        /// <summary>
        /// X axis line, major grid and minor grid items.
        /// </summary>
        private void _SetupXAxisGroupEvents()
        {
            _mnuItmChartXAxisShow.Selected += _mnuItmChartXAxisShow_ItemSelected;
            _mnuItmChartXAxisColorAuto.Selected += _mnuItmChartXAxisColorAuto_ItemSelected;
            _mnuItmChartXAxisColorPicker.Selected += _mnuItmChartXAxisColorPicker_ItemSelected;
            _mnuItmChartXAxisDashStyle.Menu.ItemSelected += _mnuItmChartXAxisDashStyle_ItemSelected;

            _mnuItmChartXAxisShowMajGridLines.Selected += _mnuItmChartXAxisShowMajGridLines_ItemSelected;
            _mnuItmChartXAxisMajGridLinesColorAuto.Selected += _mnuItmChartXAxisMajGridLinesColorAuto_ItemSelected;
            _mnuItmChartXAxisMajGridLinesColorPicker.Selected += _mnuItmChartXAxisMajGridLinesColorPicker_ItemSelected;
            _mnuItmChartXAxisMajGridLinesDashStyle.Menu.ItemSelected += _mnuItmChartXAxisMajGridLinesDashStyle_ItemSelected;

            _mnuItmChartXAxisShowMinGridLines.Selected += _mnuItmChartXAxisShowMinGridLines_ItemSelected;
            _mnuItmChartXAxisMinGridLinesColorAuto.Selected += _mnuItmChartXAxisMinGridLinesColorAuto_ItemSelected;
            _mnuItmChartXAxisMinGridLinesColorPicker.Selected += _mnuItmChartXAxisMinGridLinesColorPicker_ItemSelected;
            _mnuItmChartXAxisMinGridLinesDashStyle.Menu.ItemSelected += _mnuItmChartXAxisMinGridLinesDashStyle_ItemSelected;
        }

        /// <summary>
        /// Y axis line, major grid and minor grid items.
        /// </summary>
        private void _SetupYAxisGroupEvents()
        {
            _mnuItmChartYAxisShow.Selected += _mnuItmChartYAxisShow_ItemSelected;
            _mnuItmChartYAxisColorAuto.Selected += _mnuItmChartYAxisColorAuto_ItemSelected;
            _mnuItmChartYAxisColorPicker.Selected += _mnuItmChartYAxisColorPicker_ItemSelected;
            _mnuItmChartYAxisDashStyle.Menu.ItemSelected += _mnuItmChartYAxisDashStyle_ItemSelected;

            _mnuItmChartYAxisShowMajGridLines.Selected += _mnuItmChartYAxisShowMajGridLines_ItemSelected;
            _mnuItmChartYAxisMajGridLinesColorAuto.Selected += _mnuItmChartYAxisMajGridLinesColorAuto_ItemSelected;
            _mnuItmChartYAxisMajGridLinesColorPicker.Selected += _mnuItmChartYAxisMajGridLinesColorPicker_ItemSelected;
            _mnuItmChartYAxisMajGridLinesDashStyle.Menu.ItemSelected += _mnuItmChartYAxisMajGridLinesDashStyle_ItemSelected;

            _mnuItmChartYAxisShowMinGridLines.Selected += _mnuItmChartYAxisShowMinGridLines_ItemSelected;
            _mnuItmChartYAxisMinGridLinesColorAuto.Selected += _mnuItmChartYAxisMinGridLinesColorAuto_ItemSelected;
            _mnuItmChartYAxisMinGridLinesColorPicker.Selected += _mnuItmChartYAxisMinGridLinesColorPicker_ItemSelected;
            _mnuItmChartYAxisMinGridLinesDashStyle.Menu.ItemSelected += _mnuItmChartYAxisMinGridLinesDashStyle_ItemSelected;
        }

        /// <summary>
        /// Auto buttons are wired through Clicked to handlers named ItemSelected.
        /// </summary>
        private void _SetupButtonEvents()
        {
            _btnSetChartDataRel.Clicked += _btnSetChartDataRel_Clicked;

            _btnChartXAxisMinValAuto.Clicked += _btnChartXAxisMinValAuto_ItemSelected;
            _btnChartXAxisMaxValAuto.Clicked += _btnChartXAxisMaxValAuto_ItemSelected;
            _btnChartXAxisIntervalAuto.Clicked += _btnChartXAxisIntervalAuto_ItemSelected;

            _btnChartYAxisMinValAuto.Clicked += _btnChartYAxisMinValAuto_ItemSelected;
            _btnChartYAxisMaxValAuto.Clicked += _btnChartYAxisMaxValAuto_ItemSelected;
            _btnChartYAxisIntervalAuto.Clicked += _btnChartYAxisIntervalAuto_ItemSelected;
        }

        /// <summary>
        /// Each text box Changed event writes its text or number straight to the chart.
        /// </summary>
        private void _SetupTextBoxEvents()
        {
            _txtChartTitleText.Changed += _txtChartTitleText_Changed;
            _txtChartXAxisTitleText.Changed += _txtChartXAxisTitleText_Changed;
            _txtChartYAxisTitleText.Changed += _txtChartYAxisTitleText_Changed;

            _txtChartXAxisMinVal.Changed += _txtChartXAxisMinVal_Changed;
            _txtChartXAxisMaxVal.Changed += _txtChartXAxisMaxVal_Changed;
            _txtChartXAxisInterval.Changed += _txtChartXAxisInterval_Changed;

            _txtChartYAxisMinVal.Changed += _txtChartYAxisMinVal_Changed;
            _txtChartYAxisMaxVal.Changed += _txtChartYAxisMaxVal_Changed;
            _txtChartYAxisInterval.Changed += _txtChartYAxisInterval_Changed;
        }

        #endregion

        #region NON-DATA BINDING EVENTS

        /// <summary>
        /// FrameSelected and FrameDeselected come from m_tx directly; ChartDeleted needs the cast
        /// to ServerObteZo.
        /// </summary>
        private void _SetupNonDataBoundEvents()
        {
            m_tx.FrameSelected += TX_FrameSelected;
            m_tx.FrameDeselected += TX_FrameDeselected;
            ((NorvoZo.ServerObteZo)m_tx).ChartDeleted += TX_ChartDeleted;
        }

        /// <summary>
        /// Deleting a chart may leave no chart frame selected, so the tab re-checks.
        /// </summary>
        private void TX_ChartDeleted(object sender, ChartEventArgs e)
        {
            _UpdateIfChartFrameIsSelected();
        }

        /// <summary>
        /// Deselection funnels into the same re-check.
        /// </summary>
        private void TX_FrameDeselected(object sender, NorvoZo.FrameEventArgs e)
        {
            _UpdateIfChartFrameIsSelected();
        }

        /// <summary>
        /// Selection funnels into the same re-check.
        /// </summary>
        private void TX_FrameSelected(object sender, NorvoZo.FrameEventArgs e)
        {
            _UpdateIfChartFrameIsSelected();
        }

        /// <summary>
        /// Runs on each frame event: shows the tab and re-reads the chart when a chart frame is
        /// selected, and hides it otherwise.
        /// </summary>
        private void _UpdateIfChartFrameIsSelected()
        {
            var chartFrame = ((NorvoZo.ServerObteZo)m_tx).Charts.GetItem();

            // The tab is visible only while a chart frame is selected.
            Visible = chartFrame != null;

            if (chartFrame != null)
                _UpdateChart((Chart)chartFrame.Chart);
        }

        #endregion

        #endregion

        #region METHODS

        #region POSITION

        /// <summary>
        /// Clears all title docking items and checks at most one; -1 for mixed dockings checks
        /// none.
        /// </summary>
        private void _UpdateTitleDock(Docking docking)
        {
            foreach (var item in _colMnuItmChartTitleDocking.ItemsByName.Values)
                item.IsChecked = false;

            switch (docking)
            {
                case Docking.Bottom: _mnuItmChartTitleDockBottom.IsChecked = true; break;
                case Docking.Left: _mnuItmChartTitleDockLeft.IsChecked = true; break;
                case Docking.Right: _mnuItmChartTitleDockRight.IsChecked = true; break;
                case Docking.Top: _mnuItmChartTitleDockTop.IsChecked = true; break;

                default: break;
            }
        }

        /// <summary>
        /// Near maps to Left, Center to Center and Far to Right; with no default branch, -1 leaves
        /// every item unchecked.
        /// </summary>
        private void _UpdateHorAlign(StringAlignment align)
        {
            foreach (var item in _colMnuItmChartXTitleHorAlign.ItemsByName.Values)
                item.IsChecked = false;

            switch (align)
            {
                case StringAlignment.Near: _mnuItmChartXAxisTitleAlignLeft.IsChecked = true; break;
                case StringAlignment.Center: _mnuItmChartXAxisTitleAlignCenter.IsChecked = true; break;
                case StringAlignment.Far: _mnuItmChartXAxisTitleAlignRight.IsChecked = true; break;
            }
        }

        /// <summary>
        /// For the Y axis title, Far maps to Top, Center to Center and Near to Bottom; -1 checks
        /// nothing.
        /// </summary>
        private void _UpdateVertAlign(StringAlignment align)
        {
            foreach (var item in _colMnuItmChartYTitleVertAlign.ItemsByName.Values)
                item.IsChecked = false;

            switch (align)
            {
                case StringAlignment.Far: _mnuItmChartYAxisTitleAlignTop.IsChecked = true; break;
                case StringAlignment.Center: _mnuItmChartYAxisTitleAlignCenter.IsChecked = true; break;
                case StringAlignment.Near: _mnuItmChartYAxisTitleAlignBottom.IsChecked = true; break;
            }
        }

        /// <summary>
        /// Builds each item name from the axis, so X with Rotated90 checks
        /// "mnuItmChartXAxisTitleTextorient90".
        /// </summary>
        private void _UpdateAxisTitleTextOrient(RibbonMenu mnuTextOrient, TextOrientation orient, AxisName axis)
        {
            foreach (var item in mnuTextOrient.ItemsByName.Values)
                item.IsChecked = false;

            switch (orient)
            {
                case TextOrientation.Auto: mnuTextOrient["mnuItmChart" + axis + "AxisTitleTextorientAuto"].IsChecked = true; break;
                case TextOrientation.Horizontal: mnuTextOrient["mnuItmChart" + axis + "AxisTitleTextorientHor"].IsChecked = true; break;
                case TextOrientation.Rotated270: mnuTextOrient["mnuItmChart" + axis + "AxisTitleTextorient270"].IsChecked = true; break;
                case TextOrientation.Rotated90: mnuTextOrient["mnuItmChart" + axis + "AxisTitleTextorient90"].IsChecked = true; break;
                case TextOrientation.Stacked: mnuTextOrient["mnuItmChart" + axis + "AxisTitleTextorientStacked"].IsChecked = true; break;

                default: break;
            }
        }

        /// <summary>
        /// Chart-title version using the stored item fields; -1 and any value outside the five
        /// cases check nothing.
        /// </summary>
        private void _UpdateTitleTextOrient(TextOrientation orient)
        {
            foreach (var item in _colMnuItmChartTitleTextOrient.ItemsByName.Values)
                item.IsChecked = false;

            switch (orient)
            {
                case TextOrientation.Auto: _mnuItmChartTitleTextorientAuto.IsChecked = true; break;
                case TextOrientation.Horizontal: _mnuItmChartTitleTextorientHor.IsChecked = true; break;
                case TextOrientation.Rotated270: _mnuItmChartTitleTextorient270.IsChecked = true; break;
                case TextOrientation.Rotated90: _mnuItmChartTitleTextorient90.IsChecked = true; break;
                case TextOrientation.Stacked: _mnuItmChartTitleTextorientStacked.IsChecked = true; break;
            }
        }

        #endregion

        #region AXIS SHOW PROPERTIES

        /// <summary>
        /// Looks items up through ItemsByName with names built from the axis; ChartDashStyle.NotSet
        /// and -1 leave none checked.
        /// </summary>
        private static void _UpdateAxisDashStyle(RibbonMenu mnuDashStyle, ChartDashStyle dashStyle, AxisName axis)
        {
            foreach (var item in mnuDashStyle.ItemsByName.Values)
                item.IsChecked = false;

            switch (dashStyle)
            {
                case ChartDashStyle.Dash: mnuDashStyle.ItemsByName["mnuItmChart" + axis + "AxisDashStyleDash"].IsChecked = true; break;
                case ChartDashStyle.DashDot: mnuDashStyle.ItemsByName["mnuItmChart" + axis + "AxisDashStyleDashDot"].IsChecked = true; break;
                case ChartDashStyle.DashDotDot: mnuDashStyle.ItemsByName["mnuItmChart" + axis + "AxisDashStyleDashDotDot"].IsChecked = true; break;
                case ChartDashStyle.Dot: mnuDashStyle.ItemsByName["mnuItmChart" + axis + "AxisDashStyleDot"].IsChecked = true; break;
                case ChartDashStyle.Solid: mnuDashStyle.ItemsByName["mnuItmChart" + axis + "AxisDashStyleSolid"].IsChecked = true; break;

                default: break;
            }
        }

        /// <summary>
        /// The GridType name is spliced in as well, so Y with Min and Dot looks up
        /// "mnuItmChartYAxisMinGridLinesDashStyleDot".
        /// </summary>
        private static void _UpdateGridLineDashStyle(RibbonMenu mnuDashStyle, ChartDashStyle dashStyle, GridType gridType, AxisName axis)
        {
            foreach (var item in mnuDashStyle.ItemsByName.Values)
                item.IsChecked = false;

            switch (dashStyle)
            {
                case ChartDashStyle.Dash: mnuDashStyle.ItemsByName["mnuItmChart" + axis + "Axis" + gridType + "GridLinesDashStyleDash"].IsChecked = true; break;
                case ChartDashStyle.DashDot: mnuDashStyle.ItemsByName["mnuItmChart" + axis + "Axis" + gridType + "GridLinesDashStyleDashDot"].IsChecked = true; break;
                case ChartDashStyle.DashDotDot: mnuDashStyle.ItemsByName["mnuItmChart" + axis + "Axis" + gridType + "GridLinesDashStyleDashDotDot"].IsChecked = true; break;
                case ChartDashStyle.Dot: mnuDashStyle.ItemsByName["mnuItmChart" + axis + "Axis" + gridType + "GridLinesDashStyleDot"].IsChecked = true; break;
                case ChartDashStyle.Solid: mnuDashStyle.ItemsByName["mnuItmChart" + axis + "Axis" + gridType + "GridLinesDashStyleSolid"].IsChecked = true; break;

                default: break;
            }
        }
        #endregion

        #region ChartFrame    
        /// <summary>
        /// Entry point for chart edits: without a selected frame it does nothing; otherwise it runs
        /// the action and then refreshes the frame.
        /// </summary>
        internal void InvokeOnChart(Action<ChartFrame> action)
        {
            var chartFrame = ((NorvoZo.ServerObteZo)m_tx).Charts.GetItem();

            if (chartFrame == null) return;

            action(chartFrame);

            // Refresh comes after the action, so the frame draws the edited state.
            chartFrame.Refresh();
        }

        /// <summary>
        /// Chart-level overload: it wraps the action so the chart is cast, edited and re-read into
        /// the tab inside the frame overload.
        /// </summary>
        internal void InvokeOnChart(Action<Chart> action)
        {
            InvokeOnChart((ChartFrame cf) =>
            {
                var chart = (Chart)cf.Chart;

                // Any exception from the action is discarded, so the resync and the refresh still
                // run.
                try 
                {
                    action(chart);
                }
                catch { }

                // The resync runs inside the frame action, before the outer Refresh, so the
                // controls reflect the chart as it stands after the edit.
                _UpdateChart(chart);
            });
        }

        #endregion

        #region FONT

        /// <summary>
        /// Seeds the font dialog with the name, size and style shared by all axes, replacing any
        /// mixed part with the chart-area label font defaults from EditorBridge.ChartDefaults.
        /// </summary>
        private void _ChangeAxisValueLabelFont(ChartFrame cf, IEnumerable<Axis> axes)
        {
            // Requires at least one axis: First is called on the sequence without a check.
            var fontName = axes.First().LabelStyle.Font.Name;

            fontName = axes.All(c => c.LabelStyle.Font.Name == fontName) ?
                fontName : EditorBridge.ChartDefaults.Area.LabelFont.Name;

            var fontSize = axes.First().LabelStyle.Font.Size;

            fontSize = axes.All(f => f.LabelStyle.Font.Size == fontSize) ?
                fontSize : EditorBridge.ChartDefaults.Area.LabelFont.Size;

            var fontStyle = axes.First().LabelStyle.Font.Style;

            fontStyle = axes.All(g => g.LabelStyle.Font.Style == fontStyle) ?
                fontStyle : EditorBridge.ChartDefaults.Area.LabelFont.Style;


            // The size is rounded to an int with Math.Round's default round-half-to-even, so 10.5
            // becomes 10 and 11.5 becomes 12.
            var dlg = new SelectFontDialog(m_commandSender, fontName, Convert.ToInt32(Math.Round(fontSize)), fontStyle);

            // The dialog is modeless: the font is applied only when it closes with DialogResult
            // true, and otherwise nothing changes.
            dlg.Closed += (s, e) =>
            {
                if (dlg.DialogResult)
                {
                    var font = new Font(dlg.FontName, dlg.FontSize, dlg.Style);

                    // Every axis receives the same Font instance.
                    foreach (var item in axes)
                        item.LabelStyle.Font = font;

                    // Only a refresh follows; no control in this tab shows fonts, so no resync is
                    // needed.
                    cf.Refresh();
                }
            };

            dlg.Show();

        }

        /// <summary>
        /// Same pattern for axis title fonts; mixed parts also fall back to the chart-area label
        /// font defaults.
        /// </summary>
        private void _ChangeAxisTitleFont(ChartFrame cf, IEnumerable<Axis> axes)
        {
            var fontName = axes.First().TitleFont.Name;

            fontName = axes.All(c => c.TitleFont.Name == fontName) ?
                fontName : EditorBridge.ChartDefaults.Area.LabelFont.Name;

            var fontSize = axes.First().TitleFont.Size;

            fontSize = axes.All(f => f.TitleFont.Size == fontSize) ?
               fontSize : EditorBridge.ChartDefaults.Area.LabelFont.Size;

            var fontStyle = axes.First().TitleFont.Style;

            fontStyle = axes.All(g => g.TitleFont.Style == fontStyle) ?
                fontStyle : EditorBridge.ChartDefaults.Area.LabelFont.Style;

            var dlg = new SelectFontDialog(m_commandSender, fontName, Convert.ToInt32(Math.Round(fontSize)), fontStyle);

            dlg.Closed += (s, e) =>
            {
                if (dlg.DialogResult)
                {
                    var font = new Font(dlg.FontName, dlg.FontSize, dlg.Style);

                    foreach (var item in axes)
                        item.TitleFont = font;

                    cf.Refresh();
                }
            };

            dlg.Show();
        }

        /// <summary>
        /// Returns when the chart has no titles; mixed names and sizes fall back to the title font
        /// defaults, and mixed styles fall back to FontStyle.Regular.
        /// </summary>
        private void _ChangeTitleFont(ChartFrame cf)
        {
            var chart = (Chart)cf.Chart;

            if (chart.Titles.Count == 0) return;

            var firstTitle = chart.Titles.First();

            var titleFontName = firstTitle.Font.Name;

            titleFontName = chart.Titles.All(t => t.Font.Name == titleFontName) ?
                titleFontName : EditorBridge.ChartDefaults.TitleFont.Name;

            var titleFontSize = firstTitle.Font.Size;

            titleFontSize = chart.Titles.All(t => t.Font.Size == titleFontSize) ?
               titleFontSize : EditorBridge.ChartDefaults.TitleFont.Size;

            var titleFontStyle = firstTitle.Font.Style;

            titleFontStyle = chart.Titles.All(t => t.Font.Style == titleFontStyle) ?
               titleFontStyle : FontStyle.Regular;

            var dlg = new SelectFontDialog(m_commandSender, titleFontName, Convert.ToInt32(Math.Round(titleFontSize)), titleFontStyle);

            dlg.Closed += (s, e) =>
            {
                if (dlg.DialogResult)
                {
                    var font = new Font(dlg.FontName, dlg.FontSize, dlg.Style);

                    chart.ForEachTitle(t => t.Font = font);

                    cf.Refresh();
                }
            };

            dlg.Show();
        }

        /// <summary>
        /// Returns when there are no legends; mixed parts fall back to the legend font defaults.
        /// </summary>
        private void _ChangeLegendFont(ChartFrame cf)
        {
            var chart = (Chart)cf.Chart;
            if (chart.Legends.Count == 0) return;

            var firstLegend = chart.Legends.First();

            var titleFontName = firstLegend.Font.Name;

            titleFontName = chart.Legends.All(l => l.Font.Name == titleFontName) ?
                titleFontName : EditorBridge.ChartDefaults.Legend.Font.Name;

            var titleFontSize = firstLegend.Font.Size;

            titleFontSize = chart.Legends.All(l => l.Font.Size == titleFontSize) ?
               titleFontSize : EditorBridge.ChartDefaults.Legend.Font.Size;

            var titleFontStyle = firstLegend.Font.Style;

            titleFontStyle = chart.Legends.All(l => l.Font.Style == titleFontStyle) ?
               titleFontStyle : EditorBridge.ChartDefaults.Legend.Font.Style;

            var dlg = new SelectFontDialog(m_commandSender, titleFontName, Convert.ToInt32(Math.Round(titleFontSize)), titleFontStyle);

            dlg.Closed += (s, e) =>
            {
                if (dlg.DialogResult)
                {
                    var font = new Font(dlg.FontName, dlg.FontSize, dlg.Style);

                    chart.ForEachLegend(l => l.Font = font);

                    cf.Refresh();
                }
            };

            dlg.Show();
        }
        #endregion

        #region CONTROL INSTANCES

        /// <summary>
        /// Resolves every control field by name, group first, then sections, popups and submenu
        /// items; each key must match the ribbon definition exactly, and a parent must be resolved
        /// before its children are read.
        /// </summary>
        protected override void GetControlInstances()
        {
            _ribbonGroupChartData = Groups["ribbonGroupChartData"];
            _btnSetChartDataRel = _ribbonGroupChartData.Sections["btnSetChartDataRel"];

            _ribbonGroupChartLabels = Groups["ribbonGroupChartLabels"];
            _btnChartLegend = _ribbonGroupChartLabels.Sections["btnChartLegend"];
            _mnuChartLablesLegend = _ribbonGroupChartLabels.Popups["mnuChartLablesLegend"];
            _mnuItmChartShowLegend = _mnuChartLablesLegend["mnuItmChartShowLegend"];
            _mnuItmChartLegendDocking = _mnuChartLablesLegend["mnuItmChartLegendDocking"];
            _colMnuItmChartDocking = _mnuItmChartLegendDocking.Menu;
            _mnuItmChartLegendDockLeft = _colMnuItmChartDocking["mnuItmChartLegendDockLeft"];
            _mnuItmChartLegendDockTop = _colMnuItmChartDocking["mnuItmChartLegendDockTop"];
            _mnuItmChartLegendDockRight = _colMnuItmChartDocking["mnuItmChartLegendDockRight"];
            _mnuItmChartLegendDockBottom = _colMnuItmChartDocking["mnuItmChartLegendDockBottom"];
            _mnuItmChartLegendAlign = _mnuChartLablesLegend["mnuItmChartLegendAlign"];
            _colMnuItmChartLegendHorAlign = _mnuItmChartLegendAlign.Menu;
            _mnuItmChartLegendAlignLeft = _colMnuItmChartLegendHorAlign["mnuItmChartLegendAlignLeft"];
            _mnuItmChartLegendAlignCenter = _colMnuItmChartLegendHorAlign["mnuItmChartLegendAlignCenter"];
            _mnuItmChartLegendAlignRight = _colMnuItmChartLegendHorAlign["mnuItmChartLegendAlignRight"];
            _mnuItmChartLegendColor = _mnuChartLablesLegend["mnuItmChartLegendColor"];
            _colMnuItmChartLegendColor = _mnuItmChartLegendColor.Menu;
            _mnuItmChartLegendColorAuto = _colMnuItmChartLegendColor["mnuItmChartLegendColorAuto"];
            _mnuItmChartLegendColorPicker = _colMnuItmChartLegendColor["mnuItmChartLegendColorPicker"];
            _mnuItmChartLegendFont = _mnuChartLablesLegend["mnuItmChartLegendFont"];
            _btnChartXAxisVals = _ribbonGroupChartLabels.Sections["btnChartXAxisVals"];
            _mnuChartXAxisVals = _ribbonGroupChartLabels.Popups["mnuChartXAxisVals"];
            _mnuItmChartXAxisShowValueLabels = _mnuChartXAxisVals["mnuItmChartXAxisShowValueLabels"];
            _mnuItmChartXAxisValColor = _mnuChartXAxisVals["mnuItmChartXAxisValColor"];
            _colMnuItmChartXAxisValColor = _mnuItmChartXAxisValColor.Menu;
            // The lookup key for the X value-color Auto item is used exactly as written here.
            _mnuItmChartXAxisValColorAuto = _colMnuItmChartXAxisValColor["mnuItmCharXAxisValColorAuto"];
            _mnuItmChartXAxisValColorPicker = _colMnuItmChartXAxisValColor["mnuItmChartXAxisValColorPicker"];
            _mnuItmChartXAxisValFont = _mnuChartXAxisVals["mnuItmChartXAxisValFont"];
            _btnChartYAxisVals = _ribbonGroupChartLabels.Sections["btnChartYAxisVals"];
            _mnuChartYAxisVals = _ribbonGroupChartLabels.Popups["mnuChartYAxisVals"];
            _mnuItmChartYAxisShowValueLabels = _mnuChartYAxisVals["mnuItmChartYAxisShowValueLabels"];
            _mnuItmChartYAxisValColor = _mnuChartYAxisVals["mnuItmChartYAxisValColor"];
            _colMnuItmChartYAxisValColor = _mnuItmChartYAxisValColor.Menu;
            // The Y value-color Auto item likewise uses its key exactly as written.
            _mnuItmChartYAxisValColorAuto = _colMnuItmChartYAxisValColor["mnuItmCharYAxisValColorAuto"];
            _mnuItmChartYAxisValColorPicker = _colMnuItmChartYAxisValColor["mnuItmChartYAxisValColorPicker"];
            _mnuItmChartYAxisValFont = _mnuChartYAxisVals["mnuItmChartYAxisValFont"];

            // Axis-title controls fetched here are looked up again by composed names in
            // _UpdateAxisTitleProperties, so both places must use the same keys.
            _ribbonGroupChartTitles = Groups["ribbonGroupChartTitles"];
            _imgChartTitleAppearance = _ribbonGroupChartTitles.Images["imgChartTitleAppearance"];
            _lblChartTitle = _ribbonGroupChartTitles.Labels["lblChartTitle"];
            _txtChartTitleText = _ribbonGroupChartTitles.ComboBoxes["txtChartTitleText"];
            _btnChartTitleAppearance = _ribbonGroupChartTitles.Sections["btnChartTitleAppearance"];
            _mnuChartTitleAppearance = _ribbonGroupChartTitles.Popups["mnuChartTitleAppearance"];
            _mnuItmChartTitleDocking = _mnuChartTitleAppearance["mnuItmChartTitleDocking"];
            _colMnuItmChartTitleDocking = _mnuItmChartTitleDocking.Menu;
            _mnuItmChartTitleDockLeft = _colMnuItmChartTitleDocking["mnuItmChartTitleDockLeft"];
            _mnuItmChartTitleDockTop = _colMnuItmChartTitleDocking["mnuItmChartTitleDockTop"];
            _mnuItmChartTitleDockRight = _colMnuItmChartTitleDocking["mnuItmChartTitleDockRight"];
            _mnuItmChartTitleDockBottom = _colMnuItmChartTitleDocking["mnuItmChartTitleDockBottom"];
            _mnuItmChartTitleTextOrient = _mnuChartTitleAppearance["mnuItmChartTitleTextOrient"];
            _colMnuItmChartTitleTextOrient = _mnuItmChartTitleTextOrient.Menu;
            _mnuItmChartTitleTextorientAuto = _colMnuItmChartTitleTextOrient["mnuItmChartTitleTextorientAuto"];
            _mnuItmChartTitleTextorientHor = _colMnuItmChartTitleTextOrient["mnuItmChartTitleTextorientHor"];
            _mnuItmChartTitleTextorient270 = _colMnuItmChartTitleTextOrient["mnuItmChartTitleTextorient270"];
            _mnuItmChartTitleTextorient90 = _colMnuItmChartTitleTextOrient["mnuItmChartTitleTextorient90"];
            _mnuItmChartTitleTextorientStacked = _colMnuItmChartTitleTextOrient["mnuItmChartTitleTextorientStacked"];
            _mnuItmChartTitleTextColor = _mnuChartTitleAppearance["mnuItmChartTitleTextColor"];
            _colMnuItmChartTitleTextColor = _mnuItmChartTitleTextColor.Menu;
            _mnuItmChartTitleTextColorAuto = _colMnuItmChartTitleTextColor["mnuItmChartTitleTextColorAuto"];
            _mnuItmChartTitleTextColorPicker = _colMnuItmChartTitleTextColor["mnuItmChartTitleTextColorPicker"];
            _mnuItmChartTitleTextFont = _mnuChartTitleAppearance["mnuItmChartTitleTextFont"];
            _imgChartXAxisTitle = _ribbonGroupChartTitles.Images["imgChartXAxisTitle"];
            _lblChartXAxisTitle = _ribbonGroupChartTitles.Labels["lblChartXAxisTitle"];
            _txtChartXAxisTitleText = _ribbonGroupChartTitles.ComboBoxes["txtChartXAxisTitleText"];
            _btnChartXAxisTitleAppearance = _ribbonGroupChartTitles.Sections["btnChartXAxisTitleAppearance"];
            _mnuChartXAxisTitleAppearance = _ribbonGroupChartTitles.Popups["mnuChartXAxisTitleAppearance"];
            _mnuItmChartXAxisTitleAlign = _mnuChartXAxisTitleAppearance["mnuItmChartXAxisTitleAlign"];
            _colMnuItmChartXTitleHorAlign = _mnuItmChartXAxisTitleAlign.Menu;
            _mnuItmChartXAxisTitleAlignLeft = _colMnuItmChartXTitleHorAlign["mnuItmChartXAxisTitleAlignLeft"];
            _mnuItmChartXAxisTitleAlignCenter = _colMnuItmChartXTitleHorAlign["mnuItmChartXAxisTitleAlignCenter"];
            _mnuItmChartXAxisTitleAlignRight = _colMnuItmChartXTitleHorAlign["mnuItmChartXAxisTitleAlignRight"];
            _mnuItmChartXAxisTitleTextOrient = _mnuChartXAxisTitleAppearance["mnuItmChartXAxisTitleTextOrient"];
            _colMnuItmChartXAxisTitleTextOrient = _mnuItmChartXAxisTitleTextOrient.Menu;
            _mnuItmChartXAxisTitleTextorientAuto = _colMnuItmChartXAxisTitleTextOrient["mnuItmChartXAxisTitleTextorientAuto"];
            _mnuItmChartXAxisTitleTextorientHor = _colMnuItmChartXAxisTitleTextOrient["mnuItmChartXAxisTitleTextorientHor"];
            _mnuItmChartXAxisTitleTextorient270 = _colMnuItmChartXAxisTitleTextOrient["mnuItmChartXAxisTitleTextorient270"];
            _mnuItmChartXAxisTitleTextorient90 = _colMnuItmChartXAxisTitleTextOrient["mnuItmChartXAxisTitleTextorient90"];
            _mnuItmChartXAxisTitleTextorientStacked = _colMnuItmChartXAxisTitleTextOrient["mnuItmChartXAxisTitleTextorientStacked"];
            _mnuItmChartXAxisTitleTextColor = _mnuChartXAxisTitleAppearance["mnuItmChartXAxisTitleTextColor"];
            _colMnuItmChartXAxisTitleTextColor = _mnuItmChartXAxisTitleTextColor.Menu;
            _mnuItmChartXAxisTitleTextColorAuto = _colMnuItmChartXAxisTitleTextColor["mnuItmChartXAxisTitleTextColorAuto"];
            _mnuItmChartXAxisTitleTextColorPicker = _colMnuItmChartXAxisTitleTextColor["mnuItmChartXAxisTitleTextColorPicker"];
            _mnuItmChartXAxisTitleTextFont = _mnuChartXAxisTitleAppearance["mnuItmChartXAxisTitleTextFont"];
            _imgChartYAxisTitle = _ribbonGroupChartTitles.Images["imgChartYAxisTitle"];
            _lblChartYAxisTitle = _ribbonGroupChartTitles.Labels["lblChartYAxisTitle"];
            _txtChartYAxisTitleText = _ribbonGroupChartTitles.ComboBoxes["txtChartYAxisTitleText"];
            _btnChartYAxisTitleAppearance = _ribbonGroupChartTitles.Sections["btnChartYAxisTitleAppearance"];
            _mnuChartYAxisTitleAppearance = _ribbonGroupChartTitles.Popups["mnuChartYAxisTitleAppearance"];
            _mnuItmChartYAxisTitleAlign = _mnuChartYAxisTitleAppearance["mnuItmChartYAxisTitleAlign"];
            _colMnuItmChartYTitleVertAlign = _mnuItmChartYAxisTitleAlign.Menu;
            _mnuItmChartYAxisTitleAlignTop = _colMnuItmChartYTitleVertAlign["mnuItmChartYAxisTitleAlignTop"];
            _mnuItmChartYAxisTitleAlignCenter = _colMnuItmChartYTitleVertAlign["mnuItmChartYAxisTitleAlignCenter"];
            _mnuItmChartYAxisTitleAlignBottom = _colMnuItmChartYTitleVertAlign["mnuItmChartYAxisTitleAlignBottom"];
            _mnuItmChartYAxisTitleTextOrient = _mnuChartYAxisTitleAppearance["mnuItmChartYAxisTitleTextOrient"];
            _colMnuItmChartYAxisTitleTextOrient = _mnuItmChartYAxisTitleTextOrient.Menu;
            _mnuItmChartYAxisTitleTextorientAuto = _colMnuItmChartYAxisTitleTextOrient["mnuItmChartYAxisTitleTextorientAuto"];
            _mnuItmChartYAxisTitleTextorientHor = _colMnuItmChartYAxisTitleTextOrient["mnuItmChartYAxisTitleTextorientHor"];
            _mnuItmChartYAxisTitleTextorient270 = _colMnuItmChartYAxisTitleTextOrient["mnuItmChartYAxisTitleTextorient270"];
            _mnuItmChartYAxisTitleTextorient90 = _colMnuItmChartYAxisTitleTextOrient["mnuItmChartYAxisTitleTextorient90"];
            _mnuItmChartYAxisTitleTextorientStacked = _colMnuItmChartYAxisTitleTextOrient["mnuItmChartYAxisTitleTextorientStacked"];
            _mnuItmChartYAxisTitleTextColor = _mnuChartYAxisTitleAppearance["mnuItmChartYAxisTitleTextColor"];
            _colMnuItmChartYAxisTitleTextColor = _mnuItmChartYAxisTitleTextColor.Menu;
            _mnuItmChartYAxisTitleTextColorAuto = _colMnuItmChartYAxisTitleTextColor["mnuItmChartYAxisTitleTextColorAuto"];
            _mnuItmChartYAxisTitleTextColorPicker = _colMnuItmChartYAxisTitleTextColor["mnuItmChartYAxisTitleTextColorPicker"];
            _mnuItmChartYAxisTitleTextFont = _mnuChartYAxisTitleAppearance["mnuItmChartYAxisTitleTextFont"];

            // Keys in the X axis group follow the pattern that the limit, interval, grid and
            // dash-style helpers rebuild from enum names.
            _ribbonGroupChartXAxis = Groups["ribbonGroupChartXAxis"];
            _btnChartXAxisAppearance = _ribbonGroupChartXAxis.Sections["btnChartXAxisAppearance"];
            _mnuChartXAxisAppearance = _ribbonGroupChartXAxis.Popups["mnuChartXAxisAppearance"];
            _mnuItmChartXAxisShow = _mnuChartXAxisAppearance["mnuItmChartXAxisShow"];
            _mnuItmChartXAxisColor = _mnuChartXAxisAppearance["mnuItmChartXAxisColor"];
            _colMnuItmChartXAxisColor = _mnuItmChartXAxisColor.Menu;
            _mnuItmChartXAxisColorAuto = _colMnuItmChartXAxisColor["mnuItmChartXAxisColorAuto"];
            _mnuItmChartXAxisColorPicker = _colMnuItmChartXAxisColor["mnuItmChartXAxisColorPicker"];
            _mnuItmChartXAxisDashStyle = _mnuChartXAxisAppearance["mnuItmChartXAxisDashStyle"];
            _colMnuItmChartXAxisDashStyle = _mnuItmChartXAxisDashStyle.Menu;
            _mnuItmChartXAxisDashStyleDash = _colMnuItmChartXAxisDashStyle["mnuItmChartXAxisDashStyleDash"];
            _mnuItmChartXAxisDashStyleDashDot = _colMnuItmChartXAxisDashStyle["mnuItmChartXAxisDashStyleDashDot"];
            _mnuItmChartXAxisDashStyleDashDotDot = _colMnuItmChartXAxisDashStyle["mnuItmChartXAxisDashStyleDashDotDot"];
            _mnuItmChartXAxisDashStyleDot = _colMnuItmChartXAxisDashStyle["mnuItmChartXAxisDashStyleDot"];
            _mnuItmChartXAxisDashStyleSolid = _colMnuItmChartXAxisDashStyle["mnuItmChartXAxisDashStyleSolid"];
            _btnChartXAxisMinValAuto = _ribbonGroupChartXAxis.Sections["btnChartXAxisMinValAuto"];
            _imgChartXAxisMinVal = _ribbonGroupChartXAxis.Images["imgChartXAxisMinVal"];
            _lblChartXAxisMinVal = _ribbonGroupChartXAxis.Labels["lblChartXAxisMinVal"];
            _txtChartXAxisMinVal = _ribbonGroupChartXAxis.ComboBoxes["txtChartXAxisMinVal"];
            _btnChartXAxisMajGridLines = _ribbonGroupChartXAxis.Sections["btnChartXAxisMajGridLines"];
            _mnuChartXAxisMajGridLines = _ribbonGroupChartXAxis.Popups["mnuChartXAxisMajGridLines"];
            _mnuItmChartXAxisShowMajGridLines = _mnuChartXAxisMajGridLines["mnuItmChartXAxisShowMajGridLines"];
            _mnuItmChartXAxisMajGridLinesColor = _mnuChartXAxisMajGridLines["mnuItmChartXAxisMajGridLinesColor"];
            _colMnuItmChartXAxisMajGridLinesColor = _mnuItmChartXAxisMajGridLinesColor.Menu;
            _mnuItmChartXAxisMajGridLinesColorAuto = _colMnuItmChartXAxisMajGridLinesColor["mnuItmChartXAxisMajGridLinesColorAuto"];
            _mnuItmChartXAxisMajGridLinesColorPicker = _colMnuItmChartXAxisMajGridLinesColor["mnuItmChartXAxisMajGridLinesColorPicker"];
            _mnuItmChartXAxisMajGridLinesDashStyle = _mnuChartXAxisMajGridLines["mnuItmChartXAxisMajGridLinesDashStyle"];
            _colMnuItmChartXAxisMajGridLinesDashStyle = _mnuItmChartXAxisMajGridLinesDashStyle.Menu;
            _mnuItmChartXAxisMajGridLinesDashStyleDash = _colMnuItmChartXAxisMajGridLinesDashStyle["mnuItmChartXAxisMajGridLinesDashStyleDash"];
            _mnuItmChartXAxisMajGridLinesDashStyleDashDot = _colMnuItmChartXAxisMajGridLinesDashStyle["mnuItmChartXAxisMajGridLinesDashStyleDashDot"];
            _mnuItmChartXAxisMajGridLinesDashStyleDashDotDot = _colMnuItmChartXAxisMajGridLinesDashStyle["mnuItmChartXAxisMajGridLinesDashStyleDashDotDot"];
            _mnuItmChartXAxisMajGridLinesDashStyleDot = _colMnuItmChartXAxisMajGridLinesDashStyle["mnuItmChartXAxisMajGridLinesDashStyleDot"];
            _mnuItmChartXAxisMajGridLinesDashStyleSolid = _colMnuItmChartXAxisMajGridLinesDashStyle["mnuItmChartXAxisMajGridLinesDashStyleSolid"];
            _btnChartXAxisMaxValAuto = _ribbonGroupChartXAxis.Sections["btnChartXAxisMaxValAuto"];
            _imgChartXAxisMaxVal = _ribbonGroupChartXAxis.Images["imgChartXAxisMaxVal"];
            _lblChartXAxisMaxVal = _ribbonGroupChartXAxis.Labels["lblChartXAxisMaxVal"];
            _txtChartXAxisMaxVal = _ribbonGroupChartXAxis.ComboBoxes["txtChartXAxisMaxVal"];
            _btnChartXAxisMinGridLines = _ribbonGroupChartXAxis.Sections["btnChartXAxisMinGridLines"];
            _mnuChartXAxisMinGridLines = _ribbonGroupChartXAxis.Popups["mnuChartXAxisMinGridLines"];
            _mnuItmChartXAxisShowMinGridLines = _mnuChartXAxisMinGridLines["mnuItmChartXAxisShowMinGridLines"];
            _mnuItmChartXAxisMinGridLinesColor = _mnuChartXAxisMinGridLines["mnuItmChartXAxisMinGridLinesColor"];
            _colMnuItmChartXAxisMinGridLinesColor = _mnuItmChartXAxisMinGridLinesColor.Menu;
            _mnuItmChartXAxisMinGridLinesColorAuto = _colMnuItmChartXAxisMinGridLinesColor["mnuItmChartXAxisMinGridLinesColorAuto"];
            _mnuItmChartXAxisMinGridLinesColorPicker = _colMnuItmChartXAxisMinGridLinesColor["mnuItmChartXAxisMinGridLinesColorPicker"];
            _mnuItmChartXAxisMinGridLinesDashStyle = _mnuChartXAxisMinGridLines["mnuItmChartXAxisMinGridLinesDashStyle"];
            _colMnuItmChartXAxisMinGridLinesDashStyle = _mnuItmChartXAxisMinGridLinesDashStyle.Menu;
            _mnuItmChartXAxisMinGridLinesDashStyleDash = _colMnuItmChartXAxisMinGridLinesDashStyle["mnuItmChartXAxisMinGridLinesDashStyleDash"];
            _mnuItmChartXAxisMinGridLinesDashStyleDashDot = _colMnuItmChartXAxisMinGridLinesDashStyle["mnuItmChartXAxisMinGridLinesDashStyleDashDot"];
            _mnuItmChartXAxisMinGridLinesDashStyleDashDotDot = _colMnuItmChartXAxisMinGridLinesDashStyle["mnuItmChartXAxisMinGridLinesDashStyleDashDotDot"];
            _mnuItmChartXAxisMinGridLinesDashStyleDot = _colMnuItmChartXAxisMinGridLinesDashStyle["mnuItmChartXAxisMinGridLinesDashStyleDot"];
            _mnuItmChartXAxisMinGridLinesDashStyleSolid = _colMnuItmChartXAxisMinGridLinesDashStyle["mnuItmChartXAxisMinGridLinesDashStyleSolid"];
            _btnChartXAxisIntervalAuto = _ribbonGroupChartXAxis.Sections["btnChartXAxisIntervalAuto"];
            _imgChartXAxisInterval = _ribbonGroupChartXAxis.Images["imgChartXAxisInterval"];
            _lblChartXAxisInterval = _ribbonGroupChartXAxis.Labels["lblChartXAxisInterval"];
            _txtChartXAxisInterval = _ribbonGroupChartXAxis.ComboBoxes["txtChartXAxisInterval"];

            // Y keys differ from the X keys only in the axis letter.
            _ribbonGroupChartYAxis = Groups["ribbonGroupChartYAxis"];
            _btnChartYAxisAppearance = _ribbonGroupChartYAxis.Sections["btnChartYAxisAppearance"];
            _mnuChartYAxisAppearance = _ribbonGroupChartYAxis.Popups["mnuChartYAxisAppearance"];
            _mnuItmChartYAxisShow = _mnuChartYAxisAppearance["mnuItmChartYAxisShow"];
            _mnuItmChartYAxisColor = _mnuChartYAxisAppearance["mnuItmChartYAxisColor"];
            _colMnuItmChartYAxisColor = _mnuItmChartYAxisColor.Menu;
            _mnuItmChartYAxisColorAuto = _colMnuItmChartYAxisColor["mnuItmChartYAxisColorAuto"];
            _mnuItmChartYAxisColorPicker = _colMnuItmChartYAxisColor["mnuItmChartYAxisColorPicker"];
            _mnuItmChartYAxisDashStyle = _mnuChartYAxisAppearance["mnuItmChartYAxisDashStyle"];
            _colMnuItmChartYAxisDashStyle = _mnuItmChartYAxisDashStyle.Menu;
            _mnuItmChartYAxisDashStyleDash = _colMnuItmChartYAxisDashStyle["mnuItmChartYAxisDashStyleDash"];
            _mnuItmChartYAxisDashStyleDashDot = _colMnuItmChartYAxisDashStyle["mnuItmChartYAxisDashStyleDashDot"];
            _mnuItmChartYAxisDashStyleDashDotDot = _colMnuItmChartYAxisDashStyle["mnuItmChartYAxisDashStyleDashDotDot"];
            _mnuItmChartYAxisDashStyleDot = _colMnuItmChartYAxisDashStyle["mnuItmChartYAxisDashStyleDot"];
            _mnuItmChartYAxisDashStyleSolid = _colMnuItmChartYAxisDashStyle["mnuItmChartYAxisDashStyleSolid"];
            _btnChartYAxisMinValAuto = _ribbonGroupChartYAxis.Sections["btnChartYAxisMinValAuto"];
            _imgChartYAxisMinVal = _ribbonGroupChartYAxis.Images["imgChartYAxisMinVal"];
            _lblChartYAxisMinVal = _ribbonGroupChartYAxis.Labels["lblChartYAxisMinVal"];
            _txtChartYAxisMinVal = _ribbonGroupChartYAxis.ComboBoxes["txtChartYAxisMinVal"];
            _btnChartYAxisMajGridLines = _ribbonGroupChartYAxis.Sections["btnChartYAxisMajGridLines"];
            _mnuChartYAxisMajGridLines = _ribbonGroupChartYAxis.Popups["mnuChartYAxisMajGridLines"];
            _mnuItmChartYAxisShowMajGridLines = _mnuChartYAxisMajGridLines["mnuItmChartYAxisShowMajGridLines"];
            _mnuItmChartYAxisMajGridLinesColor = _mnuChartYAxisMajGridLines["mnuItmChartYAxisMajGridLinesColor"];
            _colMnuItmChartYAxisMajGridLinesColor = _mnuItmChartYAxisMajGridLinesColor.Menu;
            _mnuItmChartYAxisMajGridLinesColorAuto = _colMnuItmChartYAxisMajGridLinesColor["mnuItmChartYAxisMajGridLinesColorAuto"];
            _mnuItmChartYAxisMajGridLinesColorPicker = _colMnuItmChartYAxisMajGridLinesColor["mnuItmChartYAxisMajGridLinesColorPicker"];
            _mnuItmChartYAxisMajGridLinesDashStyle = _mnuChartYAxisMajGridLines["mnuItmChartYAxisMajGridLinesDashStyle"];
            _colMnuItmChartYAxisMajGridLinesDashStyle = _mnuItmChartYAxisMajGridLinesDashStyle.Menu;
            _mnuItmChartYAxisMajGridLinesDashStyleDash = _colMnuItmChartYAxisMajGridLinesDashStyle["mnuItmChartYAxisMajGridLinesDashStyleDash"];
            _mnuItmChartYAxisMajGridLinesDashStyleDashDot = _colMnuItmChartYAxisMajGridLinesDashStyle["mnuItmChartYAxisMajGridLinesDashStyleDashDot"];
            _mnuItmChartYAxisMajGridLinesDashStyleDashDotDot = _colMnuItmChartYAxisMajGridLinesDashStyle["mnuItmChartYAxisMajGridLinesDashStyleDashDotDot"];
            _mnuItmChartYAxisMajGridLinesDashStyleDot = _colMnuItmChartYAxisMajGridLinesDashStyle["mnuItmChartYAxisMajGridLinesDashStyleDot"];
            _mnuItmChartYAxisMajGridLinesDashStyleSolid = _colMnuItmChartYAxisMajGridLinesDashStyle["mnuItmChartYAxisMajGridLinesDashStyleSolid"];
            _btnChartYAxisMaxValAuto = _ribbonGroupChartYAxis.Sections["btnChartYAxisMaxValAuto"];
            _imgChartYAxisMaxVal = _ribbonGroupChartYAxis.Images["imgChartYAxisMaxVal"];
            _lblChartYAxisMaxVal = _ribbonGroupChartYAxis.Labels["lblChartYAxisMaxVal"];
            _txtChartYAxisMaxVal = _ribbonGroupChartYAxis.ComboBoxes["txtChartYAxisMaxVal"];
            _btnChartYAxisMinGridLines = _ribbonGroupChartYAxis.Sections["btnChartYAxisMinGridLines"];
            _mnuChartYAxisMinGridLines = _ribbonGroupChartYAxis.Popups["mnuChartYAxisMinGridLines"];
            _mnuItmChartYAxisShowMinGridLines = _mnuChartYAxisMinGridLines["mnuItmChartYAxisShowMinGridLines"];
            _mnuItmChartYAxisMinGridLinesColor = _mnuChartYAxisMinGridLines["mnuItmChartYAxisMinGridLinesColor"];
            _colMnuItmChartYAxisMinGridLinesColor = _mnuItmChartYAxisMinGridLinesColor.Menu;
            _mnuItmChartYAxisMinGridLinesColorAuto = _colMnuItmChartYAxisMinGridLinesColor["mnuItmChartYAxisMinGridLinesColorAuto"];
            _mnuItmChartYAxisMinGridLinesColorPicker = _colMnuItmChartYAxisMinGridLinesColor["mnuItmChartYAxisMinGridLinesColorPicker"];
            _mnuItmChartYAxisMinGridLinesDashStyle = _mnuChartYAxisMinGridLines["mnuItmChartYAxisMinGridLinesDashStyle"];
            _colMnuItmChartYAxisMinGridLinesDashStyle = _mnuItmChartYAxisMinGridLinesDashStyle.Menu;
            _mnuItmChartYAxisMinGridLinesDashStyleDash = _colMnuItmChartYAxisMinGridLinesDashStyle["mnuItmChartYAxisMinGridLinesDashStyleDash"];
            _mnuItmChartYAxisMinGridLinesDashStyleDashDot = _colMnuItmChartYAxisMinGridLinesDashStyle["mnuItmChartYAxisMinGridLinesDashStyleDashDot"];
            _mnuItmChartYAxisMinGridLinesDashStyleDashDotDot = _colMnuItmChartYAxisMinGridLinesDashStyle["mnuItmChartYAxisMinGridLinesDashStyleDashDotDot"];
            _mnuItmChartYAxisMinGridLinesDashStyleDot = _colMnuItmChartYAxisMinGridLinesDashStyle["mnuItmChartYAxisMinGridLinesDashStyleDot"];
            _mnuItmChartYAxisMinGridLinesDashStyleSolid = _colMnuItmChartYAxisMinGridLinesDashStyle["mnuItmChartYAxisMinGridLinesDashStyleSolid"];
            _btnChartYAxisIntervalAuto = _ribbonGroupChartYAxis.Sections["btnChartYAxisIntervalAuto"];
            _imgChartYAxisInterval = _ribbonGroupChartYAxis.Images["imgChartYAxisInterval"];
            _lblChartYAxisInterval = _ribbonGroupChartYAxis.Labels["lblChartYAxisInterval"];
            _txtChartYAxisInterval = _ribbonGroupChartYAxis.ComboBoxes["txtChartYAxisInterval"];
        }

        #endregion

        #endregion

        #region ENUMS

        /// <summary>
        /// Member names are turned into text to build control names, so renaming X or Y breaks
        /// those lookups.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private enum AxisName
        {
            X,
            Y
        }

        /// <summary>
        /// Min and Max are spliced into the limit control names and also choose the Minimum or
        /// Maximum branch in _UpdateLimitControl.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private enum LimitType
        {
            Min,
            Max
        }

        /// <summary>
        /// Maj and Min are used only to build grid dash-style item names; here Min refers to the
        /// minor grid, while LimitType.Min refers to a minimum, though both render as "Min".
        /// </summary>
        [Obfuscation(Exclude = true)]
        private enum GridType
        {
            Maj,
            Min
        }

        #endregion
    }
}
