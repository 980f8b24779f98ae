/*
 * Has a single method, GetItem, with the code 1.
 */
namespace NorvoZo.Web.Server;

enum TextPartCollectionMethod
{
    GetItem = 1
}
