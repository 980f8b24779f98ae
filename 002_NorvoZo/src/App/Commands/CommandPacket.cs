using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using NorvoZo.Web.Server.Json;

namespace App.Commands
{
    [System.Diagnostics.DebuggerDisplay("{CommandID}")]
    internal class CommandPacket
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct PacketHeader
        {
            internal int Command;
            internal int Param1;
            internal int Param2;
            internal int Param3;

            static uint size;
            internal static uint Size
            {
                get
                {
                    if (size == 0)
                        size = (uint)Marshal.SizeOf(typeof(PacketHeader));

                    return size;
                }
            }
        }

        private PacketHeader header;

        private byte[] data;
        private bool isTransferred;
        private bool isCompleted;

        public NorvoZo.Web.Server.ServerCommand Command
        {
            get { return (NorvoZo.Web.Server.ServerCommand)header.Command; }
            set { header.Command = (int)value; }
        }

        public int Param1
        {
            get { return header.Param1; }
            set { header.Param1 = value; }
        }
        public int Param2
        {
            get { return header.Param2; }
            set { header.Param2 = value; }
        }
        public int Param3
        {
            get { return header.Param3; }
            set { header.Param3 = value; }
        }
        public byte[] Data
        {
            get { return data; }
            set { data = value; }
        }

        public bool IsTransferred
        {
            get { return isTransferred; }
            private set { isTransferred = value; }
        }

        internal void MarkCompleted()
        {
            IsCompleted = true;
        }

        public bool IsCompleted
        {
            get { return isCompleted; }
            private set { isCompleted = value; }
        }

        public CommandPacket(NorvoZo.Web.Server.ServerCommand command)
            : this(command, 0)
        {
        }

        public CommandPacket(NorvoZo.Web.Server.ServerCommand command, byte[] data)
            : this(command, 0, data)
        {
        }

        public CommandPacket(NorvoZo.Web.Server.ServerCommand command, int param1)
            : this(command, param1, 0, 0)
        {
        }

        public CommandPacket(NorvoZo.Web.Server.ServerCommand command, int param1, int param2)
            : this(command, param1, param2, null)
        {
        }

        public CommandPacket(NorvoZo.Web.Server.ServerCommand command, int param1, int param2, int param3)
            : this(command, param1, param2, param3, null)
        {
        }

        public CommandPacket(NorvoZo.Web.Server.ServerCommand command, int param1, byte[] data)
            : this(command, param1, 0, data)
        {
        }

        public CommandPacket(NorvoZo.Web.Server.ServerCommand command, int param1, object value)
        {
            var json = JsonConvert.Serialize(value);
            var bytes = Encoding.UTF8.GetBytes(json);

            Command = command;
            Param1 = param1;
            Data = bytes;
        }

        public CommandPacket(NorvoZo.Web.Server.ServerCommand command, object value)
            : this(command, 0, value)
        {
        }

        public CommandPacket(NorvoZo.Web.Server.ServerCommand command, int param1, int param2, byte[] data)
            : this(command, param1, param2, 0, data)
        {
        }

        public CommandPacket(NorvoZo.Web.Server.ServerCommand command, int param1, int param2, int param3, byte[] data)
        {
            Command = command;
            Param1 = param1;
            Param2 = param2;
            Param3 = param3;
            Data = data;
            IsTransferred = true;
            IsCompleted = false;
        }

        public CommandPacket(byte[] bytes)
        {
            deserialize(bytes);
        }

        public CommandPacket(Stream stream)
            : this (NorvoZo.Web.Server.ServerCommand.None)
        {
            deserialize(stream);
        }

        public CommandPacket(string commandString)
        {
            deserializeFromJsonString(commandString);
        }

        public void WriteTo(Stream stream)
        {
            IsTransferred = false;

            if (!stream.CanWrite)
                return;

            byte[] bytes = serialize();
            byte[] lengthBytes = BitConverter.GetBytes(bytes.Length);

            try
            {
                stream.Write(lengthBytes, 0, lengthBytes.Length);
                stream.Write(bytes, 0, bytes.Length);
            }
            catch
            {
                return;
            }

            IsTransferred = true;                        
        }


