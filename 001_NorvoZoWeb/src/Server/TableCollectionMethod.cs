/*
 * Numbers methods from Add at 1 to SetProperty at 6.
 */
namespace NorvoZo.Web.Server;

enum TableCollectionMethod
{
    Add = 1,
    GetItem,
    Remove,
    GetItems,
    GetProperty,
    SetProperty
}
