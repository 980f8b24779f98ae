using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;

using NorvoZo;
using NorvoZo.Web;
using NorvoZo.Web.Server;
using NorvoZo.ServerVisualisation;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Properties;

using Frames;

using StreamType = NorvoZo.Web.StreamType;

namespace App.Overlays
{
    internal partial class EditorBridge : CommandSender, IDisposable, INotifyPropertyChanged
    {
        #region Private Methods

        #region Events

        #region InputControl Events

        /// <summary>
        /// Processes an event raised by a ComboBox control.
        /// </summary>
        /// <param name="type">The event type.</param>
        /// <param name="comboBox">The ComboBox instance.</param>
        /// <param name="data">Extra data raised with the event.</param>
        private void ProcessComboBoxEvent(InputControlEventType type, ComboBoxOverlay comboBox, Dictionary<string, object> data)
        {
            if (comboBox == null)
            {
                Console.WriteLine("TXWrapper.ProcessComboBoxEvent(): control is not a combo box.");
                return;
            }

            switch (type)
            {
                case InputControlEventType.Change:
                    if (!data.ContainsKey("value"))
                    {
                        Console.WriteLine("TXWrapper.ProcessComboBoxEvent(): Missing \"value\" property" +
                                          " in \"Change\" event data.");
                        return;
                    }

                    comboBox.ChangeSelectedValue((string) data["value"]);
                    break;
                default:
                    Console.WriteLine("TXWrapper.ProcessComboBoxEvent(): Unknown event type " +
                                      "{0}.", type);
                    break;
            }
        }

        /// <summary>
        /// Processes an event raised by a DatePicker control.
        /// </summary>
        /// <param name="type">The event type.</param>
        /// <param name="datePicker">The DatePicker instance.</param>
        /// <param name="data">Extra data raised with the event.</param>
        private void ProcessDatePickerEvent(InputControlEventType type, DatePickerControl datePicker, Dictionary<string, object> data)
        {
            if (datePicker == null)
            {
                Console.WriteLine("TXWrapper.ProcessDatePickerEvent(): control is not a date picker.");
                return;
            }

            switch (type)
            {
                case InputControlEventType.Change:
                    if (!data.ContainsKey("value"))
                    {
                        Console.WriteLine("TXWrapper.ProcessDatePickerEvent(): Missing \"value\" property" +
                                          " in \"Change\" event data.");
                        return;
                    }

                    datePicker.SetValueInternal((string) data["value"]);
                    break;
                default:
                    Console.WriteLine("TXWrapper.ProcessDatePickerEvent(): Unknown event type " +
                                      "{0}.", type);
                    break;
            }
        }

        #endregion

        #region NorvoZo Events

        #region DrawCombobox

        private void OnDrawCombobox(object sender, DrawComboboxEventArgs e)
        {
            // Overlay size and position are converted from the editor's zoomed coordinates by
            // dividing by defaultZoom; the size grows by the arrow width and the top-left padding,
            // and the location moves back by that padding so the field text lines up with the
            // overlay text.
            var size = e.Size.Div(defaultZoom) + ComboBoxOverlay.DropDownArrowSize + ComboBoxOverlay.TopLeftPadding;
            var parentLocation = e.Location.Div(defaultZoom);
            var location = parentLocation - ComboBoxOverlay.TopLeftPadding;

            // Only the first draw event creates the overlay; later draws for the same open
            // drop-down just move and resize it, so the handlers are attached once.
            if (comboBoxControl == null)
            {
                // The clipboard stays disabled while an overlay is open and is switched back on
                // only when the overlay is removed.
                ClipboardEnabled = false;

                var name = GenerateControlName("txComboBox");
                // The 0.75 factor converts the reported font size to the overlay's unit before
                // unzooming; for example a size of 16 at defaultZoom 1 gives 12.
                var fontSize = e.FontSize * 0.75 / defaultZoom;
                var value = ((TextField) e.SelectionFormField).Text;
                value = value.Length == 1 && value[0] == '\u0002' ? "" : value;
                var items = e.SelectionFormField.Items;
                // Empty or null entries are dropped so the drop-down never shows blank rows; a
                // null item list becomes an empty array just below, so Items is never null.
                var comboBoxItems = items?.Where(itm => string.IsNullOrEmpty(itm) == false)
                                         .Select(itm => new ComboBoxItem(itm)).ToArray();

                if (comboBoxItems == null)
                {
                    comboBoxItems = new ComboBoxItem[0];
                }

                comboBoxControl = new ComboBoxOverlay(name, location, size, e.FontName, fontSize, e.Bold, e.Italic, value,
                                                      ((TextField) e.SelectionFormField).Editable, this)
                {
                    Items = comboBoxItems
                };

                // The overlay is registered by its generated name so it can be found and removed
                // by that name later.
                overlayControls[name] = comboBoxControl;

                comboBoxControl.LostFocus += OnComboBoxLostFocus;
                comboBoxControl.Change += OnComboBoxChanged;
                comboBoxControl.Create();
                comboBoxControl.Focus();

                // selectionField is set only after the overlay exists; the lost-focus and change
                // handlers do nothing while it is null.
                selectionField = e.SelectionFormField;
            }
            else
            {
                comboBoxControl.Location = location;
                comboBoxControl.Size = size;
            }
        }

