using System.Reflection;

namespace NorvoZo.Web.Server.Process.Sidebars
{
    /// <summary>
    /// The events of the side bar toggle button sent by the client; numbering starts at 1.
    /// </summary>
    [Obfuscation(Exclude = true)]
    enum SideBarToggleButtonEventType
    {
        Click = 1,
        MenuSelect
    }
}
