namespace NorvoZo.DataVisualization
{
    using System;

    /// <summary>
    /// The data of the chart events: the chart frame with an id in a text part of a document,
    /// and the chart shown in it.
    /// </summary>
    public class ChartEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;
        private readonly object m_chart;

        internal ChartEventArgs(ObteZoCore tx, TextPart textPart, int id, object chart)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
            m_chart = chart;
        }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public ChartFrame ChartFrame
        {
            get { return m_tx == null ? null : (m_tx.FindFrame(m_id) as ChartFrame ?? new ChartFrame(m_tx, m_tx.ᜀ(), m_id, m_chart)); }
        }
    }

    public delegate void ChartEventHandler(object sender, ChartEventArgs e);

    /// <summary>
    /// The data of the barcode events: the barcode frame with an id in a text part of a
    /// document, and the barcode shown in it.
    /// </summary>
    public class BarcodeEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;
        private readonly object m_barcode;

        internal BarcodeEventArgs(ObteZoCore tx, TextPart textPart, int id, object barcode)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
            m_barcode = barcode;
        }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public BarcodeFrame BarcodeFrame
        {
            get { return m_tx == null ? null : (m_tx.FindFrame(m_id) as BarcodeFrame ?? new BarcodeFrame(m_tx, m_tx.ᜀ(), m_id, m_barcode)); }
        }
    }

    public delegate void BarcodeEventHandler(object sender, BarcodeEventArgs e);

    /// <summary>
    /// The data of the drawing events: the drawing frame with an id in a text part of a
    /// document, and the drawing shown in it.
    /// </summary>
    public class DrawingEventArgs : EventArgs
    {
        private readonly ObteZoCore m_tx;
        private readonly TextPart m_textPart;
        private readonly int m_id;
        private readonly object m_drawing;

        internal DrawingEventArgs(ObteZoCore tx, TextPart textPart, int id, object drawing)
        {
            m_tx = tx;
            m_textPart = textPart;
            m_id = id;
            m_drawing = drawing;
        }

        public TextPart TextPart
        {
            get { return m_textPart; }
        }

        public DrawingFrame DrawingFrame
        {
            get { return m_tx == null ? null : (m_tx.FindFrame(m_id) as DrawingFrame ?? new DrawingFrame(m_tx, m_textPart, m_id, m_drawing)); }
        }
    }

    public delegate void DrawingEventHandler(object sender, DrawingEventArgs e);
}
