/*
 * Routes the native editing engine's notification messages to the control's .NET events.
 * HandleNotification marshals a NotificationData structure from the message's LParam, records the
 * code with MessageTracker, then switches on that code. Most cases cast the structure's Index to
 * TextPart, pass its Id as an int, and hand both to the matching On... method inside a new
 * event-args object. Some cases first change control state (context tools, focus, DocumentState,
 * editable state, size) or query the window back through SendMessage, and three of them answer the
 * sender through message.Result. Link, header/footer, and text-frame, chart, barcode and drawing
 * events are dropped while _stateHandler reports NoEventsState.
 */
using System;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Net.Mail;
using Microsoft.Win32;
using System.Security.Permissions;

using NorvoZo.Tools;
using NorvoZo.Internals;

namespace NorvoZo
{
    #region ObteZo class
    #region Attribute
    [Designer("NorvoZo.ObteZoDesigner, " +
            "NorvoZo.Windows.Forms.Design, Version=25.0.109.500, " +
            "Culture=neutral, PublicKeyToken=6b83fe9a75cfb638")]
    [LicenseProvider(typeof(ObteZoLicenseProvider))]
    #endregion
    public partial class ObteZo : Control, IFormattedText, IObteZo, System.ComponentModel.INotifyPropertyChanged
    {
        #region Operating System Message Processing
        /// <summary>
        /// Handles one notification. The message is passed by ref so that the text-field cursor,
        /// text context menu and untrackable-change cases can write message.Result; every other
        /// case leaves Result as it arrived.
        /// </summary>
        private void HandleNotification(ref Message message)
        {
            // These are message numbers the method sends back to its own window handle: one asks
            // for a frame's type, the other fills an XmlErrorInfo. NoEventsState is compared with
            // the value from _stateHandler.GetState() to suppress several events.
            const int GetFrameTypeMessage = 1887;
            const int GetXmlErrorMessage = 1824;
            const int NoEventsState = 0x100000;

            // Message.GetLParam marshals the structure that LParam points to into a new managed
            // NotificationData value, and every later read in this method uses that copy.
            NotificationData MessageStats = (NotificationData)
                message.GetLParam(typeof(NotificationData));

            // Dispatch uses the code in Header.Msg from the marshalled structure; message.Msg
            // itself is never examined here.
            WM msg = (WM)MessageStats.Header.Msg;
            // Every notification is recorded before any handler runs, including codes that no case
            // below handles.
            MessageTracker.Track(msg);
            // This pre-pass shows and activates the context tools before the main switch runs.
            // HeaderFooterActivated and FrameActivated then reach their own cases below with the
            // tools already up; WindowActivated has no later case and stops here.
            switch (msg)
            {
                case WM.WindowActivated:
                case WM.HeaderFooterActivated:
                case WM.FrameActivated:
                    ShowContextTools();
                    ActivateContextTools();
                    break;
            }

            // Main dispatch on the same code. Cases that build event args from the structure cast
            // Index to TextPart and Id to int. For example, Index 2 and Id 7 become the text part
            // with value 2 and the int 7.
            switch ((WM)MessageStats.Header.Msg)
            {
                // These state-change cases take no data from the structure and raise their events
                // with the shared EventArgs.Empty.
                case WM.Changed:
                    OnChanged(EventArgs.Empty);
                    break;
                case WM.InputPositionChanged:
                    OnInputPositionChanged(EventArgs.Empty);
                    break;
                case WM.HScroll:
                    OnHScroll(EventArgs.Empty);
                    break;
                case WM.VScroll:
                    OnVScroll(EventArgs.Empty);
                    break;
                case WM.Zoomed:
                    OnZoomed(EventArgs.Empty);
                    break;
                case WM.CharFormatChanged:
                    OnCharFormatChanged(EventArgs.Empty);
                    break;
                case WM.ParagraphFormatChanged:
                    OnParagraphFormatChanged(EventArgs.Empty);
                    break;
                case WM.PageFormatChanged:
                    OnPageFormatChanged(EventArgs.Empty);
                    break;
                case WM.InputFormattingStyleChanged:
                    OnInputFormattingStyleChanged(EventArgs.Empty);
                    break;
                case WM.FormattingStyleListChanged:
                    OnFormattingStyleListChanged(EventArgs.Empty);
                    break;
                case WM.PageChanged:
                    OnPageChanged(EventArgs.Empty);
                    break;
                case WM.SectionChanged:
                    OnSectionChanged(EventArgs.Empty);
                    break;
                // Focus, context-tool and update codes call control methods directly and raise no
                // event in this method.
                case WM.Focus:
                    ProcessFocus();
                    break;
                case WM.HideCT:
                    HideContextTools();
                    break;
                case WM.ShowCT:
                    ShowContextTools();
                    break;
                case WM.Activate:
                    ActivateContextTools();
                    break;
                case WM.Update:
                    ProcessUpdate();
                    break;
                case WM.InputParagraphChanged:
                    OnInputParagraphChanged(EventArgs.Empty);
                    // The editable state is recomputed after a paragraph change only in read-only
                    // mode; other edit modes skip the call.
                    if (_editMode == EditMode.ReadOnly)
                        UpdateEditableState();

                    break;
                case WM.DocumentLoaded:
                    // DocumentState is reset first, so both UpdateEditableState and the
                    // DocumentLoaded handlers work on the fresh state.
                    DocumentState.Reset();

                    UpdateEditableState();
                    OnDocumentLoaded(EventArgs.Empty);
                    break;
                case WM.ContentsReset:
                    // This is the same reset as for a load. Here, though, the ContentsReset event
                    // is raised before UpdateEditableState, so its handlers run before the
                    // editable state is recomputed.
                    DocumentState.Reset();

                    OnContentsReset(EventArgs.Empty);
                    UpdateEditableState();
                    break;
                case WM.SetFocus:
                    // This only tells _core that the control has focus; no event is raised.
                    _core.SetFocused(true);
                    break;
                case WM.HExpanded:
                    OnHExpanded(EventArgs.Empty);
                    break;
                case WM.VExpanded:
                    OnVExpanded(EventArgs.Empty);
                    break;
                case WM.VShrunk:
                    OnVShrunk(EventArgs.Empty);
                    break;
                case WM.HShrunk:
                    OnHShrunk(EventArgs.Empty);
                    break;
                case WM.ResizeWidth:
                    // For resize codes, Id carries the new size. For example, Id 480 sets Width to
                    // 480 pixels. Invalidate(true) then repaints the control together with its
                    // child controls.
                    Width = (int)MessageStats.Id;
                    Invalidate(true);
                    break;
                case WM.ResizeHeight:
                    Height = (int)MessageStats.Id;
                    Invalidate(true);
                    break;
                case WM.TextFieldMouseEnter:
                    // Switches to FieldCursor while the mouse is over a text field and reports 1
                    // through message.Result.
                    Cursor.Current = FieldCursor;
                    message.Result = new IntPtr(1);
                    break;
                case WM.TextFieldDeleted:
                    // The bool argument is true only for a deleted text field; the six other
                    // text-field codes below share one args object built with false.
                    OnTextFieldDeleted(new TextFieldEventArgs(_core, 
                        (TextPart)MessageStats.Index, 
                        (int)MessageStats.Id,
                        true));
                    break;
                case WM.TextFieldClicked:
                case WM.TextFieldCreated:
                case WM.TextFieldDoubleClicked:
                case WM.TextFieldChanged:
                case WM.TextFieldEntered:
                case WM.TextFieldLeft:

                    TextFieldEventArgs te = new TextFieldEventArgs(_core,
                        (TextPart)MessageStats.Index,
                        (int)MessageStats.Id,
                        false);

                    // The inner switch picks the event for the code that led into this group.
                    // Every code listed above has a case here, so each raises exactly one
                    // text-field event.
                    switch ((WM)MessageStats.Header.Msg)
                    {
                        case WM.TextFieldClicked:
                            OnTextFieldClicked(te);
                            break;
                        case WM.TextFieldCreated:
                            OnTextFieldCreated(te);
                            break;
                        case WM.TextFieldDoubleClicked:
                            OnTextFieldDoubleClicked(te);
                            break;
                        case WM.TextFieldChanged:
                            OnTextFieldChanged(te);
                            break;
                        case WM.TextFieldEntered:
                            OnTextFieldEntered(te);
                            break;
                        case WM.TextFieldLeft:
                            OnTextFieldLeft(te);
                            break;
                    }
                    break;
                case WM.HypertextLinkClicked:
                    // A link click raises nothing while the state handler reports NoEventsState.
                    // Returning simply leaves the method, which has no work after the switch.
                    if ((int)_stateHandler.GetState() == NoEventsState)
                        return;

                    OnHypertextLinkClicked(new HypertextLinkEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id));
                    break;
                case WM.DocumentLinkClicked:
                    if ((int)_stateHandler.GetState() == NoEventsState)
                        return;

                    OnDocumentLinkClicked(new DocumentLinkEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id));
                    break;
                case WM.HeaderFooterActivated:
                    // This case is reached after the pre-pass has already shown and activated the
                    // context tools, even when NoEventsState then suppresses the event.
                    if ((int)_stateHandler.GetState() == NoEventsState)
                        return;
                        
