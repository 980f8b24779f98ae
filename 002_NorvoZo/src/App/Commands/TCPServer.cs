using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using NorvoZo.Web.Server;

namespace App.Commands
{
  #region TCPServer
#if !INSIDEPROCESS
  internal
#endif
  class TCPServer
  {
    private TcpListener listener;
    private EventLog log;
    private Thread connectionAcceptor;
    private Thread connectionWatchdog;
    private BlockingCollection<TcpClient> acceptedClientQueue;
    private bool listenerShutdown;
    private ConcurrentDictionary<string, WorkerConnection> connections;
    private const string thrPipeReceiverName = "Process Pipe Data Receiver";
    private const string thrPipeDataForwarderName = "Process Data Packet Forwarder";
    private const string thrClientDataReceiverName = "Client Data Receiver";
    private const string thrClientDataForwarderName = "CLient Data Packet Forwarder";
    private const double cConnectionWatchdogIntervall = 5.0;

    public TCPServer(TcpListener l, EventLog log)
    {
      this.listener = l;
      this.log = log;
      this.acceptedClientQueue = new BlockingCollection<TcpClient>();
      this.connections = new ConcurrentDictionary<string, WorkerConnection>();
    }

    public TCPServer(TcpListener l)
      : this(l, (EventLog) null)
    {
    }

    public void Start()
    {
      this.connectionAcceptor = new Thread(new ThreadStart(this.ListenerThreadMain));
      this.connectionAcceptor.Name = "TCP Listener";
      this.connectionAcceptor.Start();
      this.connectionWatchdog = new Thread(new ThreadStart(this.ConnectionWatchDogMainThread));
      this.connectionWatchdog.Name = "Client Connection Watchdog";
      this.connectionWatchdog.Start();
    }

    public void Stop()
    {
      if (this.listenerShutdown)
        return;

      try
      {
        this.listener.Stop();
      }
      catch
      {
      }

      this.listenerShutdown = true;
    }

    private void ListenerThreadMain()
    {
      new Thread(new ThreadStart(this.AcceptConnections))
      {
        Name = "Connection Acceptor"
      }.Start();

      var th = new Thread(new ThreadStart(this.HandleConnectionQueue))
        {
          Name = "Connection Queue Handler"
        };

      th.Start();
      th.Join();
      this.Stop();
    }

    private void ConnectionWatchDogMainThread()
    {
      var timeoutTime = (int)Math.Round(TimeSpan.FromMinutes(5).TotalMilliseconds);

      while (!this.listenerShutdown)
      {
        var connectionInformationItems = this.connections.Values.ToArray();
        var currentTime = DateTime.UtcNow;

        // remove connections that have not communicated since more than five minutes
        foreach (var connectionInformation in connectionInformationItems)
        {
          if (!connectionInformation.LastClientRead.HasValue)
            continue;

          if (connectionInformation.Process.HasExited)
            continue;

          var c = currentTime - connectionInformation.LastClientRead.Value;

          if (c.TotalMilliseconds < timeoutTime)
            continue;

          this.LogEntry("Client connection timed out. Closing the client connection and terminating the process.", connectionInformation.Process.Id, EventLogEntryType.Error);

          this.connections.TryRemove(connectionInformation.Name);

          lock (connectionInformation.StateLock)
          {
            if (!connectionInformation.Process.HasExited)
            {
              try
              {
                connectionInformation.Process.Kill();
              }
              catch
              {
              }
            }
          }

          try
          {
            connectionInformation.TcpClient.Close();
          }
          catch
          {
          }
          try
          {
            connectionInformation.NetworkStream.Dispose();
          }
          catch
          {
          }
        }

        Thread.Sleep(5000);
      }
    }

    private void AcceptConnections()
    {
      while (true)
      {
        if (this.listenerShutdown)
          break;
        try
        {
          var newClient = this.listener.AcceptTcpClient();
          this.acceptedClientQueue.Add(newClient);
        }
        catch (SocketException ex)
        {
          if (ex.SocketErrorCode == SocketError.Interrupted)
          {
            this.LogEntry("Service.AcceptConnections(): Stopped listening for connections from TCP network clients because the Service has been stopped.", 0, EventLogEntryType.Information);
            break;
          }
        }
        catch
        {
        }
      }
      this.acceptedClientQueue.CompleteAdding();
    }

