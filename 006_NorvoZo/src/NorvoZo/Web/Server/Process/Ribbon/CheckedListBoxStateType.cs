/*
 * Numbers checked-list-box state entries; the item list is ID 1.
 */
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Ribbon
{
    [Obfuscation(Exclude=true)]
    enum CheckedListBoxStateType
    {
        Items = 1,
    }
}
