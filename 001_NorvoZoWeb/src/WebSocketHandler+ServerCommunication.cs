using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Timers;

using NorvoZo.Web.Server;

using NorvoZo.Web.Json;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Shared;

namespace NorvoZo.Web
{
    partial class WebSocketHandler
    {
        #region Data members & reserved fields (server communication)
        /// <summary> BlockingCollection of DataContainer instances, arriving from the browser.</summary>
        BlockingCollection<DataContainer> m_browserCommands = new BlockingCollection<DataContainer>();

        /// <summary> BlockingCollection of DataContainer instances, arriving from the server service.</summary>
        BlockingCollection<DataContainer> m_serverCommands = new BlockingCollection<DataContainer>();

        /// <summary> A timer that serves to close the web socket connection in case of no activity.</summary>
        System.Timers.Timer m_tmrBrowserConnectionTimeout = new System.Timers.Timer();

        /// <summary> Date/time of the last browser command arrival.</summary>
        DateTime m_lastBrowserCommandReceivedTime = DateTime.Now;

        /// <summary> Unique connection ID from the browser.</summary>
        string m_connectionID = "";

        #region Reserved fields
        /// <summary> OpenFileDialog state (file type and current directory).</summary>
        OpenFileDialogState m_ofdState = new OpenFileDialogState();

        /// <summary> OpenFileDialog title.</summary>
        string m_ofdTitle = "";

        // Document: SaveDocument - used for saving Files
        ConcurrentDictionary<int, AutoResetEvent> m_saveDocumentWaitHandles = new ConcurrentDictionary<int, AutoResetEvent>();
        // Document: LoadDocument - used for pasting 
        ConcurrentDictionary<int, AutoResetEvent> m_loadDocumentWaitHandles = new ConcurrentDictionary<int, AutoResetEvent>();

        // Root directories of the file browser
        FileDirectories m_fileDirs = new FileDirectories();
        #endregion
        #endregion

        #region Non-public methods (server communication)
        // this method blocks, so it has to be handled by a thread
        void ProcessBrowserCommands(AutoResetEvent waitHandle)
        {
            // Exits at once if the service never connected; the wait handle is still set.
            if (m_ws.State == WebSocketState.Open && m_serverStream != null)
            {
                foreach (var command in m_browserCommands.GetConsumingEnumerable())
                {
                    // A false result (a write failure or exception) ends the loop and so starts
                    // teardown.
                    if (!ProcessBrowserCommand(command))
                        break;
                }
            }

            waitHandle.Set();
        }

        // Return false to kill the browser listen thread
        bool ProcessBrowserCommand(DataContainer command)
        {
            try
            {
                switch (command.CommandID)
                {
                    case ServerCommand.GetResource:
                        GetResourceCommand cmdRes = JsonConvert.Deserialize<GetResourceCommand>(Encoding.UTF8.GetString(command.Data));
                        ProcessGetResourceCommand(cmdRes);
                        break;
                    case ServerCommand.OpenFile:
                    case ServerCommand.InsertDocumentFile:
                    case ServerCommand.AppendDocumentFile:
                        // A failed open is not forwarded, and the loop goes on.
                        if (OpenFile(command))
                            if (!ForwardToService(command))
                                return false;
                        break;
                    case ServerCommand.OpenDirectory:
                        OpenDir(command);
                        break;
                    case ServerCommand.NewFile:
                        DocumentFileName = ""; // reset the file name
                        if (!ForwardToService(command))
                            return false;

                        break;
                    case ServerCommand.SetConnectionID:
                        SetConnectionID(command);

                        if (!ForwardToService(command))
                            return false;

                        // Control resources are requested only once per process, while the shared
                        // resources are still the default.
                        if (!s_resources.IsDefault)
                            break;

                        SendCommand(ServerCommand.RequestControlResources);
                        break;
                    case ServerCommand.GetFileDirectory:
                    case ServerCommand.SetFileDirectory:
                        // Handled only on the server; not passed to the service.
                        break;
                    default:
                        if (!ForwardToService(command))
                            return false;
                        break;
                }
            }
            catch (Exception exc)
            {
                string excMsg = $"{exc.GetType().Name} in ProcessBrowserCommand(): {exc.Message}\r\n{exc.StackTrace}";

                SendConsoleLogMessage(excMsg, ConsoleLogType.Error);

                return false;
            }

            // Counts only commands handled without error toward the idle timeout.
            m_lastBrowserCommandReceivedTime = DateTime.Now;
            return true;
        }

        // NOTE: The possible exceptions are already honored within ForwardToService
        // Return false to kill the thread
        bool ForwardToService(DataContainer command)
        {
            command.Send(m_serverStream);
            return command.StreamIsOK;
        }

        // this method runs in a thread
        void CollectServerCommands(AutoResetEvent waitHandle)
        {
            if (m_serverStream == null)
            {
                waitHandle.Set();
                return;
            }

            try
            {
                while (m_serverStream != null)
                {
                    // Blocks until a whole message arrives or the stream fails.
                    var serverMessage = new DataContainer(m_serverStream);

                    // Stops once teardown has completed the queue, since Add would throw then.
                    if (!serverMessage.StreamIsOK || m_serverCommands.IsAddingCompleted)
                        break;

                    m_serverCommands.Add(serverMessage);
                }
            }
            catch (Exception x)
            {
                SendConsoleLogMessage($"WebSocketHandler.CollectServerCommands(): {x.Message}", ConsoleLogType.Error);
            }
            finally
            {
                try
                {
                    m_serverCommands.CompleteAdding();
                }
                catch
                { }

                waitHandle.Set();
            }
        }

