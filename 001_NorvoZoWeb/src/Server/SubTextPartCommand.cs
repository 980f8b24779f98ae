/*
 * Numbers commands from GetAll at 1 to ScrollTo at 6.
 */
namespace NorvoZo.Web.Server;

enum SubTextPartCommand
{
    GetAll = 1,
    SetProperty,
    GetItem,
    AddItem,
    RemoveItem,
    ScrollTo
}
