using System;

namespace NorvoZo.Web.Server
{
	/// <summary>
	/// The <b>StringStreamType</b> specifies the textual format the document is represented.
	/// </summary>
	[Flags]
	public enum StringStreamType
	{
		/// <summary>Hypertext Markup Language</summary>
		HTMLFormat = 4,
		/// <summary>Rich Text Format</summary>
		RichTextFormat = 8,
		/// <summary>Plain text</summary>
		PlainText = 16,
		/// <summary>Microsoft Word 2003 XML format</summary>
		XMLFormat = 128,
		/// <summary>Cascading stylesheet</summary>
		CascadingStylesheet = 256
	}
}
