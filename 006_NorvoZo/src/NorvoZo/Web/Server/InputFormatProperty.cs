/*
 * Enumerates text, paragraph, list and frame formatting properties, each with a fixed integer
 * value from 0 to 46.
 */
namespace NorvoZo.Web.Server
{
	[System.Reflection.ObfuscationAttribute(Exclude = true)]
	internal enum InputFormatProperty : int
	{
		/// <summary>
		/// Every member has an explicit number, so reordering members keeps their values; a new
		/// member needs an unused number such as 47.
		/// </summary>
		AllFrameLines = 0,
		Bold = 1,
		BottomDistance = 2,
		BottomFrameLine = 3,
		BoxFrame = 4,
		BulletCharacter = 5,
		BulletedList = 6,
		Centered = 7,
		FontFamily = 8,
		FontSize = 9,
		HangingIndent = 10,
		InnerHorizontalFrameLines = 11,
		InnerVerticalFrameLines = 12,
		Italic = 13,
		Justified = 14,
		LeftAligned = 15,
		LeftFrameLine = 16,
		LeftIndent = 17,
		LineSpacing = 18,
		NumberedList = 19,
		NumberedListFormat = 20,
		NumberFormats = 21,
		RightAligned = 22,
		RightFrameLine = 23,
		RightIndent = 24,
		LeftToRight = 25,
		RightToLeft = 26,
		Strikeout = 27,
		StructuredList = 28,
		StructuredListFormat = 29,
		StyleName = 30,
		StyleNames = 31,
		Subscript = 32,
		Superscript = 33,
		TextBackColor = 34,
		TextColor = 35,
		TopDistance = 36,
		TopFrameLine = 37,
		Underline = 38,
		UnderlineStyle = 39,
		UnderlineStyles = 40,
		/// <summary>
		/// These vertical alignment and frame fill, color and width members are numbered after
		/// UnderlineStyles rather than beside related members.
		/// </summary>
		BottomAligned = 41,
		FrameFillColor = 42,
		FrameLineColor = 43,
		FrameLineWidth = 44,
		TopAligned = 45,
		VerticallyCentered = 46
	}
}
