using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using System.Threading;
using System.Collections;

using NorvoZo.DocumentServer.DataSources;
using NorvoZo.Web.Server;

namespace NorvoZo.Web
{
    partial class WebSocketHandler
    {

        #region Public methods (editor functionality)
        /// <summary>
        /// Loads a document into the TX DocumentEditor from the local file system.<br />
        /// Depending on the target StreamType, this method expects a different file extensions
        /// for the path variable. Please check the ObteZo Documenton Server API for supported
        /// file extensions and StreamTypes.
        /// </summary>
        /// <param name="path">
        /// A string that contains the full file path of the document to load.
        /// </param>
        /// <param name="streamType">A StreamType for the target document.</param>
        public void LoadText(string path, StreamType streamType)
        {
            if (streamType > StreamType.PlainTextUnicode || streamType == StreamType.InternalFormat)
            {
                var docData = File.ReadAllBytes(path);
                // Set before the wait, then cleared again if the load fails.
                DocumentFileName = path;

                m_documentStreamType = streamType;
                SendLoadCommandAndWait(streamType, docData);
            }
            else
            {
                LoadText(path, (StringStreamType)streamType, Encoding.UTF8);
            }
        }

        // Load the text from the file path as StringStreamType into the TX client
        void LoadText(string path, StringStreamType streamType, Encoding encoding)
        {
            string strText = File.ReadAllText(path, encoding);
            DocumentFileName = path;

            m_documentStreamType = (StreamType)streamType;
            SendLoadCommandAndWait(streamType, strText);
        }


        // Load the data from a provided Filestream (eg. from a string/local file) into the TX client
        // NOTE: The fileStream should be a new instance (or at least at position 0) 
        //       to prevent that no data is read
        public void LoadText(FileStream fileStream, StreamType streamType)
        {
            if (streamType > StreamType.PlainTextUnicode || streamType == StreamType.InternalFormat)
            {
                byte[] data;
                using (MemoryStream ms = new MemoryStream())
                {
                    fileStream.CopyTo(ms);
                    data = ms.ToArray();
                }
                // A stream has no path, so Save is disabled after loading.
                DocumentFileName = "";

                SendLoadCommandAndWait(streamType, data);
            }
            else
            {
                LoadText(fileStream, (StringStreamType)streamType, Encoding.UTF8);
            }
        }

        // NOTE: the fileStream should be a new instance (or at least at position 0) 
        //       to prevent that no data is read
        void LoadText(FileStream fileStream, StringStreamType streamType, Encoding encoding)
        {
            byte[] data;
            using (MemoryStream ms = new MemoryStream())
            {
                fileStream.CopyTo(ms);
                data = ms.ToArray();
            }
            DocumentFileName = "";
            string strText = encoding.GetString(data);

            SendLoadCommandAndWait(streamType, strText);
        }


        // Use when loading a binary document (whose we don't have the filepath) 
        /// <summary>
        /// Loads a document from a local byte array into the TX DocumentEditor.
        /// </summary>
        /// <param name="data">
        /// A byte array that contains the document data to load.
        /// </param>
        /// <param name="streamType">A BinaryStreamType for the target document.</param>
        public void LoadText(byte[] data, BinaryStreamType streamType)
        {
            DocumentFileName = "";
            SendLoadCommandAndWait((StreamType)streamType, data);
        }

        // Use when loading a textual document (whose we don't have the filepath)
        /// <summary>
        /// Loads a document from a provided string into the TX DocumentEditor.
        /// </summary>
        /// <param name="stringData">String with the document to load.</param>
        /// <param name="streamType">A StringStreamType for the target document.</param>
        public void LoadText(string stringData, StringStreamType streamType)
        {
            DocumentFileName = "";
            SendLoadCommandAndWait(streamType, stringData);
        }

        /// <summary>
        /// Loads a database from XML to be used for database fields and 'Print Merge'.
        /// </summary>
        /// <param name="path">
        /// A string that contains the full file path of the XML document to load.
        /// </param>
        public void LoadDatabase(string path)
        {
            var dataSet = new DataSet();
            // Reads into a DataSet and writes it out again with schema, so the service always gets
            // XML with an inline schema.
            dataSet.ReadXml(path);
            LoadDatabase(dataSet);
        }

