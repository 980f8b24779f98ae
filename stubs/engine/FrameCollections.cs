// Engine stand-in: the collections of frames, text frames and images of a document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace NorvoZo
{
    public partial class ObteZoCore
    {
        /// <summary>
        /// The frames of a type, in text order. Frames the core only holds as data (charts and
        /// barcodes inserted through their collections) appear as new frame objects.
        /// </summary>
        internal List<T> FramesOf<T>() where T : FrameBase
        {
            List<T> frames = new List<T>();
            foreach (EngineObject o in m_objects.Values.OrderBy(o => o.TextPosition))
            {
                FrameBase frame = o.Frame ?? FrameOf(o);
                if (frame is T)
                    frames.Add((T)frame);
            }
            return frames;
        }

        internal FrameBase FrameOf(EngineObject o)
        {
            ᜂ.ᝎ data = ᜂ.ᝎ.FromHandle(o.Data);
            object source = data != null ? data.pᜀ : null;
            if (o.Kind == (int)global::ᜀ.ᝃ.ᜇ)
                return new DataVisualization.ChartFrame(this, m_kernelText, o.Id, source);
            if (o.Kind == (int)global::ᜀ.ᝃ.ᜈ)
                return new DataVisualization.BarcodeFrame(this, m_kernelText, o.Id, source);
            return new FrameBase(this, TextPart.MainText, o.Id, FrameKind.Other);
        }

        /// <summary>
        /// The frame with the id, or null.
        /// </summary>
        internal FrameBase FindFrame(int id)
        {
            EngineObject o;
            return m_objects.TryGetValue(id, out o) ? (o.Frame ?? FrameOf(o)) : null;
        }

        /// <summary>
        /// Inserts a frame at a text position (-1: the input position) with an alignment or at
        /// a location.
        /// </summary>
        internal bool AddFrame(FrameBase frame, FrameInsertionMode insertionMode, int textPosition, HorizontalAlignment? alignment, Point? location)
        {
            if (alignment.HasValue)
                frame.Alignment = alignment.Value;
            if (location.HasValue)
                frame.Location = location.Value;
            return frame.Insert(this, insertionMode, textPosition);
        }

        internal bool RemoveFrame(FrameBase frame)
        {
            return frame != null && frame.m_tx == this && RemoveObject(frame.ID);
        }
    }

    public partial class FrameCollection : IEnumerable
    {
        private readonly ObteZoCore m_tx;

        internal FrameCollection(ObteZoCore tx)
        {
            m_tx = tx;
        }

        public int Count { get { return m_tx.m_objects.Count; } }

        /// <summary>
        /// The frame last inserted or activated, or null.
        /// </summary>
        public FrameBase GetItem() { return m_tx.FindFrame(m_tx.ActiveFrameId); }

        public FrameBase GetItem(int id) { return m_tx.FindFrame(id); }

        public bool Remove(FrameBase frame) { return m_tx.RemoveFrame(frame); }

        public IEnumerator GetEnumerator() { return m_tx.FramesOf<FrameBase>().GetEnumerator(); }
    }

    public partial class TextFrameCollection : IEnumerable
    {
        private readonly ObteZoCore m_tx;

        internal TextFrameCollection(ObteZoCore tx)
        {
            m_tx = tx;
        }

        public int Count { get { return m_tx.FramesOf<TextFrame>().Count; } }

        /// <summary>
        /// Adds a text frame as a character at a text position (-1: the input position).
        /// </summary>
        public bool Add(TextFrame textFrame, int textPosition)
        {
            return m_tx.AddFrame(textFrame, FrameInsertionMode.AsCharacter, textPosition, null, null);
        }

        public bool Add(TextFrame textFrame, TextFrameInsertionMode insertionMode)
        {
            return m_tx.AddFrame(textFrame, (FrameInsertionMode)insertionMode, -1, null, null);
        }

        public bool Add(TextFrame textFrame, HorizontalAlignment alignment, int textPosition, TextFrameInsertionMode insertionMode)
        {
            return m_tx.AddFrame(textFrame, (FrameInsertionMode)insertionMode, textPosition, alignment, null);
        }

        public bool Add(TextFrame textFrame, Point location, int textPosition, TextFrameInsertionMode insertionMode)
        {
            return m_tx.AddFrame(textFrame, (FrameInsertionMode)insertionMode, textPosition, null, location);
        }

        /// <summary>
        /// Adds a text frame at a location (twips) in the document.
        /// </summary>
        public bool Add(TextFrame textFrame, Point location, TextFrameInsertionMode insertionMode)
        {
            return m_tx.AddFrame(textFrame, (FrameInsertionMode)insertionMode, m_tx.PositionAt(location), null, location);
        }

        public TextFrame GetItem() { return m_tx.FindFrame(m_tx.ActiveFrameId) as TextFrame; }

        public TextFrame GetItem(int id) { return m_tx.FindFrame(id) as TextFrame; }

        public bool Remove(TextFrame textFrame) { return m_tx.RemoveFrame(textFrame); }

        public IEnumerator GetEnumerator() { return m_tx.FramesOf<TextFrame>().GetEnumerator(); }
    }

    public partial class ImageCollection : IEnumerable
    {
        private readonly ObteZoCore m_tx;

        internal ImageCollection(ObteZoCore tx)
        {
            m_tx = tx;
        }

        public int Count { get { return m_tx.FramesOf<Image>().Count; } }

        /// <summary>
        /// Adds an image as a character at a text position (-1: the input position).
        /// </summary>
        public bool Add(Image image, int textPosition)
        {
            return m_tx.AddFrame(image, FrameInsertionMode.AsCharacter, textPosition, null, null);
        }

        public bool Add(Image image, ImageInsertionMode insertionMode)
        {
            return m_tx.AddFrame(image, (FrameInsertionMode)insertionMode, -1, null, null);
        }

        public bool Add(Image image, HorizontalAlignment alignment, int textPosition, ImageInsertionMode insertionMode)
        {
            return m_tx.AddFrame(image, (FrameInsertionMode)insertionMode, textPosition, alignment, null);
        }

        public bool Add(Image image, Point location, int textPosition, ImageInsertionMode insertionMode)
        {
            return m_tx.AddFrame(image, (FrameInsertionMode)insertionMode, textPosition, null, location);
        }

        /// <summary>
        /// Adds an image at a location (twips) in the document.
        /// </summary>
        public bool Add(Image image, Point location, ImageInsertionMode insertionMode)
        {
            return m_tx.AddFrame(image, (FrameInsertionMode)insertionMode, m_tx.PositionAt(location), null, location);
        }

        public Image GetItem() { return m_tx.FindFrame(m_tx.ActiveFrameId) as Image; }

        public Image GetItem(int id) { return m_tx.FindFrame(id) as Image; }

        public bool Remove(Image image) { return m_tx.RemoveFrame(image); }

        public IEnumerator GetEnumerator() { return m_tx.FramesOf<Image>().GetEnumerator(); }
    }
}