                    // Id is cast to HeaderFooterType, and Index goes through
                    // NativeMethods.GetSectionNumber to give the section number stored in the
                    // args.
                    OnHeaderFooterActivated(
                        new HeaderFooterEventArgs(_core, (HeaderFooterType)MessageStats.Id, 
                            (int)NativeMethods.GetSectionNumber((int)MessageStats.Index)));
                    break;
                case WM.HeaderFooterDeactivated:
                    // Deactivation uses the same NoEventsState check and the same args shape as
                    // activation.
                    if ((int)_stateHandler.GetState() == NoEventsState)
                        return;

                    OnHeaderFooterDeactivated(
                        new HeaderFooterEventArgs(_core, (HeaderFooterType)MessageStats.Id,
                            (int)NativeMethods.GetSectionNumber((int)MessageStats.Index)));
                    break;
                // The frame family is handled in two stages: first a generic frame event, then an
                // event for the frame's kind. All fifteen codes share one FrameEventArgs built
                // from Index and Id.
                case WM.FrameClicked:
                case WM.FrameDoubleClicked:
                case WM.FrameMoved:
                case WM.FrameRightClicked:
                case WM.FrameSized:
                case WM.FrameSelected:
                case WM.FrameDeselected:
                case WM.FrameLayoutChanged:
                case WM.FrameCreated:
                case WM.FrameDeleted:
                case WM.FrameActivated:
                case WM.FrameDeactivated:
                case WM.DrawingActivated:
                case WM.DrawingDeactivated:
                case WM.FrameAppearanceChanged:

