// Engine stand-in: frames (charts, barcodes) embedded in the document, and the kernel's data
// object ᝎ that holds what a frame shows. The core keeps each inserted frame under an id.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms.DataVisualization.Charting;
using NorvoZo.Barcode;

namespace NorvoZo
{
    /// <summary>
    /// A frame in the document. wa is the id the core gave it when it was inserted (0 before).
    /// </summary>
    public abstract partial class FrameBase
    {
        internal int wa;
        internal ObteZoCore m_tx;
        internal ᜀ.ᝡ m_kernelText;

        protected FrameBase()
        {
        }

        internal FrameBase(ObteZoCore tx, ᜀ.ᝡ kernelText, int id)
        {
            m_tx = tx;
            m_kernelText = kernelText;
            wa = id;
        }

        /// <summary>
        /// The kernel object kind of the frame.
        /// </summary>
        internal abstract ᜀ.ᝃ ObjectKind { get; }

        public int ID
        {
            get { return wa; }
        }

        public string Name { get; set; }

        public FrameInsertionMode InsertionMode
        {
            get { return Record != null ? (FrameInsertionMode)Record.InsertionMode : m_insertionMode; }
            set
            {
                m_insertionMode = value;
                if (Record != null)
                    Record.InsertionMode = (int)value;
            }
        }
        private FrameInsertionMode m_insertionMode = FrameInsertionMode.AsCharacter;

        public int TextPosition
        {
            get { return Record != null ? Record.TextPosition : -1; }
        }

        internal ObteZoCore.EngineObject Record
        {
            get
            {
                ObteZoCore.EngineObject o = null;
                if (m_tx != null)
                    m_tx.m_objects.TryGetValue(wa, out o);
                return o;
            }
        }

        /// <summary>
        /// Inserts the frame with the data object obj into the document of core and keeps the id
        /// it gets. Answers false when the core refused it.
        /// </summary>
        internal bool ᜀ(ObteZoCore core, ᜀ.ᝡ kernelText, int insertionMode, int textPosition, Point location, int angle, int zoom, IntPtr obj)
        {
            int id = core.InsertObject((int)ObjectKind, obj, insertionMode, textPosition, location);
            if (id == 0)
                return false;
            m_tx = core;
            m_kernelText = kernelText;
            wa = id;
            m_insertionMode = (FrameInsertionMode)insertionMode;
            return true;
        }
    }
}

namespace NorvoZo.DataVisualization
{
    /// <summary>
    /// A frame that shows a chart.
    /// </summary>
    public partial class ChartFrame : FrameBase
    {
        private Chart m_chart;

        public ChartFrame(Chart chart)
        {
            m_chart = chart;
        }

        internal ChartFrame(ObteZoCore tx, ᜀ.ᝡ kernelText, int id, object chart)
            : base(tx, kernelText, id)
        {
            m_chart = chart as Chart;
        }

        internal override ᜀ.ᝃ ObjectKind
        {
            get { return global::ᜀ.ᝃ.ᜇ; }
        }

        public Chart Chart
        {
            get { return m_chart; }
        }
    }

    /// <summary>
    /// A frame that shows a barcode.
    /// </summary>
    public partial class BarcodeFrame : FrameBase
    {
        private TXBarcodeControl m_barcode;

        public BarcodeFrame(TXBarcodeControl barcode)
        {
            m_barcode = barcode;
        }

        internal BarcodeFrame(ObteZoCore tx, ᜀ.ᝡ kernelText, int id, object barcode)
            : base(tx, kernelText, id)
        {
            m_barcode = barcode as TXBarcodeControl;
        }

        internal override ᜀ.ᝃ ObjectKind
        {
            get { return global::ᜀ.ᝃ.ᜈ; }
        }

        public TXBarcodeControl Barcode
        {
            get { return m_barcode; }
        }
    }
}

namespace ᜂ
{
    /// <summary>
    /// The kernel's data object of a chart or barcode frame: pᜀ is what it shows, pᜁ the handle
    /// the kernel knows it by, Owner the collection that holds it.
    /// </summary>
    internal class ᝎ
    {
        private static readonly Dictionary<IntPtr, ᝎ> handles = new Dictionary<IntPtr, ᝎ>();
        private static int lastHandle;

        internal ᝎ(object source, NorvoZo.DataVisualization.ControlCollection owner)
        {
            pᜀ = source;
            Owner = owner;
            lock (handles)
            {
                pᜁ = new IntPtr(++lastHandle);
                handles.Add(pᜁ, this);
            }
        }

        internal static ᝎ FromHandle(IntPtr handle)
        {
            ᝎ data;
            lock (handles)
                return handles.TryGetValue(handle, out data) ? data : null;
        }

        internal NorvoZo.DataVisualization.ControlCollection Owner { get; private set; }

        internal object pᜀ { get; private set; }

        internal IntPtr pᜁ { get; private set; }

        /// <summary>
        /// Set while the object is being created or restored.
        /// </summary>
        internal bool pᜆ { get; set; }

        internal int pᜃ
        {
            get { return Size.Width; }
        }

        internal int pᜂ
        {
            get { return Size.Height; }
        }

        private Size Size
        {
            get
            {
                if (pᜀ is System.Windows.Forms.Control)
                    return ((System.Windows.Forms.Control)pᜀ).Size;
                if (pᜀ is TXBarcodeControl)
                    return ((TXBarcodeControl)pᜀ).Size;
                if (pᜀ is Image)
                    return ((Image)pᜀ).Size;
                return Size.Empty;
            }
        }

        /// <summary>
        /// Draws the object into rect.
        /// </summary>
        internal void ᜀ(Graphics g, Rectangle rect)
        {
            if (pᜀ is Chart)
                ((Chart)pᜀ).Printing.PrintPaint(g, rect);
            else if (pᜀ is TXBarcodeControl)
                ((TXBarcodeControl)pᜀ).Draw(g, rect);
            else if (pᜀ is Image)
                g.DrawImage((Image)pᜀ, rect);
        }

        /// <summary>
        /// Saves the object as an image.
        /// </summary>
        internal void ᜀ(Stream stream, ImageFormat format)
        {
            Size size = Size;
            using (Bitmap bmp = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height)))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    ᜀ(g, new Rectangle(Point.Empty, bmp.Size));
                }
                bmp.Save(stream, format);
            }
        }

        /// <summary>
        /// Writes the object's backup (its PNG image).
        /// </summary>
        internal void ᜁ(Stream stream)
        {
            ᜀ(stream, ImageFormat.Png);
        }

        /// <summary>
        /// Restores the object from a backup written by ᜁ.
        /// </summary>
        internal void ᜀ(MemoryStream stream)
        {
            pᜀ = new Bitmap(Image.FromStream(stream));
            pᜆ = false;
        }

        /// <summary>
        /// Prepares an empty object for a restore.
        /// </summary>
        internal void aac()
        {
            pᜆ = true;
        }

        /// <summary>
        /// Releases the handle.
        /// </summary>
        internal void aad()
        {
            lock (handles)
                handles.Remove(pᜁ);
        }
    }
}
