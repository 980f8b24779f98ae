using System;

namespace NorvoZo
{
    /// <summary>
    /// An XML document that is not well formed or not valid: the engine's error message.
    /// </summary>
    public class XmlErrorEventArgs : EventArgs
    {
        internal XmlErrorEventArgs(XmlErrorInfo error)
        {
            Message = error.Message;
        }

        public string Message { get; private set; }
    }

    public delegate void XmlErrorEventHandler(object sender, XmlErrorEventArgs e);
}