                    FrameEventArgs fe = new FrameEventArgs(_core, 
                        (TextPart)MessageStats.Index, 
                        (int)MessageStats.Id);

                    // Generic events exist for eight of the fifteen codes. The created, deleted,
                    // activated, deactivated, drawing and appearance codes fall through this
                    // switch and reach only the kind-specific stage.
                    switch ((WM)MessageStats.Header.Msg)
                    {
                        case WM.FrameClicked:
                            OnFrameClicked(fe);
                            break;
                        case WM.FrameDoubleClicked:
                            OnFrameDoubleClicked(fe);
                            break;
                        case WM.FrameMoved:
                            OnFrameMoved(fe);
                            break;
                        case WM.FrameRightClicked:
                            OnFrameRightClicked(fe);
                            break;
                        case WM.FrameSized:
                            OnFrameSized(fe);
                            break;
                        case WM.FrameSelected:
                            OnFrameSelected(fe);
                            break;
                        case WM.FrameDeselected:
                            OnFrameDeselected(fe);
                            break;
                        case WM.FrameLayoutChanged:
                            OnFrameLayoutChanged(fe);
                            break;
                    }
                    // Sends GetFrameTypeMessage with Id as the first parameter to ask the window
                    // for the frame's kind; a kind with no case here raises nothing further. The
                    // generic event above has already run, so the NoEventsState checks below
                    // cannot withhold it.
                    switch ((NativeFrameType)NativeMethods.SendMessage(Handle, GetFrameTypeMessage, (int)MessageStats.Id, 0))
                    {
                        case NativeFrameType.Picture:
                            // Picture frames raise image events whatever the state handler
                            // reports. LayoutChanged, Activated, Deactivated and AppearanceChanged
                            // have no image counterpart, so those codes raise nothing in this
                            // branch.
                            ImageEventArgs ime = new ImageEventArgs(_core, 
                                (TextPart)MessageStats.Index, 
                                (int)MessageStats.Id);

                            switch ((WM)MessageStats.Header.Msg)
                            {
                                case WM.FrameClicked:
                                    OnImageClicked(ime);
                                    break;
                                case WM.FrameMoved:
                                    OnImageMoved(ime);
                                    break;
                                case WM.FrameSized:
                                    OnImageSized(ime);
                                    break;
                                case WM.FrameDoubleClicked:
                                    OnImageDoubleClicked(ime);
                                    break;
                                case WM.FrameCreated:
                                    OnImageCreated(ime);
                                    break;
                                case WM.FrameDeleted:
                                    OnImageDeleted(ime);
                                    break;
                                case WM.FrameRightClicked:
                                    OnImageRightClicked(ime);
                                    break;
                                case WM.FrameSelected:
                                    OnImageSelected(ime);
                                    break;
                                case WM.FrameDeselected:
                                    OnImageDeselected(ime);
                                    break;
                            }

                            break;

                        case NativeFrameType.Text:
                            // When NoEventsState is reported, the method returns before building
                            // the text-frame args, so no text-frame event is raised.
                            if ((int)_stateHandler.GetState() == NoEventsState)
                                return;

                            TextFrameEventArgs tfe = new TextFrameEventArgs(_core, 
                                (TextPart)MessageStats.Index, 
                                (int)MessageStats.Id);

                            // Text frames are the only kind here with activation, deactivation and
                            // appearance-changed events; LayoutChanged has no text-frame case.
                            switch ((WM)MessageStats.Header.Msg)
                            {
                                case WM.FrameClicked:
                                    OnTextFrameClicked(tfe);
                                    break;
                                case WM.FrameMoved:
                                    OnTextFrameMoved(tfe);
                                    break;
                                case WM.FrameSized:
                                    OnTextFrameSized(tfe);
                                    break;
                                case WM.FrameDoubleClicked:
                                    OnTextFrameDoubleClicked(tfe);
                                    break;
                                case WM.FrameCreated:
                                    OnTextFrameCreated(tfe);
                                    break;
                                case WM.FrameDeleted:
                                    OnTextFrameDeleted(tfe);
                                    break;
                                case WM.FrameRightClicked:
                                    OnTextFrameRightClicked(tfe);
                                    break;
                                case WM.FrameActivated:
                                    OnTextFrameActivated(tfe);
                                    break;
                                case WM.FrameDeactivated:
                                    OnTextFrameDeactivated(tfe);
                                    break;
                                case WM.FrameSelected:
                                    OnTextFrameSelected(tfe);
                                    break;
                                case WM.FrameDeselected:
                                    OnTextFrameDeselected(tfe);
                                    break;
                                case WM.FrameAppearanceChanged:
                                    OnTextFrameAppearanceChanged(tfe);
                                    break;
                            }
                            break;

                        case NativeFrameType.Chart:
                            if ((int)_stateHandler.GetState() == NoEventsState)
                                return;

                            // The args carry the component of the chart that _core.Charts holds at
                            // index Id, alongside the same Index and Id.
                            NorvoZo.DataVisualization.ChartEventArgs ce =
                                new NorvoZo.DataVisualization.ChartEventArgs(_core,
                                (TextPart)MessageStats.Index, 
                                (int)MessageStats.Id,
                                _core.Charts[(int)MessageStats.Id].Component);

                            switch ((WM)MessageStats.Header.Msg)
                            {
                                case WM.FrameClicked:
                                    OnChartClicked(ce);
                                    break;
                                case WM.FrameMoved:
                                    OnChartMoved(ce);
                                    break;
                                case WM.FrameSized:
                                    OnChartSized(ce);
                                    break;
                                case WM.FrameDoubleClicked:
                                    OnChartDoubleClicked(ce);
                                    break;
                                case WM.FrameCreated:
                                    OnChartCreated(ce);
                                    break;
                                case WM.FrameDeleted:
                                    OnChartDeleted(ce);
                                    break;
                                case WM.FrameRightClicked:
                                    OnChartRightClicked(ce);
                                    break;
                                case WM.FrameSelected:
                                    OnChartSelected(ce);
                                    break;
                                case WM.FrameDeselected:
                                    OnChartDeselected(ce);
                                    break;
                            }
                            break;

                        case NativeFrameType.Barcode:
                            if ((int)_stateHandler.GetState() == NoEventsState)
                                return;

                            // Built the same way as the chart args, with the component taken from
                            // _core.Barcodes at index Id.
                            NorvoZo.DataVisualization.BarcodeEventArgs bce =
                                new NorvoZo.DataVisualization.BarcodeEventArgs(_core,
                                (TextPart)MessageStats.Index,
                                (int)MessageStats.Id,
                                _core.Barcodes[(int)MessageStats.Id].Component);

                            switch ((WM)MessageStats.Header.Msg)
                            {
                                case WM.FrameClicked:
                                    OnBarcodeClicked(bce);
                                    break;
                                case WM.FrameMoved:
                                    OnBarcodeMoved(bce);
                                    break;
                                case WM.FrameSized:
                                    OnBarcodeSized(bce);
                                    break;
                                case WM.FrameDoubleClicked:
                                    OnBarcodeDoubleClicked(bce);
                                    break;
                                case WM.FrameCreated:
                                    OnBarcodeCreated(bce);
                                    break;
                                case WM.FrameDeleted:
                                    OnBarcodeDeleted(bce);
                                    break;
                                case WM.FrameRightClicked:
                                    OnBarcodeRightClicked(bce);
                                    break;
                                case WM.FrameSelected:
                                    OnBarcodeSelected(bce);
                                    break;
                                case WM.FrameDeselected:
                                    OnBarcodeDeselected(bce);
                                    break;
                            }
                            break;

                        case NativeFrameType.Drawing:
                            if ((int)_stateHandler.GetState() == NoEventsState)
                                return;

                            // The drawing at index Id is cast to DrawingProxy because
                            // ActivateDrawing and DeactivateDrawing take the proxy. The component
                            // placed in the args comes from that same proxy.
                            NorvoZo.DataVisualization.DrawingProxy dp =
                                (NorvoZo.DataVisualization.DrawingProxy)_core.Drawings[(int)MessageStats.Id];

                            NorvoZo.DataVisualization.DrawingEventArgs dee =
                                new NorvoZo.DataVisualization.DrawingEventArgs(_core,
                                (TextPart)MessageStats.Index,
                                (int)MessageStats.Id,
                                dp.Component);

                            switch ((WM)MessageStats.Header.Msg)
                            {
                                case WM.FrameClicked:
                                    OnDrawingClicked(dee);
                                    break;
                                case WM.FrameMoved:
                                    OnDrawingMoved(dee);
                                    break;
                                case WM.FrameSized:
                                    OnDrawingSized(dee);
                                    break;
                                case WM.FrameDoubleClicked:
                                    OnDrawingDoubleClicked(dee);
                                    break;
                                case WM.FrameCreated:
                                    OnDrawingCreated(dee);
                                    break;
                                case WM.FrameDeleted:
                                    OnDrawingDeleted(dee);
                                    break;
                                case WM.FrameRightClicked:
                                    OnDrawingRightClicked(dee);
                                    break;
                                case WM.FrameSelected:
                                    OnDrawingSelected(dee);
                                    break;
                                case WM.FrameDeselected:
                                    OnDrawingDeselected(dee);
                                    break;
                                case WM.DrawingActivated:
                                    // ActivateDrawing runs before the handlers, so they are raised
                                    // after the drawing has been activated.
                                    ActivateDrawing(dp);
                                    OnDrawingActivated(dee);
                                    break;

                                case WM.DrawingDeactivated:

                                    // DeactivateDrawing receives a new DrawingFrame built from the
                                    // same Index, Id and proxy component; the handlers are raised
                                    // only afterwards.
                                    DeactivateDrawing(dp, 
                                        new NorvoZo.DataVisualization.DrawingFrame(_core,
                                        (TextPart)MessageStats.Index,
                                        (int)MessageStats.Id,
                                        dp.Component));

                                    OnDrawingDeactivated(dee);
                                    break;
                            }
                            break;
                    }
                    break;
                case WM.XMLNotWellFormed:
                case WM.XMLInvalid:
                    // The error details come from the window, not from the notification: errorInfo
                    // is initialized, filled by GetXmlErrorMessage, and released in the finally
                    // block even if SendMessage throws.
                    XmlErrorEventArgs xee = null;
                    XmlErrorInfo errorInfo = default(XmlErrorInfo);
                    errorInfo.Initialize();
                    try
                    {
                        if (NativeMethods.SendMessage(Handle, GetXmlErrorMessage, 0, ref errorInfo) != 0)
                            xee = new XmlErrorEventArgs(errorInfo);
                    }
                    finally
                    {
                        errorInfo.Release();
                    }

