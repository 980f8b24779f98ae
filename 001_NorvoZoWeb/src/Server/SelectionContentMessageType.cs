/*
 * Marks a message part as Start at 0, Data at 1 or End at 2.
 */
namespace NorvoZo.Web.Server;

enum SelectionContentMessageType
{
    Start,
    Data,
    End
}
