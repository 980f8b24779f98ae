namespace NorvoZo
{
    // The drawing events that only ObteZo.3.2.cs and ObteZo.4.cs hold: those two files stay out of
    // the build (their chart, barcode and DrawingClicked events repeat ObteZo.cs), so these are
    // moved here unchanged, with DrawingDeactivated, which HandleNotification raises.
    public partial class ObteZo
    {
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

        [CategoryId("CAT_DRAWINGS")]
        [EventName("EVENT_DRAWINGRIGHTCLICKED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingRightClicked;

        protected virtual void OnDrawingRightClicked(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            if (this.DrawingRightClicked != null)
            {
                this.DrawingRightClicked(this, e);
            }
        }

        [CategoryId("CAT_DRAWINGS")]
        [EventName("EVENT_DRAWINGSELECTED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingSelected;

        protected virtual void OnDrawingSelected(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            if (this.DrawingSelected != null)
            {
                this.DrawingSelected(this, e);
            }
        }

        [CategoryId("CAT_DRAWINGS")]
        [EventName("EVENT_DRAWINGDESELECTED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingDeselected;

        protected virtual void OnDrawingDeselected(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            if (this.DrawingDeselected != null)
            {
                this.DrawingDeselected(this, e);
            }
        }

        [CategoryId("CAT_DRAWINGS")]
        [EventName("EVENT_DRAWINGACTIVATED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingActivated;

        protected virtual void OnDrawingActivated(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            if (this.DrawingActivated != null)
            {
                this.DrawingActivated(this, e);
            }
        }

        [CategoryId("CAT_DRAWINGS")]
        [EventName("EVENT_DRAWINGDEACTIVATED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingDeactivated;

        protected virtual void OnDrawingDeactivated(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            if (this.DrawingDeactivated != null)
            {
                this.DrawingDeactivated(this, e);
            }
        }
    }
}
