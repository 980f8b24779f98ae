using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Shared;

using Microsoft.AspNetCore.Http;

namespace NorvoZo.Web
{
    /// <summary>
    /// A connection handler for DSWMF communication via WebSockets.<br />
    /// On the HTTP level, this class acts as a WebSocket connection to the browser based client.
    /// On the back channel, it establishes a normal TCP socket connection to the <c>DSWMFService</c>.
    /// </summary>
    /// <remarks>
    /// You can control the aspects of creating and binding network sockets
    /// with the two static properties <see cref="ServiceAddress">NorvoZo.Web.WebSocketHandler.ServiceAddress</see>
    /// and <see cref="ServicePort">NorvoZo.Web.WebSocketHandler.ServicePort</see> respectively.
    /// </remarks>
    public partial class WebSocketHandler
    {
        #region Constructors and Destructors
        /// <summary>
        /// Leaves the service endpoint unset, so DoTalkingAsync falls back to the shared
        /// ServiceAddress and ServicePort values at connect time.
        /// </summary>
        public WebSocketHandler()
        {
            AreTXComponentsLoaded = false;
        }

        /// <summary>
        /// Fixes the endpoint for this instance only; the shared static settings are ignored for
        /// it. The port must be 0..65535.
        /// </summary>
        public WebSocketHandler(IPAddress serviceAddress, int servicePort = DefaultServicePort) : this()
        {
            if (servicePort < 0 || servicePort > 65535)
                throw new ArgumentOutOfRangeException("servicePort");

            m_serviceAddress = serviceAddress;
            m_servicePort = servicePort;
        }

        public WebSocketHandler(string hostNameOrAddress, int servicePort = DefaultServicePort) : this()
        {
            if (servicePort < 0 || servicePort > 65535)
                throw new ArgumentOutOfRangeException("servicePort");

            // Uses the first address DNS returns, whatever its family; DoTalkingAsync copes with
            // an IPv4 result on a dual-mode socket.
            IPAddress serviceAddress = Dns.GetHostAddresses(hostNameOrAddress).FirstOrDefault();

            if (serviceAddress == null)
                throw new Exception($"Host '{hostNameOrAddress}' not found.");

            m_serviceAddress = serviceAddress;
            m_servicePort = servicePort;
        }
        #endregion

        #region Data members
        TcpClient m_serverConnection = null;
        NetworkStream m_serverStream = null;
        WebSocket m_ws = null;
        /// <summary>
        /// Nullable so that "not set per instance" can be told apart from a real port and the
        /// shared port used instead.
        /// </summary>
        private readonly int? m_servicePort;
        private readonly IPAddress m_serviceAddress;
        /// <summary>
        /// Maps a browser connection ID to its handler, filled by SetConnectionID and cleared when
        /// DoTalkingAsync ends. It is a plain Dictionary written from several connections' threads
        /// without a lock.
        /// </summary>
        static readonly Dictionary<string, WebSocketHandler> s_instances = new Dictionary<string, WebSocketHandler>();
        static ServerResources s_resources = new ServerResources();
        const string InitialUserFilePath = @"C:\inetpub\wwwroot\userFiles";

        // On the back channel, this class communicates with the service via normal TCP sockets on this address and port:
        internal const int DefaultServicePort = 4283;
        internal static readonly byte[] DefaultServiceAddress = new byte[] { 127, 0, 0, 1 }; // 127.0.0.1, i.e. who am I speaking to? Myself!
        static int s_servicePort = DefaultServicePort; // Shared, static
        static IPAddress s_serviceAddress = new IPAddress(DefaultServiceAddress); // Shared, static

        /// <summary>
        /// Timer tick in seconds; the idle limit itself is WebSocketConnectionTimeout minutes, so a
        /// close can fire up to 5 s after 3 minutes of silence.
        /// </summary>
        const int ConnectionTimeoutCheckInterval = 5; // seconds
        const int WebSocketConnectionTimeout = 3; // minutes
        internal const int IsReadyTimeout = 30; // minutes

        StreamType m_documentStreamType;
        #endregion

        #region HTT

        public bool IsReusable => false;
        public bool AreTXComponentsLoaded { get; private set; }
        #endregion

        #region Shared properties
        /// <summary>Port of the DSWMFService (TCP server) (shared).</summary>
        public static int ServicePort
        {
            get => s_servicePort;
            set
            {
                if (value < 0 || value > 65535)
                    throw new ArgumentOutOfRangeException();

                s_servicePort = value;
            }
        }

        /// <summary>IP address of the DSWMFService (TCP server) (shared).</summary>
        public static IPAddress ServiceAddress
        {
            get => s_serviceAddress;
            set
            {
                if (value == null)
                    throw new ArgumentNullException();

                s_serviceAddress = value;
            }
        }

