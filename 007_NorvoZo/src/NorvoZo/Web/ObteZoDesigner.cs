using System.Web.UI.Design;

namespace NorvoZo.Web
{
    /// <summary>
    /// Designer of the ObteZo control; the control renders its own design-time HTML when it is
    /// in design mode.
    /// </summary>
    public class ObteZoDesigner : ControlDesigner
    {
    }
}
