/*
 * Numbers a checked list item's state: IsChecked is 1, Text is 2.
 */
using System.Reflection;

namespace NorvoZo.Web.Server.Process.Ribbon
{
    [Obfuscation(Exclude=true)]
    enum CheckedListItemStateType
    {
        IsChecked = 1,
        Text = 2,
    }
}
