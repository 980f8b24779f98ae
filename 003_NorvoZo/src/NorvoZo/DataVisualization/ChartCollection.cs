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
        /// Adds a chart frame at a text position (-1: the current input position) with a
        /// horizontal alignment.
        /// </summary>
        public bool Add(ChartFrame chartFrame, HorizontalAlignment alignment, int textPosition, FrameInsertionMode insertionMode)
        {
            chartFrame.Alignment = alignment;
            return this.ᜀ(chartFrame, chartFrame.Chart, insertionMode, textPosition, Point.Empty, 0, 100);
        }

        /// <summary>
        /// Adds a chart frame at a text position at a location (twips) relative to the
        /// paragraph.
        /// </summary>
        public bool Add(ChartFrame chartFrame, Point location, int textPosition, FrameInsertionMode insertionMode)
        {
            chartFrame.Location = location;
            return this.ᜀ(chartFrame, chartFrame.Chart, insertionMode, textPosition, location, 0, 100);
        }

        /// <summary>
        /// Adds a chart frame at a location (twips) on a page (1-based).
        /// </summary>
        public bool Add(ChartFrame chartFrame, int pageNumber, Point location, FrameInsertionMode insertionMode)
        {
            Page page = new PageCollection(this.internalControl)[pageNumber];
            if (page == null)
                return false;
            chartFrame.Location = location;
            return this.ᜀ(chartFrame, chartFrame.Chart, insertionMode | FrameInsertionMode.FixedOnPage, page.Start - 1, location, 0, 100);
        }

        /// <summary>
        /// Adds a chart frame at a location (twips) in the document.
        /// </summary>
        public bool Add(ChartFrame chartFrame, Point location, FrameInsertionMode insertionMode)
        {
            int textPosition = this.internalControl.PositionAt(location);
            chartFrame.Location = location;
            return this.ᜀ(chartFrame, chartFrame.Chart, insertionMode, textPosition, location, 0, 100);
        }

        /// <summary>
        /// Returns the selected chart frame, or null.
        /// </summary>
        public ChartFrame GetItem()
        {
            return GetItem(this.internalControl.ActiveFrameId);
        }

        /// <summary>
        /// Returns the chart frame with the name, or null.
        /// </summary>
        public ChartFrame GetItem(string name)
        {
            foreach (ChartFrame chartFrame in this)
                if (chartFrame.Name == name)
                    return chartFrame;
            return null;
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
