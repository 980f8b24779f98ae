/*
 * Lists six image formats: Png, Jpeg, Svg, Icon, Bmp and Gif.
 */
namespace NorvoZo.Web.Server.Process
{
	enum ImageFormat
	{
		Png,
		Jpeg,
		Svg,
		Icon,
		Bmp,
		Gif
	}
}