    private void HandleConnectionQueue()
    {
      foreach (var newClient in this.acceptedClientQueue.GetConsumingEnumerable())
      {
        new Thread(() => this.HandleConnection(newClient))
        {
          Name = "Connection Handler"
        }.Start();
      }
    }

    private void HandleConnection(TcpClient c)
    {
      var serverCommand = new CommandPacket(c.GetStream());

      switch (serverCommand.Command)
      {
        case NorvoZo.Web.Server.ServerCommand.SetConnectionID:
          this.LogEntry("Service.HandleConnection(): SetConnectionID command received.", 0, EventLogEntryType.Information);

          var reconnecting = serverCommand.Param1 == 1;
          var connectionId = Encoding.UTF8.GetString(serverCommand.Data);

          this.StartBackend(c, reconnecting, connectionId);
          break;
        case NorvoZo.Web.Server.ServerCommand.TimeOut:
        case NorvoZo.Web.Server.ServerCommand.ClientConnectionLost:
        {
          var reason = string.Format(
            "Service.HandleConnection(): {0} received as the first message. Can happen when a connection attempt takes too long. This indicates that the server is overloaded. Aborting.",
            serverCommand.Command);

          this.LogEntry(reason, 0, EventLogEntryType.Warning);
          break;
        }
        default:
        {
          string dataString = "null";

          if (serverCommand.Data != null)
          {
            dataString = "not null but also not a string";
            try
            {
              dataString = Encoding.UTF8.GetString(serverCommand.Data);
            }
            catch
            {
            }
          }

          var reason = string.Format(
            "Error in Service.HandleConnection(): Invalid first message. The first message has to be the connection ID. [CommandID={0},Param1={1},Param2={2},Param3={3},Data={4}]",
            serverCommand.Command,
            serverCommand.Param1,
            serverCommand.Param2,
            serverCommand.Param3,
            dataString);

          this.LogEntry(reason, 0, EventLogEntryType.Error);
          break;
        }
      }
    }

    private void StartBackend(TcpClient c, bool reconnecting, string connectionId)
    {
      if (string.IsNullOrEmpty(connectionId))
      {
        this.LogEntry("Service.HandleConnection(): connectionID is null or empty. Rejecting connection attempt.", 0, EventLogEntryType.Error);
        c.Close();
        return;
      }

      if (reconnecting)
      {
        this.Reconnect(c, connectionId);
      }
      else
      {
        if (this.connections.ContainsKey(connectionId))
        {
          this.LogEntry(
            string.Format("Service.HandleConnection(): A connection with the id '{0}' already exists. Rejecting connection attempt.", connectionId),
            0, EventLogEntryType.Error);
        }
        else
        {
          this.InitiateConnection(c, connectionId);
        }
      }

      try
      {
        c.Close();
      }
      catch
      {

      }
    }

