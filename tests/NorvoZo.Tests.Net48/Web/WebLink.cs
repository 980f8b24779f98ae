using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NorvoZo.Web;
using NorvoZo.Web.Json;
using NorvoZo.Web.Server;

namespace Web.Tests
{
    /// <summary>A message of the service protocol as the service reads it.</summary>
    class Packet
    {
        public ServerCommand Command;
        public int P1, P2, P3;
        public byte[] Data;
        public string Text { get { return Encoding.UTF8.GetString(Data); } }
        public Dictionary<string, object> Json { get { return (Dictionary<string, object>)JsonConvert.DeserializeObject(Text); } }
    }

    /// <summary>
    /// Plays the service on 127.0.0.1: int32 length, 16-byte header {Command, Param1, Param2, Param3}, payload.
    /// </summary>
    sealed class FakeService : IDisposable
    {
        readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
        TcpClient m_client;

        public FakeService() { m_listener.Start(); }

        public int Port { get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; } }

        Stream Stream
        {
            get
            {
                if (m_client == null)
                {
                    m_client = m_listener.AcceptTcpClient();
                    m_client.ReceiveTimeout = 10000;
                }
                return m_client.GetStream();
            }
        }

        /// <summary>Reads messages until one with the given command comes.</summary>
        public Packet Expect(ServerCommand command)
        {
            var reader = new BinaryReader(Stream);
            while (true)
            {
                int length = reader.ReadInt32();
                var p = new Packet { Command = (ServerCommand)reader.ReadInt32(), P1 = reader.ReadInt32(), P2 = reader.ReadInt32(), P3 = reader.ReadInt32() };
                p.Data = reader.ReadBytes(length - 16);
                if (p.Command == command)
                    return p;
            }
        }

        public void Send(ServerCommand command, int p1 = 0, int p2 = 0, int p3 = 0, object json = null)
        {
            var data = json == null ? new byte[0] : json as byte[] ?? Encoding.UTF8.GetBytes(JsonConvert.Serialize(json));
            var writer = new BinaryWriter(Stream);
            writer.Write(16 + data.Length);
            writer.Write((int)command); writer.Write(p1); writer.Write(p2); writer.Write(p3);
            writer.Write(data);
            writer.Flush();
        }

        public void Dispose()
        {
            if (m_client != null) m_client.Close();
            m_listener.Stop();
        }
    }

    /// <summary>
    /// A handler behind an accepted WebSocket: Mono's System.Web has no AcceptWebSocketRequest, so the
    /// test makes a connected WebSocket pair and calls the entry the accept callback calls.
    /// </summary>
    sealed class WebLink : IDisposable
    {
        public readonly FakeService Service;
        public readonly WebSocketHandler Handler;
        public readonly Task Connection;
        readonly WebSocket m_browser;
        readonly BlockingCollection<string> m_frames = new BlockingCollection<string>();

        public WebLink(FakeService service, WebSocketHandler handler)
        {
            Service = service;
            Handler = handler;

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new TcpClient();
            client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            var server = listener.AcceptTcpClient();
            listener.Stop();

            m_browser = FromStream(client.GetStream(), false);
            Connection = Task.Run(() => handler.EstablishServerConnection(FromStream(server.GetStream(), true)));
            Task.Run(ReadFrames);
        }

        public WebLink(FakeService service) : this(service, new WebSocketHandler(IPAddress.Loopback, service.Port)) { }

        /// <summary>Mono's System.dll has WebSocket.CreateFromStream (the net48 reference assemblies do not name it).</summary>
        static WebSocket FromStream(Stream stream, bool isServer)
        {
            var create = typeof(WebSocket).GetMethod("CreateFromStream", new[] { typeof(Stream), typeof(bool), typeof(string), typeof(TimeSpan) });
            return (WebSocket)create.Invoke(null, new object[] { stream, isServer, "NorvoZo.Web", TimeSpan.FromMinutes(1) });
        }

        async Task ReadFrames()
        {
            var buffer = new byte[65536];
            var message = new MemoryStream();
            try
            {
                while (true)
                {
                    var result = await m_browser.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await m_browser.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        break;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        m_frames.Add(Encoding.UTF8.GetString(message.ToArray()));
                        message.SetLength(0);
                    }
                }
            }
            catch { }
            m_frames.CompleteAdding();
        }

        /// <summary>The browser sends a JSON text frame.</summary>
        public void BrowserSends(object frame)
        {
            var data = Encoding.UTF8.GetBytes(frame as string ?? JsonConvert.Serialize(frame));
            m_browser.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
        }

        /// <summary>Takes browser frames until one with the given command comes.</summary>
        public Dictionary<string, object> BrowserExpects(ServerCommand command)
        {
            string frame;
            while (m_frames.TryTake(out frame, 10000))
            {
                var message = (Dictionary<string, object>)JsonConvert.DeserializeObject(frame);
                if ((int)message["CommandID"] == (int)command)
                    return message;
            }
            throw new TimeoutException("No " + command + " frame reached the browser.");
        }

        public void Dispose()
        {
            Service.Dispose();
            Connection.Wait(10000);
        }
    }
}
