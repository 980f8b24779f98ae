/*
 * Relays editor events to the client as named event commands, and serves client requests that
 * arrive as UTF-8 JSON: event subscription changes, remote member calls and text-field commands.
 * Event handlers send an event name plus serialized arguments, and catch their own exceptions so
 * nothing escapes to the code that raised the event. Text-field requests go through a shared
 * chain: the JSON becomes a dictionary, its "textField" entry becomes a SimpleTextField,
 * GetTextPart finds the text part from its type and index, and FindTextField finds the live field
 * by its start position. Most lookup failures become console messages for the client or local
 * console lines, not exceptions.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Frames;
using NorvoZo;
using NorvoZo.DataVisualization;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Adapters;
using NorvoZo.Web.Server.Process.Commands;

namespace App.Overlays
{

    internal partial class EditorBridge : CommandSender, IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        #region Event Handlers

        /// <summary>
        /// Every handler below follows this pattern: a fixed camelCase event name plus, where the
        /// arguments carry data, their Serialize() output, sent through SendObteZoEventCommand. Any
        /// exception is written to the console and swallowed, so a failed send never reaches the
        /// code that raised the event.
        /// </summary>
        void OnBarcodeCreated(object sender, BarcodeEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("barcodeCreated", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnBarcodeDeleted(object sender, BarcodeEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("barcodeDeleted", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnBarcodeDeselected(object sender, BarcodeEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("barcodeDeselected", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnBarcodeSelected(object sender, BarcodeEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("barcodeSelected", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnChanged(object sender, EventArgs e)
        {
            try
            {
                // Plain EventArgs carry no data, so only the event name is sent.
                SendObteZoEventCommand("changed");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnCannotTrackChange(object sender, CannotTrackChangeEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("cannotTrackChange", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnCharFormatChanged(object sender, EventArgs e)
        {
            try
            {
                SendObteZoEventCommand("charFormatChanged");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnChartCreated(object sender, ChartEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("chartCreated", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnChartDeleted(object sender, ChartEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("chartDeleted", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnChartDeselected(object sender, ChartEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("chartDeselected", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnChartSelected(object sender, ChartEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("chartSelected", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnCommentChanged(object sender, NorvoZo.CommentEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("commentChanged", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnCommentCreated(object sender, NorvoZo.CommentEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("commentCreated", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnCommentDeleted(object sender, NorvoZo.CommentEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("commentDeleted", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnCommentedTextEntered(object sender, NorvoZo.CommentEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("commentedTextEntered", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnCommentedTextLeft(object sender, NorvoZo.CommentEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("commentedTextLeft", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnCommentStateChanged(object sender, NorvoZo.CommentEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("commentStateChanged", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnDocumentLinkClicked(object sender, DocumentLinkEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("documentLinkClicked", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// The event name sent is "contentsReset", not the method name, so client code must listen
        /// for "contentsReset".
        /// </summary>
        void OnContentsReset2(object sender, EventArgs e)
        {
            try
            {
                SendObteZoEventCommand("contentsReset");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnParagraphFormatChanged(object sender, EventArgs e)
        {
            try
            {
                SendObteZoEventCommand("paragraphFormatChanged");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnPageFormatChanged(object sender, EventArgs e)
        {
            try
            {
                SendObteZoEventCommand("pageFormatChanged");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnMainTextActivated(object sender, EventArgs e)
        {
            try
            {
                SendObteZoEventCommand("mainTextActivated");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnTrackedChangeStateChanged(object sender, TrackedChangeEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("trackedChangeStateChanged", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnRemoveCombobox(object sender, EventArgs e)
        {
            try
            {
                SendObteZoEventCommand("removeCombobox");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnDrawingActivated(object sender, DrawingEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("drawingActivated", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnDocumentSizeChanged(object sender, DocumentSizeChangedEventArgs e)
        {
            try
            {
                // Unlike the other handlers, the payload is built here from the two dimensions
                // instead of a Serialize() call; a 800 by 600 change is sent as SizeValue(800,
                // 600), width first.
                var size = new SizeValue<int, int>(e.Width, e.Height);

                SendObteZoEventCommand("documentSizeChanged", size);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnDrawingSelected(object sender, DrawingEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("drawingSelected", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnDrawingDeselected(object sender, DrawingEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("drawingDeselected", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnDrawingDeleted(object sender, DrawingEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("drawingDeleted", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnDrawingDeactivated(object sender, DrawingEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("drawingDeactivated", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnDrawingCreated(object sender, DrawingEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("drawingCreated", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnTableOfContentsLeft(object sender, TableOfContentsEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("tableOfContentsLeft", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnTableOfContentsEntered(object sender, TableOfContentsEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("tableOfContentsEntered", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnTableOfContentsDeleted(object sender, TableOfContentsEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("tableOfContentsDeleted", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnTableOfContentsCreated(object sender, TableOfContentsEventArgs e)
        {
            try
            {
                SendObteZoEventCommand("tableOfContentsCreated", e.Serialize());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void OnInputParagraphChanged(object sender, EventArgs e)
        {
            try
            {
                SendObteZoEventCommand("inputParagraphChanged");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
        
        /// <summary>
        /// Param1 picks subscribe or unsubscribe, Param3 names the category the request belongs to,
        /// and Data holds the event or format name as UTF-8 text.
        /// </summary>
        private void DispatchMessage(DataContainer message)
        {
            try
            {
                var cmd = (MessageTarget)message.Param1;
                var data = Encoding.UTF8.GetString(message.Data);
                var source = (ObteZoEventCategory)message.Param3;
    
                // Only Attach and Detach are acted on; any other MessageTarget value falls through
                // and does nothing.
                switch (cmd)
                {
                    case MessageTarget.Attach:
                        RouteInputEvent(source, data);
                        break;
    
                    case MessageTarget.Detach:
                        RouteInputAction(source, data);
                        break;
                }
            }
            catch
            {
            }
        }
    
        /// <summary>
        /// Event-category names are passed on as raw text, while format-category names must parse
        /// into InputFormatEvent first.
        /// </summary>
        private void RouteInputEvent(ObteZoEventCategory source, string msg)
        {
            switch (source)
            {
                case ObteZoEventCategory.Event:
                    SubscribeToEvent(msg);
                    break;
    
                case ObteZoEventCategory.Format:
                    // Parsing ignores letter case, so a name differing from an enum member only in
                    // case still subscribes; a name matching no member is dropped without a
                    // message.
                    if (Enum.TryParse(msg, true, out InputFormatEvent result))
                        SubscribeFormatEvent(result);
                    break;
            }
        }
    
        /// <summary>
        /// Mirror of RouteInputEvent for detaching, with the same case-insensitive parse, so a name
        /// that subscribed will also unsubscribe.
        /// </summary>
        private void RouteInputAction(ObteZoEventCategory source, string msg)
        {
            switch (source)
            {
                case ObteZoEventCategory.Event:
                    DetachEvent(msg);
                    break;
    
                case ObteZoEventCategory.Format:
                    if (Enum.TryParse(msg, true, out InputFormatEvent result))
                        UnsubscribeFormatEvent(result);
                    break;
            }
        }

        /// <summary>
        /// Handles a remote member-call request from the client. The request holds a message UID
        /// and a call sequence of MemberInfo entries, which textViewAdapter runs in order. Exactly
        /// one AccessObteZoMember response goes back per request, and it carries either the
        /// result or an error message.
        /// </summary>
        private void ProcessAccessCall(byte[] data, CallDirection direction)
        {
            // The UID stays null if the request fails before it is read, and the response is then
            // sent with a null UID.
            string messageUid = null;
            // An empty error message marks success for the client; it is only replaced when one of
            // the catch blocks runs.
            string errorMessage = "";
            object returnObject = null;
            var parameters = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(Encoding.UTF8.GetString(data));

            try
            {
                messageUid = (string)parameters["messageUID"];
                // Each callSequence entry arrives as a loosely typed object and is converted to
                // MemberInfo individually; order is kept because textViewAdapter walks the
                // sequence step by step.
                List<MemberInfo> callSequence = ((object[])parameters["callSequence"]).Select(m => m_jsSerializer.ConvertToType<MemberInfo>(m)).ToList();
                object result = textViewAdapter.Call(callSequence, direction);
                // Adapter objects are reduced with PrepareForJsApi before sending, while any other
                // result, including null, is returned as-is.
                returnObject = ((result is ObteZoClassAdapter) ? ((ObteZoClassAdapter)result).PrepareForJsApi() : result);
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // Members invoked through reflection wrap their exceptions, so the inner message
                // is preferred because it describes the real failure rather than the invocation
                // wrapper.
                errorMessage = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }

            // This runs after both the success and failure paths: on failure returnObject is still
            // null and errorMessage holds the reason.
            SendAccessResponse(messageUid, returnObject, errorMessage);
        }

        private void SendAccessResponse(string messageUid, object returnObject, string errorMessage)
        {
            // Pairing the UID with the value lets the client match this response to the request it
            // sent.
            var response = new NamedValue<string, object>(messageUid, returnObject);
            SendCommandResponse(ServerCommand.AccessObteZoMember, response, errorMessage);
        }

        private void ProcessTextFieldCommand2(DataContainer message)
        {
            // Param1 selects the command; SetProperty also reads Param2 as the property, and the
            // Get commands read Param3 as a command id.
            var cmd = (TextFieldCommand)message.Param1;

            try
            {
                switch (cmd)
                {
                    case TextFieldCommand.GetAll:
                        GetAllTextFields(message);
                        break;

                    case TextFieldCommand.SetProperty:
                        string data = Encoding.UTF8.GetString(message.Data);
                        SetTextFieldProperty((TextFieldProperty)message.Param2, data);
                        break;

                    case TextFieldCommand.GetItem:
                        GetTextFieldItem(message);
                        break;

                    case TextFieldCommand.Add:
                        AddTextField(message);
                        break;

                    case TextFieldCommand.Remove:
                        RemoveTextField(message);
                        break;

                    case TextFieldCommand.ShowDialog:
                        ShowTextFieldDialog(message);
                        break;

                    default:
                        Console.WriteLine("ProcessTextFieldCommand(): Unknown command \"" + cmd.ToString() + "\".");
                        break;
                }
            }
            catch (IndexOutOfRangeException)
            {
                SendConsoleLog("Either the field or the text part the field is excpected to be in does not exist any more. Try refreshing your local field collection by calling NorvoZo.getTextFields() again.", ConsoleMessageLevel.Error, this);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a bad cast of client JSON, reaches the client as its
                // exception message.
                SendConsoleLog(ex.Message, ConsoleMessageLevel.Error, this);
            }
        }

        private void GetAllTextFields(DataContainer message)
        {
            TextPartKind tp;
            int subIndex;
            // The command id is echoed back in the response so the client can pair it with its
            // request.
            int commandId = message.Param3;
            // When the data is missing or unparsable, tp and subIndex keep the defaults Body and
            // -1, and those are what GetTextPart receives.
            bool success = TryParseTextPartInfo(message.Data, out tp, out subIndex);
            var txTextPart = GetTextPart(tp, subIndex);

            // Converted by ProcessTextFieldCommand2 into the stale-data console message.
            if (txTextPart == null)
                throw new IndexOutOfRangeException();
    
            // Each field is wrapped together with its text part type and index, so the client can
            // later address the same field in Set, Remove and ShowDialog requests.
            var fields = from field in txTextPart.GetTextFieldArray()
                         select new SimpleTextField(field, tp, subIndex);
    
            // A text part with no fields yields an empty array, not an error.
            var textFields = new CommandPayload2<TextFieldCommand, object[]>(TextFieldCommand.GetAll, fields.Select(f => f.GetValues()).ToArray<object>());
    
            SendCommandResponse(message.Command, textFields, "", commandId);
        }

        private void SetTextFieldProperty(TextFieldProperty property, string jsonValue)
        {
            switch (property)
            {
                case TextFieldProperty.Text:
                    SetTextFieldText(jsonValue);
                    break;
    
                case TextFieldProperty.Parameters:
                    SetApplicationFieldParameters(jsonValue);
                    break;
    
                case TextFieldProperty.Name:
                    SetTextFieldName(jsonValue);
                    break;
    
                case TextFieldProperty.TypeName:
                    SetApplicationFieldTypeName(jsonValue);
                    break;
    
                case TextFieldProperty.ID:
                    SetTextFieldId(jsonValue);
                    break;
    
                case TextFieldProperty.DoubledInputPosition:
                    SetTextFieldDoubledInputPosition(jsonValue);
                    break;
    
                case TextFieldProperty.ShowActivated:
                    SetTextFieldHighlightMode(jsonValue);
                    break;
    
                case TextFieldProperty.IsSpellCheckingEnabled:
                    SetTextFieldSpellChecking(jsonValue);
                    break;
    
                case TextFieldProperty.Editable:
                    SetTextFieldEditable(jsonValue);
                    break;
    
                case TextFieldProperty.Deleteable:
                    SetTextFieldDeleteable(jsonValue);
                    break;
    
                default:
                    Console.WriteLine("TextField_SetProperty(): Unknown property \"" + property.ToString() + "\".");
                    break;
            }
        }

        /// <summary>
        /// Each property setter in this group passes a lambda to the shared lookup chain; the
        /// lambda copies one value from the client's field data onto the live field, and runs only
        /// if that field was found.
        /// </summary>
        void SetTextFieldText(string jsonValue)
        {
            ExecuteOnTextFieldFromJsonString(jsonValue, 
                (field, textField) => 
                { textField.Text = field.Text; });
        }

        private void GetTextFieldItem(DataContainer message)
        {
            int commandId = message.Param3;
            TextPartKind tp;
            int subIndex;
            bool success = TryParseTextPartInfo(message.Data, out tp, out subIndex);
            var txTextPart = GetTextPart(tp, subIndex);
            if (txTextPart == null)
                throw new IndexOutOfRangeException();

            // The text-field collection is tried first; the application-field collection is
            // consulted only when that yields null.
            var field = txTextPart.TextFields.GetItem();

            if (field == null)
                field = txTextPart.ApplicationFields.GetItem();
    
            // The response reuses the GetAll tag and holds zero or one field, so the client can
            // parse it the same way as a full listing.
            var textFields = new CommandPayload2<TextFieldCommand, object[]>(
                TextFieldCommand.GetAll,
                (field != null) 
                    ? new object[] { new SimpleTextField(field, tp, subIndex).GetValues() } 
                    : new object[0]);
    
            SendCommandResponse(message.Command, textFields, "", commandId);
        }

        private void AddTextField(DataContainer message)
        {
            // The whole message is one JSON object; the field description sits under its
            // "textField" key.
            string fieldData = Encoding.UTF8.GetString(message.Data);
            SimpleTextField field;
            IFormattedText textPart;

            // Returns without a reply when the "textField" key is missing or the text part can't
            // be found; the latter case sends a console message first.
            if (!TryGetFieldAndTextPart2(fieldData, out field, out textPart))
                return;

            // FieldType decides which collection receives the new field; any other type adds
            // nothing.
            switch (field.FieldType)
            {
                case SimpleTextField.TextFieldType.TextField:
                    AddTextFieldToText(textPart, field);
                    break;

                case SimpleTextField.TextFieldType.ApplicationField:
                    AddApplicationField(textPart, field);
                    break;
            }
        }

        private void AddTextFieldToText(IFormattedText textPart, SimpleTextField field)
        {
            // All flags come from the client's field data; the single ShowActivated flag maps to
            // HighlightMode.Activated when true and HighlightMode.Never when false.
            var textField = new NorvoZo.TextField(field.Text) {
                Deleteable = field.Deleteable,
                DoubledInputPosition = field.DoubledInputPosition,
                Editable = field.Editable,
                ID = field.ID,
                IsSpellCheckingEnabled = field.IsSpellCheckingEnabled,
                HighlightMode = field.ShowActivated ? HighlightMode.Activated : HighlightMode.Never
            };
            // The name is applied through SetName after construction, not in the initializer.
            textField.SetName(field.Name);
           
            textPart.TextFields.Add(textField);
        }

        private void AddApplicationField(IFormattedText textPart, SimpleTextField field)
        {
            // The format is fixed to MSWord; only the type name, text and parameters come from the
            // client.
            var textField = new NorvoZo.ApplicationField(ApplicationFieldFormat.MSWord, 
                                                              field.TypeName, field.Text, field.Parameters) {
                Deleteable = field.Deleteable,
                DoubledInputPosition = field.DoubledInputPosition,
                Editable = field.Editable,
                ID = field.ID,
                IsSpellCheckingEnabled = field.IsSpellCheckingEnabled,
                HighlightMode = field.ShowActivated ? HighlightMode.Activated : HighlightMode.Never
            };
            textField.SetName(field.Name);
   
            textPart.ApplicationFields.Add(textField);
        }

        private void RemoveTextField(DataContainer message)
        {
            string data = Encoding.UTF8.GetString(message.Data);
            SimpleTextField field;
            IFormattedText textPart;

            if (!TryGetFieldAndTextPart2(data, out field, out textPart))
                return;

            // The JSON is parsed a second time because keepText sits next to "textField" at the
            // top level; a missing key or a non-boolean value throws and ends up as a console
            // message via ProcessTextFieldCommand2.
            var keepText = (bool)((Dictionary<string, object>)m_jsSerializer.DeserializeObject(data))["keepText"];
            // The live field is located by its start position alone, so the client's Start must
            // match the document's current layout.
            var txField = FindTextField(field, textPart);

            // Converted by ProcessTextFieldCommand2 into the stale-data console message.
            if (txField == null)
                throw new IndexOutOfRangeException();

            switch (field.FieldType)
            {
                case SimpleTextField.TextFieldType.TextField:
                    // keepText is passed on to Remove unchanged, for both text fields and
                    // application fields.
                    textPart.TextFields.Remove(txField, keepText);
                    break;

                case SimpleTextField.TextFieldType.ApplicationField:
                    textPart.ApplicationFields.Remove(txField as NorvoZo.ApplicationField, keepText);
                    break;
            }
        }

        private void ShowTextFieldDialog(DataContainer message)
        {
            string data = Encoding.UTF8.GetString(message.Data);
            SimpleTextField field;
            IFormattedText textPart;

            if (!TryGetFieldAndTextPart2(data, out field, out textPart))
                return;

            // Located by start position, as in RemoveTextField.
            var txField = FindTextField(field, textPart);

            if (txField == null)
                throw new IndexOutOfRangeException();

            var appField = txField as NorvoZo.ApplicationField;

            // Fields without a dialog are answered with an error console message and no dialog
            // request.
            if (!appField.HasDialog())
            {
                SendConsoleLog("This type of text field does not have a dialog.", ConsoleMessageLevel.Error, this);
                return;
            }

            // The request carries both the field's current details and the client's view of the
            // field, so the dialog result can be matched to this field.
            var updatedFieldData = new DialogRequest<object, object>(appField.GetDetails(), field.GetValues());

            // Sent as a new command rather than a command response, so no command id is attached.
            SendCommand(ServerCommand.ShowFieldDialog, updatedFieldData);
        }
        
        /// <summary>
        /// Parameters exist only on application fields, so this goes through the application-field
        /// variant, which skips plain text fields.
        /// </summary>
        void SetApplicationFieldParameters(string jsonValue)
        {
            ExecuteOnApplicationFieldFromJsonString(jsonValue, 
                (field, appField) => 
                { appField.Parameters = field.Parameters; });
        }

        void SetTextFieldName(string jsonValue)
        {
            ExecuteOnTextFieldFromJsonString(jsonValue,
                (field, textField) =>
                { textField.SetName(field.Name); });
        }

        /// <summary>
        /// Also application-field only, for the same reason as the parameters setter.
        /// </summary>
        void SetApplicationFieldTypeName(string jsonValue)
        {
            ExecuteOnApplicationFieldFromJsonString(jsonValue,
                (field, appField) =>
                { appField.TypeName = field.TypeName; });
        }

        void SetTextFieldId(string jsonValue)
        {
            ExecuteOnTextFieldFromJsonString(jsonValue,
                (field, textField) =>
                {
                    // An exception thrown while assigning the ID is caught here and sent to the
                    // client as a console message, so it does not become a generic error in
                    // ProcessTextFieldCommand2.
                    try
                    {
                        textField.ID = field.ID;
                    }
                    catch (Exception e)
                    {
                        SendConsoleLog(e.Message, ConsoleMessageLevel.Error, this);
                    }
                });
        }

        void SetTextFieldDeleteable(string jsonValue)
        {
            ExecuteOnTextFieldFromJsonString(jsonValue,
                (field, textField) =>
                { textField.Deleteable = field.Deleteable; });
        }

        void SetTextFieldEditable(string jsonValue)
        {
            ExecuteOnTextFieldFromJsonString(jsonValue,
                (field, textField) =>
                { textField.Editable = field.Editable; });
        }

        void SetTextFieldSpellChecking(string jsonValue)
        {
            ExecuteOnTextFieldFromJsonString(jsonValue,
                (field, textField) =>
                { textField.IsSpellCheckingEnabled = field.IsSpellCheckingEnabled; });
        }

        void SetTextFieldHighlightMode(string jsonValue)
        {
            ExecuteOnTextFieldFromJsonString(jsonValue,
                (field, textField) =>
                { textField.HighlightMode = field.ShowActivated ? HighlightMode.Activated : HighlightMode.Never; });
        }

        void SetTextFieldDoubledInputPosition(string jsonValue)
        {
            ExecuteOnTextFieldFromJsonString(jsonValue, 
                (field, textField) => 
                {
                    textField.DoubledInputPosition = field.DoubledInputPosition;
                 });
        }
        #endregion
    
        #region Helper Methods

        private bool TryGetFieldAndTextPart2(string data, out SimpleTextField field, out IFormattedText textPart)
        {
            field = null;
            textPart = null;

            // The top-level JSON object must deserialize to a dictionary; the field description is
            // read from it by the next call.
            var fieldData = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(data);

            return TryGetFieldAndTextPartFromData(fieldData, out field, out textPart);
        }

        bool TryGetFieldAndTextPartFromData(Dictionary<string, object> parameters, out SimpleTextField field, out IFormattedText textPart)
        {
            field = null;
            textPart = null;
            
            try
            {
                // Only a missing "textField" key is caught here; a value of the wrong type throws
                // InvalidCastException to the caller.
                field = new SimpleTextField((Dictionary<string, object>)parameters["textField"]);
            }
            catch (KeyNotFoundException)
            {
                Console.WriteLine("KeyNotFoundException in TryGetFieldAndTextPart(). The received field data is corrupted.");
                return false;
            }

            // The text part is resolved from the type and index stored in the field data itself.
            return TryGetTextPart(field, out textPart);
        }

        bool TryGetTextPart(SimpleTextField field, out IFormattedText textPart)
        {
            textPart = null;
            // GetTextPart returning null means the text part with this type and index does not
            // exist.
            textPart = GetTextPart(field.TextPartType, field.TextPartIndex);
            
            if (textPart == null)
            {
                // Only the default message of a new IndexOutOfRangeException is sent, with no
                // detail on which text part was requested.
                SendConsoleLog(new IndexOutOfRangeException().Message, ConsoleMessageLevel.Error, this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Combines both lookups: field data, then its text part, then the live field at the
        /// field's start position. Returns false whenever any step fails, after logging.
        /// </summary>
        bool TryParseTextFieldInfo(Dictionary<string, object> parameters, out SimpleTextField field, out TextField txField)
        {
            field = null;
            txField = null;

            try
            {
                IFormattedText textPart = null;

                if (!TryGetFieldAndTextPartFromData(parameters, out field, out textPart))
                    return false;
                
                txField = FindTextField(field, textPart);
                if (txField == null)
                {
                    // A missing field is reported to the client but not thrown, unlike
                    // RemoveTextField, which throws.
                    SendConsoleLog(new IndexOutOfRangeException().Message, ConsoleMessageLevel.Error, this);
                    return false;
                }
            }
            catch (InvalidCastException ce)
            {
                Console.WriteLine("InvalidCastException in ParseTextFieldInfo(): " + ce.Message);
                return false;
            }
            catch (KeyNotFoundException ke)
            {
                Console.WriteLine("KeyNotFoundException in ParseTextFieldInfo(): " + ke.Message);
                return false;
            }

            return true;
        }

        private void ExecuteOnTextFieldFromJsonString(string jsonValue, Action<SimpleTextField, NorvoZo.TextField> todo)
        {
            // Unlike the lookup chain, this cast and the deserialization are unguarded, so a
            // non-object JSON value throws to ProcessTextFieldCommand2.
            var fieldData = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(jsonValue);

            ExecuteOnTextFieldFromJsonObject(fieldData, todo);
        }

        private void ExecuteOnTextFieldFromJsonObject(Dictionary<string, object> jsonObject, Action<SimpleTextField, NorvoZo.TextField> todo)
        { 
            SimpleTextField field;
            TextField textField;

            // When the lookup fails, the action is skipped entirely and nothing is changed.
            if (!TryParseTextFieldInfo(jsonObject, out field, out textField))
                return;

            todo.Invoke(field, textField);
        }

        private void ExecuteOnApplicationFieldFromJsonString(string jsonValue, Action<SimpleTextField, NorvoZo.ApplicationField> todo)
        {
            var fieldData = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(jsonValue);

            UpdateApplicationFieldFromData(fieldData, todo);
        }

        private void UpdateApplicationFieldFromData(Dictionary<string, object> jsonObject, Action<SimpleTextField, NorvoZo.ApplicationField> todo)
        {
            // Reuses the text-field lookup and adds a type check before the application-field
            // action.
            ExecuteOnTextFieldFromJsonObject(jsonObject, (field, textField) => 
            {
                // Plain text fields fail this cast; they get a console line and the action is not
                // run.
                var appField = textField as NorvoZo.ApplicationField;
                if (appField == null)
                {
                    Console.WriteLine("Text field is not of type \"APPLICATIONFIELD\".", ConsoleMessageLevel.Error, this);
                    return;
                }

                todo.Invoke(field, appField);
            });
        }

        NorvoZo.TextField FindTextField(SimpleTextField field, IFormattedText textPart)
        {
            return FindTextFieldAt(field.Start, textPart);
        }

        NorvoZo.TextField FindTextFieldAt(int start, IFormattedText textPart)
        {
            int pos = start;
            // Only an exact start match counts: a request with start 42 finds a field starting at
            // 42 but not one starting at 41. The first match in array order is returned, and null
            // when none matches.
            NorvoZo.TextField foundField = textPart.GetTextFieldArray().FirstOrDefault(f => f.Start == pos);
            return foundField;
        }

        bool TryParseTextPartInfo(byte[] data, out TextPartKind tp, out int index)
        {
            // These defaults are what callers see on any failure, and GetAllTextFields and
            // GetTextFieldItem use them without checking the result.
            tp = TextPartKind.Body;
            index = -1;

            // An empty or missing payload fails without a console message; only malformed JSON is
            // reported.
            if (data == null || data.Length == 0)
                return false;

            try
            {
                string jsonString = Encoding.UTF8.GetString(data);
                // The payload must be a JSON object with TextPartType and TextPartIndex; any
                // exception from decoding or deserializing goes to the client as a console message
                // and returns false.
                var textPartInfo = m_jsSerializer.Deserialize<TextPartInfo>(jsonString);
                tp = textPartInfo.TextPartType;
                index = textPartInfo.TextPartIndex;
            }
            catch (Exception e)
            {
                SendConsoleLog(e.Message, ConsoleMessageLevel.Error, this);
                return false;
            }

            return true;
        }

        internal static object GetTextFieldValues(NorvoZo.TextField textField)
        {
            // A null field gives a null result instead of a values object.
            if (textField == null)
                return null;
            // The text part is unknown here, so the values carry Body and -1 as placeholders for
            // the text part type and index.
            var textField1 = new SimpleTextField(textField, TextPartKind.Body, -1);

            return textField1.GetValues();
        }
    
        #endregion
    }
}