        // this method blocks, so it has to be handled by a thread
        void ProcessServerCommands(AutoResetEvent waitHandle)
        {
            if (m_ws != null && m_ws.State == WebSocketState.Open && m_serverStream != null)
            {
                try
                {
                    foreach (var serverMessage in m_serverCommands.GetConsumingEnumerable())
                    {
                        if (!ProcessServerCommand(serverMessage)) // kill the thread upon failure
                            break;

                        // Stops once completion is marked and no messages are left queued.
                        if (m_serverCommands.IsCompleted)
                            break;
                    }
                }
                catch (OperationCanceledException)
                { }
            }

            waitHandle.Set();
        }

        bool ProcessServerCommand(DataContainer serverMessage)
        {
            // these commands are being sent from the service to server to client
            try
            {
                switch (serverMessage.CommandID)
                {
                    case ServerCommand.ControlResources:
                        StoreControlResources(serverMessage.Data);
                        break;
                    case ServerCommand.AbortReconnect:
                        SendDataToBrowser(serverMessage);

                        // disable closing close from browser
                        try
                        {
                            // Blocks this thread until the close handshake completes.
                            m_ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "Abort reconnect.", CancellationToken.None).Wait();
                        }
                        catch { }

                        // Closing the service link stops CollectServerCommands, and returning
                        // false sets the wait handle.
                        m_serverConnection.Close();
                        m_serverStream.Dispose();
                        return false;
                    case ServerCommand.Close:
                        m_serverConnection.Close();
                        m_serverStream.Dispose();
                        return false;
                    case ServerCommand.None:
                        return false;
                    case ServerCommand.WebSocketHandlerState:
                        ApplyWebSocketHandlerState(serverMessage);
                        break;
                    default:
                        SendDataToBrowser(serverMessage);
                        break;
                }
            }
            catch (Exception exc)
            {
                SendConsoleLogMessage($"WebSocketHandler.ProcessServerCommand() (Server command \"{serverMessage.CommandID}\"): {exc.Message} ({exc.GetType().Name})", ConsoleLogType.Error);

                try
                {
                    // Also stops browser processing so the whole session tears down.
                    m_browserCommands.CompleteAdding();
                }
                catch
                { }

                return false;
            }

            return true;
        }

        void SendConsoleLogMessage(string message, ConsoleLogType logType)
        {
            // Dropped after teardown so that logging never throws during shutdown, also when
            // teardown completes the queue between this check and the Add.
            if (m_serverCommands == null || m_serverCommands.IsAddingCompleted || string.IsNullOrEmpty(message))
                return;

            try
            {
                m_serverCommands.Add(new DataContainer(ServerCommand.ConsoleLog, (int)logType, new { Message = message }));
            }
            catch (InvalidOperationException)
            { }
        }

        // Close the browser connection in case of the timeout
        private async void TmrBrowserConnectionTimeout_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Idle less than 3 minutes since the last handled browser command: nothing happens.
            if ((DateTime.Now - m_lastBrowserCommandReceivedTime).TotalMinutes < WebSocketConnectionTimeout)
                return;

            // Queued for the service before the socket is closed.
            SendCommand(ServerCommand.ClientConnectionLost);

            await CloseWebSocketConnectionAsync();

            try
            {
                m_browserCommands.CompleteAdding();
            }
            catch
            { }
            
            // Unsubscribes after the first timeout so a close happens only once.
            m_tmrBrowserConnectionTimeout.Elapsed -= new ElapsedEventHandler(TmrBrowserConnectionTimeout_Elapsed);
        }

        // When the client is available the conectionID is set from the JS client to enable multiple instances 
        void SetConnectionID(DataContainer command)
        {
            string connId = Encoding.UTF8.GetString(command.Data);
            // A later connection with the same ID replaces the entry.
            lock (s_instances)
                s_instances[connId] = this;
            m_connectionID = connId;
        }

        // send a server message to a ObteZo TextBox control (via JavaScript function)
        void ShowClientMessageBox(string caption, string message)
        {
            string data = JsonConvert.Serialize(new { caption = caption, message = message });
            DataContainer tcpServerMessage = new DataContainer(ServerCommand.TCPServerMessage, Encoding.UTF8.GetBytes(data));
            m_serverCommands.Add(tcpServerMessage);
        }

        // assign the control resources to the server resources object
        void StoreControlResources(byte[] data)
        {
            // Replaces the process-wide resources for all handlers.
            s_resources = new ServerResources(Encoding.UTF8.GetString(data));
        }

        /// <summary>
        /// Waiters find no data and return null or empty instead of blocking forever.
        /// </summary>
        void SignalAllWaitHandles()
        {
            foreach (AutoResetEvent waitHandle in m_saveDocumentWaitHandles.Values)
                waitHandle?.Set();

            foreach (AutoResetEvent waitHandle in m_loadDocumentWaitHandles.Values)
                waitHandle?.Set();

            foreach (AutoResetEvent waitHandle in m_sendCommandWaitHandles.Values)
                waitHandle?.Set();
        }

        static void SendDataToBrowser(WebSocket socket, DataContainer serverMessage)
        {
            if (socket == null || socket.State != WebSocketState.Open)
                return;

            try
            {
                byte[] data = serverMessage.SerializeToUTF8();

                var buffer = new ArraySegment<byte>(data);
                // Blocks until the send finishes; errors are ignored since the browser may be
                // gone.
                socket.SendAsync(buffer, WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            }
            catch { }
        }

        // Send console log error message without keeping a running instance of this WebSocketHandler
        static void SendTCPServerErrorMessageToBrowser(WebSocket socket, string message)
        {
            var consoleLogMessage = new { Message = message };
            try
            {
                SendDataToBrowser(socket, new DataContainer(ServerCommand.ConsoleLog, (int)ConsoleLogType.Error, consoleLogMessage));
            }
            catch { }
        }
        #endregion
    }
}
