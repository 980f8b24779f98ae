namespace NorvoZo.Web.Server
{
	internal enum IFormattedTextProperty
	{
		Tables = 1
	}
}
