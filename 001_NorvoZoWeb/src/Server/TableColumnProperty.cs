/*
 * Numbers column properties from CellFormat at 1 to Width at 4.
 */
namespace NorvoZo.Web.Server;

enum TableColumnProperty
{
    CellFormat = 1,
    Column,
    Position,
    Width
}
