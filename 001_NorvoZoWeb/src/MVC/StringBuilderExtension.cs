/*
 * Appends a CSS declaration such as "width: 500px;"; consecutive calls add no separator between
 * declarations.
 */
using System.Text;

namespace NorvoZo.Web.MVC
{
	static class StringBuilderExtension
	{
		public static void AppendCSSProperty(this StringBuilder sb, string name, string value)
		{
			sb.Append(name + ": " + value + ";");
		}
	}
}
