// Engine stand-in: the images of the toolbars and menus by name. The engine's images are not at
// hand, so every image is a blank placeholder of the size asked.
using System.Globalization;

namespace NorvoZo
{
    public static class ImageProvider
    {
        /// <summary>The size and kind of an image.</summary>
        public enum ImageKind
        {
            _16x16,
            _32x32,
            Icon16,
            Small,
            Small_32bit,
            Size16,
            Resource16,
            Color24x24,
            Large,
            LargeMenuItem,
            Large_32bit,
            SizePixels32
        }

        internal static int Pixels(ImageKind kind)
        {
            switch (kind)
            {
                case ImageKind.Color24x24:
                    return 24;
                case ImageKind._32x32:
                case ImageKind.Large:
                case ImageKind.LargeMenuItem:
                case ImageKind.Large_32bit:
                case ImageKind.SizePixels32:
                    return 32;
            }
            return 16;
        }

        /// <summary>
        /// The SVG markup of the named image: a blank placeholder of the kind's size, with the empty
        /// color rectangle that buttons showing a color fill.
        /// </summary>
        public static string GetSVG(string imageID, ImageKind kind)
        {
            return GetSVG(imageID, kind, CultureInfo.CurrentUICulture);
        }

        public static string GetSVG(string imageID, ImageKind kind, CultureInfo culture)
        {
            int size = Pixels(kind);
            return string.Format(CultureInfo.InvariantCulture,
                "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{0}\" height=\"{0}\" viewBox=\"0 0 {0} {0}\"><rect name=\"ColorRect\" width=\"0\" height=\"0\"/></svg>", size);
        }
    }
}
