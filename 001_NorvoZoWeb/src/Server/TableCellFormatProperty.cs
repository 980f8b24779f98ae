/*
 * Numbers cell format properties from BackColor at 1. From 5 on, each side takes three codes, in
 * the order border color, border width and text distance, so Top starts at 8.
 */
namespace NorvoZo.Web.Server;

enum TableCellFormatProperty
{
    BackColor = 1,
    NumberFormat,
    TextType,
    VerticalAlignment,
    BottomBorderColor,
    BottomBorderWidth,
    BottomTextDistance,
    TopBorderColor,
    TopBorderWidth,
    TopTextDistance,
    LeftBorderColor,
    LeftBorderWidth,
    LeftTextDistance,
    RightBorderColor,
    RightBorderWidth,
    RightTextDistance
}
