namespace NorvoZo.Web.Server.Process.Adapters {
    [System.Reflection.Obfuscation(Exclude = true)]
    internal class BarcodeTypeSettingsAdapter: ObteZoClassAdapter<NorvoZo.Barcode.BarcodeTypeSettings> {

        /// <summary>
        /// Wraps the settings object of one barcode; changes apply to that barcode's settings.
        /// </summary>
        public BarcodeTypeSettingsAdapter(NorvoZo.Barcode.BarcodeTypeSettings settings) : base(settings) {
        }

        /// <summary>
        /// Specifies if a checksum should be added at the end of the barcode text during barcode generation.
        /// </summary>
        /// <remarks>Use <code>HasCheckValue</code> to specify if a checksum should be added at the end of the
        /// barcode text during barcode generation. Not all barcode types offer a checksum.</remarks>
        /// <value>True if checksum should be added, False if not.</value>
        public bool HasCheckValue { get { return m_wrapped.HasCheckValue; } set {m_wrapped.HasCheckValue = value;} }

        /// <summary>
        /// Determines if the checksum is a part of the barcode text.
        /// </summary>
        /// <remarks>Use <code>ShowCheckValue</code> to show the checksum as a part of the
        /// barcode text.</remarks>
        /// <value>True if checksum is a part of barcode text, False if not.</value>
        public bool ShowCheckValue { get { return m_wrapped.ShowCheckValue; } set {m_wrapped.ShowCheckValue = value;} }
    }
}