        private void OnComboBoxRemoved(object sender, EventArgs e)
        {
            if (comboBoxControl == null)
            {
                return;
            }

            // Handlers are detached before Remove so no late event writes into a field that is no
            // longer tracked.
            comboBoxControl.LostFocus -= OnComboBoxLostFocus;
            comboBoxControl.Change -= OnComboBoxChanged;
            comboBoxControl.Remove();
            overlayControls.Remove(comboBoxControl.Name);

            // Clearing both references lets the next draw event create a fresh overlay instead of
            // repositioning a removed one.
            comboBoxControl = null;
            selectionField = null;

            ViewActivation = ActivationState.Active;

            ClipboardEnabled = true;
        }

        private void OnComboBoxLostFocus(object sender, EventArgs e)
        {
            if (selectionField == null)
            {
                return;
            }

            // Losing focus only hides the field's drop-down arrow; the overlay itself stays until
            // the removed event.
            selectionField.IsDropDownArrowVisible = false;
        }

        private void OnComboBoxChanged(object sender, TextHolder e)
        {
            if (selectionField == null)
            {
                return;
            }

            ((TextField) selectionField).Text = e.Text;
        }

        #endregion

        #region DrawDateControl

        private void OnDrawDateControl(object sender, DrawDateControlEventArgs e)
        {
            if (e.DateFormField == null)
            {
                return;
            }

            var fontSize = textViewGenerator.InputFormat.FontSize;
            var fontFamily = textViewGenerator.InputFormat.FontFamily ?? "Arial";
            // The date picker is placed up and to the left of the reported location by its default
            // size.
            var location = e.Location.Div(defaultZoom) - DatePickerControl.DefaultSize;

            var zoomFactor = textViewGenerator.View.ZoomFactor / 100d;

            if (datePickerOverlay == null)
            {
                ClipboardEnabled = false;

                var name = GenerateControlName("txDatePicker");
                // The font size is converted from twips to points, falling back to 10 points when
                // unset, then scaled by the view zoom; for example 240 twips at 150 percent gives
                // 12 * 1.5 = 18.
                var fs = fontSize.HasValue ? TwipsToPoints(fontSize.Value) : 10d;
                fs *= zoomFactor;

                // The picker exchanges dates as "yyyy-MM-dd"; an empty date field is passed as an
                // empty string.
                var date = e.DateFormField.Date.HasValue
                               ? e.DateFormField.Date.Value.ToString("yyyy-MM-dd") : "";

                datePickerOverlay = new DatePickerControl(name, location, fontFamily, fs, date, this);

                overlayControls[name] = datePickerOverlay;

                datePickerOverlay.Change += OnDatePickerChanged;
                datePickerOverlay.Create();
                datePickerOverlay.Focus();

                dateField = e.DateFormField;
            }
            else
            {
                datePickerOverlay.Location = location;
            }
        }

        private void OnDatePickerClosed(object sender, EventArgs e)
        {
            RemoveDatePicker();
        }

        private void OnDatePickerChanged(object sender, TextHolder e)
        {
            // Only text in exact "yyyy-MM-dd" form, parsed with the invariant culture, changes the
            // field; anything else is ignored without a reply.
            if (DateTime.TryParseExact(e.Text, "yyyy-MM-dd", CultureInfo.InvariantCulture,
                                       DateTimeStyles.None, out var newDate))
            {
                // Any exception from assigning the date is swallowed, so a rejected date leaves
                // the field unchanged.
                try
                {
                    dateField.Date = newDate;
                }
                catch {}
            }
        }

        #endregion

        #endregion

        #endregion

        #region Other Methods

