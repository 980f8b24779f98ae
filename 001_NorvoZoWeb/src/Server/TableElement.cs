/*
 * Table parts: Cell is 0, Column 1, Row 2 and WholeTable 3.
 */
namespace NorvoZo.Web.Server;

enum TableElement
{
    Cell,
    Column,
    Row,
    WholeTable
}
