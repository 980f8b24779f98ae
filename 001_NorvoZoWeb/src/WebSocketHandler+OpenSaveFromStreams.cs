/*
 * Helpers behind the public load and save API and the selection API, moving document data between
 * disk, streams or memory and the editor. Each request is queued as a command that is forwarded to
 * the service. The calling thread then blocks on an AutoResetEvent until SendDataToBrowser raises
 * an event carrying a reply with the matching wait-handle ID. The reply JSON is parsed for an
 * error message and, for saves, base64 document data. Stream types above PlainTextUnicode plus
 * InternalFormat are handled as binary; the rest are UTF-8 text, except that RTF is written in
 * Encoding.Default.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;

using NorvoZo.DocumentServer.DataSources;
using NorvoZo.Web.Json;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process.Shared;

namespace NorvoZo.Web
{
    partial class WebSocketHandler
    {
        #region Non-public methods (file transfer, helpers for the public methods)
        // Extract the serialized JSON from the document data received when a file is save, when failed - set the exception
        // NOTE: command data is a serialized json
        static byte[] GetSaveCommandResponseContent(out string strExcMsg, byte[] cmdData)
        {
            // Returns null with a message for empty input, unparsable JSON or a non-object.
            // Otherwise it reads the excMsg and data keys: {"excMsg":"","data":"QUJD"} gives the
            // bytes of "ABC" and an empty message.
            byte[] docData = null;
            strExcMsg = "";

            if (cmdData == null || cmdData.Length == 0)
            {
                strExcMsg = ServerResources.Strings.EXC_SAVE_COMMAND_NULL_OR_EMPTY;
                return null;
            }
                
            /* Structure of the object with command len 11+
               "{excMsg":"Folder name is not valid...."} (excMessage - lowercase first char) -- or simple string
               "{\"excMsg\":\"\",\"data\":\"base64Data\"}"
            */

            string strJson = Encoding.UTF8.GetString(cmdData);
            object j = null;

            // try do deserialize the json object 
            // (error responses are no valid documents -> fail to deserialize)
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
                strExcMsg = ServerResources.Strings.EXC_SAVE_COMMAND_UNKNOWN_ERROR;
                return null;
            }

            // extract error message from dictionary if available
            try
            {
                // A missing key or bad base64 throws, and the empty catch keeps what was read so
                // far. So a missing excMsg leaves the message empty and the data null, and a
                // present excMsg without data returns null with that message.
                strExcMsg = (string)dictJson["excMsg"];
                string strDoc = (string)dictJson["data"];
                if(strDoc != null) 
                    docData = Convert.FromBase64String(strDoc);
                // if the Document is not sent, the browser doesn't receive the parameter -> (the parameter is null)
            }
            catch { }

            return docData;
        }


        /// <summary>
        /// The string is sent as its UTF-8 bytes; the StringStreamType value is cast straight to
        /// StreamType.
        /// </summary>
        void SendLoadCommandAndWait(StringStreamType streamType, string stringData)
        {
            byte[] data = Encoding.UTF8.GetBytes(stringData);
            SendLoadCommandAndWait((StreamType)streamType, data);
        }

        /// <summary>
        /// Blocks the calling thread until the reply to a LoadText command arrives. A random unused
        /// key identifies the request. The handle is stored under that key so SignalAllWaitHandles
        /// can release it at teardown, and the one-shot subscriber ignores replies with other IDs.
        /// </summary>
        void SendLoadCommandAndWait(StreamType streamType, byte[] data)
        {
            int nWaitHandleID = m_loadDocumentWaitHandles.GetNextFreeRandomKey();
            AutoResetEvent waitHandle = new AutoResetEvent(false);
            m_loadDocumentWaitHandles[nWaitHandleID] = waitHandle;

            byte[] cmdData = null;

            EventHandler<FileOperationEventArgs> subscriber = null;
            subscriber = (s, e) =>
            {
                if (e.WaitHandleID != nWaitHandleID)
                    return;

                cmdData = e.Data;

                waitHandle.Set();

                this.LoadTextResponseReceived -= subscriber;
            };

            // Subscribing before sending means a fast reply cannot be raised before the handler
            // exists.
            LoadTextResponseReceived += subscriber;
            SendLoadTextCommand(streamType, nWaitHandleID, data);

            try
            {
                // WaitOne has no timeout; only a matching reply or SignalAllWaitHandles releases
                // it.
                waitHandle.WaitOne();
            }
            catch { }

            // we should get notified when the browser is closed
            if (cmdData == null)
                return;

            // Reached only with reply data; freeing the key lets later requests reuse it.
            m_loadDocumentWaitHandles.Remove(nWaitHandleID);

            // An empty or non-object reply counts as a failure with the default text. A JSON
            // object without excMsg yields an empty message, so the load counts as a success.
            string exceptionMsg = GetEmptyCommandResponseContent(cmdData, "Could not load document for unknown reason.");

            if (!string.IsNullOrEmpty(exceptionMsg))
            {
                // A failed load clears the document name, which also queues a command that
                // disables the save menu item.
                DocumentFileName = "";

                SendConsoleLogMessage(exceptionMsg, ConsoleLogType.Error);
            }
        }

        // NOTE: Used for Save- with stream fromat as wel!!
        string GetEmptyCommandResponseContent(byte[] cmdData, string defaultMessage)
        {
            // Returns only error text. That is the default for empty input or a non-object, the
            // parser's message for invalid JSON, and otherwise the excMsg value, or an empty
            // string when the key is missing.
            string exceptionMsg = "";

            if (cmdData == null || cmdData.Length == 0)
                return defaultMessage;

            string strJson = Encoding.UTF8.GetString(cmdData);

            object j = null;

            try
            {
                j = JsonConvert.DeserializeObject(strJson);
            }
            catch(Exception exc)
            {
                return exc.Message;
            }

            // comand response as serializes object (error instance)
            var dictJson = j as System.Collections.Generic.Dictionary<string, object>;

            if (dictJson == null)
            {
                return defaultMessage;
            }
            else
            {
                try
                {
                    exceptionMsg = (string)dictJson["excMsg"];
                }
                catch {}
            }

            return exceptionMsg;
        }

        /// <summary>
        /// XML data goes as a DataBase OpenFile command with sub-type XML; the JSON loader below
        /// uses sub-type JSON.
        /// </summary>
        void LoadXmlDatabaseUtf8(byte[] data) =>
            SendOpenFileCommand(FileType.DataBase, (int)DataBaseType.XML, data);

        void LoadJsonDataUtf8(byte[] data) =>
            SendOpenFileCommand(FileType.DataBase, (int)DataBaseType.JSON, data);

        /// <summary>
        /// The bytes are decoded as UTF-8 and re-encoded: RTF with Encoding.Default, whose code
        /// page depends on the runtime, and everything else as UTF-8. File.WriteAllText writes the
        /// UTF-8 preamble.
        /// </summary>
        static void WriteTextFormatToPath(byte[] data, string path, StreamType streamType)
        {
            var value = Encoding.UTF8.GetString(data);
            var encoding = streamType == StreamType.RichTextFormat ? Encoding.Default : Encoding.UTF8;
            File.WriteAllText(path, value, encoding);
        }

        /// <summary>
        /// Same conversion as WriteTextFormatToPath, but into the caller's stream. Disposing the
        /// StreamWriter also closes fileStream, so it cannot be used afterwards.
        /// </summary>
        void WriteTextFormatToStream(byte[] data, FileStream fileStream, StreamType streamType)
        {
            var value = Encoding.UTF8.GetString(data);
            var encoding = streamType == StreamType.RichTextFormat ? Encoding.Default : Encoding.UTF8;

            using (var sw = new StreamWriter(fileStream, encoding))
            { 
                sw.Write(value);
            }
        }

        /// <summary>
        /// A null text part is sent as type 0, index 0. The reply content is cast to a dictionary
        /// for the Selection constructor, so the service must answer with a JSON object.
        /// </summary>
        internal Selection GetSelectionBounds(TextPart textPart)
        {
            int internalType = textPart == null ? 0 : (int)textPart.TextPartType;
            int index = textPart == null ? 0 : textPart.Index;
            var textPartData = new { TextPartType = (TextPartType)internalType, Index = index };

            return new Selection((System.Collections.Generic.Dictionary<string, object>)
                SendCommandAndWait(ServerCommand.Selection, (int)SelectionCommand.GetStartAndLength, textPartData));
        }

        internal void SetSelectionBounds(Selection selection)
        {
            // Queued without waiting: start, length and text part go as JSON, with both Param2 and
            // the wait-handle ID set to 0.
            SendSelectionCommand(SelectionCommand.SetStartAndLength, 0, 0, selection);
        }

        /// <summary>
        /// Binary formats are read as raw bytes; text formats are read as UTF-8 text and re-encoded
        /// as UTF-8 by SendSelectionLoadCommandAndWait. Unlike LoadText, the current document name
        /// is left unchanged.
        /// </summary>
        internal void SelectionLoad(string path, StreamType streamType, TextPart textPart)
        {
            if (streamType > StreamType.PlainTextUnicode || streamType == StreamType.InternalFormat)
            {
                var data = File.ReadAllBytes(path);
                SendSelectionLoadCommandAndWait(streamType, data, textPart);
            }
            else
            {
                SelectionLoad(path, (StringStreamType)streamType, Encoding.UTF8, textPart);
            }
        }

        void SelectionLoad(string path, StringStreamType streamType, Encoding encoding, TextPart textPart)
        {
            string text = File.ReadAllText(path, encoding);
            SendSelectionLoadCommandAndWait(streamType, text, textPart);
        }

        // Load data from the FileStream
        internal void SelectionLoad(FileStream fileStream, StreamType streamType, TextPart textPart)
        {
            // CopyTo reads from the stream's current position to its end, so a stream already read
            // to the end sends empty data.
            if (streamType > StreamType.PlainTextUnicode || streamType == StreamType.InternalFormat)
            {
                byte[] data;

                using (var ms = new MemoryStream())
                {
                    fileStream.CopyTo(ms);
                    data = ms.ToArray();
                }

                SendSelectionLoadCommandAndWait(streamType, data, textPart);
            }
            else
            {
                SelectionLoad(fileStream, (StringStreamType)streamType, Encoding.UTF8, textPart);
            }
        }

        /// <summary>
        /// Decodes the copied bytes with the given encoding; the caller above passes UTF-8.
        /// </summary>
        void SelectionLoad(FileStream fileStream, StringStreamType streamType, Encoding encoding, TextPart textPart)
        {
            byte[] data;

            using (var ms = new MemoryStream())
            {
                fileStream.CopyTo(ms);
                data = ms.ToArray();
            }

            var text = encoding.GetString(data);
            SendSelectionLoadCommandAndWait(streamType, text, textPart);
        }

        internal void SelectionLoad(byte[] data, BinaryStreamType streamType, TextPart textPart)
        {
            SendSelectionLoadCommandAndWait((StreamType)streamType, data, textPart);
        }

        internal void SelectionLoad(string stringData, StringStreamType streamType, TextPart textPart)
        {
            SendSelectionLoadCommandAndWait(streamType, stringData, textPart);
        }

        /// <summary>
        /// An empty path skips the save command entirely, and an empty reply writes nothing, so no
        /// zero-length file is created.
        /// </summary>
        internal void SelectionSave(string path, StreamType streamType, TextPart textPart)
        {
            // ignore empty filenames
            if (string.IsNullOrEmpty(path))
                return;

            var docData = SendSelectionSaveCommandAndWait(streamType, textPart);

            // don't write an empty file
            if (docData == null || docData.Length == 0)
                return;

            if (streamType > StreamType.PlainTextUnicode || streamType == StreamType.InternalFormat)
            {
                File.WriteAllBytes(path, docData);
            }
            else
            {
                WriteTextFormatToPath(docData, path, streamType);
            }
        }

        /// <summary>
        /// Binary data is copied into the stream as it is. Text goes through
        /// WriteTextFormatToStream, which closes fileStream when it finishes.
        /// </summary>
        internal void SelectionSave(FileStream fileStream, StreamType streamType, TextPart textPart)
        {
            var docData = SendSelectionSaveCommandAndWait(streamType, textPart);

            // don't write an empty file
            if (docData == null || docData.Length == 0)
                return;

            if (streamType > StreamType.PlainTextUnicode || streamType == StreamType.InternalFormat)
            {
                using (var ms = new MemoryStream(docData))
                {
                    ms.CopyTo(fileStream);
                }
            }
            else
            {
                WriteTextFormatToStream(docData, fileStream, streamType);
            }
        }

        internal void SelectionSave(out byte[] data, BinaryStreamType streamType, TextPart textPart)
        {
            data = SendSelectionSaveCommandAndWait((StreamType)streamType, textPart);
        }

        /// <summary>
        /// The reply bytes are decoded as UTF-8, whatever the string format.
        /// </summary>
        internal void SelectionSave(out string stringData, StringStreamType streamType, TextPart textPart)
        {
            var docData = SendSelectionSaveCommandAndWait((StreamType)streamType, textPart);
            stringData = Encoding.UTF8.GetString(docData);
        }

        void SendSelectionLoadCommandAndWait(StringStreamType streamType, string text, TextPart textPart)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            SendSelectionLoadCommandAndWait((StreamType)streamType, data, textPart);
        }

        /// <summary>
        /// Wraps the data in JSON with the text part and base64 content. It then blocks in
        /// SendCommandAndWait with Param1 set to Load and Param2 to the stream type.
        /// </summary>
        void SendSelectionLoadCommandAndWait(StreamType streamType, byte[] docData, TextPart textPart)
        {
            byte[] data = GetSelectionLoadCommandData(docData, textPart);
            SendCommandAndWait(ServerCommand.Selection, (int)SelectionCommand.Load, (int)streamType, data);
        }

        /// <summary>
        /// Waits for the selection of a text part. The reply content must be an object whose
        /// DocData key holds base64 data. Unlike GetSelectionBounds, textPart is dereferenced here,
        /// so it must not be null.
        /// </summary>
        byte[] SendSelectionSaveCommandAndWait(StreamType streamType, TextPart textPart)
        {
            var textPartData = new { TextPartType = textPart.TextPartType, Index = textPart.Index };
            var dict = (System.Collections.Generic.Dictionary<string, object >)SendCommandAndWait(
                ServerCommand.Selection, (int)SelectionCommand.Save, (int)streamType, textPartData);

            return Convert.FromBase64String((string)dict["DocData"]);
        }

        /// <summary>
        /// Produces {TextPartType, Index, DocData} with the document in base64, so binary content
        /// fits in the JSON text.
        /// </summary>
        static byte[] GetSelectionLoadCommandData(byte[] docData, TextPart textPart)
        {
            string sDocData = Convert.ToBase64String(docData);
            string json = JsonConvert.Serialize(new { TextPartType = textPart.TextPartType, Index = textPart.Index, DocData = sDocData });
            return Encoding.UTF8.GetBytes(json);
        }

        /// <summary>
        /// Param3 = 1 marks the command as carrying its own data, so OpenFile(DataContainer)
        /// forwards it without reading a file.
        /// </summary>
        void SendOpenFileCommand(FileType fileType, int subFileType, byte[] data) =>
            SendCommand(ServerCommand.OpenFile, (int)fileType, subFileType, 1, data);

        void SendSetEditModeCommand(EditMode editMode) =>
            SendCommand(ServerCommand.EditMode, (int)editMode);
        
        /// <summary>
        /// Only the R, G and B components are sent; the alpha channel is dropped.
        /// </summary>
        void SendBackColorCommand(Color backColor)
        {
            string json = JsonConvert.Serialize(new { R = backColor.R, G = backColor.G, B = backColor.B });
            byte[] data = Encoding.UTF8.GetBytes(json);
            SendCommand(ServerCommand.BackColor, data);
        }

        void SendStatusBarColorCommand(Color color)
        {
            var statusBarColor = new { R = color.R, G = color.G, B = color.B };
            string json = JsonConvert.Serialize(statusBarColor);
            byte[] data = Encoding.UTF8.GetBytes(json);
            SendCommand(ServerCommand.StatusBarColor, data);
        }

        /// <summary>
        /// The wait-handle ID travels in Param2. SendDataToBrowser passes every SaveDocumentFile
        /// reply whose Param2 is not -1 to DocumentDataReceived.
        /// </summary>
        void SendSaveDocumentFileCommand(StreamType streamType, int nWaitHandleID) =>
            SendCommand(ServerCommand.SaveDocumentFile, (int)streamType, nWaitHandleID);

        // Structure of the client's response object:				  
        //"{excMsg":"Folder name is not valid...."} (excMessage - lowercase first char) -- or simple string; 
        //"{\"excMsg\":\"\",\"data\":\"base64Data\"}"
        void SendLoadTextCommand(StreamType streamType, int nWaitHandleID, byte[] data) =>
            SendCommand(ServerCommand.LoadText, (int)streamType, nWaitHandleID, data);

        void SendDocumentSavedMessage(string msgSuccess = null) =>
            m_serverCommands.Add(new DataContainer(ServerCommand.DocumentSaved, new { Message = msgSuccess }));

        /// <summary>
        /// Without a selection, only the command and the parameters are sent. With one, its start,
        /// length and text part (or null) go as JSON. Param2 carries param2, and Param3 carries the
        /// wait-handle ID.
        /// </summary>
        void SendSelectionCommand(SelectionCommand selCmd, int nWaitHandleID, int param2, Selection selection = null)
        {
            object textPart = selection != null && selection.TextPart != null ? new { Index = selection.TextPart.Index, TextPartType = selection.TextPart.TextPartType } : null;

            if (selection != null)
            {
                string json = JsonConvert.Serialize(new { Start = selection.Start, Length = selection.Length, TextPart = textPart });
                byte[] data = Encoding.UTF8.GetBytes(json);
                SendCommand(ServerCommand.Selection, (int)selCmd, param2, nWaitHandleID, data);
            }
            else
                SendCommand(ServerCommand.Selection, (int)selCmd, param2, nWaitHandleID);
        }

        /// <summary>
        /// Sends without waiting, with the wait-handle ID in Param3 rather than going through
        /// SendCommandAndWait.
        /// </summary>
        void SendSelectionLoadCommand(StreamType streamType, int nWaitHandleID, byte[] data) =>
            SendCommand(ServerCommand.Selection, (int)SelectionCommand.Load, (int)streamType, nWaitHandleID, data);
        #endregion
    }
}
