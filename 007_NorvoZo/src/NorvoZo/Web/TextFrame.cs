using NorvoZo.Web.Server;

namespace NorvoZo.Web
{
    /// <summary>
    /// Represents a frame text-part in a <see cref="NorvoZo.Web"/> document
    /// </summary>
    /// <seealso cref="NorvoZo.Web.HeaderFooter"/>
    /// <seealso cref="NorvoZo.Web.MainText"/>
    /// <seealso cref="NorvoZo.Web.TextPart"/>
    public class TextFrame : TextPart
    {
        /// <summary>
        /// Only the kind and index identify the frame; its contents are reached through the socket
        /// handler.
        /// </summary>
        internal TextFrame(int idx, WebSocketHandler wsHandler)
            : base(TextPartType.TextFrame, idx, wsHandler)
        {
        }
    }
}
