/*
 * Numbers dialog actions explicitly from 1 to 8, which leaves 0 without a name.
 */
namespace NorvoZo.Web.Server;

enum SpellCheckDialogCommand
{
    IgnoreOnce = 1,
    IgnoreAll = 2,
    AddToDict = 3,
    Change = 4,
    ChangeAll = 5,
    SuggestionSelected = 6,
    SuggestionDictSelected = 7,
    PreviewTextChanged = 8
}
