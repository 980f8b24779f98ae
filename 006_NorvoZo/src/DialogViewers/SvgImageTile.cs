/*
 * Carries SVG markup as an image tile. Its data is the UTF-8 text passed through Compress and
 * base64-encoded, marked as compressed and tagged with the SVG MIME type.
 */
using System.Drawing.Imaging;
using System.Text;
using NorvoZo.Web.Server.Process;
using NorvoZo.Web.Server.Process.Viewers;

namespace DialogViewers
{
    internal class SvgImageTile : ImageTile
    {
        public SvgImageTile(System.Drawing.Rectangle clippingRectangle, string content, int quality)
        {
            this.ClippingRectangle = clippingRectangle;
            this.SvgText = content;
            this.Quality = quality;
        }
        
        public string SvgText { get; private set; }
        public int Quality { get; private set; } = 100;

        /// <summary>
        /// Both arguments are ignored: the output is always SVG, and zoom takes the Quality given
        /// to the constructor.
        /// </summary>
        public override ImageTile.TileData GetValues(KnownImageFormat fmt, int quality)
        {
            var base64 = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(this.SvgText).Compress());

            var values = new ImageTile.TileData(
                this.ClippingRectangle, 
                base64, 
                "SVG",
                MimeType.FromImageFormat(KnownImageFormat.Svg),
                compressed: true,
                zoom: Quality);
            return values;
        }
    }
}
