/*
 * Numbers commands from GetCount at 0 to AccessObteZoMember at 5.
 */
namespace NorvoZo.Web.Server;

enum TextPartCommand
{
    GetCount,
    GetTextPart,
    Activate,
    GetAll,
    GetItem,
    AccessObteZoMember
}
