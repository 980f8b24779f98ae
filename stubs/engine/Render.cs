// Engine stand-in: drawing with GDI+. A page is drawn white with its text in the document font,
// each character in its layout cell (narrowed to the cell when it is wider), the frames at their
// anchor, and, when asked, the selection and the caret.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        private Font m_font;

        /// <summary>
        /// The document font (Arial 10 pt unless set).
        /// </summary>
        internal Font Font
        {
            get { return m_font ?? (m_font = new Font("Arial", 10f)); }
            set { m_font = (Font)value.Clone(); OnChanged(); }
        }

        internal Color BackColor = Color.White;

        internal Color ForeColor = Color.Black;

        /// <summary>
        /// A page drawn at zoom percent.
        /// </summary>
        internal Bitmap RenderPage(int page, int zoom, bool background, bool text, bool selection)
        {
            float scale = 96f / 1440f * zoom / 100f;
            Bitmap bmp = new Bitmap(Math.Max(1, (int)(PageWidthTwips * scale)), Math.Max(1, (int)(PageHeightTwips * scale)));
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.ScaleTransform(scale, scale);
                g.TranslateTransform(0, -page * PageHeightTwips);
                Draw(g, new Rectangle(0, page * PageHeightTwips, PageWidthTwips, PageHeightTwips), background, text, selection);
            }
            return bmp;
        }

        /// <summary>
        /// Draws the part of the document inside clip (twips) on g, whose transformation maps
        /// twips to the device.
        /// </summary>
        internal void Draw(Graphics g, Rectangle clip, bool background, bool text, bool selection)
        {
            int firstPage = Math.Max(0, clip.Top / PageHeightTwips);
            int lastPage = Math.Max(0, (clip.Bottom - 1) / PageHeightTwips);
            if (background)
            {
                using (Brush back = new SolidBrush(BackColor))
                    for (int p = firstPage; p <= lastPage; p++)
                        g.FillRectangle(back, 0, p * PageHeightTwips, PageWidthTwips, PageHeightTwips);
            }
            if (!text)
                return;
            List<LayoutLine> lines = LayoutLines();
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            using (Font font = new Font(Font.FontFamily, Font.SizeInPoints * 20f, Font.Style, GraphicsUnit.Pixel))
            using (Brush fore = new SolidBrush(ForeColor))
            using (Brush highlight = new SolidBrush(Color.FromArgb(96, SystemColors.Highlight)))
            {
                StringFormat format = StringFormat.GenericTypographic;
                foreach (LayoutLine line in lines)
                {
                    if (line.Page < firstPage || line.Page > lastPage)
                        continue;
                    for (int i = 0; i < line.Length; i++)
                    {
                        int position = line.Start + i;
                        if (m_text[position] == '\n')
                            continue;
                        Rectangle cell = CharBounds(position);
                        string character = m_text[position].ToString();
                        float width = g.MeasureString(character, font, PointF.Empty, format).Width;
                        GraphicsState state = g.Save();
                        g.TranslateTransform(cell.X, cell.Y);
                        if (width > cell.Width)
                            g.ScaleTransform(cell.Width / width, 1);
                        g.DrawString(character, font, fore, 0, 0, format);
                        g.Restore(state);
                        if (selection && position >= m_selStart && position < m_selStart + m_selLength)
                            g.FillRectangle(highlight, cell);
                    }
                }
                foreach (EngineObject o in FramesInZOrder())
                    DrawFrame(g, o);
                if (selection && m_selLength == 0)
                {
                    bool afterLast = m_selStart == m_text.Length && m_text.Length > 0 && m_text[m_text.Length - 1] != '\n';
                    Rectangle caret = CharBounds(afterLast ? m_selStart - 1 : m_selStart);
                    int x = afterLast ? caret.Right : caret.Left;
                    using (Pen pen = new Pen(ForeColor, 20))
                        g.DrawLine(pen, x, caret.Top, x, caret.Bottom);
                }
            }
            DrawMisspelledWords(g);
        }

        /// <summary>
        /// Underlines the misspelled words that are not ignored, plainly, in red.
        /// </summary>
        private void DrawMisspelledWords(Graphics g)
        {
            using (Pen pen = new Pen(Color.Red, 15))
                foreach (MisspelledWord word in Items<MisspelledWord>())
                    if (!word.IsIgnored)
                        for (int position = word.Start - 1; position < word.Start - 1 + word.Length && position < m_text.Length; position++)
                        {
                            Rectangle cell = CharBounds(position);
                            g.DrawLine(pen, cell.Left, cell.Bottom - 15, cell.Right, cell.Bottom - 15);
                        }
        }

        private void DrawFrame(Graphics g, EngineObject o)
        {
            FrameBase frame = o.Frame;
            if (frame == null)
                return;
            Rectangle anchor = CharBounds(Math.Min(o.TextPosition, Math.Max(0, m_text.Length - 1)));
            Size size = frame.Size.IsEmpty ? new Size(1440, 1440) : frame.Size;
            Rectangle rect = new Rectangle(anchor.X + frame.Location.X, anchor.Y + frame.Location.Y, size.Width, size.Height);
            ᜂ.ᝎ data = ᜂ.ᝎ.FromHandle(o.Data);
            if (data != null)
                data.ᜀ(g, rect);
            else if (frame is Image && ((Image)frame).Picture != null)
                g.DrawImage(((Image)frame).Picture, rect);
            else if (frame is DataVisualization.DrawingFrame && ((DataVisualization.DrawingFrame)frame).Drawing != null)
                ((DataVisualization.DrawingFrame)frame).Drawing.Draw(g, rect);
            else if (frame is TextFrame)
            {
                TextFrame textFrame = (TextFrame)frame;
                using (Brush back = new SolidBrush(textFrame.BackColor))
                    g.FillRectangle(back, rect);
                using (Pen pen = new Pen(textFrame.BorderColor, textFrame.BorderWidth))
                    g.DrawRectangle(pen, rect);
                using (Font font = new Font(Font.FontFamily, Font.SizeInPoints * 20f, Font.Style, GraphicsUnit.Pixel))
                using (Brush fore = new SolidBrush(ForeColor))
                    g.DrawString(textFrame.Content.Text, font, fore, rect);
            }
        }
    }
}
