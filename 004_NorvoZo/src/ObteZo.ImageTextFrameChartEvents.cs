using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Drawing.Imaging;
using TXDrawing;

using NorvoZo.DocumentServer;
using NorvoZo.DocumentServer.Hyphenation;
using NorvoZo.DocumentServer.HTMLParser;
using NorvoZo.DocumentServer.AutoSave;
using NorvoZo.DocumentServer.ImageTable;
using NorvoZo.DocumentServer.Spelling;
using NorvoZo.DocumentServer.Formatting;
using NorvoZo.TextFrames;
using NorvoZo.UndoStore;
using NorvoZo.DataVisualization;
using NorvoZo.PropertyStore;
using System.Reflection.Emit;
using System.Linq.Expressions;

namespace NorvoZo
{
    /// <summary>
    /// This is the main control of TX ObteZo.
    /// </summary>
    [LicenseProvider(typeof(ObteZoLicenseProvider))]
    [Designer("NorvoZo.ObteZoDesigner, NorvoZo.Windows.Forms.Design, Version=27.0.111.500, Culture=neutral, PublicKeyToken=6b83fe9a75cfb638")]
    public partial class ObteZo : System.Windows.Forms.Control, IFormattedText, IObteZo, INotifyPropertyChanged
    {

        #region Events

        #region Images

        /// <summary>
        /// OnImageClicked event.
        /// </summary>
        [ResDescription("EVENT_IMAGECLICKED")]
        [ResCategory("CAT_IMAGES")]
        public event ImageEventHandler ImageClicked;
        /// <summary>
        /// OnImageClicked event.
        /// </summary>
        /// <param name="e">An <see cref="ImageEventArgs">ImageEventArgs</see> that contains the event data.</param>
        protected virtual void OnImageClicked(ImageEventArgs e)
        {
            // A field-like event is null until the first handler is attached and becomes null
            // again after the last one is removed. Without this check, raising ImageClicked with
            // no subscribers would throw a NullReferenceException instead of doing nothing.
            if (ImageClicked != null)
            {
                // Every attached handler runs synchronously, in the order it was added, on the
                // thread that called this method. If a handler throws, the exception propagates to
                // the caller and the handlers after it in the list are not run.
                ImageClicked(this, e);
            }
        }

        /// <summary>
        /// OnImageCreated event.
        /// </summary>
        [ResDescription("EVENT_IMAGECREATED")]
        [ResCategory("CAT_IMAGES")]
        public event ImageEventHandler ImageCreated;
        /// <summary>
        /// OnImageCreated event.
        /// </summary>
        /// <param name="e">An <see cref="ImageEventArgs">ImageEventArgs</see> that contains the event data.</param>
        protected virtual void OnImageCreated(ImageEventArgs e)
        {
            // This method is protected virtual. A derived control that overrides it without
            // calling the base implementation will stop ImageCreated from reaching any subscriber.
            if (ImageCreated != null)
            {
                // The sender is always this control, never the image itself. Handlers that need
                // the image must read it from the event arguments.
                ImageCreated(this, e);
            }

        }

        /// <summary>
        /// OnImageDeleted event.
        /// </summary>
        [ResDescription("EVENT_IMAGEDELETED")]
        [ResCategory("CAT_IMAGES")]
        public event ImageEventHandler ImageDeleted;
        /// <summary>
        /// OnImageDeleted event.
        /// </summary>
        /// <param name="e">An <see cref="ImageEventArgs">ImageEventArgs</see> that contains the event data.</param>
        protected virtual void OnImageDeleted(ImageEventArgs e)
        {
            // An empty invocation list means the deletion goes unreported; nothing else happens
            // here.
            if (ImageDeleted != null)
            {
                // The same ImageEventArgs instance is passed to every handler. Any change one
                // handler makes to it is visible to the handlers after it.
                ImageDeleted(this, e);
            }

        }

