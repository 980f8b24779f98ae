/*
 * Shows the tracked-changes component to the client. It reuses the text viewer's image pipeline in
 * bitmap mode and sends the document size and view location as separate commands. The constructor
 * builds its own view generator with a zoom-based resolution, hands the passed generator to a
 * TrackedChangeViewSync, and subscribes to size, page-format and auto-scroll events, each of which
 * reports the new location. RenderCurrentView, HandleImageDataReceived and HandlePong are hidden
 * with new, and the two handlers map a client scroll value onto the view's Y or X location.
 */
using System;
using System.Drawing;

namespace DialogViewers
{
    internal class TrackChangesViewer : TextComponentViewer, IDisposable
    {
        private const NorvoZo.ViewMode TrackChangesViewMode = (NorvoZo.ViewMode)512;

        private Size m_documentSize;
        private readonly TrackedChangeViews.TrackedChangeViewSync gui;
        /// <summary>
        /// Starts at 1 and is replaced by the constructor's zoom; it divides the view size before
        /// that size is converted to twips.
        /// </summary>
        private readonly double zoom = 1d;

        /// <summary>
        /// Hides the base method with new, so calls made through a TextComponentViewer reference,
        /// including the one inside the RenderMode setter, still render a full image.
        /// </summary>
        public new void RenderCurrentView()
        {
            commandSender.SendCommand(
                NorvoZo.Web.Server.ServerCommand.DocumentSizeChanged,
                (int)ComponentType, m_documentSize);
        }


        internal void NotifyViewLocation()
        {
            commandSender.SendCommand(
                NorvoZo.Web.Server.ServerCommand.TextViewLocation,
                (int)ComponentType, 0, viewGenerator.View.Location);
        }
        
        public TrackChangesViewer(NorvoZo.ServerVisualisation.TextViewGenerator viewGen, NorvoZo.Web.Server.Process.CommandSender cmdSender, double zoomFactorForDocumentStart)
            : base(GenerateTextComponentViewGenerator(zoomFactorForDocumentStart), NorvoZo.Web.Server.ComponentType.TrackChangesView, cmdSender)
        {
            viewGenerator.DocumentSizeChanged += textView_DocumentSizeChanged;
            viewGenerator.PageFormatChanged += textView_PageFormatChanged;

            // View events
            m_view.AutoHScroll += m_view_AutoHScroll;
            m_view.AutoVScroll += m_view_AutoVScroll;
            viewGenerator.ViewMode = TrackChangesViewMode;

            gui = new TrackedChangeViews.TrackedChangeViewSync(this);
            gui.ViewGenerator = viewGen;
            zoom = zoomFactorForDocumentStart;

            // Bitmap differs from the default Auto, so the setter runs and renders a full bitmap
            // through the base RenderCurrentView.
            base.RenderMode = NorvoZo.Web.Server.Process.Viewers.ComponentRenderMode.Bitmap;
        }

        internal void ApplyTrackChanges()
        {
            if (gui != null) {
                gui.RebuildEntries();
            }
        }

        public void ScrollViewBy(int dx, int dy)
        {
            System.Drawing.Point newLocation = new System.Drawing.Point(viewGenerator.View.Location.X + dx, viewGenerator.View.Location.Y + dy);
            viewGenerator.View.Location = newLocation;

            NotifyViewLocation();
        }

        /// <summary>
        /// Maps newVal from the range 0 to the document height onto 0 to diff for the Y location; a
        /// zero height returns early, before the division. Example: height 10000, newVal 5000 and a
        /// diff of 8000 give 0.5 × 8000 = 4000.
        /// </summary>
        public new void HandleImageDataReceived(int newVal)
        {
            if (m_documentSize.Height == 0) { return; }
            int diff = m_documentSize.Height - App.Overlays.EditorBridge.PixelsToTwips((int)Math.Round(viewGenerator.View.Size.Height / zoom), viewGenerator.View.ZoomFactor);
            double newCenter = (double)newVal / (double)m_documentSize.Height;
            viewGenerator.View.Location = new Point(viewGenerator.View.Location.X, (int)Math.Round(newCenter * diff));

            NotifyViewLocation();
        }

        internal new void HandlePong(int newVal)
        {
            if (m_documentSize.Width == 0) { return; }
            int diff = m_documentSize.Width - App.Overlays.EditorBridge.PixelsToTwips((int)Math.Round(viewGenerator.View.Size.Width / zoom), viewGenerator.View.ZoomFactor);
            // Horizontal counterpart, with ScrollPadding added before scaling and subtracted
            // afterwards. Example: width 10000, padding 100, newVal 4900 and a diff of 6000 give
            // 0.5 × 6000 − 100 = 2900.
            double newCenter = (double)(newVal + viewGenerator.View.ScrollPadding) / (double)m_documentSize.Width;
            viewGenerator.View.Location = new Point((int)Math.Round(newCenter * diff) - viewGenerator.View.ScrollPadding, viewGenerator.View.Location.Y);

            NotifyViewLocation();
        }

        public void Dispose() 
        {
            // The null check makes a second Dispose do nothing; the sync object is unlinked from
            // its generator before viewGenerator is disposed.
            if (viewGenerator != null) {
                viewGenerator.DocumentSizeChanged -= textView_DocumentSizeChanged;
                viewGenerator.PageFormatChanged -= textView_PageFormatChanged;

                m_view.AutoHScroll -= m_view_AutoHScroll;
                m_view.AutoVScroll -= m_view_AutoVScroll;

                gui.ViewGenerator = null;

                viewGenerator.Dispose();
                viewGenerator = null;
            }
        }

        private void textView_DocumentSizeChanged(object sender, NorvoZo.ServerVisualisation.DocumentSizeChangedEventArgs e)
        {
            // The size is kept for the scroll-mapping handlers and sent to the client at once.
            m_documentSize = new Size(e.Width, e.Height);
            RenderCurrentView();
        }
        
        private void textView_PageFormatChanged(object sender, EventArgs e)
        {
            NotifyViewLocation();
        }

        private void m_view_AutoVScroll(object sender, EventArgs e)
        {
            NotifyViewLocation();
        }

        private void m_view_AutoHScroll(object sender, EventArgs e)
        {
            NotifyViewLocation();
        }

        private static NorvoZo.ServerVisualisation.TextViewGenerator GenerateTextComponentViewGenerator(double zoomFac = 1.0)
        {
            NorvoZo.ServerVisualisation.TextViewGenerator viewGen = new NorvoZo.ServerVisualisation.TextViewGenerator();
            viewGen.Create();
            // For example, a zoom of 1.25 gives round(96 × 1.25) = 120.
            viewGen.Resolution = (int)Math.Round(96 * zoomFac);
            return viewGen;
        }
    }
}
