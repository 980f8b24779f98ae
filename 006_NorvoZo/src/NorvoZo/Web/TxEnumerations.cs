namespace NorvoZo.Web {
    /// <summary>
    /// Defines the binary stream types.
    /// </summary>
    [System.Flags]
    public enum BinaryStreamType {
        /// <summary>
        /// Stream contains text formatted with ANSI.
        /// </summary>
        InternalFormat = 2,
        /// <summary>
        /// Stream contains an internal binary form of text with additional information.
        /// </summary>
        InternalUnicodeFormat = 32,
        /// <summary>
        /// Stream contains a Microsoft Word file.
        /// </summary>
        MSWord = 64,
        /// <summary>
        /// Stream contains an Adobe PDF file.
        /// </summary>
        AdobePDF = 512,
        /// <summary>
        /// Microsoft Office Word File Format
        /// </summary>
        WordprocessingML = 1024,
        /// <summary>
        /// Stream contains an Adobe PDF/A file.
        /// </summary>
        AdobePDFA = 2048,
        /// <summary>
        /// Stream contains an Office Exel File Format file.
        /// </summary>
        SpreadsheetML = 4096
    }

    /// <summary>
    /// Defines the user edit mode for the Web Viewer.
    /// </summary>
    public enum EditMode {
        /// <summary>
        /// The user can edit the document (<see cref="NorvoZo.Web.WebObteZo.EditMode" /> = <b>Edit</b>).
        /// </summary>
        Edit = 1,
        /// <summary>
        /// The user can select text in the document (<see cref="NorvoZo.Web.WebObteZo.EditMode" /> = <b>ReadAndSelect</b>).
        /// </summary>
        ReadAndSelect = 2,
        /// <summary>
        /// The user can only view the document (<see cref="NorvoZo.Web.WebObteZo.EditMode" /> = <b>ReadOnly</b>).
        /// </summary>
        ReadOnly = 3,
        /// <summary>
        /// The Web Viewer uses the Active Directory to authorize the user.
        /// </summary>
        UsePassword = 2048
    }

    /// <summary>
    /// Identifies the type of file specified in the source in the <see
    /// cref="NorvoZo.Web.WebObteZo.Load" />
    /// method.
    /// </summary>
    public enum FileType {
        /// <summary>
        /// Specifies that file is a document.
        /// </summary>
        Document = 0,
        /// <summary>
        /// Specifies that file is an image.
        /// </summary>
        Image = 1,
        /// <summary>
        /// Specifies that the file is a data base.
        /// </summary>
        DataBase = 2
    }

    /// <summary>
    /// Specifies the types of streams which use the <see cref="NorvoZo.Web.WebObteZo.Load" />
    /// or <see cref="NorvoZo.Web.WebObteZo.Save" /> methods.
    /// </summary>
    /// <example>
    /// This sample loads a RTF stream (AllFormats) from a stream into the Web Viewer.
    /// <code lang="C#">
    ///
    /// // declare a BinaryReader and load some text into the Web Viewer
    /// BinaryReader reader = new BinaryReader();
    /// byte[] arrBytes = Encoding.ASCII.GetBytes("My test text");
    ///
    /// // create a binary reader and load the bytes
    /// reader.Charset = "utf-8";
    /// reader.Content = arrBytes;
    ///
    /// // load the binary content into the Web Viewer
    /// WebObteZo.Load(reader, StreamType.RichTextFormat);
    /// </code>
    /// </example>
    [System.Flags]
    public enum StreamType {
        /// <summary>
        /// Stream contains plain text.
        /// </summary>
        PlainAnsiText = 1,
        /// <summary>
        /// Stream contains an internal binary form of text.
        /// </summary>
        InternalFormat = 2,
        /// <summary>
        /// Stream contains HTML.
        /// </summary>
        HTMLFormat = 4,
        /// <summary>
        /// Stream contains a Rich Text Format.
        /// </summary>
        /// <remarks>
        /// <alert class="note">
        /// To load multiple Rich Text Format sections use the <see cref="NorvoZo.Web.StreamType.RichTextFormat" /> option in the
        /// <see cref="NorvoZo.Web.WebObteZo.Load" /> method of the Web Viewer.
        /// To save text as Rich Text Format with multiple sections, you have to specify the
        /// <see cref="NorvoZo.Web.StreamType.RichTextFormat" />
        /// option in the
        /// <see cref="NorvoZo.Web.WebObteZo.Save" />
        /// method of the Web Viewer.
        /// <br /><br />
        /// Loading or saving a single section Rich Text Format stream is supported using the <see cref="NorvoZo.Web.StreamType.AdobePDF" />
        /// option. This extended version of the Rich Text Format uses a proprietary object model to represent the document.
        /// </alert>
        /// </remarks>
        RichTextFormat = 8,
        /// <summary>
        /// Stream contains plain text.
        /// </summary>
        PlainText = 16,
        /// <summary>
        /// Stream contains an internal binary form of text with additional information.
        /// </summary>
        InternalUnicodeFormat = 32,
        /// <summary>
        /// Stream contains a Microsoft Word file.
        /// </summary>
        MSWord = 64,
        /// <summary>
        /// Stream contains an XML document.
        /// </summary>
        XMLFormat = 128,
        /// <summary>
        /// Stream contains a cascading style sheet.
        /// </summary>
        CascadingStylesheet = 256,
        /// <summary>
        /// Stream contains an Adobe PDF file.
        /// </summary>
        AdobePDF = 512,
        /// <summary>
        /// Microsoft Office Word File Format
        /// </summary>
        WordprocessingML = 1024,
        /// <summary>
        /// Stream contains an Adobe PDF/A file.
        /// </summary>
        AdobePDFA = 2048,
        /// <summary>
        /// Stream contains an Office Exel File Format file.
        /// </summary>
        SpreadsheetML = 4096,
        /// <summary>
        /// All of the stream types mentioned, but internal formats are preferred.
        /// </summary>
        All = 8191
    }

    /// <summary>
    /// Defines the types of strings used in the <see cref="NorvoZo.Web.WebObteZo.Text" />
    /// property in the Web Viewer.
    /// </summary>
    [System.Flags]
    public enum StringStreamType {
        /// <summary>
        /// String contains HTML.
        /// </summary>
        HTMLFormat = 4,
        /// <summary>
        /// String contains a Rich Text Format.
        /// </summary>
        /// <remarks>
        /// <alert class="note">
        /// To load multiple Rich Text Format sections use the <see cref="NorvoZo.Web.StreamType.RichTextFormat" /> option in the
        /// <see cref="NorvoZo.Web.WebObteZo.Load" /> method of the Web Viewer.
        /// To save text as Rich Text Format with multiple sections, you have to specify the
        /// <see cref="NorvoZo.Web.StreamType.RichTextFormat" />
        /// option in the
        /// <see cref="NorvoZo.Web.WebObteZo.Save" />
        /// method of the Web Viewer.
        /// <br /><br />
        /// Loading or saving a single section Rich Text Format stream is supported using the <see cref="NorvoZo.Web.StreamType.AdobePDF" />
        /// option. This extended version of the Rich Text Format uses a proprietary object model to represent the document.
        /// </alert>
        /// </remarks>
        RichTextFormat = 8,
        /// <summary>
        /// String contains plain text.
        /// </summary>
        PlainText = 16,
        /// <summary>
        /// String contains an XML document.
        /// </summary>
        XMLFormat = 128,
        /// <summary>
        /// String contains a cascading style sheet.
        /// </summary>
        CascadingStylesheet = 256
    }

}
