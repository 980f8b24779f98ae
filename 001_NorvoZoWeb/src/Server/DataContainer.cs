/*
 * Represents one command packet exchanged with the server: a fixed header of a command ID and
 * three integer parameters, followed by a raw payload. A container can be built from values, a
 * JSON command string, a byte array or a stream. On the wire each packet is a 4-byte length
 * followed by the header bytes and then the payload. Send writes this form, DataFromStream reads
 * it back, and FromByteArray then splits the header from the payload. Serialize turns a container
 * into JSON and embeds the payload as JSON, base64 or an empty string.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using NorvoZo.Web.Json;

namespace NorvoZo.Web.Server
{
    [DebuggerDisplay("{CommandID}")]
    internal class DataContainer
    {
        #region Static stuff

        /// <summary>
        /// Sequential layout with Pack = 1 keeps the four ints contiguous with no padding, so the
        /// marshalled header is 16 bytes in field order: command ID, then Param1 to Param3.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct Header
        {
            private static uint s_structSize = 0;
            internal int commandID;
            internal int param1;
            internal int param2;
            internal int param3;
            internal static uint Size
            {
                get
                {
                    // The size is computed with Marshal.SizeOf on first use and then cached; zero
                    // in the cache means not yet computed, because this struct always marshals to
                    // 16 bytes.
                    if (s_structSize == 0)
                    {
                        s_structSize = (uint)Marshal.SizeOf(typeof(Header));
                    }
                    return s_structSize;
                }
            }
        }
        #endregion

        private const string WHOAMI = "Web-Server";
        private Header m_header;

        #region Properties
        public ServerCommand CommandID
        {
            get { return (ServerCommand)m_header.commandID; }
            set { m_header.commandID = (int)value; }
        }
        public int Param1
        {
            get { return m_header.param1; }
            set { m_header.param1 = value; }
        }
        public int Param2
        {
            get { return m_header.param2; }
            set { m_header.param2 = value; }
        }
        public int Param3
        {
            get { return m_header.param3; }
            set { m_header.param3 = value; }
        }
        public byte[] Data { get; set; }
        /// <summary>
        /// Returns true, if the stream was OK when receiving this DataContainer-object.
        /// </summary>
        public bool StreamIsOK { get; private set; }
        internal void Invalidate()
        {
            // Only flags the container as processed; the header and Data stay as they are.
            IsProcessed = true;
        }
        public bool IsProcessed { get; private set; }
        #endregion

        #region Constructors
        public DataContainer(ServerCommand commandID)
            : this(commandID, 0)
        {
        }
        public DataContainer(ServerCommand commandID, byte[] data)
            : this(commandID, 0, data)
        {
        }
        public DataContainer(ServerCommand commandID, int param1)
            : this(commandID, param1, 0, 0)
        {
        }
        public DataContainer(ServerCommand commandID, int param1, int param2)
            : this(commandID, param1, param2, null)
        {
        }
        public DataContainer(ServerCommand commandID, int param1, int param2, int param3)
            : this(commandID, param1, param2, param3, null)
        {
        }
        public DataContainer(ServerCommand commandID, int param1, byte[] data)
            : this(commandID, param1, 0, data)
        {
        }
        /// <summary>
        /// Serializes obj to JSON and stores the UTF-8 bytes of that JSON as the payload; Param2
        /// and Param3 keep their default of 0.
        /// </summary>
        public DataContainer(ServerCommand commandID, int param1, object obj)
        {
            var strData = JsonConvert.Serialize(obj);
            var bData = Encoding.UTF8.GetBytes(strData);

            CommandID = commandID;
            Param1 = param1;
            Data = bData;
        }
        public DataContainer(ServerCommand commandID, object obj)
            : this(commandID, 0, obj)
        {
        }
        public DataContainer(ServerCommand commandID, int param1, int param2, byte[] data)
            : this(commandID, param1, param2, 0, data)
        {
        }
        /// <summary>
        /// Most value-based constructors end up here through the chain of overloads. StreamIsOK
        /// starts true because no stream read is involved, and IsProcessed starts false.
        /// </summary>
        public DataContainer(ServerCommand commandID, int param1, int param2, int param3, byte[] data)
        {
            CommandID = commandID;
            Param1 = param1;
            Param2 = param2;
            Param3 = param3;
            Data = data;
            StreamIsOK = true;
            IsProcessed = false;
        }
        public DataContainer(byte[] byteArray)
        {
            FromByteArray(byteArray);
        }
        /// <summary>
        /// Sets command None, zero parameters and null Data first, so if the stream read fails the
        /// container keeps that empty header and StreamIsOK stays false.
        /// </summary>
        public DataContainer(Stream s) : this(ServerCommand.None)
        {
            FromStream(s);
        }
        public DataContainer(string commandString)
        {
            FromString(commandString);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// StreamIsOK is cleared first and set again only after the write succeeds, so a
        /// non-writable stream or a write exception leaves it false without throwing. Example: a
        /// 10-byte payload gives 16 header bytes plus 10 payload bytes, so the prefix holds 26 and
        /// 30 bytes are written.
        /// </summary>
        public void Send(Stream s)
        {
            StreamIsOK = false;
            if (!s.CanWrite)
            {
                return;
            }
            byte[] data = ToByteArray();
            // The prefix uses BitConverter's machine byte order; DataFromStream reads it back with
            // BitConverter.ToInt32 in that same order.
            byte[] dataLength = BitConverter.GetBytes(data.Length);
            try
            {
                // one write: the length and the packet can't be split by another thread's send
                byte[] packet = new byte[dataLength.Length + data.Length];
                dataLength.CopyTo(packet, 0);
                data.CopyTo(packet, dataLength.Length);
                s.Write(packet, 0, packet.Length);
            }
            catch
            {
                return;
            }
            StreamIsOK = true;
        }

        /// <summary>
        /// Parses a JSON command object. A null or empty string leaves command None with an empty
        /// payload. A string that does not parse, or that lacks CommandID, throws
        /// ArgumentException; a null CommandID throws as well.
        /// </summary>
        private void FromString(string commandString)
        {
            Dictionary<string, object> jo = null;
            CommandID = ServerCommand.None;
            Data = new byte[0];
            try
            {
                jo = (Dictionary<string, object>)JsonConvert.DeserializeObject(commandString);
            }
            catch
            {
            }
            if (string.IsNullOrEmpty(commandString))
            {
                return;
            }
            else
            {
                if (jo == null || !(jo.TryGetValue("CommandID", out object commandID)))
                {
                    throw new ArgumentException("Command string \"" + commandString + "\" does not contain a command ID.", nameof(commandString));
                }
                else
                {
                    if (commandID == null)
                    {
                        throw new ArgumentException("CommandID is null.", nameof(commandString));
                    }
                    else
                    {
                        CommandID = (ServerCommand)commandID;
                    }
                }
                // Errors while reading the parameters or the payload are swallowed: a failed cast
                // keeps the fields already read and leaves the remaining ones at 0 or an empty
                // payload.
                try
                {
                    if (jo.ContainsKey("Param1"))
                    {
                        Param1 = jo["Param1"] != null ? (int)jo["Param1"] : 0;
                    }
                    if (jo.ContainsKey("Param2"))
                    {
                        Param2 = jo["Param2"] != null ? (int)jo["Param2"] : 0;
                    }
                    if (jo.ContainsKey("Param3"))
                    {
                        Param3 = jo["Param3"] != null ? (int)jo["Param3"] : 0;
                    }

                    // A string payload is stored as its UTF-8 bytes; any other value, such as a
                    // nested object, is first serialized back to JSON.
                    if (jo.TryGetValue("Data", out object data))
                    {
                        if (data is string)
                        {
                            Data = Encoding.UTF8.GetBytes((string)data);
                        }
                        else
                        {
                            var strData = JsonConvert.Serialize(data);
                            Data = Encoding.UTF8.GetBytes(strData);
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Reads one packet: a 4-byte length, then that many bytes holding the header and payload.
        /// The reads loop because Stream.Read may return fewer bytes than requested, and a return
        /// of zero means the stream has ended. An early end, an exception or an unreadable stream
        /// yields null rather than an exception.
        /// </summary>
        public static byte[] DataFromStream(Stream s)
        {
            int read = 0;
            if (!s.CanRead)
            {
                return null;
            }
            int ret;
            byte[] headerLength = new byte[4];

            // read the 4 bytes that houses the header length
            try
            {
                do
                {
                    ret = s.Read(headerLength, read, headerLength.Length - read);
                    if (ret == 0)
                    {
                        return null;
                    }
                    read += ret;
                }
                while (ret > 0 && read < headerLength.Length);
            }
            catch
            {
                return null;
            }

            if (!s.CanRead)
            {
                return null;
            }
            if (read < headerLength.Length)
            {
                return null;
            }

            int dataLength = BitConverter.ToInt32(headerLength, 0);
            // A length below the 16-byte header cannot hold a header, so the packet is rejected.
            // For example, a prefix of 10 returns null, while 16 gives a header with an empty
            // payload. Negative lengths also fail this check, because an int compared with a uint
            // is compared as long.
            if (dataLength < Header.Size)
            {
                return null;
            }

            byte[] data = new byte[dataLength];
            read = 0;

            try
            {
                do
                {
                    ret = s.Read(data, read, data.Length - read);
                    if (ret == 0)
                    {
                        return null;
                    }
                    read += ret;
                }
                while (ret > 0 && read < data.Length);
            }
            catch
            {
                return null;
            }

            if (!s.CanRead)
            {
                return null;
            }

            return data;
        }

        private void FromStream(Stream s)
        {
            StreamIsOK = false;
            var bData = DataFromStream(s);
            if (bData == null)
            {
                return;
            }
            StreamIsOK = true;
            FromByteArray(bData);
        }
        private void FromByteArray(byte[] byteArray)
        {
            // The first 16 bytes become the header and the remaining bytes are copied as the
            // payload; an array shorter than the header makes ToStructure throw.
            m_header = byteArray.ToStructure<Header>();
            Data = new byte[byteArray.Length - Header.Size];
            Array.Copy(byteArray, (int)Header.Size, Data, 0, Data.Length);
        }
        private byte[] ToByteArray()
        {
            byte[] headerData = m_header.ToByteArray();
            byte[] byteData = new byte[headerData.Length + (Data != null ? Data.Length : 0)];
            Array.Copy(headerData, byteData, headerData.Length);
            if (Data != null && Data.Length > 0)
            {
                Array.Copy(Data, 0, byteData, headerData.Length, Data.Length);
            }
            return byteData;
        }
        /// <summary>
        /// Builds a JSON object with CommandID, the three parameters and Data. A payload that
        /// parses as JSON is embedded as that value. One that fails to parse, or parses to null, is
        /// embedded as a base64 string. An empty payload becomes "" and a null payload stays null.
        /// </summary>
        internal string Serialize()
        {
            object o = null;
            if (Data != null)
            {
                if (Data.Length != 0)
                {
                    try
                    {
                        o = JsonConvert.DeserializeObject(Encoding.UTF8.GetString(Data));
                    }
                    catch { }
                    if (o == null)
                    {
                        o = Convert.ToBase64String(Data);
                    }
                }
                else
                {
                    o = "";
                }
            }
            return JsonConvert.Serialize(new { CommandID, Param1, Param2, Param3, Data = o });
        }
        internal byte[] SerializeToUTF8()
        {
            return Encoding.UTF8.GetBytes(Serialize());
        }

        /// <summary>
        /// Copies the header and the Data reference, not the bytes, so both containers then share
        /// one payload array; StreamIsOK and IsProcessed are not copied.
        /// </summary>
        public void CopyTo(DataContainer other)
        {
            other.m_header = m_header;
            other.Data = Data;
        }
        #endregion
    }
}
