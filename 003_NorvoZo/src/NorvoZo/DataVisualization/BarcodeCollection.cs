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
