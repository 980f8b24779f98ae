/*
 * Extension helpers. One reads a complete text message from a WebSocket, five find XML elements or
 * attributes by local name regardless of namespace and letter case, and one tests for an image
 * file extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Data.SqlTypes;
using System.Security.Cryptography.X509Certificates;

namespace NorvoZo.Web
{
    internal static class Extensions
    {
        /// <summary>
        /// Gathers frames into one UTF-8 string. It returns null on a close frame and passes any
        /// exception on to the caller.
        /// </summary>
        public static async Task<string> ReceiveStringAsync(this WebSocket socket)
        {
            // A single 4096-byte buffer is reused for every frame. Each frame's bytes are copied
            // into the memory stream before the next receive overwrites the buffer.
            var buf = new byte[4096];
            var rbSeg = new ArraySegment<byte>(buf);
            string strResult = "";
            using (var ms = new MemoryStream())
            {
                WebSocketReceiveResult result;
                do
                {
                    result = await socket.ReceiveAsync(rbSeg, CancellationToken.None);
                    // A close frame ends the read with null and drops any bytes already gathered.
                    if (result.MessageType == WebSocketMessageType.Close)
                        return null;
                    ms.Write(buf, 0, result.Count);
                } while (!result.EndOfMessage);
                // Decoding waits for the last frame, so a multi-byte UTF-8 character split across
                // two frames still decodes correctly.
                strResult = Encoding.UTF8.GetString(ms.ToArray());                    
            }                 
            return strResult;
        }
        public static IEnumerable<XElement> ElementsAnyNS(this XContainer elem, string localName)
        {
            // Both names are lowercased before comparing, so "Body" matches "body" in any
            // namespace. A null localName throws when the query is enumerated.
            return from e in elem.Elements() where e.Name.LocalName.ToLower() == localName.ToLower() select e;
        }
        public static XElement ElementAnyNS(this XContainer elem, string localName)
        {
            return ElementsAnyNS(elem, localName).FirstOrDefault();
        }
        public static IEnumerable<XElement> DescendantsAnyNS(this XContainer elem, string localName)
        {
            return from e in elem.Descendants() where e.Name.LocalName.ToLower() == localName.ToLower() select e;
        }
        public static XElement DescendantAnyNS(this XContainer elem, string localName)
        {
            return DescendantsAnyNS(elem, localName).FirstOrDefault();
        }
        public static XAttribute AttributeAnyNS(this XElement elem, string localName)
        {
            return (from a in elem.Attributes() where a.Name.LocalName.ToLower() == localName.ToLower() select a).FirstOrDefault();
        }        
        public static bool IsImageFileExt(this string ext)
        {
            // Matching is exact and case-sensitive and needs the leading dot, so ".PNG" and "png"
            // both return false.
            if (ext == ".png" || ext == ".svg" || ext == ".gif" || ext == ".jpg" || ext == ".jpeg")
                return true;
            else
                return false;
        }
    }
}