        /// <summary>
        /// ServerResources is replaced wholesale by StoreControlResources, so callers should read
        /// it afresh rather than keep a reference.
        /// </summary>
        internal static ServerResources ServerResources => s_resources;
        #endregion

        #region Public methods (HTTP)
        /// <summary>
        /// Handles the web socket requests and initializes all necessary resources for the current WebSocket session.<br />
        /// A new WebSocket connection is accepted, the <c>DSWMFService</c> resources are initialized via TCP/IP and the
        /// back end file system directories are mapped for server operations.
        /// </summary>
        /// <param name="context">Gets the <c>HttpContext</c> that represents the individual HTTP request.</param>
        public async Task InvokeAsync(HttpContext context)
        {
            // Only WebSocket upgrades can be served; a plain HTTP request ends in an exception
            // rather than a response.
            if (!context.WebSockets.IsWebSocketRequest)
                throw new Exception($"Invoked with non-websocket request: {context.Request.Path}");

            // The subprotocol name must match the one the browser client requests, or the
            // handshake fails.
            WebSocket ws = await context.WebSockets.AcceptWebSocketAsync("NorvoZo.Web");

            try
            {
                // Returns only after all worker threads have stopped and the connection is torn
                // down, so the socket is disposed only once nothing uses it.
                await DoTalkingAsync(ws);
            }
            finally
            {
                ws?.Dispose();
            }
        }
        #endregion

        #region Non-public methods (HTTP)
        /// <summary>
        /// Coordinates the overall flow for this WebSocketHandler. 
        /// - Establish the TCP/IP connection to the Server
        /// - Create BlockingCollection collections for command processing
        /// - Create and start threads (Server command collector, command enqueuer, Browser command collector, command queue handler).
        /// </summary>
        /// <param name="socket"></param>
        private async Task DoTalkingAsync(WebSocket socket)
        {
            IPAddress serviceAddress = null;
            int port = 0;

            // create client connection to service;
            try
            {
                // A per-instance endpoint wins over the shared static one.
                serviceAddress = m_serviceAddress ?? s_serviceAddress;
                port = m_servicePort ?? s_servicePort;
                // Prefers an IPv6 socket when the OS has it, so that with DualMode set it can also
                // reach IPv4 addresses as IPv4-mapped.
                AddressFamily addrFamily = Socket.OSSupportsIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
                bool dualMode = Socket.OSSupportsIPv6 && Socket.OSSupportsIPv4;
                m_serverConnection = new TcpClient(addrFamily);

                if (dualMode)
                    m_serverConnection.Client.DualMode = dualMode;
                
                try
                {
                    m_serverConnection.Connect(serviceAddress, port);
                }
                catch (SocketException exc)
                {
                    // Without dual mode there is no fallback, so the error goes to the outer
                    // handler.
                    if (!dualMode)
                        throw;

                    // Only an unsupported address family leads to a retry on a plain IPv4 socket.
                    // Any other socket error is swallowed here, and GetStream then throws on the
                    // unconnected client, which the outer catch reports.
                    if (exc.SocketErrorCode == SocketError.AddressFamilyNotSupported)
                    {
                        m_serverConnection = new TcpClient(AddressFamily.InterNetwork);
                        m_serverConnection.Connect(serviceAddress.MapToIPv4(), port);
                    }
                }
                m_serverStream = m_serverConnection.GetStream();
            }
            catch (Exception exc)
            {
                string s = $"WebSocketHandler.DoTalkingAsync(): Could not connect to ObteZo TCP server at {serviceAddress}:{port}. ({exc.GetType().Name} - {exc.Message})";
                Console.Error.WriteLine(s);
                // There is no running handler yet, so the error is written to the browser socket
                // directly before giving up.
                SendTCPServerErrorMessageToBrowser(socket, s);
                return;
            }

            #region Browser connection timeout handling
            // Interval is in milliseconds: 5 s check interval becomes 5000.
            m_tmrBrowserConnectionTimeout.Interval = ConnectionTimeoutCheckInterval * 1000; // seconds
            m_tmrBrowserConnectionTimeout.Elapsed += new ElapsedEventHandler(TmrBrowserConnectionTimeout_Elapsed);
            m_tmrBrowserConnectionTimeout.Start();
            #endregion

            // Must be set before the threads start, because the collectors and processors test
            // m_ws on entry.
            m_ws = socket;

            // A local copy is used so the lambdas and the later s_instances removal refer to one
            // instance.
            WebSocketHandler instance = this; // captured by the thread lambdas
            Thread tServerCommandCollector = null, tServerCommandQueueHandler = null, tBrowserCommandCollector = null; // Threads for command collection/processing

            // wait handle needed to join threads
            AutoResetEvent waitHandle = new AutoResetEvent(false);

            // Create Server command collector and queue handler threads
            (tServerCommandCollector = new Thread(() => instance.CollectServerCommands(waitHandle))
            {
                Name = "Server Command Collector"
            }).Start();

            (tServerCommandQueueHandler = new Thread(() => instance.ProcessServerCommands(waitHandle))
            {
                Name = "Server Command Queue Handler"
            }).Start();

            // Create Browser command collector and queue handler threads
            (tBrowserCommandCollector = new Thread(() => instance.CollectBrowserCommands(waitHandle))
            {
                Name = "Browser Command Collector"
            }).Start();

            (new Thread(() => instance.ProcessBrowserCommands(waitHandle))
            {
                Name = "Browser Command Queue Handler"
            }).Start();

            // The AutoResetEvent releases on the first worker that ends, whichever one it is.
            // Teardown starts as soon as any one side stops.
            waitHandle.WaitOne();

            try
            {
                // Stops the server-side queue so its processor leaves GetConsumingEnumerable. It
                // can already be completed, which makes this throw, hence the empty catch.
                m_serverCommands.CompleteAdding();
            }
            catch { }

            // send a "ClientConnectionLost" command to let the .NET Core process know it that the
            // browser connection should be released and the instance disposed of.
            try
            {
                DataContainer cmd = new DataContainer(ServerCommand.ClientConnectionLost);
                // Keeps a stalled service from blocking teardown forever on this last write.
                m_serverStream.WriteTimeout = 5000;
                cmd.Send(m_serverStream);
            }
            catch { /* cannot be handled here */ }

            // Wakes any caller blocked in SendCommandAndWait, SendSaveCommandAndWait or
            // SendLoadCommandAndWait; they see no data and return null or empty.
            SignalAllWaitHandles();
            // Closing the TCP connection makes the blocking read in CollectServerCommands fail, so
            // that thread can end before the Join below.
            m_serverConnection.Close();
            m_serverStream.Dispose();

            await CloseWebSocketConnectionAsync();

            #region Browser connection timeout handling
            m_tmrBrowserConnectionTimeout.Elapsed -= new ElapsedEventHandler(TmrBrowserConnectionTimeout_Elapsed);
            if (m_tmrBrowserConnectionTimeout != null)
                m_tmrBrowserConnectionTimeout.Stop();
            #endregion

            // wait until the threads are finished
            tServerCommandCollector.Join();
            tServerCommandQueueHandler.Join();
            tBrowserCommandCollector.Join();

            #region Remove disposed instance from shared instance map
            if (!string.IsNullOrEmpty(m_connectionID))
            {
                // Removes the entry only if this handler is still registered; a reconnect may
                // already have mapped the ID to another instance.
                lock (s_instances)
                    if (s_instances.ContainsKey(m_connectionID) && s_instances.ContainsValue(instance))
                        s_instances.Remove(m_connectionID);
            }
            #endregion
        }

