// Drawing component stand-in (WPF): the drawing control as the WPF control's object mini toolbar
// uses it. It is the drawing frame's drawing with WPF colors (null: none), the shapes it holds and
// the shapes selected, each with a fill and an outline (System.Drawing colors); a change of a shape's format raises
// ShapeFormatChanged, a change of the drawing's colors or border width PropertyChanged.
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace NorvoZo.WPF.Drawing
{
    public delegate void ShapeEventHandler(object sender, EventArgs e);

    public class TXDrawingControl : NorvoZo.Drawing.TXDrawingControl
    {
        private readonly List<Shape> m_shapes = new List<Shape>();

        public TXDrawingControl()
        {
            Selection = new DrawingSelection(this);
        }

        public event ShapeEventHandler ShapeFormatChanged;

        public new Color? BackColor
        {
            get { return ToMedia(base.BackColor); }
            set { if (value.HasValue) base.BackColor = ToDrawing(value.Value); }
        }

        public new Color? BorderColor
        {
            get { return ToMedia(base.BorderColor); }
            set { if (value.HasValue) base.BorderColor = ToDrawing(value.Value); }
        }

        /// <summary>
        /// Whether the drawing is shown: it has shapes or its canvas is visible.
        /// </summary>
        public bool IsVisible
        {
            get { return IsCanvasVisible || m_shapes.Count > 0; }
        }

        public Shape[] Shapes
        {
            get { return m_shapes.ToArray(); }
        }

        public DrawingSelection Selection { get; private set; }

        public void AddShape(Shape shape)
        {
            shape.Owner = this;
            m_shapes.Add(shape);
            OnShapeFormatChanged();
        }

        internal void OnShapeFormatChanged()
        {
            if (ShapeFormatChanged != null)
                ShapeFormatChanged(this, EventArgs.Empty);
        }

        internal static Color ToMedia(System.Drawing.Color c)
        {
            return Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        internal static System.Drawing.Color ToDrawing(Color c)
        {
            return System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);
        }
    }

    /// <summary>
    /// The shapes of a drawing that are selected.
    /// </summary>
    public class DrawingSelection
    {
        private readonly TXDrawingControl m_drawing;
        private readonly List<Shape> m_selected = new List<Shape>();

        internal DrawingSelection(TXDrawingControl drawing)
        {
            m_drawing = drawing;
        }

        public Shape[] Shapes
        {
            get { return m_selected.ToArray(); }
        }

        public void Select(Shape shape)
        {
            if (!m_selected.Contains(shape))
                m_selected.Add(shape);
        }

        /// <summary>
        /// Whether the selected shapes share the attribute's value.
        /// </summary>
        public bool IsCommonValueSelected(NorvoZo.Drawing.Selection.Attribute attribute)
        {
            for (int i = 1; i < m_selected.Count; i++)
            {
                Shape a = m_selected[i - 1], b = m_selected[i];
                switch (attribute)
                {
                    case NorvoZo.Drawing.Selection.Attribute.ShapeFill: if (a.ShapeFill.Color != b.ShapeFill.Color) return false; break;
                    case NorvoZo.Drawing.Selection.Attribute.ShapeOutline: if (a.ShapeOutline.Color != b.ShapeOutline.Color) return false; break;
                    case NorvoZo.Drawing.Selection.Attribute.ShapeOutlineWidth: if (a.ShapeOutline.Width != b.ShapeOutline.Width) return false; break;
                }
            }
            return true;
        }
    }

    public class Shape
    {
        public Shape()
        {
            ShapeFill = new ShapeFill(this);
            ShapeOutline = new ShapeOutline(this);
        }

        internal TXDrawingControl Owner { get; set; }

        public ShapeFill ShapeFill { get; private set; }

        public ShapeOutline ShapeOutline { get; private set; }

        internal void OnFormatChanged()
        {
            if (Owner != null)
                Owner.OnShapeFormatChanged();
        }
    }

    public class ShapeFill
    {
        private readonly Shape m_shape;
        private System.Drawing.Color m_color = System.Drawing.Color.FromArgb(91, 155, 213);

        internal ShapeFill(Shape shape)
        {
            m_shape = shape;
        }

        public System.Drawing.Color Color
        {
            get { return m_color; }
            set { m_color = value; m_shape.OnFormatChanged(); }
        }
    }

    public class ShapeOutline
    {
        private readonly Shape m_shape;
        private System.Drawing.Color m_color = System.Drawing.Color.Black;
        private int m_width = 20;

        internal ShapeOutline(Shape shape)
        {
            m_shape = shape;
        }

        public System.Drawing.Color Color
        {
            get { return m_color; }
            set { m_color = value; m_shape.OnFormatChanged(); }
        }

        /// <summary>
        /// The outline's width in twips.
        /// </summary>
        public int Width
        {
            get { return m_width; }
            set { m_width = value; m_shape.OnFormatChanged(); }
        }
    }
}

namespace NorvoZo.Drawing
{
    /// <summary>
    /// The attributes of a drawing's selected shapes.
    /// </summary>
    public static class Selection
    {
        public enum Attribute
        {
            ShapeFill = 1,
            ShapeOutline = 2,
            ShapeOutlineWidth = 4
        }
    }
}
