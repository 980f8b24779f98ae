/*
 * Numbers table properties from CanMergeCells at 1 to Rows at 11.
 */
namespace NorvoZo.Web.Server;

enum TableProperty
{
    CanMergeCells = 1,
    CanSplit,
    CanSplitCells,
    Cells,
    Columns,
    ID,
    NestedLevel,
    NestedTables,
    OuterMostTable,
    OuterTable,
    Rows
}
