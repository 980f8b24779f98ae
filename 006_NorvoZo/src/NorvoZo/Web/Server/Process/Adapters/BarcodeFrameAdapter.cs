namespace NorvoZo.Web.Server.Process.Adapters {

    /// <summary>
    /// Methods that exist both in plain C# and in TX JavaScript environment.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal class BarcodeFrameAdapter : FrameBaseAdapter<NorvoZo.DataVisualization.BarcodeFrame> {
        /// <summary>
        /// Represents the BarcodeFrame within the ServerObteZo.
        /// </summary>
        public BarcodeFrameAdapter(NorvoZo.DataVisualization.BarcodeFrame barcodeFrame, int index = -1) : base(barcodeFrame, index) {}

        public BarcodeControlAdapter Barcode {
            // A barcode that is not a TXBarcodeControl becomes a null wrapped object.
            get { return new BarcodeControlAdapter(m_wrapped.Barcode as NorvoZo.Barcode.TXBarcodeControl); }
        }

        public void Refresh() {
            // Refresh is passed straight through to the wrapped frame.
            m_wrapped.Refresh();
        }
    }
}
