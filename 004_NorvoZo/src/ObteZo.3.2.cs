using System;
using System.Runtime.CompilerServices;

using System.Windows.Forms;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.ComponentModel.Design;

using NorvoZo.ImageProvider;


namespace NorvoZo
{
    #region ObteZo

    /// <summary>
    /// Represents a ObteZo that can display formatted text and other embedded objects
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(ObteZoLicenseProvider)), DesignerAttribute("NorvoZo.ObteZoDesigner, NorvoZo.Windows.Forms.Design, Version=27.0.111.500, Culture=neutral, PublicKeyToken=6b83fe9a75cfb638")]
    public partial class ObteZo : Control, IFormattedText, IObteZo, INotifyPropertyChanged 
    {

        /// <summary>
        /// Occurs when a chart is moved.
        /// </summary>
        [TXCategory("CAT_CHARTS"), TXDescription("EVENT_CHARTMOVED")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartMoved;

        /// <summary>
        /// Raises the ChartMoved event.
        /// </summary>
        protected virtual void OnChartMoved(NorvoZo.DataVisualization.ChartEventArgs e)
        {
            // The event field is null while no handler is attached, so raising with no subscribers
            // does nothing and e is never used.
            if (this.ChartMoved != null)
            {
                // Handlers run synchronously on the calling thread, in the order they were
                // attached. OnChartMoved returns only after every handler has finished.
                this.ChartMoved(this, e);
            }
        }


        /// <summary>
        /// Occurs when a chart is resized.
        /// </summary>
        [TXCategory("CAT_CHARTS"), TXDescription("EVENT_CHARTSIZED")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartSized;

        /// <summary>
        /// Raises the ChartSized event.
        /// </summary>
        protected virtual void OnChartSized(NorvoZo.DataVisualization.ChartEventArgs e)
        {
            // A derived class that overrides OnChartSized must call the base method, or attached
            // ChartSized handlers are never invoked.
            if (this.ChartSized != null)
            {
                // Every handler receives the same e instance, so anything one handler changes on
                // it is seen by the handlers after it.
                this.ChartSized(this, e);
            }
        }



        /// <summary>
        /// Occurs when a chart is right-clicked.
        /// </summary>
        [TXCategory("CAT_CHARTS"), TXDescription("EVENT_CHARTRIGHTCLICKED")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartRightClicked;

        /// <summary>
        /// Raises the ChartRightClicked event.
        /// </summary>
        protected virtual void OnChartRightClicked(NorvoZo.DataVisualization.ChartEventArgs e)
        {
            // A null check is needed because invoking a delegate with no subscribers would throw
            // NullReferenceException.
            if (this.ChartRightClicked != null)
            {
                // If a handler throws, the exception propagates out of this method and the
                // handlers attached after it do not run.
                this.ChartRightClicked(this, e);
            }
        }


        /// <summary>
        /// Occurs when a chart is selected.
        /// </summary>
        [TXCategory("CAT_CHARTS"), TXDescription("EVENT_CHARTSELECTED")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartSelected;

        /// <summary>
        /// Raises the ChartSelected event.
        /// </summary>
        protected virtual void OnChartSelected(NorvoZo.DataVisualization.ChartEventArgs e)
        {
            // The handler list is empty until a host subscribes, so the control can raise
            // ChartSelected whether or not anyone listens.
            if (this.ChartSelected != null)
            {
                // The sender passed to handlers is always this control, not the chart. The chart
                // is identified only through e.
                this.ChartSelected(this, e);
            }
        }


       
        /// <summary>
        /// Occurs when a chart is deselected.
        /// </summary>
        [TXCategory("CAT_CHARTS"), TXDescription("EVENT_CHARTDESELECTED")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartDeselected;

        /// <summary>
        /// Raises the ChartDeselected event.
        /// </summary>
        protected virtual void OnChartDeselected(NorvoZo.DataVisualization.ChartEventArgs e)
        {
            // The same null check as the other raisers. With no subscribers, deselecting a chart
            // produces no notification.
            if (this.ChartDeselected != null)
            {
                // ChartDeselected is a separate event from ChartSelected, so a host that tracks
                // selection must subscribe to both.
                this.ChartDeselected(this, e);
            }
        }


        /// <summary>
        /// Occurs when a barcode is clicked.
        /// </summary>
        [TXCategory("CAT_BARCODES"), TXDescription("EVENT_BARCODECLICKED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeClicked;

        /// <summary>
        /// Raises the BarcodeClicked event.
        /// </summary>
        protected virtual void OnBarcodeClicked(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            // With no BarcodeClicked subscriber, the click reaches no host code through this
            // event.
            if (this.BarcodeClicked != null)
            {
                // The call blocks until all handlers return, so slow handlers delay whatever code
                // raised the click.
                this.BarcodeClicked(this, e);
            }
        }


        /// <summary>
        /// Occurs when a barcode is created.
        /// </summary>
        [TXCategory("CAT_BARCODES"), TXDescription("EVENT_BARCODECREATED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeCreated;

        /// <summary>
        /// Raises the BarcodeCreated event.
        /// </summary>
        protected virtual void OnBarcodeCreated(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            // BarcodeCreated is skipped entirely when nothing is attached, so there is no place to
            // observe creation without subscribing.
            if (this.BarcodeCreated != null)
            {
                // Handlers run in subscription order with the same e. An exception stops the
                // remaining handlers and reaches the caller.
                this.BarcodeCreated(this, e);
            }
        }


        /// <summary>
        /// Occurs when a barcode is deleted.
        /// </summary>
        [TXCategory("CAT_BARCODES"), TXDescription("EVENT_BARCODEDELETED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeDeleted;

        /// <summary>
        /// Raises the BarcodeDeleted event.
        /// </summary>
        protected virtual void OnBarcodeDeleted(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            // A null check is needed because the event field is null until the first handler is
            // added.
            if (this.BarcodeDeleted != null)
            {
                // Each handler receives this control as sender and the BarcodeEventArgs given to
                // this method.
                this.BarcodeDeleted(this, e);
            }
        }


        /// <summary>
        /// Occurs when a barcode is double-clicked.
        /// </summary>
        [TXCategory("CAT_BARCODES"), TXDescription("EVENT_BARCODEDOUBLECLICKED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeDoubleClicked;

        /// <summary>
        /// Raises the BarcodeDoubleClicked event.
        /// </summary>
        protected virtual void OnBarcodeDoubleClicked(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            // Overriding OnBarcodeDoubleClicked without calling base suppresses the event for all
            // subscribers.
            if (this.BarcodeDoubleClicked != null)
            {
                // A double click is raised through its own event. Whether BarcodeClicked is also
                // raised depends on the caller.
                this.BarcodeDoubleClicked(this, e);
            }
        }


        /// <summary>
        /// Occurs when a barcode is moved.
        /// </summary>
        [TXCategory("CAT_BARCODES"), TXDescription("EVENT_BARCODEMOVED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeMoved;

        /// <summary>
        /// Raises the BarcodeMoved event.
        /// </summary>
        protected virtual void OnBarcodeMoved(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            // Nothing is raised when no handler is attached.
            if (this.BarcodeMoved != null)
            {
                // Handlers run one after another on the calling thread before this method returns.
                this.BarcodeMoved(this, e);
            }
        }


        /// <summary>
        /// Occurs when a barcode is resized.
        /// </summary>
        [TXCategory("CAT_BARCODES"), TXDescription("EVENT_BARCODESIZED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeSized;

        /// <summary>
        /// Raises the BarcodeSized event.
        /// </summary>
        protected virtual void OnBarcodeSized(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            // The null check makes raising BarcodeSized with no subscribers a no-op.
            if (this.BarcodeSized != null)
            {
                // An exception from a handler propagates to the caller and skips the handlers
                // attached after it.
                this.BarcodeSized(this, e);
            }
        }


        /// <summary>
        /// Occurs when the barcode is right-clicked.
        /// </summary>
        [TXCategory("CAT_BARCODES"), TXDescription("EVENT_BARCODERIGHTCLICKED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeRightClicked;

        /// <summary>
        /// Raises the BarcodeRightClicked event.
        /// </summary>
        protected virtual void OnBarcodeRightClicked(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            // With no subscriber, a right click on a barcode raises nothing here.
            if (this.BarcodeRightClicked != null)
            {
                // All handlers share the one e instance passed in.
                this.BarcodeRightClicked(this, e);
            }
        }


        /// <summary>
        /// Occurs when the barcode is selected.
        /// </summary>
        [TXCategory("CAT_BARCODES"), TXDescription("EVENT_BARCODESELECTED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeSelected;

        /// <summary>
        /// Raises the BarcodeSelected event.
        /// </summary>
        protected virtual void OnBarcodeSelected(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            // BarcodeSelected is raised only when at least one handler is attached.
            if (this.BarcodeSelected != null)
            {
                // The sender is this control. Handlers run in the order they were attached.
                this.BarcodeSelected(this, e);
            }
        }


        /// <summary>
        /// Occurs when the barcode is deselected.
        /// </summary>
        [TXCategory("CAT_BARCODES"), TXDescription("EVENT_BARCODEDESELECTED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeDeselected;


        /// <summary>
        /// Raises the BarcodeDeselected event.
        /// </summary>
        protected virtual void OnBarcodeDeselected(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            // This is the counterpart of OnBarcodeSelected. It is a no-op when nothing is
            // subscribed.
            if (this.BarcodeDeselected != null)
            {
                // Each handler completes before the next one starts, because the multicast
                // delegate calls them in sequence.
                this.BarcodeDeselected(this, e);
            }
        }


        /// <summary>
        /// Occurs when a drawing is clicked.
        /// </summary>
        [TXCategory("CAT_DRAWINGS"), TXDescription("EVENT_DRAWINGCLICKED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingClicked;

        /// <summary>
        /// Raises the DrawingClicked event.
        /// </summary>
        protected virtual void OnDrawingClicked(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            // Drawing events follow the same pattern as charts and barcodes: no subscribers means
            // no call.
            if (this.DrawingClicked != null)
            {
                // Handlers run synchronously, and a throwing handler stops the rest.
                this.DrawingClicked(this, e);
            }
        }


        /// <summary>
        /// Occurs when a drawing is created.
        /// </summary>
        [TXCategory("CAT_DRAWINGS"), TXDescription("EVENT_DRAWINGCREATED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingCreated;
        
        /// <summary>
        /// Raises the DrawingCreated event.
        /// </summary>
        protected virtual void OnDrawingCreated(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            // The null check is needed because the event has no handlers until a host subscribes.
            if (this.DrawingCreated != null)
            {
                // Every DrawingCreated handler receives the same DrawingEventArgs instance.
                this.DrawingCreated(this, e);
            }
        }


        /// <summary>
        /// Occurs when a drawing is deleted.
        /// </summary>
        [TXCategory("CAT_DRAWINGS"), TXDescription("EVENT_DRAWINGDELETED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingDeleted;

        /// <summary>
        /// Raises the DrawingDeleted event.
        /// </summary>
        protected virtual void OnDrawingDeleted(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            // DrawingDeleted is not raised when no handler is attached.
            if (this.DrawingDeleted != null)
            {
                // The call returns only after every handler has finished.
                this.DrawingDeleted(this, e);
            }
        }


        /// <summary>
        /// Occurs when a drawing is double-clicked.
        /// </summary>
        [TXCategory("CAT_DRAWINGS"), TXDescription("EVENT_DRAWINGDOUBLECLICKED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingDoubleClicked;

        /// <summary>
        /// Raises the DrawingDoubleClicked event.
        /// </summary>
        protected virtual void OnDrawingDoubleClicked(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            // A derived override must call base to keep DrawingDoubleClicked reaching subscribers.
            if (this.DrawingDoubleClicked != null)
            {
                // The sender is always this control, and the drawing is carried in e.
                this.DrawingDoubleClicked(this, e);
            }
        }


        /// <summary>
        /// Occurs when a drawing is moved.
        /// </summary>
        [TXCategory("CAT_DRAWINGS"), TXDescription("EVENT_DRAWINGMOVED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingMoved;

        /// <summary>
        /// Raises the DrawingMoved event.
        /// </summary>
        protected virtual void OnDrawingMoved(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            // With no subscribers, nothing is raised.
            if (this.DrawingMoved != null)
            {
                // Handlers are invoked in subscription order on the calling thread.
                this.DrawingMoved(this, e);
            }
        }


        /// <summary>
        /// Occurs when a drawing is resized.
        /// </summary>
        [TXCategory("CAT_DRAWINGS"), TXDescription("EVENT_DRAWINGSIZED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingSized;

        /// <summary>
        /// Raises the DrawingSized event.
        /// </summary>
        protected virtual void OnDrawingSized(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            // The null check makes raising DrawingSized with no subscribers a no-op.
            if (this.DrawingSized != null)
            {
                // An exception from a handler propagates out of OnDrawingSized to the caller.
                this.DrawingSized(this, e);
            }
        }

    }


    #endregion
}
