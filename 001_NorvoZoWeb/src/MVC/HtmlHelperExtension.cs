using Microsoft.AspNetCore.Mvc.Rendering;

namespace NorvoZo.Web.MVC
{
	/// <summary>
	/// Extension class for extending the HTML helper
	/// </summary>
	public static class HtmlHelperExtension
	{
		/// <summary>
		/// Returns a control factory object
		/// </summary>
		/// <param name="helper">Helper class</param>
		/// <returns>ControlsFactory</returns>
		public static ControlsFactory NorvoZo(this IHtmlHelper helper)
		{
			// A new factory is made per call; it holds no state, so repeated calls from one view
			// are harmless.
			return new ControlsFactory();
		}
	}
}