    private void InitiateConnection(TcpClient c, string connectionId)
    {
      try
      {
        // create process
        var p = new Process();
        // the worker beside this program, or the one NORVOZO_WORKER names; run through mono where the system can't run it (Linux)
        var worker = Path.Combine(AppContext.BaseDirectory, Environment.GetEnvironmentVariable("NORVOZO_WORKER") ?? "NorvoZo.Web.Server.Process.exe");
        p.StartInfo.FileName = OperatingSystem.IsWindows() ? worker : "mono";
        p.StartInfo.UseShellExecute = false;
        p.StartInfo.RedirectStandardError = true;
        p.StartInfo.RedirectStandardOutput = true;
        p.ErrorDataReceived += new DataReceivedEventHandler(this.HandleProcessErrorDataReceived);
        p.OutputDataReceived += new DataReceivedEventHandler(this.HandleProcessOutputDataReceived);
        p.Exited += new EventHandler(this.HandleProcessExit);
        p.EnableRaisingEvents = true;

        // create anonymous pipes
        var incomingPipe = new AnonymousPipeServerStream(PipeDirection.In, HandleInheritability.Inheritable);
        var outgoingPipe = new AnonymousPipeServerStream(PipeDirection.Out, HandleInheritability.Inheritable);

        // setup StartInfo.Arguments
        p.StartInfo.Arguments = (OperatingSystem.IsWindows() ? "" : "\"" + worker + "\" ") + string.Format("{0} {1}",
          outgoingPipe.GetClientHandleAsString(),
          incomingPipe.GetClientHandleAsString());

        // start process
        p.Start();
        this.LogEntry(string.Format("Starting process (Connection ID = {0}).", connectionId), p.Id, EventLogEntryType.Information);

        // dispose client sided handles
        incomingPipe.DisposeLocalCopyOfClientHandle();
        outgoingPipe.DisposeLocalCopyOfClientHandle();

        // begin output reads on the process
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();

        // create the connection object and add it to the connections dict
        var connInf = new WorkerConnection(p, incomingPipe, outgoingPipe)
        {
          Name = connectionId,
          TcpClient = c,
          NetworkStream = c.GetStream(),
          IsClientConnected = true
        };
        this.connections.TryAdd(connInf.Name, connInf);

        // start task which terminates the process if the client does not reconnect in time
        Task.Run(() => this.MonitorReconnectTimeout(connInf));

        // start task which checks for abandoned clients in 30 seconds
        Task.Run(() => this.CleanupProcess(30000, connInf));

        // read incoming process pipe data
        var th = new Thread(() => this.HandleIncomingPipe(connInf))
          {
            Name = TCPServer.thrPipeReceiverName
          };
        th.Start();
        connInf.Worker = th;

        // set connection to initialize which write data to the process
        this.WriteConnectionInitializeData(connInf, false);
      }
      catch (Exception ex)
      {
        this.LogEntry(ex.GetType().Name + " in Service.Connect(): " + ex.Message, 0, EventLogEntryType.Error);
      }
    }

    private void Reconnect(TcpClient c, string connectionId)
    {
      var clientStream = c.GetStream();

      // check if there is a connection with that id
      if (!this.connections.ContainsKey(connectionId))
      {
        // reject this connection
        var malreconnect = new CommandPacket(NorvoZo.Web.Server.ServerCommand.AbortReconnect, 1);
        malreconnect.WriteTo(clientStream);
      }
      else
      {
        // clear the time since the client was lost
        var connInf = this.connections[connectionId];
        lock (connInf.ReceiveLock)
        {
          connInf.LastActivity = null;
        }

        // update client stream
        connInf.TcpClient = c;
        connInf.NetworkStream = clientStream;

        // reconnect successful
        connInf.IsClientConnected = true;
        connInf.RetryCount++;

        var reconnectOK = new CommandPacket(NorvoZo.Web.Server.ServerCommand.ReconnectionSuccessful);
        reconnectOK.WriteTo(clientStream);
        // set connection to initialize which write data to the process
        this.WriteConnectionInitializeData(connInf, true);
      }
    }

    private void WriteConnectionInitializeData(WorkerConnection ci, bool isReconnect = false)
    {
      // pass by val
      WorkerConnection conInf = ci;
      int clientReconnects = conInf.RetryCount;

      var t1 = new Thread(() => this.HandleOutgoingClientData(conInf)) { Name = TCPServer.thrPipeDataForwarderName };
      t1.Start();

      // create pipe write data queue
      conInf.SendQueue = new BlockingCollection<CommandMessage>();

      if (isReconnect)
      {
        // send reconnect successful packet to process
        var dp = new CommandMessage(NorvoZo.Web.Server.ServerCommand.ReconnectionSuccessful);
        conInf.SendQueue.Add(dp);
      }

      // write the pipe write data queue to the process pipe
      var t2 = new Thread(() => this.HandleOutgoingPipe(conInf))
        {
          Name = TCPServer.thrClientDataForwarderName
        };
      t2.Start();

      var t3 = new Thread(() => this.HandleIncomingClientData(conInf))
        {
          Name = TCPServer.thrClientDataReceiverName
        };
      t3.Start();

      t3.Join();

      if (clientReconnects < conInf.RetryCount)
        return;

      conInf.IsClientConnected = false;

      // shutdown the entire process if the client does not reconnect after a certain timeout
      lock (conInf.ReceiveLock)
      {

        lock (conInf.StateLock)
        {
          if (!conInf.Process.HasExited)
          {
            if (!conInf.LastActivity.HasValue)
            {
              conInf.LastActivity = DateTime.UtcNow;
            }
          }
        }
      }
    }

