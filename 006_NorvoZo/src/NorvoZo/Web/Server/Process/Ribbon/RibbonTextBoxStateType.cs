using System.Reflection;

namespace NorvoZo.Web.Server.Process.Ribbon
{
    /// <summary>
    /// The states of a ribbon text box sent to the client. Numbering starts at 1, so a value of 0
    /// means no state.
    /// </summary>
    [Obfuscation(Exclude = true)]
    enum RibbonTextBoxStateType
    {
        Text = 1,
        Number,
        Selection
    }
}
