/*
 * Numbers selection commands 0 to 2, then skips 3 and gives Save the code 4.
 */
namespace NorvoZo.Web.Server;

enum SelectionCommand
{
    GetStartAndLength,
    SetStartAndLength,
    Load,
    Save = 4
}