                    // A zero reply to GetXmlErrorMessage leaves xee null, so neither XML event is
                    // raised for that notification.
                    if (xee == null)
                        break;

                    switch ((WM)MessageStats.Header.Msg)
                    {
                        case WM.XMLNotWellFormed:
                            OnXmlNotWellFormed(xee);
                            break;
                        case WM.XMLInvalid:
                            OnXmlInvalid(xee);
                            break;
                    }
                    break;
                case WM.TextContextMenuOpening:
                    // The args receive the menu location cast from Id, this control, _core, and
                    // the input, view and state handlers.
                    TextContextMenuEventArgs tcme =
                        new TextContextMenuEventArgs((ContextMenuLocation)MessageStats.Id, this,
                            _core, _inputHandler,
                            _viewHandler, _stateHandler);

                    OnTextContextMenuOpening(tcme);

                    // If a handler sets Cancel, 1 is returned through message.Result; otherwise
                    // the result is zero.
                    message.Result = (tcme.Cancel) ? new IntPtr(1) : IntPtr.Zero;
                    break;
                case WM.MiniToolbarOpening:
                    // Nothing from these args is written back to message.Result, unlike the text
                    // context menu case.
                    MiniToolbarOpeningEventArgs mtoe =
                        new MiniToolbarOpeningEventArgs(
                            (ContextMenuLocation)MessageStats.Id, this, _core);

