using System;

namespace NorvoZo
{
    [System.ComponentModel.Designer("NorvoZo.ObteZoDesigner, NorvoZo.Windows.Forms.Design, Version=30.0.114.500, Culture=neutral, PublicKeyToken=6b83fe9a75cfb638")]
    [System.ComponentModel.LicenseProvider(typeof(ObteZoLicenseProvider))]
    public partial class ObteZo : System.Windows.Forms.Control, NorvoZo.IFormattedText, NorvoZo.IObteZo, System.ComponentModel.INotifyPropertyChanged
    {

        #region "Barcodes"

        [CategoryId("CAT_BARCODES")]
        [EventName("EVENT_BARCODECLICKED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeClicked;

        protected virtual void OnBarcodeClicked(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            if (this.BarcodeClicked != null)
            {
                this.BarcodeClicked(this, e);
            }
        }

        [CategoryId("CAT_BARCODES")]
        [EventName("EVENT_BARCODECREATED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeCreated;

        protected virtual void OnBarcodeCreated(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            if (this.BarcodeCreated != null)
            {
                this.BarcodeCreated(this, e);
            }
        }

        [CategoryId("CAT_BARCODES")]
        [EventName("EVENT_BARCODEDELETED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeDeleted;

        protected virtual void OnBarcodeDeleted(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            if (this.BarcodeDeleted != null)
            {
                this.BarcodeDeleted(this, e);
            }
        }

        [CategoryId("CAT_BARCODES")]
        [EventName("EVENT_BARCODEDOUBLECLICKED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeDoubleClicked;

        protected virtual void OnBarcodeDoubleClicked(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            if (this.BarcodeDoubleClicked != null)
            {
                this.BarcodeDoubleClicked(this, e);
            }
        }

        [CategoryId("CAT_BARCODES")]
        [EventName("EVENT_BARCODEMOVED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeMoved;

        protected virtual void OnBarcodeMoved(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            if (this.BarcodeMoved != null)
            {
                this.BarcodeMoved(this, e);
            }
        }

        [CategoryId("CAT_BARCODES")]
        [EventName("EVENT_BARCODESIZED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeSized;

        protected virtual void OnBarcodeSized(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            if (this.BarcodeSized != null)
            {
                this.BarcodeSized(this, e);
            }
        }

        [CategoryId("CAT_BARCODES")]
        [EventName("EVENT_BARCODERIGHTCLICKED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeRightClicked;

        protected virtual void OnBarcodeRightClicked(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            if (this.BarcodeRightClicked != null)
            {
                this.BarcodeRightClicked(this, e);
            }
        }

        [CategoryId("CAT_BARCODES")]
        [EventName("EVENT_BARCODESELECTED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeSelected;

        protected virtual void OnBarcodeSelected(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            if (this.BarcodeSelected != null)
            {
                this.BarcodeSelected(this, e);
            }
        }

        [CategoryId("CAT_BARCODES")]
        [EventName("EVENT_BARCODEDESELECTED")]
        public event NorvoZo.DataVisualization.BarcodeEventHandler BarcodeDeselected;

        protected virtual void OnBarcodeDeselected(NorvoZo.DataVisualization.BarcodeEventArgs e)
        {
            if (this.BarcodeDeselected != null)
            {
                this.BarcodeDeselected(this, e);
            }
        }

        #endregion

        #region "Drawings"

        [CategoryId("CAT_DRAWINGS")]
        [EventName("EVENT_DRAWINGCLICKED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingClicked;

        protected virtual void OnDrawingClicked(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            if (this.DrawingClicked != null)
            {
                this.DrawingClicked(this, e);
            }
        }

        [CategoryId("CAT_DRAWINGS")]
        [EventName("EVENT_DRAWINGCREATED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingCreated;

        protected virtual void OnDrawingCreated(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            if (this.DrawingCreated != null)
            {
                this.DrawingCreated(this, e);
            }
        }

        [CategoryId("CAT_DRAWINGS")]
        [EventName("EVENT_DRAWINGDELETED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingDeleted;

        protected virtual void OnDrawingDeleted(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            if (this.DrawingDeleted != null)
            {
                this.DrawingDeleted(this, e);
            }
        }

        [CategoryId("CAT_DRAWINGS")]
        [EventName("EVENT_DRAWINGDOUBLECLICKED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingDoubleClicked;

        protected virtual void OnDrawingDoubleClicked(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            if (this.DrawingDoubleClicked != null)
            {
                this.DrawingDoubleClicked(this, e);
            }
        }

        [CategoryId("CAT_DRAWINGS")]
        [EventName("EVENT_DRAWINGMOVED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingMoved;

        protected virtual void OnDrawingMoved(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            if (this.DrawingMoved != null)
            {
                this.DrawingMoved(this, e);
            }
        }

        [CategoryId("CAT_DRAWINGS")]
        [EventName("EVENT_DRAWINGSIZED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingSized;

        protected virtual void OnDrawingSized(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            if (this.DrawingSized != null)
            {
                this.DrawingSized(this, e);
            }
        }

        [CategoryId("CAT_DRAWINGS")]
        [EventName("EVENT_DRAWINGRIGHTCLICKED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingRightClicked;

        protected virtual void OnDrawingRightClicked(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            if (this.DrawingRightClicked != null)
            {
                this.DrawingRightClicked(this, e);
            }
        }

        [CategoryId("CAT_DRAWINGS")]
        [EventName("EVENT_DRAWINGSELECTED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingSelected;

        protected virtual void OnDrawingSelected(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            if (this.DrawingSelected != null)
            {
                this.DrawingSelected(this, e);
            }
        }

        [CategoryId("CAT_DRAWINGS")]
        [EventName("EVENT_DRAWINGDESELECTED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingDeselected;

        protected virtual void OnDrawingDeselected(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            if (this.DrawingDeselected != null)
            {
                this.DrawingDeselected(this, e);
            }
        }

        [CategoryId("CAT_DRAWINGS")]
        [EventName("EVENT_DRAWINGACTIVATED")]
        public event NorvoZo.DataVisualization.DrawingEventHandler DrawingActivated;

        protected virtual void OnDrawingActivated(NorvoZo.DataVisualization.DrawingEventArgs e)
        {
            if (this.DrawingActivated != null)
            {
                this.DrawingActivated(this, e);
            }
        }

        #endregion

    }
}