        /// <summary>
        /// OnImageDoubleClicked event.
        /// </summary>
        [ResDescription("EVENT_IMAGEDOUBLECLICKED")]
        [ResCategory("CAT_IMAGES")]
        public event ImageEventHandler ImageDoubleClicked;
        /// <summary>
        /// OnImageDoubleClicked event.
        /// </summary>
        /// <param name="e">An <see cref="ImageEventArgs">ImageEventArgs</see> that contains the event data.</param>
        protected virtual void OnImageDoubleClicked(ImageEventArgs e)
        {
            // Returning without raising anything when no handler is attached keeps double-clicks
            // cheap for hosts that ignore them.
            if (ImageDoubleClicked != null)
            {
                // Handlers run before this method returns, so a slow handler delays whatever code
                // triggered the double-click.
                ImageDoubleClicked(this, e);
            }
        }

        /// <summary>
        /// OnImageMoved event.
        /// </summary>
        [ResDescription("EVENT_IMAGEMOVED")]
        [ResCategory("CAT_IMAGES")]
        public event ImageEventHandler ImageMoved;
        /// <summary>
        /// OnImageMoved event.
        /// </summary>
        /// <param name="e">An <see cref="ImageEventArgs">ImageEventArgs</see> that contains the event data.</param>
        protected virtual void OnImageMoved(ImageEventArgs e)
        {
            // Moving an image with no subscribers is a no-op at this level.
            if (ImageMoved != null)
            {
                // Raised after the move is reported to this method; subscribers cannot veto it
                // from here.
                ImageMoved(this, e);
            }
        }

        /// <summary>
        /// OnImageSized event.
        /// </summary>
        [ResDescription("EVENT_IMAGESIZED")]
        [ResCategory("CAT_IMAGES")]
        public event ImageEventHandler ImageSized;
        /// <summary>
        /// OnImageSized event.
        /// </summary>
        /// <param name="e">An <see cref="ImageEventArgs">ImageEventArgs</see> that contains the event data.</param>
        protected virtual void OnImageSized(ImageEventArgs e)
        {
            // With no handler attached, resizing is not reported anywhere by this method.
            if (ImageSized != null)
            {
                // Subscribers receive this control as sender together with the resized image's
                // event data.
                ImageSized(this, e);
            }

        }

        /// <summary>
        /// OnImageRightClicked event.
        /// </summary>
        [ResDescription("EVENT_IMAGERIGHTCLICKED")]
        [ResCategory("CAT_IMAGES")]
        public event ImageEventHandler ImageRightClicked;
        /// <summary>
        /// OnImageRightClicked event.
        /// </summary>
        /// <param name="e">An <see cref="ImageEventArgs">ImageEventArgs</see> that contains the event data.</param>
        protected virtual void OnImageRightClicked(ImageEventArgs e)
        {
            // Nothing happens on a right-click unless at least one handler is attached.
            if (ImageRightClicked != null)
            {
                // Any context menu a handler shows opens synchronously, before this call returns.
                ImageRightClicked(this, e);
            }
        }


        /// <summary>
        /// OnImageSelected event.
        /// </summary>
        [ResDescription("EVENT_IMAGESELECTED")]
        [ResCategory("CAT_IMAGES")]
        public event ImageEventHandler ImageSelected;
        /// <summary>
        /// OnImageSelected event.
        /// </summary>
        /// <param name="e">An <see cref="ImageEventArgs">ImageEventArgs</see> that contains the event data.</param>
        protected virtual void OnImageSelected(ImageEventArgs e)
        {
            // A missing subscriber list simply skips the notification.
            if (ImageSelected != null)
            {
                // Raised once per call. Repeated selection calls notify again, because nothing
                // here tracks state.
                ImageSelected(this, e);
            }
        }

        /// <summary>
        /// OnImageDeselected event.
        /// </summary>
        [ResDescription("EVENT_IMAGEDESELECTED")]
        [ResCategory("CAT_IMAGES")]
        public event ImageEventHandler ImageDeselected;
        /// <summary>
        /// OnImageDeselected event.
        /// </summary>
        /// <param name="e">An <see cref="ImageEventArgs">ImageEventArgs</see> that contains the event data.</param>
        protected virtual void OnImageDeselected(ImageEventArgs e)
        {
            // No subscribers means no deselection notification.
            if (ImageDeselected != null)
            {
                // Deselection is reported through the same handler type as selection, with
                // ImageEventArgs data.
                ImageDeselected(this, e);
            }
        }

        #endregion

        #region Text frames