                    OnMiniToolbarOpening(mtoe);

                    break;
                case WM.TableCreated:
                    // A created table passes Id as the first int argument and 0 as the second.
                    OnTableCreated(new TableEventArgs(_core, (TextPart)MessageStats.Index, (int)MessageStats.Id, 0));
                    break;
                case WM.TableDeleted:
                    // Id is split at 0x7fff. A value above it goes into the first int argument
                    // with 0 in the second; a value up to 0x7fff goes into the second with 0 in
                    // the first. For example, Id 40000 gives (40000, 0) and Id 12 gives (0, 12).
                    // These args get null where other cases pass _core.
                    OnTableDeleted(new TableEventArgs(null, (TextPart)MessageStats.Index,
                        ((long)MessageStats.Id > 0x7fff) ? (int)MessageStats.Id : 0,
                        (int)(((long)MessageStats.Id > 0x7fff) ? 0 : MessageStats.Id)));
                    break;
                case WM.TableFormatChanged:
                    // Uses the same split of Id at 0x7fff as deletion, but supplies _core.
                    OnTableFormatChanged(new TableEventArgs(_core,
                        (TextPart)MessageStats.Index,
                        ((long)MessageStats.Id > 0x7fff) ? (int)MessageStats.Id : 0,
                        (int)(((long)MessageStats.Id > 0x7fff) ? 0 : MessageStats.Id)));
                    break;
                case WM.SubTextPartCreated:
                    // The sub-text-part, editable-region, tracked-change, comment, target and
                    // contents-table args all take Index and Id. Their bool argument is true only
                    // for the matching Deleted code.
                    OnSubTextPartCreated(new SubTextPartEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                case WM.SubTextPartDeleted:
                    OnSubTextPartDeleted(new SubTextPartEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, true));
                    break;
                case WM.EditableRegionCreated:
                    OnEditableRegionCreated(new EditableRegionEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                case WM.EditableRegionDeleted:
                    OnEditableRegionDeleted(new EditableRegionEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, true));
                    break;
                case WM.EditableRegionEntered:
                    OnEditableRegionEntered(new EditableRegionEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));