        /// <summary>
        /// Removes the combo box and the date picker, if any.
        /// </summary>
        public void CloseInputControls()
        {
            // The combo box goes through the shared removal path; the date picker is torn down
            // here without reactivating the view or re-enabling the clipboard, unlike
            // RemoveDatePicker.
            if (comboBoxControl != null)
            {
                RemoveOverlayControl(comboBoxControl);
            }

            if (datePickerOverlay != null)
            {
                overlayControls.Remove(datePickerOverlay.Name);

                datePickerOverlay.Change -= OnDatePickerChanged;
                datePickerOverlay.Remove();

                datePickerOverlay = null;
                dateField = null;
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Generates a (unique) name for an overlay control.
        /// </summary>
        /// <param name="prefix">The name prefix.</param>
        /// <returns>The generated name.</returns>
        private string GenerateControlName(string prefix) => $"{prefix}_{randomSource.Next(100000000, 999999999)}";

        /// <summary>
        /// Deactivates the date picker.
        /// </summary>
        private void RemoveDatePicker()
        {
            if (datePickerOverlay == null)
            {
                return;
            }

            datePickerOverlay.Change -= OnDatePickerChanged;
            datePickerOverlay.Remove();

            overlayControls.Remove(datePickerOverlay.Name);

            datePickerOverlay = null;
            dateField = null;

            // Removing the picker hands focus back to the document view and re-enables the
            // clipboard, matching the combo box removal.
            ViewActivation = ActivationState.Active;

            ClipboardEnabled = true;
        }

        /// <summary>
        /// Processes a text command.
        /// </summary>
        /// <param name="command">The command.</param>
        private void ProcessTextCommand(DataContainer command)
        {
            // Param1 holds the sub-command; unknown values fall through both switches and get no
            // response.
            SelectionCommand state = (SelectionCommand) command.Param1;

            switch (state)
            {
                case SelectionCommand.GetStartAndLength:
                    ProcessGetSelection(command);
                    break;
                case SelectionCommand.SetStartAndLength:
                    ProcessSetSelection(command);
                    break;
                case SelectionCommand.Load:
                    ProcessLoad(command);
                    break;
                case SelectionCommand.Save:
                    ProcessSave(command);
                    break;
            }
            // After a selection change, load or save the component reports itself active and the
            // view is reactivated; GetSelection leaves the activation state alone.
            switch (state)
            {
                case SelectionCommand.SetStartAndLength:
                case SelectionCommand.Load:
                case SelectionCommand.Save:
                    NotifyComponentActivated();
                    ViewActivation = ActivationState.Active;
                    break;
            }
        }

        /// <summary>
        /// Processes the text get selected command.
        /// </summary>
        /// <param name="command">The command.</param>
        private void ProcessGetSelection(DataContainer command)
        {
            string err = "";
            int startSelection = 0;
            int lengthSelection = 0;

            string responseData = Encoding.UTF8.GetString(command.Data);

            Dictionary<string, object> requestObject =
                    (Dictionary<string, object>) m_jsSerializer.DeserializeObject(responseData);

            RangeResponse<SelectionCommand, int, int> result;

            try
            {
                // These casts throw on missing keys or wrong value types; the catch turns that
                // into the error text, and the response still carries a 0,0 range.
                TextPartKind sType = (TextPartKind) requestObject["TextPartType"];
                int index = (int) requestObject["Index"];

                switch (sType)
                {
                    case TextPartKind.Current:
                        err = GetCurrentSelectionRange(out startSelection,
                                                       out lengthSelection);
                        break;
                    case TextPartKind.MainText:
                        err = GetMainTextSelectionRange(index, out startSelection,
                                                        out lengthSelection);
                        break;
                    case TextPartKind.HeaderFooter:
                        err = GetHeaderFooterSelectionRange(index, out startSelection,
                                                            out lengthSelection);
                        break;

                    case TextPartKind.TextFrame:
                        err = GetTextFrameSelectionRange(index, out startSelection,
                                                         out lengthSelection);
                        break;
                }
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }

            // A response is always sent, even on error, so the client waiting on Param3 gets a
            // reply.
            result = new RangeResponse<SelectionCommand, int, int>(SelectionCommand.GetStartAndLength, startSelection, lengthSelection);

            SendCommandResponse(command.Command, result, err, command.Param3);
        }

        /// <summary>
        /// Processes the text set selection command.
        /// </summary>
        /// <param name="command">The command.</param>
        private void ProcessSetSelection(DataContainer command)
        {
            string err = "";
            // With no "TextPart" object the current text part is used, as index -1 selects the
            // part at the input position.
            TextPartKind sType = TextPartKind.Current;
            int index = -1;

            string responseData = Encoding.UTF8.GetString(command.Data);

            Dictionary<string, object> requestObject =
                    (Dictionary<string, object>) m_jsSerializer.DeserializeObject(responseData);
            CommandResponse<SelectionCommand> result;

            try
            {
                int start = (int) requestObject["Start"];
                int length = (int) requestObject["Length"];

                object tpObj = requestObject["TextPart"];

                if (tpObj != null)
                {
                    Dictionary<string, object> tp = (Dictionary<string, object>) tpObj;

                    if (tp.ContainsKey("Type"))
                    {
                        sType = (TextPartKind) tp["Type"];
                    }
                    else
                    {
                        // A text part object without "Type" matches any kind of text part.
                        sType = TextPartKind.Any;
                    }

                    index = (int) tp["Index"];
                }

                SetTextPartSelection(sType, index, start, length);
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }

            result = new CommandResponse<SelectionCommand>(SelectionCommand.SetStartAndLength);

            SendCommandResponse(command.Command, result, err, command.Param3);
        }

        /// <summary>
        /// Processes the text load command.
        /// </summary>
        /// <param name="command">The command.</param>
        private void ProcessLoad(DataContainer command)
        {
            var streamType = (StreamType) command.Param2;

            int responseID = command.Param3;

            LoadTextPartDocument(command.Data, streamType, responseID, command.Command);
        }

        /// <summary>
        /// Loads the document sent by the back-end into a text part and sends the response.
        /// </summary>
        /// <param name="data">The JSON data from the back-end.</param>
        /// <param name="streamType">The <see cref="StreamType"/>.</param>
        /// <param name="responseID">The id of the response.</param>
        /// <param name="serverCommand">The command to respond to.</param>
        private void LoadTextPartDocument(byte[] data, StreamType streamType, int responseID, ServerCommand serverCommand)
        {
            string err = "";
            CommandResponse<SelectionCommand> result;

            // Unknown stream types are rejected before any JSON is parsed, and the error is still
            // sent back as a response.
            if (!streamType.Exists())
            {
                err = Resources.EXC_UNKNOWN_TX_STREAM_TYPE;
            }
            else
            {
                try
                {
                    string requestData = Encoding.UTF8.GetString(data);

                    Dictionary<string, object> requestObject = (Dictionary<string, object>)
                        m_jsSerializer.DeserializeObject(requestData);

                    var tpType = (TextPartKind) requestObject["TextPartType"];
                    int index = (int) requestObject["Index"];
                    // The document arrives as a base64 string in "DocData"; invalid base64 is
                    // reported through the error text.
                    byte[] docData = Convert.FromBase64String((string) requestObject["DocData"]);

                    LoadIntoTextPart(streamType, tpType, index, docData);
                    // Highlighting is refreshed only after a load that did not throw.
                    RefreshHighlighting();
                }
                catch (Exception ex)
                {
                    err = ex.Message;
                }
            }

            result = new CommandResponse<SelectionCommand>(SelectionCommand.Load);

            SendCommandResponse(serverCommand, result, err, responseID);
        }

        /// <summary>
        /// Processes the text save command.
        /// </summary>
        /// <param name="command">The command.</param>
        private void ProcessSave(DataContainer command)
        {
            StreamType streamType = (StreamType) command.Param2;

            // GetSerializedDocument never throws; on failure it returns an empty string and fills
            // err, and the Save response is still sent.
            string err;
            string responseData = GetSerializedDocument(command.Data, streamType, out err);

            StreamResponse<SelectionCommand, string, StreamType> result;
            result = new StreamResponse<SelectionCommand, string, StreamType>(SelectionCommand.Save, responseData, streamType);

            SendCommandResponse(command.Command, result, err, command.Param3);
        }

        #region Internal Private Use Methods

        #region Internal Use Methods for "Process" Methods

        /// <summary>
        /// Gets the serialized (base64) document.
        /// </summary>
        /// <param name="data">The JSON data from the back-end</param>
        /// <param name="streamType">The <see cref="StreamType"/>.</param>
        /// <param name="err">Contains error information if any occured.</param>
        /// <returns>The serialized/encoded document.</returns>
        private string GetSerializedDocument(byte[] data, StreamType streamType, out string err)
        {
            string docData = "";
            err = "";

            try
            {
                string responseData = Encoding.UTF8.GetString(data);

                Dictionary<string, object> requestObject = (Dictionary<string, object>)
                    m_jsSerializer.DeserializeObject(responseData);

                var tpType = (TextPartKind) requestObject["TextPartType"];
                int index = (int) requestObject["Index"];

                docData = Convert.ToBase64String(SaveTextPart(streamType, tpType, index));
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }

            return docData;
        }

        /// <summary>
        /// Gets the selection range from the current text part.
        /// </summary>
        /// <param name="start">The start of the selection.</param>
        /// <param name="length">The length of the selection.</param>
        private string GetCurrentSelectionRange(out int start, out int length)
        {
            string err = "";
            start = length = 0;

            // With no active text part the whole text view generator is used.
            IFormattedText textPart = (IFormattedText) (((ServerObteZo) ObteZo).TextParts.GetItem() ??
                textViewGenerator);

            try
            {
                start = textPart.Selection.Start;
                length = textPart.Selection.Length;
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }

            return err;
        }

        /// <summary>
        /// Gets the selection range from a main text part.
        /// </summary>
        /// <param name="tpIndex">The index of the collection containing the main text part.</param>
        /// <param name="start">The start of the selection.</param>
        /// <param name="length">The length of the selection.</param>
        private string GetMainTextSelectionRange(int tpIndex, out int start, out int length)
        {
            string err = "";

            start = length = 0;

            try
            {
                // An index outside the array throws from the indexer; a part of another type
                // becomes null and throws here, so both reach the caller as error text.
                MainText mainText = ObteZo.GetTextPartArray()[tpIndex] as MainText;

                if (mainText != null)
                {
                    start = ((TextPartBase) mainText).Selection.Start;
                    length = ((TextPartBase) mainText).Selection.Length;
                }
                else
                {
                    throw new IndexOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }

            return err;
        }

        /// <summary>
        /// Gets the selection range from a text frame.
        /// </summary>
        /// <param name="tpIndex">The index of the collection containing the text frame.</param>
        /// <param name="start">The start of the selection.</param>
        /// <param name="length">The length of the selection.</param>
        private string GetTextFrameSelectionRange(int tpIndex, out int start, out int length)
        {
            string err = "";

            start = length = 0;

            try
            {
                TextFrame textFrame = ObteZo.GetTextPartArray()[tpIndex] as TextFrame;

                if (textFrame != null)
                {
                    start = textFrame.Selection.Start;
                    length = textFrame.Selection.Length;
                }
                else
                {
                    throw new IndexOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }

            return err;
        }

        /// <summary>
        /// Gets the selection range from a header/footer text part.
        /// </summary>
        /// <param name="tpIndex">The index of the collection containing the header/footer.</param>
        /// <param name="start">The start of the selection.</param>
        /// <param name="length">The length of the selection.</param>
        private string GetHeaderFooterSelectionRange(int tpIndex, out int start, out int length)
        {
            string err = "";

            start = length = 0;

            try
            {
                HeaderFooter defaultHeaderFooter = ObteZo.GetTextPartArray()[tpIndex] as HeaderFooter;

                if (defaultHeaderFooter != null)
                {
                    start = defaultHeaderFooter.Selection.Start;
                    length = defaultHeaderFooter.Selection.Length;
                }
                else
                {
                    throw new IndexOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                err = ex.Message;
            }

            return err;
        }

        /// <summary>
        /// Change the current selection.
        /// </summary>
        /// <param name="tpType">The type of the text part the selection is changed in.</param>
        /// <param name="tpIndex">The index of the text part. If -1, the current text part is taken.</param>
        /// <param name="start">The start of the new selection.</param>
        /// <param name="length">The length of the new selection.</param>
        private void SetTextPartSelection(TextPartKind tpType, int tpIndex, int start, int length)
        {
            IFormattedText textPart = GetTextPart(tpType, tpIndex);

            if (textPart != null)
            {
                // Start and length are passed on unchecked; any range error from the obtezo
                // ends up in the caller's error text.
                textPart.Selection = new Selection(start, length);
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Load the document into the text part with the given index.
        /// </summary>
        /// <param name="docData">The document data to load.</param>
        /// <param name="streamType">The stream type.</param>
        /// <param name="tpType">The type of the text part to load the data into.</param>
        /// <param name="tpIndex">The index of the text part to load the data into.</param>
        private void LoadIntoTextPart(StreamType streamType, TextPartKind tpType, int tpIndex, byte[] docData)
        {
            // Loading keeps whole application field results and merge blocks and also loads sub
            // text parts.
            LoadSettings loadSettings = new LoadSettings()
            {
                ApplicationFieldFormat = ApplicationFieldFormat.EntireResult,
                LoadSubTextParts = true,
                ReportingMergeBlockFormat = ReportingMergeBlockFormat.KeepMergeBlocks
            };

            IFormattedText textPart = GetTextPart(tpType, tpIndex);

            if (textPart != null)
            {
                try
                {
                    // Binary stream types load the raw bytes; text types are first decoded as
                    // UTF-8.
                    if (streamType.IsBinary())
                    {
                        // Text fields in the selection are unlocked first so the load can replace
                        // their content.
                        textPart.UnlockSelectedTextFields();
                        textPart.Selection.Load(docData, streamType, loadSettings);
                    }
                    else
                    {
                        string text = Encoding.UTF8.GetString(docData);
                        textPart.UnlockSelectedTextFields();
                        textPart.Selection.Load(text, streamType, loadSettings);
                    }
                }
                catch (MergeBlockConversionException) {}
            }
            else
            {
                throw new IndexOutOfRangeException("Text part" +
                                                   " with given index is not of expected type. Try refetching the" +
                                                   " current text parts before using the function.");
            }
        }

        /// <summary>
        /// Gets the document of the text part with the given index.
        /// </summary>
        /// <param name="streamType">The stream type.</param>
        /// <param name="tpType">The type of the text part to get the data from.</param>
        /// <param name="tpIndex">The index of the text part to get the data from.</param>
        /// <returns>The document.</returns>
        private byte[] SaveTextPart(StreamType streamType, TextPartKind tpType, int tpIndex)
        {
            IFormattedText textPart = GetTextPart(tpType, tpIndex);

            if (textPart != null)
            {
                byte[] selection;

                // Text formats are saved as a string and returned as UTF-8 bytes, mirroring the
                // load path.
                if (streamType.IsBinary())
                {
                    textPart.Selection.Save(out selection, streamType);
                }
                else
                {
                    string str;

                    textPart.Selection.Save(out str, streamType);
                    selection = Encoding.UTF8.GetBytes(str);
                }

                return selection;
            }

            throw new IndexOutOfRangeException();
        }

        /// <summary>
        /// Used to get the current main selection or the current text part selection, if a text part selected.
        /// </summary>
        /// <returns>The selection object to get/set the current selection.</returns>
        private Selection GetTextPartSelection(TextPartKind type, int index = -1)
        {
            IFormattedText textPart = GetTextPart(type, index);

            // When both the requested and the active part are main text, the view generator's
            // selection is used rather than the part's own.
            if (textPart is MainText && textViewGenerator.TextParts.GetItem() is MainText)
            {
                return textViewGenerator.Selection;
            }

            return textPart.Selection;
        }

        #endregion

        #region Internal Use Methods for Obtaining (and Doing some Checks on) TextParts

        /// <summary>
        /// Gets the specified text part (i.e. what is known as "TextPart" in TX ObteZo).
        /// </summary>
        /// <param name="type">The text part type.</param>
        /// <param name="index">The text part index. If -1, the text part at the input position is taken.</param>
        private IFormattedText GetTextPart(TextPartKind type, int index)
        {
            // Index -1 means the text part at the input position; any other index is looked up in
            // the text part array.
            if (index == -1)
            {
                return GetCurrentTextPart(type);
            }

            return GetTextPartByIndex(type, index);
        }

        /// <summary>
        /// Guaranteed to get the text part with the specified <see cref="TextPartKind"/>.
        /// Throws an <see cref="ArgumentException"/> exception if the type does not match.
        /// </summary>
        private IFormattedText GetCurrentTextPart(TextPartKind type)
        {
            IFormattedText tp = (IFormattedText) (textViewGenerator.TextParts.GetItem() ?? textViewGenerator);

            // Main text at the input position is replaced by the view generator for Any and
            // Current, so callers act on the visible view.
            if ((type == TextPartKind.Any || type == TextPartKind.Current) && tp is MainText)
            {
                tp = textViewGenerator;
            }

            // Current is whatever part is at the input position, as Any.
            if (type != TextPartKind.Any && type != TextPartKind.Current && tp.GetTextPartType() != type)
            {
                throw new ArgumentException(
                    "Text part at input position is not of the expected type. Try refetching the" +
                    " current text parts before using the function.", "tpType");
            }

            return tp;
        }

        /// <summary>
        /// Guaranteed to return the text part object with the specified <see cref="TextPartKind"/> and index.
        /// </summary>
        /// <param name="type">The type of the text part.</param>
        /// <param name="index">The index of the text part.</param>
        private IFormattedText GetTextPartByIndex(TextPartKind type, int index)
        {
            IFormattedText result = null;

            // Only the upper bound is checked here; a negative index other than -1 throws from the
            // array indexer.
            if (index >= ((ServerObteZo) ObteZo).TextParts.Count)
            {
                throw new IndexOutOfRangeException(
                    "Text part index is out of range. Try refetching the" +
                    " current text parts before using the function.");
            }

            switch (type)
            {
                case TextPartKind.Any:
                    result = ObteZo.GetTextPartArray()[index];
                    break;

                // Current ignores the index and returns the active part, or the view generator for
                // main text or when none is active.
                case TextPartKind.Current:
                    result = (IFormattedText) (((ServerObteZo) ObteZo).TextParts.GetItem() ?? textViewGenerator);

                    if (result is MainText)
                    {
                        return textViewGenerator;
                    }
                    break;

                case TextPartKind.MainText:
                    // A part of another type gives null; callers turn null into
                    // IndexOutOfRangeException.
                    result = ObteZo.GetTextPartArray()[index] as MainText;
                    break;

                case TextPartKind.HeaderFooter:
                    result = ObteZo.GetTextPartArray()[index] as HeaderFooter;
                    break;

                case TextPartKind.TextFrame:
                    result = ObteZo.GetTextPartArray()[index] as TextFrame;
                    break;
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Notifies the server that this component is activated.
        /// </summary>
        private void NotifyComponentActivated()
        {
            // Parameters 0 and 1 are passed on as the activation state values.
            SendCommand(ServerCommand.ComponentActivationState, 0, 1);
        }

        #endregion

        #region NorvoZo - SubTextPart - Process-Methods

        /// <summary>
        /// Executes the sub text part command.
        /// </summary>
        /// <param name="command">The command.</param>
        private void ProcessSubTextPartCommand(DataContainer command)
        {
            string responseData;

            var commandType = (SubTextPartCommand) command.Param1;

            switch (commandType)
            {
                case SubTextPartCommand.GetAll:
                    SubTextPartGetAll(command);
                    break;

                case SubTextPartCommand.SetProperty:
                    // SetProperty and ScrollTo take the raw UTF-8 JSON and send no response from
                    // here.
                    responseData = Encoding.UTF8.GetString(command.Data);
                    SubTextPartSetProperty((SubTextPartProperty) command.Param2, responseData);
                    break;

                case SubTextPartCommand.GetItem:
                    SubTextPartGetItem(command);
                    break;

                case SubTextPartCommand.AddItem:
                    SubTextPartAddItem(command);
                    break;

                case SubTextPartCommand.RemoveItem:
                    RemoveSubTextPart(command);
                    break;

                case SubTextPartCommand.ScrollTo:
                    responseData = Encoding.UTF8.GetString(command.Data);
                    ScrollToSubTextPart(responseData);
                    break;

                default:
                    Console.WriteLine("ProcessSubTextPartCommand(): Unknown command \"" + commandType + "\".");
                    break;
            }
        }

        /// <summary>
        /// Gets information about all sub text parts.
        /// </summary>
        /// <param name="command">The command.</param>
        private void SubTextPartGetAll(DataContainer command)
        {
            int commandID = command.Param3;

            TextPartKind tpType;
            int tpIndex;

            // The parse result is not checked; tpType and tpIndex are used as returned.
            TryParseTextPartInfo(command.Data, out tpType, out tpIndex);

            IFormattedText textPart = GetTextPart(tpType, tpIndex);

            if (textPart == null)
            {
                throw new IndexOutOfRangeException();
            }

            IEnumerable<SimpleSubTextPart> subTextParts =
                textPart.GetSubTextPartArray().Select(part => new SimpleSubTextPart(part, tpType, tpIndex));

            var resultObj = new ItemsResponse<SubTextPartCommand, object[]>(SubTextPartCommand.GetAll,
                                                                            subTextParts.Select(part => part.GetValues()).ToArray());

            // send the data back to the back-end
            SendCommandResponse(command.Command, resultObj, "", commandID);
        }

        /// <summary>
        /// Sets the given property to the given value in the given sub text part.
        /// </summary>
        /// <param name="property">The property to set.</param>
        /// <param name="value">The value to set the property to.</param>
        private void SubTextPartSetProperty(SubTextPartProperty property, string value)
        {
            switch (property)
            {
                case SubTextPartProperty.Name:
                    SetSubTextPartName(value);
                    break;

                case SubTextPartProperty.ID:
                    SetSubTextPartID(value);
                    break;

                case SubTextPartProperty.HighlightColor:
                    SetSubTextPartHighlightColor(value);
                    break;

                case SubTextPartProperty.HighlightMode:
                    SetSubTextPartHighlightMode(value);
                    break;

                default:
                    Console.WriteLine("SubTextPart_SetProperty(): Unknown property \"" + property + "\".");
                    break;
            }
        }

        /// <summary>
        /// Set the name of a given sub text part.
        /// </summary>
        /// <param name="json">JSON object string with additional data.</param>
        private void SetSubTextPartName(string json)
        {
            InvokeSubTextPartAction(json, (part, subTextPart) => subTextPart.Name = part.Name);
        }

        /// <summary>
        /// Set the ID of a given sub text part.
        /// </summary>
        /// <param name="json">JSON object string with additional data.</param>
        private void SetSubTextPartID(string json)
        {
            InvokeSubTextPartAction(json, (part, subTextPart) => subTextPart.ID = part.ID);
        }

        /// <summary>
        /// Set the highlight color of a given sub text part.
        /// </summary>
        /// <param name="json">JSON object string with additional data.</param>
        private void SetSubTextPartHighlightColor(string json)
        {
            InvokeSubTextPartAction(json, (part, subTextPart) => subTextPart.HighlightColor = part.HighlightColor);
        }

        /// <summary>
        /// Set the highlight mode of a given sub text part.
        /// </summary>
        /// <param name="json">JSON object string with additional data.</param>
        private void SetSubTextPartHighlightMode(string json)
        {
            InvokeSubTextPartAction(json, (part, subTextPart) => subTextPart.HighlightMode = part.HighlightMode);
        }

        /// <summary>
        /// Gets the sub text part at the selection start.
        /// </summary>
        /// <param name="command">The command.</param>
        private void SubTextPartGetItem(DataContainer command)
        {
            int commandID = command.Param3;

            TextPartKind tpType;
            int tpIndex;

            TryParseTextPartInfo(command.Data, out tpType, out tpIndex);

            IFormattedText textPart = GetTextPart(tpType, tpIndex);

            if (textPart == null)
            {
                throw new IndexOutOfRangeException();
            }

            SubTextPart subTextPart = textPart.SubTextParts.GetItem();

            // A single item is still reported under the GetAll command type, as a one-element or
            // empty array.
            var resultObj = new ItemsResponse<SubTextPartCommand, object[]>(SubTextPartCommand.GetAll,
                subTextPart != null ? new object[] {new SimpleSubTextPart(subTextPart, tpType, tpIndex).GetValues()} : new object[0]);

            // send the data back to the back-end
            SendCommandResponse(command.Command, resultObj, "", commandID);
        }

        /// <summary>
        /// Adds a sub text part.
        /// </summary>
        /// <param name="command">The command.</param>
        private void SubTextPartAddItem(DataContainer command)
        {
            int commandID = command.Param3;

            TextPartKind tpType;
            int tpIndex;
            string error;

            TryParseTextPartInfo(command.Data, out tpType, out tpIndex);

            string requestObject = Encoding.UTF8.GetString(command.Data);

            IFormattedText textPart = GetTextPart(tpType, tpIndex);

            if (textPart == null)
            {
                throw new IndexOutOfRangeException();
            }

            var data = (Dictionary<string, object>)m_jsSerializer.DeserializeObject(requestObject);

            // Missing "SubTextPart" data is reported with NoTextPartExists as the add result plus
            // an error text.
            if (!data.ContainsKey("SubTextPart"))
            {
                error = "SubTextPart_AddItem: SubTextPart data not found.";

                // send the data back to the back-end
                SendCommandResponse(command.Command,
                                    new AddIndexResponse<SubTextPartCommand,
                                                         SubTextPartCollection.AddResult>(
                                        SubTextPartCommand.AddItem,
                                        SubTextPartCollection.AddResult.NoTextPartExists),
                                    error, commandID);
                return;
            }

            // Keys must be SubTextPartProperty names; an unknown key makes Enum.Parse throw, and
            // that is not caught here.
            var subData = ((Dictionary<string, object>)data["SubTextPart"])
                .ToDictionary(item => (SubTextPartProperty)Enum.Parse(typeof(SubTextPartProperty), item.Key),
                              item => item.Value);

            string name;
            int id;

            // Name and ID are required; a missing one is answered with NoTextPartExists and an
            // error text.
            try
            {
                name = (string)subData[SubTextPartProperty.Name];
                id = (int)subData[SubTextPartProperty.ID];
            }
            catch (KeyNotFoundException)
            {
                error = "SubTextPart_AddItem: Required information for creating the SubTextPart not found.";

                // send the data back to the back-end
                SendCommandResponse(command.Command,
                                    new AddIndexResponse<SubTextPartCommand, SubTextPartCollection.AddResult>(
                                        SubTextPartCommand.AddItem,
                                        SubTextPartCollection.AddResult.NoTextPartExists),
                                    error, commandID);
                return;
            }

            SubTextPart part;

            // Start and Length are optional; if either is missing the part is created from name
            // and ID alone.
            try
            {
                int start = (int)subData[SubTextPartProperty.Start];
                int length = (int)subData[SubTextPartProperty.Length];

                // explicitly using a constructor that takes in a start and length
                part = new SubTextPart(name, id, start, length);
            }
            catch (KeyNotFoundException)
            {
                part = new SubTextPart(name, id);
            }

            // The remaining properties are applied after construction; the four used by the
            // constructors are skipped so they are not set twice.
            foreach (var keyValuePair in subData.Where(item => item.Key != SubTextPartProperty.ID &&
                                                               item.Key != SubTextPartProperty.Length &&
                                                               item.Key != SubTextPartProperty.Name &&
                                                               item.Key != SubTextPartProperty.Start))
            {
                part.SetProperty(keyValuePair.Key, keyValuePair.Value);
            }

            SubTextPartCollection.AddResult result = textPart.SubTextParts.Add(part);

            // The add result enum is sent as its integer value.
            var resultObj = new AddIndexResponse<SubTextPartCommand, int>(SubTextPartCommand.AddItem, (int)result);

            SendCommandResponse(command.Command, resultObj, "", commandID);
        }

        #endregion

        #endregion

        #endregion
    }
}
