using System;

namespace NorvoZo.Web.Server
{
	/// <summary>
	/// StreamType specifies the format the document is represented, for example SaveFileFormat and LoadFileFormat.
	/// </summary>
	[Flags]
	public enum StreamType
	{
		/// <summary>Plain ANSI text</summary>
		PlainAnsiText = 1,
		/// <summary>Internal format</summary>
		InternalFormat = 2,
		/// <summary>Hypertext Markup Language</summary>
		HTMLFormat = 4,
		/// <summary>Rich Text Format</summary>
		RichTextFormat = 8,
		/// <summary>Plain text</summary>
		PlainText = 16,
		/// <summary>Internal Unicode format</summary>
		InternalUnicodeFormat = 32,
		/// <summary>Microsoft Word format</summary>
		MSWord = 64,
		/// <summary>Microsoft Word 2003 XML format</summary>
		XMLFormat = 128,
		/// <summary>Cascading stylesheet</summary>
		CascadingStylesheet = 256,
		/// <summary>Adobe PDF format</summary>
		AdobePDF = 512,
		/// <summary>Wordprocessing Markup Language (Office Open XML)</summary>
		WordprocessingML = 1024,
		/// <summary>PDF/A, ISO-standardized version of the Portable Document Format (PDF) for use in the
		/// digital preservation of electronic documents.</summary>
		AdobePDFA = 2048,
		/// <summary>Any format</summary>
		All = 4095,
	}
}
