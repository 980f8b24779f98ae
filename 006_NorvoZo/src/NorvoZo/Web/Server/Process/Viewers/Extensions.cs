/*
 * Extension helpers that turn GDI+ bitmaps into encoded byte arrays, plus small numeric summaries.
 * The JPEG and PNG paths round-trip the bitmap through a memory stream into a WPF BitmapImage and
 * re-encode it with a WPF encoder; other formats use GDI+ Save directly. The TIFF encoder and its
 * no-compression parameters are looked up once, when the class is first used.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NorvoZo.Web.Server.Process.Viewers
{
    using ImageFormat = System.Drawing.Imaging.ImageFormat;
    static class Extensions
    {
        /// <summary>
        /// Null if no installed GDI+ encoder reports the image/tiff MIME type.
        /// </summary>
        static readonly ImageCodecInfo s_tiffEncoder = GetEncoderInfo("image/tiff");
        static readonly EncoderParameters s_tiffEncoderParams = GetUncompressedTiffEncoderParams();

        public static byte[] GetBuffer(this System.Drawing.Bitmap bmp, KnownImageFormat fmt = KnownImageFormat.Png, int quality = 75)
        {
            // A null bitmap gives null rather than an exception.
            if (bmp is null)
                return null;

            if (fmt == KnownImageFormat.Jpeg)
                return bmp.GetJPEGBuffer(quality);

            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, fmt.ToImageFormat());
                return ms.ToArray();
            }
        }

        public static byte[] GetJPEGBuffer(this System.Drawing.Bitmap bmp, int quality)
        {
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Bmp);
                ms.Seek(0, SeekOrigin.Begin);

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                // OnLoad makes BitmapImage read the whole stream during EndInit, so the stream can
                // be disposed afterwards.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();

                var encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                // WPF accepts quality levels from 1 to 100.
                encoder.QualityLevel = quality;

                using (var result = new MemoryStream())
                {
                    encoder.Save(result);
                    return result.ToArray();
                }
            }
        }

        public static byte[] GetPNGBuffer(this System.Drawing.Bitmap bmp)
        {
            using (var ms = new MemoryStream())
            {
                // Writes uncompressed TIFF first so that the WPF decoder, asked to preserve the
                // pixel format, keeps the bitmap's pixel format before PNG encoding.
                bmp.Save(ms, s_tiffEncoder, s_tiffEncoderParams);
                ms.Seek(0, SeekOrigin.Begin);
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                bitmapImage.StreamSource = ms;
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();

                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                using (var result = new MemoryStream())
                {
                    encoder.Save(result);
                    return result.ToArray();
                }
            }
        }

        private static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            return ImageCodecInfo.GetImageEncoders().FirstOrDefault(enc => enc.MimeType == mimeType);
        }

        private static EncoderParameters GetUncompressedTiffEncoderParams()
        {
            var encoder = Encoder.Compression;
            var encoderParams = new EncoderParameters(1);
            encoderParams.Param[0] = new EncoderParameter(encoder, (long)EncoderValue.CompressionNone);
            return encoderParams;
        }

        /// <summary>
        /// Product of width and height; for example, 4 by 5 gives 20.
        /// </summary>
        public static double GetArea(this System.Drawing.Rectangle rect) => rect.Width * rect.Height;
        public static double AverageEx(this System.Collections.Generic.IEnumerable<double> values)
        {
            var valuesCount = values.Count();
            if (valuesCount == 0) return 0.0;
            else if (valuesCount <= 2) return values.Average();

            // exclude smallest and largest element

            var orderedValues = values.OrderBy(v => v).ToArray();
            // Drops the first and last of the sorted values. For example, 5, 1, 9, 3 sorts to 1,
            // 3, 5, 9, which keeps 3 and 5 and returns 4.
            var usedValues = new double[valuesCount - 2];
            Array.Copy(orderedValues, 1, usedValues, 0, usedValues.Length);
            return usedValues.Average();
        }
    }
}
