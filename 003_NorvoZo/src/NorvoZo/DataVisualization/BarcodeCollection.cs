namespace NorvoZo.DataVisualization
{
    using System.Drawing;

    /// <summary>
    /// The barcode frames of a document.
    /// </summary>
    public partial class BarcodeCollection : ControlCollection
    {
        internal BarcodeCollection(ObteZoCore core, ᜀ.ᝡ kernelText)
            : base(global::ᜀ.ᝂ.ᜈ)
        {
            this.ᜀ(core, kernelText);
        }

        internal override ᜂ.ᝎ ᜀ(object p0)
        {
            return new ᜂ.ᝎ(p0, this);
        }

        /// <summary>
        /// Adds a barcode frame as a character at a text position (-1: the current input position).
        /// </summary>
        public bool Add(BarcodeFrame barcodeFrame, int textPosition)
        {
            return this.ᜀ(barcodeFrame, barcodeFrame.Barcode, FrameInsertionMode.AsCharacter, textPosition, Point.Empty, 0, 100);
        }

        /// <summary>
        /// Adds a barcode frame at the current input position.
        /// </summary>
        public bool Add(BarcodeFrame barcodeFrame, FrameInsertionMode insertionMode)
        {
            return this.ᜀ(barcodeFrame, barcodeFrame.Barcode, insertionMode, -1, Point.Empty, 0, 100);
        }

        /// <summary>
        /// Adds a barcode frame at a text position (-1: the current input position) with a
        /// horizontal alignment.
        /// </summary>
        public bool Add(BarcodeFrame barcodeFrame, HorizontalAlignment alignment, int textPosition, FrameInsertionMode insertionMode)
        {
            barcodeFrame.Alignment = alignment;
            return this.ᜀ(barcodeFrame, barcodeFrame.Barcode, insertionMode, textPosition, Point.Empty, 0, 100);
        }

        /// <summary>
        /// Adds a barcode frame at a text position at a location (twips) relative to the
        /// paragraph.
        /// </summary>
        public bool Add(BarcodeFrame barcodeFrame, Point location, int textPosition, FrameInsertionMode insertionMode)
        {
            barcodeFrame.Location = location;
            return this.ᜀ(barcodeFrame, barcodeFrame.Barcode, insertionMode, textPosition, location, 0, 100);
        }

        /// <summary>
        /// Adds a barcode frame at a location (twips) on a page (1-based).
        /// </summary>
        public bool Add(BarcodeFrame barcodeFrame, int pageNumber, Point location, FrameInsertionMode insertionMode)
        {
            Page page = new PageCollection(this.internalControl)[pageNumber];
            if (page == null)
                return false;
            barcodeFrame.Location = location;
            return this.ᜀ(barcodeFrame, barcodeFrame.Barcode, insertionMode | FrameInsertionMode.FixedOnPage, page.Start - 1, location, 0, 100);
        }

        /// <summary>
        /// Adds a barcode frame at a location (twips) in the document.
        /// </summary>
        public bool Add(BarcodeFrame barcodeFrame, Point location, FrameInsertionMode insertionMode)
        {
            int textPosition = this.internalControl.PositionAt(location);
            barcodeFrame.Location = location;
            return this.ᜀ(barcodeFrame, barcodeFrame.Barcode, insertionMode, textPosition, location, 0, 100);
        }

        /// <summary>
        /// Returns the selected barcode frame, or null.
        /// </summary>
        public BarcodeFrame GetItem()
        {
            return GetItem(this.internalControl.ActiveFrameId);
        }

        /// <summary>
        /// Returns the barcode frame with the name, or null.
        /// </summary>
        public BarcodeFrame GetItem(string name)
        {
            foreach (BarcodeFrame barcodeFrame in this)
                if (barcodeFrame.Name == name)
                    return barcodeFrame;
            return null;
        }

        /// <summary>
        /// Returns the barcode frame with the id, or null.
        /// </summary>
        public BarcodeFrame GetItem(int id)
        {
            foreach (BarcodeFrame barcodeFrame in this)
                if (barcodeFrame.ID == id)
                    return barcodeFrame;
            return null;
        }

        public bool Remove(BarcodeFrame barcodeFrame)
        {
            return this.internalControl.RemoveObject(barcodeFrame.ID);
        }
    }
}