namespace NorvoZo.DataVisualization
{
    public partial class DrawingCollection : IEnumerable
    {
        private readonly ObteZoCore m_tx;

        internal DrawingCollection(ObteZoCore tx)
        {
            m_tx = tx;
        }

        public int Count { get { return m_tx.FramesOf<DrawingFrame>().Count; } }

        /// <summary>
        /// Adds a drawing frame as a character at a text position (-1: the input position).
        /// </summary>
        public bool Add(DrawingFrame drawingFrame, int textPosition)
        {
            return m_tx.AddFrame(drawingFrame, FrameInsertionMode.AsCharacter, textPosition, null, null);
        }

        public bool Add(DrawingFrame drawingFrame, FrameInsertionMode insertionMode)
        {
            return m_tx.AddFrame(drawingFrame, insertionMode, -1, null, null);
        }

        public bool Add(DrawingFrame drawingFrame, HorizontalAlignment alignment, int textPosition, FrameInsertionMode insertionMode)
        {
            return m_tx.AddFrame(drawingFrame, insertionMode, textPosition, alignment, null);
        }

        public bool Add(DrawingFrame drawingFrame, Point location, int textPosition, FrameInsertionMode insertionMode)
        {
            return m_tx.AddFrame(drawingFrame, insertionMode, textPosition, null, location);
        }

        public DrawingFrame GetItem() { return m_tx.FindFrame(m_tx.ActiveFrameId) as DrawingFrame; }

        public DrawingFrame GetItem(int id) { return m_tx.FindFrame(id) as DrawingFrame; }

        /// <summary>
        /// The drawing frame that takes the input, or null.
        /// </summary>
        public DrawingFrame GetActivatedItem() { return GetItem(); }

        public bool Remove(DrawingFrame drawingFrame) { return m_tx.RemoveFrame(drawingFrame); }

        public IEnumerator GetEnumerator() { return m_tx.FramesOf<DrawingFrame>().GetEnumerator(); }
    }
}