        /// <summary>
        /// Loads a database from an in-memory XmlDocument to be used for database fields and 'Print Merge'.
        /// </summary>
        /// <remarks>
        /// This approach is beneficial when you handle your database data dynamically in-memory.
        /// </remarks>
        /// <param name="xmlDoc">
        /// An XmlDocument with the data to load.
        /// </param>
        public void LoadDatabase(XmlDocument xmlDoc)
        {
            byte[] data = Encoding.UTF8.GetBytes(xmlDoc.OuterXml);
            LoadXmlDatabaseUtf8(data);
        }

        /// <summary>
        /// Loads a database from a DataSet to be used for database fields and 'Print Merge'.
        /// </summary>
        /// <remarks>
        /// This approach is beneficial when you work with database objects in-memory.
        /// </remarks>
        /// <param name="dataSet">
        /// A DataSet with the data to load.
        /// </param>
        public void LoadDatabase(DataSet dataSet)
        {
            string data;

            using (var sw = new StringWriter())
            {
                // WriteSchema includes the schema so column types are kept.
                dataSet.WriteXml(sw, XmlWriteMode.WriteSchema);
                data = sw.ToString();
            }

            var value = Encoding.UTF8.GetBytes(data);
            LoadXmlDatabaseUtf8(value);
        }

        /// <summary>
        /// Loads a database from an XML file stream to be used for database fields and 'Print Merge'.
        /// </summary>
        /// <remarks>
        /// This approach is helpful when you work with streams directly from your application or file provider.
        /// </remarks>
        /// <param name="fileStream">
        /// A FileStream on an XML document with the data to load. The stream will be read from the beginning of the source.
        /// </param>
        public void LoadDatabase(FileStream fileStream)
        {
            var dataSet = new DataSet();
            dataSet.ReadXml(fileStream);
            LoadDatabase(dataSet);
        }

        public void LoadDataFromModel(IEnumerable model)
        {
            // The thread's current culture decides how numbers and dates are written.
            LoadDataFromModel(model, System.Threading.Thread.CurrentThread.CurrentCulture);
        }

        public void LoadDataFromModel(IEnumerable model, IFormatProvider numberAndDateTimeFormat)
        {
            // "master" is the table name given to the model's rows in the XML.
            var dataSource = new EnumerableDataAdapter(model, "master");
            var xmlString = dataSource.ToXML(numberAndDateTimeFormat);
            var data = Encoding.UTF8.GetBytes(xmlString);
            LoadXmlDatabaseUtf8(data);
        }

        /// <summary>
        /// Loads a JSON Database as a string to be used for database fields and 'Print Merge'.
        /// </summary>
        /// <param name="json">
        /// A string with the data to load.
        /// </param>
        public void LoadJsonData(string json)
        {
            byte[] data = Encoding.UTF8.GetBytes(json);
            LoadJsonDataUtf8(data);
        }

        /// <summary>
        /// Saves a document from the TX DocumentEditor into a local file system.<br />
        /// This method supports all document formats according to the StreamType parameter.
        /// </summary>
        /// <param name="path">
        /// A string that contains a target file path.
        /// </param>
        /// <param name="streamType">A StreamType for the target document.</param>
        public void SaveText(string path, StreamType streamType)
        {
            var docData = SendSaveCommandAndWait(streamType);
            // Throws if the browser reports an error. A null result after teardown writes
            // nothing.
            SaveDocumentDataToPath(docData, path, streamType);
        }

        /// <summary>
        /// Saves the document in the TX DocumentEditor into a FileStream.<br />
        /// This method supports all document formats according to the StreamType parameter.
        /// </summary>
        /// <param name="fileStream">
        /// A FileStream for the ouput.
        /// </param>
        /// <param name="streamType">A StreamType for the target document.</param>
        public void SaveText(FileStream fileStream, StreamType streamType)
        {
            var docData = SendSaveCommandAndWait(streamType);
            SaveDocumentDataToFileStream(docData, fileStream, streamType);
        }

        /// <summary>
        /// Saves the document in the TX DocumentEditor into a local byte array.<br />
        /// This method supports binary formats according to the StreamType parameter.
        /// </summary>
        /// <param name="data">
        /// A local binary buffer for the ouput.
        /// </param>
        /// <param name="streamType">A BinaryStreamType for the target document.</param>
        public void SaveText(out byte[] data, BinaryStreamType streamType)
        {
            data = SendSaveCommandAndWait((StreamType)streamType) ?? new byte[0];
        }

