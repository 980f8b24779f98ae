namespace App.Overlays
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web.Script.Serialization;
    using System.Xml.Linq;
    using NorvoZo;
    using NorvoZo.DocumentServer.Fields;
    using static NorvoZo.ImageProvider;
    using NorvoZo.ServerVisualisation;
    using static NorvoZo.ServerVisualisation.UserInput;
    using NorvoZo.Web.Server;
    using NorvoZo.Web.Server.Json;
    using NorvoZo.Web.Server.Process;
    using NorvoZo.Web.Server.Process.Sidebars;
    using NorvoZo.Web.Server.Process.Viewers;
    using App.Ribbon;
    using ClientDialogs;
    using Dialogs;
    using DialogViewers;
    using Frames;
    using ᜅ;
    using Image = NorvoZo.Image;
    using JsonConvert = NorvoZo.Web.Server.Json.JsonConvert;
    using Keys = System.Windows.Forms.Keys;

    /// <summary>
    /// Handles user interaction, application state and async communication
    /// between the child process and the client which runs in a browser.
    /// </summary>
    internal partial class EditorBridge : CommandSender, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Sends the commented text which currently has the focus to the comments sidebar.
        /// </summary>
        /// <param name="commentedText">The focused commented text or null.</param>
        void SendCommentsSidebarState(CommentedText commentedText)
        {
            // No state is sent while the comments sidebar is closed.
            if (!this.commentsOpen)
            {
                return;
            }

            // The comment is identified on the client by its hash code; null clears the focus.
            var focusedCommentId = commentedText != null ? new CommandPayload<int>(commentedText.GetHashCode()) : null;

            SendSideBarStateCommand(SideBarType.Comments, 2, focusedCommentId);
        }

        /// <summary>
        /// Hides the field navigator if it is the active sidebar.
        /// </summary>
        void HideFieldNavigator()
        {
            if (this.sideBarState.ActiveSideBar == SideBarType.FieldNavigator)
            {
                this.sideBarState.IsOpen = false;
            }

            // The closed event is raised even when another sidebar is active.
            this.RaiseSideBarClosed(SideBarType.FieldNavigator);
        }

        /// <summary>
        /// Handles interactions between the user and TX field navigator gui component.
        /// </summary>
        /// <param name="eventType">The kind of the field navigator event.</param>
        /// <param name="eventKeyValue">The clicked button in case of a button event.</param>
        /// <param name="nodeData">Example for a JSON payload:
        /// {"nodeType":"MERGEFIELD","hashcode":37490573}</param>
        void ProcessFieldNavigatorEvent(FieldNavigatorEventType eventType, int eventKeyValue, string nodeData)
        {
            // The text view is activated first so selection and scrolling triggered by the click
            // apply to it.
            this.ViewActivation = ActivationState.Activate;
            switch (eventType)
            {
                case FieldNavigatorEventType.NodeClicked:
                    var nodeClick = JsonConvert.Deserialize<FieldNavNodeClickedEventArgs>(nodeData);
                    this.ProcessNodeClick(nodeClick);
                    break;

                case FieldNavigatorEventType.ButtonClicked:
                    var buttonClick = JsonConvert.Deserialize<FieldNavNodeClickedEventArgs>(nodeData);
                    this.ProcessNodeButton((FieldNavigatorButton)eventKeyValue, buttonClick);
                    break;

                default:
                    Console.WriteLine("TXWrapper.ProcessFieldNavigatorEvent(): Unknown event type {0}.", eventType);
                    break;
            }
        }

        /// <summary>
        /// Executes actions a user triggers by clicking on a node in the field navigator.
        /// </summary>
        /// <param name="nodeClick">The data contained in the JSON payload from a node click event.</param>
        void ProcessNodeClick(FieldNavNodeClickedEventArgs nodeClick)
        {
            // Without navigator state, the hash codes from the client cannot be resolved.
            if (this.fieldNavState == null)
            {
                Console.WriteLine("TXWrapper.ProcessFieldNavigatorEvent_NodeClicked(): No locally stored field navigator state exists.");
                return;
            }

            switch (nodeClick.nodeType)
            {
                case "MERGEFIELD":
                    this.SelectMergeField(nodeClick.hashcode);
                    break;

                case "MERGEBLOCK":
                    this.ActivateMergeBlock(nodeClick.hashcode);
                    break;

                default:
                    Console.WriteLine("TXWrapper.ProcessFieldNavigatorEvent_NodeClicked(): Unknown node type " + nodeClick.nodeType + ".");
                    break;
            }
        }

        /// <summary>
        /// Finds the merge block by a hashcode and places the text cursor at the start of it.
        /// </summary>
        /// <param name="hashcode">An int value which matches the hashcode of the merge block.</param>
        void ActivateMergeBlock(int hashcode)
        {
            var block = this.fieldNavState.Items.FindBlock(hashcode);
            if (block == null)
            {
                Console.WriteLine("TXWrapper.ProcessFieldNavMergeBlockClickedEvent(): Merge block with hashcode {0} not found.", hashcode);
                return;
            }

            block.ScrollToStart();
        }

        /// <summary>
        /// Scrolls the text view into the position the merge field appears at and selects it's content.
        /// </summary>
        /// <param name="hashcode">An int value which matches the hashcode of the merge field.</param>
        void SelectMergeField(int hashcode)
        {
            var mergeField = this.fieldNavState.FindField(hashcode);
            if (mergeField == null)
            {
                Console.WriteLine("TXWrapper.ProcessFieldNavMergeFieldClickedEvent(): Merge field with hashcode {0} not found.", hashcode);
                return;
            }

            mergeField.ApplicationField.ScrollTo();
            // The field start is one-based while the selection start is zero-based, hence the
            // minus one.
            this.textViewGenerator.Select(mergeField.Start - 1, mergeField.Length);
        }

        /// <summary>
        /// Handles a button be clicked in the field navigator.
        /// </summary>
        /// <param name="button">Which button in the gui got pressed.</param>
        void ProcessNodeButton(FieldNavigatorButton button, FieldNavNodeClickedEventArgs clickedNode)
        {
            switch (button)
            {
                case FieldNavigatorButton.Properties:
                    this.OnPropertiesClicked(clickedNode);
                    break;

                case FieldNavigatorButton.Delete:
                    this.OnDeleteClicked(clickedNode);
                    break;

                default:
                    Console.WriteLine("TXWrapper.ProcessFieldNavigatorEvent_ButtonClicked(): Unknown button {0}.", button);
                    break;
            }
        }

        /// <summary>
        /// Shows a dialog to change the properties of a field on the client.
        /// </summary>
        void OnPropertiesClicked(FieldNavNodeClickedEventArgs clickedNode)
        {
            switch (clickedNode.nodeType)
            {
                case "MERGEFIELD":
                    this.SendCommand(ServerCommand.FieldPropertiesDialog);
                    break;

                case "MERGEBLOCK":
                    this.EditMergeBlockName(clickedNode.hashcode);
                    break;

                default:
                    Console.WriteLine("TXWrapper.FieldNavigator_BtnProperties_Clicked(): Unknown node type " + clickedNode.nodeType + ".");
                    break;
            }
        }

        /// <summary>
        /// Shows a dialog to change the name of a merge block on the client.
        /// </summary>
        void EditMergeBlockName(int hashcode)
        {
            var block = this.fieldNavState.Items.FindBlock(hashcode);
            if (block == null)
            {
                Console.WriteLine("TXWrapper.FieldNavigator_MergeBlockProperties(): Merge block with hashcode {0} not found.", hashcode);
                return;
            }

            var nameDialog = new InputBoxDialog2(
                "ID_FIELDNAVIGATOR_MERGE_BLOCK_NAME_TITLE".ToLocalizedTXString(),
                block.Name,
                "ID_FIELDNAVIGATOR_MERGE_BLOCK_NAME_LABEL".ToLocalizedTXString(),
                block,
                this);
            nameDialog.Closed += OnNameDialogClosed;
            nameDialog.Show();
        }

        /// <summary>
        /// Changes the name of a merge block when the name input dialog gets closed.
        /// </summary>
        /// <param name="sender">The <see cref="InputBoxDialog2"/> which was closed.</param>
        /// <param name="e">Not used.</param>
        void OnNameDialogClosed(object sender, EventArgs e)
        {
            var mergeNameDialog = sender as InputBoxDialog2;
            if (mergeNameDialog == null)
            {
                return;
            }

            // The handler is removed so the dialog is not kept alive by this instance.
            mergeNameDialog.Closed -= OnNameDialogClosed;
            // A cancelled dialog or a blank name leaves the block name unchanged.
            if (!mergeNameDialog.DialogResult || String.IsNullOrWhiteSpace(mergeNameDialog.Text2))
            {
                return;
            }

            (mergeNameDialog.DefaultValue as ContextItem).Name = mergeNameDialog.Text2;
            this.RefreshFieldNavigator();
        }

        /// <summary>
        /// Deletes a field from the textview.
        /// </summary>
        void OnDeleteClicked(FieldNavNodeClickedEventArgs clickedNode)
        {
            switch (clickedNode.nodeType)
            {
                case "MERGEFIELD":
                    this.DeleteMergeField(clickedNode.hashcode);
                    break;

                case "MERGEBLOCK":
                    this.DeleteMergeBlock(clickedNode.hashcode);
                    break;

                default:
                    Console.WriteLine("TXWrapper.FieldNavigator_BtnDelete_Clicked(): Unknown node type " + clickedNode.nodeType + ".");
                    break;
            }
        }

        /// <summary>
        /// Deletes a merge field from the view.
        /// </summary>
        void DeleteMergeField(int hashcode)
        {
            var mergeField = this.fieldNavState.FindField(hashcode);
            if (mergeField == null)
            {
                Console.WriteLine("TXWrapper.FieldNavigator_DeleteMergeField(): Merge field with hashcode {0} not found.", hashcode);
                return;
            }

            this.textViewGenerator.ApplicationFields.Remove(mergeField.ApplicationField);
            this.RefreshFieldNavigator();
            // After a field is removed, the panel's selection state is updated as well.
            this.mailMergeTab.UpdateFieldSelectionState();
        }

        /// <summary>
        /// Deletes a merge block from the view.
        /// </summary>
        void DeleteMergeBlock(int hashcode)
        {
            var block = this.fieldNavState.Items.FindBlock(hashcode);
            if (block == null)
            {
                Console.WriteLine("TXWrapper.FieldNavigator_DeleteMergeBlock(): Merge block with hashcode {0} not found.", hashcode);
                return;
            }

            // The block's part is removed from the text view together with the merge block.
            this.textViewGenerator.SubTextParts.Remove(block.SubTextPart, true, false);
            this.RefreshFieldNavigator();
        }

        /// <summary>
        /// Notifies the client that there are field nodes to be shown in the field navigator.
        /// </summary>
        void RefreshFieldNavigator()
        {
            // While the navigator is closed, the lookup state is not rebuilt and no nodes are
            // sent.
            if (!this.fieldNavOpen)
            {
                return;
            }

            var blocks = ContextItem.GetMergeBlocks(this.textViewGenerator).ToList();
            var fields = this.CreateMergeFields(blocks).ToList();

            // The lookup state is replaced before sending, so later clicks resolve against the
            // nodes the client now shows.
            this.fieldNavState = new FieldLookup
            {
                MergeFields = fields,
                Items = blocks,
            };

            SendSideBarStateCommand(
                SideBarType.FieldNavigator,
                1,
                new PairPayload<IEnumerable<object>, IEnumerable<object>>(
                    blocks.Select<ContextItem, object>(b => b.Serialize()),
                    fields.Select<MergeField, object>(f => f.Serialize())));

            // A focused merge field takes precedence over a focused block; other application
            // fields fall through to the block check.
            var focusedField = this.textViewGenerator.ApplicationFields.GetItem();
            if (focusedField != null && focusedField.ToFieldAdapter() != null)
            {
                this.SendMergeFieldState(focusedField.GetHashCode());
                return;
            }

            var focusedBlock = this.textViewGenerator.SubTextParts.GetItem();
            if (focusedBlock != null)
            {
                this.SendMergeBlockState(focusedBlock.GetHashCode());
            }
        }

        /// <summary>
        /// Sets the focus on a merge block in the sidebar by highlighting.
        /// </summary>
        void SendMergeBlockState(int? hashcode = null)
        {
            if (!this.fieldNavOpen || this.fieldNavState == null)
            {
                return;
            }

            // Only nodes present in the current lookup are highlighted; otherwise null is sent,
            // which clears the highlight.
            var nodeId = (hashcode.HasValue ? this.fieldNavState.Items.FindBlock(hashcode.Value) : null) != null
                ? new NodePayload<string, int?>("MERGEBLOCK", hashcode)
                : null;

            SendSideBarStateCommand(SideBarType.FieldNavigator, 2, nodeId);
        }

        /// <summary>
        /// Sets the focus on a merge field in the sidebar by highlighting.
        /// </summary>
        void SendMergeFieldState(int? hashcode = null)
        {
            if (!this.fieldNavOpen || this.fieldNavState == null)
            {
                return;
            }

            var nodeId = (hashcode.HasValue ? this.fieldNavState.FindField(hashcode.Value) : null) != null
                ? new NodePayload<string, int?>("MERGEFIELD", hashcode)
                : null;

            SendSideBarStateCommand(SideBarType.FieldNavigator, 2, nodeId);
        }

        /// <summary>
        /// Retrieves icons from binary or external resources for on demand use on the client.
        /// </summary>
        /// <param name="imageRequestArray">The imageRequestArray as JSON.</param>
        void SendImageDataUrls(string imageRequestArray)
        {
            var imageEntries = JsonConvert.DeserializeArray<ImageRequest>(imageRequestArray)
                .SelectNotNull(req =>
                {
                    string imageDataURL = null;
                    // Without a culture in the request, the image is looked up with a null
                    // culture.
                    var culture = !String.IsNullOrEmpty(req.Culture)
                        ? CultureInfo.CreateSpecificCulture(req.Culture)
                        : null;

                    try
                    {
                        imageDataURL = req.ImageName.ToImageDataURL((ImageKind)req.ImageKind, culture);
                    }
                    catch
                    {
                        /// Drop this image from the response, contains no image data url
                    }

                    // Entries whose conversion threw or returned null are left out, so the
                    // response may hold fewer entries than requested.
                    if (imageDataURL == null)
                    {
                        return null;
                    }

                    return new ImageRequestValues<string, int, string, string>(req.ImageName, req.ImageKind, req.Culture, imageDataURL);
                })
                .ToArray();

            this.SendCommand(ServerCommand.GetImages, (object)imageEntries);
        }

        /// <summary>
        /// Schedules a background task which renders the requested images on server side.
        /// </summary>
        /// <param name="imageRequestArray">The imageRequestArray as JSON.</param>
        void RunJsonInBackground(string imageRequestArray)
        {
            // The request string is captured for the background task.
            var imageRequestArrayCopy = imageRequestArray;

            Task.Run(() =>
            {
                // The thread pool thread's cultures are saved so they can be restored before it is
                // reused.
                var currentInCulture = Thread.CurrentThread.CurrentCulture;
                var currentUiCulture = Thread.CurrentThread.CurrentUICulture;
                
                try
                {
                    // Icon rendering runs at lower priority so it yields to input handling; the
                    // finally block resets it to normal.
                    Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
                    
                    if (this.culture != null)
                    {
                        Thread.CurrentThread.CurrentCulture = this.culture;
                    }

                    if (this.currentUICulture != null)
                    {
                        Thread.CurrentThread.CurrentUICulture = this.currentUICulture;
                    }

                    // The lock serializes image sending with other work guarded by the same lock.
                    lock (this.initLock)
                    {
                        this.SendImageDataUrls(imageRequestArrayCopy);
                    }
                }
                finally
                {
                    Thread.CurrentThread.Priority = ThreadPriority.Normal;
                    // The cultures are restored only when they were replaced above, under the same
                    // null checks.
                    if (this.culture != null)
                    {
                        Thread.CurrentThread.CurrentCulture = currentInCulture;
                    }

                    if (this.currentUICulture != null)
                    {
                        Thread.CurrentThread.CurrentUICulture = currentUiCulture;
                    }
                }
            });
        }

        /// <summary>
        /// Adds an image at the current selection start.
        /// In a footnote the image is inserted at the text position, otherwise
        /// it is positioned relative to the paragraph of the selection start.
        /// </summary>
        /// <param name="image">The TX ObteZo image to be inserted.</param>
        void InsertImageAtCursor(Image image)
        {
            /// capture the selection start before adding
            /// the image
            int selectionPosition = this.textViewGenerator.Selection.Start;

            /// footnotes are located beyond the text length of the text view
            if (this.textViewGenerator.TextParts.GetItem() is FootnoteSection)
            {
                // Inside a footnote the image is added as inline text at the current position,
                // since the selection start cannot index the text characters there.
                this.textViewGenerator.Images.Add(image, -1);
            }
            else if (this.textViewGenerator.TextChars.Count > 0 &&
                this.textViewGenerator.TextChars[selectionPosition] != null &&
                this.textViewGenerator.Paragraphs.GetItem(selectionPosition) != null &&
                selectionPosition < this.textViewGenerator.TextChars.Count)
            {
                Rectangle pointBounds = this.textViewGenerator.TextChars[selectionPosition].Bounds;
                Rectangle paragraphBounds = this.textViewGenerator.TextChars[this.textViewGenerator.Paragraphs.GetItem(selectionPosition).Start].Bounds;

                // When the paragraph starts right after the cursor, the character bounds belong to
                // the previous paragraph, so the paragraph start bounds are used instead.
                if (this.textViewGenerator.Paragraphs.GetItem(selectionPosition).Start == selectionPosition + 1)
                {
                    pointBounds = paragraphBounds;
                }

                // The offset is relative to the paragraph's first character and lies just right of
                // the cursor character; for example, a character at left 1200 and width 100 in a
                // paragraph starting at left 1000 gives X 300.
                Point point = new Point(
                        pointBounds.Left - paragraphBounds.Left + pointBounds.Width,
                        pointBounds.Top - paragraphBounds.Top);

                this.textViewGenerator.Images.Add(
                    image, 
                    point,
                    -1,
                    ImageInsertionMode.MoveWithText);
            }
            else
            {
                // Without a usable character under the cursor the image is centered horizontally.
                this.textViewGenerator.Images.Add(
                    image, 
                    HorizontalAlignment.Center,
                    -1,
                    ImageInsertionMode.MoveWithText);
            }
        }

        /// <summary>
        /// Routes an input message to the keyboard or mouse handling.
        /// </summary>
        /// <param name="container">The received message.</param>
        void HandleMouseMessage(DataContainer container)
        {
            var eventKind = (InputEventKind)container.Param1;

            switch (eventKind)
            {
                case InputEventKind.KeyDown:
                case InputEventKind.KeyPress:
                case InputEventKind.KeyUp:
                    this.HandleKeyMessage(container, eventKind);
                    break;

                case InputEventKind.MouseMove:
                case InputEventKind.MouseDown:
                case InputEventKind.MouseUp:
                case InputEventKind.MouseDoubleClick:
                case InputEventKind.MouseWheel:
                    this.DispatchMouseEvent(container, eventKind);
                    break;
            }
        }

        /// <summary>
        /// Determine the kind of the mouse event and interaction target.
        /// </summary>
        /// <param name="container">The received message.</param>
        /// <param name="eventKind">The type of the mouse input.</param>
        void DispatchMouseEvent(DataContainer container, InputEventKind eventKind)
        {
            var monitor = (ComponentType)container.Param2;

            HasUI ui = this.GetViewer(monitor);
            // Events for component types without a viewer are ignored.
            if (ui == null)
            {
                return;
            }

            MouseButtons button;
            ModifierKeys modifierKeys;
            Point point;
            int delta;

            this.ReadMouseEventArgs(container, out button, out modifierKeys, out point, out delta);

            switch (eventKind)
            {
                case InputEventKind.MouseDown:
                    ui.MouseDown(point, button, modifierKeys);
                    break;

                case InputEventKind.MouseMove:
                    ui.MouseMove(point, button, modifierKeys);
                    break;

                case InputEventKind.MouseUp:
                    ui.MouseUp(point, button, modifierKeys);
                    break;

                case InputEventKind.MouseDoubleClick:
                    ui.MouseDoubleClick(point, button, modifierKeys);
                    break;

                case InputEventKind.MouseWheel:
                    // Wheel events are passed without a button.
                    ui.MouseWheel(point, delta, MouseButtons.None, modifierKeys);
                    break;
            }
        }

        /// <summary>
        /// Scrolls the TextView horizontally to a specified position.
        /// </summary>
        /// <param name="position">The position in pixel</param>
        void ScrollViewHorizontally(int position)
        {
            // A zero width would divide by zero in the ratio below, so the call is ignored until a
            // size is known.
            if (this.viewSize.Width == 0)
            {
                return;
            }

            /// remove the view padding
            int maximumScrollAmount = this.viewSize.Width - PixelsToTwips((int)Math.Round(this.TextView.View.Size.Width / defaultZoom), this.TextView.View.ZoomFactor);
            // The client position is shifted by the scroll padding before taking its share of the
            // view width, and the padding is subtracted again afterwards so a position of zero
            // maps back to the padded left edge.
            double ratio = ((double)position + this.TextView.View.ScrollPadding) / this.viewSize.Width;
            
            this.TextView.View.Location = new Point((int)Math.Round(ratio * maximumScrollAmount) - this.TextView.View.ScrollPadding, this.TextView.View.Location.Y);
            this.SendTextViewLocation();
        }

        /// <summary>
        /// Scrolls the TextView vertically to a specified position.
        /// </summary>
        /// <param name="position">The position in pixel.</param>
        void ScrollViewVertically(int position)
        {
            // A zero height would divide by zero in the ratio below, so the call is ignored until
            // a size is known.
            if (this.viewSize.Height == 0)
            {
                return;
            }

            // The scrollable range is the document height minus the visible height; for example, a
            // view 10000 twips tall with 4000 twips visible leaves 6000 twips to scroll.
            int maximumScrollAmount = this.viewSize.Height - PixelsToTwips((int)Math.Round(this.TextView.View.Size.Height / defaultZoom), this.TextView.View.ZoomFactor);
            // Unlike the horizontal case, no scroll padding is added, so the ratio is the plain
            // share of the view height.
            double ratio = ((double)position) / this.viewSize.Height;

            // A ratio of 0.5 over a 6000 twip range places the top edge at 3000 twips; the
            // horizontal location is kept.
            this.TextView.View.Location = new Point(this.TextView.View.Location.X, (int)Math.Round(ratio * maximumScrollAmount));
            this.SendTextViewLocation();
        }

        /// <summary>
        /// Scrolls the TextView horizontally and vertically by a specified amount.
        /// </summary>
        /// <param name="horizontalAmount">The amount to scroll horizontally.</param>
        /// <param name="verticalAmount">The amount to scroll vertically.</param>
        void ScrollViewBy(int horizontalAmount, int verticalAmount)
        {
            Point newLocation = new Point(this.TextView.View.Location.X + horizontalAmount, this.TextView.View.Location.Y + verticalAmount);
            this.TextView.View.Location = newLocation;
            this.SendTextViewLocation();
        }

        /// <summary>
        /// Passes a keyboard event to the open dialog or the text view.
        /// </summary>
        /// <param name="container">The received message.</param>
        /// <param name="eventKind">The type of the keyboard event.</param>
        void HandleKeyMessage(DataContainer container, InputEventKind eventKind)
        {
            ModifierKeys modifierKeys;
            int keyCode;
            // An open dialog takes all keyboard input away from the text view.
            HasUI ui = this.activeDialog == null ? this.viewport : this.activeDialog.UI;

            keyCode = ReadKeyCode(container, out modifierKeys);
            DispatchKey(eventKind, modifierKeys, keyCode, ui);

            /// if the pressed key is BACKSPACE, TAB or ENTER then
            /// imitate a character press
            if (eventKind == InputEventKind.KeyDown)
            {
                switch ((Keys)keyCode)
                {
                    case Keys.Back:
                    case Keys.Tab:
                    case Keys.Return:
                        // The client sends no key press for these keys, so one is dispatched after
                        // the key down to let the view insert the character.
                        DispatchKey(InputEventKind.KeyPress, modifierKeys, keyCode, ui);
                        break;
                }
            }
        }

        /// <summary>
        /// Routes a client message with viewer bounds to the matching handler.
        /// </summary>
        /// <param name="container">The received message.</param>
        void RouteClientMessage(DataContainer container)
        {
            // The message data is UTF-8 JSON.
            string json = Encoding.UTF8.GetString(container.Data);

            switch ((ClientMessageKind)container.Param1)
            {
                case ClientMessageKind.ViewerBounds:
                    this.ApplyViewerLayouts(json);
                    break;

                case ClientMessageKind.TrackChangesBounds:
                    this.ApplyTrackChangesMessage(json);
                    break;
            }
        }

        #region locals
        /// <summary>
        /// Handles client's JSON representing the display bounds of the viewers.
        /// </summary>
        /// <param name="jsonBoundsInfo">The bounds of the viewers as JSON.</param>
        void ApplyViewerLayouts(string jsonBoundsInfo)
        {
            try
            {
                var jBounds = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(jsonBoundsInfo);
                
                // Unknown keys are skipped; a malformed entry stops the loop and is logged, so
                // earlier viewers keep their new bounds.
                foreach (var key in jBounds)
                {
                    switch (key.Key)
                    {
                        case "textViewerInfo":
                            this.ApplyTextViewLayout((Dictionary<string, object>)jBounds["textViewerInfo"]);
                            break;

                        case "horRulerInfo":
                            this.ApplyHorRulerLayout((Dictionary<string, object>)jBounds["horRulerInfo"]);
                            break;

                        case "vertRulerInfo":
                            this.ApplyVertRulerLayout((Dictionary<string, object>)jBounds["vertRulerInfo"]);
                            break;

                        case "statusBarInfo":
                            this.ApplyStatusBarLayout((Dictionary<string, object>)jBounds["statusBarInfo"]);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                SendConsoleLog(ex.Message, ConsoleMessageLevel.Error, this);
            }
        }

        /// <summary>
        /// Processes client's JSON representing the display bounds of the comments (track changes) view.
        /// </summary>
        /// <param name="jsonBoundsInfo">The bounds of the track changes viewer as JSON.</param>
        void ApplyTrackChangesMessage(string jsonBoundsInfo)
        {
            try
            {
                var jBounds = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(jsonBoundsInfo);

                foreach (var key in jBounds)
                {
                    if (key.Key == "trackChangesViewerInfo")
                    {
                        this.ApplyTrackChangesLayout((Dictionary<string, object>)jBounds["trackChangesViewerInfo"]);
                    }
                }
            }
            catch (Exception ex)
            {
                SendConsoleLog(ex.Message, ConsoleMessageLevel.Error, this);
            }
        }

        /// <summary>
        /// Sets or updates location and size of the vertical ruler.
        /// </summary>
        /// <param name="jsonVertRulerInfo">The bounds of the vertical ruler.</param>
        void ApplyVertRulerLayout(Dictionary<string, object> jsonVertRulerInfo)
        {
            if (this.verticalRuler == null)
            {
                return;
            }

            try
            {
                // A hidden ruler keeps its last location and size.
                if (!(bool)jsonVertRulerInfo["visible"])
                {
                    return;
                }

                var vertRulerLoc = this.ReadPoint((Dictionary<string, object>)jsonVertRulerInfo["location"], defaultZoom);
                var vertRulerSize = this.ReadSize((Dictionary<string, object>)jsonVertRulerInfo["size"], defaultZoom);

                this.verticalRuler.Location = vertRulerLoc;
                this.verticalRuler.View.Size = vertRulerSize;
            }
            catch (Exception ex)
            {
                SendConsoleLog(ex.Message, ConsoleMessageLevel.Error, this);
            }
        }
 
        /// <summary>
        /// Sets or updates location and size of the horizontal ruler.
        /// </summary>
        /// <param name="jsonHorRulerInfo">The bounds of the horizontal ruler.</param>
        void ApplyHorRulerLayout(Dictionary<string, object> jsonHorRulerInfo)
        {
            if (this.horizontalRuler == null)
            {
                return;
            }

            try
            {
                if (!(bool)jsonHorRulerInfo["visible"])
                {
                    return;
                }

                var horRulerLoc = this.ReadPoint((Dictionary<string, object>)jsonHorRulerInfo["location"], defaultZoom);
                var horRulerSize = this.ReadSize((Dictionary<string, object>)jsonHorRulerInfo["size"], defaultZoom);

                this.horizontalRuler.Location = horRulerLoc;
                this.horizontalRuler.View.Size = horRulerSize;
            }
            catch (Exception ex)
            {
                SendConsoleLog(ex.Message, ConsoleMessageLevel.Error, this);
            }
        }

        /// <summary>
        /// Sets or updates location and size of the text viewer.
        /// </summary>
        /// <param name="jsonTextViewerInfo">The bounds of the text viewer.</param>
        void ApplyTextViewLayout(Dictionary<string, object> jsonTextViewerInfo)
        {
            if (this.textViewGenerator == null)
            {
                return;
            }

            try
            {
                var textViewerLoc = this.ReadPoint((Dictionary<string, object>)jsonTextViewerInfo["location"], defaultZoom);
                var textViewerSize = this.ReadSize((Dictionary<string, object>)jsonTextViewerInfo["size"], defaultZoom);

                this.textViewGenerator.Location = textViewerLoc;
                this.textViewGenerator.View.Size = textViewerSize;
            }
            catch (Exception ex)
            {
                SendConsoleLog(ex.Message, ConsoleMessageLevel.Error, this);
            }
        }

        /// <summary>
        /// Sets or updates location and size of the status bar.
        /// </summary>
        /// <param name="jsonStatusBarInfo">The bounds of the status bar.</param>
        void ApplyStatusBarLayout(Dictionary<string, object> jsonStatusBarInfo)
        {
            if (this.statusBarGenerator == null)
            {
                return;
            }

            try
            {
                // A hidden status bar is still laid out once while the active flag is set, and the
                // flag is cleared so later hidden updates are skipped.
                if (!(bool)jsonStatusBarInfo["visible"] && !this.isActive)
                {
                    return;
                }

                this.isActive = false;

                var statusbarLoc = this.ReadPoint((Dictionary<string, object>)jsonStatusBarInfo["location"], defaultZoom);
                var statusbarSize = this.ReadSize((Dictionary<string, object>)jsonStatusBarInfo["size"], defaultZoom);

                this.statusBarGenerator.Location = statusbarLoc;
                this.statusBarGenerator.View.Size = statusbarSize;

                // The fade in command is sent only once, after the first status bar layout.
                if (!this.fadeInSent)
                {
                    this.SendCommand(ServerCommand.FadeInViewers);
                    this.fadeInSent = true;
                }
            }
            catch (Exception ex)
            {
                SendConsoleLog(ex.Message, ConsoleMessageLevel.Error, this);
            }
        }

        /// <summary>
        /// Sets or updates location and size of the track changes view.
        /// </summary>
        /// <param name="jsonCommentsInfo">The bounds of the track changes viewer.</param>
        void ApplyTrackChangesLayout(Dictionary<string, object> jsonCommentsInfo)
        {
            if (this.trackChangesViewer == null)
            {
                return;
            }

            try
            {
                var wbCommentsLoc = this.ReadPoint((Dictionary<string, object>)jsonCommentsInfo["location"], defaultZoom);
                var wbCommentsSize = this.ReadSize((Dictionary<string, object>)jsonCommentsInfo["size"], defaultZoom);
                
	            this.trackChangesViewer.ViewLocation = wbCommentsLoc;
	            this.trackChangesViewer.ViewSize = wbCommentsSize;
            }
            catch (Exception ex)
            {
                SendConsoleLog(ex.Message, ConsoleMessageLevel.Error, this);
            }
        }
        #endregion locals

        #region component_state

        /// <summary>
        /// Sets the activation state of the text view or the open dialog.
        /// </summary>
        /// <param name="mComponent">The component to change.</param>
        /// <param name="state">The new activation state.</param>
        void SetComponentActivation(ComponentType mComponent, ActivationState state)
        {
            switch (mComponent)
            {
                case ComponentType.TextView:
                    // Activation requests arriving before the text view exists are ignored.
                    if (this.textViewGenerator != null)
                    {
                        this.ViewActivation = state;
                    }
                    break;

                case ComponentType.TxDialog:

                    if (this.activeDialog != null)
                    {
                        this.activeDialog.ActivationState = state;
                    }
                    break;
            }
        }
        #endregion component_state

        #region transform_events

        /// <summary>
        /// Parses a mouse event from a JSON payload.
        /// </summary>
        /// <param name="container">The received message.</param>
        /// <param name="button">set to the mouse button associated with the event.</param>
        /// <param name="modifierKeys">set to modifier key(s) associated with the event.</param>
        /// <param name="point">set to the position of the event.</param>
        /// <param name="delta">set to the how far the scroll wheel turns.</param>
        void ReadMouseEventArgs(DataContainer container, out MouseButtons button, out ModifierKeys modifierKeys, out Point point, out int delta)
        {
            button = MouseButtons.None;
            modifierKeys = ModifierKeys.None;
            point = new Point();
            delta = 0;

            // Only component events carry mouse data; others leave all outputs at their defaults.
            if (container.Command != ServerCommand.ComponentEvent)
                return;

            try
            {
                var str = Encoding.UTF8.GetString(container.Data);
                var dictionary = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(str);

                if (dictionary.ContainsKey("mousePos"))
                {
                    point = this.ReadPoint((Dictionary<string, object>)dictionary["mousePos"]);
                }

                if (dictionary.ContainsKey("delta"))
                {
                    // These casts throw if the JSON value is not an int, and the exception is
                    // logged, so values read before the failure are kept while later ones keep
                    // their defaults.
                    delta = (int)dictionary["delta"];
                }

                if (dictionary.ContainsKey("modifierKeys"))
                {
                    modifierKeys = (ModifierKeys)dictionary["modifierKeys"];
                }
                
                if (dictionary.ContainsKey("buttons"))
                {
                    button = (MouseButtons)dictionary["buttons"];
                }
                else
                {
                    // Without a buttons entry the event counts as a left button event.
                    button = MouseButtons.Left;
                }
            }
            catch (Exception e)
            {
                SendConsoleLog(e.Message, ConsoleMessageLevel.Error, this);
            }
        }
        #endregion transform_events

        /// <summary>
        /// Reads the key code and the modifier keys from the JSON payload.
        /// </summary>
        /// <param name="container">The received message.</param>
        /// <param name="modifierKeys">Set to the modifier keys provided by the JSON payload.</param>
        /// <returns>The key code on success, otherwise 0.</returns>
        internal static int ReadKeyCode(DataContainer container, out ModifierKeys modifierKeys)
        {
            // A new serializer is created per call because this method is static.
            var jSert = new JavaScriptSerializer();
            int keyData = 0;
            modifierKeys = ModifierKeys.None;

            var jsonReceived = Encoding.UTF8.GetString(container.Data);
            try
            {
                var initialObj = (Dictionary<string, object>)jSert.DeserializeObject(jsonReceived);
                keyData = ReadKeyFromPayload(initialObj);

                if (initialObj.ContainsKey("modifierKeys"))
                {
                    modifierKeys = (ModifierKeys)initialObj["modifierKeys"];
                }
            }
            catch
            {
                // Do nothing.
            }

            return keyData;
        }

        /// <summary>
        /// Creates a Size from JSON.
        /// </summary>
        /// <param name="sizeJson">A dictionary object following width and height keys
        /// is expected.</param>
        /// <param name="resolutionFactor">The greater this value, the higher the unit count of the size.</param>
        /// <returns>The size read from the dictionary.</returns>
        Size ReadSize(Dictionary<string, object> sizeJson, double resolutionFactor = 1)
        {
            Size sizeFromJson = new Size();

            try
            {
                // The JSON serializer returns decimals for numbers with a fraction and ints
                // otherwise, so both are handled; fractions are truncated.
                if (sizeJson["Width"].GetType() == typeof(decimal))
                {
                    sizeFromJson.Width = (int)Convert.ToDouble((decimal)sizeJson["Width"]);
                }
                else
                {
                    sizeFromJson.Width = (int)sizeJson["Width"];
                }

                if (sizeJson["Height"].GetType() == typeof(decimal))
                {
                    sizeFromJson.Height = (int)Convert.ToDouble((decimal)sizeJson["Height"]);
                }
                else
                {
                    sizeFromJson.Height = (int)sizeJson["Height"];
                }

                // The scaling rounds to the nearest unit; for example, a width of 150 with a
                // factor of 1.5 becomes 225.
                if (resolutionFactor != 1)
                {
                    sizeFromJson.Width = (int)Math.Round(sizeFromJson.Width * resolutionFactor);
                    sizeFromJson.Height = (int)Math.Round(sizeFromJson.Height * resolutionFactor);
                }
            }
            catch (Exception e)
            {
                SendConsoleLog("TXWrapper.SizeFromJSON(): " + e.Message, ConsoleMessageLevel.Error, this);
            }

            return sizeFromJson;
        }

        /// <summary>
        /// Creates a Point from JSON.
        /// </summary>
        /// <param name="pointJson">A dictionary object following x and y keys
        /// is expected.</param>
        /// <param name="resolutionFactor">The greater this value, the higher the unit count of the point.</param>
        /// <returns>The point read from the dictionary.</returns>
        Point ReadPoint(Dictionary<string, object> pointJson, double resolutionFactor = 1)
        {
            Point pointFromJson = new Point();

            try
            {
                // The JSON serializer returns decimals for numbers with a fraction and ints
                // otherwise, so both are handled; fractions are truncated.
                pointFromJson.X = (int)Convert.ToDouble(pointJson["X"]);
                pointFromJson.Y = (int)Convert.ToDouble(pointJson["Y"]);

                if (resolutionFactor != 1)
                {
                    pointFromJson.X = (int)Math.Round(pointFromJson.X * resolutionFactor);
                    pointFromJson.Y = (int)Math.Round(pointFromJson.Y * resolutionFactor);
                }
            }
            catch (Exception e)
            {
                SendConsoleLog(e.Message, ConsoleMessageLevel.Error, this);
            }

            return pointFromJson;
        }

        #region get
        /// <summary>
        /// Returns the viewer which handles user input for a component type.
        /// </summary>
        /// <param name="ccompMonitor">A value associated with the object being asked for.</param>
        /// <returns>Object of the type that is requested if exists, otherwise null.</returns>
        HasUI GetViewer(ComponentType ccompMonitor)
        {
            switch (ccompMonitor)
            {
                case ComponentType.TextView:
                    return this.viewport;

                case ComponentType.HorRuler:
                    return this.horRulerViewer;

                case ComponentType.VertRuler:
                    // The vertical ruler component type routes to the bookmarks panel and the
                    // status bar to the navigation panel.
                    return this.bookmarksPanel;

                case ComponentType.StatusBar:
                    return this.navigationPanel;

                case ComponentType.TrackChangesView:
                    return this.trackChangesViewer;
            
                case ComponentType.TxDialog:
                    // Without an open dialog, input for a dialog is dropped.
                    return this.activeDialog == null ? null : this.activeDialog.UI;
            }

            return null;
        }
        #endregion get

        #region find_process_type

        /// <summary>
        /// Passes a keyboard event to a component.
        /// </summary>
        /// <param name="cmd">The kind of the keyboard event.</param>
        /// <param name="modifierKeys">the modifier keys pressed.</param>
        /// <param name="keyData">the key pressed.</param>
        /// <param name="hasUI">The component receiving the event.</param>
        static void DispatchKey(InputEventKind cmd, ModifierKeys modifierKeys, int keyData, HasUI hasUI)
        {
            // A key code of zero means the payload could not be read, and negative codes are
            // dropped as well.
            if (keyData <= 0)
            {
                return;
            }

            switch (cmd)
            {
                case InputEventKind.KeyPress:
                    hasUI.KeyPress(keyData, modifierKeys);
                    break;

                case InputEventKind.KeyDown:
                    hasUI.KeyDown(keyData, modifierKeys);
                    break;

                case InputEventKind.KeyUp:
                    hasUI.KeyUp(keyData, modifierKeys);
                    break;
            }
        }
        #endregion find_process_type

        #region pick_from_dictionary
        /// <summary>
        /// Gets key code is as int value from the initial object.
        /// </summary>
        /// <param name="jsonObj">The dictionary provided by JSON payload.</param>
        /// <returns>Key representation integer on success, otherwise 0.</returns>
        static int ReadKeyFromPayload(Dictionary<string, object> jsonObj)
        {
            int keyData = 0;
            if (jsonObj.ContainsKey("key"))
            {
                try
                {
                    // This test works when the value is passed in int format.
                    if (jsonObj["key"] is int)
                    {
                        keyData = (int)jsonObj["key"];
                    }
                    else if (jsonObj["key"] is string)
                    {
                        var str = (string)jsonObj["key"];
                        // Confirm that there is at least one sent character.
                        if (str.Length > 0)
                        {
                            // For a string key only the first character is used as the key code;
                            // an empty string leaves it at zero.
                            keyData = str[0];
                        }
                    }
                }
                catch
                {
                    // Do nothing.
                }
            }
            return keyData;
        }
        #endregion pick_from_dictionary
        
        #region api_bindings
        /// <summary>
        /// Occurs when the current clipboard mode changes.
        /// </summary>
        internal event EventHandler ClipboardModeChanged
        {
            add
            {
                this.clipboardModeHandler += value;
            }

            remove
            {
                this.clipboardModeHandler -= value;
            }
        }

        /// <summary>
        /// Raises the <see cref="ClipboardModeChanged"/> event.
        /// </summary>
        void RaiseClipboardModeChanged()
        {
            // The handler is copied first so an unsubscribe on another thread cannot null it
            // between the check and the call.
            var handler = this.clipboardModeHandler;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the current clipboard mode.
        /// </summary>
        public ClipboardMode2 CurrentClipboardMode
        {
            get
            {
                return this.clipboardMode;
            }

            set
            {
                // The change event fires only on a real change, but the tracking state is applied
                // and the mode sent to the client on every set.
                var clipboardModeChanged = !(this.clipboardMode == value);
                this.clipboardMode = value;

                switch (this.clipboardMode)
                {
                    case ClipboardMode2.Idle:
                        this.TrackSelectionChange();
                        break;

                    // While the mode is Over, selection changes are not tracked; other modes leave
                    // tracking as it is.
                    case ClipboardMode2.Over:
                        this.StopSelectionTracking();
                        break;
                }

                if (clipboardModeChanged)
                {
                    this.RaiseClipboardModeChanged();
                }

                SendCommand(ServerCommand.ClipboardMode, (int)this.clipboardMode);
            }
        }

        /// <summary>
        /// Sets a value which indicates whether the selection is tracked for the clipboard.
        /// </summary>
        public bool ClipboardEnabled
        {
            set
            {
                if (!value)
                {
                    this.StopSelectionTracking();
                }
                else if (this.clipboardMode == ClipboardMode2.Idle)
                {
                    this.TrackSelectionChange();
                }
            }
        }

        /// <summary>
        /// Copies the selected part of the text view to the clipboard.
        /// </summary>
        internal void CopySelection()
        {
            this.ViewActivation = ActivationState.Activate;
            this.textViewGenerator.Copy();
        }

        /// <summary>
        /// Cuts the selected part of the text view to the clipboard.
        /// </summary>
        internal void CutSelection()
        {
            this.ViewActivation = ActivationState.Activate;
            this.textViewGenerator.Cut();
        }

        /// <summary>
        /// Pastes the content of the clipboard in the specified format
        /// at the current cursor position.
        /// </summary>
        /// <param name="clipboardDataType">The requested clipboard data type.</param>
        internal void PasteFormat(ClipboardFormat clipboardDataType)
        {
            this.ViewActivation = ActivationState.Activate;
            this.textViewGenerator.Paste(clipboardDataType);
        }
        #endregion api_bindings
    }
}
