/*
 * Abstract call description with a name and optional ID; ToString gives only the ID, or an empty
 * string when it is unset.
 */
using System.Diagnostics;

namespace NorvoZo.Web.Server.Process.PMCaller
{
	abstract class CallInfo
	{
		internal string Name { get; set; }
		internal int? ID { get; set; }

		public override string ToString()
		{
			return ID.ToString();
		}
	}
}
