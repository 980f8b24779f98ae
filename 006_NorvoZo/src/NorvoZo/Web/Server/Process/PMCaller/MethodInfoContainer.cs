namespace NorvoZo.Web.Server.Process.PMCaller
{
	/// <summary>
	/// The method a call invokes, named by its Name and optional ID.
	/// </summary>
	class MethodInfoContainer : CallInfo
	{
	}
}
