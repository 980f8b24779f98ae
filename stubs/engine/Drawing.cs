// Engine stand-in: the drawing component shown in drawing frames: a canvas of a size with a
// background and a border.
using System;
using System.ComponentModel;
using System.Drawing;

namespace NorvoZo.Drawing
{
    public partial class TXDrawingControl : Component
    {
        public TXDrawingControl()
            : this(2880, 2880)
        {
        }

        /// <summary>
        /// A canvas of width × height twips.
        /// </summary>
        public TXDrawingControl(int width, int height)
        {
            Size = new Size(width, height);
            BackColor = Color.White;
            BorderColor = Color.Black;
            IsCanvasVisible = true;
        }

        /// <summary>
        /// Raised after a property changes, with its name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public Size Size { get; set; }

        public Point? Location { get; set; }

        public Color BackColor
        {
            get { return m_backColor; }
            set { m_backColor = value; OnPropertyChanged("BackColor"); }
        }
        private Color m_backColor;

        public Color BorderColor
        {
            get { return m_borderColor; }
            set { m_borderColor = value; OnPropertyChanged("BorderColor"); }
        }
        private Color m_borderColor;

        /// <summary>
        /// Border width in twips; null: no border.
        /// </summary>
        public int? BorderWidth
        {
            get { return m_borderWidth; }
            set { m_borderWidth = value; OnPropertyChanged("BorderWidth"); }
        }
        private int? m_borderWidth;

        public bool IsCanvasVisible { get; set; }

        /// <summary>
        /// Tells the listeners that the drawing is to be drawn again.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Draws the canvas into rect.
        /// </summary>
        internal void Draw(Graphics g, Rectangle rect)
        {
            if (!IsCanvasVisible)
                return;
            using (Brush back = new SolidBrush(BackColor))
                g.FillRectangle(back, rect);
            if (BorderWidth.HasValue && BorderWidth.Value > 0)
                using (Pen pen = new Pen(BorderColor))
                    g.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
