/*
 * Numbers cell properties alphabetically, from CellFormat at 0 to Width at 9.
 */
namespace NorvoZo.Web.Server;

enum TableCellProperty
{
    CellFormat,
    Column,
    Formula,
    Length,
    Name,
    Position,
    Row,
    Start,
    Text,
    Width
}
