using Microsoft.AspNetCore.Html;

namespace NorvoZo.Web.MVC
{
	/// <summary>
	/// Base class of the controls that can be rendered into a view
	/// </summary>
	public abstract class ControlBase
	{
		/// <summary>
		/// Derived controls return the complete markup; Render wraps it as HtmlString, so Razor
		/// emits it without HTML-encoding.
		/// </summary>
		internal abstract string GetHTML();

		/// <summary>
		/// Renders the control's HTML
		/// </summary>
		/// <returns>The HTML of the control</returns>
		public HtmlString Render()
		{
			return new HtmlString(GetHTML());
		}
	}
}
