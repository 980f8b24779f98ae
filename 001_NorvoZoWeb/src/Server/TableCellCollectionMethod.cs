/*
 * Numbers methods from GetItem at 1 to GetProperty at 4.
 */
namespace NorvoZo.Web.Server;

enum TableCellCollectionMethod
{
    GetItem = 1,
    GetItems,
    Remove,
    GetProperty
}
