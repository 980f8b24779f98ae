using System;

namespace NorvoZo.Web
{
    /// <summary>
    /// Defines a list of data stream formats that can be used for string/text streams.
    /// </summary>
    [Flags]
    public enum StringStreamType : int
    {
        /// <summary>
        /// Standard HTML format
        /// </summary>
        HTMLFormat = 0x00000004,

        /// <summary>
        /// Rich Text Format (*.rtf)
        /// </summary>
        RichTextFormat = 0x00000008,

        /// <summary>
        /// Plain text (UTF-8)
        /// </summary>
        PlainText = 0x00000010,

        /// <summary>
        /// Standard XML format
        /// </summary>
        XMLFormat = 0x00000080,

        /// <summary>
        /// Cascading Stylesheet
        /// </summary>
        CascadingStylesheet = 0x00000100
    }
}
