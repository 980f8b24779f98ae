namespace NorvoZo.Web.Server
{
	internal enum ConsoleLogType
	{
		Log = 0,
		Debug = 1,
		Info = 2,
		Warn = 3,
		Error = 4
	}
}
