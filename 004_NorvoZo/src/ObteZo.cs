namespace NorvoZo
{
	using NorvoZo.DataVisualization;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    [Designer("NorvoZo.ObteZoDesigner," +
		" NorvoZo.Windows.Forms.Design, " +
		"Version=32.0.116.500," +
		" Culture=neutral," +
		" PublicKeyToken=6b83fe9a75cfb638")]
    public partial class ObteZo : Control, IFormattedText, IObteZo, INotifyPropertyChanged
    {

		#region  -- implementation --

		/// <summary>
		/// The category and description are resource keys, not display text. They group the chart
		/// events together in the designer's property grid. Renaming a key without updating the
		/// resources leaves the entry without a localized caption.
		/// </summary>
		[LocalizedCategory("CAT_CHARTS")]
        [LocalizedDescription("EVENT_CHARTCLICKED")]
        public event ChartEventHandler ChartClicked;
        /// <summary>
        /// RaiseEvent method for ChartClicked.
        /// </summary>
        /// <param name="e">Chart event arguments.</param>
        protected virtual void OnChartClicked(ChartEventArgs e)
        {
            // Copying the delegate into a local means the null check and the call see the same
            // invocation list. If another thread removed the last handler between the check and
            // the call, reading the field twice could throw a NullReferenceException. Handlers run
            // in the order they were added, on the thread that calls this method.
            var evt = this.ChartClicked;
            if (evt != null)
                evt(this, e);
        }
        
        [LocalizedCategory("CAT_CHARTS")]
        [LocalizedDescription("EVENT_CHARTCREATED")]
        public event ChartEventHandler ChartCreated;
        /// <summary>
        /// RaiseEvent method for ChartCreated.
        /// </summary>
        /// <param name="e">Chart event arguments.</param>
        protected virtual void OnChartCreated(ChartEventArgs e)
        {
            // When nothing is subscribed, the raise does nothing. No exception is thrown and the
            // arguments are not used.
            var evt = this.ChartCreated;
            if (evt != null)
            {
                evt(this, e);
            }
        }

        [LocalizedCategory("CAT_CHARTS")]
        [LocalizedDescription("EVENT_CHARTDELETED")]
        public event ChartEventHandler ChartDeleted;
        /// <summary>
        /// RaiseEvent method for ChartDeleted.
        /// </summary>
        /// <param name="e">Chart event arguments.</param>
        protected virtual void OnChartDeleted(ChartEventArgs e)
        {
            // The local copy keeps this raise consistent even if handlers are added or removed
            // while it runs. A handler that unsubscribes during the call still receives this
            // event, because the copied list is fixed.
            var evt = ChartDeleted;
            if (evt != null)
            {
                evt(this, e);
            }
        }
		
		[LocalizedCategory("CAT_CHARTS")]
        [LocalizedDescription("EVENT_CHARTDOUBLECLICKED")]
        public event ChartEventHandler ChartDoubleClicked;
        /// <summary>
        /// RaiseEvent method for ChartDoubleClicked.
        /// </summary>
        /// <param name="e">Chart event arguments.</param>
        protected virtual void OnChartDoubleClicked(ChartEventArgs e)
        {
            // A double-click raises only this event. Whether ChartClicked is raised first depends
            // on the caller, not on this method.
            var evt = this.ChartDoubleClicked;
            if (evt != null)
                evt(this, e);
        }
        
		[LocalizedCategory("CAT_CHARTS")]
        [LocalizedDescription("EVENT_CHARTMOVED")]
        public event ChartEventHandler ChartMoved;
        /// <summary>
        /// RaiseEvent method for ChartMoved.
        /// </summary>
        /// <param name="e">Chart event arguments.</param>
        protected virtual void OnChartMoved(ChartEventArgs e)
        {
            if (ChartMoved != null)
                ChartMoved(this, e);
        }

		[LocalizedCategory("CAT_CHARTS")]
        [LocalizedDescription("EVENT_CHARTSIZED")]
        public event ChartEventHandler ChartSized;
        /// <summary>
        /// RaiseEvent method for ChartSized.
        /// </summary>
        /// <param name="e">Chart event arguments.</param>
        protected virtual void OnChartSized(ChartEventArgs e)
        {
            // The same arguments object goes to every handler in turn. A change one handler makes
            // to it is visible to the handlers after it.
            var evt = ChartSized;
            if (evt != null)
                evt(this, e);
        }

		[LocalizedCategory("CAT_CHARTS")]
        [LocalizedDescription("EVENT_CHARTRIGHTCLICKED")]
        public event ChartEventHandler ChartRightClicked;
        /// <summary>
        /// RaiseEvent method for ChartRightClicked.
        /// </summary>
        /// <param name="e">Chart event arguments.</param>
        protected virtual void OnChartRightClicked(ChartEventArgs e)
        {
            // The right-click event has no default action here, so the caller decides what the
            // host sees. For example, the caller may show a context menu after this returns.
            var evt = this.ChartRightClicked;
            if (evt != null)
                evt(this, e);
        }

		[LocalizedCategory("CAT_CHARTS")]
        [LocalizedDescription("EVENT_CHARTSELECTED")]
        public event ChartEventHandler ChartSelected;
        /// <summary>
        /// RaiseEvent method for ChartSelected.
        /// </summary>
        /// <param name="e">Chart event arguments.</param>
        protected virtual void OnChartSelected(ChartEventArgs e)
        {
            // Selection and deselection are separate events. A host that tracks the current chart
            // needs both to stay in step with the document.
            var evt = ChartSelected;
            if (evt != null)
                evt(this, e);
        }

		[LocalizedCategory("CAT_CHARTS")]
        [LocalizedDescription("EVENT_CHARTDESELECTED")]
        public event ChartEventHandler ChartDeselected;
        /// <summary>
        /// RaiseEvent method for ChartDeselected.
        /// </summary>
        /// <param name="e">Chart event arguments.</param>
        protected virtual void OnChartDeselected(ChartEventArgs e)
        {
            var evt = ChartDeselected;
            if (evt != null)
                evt(this, e);
        }

        /// <summary>
        /// Barcode events use their own category key. This keeps them apart from chart and drawing
        /// events in the property grid.
        /// </summary>
        [LocalizedCategory("CAT_BARCODES")]
        [LocalizedDescription("EVENT_BARCODECLICKED")]
        public event BarcodeEventHandler BarcodeClicked;
        /// <summary>
        /// RaiseEvent method for BarcodeClicked.
        /// </summary>
        /// <param name="e">Barcode event arguments.</param>
        protected virtual void OnBarcodeClicked(BarcodeEventArgs e)
        {
            var evt = BarcodeClicked;
            if (evt != null)
                evt(this, e);
        }
        
        [LocalizedCategory("CAT_BARCODES")]
        [LocalizedDescription("EVENT_BARCODECREATED")]
        public event BarcodeEventHandler BarcodeCreated;
        /// <summary>
        /// RaiseEvent method for BarcodeCreated.
        /// </summary>
        /// <param name="e">Barcode event arguments.</param>
        protected virtual void OnBarcodeCreated(BarcodeEventArgs e)
        {
            // Handlers may throw. An exception leaves this method, and any handlers later in the
            // list are not called.
            var evt = BarcodeCreated;
            if (evt != null)
            {
                evt(this, e);
            }
        }

        [LocalizedCategory("CAT_BARCODES")]
        [LocalizedDescription("EVENT_BARCODEDELETED")]
        public event BarcodeEventHandler BarcodeDeleted;
        /// <summary>
        /// RaiseEvent method for BarcodeDeleted.
        /// </summary>
        /// <param name="e">Barcode event arguments.</param>
        protected virtual void OnBarcodeDeleted(BarcodeEventArgs e)
        {
            var evt = BarcodeDeleted;
            if (evt != null)
            {
                evt(this, e);
            }
        }
		
		[LocalizedCategory("CAT_BARCODES")]
        [LocalizedDescription("EVENT_BARCODEDOUBLECLICKED")]
        public event BarcodeEventHandler BarcodeDoubleClicked;
        /// <summary>
        /// RaiseEvent method for BarcodeDoubleClicked.
        /// </summary>
        /// <param name="e">Barcode event arguments.</param>
        protected virtual void OnBarcodeDoubleClicked(BarcodeEventArgs e)
        {
            var evt = this.BarcodeDoubleClicked;
            if (evt != null)
                evt(this, e);
        }
        
		[LocalizedCategory("CAT_BARCODES")]
        [LocalizedDescription("EVENT_BARCODEMOVED")]
        public event BarcodeEventHandler BarcodeMoved;
        /// <summary>
        /// RaiseEvent method for BarcodeMoved.
        /// </summary>
        /// <param name="e">Barcode event arguments.</param>
        protected virtual void OnBarcodeMoved(BarcodeEventArgs e)
        {
            if (BarcodeMoved != null)
                BarcodeMoved(this, e);
        }

		[LocalizedCategory("CAT_BARCODES")]
        [LocalizedDescription("EVENT_BARCODESIZED")]
        public event BarcodeEventHandler BarcodeSized;
        /// <summary>
        /// RaiseEvent method for BarcodeSized.
        /// </summary>
        /// <param name="e">Barcode event arguments.</param>
        protected virtual void OnBarcodeSized(BarcodeEventArgs e)
        {
            var evt = BarcodeSized;
            if (evt != null)
                evt(this, e);
        }
		
		[LocalizedCategory("CAT_BARCODES")]
        [LocalizedDescription("EVENT_BARCODERIGHTCLICKED")]
        public event BarcodeEventHandler BarcodeRightClicked;
        /// <summary>
        /// RaiseEvent method for BarcodeRightClicked.
        /// </summary>
        /// <param name="e">Barcode event arguments.</param>
        protected virtual void OnBarcodeRightClicked(BarcodeEventArgs e)
        {
            var evt = this.BarcodeRightClicked;
            if (evt != null)
                evt(this, e);
        }

		[LocalizedCategory("CAT_BARCODES")]
        [LocalizedDescription("EVENT_BARCODESELECTED")]
        public event BarcodeEventHandler BarcodeSelected;
        /// <summary>
        /// RaiseEvent method for BarcodeSelected.
        /// </summary>
        /// <param name="e">Barcode event arguments.</param>
        protected virtual void OnBarcodeSelected(BarcodeEventArgs e)
        {
            // The copy to a local gives a stable invocation list even while handlers are being
            // added or removed.
            var evt = BarcodeSelected;
            if (evt != null)
                evt(this, e);
        }

		[LocalizedCategory("CAT_BARCODES")]
        [LocalizedDescription("EVENT_BARCODEDESELECTED")]
        public event BarcodeEventHandler BarcodeDeselected;
        /// <summary>
        /// RaiseEvent method for BarcodeDeselected.
        /// </summary>
        /// <param name="e">Barcode event arguments.</param>
        protected virtual void OnBarcodeDeselected(BarcodeEventArgs e)
        {
            var evt = BarcodeDeselected;
            if (evt != null)
                evt(this, e);
        }

		/// <summary>
		/// Drawing events use their own category key and their own event-arguments type. Handlers
		/// for charts or barcodes cannot be attached to this event.
		/// </summary>
		[LocalizedCategory("CAT_DRAWINGS")]
        [LocalizedDescription("EVENT_DRAWINGCLICKED")]
        public event DrawingEventHandler DrawingClicked;
        /// <summary>
        /// RaiseEvent method for DrawingClicked.
        /// </summary>
        /// <param name="e">Drawing event arguments.</param>
        protected virtual void OnDrawingClicked(DrawingEventArgs e)
        {
            // The local copy guards against the last handler being removed between the null check
            // and the call.
            var evt = this.DrawingClicked;
            if (evt != null)
                evt(this, e);
        }
        
        #endregion
    }
}
