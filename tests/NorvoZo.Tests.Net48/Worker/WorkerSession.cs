extern alias worker;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using ServerCommand = worker::NorvoZo.Web.Server.ServerCommand;

namespace NorvoZo.Tests.Worker
{
    /// <summary>A packet as the service and the worker exchange it: header and payload.</summary>
    internal sealed class Packet
    {
        public ServerCommand Command;
        public int Param1, Param2, Param3;
        public byte[] Data;

        public string Text { get { return Encoding.UTF8.GetString(Data ?? new byte[0]); } }

        public JObject Json { get { return JObject.Parse(Text); } }

        public override string ToString() { return Command + "(" + Param1 + "," + Param2 + "," + Param3 + ")"; }
    }

    /// <summary>
    /// The worker's command host (ChildProcessHost) run in-process on two anonymous pipes, as the
    /// service starts it, with the service's framing: int32 length, 16-byte header {Command,
    /// Param1, Param2, Param3}, payload. Like the browser, it answers each Ping with a Pong and
    /// acknowledges each image.
    /// </summary>
    internal sealed class WorkerSession : IDisposable
    {
        /// <summary>
        /// The test collection of every class with worker sessions: they run one at a time, as each
        /// worker is a process of its own, and libgdiplus crashes when two threads draw text at once.
        /// </summary>
        public const string Collection = "Worker sessions";

        private readonly AnonymousPipeServerStream m_toWorker = new AnonymousPipeServerStream(PipeDirection.Out, HandleInheritability.None);
        private readonly AnonymousPipeServerStream m_fromWorker = new AnonymousPipeServerStream(PipeDirection.In, HandleInheritability.None);
        private readonly BlockingCollection<Packet> m_received = new BlockingCollection<Packet>();
        private readonly object m_writeLock = new object();
        private readonly Thread m_host;

        public WorkerSession()
        {
            var input = new AnonymousPipeClientStream(PipeDirection.In, m_toWorker.GetClientHandleAsString());
            var output = new AnonymousPipeClientStream(PipeDirection.Out, m_fromWorker.GetClientHandleAsString());
            m_host = new Thread(() => new worker::App.Overlays.ChildProcessHost(input, output).Run()) { IsBackground = true, Name = "Worker host" };
            m_host.Start();
            new Thread(Receive) { IsBackground = true, Name = "Worker output" }.Start();
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    return null;
                read += n;
            }
            return buffer;
        }

        private void Receive()
        {
            try
            {
                while (true)
                {
                    byte[] length = ReadExactly(m_fromWorker, 4);
                    if (length == null)
                        break;
                    byte[] bytes = ReadExactly(m_fromWorker, BitConverter.ToInt32(length, 0));
                    if (bytes == null)
                        break;
                    var packet = new Packet
                    {
                        Command = (ServerCommand)BitConverter.ToInt32(bytes, 0),
                        Param1 = BitConverter.ToInt32(bytes, 4),
                        Param2 = BitConverter.ToInt32(bytes, 8),
                        Param3 = BitConverter.ToInt32(bytes, 12),
                        Data = bytes.Skip(16).ToArray()
                    };
                    Acknowledge(packet);
                    m_received.Add(packet);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                // the pipe broke, or the session closed it while a read waited
            }
            catch (ObjectDisposedException)
            {
                // the session was disposed while a packet was awaited
            }
            finally
            {
                m_received.CompleteAdding();
            }
        }

        private void Acknowledge(Packet packet)
        {
            if (packet.Command == ServerCommand.Ping)
                Send(ServerCommand.Pong, packet.Param1);
            else if (packet.Command == ServerCommand.ImageRegions || packet.Command == ServerCommand.Image)
            {
                int componentType = (int?)packet.Json["componentType"] ?? 0;
                Send(ServerCommand.ImageDataReceived, componentType, packet.Param1);
                Send(ServerCommand.ImageLoaded, componentType, packet.Data.Length, packet.Param1);
            }
        }

        public void Send(ServerCommand command, int param1 = 0, int param2 = 0, int param3 = 0, string data = null)
        {
            byte[] payload = data == null ? new byte[0] : Encoding.UTF8.GetBytes(data);
            var bytes = new List<byte>();
            bytes.AddRange(BitConverter.GetBytes((int)command));
            bytes.AddRange(BitConverter.GetBytes(param1));
            bytes.AddRange(BitConverter.GetBytes(param2));
            bytes.AddRange(BitConverter.GetBytes(param3));
            bytes.AddRange(payload);
            lock (m_writeLock)
            {
                m_toWorker.Write(BitConverter.GetBytes(bytes.Count), 0, 4);
                m_toWorker.Write(bytes.ToArray(), 0, bytes.Count);
                m_toWorker.Flush();
            }
        }

        /// <summary>The packets received until one matches (inclusive), or until the timeout.</summary>
        public List<Packet> ReceiveUntil(Func<Packet, bool> match, int timeoutMs = 15000)
        {
            var packets = new List<Packet>();
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            Packet packet;
            while (m_received.TryTake(out packet, Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds)))
            {
                packets.Add(packet);
                if (match(packet))
                    break;
            }
            return packets;
        }