    // process pipe => WorkerConnection.ReceiveQueue
    private void HandleIncomingPipe(WorkerConnection ci)
    {
      CommandMessage pack = null;

      do
      {
        var data = CommandPacket.ReadPacket(ci.InputPipe);
        if (data == null)
          break;

        try
        {
          pack = new CommandMessage(data);
        }
        catch (Exception ex)
        {
          this.LogEntry(
            string.Format("Service.HandleIncomingPipe(): {0} when creating a packet from incoming data. Aborting. ({1}).",
              ex.GetType().Name, ex.Message),
            ci.Process.Id, EventLogEntryType.Error);
          break;
        }

        ci.ReceiveQueue.Add(pack);
      } while (pack.Header.Command != (int) NorvoZo.Web.Server.ServerCommand.Close);

      // queue a Close packet if the process did not send one
      if (!ci.ReceiveQueue.Any(p => p.Header.Command == (int) NorvoZo.Web.Server.ServerCommand.Close))
      {
        var dp = new CommandMessage(NorvoZo.Web.Server.ServerCommand.Close);
        ci.ReceiveQueue.Add(dp);
      }

      ci.ReceiveQueue.CompleteAdding();

      if (pack != null && pack.Header.Command == (int) NorvoZo.Web.Server.ServerCommand.Close)
      {
        lock (ci.StateLock)
        {
          if (ci.Process != null && !ci.Process.HasExited)
          {
            try
            {
              ci.Process.Kill();
            }
            catch
            {

            }
          }
        }
      }
      else
      {
        // the pipe was closed without a Close packet, so let the cleanup task terminate the process
        ci.SignalEvent.Set();
      }
    }

    // WorkerConnection.ReceiveQueue => client stream
    private void HandleOutgoingClientData(WorkerConnection ci)
    {
      var stopForwarding = false;
      var cliStream = ci.NetworkStream;

      lock (ci.SendLock)
      {
        // a forwarder that failed to write left its lost connection's ClientConnectionLost answer queued
        var staleConnectionLost = ci.CurrentMessage != null;

        if (ci.CurrentMessage != null)
        {
          var wd = ci.CurrentMessage.Bytes;
          var wl = BitConverter.GetBytes(wd.Length);

          try
          {
            cliStream.Write(wl, 0, wl.Length);
            cliStream.Write(wd, 0, wd.Length);
            ci.CurrentMessage = null;
          }
          catch
          {
          }
        }

        foreach (var pipeMessage in ci.ReceiveQueue.GetConsumingEnumerable())
        {
          var handled = false;

          try
          {
            var code = (NorvoZo.Web.Server.ServerCommand) pipeMessage.Header.Command;
            switch (code)
            {
              case NorvoZo.Web.Server.ServerCommand.Close:
              case NorvoZo.Web.Server.ServerCommand.ClientConnectionLost:
              {
                if (code == NorvoZo.Web.Server.ServerCommand.ClientConnectionLost)
                {
                  if (staleConnectionLost)
                  {
                    staleConnectionLost = false;
                    continue;
                  }

                  ci.IsClientConnected = false;

                  lock (ci.ReceiveLock)
                  {
                    ci.LastActivity = DateTime.UtcNow;
                  }
                }

                stopForwarding = true;
              }
                break;
              case NorvoZo.Web.Server.ServerCommand.TXSettings:
                this.ProcessTXSettings(pipeMessage, ci);
                handled = true;
                break;
            }
            if (handled)
              continue;

            if (!stopForwarding || code == NorvoZo.Web.Server.ServerCommand.Close)
            {
              var data = pipeMessage.Bytes;
              var length = BitConverter.GetBytes(data.Length);

              if (!cliStream.CanWrite)
              {
                ci.CurrentMessage = pipeMessage;
                return;
              }

              cliStream.Write(length, 0, length.Length);
              cliStream.Write(data, 0, data.Length);
              pipeMessage.IsLoaded = true;
            }

            if (stopForwarding)
              return;
          }
          catch
          {
            if (!pipeMessage.IsLoaded)
            {
              ci.CurrentMessage = pipeMessage;
            }
            return;
          }
        }
      }
    }

