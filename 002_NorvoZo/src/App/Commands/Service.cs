/*
 * Hosts the server as a Windows service. OnStart listens on TCPServerPort over IPv6 and IPv4,
 * hands the listener to a TCPServer and then stops it on OnStop. The constructor names the service
 * and prepares the event log that both methods write to.
 */
using System;
using System.Diagnostics;

namespace App.Commands
{
  class Service : System.ServiceProcess.ServiceBase
  {
    private EventLog eventLog;
    private TCPServer tcpServer;
    internal const Int32 TCPServerPort = 4281;
    public Service()
    {
      this.Initialize_Service();
      this.Initialize_EventLog();
    }

    protected override void OnStart(string[] args)
    {
      var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.IPv6Any, TCPServerPort);
      // DualMode lets the IPv6Any socket also accept IPv4 clients.
      listener.Server.DualMode = true;
      listener.Start();

      this.tcpServer = new TCPServer(listener, this.eventLog);
      this.tcpServer.Start();

      try
      {
        // Failures writing the log are ignored so they cannot fail the start.
        this.eventLog.WriteEntry("Server started");
      }
      catch
      {
      }
    }

    protected override void OnStop()
    {
      this.EndTCPListener();

      try
      {
        this.eventLog.WriteEntry("Server stopped");
      }
      catch
      {
      }
    }

    private void EndTCPListener()
    {
      this.tcpServer.Stop();
    }

    private void Initialize_EventLog()
    {
      var source = "TX ObteZo 32.0 Service";
      var logName = "TX ObteZo Service";

      this.eventLog = new EventLog();
      this.eventLog.BeginInit();
      this.eventLog.EndInit();

      // CreateEventSource throws if the source is already registered, hence the check.
      if (!EventLog.SourceExists(source))
      {
        EventLog.CreateEventSource(source, logName);
      }

      this.eventLog.Source = source;
      this.eventLog.Log = logName;
    }

    private void Initialize_Service()
    {
      this.ServiceName = "TX ObteZo 32.0 Service";
    }
  }
}
