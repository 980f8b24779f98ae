// Engine stand-in: the barcode component shown in barcode frames. It draws each character of
// its text as eight bars (wide for a set bit, narrow for a clear one) with the text below.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace NorvoZo.Barcode
{
    public enum BarcodeType
    {
        Code39 = 1,
        Code128 = 2,
        EAN8 = 3,
        EAN13 = 4,
        UPCA = 5,
        QRCode = 6,
        DataMatrix = 7
    }

    /// <summary>
    /// Where the barcode sits in its frame.
    /// </summary>
    public enum Alignment
    {
        TopLeft = 1,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    public enum TextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }

    public partial class BarcodeTypeSettings
    {
        public bool HasCheckValue { get; set; }

        public bool ShowCheckValue { get; set; }
    }

    public partial class TXBarcodeControl : Component
    {
        public TXBarcodeControl()
        {
            Text = string.Empty;
            ShowText = true;
            BarcodeType = BarcodeType.Code128;
            Alignment = Alignment.MiddleCenter;
            Size = new Size(200, 100);
            BackColor = Color.White;
            ForeColor = Color.Black;
        }

        public string Text { get; set; }

        public Size Size { get; set; }

        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }

        public BarcodeType BarcodeType { get; set; }

        public Alignment Alignment { get; set; }

        public TextAlignment TextAlignment { get; set; }

        /// <summary>
        /// Rotation in degrees.
        /// </summary>
        public int Angle { get; set; }

        public bool ShowText { get; set; }

        public string AdditionalText { get; set; }

        public int UpperTextLength { get; set; }

        public BarcodeTypeSettings BarcodeTypeSettings
        {
            get { return m_settings; }
        }
        private readonly BarcodeTypeSettings m_settings = new BarcodeTypeSettings();

        /// <summary>
        /// Raised when the barcode is to be drawn again.
        /// </summary>
        public event EventHandler Refreshed;

        public static int GetMinimumTextLength(BarcodeType barcodeType)
        {
            switch (barcodeType)
            {
                case BarcodeType.EAN8: return 7;
                case BarcodeType.EAN13: return 12;
                case BarcodeType.UPCA: return 11;
            }
            return 1;
        }

        public static int GetMaximumTextLength(BarcodeType barcodeType)
        {
            switch (barcodeType)
            {
                case BarcodeType.EAN8: return 8;
                case BarcodeType.EAN13: return 13;
                case BarcodeType.UPCA: return 12;
                case BarcodeType.QRCode: return 2953;
                case BarcodeType.DataMatrix: return 2335;
            }
            return 80;
        }

        /// <summary>
        /// Sets the text when its length suits the barcode type.
        /// </summary>
        public bool SetText(string text)
        {
            text = text ?? string.Empty;
            if (text.Length < GetMinimumTextLength(BarcodeType) || text.Length > GetMaximumTextLength(BarcodeType))
                return false;
            Text = text;
            return true;
        }

        public void Refresh()
        {
            if (Refreshed != null)
                Refreshed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Saves the barcode drawn at its size (pixels) as an image.
        /// </summary>
        public void SaveImage(Stream stream, ImageFormat format)
        {
            using (Bitmap bmp = new Bitmap(Math.Max(1, Size.Width), Math.Max(1, Size.Height)))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    Draw(g, new Rectangle(Point.Empty, bmp.Size));
                bmp.Save(stream, format);
            }
        }

        internal void Draw(Graphics g, Rectangle rect)
        {
            using (Brush back = new SolidBrush(BackColor))
                g.FillRectangle(back, rect);
            string text = Text ?? string.Empty;
            int units = 0;
            foreach (char c in text)
                for (int bit = 7; bit >= 0; bit--)
                    units += ((c >> bit) & 1) != 0 ? 3 : 2;
            if (units == 0)
                return;
            float unit = rect.Width / (float)units;
            float x = rect.Left;
            float barHeight = rect.Height * 0.75f;
            using (Brush fore = new SolidBrush(ForeColor))
            {
                foreach (char c in text)
                {
                    for (int bit = 7; bit >= 0; bit--)
                    {
                        float width = ((c >> bit) & 1) != 0 ? 2 * unit : unit;
                        g.FillRectangle(fore, x, rect.Top, width, barHeight);
                        x += width + unit;
                    }
                }
                if (ShowText)
                    using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(1f, rect.Height * 0.15f), GraphicsUnit.Pixel))
                        g.DrawString(text + AdditionalText, font, fore, rect.Left, rect.Top + barHeight);
            }
        }
    }
}
