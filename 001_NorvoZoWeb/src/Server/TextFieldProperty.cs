/*
 * Numbers field properties from Text at 0 to IsSpellCheckingEnabled at 9.
 */
namespace NorvoZo.Web.Server;

enum TextFieldProperty
{
    Text,
    Parameters,
    Name,
    TypeName,
    ID,
    Deleteable,
    DoubledInputPosition,
    Editable,
    ShowActivated,
    IsSpellCheckingEnabled
}
