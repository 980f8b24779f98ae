/*
 * Declares the barcode and drawing events of the ObteZo WPF control, each paired with a protected
 * virtual raiser that invokes the subscribed handlers with the control itself as sender. Each
 * raiser runs its handlers only if at least one is subscribed. With no handlers, raising an event
 * does nothing. DrawingActivated is declared differently. Its explicit add and remove accessors
 * store handlers in a private delegate field, so code in the class raises it by invoking that
 * field, not the event.
 */
using System;
using System.Windows.Controls;
using System.Windows;

using NorvoZo;

using ᜀ;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using NorvoZo.DataVisualization;

namespace NorvoZo.WPF
{
	[TemplatePart(Name = "TXPART_Border", Type = typeof(Border))]
	[TemplatePart(Name = "TXPART_ScrollViewer", Type = typeof(ScrollViewer))]
	[TemplatePart(Name = "TXPART_Document", Type = typeof(ObteZoDocument))]
	public partial class ObteZo : Control, IFormattedText, IObteZo, INotifyPropertyChanged, IViewport
    {
        #region Events

        /// <summary>
        /// Barcode events pass the control itself as sender, so one handler can serve several
        /// ObteZo instances and tell them apart by sender.
        /// </summary>
        [CategoryName("CAT_BARCODES")]
        public event BarcodeEventHandler BarcodeClicked;
        /// <summary>
        /// Raisers check for null first because a field-like event with no subscribers holds null,
        /// and invoking it would throw NullReferenceException. Derived controls can override a
        /// raiser to intercept the notification. They must call the base method if subscribers
        /// should still be notified.
        /// </summary>
        protected virtual void OnBarcodeClicked(BarcodeEventArgs e)
        {
            // Invoking a multicast delegate calls the handlers in subscription order. If one
            // handler throws, the handlers after it are not called.
            if (this.BarcodeClicked != null)
                this.BarcodeClicked(this, e);
        }

        [CategoryName("CAT_BARCODES")]
        public event BarcodeEventHandler BarcodeCreated;
        protected virtual void OnBarcodeCreated(BarcodeEventArgs e)
        {
            if (this.BarcodeCreated != null)
                this.BarcodeCreated(this, e);
        }
        
        [CategoryName("CAT_BARCODES")]
        public event BarcodeEventHandler BarcodeDeleted;
        protected virtual void OnBarcodeDeleted(BarcodeEventArgs e)
        {
            if (this.BarcodeDeleted != null)
                this.BarcodeDeleted(this, e);
        }

        [CategoryName("CAT_BARCODES")]
        public event BarcodeEventHandler BarcodeDoubleClicked;
        protected virtual void OnBarcodeDoubleClicked(BarcodeEventArgs e)
        {
            if (this.BarcodeDoubleClicked != null)
                this.BarcodeDoubleClicked(this, e);
        }

        [CategoryName("CAT_BARCODES")]
        public event BarcodeEventHandler BarcodeMoved;
        protected virtual void OnBarcodeMoved(BarcodeEventArgs e)
        {
            if (this.BarcodeMoved != null)
                this.BarcodeMoved(this, e);
        }

        [CategoryName("CAT_BARCODES")]
        public event BarcodeEventHandler BarcodeSized;
        protected virtual void OnBarcodeSized(BarcodeEventArgs e)
        {
            if (this.BarcodeSized != null)
                this.BarcodeSized(this, e);
        }



        /// <summary>
        /// The right-click, select and deselect raisers use the same null-checked pattern. An
        /// override that skips base silences the event for every subscriber.
        /// </summary>
        [CategoryName("CAT_BARCODES")]
        public event BarcodeEventHandler BarcodeRightClicked;
        protected virtual void OnBarcodeRightClicked(BarcodeEventArgs e)
        {
            if (this.BarcodeRightClicked != null)
                this.BarcodeRightClicked(this, e);
        }

        [CategoryName("CAT_BARCODES")]
        public event BarcodeEventHandler BarcodeSelected;
        protected virtual void OnBarcodeSelected(BarcodeEventArgs e)
        {
            if (this.BarcodeSelected != null)
                this.BarcodeSelected(this, e);
        }