        /// <summary>The packets that arrive within the time.</summary>
        public List<Packet> ReceiveFor(int ms)
        {
            return ReceiveUntil(p => false, ms);
        }

        /// <summary>Sets the session up as the browser does: wrapper, text view, view size.</summary>
        public List<Packet> Start(int width = 800, int height = 600)
        {
            var packets = new List<Packet>();
            Send(ServerCommand.InitTxWrapper);
            Send(ServerCommand.CreateObteZo);
            packets.AddRange(ReceiveUntil(p => p.Command == ServerCommand.CaretStateChanged));
            Send(ServerCommand.WindowResized, 0, 0, 0,
                "{\"textViewerInfo\":{\"location\":{\"X\":0,\"Y\":0},\"size\":{\"Width\":" + width + ",\"Height\":" + height + "}}}");
            Send(ServerCommand.ComponentActivationState, 0, 1);
            packets.AddRange(ReceiveUntil(p => TextViewTile(p) != null && TextViewTile(p).Width > 1));
            return packets;
        }

        public void Key(int kind, int code)
        {
            Send(ServerCommand.ComponentEvent, kind, 0, 0, "{\"key\":" + code + ",\"modifierKeys\":0}");
        }

        public void Type(string text)
        {
            foreach (char ch in text)
                Key(2, ch);
        }

        public void Click(int x, int y)
        {
            foreach (int kind in new[] { 4, 5 })
                Send(ServerCommand.ComponentEvent, kind, 0, 0, "{\"mousePos\":{\"X\":" + x + ",\"Y\":" + y + "},\"buttons\":1,\"modifierKeys\":0}");
        }

        /// <summary>Saves the document in a stream type: the data the worker answers with.</summary>
        public byte[] Save(int streamType)
        {
            Send(ServerCommand.SaveDocumentFile, streamType);
            Packet answer = ReceiveUntil(p => p.Command == ServerCommand.SaveDocumentFile).LastOrDefault(p => p.Command == ServerCommand.SaveDocumentFile);
            if (answer == null)
                throw new TimeoutException("No answer to SaveDocumentFile.");
            string message = (string)answer.Json["excMsg"];
            if (!string.IsNullOrEmpty(message))
                throw new InvalidOperationException(message);
            return Convert.FromBase64String((string)answer.Json["data"]);
        }

        public string SavePlainText()
        {
            return Encoding.UTF8.GetString(Save(16));
        }

        /// <summary>The text view's tile of an image packet as a bitmap, else null.</summary>
        public static System.Drawing.Bitmap TextViewTile(Packet packet)
        {
            if (packet.Command != ServerCommand.ImageRegions || ((int?)packet.Json["componentType"] ?? -1) != 0)
                return null;
            var tile = packet.Json["tiles"].First;
            byte[] png = Convert.FromBase64String((string)tile["imageData"]);
            return new System.Drawing.Bitmap(new MemoryStream(png));
        }

        public void Dispose()
        {
            try
            {
                Send(ServerCommand.Close);
                m_host.Join(10000);
            }
            catch (IOException)
            {
            }
            m_toWorker.Dispose();
            m_fromWorker.Dispose();
        }
    }
}
