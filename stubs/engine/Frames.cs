// Engine stand-in: frames embedded in the document (text frames, images, signatures, charts,
// barcodes, drawings), and the kernel's data object ᝎ that holds what a chart or barcode frame
// shows. The core keeps each inserted frame under an id.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms.DataVisualization.Charting;
using NorvoZo.Barcode;
using NorvoZo.Drawing;

namespace NorvoZo
{
    /// <summary>
    /// A frame in the document. wa is the id the core gave it when it was inserted (0 before);
    /// a frame the core hands out for an id shares the stored frame's values.
    /// </summary>
    public partial class FrameBase
    {
        internal int wa;
        internal ObteZoCore m_tx;
        internal ᜀ.ᝡ m_kernelText;
        internal TextPart m_textPart = TextPart.MainText;
        internal FrameKind m_kind;
        internal EngineValues m_values = new EngineValues();

        protected FrameBase()
        {
            Moveable = true;
            Sizeable = true;
            InsertionMode = FrameInsertionMode.AsCharacter;
        }

        internal FrameBase(ObteZoCore tx, ᜀ.ᝡ kernelText, int id)
        {
            m_tx = tx;
            m_kernelText = kernelText;
            wa = id;
            ObteZoCore.EngineObject record = Record;
            if (record != null && record.Frame != null)
            {
                m_values = record.Frame.m_values;
                m_kind = record.Frame.m_kind;
            }
        }

        /// <summary>
        /// The frame with the id of the document tx.
        /// </summary>
        internal FrameBase(ObteZoCore tx, TextPart textPart, int id, FrameKind kind)
            : this(tx, tx.ᜀ(), id)
        {
            m_textPart = textPart;
            m_kind = kind;
        }

        /// <summary>
        /// The kernel object kind of the frame.
        /// </summary>
        internal virtual ᜀ.ᝃ ObjectKind
        {
            get { return (ᜀ.ᝃ)(0x0100 | (int)m_kind); }
        }

        /// <summary>
        /// The id the core gave the frame. The core keys its objects by it, so another id is
        /// refused.
        /// </summary>
        public int ID
        {
            get { return wa; }
            set
            {
                if (value != wa)
                    throw new InvalidOperationException("The frame's id is given by the document and can't be changed.");
            }
        }

        public string Name
        {
            get { return m_values.Get<string>(); }
            set { m_values.Set(value); }
        }

        /// <summary>
        /// Size in twips.
        /// </summary>
        public Size Size
        {
            get { return m_values.Get<Size>(); }
            set { m_values.Set(value); }
        }

        /// <summary>
        /// Location in twips, relative to the paragraph or the page the frame is anchored to.
        /// </summary>
        public Point Location
        {
            get { return m_values.Get<Point>(); }
            set { m_values.Set(value); }
        }

        public Rectangle Bounds
        {
            get { return new Rectangle(Location, Size); }
        }

        public HorizontalAlignment Alignment
        {
            get { return m_values.Get<HorizontalAlignment>(); }
            set { m_values.Set(value); }
        }

        public FrameInsertionMode InsertionMode
        {
            get { return m_values.Get<FrameInsertionMode>(); }
            set { m_values.Set(value); }
        }

        /// <summary>
        /// Distances to the text: left, top, right, bottom, in twips.
        /// </summary>
        public int[] TextDistances
        {
            get { return m_values.GetOr(new int[4]); }
            set { m_values.Set(value); }
        }

        public bool Moveable
        {
            get { return m_values.Get<bool>(); }
            set { m_values.Set(value); }
        }

        public bool Sizeable
        {
            get { return m_values.Get<bool>(); }
            set { m_values.Set(value); }
        }

        /// <summary>
        /// The text position the frame is anchored at, -1 when it is not in a document.
        /// </summary>
        public int TextPosition
        {
            get { return Record != null ? Record.TextPosition : -1; }
        }

        /// <summary>
        /// Moves the frame in the z-order of the document's frames.
        /// </summary>
        public bool ChangeZOrder(ZOrder zOrder)
        {
            return m_tx != null && m_tx.ChangeZOrder(wa, zOrder);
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
            Record.Frame = this;
            InsertionMode = (FrameInsertionMode)insertionMode;
            return true;
        }

        /// <summary>
        /// Inserts the frame into the document of core (frames without a data object).
        /// </summary>
        internal bool Insert(ObteZoCore core, FrameInsertionMode insertionMode, int textPosition)
        {
            return m_tx == null && ᜀ(core, core.ᜀ(), (int)insertionMode, textPosition, Location, 0, 100, IntPtr.Zero);
        }
    }

    /// <summary>
    /// A frame with its own text.
    /// </summary>
    public partial class TextFrame : FrameBase
    {
        private ObteZoCore m_content = new ObteZoCore();

        public TextFrame(Size size)
        {
            m_kind = FrameKind.TextFrame;
            Size = size;
            BackColor = Color.White;
            BorderColor = Color.Black;
            BorderWidth = 20;
            BorderStyle = FrameStyle.Single;
        }

        internal TextFrame(ObteZoCore tx, TextPart textPart, int id)
            : base(tx, textPart, id, FrameKind.TextFrame)
        {
            TextFrame stored = Record != null ? Record.Frame as TextFrame : null;
            if (stored != null)
                m_content = stored.m_content;
        }

        /// <summary>
        /// The selection in the frame's text.
        /// </summary>
        public Selection Selection
        {
            get { return m_content.Selection; }
            set { m_content.Selection = value; }
        }

