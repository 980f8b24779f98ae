namespace NorvoZo.DataVisualization
{
    using System.Drawing;

    /// <summary>
    /// The chart frames of a document.
    /// </summary>
    public partial class ChartCollection : ControlCollection
    {
        internal ChartCollection(ObteZoCore core, ᜀ.ᝡ kernelText)
            : base(global::ᜀ.ᝂ.ᜇ)
        {
            this.ᜀ(core, kernelText);
        }

        internal override ᜂ.ᝎ ᜀ(object p0)
        {
            return new ᜂ.ᝎ(p0, this);
        }

        /// <summary>
        /// Adds a chart frame as a character at a text position (-1: the current input position).
        /// </summary>
        public bool Add(ChartFrame chartFrame, int textPosition)
        {
            return this.ᜀ(chartFrame, chartFrame.Chart, FrameInsertionMode.AsCharacter, textPosition, Point.Empty, 0, 100);
        }

        /// <summary>
        /// Adds a chart frame at the current input position.
        /// </summary>
        public bool Add(ChartFrame chartFrame, FrameInsertionMode insertionMode)
        {
            return this.ᜀ(chartFrame, chartFrame.Chart, insertionMode, -1, Point.Empty, 0, 100);
        }

        /// <summary>
        /// Returns the chart frame with the id, or null.
        /// </summary>
        public ChartFrame GetItem(int id)
        {
            foreach (ChartFrame chartFrame in this)
                if (chartFrame.ID == id)
                    return chartFrame;
            return null;
        }

        public bool Remove(ChartFrame chartFrame)
        {
            return this.internalControl.RemoveObject(chartFrame.ID);
        }
    }
}
