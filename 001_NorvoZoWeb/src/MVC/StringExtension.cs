/*
 * Maps a resource name to an HTTP content type by the text after its last dot.
 */
using System.Linq;

namespace NorvoZo.Web.MVC
{
	static class StringExtension
	{
		public static string ToContentType(this string strResourceName)
		{
			if (string.IsNullOrEmpty(strResourceName))
				return "";

			// The last dot-separated segment is lowercased, so
			// "Resources.JS.tx-document-editor.min.js" gives "js"; a name with no dot is taken
			// whole.
			string strExt = strResourceName.ToString().Split('.').Last().ToLower();

			switch (strExt)
			{
				case "css": return "text/css";
				case "js": return "application/javascript";
				case "html": return "text/html";
				case "png": return "image/png";
				case "jpg": return "image/jpeg";
				case "gif": return "image/gif";
				case "svg": return "image/svg+xml";
				case "ttf": return "application/x-font-ttf";
				case "woff": return "application/x-font-woff";
				case "woff2": return "application/x-font-woff2";
				case "eot": return "application/vnd.ms-fontobject";
				case "otf": return "application/x-font-opentype";
				case "json": return "application/json";
				// Unlisted extensions get text/plain, whereas null or empty names get an empty
				// string.
				default: return "text/plain";
			}
		}
	}
}
