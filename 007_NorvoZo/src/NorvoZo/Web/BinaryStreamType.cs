using System;

namespace NorvoZo.Web
{
    /// <summary>
    /// Defines a list of data stream formats that can be used for binary streams.
    /// </summary>
    [Flags]
    public enum BinaryStreamType : int
    {
        /// <summary>
        /// VGC format
        /// </summary>
        InternalFormat = 0x00000002,

        /// <summary>
        /// Internal unicode format
        /// </summary>
        InternalUnicodeFormat = 0x00000020,

        /// <summary>
        /// Microsoft Word binary stream
        /// </summary>
        MSWord = 0x00000040,

        /// <summary>
        /// Adobe PDF
        /// </summary>
        AdobePDF = 0x00000200,

        /// <summary>
        /// Open Xml
        /// </summary>
        WordprocessingML = 0x00000400,

        /// <summary>
        /// Adobe PDF A
        /// </summary>
        AdobePDFA = 0x00000800,

        /// <summary>
        /// Open Xml
        /// </summary>
        SpreadsheetML = 0x00001000
    }
}
