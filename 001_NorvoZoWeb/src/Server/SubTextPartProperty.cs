/*
 * Numbers properties from Name at 1 to HighlightMode at 6.
 */
namespace NorvoZo.Web.Server;

enum SubTextPartProperty
{
    Name = 1,
    Start,
    Length,
    ID,
    HighlightColor,
    HighlightMode
}
