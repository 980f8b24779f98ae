using NorvoZo.Web.Server;

namespace NorvoZo.Web
{
    /// <summary>
    /// Represents the main-text text-part in a <see cref="NorvoZo.Web"/> document
    /// </summary>
    /// <seealso cref="NorvoZo.Web.HeaderFooter"/>
    /// <seealso cref="NorvoZo.Web.TextFrame"/>
    /// <seealso cref="NorvoZo.Web.TextPart"/>
    public class MainText : TextPart
    {
        /// <summary>
        /// Only the part kind and index are stored; all text and selection work goes through the
        /// shared socket handler.
        /// </summary>
        internal MainText(int idx, WebSocketHandler wsHandler)
            : base(TextPartType.MainText, idx, wsHandler)
        {
        }
    }
}
