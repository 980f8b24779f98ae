/*
 * Starts the same TCP server outside the service, without an event log, and returns as soon as its
 * threads are started.
 */
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.IO.Pipes;
using App.Commands;

namespace NorvoZo.Web.Server
{
  static class TXWindowsProgram
  {
    public static void Run()
    {
      var listener = new TcpListener(System.Net.IPAddress.IPv6Any, Service.TCPServerPort);
      listener.Server.DualMode = true;
      listener.Start();

      App.Commands.TCPServer s = new App.Commands.TCPServer(listener);
      s.Start();
    }
  }
}
