// Engine stand-in: the barcode component shown in barcode frames. It draws each character of
// its text as eight bars (wide for a set bit, narrow for a clear one) with the text below.
using System;
using System.ComponentModel;
using System.Drawing;

namespace NorvoZo.Barcode
{
    public partial class TXBarcodeControl : Component
    {
        public TXBarcodeControl()
        {
            Text = string.Empty;
            Size = new Size(200, 100);
            BackColor = Color.White;
            ForeColor = Color.Black;
        }

        public string Text { get; set; }

        public Size Size { get; set; }

        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }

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
                using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(1f, rect.Height * 0.15f), GraphicsUnit.Pixel))
                    g.DrawString(text, font, fore, rect.Left, rect.Top + barHeight);
            }
        }
    }
}
