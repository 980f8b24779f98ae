// Engine stand-in: the proxies through which the WPF control shows the barcodes and drawings of
// its frames (by frame id; ControlProxy is the shared one), and the document's main text (its
// text part collection is in stubs/engine/Worker/TextParts.cs).
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

namespace NorvoZo.WPF.Drawing
{
    /// <summary>
    /// A barcode's proxy that tells when its colors change.
    /// </summary>
    internal class BarcodeColorProxy : DataVisualization.ControlProxy, INotifyPropertyChanged
    {
        internal BarcodeColorProxy(object component) : base(component)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// The colors of a barcode; the proxy is kept under the frame's id in the core's objects.
    /// </summary>
    internal class BarcodeProxy : BarcodeColorProxy
    {
        private readonly NorvoZo.Barcode.TXBarcodeControl m_barcode;

        public BarcodeProxy(NorvoZo.Barcode.TXBarcodeControl barcode, ObteZoCore tx) : base(barcode)
        {
            m_barcode = barcode;
            foreach (object o in tx.Barcodes)
            {
                DataVisualization.BarcodeFrame frame = o as DataVisualization.BarcodeFrame;
                if (frame != null && frame.Barcode == barcode)
                    tx.BarcodeProxies[frame.ID] = this;
            }
        }

        public Color ForeColor
        {
            get { return m_barcode.ForeColor; }
            set { m_barcode.ForeColor = value; OnPropertyChanged("ForeColor"); }
        }

        public Color GetBackColor()
        {
            return m_barcode.BackColor;
        }

        public void SetBackColor(Color color)
        {
            m_barcode.BackColor = color;
            OnPropertyChanged("BackColor");
        }
    }
}

namespace DrawingSupport
{
    /// <summary>
    /// The proxy of a drawing whose size follows its frame's.
    /// </summary>
    internal class ResizableProxy : NorvoZo.DataVisualization.ControlProxy
    {
        public ResizableProxy(NorvoZo.Drawing.TXDrawingControl drawing) : base(drawing)
        {
        }

        /// <summary>
        /// The frame's size in twips.
        /// </summary>
        public void SetSize(double width, int height)
        {
            ((NorvoZo.Drawing.TXDrawingControl)Component).Size = new Size((int)width, height);
        }
    }
}

namespace NorvoZo
{
    /// <summary>
    /// The main text of a document as a formatted text.
    /// </summary>
    public partial class MainText : IFormattedText
    {
        private readonly ObteZoCore m_content;

        internal MainText(ObteZoCore content)
        {
            m_content = content;
        }

        public Selection Selection { get { return m_content.Selection; } set { m_content.Select(value.Start, value.Length); } }
        public ParagraphCollection Paragraphs { get { return m_content.ParagraphCollection; } }
        public LineCollection Lines { get { return m_content.Lines; } }
        public TextCharCollection TextChars { get { return m_content.TextChars; } }
        public TableCollection Tables { get { return m_content.Tables; } }
        public ImageCollection Images { get { return m_content.Images; } }
        public FrameCollection Frames { get { return m_content.Frames; } }
        public DataVisualization.BarcodeCollection Barcodes { get { return m_content.Barcodes; } }
        public TextFieldCollection TextFields { get { return m_content.TextFields; } }
        public ApplicationFieldCollection ApplicationFields { get { return m_content.ApplicationFields; } }
        public FormFieldCollection FormFields { get { return m_content.FormFields; } }
        public HypertextLinkCollection HypertextLinks { get { return m_content.HypertextLinks; } }
        public DocumentLinkCollection DocumentLinks { get { return m_content.DocumentLinks; } }
        public DocumentTargetCollection DocumentTargets { get { return m_content.DocumentTargets; } }
        public SubTextPartCollection SubTextParts { get { return m_content.SubTextParts; } }
        public CommentCollection Comments { get { return m_content.Comments; } }
        public TrackedChangeCollection TrackedChanges { get { return m_content.TrackedChanges; } }
        public EditableRegionCollection EditableRegions { get { return m_content.EditableRegions; } }
        public TableOfContentsCollection TablesOfContents { get { return m_content.TablesOfContents; } }
        public MisspelledWordCollection MisspelledWords { get { return m_content.MisspelledWords; } }
        public TextField[] GetTextFields(TextFieldType textFieldType) { return m_content.GetTextFields(textFieldType); }
        public int Find(string text, int start, FindOptions options) { return m_content.Find(text, start, options); }
    }

    public partial class ObteZoCore
    {
        private MainText m_mainText;

        internal MainText MainText
        {
            get { return m_mainText ?? (m_mainText = new MainText(this)); }
        }
    }
}
