using System.IO;

namespace NorvoZo.Web.Server
{
    /// <summary>
    /// The classic handler's name for a message of the service protocol (001's DataContainer):
    /// the 16-byte header {Command, Param1, Param2, Param3} and the payload, read under the names
    /// this handler uses.
    /// </summary>
    internal class ServerMessage : DataContainer
    {
        public ServerMessage(ServerCommand commandID) : base(commandID) { }
        public ServerMessage(ServerCommand commandID, byte[] data) : base(commandID, data) { }
        public ServerMessage(ServerCommand commandID, int param1) : base(commandID, param1) { }
        public ServerMessage(ServerCommand commandID, int param1, int param2) : base(commandID, param1, param2) { }
        public ServerMessage(ServerCommand commandID, int param1, int param2, int param3) : base(commandID, param1, param2, param3) { }
        public ServerMessage(ServerCommand commandID, int param1, int param2, byte[] data) : base(commandID, param1, param2, data) { }
        public ServerMessage(ServerCommand commandID, int param1, int param2, int param3, byte[] data) : base(commandID, param1, param2, param3, data) { }
        public ServerMessage(ServerCommand commandID, int param1, object obj) : base(commandID, param1, obj) { }
        public ServerMessage(ServerCommand commandID, object obj) : base(commandID, obj) { }
        public ServerMessage(Stream s) : base(s) { }
        public ServerMessage(string commandString) : base(commandString) { }

        /// <summary>Param1: the file, stream or event type, or the key a synchronous reply answers.</summary>
        public int TaskID { get { return Param1; } set { Param1 = value; } }

        /// <summary>Param2: the format of a file, or the key of a pending load or save.</summary>
        public int ContentType { get { return Param2; } set { Param2 = value; } }

        /// <summary>Param3: non-zero when the server sent the request itself.</summary>
        public int RequestID { get { return Param3; } set { Param3 = value; } }

        public byte[] CommandData { get { return Data; } set { Data = value; } }

        /// <summary>True when the stream was fine at the last read or write.</summary>
        public bool IsValid { get { return StreamIsOK; } }

        /// <summary>The message as the browser's JSON text frame, in UTF-8.</summary>
        internal new byte[] Serialize()
        {
            return SerializeToUTF8();
        }
    }
}
