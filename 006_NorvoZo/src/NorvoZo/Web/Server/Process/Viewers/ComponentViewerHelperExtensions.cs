/*
 * Extension helpers for viewer code: releasing tile bitmaps, offsetting rectangles, and
 * GZip-compressing byte arrays in memory.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using DialogViewers;

namespace NorvoZo.Web.Server.Process.Viewers
{
	internal static class ComponentViewerHelperExtensions
	{
		public static void DisposeBitmaps(this IEnumerable<BitmapImageTile> tiles) {
			foreach (var tile in tiles)
				tile.ReleaseBitmap();
		}

		/// <summary>
		/// Only the position moves and the size is kept; (10,20,5,5) translated by 3,-4 gives
		/// (13,16,5,5).
		/// </summary>
		public static Rectangle Translate(this Rectangle r, int x, int y) { 
			return new Rectangle(r.X + x, r.Y + y, r.Width, r.Height);
		}

		public static Rectangle Translate(this Rectangle r, Point d) {
			return new Rectangle(r.X + d.X, r.Y + d.Y, r.Width, r.Height);
		}
		
		public static byte[] Compress(this byte[] data)
		{
			using (var src = new MemoryStream(data)) {
				using (var dest = new MemoryStream()) {
					using (var compr = new GZipStream(dest, CompressionMode.Compress)) {
						src.CopyTo(compr); // GZipStream has to be closed/disposed before we can access dest
					}
					// Disposing the GZipStream also closes dest, but MemoryStream.ToArray still
					// returns the written bytes on a closed stream.
					return dest.ToArray();
				}
			}
		}
	}
}
