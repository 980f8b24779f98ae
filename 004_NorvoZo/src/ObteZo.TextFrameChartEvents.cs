/*
 * Declares the image, text-frame and chart notification events of the ObteZo control, each paired
 * with a protected virtual On method that raises it. Every raiser follows the same pattern: it
 * checks the event's delegate field for subscribers and, if any exist, invokes it with the control
 * as sender and the caller's event-args object passed through unchanged. Code elsewhere in the
 * control calls these raisers, and subclasses can override them to observe or suppress a
 * notification. The EventName and CategoryId attributes on each event carry lookup keys, one for
 * the event's name and one for its group of images, text frames or charts.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using NorvoZo.DataVisualization;

namespace NorvoZo
{
    [Designer("NorvoZo.ObteZoDesigner, NorvoZo.Windows.Forms.Design, Version=30.0.114.500, Culture=neutral, PublicKeyToken=6b83fe9a75cfb638")]
    [LicenseProvider(typeof(ObteZoLicenseProvider))]
    public partial class ObteZo : System.Windows.Forms.Control, NorvoZo.IFormattedText, NorvoZo.IObteZo, System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// The only image event here; its handler receives ImageEventArgs rather than the
        /// text-frame or chart argument types used below.
        /// </summary>
        [EventName("EVENT_IMAGEDESELECTED")]
		[CategoryId("CAT_IMAGES")]
        public event NorvoZo.ImageEventHandler ImageDeselected;

        /// <summary>
        /// Subclasses overriding this should call the base method if attached handlers must still
        /// run, because the base implementation is the only place shown that invokes
        /// ImageDeselected.
        /// </summary>
        protected virtual void OnImageDeselected(NorvoZo.ImageEventArgs e) {
            // A field-like event is null until the first handler is attached and again after the
            // last one is removed, so without this check raising with no subscribers would throw
            // NullReferenceException.
            if ((this.ImageDeselected != null)) {
                // Handlers of a multicast delegate run synchronously in the order they were
                // attached, and an exception in one propagates to the caller of this method and
                // skips the handlers after it.
                this.ImageDeselected(this, e);
            }
        }
        
        /// <summary>
        /// All text-frame events share TextFrameEventHandler, so a single handler method can be
        /// attached to several of them and tell them apart by which event it was attached to.
        /// </summary>
        [EventName("EVENT_TEXTFRAMECLICKED")]
        [CategoryId("CAT_TEXTFRAMES")]
        public event NorvoZo.TextFrameEventHandler TextFrameClicked;

        /// <summary>
        /// Raises TextFrameClicked with this control as sender; the args object is forwarded
        /// without being inspected or copied.
        /// </summary>
        protected virtual void OnTextFrameClicked(NorvoZo.TextFrameEventArgs e) {
            if ((this.TextFrameClicked != null)) {
                this.TextFrameClicked(this, e);
            }
        }
        
        [CategoryId("CAT_TEXTFRAMES")]
        [EventName("EVENT_TEXTFRAMECREATED")]
        public event NorvoZo.TextFrameEventHandler TextFrameCreated;

        /// <summary>
        /// Same raise pattern as the other text-frame events; doing nothing when there are no
        /// subscribers is the normal case, not an error.
        /// </summary>
        protected virtual void OnTextFrameCreated(NorvoZo.TextFrameEventArgs e) {
            if ((this.TextFrameCreated != null)) {
                this.TextFrameCreated(this, e);
            }
        }
        
        [EventName("EVENT_TEXTFRAMEDELETED")]
        [CategoryId("CAT_TEXTFRAMES")]
        public event NorvoZo.TextFrameEventHandler TextFrameDeleted;

        /// <summary>
        /// Handlers run synchronously before this method returns, so the caller continues only
        /// after every subscriber has finished.
        /// </summary>
        protected virtual void OnTextFrameDeleted(NorvoZo.TextFrameEventArgs e) {
            if ((this.TextFrameDeleted != null)) {
                this.TextFrameDeleted(this, e);
            }
        }
        
        [EventName("EVENT_TEXTFRAMEDOUBLECLICKED")]
		[CategoryId("CAT_TEXTFRAMES")]
        public event NorvoZo.TextFrameEventHandler TextFrameDoubleClicked;

        /// <summary>
        /// An override that does not call base stops TextFrameDoubleClicked from reaching any
        /// subscriber.
        /// </summary>
        protected virtual void OnTextFrameDoubleClicked(NorvoZo.TextFrameEventArgs e) {
            if ((this.TextFrameDoubleClicked != null)) {
                this.TextFrameDoubleClicked(this, e);
            }
        }
        
        [EventName("EVENT_TEXTFRAMEMOVED")]
        [CategoryId("CAT_TEXTFRAMES")]
        public event NorvoZo.TextFrameEventHandler TextFrameMoved;

        protected virtual void OnTextFrameMoved(NorvoZo.TextFrameEventArgs e) {
            if ((this.TextFrameMoved != null)) {
                this.TextFrameMoved(this, e);
            }
        }
        
        [EventName("EVENT_TEXTFRAMESIZED")]
		[CategoryId("CAT_TEXTFRAMES")]
        public event NorvoZo.TextFrameEventHandler TextFrameSized;

        protected virtual void OnTextFrameSized(NorvoZo.TextFrameEventArgs e) {
            if ((this.TextFrameSized != null)) {
                this.TextFrameSized(this, e);
            }
        }
        
        [EventName("CommandBarCopy.Text")]
        [CategoryId("CAT_TEXTFRAMES")]
        public event NorvoZo.TextFrameEventHandler TextFrameRightClicked;

        protected virtual void OnTextFrameRightClicked(NorvoZo.TextFrameEventArgs e) {
            if ((this.TextFrameRightClicked != null)) {
                this.TextFrameRightClicked(this, e);
            }
        }
        
        /// <summary>
        /// TextFrameActivated and TextFrameDeactivated form a pair, separate from the Selected and
        /// Deselected pair further down; each has its own raiser.
        /// </summary>
        [EventName("EVENT_TEXTFRAMEACTIVATED")]
        [CategoryId("CAT_TEXTFRAMES")]
        public event NorvoZo.TextFrameEventHandler TextFrameActivated;

        protected virtual void OnTextFrameActivated(NorvoZo.TextFrameEventArgs e) {
            if ((this.TextFrameActivated != null)) {
                this.TextFrameActivated(this, e);
            }
        }
        
        [EventName("EVENT_TEXTFRAMEDEACTIVATED")]
        [CategoryId("CAT_TEXTFRAMES")]
        public event NorvoZo.TextFrameEventHandler TextFrameDeactivated;

        /// <summary>
        /// Raises TextFrameDeactivated only when at least one handler is attached; otherwise the
        /// call returns at once.
        /// </summary>
        protected virtual void OnTextFrameDeactivated(NorvoZo.TextFrameEventArgs e) {
            if ((this.TextFrameDeactivated != null)) {
                this.TextFrameDeactivated(this, e);
            }
        }
        
        [EventName("EVENT_TEXTFRAMESELECTED")]
        [CategoryId("CAT_TEXTFRAMES")]
        public event NorvoZo.TextFrameEventHandler TextFrameSelected;

        protected virtual void OnTextFrameSelected(NorvoZo.TextFrameEventArgs e) {
            if ((this.TextFrameSelected != null)) {
                this.TextFrameSelected(this, e);
            }
        }
        
        [EventName("EVENT_TEXTFRAMEDESELECTED")]
        [CategoryId("CAT_TEXTFRAMES")]
        public event NorvoZo.TextFrameEventHandler TextFrameDeselected;

        protected virtual void OnTextFrameDeselected(NorvoZo.TextFrameEventArgs e) {
            if ((this.TextFrameDeselected != null)) {
                this.TextFrameDeselected(this, e);
            }
        }
        
        /// <summary>
        /// The last text-frame event; it uses the same handler type and raise pattern as the others
        /// in its category.
        /// </summary>
        [EventName("EVENT_TEXTFRAMEAPPEARANCECHANGED")]
		[CategoryId("CAT_TEXTFRAMES")]
        public event NorvoZo.TextFrameEventHandler TextFrameAppearanceChanged;

        protected virtual void OnTextFrameAppearanceChanged(NorvoZo.TextFrameEventArgs e) {
            if ((this.TextFrameAppearanceChanged != null)) {
                this.TextFrameAppearanceChanged(this, e);
            }
        }
        
        /// <summary>
        /// Chart events use ChartEventHandler and ChartEventArgs from NorvoZo.DataVisualization,
        /// which is why that namespace is imported at the top.
        /// </summary>
        [EventName("EVENT_CHARTCLICKED")]
		[CategoryId("CAT_CHARTS")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartClicked;

        /// <summary>
        /// Forwards the chart args to ChartClicked subscribers with the control as sender; nothing
        /// is raised when the delegate is null.
        /// </summary>
        protected virtual void OnChartClicked(NorvoZo.DataVisualization.ChartEventArgs e) {
            if ((this.ChartClicked != null)) {
                this.ChartClicked(this, e);
            }
        }
        
        [EventName("EVENT_CHARTCREATED")]
        [CategoryId("CAT_CHARTS")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartCreated;

        protected virtual void OnChartCreated(NorvoZo.DataVisualization.ChartEventArgs e) {
            if ((this.ChartCreated != null)) {
                this.ChartCreated(this, e);
            }
        }
        
        [EventName("EVENT_CHARTDELETED")]
        [CategoryId("CAT_CHARTS")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartDeleted;

        /// <summary>
        /// Like every raiser in this file, it neither validates nor replaces e, so handlers receive
        /// whatever instance the caller built.
        /// </summary>
        protected virtual void OnChartDeleted(NorvoZo.DataVisualization.ChartEventArgs e) {
            if ((this.ChartDeleted != null)) {
                this.ChartDeleted(this, e);
            }
        }
        
        [EventName("EVENT_CHARTDOUBLECLICKED")]
        [CategoryId("CAT_CHARTS")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartDoubleClicked;

        protected virtual void OnChartDoubleClicked(NorvoZo.DataVisualization.ChartEventArgs e) {
            if ((this.ChartDoubleClicked != null)) {
                this.ChartDoubleClicked(this, e);
            }
        }
        
        [EventName("EVENT_CHARTMOVED")]
        [CategoryId("CAT_CHARTS")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartMoved;

        /// <summary>
        /// Overrides can run their own logic before or after calling base, which decides whether it
        /// happens before or after the subscribers to ChartMoved run.
        /// </summary>
        protected virtual void OnChartMoved(NorvoZo.DataVisualization.ChartEventArgs e) {
            if ((this.ChartMoved != null)) {
                this.ChartMoved(this, e);
            }
        }
        
        [EventName("EVENT_CHARTSIZED")]
		[CategoryId("CAT_CHARTS")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartSized;

        protected virtual void OnChartSized(NorvoZo.DataVisualization.ChartEventArgs e) {
            if ((this.ChartSized != null)) {
                this.ChartSized(this, e);
            }
        }
        
        [EventName("solidGridFill")]
        [CategoryId("CAT_CHARTS")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartRightClicked;

        protected virtual void OnChartRightClicked(NorvoZo.DataVisualization.ChartEventArgs e) {
            if ((this.ChartRightClicked != null)) {
                this.ChartRightClicked(this, e);
            }
        }
        
        [EventName("EVENT_CHARTSELECTED")]
		[CategoryId("CAT_CHARTS")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartSelected;

        /// <summary>
        /// Raises ChartSelected; the chart category has Selected and Deselected events but no
        /// Activated, Deactivated or AppearanceChanged events like the text-frame category.
        /// </summary>
        protected virtual void OnChartSelected(NorvoZo.DataVisualization.ChartEventArgs e) {
            if ((this.ChartSelected != null)) {
                this.ChartSelected(this, e);
            }
        }
        
        [EventName("EVENT_CHARTDESELECTED")]
        [CategoryId("CAT_CHARTS")]
        public event NorvoZo.DataVisualization.ChartEventHandler ChartDeselected;

        /// <summary>
        /// The final raiser follows the identical null check then invoke sequence, so an exception
        /// thrown by a ChartDeselected handler reaches the caller of this method.
        /// </summary>
        protected virtual void OnChartDeselected(NorvoZo.DataVisualization.ChartEventArgs e) {
            if ((this.ChartDeselected != null)) {
                this.ChartDeselected(this, e);
            }
        }
    }
}
