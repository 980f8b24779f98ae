/*
 * Has a single property, CanRemove, with the code 1.
 */
namespace NorvoZo.Web.Server;

enum TableRowCollectionProperty
{
    CanRemove = 1
}
