/*
 * Declares four drawing events on the control (right-click, select, deselect, activate), each
 * paired with a protected virtual method that raises it with the control as sender. The raisers
 * only forward the arguments they are given, so other code must call them when the interaction
 * happens. Subclasses can override them to react first, or to stop the event by skipping the base
 * call.
 */
using System;

namespace NorvoZo
{
    [System.ComponentModel.Designer("NorvoZo.ObteZoDesigner, NorvoZo.Windows.Forms.Design, Version=30.0.114.500, Culture=neutral, PublicKeyToken=6b83fe9a75cfb638")]
    public partial class ObteZo : System.Windows.Forms.Control, NorvoZo.IFormattedText, NorvoZo.IObteZo, System.ComponentModel.INotifyPropertyChanged
    {

        #region "Drawings"

        [CategoryId("CAT_DRAWINGS")]
        [EventName("EVENT_DRAWINGRIGHTCLICKED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingRightClicked;

        /// <summary>
        /// Does nothing when no handler is subscribed, so calling it without listeners is harmless.
        /// </summary>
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

        /// <summary>
        /// Handlers run synchronously in subscription order, and an exception from one reaches the
        /// caller and skips the rest.
        /// </summary>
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

        /// <summary>
        /// Every handler receives the same args instance, so changes one handler makes are visible
        /// to later ones.
        /// </summary>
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

        #endregion

    }
}
