/*
 * Extension helpers for the web server process. They translate between the document-server object
 * model and the values the browser client and dialogs use: condition operators, form field and
 * application field types, dialog types, clipboard buttons, and image formats with base64 data
 * URLs. They also build chart previews. A chart template is mapped with ToChartType, AddSeries
 * fills the chart with fixed sample data, SetCustomProperties applies per-type series settings,
 * and Customize_ adjusts axes and series; Customize_ must run after the series and chart areas
 * exist, because it only walks what is already there. Other helpers shape data-source and DataSet
 * schemas into JSON and wrap reflection, text-field selection and table position lookups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows.Forms.DataVisualization.Charting;

using App.Overlays;
using Frames;
using NorvoZo.Barcode;
using NorvoZo.DocumentServer;
using NorvoZo.DocumentServer.DataSources;
using NorvoZo.DocumentServer.Fields;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server.Process.Client.Dialogs;
using NorvoZo.Web.Server.Process.Viewers;

namespace NorvoZo.Web.Server.Process
{
    using FormFieldType = NorvoZo.Web.Server.Process.Client.Dialogs.FormFieldType;
    using ImageFormat = System.Drawing.Imaging.ImageFormat;
    /// <summary>
    /// Stateless apart from the read-only sample chart data below, so every member can be called
    /// from any context without setup.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// Builds the operator name sent to the client; for the two matching operators the name
        /// also depends on the value type, so one enum value can produce several names.
        /// </summary>
        public static string ToInternalName(this Condition.ComparisonOperators op,
            Condition.ComparisonValueTypes valueType)
        {
            // Matches combined with a regular expression becomes "MatchesRegex" and with a list
            // item becomes "IsAListItem"; any other value type falls through to the plain enum
            // name "Matches".
            if (op == Condition.ComparisonOperators.Matches)
            {
                if (valueType == Condition.ComparisonValueTypes.RegularExpression)
                    return "MatchesRegex";

                if (valueType == Condition.ComparisonValueTypes.AListItem)
                    return "IsAListItem";
            }

            // Same split as above for the negated operator; for example DoesNotMatch with any
            // value type other than the two checked here returns "DoesNotMatch".
            if (op == Condition.ComparisonOperators.DoesNotMatch)
            {
                if (valueType == Condition.ComparisonValueTypes.RegularExpression)
                    return "DoesNotMatchRegex";

                if (valueType == Condition.ComparisonValueTypes.AListItem)
                    return "IsNotAListItem";
            }

            // Every operator other than the two above is sent as its enum member name unchanged.
            return op.ToString();
        }

        /// <summary>
        /// Classifies a form field by its runtime type, testing in a fixed order so the first
        /// matching check wins; a null field fails every `is` test and yields Unknown.
        /// </summary>
        public static FormFieldType GetFieldType
            (this FormField formField)
        {
            if (formField is TextFormField)
                return FormFieldType.TextFormField;

            if (formField is CheckFormField)
                return FormFieldType.CheckFormField;

            if (formField is SelectionFormField)
                return FormFieldType.SelectionFormField;

            if (formField is DateFormField)
                return FormFieldType.DateFormField;

            return FormFieldType.Unknown;
        }

        /// <summary>
        /// OfType both casts and drops null entries, so the result holds only non-null FormField
        /// items and is evaluated lazily on each enumeration.
        /// </summary>
        public static IEnumerable<FormField> GetFormFields(this ServerObteZo tx)
        {
            return tx.FormFields.OfType<FormField>();
        }

        /// <summary>
        /// Lazily enumerates the conditional instructions as a typed sequence; OfType skips nulls
        /// and items of other types.
        /// </summary>
        public static IEnumerable<ConditionalInstruction> GetConditionalInstructions(
			this FormFieldCollection formFields
		)
		{
            return formFields.ConditionalInstructions.OfType<ConditionalInstruction>();
        }

		/// <summary>
		/// Finds a field by the hash code the client sent back, returning the first match when
		/// several fields share a hash and null when none matches.
		/// </summary>
		public static FormField GetItem(this IEnumerable<FormField> formFields
			, int hashCode)
        {
            return formFields.FirstOrDefault(
                fld => fld.GetHashCode() == hashCode);
        }

        #region Charting

        /// <summary>
        /// Maps a chart template onto the series type the preview chart draws; 3D and 2D variants
        /// share one series type because 3D is decided separately by Is3D, and both straight-line
        /// scatter variants become Line while both smooth variants become Spline.
        /// </summary>
        public static SeriesChartType ToChartType(this ChartTemplateType chartTemplateType)
        {
            switch (chartTemplateType)
            {
                case ChartTemplateType.ClusteredColumn:
                case ChartTemplateType.ClusteredColumn3D:
                case ChartTemplateType.Column3D:
                    return SeriesChartType.Column;

                case ChartTemplateType.StackedColumn:
                case ChartTemplateType.StackedColumn3D:
                    return SeriesChartType.StackedColumn;

                case ChartTemplateType.StackedColumn100Percent:
                case ChartTemplateType.StackedColumn100Percent3D:
                    return SeriesChartType.StackedColumn100;

                case ChartTemplateType.Line:
                case ChartTemplateType.LineWithMarkers:
                case ChartTemplateType.Line3D:
                    return SeriesChartType.Line;

                case ChartTemplateType.Pie:
                case ChartTemplateType.Pie3D:
                    return SeriesChartType.Pie;

                case ChartTemplateType.Doughnut:
                    return SeriesChartType.Doughnut;

                case ChartTemplateType.ClusteredBar:
                case ChartTemplateType.ClusteredBar3D:
                    return SeriesChartType.Bar;

                case ChartTemplateType.StackedBar:
                case ChartTemplateType.StackedBar3D:
                    return SeriesChartType.StackedBar;

                case ChartTemplateType.StackedBar100Percent:
                case ChartTemplateType.StackedBar100Percent3D:
                    return SeriesChartType.StackedBar100;

                case ChartTemplateType.Area:
                case ChartTemplateType.Area3D:
                    return SeriesChartType.Area;

                case ChartTemplateType.StackedArea:
                case ChartTemplateType.StackedArea3D:
                    return SeriesChartType.StackedArea;

                case ChartTemplateType.StackedArea100Percent:
                case ChartTemplateType.StackedArea100Percent3D:
                    return SeriesChartType.StackedArea100;

                case ChartTemplateType.Scatter:
                    return SeriesChartType.Point;

                case ChartTemplateType.ScatterWithSmoothLinesAndMarkers:
                case ChartTemplateType.ScatterWithSmoothLines:
                    return SeriesChartType.Spline;

                case ChartTemplateType.ScatterWithStraightLinesAndMarkers:
                case ChartTemplateType.ScatterWithStraightLines:
                    return SeriesChartType.Line;

                case ChartTemplateType.Bubble:
                case ChartTemplateType.Bubble3D:
                    return SeriesChartType.Bubble;

                case ChartTemplateType.HighLowClose:
                    return SeriesChartType.Stock;

                case ChartTemplateType.OpenHighLowClose:
                    return SeriesChartType.Candlestick;

                case ChartTemplateType.Radar:
                case ChartTemplateType.RadarWithMarkers:
                case ChartTemplateType.FilledRadar:
                    return SeriesChartType.Radar;

                // Templates without a case here (for example Doughnut has a case but no 3D
                // partner) return the value -1 cast to SeriesChartType, which matches no named
                // member, so callers must treat it as "no mapping".
                default:
                    return (SeriesChartType)(-1);
            }
        }

        /// <summary>
        /// Lists exactly the templates with a 3D look; Pie3D and Bubble3D count as 3D, while
        /// Doughnut, Scatter, stock and radar templates never do.
        /// </summary>
        public static bool Is3D(this ChartTemplateType chartTemplateType)
        {
            return chartTemplateType == ChartTemplateType.ClusteredColumn3D ||
                chartTemplateType == ChartTemplateType.StackedColumn3D ||
                chartTemplateType == ChartTemplateType.StackedColumn100Percent3D ||
                chartTemplateType == ChartTemplateType.Column3D ||
                chartTemplateType == ChartTemplateType.Line3D ||
                chartTemplateType == ChartTemplateType.Pie3D ||
                chartTemplateType == ChartTemplateType.ClusteredBar3D ||
                chartTemplateType == ChartTemplateType.StackedBar3D ||
                chartTemplateType == ChartTemplateType.StackedBar100Percent3D ||
                chartTemplateType == ChartTemplateType.Area3D ||
                chartTemplateType == ChartTemplateType.StackedArea3D ||
                chartTemplateType == ChartTemplateType.StackedArea100Percent3D ||
                chartTemplateType == ChartTemplateType.Bubble3D;
        }

        /// <summary>
        /// Chooses the sample data shape: pie types get one series, stock types get one series of
        /// four Y values per point, and every other type, including an unmapped -1 value, gets
        /// three series.
        /// </summary>
        public static void AddSeries(this Chart chart, SeriesChartType chartType)
        {
            switch (chartType)
            {
                case SeriesChartType.Pie:
                case SeriesChartType.Doughnut:
                    AddPieTypeSeries(chart, chartType);
                    break;

                case SeriesChartType.Stock:
                case SeriesChartType.Candlestick:
                    AddStockTypeSeries(chart, chartType);
                    break;

                default:
                    AddDefaultSeries(chart, chartType);
                    break;
            }
        }

        /// <summary>
        /// Each point carries four Y values in the order high, low, open, close, which is the order
        /// the charting library expects for Stock and Candlestick series.
        /// </summary>
        public static void AddStockTypeSeries(this Chart chart, SeriesChartType chartType)
        {
            var series1 = new Series("Company XY") { ChartType = chartType };
            chart.Series.Add(series1);

            // Five points, one per sample day, taken from SampleStockData as it was built when the
            // class was first initialized.
            foreach (var stockData in SampleStockData)
                series1.Points.AddXY(stockData.Date,
                    stockData.High, stockData.Low, stockData.Open, stockData.Close);

            series1.SetCustomProperties();
        }

        /// <summary>
        /// Pie and doughnut charts draw a single series, so only the first row of sample Y values
        /// is bound.
        /// </summary>
        public static void AddPieTypeSeries(this Chart chart, SeriesChartType chartType)
        {
            var series = new Series("Series 1") { ChartType = chartType };
            chart.Series.Add(series);
            // Binds the five category names to the five values of the first row, one slice per
            // name.
            series.Points.DataBindXY(XAxisSampleValues, YAxisSampleValues[0]);

            series.SetCustomProperties();
        }

        /// <summary>
        /// Three series share the five sample categories; only the first binds X values, the other
        /// two bind Y only and line up with it by point index.
        /// </summary>
        public static void AddDefaultSeries(this Chart chart, SeriesChartType chartType)
        {
            var series1 = new Series("Series 1") { ChartType = chartType };
            chart.Series.Add(series1);
            // Each row of YAxisSampleValues has five values to match the five names in
            // XAxisSampleValues; changing one array length without the other would leave points
            // without categories.
            series1.Points.DataBindXY(XAxisSampleValues, YAxisSampleValues[0]);

            var series2 = new Series("Series 2") { ChartType = chartType };
            chart.Series.Add(series2);
            series2.Points.DataBindY(YAxisSampleValues[1]);

            var series3 = new Series("Series 3") { ChartType = chartType };
            chart.Series.Add(series3);
            series3.Points.DataBindY(YAxisSampleValues[2]);

            // Applied after all three series exist so each one receives the settings for its chart
            // type.
            chart.ForEachSeries(s => s.SetCustomProperties());
        }

        /// <summary>
        /// Category labels for the sample charts; their count of five fixes the X range that the
        /// area customizations below bound to 1 to 5.
        /// </summary>
        private static readonly string[] XAxisSampleValues = new string[] {"Ada", "Bob", "Cyd", "Dan", "Eve"};

        /// <summary>
        /// Three rows of five values, one row per sample series; the per-type axis maxima below are
        /// chosen to fit these values.
        /// </summary>
        private static readonly double[][] YAxisSampleValues = new[]
        {
            new double[] { 4.2, 2.5, 3.4, 4.5, 3.7 },
            new double[] { 2.3, 4.2, 1.8, 2.8, 2.1 },
            new double[] { 2, 2, 3, 5, 4 }
        };

        /// <summary>
        /// Plain holder for one sample stock point; the constructor arguments are positional, so y1
        /// to y4 are high, low, open and close in that order.
        /// </summary>
        private class StockDataPoint
        {
            public string Date { get => _Date; set => _Date = value; }
            private string _Date;

            public double High { get => _High; set => _High = value; }
            private double _High;

            public double Low { get => _Low; set => _Low = value; }
            private double _Low;

            public double Open { get => _Open; set => _Open = value; }
            private double _Open;

            public double Close { get => _Close; set => _Close = value; }
            private double _Close;

            /// <summary>
            /// Example: (date, 55, 11, 44, 25) gives High 55, Low 11, Open 44, Close 25.
            /// </summary>
            public StockDataPoint(string x, double y1, double y2, double y3, double y4)
            {
                Date = x;
                High = y1;
                Low = y2;
                Open = y3;
                Close = y4;
            }
        }

        /// <summary>
        /// Dates are formatted with the current culture's short date pattern once, when the static
        /// fields are initialized, so they stay fixed for the life of the process even across
        /// midnight.
        /// </summary>
        private static readonly StockDataPoint[] SampleStockData = new[]
        {
            new StockDataPoint(DateTime.Today.AddDays(-4).ToString("d"), 55, 11, 44, 25),
            new StockDataPoint(DateTime.Today.AddDays(-3).ToString("d"), 57, 12, 25, 38),
            new StockDataPoint(DateTime.Today.AddDays(-2).ToString("d"), 57, 13, 38, 48),
            new StockDataPoint(DateTime.Today.AddDays(-1).ToString("d"), 58, 11, 48, 34),
            new StockDataPoint(DateTime.Today                    .ToString("d"), 36,  5, 34, 18)
        };

        /// <summary>
        /// Sets library custom properties that only some series types read; series of any other
        /// type are left unchanged, and the call can be repeated safely because it only assigns.
        /// </summary>
        public static void SetCustomProperties(this Series series)
        {
            switch (series.ChartType)
            {
                case SeriesChartType.Stock:
                    series["ShowOpenClose"] = "Close";
                    break;

                case SeriesChartType.Candlestick:
                    series["PriceUpColor"] = "Lime";
                    series["PriceDownColor"] = "Red";
                    break;

                case SeriesChartType.Pie:
                    series["PieLabelStyle"] = "Disabled";
                    break;

                case SeriesChartType.Bubble:
                    series["BubbleMinSize"] = "30";
                    break;

                case SeriesChartType.Radar:
                    series["AreaDrawingStyle"] = "Polygon";
                    break;
            }
        }

        /// <summary>
        /// Dispatches to one styling routine per template; templates without a case, such as Pie,
        /// Doughnut, ClusteredColumn, StackedColumn, ClusteredBar and StackedBar, keep the library
        /// defaults.
        /// </summary>
        public static void Customize_(this Chart chart, ChartTemplateType chartTemplateType)
        {
            switch (chartTemplateType)
            {
                case ChartTemplateType.StackedColumn100Percent:
                    chart.Customize_StackedColumn100Percent();
                    break;

                case ChartTemplateType.ClusteredColumn3D:
                    chart.Customize_ClusteredColumn3D();
                    break;

                case ChartTemplateType.StackedColumn3D:
                    chart.Customize_StackedColumn3D();
                    break;

                case ChartTemplateType.StackedColumn100Percent3D:
                    chart.Customize_StackedColumn100Percent3D();
                    break;

                case ChartTemplateType.Column3D:
                    chart.Customize_Column3D();
                    break;

                case ChartTemplateType.Line:
                    chart.Customize_Line();
                    break;

                case ChartTemplateType.LineWithMarkers:
                    chart.Customize_LineWithMarkers();
                    break;

                case ChartTemplateType.Line3D:
                    chart.Customize_Line3D();
                    break;

                case ChartTemplateType.StackedBar100Percent:
                    chart.Customize_StackedBar100Percent();
                    break;

                case ChartTemplateType.ClusteredBar3D:
                    chart.Customize_ClusteredBar3D();
                    break;

                case ChartTemplateType.StackedBar3D:
                    chart.Customize_StackedBar3D();
                    break;

                case ChartTemplateType.StackedBar100Percent3D:
                    chart.Customize_StackedBar100Percent3D();
                    break;

                case ChartTemplateType.Area:
                case ChartTemplateType.StackedArea:
                    chart.Customize_Area();
                    break;

                case ChartTemplateType.StackedArea100Percent:
                    chart.Customize_StackedArea100Percent();
                    break;

                case ChartTemplateType.Area3D:
                    chart.Customize_Area3D();
                    break;

                case ChartTemplateType.StackedArea3D:
                    chart.Customize_StackedArea3D();
                    break;

                case ChartTemplateType.StackedArea100Percent3D:
                    chart.Customize_StackedArea100Percent3D();
                    break;

                case ChartTemplateType.Scatter:
                    chart.Customize_Scatter();
                    break;

                case ChartTemplateType.ScatterWithSmoothLinesAndMarkers:
                case ChartTemplateType.ScatterWithStraightLinesAndMarkers:
                    chart.Customize_ScatterWithLinesAndMarkers();
                    break;

                case ChartTemplateType.ScatterWithSmoothLines:
                case ChartTemplateType.ScatterWithStraightLines:
                    chart.Customize_ScatterWithLines();
                    break;

                case ChartTemplateType.Bubble:
                    chart.Customize_Bubble();
                    break;

                case ChartTemplateType.Bubble3D:
                    chart.Customize_Bubble3D();
                    break;

                case ChartTemplateType.HighLowClose:
                case ChartTemplateType.OpenHighLowClose:
                    chart.Customize_HighLowClose();
                    break;

                case ChartTemplateType.Radar:
                    chart.Customize_Radar();
                    break;

                case ChartTemplateType.RadarWithMarkers:
                    chart.Customize_RadarWithMarkers();
                    break;

                case ChartTemplateType.FilledRadar:
                    chart.Customize_FilledRadar();
                    break;
            }
        }

        /// <summary>
        /// Puts ticks every 10 units with a percent label format on the X axes of every chart area.
        /// </summary>
        public static void Customize_StackedColumn100Percent(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisX.Interval = 10;
                a.AxisX.LabelStyle.Format = "{0}%";
            });
        }

        /// <summary>
        /// Steps both axes by 1 and turns on clustering for the 3D style so the series stand side
        /// by side instead of one behind another.
        /// </summary>
        public static void Customize_ClusteredColumn3D(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisX.Interval = a.AxisY.Interval = 1;
                a.Area3DStyle.IsClustered = true;
            });
        }

        /// <summary>
        /// The maximum of 14 leaves room above the tallest stacked sample column: 4.5 + 2.8 + 5 =
        /// 12.3 for the fourth category.
        /// </summary>
        public static void Customize_StackedColumn3D(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisX.Interval = a.AxisY.Interval = 2;
                a.AxisY.Maximum = 14;
            });
        }

        public static void Customize_StackedColumn100Percent3D(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisX.Interval = 1;
                a.AxisY.Interval = 20;
                a.AxisY.LabelStyle.Format = "{0}%";
            });
        }

        /// <summary>
        /// A Y maximum of 5 fits the largest single sample value, which is 5 in the third series.
        /// </summary>
        public static void Customize_Column3D(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisX.Interval = 1;
                a.AxisY.Interval = 1;
                a.AxisY.Maximum = 5;
            });
        }

        /// <summary>
        /// Thicker lines only; no axis changes, so line charts keep automatic axis scaling.
        /// </summary>
        public static void Customize_Line(this Chart chart)
        {
            chart.ForEachSeries(s => s.BorderWidth = 2);
        }

        /// <summary>
        /// Adds circular markers of size 7 on top of the 2-pixel line.
        /// </summary>
        public static void Customize_LineWithMarkers(this Chart chart)
        {
            chart.ForEachSeries(s =>
            {
                s.MarkerSize = 7;
                s.MarkerStyle = MarkerStyle.Circle;
                s.BorderWidth = 2;
            });
        }

        /// <summary>
        /// Same axis limits as Column3D: steps of 1 and a Y maximum of 5 to fit the largest sample
        /// value.
        /// </summary>
        public static void Customize_Line3D(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisX.Interval = a.AxisY.Interval = 1;
                a.AxisY.Maximum = 5;
            });
        }

        /// <summary>
        /// Bars run horizontally, so the value axis that receives the percent format is AxisY.
        /// </summary>
        public static void Customize_StackedBar100Percent(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisY.Interval = 10;
                a.AxisY.LabelStyle.Format = "{0}%";
            });
        }

        public static void Customize_ClusteredBar3D(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisX.Interval = a.AxisY.Interval = 1;
                a.Area3DStyle.IsClustered = true;
            });
        }

        public static void Customize_StackedBar3D(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisX.Interval = 1;
                a.AxisY.Interval = 2;
                a.AxisY.Maximum = 14;
            });
        }

        public static void Customize_StackedBar100Percent3D(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisX.Interval = 1;
                a.AxisY.Interval = 20;
                a.AxisY.LabelStyle.Format = "{0}%";
            });
        }

        /// <summary>
        /// Used for both Area and StackedArea; bounding X to 1 through 5 shows exactly the five
        /// sample categories.
        /// </summary>
        public static void Customize_Area(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisX.Minimum = 1;
                a.AxisX.Maximum = 5;
            });
        }

        /// <summary>
        /// Same X bounds as Customize_Area plus percent labels every 10 on the value axis.
        /// </summary>
        public static void Customize_StackedArea100Percent(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisX.Minimum = 1;
                a.AxisX.Maximum = 5;
                a.AxisY.Interval = 10;
                a.AxisY.LabelStyle.Format = "{0}%";
            });
        }

        public static void Customize_Area3D(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisX.Minimum = 1;
                a.AxisX.Maximum = 5;
                a.AxisY.Interval = 1;
                a.AxisY.Maximum = 5;
            });
        }

        /// <summary>
        /// Y maximum of 14 fits the tallest stacked sample value of 12.3, as in StackedColumn3D.
        /// </summary>
        public static void Customize_StackedArea3D(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisX.Minimum = 1;
                a.AxisX.Maximum = 5;
                a.AxisY.Interval = 1;
                a.AxisY.Maximum = 14;
            });
        }

        public static void Customize_StackedArea100Percent3D(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisX.Minimum = 1;
                a.AxisX.Maximum = 5;
                a.AxisY.Interval = 20;
                a.AxisY.LabelStyle.Format = "{0}%";
            });
        }

        /// <summary>
        /// Half-unit X ticks and size-7 circle markers; the points themselves come from the default
        /// three-series sample data.
        /// </summary>
        public static void Customize_Scatter(this Chart chart)
        {
            chart.ForEachArea(a => a.AxisX.Interval = 0.5);

            chart.ForEachSeries(s =>
            {
                s.MarkerSize = 7;
                s.MarkerStyle = MarkerStyle.Circle;
            });
        }

        /// <summary>
        /// Shared by the smooth and straight variants, since the line shape is already decided by
        /// the series type chosen in ToChartType.
        /// </summary>
        public static void Customize_ScatterWithLinesAndMarkers(this Chart chart)
        {
            chart.ForEachArea(a => a.AxisX.Interval = 0.5);

            chart.ForEachSeries(s =>
            {
                s.MarkerSize = 7;
                s.MarkerStyle = MarkerStyle.Circle;
                s.BorderWidth = 2;
            });
        }

        public static void Customize_ScatterWithLines(this Chart chart)
        {
            chart.ForEachArea(a => a.AxisX.Interval = 0.5);
            chart.ForEachSeries(s => s.BorderWidth = 2);
        }

        /// <summary>
        /// Bubble size range is set separately in SetCustomProperties through BubbleMinSize.
        /// </summary>
        public static void Customize_Bubble(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisX.Interval = 0.5;
                a.AxisY.Interval = 1;
            });

            chart.ForEachSeries(s => s.MarkerStyle = MarkerStyle.Circle);
        }

        /// <summary>
        /// Like Customize_Bubble but caps Y at 6 for the 3D view.
        /// </summary>
        public static void Customize_Bubble3D(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisX.Interval = 0.5;
                a.AxisY.Interval = 1;
                a.AxisY.Maximum = 6;
            });

            chart.ForEachSeries(s => s.MarkerStyle = MarkerStyle.Circle);
        }

        /// <summary>
        /// Used for both stock templates; the highest sample High is 58, so a maximum of 70 with
        /// steps of 10 keeps every point visible.
        /// </summary>
        public static void Customize_HighLowClose(this Chart chart)
        {
            chart.ForEachArea(a =>
            {
                a.AxisY.Interval = 10;
                a.AxisY.Maximum = 70;
            });
        }

        /// <summary>
        /// RadarDrawingStyle set here is in addition to the AreaDrawingStyle that
        /// SetCustomProperties already set for radar series.
        /// </summary>
        public static void Customize_Radar(this Chart chart)
        {
            chart.ForEachSeries(s =>
            {
                s.BorderWidth = 2;
                s["RadarDrawingStyle"] = "Line";
            });
        }

        /// <summary>
        /// Markers instead of lines: size-7 circles with the radar drawing style switched to
        /// Marker.
        /// </summary>
        public static void Customize_RadarWithMarkers(this Chart chart)
        {
            chart.ForEachSeries(s =>
            {
                s.MarkerSize = 7;
                s.MarkerStyle = MarkerStyle.Circle;
                s["RadarDrawingStyle"] = "Marker";
            });
        }

        /// <summary>
        /// Only the drawing style changes, to Area, which fills each series polygon.
        /// </summary>
        public static void Customize_FilledRadar(this Chart chart)
        {
            chart.ForEachSeries(s => s["RadarDrawingStyle"] = "Area");
        }

        /// <summary>
        /// Runs the action on the series present at call time; series added later are not affected.
        /// </summary>
        public static void ForEachSeries(this Chart chart, Action<Series> action)
        {
            foreach (var series in chart.Series)
                action(series);
        }

        public static void ForEachArea(this Chart chart, Action<ChartArea> action)
        {
            foreach (var area in chart.ChartAreas)
                action(area);
        }

        public static void ForEachLegend(this Chart chart, Action<Legend> action)
        {
            foreach (var legend in chart.Legends)
                action(legend);
        }

        public static void ForEachTitle(this Chart chart, Action<Title> action)
        {
            foreach (var title in chart.Titles)
                action(title);
        }

        /// <summary>
        /// Bar charts draw their category axis vertically, so for them the horizontal axes are the
        /// AxisY of each area; all other types use AxisX.
        /// </summary>
        public static IEnumerable<Axis> GetXAxes(this Chart chart)
        {
            return chart.IsBar() ?
                chart.ChartAreas.Select(a => a.AxisY) :
                chart.ChartAreas.Select(a => a.AxisX);
        }

        /// <summary>
        /// Mirror of GetXAxes: for bar charts the vertical axes are AxisX.
        /// </summary>
        public static IEnumerable<Axis> GetYAxes(this Chart chart)
        {
            return chart.IsBar() ?
                chart.ChartAreas.Select(a => a.AxisX) :
                chart.ChartAreas.Select(a => a.AxisY);
        }

        public static void ForEachXAxis(this Chart chart, Action<Axis> action)
        {
            foreach (var axis in GetXAxes(chart))
                action(axis);
        }

        public static void ForEachYAxis(this Chart chart, Action<Axis> action)
        {
            foreach (var axis in GetYAxes(chart))
                action(axis);
        }

        /// <summary>
        /// Reads only the first chart area; a chart with no areas is reported as not 3D.
        /// </summary>
        public static bool Is3D(this Chart chart)
        {
            return chart.ChartAreas.Count > 0 &&
                chart.ChartAreas[0].Area3DStyle.Enable3D;
        }

        public static bool IsRightAngleAxes(this Chart chart)
        {
            return chart.ChartAreas.Count > 0 &&
                chart.ChartAreas[0].Area3DStyle.IsRightAngleAxes;
        }

        /// <summary>
        /// Only the first series decides the answer, and an empty chart is never a bar chart.
        /// </summary>
        public static bool IsBar(this Chart chart)
        {
            if (chart.Series.Count == 0)
                return false;

            return IsBarType(chart.Series[0].ChartType);
        }

        public static bool IsPie(this Chart chart)
        {
            if (chart.Series.Count == 0)
                return false;

            return IsPieType(chart.Series[0].ChartType);
        }

        public static bool IsStock(this Chart chart)
        {
            if (chart.Series.Count == 0)
                return false;

            return IsStockType(chart.Series[0].ChartType);
        }

        /// <summary>
        /// Doughnut counts as a pie type because both draw a single circular series.
        /// </summary>
        public static bool IsPieType(this SeriesChartType chartType)
        {
            return chartType == SeriesChartType.Pie ||
                chartType == SeriesChartType.Doughnut;
        }

        public static bool IsStockType(this SeriesChartType chartType)
        {
            return chartType == SeriesChartType.Stock ||
                chartType == SeriesChartType.Candlestick;
        }

        public static bool IsBarType(this SeriesChartType chartType)
        {
            return chartType == SeriesChartType.Bar ||
                chartType == SeriesChartType.StackedBar ||
                chartType == SeriesChartType.StackedBar100;
        }

        #endregion
        
        /// <summary>
        /// Returns null for a null bitmap; otherwise the result is a data URL for the given format,
        /// Png by default.
        /// </summary>
        public static string ToDataURLTransparent(this Bitmap bmp, Color colTransp, KnownImageFormat fmt = KnownImageFormat.Png)
        {
            if (bmp == null)
                return null;

            string s;

            // Only bitmaps that are not already 32-bit ARGB are copied and have the given color
            // made transparent; a 32-bit ARGB bitmap is encoded as it is, without that color being
            // replaced.
            if (bmp.PixelFormat != PixelFormat.Format32bppArgb)
                using (Bitmap bmp32 = new Bitmap(bmp))
                {
                    bmp32.MakeTransparent(colTransp);
                    s = ToDataURL(bmp32, fmt);
                }
            else
                s = ToDataURL(bmp, fmt);

            return s;
        }

        /// <summary>
        /// True only for the listed ribbon and list commands; every other command, including any
        /// added to ServerCommand later, returns false.
        /// </summary>
        public static bool IsRibbonCommand(this ServerCommand command)
        {
            switch (command)
            {
                case ServerCommand.RibbonMenuEvent:
                case ServerCommand.RibbonButtonEvent:
                case ServerCommand.RibbonControlState:
                case ServerCommand.RibbonButtonState:
                case ServerCommand.RibbonMenuItemState:
                case ServerCommand.RibbonTextBoxEvent:
                case ServerCommand.RibbonTextBoxState:
                case ServerCommand.ListBoxEvent:
                case ServerCommand.ListItemState:
                case ServerCommand.ListBoxState:
                case ServerCommand.RibbonControlEvent:
                case ServerCommand.RibbonComboBoxState:
                case ServerCommand.RibbonCheckBoxEvent:
                    return true;

                default:
                    return false;
            }
        }

        
        #region Image and URL conversion

        /// <summary>
        /// Looks up the chart icon by its item name; that name has no file extension, so
        /// ToImageDataURL takes the image provider path and returns an SVG data URL.
        /// </summary>
        public static string ToImageDataURL(this ChartTemplateType chartType, ImageProvider.ImageKind size)
        {
            return ToImageDataURL(ToTXItemName(chartType), size, null);
        }

        /// <summary>
        /// Example: ChartTemplateType.Pie gives "TXITEM_CHART_Pie".
        /// </summary>
        public static string ToTXItemName(this ChartTemplateType chartType)
        {
            return string.Format("TXITEM_CHART_{0}", chartType);
        }

        #endregion

        #region Changing TextField name property

        /// <summary>
        /// Merge fields are renamed through a MergeField wrapper around the same field; any other
        /// application field type has its Name set directly.
        /// </summary>
        public static void SetName(this ApplicationField appField, string name)
        {
            if (GetFieldType(appField) == FieldType.MergeField)
                new MergeField(appField).Name = name;
            else
                appField.Name = name;
        }

        /// <summary>
        /// Application fields go through the overload above so merge fields get the wrapper; plain
        /// text fields are renamed directly.
        /// </summary>
        public static void SetName(this TextField textField, string name)
        {
            if (textField is ApplicationField appField)
                SetName(appField, name);
            else
                textField.Name = name;
        }

        #endregion

        #region Color Extensions

        /// <summary>
        /// Weighted sum of the channels with the Rec. 709 coefficients, scaled to 0 to 1; for
        /// example white gives 1.0 and pure green (0, 255, 0) gives 0.7152.
        /// </summary>
        public static double GetLuminance(this Color color)
        {
            return (0.2126 * color.R + 0.7152 * color.G + 0.0722 * color.B) / 255.0;
        }

        #endregion

        #region Database DataSet/DataTable/DataColumn helper extensions

        /// <summary>
        /// Serializes the anonymous object built by GetValues, so the JSON field names are exactly
        /// the property names of those anonymous types.
        /// </summary>
        public static string SerializeToJSON(this DataSourceManager dsMan)
        {
            var sr = new JavaScriptSerializer();
            var values = dsMan.GetValues();
            return sr.Serialize(values);
        }

        /// <summary>
        /// DataManager is true here and false for the DataSet overload, so the client can tell
        /// which kind of source a schema came from.
        /// </summary>
        public static object GetValues(this DataSourceManager dsMan) => new
        {
            Tables = dsMan.DataTables.Select(t => t.GetValues()).ToArray(),
            Relations = dsMan.DataRelations.Select(r => new RelationInfo(r)).ToArray(),
            DataManager = true
        };

        /// <summary>
        /// Columns are sorted by name through a dynamic read of the anonymous ColumnName property,
        /// using the default string comparer, so the column order in the JSON does not follow the
        /// table.
        /// </summary>
        public static object GetValues(this DataTableInfo tableInfo) => new
        {
            tableInfo.TableName,
            Columns = tableInfo.Columns.Select(c => c.GetValues())
                .OrderBy(col => ((dynamic)col).ColumnName)
                .ToArray(),
            ChildRelations = tableInfo.ChildRelations.Select(r => new RelationInfo(r)).ToArray()
        };

        /// <summary>
        /// Same shape as the DataColumn overload, so the client reads columns the same way from
        /// either source.
        /// </summary>
        public static object GetValues(this DataColumnInfo colInf) => new
        {
            colInf.ColumnName,
            colInf.Caption,
            DataType = GetValues(colInf.DataType)
        };

        public static string SerializeToJSON(this DataSet dataSet)
        {
            var sr = new JavaScriptSerializer();
            var values = dataSet.GetValues();
            return sr.Serialize(values);
        }

        /// <summary>
        /// Tables come out sorted by name through the DataTableCollection overload, and relations
        /// through GetInfo.
        /// </summary>
        public static object GetValues(this DataSet dataSet) => new
        {
            Tables = dataSet.Tables.GetValues().ToArray(),
            Relations = dataSet.Relations.GetInfo().ToArray(),
            DataManager = false
        };

        /// <summary>
        /// Lazily wraps each relation; the collection is read when the result is enumerated, here
        /// by ToArray in the callers.
        /// </summary>
        public static IEnumerable<RelationInfo> GetInfo(this DataRelationCollection rels)
        {
            foreach (DataRelation relation in rels)
                yield return new RelationInfo(relation);
        } 

        /// <summary>
        /// Reduces a type to its namespace, short name and full name so the serializer never walks
        /// the Type object itself.
        /// </summary>
        public static object GetValues(this Type type) => new
        {
            type.Namespace,
            type.Name,
            FullName = type.FullName
        };

        public static object GetValues(this DataColumn column) => new 
        {
            column.ColumnName,
            column.Caption,
            DataType = GetValues(column.DataType)
        };

        public static IEnumerable<object> GetValues(this DataColumnCollection columns)
        {
            foreach (DataColumn column in columns)
                yield return GetValues(column);
        }

        /// <summary>
        /// Same shape as the DataTableInfo overload: columns sorted by name and child relations
        /// wrapped in RelationInfo.
        /// </summary>
        public static object GetValues(this DataTable table) => new
        {
            table.TableName,
            Columns = GetValues(table.Columns)
                .OrderBy(col => ((dynamic)col).ColumnName)
                .ToArray(),
            ChildRelations = GetInfo(table.ChildRelations).ToArray()
        };

		/// <summary>
		/// OfType drops nulls and the result is ordered by table name, so the JSON order does not
		/// depend on the order the tables were added.
		/// </summary>
		public static IEnumerable<object> GetValues(this DataTableCollection tables)
        {
            var orderedTables = tables
                .OfType<DataTable>()
				.OrderBy(tbl => tbl.TableName);

			foreach (DataTable table in orderedTables)
                yield return GetValues(table);
        }

        #endregion

        /// <summary>
        /// Maps a field dialog to the field type it edits.
        /// </summary>
        public static FieldType ToFieldType(this HTMLDialogType dialogType)
        {
            switch (dialogType)
            {
                case HTMLDialogType.MergeFieldDialog:
                    return FieldType.MergeField;

                case HTMLDialogType.NextIfFieldDialog:
                    return FieldType.NextIfField;

                case HTMLDialogType.IfFieldDialog:
                    return FieldType.IfField;

                case HTMLDialogType.IncludeTextFieldDialog:
                    return FieldType.IncludeTextField;

                case HTMLDialogType.DateFieldDialog:
                    return FieldType.DateField;
            }

            // Any dialog not listed above falls back to MergeField.
            return FieldType.MergeField;
        }

        /// <summary>
        /// Reinterprets the numeric value as BinaryStreamType and reports whether it is a defined
        /// member of that enum, so the answer depends only on shared numeric values, not on names.
        /// </summary>
        public static bool IsBinary(this StreamType streamType)
        {
            IEnumerable<NorvoZo.BinaryStreamType> enumValues = Enum.GetValues(typeof(NorvoZo.BinaryStreamType)).OfType<NorvoZo.BinaryStreamType>();
            Boolean result = enumValues.Contains((NorvoZo.BinaryStreamType)streamType);
            return result;
        }

        /// <summary>
        /// An enum variable can hold any integer through a cast; this reports whether the value is
        /// one of the named StreamType members.
        /// </summary>
        public static bool Exists(this StreamType streamType)
        {
            IEnumerable<StreamType> enumValues = Enum.GetValues(typeof(StreamType)).OfType<StreamType>();
            Boolean result = enumValues.Contains(streamType);
            return result;
        }

        // Clipboard

        public static ClipboardFormat ToClipboardFormat(this ClipboardFormatButton btnID, ClipboardFormat[] possibleFormats)
        {
            // For formatted text the first available format wins in the order Html, Rtf, Xml; for
            // images Png beats Bitmap; if none is offered the method ends with Unknown.
            switch (btnID)
            {
                case ClipboardFormatButton.FormattedText:
                    if (possibleFormats.Contains(ClipboardFormat.Html))
                        return ClipboardFormat.Html;

                    if (possibleFormats.Contains(ClipboardFormat.Rtf))
                        return ClipboardFormat.Rtf;

                    if (possibleFormats.Contains(ClipboardFormat.Xml))
                        return ClipboardFormat.Xml;

                    break;

                case ClipboardFormatButton.UnformattedText:
                    return ClipboardFormat.Text;

                case ClipboardFormatButton.Image:
                    if (possibleFormats.Contains(ClipboardFormat.Png))
                        return ClipboardFormat.Png;

                    if (possibleFormats.Contains(ClipboardFormat.Bitmap))
                        return ClipboardFormat.Bitmap;

                    break;

                case ClipboardFormatButton.TextFrame:
                    return ClipboardFormat.NorvoZo_TextFrame;

                case ClipboardFormatButton.Chart:
                    return ClipboardFormat.NorvoZo_Chart;

                case ClipboardFormatButton.Barcode:
                    return ClipboardFormat.NorvoZo_Barcode;

                case ClipboardFormatButton.Drawing:
                    return ClipboardFormat.NorvoZo_Drawing;

                default:
                    {
                        System.Console.WriteLine(
                            "ToClipboardFormat(): Unknown button id \"" + btnID.ToString()
                            + "\".");
                        break;
                    }
            }

            // Reached when a preferred format was not offered or the button is unknown; for an
            // unknown button a line is also written to the console first.
            return ClipboardFormat.Unknown;
        }

        /// <summary>Makes sure the maximum length is long enough to hold the specified barcode text.</summary>
		public static void SetText(this TXBarcodeControl barcode, string text)
        {
            // Example: with a maximum of 20 and a minimum of 1, a 25-character text throws and a
            // 12-character text passes.
            int maxLen = TXBarcodeControl.GetMaximumTextLength(barcode.BarcodeType);
            int minLen = TXBarcodeControl.GetMinimumTextLength(barcode.BarcodeType);

            if (maxLen < text.Length || minLen > text.Length)
            {
                throw new Exception("Data length not suitable for barcode type " + barcode.BarcodeType.ToString()
                    + ". Text length: " + text.Length.ToString() + ", must be between " + minLen.ToString() + " and " + maxLen.ToString() + ".");
            }

            // The upper text length is only ever raised, never lowered; for example 10 becomes 12
            // for a 12-character text.
            if (barcode.UpperTextLength < text.Length)
                barcode.UpperTextLength = text.Length;

            barcode.Text = text;
        }

        #region DataSet

        /// <summary>
        /// Creates the relation with an empty name.
        /// </summary>
        public static bool AddDataRelation(this DataSet dataSet, string mainTableName,
            string mainColName, string childTableName, string childColName)
        {
            return AddDataRelation(dataSet, "", mainTableName, mainColName,
                childTableName, childColName);
        }

        /// <summary>
        /// Registers a data relation between the specified columns in the specified tables
		/// in the specified DataSet.
        /// </summary>
		/// <returns>True(success)/false(failure).</returns>
        public static bool AddDataRelation(this DataSet dataSet, string relationName,
            string mainTableName, string mainColName, string childTableName, string childColName)
        {
            // Missing tables are reported as false before anything is built, so no partial
            // relation is left behind.
            if (!dataSet.Tables.Contains(mainTableName))
                return false;

            if (!dataSet.Tables.Contains(childTableName))
                return false;

            try
            {
                // Passing false means no unique or foreign key constraints are created, so
                // existing rows that do not match do not stop the relation from being added.
                var dataRelation = new DataRelation(relationName,
                    dataSet.Tables[mainTableName].Columns[mainColName],
                    dataSet.Tables[childTableName].Columns[childColName], false);
                
                dataSet.Relations.Add(dataRelation);
            }
            catch (ArgumentNullException)
            {
                return false; // A column was not found.
            }
            catch (ArgumentException)
            {
                return true; // Apparently already exists.
            }
            catch
            {
                // For any other failure the relation name is removed in case it was partly
                // registered, and errors from that cleanup are ignored.
                try
                {
                    dataSet.Relations.Remove(relationName);
                }
                catch
                {
                }

                return false;
            }

            return true; // success
        }

        /// <summary>Remove data relationship from the DataSet.</summary>
        public static bool RemoveDataRelation(this DataSet dataSet, string name)
        {
            // Returns false for an unknown name instead of letting Remove throw.
            if (!dataSet.Relations.Contains(name))
                return false;

            dataSet.Relations.Remove(name);
            return true;
        }

        #endregion

        #region TextField properties extensions

        /// <summary>
        /// Wraps the field in the typed class its type name calls for and returns that overload's
        /// {FieldType, Details} object; GetFieldType returns -1 for null, so a null field reaches
        /// the default branch safely.
        /// </summary>
        public static object GetDetails(this ApplicationField appField)
        {
            switch (GetFieldType(appField))
            {
                case FieldType.MergeField:
                    return GetDetails(new NorvoZo.DocumentServer.Fields.MergeField(appField));

                case FieldType.IfField:
                    return GetDetails(new NorvoZo.DocumentServer.Fields.IfField(appField));

                case FieldType.IncludeTextField:
                    return GetDetails(new IncludeText(appField));

                case FieldType.DateField:
                    return GetDetails(new NorvoZo.DocumentServer.Fields.DateField(appField));

                case FieldType.NextField:
                    return GetDetails(new NorvoZo.DocumentServer.Fields.NextField(appField));

                case FieldType.NextIfField:
                    return GetDetails(new NorvoZo.DocumentServer.Fields.NextIfField(appField));

                // Unrecognized fields get a null FieldType and only their raw type name and
                // parameters, or null details when the field itself is null.
                default:
                    return new { FieldType = (object)null, Details = appField == null ? null : (object)new
                    {
                        appField.TypeName, appField.Parameters
                    } };
            }
        }

        /// <summary>
        /// Each GetDetails overload returns the same two-property shape, FieldType plus a Details
        /// object, and only the listed properties differ between field kinds.
        /// </summary>
        public static object GetDetails(this MergeField field)
        {            
            return new
            {
                FieldType = FieldType.MergeField,
                Details = new
                {
                    field.DateTimeFormat,
                    field.Name,
                    field.NumericFormat,
                    field.Text,
                    field.TextAfter,
                    field.TextBefore,
                    field.TextFormat,
                    field.PreserveFormatting,
                    field.TypeName
                }
            };
        }

        public static object GetDetails(this IfField field)
        {
            return new
            {
                FieldType = FieldType.IfField,
                Details = new
                {
                    field.Expression1,
                    field.Expression2,
                    field.FalseText,
                    field.FieldValue,
                    field.Operator,
                    field.Text,
                    field.TrueText,
                    field.TypeName
                }
            };
        }

        public static object GetDetails(this IncludeText field)
        {
            return new
            {
                FieldType = FieldType.IncludeTextField,
                Details = new
                {
                    field.Bookmark,
                    field.Filename,
                    field.TextFormat,
                    field.PreserveFormatting,
                    field.TypeName
                }
            };
        }

        public static object GetDetails(this NorvoZo.DocumentServer.Fields.DateField field)
        {
            return new
            {
                FieldType = FieldType.DateField,
                Details = new
                {
                    field.Format,
                    field.Text,
                    field.PreserveFormatting,
                    field.TypeName
                }
            };
        }

        public static object GetDetails(this NextIfField field)
        {
            return new
            {
                FieldType = FieldType.NextIfField,
                Details = new
                {
                    field.Expression1,
                    field.Expression2,
                    field.FieldValue,
                    field.Operator,
                    field.Result,
                    field.TypeName
                }
            };
        }

        public static object GetDetails(this NorvoZo.DocumentServer.Fields.NextField field)
        {
            return new
            {
                FieldType = FieldType.NextField,
                Details = new
                {
                    field.TypeName
                }
            };
        }        

        /// <summary>
        /// True for every recognized field type except NEXT; null or unrecognized fields map to -1
        /// and have no dialog.
        /// </summary>
        public static bool HasDialog(this ApplicationField field)
        {
            FieldType type = GetFieldType(field);
            return (type != (FieldType)(-1) && type != FieldType.NextField);            
        }
        
        /// <summary>
        /// Classifies by the field's type name with an exact, case-sensitive match, so for example
        /// "mergefield" in lower case is not recognized.
        /// </summary>
        public static FieldType GetFieldType(this ApplicationField field)
        {
            if (field == null)
                return (FieldType)(-1);

            switch (field.TypeName)
            {
                case "MERGEFIELD":
                    return FieldType.MergeField;

                case "IF":
                    return FieldType.IfField;

                case "DATE":
                    return FieldType.DateField;

                case "INCLUDETEXT":
                    return FieldType.IncludeTextField;

                case "NEXT":
                    return FieldType.NextField;

                case "NEXTIF":
                    return FieldType.NextIfField;
            }

            // -1 is the value the other helpers here test for as "unknown field type"; it is not a
            // named FieldType member.
            return (FieldType)(-1);
        }

        #endregion

        #region Image data URL extensions

        /// <summary>
        /// Only Png, Jpeg and Svg have a prefix; Bmp, Gif and Icon throw NotSupportedException,
        /// which also stops ToImageDataURL for files with those extensions.
        /// </summary>
        public static string ToBase64DataURLPrefix(this KnownImageFormat fmt)
		{
			string s;

			switch (fmt)
            {
                case KnownImageFormat.Png:
                    s = "data:image/png;base64,";
                    break;
                case KnownImageFormat.Jpeg:
                    s = "data:image/jpeg;base64,";
                    break;
                case KnownImageFormat.Svg:
                    s = "data:image/svg+xml;base64,";
                    break;
                default:
                    throw new NotSupportedException(
                        string.Format(
                            "KnownImageFormat.ToBase64DataURLPrefix(): Image format \"{0}\" not yet considered."
                            , fmt));
            }

            return s;
        }

        /// <summary>
        /// Encodes the bitmap through GetBuffer with the given format and the value 75, then
        /// prepends the matching data URL prefix.
        /// </summary>
        private static string ToDataURL(this Bitmap image, KnownImageFormat fmt)
        {
            if (image == null)
                return null;
            
            string b64 = System.Convert.ToBase64String(image.GetBuffer(fmt, 75));

            var strBld = new StringBuilder();            
            strBld.Append(ToBase64DataURLPrefix(fmt));
            strBld.Append(b64);

            return strBld.ToString();
        }

        /// <summary>
        /// Path.GetExtension keeps the leading dot, and lower-casing makes the match
        /// case-insensitive; for example "Logo.JPG" gives Jpeg.
        /// </summary>
        public static KnownImageFormat ToKnownImageFormat(this string imageFileName)
        {
            string ext = Path.GetExtension(imageFileName);

            if (string.IsNullOrEmpty(ext))
                throw new ArgumentException(
                    "Extension string.ToKnownImageFormat(): Missing file extension.");

            // A file name without an extension has already thrown above, so this switch only sees
            // non-empty extensions.
            switch (ext.ToLowerInvariant())
            {
                case ".png":
                    return KnownImageFormat.Png;

                case ".bmp":
                    return KnownImageFormat.Bmp;

                case ".jpeg":
                case ".jpg":
                    return KnownImageFormat.Jpeg;

                case ".ico":
                    return KnownImageFormat.Icon;

                case ".gif":
                    return KnownImageFormat.Gif;

                case ".svg":
                    return KnownImageFormat.Svg;
            }

            throw new ArgumentException(
                "Extension string.ToKnownImageFormat(): Unknown image file extension \"" + ext + "\".");
        }

        /// <summary>
        /// Svg has no System.Drawing equivalent and throws here.
        /// </summary>
        public static ImageFormat ToImageFormat(this KnownImageFormat fmt)
        {
			ImageFormat sfmt;

			switch (fmt)
            {
                case KnownImageFormat.Png:
                    sfmt = ImageFormat.Png;
                    break;
                case KnownImageFormat.Jpeg:
                    sfmt = ImageFormat.Jpeg;
                    break;
                case KnownImageFormat.Gif:
                    sfmt = ImageFormat.Gif;
                    break;
                case KnownImageFormat.Icon:
                    sfmt = ImageFormat.Icon;
                    break;
                case KnownImageFormat.Bmp:
                    sfmt = ImageFormat.Bmp;
                    break;
                default:
                    throw new NotSupportedException(
                        string.Format(
                            "Extension KnownImageFormat.ToSystemDrawingImaging(): Image format \"{0}\" not yet considered."
                            , fmt));
            }

            return sfmt;
        }

        public static string ToImageDataURL(this string imageFileName
            , ImageProvider.ImageKind size = ImageProvider.ImageKind._16x16
            , System.Globalization.CultureInfo uiCulture = null)
        {
            // uiCulture is only passed on in this branch; the resource path below does not use it.
            if (string.IsNullOrEmpty(Path.GetExtension(imageFileName)))
                return ToImageProviderDataURL(imageFileName, size, uiCulture);

            KnownImageFormat fmt = ToKnownImageFormat(imageFileName);

            // Example: "save.png" at 16x16 reads the resource "Images.small_32bit.save.png".
            byte[] buffer = EditorBridge.GetProcessResourceBytes(
                "Images." + ToInternalImageDirectory(size) + "." + imageFileName);

            if (buffer == null || buffer.Length == 0)
            {
                // A missing or empty resource returns whatever the image provider returns for an
                // ID it does not know, instead of an empty string or an exception.
                return ToImageProviderDataURL("TXITEM_THIS_DEFINITELY_DOES_NOT_EXIST", size);
            }

            var strBuf = new StringBuilder();
            strBuf.Append(ToBase64DataURLPrefix(fmt));
            strBuf.Append(System.Convert.ToBase64String(buffer));            
            return strBuf.ToString();
        }

        /// <summary>
        /// The provider returns SVG text, which is encoded to UTF-8 bytes and then base64, so the
        /// result is always an SVG data URL.
        /// </summary>
        public static string ToImageProviderDataURL(this string imageID
            , ImageProvider.ImageKind size
            , System.Globalization.CultureInfo uiCulture = null)
        {
            string sBase64;
            var strBld = new StringBuilder();

            // We only have SVG images in the image provider:
            strBld.Append("data:image/svg+xml;base64,");

            // The culture overload is used only when a culture is given; otherwise the provider's
            // own default applies.
            if (uiCulture != null)
                sBase64 = ImageProvider.GetSVG(imageID, size, uiCulture);
            else
                sBase64 = ImageProvider.GetSVG(imageID, size);

            // sBase64 holds raw SVG text until this line and the base64 form after it.
            sBase64 = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(sBase64));
            strBld.Append(sBase64);
            return strBld.ToString();
        }

        /// <summary>
        /// Only 16x16 and 32x32 have resource folders; any other size throws ArgumentException.
        /// </summary>
        public static string ToInternalImageDirectory(this ImageProvider.ImageKind size)
        {
            string imgDir;

            if (size == ImageProvider.ImageKind._16x16)
                imgDir = "small_32bit";
            else if (size == ImageProvider.ImageKind._32x32)
                imgDir = "large_32bit";
            else
                throw new ArgumentException(
                    string.Format(
                        "Extension ImageKind.ToInternalImageDirectory(): Unsupported image size \"{0}\"."
                        , size));

            return imgDir;
        }

        #endregion

        /// <summary>
        /// Example: "Hello" gives "hello"; null, "", and text that already starts with a lower-case
        /// letter are returned unchanged. char.ToLower uses the current culture.
        /// </summary>
        internal static string FirstCharToLowerCase(this string text)
        {
            if (!string.IsNullOrEmpty(text) && char.IsUpper(text[0]))
                return char.ToLower(text[0]) + text.Substring(1);

            return text;
        }

        #region Generic ServerObteZo text operations

        /// <summary>
        /// Copies the text parts into an array, skipping nulls and items that are not
        /// IFormattedText.
        /// </summary>
        public static IFormattedText[] GetTextPartArray(this ServerObteZo tx)
        {
            return tx.TextParts.OfType<IFormattedText>().ToArray();
        }

        /// <summary>
        /// Lazy filter over GetComments that keeps only comments whose Active flag is set.
        /// </summary>
        public static IEnumerable<CommentedText> GetActiveComments(this IFormattedText textPart)
        {
            return textPart.GetComments().Where(c => c.Active);
        }

        public static IEnumerable<CommentedText> GetComments(this IFormattedText textPart)
        {
            return textPart.Comments.OfType<CommentedText>();
        }

        public static IEnumerable<TrackedChange> GetTrackedChanges(this IFormattedText textPart)
        {
            return textPart.TrackedChanges.OfType<TrackedChange>();
        }

        /// <summary>
        /// The checks run in order, so a text part that satisfies more than one test gets the first
        /// kind that matches; anything else is Unknown.
        /// </summary>
        public static TextPartKind GetTextPartType(this IFormattedText textPart)
        {
            if (textPart is MainText || textPart is TextViewGenerator)
                return TextPartKind.MainText;

            if (textPart is HeaderFooter)
                return TextPartKind.HeaderFooter;

            if (textPart is TextFrame)
                return TextPartKind.TextFrame;

            return TextPartKind.Unknown;
        }

        #endregion

        /// <summary>
        /// Only one component is set, depending on the scroll direction; any other orientation
        /// value gives (0, 0).
        /// </summary>
        public static Point GetScrollDelta(this ViewChangedEventArgs args)
        {
            Point scrDelta = new Point(0, 0);

            switch (args.ScrollOrientation)
            {
                case ScrollOrientation.HorizontalScroll:
                    scrDelta.X = args.ScrollDistance;
                    break;

                case ScrollOrientation.VerticalScroll:
                    scrDelta.Y = args.ScrollDistance;
                    break;
            }

            return scrDelta;
        }

        #region Selection and Fields

        /// <summary>
        /// Makes every form field fully inside the selection editable and deletable; fields only
        /// partly covered stay as they are.
        /// </summary>
        public static void UnlockSelectedTextFields(this IFormattedText textPart)
        {
            foreach (TextField field in textPart.GetSelectedTextFields())
            {
                field.Editable = true;
                field.Deleteable = true;
            }
        }

        /// <summary>
        /// Collects form fields that lie within the current selection; a field is included only if
        /// it starts at least one position after the selection start.
        /// </summary>
        public static TextField[] GetSelectedTextFields(this IFormattedText textPart)
        {
            List<TextField> selFields = new List<TextField>();
            int fldEnd;
            int selStart = textPart.Selection.Start;
            int selEnd = textPart.Selection.Start + textPart.Selection.Length;

            foreach (TextField field in textPart.GetTextFields(TextFieldType.AnyFormField))
            {
                // fldEnd is the position of the field's last character, while selEnd is the
                // selection start plus its length.
                fldEnd = field.Start + field.Length - 1;

                // Example: selection start 10, length 5 gives selEnd 15; a field at Start 11 with
                // Length 3 has fldEnd 13, so 11 >= 11 and 13 <= 15 include it, while a field at
                // Start 10 is excluded.
                if (field.Start >= (selStart + 1) && fldEnd <= selEnd)
                    selFields.Add(field);
            }

            return selFields.ToArray();
        }

        /// <summary>Returns a collection containing the application fields.</summary>
		public static IEnumerable<ApplicationField> GetApplicationFields(this IFormattedText textPart)
		{
			// Asks only for application fields, then OfType narrows the result to the
			// ApplicationField type.
			var textFields = textPart.GetTextFields(TextFieldType.ApplicationField);

			return textFields.OfType<ApplicationField>();
		}

        /// <summary>Returns all text fields, covering all types of text fields.</summary>
        public static TextField[] GetTextFieldArray(this IFormattedText textPart)
        {
            // TextFieldType.All requests every kind of field; the array is a snapshot, so later
            // document changes do not affect it.
            var textFields = textPart.GetTextFields(TextFieldType.All);
            return textFields.OfType<TextField>().ToArray();
        }

        public static SubTextPart[] GetSubTextPartArray(this IFormattedText textPart)
        {
            return textPart.SubTextParts.OfType<SubTextPart>().ToArray();
        }

        #endregion
        
        #region Reflection Extensions

        /// <summary>
        /// Public instance or static methods only, matched by exact parameter types; obj must not
        /// be null because GetType is called on it.
        /// </summary>
        public static bool HasMethod(this object obj, string methodName,
            Type[] types)
        {
            return obj.GetType().GetMethod(methodName, types) != null;
        }

        public static bool HasParameterlessMethod(this object obj, string methodName)
        {
            return HasMethod(obj, methodName, Type.EmptyTypes);
        }

        /// <summary>
        /// Throws MethodAccessException when no public method matches the name and parameter types;
        /// exceptions thrown by the invoked method arrive wrapped in TargetInvocationException.
        /// </summary>
        public static object CallMethod(this object obj, string methodName,
            Type[] types, params object[] parameters)
        {
            Type type = obj.GetType();
            System.Reflection.MethodInfo methodInfo = type.GetMethod(methodName, types);

            if (methodInfo == null)
                throw new MethodAccessException(string.Format(
                    "Method \"{0}\" not found on type \"{1}\".", methodName, type.Name));

            return methodInfo.Invoke(obj, parameters);
        }
        
        public static object CallParameterlessMethod(this object obj, string methodName)
        {
            return CallMethod(obj, methodName, Type.EmptyTypes, new object[] { });
        }

        /// <summary>
        /// Unlike the method helpers, this finds non-public instance properties as well, but not
        /// static ones; a missing property throws MethodAccessException.
        /// </summary>
        public static object GetPropertyValue(this object obj, string propertyName)
        {
            Type type = obj.GetType();
            System.Reflection.PropertyInfo propertyInfo = type.GetProperty(propertyName,
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.NonPublic);

            if (propertyInfo == null)
                throw new MethodAccessException(string.Format(
                    "Property \"{0}\" not found on type \"{1}\".", propertyName, type.Name));

            return propertyInfo.GetValue(obj);
        }

        /// <summary>
        /// Looks up an enum member by its exact, case-sensitive name; for example
        /// "Png".ToEnumValue&lt;KnownImageFormat&gt;() gives KnownImageFormat.Png.
        /// </summary>
        public static T ToEnumValue<T>(this string valueName, bool bThrow = false)
            where T : struct, IComparable, IFormattable, IConvertible
        {
            Type enumType = typeof(T);

            if (!enumType.IsEnum)
                throw new ArgumentException("T must be an enumerated type.");

            // Enum.GetValues lists each defined member, so names of flag combinations never match.
            var enumValues = Enum.GetValues(enumType).Cast<T>();

            if (bThrow && !enumValues.Any(v => v.ToString() == valueName))
                throw new KeyNotFoundException();

            // When no name matches and bThrow is false, the result is default(T), the value 0,
            // whether or not 0 is a defined member.
            return enumValues.FirstOrDefault(v => v.ToString() == valueName);
        }

        #endregion
        
        /// <summary>
        /// Lazy, typed view of the document targets that skips nulls.
        /// </summary>
        public static IEnumerable<DocumentTarget> GetDocumentTargets(this TextViewGenerator tx)
        {
            return tx.DocumentTargets.OfType<DocumentTarget>();
        }

        /// <summary>
        /// An exception counts as coming from the editor if it is one of the two editor exception
        /// types or if its message contains a code of the shape the pattern describes.
        /// </summary>
        internal static bool IsTxException(this Exception exc)
        {
            // The pattern matches anywhere in the message: an opening parenthesis, one or two
            // digits, a hyphen, four hex digits and a closing parenthesis, for example
            // "(12-0A3F)".
            return exc is FilterException
                || exc is TextEditorException
                || System.Text.RegularExpressions.Regex.Match(exc.Message, @"\([0-9]?[0-9]-[0-9a-fA-F][0-9a-fA-F][0-9a-fA-F][0-9a-fA-F]\)").Success;
        }

        #region Table extensions

        /// <summary>
        /// Cell indexes are 1-based, so (1, 1) is the top-left cell and its start is taken as the
        /// table's start.
        /// </summary>
        internal static int Start(this Table table)
        {
            TableCell firstCell = table.Cells.GetItem(1, 1);            
            return firstCell.Start;
        }

        /// <summary>
        /// Measures from the first cell's start to the end of the bottom-right cell.
        /// </summary>
        internal static int Length(this Table table)
        {
            int minStart = table.Start();
    
            TableCell lastCell = table.Cells.GetItem(table.Rows.Count, table.Columns.Count);            
            // Example: the table starts at 100 and the last cell starts at 180 with length 6, so
            // the length is 180 + 6 - 100 = 86.
            int maxLenPlusStart = lastCell.Start + lastCell.Length - minStart;
            return maxLenPlusStart;
        }

        #endregion
    
        /// <summary>
        /// Deferred like Select: the selector runs again on each enumeration.
        /// </summary>
        public static IEnumerable<TResult> SelectNotNull<TSource, TResult>(this IEnumerable<TSource> source,
            Func<TSource, TResult> selector)
        {
            // For a non-nullable value type TResult the null test is always true, so every result
            // is kept; only reference and nullable results are filtered.
            return source.Select(selector).Where(o => o != null);
        }
    }
}
