using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace NorvoZo.Tests.Service
{
    /// <summary>
    /// Starts the Web Server (002) as a user does (console start) with the worker stand-in, and talks to it
    /// on port 4281 with the framing of the web parts: int32 length, 16-byte header, payload.
    /// </summary>
    public sealed class WebServerFixture : IDisposable
    {
        readonly Process server;

        public WebServerFixture()
        {
            var dir = Path.Combine(Path.GetTempPath(), "norvozo-svc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var worker = Path.Combine(dir, "StandInWorker.exe");
            var mcs = Process.Start("mcs", "-out:\"" + worker + "\" \"" + Path.Combine(AppContext.BaseDirectory, "Service", "StandInWorker.cs") + "\"");
            mcs.WaitForExit();
            Assert.Equal(0, mcs.ExitCode);

            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "NorvoZo.Web.Server.dll") + "\"");
            start.Environment["NORVOZO_WORKER"] = worker;
            server = Process.Start(start);
            for (var i = 0; i < 100; i++)
            {
                try { using (new TcpClient("localhost", 4281)) return; }
                catch (SocketException) { Thread.Sleep(200); }
            }
            throw new TimeoutException("the Web Server does not listen on 4281");
        }

        public void Dispose()
        {
            server.Kill(true);
            server.WaitForExit();
        }
    }

    public class WebServerServiceTests : IClassFixture<WebServerFixture>
    {
        const int Close = 4, ConsoleLog = 51, SaveDocumentFile = 94, SetConnectionID = 103, TXSettings = 133,
            ReconnectionSuccessful = 204, AbortReconnect = 205;

        static TcpClient Connect(string id, bool reconnect)
        {
            var client = new TcpClient("localhost", 4281) { ReceiveTimeout = 15000 };
            Send(client, SetConnectionID, reconnect ? 1 : 0, id);
            return client;
        }

        static void Send(TcpClient client, int command, int param1, string data)
        {
            var bytes = Encoding.UTF8.GetBytes(data);
            var packet = new byte[20 + bytes.Length];
            BitConverter.GetBytes(packet.Length - 4).CopyTo(packet, 0);
            BitConverter.GetBytes(command).CopyTo(packet, 4);
            BitConverter.GetBytes(param1).CopyTo(packet, 8);
            bytes.CopyTo(packet, 20);
            client.GetStream().Write(packet, 0, packet.Length);
        }

        /// <summary>(Command, Param1, data), or null when the server closed the connection.</summary>
        static Tuple<int, int, string> Receive(TcpClient client)
        {
            var reader = new BinaryReader(client.GetStream());
            try
            {
                var packet = reader.ReadBytes(reader.ReadInt32());
                return Tuple.Create(BitConverter.ToInt32(packet, 0), BitConverter.ToInt32(packet, 4), Encoding.UTF8.GetString(packet, 16, packet.Length - 16));
            }
            catch (EndOfStreamException) { return null; }
            catch (IOException) { return null; }
        }

        [Fact]
        public void PacketsPassBothWaysUnchangedAndTXSettingsStaysWithTheServer()
        {
            using (var client = Connect("pass", false))
            {
                Send(client, 45, 2, "{\"x\":1}");
                // the worker's first packet, TXSettings, is not forwarded: the echo comes first
                Assert.Equal(Tuple.Create(45, 2, "{\"x\":1}"), Receive(client));
                Send(client, Close, 0, "");
            }
            // Close ended the worker: the ID is gone
            Thread.Sleep(1000);
            using (var client = Connect("pass", true))
                Assert.Equal(AbortReconnect, Receive(client).Item1);
        }

        [Fact]
        public void ReconnectWithAKnownIDGetsTheQueuedOutputAndAnUnknownIDIsAborted()
        {
            using (var client = Connect("again", false))
            {
                Send(client, 1, 7, "before");
                Assert.Equal(Tuple.Create(1, 7, "before"), Receive(client));
            }
            // the worker was told ClientConnectionLost and wrote "queued" while the client was away
            Thread.Sleep(500);
            using (var client = Connect("again", true))
            {
                Assert.Equal(ReconnectionSuccessful, Receive(client).Item1);
                Assert.Equal(Tuple.Create(ConsoleLog, 0, "queued"), Receive(client));
                Assert.Equal(ReconnectionSuccessful, Receive(client).Item1); // the worker's echo: it got one too
                Send(client, Close, 0, "");
            }
            using (var client = Connect("unknown", true))
            {
                Assert.Equal(Tuple.Create(AbortReconnect, 1, ""), Receive(client));
                Assert.Null(Receive(client));
            }
        }

        [Fact]
        public void AReconnectAfterADropWithASaveInFlightGetsTheSaveAndGoesOnAnswering()
        {
            using (var client = Connect("inflight", false))
                Send(client, SaveDocumentFile, 512, "pdf"); // answered a second later, after the drop
            Thread.Sleep(1500);
            using (var client = Connect("inflight", true))
            {
                Assert.Equal(ReconnectionSuccessful, Receive(client).Item1);
                Assert.Equal(Tuple.Create(SaveDocumentFile, 512, "pdf"), Receive(client));
                Assert.Equal(Tuple.Create(ConsoleLog, 0, "queued"), Receive(client));
                Assert.Equal(ReconnectionSuccessful, Receive(client).Item1);
                // past the worker's reconnect timeout (3 seconds) the worker still answers
                Thread.Sleep(4000);
                Send(client, 1, 8, "after");
                Assert.Equal(Tuple.Create(1, 8, "after"), Receive(client));
                Send(client, Close, 0, "");
            }
        }

        [Fact]
        public void TheWorkersReconnectTimeoutEndsItAndItIsRemoved()
        {
            using (var client = Connect("timeout", false))
            {
                Send(client, 1, 0, "x");
                Assert.Equal(1, Receive(client).Item1);
            }
            // TXSettings set 3 seconds (the default is 30): then the worker is ended and its ID removed
            Thread.Sleep(6000);
            using (var client = Connect("timeout", true))
                Assert.Equal(AbortReconnect, Receive(client).Item1);
        }

        [Fact]
        public void ANewConnectionWithAnIDInUseIsRefused()
        {
            using (var first = Connect("twice", false))
            {
                Send(first, 1, 0, "first");
                Assert.Equal(Tuple.Create(1, 0, "first"), Receive(first));
                using (var second = Connect("twice", false))
                    Assert.Null(Receive(second));
                Send(first, 1, 0, "still here");
                Assert.Equal(Tuple.Create(1, 0, "still here"), Receive(first));
                Send(first, Close, 0, "");
            }
        }
    }
}
