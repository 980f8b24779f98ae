/*
 * Numbers methods as Select 1, GetProperty 2 and SetProperty 3.
 */
namespace NorvoZo.Web.Server;

enum TableCellMethod
{
    Select = 1,
    GetProperty,
    SetProperty
}
