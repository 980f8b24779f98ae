// Engine stand-in: the view of a view generator. It shows a part of its content at a zoom: the
// content is laid out in twips, Location is the content point (twips) at the view's top left
// corner, Size is the view's size in pixels. Every change of the content or of the view marks
// the view as changed and raises Changed; the viewer then fetches the changed rectangle.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace NorvoZo.ServerVisualisation
{
    public class View
    {
        private readonly ViewContent m_content;
        private Point m_location;
        private Size m_size = new Size(1, 1);
        private int m_zoomFactor = 100;
        private Rectangle m_updateRect;

        internal View(ViewContent content)
        {
            m_content = content;
        }

        /// <summary>Raised when a part of the view must be drawn again.</summary>
        public event EventHandler<ViewChangedEventArgs> Changed;
        public event EventHandler AutoHScroll;
        public event EventHandler AutoVScroll;
        public event EventHandler Zoomed;

        /// <summary>The content point, in twips, shown at the view's top left corner.</summary>
        public Point Location
        {
            get { return m_location; }
            set
            {
                if (m_location == value)
                    return;
                bool h = m_location.X != value.X, v = m_location.Y != value.Y;
                m_location = value;
                Invalidate();
                if (h) AutoHScroll?.Invoke(this, EventArgs.Empty);
                if (v) AutoVScroll?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The view's size in pixels.</summary>
        public Size Size
        {
            get { return m_size; }
            set
            {
                value = new Size(Math.Max(1, value.Width), Math.Max(1, value.Height));
                if (m_size == value)
                    return;
                m_size = value;
                Invalidate();
            }
        }

        /// <summary>The zoom in percent.</summary>
        public int ZoomFactor
        {
            get { return m_zoomFactor; }
            set
            {
                value = Math.Max(10, Math.Min(400, value));
                if (m_zoomFactor == value)
                    return;
                m_zoomFactor = value;
                Invalidate();
                Zoomed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The space in twips left of the content that the view can scroll to.</summary>
        public int ScrollPadding
        {
            get { return m_content.ScrollPadding; }
        }

        /// <summary>Pixels per twip at the current zoom and resolution.</summary>
        internal float Scale
        {
            get { return m_zoomFactor / 100f * m_content.Resolution / 1440f; }
        }

        internal Point ToContent(Point viewPixel)
        {
            return new Point(m_location.X + (int)Math.Round(viewPixel.X / Scale), m_location.Y + (int)Math.Round(viewPixel.Y / Scale));
        }

        /// <summary>Marks the whole view as changed.</summary>
        internal void Invalidate()
        {
            Invalidate(new Rectangle(Point.Empty, m_size));
        }

        internal void Invalidate(Rectangle viewRect)
        {
            viewRect.Intersect(new Rectangle(Point.Empty, m_size));
            if (viewRect.IsEmpty)
                return;
            m_updateRect = m_updateRect.IsEmpty ? viewRect : Rectangle.Union(m_updateRect, viewRect);
            Changed?.Invoke(this, new ViewChangedEventArgs(m_updateRect, ScrollOrientation.VerticalScroll, 0));
        }

        /// <summary>The changed part of the view in pixels; reset clears it.</summary>
        public Rectangle GetUpdateRectangle(bool reset)
        {
            var rect = m_updateRect;
            if (reset)
                m_updateRect = Rectangle.Empty;
            return rect;
        }

        public Rectangle GetUpdateRectangle(bool reset, out int left, out int top)
        {
            var rect = GetUpdateRectangle(reset);
            left = m_location.X + (int)Math.Round(rect.X / Scale);
            top = m_location.Y + (int)Math.Round(rect.Y / Scale);
            return rect;
        }

        /// <summary>The whole view.</summary>
        public Bitmap GetImage()
        {
            return GetImage(new Rectangle(Point.Empty, m_size));
        }

        /// <summary>The given part of the view, in pixels.</summary>
        public Bitmap GetImage(Rectangle clipRectangle)
        {
            if (clipRectangle.Width <= 0 || clipRectangle.Height <= 0)
                throw new ArgumentException("The clip rectangle is empty.", nameof(clipRectangle));
            var bmp = new Bitmap(clipRectangle.Width, clipRectangle.Height, PixelFormat.Format32bppArgb);
            using (var g = Graphics.FromImage(bmp))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                g.Clear(m_content.BackColor);
                g.TranslateTransform(-clipRectangle.X, -clipRectangle.Y);
                g.ScaleTransform(Scale, Scale);
                g.TranslateTransform(-m_location.X, -m_location.Y);
                m_content.Paint(g, this);
            }
            return bmp;
        }

        /// <summary>
        /// The given part of the view as SVG; left and top are its content position in twips.
        /// The drawing is embedded as a PNG image.
        /// </summary>
        public string GetImage(Rectangle clipRectangle, int left, int top, int resolution)
        {
            byte[] png;
            using (var bmp = GetImage(clipRectangle))
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Png);
                png = ms.ToArray();
            }
            return string.Format("<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"{0}\" height=\"{1}\">"
                + "<image width=\"{0}\" height=\"{1}\" xlink:href=\"data:image/png;base64,{2}\"/></svg>",
                clipRectangle.Width, clipRectangle.Height, Convert.ToBase64String(png));
        }
    }

    /// <summary>What a view shows: drawn in twips at the view's location.</summary>
    internal abstract class ViewContent
    {
        internal virtual int Resolution => 96;
        internal virtual int ScrollPadding => 0;
        internal virtual Color BackColor => Color.White;
        internal abstract void Paint(Graphics g, View view);
    }

    public class ViewChangedEventArgs : EventArgs
    {
        internal ViewChangedEventArgs(Rectangle clipRectangle, ScrollOrientation orientation, int scrollDistance)
        {
            ClipRectangle = clipRectangle;
            ScrollOrientation = orientation;
            ScrollDistance = scrollDistance;
        }

        /// <summary>The part of the view to draw again, in pixels.</summary>
        public Rectangle ClipRectangle { get; }

        public ScrollOrientation ScrollOrientation { get; }

        /// <summary>How far the view's image has moved, in pixels; 0 when it has not.</summary>
        public int ScrollDistance { get; }
    }

    public enum ScrollOrientation
    {
        HorizontalScroll,
        VerticalScroll
    }
}