        /// <summary>
        /// OnTextFrameClicked event.
        /// </summary>
        [ResDescription("EVENT_TEXTFRAMECLICKED")]
        [ResCategory("CAT_TEXTFRAMES")]
        public event TextFrameEventHandler TextFrameClicked;
        /// <summary>
        /// OnTextFrameClicked event.
        /// </summary>
        /// <param name="e">An <see cref="TextFrameEventArgs">TextFrameEventArgs</see> that contains the event data.</param>
        protected virtual void OnTextFrameClicked(TextFrameEventArgs e)
        {
            // The null test guards against raising TextFrameClicked before any handler has been
            // attached.
            if (TextFrameClicked != null)
            {
                // Text frame events pass TextFrameEventArgs rather than ImageEventArgs, although
                // the sender is still this control.
                TextFrameClicked(this, e);
            }
        }

        /// <summary>
        /// OnTextFrameCreated event.
        /// </summary>
        [ResDescription("EVENT_TEXTFRAMECREATED")]
        [ResCategory("CAT_TEXTFRAMES")]
        public event TextFrameEventHandler TextFrameCreated;
        /// <summary>
        /// OnTextFrameCreated event.
        /// </summary>
        /// <param name="e">An <see cref="TextFrameEventArgs">TextFrameEventArgs</see> that contains the event data.</param>
        protected virtual void OnTextFrameCreated(TextFrameEventArgs e)
        {
            // Creation with no listeners is silent.
            if (TextFrameCreated != null)
            {
                // Handlers run inline, so any exception they throw surfaces at the code that
                // created the frame.
                TextFrameCreated(this, e);
            }

        }

        /// <summary>
        /// OnTextFrameDeleted event.
        /// </summary>
        [ResDescription("EVENT_TEXTFRAMEDELETED")]
        [ResCategory("CAT_TEXTFRAMES")]
        public event TextFrameEventHandler TextFrameDeleted;
        /// <summary>
        /// OnTextFrameDeleted event.
        /// </summary>
        /// <param name="e">An <see cref="TextFrameEventArgs">TextFrameEventArgs</see> that contains the event data.</param>
        protected virtual void OnTextFrameDeleted(TextFrameEventArgs e)
        {
            // Skipped entirely when the invocation list is empty.
            if (TextFrameDeleted != null)
            {
                // Subscribers are notified synchronously for each deleted frame passed in.
                TextFrameDeleted(this, e);
            }

        }

        /// <summary>
        /// OnTextFrameDoubleClicked event.
        /// </summary>
        [ResDescription("EVENT_TEXTFRAMEDOUBLECLICKED")]
        [ResCategory("CAT_TEXTFRAMES")]
        public event TextFrameEventHandler TextFrameDoubleClicked;
        /// <summary>
        /// OnTextFrameDoubleClicked event.
        /// </summary>
        /// <param name="e">An <see cref="TextFrameEventArgs">TextFrameEventArgs</see> that contains the event data.</param>
        protected virtual void OnTextFrameDoubleClicked(TextFrameEventArgs e)
        {
            // When nothing is attached, this method returns immediately.
            if (TextFrameDoubleClicked != null)
            {
                // The sender is this control, and the frame is supplied through the event
                // arguments.
                TextFrameDoubleClicked(this, e);
            }
        }

        /// <summary>
        /// OnTextFrameMoved event.
        /// </summary>
        [ResDescription("EVENT_TEXTFRAMEMOVED")]
        [ResCategory("CAT_TEXTFRAMES")]
        public event TextFrameEventHandler TextFrameMoved;
        /// <summary>
        /// OnTextFrameMoved event.
        /// </summary>
        /// <param name="e">An <see cref="TextFrameEventArgs">TextFrameEventArgs</see> that contains the event data.</param>
        protected virtual void OnTextFrameMoved(TextFrameEventArgs e)
        {
            // No handler means the move goes unreported.
            if (TextFrameMoved != null)
            {
                // Each call raises the event exactly once, regardless of how far the frame moved.
                TextFrameMoved(this, e);
            }
        }

