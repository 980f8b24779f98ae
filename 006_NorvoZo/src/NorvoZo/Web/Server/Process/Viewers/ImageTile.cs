/*
 * Base for image tiles: a clipping rectangle with derived width, height and size, and an abstract
 * encoder that subclasses implement to produce a TileData. TileData is the record sent to the
 * client, holding position, size, base64 image data, format name, MIME type, zoom and a compressed
 * flag. Its constructors all funnel into the one that takes base64 text.
 */
using System;
using System.Drawing;
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Viewers
{
    internal abstract class ImageTile
    {
        public Rectangle ClippingRectangle { get; set; }

        public int Width => ClippingRectangle.Width;
        public int Height => ClippingRectangle.Height;
        public Size Size => ClippingRectangle.Size;

        /// <summary>
        /// Shortcut for PNG at quality 75.
        /// </summary>
        public ImageTile.TileData GetValues()
        {
            return this.GetValues(KnownImageFormat.Png, 75);
        }
        public abstract TileData GetValues(KnownImageFormat fmt, int quality);

        public class TileData
        {
            /// <summary>
            /// Places the image at the origin and labels it PNG.
            /// </summary>
            public TileData(System.Drawing.Size size, byte[] buffer) : this(new Rectangle(0, 0, size.Width, size.Height), buffer, "PNG", "image/png")
            {
            }
            /// <summary>
            /// Base64-encodes the raw bytes, then delegates.
            /// </summary>
            public TileData(System.Drawing.Rectangle rect, byte[] buffer, string format, string mimeType, bool compressed = false, int zoom = 100) : this(rect, Convert.ToBase64String(buffer), format, mimeType, compressed, zoom)
            {
            }

            public TileData(System.Drawing.Rectangle rect, string data, string format, string mimeType, bool compressed = false, int zoom = 100)
            {
                // Only the rectangle's location and size are kept. Zoom defaults to 100 and
                // compressed to false.
                this.location = rect.Location;
                this.size = new System.Drawing.Size(rect.Width, rect.Height);
                this.zoom = zoom;
                this.imageData = data;
                this.format = format;
                this.compressed = compressed;
                this.mimeType = mimeType;
            }

            [Obfuscation(Exclude = true)]
            public Point location { get; set; } = new System.Drawing.Point(0, 0);

            [Obfuscation(Exclude = true)]
            public Size size { get; set; } = new Size(0, 0);

            [Obfuscation(Exclude = true)]
            public string imageData { get; set; } = "";

            [Obfuscation(Exclude = true)]
            public string mimeType { get; set; } = "";

            [Obfuscation(Exclude = true)]
            public string format { get; set; } = "";

            [Obfuscation(Exclude = true)]
            public int zoom { get; set; } = 100;

            [Obfuscation(Exclude = true)]
            public bool compressed { get; set; } = false;
        }

    }
}
