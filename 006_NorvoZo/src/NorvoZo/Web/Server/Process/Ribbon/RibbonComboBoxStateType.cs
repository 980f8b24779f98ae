/*
 * Numbers ribbon combo box state; the selected item is ID 1.
 */
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Ribbon
{
    [Obfuscation(Exclude=true)]
    enum RibbonComboBoxStateType
    {
        SelectedItem = 1,
    }
}
