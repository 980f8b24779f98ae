/*
 * Numbers checked-list-box events; an item check change is ID 1.
 */
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Ribbon
{
    [Obfuscation(Exclude = true)]
    enum CheckedListBoxEventType
    {
        ItemCheckChanged = 1,
    }
}
