using System;
using System.Collections.Generic;
using System.IO;
using NorvoZo.Web.Server.Process.Adapters;

namespace NorvoZo.Web.Server.Process.Adapters
{
    /// <summary>
    /// Document object used for document viewer.
    /// </summary>
    abstract class Saveable<T> : ObteZoClassAdapter<T> where T : class
    {
        /// <summary>
        /// Saves the document to a binary stream.
        /// </summary>
        /// <param name="doc">[Out] The binary representation of the text.</param>
        /// <param name="streamType">The type of the data stream (Adobe AcrobatÂ®, HTML...) that the document is passed in.</param>
        /// <param name="ss"> save settings, bytes written info could be interested to client app </param>
        /// <exception cref="NorvoZo.ExecuteException">
        /// The ASP.NET application is unauthorized or the XMLWriterException or SerializationException error occurred.
        /// 
        /// The streamType parameter is not supported.
        /// </exception>
        protected abstract void Save(out byte[] doc, NorvoZo.BinaryStreamType streamType, NorvoZo.SaveSettings ss);

        /// <summary>
        /// Saves the document to a string stream.
        /// </summary>
        /// <param name="strDoc">[Out] The string representation of the text.</param>
        /// <param name="streamType">The type of the data stream that the text is passed in, such as HTML or ANSI.</param>
        /// <param name="ss"> Save settings </param>
        /// <exception cref="NorvoZo.ExecuteException">
        /// The ASP.NET application is unauthorized or the XMLWriterException or SerializationException error occurred.
        ///
        /// The streamType parameter is not supported, only for saving to HTML or ANSI.
        /// </exception>
        protected abstract void Save(out string strDoc, NorvoZo.StringStreamType streamType, SaveSettings ss);

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="obj">Saveable object.</param>
        /// <param name="index"></param>
        public Saveable(T obj, int index = -1) : base(obj, index) { }
        
        /// <summary>
        /// Saves to a stream.
        /// </summary>
        /// <param name="nStreamType">Stream type, <seealso cref="StreamType"/></param>
        /// <param name="dicSaveSettings">
        /// Parameter for <seealso cref="NorvoZo.SaveSettings"/>
        /// </param>
        /// <returns>Returns a JSON string of the stream for the Javascript API.</returns>
        /// <exception cref="NorvoZo.ExecuteException">
        /// The ASP.NET application is unauthorized or the XMLWriterException or SerializationException error occurred.
        ///
        /// The streamType parameter is not supported.
        /// </exception>
        public object Save(int nStreamType, Dictionary<string, object> dicSaveSettings)
        {
            // The int from the script side is cast to StreamType unchecked; an unsupported type
            // ends in the library's ExecuteException.
            var streamType = (StreamType)nStreamType;
            // The settings object is also where the library reports BytesWritten, which is
            // returned to the caller.
            var ss = SaveSettingsHelper.DeserializeSaveSettings(dicSaveSettings);

            // Binary formats go out as Base64 in the text member; string formats go out as they
            // are.
            if (Process.Extensions.IsBinary(streamType)) //Save to byte[] -> convert to base64 done in javascript library
            {
                Save(out byte[] doc, (NorvoZo.BinaryStreamType)streamType, ss);
                return new
                {
                    text = Convert.ToBase64String(doc),
                    streamType,
                    ss.BytesWritten
                };
            }

            // Any type not classed as binary takes the string overload.
            Save(out string strDoc, (NorvoZo.StringStreamType)streamType, ss);
            return new { text = strDoc, streamType, ss.BytesWritten };
        }
    }
}
