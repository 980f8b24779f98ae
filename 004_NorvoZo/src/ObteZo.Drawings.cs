namespace NorvoZo
{
    // DrawingDeactivated, which HandleNotification raises and no file declares; the other drawing
    // events stand in ObteZo.DrawingEvents.cs and ObteZo.DrawingSelectionEvents.cs.
    public partial class ObteZo
    {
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
