using System.Reflection;

namespace NorvoZo.Web.Server.Process.Sidebars
{
    /// <summary>
    /// The states of the field navigator sent to the client: the nodes, then the focused node.
    /// </summary>
    [Obfuscation(Exclude = true)]
    enum FieldNavigatorSidebarState
    {
        Nodes = 1,
        FocusedNode
    }
}
