using System.Reflection;

namespace NorvoZo.Web.Server.Process.Sidebars
{
    /// <summary>
    /// The events of the field navigator sent by the client; numbering starts at 1.
    /// </summary>
    [Obfuscation(Exclude = true)]
    enum FieldNavigatorEventType
    {
        NodeClicked = 1,
        ButtonClicked
    }
}