                    // As with paragraph changes, entering an editable region recomputes the
                    // editable state only in read-only mode, and only after the event has been
                    // raised.
                    if (_editMode == EditMode.ReadOnly)
                        UpdateEditableState();

                    break;
                case WM.EditableRegionLeft:
                    OnEditableRegionLeft(new EditableRegionEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));

                    // Leaving a region follows the same rule as entering one: recompute only when
                    // read-only.
                    if (_editMode == EditMode.ReadOnly)
                        UpdateEditableState();

                    break;
                case WM.SubTextPartEntered:
                    OnSubTextPartEntered(new SubTextPartEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                case WM.SubTextPartLeft:
                    OnSubTextPartLeft(new SubTextPartEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                case WM.SubTextPartClicked:
                    OnSubTextPartClicked(new SubTextPartEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                case WM.SubTextPartDoubleClicked:
                    OnSubTextPartDoubleClicked(new SubTextPartEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                // The families below have their events and no case above; they are dispatched
                // as the WPF control does. A change that cannot be tracked is made only when the
                // event is not cancelled: Result 1 tells the engine to go on.
                case WM.CannotTrackChange:
                    // These args are built without any data from the notification structure.
                    CannotTrackChangeEventArgs ctce = new CannotTrackChangeEventArgs();
                    OnCannotTrackChange(ctce);
                    message.Result = (ctce.Cancel) ? IntPtr.Zero : new IntPtr(1);
                    break;
                // Tracked-change created, changed and state-changed pass false, and deleted passes
                // true, as in the other families.
                case WM.TrackedChangeCreated:
                    OnTrackedChangeCreated(new TrackedChangeEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                case WM.TrackedChangeDeleted:
                    OnTrackedChangeDeleted(new TrackedChangeEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, true));
                    break;
                case WM.TrackedChangeChanged:
                    OnTrackedChangeChanged(new TrackedChangeEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                case WM.TrackedChangeStateChanged:
                    OnTrackedChangeStateChanged(new TrackedChangeEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                // Comment events all use CommentEventArgs; only CommentDeleted sets the bool
                // argument.
                case WM.CommentCreated:
                    OnCommentCreated(new CommentEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                case WM.CommentDeleted:
                    OnCommentDeleted(new CommentEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, true));
                    break;
                case WM.CommentedTextEntered:
                    OnCommentedTextEntered(new CommentEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                case WM.CommentedTextLeft:
                    OnCommentedTextLeft(new CommentEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                case WM.CommentTextChanged:
                    // The CommentTextChanged code raises the handler named OnCommentChanged.
                    OnCommentChanged(new CommentEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                case WM.CommentStateChanged:
                    OnCommentStateChanged(new CommentEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                // Document targets have only created and deleted events; only deleted sets the
                // bool argument.
                case WM.DocumentTargetCreated:
                    OnDocumentTargetCreated(new DocumentTargetEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                case WM.DocumentTargetDeleted:
                    OnDocumentTargetDeleted(new DocumentTargetEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, true));
                    break;
                // Table-of-contents args follow the same pattern, with true only for deletion.
                case WM.TableOfContentsCreated:
                    OnTableOfContentsCreated(new TableOfContentsEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                case WM.TableOfContentsDeleted:
                    OnTableOfContentsDeleted(new TableOfContentsEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, true));
                    break;
                case WM.TableOfContentsEntered:
                    OnTableOfContentsEntered(new TableOfContentsEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                case WM.TableOfContentsLeft:
                    OnTableOfContentsLeft(new TableOfContentsEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id, false));
                    break;
                case WM.FormFieldCheckChanged:
                    // Form-field args take Index and Id with no bool argument, and each field kind
                    // has its own args type.
                    OnFormFieldCheckChanged(new CheckFormFieldEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id));
                    break;
                case WM.FormFieldDateChanged:
                    OnFormFieldDateChanged(new DateFormFieldEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id));
                    break;
                case WM.FormFieldSelectionChanged:
                    OnFormFieldSelectionChanged(new SelectionFormFieldEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id));
                    break;
                case WM.FormFieldTextChanged:
                    // Text form fields complete the set of four form-field kinds; an unlisted code
                    // falls out of the switch without raising an event.
                    OnFormFieldTextChanged(new TextFormFieldEventArgs(_core,
                        (TextPart)MessageStats.Index, (int)MessageStats.Id));
                    break;
            }
        }
        #endregion
    }
    #endregion
}