    // client stream => WorkerConnection.SendQueue
    private void HandleIncomingClientData(WorkerConnection conInf)
    {
      CommandMessage pack = null;
      int reconnectsAtStart = conInf.RetryCount;

      do
      {
        var data = CommandPacket.ReadPacket(conInf.NetworkStream);
        if (data == null)
          break;

        try
        {
          pack = new CommandMessage(data);
        }
        catch (Exception ex)
        {
          this.LogEntry(
            string.Format("Service.HandleIncomingClientData(): {0} when creating a packet from incoming data. Aborting. ({1}).",
              ex.GetType().Name, ex.Message),
            conInf.Process.Id, EventLogEntryType.Error);
          break;
        }

        // if the connection context changes, abort client-to-pipe communication
        if (reconnectsAtStart < conInf.RetryCount)
          return;

        conInf.SendQueue.Add(pack);
      } while (pack.Header.Command != (int) NorvoZo.Web.Server.ServerCommand.Close);

      // tell the process that the client was lost if the client did not send a Close command
      if (pack == null || pack.Header.Command != (int) NorvoZo.Web.Server.ServerCommand.Close)
      {
        var dp = new CommandMessage(NorvoZo.Web.Server.ServerCommand.ClientConnectionLost);
        conInf.SendQueue.Add(dp);
      }

      conInf.SendQueue.CompleteAdding();

      // if the connection context changes, abort client-to-pipe communication
      if (reconnectsAtStart < conInf.RetryCount)
        return;

      // dispose the client streams because we are finishing this connection
      conInf.IsClientConnected = false;
      try
      {
        conInf.NetworkStream.Dispose();
      }
      catch
      {

      }
      try
      {
        conInf.TcpClient.Close();
      }
      catch
      {

      }
      conInf.TcpClient = null;
      conInf.NetworkStream = null;

      // kill the process if the client sent a Close command
      if (pack != null && pack.Header.Command == (int) NorvoZo.Web.Server.ServerCommand.Close)
      {
        lock (conInf.StateLock)
        {
          if (conInf.Process != null && !conInf.Process.HasExited)
          {
            try
            {
              conInf.Process.Kill();
            }
            catch
            {
            }
          }
        }
      }
      else if (!conInf.OutputPipe.IsConnected)
      {
        // the process pipe is gone as well, so let the cleanup task terminate the process
        conInf.SignalEvent.Set();
      }
    }

    // WorkerConnection.SendQueue => process pipe
    private void HandleOutgoingPipe(WorkerConnection ci)
    {
      var pipe = ci.OutputPipe;

      try
      {
        foreach (var p in ci.SendQueue.GetConsumingEnumerable())
        {
          try
          {
            ci.LastClientRead = DateTime.UtcNow;
            var data = p.Bytes;
            var dataLength = BitConverter.GetBytes(data.Length);

            pipe.Write(dataLength, 0, dataLength.Length);
            pipe.Write(data, 0, data.Length);

          }
          catch
          {
            break;
          }
        }
      }
      catch (OperationCanceledException)
      {
      }
    }

    // handles ObteZo settings instead of forwarding them to the client
    private void ProcessTXSettings(CommandMessage dp, WorkerConnection ci)
    {
      ObteZoSettings tcSettings = null;
      CommandPacket sv = new CommandPacket(dp.Bytes);

      // ignore data packet if it is not TXSettings
      if (sv.Command != NorvoZo.Web.Server.ServerCommand.TXSettings) return;

      // read settings
      try
      {
        string dataString = Encoding.UTF8.GetString(sv.Data);

        try
        {
          tcSettings = ObteZoSettings.FromJSONString(dataString);
        }
        catch (Exception ex)
        {
          this.LogEntry(string.Format(
            "{0} in Service.ProcessTXSettings(): {1}.",
            ex.GetType().Name, ex.Message),
            ci.Process.Id, EventLogEntryType.Error);
        }

        if (tcSettings != null && tcSettings.ReconnectTimeout > 0)
        {
          ci.Timeout = tcSettings.ReconnectTimeout;
        }
      }
      catch (Exception ex)
      {
        this.LogEntry(string.Format(
            "{0} in Service.ProcessTXSettings(): {1}",
            ex.GetType().Name, ex.Message),
            ci.Process.Id, EventLogEntryType.Error);
      }
    }

