/*
 * Carries one server command (a command ID, three integer parameters and an optional byte payload)
 * and converts it between three forms: a binary frame on a stream, a raw header-plus-payload
 * buffer, and a JSON object. The binary frame is a 4-byte length prefix followed by the Header
 * struct and the payload bytes. WriteTo produces that frame, and InitFromStream reads it back
 * through ReadLengthPrefixed and FromByteBuffer. FromString and ToJson handle the JSON form, whose
 * keys are CommandID, Param1, Param2, Param3 and Data. IsValid reports whether the last stream
 * read or write completed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Json;

namespace Frames
{
	[DebuggerDisplay("{CommandID}")]
	class DataContainer 
	{
		/// <summary>
		/// The command and parameters live in this struct so they can be marshalled to and from
		/// bytes as one block, and the Command and Param properties read and write through it.
		/// </summary>
		private Header dataStruct;

		private byte[] data;

		public ServerCommand Command 
		{
			// Command is stored as a plain int, so any int round-trips unchanged, even one with no
			// matching ServerCommand member.
			get { return (ServerCommand)dataStruct.Command; }
			set { dataStruct.Command = (int)value; }
		}

		public int Param1
		{
			get {  return dataStruct.Param1; }
			set { dataStruct.Param1 = value; }
		}

		public int Param2
		{
			get { return dataStruct.Param2; }
			set { dataStruct.Param2 = value; }
		}

		public int Param3
		{
			get { return dataStruct.Param3; }
			set { dataStruct.Param3 = value; }
		}

		public byte[] Data
		{
			get { return data; }
			set { data = value; }
		}

		private bool isValid;
		public bool IsValid
		{
			get { return isValid; }
			private set { isValid = value; }
		}

		internal void MarkFinished()
		{
			IsFinished = true;
		}

		private bool isFinished;

		public bool IsFinished
		{
			get { return isFinished; }
			private set { isFinished = value; }
		}

		/// <summary>
		/// These overloads chain into the five-argument constructor, filling a missing parameter
		/// with 0 and a missing payload with null.
		/// </summary>
		public DataContainer(ServerCommand cmd) : this(cmd, 0)
		{ }

		public DataContainer(ServerCommand cmd, byte[] binData) : this(cmd, 0, binData)
		{ }

		public DataContainer(ServerCommand cmd, int param1) : this(cmd, param1, 0, 0)
		{ }

		/// <summary>
		/// The null here selects the (int, int, byte[]) overload, so it becomes a null payload, not
		/// a third parameter.
		/// </summary>
		public DataContainer(ServerCommand cmd, int param1, int param2) : this(cmd, param1, param2, null)
		{ }

		public DataContainer(ServerCommand cmd, int param1, int param2, int param3) : this(cmd, param1, param2, param3, null)
		{ }

		public DataContainer(ServerCommand cmd, int param1, byte[] binData) : this(cmd, param1, 0, binData)
		{ }

		/// <summary>
		/// The object is stored as UTF-8 JSON text in Data, and Param2 and Param3 stay 0 because
		/// the header starts zeroed.
		/// </summary>
		public DataContainer(ServerCommand cmd, int param1, object jsonData)
        {
			string jsonString = JsonConvert.Serialize(jsonData);
			byte[] jsonBytes = Encoding.UTF8.GetBytes(jsonString);

			this.Command = cmd;
			this.Param1 = param1;
			this.Data = jsonBytes;
        }

		public DataContainer(ServerCommand cmd, object jsonData)
			: this(cmd, 0, jsonData)
        { }

		public DataContainer(ServerCommand cmd, int param1, int param2, byte[] binData) : this(cmd, param1, param2, 0, binData)
		{ }

		public DataContainer(ServerCommand cmd, int param1, int param2, int param3, byte[] binData)
		{
			this.Command = cmd;
			Param1 = param1;
			Param2 = param2;
			Param3 = param3;
			Data = binData;
			IsValid = true;
			isFinished = false;
		}

		public DataContainer(byte[] buffer) 
		{
			FromByteBuffer(buffer);
		}

		/// <summary>
		/// Chaining to the None constructor gives a defined header first, so if the read fails the
		/// container keeps command None and IsValid false.
		/// </summary>
		public DataContainer(Stream stream)
			: this(ServerCommand.None)
		{
			InitFromStream(stream);
		}

		public DataContainer(string commandString)
		{
			FromString(commandString);
		}

		/// <summary>
		/// Writes the data container to a stream
		/// </summary>
		/// <param name="stream">Stream to write to.</param>
		public void WriteTo(Stream stream)
		{
			// IsValid is cleared first, so an unwritable stream or a write exception leaves it
			// false; it is set again only after every byte is written.
			IsValid = false;

			if (!stream.CanWrite)
				return;
            
			byte[] data = ToByteBuffer();
			// The prefix counts the header plus payload but not itself, in the machine's byte
			// order. For example, a 5-byte payload gives a 21-byte buffer and a prefix holding 21.
			byte[] dataSize = BitConverter.GetBytes(data.Length);

			try
			{
				stream.Write(dataSize, 0, dataSize.Length);
				// Written in pieces of at most PIPE_BUF (4096) bytes, which a pipe takes whole: under
				// Mono a larger write to a full pipe loses its rest when a signal (the GC's) cuts it short.
				for (int offset = 0; offset < data.Length; offset += 4096)
					stream.Write(data, offset, Math.Min(4096, data.Length - offset));
			}
			catch
			{
				return;
			}

			IsValid = true;
		}

		private void FromString(string commandString)
		{
			Dictionary<string , object> jsonObject = null;

			// Resetting these first means an empty string yields command None with an empty
			// payload instead of an error.
			Command = ServerCommand.None;
			Data = new byte[0];

			try 
			{
				// A failed parse leaves jsonObject null, which the check below turns into an
				// ArgumentException for any non-empty string.
				jsonObject = (Dictionary<string , object>)JsonConvert.DeserializeObject(commandString);
			}
			catch
			{
				// just continue and let it fail
			}

			if (String.IsNullOrEmpty(commandString))
			{
				Console.WriteLine("DataContainer.FromString(): Command string is empty.");
				return;
			}

			if (jsonObject == null || jsonObject.ContainsKey("CommandID") == false)
			{
				throw new ArgumentException("Command string \"" + commandString + "\" does not contain a command ID.", "commandString");
			}

			object cmdIdObject = jsonObject["CommandID"];

			if (cmdIdObject == null)
			{
				throw new ArgumentException("CommandID is null.", "commandString");
			}

			// Unboxing works only for a boxed int or ServerCommand; any other type throws
			// InvalidCastException here, outside the try below.
			Command = (ServerCommand)cmdIdObject;

			// Errors in this part are swallowed, so fields parsed before the failure keep their
			// values and later ones keep their defaults.
			try 
			{				
				if (jsonObject.ContainsKey("Param1"))
				{
					Param1 = jsonObject["Param1"] != null ? (int)jsonObject["Param1"] : 0;
				}
				if (jsonObject.ContainsKey("Param2"))
				{
					Param2 = jsonObject["Param2"] != null ? (int)jsonObject["Param2"] : 0;
				}
				if (jsonObject.ContainsKey("Param3"))
				{
					Param3 = jsonObject["Param3"] != null ? (int)jsonObject["Param3"] : 0;
				}

				if(jsonObject.ContainsKey("Data"))
				{
					object dataObject = jsonObject ["Data"];

					// A string is taken as raw UTF-8 text. Any other value is serialized back to
					// JSON text so that ToJson can parse it again.
					if (dataObject is string) 
					{
						Data = Encoding.UTF8.GetBytes((string)dataObject);
					}
					else 
					{
						string json = JsonConvert.Serialize (dataObject);
						Data = Encoding.UTF8.GetBytes (json);
					}
				}
			} 
			catch 
			{ }
		}

		/// <summary>
		/// Reads the data of a data container from a stream
		/// </summary>
		/// <param name="stream">Stream to read from.</param>
		/// <returns>The data of a data container</returns>
		public static byte[] ReadLengthPrefixed(Stream stream)
		{
			if (!stream.CanRead)
				return null;

			int count;

			byte[] dataSize = new byte[4];
            
			try
			{
				// The prefix must arrive in this one Read call; fewer than 4 bytes makes the
				// method return null.
				count = stream.Read(dataSize, 0, dataSize.Length);
			}
			catch
			{
				return null;
			}

			if (count < dataSize.Length)
				return null;

			int size = BitConverter.ToInt32(dataSize, 0);

			// HeaderSize is a uint, so the comparison is done in long and a negative prefix is
			// rejected here too, along with any frame shorter than the header.
			if (size < Header.HeaderSize)
				return null;

			// The buffer is capped at 81920 bytes so a large prefix does not allocate its full
			// size up front, and the payload is gathered in the MemoryStream.
			byte[] chunk = new byte[Math.Min(size, 81920)];

			using (MemoryStream rawStream = new MemoryStream())
			{
				try
				{
					int remaining = size;
					int buffer;

					// Reading stops at the declared size or when Read returns 0, and the length
					// check below then rejects a truncated frame.
					while (remaining > 0 && (buffer = stream.Read(chunk, 0, Math.Min(chunk.Length, remaining))) > 0)
					{
						rawStream.Write(chunk, 0, buffer);
						remaining -= buffer;
					}
				}
				catch
				{
					return null;
				}

				if (rawStream.Length < size)
					return null;

				return rawStream.ToArray();
			}
		}

		private void InitFromStream(Stream stream)
		{
			IsValid = false; 
            
			byte[] rawBuffer = ReadLengthPrefixed(stream);

			if (rawBuffer == null)
				return;
			
			IsValid = true;

			FromByteBuffer(rawBuffer);
		}

		byte[] ToByteBuffer()
		{
			byte[] rawStructData = StructToBytes(dataStruct);

			byte[] buffer = new byte[rawStructData.Length + (Data != null ? Data.Length : 0)];
			Array.Copy(rawStructData, buffer, rawStructData.Length);

			if (Data != null && Data.Length != 0)
			{
				Array.Copy(Data, 0, buffer, rawStructData.Length, Data.Length);
			}

			return buffer;
		}

		void FromByteBuffer(byte[] buffer)
		{
			// FromBytes throws when the buffer is shorter than the header, and everything after
			// the header becomes the payload, which may be empty.
			dataStruct = FromBytes<Header>(buffer);

			Data = new byte[buffer.Length - Header.HeaderSize];
			Array.Copy(buffer, Header.HeaderSize, Data, 0, Data.Length);
		}

		internal string ToJson()
		{
			object parsedData = null;

			// A null payload becomes a JSON null, and an empty one becomes an empty string. Text
			// that parses as JSON is embedded as a value, and anything else becomes base64,
			// including the text "null", since it parses to null.
			if (Data != null)
			{
				if (Data.Length != 0)
				{
					try
					{
						parsedData = JsonConvert.DeserializeObject(Encoding.UTF8.GetString(Data));
					}
					catch
					{
						// anything we could not deserialize is sent as base64.
					}

					if (parsedData == null)
					{
						parsedData = Convert.ToBase64String(Data);
					}
				}
				else
				{
					parsedData = "";
				}
			}

			return JsonConvert.Serialize(new { 
				CommandID = (ServerCommand)Command, 
				Param1, 
				Param2, 
				Param3, 
				Data = parsedData 
			});
			
		}

		internal byte[] ToUtf8Bytes()
		{
			return Encoding.UTF8.GetBytes(ToJson());
		}

		/// <summary>
		/// The header is copied by value, but the payload array is shared, so changes to its bytes
		/// show in both containers; IsValid and IsFinished are not copied.
		/// </summary>
		public void CopyTo(DataContainer target)
		{
			target.dataStruct = dataStruct;
			target.Data = Data;
		}

		#region Helper methods
		/// <summary>
		/// The object is marshalled into unmanaged memory and copied back out, which gives its
		/// packed byte layout.
		/// </summary>
		internal static byte[] StructToBytes(object obj)
		{
			int size = Marshal.SizeOf(obj);
			byte[] raw = new byte[size];
			IntPtr buffer = Marshal.AllocHGlobal(size);

			Marshal.StructureToPtr(obj, buffer, false);
			Marshal.Copy(buffer, raw, 0, size);
			Marshal.FreeHGlobal(buffer);

			return raw;
		}

		/// <summary>
		/// Only the first SizeOf(T) bytes are used; they are copied into their own array and pinned
		/// so the marshaller reads them at a fixed address.
		/// </summary>
		internal static T FromBytes<T>(byte[] bytes) where T : struct
		{
			int size = Marshal.SizeOf(typeof(T));
			if (size > bytes.Length)
				throw new ArgumentOutOfRangeException("bytes", String.Format("Buffer is too short to contain a {0}.", typeof(T).Name));

			byte[] structBytes = new byte[size];
			Array.Copy(bytes, structBytes, size);

			GCHandle handle = GCHandle.Alloc(structBytes, GCHandleType.Pinned);
			T obj = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
			handle.Free();

			return obj;
		}
		#endregion

		#region Data Structure
		/// <summary>
		/// Sequential layout with Pack = 1 keeps the four ints back to back with no padding: 16
		/// bytes, in the order Command, Param1, Param2, Param3.
		/// </summary>
		[StructLayout(LayoutKind.Sequential , Pack = 1)]
		internal struct Header
		{
			private static uint fixedSize;

			internal static uint HeaderSize
			{
				get 
				{
					// The size is computed on first use and cached, with zero meaning not yet
					// computed.
					if (fixedSize == 0)
						fixedSize = (uint)Marshal.SizeOf(typeof(Header));

					return fixedSize;
				}
			}

			internal int Command;
			internal int Param1;
			internal int Param2;
			internal int Param3;
		}
		#endregion
	}
}
