/*
 * Numbers row properties from AllowPageBreak at 1 to Row at 5.
 */
namespace NorvoZo.Web.Server;

enum TableRowProperty
{
    AllowPageBreak = 1,
    CellFormat,
    IsHeader,
    MinimumHeight,
    Row
}
