/*
 * Numbers methods from Add at 1 to Remove at 5.
 */
namespace NorvoZo.Web.Server;

enum TableColumnCollectionMethod
{
    Add = 1,
    GetProperty,
    GetItem,
    GetItems,
    Remove
}
