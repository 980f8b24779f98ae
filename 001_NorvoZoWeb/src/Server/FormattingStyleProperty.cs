namespace NorvoZo.Web.Server
{
	internal enum FormattingStyleProperty
	{
		Baseline = 0,
		BaseStyle = 1,
		Bold = 2,
		FontName = 3,
		FontSize = 4,
		ForeColor = 5,
		Italic = 6,
		Name = 7,
		Strikeout = 8,
		TextBackColor = 9,
		Underline = 10
	}
}