        void deserializeFromJsonString(string commandString)
        {
            System.Collections.Generic.Dictionary<string, object> values = null;

            Command = NorvoZo.Web.Server.ServerCommand.None;
            Data = new byte[0];

            try
            {
                values = (System.Collections.Generic.Dictionary<string, object>)JsonConvert.DeserializeObject(commandString);
            }
            catch { }

            if (string.IsNullOrEmpty(commandString))
                return;

            if (values == null || !values.ContainsKey("CommandID"))
                throw new ArgumentException("Command string \"" + commandString + "\" does not contain a command ID.", "commandString");

            object commandId = values["CommandID"];

            if (commandId == null)
                throw new ArgumentException("CommandID is null.", "commandString");

            Command = (NorvoZo.Web.Server.ServerCommand)commandId;

            try
            {
                if (values.ContainsKey("Param1"))
                    Param1 = (values["Param1"] != null) ? (int)values["Param1"] : 0;

                if (values.ContainsKey("Param2"))
                    Param2 = (values["Param2"] != null) ? (int)values["Param2"] : 0;

                if (values.ContainsKey("Param3"))
                    Param3 = (values["Param3"] != null) ? (int)values["Param3"] : 0;

                if (values.ContainsKey("Data"))
                {
                    if (values["Data"] is string)
                    {
                        Data = Encoding.UTF8.GetBytes(values["Data"] as string);
                    }
                    else
                    {
                        var json = JsonConvert.Serialize(values["Data"]);

                        Data = Encoding.UTF8.GetBytes(json);
                    }
                }
            }
            catch { }
        }

        public static byte[] ReadPacket(Stream stream)
        {
            if (!stream.CanRead)
                return null;

            int offset, count;
            byte[] lengthBytes = new byte[4];

            try
            {
                offset = stream.Read(lengthBytes, 0, lengthBytes.Length);

            }
            catch
            {
                return null;
            }

            if (offset < lengthBytes.Length)
                return null;

            int length = BitConverter.ToInt32(lengthBytes, 0);

            if (length < PacketHeader.Size)
                return null;

            var packet = new MemoryStream();
            var buffer = new byte[Math.Min(length, 81920)];

            offset = 0;

            try
            {
                do
                {
                    count = stream.Read(buffer, 0, Math.Min(buffer.Length, length - offset));
                    packet.Write(buffer, 0, count);
                    offset += count;
                }
                while (count > 0 && offset < length);
            }
            catch
            {
                return null;
            }

            if (offset < length)
                return null;

            return packet.ToArray();
          
        }


        private void deserialize(Stream stream)
        {
            IsTransferred = false;

            byte[] bytes = ReadPacket(stream);

            if (bytes == null)
                return;

            IsTransferred = true;

            deserialize(bytes);
        }

        void deserialize(byte[] bytes)
        {
            header = BytesToStruct<PacketHeader>(bytes);
            Data = new byte[bytes.Length - PacketHeader.Size];
            Array.Copy(bytes, PacketHeader.Size, Data, 0, Data.Length);
        }

        byte[] serialize()
        {
            var headerBytes = StructToBytes(header);
            byte[] bytes = new byte[headerBytes.Length + (Data != null ? Data.Length : 0)];
            Array.Copy(headerBytes, bytes, headerBytes.Length);
            if (Data != null && Data.Length > 0)
                Array.Copy(Data, 0, bytes, headerBytes.Length, Data.Length);
            return bytes;
        }

        internal string ToJsonString()
        {
            object dataValue = null;

            if (Data != null)
            {                
                if (Data.Length > 0)
                {
                    try
                    {
                        dataValue = JsonConvert.DeserializeObject(Encoding.UTF8.GetString(Data));
                    }
                    catch { }

                    if (dataValue == null)
                        dataValue = Convert.ToBase64String(Data);
                }
                else
                    dataValue = "";
            }

            return JsonConvert.Serialize(new
            {
                CommandID = Command,
                Param1 = Param1,
                Param2 = Param2,
                Param3 = Param3,
                Data = dataValue
            });
        }

        internal byte[] ToUtf8Bytes()
        {            
            return Encoding.UTF8.GetBytes(ToJsonString());
        }

        public void CopyTo(CommandPacket target)
        {
            target.header = this.header;
            target.Data = this.Data;
        }

        internal static byte[] StructToBytes(object structure)
        {
            int size = Marshal.SizeOf(structure);
            byte[] bytes = new byte[size];

            IntPtr pointer = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(structure, pointer, false);
            Marshal.Copy(pointer, bytes, 0, size);
            Marshal.FreeHGlobal(pointer);

            return bytes;
        }

        internal static T BytesToStruct<T>(byte[] bytes) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));

            if (size > bytes.Length)
            {
                throw new ArgumentOutOfRangeException("bytes", string.Format("Buffer is too short to contain a {0}.", typeof(T).Name));
            }

            byte[] buffer = new byte[size];
            Array.Copy(bytes, buffer, size);

            var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            var result = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            handle.Free();

            return result;
        }
    }
}
