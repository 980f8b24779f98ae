// Worker stand-in for the tests of 002 (built with mcs, run by 002 through mono): it speaks the pipe
// framing (int32 length, 16-byte header {Command,Param1,Param2,Param3}, payload), sends TXSettings
// with a reconnect timeout of 3 seconds, then echoes every packet. As the worker does, it answers
// ClientConnectionLost with ClientConnectionLost; then it sends one ConsoleLog packet "queued", which
// waits for the client to reconnect. A SaveDocumentFile is echoed after a second, as a save that takes
// its time. It ends after echoing Close.
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

class StandInWorker
{
    static Stream output;

    static void Main(string[] args)
    {
        var reader = new BinaryReader(new AnonymousPipeClientStream(PipeDirection.In, args[0]));
        output = new AnonymousPipeClientStream(PipeDirection.Out, args[1]);
        Send(133, "{\"ReconnectTimeout\":3}"); // TXSettings
        while (true)
        {
            var packet = reader.ReadBytes(reader.ReadInt32());
            if (BitConverter.ToInt32(packet, 0) == 94) // SaveDocumentFile
                Thread.Sleep(1000);
            output.Write(BitConverter.GetBytes(packet.Length), 0, 4);
            output.Write(packet, 0, packet.Length);
            var command = BitConverter.ToInt32(packet, 0);
            if (command == 4) // Close
                return;
            if (command == 203) // ClientConnectionLost
                Send(51, "queued"); // ConsoleLog
        }
    }

    static void Send(int command, string data)
    {
        var bytes = Encoding.UTF8.GetBytes(data);
        var packet = new byte[16 + bytes.Length];
        BitConverter.GetBytes(command).CopyTo(packet, 0);
        bytes.CopyTo(packet, 16);
        output.Write(BitConverter.GetBytes(packet.Length), 0, 4);
        output.Write(packet, 0, packet.Length);
    }
}
