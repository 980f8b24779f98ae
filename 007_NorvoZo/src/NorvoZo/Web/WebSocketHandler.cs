/*
 * Bridges one browser WebSocket and a TCP document service. An ASP.NET handler accepts the socket,
 * connects to the configured service endpoint, and starts four threads that move messages both
 * ways through two blocking queues. m_browserCommands holds messages bound for the service:
 * browser input plus commands queued by this class's own API. m_serverCommands holds messages
 * bound for the browser: service input plus locally built replies, logs and dialogs. File dialogs,
 * server-side file open and save under per-type root folders, and resource requests are answered
 * locally, and synchronous calls block on an AutoResetEvent until the service reply with their id
 * is raised as a private event. When any worker thread ends, EstablishServerConnection tears the
 * session down and unregisters the handler from the static connection-ID map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Threading;
using System.Xml;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reflection;
using System.IO;
using System.Drawing;
using System.Collections.Concurrent;
using System.Collections;
using System.Web;
using System.Web.WebSockets;
using System.Timers;

using Internal;
using NorvoZo.Web.Json;
using NorvoZo.Web.Server;
using Timer = System.Timers.Timer;
using MessageType = NorvoZo.Web.Server.ConsoleLogType;

namespace NorvoZo.Web
{
    /// <summary>
    /// One instance serves one WebSocket request, because IsReusable is false. Instance fields hold
    /// that connection's queues, sockets, file-dialog position and cached editor settings. Static
    /// fields hold the endpoint defaults, the shared localized strings and the map from connection
    /// ID to live handler.
    /// </summary>
    public class WebSocketHandler : IHttpHandler
    {
        #region Construction

        /// <summary>
        /// Sets process-wide defaults: the loopback address with DefaultServicePort, default
        /// LocalizedStrings, and an empty connection map. LoopbackBytes must be assigned before
        /// s_serviceAddress is built from it.
        /// </summary>
        static WebSocketHandler()
        {
            s_resources = new LocalizedStrings();
            s_servicePort = DefaultServicePort;
            LoopbackBytes = new byte[] { 127, 0, 0, 1 };
            s_webSocketHandlers = new Dictionary<string, WebSocketHandler>();
            s_serviceAddress = new IPAddress(LoopbackBytes);
        }

        /// <summary>
        /// Creates a Web Socket handler.
        /// </summary>
        public WebSocketHandler()
        {
            // Stays false until the service reports a TXComponentsLoaded server event, which
            // ProcessServerAction records.
            AreTXComponentsLoaded = false;
        }

        /// <summary>
        /// Creates a Web Socket handler with the specified socket server IP address and TCP port.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public WebSocketHandler(IPAddress serviceAddress, int servicePort = DefaultServicePort) : this()
        {
            // Any value from 0 to 65535 inclusive passes, so 65536 or -1 throws. The address is
            // not checked here; a null one falls back to the static ServiceAddress when the
            // connection is made.
            if (servicePort < 0 || servicePort > UInt16.MaxValue)
                throw new ArgumentOutOfRangeException("servicePort");

            m_serviceAddress = serviceAddress;
            m_servicePort = servicePort;
        }

        /// <summary>
        /// Creates a Web Socket handler with the specified socket server hostname or IP address and TCP port.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public WebSocketHandler(string hostNameOrAddress, int servicePort = DefaultServicePort) : this()
        { 
            if (servicePort < 0 || servicePort > UInt16.MaxValue)
                throw new ArgumentOutOfRangeException("servicePort");

            // Only the first address DNS returns is kept, and the name is resolved once here
            // rather than at connect time. An empty result throws; a failed lookup raises whatever
            // Dns.GetHostAddresses throws.
            var ip = Dns.GetHostAddresses(hostNameOrAddress).FirstOrDefault();

            if (ip == null)
                throw new Exception(String.Format("Host '{0}' not found.", hostNameOrAddress));

            m_serviceAddress = ip;
            m_servicePort = servicePort;
        }

        #endregion

        #region Properties

        /// <summary>
        /// IHttpHandler member. Returns always false.
        /// </summary>
        public bool IsReusable { get { return false; } }

        /// <summary>
        /// Gets/Sets whether the obtezo resource JavaScripts have been loaded.
        /// </summary>
        public bool AreTXComponentsLoaded
        {
            get { return m_bAreTXComponentsLoaded; }
            private set { m_bAreTXComponentsLoaded = value; }
        }

        /// <summary>
        /// Gets/Sets the TCP port of the socket server.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Port value must be between 0 and 65535.</exception>
        public static int ServicePort
        {
            get { return s_servicePort; }
            // The static port is used by every handler whose own port was not set by a
            // constructor. It is read at connect time, so a change affects only connections
            // established afterwards.
            set
            {
                if (value < 0 || value > UInt16.MaxValue)
                    throw new ArgumentOutOfRangeException();

                s_servicePort = value;
            }
        }

        /// <summary>
        /// Gets/Sets the IP address of the socket server.
        /// </summary>
        /// <exception cref="ArgumentNullException">Address cannot be null.</exception>
        public static IPAddress ServiceAddress
        {
            get { return s_serviceAddress; }
            // Null is rejected so that EstablishServerConnection always has an address to fall
            // back to when no per-instance address was given.
            set
            {
                if (value == null)
                    throw new ArgumentNullException();

                s_serviceAddress = value;
            }
        }

        /// <summary>
        /// Shared by all handlers. LoadControlResources replaces the whole instance when the
        /// service sends ControlResources.
        /// </summary>
        internal static LocalizedStrings Resources
        {
            get { return s_resources; }
        }

        #endregion

        #region IHttpHandler Implementation

        /// <summary>
        /// Accepts only WebSocket upgrades; any other request throws. The accepted socket is served
        /// by ProcessWebSocketRequest, which runs for the whole session.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            if (!context.IsWebSocketRequest)
                throw new Exception("Invoked with non-websocket request: " + context.Request.Path);

            // The browser must ask for the "NorvoZo.Web" subprotocol when it opens the socket.
            context.AcceptWebSocketRequest(ProcessWebSocketRequest, new AspNetWebSocketOptions
            {
                SubProtocol = "NorvoZo.Web"
            });
        }

        #endregion

        #region WebSocket Lib Code

        #region Fields

        /// <summary>
        /// Base folder for DefaultRootDirectories; each file type gets its own subfolder under it.
        /// </summary>
        private const string DefaultUserFilesDirectory = "C:\\inetpub\\wwwroot\\userFiles";
        /// <summary>
        /// Used as the constructor default and as the initial value of the static ServicePort.
        /// </summary>
        internal const int DefaultServicePort = 4282;
        internal static readonly byte[] LoopbackBytes;
        /// <summary>
        /// The monitor timer ticks every MonitorIntervalSeconds. It ends the session once no
        /// browser-queue command has been handled for InactivityTimeoutMinutes.
        /// </summary>
        private const int MonitorIntervalSeconds = 5;
        private const int InactivityTimeoutMinutes = 3;
        internal const int MaxWaitSeconds = 30;

        /// <summary>
        /// Format codes sent with OpenFile for database loads and returned by
        /// GetDataBaseFormatType. 0 there means the extension was not recognized.
        /// </summary>
        private const int DataBaseXmlFormat = 1;
        private const int DataBaseJsonFormat = 2;

        /// <summary>
        /// Maps a browser-supplied connection ID to its live handler. Requests run on many threads,
        /// so every access locks the dictionary object itself.
        /// </summary>
        private static Dictionary<string, WebSocketHandler> s_webSocketHandlers;
        private static LocalizedStrings s_resources;
        private static int s_servicePort;
        private static IPAddress s_serviceAddress;

        /// <summary>
        /// Empty until the browser sends SetConnectionID. While empty, shutdown skips the map
        /// removal, because the handler was never added.
        /// </summary>
        string m_connectionID = "";
        /// <summary>
        /// Tracks which file type and folder the browser's file dialog shows. A null DirectoryInfo
        /// means browsing starts at that type's root.
        /// </summary>
        BrowserState m_fileDialogInfo = new BrowserState();
        /// <summary>
        /// Caption for error dialogs raised while opening files. It is filled once from the dialog
        /// strings the browser sends.
        /// </summary>
        string m_dialogCaption = "";

        /// <summary>
        /// Pending synchronous load and save requests, keyed by their correlation id.
        /// AbortConnectionWaitHandles sets every handle still left here at shutdown.
        /// </summary>
        ConcurrentDictionary<int, AutoResetEvent> m_loadStreamWaitHandles = new ConcurrentDictionary<int, AutoResetEvent>();
        ConcurrentDictionary<int, AutoResetEvent> m_documentDataWaitHandles = new ConcurrentDictionary<int, AutoResetEvent>();

        /// <summary>
        /// Root folders per file type. Every server-side file access and every dialog navigation
        /// step is checked against the matching root.
        /// </summary>
        private WebRootPaths m_rootDirectories = new WebRootPaths();

        /// <summary>
        /// Backing field for m_serverFileName. Empty means the document has no server file to save
        /// back to.
        /// </summary>
        private string m_strFile = "";
        /// <summary>
        /// Format used when a browser Save writes the document back to m_strFile. SaveServerDoc
        /// treats 0 as no format.
        /// </summary>
        private StreamType m_serverFileFormat;

        /// <summary>
        /// Cached editor settings. Each property setter stores its value and pushes it into the
        /// session, while the getters only return the cache.
        /// </summary>
        EditMode m_editMode = EditMode.Edit;
        Color m_backColor = DefaultColors.Background;
        Color m_statusBarColor = DefaultColors.StatusBar;
        bool m_bSaveDocQuestionDialogEnabled = true;
        bool m_bContextMenusEnabled = true;
        bool m_bDocTargetMarkersEnabled = true;
        bool m_bTableGridLinesEnabled = true;
        bool m_bTextFrameMarkerLinesEnabled = true;
        bool m_bControlCharsEnabled = false;
        bool m_bTextFieldsEditable = false;
        string m_formattingPrinter = "Standard";
        string[] m_userNames = new string[0];

        /// <summary>
        /// Pending SendCommandAndWait calls, keyed by correlation id.
        /// </summary>
        ConcurrentDictionary<int, AutoResetEvent> m_responseWaitHandles = new ConcurrentDictionary<int, AutoResetEvent>();

        /// <summary>
        /// Consumed by ProcessBrowserCommands. Anything not handled locally is forwarded to the TCP
        /// service.
        /// </summary>
        BlockingCollection<ServerMessage> m_browserCommands = new BlockingCollection<ServerMessage>();
        /// <summary>
        /// Consumed by ProcessServerCommands. Anything not handled locally is sent to the browser
        /// by ForwardServerCommand.
        /// </summary>
        BlockingCollection<ServerMessage> m_serverCommands = new BlockingCollection<ServerMessage>();

        /// <summary>
        /// Created in EstablishServerConnection. A nullable per-instance endpoint set by a
        /// constructor overrides the static one.
        /// </summary>
        TcpClient m_tcpClient;
        NetworkStream m_socketStream;
        WebSocket m_webSocket;
        int? m_servicePort;
        IPAddress m_serviceAddress;

        /// <summary>
        /// Started only after the TCP connection succeeds. Unsubscribed after a timeout fires, and
        /// stopped during teardown.
        /// </summary>
        Timer m_connectionMonitor = new Timer();
        /// <summary>
        /// Refreshed after each browser-queue command is handled without error. This includes
        /// commands queued by this class's own API.
        /// </summary>
        DateTime m_lastClientActionTimeStamp = DateTime.Now;

        bool m_bAreTXComponentsLoaded;

        #endregion

        /// <summary>
        /// DocumentDataReceived event will be invoked when document data has been received by the server after a RequestDocumentData call.
        /// </summary>
        private event EventHandler<StreamRequest> DocumentDataReceived;

        /// <summary>
        /// LoadTextResponseReceived event will be invoked when the server will be notified to sucessfully load a document.
        /// </summary>
        private event EventHandler<StreamRequest> LoadTextResponseReceived;

        /// <summary>
        /// CommandResponseReceived event will be invoked when the response to a synchronously sent command has been received.
        /// </summary>
        private event EventHandler<ServerCommandMessage> CommandResponseReceived;

        /// <summary>
        /// Invokes the DocumentDataReceived event (if defined).
        /// </summary>
        /// <param name="documentData">Document data in a byte array.</param>
        /// <param name="streamType">StreamType.</param>
        /// <param name="id">Unique identifier associated with the requested document.</param>
        private void OnDocumentDataReceived(byte[] documentData, StreamType streamType, int id)
        {
            // Runs on the server queue thread. Each waiting GetDocumentData handler sees every
            // reply and ignores it unless the index matches its own id.
            if (DocumentDataReceived == null)
                return;

            DocumentDataReceived(this, new StreamRequest(documentData, streamType, id));
        }

        /// <summary>
        /// Invokes the LoadTextResponseReceived event (if defined).
        /// </summary>
        private void OnLoadTextResponseReceived(byte[] cmdData, StreamType streamType, int id)
        {
            if (LoadTextResponseReceived == null)
                return;

            LoadTextResponseReceived(this, new StreamRequest(cmdData, streamType, id));
        }

        /// <summary>
        /// Invokes the CommandResponseReceived event (if defined).
        /// </summary>
        private void OnCommandResponseReceived(ServerCommand commandID, byte[] cmdData, int id)
        {
            // The id given here is the reply's TaskID, passed in by ForwardServerCommand.
            if (CommandResponseReceived == null)
                return;

            CommandResponseReceived(this, new ServerCommandMessage(commandID, cmdData, id));
        }

        /// <summary>
        /// Handles special server actions.
        /// </summary>
        /// <param name="serverAction"></param>
        /// <returns>Returns responses for handled actions.</returns>
        private byte[] ProcessServerAction(ServerEventType serverAction)
        {
            // TXComponentsLoaded only records the flag and returns an empty array, which
            // ForwardServerCommand then does not send. DocumentLoaded answers with the current
            // file name. Any other event also yields an empty array.
            switch (serverAction)
            {
                case ServerEventType.TXComponentsLoaded:
                    AreTXComponentsLoaded = true;
                    break;

                case ServerEventType.DocumentLoaded:
                    return GetDocumentLoadedResponse();
            }

            return new byte[0];
        }

        /// <summary>
        /// Builds the server event response that carries the current server file name.
        /// </summary>
        private byte[] GetDocumentLoadedResponse()
        {
            // The name is an empty string when no server file is set, since the setter never
            // stores null.
            var eventData = new { args = new { fileName = m_serverFileName } };
            var srvCmd = new ServerMessage(ServerCommand.ServerEvent, (int)ServerEventType.DocumentLoaded, eventData);
            return srvCmd.Serialize();
        }

        /// <summary>
        /// Answers the browser's file dialog with a GetFileList message. Its payload is a JSON
        /// object with the file names and readable subfolder names of the current folder.
        /// </summary>
        private byte[] GetFileList(FileType fileType)
        {
            var path = "";

            // Switching file type drops the current folder. For example, browsing images after
            // documents starts at the image root rather than inside the document tree.
            if (m_fileDialogInfo.FileType != fileType)
                m_fileDialogInfo.DirectoryInfo = null;

            m_fileDialogInfo.FileType = fileType;

            // A root is chosen only when no folder is remembered. For any other file type value,
            // path stays empty.
            if (m_fileDialogInfo.DirectoryInfo == null)
                switch (fileType)
                {
                    case FileType.Document:
                        path = m_rootDirectories.DocumentRoot;
                        break;
                    case FileType.DataBase:
                        path = m_rootDirectories.DataBaseRoot;
                        break;
                    case FileType.Image:
                        path = m_rootDirectories.ImageRoot;
                        break;
                }

            var files = new string[0];
            var directories = new string[0];

            // A missing root folder is not treated as an error: both lists stay empty and the
            // browser gets an empty dialog. Other exceptions propagate to the caller.
            try
            {
                if (m_fileDialogInfo.DirectoryInfo == null)
                    m_fileDialogInfo.DirectoryInfo = new DirectoryInfo(path);

                files = GetFiles(m_fileDialogInfo.DirectoryInfo);
                directories = GetDirectories(m_fileDialogInfo.DirectoryInfo);
            }
            catch (DirectoryNotFoundException) { }

            var result = JsonConvert.Serialize(new { files = files, directories = directories });

            var srvCmd = new ServerMessage(ServerCommand.GetFileList, Encoding.UTF8.GetBytes(result));
            return srvCmd.Serialize();
        }

        /// <summary>
        /// Handles a Save As request from the browser. The JSON arguments carry the dialog
        /// captions, base64 document data, the stream type, and a file name relative to the
        /// document root.
        /// </summary>
        private void SaveDocumentAs(string data)
        {
            // Fallback caption, used when parsing fails before msgBoxCaption is read.
            string msgBoxCaption = "Error";

            try
            {
                var args = (Dictionary<string, object>)JsonConvert.DeserializeObject(data);

                msgBoxCaption = (string)args["msgBoxCaption"];
                var msgSuccess = (string)args["msgSuccess"];

                var cmdData = Convert.FromBase64String((string)args["documentData"]);
                // A value that does not unbox to StreamType throws and ends in the error dialog
                // below.
                var streamType = (StreamType)args["streamType"];
                var filePath = (string)args["filename"];

                // Writes under the document root and, on success, makes the file the current
                // server file.
                SaveServerFile(cmdData, streamType, filePath);

                SendDocumentSaved(msgSuccess);

                // send save command to browser (necessary, because the document might be saved already)
                var srvCmd = new ServerMessage(ServerCommand.Save);
                srvCmd.Send(m_socketStream);
            }
            catch (Exception e)
            {
                // Any parse, decode or write failure becomes a dialog in the browser rather than
                // ending the session.
                ShowExceptionDialog(msgBoxCaption, e.Message);
            }
        }

        /// <summary>
        /// Ignored while no folder is being browsed, because ChangeDirectory resolves against the
        /// current folder.
        /// </summary>
        private void OpenDirectory(ServerMessage browserCmd)
        {
            if (m_fileDialogInfo.DirectoryInfo == null)
                return;

            string directory = Encoding.UTF8.GetString(browserCmd.CommandData);

            ChangeDirectory(directory);
        }

        /// <summary>
        /// ".." at the root of the current file type is ignored, so the dialog cannot climb above
        /// that root.
        /// </summary>
        private void ChangeDirectory(string directory)
        {
            if (directory == ".." && IsServerFileInRootDirectory(m_fileDialogInfo.DirectoryInfo.FullName))
                return;

            try
            {
                if (directory == "..")
                {
                    m_fileDialogInfo.DirectoryInfo = m_fileDialogInfo.DirectoryInfo.Parent;
                }
                else
                {
                    // The name is combined with the current folder and then checked against the
                    // root. For example "..\..\x" resolves outside the root and is refused with a
                    // console message.
                    var path = Path.Combine(m_fileDialogInfo.DirectoryInfo.FullName, directory);

                    if (!IsRequestedServerFileInRootDirectory(path))
                    {
                        SendConsoleLogMessage("Requested directory is not inside the specified root directory.", MessageType.Error);
                        return;
                    }

                    m_fileDialogInfo.DirectoryInfo = new DirectoryInfo(path);
                }

                // The refreshed listing is produced later on the server queue thread:
                // ForwardServerCommand handles this GetFileList with the file type as TaskID.
                m_serverCommands.Add(new ServerMessage(ServerCommand.GetFileList, (int)m_fileDialogInfo.FileType));
            }
            catch { }
        }

        /// <summary>
        /// Fills an OpenFile, InsertDocumentFile or AppendDocumentFile command with the bytes of
        /// the named server file before it is forwarded. A nonzero RequestID passes the command
        /// through untouched. A false return means the file was not read.
        /// </summary>
        private bool TryOpenFile(ServerMessage browserCmd)
        {
            if (browserCmd.RequestID != 0)
                return true;

            string relative_path = Encoding.UTF8.GetString(browserCmd.CommandData);

            try
            {
                // strip all path information and set filename
                relative_path = Path.GetFileName(relative_path);

                // TaskID carries the file type and ContentType the requested format.
                // GetServerFileData may replace the format based on the file extension.
                var fileType = (FileType)browserCmd.TaskID;
                var contentType = browserCmd.ContentType;

                byte[] fileData;
                if (!GetServerFileData(relative_path, fileType, ref contentType, out fileData, browserCmd.CommandID))
                    return false;

                // Documents and databases travel as base64 text; image bytes are forwarded raw.
                if ((FileType.Document == fileType || FileType.DataBase == fileType))
                {
                    var base64String = Convert.ToBase64String(fileData);
                    fileData = Encoding.UTF8.GetBytes(base64String);
                }

                browserCmd.ContentType = contentType;
                browserCmd.CommandData = fileData;
            }
            catch (Exception e)
            {
                ShowExceptionDialog(m_dialogCaption, e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resolves filename inside the dialog's current folder, or the type's root when none is
        /// set. It picks the content type, reads the whole file, and returns false on a refused
        /// path or a read failure.
        /// </summary>
        private bool GetServerFileData(string filename, FileType type, ref int contentType, out byte[] data, ServerCommand commandID)
        {
            var serverFile = "";
            var extension = Path.GetExtension(filename).ToLower();

            data = new byte[0];

            switch (type)
            {
                case FileType.Document:
                    // Document formats always come from the extension. For example ".RTF" gives
                    // RichTextFormat, and an unknown extension gives 0.
                    contentType = GetDocumentStreamType(extension);
                    serverFile = m_fileDialogInfo.DirectoryInfo != null ? m_fileDialogInfo.DirectoryInfo.FullName : m_rootDirectories.DocumentRoot;
                    break;
                case FileType.Image:
                    serverFile = m_fileDialogInfo.DirectoryInfo != null ? m_fileDialogInfo.DirectoryInfo.FullName : m_rootDirectories.ImageRoot;
                    break;
                case FileType.DataBase:
                    // A database format sent by the browser is kept; only a value of 0 or less is
                    // replaced from the extension.
                    if (contentType <= 0)
                        contentType = GetDataBaseFormatType(extension);
                    serverFile = m_fileDialogInfo.DirectoryInfo != null ? m_fileDialogInfo.DirectoryInfo.FullName : m_rootDirectories.DataBaseRoot;
                    break;
            }

            serverFile = Path.Combine(serverFile, filename);

            // Only the containing folder is checked, and it is checked against the root of the
            // given type rather than the dialog's type.
            if (!IsRequestedServerFileInRootDirectory(Path.GetDirectoryName(serverFile), type))
            {
                SendConsoleLogMessage("Requested file path is not inside the specified root directory.", MessageType.Error);
                return false;
            }

            try
            {
                data = File.ReadAllBytes(serverFile);

                // Only opening a document changes the current server file. Inserts, appends,
                // images and databases leave it as it was, so Save still targets the opened
                // document.
                if (FileType.Document == type && ServerCommand.OpenFile == commandID)
                {
                    m_serverFileName = serverFile;
                    m_serverFileFormat = (StreamType)contentType;
                }

                return true;
            }
            catch
            {
                // Read failures are shown to the user and reported as false; the exception itself
                // is dropped.
                ShowExceptionDialog(m_dialogCaption, "Could not open file '" + filename + "'.");
            }

            return false;
        }

        /// <summary>
        /// filename is taken relative to the document root. A rooted filename replaces the root in
        /// Path.Combine, and the folder check below then decides whether it is allowed.
        /// </summary>
        private void SaveServerFile(byte[] data, StreamType streamType, string filename)
        {
            var serverFile = Path.Combine(m_rootDirectories.DocumentRoot, filename);

            // For example, root C:\Root\documents with "..\a.tx" gives the folder
            // C:\Root\documents\.., which normalizes to C:\ROOT and is refused.
            if (!IsRequestedServerFileInRootDirectory(Path.GetDirectoryName(serverFile), FileType.Document))
            {
                SendConsoleLogMessage("File path is not inside the specified root directory.", MessageType.Error);
                return;
            }

            // InternalFormat and the types above PlainText are binary and written unchanged.
            if (streamType > StreamType.PlainText || streamType == StreamType.InternalFormat)
                SaveBinaryFile(data, serverFile);
            else
                SaveTextFile(data, streamType, serverFile);

            // Setting the name also queues EnableSaveMenuItem, so the browser's Save entry becomes
            // enabled after a Save As.
            m_serverFileName = serverFile;
            m_serverFileFormat = streamType;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so the written bytes fully replace its
        /// content.
        /// </summary>
        private static void SaveBinaryFile(byte[] data, string serverFile)
        {
            using (var writer = new BinaryWriter(File.Open(serverFile, FileMode.Create)))
                writer.Write(data);
        }

        /// <summary>
        /// The bytes are written unchanged, with a UTF-8 byte order mark put in front for every
        /// text format except RTF.
        /// </summary>
        private static void SaveTextFile(byte[] data, StreamType streamType, string serverFile)
        {
            using (var writer = new BinaryWriter(File.Open(serverFile, FileMode.Create)))
            {
                if (streamType != StreamType.RichTextFormat)
                    data = Encoding.UTF8.GetPreamble().Concat(data).ToArray();

                writer.Write(data);
            }
        }

        /// <summary>
        /// Returns names only, not paths, of all files directly in the folder, hidden ones
        /// included.
        /// </summary>
        private static string[] GetFiles(DirectoryInfo d)
        {
            return d.GetFiles("*.*", SearchOption.TopDirectoryOnly).Select(fi => fi.Name).ToArray();
        }

        /// <summary>
        /// Builds the dialog's folder list. It starts with ".." when the folder is not the root and
        /// its parent can be listed, followed by the names of readable, non-hidden subfolders.
        /// </summary>
        private string[] GetDirectories(DirectoryInfo d)
        {
            var directories = new List<string>();

            // Compared against the root of the dialog's current file type.
            if (!IsServerFileInRootDirectory(d.FullName))
                if (IsDirReadable(d.Parent)) // add link to parent directory if readable
                    directories.Add("..");

            // select readable directories that are not Hidden
            var readableDirectories = d.GetDirectories().Where(di => IsDirReadable(di) && (di.Attributes & FileAttributes.Hidden) == 0);

            directories.AddRange(readableDirectories.Select(di => di.Name));

            return directories.ToArray();
        }

        /// <summary>
        /// Tests readability by actually listing the folder's files. Access or security denials
        /// count as unreadable, and so does a null parent at a drive root. Other IO errors
        /// propagate.
        /// </summary>
        private static bool IsDirReadable(DirectoryInfo dir)
        {
            if (dir == null)
                return false;

            try
            {
                dir.GetFiles("*.*", SearchOption.TopDirectoryOnly);
                return true;
            }
            catch (UnauthorizedAccessException) { }
            catch (System.Security.SecurityException) { }

            return false;
        }

        /// <summary>
        /// True only for the exact root folder of the dialog's file type after normalization, so
        /// C:\Root\docs\ and c:\root\DOCS both match it.
        /// </summary>
        private bool IsServerFileInRootDirectory(string filepath)
        {
            return NormalizePath(GetCurrentServerRootDirectory()) == NormalizePath(filepath);
        }

        /// <summary>
        /// Accepts the root itself or any path below it. The separator is appended before the
        /// prefix test so that a sibling such as C:\Root\docs2 is not taken for a child of
        /// C:\Root\docs. Null or empty input is refused.
        /// </summary>
        private bool IsRequestedServerFileInRootDirectory(string inputDirectoryPath, FileType? optionalFileType = null)
        {
            if (string.IsNullOrEmpty(inputDirectoryPath))
                return false;

            var normalizedRootPath = NormalizePath(GetCurrentServerRootDirectory(optionalFileType));
            var normalizedInputDirectoryPath = NormalizePath(inputDirectoryPath);

            return normalizedInputDirectoryPath == normalizedRootPath
                || normalizedInputDirectoryPath.StartsWith(normalizedRootPath + Path.DirectorySeparatorChar, StringComparison.Ordinal);
        }

        /// <summary>
        /// Uses the explicit type when one is given, otherwise the dialog's current type. An
        /// unknown type yields an empty string.
        /// </summary>
        private string GetCurrentServerRootDirectory(FileType? fileType = null)
        {
            var path = "";

            switch (fileType ?? m_fileDialogInfo.FileType)
            {
                case FileType.DataBase:
                    path = m_rootDirectories.DataBaseRoot;
                    break;
                case FileType.Document:
                    path = m_rootDirectories.DocumentRoot;
                    break;
                case FileType.Image:
                    path = m_rootDirectories.ImageRoot;
                    break;
            }

            return path;
        }

        /// <summary>
        /// Resolves relative parts and "..", upper-cases with the invariant culture, and drops
        /// trailing separators. Comparisons therefore ignore case and a final slash; for example
        /// c:\Root\Docs\ becomes C:\ROOT\DOCS.
        /// </summary>
        private static string NormalizePath(string filename)
        {
            return Path.GetFullPath(filename).ToUpperInvariant().TrimEnd(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Lower-cases the extension again, so callers may pass it in any case. Unlisted extensions
        /// return 0.
        /// </summary>
        private static int GetDocumentStreamType(string fileExtension)
        {
            switch (fileExtension.ToLower())
            {
                case ".html":
                case ".htm":
                    return (int)StreamType.HTMLFormat;
                case ".rtf":
                    return (int)StreamType.RichTextFormat;
                case ".txt":
                    return (int)StreamType.PlainText;
                case ".doc":
                    return (int)StreamType.MSWord;
                case ".pdf":
                    return (int)StreamType.AdobePDF;
                case ".docx":
                    return (int)StreamType.WordprocessingML;
                case ".xlsx":
                    return (int)StreamType.SpreadsheetML;
                case ".tx":
                    return (int)StreamType.InternalFormat;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// ".json" and ".xml" in any case map to the two database format codes; anything else
        /// returns 0.
        /// </summary>
        private static int GetDataBaseFormatType(string fileExtension)
        {
            switch (fileExtension.ToLower())
            {
                case ".json":
                    return DataBaseJsonFormat;
                case ".xml":
                    return DataBaseXmlFormat;
            }

            return 0;
        }

        /// <summary>
        /// Every assignment is sent, even when the value has not changed.
        /// </summary>
        public EditMode EditMode
        {
            get { return m_editMode; }
            set
            {
                m_editMode = value;
                SendEditMode(value);
            }
        }

        public Color BackColor
        {
            get { return m_backColor; }
            set
            {
                m_backColor = value;
                SetBackColor(value);
            }
        }

        public Color StatusBarColor
        {
            get { return m_statusBarColor; }
            set {
                m_statusBarColor = value;
                SendStatusBarColor(value);
            }
        }

        /// <summary>
        /// Unlike the other settings, this one is queued toward the browser on the server-command
        /// queue rather than toward the service.
        /// </summary>
        public bool SaveDocumentQuestionDialogEnabled
        {
            get { return m_bSaveDocQuestionDialogEnabled; }
            set
            {
                m_bSaveDocQuestionDialogEnabled = value;

                var srvCmd = new ServerMessage(ServerCommand.EnableSaveDocumentQuestion, value ? 1 : 0);
                m_serverCommands.Add(srvCmd);
            }
        }

        public bool ContextMenusEnabled
        {
            get { return m_bContextMenusEnabled; }
            set
            {
                m_bContextMenusEnabled = value;
                SendCommand(ServerCommand.ContextMenusEnabled, value ? 1 : 0);
            }
        }

        /// <summary>
        /// The marker and grid properties and ControlChars all use DisplayVisualElement. They are
        /// told apart by the VisualElement code, with 1 for shown and 0 for hidden.
        /// </summary>
        public bool DocumentTargetMarkers
        {
            get { return m_bDocTargetMarkersEnabled; }
            set
            {
                m_bDocTargetMarkersEnabled = value;
                SendCommand(ServerCommand.DisplayVisualElement, (int)VisualElement.BookmarkMarkers, value ? 1 : 0);
            }
        }

        public bool TableGridLines
        {
            get { return m_bTableGridLinesEnabled; }
            set
            {
                m_bTableGridLinesEnabled = value;
                SendCommand(ServerCommand.DisplayVisualElement, (int)VisualElement.TableGridLines, value ? 1 : 0);
            }
        }

        public bool TextFrameMarkerLines
        {
            get { return m_bTextFrameMarkerLinesEnabled; }
            set
            {
                m_bTextFrameMarkerLinesEnabled = value;
                SendCommand(ServerCommand.DisplayVisualElement, (int)VisualElement.TextFrameMarkerLines, value ? 1 : 0);
            }
        }

        public bool ControlChars
        {
            get { return m_bControlCharsEnabled; }
            set
            {
                m_bControlCharsEnabled = value;
                SendCommand(ServerCommand.DisplayVisualElement, (int)VisualElement.ControlChars, value ? 1 : 0);
            }
        }

        public bool TextFieldsEditable
        {
            get { return m_bTextFieldsEditable; }
            set
            {
                m_bTextFieldsEditable = value;
                SendCommand(ServerCommand.SetTextFieldsEditable, value ? 1 : 0);
            }
        }

        /// <summary>
        /// Each assignment, even of the same value, queues EnableSaveMenuItem for the browser: 1
        /// for a non-empty name, 0 otherwise. Null is stored as empty.
        /// </summary>
        private string m_serverFileName
        {
            get { return m_strFile; }
            set
            {
                m_strFile = value ?? "";

                // enable/disable "save" menu item in browser
                var srvCmd = new ServerMessage(ServerCommand.EnableSaveMenuItem, !string.IsNullOrEmpty(m_strFile) ? 1 : 0);
                m_serverCommands.Add(srvCmd);
            }
        }

        /// <summary>
        /// Gets/Sets the text selection of the document in the NorvoZo.ObteZo.
        /// </summary>
        public Selection Selection
        {
            // A new Selection bound to this handler is built on every get. The setter builds one
            // and calls SyncWith with the given value.
            get { return new Selection(this); }
            set
            {
                var selection = new Selection(this);
                selection.SyncWith(value);
            }
        }

        /// <summary>
        /// Used to get the text of a specific text part.
        /// </summary>
        public TextPartCollection TextParts
        {
            get { return new TextPartCollection(this); }
        }

        /// <summary>
        /// Specifies the printer used for formatting calculations.
        /// </summary>
        public string FormattingPrinter
        {
            get { return m_formattingPrinter; }
            set
            {
                // Blocks until the service replies. The stored name is the reply's Content cast to
                // string, not necessarily the value passed in.
                if (string.IsNullOrEmpty(value))
                    value = "Standard";

                m_formattingPrinter = (string)SendCommandWithString(ServerCommand.SetFormattingPrinter, value);
            }
        }

        /// <summary>
        /// Specifies the user names to be shown in the comments dialog of the document.
        /// </summary>
        public string[] UserNames
        {
            get { return m_userNames; }
            set
            {
                // Null becomes an empty array, which is sent as an empty JSON array.
                m_userNames = value ?? new string[0];

                var commandData = JsonConvert.Serialize(m_userNames);
                var commandArray = Encoding.UTF8.GetBytes(commandData);

                SendCommand(ServerCommand.SetUserNames, commandArray);
            }
        }

        /// <summary>
        /// Gets the root directory of the specified file type.
        /// </summary>
        /// <returns>Physical path to the root directory.</returns>
        public string GetFileDirectory(FileType fileType)
        {
            // Returns the configured root, not the folder the dialog currently shows. An unknown
            // type throws with a localized message.
            switch (fileType)
            {
                case FileType.Document:
                    return m_rootDirectories.DocumentRoot;
                case FileType.Image:
                    return m_rootDirectories.ImageRoot;
                case FileType.DataBase:
                    return m_rootDirectories.DataBaseRoot;
                default:
                    throw new ArgumentException(s_resources.Messages.UnknownFileType, "fileType");
            }
        }

        /// <summary>
        /// Sets the root directory of the specified file type.
        /// </summary>
        /// <param name="directory">Fully qualified path to a directory</param>
        public void SetFileDirectory(string directory, FileType fileType)
        {
            // The value is stored without checks. Later path checks normalize it, so a relative
            // value is resolved against the process's current directory. The dialog's remembered
            // folder is not reset.
            switch (fileType)
            {
                case FileType.Document:
                    m_rootDirectories.DocumentRoot = directory;
                    return;
                case FileType.Image:
                    m_rootDirectories.ImageRoot = directory;
                    return;
                case FileType.DataBase:
                    m_rootDirectories.DataBaseRoot = directory;
                    return;
                default:
                    throw new ArgumentException(s_resources.Messages.UnknownFileType, "fileType");
            }
        }

        /// <summary>
        /// Loads text from the specified file into the NorvoZo.ObteZo synchronously.
        /// </summary>
        /// <param name="path">Fully qualified file name.</param>
        /// <param name="streamType">StreamType.</param>
        public void LoadText(string path, StreamType streamType)
        {
            // Binary formats are read as bytes; text formats are read as UTF-8 text and sent
            // re-encoded as UTF-8. Either way the call blocks until the service confirms the load,
            // and a failed load clears the current server file again.
            if (streamType > StreamType.PlainText || streamType == StreamType.InternalFormat)
            {
                var documentData = File.ReadAllBytes(path);

                m_serverFileName = path;
                m_serverFileFormat = streamType;

                LoadDocument(streamType, documentData);
            }
            else
            {
                LoadDocument(path, (StringStreamType)streamType, Encoding.UTF8);
            }
        }

        #region ASP.NET-only code (open/read/save text files from file system)

        /// <summary>
        /// Records the path and format so that a later browser Save writes back to this file.
        /// </summary>
        private void LoadDocument(string path, StringStreamType stringStreamType, Encoding encoding)
        {
            var text = File.ReadAllText(path, encoding);

            m_serverFileName = path;
            m_serverFileFormat = (StreamType)stringStreamType;

            LoadDocument(stringStreamType, text);
        }

        #endregion

        /// <summary>
        /// Loads text from the specified FileStream into the NorvoZo.ObteZo synchronously.
        /// </summary>
        /// <param name="fileStream">Input stream.</param>
        /// <param name="streamType">Stream format.</param>
        public void LoadText(FileStream fileStream, StreamType streamType)
        {
            // Loads from a stream clear the current server file because there is no path to save
            // back to. The browser's Save then opens the Save As dialog.
            if (streamType > StreamType.PlainText || streamType == StreamType.InternalFormat)
            {
                byte[] documentData;

                using (var ms = new MemoryStream())
                {
                    fileStream.CopyTo(ms);
                    documentData = ms.ToArray();
                }

                m_serverFileName = "";

                LoadDocument(streamType, documentData);
            }
            else
            {
                LoadDocument(fileStream, (StringStreamType)streamType, Encoding.UTF8);
            }
        }

        /// <summary>
        /// Loads text from the specified FileStream into the NorvoZo.ObteZo synchronously.
        /// </summary>
        /// <param name="fileStream">File stream.</param>
        /// <param name="stringStreamType">Stream format.</param>
        /// <param name="encoding">Character encoding.</param>
        private void LoadDocument(FileStream fileStream, StringStreamType stringStreamType, Encoding encoding)
        {
            byte[] documentData;

            using (var ms = new MemoryStream())
            {
                fileStream.CopyTo(ms);
                documentData = ms.ToArray();
            }

            m_serverFileName = "";

            var dataString = encoding.GetString(documentData);

            LoadDocument(stringStreamType, dataString);
        }

        /// <summary>
        /// Loads data from the specified byte array into the NorvoZo.ObteZo synchronously.
        /// </summary>
        /// <param name="data">Input data.</param>
        /// <param name="streamType">Stream format.</param>
        public void LoadText(byte[] data, BinaryStreamType streamType)
        {
            // Byte loads have no file behind them, so the current server file is cleared before
            // the blocking load.
            m_serverFileName = "";
            LoadDocument((StreamType)streamType, data);
        }

        /// <summary>
        /// Loads data from the specified string into the NorvoZo.ObteZo synchronously.
        /// </summary>
        /// <param name="stringData">Input data.</param>
        /// <param name="streamType">Stream format.</param>
        public void LoadText(string stringData, StringStreamType streamType)
        {
            // Same as the byte overload: the current server file is cleared and the string is sent
            // as UTF-8 bytes.
            m_serverFileName = "";
            LoadDocument(streamType, stringData);
        }

        /// <summary>
        /// Loads database information.
        /// </summary>
        /// <param name="path">Fully qualified XML file location.</param>
        public void LoadDatabase(string path)
        {
            var dataSet = new DataSet();

            // DTD processing is set to ignore and no XmlResolver is supplied, so external entities
            // and schemas are not fetched while reading.
            using (var reader = XmlReader.Create(path, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                dataSet.ReadXml(reader);

            // Goes through the DataSet overload, so the XML is rewritten with its inline schema
            // before sending.
            LoadDatabase(dataSet);
        }

        /// <summary>
        /// Loads database information synchronously.
        /// </summary>
        /// <param name="xmlDoc">XmlDocument.</param>
        public void LoadDatabase(XmlDocument xmlDoc)
        {
            // The XML is sent as-is without the DataSet round trip. Like every database load it is
            // queued, not awaited.
            var byData = Encoding.UTF8.GetBytes(xmlDoc.OuterXml);

            LoadDocument(byData);
        }

        /// <summary>
        /// Loads database information synchronously.
        /// </summary>
        /// <param name="dataSet">DataSet.</param>
        public void LoadDatabase(DataSet dataSet)
        {
            var xmlString = "";

            using (var writer = new StringWriter())
            {
                // WriteSchema embeds the inline XSD, so the receiver gets the table structure
                // together with the data.
                dataSet.WriteXml(writer, XmlWriteMode.WriteSchema);
                xmlString = writer.ToString();
            }

            var byData = Encoding.UTF8.GetBytes(xmlString);

            LoadDocument(byData);
        }

        /// <summary>
        /// Loads database information synchronously.
        /// </summary>
        /// <param name="fileStream">FileStream in XML format.</param>
        public void LoadDatabase(FileStream fileStream)
        {
            var dataSet = new DataSet();

            using (var reader = XmlReader.Create(fileStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                dataSet.ReadXml(reader);

            LoadDatabase(dataSet);
        }

        /// <summary>
        /// Loads master and detail data for a template based report.
        /// </summary>
        /// <param name="model">data model which contains the data.</param>
        public void LoadDataFromModel(IEnumerable model)
        {
            // Uses the calling thread's culture for number and date conversion.
            LoadDataFromModel(model, Thread.CurrentThread.CurrentCulture);
        }

        /// <summary>
        /// Loads master and detail data for a template based report.
        /// </summary>
        /// <param name="model">data model which contains the data.</param>
        /// <param name="numberAndDateTimeFormat">format information for number and date time conversion.</param>
        public void LoadDataFromModel(IEnumerable model, IFormatProvider numberAndDateTimeFormat)
        {
            // The serialized text is sent with the XML database format code, with "master" passed
            // as the serializer's top-level name.
            var serializer = new ModelSerializer(model, "master");
            var templateData = serializer.Serialize(numberAndDateTimeFormat);

            var byData = Encoding.UTF8.GetBytes(templateData);
            LoadDocument(byData);
        }

        /// <summary>
        /// Loads json based master and detail data for a template based report.
        /// </summary>
        /// <param name="json">data which contains the data.</param>
        public void LoadJsonData(string json)
        {
            var byData = Encoding.UTF8.GetBytes(json);
            // Tagged DataBaseJsonFormat instead of the XML code; the string is not validated here.
            LoadJsonDocument(byData);
        }

        /// <summary>
        /// Saves the content of the NorvoZo.ObteZo to the specified file synchronously.
        /// </summary>
        /// <param name="path">File name.</param>
        /// <param name="streamType">StreamType.</param>
        /// <exception cref="IOException">File could not be opened for writing.</exception>
        public void SaveText(string path, StreamType streamType)
        {
            // Blocks until the document bytes arrive, then writes them and queues DocumentSaved.
            // If the session ends during the wait, GetDocumentData returns null and nothing is
            // written.
            var data = GetDocumentData(streamType);
            WriteToServerFile(data, path, streamType);
        }

        /// <summary>
        /// Saves the content of the NorvoZo.ObteZo to the specified FileStream synchronously.
        /// </summary>
        /// <param name="fileStream">File stream.</param>
        /// <param name="streamType">StreamType.</param>
        /// <exception cref="IOException">File could not be opened for writing.</exception>
        public void SaveText(FileStream fileStream, StreamType streamType)
        {
            // Unlike the path overload, this does not change the current server file or queue
            // DocumentSaved.
            var data = GetDocumentData(streamType);
            WriteToServerFile(data, fileStream, streamType);
        }

        /// <summary>
        /// Saves the content of the NorvoZo.ObteZo to a byte array synchronously.
        /// </summary>
        /// <param name="data">Output data.</param>
        /// <param name="streamType">StreamType.</param>
        public void SaveText(out byte[] data, BinaryStreamType streamType)
        {
            // A shutdown during the wait yields an empty array instead of null.
            data = GetDocumentData((StreamType)streamType) ?? new byte[0];
        }

        /// <summary>
        /// Saves the content of the NorvoZo.ObteZo to a string synchronously.
        /// </summary>
        /// <param name="stringData">Output data.</param>
        /// <param name="streamType">StreamType.</param>
        public void SaveText(out string stringData, StringStreamType streamType)
        {
            var data = GetDocumentData((StreamType)streamType) ?? new byte[0];
            // The returned bytes are decoded as UTF-8 whatever the text format.
            stringData = Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// Clears the document in the browser-based NorvoZo.
        /// </summary>
        public void ResetContents()
        {
            // Queued without waiting; the call returns before the command reaches the service.
            SendCommand(ServerCommand.ResetContents);
        }

        /// <summary>
        /// Gets a real-time instance of the remote WebSocketHandler.
        /// </summary>
        /// <param name="connectionID">Unique client ID.</param>
        /// <returns>Returns the instance as WebSocketHandler.</returns>
        public static WebSocketHandler GetInstance(string connectionID)
        {
            // Returns null when no handler has registered that ID. A handler registers when its
            // browser sends SetConnectionID and is removed at the end of its session.
            WebSocketHandler handler;
            lock (s_webSocketHandlers)
                s_webSocketHandlers.TryGetValue(connectionID, out handler);

            return handler;
        }

        #region Private WebSocketHandler Members

        #region Server Synchronous Methods

        /// <summary>
        /// Null data means the request was released at shutdown, and an empty path means there is
        /// nothing to write to. Either way the current file and the browser are left unchanged.
        /// </summary>
        private void WriteToServerFile(byte[] data, string path, StreamType streamType)
        {
            if (data == null)
                return;

            if (string.IsNullOrEmpty(path))
                return;

            if (streamType > StreamType.PlainText || streamType == StreamType.InternalFormat)
                File.WriteAllBytes(path, data);
            else
                SaveTextFile(data, path, streamType);

            // Makes the path the current server file and queues DocumentSaved for the browser with
            // no message.
            m_serverFileName = path;
            SendDocumentSaved();
        }

        private void WriteToServerFile(byte[] data, FileStream fileStream, StreamType streamType)
        {
            if (data == null)
                return;

            // Binary data is copied unchanged; text goes through SaveTextFile, which decodes and
            // re-encodes it.
            if (streamType > StreamType.PlainText || streamType == StreamType.InternalFormat)
                using (var stream = new MemoryStream(data))
                    stream.CopyTo(fileStream);
            else
                SaveTextFile(data, fileStream, streamType);
        }

        /// <summary>
        /// Asks the service for the document in targetStreamType and blocks until
        /// ForwardServerCommand raises the matching SaveDocumentFile reply. It must not run on the
        /// browser queue thread, which forwards the request, or on the server queue thread, which
        /// delivers the reply; waiting on either would never return.
        /// </summary>
        private byte[] GetDocumentData(StreamType targetStreamType)
        {
            int id = MyExtensions.GetNextFreeRandomKey(m_documentDataWaitHandles);
            var waitHandle = new AutoResetEvent(false);

            // Registered before sending so that AbortConnectionWaitHandles can release this waiter
            // if the session ends.
            m_documentDataWaitHandles[id] = waitHandle;

            byte[] commandData = null;
            EventHandler<StreamRequest> handler = null;

            handler = (s, e) =>
            {
                // this handler will be called when a server response has been received

                if (e.Index != id)
                    return;

                commandData = e.Data;
                waitHandle.Set();
                DocumentDataReceived -= handler;
            };

            // Subscribed before the request is queued, so a fast reply cannot be missed.
            DocumentDataReceived += handler;

            SendSaveDocumentRequest(targetStreamType, id);

            try
            {
                // There is no timeout: the wait ends only on the matching reply or on
                // AbortConnectionWaitHandles at shutdown.
                waitHandle.WaitOne();
            }
            catch { }

            // A null here means the wait was released by shutdown and no reply arrived. In that
            // case the key stays in the dictionary and the caller gets null instead of
            // an exception.
            if (commandData == null)
                return null;

            MyExtensions.Remove(m_documentDataWaitHandles, id);

            string errorMessage;
            // A reply with a non-empty excMsg is turned into an exception for the caller.
            var commandResult = DeserializeCommand(out errorMessage, commandData);

            if (!string.IsNullOrEmpty(errorMessage))
                throw new Exception(errorMessage);

            return commandResult;
        }

        /// <summary>
        /// Handles a response for a command sent from the server to the browser client.
        /// </summary>
        private static byte[] DeserializeCommand(out string errMsg, byte[] cmdData)
        {
            // Decodes a save reply: UTF-8 JSON with an excMsg string and a base64 data string. It
            // returns the decoded bytes, or null with errMsg set when the reply is empty, not
            // valid JSON, or not an object.
            byte[] commandResult = null;
            errMsg = "";

            if (cmdData == null || cmdData.Length == 0)
            {
                errMsg = Resources.Messages.SaveCommandNullOrEmpty;
                return null;
            }

            var jsonString = Encoding.UTF8.GetString(cmdData);

            object deserializedObject;

            try
            {
                deserializedObject = JsonConvert.DeserializeObject(jsonString);
            }
            catch (Exception e)
            {
                errMsg = e.Message;
                return null;
            }

            var jsonObject = deserializedObject as Dictionary<string, object>;
            if (jsonObject == null)
            {
                errMsg = Resources.Messages.SaveCommandUnknownError;
                return null;
            }

            // A missing key throws inside this try and is ignored. A missing excMsg therefore
            // leaves errMsg empty and skips data, so the result is null with no error.
            try
            {
                errMsg = (string)jsonObject["excMsg"];
                var content = (string)jsonObject["data"];

                if (content != null)
                    commandResult = Convert.FromBase64String(content);
            }
            catch { }

            return commandResult;
        }

        /// <summary>
        /// Text is sent as UTF-8 bytes under the StreamType of the same value.
        /// </summary>
        private void LoadDocument(StringStreamType streamType, string data)
        {
            var dataArray = Encoding.UTF8.GetBytes(data);
            LoadDocument((StreamType)streamType, dataArray);
        }

        /// <summary>
        /// Queues LoadText with a fresh correlation id and blocks until the service's LoadText
        /// reply carrying that id arrives. Failures are logged to the browser console and clear the
        /// current server file instead of throwing.
        /// </summary>
        private void LoadDocument(StreamType streamType, byte[] data)
        {
            int id = MyExtensions.GetNextFreeRandomKey(m_loadStreamWaitHandles);
            var waitHandle = new AutoResetEvent(false);
            m_loadStreamWaitHandles[id] = waitHandle;

            byte[] commandData = null;
            EventHandler<StreamRequest> handler = null;

            handler = (s, e) =>
            {
                // this handler will be called when a server response has been received

                if (e.Index != id)
                    return;

                commandData = e.Data;
                waitHandle.Set();
                LoadTextResponseReceived -= handler;
            };

            LoadTextResponseReceived += handler;

            SendLoadTextRequest(streamType, id, data);

            try
            {
                waitHandle.WaitOne();
            }
            catch { }

            // Null means the wait was released by shutdown. In that case no error is reported and
            // the id stays registered.
            if (commandData == null)
                return;

            MyExtensions.Remove(m_loadStreamWaitHandles, id);

            // An empty excMsg in the reply means the load succeeded.
            var errMessage = GetException(commandData, "Could not load document for unknown reason.");

            if (!string.IsNullOrEmpty(errMessage))
            {
                m_serverFileName = "";
                SendConsoleLogMessage(errMessage, MessageType.Error);
            }
        }

        /// <summary>
        /// Extracts an exception message from a response.
        /// </summary>
        /// <param name="httpResponse">Response data.</param>
        /// <param name="defaultMessage">Fallback Exception message.</param>
        /// <returns>Error message.</returns>
        private string GetException(byte[] httpResponse, string defaultMessage)
        {
            // Returns defaultMessage for an empty reply or a JSON value that is not an object, and
            // the parser's message for invalid JSON. Otherwise it returns the excMsg string, which
            // is empty when the key is missing.
            var exceptionMessage = "";

            if (httpResponse == null || httpResponse.Length == 0)
                return defaultMessage;

            var jsonString = Encoding.UTF8.GetString(httpResponse);

            object deserializedObject;

            try
            {
                deserializedObject = JsonConvert.DeserializeObject(jsonString);
            }
            catch (Exception e)
            {
                return e.Message;
            }

            var jsonObject = deserializedObject as Dictionary<string, object>;
            if (jsonObject == null)
                return defaultMessage;

            try
            {
                exceptionMessage = (string)jsonObject["excMsg"];
            }
            catch { }

            return exceptionMessage;
        }

        /// <summary>
        /// All XML database loads end here and are queued without waiting for a reply.
        /// </summary>
        private void LoadDocument(byte[] data)
        {
            SendDocument(FileType.DataBase, DataBaseXmlFormat, data);
        }

        private void LoadJsonDocument(byte[] data)
        {
            SendDocument(FileType.DataBase, DataBaseJsonFormat, data);
        }

        #region C#-only server code

        /// <summary>
        /// Takes the path before the stream type, which separates it from the overload used by
        /// SaveServerFile. This one decodes and re-encodes the text instead of writing the bytes
        /// unchanged.
        /// </summary>
        private static void SaveTextFile(byte[] data, string path, StreamType streamType)
        {
            // read the UTF-8-encoded byte array as string
            var dataString = Encoding.UTF8.GetString(data);

            // use only string to control stream type (every streaming format requires different Encoding)
            var encoding = streamType == StreamType.RichTextFormat ? Encoding.Default : Encoding.UTF8;

            // save the data to file
            File.WriteAllText(path, dataString, encoding);
        }

        /// <summary>
        /// Disposing the StreamWriter also disposes the given FileStream, so the caller's stream is
        /// closed afterwards.
        /// </summary>
        private void SaveTextFile(byte[] data, FileStream stream, StreamType streamType)
        {
            // read the UTF-8-encoded byte array as string
            var dataString = Encoding.UTF8.GetString(data);

            // use only string to control stream type (every streaming format requires different Encoding)
            var encoding = streamType == StreamType.RichTextFormat ? Encoding.Default : Encoding.UTF8;

            // save the data to file
            using (var writer = new StreamWriter(stream, encoding))
                writer.Write(dataString);
        }

        #endregion

        #endregion

        #region Server Asynchronous Methods

        internal Selection GetTextPartSelection(TextPart textPart)
        {
            // A null text part is sent as type 0 with index 0.
            var textPartType = textPart != null ? (int)textPart.PartType : 0;
            var index = textPart != null ? textPart.Index : 0;

            var txtPart = new { TextPartType = (TextPartType)textPartType, Index = index };

            // Blocks until the service replies. The reply's Content is cast to a dictionary for
            // the Selection constructor, so a non-object reply throws.
            return new Selection((Dictionary<string, object>)SendCommandWithObject(ServerCommand.Selection, (int)SelectionCommand.GetStartAndLength, txtPart));
        }

        internal void SetSelection(Selection selection)
        {
            // Queued without waiting; id and content type are both 0 for a set request.
            this.SendSelection(SelectionCommand.SetStartAndLength, 0, 0, selection);
        }

        /// <summary>
        /// Loads a file into one text part and blocks until the service confirms. Text formats are
        /// read as UTF-8.
        /// </summary>
        internal void LoadBrowserText(string path, StreamType streamType, TextPart textPart)
        {
            if (streamType > StreamType.PlainText || streamType == StreamType.InternalFormat)
            {
                var stream = File.ReadAllBytes(path);
                LoadBrowserText(streamType, stream, textPart);
            }
            else
            {
                this.LoadBrowserText(path, (StringStreamType)streamType, Encoding.UTF8, textPart);
            }
        }

        private void LoadBrowserText(string path, StringStreamType streamType, Encoding encoding, TextPart textPart)
        {
            var text = File.ReadAllText(path, encoding);
            LoadBrowserText(streamType, text, textPart);
        }

        internal void LoadBrowserText(FileStream fileStream, StreamType streamType, TextPart textPart)
        {
            if (streamType > StreamType.PlainText || streamType == StreamType.InternalFormat)
            {
                byte[] documentData;

                using (var ms = new MemoryStream())
                {
                    fileStream.CopyTo(ms);
                    documentData = ms.ToArray();
                }

                LoadBrowserText(streamType, documentData, textPart);
            }
            else
            {
                this.LoadBrowserText(fileStream, (StringStreamType)streamType, Encoding.UTF8, textPart);
            }
        }

        private void LoadBrowserText(FileStream fileStream, StringStreamType stringStreamType, Encoding encoding, TextPart textPart)
        {
            byte[] documentData;

            using (var ms = new MemoryStream())
            {
                fileStream.CopyTo(ms);
                documentData = ms.ToArray();
            }

            var dataString = encoding.GetString(documentData);

            LoadBrowserText(stringStreamType, dataString, textPart);
        }

        internal void LoadBrowserText(byte[] data, BinaryStreamType streamType, TextPart textPart)
        {
            LoadBrowserText((StreamType)streamType, data, textPart);
        }

        internal void LoadBrowserText(string stringData, StringStreamType streamType, TextPart textPart)
        {
            LoadBrowserText(streamType, stringData, textPart);
        }

        /// <summary>
        /// Nothing is written for an empty path or when the text part returns no data, so an
        /// existing file keeps its content.
        /// </summary>
        internal void SaveBrowserText(string path, StreamType streamType, TextPart textPart)
        {
            if (string.IsNullOrEmpty(path))
                return;

            var stream = GetDocStreamByID(streamType, textPart);

            if (stream == null || stream.Length == 0)
                return;

            if (streamType > StreamType.PlainText || streamType == StreamType.InternalFormat)
                File.WriteAllBytes(path, stream);
            else
                SaveTextFile(stream, path, streamType);
        }

        internal void SaveBrowserText(FileStream fileStream, StreamType streamType, TextPart textPart)
        {
            var stream = GetDocStreamByID(streamType, textPart);

            if (stream == null || stream.Length == 0)
                return;

            if (streamType > StreamType.PlainText || streamType == StreamType.InternalFormat)
                using (var ms = new MemoryStream(stream))
                    ms.CopyTo(fileStream);
            else
                SaveTextFile(stream, fileStream, streamType);
        }

        internal void GetBrowserText(out byte[] data, BinaryStreamType streamType, TextPart textPart)
        {
            data = GetDocStreamByID((StreamType)streamType, textPart);
        }

        internal void GetBrowserText(out string stringData, StringStreamType streamType, TextPart textPart)
        {
            var stream = GetDocStreamByID((StreamType)streamType, textPart);
            stringData = Encoding.UTF8.GetString(stream);
        }

        private void LoadBrowserText(StringStreamType streamType, string data, TextPart textPart)
        {
            var stream = Encoding.UTF8.GetBytes(data);
            this.LoadBrowserText((StreamType)streamType, stream, textPart);
        }

        /// <summary>
        /// Wraps the data together with the target text part and sends Selection/Load, blocking
        /// until the reply.
        /// </summary>
        private void LoadBrowserText(StreamType streamType, byte[] data, TextPart textPart)
        {
            var stream = GetCmdStreamWithStreamID(data, textPart);
            this.SendCommandAndWait(ServerCommand.Selection, (int)SelectionCommand.Load, (int)streamType, stream);
        }

        /// <summary>
        /// Requests the text part's content in streamType and base64-decodes the DocData field of
        /// the reply. textPart is read directly, so it must not be null.
        /// </summary>
        private byte[] GetDocStreamByID(StreamType streamType, TextPart textPart)
        {
            var txtPart = new { TextPartType = textPart.PartType, Index = textPart.Index };
            var data = (Dictionary<string, object>)SendCommandObjectAndWait(ServerCommand.Selection, (int)SelectionCommand.Save, (int)streamType, txtPart);
            return Convert.FromBase64String((string)data["DocData"]);
        }

        /// <summary>
        /// Produces UTF-8 JSON with TextPartType, Index and the base64-encoded data as DocData.
        /// </summary>
        private static byte[] GetCmdStreamWithStreamID(byte[] stream, TextPart textPart)
        {
            var docData = Convert.ToBase64String(stream);
            var jsonString = JsonConvert.Serialize(new { TextPartType = textPart.PartType, Index = textPart.Index, DocData = docData });

            return Encoding.UTF8.GetBytes(jsonString);
        }

        private void SendDocument(FileType fileType, int format, byte[] data)
        {
            // Queues OpenFile with the file type, the format code and a third argument of 1,
            // carrying the data as payload.
            SendCommand(ServerCommand.OpenFile, (int)fileType, format, 1, data);
        }

        private void SendEditMode(EditMode editMode)
        {
            SendCommand(ServerCommand.EditMode, (int)editMode);
        }

        private void SetBackColor(Color color)
        {
            // Only red, green and blue are sent; the alpha channel is dropped.
            var bgObj = new { bgRed = color.R, bgGreen = color.G, bgBlue = color.B };
            var jsonString = JsonConvert.Serialize(bgObj);

            var commandData = Encoding.UTF8.GetBytes(jsonString);
            SendCommand(ServerCommand.BackColor, commandData);
        }

        private void SendStatusBarColor(Color color)
        {
            var jsonString = JsonConvert.Serialize(color);

            var commandData = Encoding.UTF8.GetBytes(jsonString);
            SendCommand(ServerCommand.StatusBarColor, commandData);
        }

        private void SendSaveDocumentRequest(StreamType streamType, int id)
        {
            // ForwardServerCommand passes the reply's ContentType as the id that GetDocumentData
            // matches against.
            SendCommand(ServerCommand.SaveDocumentFile, (int)streamType, id);
        }

        private void SendLoadTextRequest(StreamType streamType, int id, byte[] data)
        {
            SendCommand(ServerCommand.LoadText, (int)streamType, id, data);
        }

        private void SendDocumentSaved(string successMessage = null)
        {
            // Goes to the browser-bound queue, not to the service.
            var param = new { msg = successMessage };
            m_serverCommands.Add(new ServerMessage(ServerCommand.DocumentSaved, param));
        }

        /// <summary>
        /// With a selection, sends its start, length and owning text part as JSON, with TextPart
        /// null when there is no owner. Without a selection, only the mode, content type and id are
        /// sent.
        /// </summary>
        private void SendSelection(SelectionCommand mode, int id, int contentType, Selection selection = null)
        {
            var textPart = selection != null && selection.OwnerPart != null ? new { Index = selection.OwnerPart.Index, TextPartType = selection.OwnerPart.PartType } : null;

            if (selection != null)
            {
                var jsonString = JsonConvert.Serialize(new { Start = selection.Start, Length = selection.Length, TextPart = textPart });
                var commandData = Encoding.UTF8.GetBytes(jsonString);

                SendCommand(ServerCommand.Selection, (int)mode, contentType, id, commandData);
                return;
            }

            SendCommand(ServerCommand.Selection, (int)mode, contentType, id);
        }

        /// <summary>
        /// Sends a request to the browser and waits for its response.
        /// </summary>
        /// <param name="commandID">Command identifier.</param>
        /// <param name="intArg">First integer command argument.</param>
        /// <param name="intArg2">Second integer command argument.</param>
        /// <param name="commandData">Additional command parameters.</param>
        internal object SendCommandAndWait(ServerCommand commandID, int intArg, int intArg2, byte[] commandData)
        {
            // Picks a correlation id, queues commandID with it as the third integer argument, and
            // blocks until a CommandResponseReceived event for the same command and id.
            // ForwardServerCommand raises that event only for Selection, TextPart and
            // SetFormattingPrinter replies, so other commands stay blocked until
            // AbortConnectionWaitHandles.
            int nWaitHandleID = MyExtensions.GetNextFreeRandomKey(m_responseWaitHandles);

            var waitHandle = new AutoResetEvent(false);
            m_responseWaitHandles[nWaitHandleID] = waitHandle;

            byte[] cmdData = null;

            // set the waithandle when a response with the same unique id was received
            EventHandler<ServerCommandMessage> handler = null;

            handler = (s, e) =>
            {
                // Handlers waiting for other commands or other ids ignore the event, so several
                // waits can be in flight at once.
                if (e.Command != commandID || e.Length != nWaitHandleID)
                    return;

                cmdData = e.Data;

                waitHandle.Set();
                this.CommandResponseReceived -= handler;
            };

            this.CommandResponseReceived += handler;

            this.SendCommand(commandID, intArg, intArg2, nWaitHandleID, commandData);

            try
            {
                waitHandle.WaitOne();
            }
            catch { }      

            // Null data means the wait was released at shutdown, and the caller gets null.
            if (cmdData == null)
                return null;

            MyExtensions.Remove(m_responseWaitHandles, nWaitHandleID);

            string errMsg;
            // DeserializeResult reads capitalized ExcMsg and Content keys, unlike the save and
            // load replies.
            object retValue = DeserializeResult(out errMsg, cmdData);

            if (!string.IsNullOrEmpty(errMsg))
                throw new Exception(errMsg);

            return retValue;
        }

        /// <summary>
        /// The helpers below serialize or encode their argument and call SendCommandAndWait,
        /// passing zeros for unused integers.
        /// </summary>
        internal object SendCommandObjectAndWait(ServerCommand commandID, int intArg, int intArg2, object obj)
        {
            var jsonString = JsonConvert.Serialize(obj);
            var commandData = Encoding.UTF8.GetBytes(jsonString);

            return SendCommandAndWait(commandID, intArg, intArg2, commandData);
        }

        internal object SendCommandAndWaitEmpty(ServerCommand commandID, int intArg, int intArg2)
        {
            return SendCommandAndWait(commandID, intArg, intArg2, (byte[])null);
        }

        internal object SendCommandWithObject(ServerCommand commandID, int intArg, object obj)
        {
            return SendCommandObjectAndWait(commandID, intArg, 0, obj);
        }

        internal object SendCommandWithInt(ServerCommand commandID, int intArg)
        {
            return SendCommandAndWaitEmpty(commandID, intArg, 0);
        }

        internal object SendCommandWithString(ServerCommand commandID, string commandData)
        {
            var cmdData = Encoding.UTF8.GetBytes(commandData);
            return SendCommandAndWait(commandID, 0, 0, cmdData);
        }

        internal object SendSimpleCommand(ServerCommand commandID)
        {
            return SendCommandWithInt(commandID, 0);
        }

        internal object SendTextPartCommand(TextPartCommand kind, TextPartType type, int index)
        {
            var txtPart = new { TextPartType = type, Index = index };
            return SendCommandWithObject(ServerCommand.TextPart, (int)kind, txtPart);
        }

        /// <summary>
        /// The SendCommand overloads only queue a message on the browser-command queue.
        /// ProcessBrowserCommands later forwards it to the service like browser input, so they
        /// return before anything is sent.
        /// </summary>
        private void SendCommand(ServerCommand id)
        {
            var srvCommand = new ServerMessage(id);
            m_browserCommands.Add(srvCommand);
        }

        private void SendCommand(ServerCommand id, byte[] data)
        {
            SendCommand(id, 0, 0, data);
        }

        private void SendCommand(ServerCommand commandID, int intArg)
        {
            var srvCmd = new ServerMessage(commandID, intArg);
            m_browserCommands.Add(srvCmd);
        }

        private void SendCommand(ServerCommand commandID, int intArg, int intArg2)
        {
            var srvCmd = new ServerMessage(commandID, intArg, intArg2);
            m_browserCommands.Add(srvCmd);
        }

        internal void SendCommand(ServerCommand commandID, int intArg, int intArg2, int intArg3)
        {
            var srvCmd = new ServerMessage(commandID, intArg, intArg2, intArg3);
            m_browserCommands.Add(srvCmd);
        }

        private void SendCommand(ServerCommand commandID, int intArg, int intArg2, byte[] commandData)
        {
            var srvCmd = new ServerMessage(commandID, intArg, intArg2, commandData);
            m_browserCommands.Add(srvCmd);
        }

        private void SendCommand(ServerCommand commandID, int intArg, int intArg2, int intArg3, byte[] commandData)
        {
            var srvCmd = new ServerMessage(commandID, intArg, intArg2, intArg3, commandData);
            m_browserCommands.Add(srvCmd);
        }

        /// <summary>
        /// Wraps raw browser JSON. A message the ServerMessage constructor rejects with
        /// ArgumentException is logged to the browser console and dropped, and the reader loop
        /// continues.
        /// </summary>
        private void SendCommand(string jsonString)
        {
            try
            {
                var srvCmd = new ServerMessage(jsonString);
                m_browserCommands.Add(srvCmd);
            }
            catch (ArgumentException e)
            {
                SendConsoleLogMessage("Exception in WebSocketHandler.SendCommand(): " + e.Message, MessageType.Error);
            }
        }

        /// <summary>
        /// Handles results for commands which will change the document contents in the browser.
        /// </summary>
        /// <param name="errMsg">Error message. Will be set to an empty string if no error occurred.</param>
        /// <param name="cmdData">JSON string of command data.</param>
        /// <returns>Command result object or null if errMsg is set to a non-empty string value.</returns>
        private object DeserializeResult(out string errMsg, byte[] cmdData)
        {
            // Returns the Content value as deserialized and sets errMsg from ExcMsg. Empty,
            // unparsable or non-object replies set errMsg and return null.
            object commandResult = null;
            errMsg = "";

            if (cmdData == null || cmdData.Length == 0)
            {
                errMsg = Resources.Messages.CommandResponseNullOrEmpty;
                return null;
            }

            var jsonString = Encoding.UTF8.GetString(cmdData);

            object deserializedObject;

            try
            {
                deserializedObject = JsonConvert.DeserializeObject(jsonString);
            }
            catch (Exception e)
            {
                errMsg = e.Message;
                return null;
            }

            var jsonObject = deserializedObject as Dictionary<string, object>;
            if (jsonObject == null)
            {
                errMsg = Resources.Messages.CommandResponseUnknownError;
                return null;
            }

            try
            {
                // A missing ExcMsg leaves errMsg empty and skips Content, so the result is null
                // without an error.
                errMsg = (string)jsonObject["ExcMsg"];
                commandResult = jsonObject["Content"];
            }
            catch { }

            return commandResult;
        }

        #endregion

        #region Server Commands Processor

        /// <summary>
        /// Handles a server command, executes or forwards it to the browser.
        /// </summary>
        /// <param name="browserCmd">Server command.</param>
        private void ForwardServerCommand(ServerMessage browserCmd)
        {
            // Runs on the server queue thread. Requests answered here fill responsedata, and
            // replies to waiting synchronous calls are raised as events and send nothing.
            // Everything else is serialized unchanged to the browser.
            byte[] responsedata = new byte[0];
            string saveAsArgs = null;

            switch (browserCmd.CommandID)
            {
                case ServerCommand.GetFileList:
                    var fileType = (FileType)browserCmd.TaskID;
                    responsedata = this.GetFileList(fileType);
                    break;
                case ServerCommand.GetDialogResources:
                    responsedata = GetDialogResources(browserCmd);
                    break;
                case ServerCommand.SaveDocumentFile:
                    // ContentType -1 marks document data that no server-side caller waits for;
                    // SendDocumentData repackages it for the browser. Any other value is the id of
                    // a waiting GetDocumentData.
                    if (browserCmd.ContentType == -1)
                    {
                        responsedata = SendDocumentData((StreamType)browserCmd.TaskID, browserCmd.CommandData);
                    }
                    else
                        this.OnDocumentDataReceived(browserCmd.CommandData, (StreamType)browserCmd.TaskID, browserCmd.ContentType);
                    break;
                case ServerCommand.LoadText:
                    this.OnLoadTextResponseReceived(browserCmd.CommandData, (StreamType)browserCmd.TaskID, browserCmd.ContentType);
                    break;
                case ServerCommand.ServerEvent:
                    responsedata = ProcessServerAction((ServerEventType)browserCmd.TaskID);
                    break;
                case ServerCommand.SaveDocumentAs:
                    try
                    {
                        // Only OutOfMemoryException is caught here. Other failures propagate to
                        // ProcessServerCommand, which logs them and stops both queues.
                        saveAsArgs = Encoding.UTF8.GetString(browserCmd.CommandData);
                    }
                    catch (OutOfMemoryException outOfMemoryException)
                    {
                        ShowExceptionDialog(s_resources.Messages.SaveAsCaption, s_resources.Messages.SaveCommandExceptionMessage + outOfMemoryException.Message);
                        break;
                    }

                    SaveDocumentAs(saveAsArgs);
                    break;
                case ServerCommand.Selection:
                case ServerCommand.TextPart:
                case ServerCommand.SetFormattingPrinter:
                    // TaskID carries the correlation id chosen by SendCommandAndWait.
                    this.OnCommandResponseReceived(browserCmd.CommandID, browserCmd.CommandData, browserCmd.TaskID);
                    break;
                default:
                    // serialize response and send result to connected browsers
                    responsedata = browserCmd.Serialize();
                    break;
            }

            try
            {
                // send response
                if (m_webSocket != null && m_webSocket.State == WebSocketState.Open && responsedata.Length != 0)
                {
                    var arraySegment = new ArraySegment<byte>(responsedata);
                    // Waiting for SendAsync to complete keeps sends on this thread one at a time,
                    // since a WebSocket allows only one outstanding send.
                    m_webSocket.SendAsync(arraySegment, WebSocketMessageType.Text, true, CancellationToken.None).Wait();
                }
            }
            catch (ObjectDisposedException) { }
            catch { }
        }

        /// <summary>
        /// The strings payload must be JSON with a strings object that holds
        /// OPEN_FILE_DIALOG_TITLE. Anything else throws, and ProcessServerCommand handles the
        /// exception.
        /// </summary>
        private byte[] GetDialogResources(ServerMessage browserCmd)
        {
            // For the open file dialog the caption is read from the supplied strings only once, the
            // first time. The file-dialog state is reset on every such request so browsing
            // restarts at the document root.
            if (browserCmd.TaskID == (int)HTMLDialogType.OpenFileDialog)
            {
                if (string.IsNullOrEmpty(m_dialogCaption))
                {
                    var strings = (Dictionary<string, object>)((Dictionary<string, object>)JsonConvert.DeserializeObject(Encoding.UTF8.GetString(browserCmd.CommandData)))["strings"];
                    m_dialogCaption = (string)strings["OPEN_FILE_DIALOG_TITLE"];
                }

                this.m_fileDialogInfo.Reset();
            }

            return browserCmd.Serialize();
        }

        /// <summary>
        /// Converts a save reply into a SaveDocumentFile message for the browser. Binary formats go
        /// as base64 and others as UTF-8 text; on error docData is empty and errMsg is passed
        /// along.
        /// </summary>
        private byte[] SendDocumentData(StreamType sourceStreamType, byte[] documentData)
        {
            var errorMessage = "";
            var commandResult = DeserializeCommand(out errorMessage, documentData);

            string base64String;

            if (!string.IsNullOrEmpty(errorMessage))
                base64String = "";
            else
                base64String = ServerFormatIsBinary(sourceStreamType) ? Convert.ToBase64String(commandResult) : Encoding.UTF8.GetString(commandResult);

            var data = new
            {
                docData = base64String,
                format = sourceStreamType,
                errMsg = errorMessage
            };

            var srvCmd = new ServerMessage(ServerCommand.SaveDocumentFile, data);
            return srvCmd.Serialize();
        }

        /// <summary>
        /// Returns true when a specified StreamType must be handled as a binary format.
        /// </summary>
        private bool ServerFormatIsBinary(StreamType streamType)
        {
            // Only these six formats are base64-encoded for the browser; any other type is decoded
            // as UTF-8 text.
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
        /// Reads the named resource through ObteZo.ReadEmbeddedResource and queues a GetResource
        /// reply, with the name and content, toward the browser.
        /// </summary>
        private void ProcessGetResourceCommand(GetResourceCommand cmd)
        {
            var resourceString = ObteZo.ReadEmbeddedResource(cmd.resourceName);

            var getResourceResponse = new GetResourceResponse(cmd.resourceName, resourceString);

            m_serverCommands.Add(new ServerMessage(ServerCommand.GetResource, getResourceResponse));
        }

        /// <summary>
        /// Property names are lower case to match the field names in the JSON of GetResource
        /// requests.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private class GetResourceCommand
        {
            public string resourceName { get; set; }
        }

        /// <summary>
        /// Serialized as the payload of the GetResource reply; its property names become the JSON
        /// field names.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private class GetResourceResponse
        {
            public string resourceName { get; set; }
            public string data { get; set; }

            public GetResourceResponse(string resourceName, string data)
            {
                this.resourceName = resourceName;
                this.data = data;
            }
        }

        #endregion

        #endregion

        #region Web Socket Host

        #region Host Sync Methods

        /// <summary>
        /// Process a web socket request asynchronously.
        /// </summary>
        /// <param name="context">AspNetWebSocketContext</param>
        async Task ProcessWebSocketRequest(AspNetWebSocketContext context)
        {
            // Completes only when the whole session has been torn down.
            await EstablishServerConnection(context.WebSocket);
        }

        /// <summary>
        /// Establish a connection between the service and one browser client.
        /// </summary>
        /// <param name="socket">Web Socket instance.</param>
        internal async Task EstablishServerConnection(WebSocket socket)
        {
            // Runs one session from connect to teardown. On any connection failure it returns at
            // once without starting threads or the monitor.
            IPAddress serviceAddress = null;
            int servicePort = 0;

            var waitHandle = new AutoResetEvent(false);

            try
            {
                // An IPv6 socket in dual mode can reach IPv4 and IPv6 service addresses alike,
                // including the default IPv4 loopback.
                m_tcpClient = new TcpClient(AddressFamily.InterNetworkV6);
                m_tcpClient.Client.DualMode = true;
            
                // Constructor values win over the static defaults, which are read now, at connect
                // time.
                serviceAddress = m_serviceAddress ?? ServiceAddress;
                servicePort = m_servicePort ?? ServicePort;

                m_tcpClient.Connect(serviceAddress, servicePort);

                m_socketStream = m_tcpClient.GetStream();
            }
            catch
            {
                return;
            }

            // The monitor starts only after the TCP connection exists.
            m_connectionMonitor.Interval = MonitorIntervalSeconds * 1000;
            m_connectionMonitor.Elapsed += ConnectionMonitor_Elapsed;
            m_connectionMonitor.Start();

            // Stored before the threads start, because each of them checks the WebSocket state
            // when it begins.
            m_webSocket = socket;

            // The four threads share one AutoResetEvent, and whichever ends first sets it and
            // wakes this method. Two threads fill the queues from the service and the browser; the
            // other two drain them.
            var srvCmdCollectorThread = new Thread(()=>
                {
                    CollectServerCommands(waitHandle);
                });

            srvCmdCollectorThread.Name = "Server Command Collector";
            srvCmdCollectorThread.Start();

            var srvCmdThread = new Thread(() =>
            {
                ProcessServerCommands(waitHandle);
            });

            srvCmdThread.Name = "Server Command Queue Handler";
            srvCmdThread.Start();

            var wsMsgCollectorThread = new Thread(() =>
            {
                CollectBrowserCommands(waitHandle);
            });

            wsMsgCollectorThread.Name = "Browser Command Collector";
            wsMsgCollectorThread.Start();

            var wsMsgThread = new Thread(() =>
            {
                ProcessBrowserCommands(waitHandle);
            });

            wsMsgThread.Name = "Browser Command Queue Handler";
            wsMsgThread.Start();

            // wait until one of the handlers terminates the thread
            waitHandle.WaitOne();

            // inform browser client of imminent shutdown
            try
            {
                // Completing the server queue ends ProcessServerCommands and makes
                // CollectServerCommands stop adding. Later SendConsoleLogMessage(string,
                // MessageType) calls are then skipped.
                m_serverCommands.CompleteAdding();
            }
            catch { }

            try
            {
                // Written straight to the TCP stream, bypassing both queues, so the service learns
                // the browser side is gone.
                var srvCmd = new ServerMessage(ServerCommand.ClientConnectionLost);

                //implement a defined time out, after which closes the stream and websocket by default, intentional.
                m_socketStream.WriteTimeout = 5000;
                srvCmd.Send(m_socketStream);
            }
            catch { }

            // release all pending synchronous requests
            AbortConnectionWaitHandles();

            // Closing the TCP connection makes a blocked read in CollectServerCommands fail, so
            // that thread ends and can be joined.
            m_tcpClient.Close();
            m_socketStream.Dispose();

            // Closing the WebSocket lets the receive loop in CollectBrowserCommands end.
            await CloseWebSocket();

            m_connectionMonitor.Elapsed -= ConnectionMonitor_Elapsed;
            m_connectionMonitor.Stop();

            // Joins the two collectors and the server queue handler. The browser queue handler
            // ends once m_browserCommands is completed and drained.
            srvCmdCollectorThread.Join();
            srvCmdThread.Join();
            wsMsgCollectorThread.Join();

            // The entry is removed only if it still points to this handler, so a newer handler
            // registered under the same ID is kept.
            if (!string.IsNullOrEmpty(m_connectionID))
                lock (s_webSocketHandlers)
                    if (s_webSocketHandlers.ContainsKey(m_connectionID) && s_webSocketHandlers[m_connectionID] == this)
                        s_webSocketHandlers.Remove(m_connectionID);
        }

        #endregion

        #region Web Browser Client Socket Methods

        /// <summary>
        /// Collects all browser commands asynchronously.
        /// </summary>
        /// <param name="waitHandle">AutoResetEvent</param>
        private async void CollectBrowserCommands(AutoResetEvent waitHandle)
        {
            // async void with its own try/finally: every exit completes the browser queue and sets
            // the shared wait handle.
            try 
            { 
                while (m_webSocket != null && m_webSocket.State == WebSocketState.Open)
                {
                    var cmd = await m_webSocket.ReceiveStringAsync();

                    // A null message ends the loop after queueing ImageLoaded with -1 for the
                    // service.
                    if (cmd == null)
                    {
                        m_browserCommands.Add(new ServerMessage(ServerCommand.ImageLoaded, -1));
                        break;
                    } 
                    else if (m_webSocket?.State == WebSocketState.Open)
                        this.SendCommand(cmd);
                    else
                        break;
                }
            }
            catch (Exception e)
            {
                // Logged through the browser-bound queue; if that queue is already completed, the
                // message is dropped.
                this.SendConsoleLogMessage("CollectBrowserCommands: " + e.Message, MessageType.Error);
            }
            finally
            { 
                try
                {
                    // Completing the queue lets ProcessBrowserCommands finish any buffered
                    // commands and then leave its loop.
                    m_browserCommands.CompleteAdding();
                }
                catch { }

                // set wait handle to terminate other threads
                waitHandle.Set();
            }
        }

        /// <summary>
        /// Processes all browser commands.
        /// </summary>
        /// <param name="waitHandle">AutoResetEvent</param>
        private void ProcessBrowserCommands(AutoResetEvent waitHandle)
        {
            // If the WebSocket is not open or the TCP stream is missing, nothing is processed, but
            // the wait handle is still set so the session shuts down. The loop ends when the queue
            // is completed and empty, or when a command reports failure.
            if (m_webSocket.State == WebSocketState.Open && m_socketStream != null)
            {
                foreach (var browserCmd in m_browserCommands.GetConsumingEnumerable())
                {
                    if (!this.ProcessBrowserCommand(browserCmd))
                        break;
                }
            }

            waitHandle.Set();
        }

        /// <summary>
        /// Returns false to stop the browser queue: when a forward to the service fails or any
        /// exception occurs. Resource requests, file opens, folder navigation and Save are handled
        /// here, and the two file-directory commands are dropped.
        /// </summary>
        private bool ProcessBrowserCommand(ServerMessage browserCmd)
        {
            try
            {
                switch (browserCmd.CommandID)
                {
                    case ServerCommand.GetResource:

                        var getResourceCommand = JsonConvert.Deserialize<GetResourceCommand>(Encoding.UTF8.GetString(browserCmd.CommandData));
                        this.ProcessGetResourceCommand(getResourceCommand);

                        break;
                    case ServerCommand.OpenFile:
                    case ServerCommand.InsertDocumentFile:
                    case ServerCommand.AppendDocumentFile:

                        // A file that cannot be read makes TryOpenFile return false, so the
                        // command is skipped while the loop continues.
                        if (this.TryOpenFile(browserCmd) && !this.ForwardToService(browserCmd))
                            return false;

                        break;

                    case ServerCommand.OpenDirectory:

                        this.OpenDirectory(browserCmd);

                        break;

                    case ServerCommand.NewFile:

                        // A new document has no server file, so the next Save asks for a file
                        // name.
                        m_serverFileName = "";

                        if (!this.ForwardToService(browserCmd))
                            return false;

                        break;

                    case ServerCommand.Save:

                        SaveServerDoc();
                        break;

                    case ServerCommand.SetConnectionID:

                        // Registers before forwarding, so GetInstance can find this handler as
                        // soon as the service knows the ID.
                        this.SetConnectionID(browserCmd);

                        if (!this.ForwardToService(browserCmd))
                            return false;

                        // Resources are requested only while s_resources reports IsDefault. The
                        // ControlResources reply is applied in ProcessServerCommand.
                        if (!s_resources.IsDefault)
                            break;

                        this.SendCommand(ServerCommand.RequestControlResources);

                        break;

                    // Any command not listed goes to the service unchanged. The cases written
                    // after default are still matched normally.
                    default:
                        if (!this.ForwardToService(browserCmd))
                            return false;

                        break;
                    // These two are swallowed: they are neither forwarded nor answered.
                    case ServerCommand.GetFileDirectory:
                    case ServerCommand.SetFileDirectory:
                        break;
                }
            }
            catch (Exception e)
            {
                var message = e.GetType().Name + " in ProcessBrowserCommand(): " + e.Message + "\r\n" + e.StackTrace;
                this.SendConsoleLogMessage(message, MessageType.Error);
                return false;
            }

            // Only commands handled without error count as activity for the inactivity timeout.
            m_lastClientActionTimeStamp = DateTime.Now;
            return true;
        }

        /// <summary>
        /// The result is the message's IsValid after sending; false stops the browser queue.
        /// </summary>
        private bool ForwardToService(ServerMessage browserCmd)
        {
            browserCmd.Send(m_socketStream);
            return browserCmd.IsValid;
        }

        #endregion

        #region Server Socket Methods

        /// <summary>
        /// Reads ServerMessage frames from the TCP stream on its own thread. It stops on an invalid
        /// message, a completed queue or a failed read, and every exit completes the server queue
        /// and sets the wait handle.
        /// </summary>
        private void CollectServerCommands(AutoResetEvent waitHandle)
        {
            if (m_socketStream == null)
            {
                waitHandle.Set();
                return;
            }

            try
            {
                while (m_socketStream != null)
                {
                    var cmd = new ServerMessage(m_socketStream);

                    // A message read after CompleteAdding is discarded rather than added, because
                    // adding to a completed BlockingCollection throws.
                    if (!cmd.IsValid || m_serverCommands.IsAddingCompleted)
                        break;

                    m_serverCommands.Add(cmd);
                }
            }
            catch (Exception e)
            {
                this.SendConsoleLogMessage("WebSocketHandler.CollectServerCommands(): " + e.Message, MessageType.Error);
            }
            finally
            {
                try
                {
                    m_serverCommands.CompleteAdding();
                }
                catch { }

                waitHandle.Set();
            }
        }

        /// <summary>
        /// Processes all server commands.
        /// </summary>
        /// <param name="waitHandle">AutoResetEvent</param>
        private void ProcessServerCommands(AutoResetEvent waitHandle)
        {
            // Both connections must exist at start; otherwise the method only signals shutdown.
            if (m_webSocket != null && m_webSocket.State == WebSocketState.Open && m_socketStream != null)
            {
                try
                {
                    foreach (var serverCmd in m_serverCommands.GetConsumingEnumerable())
                    {
                        // Stops once the queue is completed and no commands are left buffered.
                        if (!ProcessServerCommand(serverCmd) || m_serverCommands.IsCompleted)
                            break;
                    }
                }
                catch (OperationCanceledException) { }
            }

            waitHandle.Set();
        }

        /// <summary>
        /// Returns false to stop the server queue on Close, AbortReconnect, None or any exception.
        /// </summary>
        private bool ProcessServerCommand(ServerMessage serverCmd)
        {
            try
            {
                switch (serverCmd.CommandID)
                {
                    // Replaces the shared strings; nothing is sent to the browser.
                    case ServerCommand.ControlResources:

                        LoadControlResources(serverCmd.CommandData);
                        break;

                    case ServerCommand.AbortReconnect:

                        // Forwards the notice to the browser first, then closes the WebSocket with
                        // NormalClosure and drops the service connection.
                        this.ForwardServerCommand(serverCmd);
                        try
                        {
                            m_webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Abort reconnect.", CancellationToken.None).Wait();
                        }
                        catch { }
                        m_tcpClient.Close();
                        m_socketStream.Dispose();
                        return false;

                    case ServerCommand.Close:

                        m_tcpClient.Close();
                        m_socketStream.Dispose();
                        return false;
                    case ServerCommand.None:
                        // None ends the loop without closing anything, leaving teardown to
                        // EstablishServerConnection.
                        return false;
                    default:

                        this.ForwardServerCommand(serverCmd);
                        break;
                }
            }
            catch (Exception e)
            {
                SendConsoleLogMessage(String.Format("WebSocketHandler.ProcessServerCommand() (Server command \"{0}\"): {1} ({2})", serverCmd.CommandID, e.Message, e.GetType().Name), MessageType.Error);

                try
                {
                    // Completing the browser queue as well makes its handler finish, so both
                    // directions stop after a failure here.
                    m_browserCommands.CompleteAdding();
                }
                catch { }

                return false;
            }

            return true;
        }

        private void SaveServerDoc()
        {
            // With a known file and a format above 0, the document is saved in the background and
            // Save is then sent to the service. Otherwise the Save As dialog is requested.
            if (!string.IsNullOrEmpty(m_serverFileName) && m_serverFileFormat > 0)
            {
                // Task.Run is needed because SaveText blocks for a reply, and this code runs on
                // the browser queue thread, which must stay free to forward that request to the
                // service.
                Task.Run(() =>
                {
                    try
                    {
                        SaveText(m_serverFileName, m_serverFileFormat);
                        var initCommand = new ServerMessage(ServerCommand.Save);
                        // Sent straight on the TCP stream from the background task, not through
                        // the queue.
                        initCommand.Send(m_socketStream);
                    }
                    catch (Exception e)
                    {
                        this.ShowExceptionDialog("Save", e.Message);
                    }
                });
            }
            else
            {
                // Queued like any API command, so ProcessBrowserCommands forwards it to the
                // service.
                SendCommand(ServerCommand.ShowDialog, (int)DialogCategory.HTMLDialog, (int)HTMLDialogType.SaveDocumentAsDialog);
            }
        }

        #endregion

        #region Misc Methods

        /// <summary>
        /// Shows a dialog in the browser by queueing TCPServerMessage with the caption and message
        /// toward the browser.
        /// </summary>
        private void ShowExceptionDialog(string title, string message)
        {
            var messageData = JsonConvert.Serialize(new { caption = title, message = message });
            var serverCmd = new ServerMessage(ServerCommand.TCPServerMessage, Encoding.UTF8.GetBytes(messageData));

            m_serverCommands.Add(serverCmd);
        }

        private void SendConsoleLogMessage(string message, MessageType logType)
        {
            // Messages are dropped when the queue is already completed, or is completed between
            // this check and the Add, because adding to a completed BlockingCollection would throw.
            if (m_serverCommands == null || m_serverCommands.IsAddingCompleted || string.IsNullOrEmpty(message))
                return;

            // redirect error message to console.log
            try
            {
                m_serverCommands.Add(new ServerMessage(ServerCommand.ConsoleLog, (int)logType, new { message = message }));
            }
            catch (InvalidOperationException)
            { }
        }

        async void ConnectionMonitor_Elapsed(object s, ElapsedEventArgs e)
        {
            // Runs on a timer thread every MonitorIntervalSeconds. For example, a tick 181 seconds
            // after the last handled command passes the test: it queues ClientConnectionLost for
            // the service, closes the WebSocket and completes the browser queue, which ends the
            // session.
            if ((DateTime.Now - m_lastClientActionTimeStamp).TotalMinutes >= InactivityTimeoutMinutes)
            {
                SendCommand(ServerCommand.ClientConnectionLost);

                await CloseWebSocket();

                try
                {
                    m_browserCommands.CompleteAdding();
                }
                catch { }

                // Unsubscribing makes the timeout act only once, even though the timer keeps
                // running until teardown stops it.
                m_connectionMonitor.Elapsed -= ConnectionMonitor_Elapsed;
            }
        }

        /// <summary>
        /// Shuts down the web socket of the client.
        /// </summary>
        private async Task CloseWebSocket()
        {
            // Closes only an open socket and clears m_webSocket afterwards, so later state checks
            // see null. Failures during the close are ignored and leave the field set.
            try
            {
                if (m_webSocket == null || m_webSocket.State != WebSocketState.Open)
                    return;

                await m_webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                m_webSocket = null;
            }
            catch { }
        }

        private void SetConnectionID(ServerMessage browserCmd)
        {
            // The payload is the connection ID as UTF-8 text. An existing entry for the same ID is
            // overwritten, so the newest handler wins.
            var connectionID = Encoding.UTF8.GetString(browserCmd.CommandData);
            lock (s_webSocketHandlers)
                s_webSocketHandlers[connectionID] = this;
            m_connectionID = connectionID;
        }

        private void LoadControlResources(byte[] cmdData)
        {
            // The field is static, so the new strings apply to every handler in the process.
            s_resources = new LocalizedStrings(Encoding.UTF8.GetString(cmdData));
        }

        /// <summary>
        /// Sets every pending handle in all three maps. The released waiters find no reply data and
        /// return null.
        /// </summary>
        private void AbortConnectionWaitHandles()
        {
            foreach (var waitHandle in m_documentDataWaitHandles.Values)
                if (waitHandle != null)
                    waitHandle.Set();

            foreach (var waitHandle in m_loadStreamWaitHandles.Values)
                if (waitHandle != null)
                    waitHandle.Set();

            foreach (var waitHandle in m_responseWaitHandles.Values)
                if (waitHandle != null)
                    waitHandle.Set();
        }
        #endregion

        #endregion

        #region Nested Types

        /// <summary>
        /// A null DirectoryInfo means the dialog starts at the root of FileType. Reset goes back to
        /// the document root.
        /// </summary>
        private class BrowserState
        {
            public BrowserState()
            {
                FileType = FileType.Document;
            }

            public DirectoryInfo DirectoryInfo { get; set; }

            public FileType FileType { get; set; }

            public void Reset()
            {
                FileType = FileType.Document;
                DirectoryInfo = null;
            }
        }

        /// <summary>
        /// Fixed ARGB defaults for the editor background and status bar, used to start the cached
        /// settings.
        /// </summary>
        internal static class DefaultColors
        {
            public static readonly Color Background = Color.FromArgb(255, 240, 240, 240);
            public static readonly Color StatusBar = Color.FromArgb(255, 43, 86, 154);
        }

        /// <summary>
        /// Subfolders of DefaultUserFilesDirectory, one per file type.
        /// </summary>
        internal static class DefaultRootDirectories
        {
            public static readonly string Document = Path.Combine(DefaultUserFilesDirectory, "documents");
            public static readonly string DataBase = Path.Combine(DefaultUserFilesDirectory, "db");
            public static readonly string Image = Path.Combine(DefaultUserFilesDirectory, "images");
        }

        #endregion

        #endregion

    }
}