        internal ObteZoCore Content
        {
            get { return m_content; }
        }

        public Color BackColor
        {
            get { return m_values.Get<Color>(); }
            set { m_values.Set(value); }
        }

        public Color BorderColor
        {
            get { return m_values.Get<Color>(); }
            set { m_values.Set(value); }
        }

        public FrameStyle BorderStyle
        {
            get { return m_values.Get<FrameStyle>(); }
            set { m_values.Set(value); }
        }

        /// <summary>
        /// Border width in twips.
        /// </summary>
        public int BorderWidth
        {
            get { return m_values.Get<int>(); }
            set { m_values.Set(value); }
        }

        /// <summary>
        /// 0 (opaque) to 255 (transparent).
        /// </summary>
        public byte Transparency
        {
            get { return m_values.Get<byte>(); }
            set { m_values.Set(value); }
        }

        /// <summary>
        /// Margins inside the border: left, top, right, bottom, in twips.
        /// </summary>
        public int[] InternalMargins
        {
            get { return m_values.GetOr(new int[4]); }
            set { m_values.Set(value); }
        }

        /// <summary>
        /// Makes the frame's text the one that takes the input.
        /// </summary>
        public bool Activate()
        {
            return m_tx != null && m_tx.ActivateFrame(wa);
        }
    }

    /// <summary>
    /// A frame for a signature.
    /// </summary>
    public partial class SignatureField : FrameBase
    {
        public SignatureField(Size size, string name, int id)
        {
            m_kind = FrameKind.SignatureField;
            Size = size;
            Name = name;
            wa = id;
        }

        internal SignatureField(ObteZoCore tx, TextPart textPart, int id)
            : base(tx, textPart, id, FrameKind.SignatureField)
        {
        }
    }

    /// <summary>
    /// An image frame.
    /// </summary>
    public partial class Image : FrameBase
    {
        private System.Drawing.Image m_image;

        public Image()
        {
            m_kind = FrameKind.Image;
            HorizontalScaling = 100;
            VerticalScaling = 100;
        }

        /// <summary>
        /// An image read from a stream (any format GDI+ reads).
        /// </summary>
        public Image(Stream stream)
            : this()
        {
            m_image = new Bitmap(stream);
            Size = new Size(m_image.Width * 1440 / Math.Max(1, (int)m_image.HorizontalResolution),
                m_image.Height * 1440 / Math.Max(1, (int)m_image.VerticalResolution));
        }

        internal Image(ObteZoCore tx, TextPart textPart, int id)
            : base(tx, textPart, id, FrameKind.Image)
        {
            Image stored = Record != null ? Record.Frame as Image : null;
            if (stored != null)
                m_image = stored.m_image;
        }

        internal System.Drawing.Image Picture
        {
            get { return m_image; }
        }

        /// <summary>
        /// Horizontal scaling in percent.
        /// </summary>
        public int HorizontalScaling
        {
            get { return m_values.Get<int>(); }
            set { m_values.Set(value); }
        }

        /// <summary>
        /// Vertical scaling in percent.
        /// </summary>
        public int VerticalScaling
        {
            get { return m_values.Get<int>(); }
            set { m_values.Set(value); }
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
            m_kind = FrameKind.Chart;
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

        /// <summary>
        /// Draws the frame again with the current state of what it shows.
        /// </summary>
        public void Refresh()
        {
            if (m_tx != null)
                m_tx.OnChanged();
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
            m_kind = FrameKind.Barcode;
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

        /// <summary>
        /// Draws the frame again with the current state of what it shows.
        /// </summary>
        public void Refresh()
        {
            if (m_tx != null)
                m_tx.OnChanged();
        }

        public TXBarcodeControl Barcode
        {
            get { return m_barcode; }
        }
    }
}

namespace NorvoZo.DataVisualization
{
    /// <summary>
    /// A frame that shows a drawing.
    /// </summary>
    public partial class DrawingFrame : FrameBase
    {
        private TXDrawingControl m_drawing;

        public DrawingFrame(TXDrawingControl drawing)
        {
            m_kind = FrameKind.Drawing;
            m_drawing = drawing;
            if (drawing != null)
                Size = drawing.Size;
        }

        internal DrawingFrame(ObteZoCore tx, TextPart textPart, int id, object drawing)
            : base(tx, textPart, id, FrameKind.Drawing)
        {
            DrawingFrame stored = Record != null ? Record.Frame as DrawingFrame : null;
            m_drawing = drawing as TXDrawingControl ?? (stored != null ? stored.m_drawing : null);
        }

        public TXDrawingControl Drawing
        {
            get { return m_drawing; }
        }

        /// <summary>
        /// Makes the drawing the object that takes the input.
        /// </summary>
        public bool Activate()
        {
            return m_tx != null && m_tx.ActivateFrame(wa);
        }

        /// <summary>
        /// Takes the drawing's size and redraws it.
        /// </summary>
        public void Refresh()
        {
            if (m_drawing != null)
            {
                Size = m_drawing.Size;
                m_drawing.Refresh();
            }
            if (m_tx != null)
                m_tx.OnChanged();
        }

        /// <summary>
        /// Records the drawing's current state as one step the document's undo can go back to.
        /// </summary>
        public void AddUndoUnit()
        {
            if (m_tx != null)
                m_tx.AddUndoUnit();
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
                if (pᜀ is TXDrawingControl)
                    return ((TXDrawingControl)pᜀ).Size;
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
            else if (pᜀ is TXDrawingControl)
                ((TXDrawingControl)pᜀ).Draw(g, rect);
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