        [CategoryName("CAT_BARCODES")]
        public event BarcodeEventHandler BarcodeDeselected;
        protected virtual void OnBarcodeDeselected(BarcodeEventArgs e)
        {
            if (this.BarcodeDeselected != null)
                this.BarcodeDeselected(this, e);
        }

        /// <summary>
        /// The drawing events mirror the barcode set one for one. They use DrawingEventHandler and
        /// DrawingEventArgs in place of the barcode types, and pass the control as sender in the
        /// same way.
        /// </summary>
        [CategoryName("CAT_DRAWINGS")]
        public event DrawingEventHandler DrawingClicked;
        protected virtual void OnDrawingClicked(DrawingEventArgs e)
        {
            if (this.DrawingClicked != null)
                this.DrawingClicked(this, e);
        }

        [CategoryName("CAT_DRAWINGS")]
        public event DrawingEventHandler DrawingCreated;
        protected virtual void OnDrawingCreated(DrawingEventArgs e)
        {
            if (this.DrawingCreated != null)
                this.DrawingCreated(this, e);
        }

        [CategoryName("CAT_DRAWINGS")]
        public event DrawingEventHandler DrawingDeleted;
        protected virtual void OnDrawingDeleted(DrawingEventArgs e)
        {
            if (this.DrawingDeleted != null)
                this.DrawingDeleted(this, e);
        }

        [CategoryName("CAT_DRAWINGS")]
        public event DrawingEventHandler DrawingDoubleClicked;
        protected virtual void OnDrawingDoubleClicked(DrawingEventArgs e)
        {
            if (this.DrawingDoubleClicked != null)
                this.DrawingDoubleClicked(this, e);
        }

        [CategoryName("CAT_DRAWINGS")]
        public event DrawingEventHandler DrawingMoved;
        protected virtual void OnDrawingMoved(DrawingEventArgs e)
        {
            if (this.DrawingMoved != null)
                this.DrawingMoved(this, e);
        }

        [CategoryName("CAT_DRAWINGS")]
        public event DrawingEventHandler DrawingSized;
        protected virtual void OnDrawingSized(DrawingEventArgs e)
        {
            if (this.DrawingSized != null)
                this.DrawingSized(this, e);
        }

		/// <summary>
		/// This block and the ones after it use tab indentation rather than spaces, but they
		/// declare events in the same form.
		/// </summary>
		[CategoryName("CAT_DRAWINGS")]
		public event DrawingEventHandler DrawingRightClicked;
		protected virtual void OnDrawingRightClicked(DrawingEventArgs e)
		{
			if (this.DrawingRightClicked != null)
				this.DrawingRightClicked(this, e);
		}

		[CategoryName("CAT_DRAWINGS")]
		public event DrawingEventHandler DrawingSelected;
		protected virtual void OnDrawingSelected(DrawingEventArgs e)
		{
			if (this.DrawingSelected != null)
				this.DrawingSelected(this, e);
		}

		[CategoryName("CAT_DRAWINGS")]
		public event DrawingEventHandler DrawingDeselected;
		protected virtual void OnDrawingDeselected(DrawingEventArgs e)
		{
			if (this.DrawingDeselected != null)
				this.DrawingDeselected(this, e);
		}

		/// <summary>
		/// C# generates no backing field for an event with custom accessors, so this field is the
		/// only store of DrawingActivated subscribers. Raising the event means invoking this field
		/// after a null check. Null here means no handler is attached.
		/// </summary>
		private DrawingEventHandler drawingActivated;

		[CategoryName("CAT_DRAWINGS")]
		public event DrawingEventHandler DrawingActivated
		{
			// Delegate combination appends the handler to the invocation list. Adding the same
			// handler twice makes it run twice per activation.
			add { this.drawingActivated += value; }
			// Removal takes out the last matching occurrence. Removing a handler that was never
			// added leaves the list unchanged, and removing the only handler sets the field back
			// to null.
			remove { this.drawingActivated -= value; }
		}
        #endregion
	}
}
