using System;
using System.Runtime.InteropServices;
using NorvoZo.Internals;

namespace NorvoZo
{
    /// <summary>
    /// The data of the XmlNotWellFormed and XmlInvalid events: the engine's description of the
    /// error and the line it is on. The values are copied from the engine's record, which is freed
    /// after the event data is made.
    /// </summary>
    public class XmlErrorEventArgs : EventArgs
    {
        private readonly string errorText;
        private readonly int line;

        internal XmlErrorEventArgs(XmlErrorInfo errorInfo)
        {
            errorText = errorInfo.Text != IntPtr.Zero ? Marshal.PtrToStringUni(errorInfo.Text) : string.Empty;
            line = errorInfo.Line;
        }

        public string ErrorText
        {
            get { return errorText; }
        }

        public int Line
        {
            get { return line; }
        }
    }

    public delegate void XmlErrorEventHandler(object sender, XmlErrorEventArgs e);
}
