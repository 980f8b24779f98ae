/*
 * Has two methods: GetProperty is 3 and SetProperty is 4.
 */
namespace NorvoZo.Web.Server;

enum TableCellFormatMethod
{
    GetProperty = 3,
    SetProperty
}
