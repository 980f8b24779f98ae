/*
 * Two page dimensions: Height is 0 and Width is 1.
 */
namespace NorvoZo.Web.Server;

enum PageSizeProperty
{
    Height,
    Width
}
