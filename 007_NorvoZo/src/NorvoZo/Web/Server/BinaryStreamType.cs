using System;

namespace NorvoZo.Web.Server
{
	/// <summary>
	/// The <b>BinaryStreamType</b> specifies the binary format the document is represented.
	/// </summary>
	[Flags]
	public enum BinaryStreamType
	{
		/// <summary>Internal format</summary>
		InternalFormat = 2,
		/// <summary>Internal Unicode format</summary>
		InternalUnicodeFormat = 32,
		/// <summary>Microsoft Word 97-2010 format</summary>
		MSWord = 64,
		/// <summary>Adobe PDF format</summary>
		AdobePDF = 512,
		/// <summary>Wordprocessing Markup Language (Microsoft Word 2007/2010 Word XML format)</summary>
		WordprocessingML = 1024,
		/// <summary>PDF/A, ISO-standardized version of the Portable Document Format (PDF) for use in the
		/// digital preservation of electronic documents.</summary>
		AdobePDFA = 2048
	}
}
