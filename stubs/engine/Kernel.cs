// Engine stand-in: the kernel's message and structure constants that the core's own code passes
// to the engine, and the obfuscated kernel handles it names. Values are the stand-in's own.
using System;
using System.Runtime.InteropServices;

namespace NorvoZo
{
    /// <summary>
    /// Kernel messages sent through ObteZoCore.SendToKernel.
    /// </summary>
    internal enum TxMessage
    {
        TX_SETMODE = 0x0500,
        TX_SETALTMODE,
        TX_TEXTPART,
        TX_SUPPRESSNOTIFICATIONS,
        TX_SPELLMSG,
        TX_GETPAGECOUNT,
        TX_GETPAGEPARAMS,
        TX_PRINT,
        TX_PRINTSTART,
        TX_PRINTPAGE,
        TX_PRINTEND
    }

    /// <summary>
    /// Unit conversions of the kernel.
    /// </summary>
    internal static class Tx
    {
        /// <summary>
        /// Hundredths of an inch to twips (1440 per inch).
        /// </summary>
        internal static int In2Tw(double hundredthsOfInch)
        {
            return (int)Math.Round(hundredthsOfInch * 14.4);
        }
    }

    /// <summary>
    /// Print job data (TX_PRINTSTART, TX_PRINTEND).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PRINTINFO
    {
        internal int cbSize;
        internal int nStarted;

        internal void Init()
        {
            cbSize = Marshal.SizeOf(typeof(PRINTINFO));
            nStarted = 0;
        }
    }

    /// <summary>
    /// One page to print (TX_PRINTPAGE); wOptions 2 prints in color.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PRINTPAGE
    {
        internal int cbSize;
        internal ushort wPageNo;
        internal ushort wOptions;

        internal void Init()
        {
            cbSize = Marshal.SizeOf(typeof(PRINTPAGE));
            wPageNo = 1;
            wOptions = 0;
        }
    }

    internal partial class Win32
    {
        /// <summary>
        /// Notification header (NMHDR).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct MNHDR
        {
            internal IntPtr hwndFrom;
            internal UIntPtr idFrom;
            internal int code;
        }
    }
}

namespace Licensing
{
    /// <summary>
    /// XML element commands of the kernel (ObteZoCore.MessageSend).
    /// </summary>
    internal enum CommandCode
    {
        XMLGetElementCount = 0x0600,
        XMLGetActiveElement,
        XMLInsert,
        XMLRemove
    }

    /// <summary>
    /// Names an XML element for the kernel: element name, 1-based number, and for inserts the
    /// flag 1 (before Number) or 2 (after Number).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ElementQuery
    {
        internal string Name;
        internal int Number;
        internal string Attributes;
        internal int AttributesLength;
        internal uint Options;
        internal ushort Flags;

        internal ElementQuery(string name, int number, string attributes, int attributesLength, uint options)
            : this(name, number, attributes, attributesLength, options, 0)
        {
        }

        internal ElementQuery(string name, int number, string attributes, int attributesLength, uint options, ushort flags)
        {
            Name = name;
            Number = number;
            Attributes = attributes;
            AttributesLength = attributesLength;
            Options = options;
            Flags = flags;
        }
    }

    // Message payloads of NativeMethods.SendMessage.
    [StructLayout(LayoutKind.Sequential)]
    internal struct MessageData { internal int Code; internal IntPtr Data; }

    [StructLayout(LayoutKind.Sequential)]
    internal struct RefMessageData { internal int Code; internal IntPtr Data; internal int Size; }

    [StructLayout(LayoutKind.Sequential)]
    internal struct SizedData { internal int Size; internal IntPtr Data; }

    [StructLayout(LayoutKind.Sequential)]
    internal struct NotifyData { internal IntPtr Window; internal int Code; internal int Value; }

    [StructLayout(LayoutKind.Sequential)]
    internal struct StructPayload { internal int Size; internal IntPtr Data; }

    [StructLayout(LayoutKind.Sequential)]
    internal struct StructPayloadB { internal int Size; internal IntPtr Data; internal int Flags; }

    [StructLayout(LayoutKind.Sequential)]
    internal struct LinkedMessageData { internal int Code; internal IntPtr Next; }
}

namespace ᜀ
{
    /// <summary>
    /// Kind of a data visualization object collection: chart or barcode.
    /// </summary>
    internal enum ᝂ
    {
        ᜇ = 1,
        ᜈ = 2
    }

    /// <summary>
    /// Kernel object id of a chart or barcode frame (0x0100 | the FrameKind).
    /// </summary>
    internal enum ᝃ
    {
        ᜇ = 0x0103,
        ᜈ = 0x0104
    }

    /// <summary>
    /// Core queries; ᠠ answers the id the next inserted object gets.
    /// </summary>
    internal enum ᜪ
    {
        ᠠ = 1
    }

    /// <summary>
    /// The kernel's handle of a document's text, handed to the collections with the core.
    /// </summary>
    internal class ᝡ
    {
        internal readonly NorvoZo.ObteZoCore Core;

        internal ᝡ(NorvoZo.ObteZoCore core)
        {
            Core = core;
        }
    }
}
