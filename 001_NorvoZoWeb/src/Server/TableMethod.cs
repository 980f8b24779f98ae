/*
 * Numbers methods from MergeCells at 1 to SetProperty at 6.
 */
namespace NorvoZo.Web.Server;

enum TableMethod
{
    MergeCells = 1,
    Select,
    Split,
    SplitCells,
    GetProperty,
    SetProperty
}
