/*
 * Numbers commands explicitly from 1 to 9 with no gaps; the default value 0 has no name.
 */
namespace NorvoZo.Web.Server;

enum SpellCheckCommand
{
    LoadUserDictionary = 1,
    AddWordToUserDict = 2,
    RemoveWordFromUserDict = 3,
    ClientSaveUserDictionary = 4,
    RemoveUserDictionary = 5,
    ClientGetUserDictInfo = 6,
    GetDictionaryList = 7,
    LoadDictionary = 8,
    RemoveDictionary = 9
}
