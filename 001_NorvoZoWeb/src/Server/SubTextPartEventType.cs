/*
 * Numbers event kinds from Entered at 0 to DoubleClicked at 3.
 */
namespace NorvoZo.Web.Server;

enum SubTextPartEventType
{
    Entered,
    Left,
    Clicked,
    DoubleClicked
}
