/*
 * Public enums for document stream formats, layout, edit and render modes, used by the MVC
 * control's load methods and its settings.
 */
namespace NorvoZo.Web
{
	/// <summary>
	/// Each value equals the same-named StreamType member, e.g. MSWord is 64 in both;
	/// StringStreamType follows the same rule.
	/// </summary>
	[System.Flags]
	public enum BinaryStreamType
	{
		InternalFormat = 2,
		InternalUnicodeFormat = 32,
		MSWord = 64,
		AdobePDF = 512,
		WordprocessingML = 1024,
		AdobePDFA = 2048,
		SpreadsheetML = 4096
	}

	public enum ComponentRenderMode
	{
		Bitmap = 1,
		Vector = 2,
		Auto = 3
	}

	public enum DockStyle
	{
		None = 0,
		Fill = 1,
		Window = 2
	}

	public enum EditMode
	{
		Edit = 1,
		ReadAndSelect = 2,
		ReadOnly = 3,
		UsePassword = 2048
	}

	public enum FileType
	{
		Document = 0,
		Image = 1,
		DataBase = 2
	}

	[System.Flags]
	public enum HeaderFooterType
	{
		Header = 1,
		FirstPageHeader = 2,
		Footer = 4,
		FirstPageFooter = 8,
		EvenHeader = 128,
		EvenFooter = 32768
	}

	public interface IFormattedText
	{
		Selection Selection { get; set; }
	}

	[System.Flags]
	public enum StreamType
	{
		PlainAnsiText = 1,
		InternalFormat = 2,
		HTMLFormat = 4,
		RichTextFormat = 8,
		PlainText = 16,
		/// <summary>
		/// Alias of PlainText: both names share 16, and ToString cannot tell them apart.
		/// </summary>
		PlainTextUnicode = PlainText,
		InternalUnicodeFormat = 32,
		MSWord = 64,
		XMLFormat = 128,
		CascadingStylesheet = 256,
		AdobePDF = 512,
		WordprocessingML = 1024,
		AdobePDFA = 2048,
		SpreadsheetML = 4096,
		/// <summary>
		/// 8191 is 2^13 - 1, the OR of every single-bit member from 1 to 4096.
		/// </summary>
		All = 8191
	}

	[System.Flags]
	public enum StringStreamType
	{
		HTMLFormat = 4,
		RichTextFormat = 8,
		PlainText = 16,
		XMLFormat = 128,
		CascadingStylesheet = 256
	}
}
