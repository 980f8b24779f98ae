/*
 * Three properties: BackColor is 1, BorderWidth 2 and Transparency 3.
 */
namespace NorvoZo.Web.Server;

enum TextFrameProperty
{
    BackColor = 1,
    BorderWidth,
    Transparency
}
