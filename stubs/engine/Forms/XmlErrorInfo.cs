// Engine stand-in: the record the kernel fills with the details of an XML error (message 1824 to
// the control window). The stand-in checks no XML, so it has no error details to give.
using System;
using System.Runtime.InteropServices;

namespace NorvoZo.Internals
{
    [StructLayout(LayoutKind.Sequential)]
    internal partial struct XmlErrorInfo
    {
        internal const int TextCapacity = 512;

        /// <summary>
        /// The error description, a buffer of TextCapacity UTF-16 characters.
        /// </summary>
        internal IntPtr Text;
        internal int Line;

        internal void Initialize()
        {
            Text = Marshal.AllocHGlobal(TextCapacity * 2);
            Marshal.WriteInt16(Text, 0);
            Line = 0;
        }

        internal void Release()
        {
            if (Text != IntPtr.Zero)
                Marshal.FreeHGlobal(Text);
            Text = IntPtr.Zero;
        }
    }

    internal static partial class NativeMethods
    {
        internal const int GetXmlErrorMessage = 1824;

        /// <summary>
        /// Message 1824 asks for the details of the last XML error: 0 when there are none.
        /// </summary>
        internal static int SendMessage(IntPtr hWnd, int msg, int wParam, ref XmlErrorInfo errorInfo)
        {
            return 0;
        }
    }
}
