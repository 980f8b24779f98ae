/*
 * Numbers combo box events; Change is the only one, with ID 1.
 */
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Ribbon
{
    [Obfuscation(Exclude = true)]
    enum ComboBoxEventType
    {
        Change = 1,
    }
}
