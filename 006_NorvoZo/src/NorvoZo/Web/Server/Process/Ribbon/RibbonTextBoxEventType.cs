using System.Reflection;

namespace NorvoZo.Web.Server.Process.Ribbon
{
    /// <summary>
    /// The events of a ribbon text box sent by the client. Numbering starts at 1, so a value of 0
    /// means no event.
    /// </summary>
    [Obfuscation(Exclude = true)]
    enum RibbonTextBoxEventType
    {
        Changed = 1,
        Entered,
        Left,
        KeyPress
    }
}
