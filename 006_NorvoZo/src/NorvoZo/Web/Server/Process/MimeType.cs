/*
 * Maps known image formats to MIME type strings and to the matching base64 data URL prefixes; both
 * mappers throw NotSupportedException for formats they don't list.
 */
namespace NorvoZo.Web.Server.Process
{
	internal static class MimeType
	{
		public const string PNG = "image/png";
		public const string JPEG = "image/jpeg";
		public const string SVG = "image/svg+xml";
		public const string PDF = "application/pdf";

		public static string FromImageFormat(KnownImageFormat format) {
			switch (format) {
				case KnownImageFormat.Png: return PNG;
				case KnownImageFormat.Jpeg: return JPEG;
				case KnownImageFormat.Svg: return SVG;
				case KnownImageFormat.Emf: return ""; // Not supported, but needed to add it to enable comparisons with different formats more easily.
				default: throw new System.NotSupportedException($"Unsupported image format {format}.");
			}
		}
	}

	/// <summary>
	/// Each prefix is "data:" plus the MIME type plus ";base64,", so a base64 payload can be
	/// appended directly to form a data URL.
	/// </summary>
	internal static class Base64DataURLPrefix
	{
		public const string PNG = "data:image/png;base64,";
		public const string JPEG = "data:image/jpeg;base64,";
		public const string SVG = "data:image/svg+xml;base64,";
		public const string PDF = "data:application/pdf;base64,";
		
		public static string FromImageFormat(KnownImageFormat format) {
			switch (format) {
				case KnownImageFormat.Png: return PNG;
				case KnownImageFormat.Jpeg: return JPEG;
				case KnownImageFormat.Svg: return SVG;
				// Emf reaches this default branch and throws, whereas MimeType.FromImageFormat
				// returns an empty string for it.
				default: throw new System.NotSupportedException($"Unsupported image format {format}.");
			}
		}
	}
}
