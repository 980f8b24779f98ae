/*
 * Reads one whole message from a WebSocket as text. It receives fragments into a 4096-byte buffer
 * and appends each one to a memory stream until a fragment marks the end of the message, then
 * decodes all the collected bytes as UTF-8.
 */
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NorvoZo.Web
{
    internal static class Extensions
    {
        public static async Task<string> ReceiveStringAsync(this WebSocket socket)
        {
            var buf = new byte[4096];
            var receiveBufSeg = new ArraySegment<byte>(buf);

            var strResult = "";
            using (var ms = new System.IO.MemoryStream())
            {
                WebSocketReceiveResult res;

                //do-while since message can be fragmented
                do
                {

                    res = await socket.ReceiveAsync(receiveBufSeg, CancellationToken.None);

                    // this indicates that the connection was closed at the client side
                    if (res.MessageType == WebSocketMessageType.Close)
                    {
                        // A close frame ends the read with null instead of a string, so callers
                        // must treat null as a closed connection; bytes from fragments received
                        // earlier are dropped.
                        return null;
                    }

                    //write into stream
                    ms.Write(buf, 0, res.Count);

                } while (res.EndOfMessage == false);

                #region Convert stream into array
                strResult = Encoding.UTF8.GetString(ms.ToArray());
                #endregion
            }

            return strResult;
        } // !ReceiveStringAsync
    }
}
