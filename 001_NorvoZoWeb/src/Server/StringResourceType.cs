/*
 * Resource groups: Various is 0, RibbonStrings is 1 and NorvoZo is 2.
 */
namespace NorvoZo.Web.Server;

enum StringResourceType
{
    Various,
    RibbonStrings,
    NorvoZo
}
