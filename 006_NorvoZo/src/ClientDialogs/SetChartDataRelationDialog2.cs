/*
 * Lets the client choose the chart, chart area and series names for a chart frame, alongside a
 * description of the data tables. InvokeClientDialog reads the current names through GetChartNames
 * and sends them with the data source values. ApplyDialogState stores the client's names when the
 * dialog is accepted, and ApplyChartNames then writes them into the chart. The names start empty,
 * so ApplyChartNames called before an accepted result writes empty names.
 */
using System;
using System.Collections.Generic;
using App.Overlays;
using NorvoZo.DataVisualization;
using System.Windows.Forms.DataVisualization.Charting;
using NorvoZo.DocumentServer.DataSources;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Client.Dialogs;

namespace ClientDialogs
{
	internal class SetChartDataRelationDialog2 : ClientDialog
	{
		#region Properties
		private readonly ChartFrame m_chartFrame;

		private string m_chartName;
		public string ChartName
		{
			get { return m_chartName; }
			private set { m_chartName = value; }
		}

		private string m_chartAreaName;
		public string ChartAreaName
		{
			get { return m_chartAreaName; }
			private set { m_chartAreaName = value; }
		}

		private string m_seriesName;
		public string SeriesName
		{
			get { return m_seriesName; }
			private set { m_seriesName = value; }
		}

		private readonly NorvoZo.DocumentServer.DataSources.DataSourceManager m_dataSourceManager;
		#endregion

		#region public methods
		public SetChartDataRelationDialog2(EditorBridge editorBridge, ChartFrame chartFrame, DataSourceManager dataSourceMan) :
			base((CommandSender)editorBridge, HTMLDialogType.SetChartDataRelationDialog)
		{
			m_chartFrame = chartFrame;
			m_dataSourceManager = dataSourceMan;

			this.ChartAreaName = this.SeriesName = this.ChartName = "";
		}

		public void ApplyChartNames()
		{
			// The frame's chart must be a Chart with at least one area and one series, because
			// index 0 is used below without checks.
			Chart chart = m_chartFrame.Chart as Chart;

			m_chartFrame.Name = ChartName;

			// only leave one series and one chartarea
			while (chart.ChartAreas.Count > 1)
				chart.ChartAreas.RemoveAt(chart.ChartAreas.Count - 1);
			// The loop above removes from the end, so the original first area survives and is
			// renamed, not replaced; the same holds for the series.
			chart.ChartAreas[0].Name = ChartAreaName;

			while (chart.Series.Count > 1)
				chart.Series.RemoveAt(chart.Series.Count - 1);
			chart.Series[0].Name = SeriesName;

			// set AxisLabel of chart series to given value
			// this is needed for the datapoints of the series to be grouped with master and child tables.
			foreach (DataPoint dp in chart.Series[0].Points)
				dp.AxisLabel = ChartAreaName;

			m_chartFrame.Refresh();
		}
		#endregion

		protected override void ApplyDialogState(Dictionary<string, object> data)
		{
			try
			{
				DialogResult = (bool)data["dialogResult"];
				if (DialogResult)
				{
					ChartName = (string)data["chartName"];
					ChartAreaName = (string)data["chartAreaName"];
					SeriesName = (string)data["seriesName"];
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// The outputs can be partly filled. All three stay empty if the chart lacks areas or
		/// series, or if the master table has no child tables. If either the chart name or the area
		/// name is empty, those two are returned without a series. Otherwise the series is the
		/// first one, in collection order, whose ChartArea matches the first area's name, ignoring
		/// case.
		/// </summary>
		private void GetChartNames(out string chartName, out string areaName, out string seriesName)
		{
			chartName = "";
			areaName = "";
			seriesName = "";

			Chart chart = m_chartFrame.Chart as Chart;

			if (chart.ChartAreas.Count == 0 || chart.Series.Count == 0)
			{
				return;
			}

			var chartArea = chart.ChartAreas[0];

			if (m_dataSourceManager.MasterDataTableInfo.ChildTables.Count == 0)
			{
				return;
			}

			chartName = m_chartFrame.Name;
			areaName = chartArea.Name;
			if (chartName == string.Empty || areaName == string.Empty)
			{
				return;
			}

			// get the first series in the chartarea
			foreach(var series in chart.Series)
			{
				if (series.ChartArea.Equals(chartArea.Name, StringComparison.OrdinalIgnoreCase))
				{
					seriesName = series.Name;
					return;
				}
			}
		}

		protected override void InvokeClientDialog()
		{
			string chartName, chartAreaName, seriesName;
			GetChartNames(out chartName, out chartAreaName, out seriesName);

			var dialogState = new
			{
				dataSource = NorvoZo.Web.Server.Process.Client.Dialogs.Extensions.GetValues(m_dataSourceManager),
				manifold = new { chartName, chartAreaName, seriesName }
			};

			InvokeClientDialog(dialogState);
		}

	}
}
