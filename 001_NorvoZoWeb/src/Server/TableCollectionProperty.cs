/*
 * Two properties: CanAdd is 1 and GridLines is 2.
 */
namespace NorvoZo.Web.Server;

enum TableCollectionProperty
{
    CanAdd = 1,
    GridLines
}
