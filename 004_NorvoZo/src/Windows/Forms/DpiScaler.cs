using System;
using System.Drawing;
using System.Windows.Forms;
using NorvoZo.ImageProvider;

namespace NorvoZo.Windows.Forms
{
    /// <summary>
    /// Scales layout metrics given at 96 dpi to a screen resolution.
    /// </summary>
    internal static class DpiScaler
    {
        internal static Padding ᜀ(Padding padding, PointF dpi)
        {
            return new Padding(Scale(padding.Left, dpi.X), Scale(padding.Top, dpi.Y),
                Scale(padding.Right, dpi.X), Scale(padding.Bottom, dpi.Y));
        }

        internal static Size ᜀ(Size size, PointF dpi)
        {
            return new Size(Scale(size.Width, dpi.X), Scale(size.Height, dpi.Y));
        }

        /// <summary>
        /// The named icon of the given kind, drawn at the given size.
        /// </summary>
        internal static System.Drawing.Image ᜀ(string name, ImageKind kind, Size size, PointF dpi)
        {
            return new Bitmap(ResourceProvider.GetImage(name, kind), size);
        }

        private static int Scale(int value, float dpi)
        {
            return (int)Math.Round(value * dpi / 96f);
        }
    }

    /// <summary>
    /// Margins, paddings and minimum sizes of the sidebar panels at 96 dpi.
    /// </summary>
    internal static class MetricsLayout
    {
        internal static class SidebarMetrics
        {
            // Paddings of a panel: vertical, horizontal and dialog layout.
            internal static readonly Padding pᜀ = new Padding(6);
            internal static readonly Padding pᜁ = new Padding(6);
            internal static readonly Padding pᜂ = new Padding(10);
            // Minimum sizes of the viewer: dialog, vertical and horizontal layout.
            internal static readonly Size pᜃ = new Size(300, 200);
            internal static readonly Size pᜄ = new Size(180, 200);
            internal static readonly Size pᜅ = new Size(300, 100);
            // The refresh button and the command buttons.
            internal static readonly Size pᜆ = new Size(16, 16);
            internal static readonly Size pᜇ = new Size(75, 23);
            // Margins of the count label, the refresh button, the viewer border and the viewer.
            internal static readonly Padding pᜈ = new Padding(0, 3, 3, 3);
            internal static readonly Padding pᜉ = new Padding(3);
            internal static readonly Padding pᜊ = new Padding(0, 3, 0, 3);
            internal static readonly Padding pᜋ = new Padding(0);
            // Margins of the delete, delete all, edit, reply and close buttons in a dialog.
            internal static readonly Padding pᜌ = new Padding(6, 3, 0, 3);
            internal static readonly Padding pᜍ = new Padding(6, 3, 0, 3);
            internal static readonly Padding pᜎ = new Padding(6, 3, 0, 3);
            internal static readonly Padding pᜏ = new Padding(6, 3, 0, 3);
            internal static readonly Padding pᜐ = new Padding(6, 3, 0, 3);
            // Margins of the delete, edit and reply buttons in a sidebar.
            internal static readonly Padding pᜑ = new Padding(0, 3, 3, 0);
            internal static readonly Padding pᜒ = new Padding(0, 3, 3, 0);
            internal static readonly Padding pᜓ = new Padding(0, 3, 3, 0);
        }
    }
}