        private async Task CloseWebSocketConnectionAsync()
        {
            try
            {
                // An open socket is closed, and a close from the browser is answered. m_ws is
                // cleared afterwards so loops that test m_ws stop.
                if (m_ws != null && (m_ws.State == WebSocketState.Open || m_ws.State == WebSocketState.CloseReceived))
                {
                    await m_ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                    m_ws = null;
                }
            }
            catch { }
        }

        // (Browser command collector thread)
        async void CollectBrowserCommands(AutoResetEvent waitHandle)
        {
            try
            {
                while (m_ws != null && m_ws.State == WebSocketState.Open)
                {
                    // await, because of potential network latency - would block incoming commands if not awaited.
                    // op == null if the connection was closed from the browser side.
                    string op = await m_ws.ReceiveStringAsync();

                    if (op == null)
                    {
                        // The loaded-image command with -1 marks the browser side as gone; it is
                        // queued before the return so the service learns of it.
                        m_browserCommands.Add(new DataContainer(ServerCommand.ImageLoaded, -1));
                        return;
                    }

                    if (m_ws?.State != WebSocketState.Open) // we must check twice for WebSocketState.Open because m_ws could have set to null while awaiting string.
                        return;

                    // The raw string is parsed into a DataContainer and queued for
                    // ProcessBrowserCommands; parse errors are logged there and do not end the
                    // loop.
                    SendCommand(op);
                }
            }
            catch (Exception exc)
            {
                SendConsoleLogMessage($"CollectBrowserCommands: {exc.Message}", ConsoleLogType.Error);
            }
            finally
            {
                try
                {
                    // Ends ProcessBrowserCommands once the queue drains; this may throw if the
                    // queue is already completed.
                    m_browserCommands.CompleteAdding();
                }
                catch
                { }

                waitHandle.Set();
            }
        }
        #endregion
    }
}
