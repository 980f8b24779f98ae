/*
 * Request and reply plumbing shared by the selection, text part and printer APIs, plus the routing
 * of service messages to the browser. The SendCommand overloads queue DataContainers on
 * m_browserCommands, from which they are forwarded to the service. SendCommandAndWait adds a
 * random wait-handle ID and blocks until SendDataToBrowser sees a Selection, TextPart or
 * SetFormattingPrinter reply and raises CommandResponseReceived. SendDataToBrowser also turns
 * file-list, save and event messages into replies built here before writing to the WebSocket. A
 * non-empty ExcMsg in a reply is rethrown to the caller.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;

using NorvoZo.Web.Server;

using NorvoZo.Web.Json;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Shared;

namespace NorvoZo.Web
{
    partial class WebSocketHandler
    {
        #region Data members
        /// <summary>
        /// Pending SendCommandAndWait requests keyed by wait-handle ID; SignalAllWaitHandles sets
        /// every entry at teardown.
        /// </summary>
        ConcurrentDictionary<int, AutoResetEvent> m_sendCommandWaitHandles = new ConcurrentDictionary<int, AutoResetEvent>();
        #endregion

        #region Event subscribers
        event EventHandler<CommandResponseEventArgs> CommandResponseReceived;
        #endregion

        #region Event raisers
        void OnCommandResponseReceived(ServerCommand commandID, byte[] data, int nWaitHandleID) =>
            CommandResponseReceived?.Invoke(this, new CommandResponseEventArgs(commandID, data, nWaitHandleID));
        #endregion
        #region Non-public methods
        // NOTE: The waitHandleID identifies the commmand uniquely, therefore it must be grater then 0
        // All possible/wanted serialized  return values are the content - not the command data
        internal object SendCommandAndWait(ServerCommand commandID, int param1, int param2, byte[] data)
        {
            // The random key is sent in Param3 and ties the reply to this call; SendDataToBrowser
            // passes the reply's Param1 as the ID it is matched against.
            int nWaitHandleID = m_sendCommandWaitHandles.GetNextFreeRandomKey();

            AutoResetEvent waitHandle = new AutoResetEvent(false);
            m_sendCommandWaitHandles[nWaitHandleID] = waitHandle;
            byte[] cmdData = null;

            // Create the event (handler) subscriber and wait for the response
            EventHandler<CommandResponseEventArgs> subscriber = null;
            subscriber = (s, e) =>
            {
                // Both the command and the ID must match, so concurrent waits on different
                // commands do not take each other's replies.
                if (e.CommandID != commandID || e.WaitHandleID != nWaitHandleID)
                    return;

                cmdData = e.Data;

                waitHandle.Set();

                // Unsubscribing inside the handler keeps finished waiters from piling up on the
                // event.
                this.CommandResponseReceived -= subscriber;
            };

            // Subscribed before sending, so a fast reply is not missed.
            CommandResponseReceived += subscriber;
            SendCommand(commandID, param1, param2, nWaitHandleID, data);

            try
            {
                // No timeout: a reply or SignalAllWaitHandles at teardown releases it. After
                // teardown cmdData stays null and null is returned.
                waitHandle.WaitOne();
            }
            catch { }

            // Catch when the browser isn't available
            if (cmdData == null)
                return null;

            m_sendCommandWaitHandles.Remove(nWaitHandleID);

            string exceptionMsg;
            // For example, {"ExcMsg":"","Content":5} returns 5, while {"ExcMsg":"bad"} throws an
            // Exception with the message bad.
            object retObj = GetCommandResponseContent(out exceptionMsg, cmdData);
            
            if (!string.IsNullOrEmpty(exceptionMsg))
                throw new Exception(exceptionMsg);

            return retObj;
        }

        internal object SendCommandAndWait(ServerCommand command, int param1, int param2, object obj)
        {
            // The object is sent as UTF-8 JSON in the command's data.
            string json = JsonConvert.Serialize(obj);
            byte[] data = Encoding.UTF8.GetBytes(json);
            return SendCommandAndWait(command, param1, param2, data);
        }

        /// <summary>
        /// The cast selects the byte[] overload, so the command goes without any payload.
        /// </summary>
        internal object SendCommandAndWait(ServerCommand command, int param1, int param2) =>
            SendCommandAndWait(command, param1, param2, (byte[])null);

        internal object SendCommandAndWait(ServerCommand command, int param1, object obj) =>
            SendCommandAndWait(command, param1, 0, obj);

        internal object SendCommandAndWait(ServerCommand command, int param1) =>
            SendCommandAndWait(command, param1, 0);

        internal object SendCommandAndWait(ServerCommand command, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            return SendCommandAndWait(command, 0, 0, data);
        }

        internal object SendCommandAndWait(ServerCommand command) =>
            SendCommandAndWait(command, 0);

        /// <summary>
        /// Text part requests use the TextPart command, with the sub-command in Param1 and a JSON
        /// body holding the type and index.
        /// </summary>
        internal object SendTextPartCommand(TextPartCommand command, TextPartType type, int index)
        {
            var textPartData = new { TextPartType = type, Index = index };
            return SendCommandAndWait(ServerCommand.TextPart, (int)command, textPartData);
        }


        void SendCommand(ServerCommand command)
        {
            // The SendCommand overloads only enqueue, and the browser-command thread forwards the
            // commands to the service in order. Add throws InvalidOperationException once the
            // queue has been completed at teardown.
            DataContainer msg = new DataContainer(command);
            m_browserCommands.Add(msg);
        }

        void SendCommand(ServerCommand command, byte[] data)
        {
            SendCommand(command, 0, 0, data);
        }

        void SendCommand(ServerCommand command, int param1)
        {
            DataContainer msg = new DataContainer(command, param1);
            m_browserCommands.Add(msg);
        }

        void SendCommand(ServerCommand command, int param1, byte[] data)
        {
            SendCommand(command, param1, 0, data);
        }

        void SendCommand(ServerCommand command, int param1, int param2)
        {
            DataContainer msg = new DataContainer(command, param1, param2);
            m_browserCommands.Add(msg);
        }

        internal void SendCommand(ServerCommand command, int param1, int param2, int param3)
        {
            DataContainer msg = new DataContainer(command, param1, param2, param3);
            m_browserCommands.Add(msg);
        }

        void SendCommand(ServerCommand command, int param1, int param2, byte[] data)
        {
            DataContainer msg = new DataContainer(command, param1, param2, data);
            m_browserCommands.Add(msg);
        }

        void SendCommand(ServerCommand command, int param1, int param2, int param3, byte[] data)
        {
            DataContainer msg = new DataContainer(command, param1, param2, param3, data);
            m_browserCommands.Add(msg);
        }

        void SendCommand(string command)
        {
            // Handles raw strings received from the WebSocket. A string that DataContainer rejects
            // with ArgumentException is logged as a console error and dropped.
            try
            {
                var message = new DataContainer(command);
                m_browserCommands.Add(message);
            }
            catch (ArgumentException exc)
            {
                SendConsoleLogMessage($"Exception in WebSocketHandler.SendCommand(): {exc.Message}", ConsoleLogType.Error);
            }
        }

        // Extract the deserialized JSON value from the exection/ command data - when failed, set the exception
        // NOTE: command data is a serialized json
        object GetCommandResponseContent(out string strExcMsg, byte[] cmdData)
        {
            // Works like GetSaveCommandResponseContent but reads the capitalized ExcMsg and
            // Content keys, and returns the content exactly as deserialized.
            object retObj = null;
            strExcMsg = "";

            if (cmdData == null || cmdData.Length == 0)
            {
                strExcMsg = ServerResources.Strings.EXC_COMMAND_RESPONSE_NULL_OR_EMPTY;
                return null;
            }
                
            /* Structure of the object with command len 11+
               "{"excMessage":"Command is excuted"}" (excMessage - first char capital!) - or simple string
               "{\"ExcMsg\":\"\",\"Content\":{\"Caption\":\"Page {0} of {1}\"}}"
           */

            string strJson = Encoding.UTF8.GetString(cmdData);
            object j = null;

            // try do deserialize the json object
            // (error responses / certain runtime exceptions are no valid serialized objects -> fail to deserialize)
            try
            {
                j = JsonConvert.DeserializeObject(strJson);
            }
            catch(Exception exc)
            {
                strExcMsg = exc.Message;
                return null;
            }

            // comand response as serializes object (error instance)
            var dictJson = j as System.Collections.Generic.Dictionary<string, object>;
            if (dictJson == null)
            {
                strExcMsg = ServerResources.Strings.EXC_COMMAND_RESPONSE_UNKNOWN_ERROR;
                return null;
            }

            // extract error message from dictionary if available
            try
            {
                // A missing key is swallowed: without ExcMsg the message stays empty, and without
                // Content the result is null.
                strExcMsg = (string)dictJson["ExcMsg"];
                retObj = dictJson["Content"];
            }
            catch { }

            return retObj;
        }



        // Check, whether the browser is still available, serailize the message, send it back to the socket boi
        void SendDataToBrowser(DataContainer serverMessage)
        {
            // An empty array means nothing is written. Replies awaited by blocked callers are
            // consumed here by raising events; other messages are rebuilt locally or serialized as
            // received.
            byte[] serializedMessage = new byte[0];
            // specific handling behavior - do not flush the message to the browser
            switch (serverMessage.CommandID)
            {
                case ServerCommand.GetFileList:
                    serializedMessage = PrepareGetFileListResponse((FileType)serverMessage.Param1);
                    break;
                case ServerCommand.GetDialogResources:
                    serializedMessage = PrepareGetDialogResourcesResponse(serverMessage);
                    break;
                case ServerCommand.SaveDocumentFile:
                    // A Param2 of -1 means no server-side caller is waiting, so the document goes
                    // back to the browser as a SaveDocumentFile message. Any other value is a
                    // wait-handle ID from SendSaveDocumentFileCommand.
                    if (serverMessage.Param2 == -1)
                        serializedMessage = PrepareDocumentFileDataMessage((StreamType)serverMessage.Param1, serverMessage.Data);
                    else
                        OnDocumentDataReceived(serverMessage.Data, (StreamType)serverMessage.Param1, serverMessage.Param2);
                    break;
                case ServerCommand.LoadText:
                    // Load replies carry the wait-handle ID in Param2.
                    OnLoadTextResponseReceived(serverMessage.Data, (StreamType)serverMessage.Param1, serverMessage.Param2);
                    break;
                case ServerCommand.ServerEvent:
                    serializedMessage = ProcessServerEvent((ServerEventType)serverMessage.Param1);
                    break;
                case ServerCommand.Selection:
                    // For Selection, TextPart and SetFormattingPrinter, the reply's Param1 is the
                    // wait-handle ID matched in SendCommandAndWait.
                    OnCommandResponseReceived(serverMessage.CommandID, serverMessage.Data, serverMessage.Param1);
                    break;
                case ServerCommand.TextPart:
                    OnCommandResponseReceived(serverMessage.CommandID, serverMessage.Data, serverMessage.Param1);
                    break;
                case ServerCommand.SetFormattingPrinter:
                    OnCommandResponseReceived(serverMessage.CommandID, serverMessage.Data, serverMessage.Param1);
                    break;
                default:
                    serializedMessage = serverMessage.SerializeToUTF8();
                    break;
            }

            try
            {
                // Written only while the socket is open; any send error, including a disposed
                // socket, is ignored.
                if (m_ws != null && m_ws.State == WebSocketState.Open && serializedMessage.Length > 0)
                {
                    var buffer = new ArraySegment<byte>(serializedMessage);
                    m_ws.SendAsync(buffer, WebSocketMessageType.Text, true, CancellationToken.None).Wait();
                }
            }
            catch (ObjectDisposedException) { }
            catch { }
        }

        /// <summary>
        /// Returns the message serialized unchanged.
        /// </summary>
        byte[] PrepareGetDialogResourcesResponse(DataContainer serverMessage)
        {
            // We don't receive the document from /GetDialogResources, therefore return the serialized Json file received from the server (via TCP)
            return serverMessage.SerializeToUTF8();
        }

        /// <summary>
        /// Unwraps the save reply and re-wraps it for the browser: binary formats as base64, text
        /// as a UTF-8 string, and an empty Data with the error text on failure.
        /// </summary>
        byte[] PrepareDocumentFileDataMessage(StreamType streamType, byte[] data)
        {
            string exceptionMsg;
            byte[] cmdData = GetSaveCommandResponseContent(out exceptionMsg, data);
            string strDoc;

            if (!string.IsNullOrEmpty(exceptionMsg))
                strDoc = "";
            else
                strDoc = IsBinaryStreamType(streamType) ? Convert.ToBase64String(cmdData) : Encoding.UTF8.GetString(cmdData);

            var msg = new DataContainer(ServerCommand.SaveDocumentFile, new { Data = strDoc, StreamType = streamType, ExceptionMsg = exceptionMsg});
            return msg.SerializeToUTF8();
        }

        /// <summary>
        /// Refreshes the cached property fields from a service state snapshot without queuing
        /// commands, unlike the setters, and marks the components as loaded. Colors arrive as HTML
        /// color strings.
        /// </summary>
        void ApplyWebSocketHandlerState(DataContainer serverMessage)
        {
            WebSocketHandlerState state = JsonConvert.Deserialize<WebSocketHandlerState>(Encoding.UTF8.GetString(serverMessage.Data));

            m_editMode = (EditMode)state.EditMode;
            m_backColor = HtmlColorTranslator.FromHtml(state.BackColor);
            m_statusBarColor = HtmlColorTranslator.FromHtml(state.StatusBarColor);
            m_bDocTargetMarkers = state.DocumentTargetMarkers;
            m_bTableGridLines = state.TableGridLines;
            m_bTextFrameMarkerLines = state.TextFrameMarkerLines;
            m_bControlChars = state.ControlChars;
            m_bTextFieldsEditable = state.TextFieldsEditable;
            m_strFormattingPrinter = state.FormattingPrinter;
            m_userNames = state.UserNames ?? new string[0];
            AreTXComponentsLoaded = true;
        }

       ///<summary> Checks if the specified StreamType implies binary data.</summary>
       ///<returns>
       /// <c>true</c> if the StreamType implies binary data, <c>false</c> if it implies a text format
       ///</returns>
        bool IsBinaryStreamType(StreamType streamType)
        {
            // The binary types are listed explicitly; anything else, including RTF, HTML and plain
            // text, is treated as text.
            switch (streamType)
            {
                case StreamType.InternalFormat:
                case StreamType.InternalUnicodeFormat:
                case StreamType.MSWord:
                case StreamType.AdobePDF:
                case StreamType.WordprocessingML:
                case StreamType.AdobePDFA:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Looks up the string resource under "Resources." plus the requested name. The reply is
        /// queued on the server-command queue, so it goes to the browser.
        /// </summary>
        void ProcessGetResourceCommand(GetResourceCommand cmdRes)
        {
            string resourceName = cmdRes.resourceName;

            string resValue = MVC.ObteZo.GetStringResourceByName("Resources." + resourceName); // Namespaces == Folder
            var rsr = new GetResourceResponse(cmdRes.resourceName, resValue);
            m_serverCommands.Add(new DataContainer(ServerCommand.GetResource, rsr));
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        class GetResourceResponse {
            /// <summary>
            /// Pairs the requested resource name with its looked-up value;
            /// ProcessGetResourceCommand sends one as a GetResource message.
            /// </summary>
            public GetResourceResponse(string resourceName, string data) {
                this.resourceName = resourceName;
                this.data = data;
            }
            public string resourceName { get; set; }
            public string data { get; set; }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        class GetResourceCommand {
            /// <summary>
            /// Target type for the GetResource request body; only resourceName is read.
            /// </summary>
            public string resourceName { get; set; }
        }
        #endregion
    }
}
