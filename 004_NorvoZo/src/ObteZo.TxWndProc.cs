using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using WinApi = NorvoZo.TXWindow.WinApi;
using Wei = NorvoZo.TXWindow.WindowExtendedInformation;
using Wfx = NorvoZo.TXWindow.WinApi.FormattingStyleExtendedInformation;
using Uwei = NorvoZo.TXWindow.WinApi.UwiExtendedInformation;
using Cei = NorvoZo.TXWindow.WinApi.TableColumnExtendedInformation;

using NorvoZo.SetRtf;
using NorvoZo.DataVisualization;
using TXDocumentServer;
using TXDocumentServer.Mail;
using TXDrawing;
using TXDrawing.GraphicsObjects;
using TXDrawing.DrawingObjects;
using EMF = TXDrawing.EMF;

using TXDrawing.PDF;
using NorvoZo.Forms;
using NorvoZo.ExceptionHandling;
using System.Drawing.Imaging;
using NorvoZo.InputFields;
using NorvoZo.InternalForms;
using NorvoZo.DocumentObjectModel;
using System.ComponentModel.Design;
using NorvoZo.TXKernel;

namespace NorvoZo
{
#if NETFRAMEWORK || NETCOREAPP3_1_OR_GREATER
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1416:Validate platform compatibility", Justification = "<Pending>")]
#endif
    /// <summary>
    /// <para lang="en">
    /// The <b>NorvoZo.ObteZo</b> is the main component that takes care of 
    /// displaying and providing user interface to text editing.
    /// </para>
    /// </summary>
    /// 
    [Designer("NorvoZo.ObteZoDesigner, NorvoZo.Windows.Forms.Design, Version=24.0.108.500, Culture=neutral, PublicKeyToken=6b83fe9a75cfb638")]
    [LicenseProvider(typeof(ObteZoLicenseProvider))]
    public partial class ObteZo : Control, IFormattedText, IObteZoWindow, INotifyPropertyChanged
    {
        #region Window Message Processing

