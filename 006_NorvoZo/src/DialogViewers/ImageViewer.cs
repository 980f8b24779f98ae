/*
 * Sends a view's rendered image to the client as tiles, with at most one update awaiting
 * acknowledgement. A view change renders the update rectangle into a single bitmap tile, encodes
 * it with the default PNG settings and sends it through the CommandSender. Changes that arrive
 * while waiting are folded into one flag and replayed when the client acknowledges the image.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using NorvoZo;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Viewers;

namespace DialogViewers
{
    internal class ImageViewer : HasUI, INotifyPropertyChanged
    {
        /// <summary>
        /// Set when the view changed during a wait, so that AcknowledgeImage knows to send one more
        /// update.
        /// </summary>
        private bool m_receivedInvalidateWhenWaiting;
        readonly CommandSender _sender;

        public ImageViewer(View view, UserInput input, ComponentType type, CommandSender sender) : base(view, input, type)
        {
            _sender = sender;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected override void ViewChanged(object sender, ViewChangedEventArgs e)
        {
            // Changes while paused are dropped. Changes while waiting are only recorded, so
            // several changes during one wait cost a single resend.
            if (IsPaused || IsWaiting)
            {
                if (IsWaiting)
                    m_receivedInvalidateWhenWaiting = true;

                return;
            }

            IsWaiting = true;
            DoUpdateRect();
        }

        public override void AcknowledgeImage()
        {
            if (IsWaiting)
            {
                if (m_receivedInvalidateWhenWaiting)
                {
                    // Replays the recorded change using the view's current update rectangle.
                    DoUpdateRect();
                    m_receivedInvalidateWhenWaiting = false;
                }
                IsWaiting = false;
            }

            OnImageAckReceived();
        }

        bool m_isVisible = true;
        public bool IsVisible
        {
            get => m_isVisible;
            set
            {
                // PropertyChanged fires only when the value actually changes.
                if (m_isVisible != value)
                {
                    m_isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        public override void ChangeCursor(CursorKind from, CursorKind to)
        {
            // Only the target cursor is sent; the previous one is ignored.
            _sender.SendCursorChangedCommand(ComponentType, to);
        }

        void DoUpdateRect()
        {
            var clipRectangle = m_view.GetUpdateRectangle(true);

            DoUpdateRect(clipRectangle);
        }

        void DoUpdateRect(Rectangle clipRectangle)
        {
            try
            {
                // The bitmap is disposed when this block ends, after the tile has been encoded and
                // sent, so the tile must not outlive this call.
                using (var bmp = m_view.GetImage(clipRectangle))
                {
                    DoUpdateRect(clipRectangle, bmp);
                }
            }
            catch (System.ArgumentException)
            {
                // Logs the rectangle that GetImage rejected, then rethrows the original exception.
                System.Console.Error.WriteLine($"View.GetImage(Rectangle clipRectangle) caused an ArgumentException in ToolbarViewer.UpdateRectangle(). ClipRect: {clipRectangle}");
                throw;
            }
        }

        void DoUpdateRect(Rectangle clipRectangle, Bitmap bmp)
        {           
            var tiles = new ImageTile[] { new BitmapImageTile(clipRectangle, bmp) };
            DoUpdateRect(tiles);
        }
        
        void DoUpdateRect(ImageTile[] tiles)
        {
            var values = tiles.Select(tile => tile.GetValues()).ToArray();
            // The processing time reported by the sender is not used.
            int processingTicks;
            _sender.SendImageRegionsCommand(this.ComponentType, values.ToArray(), out processingTicks);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