        /// <summary>
        /// Saves the document in the TX DocumentEditor into a provided string.<br />
        /// This method supports text-based formats according to the StreamType parameter.
        /// </summary>
        /// <param name="stringData">
        /// A local string for the ouput.
        /// </param>
        /// <param name="streamType">A StringStreamType for the target document.</param>
        public void SaveText(out string stringData, StringStreamType streamType)
        {
            var docData = SendSaveCommandAndWait((StreamType)streamType);
            // docData is null after teardown, which gives "".
            stringData = docData == null ? "" : Encoding.UTF8.GetString(docData);
        }
        
        /// <summary>
        /// Removes the current document from the ObteZo and sets it up for a new document.
        /// </summary>
        public void ResetContents()
        {
            SendCommand(ServerCommand.ResetContents);
        }
        #endregion
        /// <summary>
        /// This method will be only required if your WebSocketHandler instances get created solely through your 
        /// requests (Web API) and the Client WS connection gets lost. (1) Initial request from the client will 
        /// create a new WebSocketHandler and establish websocket and DSWMF connection.(2) Client is connected.
        /// (3) Client looses the WS connection (e.g. page refresh) -> no instance initialized -> use GetInstance() 
        /// and open a new connection.
        /// This method returns an existing instance given the connection ID.
        /// </summary>
        /// <param name="connectionID">A <c>string</c> that specifies a connection ID.</param>
        /// <returns>
        /// The <c>WebSocketHandler</c> instance given the connectionID m_connectionID, otherwise <c>null</c>.
        /// </returns>
        public static WebSocketHandler GetInstance(string connectionID)
        {
            // Throws ArgumentNullException for a null ID; an unknown ID gives null.
            WebSocketHandler wsHandler;
            lock (s_instances)
                s_instances.TryGetValue(connectionID, out wsHandler);
            return wsHandler;
        }

        #region Non-public methods (file transfer, helpers for the public methods)
        void SaveDocumentDataToPath(byte[] data, string path, StreamType streamType)
        {
            if (data == null)
                return;

            if (string.IsNullOrEmpty(path))
                return;

            if (streamType > StreamType.PlainTextUnicode || streamType == StreamType.InternalFormat)
            {
                // Use the binary data as-is
                File.WriteAllBytes(path, data);
            }
            else
            {
                // text formats need to be encoded accordingly
                WriteTextFormatToPath(data, path, streamType);
            }

            // Only on success does the document take this path; then the browser is told it was
            // saved.
            DocumentFileName = path;
            SendDocumentSavedMessage();
        }

        void SaveDocumentDataToFileStream(byte[] data, FileStream fileStream, StreamType streamType)
        {
            if (data == null)
                return;

            if (streamType > StreamType.PlainTextUnicode || streamType == StreamType.InternalFormat)
            {
                // Copy the binary data as-is
                using (var ms = new MemoryStream(data))
                {
                    // Writes at the stream's current position and leaves it open.
                    ms.CopyTo(fileStream);
                }
            }
            else
            {
                // text formats need to be encoded accordingly
                WriteTextFormatToStream(data, fileStream, streamType);
            }
        }

        // Perform action, wait until the browser response with success message and return the document data
        byte[] SendSaveCommandAndWait(StreamType streamType)
        {
            int nWaitHandleID = m_saveDocumentWaitHandles.GetNextFreeRandomKey();

            AutoResetEvent waitHandle = new AutoResetEvent(false);
            m_saveDocumentWaitHandles[nWaitHandleID] = waitHandle;
            byte[] cmdData = null;

            EventHandler<FileOperationEventArgs> subscriber = null;
            subscriber = (s, e) =>
            {
                if (e.WaitHandleID != nWaitHandleID)
                    return;

                cmdData = e.Data;

                waitHandle.Set();

                this.DocumentDataReceived -= subscriber;
            };

            DocumentDataReceived += subscriber;
            SendSaveDocumentFileCommand(streamType, nWaitHandleID);

            try
            {
                // No timeout: the caller blocks until the browser replies or teardown signals it.
                waitHandle.WaitOne();
            }
            catch { }

            // we should get notified when the browser is closed
            if (cmdData == null)
                return null;

            m_saveDocumentWaitHandles.Remove(nWaitHandleID);

            string exceptionMsg;
            byte[] docData = GetSaveCommandResponseContent(out exceptionMsg, cmdData);

            // Errors from the browser come back as a plain Exception carrying its message.
            if (!string.IsNullOrEmpty(exceptionMsg))
                throw new Exception(exceptionMsg);

            return docData;
        }
        #endregion
    }
}
