using System;
using System.Drawing;

namespace NorvoZo.ImageProvider
{
    internal enum ImageKind
    {
        Command16x16,
        Command32x32
    }

    /// <summary>
    /// The control's command icons by name. The icon images are not shipped; each icon is a blank
    /// placeholder of its kind's size.
    /// </summary>
    internal static class ResourceProvider
    {
        internal static System.Drawing.Image GetImage(string name, ImageKind kind)
        {
            int size = kind == ImageKind.Command32x32 ? 32 : 16;
            return new Bitmap(size, size);
        }

        /// <summary>
        /// The 16x16 icon of the name, scaled to the screen's horizontal resolution.
        /// </summary>
        internal static System.Drawing.Image GetSmallIcon(string name, float dpiX)
        {
            int size = (int)Math.Round(16 * dpiX / 96f);
            return new Bitmap(GetImage(name, ImageKind.Command16x16), Math.Max(size, 1), Math.Max(size, 1));
        }
    }
}
