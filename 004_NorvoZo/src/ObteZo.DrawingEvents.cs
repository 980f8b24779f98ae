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
    [DesignerAttribute("NorvoZo.ObteZoDesigner, NorvoZo.Windows.Forms.Design, Version=27.0.111.500, Culture=neutral, PublicKeyToken=6b83fe9a75cfb638")]
    public partial class ObteZo : Control, IFormattedText, IObteZo, INotifyPropertyChanged 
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

    }


    #endregion
}
