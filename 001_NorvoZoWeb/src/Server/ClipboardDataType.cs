namespace NorvoZo.Web.Server
{
	internal enum ClipboardDataType
	{
		None = 0,
		RTF = 1,
		HTML = 2,
		Plain = 3,
		File = 4
	}
}
