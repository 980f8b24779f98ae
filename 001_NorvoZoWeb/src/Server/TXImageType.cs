/*
 * Numbers image formats from BMP at 1 to SVG at 8, so 0 has no name.
 */
namespace NorvoZo.Web.Server;

enum TXImageType
{
    BMP = 1,
    PNG,
    GIF,
    JPG,
    WMF,
    EMF,
    TIF,
    SVG
}
