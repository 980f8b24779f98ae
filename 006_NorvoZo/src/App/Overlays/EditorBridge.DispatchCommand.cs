/*
 * Routes each command that arrives from the browser client to the editor handler it names, then
 * marks the command finished. DispatchCommand switches on the command code and unpacks Param1 to
 * Param3 as enum values, counts or flags (nonzero meaning true), and decodes Data as UTF-8 text
 * whenever the handler takes a string. Several editing cases are gated on the text view
 * generator's capability flags, so a disallowed request is dropped without a reply. Object events
 * that arrive before the editor instance exists are queued, and CreateObteZo processes that queue
 * once it has assigned the new instance. The remaining methods acknowledge rendered images per
 * component, apply and echo display colors, manage the formatting printer, and track the
 * connection state between a lost connection and a reconnection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using NorvoZo;
using System.ComponentModel;

using NorvoZo.Web.Server.Process;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server;
using System.Drawing.Printing;

using NorvoZo.Web.Server.Process.Adapters;
using NorvoZo.Web.Server.Process.Client.Dialogs;
using NorvoZo.Web.Server.Process.Ribbon;
using NorvoZo.Web.Server.Process.Sidebars;
using Frames;

namespace App.Overlays
{
    internal partial class EditorBridge : CommandSender, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Single entry point for client commands. Each case reads only the parameters its handler
        /// needs, so the meaning of Param1, Param2, Param3 and Data changes from case to case. A
        /// command code with no matching case does nothing but is still marked finished at the end.
        /// The call at the end is not reached if a handler throws.
        /// </summary>
        public void DispatchCommand(DataContainer clientCommand)
        {
            switch (clientCommand.Command)
            {
                case ServerCommand.InitTxWrapper:
                    InitializeSideBars();
                    break;

                // Param1 is cast to the call direction, and the raw Data bytes are passed on
                // undecoded.
                case ServerCommand.AccessObteZoMember:
                    ProcessAccessCall(clientCommand.Data,
                        (CallDirection)clientCommand.Param1);
                    break;

                case ServerCommand.ComponentEvent:
                    HandleMouseMessage(clientCommand);
                    break;

                case ServerCommand.NewFile:
                    SetPrintEditMode();
                    break;

                case ServerCommand.Undo:
                    UndoEdit();
                    break;

                case ServerCommand.Redo:
                    RedoEdit();
                    break;

                // GetFileList is not handled locally; the same container is sent straight back
                // through SendCommand.
                case (ServerCommand.GetFileList):
                    SendCommand(clientCommand);
                    break;

                // Cut requires both permissions because it removes text as well as copying it. If
                // either flag is false the request is ignored, while Copy below is not gated in
                // this method.
                case ServerCommand.Cut:
                    if (textViewGenerator.CanEdit && textViewGenerator.CanCopy)
                        CutSelection2();
                    break;

                case ServerCommand.Copy:
                    CopySelection2();
                    break;

                // Param1 carries the clipboard format button that selects what is pasted.
                case ServerCommand.Paste:
                    PasteSelection((ClipboardFormatButton)clientCommand.Param1);
                    break;

                case ServerCommand.OpenFile:
                    HandleOpenFile(clientCommand);
                    break;

                // Growing and shrinking the font act on the current selection and only run while
                // character formatting is allowed.
                case ServerCommand.GrowFont:
                    if (textViewGenerator.CanCharacterFormat)
                        CurrentObteZo.Selection.GrowFont();
                    break;

                case ServerCommand.ShrinkFont:
                    if (textViewGenerator.CanCharacterFormat)
                        CurrentObteZo.Selection.ShrinkFont();
                    break;

                // Param1 is a flag: for example Param1 = 1 sets Landscape to true and Param1 = 0
                // sets it to false. Nothing changes unless document formatting is allowed.
                case ServerCommand.SetLandscape:
                    if (textViewGenerator.CanDocumentFormat)
                        CurrentObteZo.Selection.SectionFormat.Landscape = clientCommand.Param1 != 0;
                    break;

                // A nonzero Param1 is passed to PrintToPdf as true.
                case ServerCommand.PrintToPDF:
                    PrintToPdf(clientCommand.Param1 != 0);
                    break;

                // Indent changes act on the selection and only run while paragraph formatting is
                // allowed.
                case ServerCommand.DecreaseIndent:
                    if (textViewGenerator.CanParagraphFormat)
                        CurrentObteZo.Selection.DecreaseIndent();
                    break;

                case ServerCommand.IncreaseIndent:
                    if (textViewGenerator.CanParagraphFormat)
                        CurrentObteZo.Selection.IncreaseIndent();
                    break;

                case ServerCommand.WindowResized:
                    RouteClientMessage(clientCommand);
                    break;

                // Param2 names the target component. For the track changes view, Param1 goes to
                // that viewer's HandlePong, and the message is dropped if no viewer exists; any
                // other component scrolls the main view horizontally by Param1.
                case ServerCommand.HScroll:
                    if (clientCommand.Param2 == (int)ComponentType.TrackChangesView)
                    {
                        if (trackChangesViewer != null)
                            trackChangesViewer.HandlePong(clientCommand.Param1);
                    }
                    else
                        ScrollViewHorizontally(clientCommand.Param1);
                    break;

                // Same routing as HScroll with Param2 as the component: the track changes view
                // receives Param1 through HandleImageDataReceived, otherwise the main view scrolls
                // vertically.
                case ServerCommand.VScroll:
                    if (clientCommand.Param2 == (int)ComponentType.TrackChangesView)
                    {
                        if (trackChangesViewer != null)
                            trackChangesViewer.HandleImageDataReceived(clientCommand.Param1);
                    }
                    else
                        ScrollViewVertically(clientCommand.Param1);
                    break;

                // Both scroll deltas occupy Param1 and Param2, so the target component moves to
                // Param3 here, unlike the HScroll and VScroll cases. A missing track changes
                // viewer drops the message.
                case ServerCommand.ScrollDelta:
                    if (clientCommand.Param3 == (int)ComponentType.TrackChangesView)
                    {
                        if (this.trackChangesViewer != null)
                            trackChangesViewer.ScrollViewBy(clientCommand.Param1, clientCommand.Param2);
                    }
                    else
                        ScrollViewBy(clientCommand.Param1, clientCommand.Param2);
                    break;

                case ServerCommand.Zoom:
                    SetZoomFactor(clientCommand.Param1);
                    break;

                case ServerCommand.InsertBlankPage:
                    InsertPageBreak();
                    break;

                // Param1 is cast to BreakInfo to choose the kind of break.
                case ServerCommand.InsertBreak:
                    BreakInfo breakType = (BreakInfo)clientCommand.Param1;
                    this.InsertBreak2(breakType);
                    break;

                // Param1 names the visual element and a nonzero Param2 makes it visible.
                case ServerCommand.DisplayVisualElement:
                    DisplayVisualElement2((VisualElement)clientCommand.Param1, clientCommand.Param2 != 0);
                    break;

                // Param1 is the component, Param2 the length and Param3 the id, matching the order
                // of AcknowledgeComponentImage's parameters.
                case ServerCommand.ImageLoaded:
                    this.AcknowledgeComponentImage((ComponentType)clientCommand.Param1, clientCommand.Param2, clientCommand.Param3);
                    break;

                // Param1 is the component and Param2 the id; only the text view uses them.
                case ServerCommand.ImageDataReceived:
                    this.ReceiveComponentImageData((ComponentType)clientCommand.Param1, clientCommand.Param2);
                    break;

                // A paste from the client is accepted when the document is editable, or when an
                // active form field exists and is itself editable, so form fields can still be
                // filled while general editing is off.
                case ServerCommand.ClientPaste:
                    if (textViewGenerator.CanEdit || (activeFormField != null && activeFormField.Editable))
                        HandleClientPaste(clientCommand);
                    break;

                case ServerCommand.GetDocumentTargets:
                    ProcessGetDocumentTargetsCommand();
                    break;

                case ServerCommand.InsertItem:
                    HandleInsertItem(clientCommand);
                    break;

                // Param1 selects the item type and the item is sent with the flag set to false.
                case ServerCommand.GetItem:
                    this.SendItem((ItemType)clientCommand.Param1, false);
                    break;

                // Only runs while editing is allowed; DeleteItem marks the document dirty after
                // any deletion attempt.
                case ServerCommand.DeleteItem:
                    if (textViewGenerator.CanEdit)
                        DeleteItem(clientCommand);
                    break;

                // Each of these three toggles passes the whole command to its own handler, which
                // reads the parameters it needs.
                case ServerCommand.EnableSpellChecking:
                    OnStatusCommand(clientCommand);
                    break;
                case ServerCommand.EnableLangDetect:
                    OnLanguageDetectionCommand(clientCommand);
                    break;
                case ServerCommand.EnableHyphenation:
                    OnHyphenationCommand(clientCommand);
                    break;

                // Inserting a file only runs while editing is allowed; otherwise the command is
                // ignored.
                case ServerCommand.InsertDocumentFile:
                    if (textViewGenerator.CanEdit)
                    {
                        HandleInsertDocumentFile(clientCommand);
                    }
                    break;

                case ServerCommand.SetAppMode:
                    OnApplicationModeRequested(clientCommand);
                    break;

                case ServerCommand.MailMergePrevNav:
                    NavigatePreview((MailMergeNavButton)clientCommand.Param1);
                    break;

                case ServerCommand.FinishAndMerge:
                    MergeDocuments();
                    break;

                // Data holds the table name as UTF-8 text.
                case ServerCommand.SelectMasterTable:
                    SetMasterDataTable(System.Text.Encoding.UTF8.GetString(
                        clientCommand.Data));
                    break;

                // A nonzero Param1 turns highlighting on; the merge blocks case below uses the
                // same rule.
                case ServerCommand.HighlightMergeFields:
                    SetHighlightMergeFields(clientCommand.Param1 != 0);
                    break;

                case ServerCommand.HighlightMergeBlocks:
                    SetHighlightMergeBlocks(clientCommand.Param1 != 0);
                    break;

                // Param1 selects the dialog category, and Param2 and Param3 are passed through
                // unchanged.
                case ServerCommand.ShowDialog:
                    ShowDialogByCategory((DialogCategory)clientCommand.Param1, clientCommand.Param2, clientCommand.Param3);
                    break;

                // Param1 gives the depth up to which the active dialog is closed.
                case ServerCommand.CloseDialog:
                    CloseActiveDialogToDepth(clientCommand.Param1);
                    break;

                case ServerCommand.EditDataRelations:
                    ShowDataRelationsDialog();
                    break;

                case ServerCommand.EditMergeBlocks:
                    ShowMergeFieldDialog();
                    break;

                case ServerCommand.TableCommand:
                    ProcessTableCommand2(clientCommand);
                    break;

                // Data holds the clicked menu item's id as UTF-8 text.
                case ServerCommand.ContextMenuItemClicked:
                    string itemID = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    ExecuteContextMenuItem(itemID);
                    break;

                case ServerCommand.SaveDocumentFile:
                    HandleExportDocument(clientCommand);
                    break;

                case ServerCommand.LoadText:
                    HandleLoadDocument(clientCommand);
                    break;

                // Param1 is the component and Param2 its new activation state.
                case ServerCommand.ComponentActivationState:
                    ActivationState activationState = (ActivationState)clientCommand.Param2;
                    SetComponentActivation((ComponentType)clientCommand.Param1, activationState);
                    break;

                // Param1 is cast directly to the EditMode enum and assigned through the property.
                case ServerCommand.EditMode:
                    this.EditMode = (NorvoZo.EditMode)clientCommand.Param1;
                    break;

                // Both selection commands share one handler that receives the whole container.
                case ServerCommand.Selection:
                case ServerCommand.ClientSelection:
                    ProcessTextCommand(clientCommand);
                    break;

                // An empty Data means the client is asking for the current color; a non-empty Data
                // sets a new one (see ApplyBackColor).
                case ServerCommand.BackColor:
                    ApplyBackColor(clientCommand.Data);
                    break;

                case ServerCommand.StatusBarColor:
                    ApplyStatusBarColor(clientCommand.Data);
                    break;

                case ServerCommand.RequestControlResources:
                    SendControlResources();
                    break;

                // Data holds a JSON object and Param1 the dialog type. If parsing fails or the
                // parsed value is not a dictionary, the exception is swallowed and no dialog state
                // is raised.
                case ServerCommand.DialogResult:
                    string serializedResult = System.Text.Encoding.UTF8.GetString(clientCommand.Data);

                    try
                    {
                        Dictionary<string, object> result = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(serializedResult);
                        RaiseClientDialogState((HTMLDialogType)clientCommand.Param1, result);
                    }
                    catch { }
                    break;

                // Param1 names the dialog whose resources are sent.
                case ServerCommand.GetDialogResources:
                    dialogResourceSender.OpenDialog((HTMLDialogType)clientCommand.Param1);
                    break;

                // Param1 is the item type and Data the UTF-8 name of the target to scroll to.
                case ServerCommand.GoToItem:
                    string target = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    this.ScrollToItem((ItemType)clientCommand.Param1, target);
                    break;

                case ServerCommand.SpellCheckDialogCommand:
                    this.ExecuteDialogCommand((SpellCheckDialogCommand)clientCommand.Param1, clientCommand.Data);
                    break;

                case ServerCommand.ThesaurusDialogCommand:
                    this.ExecuteThesaurusCommand((ThesaurusDialogCommand)clientCommand.Param1, clientCommand.Data);
                    break;

                case ServerCommand.PermissionsAddUserDialogCommand:
                    this.ProcessPermissionsAddUserDialogCommand((PermissionsAddUserDialogCommand)clientCommand.Param1, clientCommand.Data);
                    break;

                // A nonzero Param1 enables context menus. The input position is resent afterwards,
                // as it also is after SetTextFieldsEditable and DisplayVisualElement2.
                case ServerCommand.ContextMenusEnabled:
                    contextMenuEnabled = clientCommand.Param1 != 0;
                    SendInputPosition();
                    break;


                // A nonzero Param1 makes text fields editable.
                case ServerCommand.SetTextFieldsEditable:
                    SetFieldsEditable(clientCommand.Param1 != 0);
                    SendInputPosition();
                    break;

                // Both text part commands share one handler.
                case ServerCommand.TextPart:
                case ServerCommand.ClientTextPart:
                    this.ProcessTextPartCommand2(clientCommand);
                    break;

                case ServerCommand.IsTouchDevice:
                    isGenerating = clientCommand.Param1 != 0;
                    break;

                case ServerCommand.SetCultures:
                    string cultureInfoJson = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    this.SetCultures(cultureInfoJson);
                    break;
                    
                // CreateObteZo refuses to run twice; see the guard there.
                case ServerCommand.CreateObteZo:
                    this.CreateObteZo();
                    break;

                case ServerCommand.SelectAll:
                    this.CurrentObteZo.SelectAll();
                    break;

                // The settings are applied locally first, and the same container is then sent back
                // to the client unchanged.
                case ServerCommand.TXSettings:
                    string settingsJson = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    this.ApplyTextSettings(settingsJson);
                    this.SendCommand(clientCommand);
                    break;

                // This variant replies with the resulting printer. ClientSetFormattingPrinter
                // below passes false and sends no reply.
                case ServerCommand.SetFormattingPrinter:
                    this.ApplyFormattingPrinter(clientCommand, true);
                    break;

                case ServerCommand.ResetContents:
                    this.ResetDocument();
                    break;

                case ServerCommand.EnableLoadWaitDialog:
                    // Only exactly 1 counts as true here, unlike the nonzero tests elsewhere:
                    // Param1 = 2 stores false.
                    isLayoutValid = clientCommand.Param1 == 1;
                    break;

                case ServerCommand.ClientSetFormattingPrinter:
                    this.ApplyFormattingPrinter(clientCommand, false);
                    break;

                case ServerCommand.ClientGetInstalledPrinters:
                    this.SendInstalledPrinters();
                    break;

                case ServerCommand.ClientGetFormattingPrinter:
                    SendFormattingPrinter();
                    break;

                case ServerCommand.SelectionHTMLContent:
                    SendSelectionHtml();
                    break;

                case ServerCommand.GenerateRibbonTabsAsync:
                    this.StartRibbonGenerationAsync();
                    break;

                // The toolbar is marked visible before the tabs are processed;
                // HandleConnectionLost later reads IsToolbarVisible to choose its reply.
                case ServerCommand.GetRibbonTabs:
                    string ribbonTabs = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    IsToolbarVisible = true;
                    this.ProcessGetRibbonTabs(ribbonTabs);
                    break;

                case ServerCommand.RibbonTabCreated:
                    // Data holds the created tab's name as UTF-8 text.
                    string tabName = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    this.HandleRibbonTabCreated(tabName);
                    break;

                // Param1 is cast to the clipboard mode passed to AssignHost.
                case ServerCommand.ClipboardMode:
                    this.AssignHost((ClipboardMode2)clientCommand.Param1);
                    break;

                case ServerCommand.ClientTextField:
                    this.ProcessTextFieldCommand2(clientCommand);
                    break;

                case ServerCommand.ClientSubTextPart:
                    this.ProcessSubTextPartCommand(clientCommand);
                    break;

                // Param1 selects the spell check command and Data holds the text as UTF-8.
                case ServerCommand.SpellCheck:
                    string text = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    this.ExecuteSpellCommand((SpellCheckCommand)clientCommand.Param1, text);
                    break;
                    
                case ServerCommand.SetTxProperty:
                    this.HandleSelectObjects(clientCommand);
                    break;

                // The ribbon menu, button and text box cases all decode Data as text and pass
                // Param1 as the event type.
                case ServerCommand.RibbonMenuEvent:
                    string menuEventArg = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    HandleRibbonMenuEvent((RibbonMenuEventType)clientCommand.Param1, menuEventArg);
                    break;

                case ServerCommand.RibbonButtonEvent:
                    string buttonEventArg = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    HandleRibbonButtonEvent((RibbonButtonEventType)clientCommand.Param1, buttonEventArg);
                    break;

                case ServerCommand.RibbonTextBoxEvent:
                    string textBoxEventArg = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    HandleRibbonTextBoxEvent((RibbonTextBoxEventType)clientCommand.Param1, textBoxEventArg);
                    break;

                case ServerCommand.RibbonCheckBoxEvent:
                    // Unlike the other ribbon events, Param1 is not read; only the decoded Data
                    // reaches the handler.
                    string checkBoxEventArg = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    this.HandleCheckBoxPropertyChanged(checkBoxEventArg);
                    break;

                case ServerCommand.ListBoxEvent:
                    string listBoxEventArg = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    HandleListBoxEvent((ListBoxEventType)clientCommand.Param1, listBoxEventArg);
                    break;

                case ServerCommand.ParagraphStructureLevelEntryEvent:
                    string structureLevelEvent = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    HandleParagraphStructureEvent((ParagraphStructureLevelEntryEventType)clientCommand.Param1, structureLevelEvent);
                    break;

                case ServerCommand.UpdateField:
                    string updateFieldResult = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    this.UpdateFieldFromJson(updateFieldResult, (FieldType)clientCommand.Param1);
                    break;

                // Appending a file only runs while editing is allowed.
                case ServerCommand.AppendDocumentFile:
                    if (textViewGenerator.CanEdit)
                    {
                        HandleAppendDocumentFile(clientCommand);
                    }

                    break;

                case ServerCommand.SetDocumentPermissions:
                    // Param1 names the permission property and a nonzero Param2 grants it.
                    this.ApplyDocumentPermission((DocumentPermissionsProperty)clientCommand.Param1, clientCommand.Param2 != 0);
                    break;

                case ServerCommand.SetRibbonTabProperty:
                    this.HandleRibbonTabCommand(clientCommand);
                    break;

                case ServerCommand.SetUserNames:
                    this.HandleUserNamesCommand(clientCommand);
                    break;

                // Dispose and initiate release or ensure the sidebar controller that the track
                // changes viewer relies on.
                case ServerCommand.TrackChangesViewerDispose:
                    ReleaseSideBarController();
                    break;

                case ServerCommand.TrackChangesViewerInitiate:
                    EnsureSideBarController();
                    break;

                case ServerCommand.TrackedChangesViewerRefresh:
                    // The refresh is skipped when no track changes viewer exists.
                    if (this.trackChangesViewer != null)
                        this.trackChangesViewer.ApplyTrackChanges();
                    break;

                case ServerCommand.CommentsViewerRefresh:
                    this.RefreshCommentsSidebarState();
                    break;

                case ServerCommand.InputControlEvent:
                    string inputControlEventArg = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    this.HandleComboBoxEvent((InputControlEventType)clientCommand.Param1, inputControlEventArg);
                    break;

                case ServerCommand.RibbonTabChanged:
                    string ribbonTabName = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    this.HandleFormulaTabChanged(ribbonTabName);
                    break;

                case ServerCommand.TrackChangesEnabledState:
                    // A nonzero Param1 enables track changes through the property.
                    TrackChangesEnabled = clientCommand.Param1 != 0;
                    break;

                case ServerCommand.ShowSideBar:
                    // Param1 names the sidebar and a nonzero Param2 shows it.
                    this.SetSideBarState((SideBarType)clientCommand.Param1, clientCommand.Param2 != 0);
                    break;

                case ServerCommand.OverlayControlCommand:
                    // Param1 is the overlay message, Param2 and Param3 are passed through, and
                    // Data is decoded as text.
                    string overlayControlCommandArg = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    this.ProcessOverlayControlCommand2((OverlayControlMessage)clientCommand.Param1, clientCommand.Param2, clientCommand.Param3, overlayControlCommandArg);
                    break;

                // Events can arrive before CreateObteZo has run. They are queued rather than
                // dropped so they can be replayed once the generator exists.
                case ServerCommand.ObteZoEvent:
                    // The same test on the generator decides whether the event waits in the queue
                    // or is handled now.
                    if (textViewGenerator == null)
                    {
                        eventQueue.Add(clientCommand);
                    }
                    else
                    {
                        DispatchMessage(clientCommand);
                    }

                    break;

                case ServerCommand.ClientConnectionLost:
                    // Lost connections and reconnections share the connectionLost field; see
                    // HandleConnectionLost and MarkReconnected.
                    this.HandleConnectionLost();
                    break;

                case ServerCommand.ReconnectionSuccessful:
                    this.MarkReconnected();
                    break;

                case ServerCommand.ClientInformation:
                    string clientInfoJson = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    this.ProcessClientInformationCommand(clientInfoJson);
                    break;

                case ServerCommand.Save:
                    // Save only clears the dirty flag; nothing is written to a file in this case.
                    documentState.DocumentDirty = false;
                    break;

                case ServerCommand.GetImagesAsync:
                    // Data is decoded as UTF-8 and passed unchanged to RunJsonInBackground.
                    string paperSize = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    this.RunJsonInBackground(paperSize);
                    break;

                case ServerCommand.SideBarToggleButtonEvent:
                    string sidebarToggleButtonEventArg = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    this.HandleSideBarToggleButton((SideBarToggleButtonEventType)clientCommand.Param1, sidebarToggleButtonEventArg);
                    break;
                    
                case ServerCommand.SidebarClosed:
                    // Param1 is cast to the sidebar type and passed to ShowSideBar.
                    this.ShowSideBar((SideBarType)clientCommand.Param1);
                    break;

                case ServerCommand.FieldNavigatorEvent:
                    string sidebarEventInfo = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    // Param1 is the event type, Param2 is passed through, and Data holds the event
                    // details.
                    this.ProcessFieldNavigatorEvent((FieldNavigatorEventType)clientCommand.Param1, clientCommand.Param2, sidebarEventInfo);
                    break;

                case ServerCommand.CommentsSidebarEvent:
                    // Switch sections share one scope, so this case assigns the sidebarEventInfo
                    // variable declared in the previous case instead of declaring a new one.
                    sidebarEventInfo = System.Text.Encoding.UTF8.GetString(clientCommand.Data);
                    this.HandleCommentsSidebarEvent((CommentsSidebarEventType)clientCommand.Param1, sidebarEventInfo);
                    break;

                case ServerCommand.Ping:
                    // A ping is answered at once with a Pong command.
                    SendCommand(ServerCommand.Pong);
                    break;

                case ServerCommand.Pong:
                    // A pong from the client is forwarded with Param1.
                    this.ForwardViewerPong(clientCommand.Param1);
                    break;

                case ServerCommand.FinalizeRibbon:
                    OnRibbonLoaded();
                    break;

                // All six bar visibility commands share one handler, which receives the command
                // code itself to tell which bar to show or hide.
                case ServerCommand.ShowHorizontalRulerBar:
                case ServerCommand.HideHorizontalRulerBar:
                case ServerCommand.ShowVerticalRulerBar:
                case ServerCommand.HideVerticalRulerBar:
                case ServerCommand.ShowStatusBar:
                case ServerCommand.HideStatusBar:
                    this.ApplyBarVisibility(clientCommand.Command);
                    break;
            }

            // Runs after every case, including unrecognised commands.
            clientCommand.MarkFinished();
        }

        /// <summary>
        /// Forwards a client's acknowledgement of a rendered image to the component it belongs to.
        /// length is only used by the text view and the track changes viewer, and id only by the
        /// active dialog. VertRuler is routed to bookmarksPanel and StatusBar to navigationPanel.
        /// Unknown acknowledges every component at once, and any other value is logged to the
        /// console and ignored.
        /// </summary>
        public void AcknowledgeComponentImage(ComponentType componentType, int length, int id)
        {
            switch (componentType)
            {
                case ComponentType.TextView:
                    viewport.AcknowledgeImage(length);
                    break;
                case ComponentType.HorRuler:
                    horRulerViewer.AcknowledgeImage();
                    break;
                case ComponentType.VertRuler:
                    bookmarksPanel.AcknowledgeImage();
                    break;
                case ComponentType.StatusBar:
                    navigationPanel.AcknowledgeImage();
                    break;
                case ComponentType.TxDialog:
                    // No dialog may be open, so the acknowledgement is dropped when activeDialog
                    // is null.
                    if (this.activeDialog != null)
                        activeDialog.AcknowledgeImageAtDepth(id);
                    break;
                case ComponentType.TrackChangesView:
                    // The track changes viewer exists only between its initiate and dispose
                    // commands, so it is checked for null.
                    if(trackChangesViewer != null)
                        trackChangesViewer.AcknowledgeImage(length);
                    break;
                case ComponentType.Unknown:
                    // Unknown is the wildcard that releases all components, the same call
                    // HandleConnectionLost makes.
                    AcknowledgeAllImages();
                    break;
                default:
                    System.Console.WriteLine("AcknowledgeImage(): Unknown component type \"" + componentType.ToString() + "\".");
                    break;
            }
        }

        public void ReceiveComponentImageData(ComponentType componentType, int id)
        {
            // Only the text view reacts to image data; the id for any other component is ignored.
            if (componentType == ComponentType.TextView)
                viewport.HandleImageDataReceived(id);
        }

        /// <summary>
        /// Acknowledges images on every component that exists; the null-conditional calls skip
        /// components not yet created. The viewport and the track changes viewer get a length of 0,
        /// and the dialog gets int.MaxValue as its depth, the largest possible value, instead of a
        /// client-supplied id.
        /// </summary>
        private void AcknowledgeAllImages()
        {
            this.viewport?.AcknowledgeImage(0);
            this.horRulerViewer?.AcknowledgeImage();
            this.bookmarksPanel?.AcknowledgeImage();
            this.navigationPanel?.AcknowledgeImage();
            this.activeDialog?.AcknowledgeImageAtDepth(int.MaxValue);
            trackChangesViewer?.AcknowledgeImage(0);
        }

        /// <summary>
        /// Passes the culture JSON through unchanged to the command that sets the current thread's
        /// cultures.
        /// </summary>
        private void SetCultures(string cultureInfoJson)
        {
            ProcessSetCurrentThreadCulturesCommand(cultureInfoJson);
        }

        // Creates a server obtezo
        private void CreateObteZo()
        {
            // A second creation request logs an error to the client console and returns, leaving
            // the existing instance and the event queue untouched.
            if (textViewGenerator != null)
            {
                SendConsoleLog("TextViewGenerator instance already created.", ConsoleMessageLevel.Error, this);
                return;
            }

            TextViewGenerator serverObteZo = new TextViewGenerator();
            // Create runs before the instance is assigned to CurrentObteZo.
            serverObteZo.Create();

            System.Console.WriteLine("ObteZo Created.");
            // Queued events are processed only after the new instance has been assigned to
            // CurrentObteZo, never before.
            CurrentObteZo = serverObteZo;
            ProcessQueuedEvents();
        }

        /// <summary>
        /// Parses the settings JSON and applies it to this bridge. A parse failure is reported to
        /// the client console as an error naming the exception type and message; settings then
        /// stays null and the null-conditional call skips Apply.
        /// </summary>
        private void ApplyTextSettings(string settingsJson)
        {
            ObteZoSettings settings = null;

            try
            {
                settings = ObteZoSettings.FromJSONString(settingsJson);
            }
            catch (Exception exc)
            {
                SendConsoleLog(string.Format("{0} while applying text editor settings: {1}", exc.GetType().Name, exc.Message),
                         ConsoleMessageLevel.Error, this);
            }

            settings?.Apply(this);
        }

        /// <summary>
        /// Data holds the printer name as UTF-8. An exception from the assignment is caught and its
        /// message kept, and errMessage stays empty on success. When a reply is required, it
        /// carries CurrentObteZo.FormattingPrinter as read after the attempt, the error text and
        /// Param3 from the request.
        /// </summary>
        private void ApplyFormattingPrinter(DataContainer clientCommand, bool responseRequired = true)
        {
            string errMessage = "";
            string printerName = System.Text.Encoding.UTF8.GetString(clientCommand.Data);

            try
            {
                FormattingPrinter = printerName;
            }
            catch (Exception exc)
            {
                errMessage = exc.Message;
            }

            if (responseRequired)
                this.SendCommandResponse(ServerCommand.SetFormattingPrinter, CurrentObteZo.FormattingPrinter, errMessage, clientCommand.Param3);
        }

        /// <summary>
        /// Builds a PrinterSettings for each installed printer name and keeps only those whose
        /// IsValid is true and IsPlotter is false, in the order the system enumerates them. With no
        /// such printers an empty array is sent.
        /// </summary>
        private void SendInstalledPrinters()
        {
            string[] installedPrinters =
                (from string printerName in PrinterSettings.InstalledPrinters
                 select new PrinterSettings { PrinterName = printerName }
                            into prn
                            where prn.IsValid && !prn.IsPlotter
                            select prn.PrinterName).ToArray<string>();

            SendCommand(ServerCommand.ClientGetInstalledPrinters, new ListArgsWrapper<string[]>(installedPrinters));
        }

        private void SendFormattingPrinter()
        {
            // Reports the printer name read from textViewGenerator.
            SendCommand(ServerCommand.ClientGetFormattingPrinter, new SingleArgWrapper<string>(textViewGenerator.FormattingPrinter));
        }

        /// <summary>
        /// Param1 selects the item type; Param2 is read only for headers and footers, where it
        /// names the header or footer type. Page numbers receive the whole command.
        /// </summary>
        private void DeleteItem(DataContainer command)
        {
            switch ((ItemType)command.Param1)
            {
                case ItemType.Link:
                    RemoveLinkAtCursor();
                    break;
                case ItemType.PageNumber:
                    OnPageNumberCommand(command);
                    break;
                case ItemType.ApplicationField:
                    DeleteApplicationField();
                    break;
                case ItemType.HeaderFooter:
                    RemoveHeaderFooter((HeaderFooterType)command.Param2);
                    break;
            }

            // The document is marked dirty even when Param1 matched no case and nothing was
            // removed.
            this.documentState.DocumentDirty = true;
        }

        /// <summary>
        /// Handles visibility changes of sent visual elements.
        /// </summary>
        /// <param name="element">Visual element whose visibility is changed.</param>
        /// <param name="display"><i>True</i>, if the elements shall be visible; <i>false</i> otherwise.</param>
        private void DisplayVisualElement2(VisualElement element, bool display)
        {
            switch (element)
            {
                case VisualElement.ControlChars:
                    this.CurrentObteZo.ControlChars = display;
                    break;
                case VisualElement.TextFrameMarkerLines:
                    this.CurrentObteZo.TextFrameMarkerLines = display;
                    break;
                case VisualElement.BookmarkMarkers:
                    // Bookmark markers are shown through the DocumentTargetMarkers property.
                    this.CurrentObteZo.DocumentTargetMarkers = display;
                    break;
                case VisualElement.TableGridLines:
                    // Grid lines are set on the Tables collection rather than on the instance
                    // itself.
                    CurrentObteZo.Tables.GridLines = display;
                    break;
                // not in toolbar
                case VisualElement.DrawingMarkerLines:
                    this.CurrentObteZo.DrawingMarkerLines = display;
                    break;
                // not in toolbar
                case VisualElement.FrameAnchors:
                    // Frame anchors are a single bit in PermanentControlChars: OR sets it and AND
                    // with the complement clears it, leaving the other permanent control
                    // characters unchanged.
                    if (display)
                        this.CurrentObteZo.PermanentControlChars |= PermanentControlChar.FrameContentStart;
                    else
                        this.CurrentObteZo.PermanentControlChars &= ~PermanentControlChar.FrameContentStart;
                    break;
                default:
                    System.Console.WriteLine("DisplayVisualElement(): Unknown visual element \"" + element.ToString() + "\".");
                    break;
            }

            // The input position is resent for every element, including an unknown one that
            // changed nothing.
            this.SendInputPosition();
        }

        /// <summary>
        /// Enables or disables the spellchecking.
        /// </summary>
        private void SetSpellChecking(bool enabled)
        {
            if (enabled)
            {
                // The spell checker is ensured before the flag is set, so enabling always has a
                // checker in place. Disabling only clears the flag and does not release the
                // checker.
                this.EnsureSpellChecker();
                this.CurrentObteZo.IsSpellCheckingEnabled = true;
            }
            else
            {
                this.CurrentObteZo.IsSpellCheckingEnabled = false;
            }
        }
        /// <summary>
        /// Handles the DesktopColor setting sent by the client browser
        /// </summary>
        private void ApplyBackColor(byte[] data)
        {
            // An empty array is a request for the current color, which is sent back unchanged; a
            // non-empty array is JSON with the new color.
            if (data.Length > 0)
            {
                ApplyBackColorJson(data);
            }
            else
            {
                SendBackColor();
            }
        }

        /// <summary>
        /// Expects a JSON object with integer R, G and B members, for example
        /// {"R":240,"G":240,"B":240}. A missing member, a value that does not unbox to int, or a
        /// component outside 0 to 255 rejected by Color.FromArgb throws; the exception is
        /// swallowed, so neither the color is applied nor a reply sent.
        /// </summary>
        private void ApplyBackColorJson(byte[] data)
        {
            string colorSettingsJSON = System.Text.Encoding.UTF8.GetString(data);

            try
            {
                Dictionary<string, object> cs = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(colorSettingsJSON);

                int r = (int)cs["R"];
                int g = (int)cs["G"];
                int b = (int)cs["B"];

                // Alpha is forced to 0xFF, so the client cannot send a transparent color.
                Color color = Color.FromArgb(0xFF, r, g, b);

                this.ApplyDisplayColor(color);

                // since the control colors have been changed to the initial color uploaded by the client, 
                // we'll resend the control colors at this point to make sure those are "in line" to with 
                // the client's display settings				
                SendBackColor();
            }
            catch { }
        }

        /// <summary>
        /// Paints one color over the editor desktop and both of its shadow colors, and over the
        /// plain and gradient backgrounds of both rulers, so all of them appear as one flat
        /// surface.
        /// </summary>
        internal void ApplyDisplayColor(Color color)
        {
            this.CurrentObteZo.DisplayColors.DesktopColor = color;
            this.CurrentObteZo.DisplayColors.DarkShadowColor = color;
            this.CurrentObteZo.DisplayColors.LightShadowColor = color;

            this.horizontalRuler.DisplayColors.BackColor = color;
            this.horizontalRuler.DisplayColors.GradientBackColor = color;

            this.verticalRuler.DisplayColors.BackColor = color;
            this.verticalRuler.DisplayColors.GradientBackColor = color;
        }

        /// <summary>
        /// Sends an update of the current desktop color display settings
        /// to the client
        /// </summary>
        private void SendBackColor()
        {
            // The desktop color is read back from textViewGenerator, so the reply reflects what
            // the editor holds. For example R=240, G=240, B=240 is formatted with X2 as "#F0F0F0":
            // two uppercase hex digits per channel, with alpha left out.
            Color desktopColor = this.textViewGenerator.DisplayColors.DesktopColor;

            // tranlsate the color settings to a sturct, serialize it to JSON format and send it to the client
            ValueArgWrapper<string> serverObteZoColorSettings = new ValueArgWrapper<string>(
                String.Format("#{0:X2}{1:X2}{2:X2}", desktopColor.R, desktopColor.G, desktopColor.B));

            // serialize and send
            this.SendCommand(ServerCommand.BackColor, serverObteZoColorSettings);
        }

        // applies status bar colors sent by the client
        private void ApplyStatusBarColor(byte[] data)
        {
            // Same protocol as ApplyBackColor: empty Data asks for the current color, non-empty
            // Data sets it.
            if (data.Length > 0)
            {
                ApplyStatusBarColorJson(data);
            }
            else
            {
                this.SendStatusBarColor();
            }
        }

        /// <summary>
        /// Parses like ApplyBackColorJson and swallows the same failures, but sends no reply after
        /// applying the color.
        /// </summary>
        private void ApplyStatusBarColorJson(byte[] data)
        {
            string colorSettingsJSON = System.Text.Encoding.UTF8.GetString(data);

            try
            {
                Dictionary<string, object> cs = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(colorSettingsJSON);

                int r = (int)cs["R"];
                int g = (int)cs["G"];
                int b = (int)cs["B"];

                Color color = Color.FromArgb(0xFF, r, g, b);

                this.ApplyStatusBarColorTheme(color);
            }
            catch { }
        }

        /// <summary>
        /// A luminance below 0.80 counts as a dark background: the text turns white, the dark
        /// separator takes the text color and the light separator the background. Otherwise the
        /// text stays black and both separators are reset. All background bands and the frame get
        /// the same color, so the status bar is drawn flat.
        /// </summary>
        internal void ApplyStatusBarColorTheme(Color color)
        {
            Color textColor = Color.Black;
            bool isDark = false;

            if (color.GetLuminance() < 0.80)
            {
                textColor = Color.White;
                isDark = true;
            }
            this.statusBarGenerator.DisplayColors.BackColorBottom = color;
            this.statusBarGenerator.DisplayColors.BackColorMiddle = color;
            this.statusBarGenerator.DisplayColors.BackColorTop = color;
            this.statusBarGenerator.DisplayColors.FrameColor = color;
            this.statusBarGenerator.DisplayColors.ForeColor = textColor;

            if (isDark)
            {
                this.statusBarGenerator.DisplayColors.SeparatorColorDark = textColor;
                this.statusBarGenerator.DisplayColors.SeparatorColorLight = color;
            }
            else
            {
                this.statusBarGenerator.DisplayColors.ResetSeparatorColorLight();
                this.statusBarGenerator.DisplayColors.ResetSeparatorColorDark();
            }
        }

        /// <summary>
        /// BackColorMiddle is the value read back; ApplyStatusBarColorTheme sets it to the same
        /// color as the other bands. For example a middle color of R=32, G=64, B=128 is sent as
        /// "#204080".
        /// </summary>
        private void SendStatusBarColor()
        {
            Color statusBarColor = this.statusBarGenerator.DisplayColors.BackColorMiddle;

            // tranlsate the color settings to a sturct, serialize it to JSON format and send it to the client
            ValueArgWrapper<string> serverObteZoColorSettings = new ValueArgWrapper<string>(
                String.Format("#{0:X2}{1:X2}{2:X2}", statusBarColor.R, statusBarColor.G, statusBarColor.B));

            // serialize and send
            this.SendCommand(ServerCommand.StatusBarColor, serverObteZoColorSettings);
        }

        private void RaiseClientDialogState(HTMLDialogType dialogType, Dictionary<string, object> result)
        {
            // Passes the dialog type and parsed result to OnClientDialogStateReceived.
            OnClientDialogStateReceived(dialogType, result);
        }

        /// <summary>
        /// Acknowledges images on every existing component first, as the Unknown image case does.
        /// With the toolbar visible the client is sent Close. Otherwise ClientConnectionLost is
        /// sent only while connectionLost is true, and the field is reset first, so one
        /// notification is sent per MarkReconnected call.
        /// </summary>
        private void HandleConnectionLost()
        {
            AcknowledgeAllImages();

            if (IsToolbarVisible)
            {
                this.SendCommand(ServerCommand.Close);
            }
            else
            {
                if (connectionLost)
                {
                    connectionLost = false;
                    this.SendCommand(ServerCommand.ClientConnectionLost);
                }
            }

        }

        private void MarkReconnected()
        {
            // Setting the field to true lets the next HandleConnectionLost without a visible
            // toolbar send one ClientConnectionLost notification.
            this.connectionLost = true;
        }
    }
}
