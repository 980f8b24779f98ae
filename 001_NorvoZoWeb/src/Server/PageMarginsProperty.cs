/*
 * Numbers the four margin sides alphabetically, from Bottom at 0 to Top at 3.
 */
namespace NorvoZo.Web.Server;

enum PageMarginsProperty
{
    Bottom,
    Left,
    Right,
    Top
}