        /// <summary>
        /// OnTextFrameSized event.
        /// </summary>
        [ResDescription("EVENT_TEXTFRAMESIZED")]
        [ResCategory("CAT_TEXTFRAMES")]
        public event TextFrameEventHandler TextFrameSized;
        /// <summary>
        /// OnTextFrameSized event.
        /// </summary>
        /// <param name="e">An <see cref="TextFrameEventArgs">TextFrameEventArgs</see> that contains the event data.</param>
        protected virtual void OnTextFrameSized(TextFrameEventArgs e)
        {
            // Returns without effect when TextFrameSized has no subscribers.
            if (TextFrameSized != null)
            {
                // Handlers run in subscription order on the calling thread.
                TextFrameSized(this, e);
            }

        }

        /// <summary>
        /// OnTextFrameRightClicked event.
        /// </summary>
        [ResDescription("EVENT_TEXTFRAMERIGHTCLICKED")]
        [ResCategory("CAT_TEXTFRAMES")]
        public event TextFrameEventHandler TextFrameRightClicked;
        /// <summary>
        /// OnTextFrameRightClicked event.
        /// </summary>
        /// <param name="e">An <see cref="TextFrameEventArgs">TextFrameEventArgs</see> that contains the event data.</param>
        protected virtual void OnTextFrameRightClicked(TextFrameEventArgs e)
        {
            // Right-clicks on frames are ignored here unless someone subscribed.
            if (TextFrameRightClicked != null)
            {
                // An override that skips the base call suppresses this notification for all
                // subscribers.
                TextFrameRightClicked(this, e);
            }
        }

        /// <summary>
        /// OnTextFrameActivated event.
        /// </summary>
        [ResDescription("EVENT_TEXTFRAMEACTIVATED")]
        [ResCategory("CAT_TEXTFRAMES")]
        public event TextFrameEventHandler TextFrameActivated;
        /// <summary>
        /// OnTextFrameActivated event.
        /// </summary>
        /// <param name="e">An <see cref="TextFrameEventArgs">TextFrameEventArgs</see> that contains the event data.</param>
        protected virtual void OnTextFrameActivated(TextFrameEventArgs e)
        {
            // Activation is raised only if handlers exist; the frame's state is not changed by
            // this method.
            if (TextFrameActivated != null)
            {
                // Activation and deactivation are separate events, so each needs its own
                // subscription.
                TextFrameActivated(this, e);
            }
        }

        /// <summary>
        /// OnTextFrameDeactivated event.
        /// </summary>
        [ResDescription("EVENT_TEXTFRAMEDEACTIVATED")]
        [ResCategory("CAT_TEXTFRAMES")]
        public event TextFrameEventHandler TextFrameDeactivated;
        /// <summary>
        /// OnTextFrameDeactivated event.
        /// </summary>
        /// <param name="e">An <see cref="TextFrameEventArgs">TextFrameEventArgs</see> that contains the event data.</param>
        protected virtual void OnTextFrameDeactivated(TextFrameEventArgs e)
        {
            // Empty list, nothing raised.
            if (TextFrameDeactivated != null)
            {
                // Raised synchronously; any exception from a handler propagates to the caller.
                TextFrameDeactivated(this, e);
            }
        }

        /// <summary>
        /// OnTextFrameSelected event.
        /// </summary>
        [ResDescription("EVENT_TEXTFRAMESELECTED")]
        [ResCategory("CAT_TEXTFRAMES")]
        public event TextFrameEventHandler TextFrameSelected;
        /// <summary>
        /// OnTextFrameSelected event.
        /// </summary>
        /// <param name="e">An <see cref="TextFrameEventArgs">TextFrameEventArgs</see> that contains the event data.</param>
        protected virtual void OnTextFrameSelected(TextFrameEventArgs e)
        {
            // The null check avoids an exception when no handler is attached.
            if (TextFrameSelected != null)
            {
                // Selection is reported once per call, and this method keeps no state to suppress
                // duplicates.
                TextFrameSelected(this, e);
            }
        }

        /// <summary>
        /// OnTextFrameDeselected event.
        /// </summary>
        [ResDescription("EVENT_TEXTFRAMEDESELECTED")]
        [ResCategory("CAT_TEXTFRAMES")]
        public event TextFrameEventHandler TextFrameDeselected;
        /// <summary>
        /// OnTextFrameDeselected event.
        /// </summary>
        /// <param name="e">An <see cref="TextFrameEventArgs">TextFrameEventArgs</see> that contains the event data.</param>
        protected virtual void OnTextFrameDeselected(TextFrameEventArgs e)
        {
            // No subscribers means the method does nothing.
            if (TextFrameDeselected != null)
            {
                // Handlers receive the same TextFrameEventArgs instance in turn.
                TextFrameDeselected(this, e);
            }
        }

