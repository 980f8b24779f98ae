/*
 * Numbers table commands from SelectElement at 0 to Create at 7.
 */
namespace NorvoZo.Web.Server;

enum TableCommand
{
    SelectElement,
    DeleteElement,
    InsertElement,
    CellAlignment,
    MergeCells,
    SplitCells,
    SplitTable,
    Create
}
