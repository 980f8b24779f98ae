using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Resources;

namespace NorvoZo
{
	/// <summary>
	/// The icons of the user interface, drawn at a size and dpi. The product's image library is
	/// not part of this repository: every icon is a blank placeholder of the asked size, with the
	/// fill and stroke of the settings when they are set.
	/// </summary>
	public static class ImageProvider
	{
		public enum ImageKind
		{
			Icon16, Bitmap16 = Icon16, Image16x16 = Icon16, Size16 = Icon16, X16 = Icon16, _16x16 = Icon16, Small_32bit = Icon16, Standard = Icon16,
			Image32, X32 = Image32, Regular32 = Image32, _32x32 = Image32, Large_32bit = Image32, LargeIcon = Image32,
			ListGallery, X_Results = ListGallery, Color24x24, SVG
		}

		public class ImageSetting
		{
			public CultureInfo Culture { get; set; }
			public bool CheckCulture { get; set; }
			public Color? Fill { get; set; }
			public Color? Stroke { get; set; }
		}

		/// <summary>
		/// The size of an icon of the kind at 96 dpi.
		/// </summary>
		public static int GetSize(ImageKind kind)
		{
			switch (kind)
			{
				case ImageKind.Image32: return 32;
				case ImageKind.ListGallery: return 48;
				case ImageKind.Color24x24: return 24;
			}
			return 16;
		}

		/// <summary>
		/// The icon of the identifier at the dpi; null for no identifier.
		/// </summary>
		public static Bitmap GetBitmap(string identifier, ImageKind kind, double dpi, ImageSetting settings)
		{
			if (string.IsNullOrEmpty(identifier))
				return null;
			int size = Math.Max(1, (int)Math.Round(GetSize(kind) * dpi / 96.0));
			return Placeholder(new Size(size, size), settings);
		}

		internal static Bitmap Placeholder(Size size, ImageSetting settings)
		{
			Bitmap bitmap = new Bitmap(size.Width, size.Height);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(Color.Transparent);
				Rectangle r = new Rectangle(0, 0, size.Width - 1, size.Height - 1);
				if (settings != null && settings.Fill.HasValue)
					using (Brush b = new SolidBrush(settings.Fill.Value))
						g.FillRectangle(b, r);
				if (settings != null && settings.Stroke.HasValue)
					using (Pen p = new Pen(settings.Stroke.Value))
						g.DrawRectangle(p, r);
			}
			return bitmap;
		}
	}
}

namespace NorvoZo.WPF
{
	/// <summary>
	/// The resources of an item of the user interface.
	/// </summary>
	internal enum ResourceKind
	{
		Text,
		ToolTipTitle,
		ToolTipDescription,
		KeyTip,
		SmallIcon,
		LargeIcon
	}

	/// <summary>
	/// Reads the texts and icons of the user interface items by their names: the texts from the
	/// resources of ObteZoCore (key: name and kind, e.g. TXITEM_Bold_Text), the icons from the
	/// image provider or a stream.
	/// </summary>
	internal static class ResourceLoader
	{
		private static readonly ResourceManager m_rm = new ResourceManager(typeof(ObteZoCore));

		internal static string GetMetadata(string identifier, ResourceKind kind, CultureInfo culture)
		{
			return m_rm.GetString(identifier + "_" + kind, culture ?? CultureInfo.CurrentUICulture);
		}

		internal static Bitmap GetBitmap(string identifier, ResourceKind kind, int dpi, ImageProvider.ImageSetting settings)
		{
			return ImageProvider.GetBitmap(identifier, kind == ResourceKind.LargeIcon ? ImageProvider.ImageKind.Image32 : ImageProvider.ImageKind.Icon16, dpi, settings);
		}

		/// <summary>
		/// The image of a stream, scaled to the size at the dpi.
		/// </summary>
		internal static Bitmap GetBitmap(Stream stream, Size size, int dpi, ImageProvider.ImageSetting settings)
		{
			Size scaled = new Size(Math.Max(1, size.Width * dpi / 96), Math.Max(1, size.Height * dpi / 96));
			using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream))
			{
				Bitmap bitmap = new Bitmap(scaled.Width, scaled.Height);
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;
					g.DrawImage(image, new Rectangle(Point.Empty, scaled));
				}
				return bitmap;
			}
		}
	}
}