        /// <summary>
        /// OnTextFrameAppearanceChanged event.
        /// </summary>
        [ResDescription("EVENT_TEXTFRAMEAPPEARANCECHANGED")]
        [ResCategory("CAT_TEXTFRAMES")]
        public event TextFrameEventHandler TextFrameAppearanceChanged;
        /// <summary>
        /// OnTextFrameAppearanceChanged event.
        /// </summary>
        /// <param name="e">An <see cref="TextFrameEventArgs">TextFrameEventArgs</see> that contains the event data.</param>
        protected virtual void OnTextFrameAppearanceChanged(TextFrameEventArgs e)
        {
            // Appearance changes are reported only when a listener exists.
            if (TextFrameAppearanceChanged != null)
            {
                // This method does not say what changed; handlers must inspect the frame through
                // the arguments.
                TextFrameAppearanceChanged(this, e);
            }
        }

        #endregion

        #region Charts

        /// <summary>
        /// OnChartClicked event.
        /// </summary>
        [ResDescription("EVENT_CHARTCLICKED")]
        [ResCategory("CAT_CHARTS")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartClicked;
        /// <summary>
        /// OnChartClicked event.
        /// </summary>
        /// <param name="e">An <see cref="NorvoZo.DataVisualization.ChartEventArgs">ChartEventArgs</see> that contains the event data.</param>
        protected virtual void OnChartClicked(NorvoZo.DataVisualization.ChartEventArgs e)
        {
            // Chart events use the ChartEventHandler type from DataVisualization; the null check
            // skips raising when none are attached.
            if (ChartClicked != null)
            {
                // The sender is this control, and the chart is delivered through ChartEventArgs.
                ChartClicked(this, e);
            }
        }

        /// <summary>
        /// OnChartCreated event.
        /// </summary>
        [ResDescription("EVENT_CHARTCREATED")]
        [ResCategory("CAT_CHARTS")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartCreated;
        /// <summary>
        /// OnChartCreated event.
        /// </summary>
        /// <param name="e">An <see cref="NorvoZo.DataVisualization.ChartEventArgs">ChartEventArgs</see> that contains the event data.</param>
        protected virtual void OnChartCreated(NorvoZo.DataVisualization.ChartEventArgs e)
        {
            // Creation goes unreported without subscribers.
            if (ChartCreated != null)
            {
                // Handlers run before this call returns.
                ChartCreated(this, e);
            }
        }

        /// <summary>
        /// OnChartDeleted event.
        /// </summary>
        [ResDescription("EVENT_CHARTDELETED")]
        [ResCategory("CAT_CHARTS")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartDeleted;
        /// <summary>
        /// OnChartDeleted event.
        /// </summary>
        /// <param name="e">An <see cref="NorvoZo.DataVisualization.ChartEventArgs">ChartEventArgs</see> that contains the event data.</param>
        protected virtual void OnChartDeleted(NorvoZo.DataVisualization.ChartEventArgs e)
        {
            // Does nothing when the ChartDeleted list is empty.
            if (ChartDeleted != null)
            {
                // Raised once per call, synchronously, in subscription order.
                ChartDeleted(this, e);
            }
        }

        /// <summary>
        /// OnChartDoubleClicked event.
        /// </summary>
        [ResDescription("EVENT_CHARTDOUBLECLICKED")]
        [ResCategory("CAT_CHARTS")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartDoubleClicked;
        /// <summary>
        /// OnChartDoubleClicked event.
        /// </summary>
        /// <param name="e">An <see cref="NorvoZo.DataVisualization.ChartEventArgs">ChartEventArgs</see> that contains the event data.</param>
        protected virtual void OnChartDoubleClicked(NorvoZo.DataVisualization.ChartEventArgs e)
        {
            // No handler means no notification for double-clicks on charts.
            if (ChartDoubleClicked != null)
            {
                // Any exception thrown by a handler propagates to the code that raised the
                // double-click.
                ChartDoubleClicked(this, e);
            }
        }

        #endregion

        #endregion
    }
}
