/*
 * Wraps a GDI+ bitmap as an image tile and, when asked, encodes it as PNG or JPEG into a base64
 * TileData for its clipping rectangle. Once ReleaseBitmap has run, the tile yields no data.
 */
using System.Drawing;
using System.Drawing.Imaging;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Viewers;

namespace DialogViewers
{
    internal class BitmapImageTile : ImageTile
    {        
        public BitmapImageTile(Rectangle clippingRectangle, Bitmap bitmap)
        {
            ClippingRectangle = clippingRectangle;
            Image = bitmap;
        }
                        
        public Bitmap Image { get; private set; }
        
        /// <summary>
        /// Disposes the bitmap and clears the reference, so a second call does nothing and later
        /// GetValues calls return null.
        /// </summary>
        public void ReleaseBitmap()
        {
            if(Image != null)
            {
                Image.Dispose();
                Image = null;
            }
        }
        
        public override ImageTile.TileData GetValues(KnownImageFormat fmt, int quality)
        {
            if (Image == null)
                return null;
            
            // PNG ignores quality and JPEG passes it on; any other format throws FormatException.
            // The format label is the upper-cased enum name, e.g. Jpeg becomes "JPEG".
            byte[] buffer = fmt switch
            {
                 KnownImageFormat.Png => Image.GetBuffer(KnownImageFormat.Png),
                KnownImageFormat.Jpeg => Image.GetBuffer(KnownImageFormat.Jpeg, quality),
                                   _ => throw new System.FormatException("Image format not supported.")
            };
            var base64 = System.Convert.ToBase64String(buffer);

            var values = new ImageTile.TileData(this.ClippingRectangle, base64, fmt.ToString().ToUpper(), MimeType.FromImageFormat(fmt));
            return values;
        }
    }
}
