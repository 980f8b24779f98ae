/*
 * Streams a text view to a remote client as bitmap or SVG image updates, and picks between the two
 * formats from measured network timings. View changes arrive through ViewChanged. While one update
 * packet is unacknowledged, further changes are merged into a single pending update, which
 * AcknowledgeImage sends once the client confirms the previous packet. Changes with a scroll delta
 * go out as scroll commands carrying the clip region and the delta; the others go out as region
 * updates. Send-time stopwatches started from CommandSender events are paired with HandlePong and
 * HandleImageDataReceived to keep rolling latency and speed samples, which UseVectorRendering
 * compares against fixed thresholds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Viewers;

namespace DialogViewers
{
    internal class TextComponentViewer : HasUI
    {
        /// <summary>
        /// Number of samples kept in each rolling window; the queues are seeded with this many
        /// a-priori values, and each real sample then replaces the oldest one.
        /// </summary>
        private const int SampleCount = 10;
        private const double LatencyThresholdMs = 20;
        private const double SpeedThresholdKBPerMs = 1875;
        private const double MinVectorResolution = 144;
        /// <summary>
        /// KeyDown compares against this with ==, so a key pressed with any other modifier added to
        /// this one falls through to the base handling.
        /// </summary>
        private const NorvoZo.ServerVisualisation.UserInput.ModifierKeys CtrlModifier = (NorvoZo.ServerVisualisation.UserInput.ModifierKeys)8;

        protected NorvoZo.ServerVisualisation.TextViewGenerator viewGenerator;
        internal readonly NorvoZo.Web.Server.Process.CommandSender commandSender;

        public NorvoZo.ServerVisualisation.TextViewGenerator TextView { get { return viewGenerator; } }
        public Size ViewSize { set { viewGenerator.View.Size = value; } get { return viewGenerator.View.Size; } }
        public Point ViewLocation { get { return viewGenerator.Location; } set { viewGenerator.Location = value; } }
        /// <summary>
        /// Setting the same mode does nothing. A new mode clears the speed samples, so the next
        /// measurement reseeds them with a-priori values, and then re-renders the whole view. The
        /// stored average speed is not reset and keeps its last value until that next measurement.
        /// </summary>
        public ComponentRenderMode RenderMode {
            get { return renderMode; }
            set {
                if (renderMode == value) {
                    return;
                }
                renderMode = value;
                m_lastBitmapSizesKB.Clear();
                m_lastImageUpdateSpeedsKBPerMs.Clear();
                RenderCurrentView();
            }
        }
        /// <summary>
        /// True only in Auto mode, and only when the effective resolution reaches
        /// MinVectorResolution, the latency exceeds LatencyThresholdMs and the speed stays under
        /// SpeedThresholdKBPerMs. Example: Resolution 96 at ZoomFactor 150 gives 96 × 1.5 = 144,
        /// which passes. With the start-up averages of 200 ms and 100 the other two tests pass as
        /// well, so Auto starts on vector output. Explicit Vector mode returns false here, but
        /// callers handle that mode in its own switch branch.
        /// </summary>
        protected bool UseVectorRendering {
            get {
                if (renderMode != ComponentRenderMode.Auto) {
                    return false;
                }
                var zoomFactor = m_view.ZoomFactor / 100.0;
                return viewGenerator.Resolution * zoomFactor >= MinVectorResolution
                    && m_averageCommandLatencyMs > LatencyThresholdMs
                    && m_averageImageUpdateSpeedKBPerMs < SpeedThresholdKBPerMs;
            }
        }
    
        /// <summary>
        /// Byte count of each sent image, keyed by uid; HandleImageDataReceived reads and removes
        /// the entry to compute a transfer speed.
        /// </summary>
        private readonly Dictionary<int, int> m_imageSizes = new Dictionary<int, int>();
        private ComponentRenderMode renderMode = ComponentRenderMode.Auto;
        private readonly Queue<double> m_lastImageUpdateSpeedsKBPerMs = new Queue<double>();
        /// <summary>
        /// Start-up values used by UseVectorRendering before any measurement arrives; they equal
        /// the a-priori seeds used to fill the queues.
        /// </summary>
        private double m_averageImageUpdateSpeedKBPerMs = 100;
        private readonly Queue<double> m_lastCommandLatenciesMs = new Queue<double>();
        private double m_averageCommandLatencyMs = 200;
        private readonly Queue<double> m_lastBitmapSizesKB = new Queue<double>();
        /// <summary>
        /// Stopwatches started when a command goes out, keyed by uid, and stopped and removed by
        /// the matching Handle method when the reply comes back.
        /// </summary>
        private readonly Dictionary<int, Stopwatch> m_bitmapStopwatches = new Dictionary<int, Stopwatch>();
        private readonly Dictionary<int, Stopwatch> m_pingStopwatches = new Dictionary<int, Stopwatch>();
        /// <summary>
        /// One stopwatch per outgoing view packet, stored under the packet uid by ViewChanged and
        /// AcknowledgeImage.
        /// </summary>
        private readonly Dictionary<int, Stopwatch> m_combinedViewChangedStopwatches = new Dictionary<int, Stopwatch>();

        /// <summary>
        /// Source of the uids for scroll packets, which SendScroll draws itself instead of
        /// receiving one from the sender.
        /// </summary>
        private System.Random rand = new System.Random();
        
        public TextComponentViewer(NorvoZo.ServerVisualisation.TextViewGenerator viewGen, NorvoZo.Web.Server.ComponentType type, NorvoZo.Web.Server.Process.CommandSender cmdSender)
            : base(viewGen.View, viewGen.UserInput, type)
        {
            viewGenerator = viewGen;
            commandSender = cmdSender;
            // Both flags start cleared, so the first ViewChanged is sent immediately.
            IsPaused = false;
            IsWaiting = false;

            // events
            viewGenerator.CannotTrackChange += textView_CannotTrackChange;

            // These events fire as commands go out, so a start time is recorded per uid before any
            // reply can arrive.
            commandSender.SendingImageDataCommand += CmdSender_SendingImageDataCommand;
            commandSender.SendingPingCommand += CmdSender_SendingPingCommand;
        }

        private void textView_CannotTrackChange(object sender, NorvoZo.CannotTrackChangeEventArgs e)
        {
            // enable editing anyway
            e.Cancel = false;

            // A new dialog is built for every event and is given the command sender.
            ClientDialogs.CannotTrackChangeDialog2 dlg = new ClientDialogs.CannotTrackChangeDialog2(
                NorvoZo.Web.Server.Process.Properties.Resources.CANNOTTRACKCHANGE_DLG_TITLE,
                NorvoZo.Web.Server.Process.Properties.Resources.CANNOTTRACKCHANGE_DLG_MSG, 
                commandSender,
                ClientDialogs.CannotTrackChangeDialog2.ChangeCategory.Other, 
                ClientDialogs.CannotTrackChangeDialog2.TrackingMode.Enabled);
            dlg.Show();
        }

        protected override void ViewChanged(object sender, NorvoZo.ServerVisualisation.ViewChangedEventArgs e)
        {
            // When paused, the change is dropped entirely. When waiting, it is folded into the
            // pending update, so nothing is lost while a packet is unacknowledged.
            if (IsPaused || IsWaiting) {
                if (IsWaiting) {
                    HandleViewChangedWhileWaiting(e);                    
                }
                return;
            }

            // The watch starts before the send, so its time covers both rendering and sending the
            // packet.
            var combinedViewChangedWatch = Stopwatch.StartNew();
            // Set before sending, so any ViewChanged raised during the send is merged instead of
            // being sent as a second packet.
            IsWaiting = true;

            int viewPacketUid;
            UpdateRectangle(e.ClipRectangle, e.GetScrollDelta(), out viewPacketUid);
            // Keyed by the uid that the send returns; a later watch under the same uid overwrites
            // this one.
            m_combinedViewChangedStopwatches[viewPacketUid] = combinedViewChangedWatch;
        }

        /// <summary>
        /// Sends a full-view image rather than a clip region; an unknown mode sends nothing.
        /// </summary>
        public void RenderCurrentView()
        {
            switch (renderMode) {
                case ComponentRenderMode.Auto:
                    if (UseVectorRendering) {
                        UpdateViewerImage_Vector();
                    } else {
                        UpdateViewerImage_Bitmap();
                    }
                    break;
                case ComponentRenderMode.Vector:
                    UpdateViewerImage_Vector();
                    break;
                case ComponentRenderMode.Bitmap:
                    UpdateViewerImage_Bitmap();
                    break;
                default:
                    // Do nothing
                    break;
            }
        }


        /// <summary>
        /// An ack received while waiting sends the merged pending update, if there is one. If an
        /// update was pending, the viewer stays waiting for that packet's ack. If none was pending,
        /// FinalizeLazyViewChangedEvent returns uid 0, the watch is stored under key 0 and waiting
        /// ends. OnImageAckReceived runs in every case.
        /// </summary>
        public override void AcknowledgeImage(int uid)
        {
            if (IsWaiting) {
                var packetUpdateWatch = Stopwatch.StartNew();
                int imagePacketUid;
                // Checked before FinalizeLazyViewChangedEvent, because that method clears the
                // field.
                bool hadPendingUpdate = m_lazyViewChangedEvent != null;
                FinalizeLazyViewChangedEvent(out imagePacketUid);
                m_combinedViewChangedStopwatches[imagePacketUid] = packetUpdateWatch;

                if (!hadPendingUpdate) {
                    IsWaiting = false;
                }
            }
            OnImageAckReceived();
        }


        private void CmdSender_SendingPingCommand(object sender, NorvoZo.Web.Server.Process.GenericEventArgs<int> e)
        {
            // Overwrites any watch still held under the same uid.
            m_pingStopwatches[e.Value] = Stopwatch.StartNew();
        }


        /// <summary>
        /// An unknown uid is logged and ignored. Otherwise the round-trip time replaces the oldest
        /// of SampleCount latency samples. Example: a first pong of 50 ms leaves nine 200 ms seeds
        /// plus 50 in the queue, and the average is then recomputed with AverageEx.
        /// </summary>
        public void HandlePong(int uid)
        {
            if (!m_pingStopwatches.ContainsKey(uid)) {
                Console.Error.WriteLine(string.Format("TextComponentViewer.Pong(): Stopwatch with uid = {0} not found.", uid));
            } else {
                var stopwatch = m_pingStopwatches[uid];
                stopwatch.Stop();
                m_pingStopwatches.Remove(uid);

                var latencyMs = (double)stopwatch.ElapsedMilliseconds;
                // Seeding first guarantees the queue is not empty, so the Dequeue below cannot
                // throw InvalidOperationException.
                InitializeCommandLatenciesMsWithAPriori();
                m_lastCommandLatenciesMs.Dequeue();
                m_lastCommandLatenciesMs.Enqueue(latencyMs);
                m_averageCommandLatencyMs = m_lastCommandLatenciesMs.AverageEx();
            }
        }

        private void CmdSender_SendingImageDataCommand(object sender, NorvoZo.Web.Server.Process.GenericEventArgs<int> e)
        {
            m_bitmapStopwatches[e.Value] = Stopwatch.StartNew();
        }


        /// <summary>
        /// Turns an image's round-trip time into a speed sample. Half the average command latency
        /// is subtracted, with a floor of 1 ms so the divisor is never zero or negative. Example:
        /// 51200 bytes, 250 ms elapsed and an average latency of 200 ms give max(1, 250 − 100) =
        /// 150, then 51200 / 150 / 1.024 ≈ 333.3.
        /// </summary>
        public void HandleImageDataReceived(int uid)
        {
            if (!m_bitmapStopwatches.ContainsKey(uid)) {
                Console.Error.WriteLine(string.Format("TextComponentViewer.ImageDataReceived(): Stopwatch with uid = {0} not found.", uid));
                return;
            }
            var stopwatch = m_bitmapStopwatches[uid];
            stopwatch.Stop();
            m_bitmapStopwatches.Remove(uid);

            // Only refreshes the latency average from the current samples; no latency sample is
            // added here.
            InitializeCommandLatenciesMsWithAPriori();
            m_averageCommandLatencyMs = m_lastCommandLatenciesMs.AverageEx();
            double netLatencyMs = Math.Max(1, stopwatch.ElapsedMilliseconds - m_averageCommandLatencyMs / 2);
            double speedKBPerMs = m_imageSizes[uid] / netLatencyMs / 1.024;

            // Seeded before Dequeue for the same reason as the latency queue; after a RenderMode
            // change this refills the queue with a-priori values.
            InitializeImageUpdateSpeedsKBPerMsWithAPriori();
            m_lastImageUpdateSpeedsKBPerMs.Dequeue();
            m_lastImageUpdateSpeedsKBPerMs.Enqueue(speedKBPerMs);
            m_averageImageUpdateSpeedKBPerMs = m_lastImageUpdateSpeedsKBPerMs.AverageEx();

            // Removed last, after its size has been read for the speed.
            m_imageSizes.Remove(uid);
        }

        public override void ChangeCursor(NorvoZo.CursorKind from, NorvoZo.CursorKind to)
        {
            // Only the target cursor kind is sent, tagged with this viewer's component type.
            commandSender.SendCursorChangedCommand(ComponentType, to);
        }

        internal override void MouseUp(Point pos, NorvoZo.ServerVisualisation.UserInput.MouseButtons buttons, NorvoZo.ServerVisualisation.UserInput.ModifierKeys modKeys)
        {
            base.MouseUp(pos, buttons, modKeys);

            OnMouseUp_PushToClientEdge(pos, buttons, modKeys);
        }

        internal override void KeyDown(int keyCode, NorvoZo.ServerVisualisation.UserInput.ModifierKeys modKeys)
        {
            if (modKeys == CtrlModifier)
            {
                // Ctrl+A selects all in the local view generator and is not passed on to the base
                // handler.
                if (keyCode == 'A')
                {
                    viewGenerator.SelectAll();
                    return;
                }
                else
                {
                    base.KeyDown(keyCode, modKeys);
                }
            } else
            {
                base.KeyDown(keyCode, modKeys);
            }
        }


        private void OnMouseUp_PushToClientEdge(Point pos, NorvoZo.ServerVisualisation.UserInput.MouseButtons buttons, NorvoZo.ServerVisualisation.UserInput.ModifierKeys modKeys)
        {
        }
        
        #region Update Image

        /// <summary>
        /// A non-zero scroll delta takes the scroll path, which sends the clip region together with
        /// the delta. A zero delta (Point.IsEmpty means both coordinates are 0) sends the view's
        /// own update rectangle and ignores the event's clip rectangle.
        /// </summary>
        private void UpdateRectangle(Rectangle clipRectDocCoords, Point scrollDelta, out int imagePacketUid)
        {
            if (!scrollDelta.IsEmpty) {
                UpdateRectangle_Scroll(clipRectDocCoords, scrollDelta, out imagePacketUid);
            } else {
                UpdateRectangle(out imagePacketUid);
            }
        }

        private void UpdateRectangle(out int imagePacketUid)
        {
            // Stays 0 when the mode matches no case.
            imagePacketUid = 0;
            switch (renderMode) {
                case ComponentRenderMode.Auto:
                    UpdateRectangle_Auto(out imagePacketUid);
                    break;
                case ComponentRenderMode.Vector:
                    UpdateRectangle_Vector(out imagePacketUid);
                    break;
                case ComponentRenderMode.Bitmap:
                    UpdateRectangle_Bitmap(out imagePacketUid);
                    break;
                default:
                    // Do nothing
                    break;
            }
            
        }

        private void UpdateRectangle_Bitmap(out int imagePacketUid)
        {
            // The rectangle comes from the view, not from the event.
            var rect = m_view.GetUpdateRectangle(true);
            imagePacketUid = SendStringImageUpdate(rect);
        }

        private int SendStringImageUpdate(Rectangle rectDocCoords)
        {
            int imagePacketUid;
            UpdateRegion_Bitmap(rectDocCoords, out imagePacketUid);
            return imagePacketUid;
        }

        private void UpdateRectangle_Vector(out int imagePacketUid)
        {
            int left, top;
            // This overload also returns left and top, which the vector path passes on to
            // GetImage.
            var rect = m_view.GetUpdateRectangle(true, out left, out top);
            imagePacketUid = SendStringImageUpdate(rect, left, top);
        }

        private int SendStringImageUpdate(Rectangle rectDocCoords, int left, int top)
        {
            int imagePacketUid;
            UpdateRegion_Vector(rectDocCoords, left, top, out imagePacketUid);
            return imagePacketUid;
        }

        private void UpdateRectangle_Auto(out int imagePacketUid)
        {
            int left, top;
            // Left and top are fetched even when the bitmap branch ends up using only the
            // rectangle.
            var rect = m_view.GetUpdateRectangle(true, out left, out top);

            // Evaluated at send time, so a new latency or speed sample can switch the format
            // between packets.
            if (UseVectorRendering) {
                imagePacketUid = SendStringImageUpdate(rect, left, top);
            } else {
                imagePacketUid = SendStringImageUpdate(rect);
            }
        }

        private void UpdateRegion_Bitmap(Rectangle clipRectDocCoords, out int imagePacketUid)
        {
            try {
                // The bitmap is disposed once its tile has been sent. An ArgumentException from
                // GetImage or from sending is logged with the clip rectangle and rethrown with
                // throw;, which keeps the original stack trace.
                using (var bmp = m_view.GetImage(clipRectDocCoords)) {
                    SendRegion_Bitmap(clipRectDocCoords, bmp, out imagePacketUid);
                }
            } catch (ArgumentException) {
                Console.Error.WriteLine(string.Format("View.GetImage(Rectangle clipRectangle) caused an ArgumentException in TextComponentViewer.UpdateRectangle_Bitmap(). ClipRect: {0}", clipRectDocCoords));
                throw;
            }
        }

        private void UpdateRegion_Vector(Rectangle clipRectDocCoords, int left, int top, out int imagePacketUid)
        {
            var svg = m_view.GetImage(clipRectDocCoords, left, top, viewGenerator.Resolution);
            SendRegion_Vector(clipRectDocCoords, svg, out imagePacketUid);
        }

        private void SendRegion_Bitmap(Rectangle clipRect, Bitmap bitmap, out int imagePacketUid)
        {
            var tile = new BitmapImageTile(clipRect, bitmap);
            var tiles = new BitmapImageTile[] { tile };
            var size = SendImageRegions(tiles, out imagePacketUid);
            // The size is stored under the packet uid, for HandleImageDataReceived to turn into a
            // speed.
            m_imageSizes[imagePacketUid] = size;
        }

        private void SendRegion_Vector(Rectangle clipRect, string svg, out int imagePacketUid)
        {
            var tile = new SvgImageTile(clipRect, svg, m_view.ZoomFactor);
            var tiles = new SvgImageTile[] { tile };
            var size = SendImageRegions(tiles, out imagePacketUid);
            m_imageSizes[imagePacketUid] = size;
        }

        /// <summary>
        /// An empty tile array sends nothing, clears IsWaiting so the next view change is sent at
        /// once, and returns size 0 with uid 0. Otherwise the returned size is the sum of the
        /// tiles' image data lengths in bytes.
        /// </summary>
        private int SendImageRegions(ImageTile[] tiles, out int imagePacketUid)
        {
            imagePacketUid = 0;
            if (tiles.Length == 0) {
                IsWaiting = false;
                return 0;
            }

            var data = tiles.Select(tile => tile.GetValues()).ToArray();
            commandSender.SendImageRegionsCommand(ComponentType, data, out imagePacketUid);
            var size = data.Sum(t => t.imageData.Length);
            return size;
        }

        #endregion

        #region Update Image (Clip Rect)

        /// <summary>
        /// Makes the same mode choice as UpdateRectangle, with Auto checked on each call; an
        /// unknown mode leaves uid 0 and sends nothing.
        /// </summary>
        private void UpdateRectangle_Scroll(Rectangle clipRectDocCoords, Point scrollDelta, out int imagePacketUid)
        {
            imagePacketUid = 0;
            switch (renderMode) {
                case ComponentRenderMode.Vector:
                    Scroll_Vector(clipRectDocCoords, scrollDelta, out imagePacketUid);
                    break;
                case ComponentRenderMode.Auto:
                    if (UseVectorRendering) {
                        Scroll_Vector(clipRectDocCoords, scrollDelta, out imagePacketUid);
                    } else {
                        Scroll_Bitmap(clipRectDocCoords, scrollDelta, out imagePacketUid);
                    }
                    break;
                case ComponentRenderMode.Bitmap:
                    Scroll_Bitmap(clipRectDocCoords, scrollDelta, out imagePacketUid);
                    break;
                default:
                    // Do nothing
                    break;
            }
        }

        private void Scroll_Bitmap(Rectangle clipRectDocCoords, Point scrollDelta, out int imagePacketUid)
        {
            try {
                using (var bmp = m_view.GetImage(clipRectDocCoords)) {
                    Scroll_Bitmap(scrollDelta, clipRectDocCoords, bmp, out imagePacketUid);
                }
            } catch (ArgumentException) {
                Console.Error.WriteLine(string.Format("View.GetImage(Rectangle clipRectangle) caused an ArgumentException in TextComponentViewer.Scroll_Bitmap(). ClipRect: {0}", clipRectDocCoords));
                throw;
            }
        }

        private void Scroll_Bitmap(Point scrollDelta, Rectangle clipRect, Bitmap bitmap, out int imagePacketUid)
        {
            var tile = new BitmapImageTile(clipRect, bitmap);
            var tiles = new BitmapImageTile[] { tile };
            var size = SendScroll(scrollDelta, tiles, out imagePacketUid);
            m_imageSizes[imagePacketUid] = size;
        }


        private void Scroll_Vector(Rectangle clipRectDocCoords, Point scrollDelta, out int imagePacketUid)
        {
            // The offsets are fixed at 0, 0 here, whereas UpdateRegion_Vector passes the left and
            // top values it gets from the view.
            var svg = m_view.GetImage(clipRectDocCoords, 0, 0, viewGenerator.Resolution);
            Scroll_Vector(scrollDelta, clipRectDocCoords, svg, out imagePacketUid);
        }

        private void Scroll_Vector(Point scrollDelta, Rectangle clipRect, string svg, out int imagePacketUid)
        {
            var tile = new SvgImageTile(clipRect, svg, m_view.ZoomFactor);
            var tiles = new SvgImageTile[] { tile };
            var size = SendScroll(scrollDelta, tiles, out imagePacketUid);
            m_imageSizes[imagePacketUid] = size;
        }

        /// <summary>
        /// Unlike region updates, the uid comes from rand.Next(1, int.MaxValue), so it lies between
        /// 1 and int.MaxValue − 1 and is never 0. It is placed in the command args and also passed
        /// alongside them. Empty tiles return 0 with uid 0.
        /// </summary>
        private int SendScroll(Point scrollDelta, ImageTile[] tiles, out int uid)
        {
            uid = 0;
            if (tiles.Length == 0) {
                return 0;
            }

            var data = tiles.Select(tile => tile.GetValues()).ToArray();
            uid = rand.Next(1, int.MaxValue);
            var args = new ScrollCommand<Point, ImageTile.TileData[], NorvoZo.Web.Server.ComponentType, int>(scrollDelta, data, ComponentType, uid);
            commandSender.SendScrollCommand(args, uid, ComponentType);
            var size = data.Sum(t => t.imageData.Length);
            return size;
        }
        #endregion Update Image (Clip Rect)

        #region Update Image (Bitmap)

        private void UpdateViewerImage_Bitmap()
        {
            // Renders the whole view, and the clip rectangle is built from the bitmap size, so it
            // always starts at 0, 0.
            using (var bmp = m_view.GetImage()) {
                var data = bmp.GetBuffer(NorvoZo.Web.Server.Process.KnownImageFormat.Png, 75);
                var docClipRect = new Rectangle(0, 0, bmp.Width, bmp.Height);
                int imageUid, imagePacketUid;

                imagePacketUid = commandSender.SendComponentImageCommand(ComponentType, data, docClipRect, out imageUid, NorvoZo.Web.Server.Process.KnownImageFormat.Png, false);
                // The value stored is the byte count of the image, under the image uid, like
                // the other entries in m_imageSizes.
                m_imageSizes[imageUid] = data.Length;
            }
        }
        #endregion Update Image (Bitmap)

        #region Update Image (Vector)
        private void UpdateViewerImage_Vector()
        {
            // Covers the whole view using its size and renders with offsets 0, 0. The SVG text is
            // sent as UTF-8 bytes, and their count is recorded.
            var docClipRect = new Rectangle(0, 0, m_view.Size.Width, m_view.Size.Height);
            var svg = m_view.GetImage(docClipRect, 0, 0, viewGenerator.Resolution);
            var data = Encoding.UTF8.GetBytes(svg);
            int imageUid, imagePacketUid;
            imagePacketUid = commandSender.SendComponentImageCommand(ComponentType, data, docClipRect, out imageUid, NorvoZo.Web.Server.Process.KnownImageFormat.Svg, true);
            m_imageSizes[imageUid] = data.Length;
        }
        #endregion Update Image (Vector)

        #region Update Image (Vector, Scroll)

        /// <summary>
        /// Sends the merged pending update through the same path that ViewChanged uses and returns
        /// its uid; with nothing pending, the uid stays 0.
        /// </summary>
        private void FinalizeLazyViewChangedEvent(out int imagePacketUid)
        {
            imagePacketUid = 0;
            if (m_lazyViewChangedEvent == null) {
                return;
            }
            var pendingUpdate = m_lazyViewChangedEvent;
            // Cleared before sending, so a change merged during the send is folded into the
            // next update.
            m_lazyViewChangedEvent = null;
            UpdateRectangle(pendingUpdate.ClipRectangle, pendingUpdate.ScrollDelta, out imagePacketUid);
        }

        #endregion Update Image (Vector, Scroll)

        #region Merge View Changed Packets

        /// <summary>
        /// Accumulated clip rectangle and scroll delta for changes raised while a packet is
        /// unacknowledged; at most one exists at a time, held in m_lazyViewChangedEvent.
        /// </summary>
        private class PendingUpdate
        {
            private Rectangle m_clipRect;
            private Point m_scrollDelta;

            public PendingUpdate(Rectangle clipRect, Point scrollDelta)
            {
                ClipRectangle = clipRect;
                ScrollDelta = scrollDelta;
            }

            public Rectangle ClipRectangle { get { return m_clipRect; } set { m_clipRect = value; } }
            public Point ScrollDelta { get { return m_scrollDelta; } set { m_scrollDelta = value; } }
        }

        private PendingUpdate m_lazyViewChangedEvent;

        /// <summary>
        /// The first change is stored as it is. Each later one shifts the stored rectangle with
        /// Translate by the new scroll delta, unions it with the new clip, cuts the result to the
        /// view bounds and adds up the deltas. Example: after the Translate step, a stored
        /// (0,0,100,20) united with (0,90,100,10) is (0,0,100,100), which a 100×80 view cuts to
        /// (0,0,100,80); deltas (0,−10) and (0,−5) sum to (0,−15).
        /// </summary>
        private void HandleViewChangedWhileWaiting(NorvoZo.ServerVisualisation.ViewChangedEventArgs e)
        {
            if (m_lazyViewChangedEvent == null) {
                m_lazyViewChangedEvent = new PendingUpdate(e.ClipRectangle, e.GetScrollDelta());
            } else {
                var scrollDelta = e.GetScrollDelta();
                m_lazyViewChangedEvent.ClipRectangle = m_lazyViewChangedEvent.ClipRectangle.Translate(scrollDelta);
                m_lazyViewChangedEvent.ClipRectangle = Rectangle.Union(m_lazyViewChangedEvent.ClipRectangle, e.ClipRectangle);
                m_lazyViewChangedEvent.ClipRectangle = Rectangle.Intersect(m_lazyViewChangedEvent.ClipRectangle, new Rectangle(0, 0, m_view.Size.Width, m_view.Size.Height));

                // Point.Add takes a Size, so the delta is converted first.
                m_lazyViewChangedEvent.ScrollDelta = Point.Add(m_lazyViewChangedEvent.ScrollDelta, new Size(scrollDelta));
            }
        }
        #endregion Merge View Changed Packets

        #region Update Rendering Speed

        /// <summary>
        /// Fills the queue only when it is empty, so this runs once at start and again after
        /// RenderMode clears the samples.
        /// </summary>
        private void InitializeImageUpdateSpeedsKBPerMsWithAPriori()
        {
            if (m_lastImageUpdateSpeedsKBPerMs.Count == 0) {
                for (var i = 0; i < SampleCount; ++i) {
                    m_lastImageUpdateSpeedsKBPerMs.Enqueue(100); // Assume 'good' network conditions at start up: 100 KB/ms
                }
            }
        }

        /// <summary>
        /// Nothing in this class clears this queue, so it is seeded only once.
        /// </summary>
        private void InitializeCommandLatenciesMsWithAPriori()
        {
            if (m_lastCommandLatenciesMs.Count == 0) {
                for (var i = 0; i < SampleCount; ++i) {
                    m_lastCommandLatenciesMs.Enqueue(200); // Assume 'good' network conditions at start up: 200 ms
                }
            }
        }
        #endregion Update Rendering Speed

    }
}
