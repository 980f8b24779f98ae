/*
 * Numbers Select as 2, GetProperty as 3 and SetProperty as 4; codes 0 and 1 have no name.
 */
namespace NorvoZo.Web.Server;

enum TableRowMethod
{
    Select = 2,
    GetProperty,
    SetProperty
}
