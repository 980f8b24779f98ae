using System.Drawing;
using System.Linq;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Viewers;

namespace DialogViewers
{
    /// <summary>
    /// A viewer that sends the changed parts of its view as tiles for a dialog, one image at a
    /// time: changes made while an image is unacknowledged are sent together with the
    /// acknowledgement.
    /// </summary>
    internal abstract class UsesTileAlgorithm : HasUI
    {
        protected readonly CommandSender m_sender;
        private bool m_changedWhileWaiting;

        protected UsesTileAlgorithm(View view, UserInput input, CommandSender sender, ComponentType type)
            : base(view, input, type)
        {
            m_sender = sender;
        }

        protected virtual TXDialogType DialogType
        {
            get { return TXDialogType.Unknown; }
        }

        protected virtual int DialogNestingDepth
        {
            get { return 0; }
        }

        protected override void ViewChanged(object sender, ViewChangedEventArgs e)
        {
            if (IsPaused || IsWaiting)
            {
                m_changedWhileWaiting |= IsWaiting;
                return;
            }
            IsWaiting = true;
            SendUpdateRectangle();
        }

        public override void AcknowledgeImage()
        {
            if (IsWaiting)
            {
                IsWaiting = false;
                if (m_changedWhileWaiting)
                {
                    m_changedWhileWaiting = false;
                    IsWaiting = true;
                    SendUpdateRectangle();
                }
            }
            OnImageAckReceived();
        }

        /// <summary>The whole view as PNG; size is the view's size.</summary>
        internal byte[] GetPNGImageBuffer(out Size size)
        {
            using (var bmp = m_view.GetImage())
            {
                size = bmp.Size;
                return bmp.GetBuffer(KnownImageFormat.Png);
            }
        }

        private void SendUpdateRectangle()
        {
            var clip = m_view.GetUpdateRectangle(true);
            using (var bmp = m_view.GetImage(clip))
            {
                var tiles = new ImageTile[] { new BitmapImageTile(clip, bmp) };
                int uid;
                m_sender.SendImageRegionsCommand(ComponentType, DialogType, DialogNestingDepth,
                    tiles.Select(t => t.GetValues()).ToArray<object>(), out uid);
            }
        }
    }
}
