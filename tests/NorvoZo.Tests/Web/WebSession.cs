extern alias web;

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using web::NorvoZo.Web;
using Xunit;

namespace NorvoZo.Tests.Web
{
    /// <summary>A packet of the service protocol: int32 length, 16-byte header, payload.</summary>
    record Frame(int Command, int Param1, int Param2, int Param3, byte[] Data)
    {
        public string Text => Encoding.UTF8.GetString(Data);
    }

    /// <summary>
    /// One browser session: an ASP.NET Core host mapping the handler as the example host does, a
    /// WebSocket client in the browser's place, and a TCP listener in the service's place.
    /// </summary>
    sealed class WebSession : IAsyncDisposable
    {
        readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
        WebApplication m_app;
        NetworkStream m_service;
        public TcpClient ServiceConnection;
        public ClientWebSocket Browser = new ClientWebSocket();
        public WebSocketHandler Handler;
        public Frame RequestAfterConnectionID;

        public static async Task<WebSession> StartAsync()
        {
            var session = new WebSession();
            await session.ConnectAsync(Guid.NewGuid().ToString("N"));
            return session;
        }

        async Task ConnectAsync(string connectionID)
        {
            m_listener.Start();
            int servicePort = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            m_app = builder.Build();
            m_app.Urls.Add("http://127.0.0.1:0");
            m_app.UseWebSockets();
            m_app.Map("/api/TXWebSocket", (HttpContext context) => new WebSocketHandler(IPAddress.Loopback, servicePort).InvokeAsync(context));
            await m_app.StartAsync();

            Browser.Options.AddSubProtocol("NorvoZo.Web");
            await Browser.ConnectAsync(new Uri(m_app.Urls.First().Replace("http:", "ws:") + "/api/TXWebSocket"), Timeout());
            ServiceConnection = await m_listener.AcceptTcpClientAsync(Timeout());
            ServiceConnection.ReceiveTimeout = 10000;
            m_service = ServiceConnection.GetStream();

            await SendBrowserAsync("{\"CommandID\":103,\"Data\":\"" + connectionID + "\"}"); // SetConnectionID
            Frame setID = ReadFrame();
            Assert.Equal((103, connectionID), (setID.Command, setID.Text));
            RequestAfterConnectionID = ReadFrame();
            Handler = WebSocketHandler.GetInstance(connectionID);
        }

        public static CancellationToken Timeout() => new CancellationTokenSource(10000).Token;

        public Task SendBrowserAsync(string json) =>
            Browser.SendAsync(Encoding.UTF8.GetBytes(json), WebSocketMessageType.Text, true, Timeout());

        /// <summary>The next text frame the browser gets, as JSON; null once the handler closed.</summary>
        public async Task<JsonElement?> ReceiveBrowserAsync()
        {
            var buffer = new byte[1 << 16];
            var ms = new MemoryStream();
            WebSocketReceiveResult result;
            do
            {
                result = await Browser.ReceiveAsync(buffer, Timeout());
                if (result.MessageType == WebSocketMessageType.Close)
                    return null;
                ms.Write(buffer, 0, result.Count);
            } while (!result.EndOfMessage);
            return JsonDocument.Parse(ms.ToArray()).RootElement;
        }

        /// <summary>Browser frames up to the first one with the given command ID.</summary>
        public async Task<JsonElement> ReceiveBrowserAsync(int commandID)
        {
            while (true)
            {
                JsonElement msg = (await ReceiveBrowserAsync()) ?? throw new Exception("closed");
                if (msg.GetProperty("CommandID").GetInt32() == commandID)
                    return msg;
            }
        }

        /// <summary>The next packet the service gets; null at the end of the connection.</summary>
        public Frame ReadFrame()
        {
            byte[] length = ReadExactly(4);
            if (length == null)
                return null;
            byte[] packet = ReadExactly(BitConverter.ToInt32(length, 0));
            int Int(int i) => BitConverter.ToInt32(packet, i * 4);
            return new Frame(Int(0), Int(1), Int(2), Int(3), packet.Skip(16).ToArray());
        }

        /// <summary>The next packet with the given command (the handler may send others between).</summary>
        public Frame ReadFrame(int command)
        {
            Frame frame;
            while ((frame = ReadFrame()) != null && frame.Command != command) { }
            return frame ?? throw new Exception("service connection ended");
        }

        byte[] ReadExactly(int count)
        {
            var data = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = m_service.Read(data, read, count - read)) == 0)
                    return null;
            return data;
        }

        public void SendFrame(int command, int param1, int param2, int param3, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text ?? "");
            byte[] packet = new[] { command, param1, param2, param3 }.SelectMany(BitConverter.GetBytes).Concat(data).ToArray();
            m_service.Write(BitConverter.GetBytes(packet.Length));
            m_service.Write(packet);
        }

        public async ValueTask DisposeAsync()
        {
            Browser.Abort();
            ServiceConnection?.Close();
            m_listener.Stop();
            await m_app.DisposeAsync();
        }
    }
}
