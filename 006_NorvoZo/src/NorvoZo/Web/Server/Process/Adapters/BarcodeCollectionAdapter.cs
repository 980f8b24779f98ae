namespace NorvoZo.Web.Server.Process.Adapters {

    /// <summary>
    /// Methods that exist both in plain C# and in TX JavaScript environment.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    internal class BarcodeCollectionAdapter : FrameBaseCollectionAdapter<NorvoZo.DataVisualization.BarcodeCollection, NorvoZo.DataVisualization.BarcodeFrame> {
        /// <summary>
        /// Represents the BarcodeCollection within the ServerObteZo.
        /// </summary>
        public BarcodeCollectionAdapter(NorvoZo.DataVisualization.BarcodeCollection collection) : base(collection) {}

        /// <summary>
        /// Adds a BarcodeFrame to the current location.
        /// </summary>
        /// <param name="nBarcodeType">The type of the new barcode.</param>
        /// <param name="text">The text of the new barcode.</param>
        /// <param name="textPosition">The position where the frame should be placed.</param>
        public BarcodeFrameAdapter AddInline(int nBarcodeType, string text, int textPosition) {
            // -1 is the lowest accepted position; lower values are rejected before the frame is
            // created.
            if(textPosition < -1) throw new System.ArgumentException("Value must be >= -1.", "textPosition");
            // The frame is built by the editor bridge before it is added.
            NorvoZo.DataVisualization.BarcodeFrame newBF = global::App.Overlays.EditorBridge.CreateBarcodeFrame((NorvoZo.Barcode.BarcodeType)nBarcodeType, text);
            bool success = m_wrapped.Add(newBF, textPosition);
            // Null tells the caller the collection rejected the frame.
            if(!success) return null;
            return new BarcodeFrameAdapter(newBF);
        }

        /// <summary>
        /// Inserts a new BarcodeFrame at a text position with a defined horizontal alignment.
        /// </summary>
        /// <param name="nBarcodeType">The type of the new barcode.</param>
        /// <param name="text">The text of the new barcode.</param>
        /// <param name="nHorizontalAlignment">The horizontal alignment of the frame on a page.</param>
        /// <param name="textPosition">The position where the frame should be placed.</param>
        /// <param name="nInsertionMode">
        /// The resizing behavior of the text within the text frame when the frame is resized.
        /// </param>
        public BarcodeFrameAdapter AddAnchored(int nBarcodeType, string text, int nHorizontalAlignment, int textPosition, int nInsertionMode) { 
            int desBarcodeType                                         = nBarcodeType;
            // Alignment and insertion mode arrive as integers and are cast straight to their
            // enums.
            HorizontalAlignment desHorizontalAlignment                 = (HorizontalAlignment)nHorizontalAlignment;
            NorvoZo.FrameInsertionMode desInsertionMode = (NorvoZo.FrameInsertionMode)nInsertionMode;

            NorvoZo.DataVisualization.BarcodeFrame newBarcodeFrame = global::App.Overlays.EditorBridge.CreateBarcodeFrame((NorvoZo.Barcode.BarcodeType)desBarcodeType, text);
            bool success = m_wrapped.Add(newBarcodeFrame, desHorizontalAlignment, textPosition, desInsertionMode);

            if(!success) return null;
            return new BarcodeFrameAdapter(newBarcodeFrame);
        }


        /// <summary>
        /// Inserts a new BarcodeFrame at a text position at a fixed location.
        /// </summary>
        /// <param name="nBarcodeType">The type of the new barcode.</param>
        /// <param name="text">The text of the new barcode.</param>
        /// <param name="dictLocation">The location.</param>
        /// <param name="textPosition">The position where the frame should be placed.</param>
        /// <param name="nInsertionMode">
        /// The resizing behavior of the text within the text frame when the frame is resized.
        /// </param>
        public BarcodeFrameAdapter AddAnchoredAtLocation(int nBarcodeType, string text, System.Collections.Generic.Dictionary<string, object> dictLocation, int textPosition, int nInsertionMode) {
            int desBarcodeType                                          = nBarcodeType;
            NorvoZo.FrameInsertionMode    desInsertionMode = (NorvoZo.FrameInsertionMode)nInsertionMode;
            // The location dictionary must carry integer "x" and "y", or ToPoint throws before any
            // frame exists.
            System.Drawing.Point desLocation                                    = dictLocation.ToPoint();

            NorvoZo.DataVisualization.BarcodeFrame newBarcodeFrame = global::App.Overlays.EditorBridge.CreateBarcodeFrame((NorvoZo.Barcode.BarcodeType)desBarcodeType, text);
            bool success = m_wrapped.Add(newBarcodeFrame, desLocation, textPosition, desInsertionMode);

            if(!success) return null;
            return new BarcodeFrameAdapter(newBarcodeFrame);
        }


        /// <summary>
        /// Inserts a new BarcodeFrame at a specific page.
        /// </summary>
        /// <param name="nBarcodeType">The type of the new barcode.</param>
        /// <param name="text">The text of the new barcode.</param>
        /// <param name="pageNumber">The number of the page.</param>
        /// <param name="dictLocation">The location.</param>
        /// <param name="nInsertionMode">
        /// The resizing behavior of the text within the text frame when the frame is resized.
        /// </param>
        /// <returns>A reference to the newly created BarcodeFrame object.</returns>
        public BarcodeFrameAdapter AddAtFixedPositionOnPage(int nBarcodeType, string text, int pageNumber, System.Collections.Generic.Dictionary<string, object> dictLocation, int nInsertionMode) {
            int desBarcodeType                                          = nBarcodeType;
            NorvoZo.FrameInsertionMode    desInsertionMode = (NorvoZo.FrameInsertionMode)nInsertionMode;
            System.Drawing.Point desLocation                                    = dictLocation.ToPoint();



            NorvoZo.DataVisualization.BarcodeFrame newBarcodeFrame = global::App.Overlays.EditorBridge.CreateBarcodeFrame((NorvoZo.Barcode.BarcodeType)desBarcodeType, text);
            // Adds the frame on the given page number at the given location.
            bool success = m_wrapped.Add(newBarcodeFrame, pageNumber, desLocation, desInsertionMode);

            if(!success) return null;
            return new BarcodeFrameAdapter(newBarcodeFrame);
        }


        /// <summary>
        /// Inserts a new frame at a fixed position in the document.
        /// </summary>
        /// <param name="nBarcodeType">The type of the new barcode.</param>
        /// <param name="text">The text of the new barcode.</param>
        /// <param name="dictLocation">The location.</param>
        /// <param name="nInsertionMode">
        /// The resizing behavior of the text within the text frame when the frame is resized.
        /// </param>
        /// <returns>A reference to the newly created BarcodeFrame object.</returns>
        public BarcodeFrameAdapter AddAtFixedPositionInDocument(int nBarcodeType, string text, System.Collections.Generic.Dictionary<string, object> dictLocation, int nInsertionMode) {
            int desBarcodeType                                      = nBarcodeType;
            NorvoZo.FrameInsertionMode desInsertionMode = (NorvoZo.FrameInsertionMode)nInsertionMode;
            System.Drawing.Point desLocation                                    = dictLocation.ToPoint();

   


            NorvoZo.DataVisualization.BarcodeFrame newBarcodeFrame = global::App.Overlays.EditorBridge.CreateBarcodeFrame((NorvoZo.Barcode.BarcodeType)desBarcodeType, text);
            // This overload places the frame at a document location with no text position.
            bool success = m_wrapped.Add(newBarcodeFrame, desLocation, desInsertionMode);

            if(!success) return null;
            return new BarcodeFrameAdapter(newBarcodeFrame);
        }

        /// <summary>
        /// Initiates inserting a new barcode using the mouse.
        /// </summary>
        /// <param name="nBarcodeType">The type of the new barcode.</param>
        /// <param name="text">The text of the new barcode.</param>
        /// <param name="nInsertionMode">
        /// The resizing behavior of the text within the text frame when the frame is resized.
        /// </param>
        public BarcodeFrameAdapter AddWithMouse(int nBarcodeType, string text, int nInsertionMode) {
            int desBarcodeType = nBarcodeType;
            NorvoZo.FrameInsertionMode desInsertionMode = (NorvoZo.FrameInsertionMode)nInsertionMode;

            NorvoZo.DataVisualization.BarcodeFrame newBarcodeFrame = global::App.Overlays.EditorBridge.CreateBarcodeFrame((NorvoZo.Barcode.BarcodeType)desBarcodeType, text);
            // This Add passes only the insertion mode; the frame is placed by mouse interaction.
            bool success = m_wrapped.Add(newBarcodeFrame, desInsertionMode);
            if(!success) return null;
            return new BarcodeFrameAdapter(newBarcodeFrame);
        }

        /// <summary>
        /// Returns the BarcodeFrame object at the current caret posision.
        /// </summary>
        public BarcodeFrameAdapter GetItem() {
            // The frame at the caret is wrapped as returned, with no null check.
            return new BarcodeFrameAdapter(m_wrapped.GetItem());
        }

        /// <summary>
        /// Returns the BarcodeFrame object with the specified id.
        /// </summary>
        public BarcodeFrameAdapter GetItem(int id) {
            return new BarcodeFrameAdapter(m_wrapped.GetItem(id));
        }

        /// <summary>
        /// Returns the BarcodeFrame object with the specified name.
        /// </summary>
        public BarcodeFrameAdapter GetItem(string name) {
            return new BarcodeFrameAdapter(m_wrapped.GetItem(name));
        }



        /// <summary>
        /// Removes a given BarcodeFrame from the collection.
        /// </summary>
        /// <param name="hashcode">Hashcode used to identify the specific BarcodeFrame within the BarcodeCollection</param>
        /// <param name="index">BarcodeFrame index. It may be <code>-1</code> if unknown, but supplying it improves performance.</param>
        public bool Remove(int hashcode, int index) {
            // The frame is located by hash code, and by index when one is known; a changed frame
            // throws.
            NorvoZo.DataVisualization.BarcodeFrame barcodeFrame = GetAdapterByHashcode(hashcode, index).Wrapped as NorvoZo.DataVisualization.BarcodeFrame;
            return m_wrapped.Remove(barcodeFrame);
        }

        protected override ObteZoClassAdapter Adapt(NorvoZo.DataVisualization.BarcodeFrame item, int index) {
            // The index is kept so later hash code lookups can use it.
            return new BarcodeFrameAdapter(item, index);
        }
    }
}
