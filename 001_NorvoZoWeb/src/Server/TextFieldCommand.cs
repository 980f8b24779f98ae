/*
 * Numbers commands from GetAll at 1 to ShowDialog at 6.
 */
namespace NorvoZo.Web.Server;

enum TextFieldCommand
{
    GetAll = 1,
    SetProperty,
    GetItem,
    Add,
    Remove,
    ShowDialog
}
