// Engine stand-in: the component a chart, barcode or drawing frame shows, looked up by frame id
// for the control's frame events (ObteZoCore.Charts[id], Barcodes[id], Drawings[id]).
using System;

namespace NorvoZo.DataVisualization
{
    internal partial class ControlProxy
    {
        internal ControlProxy(object component)
        {
            Component = component;
        }

        /// <summary>
        /// The chart, barcode or drawing the frame shows; null when there is no such frame.
        /// </summary>
        internal object Component { get; private set; }
    }

    internal sealed partial class DrawingProxy : ControlProxy
    {
        internal DrawingProxy(object component) : base(component)
        {
        }
    }

    public partial class ChartCollection
    {
        internal ControlProxy this[int id]
        {
            get
            {
                ChartFrame frame = GetItem(id);
                return new ControlProxy(frame != null ? frame.Chart : null);
            }
        }
    }

    public partial class BarcodeCollection
    {
        internal ControlProxy this[int id]
        {
            get
            {
                BarcodeFrame frame = GetItem(id);
                return new ControlProxy(frame != null ? frame.Barcode : null);
            }
        }
    }

    public partial class DrawingCollection
    {
        internal object this[int id]
        {
            get
            {
                DrawingFrame frame = GetItem(id);
                return new DrawingProxy(frame != null ? frame.Drawing : null);
            }
        }
    }
}