    private void HandleProcessExit(object o, EventArgs e)
    {
      var p = o as Process;
      if (o == null)
        return;

      this.LogEntry(string.Format("Process exited with code {0}.", p.ExitCode), p.Id, EventLogEntryType.Information);

      var info = this.connections.Values.FirstOrDefault(c => c.Process.Id == p.Id);

      if (info != null)
      {
        this.connections.TryRemove(info.Name);

        try
        {
          info.Process.CancelOutputRead();
        }
        catch
        {
        }

        try
        {
          info.Process.CancelErrorRead();
        }
        catch
        {
        }

        try
        {
          info.InputPipe.Dispose();
        }
        catch
        {
        }
        try
        {
          info.OutputPipe.Dispose();
        }
        catch
        {

        }
      }
    }

    private void HandleProcessOutputDataReceived(object o, DataReceivedEventArgs e)
    {
      if (!(o is Process))
        return;
      if (string.IsNullOrEmpty(e.Data))
        return;
    }

    private void HandleProcessErrorDataReceived(object o, DataReceivedEventArgs e)
    {
      var p = o as Process;

      if (p == null)
        return;

      if (string.IsNullOrEmpty(e.Data))
        return;

      this.LogEntry(string.Format("ERROR: {0}", e.Data), p.Id, EventLogEntryType.Error);
    }

    private void LogEntry(string text, int processId = 0, EventLogEntryType t = EventLogEntryType.Information)
    {
      string str = text;
      if (processId != 0)
        str = str + " - Process ID: " + processId.ToString();

      if (this.log == null)
        return;

      try
      {
        this.log.WriteEntry(str, t);
      }
      catch
      {
      }
    }

    private void CleanupProcess(int delayMs, WorkerConnection ci)
    {
      ci.SignalEvent.WaitOne();

      lock (ci.StateLock)
      {
        if (ci.Process.HasExited)
          return;
      }

      Thread.Sleep(delayMs);

      try
      {
        lock (ci.StateLock)
        {
          if (!ci.Process.HasExited)
          {
            this.LogEntry("Service.CleanupProcess(): Process did not exit cleanly. Terminating it.", ci.Process.Id, EventLogEntryType.Information);
            try
            {
              ci.Process.Kill();
            }
            catch
            {

            }
          }
        }
      }
      catch (Exception ex)
      {
        this.LogEntry(ex.GetType().Name + " in Service.CleanupProcess(): " + ex.Message, ci.Process.Id, EventLogEntryType.Error);
      }
    }

    private void MonitorReconnectTimeout(WorkerConnection ci)
    {
      // close the process if the client does not reconnect after the client was lost for one timespan
      while (!ci.Process.HasExited)
      {
        TimeSpan? timeDifference;

        lock (ci.ReceiveLock)
        {
          if (ci.LastActivity.HasValue)
          {
            timeDifference = DateTime.UtcNow - ci.LastActivity.Value;
          }
          else
          {
            timeDifference = null;
          }
        }
          
        if (timeDifference.HasValue)
        {
          if (timeDifference.Value.TotalSeconds > ci.Timeout)
          {
            try
            {
              var serverCmd = new CommandPacket(NorvoZo.Web.Server.ServerCommand.Close);
              serverCmd.WriteTo(ci.OutputPipe);
            }
            catch
            {
            }

            lock (ci.StateLock)
            {
              if (ci.Process.HasExited)
                return;
              try
              { 
                ci.Process.Kill();
                return;
              }
              catch
              {
                return;
              }
            }
          }
        }

        Thread.Sleep(1000);
      }
    }

    internal static void PluginLogCallback(object data)
    {
      DateTime now = DateTime.Now;
      string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D3}", (object) now.Hour, (object) now.Minute, (object) now.Second, (object) now.Millisecond);
    }
  }
#endregion TCPServer
}
