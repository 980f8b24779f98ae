// Engine stand-in: the shapes of a drawing: their collection, the selected shapes, fill and
// outline, and the drawing's shape events. The stand-in keeps shapes as data; it draws none.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace NorvoZo.Drawing
{
    [Flags]
    public enum Flip
    {
        None = 0,
        HorizontalFlip = 1,
        VerticalFlip = 2
    }

    public class ShapeFill
    {
        public Color Color { get; set; } = Color.FromArgb(68, 114, 196);
    }

    public class ShapeOutline
    {
        public Color Color { get; set; } = Color.Black;

        /// <summary>The line width in twips.</summary>
        public int Width { get; set; } = 20;
    }

    /// <summary>
    /// A shape of a drawing; location and size in twips of the drawing's canvas.
    /// </summary>
    public class Shape
    {
        public Shape(ShapeType type)
        {
            Type = type;
            Size = new Size(1440, 1440);
        }

        public ShapeType Type { get; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public int Angle { get; set; }
        public Flip Flip { get; set; }
        public bool AutoSize { get; set; }
        public bool Movable { get; set; } = true;
        public bool Sizable { get; set; } = true;
        public ShapeFill ShapeFill { get; } = new ShapeFill();
        public ShapeOutline ShapeOutline { get; } = new ShapeOutline();
    }

    public class ShapeCollection : IEnumerable
    {
        public enum AddStyle
        {
            /// <summary>Added to the canvas as it is.</summary>
            AddToCanvas = 0,
            /// <summary>The shape is the drawing itself: no canvas around it.</summary>
            DontAdd = 1
        }

        private readonly TXDrawingControl m_owner;
        private readonly List<Shape> m_shapes = new List<Shape>();

        internal ShapeCollection(TXDrawingControl owner)
        {
            m_owner = owner;
        }

        public int Count { get { return m_shapes.Count; } }

        public Shape this[int index] { get { return m_shapes[index]; } }

        public void Add(Shape shape, AddStyle addStyle)
        {
            m_shapes.Add(shape);
            if (addStyle == AddStyle.DontAdd)
            {
                shape.Location = Point.Empty;
                if (shape.AutoSize)
                    shape.Size = m_owner.Size;
            }
        }

        public bool Remove(Shape shape) { return m_shapes.Remove(shape); }

        /// <summary>Moves shapes in the drawing order by steps; int.MinValue/MaxValue: to the end.</summary>
        internal void Reorder(IEnumerable<Shape> shapes, int steps)
        {
            foreach (Shape shape in shapes.ToList())
            {
                int index = m_shapes.IndexOf(shape);
                if (index < 0)
                    continue;
                m_shapes.RemoveAt(index);
                int target = steps == int.MinValue ? 0 : steps == int.MaxValue ? m_shapes.Count : index + steps;
                m_shapes.Insert(Math.Max(0, Math.Min(m_shapes.Count, target)), shape);
            }
        }

        public IEnumerator GetEnumerator() { return m_shapes.GetEnumerator(); }
    }

    /// <summary>
    /// The shapes selected in a drawing.
    /// </summary>
    public class DrawingSelection
    {
        private readonly TXDrawingControl m_owner;
        internal readonly List<Shape> m_shapes = new List<Shape>();

        internal DrawingSelection(TXDrawingControl owner)
        {
            m_owner = owner;
        }

        public Shape[] Shapes { get { return m_shapes.ToArray(); } }

        /// <summary>Moves the selected shapes behind all others.</summary>
        public void SendToBack() { m_owner.Shapes.Reorder(m_shapes, int.MinValue); }

        /// <summary>Moves the selected shapes one step back.</summary>
        public void SendBackward() { m_owner.Shapes.Reorder(m_shapes, -1); }

        /// <summary>Moves the selected shapes in front of all others.</summary>
        public void BringToFront() { m_owner.Shapes.Reorder(m_shapes, int.MaxValue); }

        /// <summary>Moves the selected shapes one step forward.</summary>
        public void BringForward() { m_owner.Shapes.Reorder(m_shapes, 1); }
    }

    public class ShapeEventArgs : EventArgs
    {
        public ShapeEventArgs(Shape shape)
        {
            Shape = shape;
        }

        public Shape Shape { get; }
    }

    public partial class TXDrawingControl
    {
        private ShapeCollection m_shapes;

        public ShapeCollection Shapes { get { return m_shapes ?? (m_shapes = new ShapeCollection(this)); } }

        private DrawingSelection m_selection;

        public DrawingSelection Selection { get { return m_selection ?? (m_selection = new DrawingSelection(this)); } }

        public event EventHandler<ShapeEventArgs> ShapeSelected;
        public event EventHandler<ShapeEventArgs> ShapeDeselected;
        public event EventHandler<ShapeEventArgs> ShapeSized;
        public event EventHandler<ShapeEventArgs> ShapeFormatChanged;
    }
}
