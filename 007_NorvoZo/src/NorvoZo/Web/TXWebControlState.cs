using System;

namespace NorvoZo.Web
{
    /// <summary>
    /// Control state of the ObteZo control, kept across postbacks: the connection ID that ties the
    /// page to its WebSocketHandler.
    /// </summary>
    [Serializable]
    internal class TXWebControlState
    {
        public string ConnectionID { get; set; }
    }
}
