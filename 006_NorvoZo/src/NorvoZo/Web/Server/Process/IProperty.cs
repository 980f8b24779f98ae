/*
 * Declares one member that returns an integer identifier for the implementer.
 */
namespace NorvoZo.Web.Server.Process
{
	interface IProperty
	{
		int GetID();
	}
}