        private void TxWndProc(ref Message e)
        {
            WinApi.SharedMemory msg = (WinApi.SharedMemory)
                    e.GetLParam(typeof(WinApi.SharedMemory));
            
            this.EndExecutionOfInputSystemCommand((TX_WM)msg.MessageType);
            
            switch ((TX_WM)msg.MessageType)
            {
                case TX_WM.MAINTEXTACTIVATED:
                case TX_WM.HFACTIVATED:
                case TX_WM.FRAMEACTIVATED:
                    
                    this.BeginSelectionChangedInputSystemCommand();
                    this.EndSelectionChangedInputSystemCommand();
                    break;
            }

            switch ((TX_WM)msg.MessageType)
            {                
                
                case TX_WM.SELECTIONCHANGED:
                    this.OnChanged(EventArgs.Empty);
                    break;
                case TX_WM.INPUTPOSCHANGED:
                    this.OnInputPositionChanged(EventArgs.Empty);
                    break;
                case TX_WM.INPUTPARCHANGED:
                    this.OnInputParagraphChanged(EventArgs.Empty);
                    break;
                case TX_WM.HBARACTION:
                    this.OnHScroll(EventArgs.Empty);
                    break;
                case TX_WM.VBARACTION:
                    this.OnVScroll(EventArgs.Empty);
                    break;
                case TX_WM.ZOOMVIEWCHANGED:
                    this.OnZoomed(EventArgs.Empty);
                    break;
                case TX_WM.CFCHANGED:
                    this.OnCharFormatChanged(EventArgs.Empty);
                    break;
                case TX_WM.PFCHANGED:
                    this.OnParagraphFormatChanged(EventArgs.Empty);
                    break;
                case TX_WM.PAGEFORMATCHANGED:
                    this.OnPageFormatChanged(EventArgs.Empty);
                    break;
                case TX_WM.INPUTSTYLECHANGED:
                    this.OnInputFormattingStyleChanged(EventArgs.Empty);
                    break;
                case TX_WM.STYLESHEETCHANGED:
                    this.OnFormattingStyleListChanged(EventArgs.Empty);
                    break;
                case TX_WM.PAGECHANGED:
                    this.OnPageChanged(EventArgs.Empty);
                    break;
                case TX_WM.SECTIONCHANGED:
                    this.OnSectionChanged(EventArgs.Empty);
                    break;
                case TX_WM.DOCUMENTLOADED:
                    this.OnDocumentLoaded(EventArgs.Empty);
                    break;
                
                case TX_WM.BEGININPUT:
                    this.BeginPropertyChangedInputSystemCommand();
                    break;
                case TX_WM.ENDINPUT:
                    this.EndPropertyChangedInputSystemCommand();
                    break;
                case TX_WM.BEGINSELECTION:
                    this.BeginSelectionChangedInputSystemCommand();
                    break;
                case TX_WM.ENDSELECTION:
                    this.EndSelectionChangedInputSystemCommand();
                    break;
                case TX_WM.DOCCHANGED:
                    this._isDocumentEdited = true;
                    break;
                case TX_WM.HEXPANDED:
                    this.OnHExpanded(EventArgs.Empty);
                    break;
                case TX_WM.VEXPANDED:
                    this.OnVExpanded(EventArgs.Empty);
                    break;
                case TX_WM.VSHRUNK:
                    this.OnVShrunk(EventArgs.Empty);
                    break;
                case TX_WM.HSHRUNK:
                    this.OnHShrunk(EventArgs.Empty);
                    break;
                case TX_WM.WIDTHCHANGED:

                    this.Width = (int)msg.static_val0;
                    this.Invalidate(true);
                    break;
                case TX_WM.HEIGHTCHANGED:

                    this.Height = (int)msg.static_val0;
                    this.Invalidate(true);
                    break;

                case TX_WM.FIELDCURSOR:

                    System.Windows.Forms.Cursor.Current = FieldCursor;
                    e.Result = new System.IntPtr(1);

                    break;

                case TX_WM.FIELDDELETED:

                    this.OnTextFieldDeleted(new TextFieldEventArgs(this.mObteZo, (TextPosition)msg.PgPos, (int)msg.static_val0,
                        true));
                    break;

                case TX_WM.FIELDLCLICK:
                case TX_WM.FIELDDBLCLICK:
                case TX_WM.FIELDCREATED:
                case TX_WM.FIELDCHANGED:
                case TX_WM.FIELDENTERED:
                case TX_WM.FIELDLEFT:

                    TextFieldEventArgs textFieldEventArgs =
                        new TextFieldEventArgs(this.mObteZo, (TextPosition)msg.PgPos, (int)msg.static_val0,
                        false);

                    switch ((TX_WM)msg.MessageType)
                    {
                        case TX_WM.FIELDDELETED:
                            break;
                        case TX_WM.FIELDLCLICK:
                            this.OnTextFieldClicked(textFieldEventArgs);
                            break;
                        case TX_WM.FIELDCREATED:
                            this.OnTextFieldCreated(textFieldEventArgs);
                            break;
                        case TX_WM.FIELDDBLCLICK:
                            this.OnTextFieldDoubleClicked(textFieldEventArgs);
                            break;
                        case TX_WM.FIELDCHANGED:
                            this.OnTextFieldChanged(textFieldEventArgs);
                            break;
                        case TX_WM.FIELDENTERED:
                            this.OnTextFieldEntered(textFieldEventArgs);
                            break;
                        case TX_WM.FIELDLEFT:
                            this.OnTextFieldLeft(textFieldEventArgs);
                            break;
                    }
                    break;

                case TX_WM.HYPERTEXTLINKCLICKED:

                    if (obtezo_State == 1)
                        return;

                    this.OnHypertextLinkClicked(
                         new HypertextLinkEventArgs(this.mObteZo, (TextPosition)msg.PgPos, (int)msg.static_val0));
                    break;

                case TX_WM.DOCUMENTLINKCLICKED:

                    if (obtezo_State == 1)
                        return;

                    this.OnDocumentLinkClicked(
                            new DocumentLinkEventArgs(this.mObteZo, (TextPosition)msg.PgPos, (int)msg.static_val0));
                    break;

                case TX_WM.FRAMECLICKED:
                case TX_WM.FRAMERCLICKED:
                case TX_WM.FRAMEDBLCLICK:
                case TX_WM.FRAMEMOVED:
                case TX_WM.FRAMESIZED:
                case TX_WM.FRAMECREATED:
                case TX_WM.FRAMEDELETED:
                case TX_WM.FRAMEACTIVATED:
                case TX_WM.FRAMEDEACTIVATED:
                case TX_WM.DRAWINGACTIVATED:
                case TX_WM.DRAWINGDEACTIVATED:
                case TX_WM.FRAMESELECTED:
                case TX_WM.FRAMEDESELECTED:
                case TX_WM.FRAMELAYOUTCHANGED:
                case TX_WM.TEXTFRAMEAPPEARANCECHANGED:

                    FrameEventArgs frameEventArgs = new FrameEventArgs(
                        this.mObteZo, (TextPosition)msg.PgPos, (int)msg.static_val0);

                    switch ((TX_WM)msg.MessageType)
                    {
                        case TX_WM.FRAMECLICKED:
                            this.OnFrameClicked(frameEventArgs);
                            break;
                        case TX_WM.FRAMEDBLCLICK:
                            this.OnFrameDoubleClicked(frameEventArgs);
                            break;
                        case TX_WM.FRAMEMOVED:
                            this.OnFrameMoved(frameEventArgs);
                            break;
                        case TX_WM.FRAMERCLICKED:
                            this.OnFrameRightClicked(frameEventArgs);
                            break;
                        case TX_WM.FRAMESIZED:
                            this.OnFrameSized(frameEventArgs);
                            break;
                        case TX_WM.FRAMESELECTED:
                            this.OnFrameSelected(frameEventArgs);
                            break;
                        case TX_WM.FRAMEDESELECTED:
                            this.OnFrameDeselected(frameEventArgs);
                            break;
                        case TX_WM.FRAMELAYOUTCHANGED:
                            this.OnFrameLayoutChanged(frameEventArgs);
                            break;
                    }

                    TextFrameType textFrameType =
                        (TextFrameType)WinApi.SendMessage(this.Handle,
                        (uint)TX_WM.TEXTFRAMEGETTYPE, (int)msg.static_val0, Wei.ZERO);

                    switch (textFrameType)
                    {
                        case TextFrameType.Image:

                            ImageEventArgs imageEventArgs =
                            new ImageEventArgs(
                                this.mObteZo, (TextPosition)msg.PgPos, (int)msg.static_val0);

                            switch ((TX_WM)msg.MessageType)
                            {
                                case TX_WM.FRAMECLICKED:
                                    this.OnImageClicked(imageEventArgs);
                                    break;
                                case TX_WM.FRAMEMOVED:
                                    this.OnImageMoved(imageEventArgs);
                                    break;
                                case TX_WM.FRAMESIZED:
                                    this.OnImageSized(imageEventArgs);
                                    break;
                                case TX_WM.FRAMEDBLCLICK:
                                    this.OnImageDoubleClicked(imageEventArgs);
                                    break;
                                case TX_WM.FRAMECREATED:
                                    this.OnImageCreated(imageEventArgs);
                                    break;
                                case TX_WM.FRAMEDELETED:
                                    this.OnImageDeleted(imageEventArgs);
                                    break;
                                case TX_WM.FRAMERCLICKED:
                                    this.OnImageRightClicked(imageEventArgs);
                                    break;
                                case TX_WM.FRAMESELECTED:
                                    this.OnImageSelected(imageEventArgs);
                                    break;
                                case TX_WM.FRAMEDESELECTED:
                                    this.OnImageDeselected(imageEventArgs);
                                    break;
                            }
                            break;

                        case TextFrameType.TextFrame:

                            if (obtezo_State == 1)
                                return;

                            TextFrameEventArgs textFrameEventArgs =
                            new TextFrameEventArgs(
                                this.mObteZo, (TextPosition)msg.PgPos, (int)msg.static_val0);

                            switch ((TX_WM)msg.MessageType)
                            {
                                case TX_WM.FRAMECLICKED:
                                    this.OnTextFrameClicked(textFrameEventArgs);
                                    break;
                                case TX_WM.FRAMEMOVED:
                                    this.OnTextFrameMoved(textFrameEventArgs);
                                    break;
                                case TX_WM.FRAMESIZED:
                                    this.OnTextFrameSized(textFrameEventArgs);
                                    break;
                                case TX_WM.FRAMEDBLCLICK:
                                    this.OnTextFrameDoubleClicked(textFrameEventArgs);
                                    break;
                                case TX_WM.FRAMECREATED:
                                    this.OnTextFrameCreated(textFrameEventArgs);
                                    break;
                                case TX_WM.FRAMEDELETED:
                                    this.OnTextFrameDeleted(textFrameEventArgs);
                                    break;
                                case TX_WM.FRAMERCLICKED:
                                    this.OnTextFrameRightClicked(textFrameEventArgs);
                                    break;
                                case TX_WM.FRAMEACTIVATED:
                                    this.OnTextFrameActivated(textFrameEventArgs);
                                    break;
                                case TX_WM.FRAMEDEACTIVATED:
                                    this.OnTextFrameDeactivated(textFrameEventArgs);
                                    break;
                                case TX_WM.FRAMESELECTED:
                                    this.OnTextFrameSelected(textFrameEventArgs);
                                    break;
                                case TX_WM.FRAMEDESELECTED:
                                    this.OnTextFrameDeselected(textFrameEventArgs);
                                    break;
                                case TX_WM.TEXTFRAMEAPPEARANCECHANGED:
                                    this.OnTextFrameAppearanceChanged(textFrameEventArgs);
                                    break;
                            }
                            break;

                        case TextFrameType.Chart:

                            if (obtezo_State == 1)
                                return;

                            var chartEventArgs =
                                new ChartEventArgs(
                                this.mObteZo, (TextPosition)msg.PgPos, (int)msg.static_val0,
                                this._chartFrames[(int)msg.static_val0].Serialize());

                            switch ((TX_WM)msg.MessageType)
                            {
                                case TX_WM.FRAMECLICKED:
                                    this.OnChartClicked(chartEventArgs);
                                    break;
                                case TX_WM.FRAMEMOVED:
                                    this.OnChartMoved(chartEventArgs);
                                    break;
                                case TX_WM.FRAMESIZED:
                                    this.OnChartSized(chartEventArgs);
                                    break;
                                case TX_WM.FRAMEDBLCLICK:
                                    this.OnChartDoubleClicked(chartEventArgs);
                                    break;
                                case TX_WM.FRAMECREATED:
                                    this.OnChartCreated(chartEventArgs);
                                    break;
                                case TX_WM.FRAMEDELETED:
                                    this.OnChartDeleted(chartEventArgs);
                                    break;
                                case TX_WM.FRAMERCLICKED:
                                    this.OnChartRightClicked(chartEventArgs);
                                    break;
                                case TX_WM.FRAMESELECTED:
                                    this.OnChartSelected(chartEventArgs);
                                    break;
                                case TX_WM.FRAMEDESELECTED:
                                    this.OnChartDeselected(chartEventArgs);
                                    break;
                            }
                            break;

                        case TextFrameType.Barcode: 

                            if (obtezo_State == 1)
                                return;

                            var barcodeEventArgs =
                                new NorvoZo.DataVisualization.BarcodeEventArgs(
                                this.mObteZo, (TextPosition)msg.PgPos, (int)msg.static_val0,
                                this._barcodes[(int)msg.static_val0].Serialize());
                                                
                            switch ((TX_WM)msg.MessageType)
                            {
                                case TX_WM.FRAMECLICKED:
                                    this.OnBarcodeClicked(barcodeEventArgs);
                                    break;
                                case TX_WM.FRAMEMOVED:
                                    this.OnBarcodeMoved(barcodeEventArgs);
                                    break;
                                case TX_WM.FRAMESIZED:
                                    this.OnBarcodeSized(barcodeEventArgs);
                                    break;
                                case TX_WM.FRAMEDBLCLICK:
                                    this.OnBarcodeDoubleClicked(barcodeEventArgs);
                                    break;
                                case TX_WM.FRAMECREATED:
                                    this.OnBarcodeCreated(barcodeEventArgs);
                                    break;
                                case TX_WM.FRAMEDELETED:
                                    this.OnBarcodeDeleted(barcodeEventArgs);
                                    break;
                                case TX_WM.FRAMERCLICKED:
                                    this.OnBarcodeRightClicked(barcodeEventArgs);
                                    break;
                                case TX_WM.FRAMESELECTED:
                                    this.OnBarcodeSelected(barcodeEventArgs);
                                    break;
                                case TX_WM.FRAMEDESELECTED:
                                    this.OnBarcodeDeselected(barcodeEventArgs);
                                    break;
                            }
                            break;

                        case TextFrameType.Drawing:
                            if (obtezo_State == 1)
                                return;

                            var drawing = this._drawingFrames[(int)msg.static_val0];
                            
                            var drawingEventArgs =
                                new NorvoZo.DataVisualization.DrawingEventArgs(
                                this.mObteZo, (TextPosition)msg.PgPos, (int)msg.static_val0,
                                drawing.Serialize());

                            switch ((TX_WM)msg.MessageType)
                            {
                                case TX_WM.FRAMECLICKED:
                                    this.OnDrawingClicked(drawingEventArgs);
                                    break;
                                case TX_WM.FRAMEMOVED:
                                    this.OnDrawingMoved(drawingEventArgs);
                                    break;
                                case TX_WM.FRAMESIZED:
                                    this.OnDrawingSized(drawingEventArgs);
                                    break;
                                case TX_WM.FRAMEDBLCLICK:
                                    this.OnDrawingDoubleClicked(drawingEventArgs);
                                    break;
                                case TX_WM.FRAMECREATED:
                                    this.OnDrawingCreated(drawingEventArgs);
                                    break;
                                case TX_WM.FRAMEDELETED:
                                    this.OnDrawingDeleted(drawingEventArgs);
                                    break;
                                case TX_WM.FRAMERCLICKED:
                                    this.OnDrawingRightClicked(drawingEventArgs);
                                    break;
                                case TX_WM.FRAMESELECTED:
                                    this.OnDrawingSelected(drawingEventArgs);
                                    break;
                                case TX_WM.FRAMEDESELECTED:
                                    this.OnDrawingDeselected(drawingEventArgs);
                                    break;
                                case TX_WM.DRAWINGACTIVATED:
                                    
                                    this.ActivateDrawing(drawing);
                                    OnDrawingActivated(drawingEventArgs);
                                    break;
                                case TX_WM.DRAWINGDEACTIVATED:

                                    this.DeactivateDrawing(drawing,
                                        new NorvoZo.DataVisualization.DrawingFrame(
                                        this.mObteZo, (TextPosition)msg.PgPos, (int)msg.static_val0,
                                        drawing.Serialize()));
                                    OnDrawingDeactivated(drawingEventArgs);
                                    break;
                            }
                            break;
                    }

                    break;

                case TX_WM.HFACTIVATED:
                    
                    if (obtezo_State == 1)
                        return;

                    this.OnHeaderFooterActivated(
                        new HeaderFooterEventArgs(this.mObteZo, (HeaderFooterType)msg.static_val0, (int)Wei.LoWord(msg.PgPos)));
                    break;

                case TX_WM.HFDEACTIVATED:

                    if (obtezo_State == 1)
                        return;

                    this.OnHeaderFooterDeactivated(
                        new HeaderFooterEventArgs(this.mObteZo, (HeaderFooterType)msg.static_val0, (int)Wei.LoWord(msg.PgPos)));
                    break;

                case TX_WM.TABLECREATED:

                    this.OnTableCreated(new TableEventArgs(this.mObteZo, (TextPosition)msg.PgPos, (int)msg.static_val0, 0));
                    break;

                case TX_WM.TABLEDELETED:

                    bool highOrder = msg.static_val0 > short.MaxValue;

                    this.OnTableDeleted(new TableEventArgs(null, (TextPosition)msg.PgPos, highOrder ? (int)msg.static_val0 : 0, (int)(highOrder ? 0 : msg.static_val0)));
                    break;

                case TX_WM.TABLEFORMATCHANGES:

                    highOrder = msg.static_val0 > short.MaxValue;

                    this.OnTableFormatChanged(new TableEventArgs(
                        this.mObteZo, (TextPosition)msg.PgPos, highOrder ? (int)msg.static_val0 : 0, (int)(highOrder ? 0 : msg.static_val0)));
                    break;

                case TX_WM.XMLNOTWELLFORMED:
                case TX_WM.XMLINVALID:

                    XmlErrorEventArgs e2 = null;

                    TX_Error4 err;

                    using (var err_pin = new PinnedStruct<TX_Error4>(out err))
                    {
                        if ((WinApi.SendMessage(
                                this.Handle, (uint)TX_WM.XMLGETERROR, 0,
                                err_pin.ptr(0)) != 0))
                        {
                            e2 = new XmlErrorEventArgs(err);
                        }
                    }

                    if (e2 == null)
                        break;

                    switch ((TX_WM)msg.MessageType)
                    {
                        case TX_WM.XMLNOTWELLFORMED:
                            this.OnXmlNotWellFormed(e2);
                            break;
                        case TX_WM.XMLINVALID:
                            this.OnXmlInvalid(e2);
                            break;
                    }
                    break;

                case TX_WM.CONTEXTMENUOPENING:

                    TextContextMenuEventArgs e1 = new TextContextMenuEventArgs(
                         (ContextMenuLocation)msg.static_val0, this, this.mObteZo, (TextPosition)msg.PgPos, this.mouse_x, this.mouse_y,
                         this.item_id);

                    this.OnTextContextMenuOpening(e1);

                    e.Result = (e1.Cancel) ?
                        new System.IntPtr(1) :
                        System.IntPtr.Zero;
                    break;

                case TX_WM.SUBTEXTPARTENTERED:
                case TX_WM.SUBTEXTPARTLEFT:
                case TX_WM.SUBTEXTPARTCLUCKED:
                case TX_WM.SUBTEXTPARTDBLCLICK:

                    SubTextPartEventArgs e5 = new SubTextPartEventArgs(
                        this.mObteZo, (TextPosition)msg.PgPos, (int)msg.static_val0);

                    switch ((TX_WM)msg.MessageType)
                    {
                        case TX_WM.SUBTEXTPARTENTERED:

                            this.OnSubTextPartEntered(e5);
                            break;
                        case TX_WM.SUBTEXTPARTLEFT:

                            this.OnSubTextPartLeft(e5);
                            break;
                        case TX_WM.SUBTEXTPARTCLUCKED:

                            this.OnSubTextPartClicked(e5);
                            break;
                        case TX_WM.SUBTEXTPARTDBLCLICK:

                            this.OnSubTextPartDoubleClicked(e5);
                            break;

                    }
                    break;
            }
        }
        #endregion
    }
}
