using NorvoZo.Web;

namespace NorvoZo.Web.Server.Process
{
    /// <summary>
    /// Loads, saves and appends with the stream type the client sends (NorvoZo.Web.StreamType).
    /// Its values are those of the engine's binary and string stream types, so the value is passed
    /// on as the engine type of the data: bytes or text.
    /// </summary>
    internal static class StreamTypeExtensions
    {
        public static void Load(this ServerObteZo tx, byte[] data, StreamType streamType, LoadSettings settings)
        {
            tx.Load(data, (NorvoZo.BinaryStreamType)streamType, settings);
        }

        public static void Load(this ServerObteZo tx, string text, StreamType streamType, LoadSettings settings)
        {
            tx.Load(text, (NorvoZo.StringStreamType)streamType, settings);
        }

        public static void Save(this ServerObteZo tx, out byte[] data, StreamType streamType)
        {
            tx.Save(out data, (NorvoZo.BinaryStreamType)streamType);
        }

        public static void Save(this ServerObteZo tx, out string text, StreamType streamType)
        {
            tx.Save(out text, (NorvoZo.StringStreamType)streamType);
        }

        public static void Append(this ServerObteZo tx, byte[] data, StreamType streamType, LoadSettings loadSettings, AppendSettings appendSettings)
        {
            tx.Append(data, (NorvoZo.BinaryStreamType)streamType, loadSettings, appendSettings);
        }

        public static void Append(this ServerObteZo tx, string text, StreamType streamType, LoadSettings loadSettings, AppendSettings appendSettings)
        {
            tx.Append(text, (NorvoZo.StringStreamType)streamType, loadSettings, appendSettings);
        }

        public static void Load(this Selection selection, byte[] data, StreamType streamType, LoadSettings settings)
        {
            selection.Load(data, (NorvoZo.BinaryStreamType)streamType, settings);
        }

        public static void Load(this Selection selection, string text, StreamType streamType, LoadSettings settings)
        {
            selection.Load(text, (NorvoZo.StringStreamType)streamType, settings);
        }

        public static void Save(this Selection selection, out byte[] data, StreamType streamType)
        {
            selection.Save(out data, (NorvoZo.BinaryStreamType)streamType);
        }

        public static void Save(this Selection selection, out string text, StreamType streamType)
        {
            selection.Save(out text, (NorvoZo.StringStreamType)streamType);
        }
    }
}
