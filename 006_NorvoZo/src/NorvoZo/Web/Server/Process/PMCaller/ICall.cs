/*
 * Contract for calling a target of type T, described by a MethodInfoContainer, and returning an
 * object.
 */
namespace NorvoZo.Web.Server.Process.PMCaller
{
	interface ICall<T>
	{
		object Call(T target, MethodInfoContainer methodInfo);
	}
}
