using System.Reflection;

namespace NorvoZo.Web.Server.Process.Sidebars
{
    /// <summary>
    /// The buttons of a field navigator node; numbering starts at 1.
    /// </summary>
    [Obfuscation(Exclude = true)]
    enum FieldNavigatorButton
    {
        Properties = 1,
        Delete
    }
}
