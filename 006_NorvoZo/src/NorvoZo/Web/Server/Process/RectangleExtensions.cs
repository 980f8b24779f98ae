/*
 * Turns a rectangle into an anonymous object that nests Location (X, Y) and Size (Width, Height).
 */
using System.Drawing;

namespace NorvoZo.Web.Server.Process {
	internal static class RectangleExtensions {
		public static object Serialize(this Rectangle rect) {
			return new { Location = new { rect.X, rect.Y }, Size = new { rect.Width, rect.Height } };
		}
	}
}
