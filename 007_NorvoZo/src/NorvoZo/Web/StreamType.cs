using System;

namespace NorvoZo.Web
{
	/// <summary>
	/// Defines a list of docuemnt data stream formats that can be loaded or saved.
	/// </summary>
    [Flags]
	public enum StreamType
	{
		/// <summary>
		/// Plain ANSI text.
		/// </summary>
		PlainAnsiText = 0x00000001,

		/// <summary>
		/// VGC format
		/// </summary>
		InternalFormat = 0x00000002,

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
		/// Internal unicode format
		/// </summary>
		InternalUnicodeFormat = 0x00000020,

		/// <summary>
		/// Microsoft Word binary stream
		/// </summary>
		MSWord = 0x00000040,

        /// <summary>
        /// Standard XML format
        /// </summary>
        XMLFormat = 0x00000080,

		/// <summary>
		/// Cascading Stylesheet
		/// </summary>
		CascadingStylesheet = 0x00000100,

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
		SpreadsheetML = 0x00001000,

		/// <summary>
		/// All supported formats, excluding verry specific ones
		/// </summary>
		All = 8191
	}
}
