/*
 * Has a single property, SelectObjects, with the code 1.
 */
namespace NorvoZo.Web.Server;

enum TxProperty
{
    SelectObjects = 1
}
